/*
 * Shows the logged-in user's name and profile picture, and lets the user replace the picture from
 * the gallery. Each time the page appears, it reads the logged-in credential from the local SQLite
 * database and keeps it in a field. The image picker and the settings link both depend on that
 * field. A new photo is saved to the cache directory, encoded as base64, stored through the
 * user-info helper and displayed. Errors are logged to the database and reported with an alert.
 */
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.DefaultClass.User;
using ZentaRa.AppPages.DefaultView;
using ZentaRa.AppPages.DefaultView.Settings;
using ZentaRa.AppPages.MenuPages.AccountPages;
using ZentaRa.AppPages.ModelClass;
using CommunityToolkit.Maui.Core.Primitives;
using CommunityToolkit.Maui.Extensions;
using CommunityToolkit.Maui.Storage;
using CommunityToolkit.Maui.Views;
using Google.Cloud.Firestore;

using Microsoft.Maui.Controls.Shapes;
using SQLite;
using Path = System.IO.Path;

namespace ZentaRa.AppPages.MenuPages;

public partial class AccountPage : ContentPage
{
    /// <summary>
    /// Set by GetInformation. It stays null when no stored credential has IsLogin set.
    /// </summary>
    CredentialClass? credentialClass;
	public AccountPage()
	{
		InitializeComponent();
    }
   
    /// <summary>
    /// Runs on every appearance, so the name and image are reloaded whenever the page comes back
    /// into view.
    /// </summary>
    private void ContentPage_Appearing(object sender, EventArgs e)
    {
       GetInformation();
    }

    /// <summary>
    /// Being async void, it cannot be awaited. The label and image are filled only after the
    /// database queries complete.
    /// </summary>
    public async void GetInformation()
    {
        DevelopmentClass developmentClass = new DevelopmentClass();
        var conn = new SQLiteDBClass().QueryConfigWaitingRoom();

        var credential = conn.Table<CredentialClass>();
        // The count check comes first because sqlite-net's FirstAsync throws when the query
        // returns no rows.
        if (await credential.Where(credential => credential.IsLogin == true).CountAsync() > 0)
        {
            var isLoginCredential = await credential.Where(credential => credential.IsLogin == true).FirstAsync();

            credentialClass = isLoginCredential;

            lblName.Text = $"{credentialClass.Name} {credentialClass.Surname}";
            // Image holds base64 text, the same form that imgAccount_Clicked writes when a new
            // photo is picked.
            imgAccount.Source = developmentClass.GetImageSource(credentialClass.Image); 
        }
    }

    private async void imgAccount_Clicked(object sender, EventArgs e)
    {
        try
        {
            ImageButton? button = sender as ImageButton;
            // Disabled so a second tap cannot open another picker while this one runs. It is
            // re-enabled at the end or in the catch block.
            button.IsEnabled = false;

            var permissionQuery = new DefaultClass.Develop.PermissionQuery();

            if (await permissionQuery.CheckPermissionStorageRead() is PermissionStatus.Granted)
            {
                FileResult? fileResult = await MediaPicker.PickPhotoAsync(new MediaPickerOptions { Title = "Seleziona Foto" });

                if (fileResult is not null )
                {
                    // Salva l'immagine nella cache locale
                    using (var stream = await fileResult.OpenReadAsync())
                    using (var memory = new MemoryStream())
                    {
                        // The photo is buffered in memory so the same bytes can be written to the
                        // cache file and then encoded.
                        stream.CopyTo(memory);
                        // The cache file takes the picked file's name, and File.Create overwrites
                        // an earlier copy with that name.
                        var imagePath = Path.Combine(FileSystem.CacheDirectory, fileResult.FileName);
                        using (var newStream = File.Create(imagePath))
                        {
                            // CopyTo left the position at the end, so without this rewind nothing
                            // would be copied to the file.
                            memory.Position = 0;
                            await memory.CopyToAsync(newStream);
                        }
                        // Converti l'immagine in una stringa base64
                        string base64Image = Convert.ToBase64String(memory.ToArray());

                        if (!string.IsNullOrEmpty(base64Image))
                        {
                            SetUserInfo setUserInfo = new SetUserInfo();

                            // The cached field is updated in memory too, so the settings page
                            // later receives the new image.
                            credentialClass.Image = base64Image;
                            setUserInfo.SaveUserImage(credentialClass);

                            DevelopmentClass developmentClass = new DevelopmentClass();
                            imgAccount.Source = developmentClass.GetImageSource(base64Image);
                        }
                    }
                }
            }
            else
            {
                MessageBoxClass messageBoxClass = new MessageBoxClass();

                var authorizeGalleryMessage = messageBoxClass.AuthorizeGallery();

                // The four entries are used as title, message, accept and cancel. The answer is
                // true when accept is chosen.
                bool answer = await Application.Current.MainPage.DisplayAlert(authorizeGalleryMessage[0], authorizeGalleryMessage[1], authorizeGalleryMessage[2], authorizeGalleryMessage[3]);
                if (answer)
                {
                    await Navigation.PushAsync(new PermissionsSettingsPage());
                }
            }

            button.IsEnabled = true;
        }
        catch (Exception ex)
        {
            // The full exception text, including the stack trace, is stored before the user sees a
            // generic error.
            ErrorClass errorClass = new ErrorClass();
            errorClass.PublicErrorInDB(ex.ToString());

            (sender as ImageButton).IsEnabled = true;
            MessageBoxClass messageBoxClass = new MessageBoxClass();
            var errorMessage = messageBoxClass.ErrorDuringProcess();
            await DisplayAlert(errorMessage[0], errorMessage[1], errorMessage[2]);
        }
    }

    private async void Company_Tapped(object sender, TappedEventArgs e)
    {
        await Navigation.PushAsync(new ListCompanyPage(true));
    }

    private async void Settings_Tapped(object sender, TappedEventArgs e)
    {
        // Tapping does nothing until a logged-in credential has been loaded.
        if (credentialClass is not null)
        {
            await Navigation.PushAsync(new SettingsPage(credentialClass));
        }
    }
}
