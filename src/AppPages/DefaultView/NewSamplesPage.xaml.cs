/*
 * Sample-type chooser: each button pushes a fresh page onto the navigation stack, so going back
 * returns here.
 */
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.DefaultView.NewSamplesPages;

namespace ZentaRa.AppPages.DefaultView;

public partial class NewSamplesPage : ContentPage
{
    public NewSamplesPage()
	{
		InitializeComponent();
	}

    private async void btnSoil_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new NewSamplesSoilPage());
    }

    private async void btnForage_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new NewSamplesForagePage());
    }

    private async void btnWaste_Clicked(object sender, EventArgs e)
    {
        DefaultDefinitionClass defaultDefinitions = new DefaultDefinitionClass();
        // Unlike soil and forage, waste opens the generic sample page, parameterized by the
        // WasteOrganic value from a newly created definitions object.
        await Navigation.PushAsync(new DefaultSamplePage(ty: defaultDefinitions.WasteOrganic));
    }
}
