/*
 * Lets the user replace the password stored in a CredentialClass. The save handler runs a chain of
 * checks, stopping at the first failure: the old password must match, the two new entries must
 * match, the new password must pass the Security strength check, and the database must be
 * reachable. It then asks the user to confirm, updates the remote credential document, writes the
 * credential to local SQLite and restarts at the login page. When opened because the password has
 * expired, the page removes the cancel option and shows an alert.
 */
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.DefaultClass.DBConn;
using ZentaRa.AppPages.ModelClass;
using SQLite;
using System.Collections.Generic;

namespace ZentaRa.AppPages.MenuPages.AccountPages;

public partial class ChangePasswordPage : ContentPage
{
    /// <summary>
    /// Credentials supplied by the caller; the old-password check reads them, and after a
    /// successful remote update they are changed and written to SQLite.
    /// </summary>
    CredentialClass credentialClass;
    public ChangePasswordPage(CredentialClass cc, bool passwordIsExpired = false)
	{
        InitializeComponent();
        credentialClass = cc;
        // Without the cancel button, an expired password can only be dealt with by saving
        // successfully.
        if (passwordIsExpired)
        {
            btnCancel.IsVisible = false;
            btnCancel.IsEnabled = false;

            // AlertChangePassord is async void, so the constructor returns without waiting for the
            // alert to be dismissed.
            AlertChangePassord();
        }
    }

    public async void AlertChangePassord()
    {
        MessageBoxClass messageBoxClass = new MessageBoxClass();
        // Message arrays hold the title, the message and the button text, in that order.
        string[] msg = messageBoxClass.MustChangePassword();
        await DisplayAlert(msg[0], msg[1], msg[2]);
    }

    private async void btnCancel_Clicked(object sender, EventArgs e)
    {
        await Navigation.PopAsync();
    }

    private async void btnSave_Clicked(object sender, EventArgs e)
    {
        try
        {
            MessageBoxClass messageBox = new MessageBoxClass();

            if (credentialClass != null)
            {
                // Each passed check hides its own warning label, so a warning from an earlier
                // attempt clears once that input is corrected.
                if (txtOldPassword.Text == credentialClass.Password)
                {
                    lblOldPassword.IsVisible = false;
                    if (txtNewPasswordOne.Text == txtNewPasswordTwo.Text)
                    {
                        lblNewPassword.IsVisible = false;
                        DefaultClass.Develop.Security searchStrongPassword = new DefaultClass.Develop.Security();
                        // Gets both the new and the current password; a false result shows
                        // brdAlert along with the criteria message.
                        if (searchStrongPassword.CheckIfPasswordIsSafety(txtNewPasswordOne.Text, credentialClass.Password))
                        {
                            brdAlert.IsVisible = false;

                            DBConnection testConnectionDB = new DBConnection();
                            // If the connection test fails, nothing is written and the
                            // no-connection message is shown.
                            if (await testConnectionDB.TestConnection(null))
                            {
                                string[] msgRequest = messageBox.ConfirmOperation();
                                // The four-element array supplies accept and cancel texts;
                                // choosing cancel leaves the page as it is, with no message.
                                if (await DisplayAlert(msgRequest[0], msgRequest[1], msgRequest[2], msgRequest[3]))
                                {
                                    var values = new Dictionary<string, object>
                                        {
                                            { "Password", txtNewPasswordOne.Text },
                                            { "LastTimePasswordChanged", DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Utc) }
                                        };

                                    DBOperation dBOperation = new DBOperation();
                                    DBDefinition definition = new DBDefinition();
                                    // Only the two dictionary fields are updated, on the document
                                    // that DocumentId identifies.
                                    bool answer = await dBOperation.UpdateParameterInDB(definition.CredentialCollection, credentialClass.DocumentId, values, null);

                                    if (answer)
                                    {
                                        // The local copy gets the same date before the credential
                                        // is saved to the SQLite store.
                                        credentialClass.LastTimePasswordChanged = DateTime.Today;

                                        SQLiteDBClass sQLiteDBClass = new SQLiteDBClass();
                                        SQLiteAsyncConnection connection = sQLiteDBClass.QueryConfigWaitingRoom();
                                        sQLiteDBClass.UpdateData(connection, credentialClass);

                                        string[] msg = messageBox.SuccessProcess();
                                        await DisplayAlert(msg[0], msg[1], msg[2]);
                                        // Replacing MainPage discards the whole navigation stack,
                                        // so the user has to sign in again.
                                        Application.Current.MainPage = new NavigationPage(new Login.LoginPage());
                                    }
                                    else
                                    {
                                        string[] msg = messageBox.ErrorDuringProcess();
                                        await DisplayAlert(msg[0], msg[1], msg[2]);
                                    }
                                }
                            }
                            else
                            {
                                string[] msg = messageBox.AnyConnenction();
                                await DisplayAlert(msg[0], msg[1], msg[2]);
                            }
                        }
                        else
                        {
                            brdAlert.IsVisible = true;

                            string[] msg = messageBox.PasswordCriteria();
                            await DisplayAlert(msg[0], msg[1], msg[2]);
                        }
                    }
                    else
                        lblNewPassword.IsVisible = true;
                }
                else
                    lblOldPassword.IsVisible = true;
            }
            else
            {
                // Null credentials give the generic error, because there is nothing to check
                // against.
                string[] msg = messageBox.ErrorDuringProcess();
                await DisplayAlert(msg[0], msg[1], msg[2]);
            }

        }
        catch(Exception ex)
        {
            ErrorClass errorClass = new ErrorClass();
            // The full exception text, including the stack trace, is logged before the generic
            // error is shown; the page stays open.
            errorClass.PublicErrorInDB(ex.ToString());

            MessageBoxClass messageBox = new MessageBoxClass();
            string[] msg = messageBox.ErrorDuringProcess();
            await DisplayAlert(msg[0], msg[1], msg[2]);
        }
    }
}
