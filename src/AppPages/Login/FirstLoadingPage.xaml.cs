/*
 * Startup page that uses stored preferences to choose between wiping and rebuilding the local
 * SQLite tables before showing the login page, or refreshing the admin flag and checking
 * credentials. The constructor forces the light theme and starts the async check. A re-login date
 * and an instruction value, both kept in Preferences, drive the choice. When either is stale, the
 * tables are deleted and recreated, and both preferences are set for another fourteen days.
 */
namespace ZentaRa.AppPages.Login;

using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.DefaultClass.DBConn;

using CommunityToolkit.Maui.Core;

using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;

using Colors = Microsoft.Maui.Graphics.Colors;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class FirstLoadingPage : ContentPage
{
    public FirstLoadingPage()
    {
        this.InitializeComponent();
        Application.Current.UserAppTheme = AppTheme.Light;
        CheckForInstruction();
    }

    private async void CheckForInstruction()
    {
        // Yielding lets the constructor return before the preference and database work continues.
        await Task.Yield();
        ApplicationCurrentProprietiesClass acpc = new();
        int checkValue = 4;
        int val = 0;
        // The default date lies two weeks in the past, so a missing or unparsable stored date
        // counts as expired and forces the reset path.
        DateTime passCheck = DateTime.Today.AddDays(-14);

        if (Preferences.ContainsKey(acpc.WhenToLoginAgain))
        {
            if (
                DateTime.TryParse(
                    Preferences.Get(acpc.WhenToLoginAgain, passCheck).ToString(),
                    out DateTime whenToLoginAgain))
            {
                passCheck = whenToLoginAgain;
            }
        }

        // For example, a stored date of tomorrow leads to reading the instruction value, and a
        // stored 4 takes the normal path. A date of today or earlier leaves val at 0, which
        // triggers the reset.
        if (passCheck <= DateTime.Today)
        {
            val = 0;
        }
        else if (Preferences.ContainsKey(acpc.CheckForStartInstruction))
        {
            val = int.TryParse(
                Preferences
                    .Get(acpc.CheckForStartInstruction, val)
                    .ToString(),
                out int result)
                    ? result
                    : val;
        }

        if (val != checkValue)
        {
            SQLiteDBClass scdb = new();

            // If deletion reports failure, no preference is reset and no navigation happens.
            if (await scdb.DeleteAllTables())
            {
                Preferences.Set(acpc.WhenToLoginAgain, DateTime.Today.AddDays(14));
                Preferences.Set(acpc.CheckForStartInstruction, checkValue);
                scdb.CreateAllTables();
                GoToLoginPage();
            }
        }
        else
        {
            // Neither call is awaited, so the navigation in CheckCredential may run before the
            // admin flag is stored.
            CheckAdmin();
            CheckCredential();
        }
    }

    private void GoToLoginPage(bool login = false)
    {
        DevelopmentClass dc = new();

        dc.RegTask(2000);

        // True opens the loading page and false opens the login page.
        if (login)
        {
            Application.Current.MainPage = new LoadingPage();
        }
        else
        {
            Application.Current.MainPage = new LoginPage();
        }
    }

    private async void CheckAdmin()
    {
        try
        {
            DevelopmentClass dc = new();
            ApplicationCurrentProprietiesClass acpc = new();

            if (await dc.CheckIFAdminIsLogin())
            {
                Preferences.Set(acpc.IfAdminLogin, true);
            }
            else
            {
                Preferences.Set(acpc.IfAdminLogin, false);
            }
        }
        catch (Exception ex)
        {
            ErrorClass ec = new();
            ec.PublicErrorInDB(ex.ToString());
        }
    }

    private async void CheckCredential()
    {
        try
        {
            bool login = true;
            DBConnection conn = new();

            // If the connection test fails, the login state falls back to the DevelopmentClass
            // check, so the initial true is always replaced.
            if (await conn.TestConnection(null))
            {
                ConnetionDBClass ccdb = new();
                login = await ccdb.CheckIfCredentialExists(null);
            }
            else
            {
                DevelopmentClass dc = new();
                login = await dc.CheckIFIsLogin();
            }

            GoToLoginPage(login);
        }
        catch (Exception ex)
        {
            // After an exception is logged, no navigation happens and this page stays shown.
            ErrorClass ec = new();
            ec.PublicErrorInDB(ex.ToString());
        }
    }
}
