/*
 * Account settings page that shows the app version and build, opens the map, password, permission
 * and store-update screens, and handles logout. Logout first clears the stored login flag and then
 * asks DevelopmentClass, via the awaited CheckIFAdminIsLogin, which way to go. If it returns true,
 * stored samples are deleted and the app restarts at FirstLoadingPage; otherwise it goes to
 * LoginPage. Any exception during logout is written through ErrorClass.
 */
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.DefaultClass.Develop;
using ZentaRa.AppPages.Login;
using ZentaRa.AppPages.ModelClass;

namespace ZentaRa.AppPages.MenuPages.AccountPages;

public partial class SettingsPage : ContentPage
{
	/// <summary>
	/// Credentials from the constructor, kept so they can be handed to ChangePasswordPage.
	/// </summary>
	CredentialClass credentialClass;
	public SettingsPage(CredentialClass credentialC)
	{
		InitializeComponent();

		credentialClass = credentialC;

		// For example, version 1.2 with build 5 shows "V 1.2,5".
		lblVersion.Text = "V " + Microsoft.Maui.ApplicationModel.AppInfo.Current.VersionString + ","+Microsoft.Maui.ApplicationModel.AppInfo.Current.BuildString;

	}
	private async void Maps_Tapped(object sender, TappedEventArgs e)
	{
        await Navigation.PushAsync(new AppPages.DefaultView.Settings.MapSettingsPage());
    }

    private async void ChangePassword_Tapped(object sender, TappedEventArgs e)
    {
        await Navigation.PushAsync(new ChangePasswordPage(credentialClass, false));
    }

    private async void Permissions_Tapped(object sender, TappedEventArgs e)
    {
        await Navigation.PushAsync(new AppPages.DefaultView.Settings.PermissionsSettingsPage());
    }

    private void CheckUpdates_Tapped(object sender, TappedEventArgs e)
    {
        UpdateCheck updateCheck = new();

        updateCheck.GoToStore();
    }

    /// <summary>
    /// Because this is an async void handler, the catch keeps logout exceptions from escaping
    /// unhandled.
    /// </summary>
    private async void btnLogOut_Clicked(object sender, EventArgs e)
    {
        try
        {
            // This runs before the admin check, so the flag is already false even if a later step
            // throws.
            SetLoginToFalse();

            DevelopmentClass developmentClass = new();

            if (await developmentClass.CheckIFAdminIsLogin())
            {
                	
                developmentClass.DeleteAllSamplesStoredInPhone(false);
															
                // Assigning MainPage instead of pushing a page discards the whole navigation
                // stack, so the user cannot go back to settings.
                Application.Current!.MainPage = new FirstLoadingPage();
					
            }
            else
            {
                Application.Current!.MainPage = new LoginPage();
            }

		}
        catch (Exception ex)
        {
            ErrorClass errorClass = new();

            errorClass.PublicErrorInDB(ex.ToString());
        }
    }

    //Metodo che setta il login a "false" per non mandare analisi che non dovrebbero essere inviate
    private void SetLoginToFalse()
    {
        SQLiteDBClass sQLiteDBClass = new();

        var dbConnection = sQLiteDBClass.QueryConfigWaitingRoom();

        ConnetionDBClass connetionDBClass = new();

        // Receives both the connection and the SQLiteDBClass instance that produced it.
        connetionDBClass.SetLoginToFalse(dbConnection, sQLiteDBClass);
    }
}
