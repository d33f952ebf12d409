/*
 * Shows the soil sample menu: two buttons open a DefaultSamplePage with the Soil or TAC
 * definition, and a third lets the user pick a file to open in a ReadKMLFile page. The constructor
 * starts SetDatas without awaiting it, so the import button may become visible after the page
 * appears.
 */
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.DefaultView.ImportPages;

namespace ZentaRa.AppPages.DefaultView.NewSamplesPages
{
    public partial class NewSamplesSoilPage : ContentPage
    {
        public NewSamplesSoilPage()
        {
            InitializeComponent();

            SetDatas();
        }

        private async void SetDatas()
        {
            DevelopmentClass developmentClass = new DevelopmentClass();

            bool IfAdminIsLogin = await developmentClass.CheckIFAdminIsLogin();

            // The import button is shown only when CheckIFAdminIsLogin returns false; otherwise it
            // keeps the visibility set in the XAML.
            if (IfAdminIsLogin == false)
            {
                btnImportFromFile.IsVisible = true;
            }
        }

        private async void btnNormalSoil_Clicked(object sender, EventArgs e)
        {
            DefaultDefinitionClass definitionClass = new DefaultDefinitionClass();

            await Navigation.PushAsync(new DefaultSamplePage(definitionClass.Soil));
        }

        private async void btnTac_Clicked(object sender, EventArgs e)
        {
            DefaultDefinitionClass definitionClass = new DefaultDefinitionClass();

            await Navigation.PushAsync(new DefaultSamplePage(definitionClass.TAC));
        }

        private async void btnImportFromFile_Clicked(object sender, EventArgs e)
        {
            // Apri il selettore di file
            FileResult fileResult = await FilePicker.Default.PickAsync();

            // PickAsync returns null when the user cancels the picker, and then no page is pushed.
            if (fileResult != null)
                await Navigation.PushAsync(new ZentaRa.AppPages.DefaultView.ImportPages.ReadKMLFile(fileResult));
        }
    }
}
