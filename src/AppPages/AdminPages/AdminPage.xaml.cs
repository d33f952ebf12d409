/*
 * Admin home page that, each time it appears, reads the first credential row flagged as
 * admin-logged-in from a local SQLite database and shows its name and image. That row is kept in a
 * field that the photo and change-password handlers reuse. Picking a photo caches a copy of the
 * file, stores the image as base64 on the credential and saves it. Most tap handlers push another
 * page, but the parameters handler builds its menu page in code. Logout clears the admin flag,
 * deletes locally stored samples and replaces the main page with the login page.
 */
using ZentaRa.AppPages.AdminPages.AdminHomePages;
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.DefaultClass.User;
using ZentaRa.AppPages.DefaultView;
using ZentaRa.AppPages.Login;
using ZentaRa.AppPages.MenuPages.AccountPages;
using ZentaRa.AppPages.ModelClass;
using SQLite;

namespace ZentaRa.AppPages.AdminPages
{
    public partial class AdminPage : ContentPage
    {
        /// <summary>
        /// Set only by GetInformation, so it holds whatever row was loaded on the most recent
        /// appearance.
        /// </summary>
        CredentialClass? credentialClass;

        public AdminPage()
        {
            InitializeComponent();
            // Sets the theme on Application.Current, so light mode applies to the whole app, not
            // just this page.
            Application.Current.UserAppTheme = AppTheme.Light;
        }

        void ContentPage_Appearing(object? sender, EventArgs e)
        {
            // Runs on every appearance, so returning from a pushed page reloads the name and
            // image.
            GetInformation();
        }

        /// <summary>
        /// Callers cannot await this method; any exception is caught below and logged through
        /// ErrorClass.
        /// </summary>
        public async void GetInformation()
        {
            DevelopmentClass dClass = new();
            SQLiteDBClass sQLiteDBClass = new();

            ApplicationCurrentProprietiesClass acpClass = new();

            try
            {
                SQLiteAsyncConnection connection = sQLiteDBClass.QueryConfigWaitingRoom();
                AsyncTableQuery<CredentialClass> credentialProp = connection.Table<CredentialClass>();

                // The count is checked first because FirstAsync throws when no row matches; with
                // zero rows the labels and field keep their previous values.
                if (await credentialProp.Where(c => c.IsAdminLogin == true).CountAsync() > 0)
                {
                    // If several rows carry the flag, only the first one returned is used.
                    credentialClass = await credentialProp.Where(c => c.IsAdminLogin == true).FirstAsync();

                    if (credentialClass != null)
                    {
                        lblName.Text = credentialClass.Name + " " + credentialClass.Surname;
                        imgAccount.Source = dClass.GetImageSource(credentialClass.Image);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorClass errorClass = new();
                errorClass.PublicErrorInDB(ex.ToString());
            }
        }

        async void imgAccount_Clicked(object? sender, EventArgs e)
        {
            try
            {
                (sender as ImageButton)!.IsEnabled = false;

                var result = await MediaPicker.Default.PickPhotoAsync(new MediaPickerOptions
                {
                    Title = "Seleziona Foto"
                });

                // The result is null when the user cancels the picker, and then nothing is
                // changed.
                if (result != null)
                {
                    using Stream stream = await result.OpenReadAsync();
                    {
                        using MemoryStream ms = new();
                        // The photo is copied into memory once so the same bytes can be written to
                        // the cache file and encoded to base64.
                        stream.CopyTo(ms);

                        string myFile = Path.Combine(FileSystem.CacheDirectory, result.FileName);
                        using (FileStream localFileStream = File.Create(myFile))
                        {
                            // CopyTo left the position at the end; without this reset the cached
                            // file would be written empty.
                            ms.Position = 0;
                            await ms.CopyToAsync(localFileStream);
                        }

                        // ToArray returns the whole buffer regardless of Position.
                        var newImageString = System.Convert.ToBase64String(ms.ToArray());

                        if (!string.IsNullOrEmpty(newImageString))
                        {
                            SetUserInfo setUserInfo = new();

                            credentialClass!.Image = newImageString;
                            // The in-memory credential is updated before saving, so later handlers
                            // see the new image without a reload.
                            setUserInfo.SaveUserImage(credentialClass, null);

                            DevelopmentClass dClass = new();
                            imgAccount.Source = dClass.GetImageSource(newImageString);
                        }
                    }
                }

                (sender as ImageButton)!.IsEnabled = true;
            }
            catch (Exception ex)
            {
                ErrorClass errorClass = new();
                errorClass.PublicErrorInDB(ex.ToString());

                (sender as ImageButton)!.IsEnabled = true;
                MessageBoxClass messageBox = new();
                // The array is read as title, message and button text, in that order.
                string[] msg = messageBox.ErrorDuringProcess();
                await DisplayAlert(msg[0], msg[1], msg[2]);
            }
        }

        async void ListUsers_Tapped(object? sender, TappedEventArgs e)
        {
            await Navigation.PushAsync(new SelectUserPage());
        }

        async void ChangePassword_Tapped(object? sender, TappedEventArgs e)
        {
            await Navigation.PushAsync(new ChangePasswordPage(credentialClass!, false));
        }

        async void ManageUserGestureRecognizer_Tapped(object? sender, TappedEventArgs e)
        {
            await Navigation.PushAsync(new ManageUsers());
        }

        async void ManageCompanyRecognizer_Tapped(object? sender, TappedEventArgs e)
        {
            await Navigation.PushAsync(new ManageCompany());
        }

        async void ManageParametersRecognizer_Tapped(object? sender, TappedEventArgs e)
        {
            //Use the ClassId to pass the parameter
            DefaultDefinitionClass ddClass = new();
            // One row is added per entry in the two arrays below.
            ContentPage tempPage = new();

            ScrollView scroll = new() { BackgroundColor = Colors.GhostWhite };
            tempPage.Content = scroll;

            VerticalStackLayout vsMenu = new()
            {
                BackgroundColor = Colors.White
            };
            scroll.Content = vsMenu;

            // This array and valueMenu are parallel by index: adding an entry to only one of them
            // misaligns labels and values or throws when indexing valueMenu.
            string[] templateMenu = [
                "Foraggio - Prodotti",
                "Foraggio - Ibridi",
                "Foraggio - Addittivi",
                "Suolo - Coltura",
                "Suolo - Ibrido",
                "Suolo - Fert.Organico",
                "Suolo - Fert.Organico frequenza",
                "Suolo - Fert. Organico periodo"
            ];

            string[] valueMenu = [
                ddClass.AdParForageCrop,
                ddClass.AdParForageIbrid,
                ddClass.AdParForageAddittiv,
                ddClass.AdParSoilCrop,
                ddClass.AdParSoilIbrid,
                ddClass.AdParSoilFertOrganic,
                ddClass.AdParSoilFertOrganicFrequency,
                ddClass.AdParSoilFertOrganicPeriod
            ];

            for (int i = 0; i < templateMenu.Length; i++)
            {
                HorizontalStackLayout hsl = new()
                {
                    HeightRequest = 60,
                    ClassId = templateMenu[i] + ddClass.Separetor + valueMenu[i]

                };

                hsl.Add(new Label
                {
                    Text = templateMenu[i],
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(15, 0, 0, 0)
                });

                TapGestureRecognizer tgr = new();
                // The handler captures the hsl declared inside this iteration, so each row reads
                // its own ClassId.
                tgr.Tapped += async (s, e) =>
                {
                    string[] info = hsl.ClassId.Split(ddClass.Separetor);
                    await Navigation.PushAsync(new ManageParameters(info[0], info[1]));
                };
                hsl.GestureRecognizers.Add(tgr);
                vsMenu.Add(hsl);
                // A Line after each row acts as a divider between menu entries.
                vsMenu.Add(new Microsoft.Maui.Controls.Shapes.Line());
            }

            await Navigation.PushAsync(tempPage);
        }

        async void SearchSampleGestureRecognizer_Tapped(object? sender, TappedEventArgs e)
        {
            await Navigation.PushAsync(new AdminFindSamplePage());
        }

        async void ExportGestureRecognizer_Tapped(object? sender, TappedEventArgs e)
        {
            await Navigation.PushAsync(new AdminExportPage());
        }

        async void NewSamplesGestureRecognizer_Tapped(object? sender, TappedEventArgs e)
        {
            await Navigation.PushAsync(new NewSamplesPage());
        }

        void LogoutGestureRecognizer_Tapped(object? sender, TappedEventArgs e)
        {
            // The steps run in order: clear the admin flag, delete the stored samples, then set
            // MainPage. Setting MainPage discards the current navigation stack.
            ConnetionDBClass connect = new();
            connect.SetAdmimLoginToFalse();

            DevelopmentClass dClass = new();
            dClass.DeleteAllSamplesStoredInPhone(true);

            Application.Current!.MainPage = new LoginPage();
        }
    }
}
