/*
 * Handles the login form. It checks that both fields are filled, resets the admin-login state and
 * tests the connection. It then validates the credentials through ConnetionDBClass. On success it
 * stores a re-login date and hands control to LoadingPage; otherwise it shows a message.
 */
using ZentaRa.AppPages.AdminPages;
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.DefaultClass.DBConn;

namespace ZentaRa.AppPages.Login
{
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();
            string NA = AppInfo.Current.Name;

            string PN = AppInfo.Current.PackageName;
            string VS = AppInfo.Current.VersionString;
            string BS = AppInfo.Current.BuildString;
        }

        /// <summary>
        /// Blank email or password never reach the database; they only set the label text.
        /// </summary>
        private async void btnLogin_Clicked(object sender, EventArgs e)
        {
            aciLogin.IsVisible = true;
            aciLogin.IsRunning = true;

            if (!string.IsNullOrEmpty(txtEmail.Text) && !string.IsNullOrEmpty(txtPassword.Text))
            {
                lblLogin.IsVisible = false;

                ConnetionDBClass connetionDBClass = new ConnetionDBClass();

                try
                {
                    // The admin-login state is reset before the connection test, so it is already
                    // false when the test or the login fails.
                    connetionDBClass.SetAdmimLoginToFalse();

                    DBConnection dBConnection = new DBConnection();

                    // Here the connection test receives null rather than an open database, unlike
                    // in LoadingPage.
                    bool? IsConnectionAvailable = await dBConnection.TestConnection(null);
                    if (IsConnectionAvailable == true)
                    {
                        bool Login = await connetionDBClass.CheckLogin(txtEmail.Text, txtPassword.Text);

                        if (Login)
                        {
                            ApplicationCurrentProprietiesClass applicationCurrentProprieties = new ApplicationCurrentProprietiesClass();
                            // The next required login date is stored as today plus 14 days; a
                            // login on 1 March stores 15 March.
                            Preferences.Set(applicationCurrentProprieties.WhenToLoginAgain, DateTime.Today.AddDays(14));

                            // LoadingPage replaces MainPage directly, without a NavigationPage,
                            // and its constructor starts the startup checks at once.
                            Application.Current.MainPage = new LoadingPage();
                        }
                        else
                        {
                            lblLogin.Text = "Credenziali errate";
                            lblLogin.IsVisible = true;
                        }
                    }
                    else
                    {
                        MessageBoxClass messageBox = new MessageBoxClass();
                        string[] boxMessage = messageBox.AnyConnenction();

                        await DisplayAlert(boxMessage[0], boxMessage[1], boxMessage[2]);
                    }
                }
                catch (Exception ex)
                {
                    ErrorClass errorClass = new ErrorClass();
                    errorClass.PublicErrorInDB(ex.ToString());

                    MessageBoxClass messageBox = new MessageBoxClass();
                    string[] boxMessage = messageBox.ErrorDuringProcess();

                    await DisplayAlert(boxMessage[0], boxMessage[1], boxMessage[2]);
                }
            }
            else
            {
                lblLogin.Text = "Login incompleto.";
                lblLogin.IsVisible = true;
            }

            // The spinner is hidden on every path, after any alert has been dismissed.
            aciLogin.IsVisible = false;
            aciLogin.IsRunning = false;
        }
    }
}
