/*
 * Home menu page whose handlers push new pages onto the navigation stack: a sample-entry page, or
 * a company list page built from a DefaultDefinitionClass value plus the matching label's text for
 * soil, forage or organic waste.
 */
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.DefaultView;
using ZentaRa.AppPages.MenuPages.HomepagePages;



namespace ZentaRa.AppPages.MenuPages;

public partial class HomePage : ContentPage
{
	public HomePage()
	{
		InitializeComponent();
	}

	private async void btnAddSample_Clicked(object sender, EventArgs e)
	{
       
        await Navigation.PushAsync(new NewSamplesPage());
        // Runs only after PushAsync completes; any theme other than Light, including Unspecified,
        // is reported as Dark.
        string currentTheme = Application.Current.RequestedTheme == AppTheme.Light ? "Light" : "Dark";

        // Stampa a console il tema riconosciuto
        Console.WriteLine($"currentTheme: {currentTheme}");
    }

    private async void SoilGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        // Each tap builds a fresh instance just to read its Soil value; the visible label text
        // goes along as the second constructor argument.
        DefaultDefinitionClass aType = new DefaultDefinitionClass();

        await Navigation.PushAsync(new MenuListCompanyPage(aType.Soil, lblSoil.Text));
    }

    private async void ForageGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        DefaultDefinitionClass aType = new DefaultDefinitionClass();

        await Navigation.PushAsync(new MenuListCompanyPage(aType.Forage, lblForage.Text));
    }
    private async void WasteOrganicGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        DefaultDefinitionClass aType = new DefaultDefinitionClass();

        await Navigation.PushAsync(new MenuListCompanyPage(aType.WasteOrganic, lblWasteOrg.Text));
    }
}
