/*
 * Shows a credential's name and account image, then on button press logs that credential in
 * locally before handing control to a loading page. The constructor keeps the passed credential in
 * a field that GetLoginInformation later marks as logged in and writes to SQLite. It updates the
 * row when one with the same Email exists, otherwise inserts. Any exception is logged through
 * ErrorClass and yields false, which shows an error alert instead of navigating.
 */
using ZentaRa.AppPages.DefaultClass;
using SQLite;

namespace ZentaRa.AppPages.AdminPages.AdminHomePages;
public partial class AdminUserPage : ContentPage
{
    private ModelClass.CredentialClass credentialClass;

    public AdminUserPage(ModelClass.CredentialClass cc)
	{
		InitializeComponent();

        credentialClass = cc;
        SetInformation(cc);
    }

    private void SetInformation(ModelClass.CredentialClass credential)
    {
        if (credential != null)
        {
            // The label is filled only when both parts are non-empty, e.g. Name "Ana" with an
            // empty Surname leaves it unchanged.
            if (!string.IsNullOrEmpty(credential.Name)
                && !string.IsNullOrEmpty(credential.Surname))
            {
                lblName.Text = $"{credential.Name}, {credential.Surname}";
            }

            DevelopmentClass developmentClass = new DevelopmentClass();
            imgAccount.Source = developmentClass.GetImageSource(credential.Image);
        }
    }

    private async void btnLogin_Clicked(object sender, EventArgs e)
    {
        DevelopmentClass developmentClass = new DevelopmentClass();
        // Runs before the login attempt, so it happens even when the save later fails.
        developmentClass.DeleteAllSamplesStoredInPhone(false);

        if(await GetLoginInformation())
        {
            Application.Current.MainPage = new Login.LoadingPage();
        }
        else
        {
            MessageBoxClass messageBoxClass = new MessageBoxClass();
            string[] message = messageBoxClass.ErrorDuringProcess();
            await this.DisplayAlert(message[0], message[1], message[2]);
        }
    }

    public async Task<bool> GetLoginInformation()
    {
        try
        {
            ApplicationCurrentProprietiesClass applicationCurrentProprieties = new ApplicationCurrentProprietiesClass();
            SQLiteDBClass sqliteDBClass = new SQLiteDBClass();
            SQLiteAsyncConnection db = sqliteDBClass.QueryConfigWaitingRoom();

            // The account type preference is set before the database work, so it stays set even if
            // an exception makes this return false.
            Preferences.Set(applicationCurrentProprieties.Account_Type, applicationCurrentProprieties.AT_Sampler);

            // Set on the shared field before the lookup so that both the update and the insert
            // store it.
            credentialClass.IsLogin = true;

            AsyncTableQuery<ModelClass.CredentialClass> CredentialClassASQ = db.Table<ModelClass.CredentialClass>();
            List<ModelClass.CredentialClass> credentialClasses = new List<ModelClass.CredentialClass>();
            credentialClasses = await CredentialClassASQ.Where(cc => cc.Email == credentialClass.Email).ToListAsync();

            // Matching is by Email only; any count above zero takes the update path.
            if (credentialClasses.Count > 0)
            {
                sqliteDBClass.UpdateData(db, credentialClass);
            }
            else
            {
                sqliteDBClass.InsertData(db, credentialClass);
            }

            return true;
        }
        catch (Exception ex)
        {
            ErrorClass errorClass = new ErrorClass();
            errorClass.PublicErrorInDB(ex.ToString());
        }

        return false;
    }
}
