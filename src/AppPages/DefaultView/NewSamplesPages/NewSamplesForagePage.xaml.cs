/*
 * Shows the forage sample menu; its one button builds a DefaultDefinitionClass and pushes a
 * DefaultSamplePage set up with that object's ForageMonitoring value.
 */
using ZentaRa.AppPages.DefaultClass;

namespace ZentaRa.AppPages.DefaultView.NewSamplesPages
{
    public partial class NewSamplesForagePage : ContentPage
    {
        public NewSamplesForagePage()
        {
            InitializeComponent();

        }

        private async void btnForageMonitoring_Clicked(object sender, EventArgs e)
        {
            DefaultDefinitionClass definitionClass = new DefaultDefinitionClass();

            await Navigation.PushAsync(new DefaultSamplePage(definitionClass.ForageMonitoring));

        }
    }
}
