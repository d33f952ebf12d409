/*
 * Decides at startup where the app goes next, and when the user is a sampler it first downloads
 * reference data with a progress bar. CheckForUpdate reads the stored credentials and the
 * development flag. It sends an expired password to ChangePasswordPage and a pending update to the
 * store. Otherwise it calls LoadData with the user's document id. LoadData runs each download step
 * in turn: it starts the step once, then polls DevelopmentClass.GetLoadingValue until the value
 * reaches 100. When the steps are done it replaces Application.Current.MainPage according to the
 * stored account type.
 */
using ZentaRa.AppPages.DefaultClass.DBConn;
using ZentaRa.AppPages.MenuPages.AccountPages;

namespace ZentaRa.AppPages.Login
{
    public partial class LoadingPage : ContentPage
	{
		public LoadingPage ()
		{
			InitializeComponent ();
            // The call is not awaited, so the constructor returns and the page is shown while the
            // checks run.
            CheckForUpdate();
		}

        /// <summary>
        /// Each outcome is reached through a single branch: a password change, the store after an
        /// update alert, LoadData, or an error alert when there are neither credentials nor a
        /// development login.
        /// </summary>
        public async void CheckForUpdate()
        {
            actLoading.IsVisible = true;
            lblLoading.IsVisible = true;

            bool HasToChangePassword = false;

            DefaultClass.User.GetUserInfo userInfo = new DefaultClass.User.GetUserInfo();
            ModelClass.CredentialClass user = await userInfo.GetCredential();

            DefaultClass.DevelopmentClass dev = new DefaultClass.DevelopmentClass();
            // When this is true, the password-age check is skipped and startup continues even if
            // no credentials are stored.
            bool IsDevelopmentInDB = await dev.CheckIFAdminIsLogin();

            if (user != null && !IsDevelopmentInDB)
            {
                // The password expires three calendar months after the last change. For example, a
                // change on 10 January makes the user change it again from 10 April onward.
                if (DateTime.Today >= user.LastTimePasswordChanged.AddMonths(3))
                {
                    HasToChangePassword = true;
                }
            }
            // When there are no credentials and no development login, the else branch only shows
            // an error alert, and the page stays on screen.
            if(user != null || IsDevelopmentInDB)
            {
                if (HasToChangePassword)
                {
                    // In this branch user is non-null, because HasToChangePassword is only set
                    // inside the user != null check above. The true argument is passed through to
                    // ChangePasswordPage as it stands.
                    Application.Current.MainPage = new NavigationPage(new ChangePasswordPage(user, true));
                }
                else
                {
                    DefaultClass.Develop.UpdateCheck updateCheck = new DefaultClass.Develop.UpdateCheck();
                    // The update check only runs when no password change is pending.
                    bool NewVersion = await updateCheck.CheckIfNeedToUpdate();

                    if (NewVersion)
                    {
                        actLoading.IsVisible = false;
                        lblLoading.IsVisible = false;

                        lblDownloading.Text = "È necessario scaricare gli aggiornamenti..";

                        DefaultClass.MessageBoxClass messageBox = new DefaultClass.MessageBoxClass();
                        string[] boxMessage = messageBox.UpdateAvailable();

                        await DisplayAlert(boxMessage[0], boxMessage[1], boxMessage[2]);

                        // After the alert is dismissed, this path opens the store and goes no
                        // further: no data is loaded and MainPage is not replaced.
                        updateCheck.GoToStore();
                    }
                    else
                    {
                        // In development mode without stored credentials, an empty document id is
                        // passed on to LoadData and then to GetUserInformation.
                        string credentialDocument = user != null ? user.User_DocumentId : string.Empty;
                        LoadData(credentialDocument);
                    }
                }
            }
            else
            {
                DefaultClass.MessageBoxClass messageBox = new DefaultClass.MessageBoxClass();
                string[] boxMessage = messageBox.ErrorDuringProcess();

                await DisplayAlert(boxMessage[0], boxMessage[1], boxMessage[2]);
            }
        }

        /// <summary>
        /// Prepares the local tables, asks for permissions once, then tests the Firestore
        /// connection. Only for the sampler account type does it download each data set with a
        /// progress loop. It then navigates by account type. Errors inside the download steps are
        /// logged and loading carries on to navigation; errors anywhere else show an alert and
        /// leave the page in place.
        /// </summary>
        private async void LoadData(string credentialDocument = null)
		{
            DefaultClass.SQLiteDBClass sqLiteDBClass = new DefaultClass.SQLiteDBClass();
            // The tables are created before any step that stores downloaded data.
            sqLiteDBClass.CreateAllTables();

            DefaultClass.DevelopmentClass developmentClass = new DefaultClass.DevelopmentClass();

            DefaultClass.ConnetionDBClass connetionDBClass = new DefaultClass.ConnetionDBClass();
            DefaultClass.ApplicationCurrentProprietiesClass applicationCurrentProprieties = new DefaultClass.ApplicationCurrentProprietiesClass();
            DefaultClass.ErrorClass errorClass = new DefaultClass.ErrorClass();

            // Sampler is the default when no account type has been saved in Preferences.
            string Type = applicationCurrentProprieties.AT_Sampler;

            try
            {
                if (Preferences.ContainsKey(applicationCurrentProprieties.Account_Type))
                { Type = Preferences.Get(applicationCurrentProprieties.Account_Type, null); }

                bool IsPermissionAsked = Preferences.ContainsKey(applicationCurrentProprieties.SettingsPermissionsAsked) ? Preferences.Get(applicationCurrentProprieties.SettingsPermissionsAsked, false) : false;

                if (!IsPermissionAsked)
                {
                    DefaultClass.Develop.PermissionQuery permissionQuery = new DefaultClass.Develop.PermissionQuery();
                    bool Accept = await permissionQuery.CheckAndAskPermission();

                    if (Accept)
                    {
                        // The flag is saved only when permissions are accepted, so a refusal means
                        // the request is made again on the next start.
                        Preferences.Set(applicationCurrentProprieties.SettingsPermissionsAsked, true);
                    }
                }

                actLoading.IsVisible = false;
                progressBar.IsVisible = true;

                DBConnection dbConnection = new DBConnection();
                Google.Cloud.Firestore.FirestoreDb? database = await dbConnection.GetDBConnection();
                // The result is a nullable bool, and only true counts as online; both false and
                // null take the offline branch.
                bool? IsConnectionAvailable = await dbConnection.TestConnection(database);

                if (IsConnectionAvailable == true)
                {
                    errorClass.PutAllErrorInDB();

                    // Any other account type, including admin, skips all downloads and goes
                    // straight to navigation.
                    if (Type == applicationCurrentProprieties.AT_Sampler)
                    {
                        #region Load rilevatore
                        try
                        {
                            // This is called once before the first loop. Every loop below reads
                            // its progress back through GetLoadingValue.
                            developmentClass.CreateLoadingValue();

                            actLoading.IsVisible = false;
                            progressBar.IsVisible = true;

                            lblDownloading.Text = "Carico informazioni..";

                            ModelClass.LoadingModel loadingModel = new ModelClass.LoadingModel();

                            // If no user record comes back, every download step is skipped, but
                            // the navigation below still runs.
                            ModelClass.UserDBClass? user = await connetionDBClass.GetUserInformation(credentialDocument, database);

                            if (user != null)
                            {
                                DefaultClass.DBConn.GetDefaultDataFromDB getDefaultDataFromDB = new DefaultClass.DBConn.GetDefaultDataFromDB();

                                DefaultClass.DBConn.DBDefinition dBDefinition = new DefaultClass.DBConn.DBDefinition();

                                bool LoadingAllreadyStared = false;
                                double Percentage = 0;
                                #region Coltura suolo
                                lblLoading.Text = "Carico colture suoli..";

                                // Each step follows the same pattern. The loader is started once,
                                // guarded by LoadingAllreadyStared, and the loop then polls the
                                // progress value. The loop ends only when GetLoadingValue returns
                                // 100 or more, so a step that never reports 100 keeps the page
                                // here.
                                while (Percentage < 100)
                                {
                                    if (!LoadingAllreadyStared)
                                    {
                                        LoadingAllreadyStared = true;
                                        // The call is not awaited, which lets the loop poll
                                        // progress while the crop data is being fetched and
                                        // stored.
                                        getDefaultDataFromDB.GetAndStoreCrop(database, dBDefinition.SoilCropCollection, dBDefinition.LastModify);
                                    }

                                    Percentage = await developmentClass.GetLoadingValue();
                                    // This maps the 0–100 value onto the bar's 0–1 range with a
                                    // 100 ms animation; for example, 45 becomes 0.45. Awaiting the
                                    // animation also spaces out the polls.
                                    _ = await progressBar.ProgressTo(Percentage / 100, 100, Easing.CubicOut);
                                }
                                #endregion

                                #region Ibrid Suolo
                                LoadingAllreadyStared = false;
                                Percentage = 0;

                                lblLoading.Text = "Carico ibridi suoli..";

                                while (Percentage < 100)
                                {
                                    if (!LoadingAllreadyStared)
                                    {
                                        LoadingAllreadyStared = true;
                                        getDefaultDataFromDB.GetAndStoreIbrid(database, dBDefinition.SoilIbridCollection, dBDefinition.LastModify);
                                    }

                                    Percentage = await developmentClass.GetLoadingValue();
                                    _ = await progressBar.ProgressTo(Percentage / 100, 100, Easing.CubicOut);
                                }
                                #endregion

                                #region Fertilizzante suolo
                                LoadingAllreadyStared = false;
                                Percentage = 0;

                                lblLoading.Text = "Carico fertilizzanti suoli..";

                                while (Percentage < 100)
                                {
                                    if (!LoadingAllreadyStared)
                                    {
                                        LoadingAllreadyStared = true;
                                        getDefaultDataFromDB.GetOrganicFertOrgName(database, dBDefinition.SoilOrganicFertCollection, dBDefinition.LastModify);
                                    }

                                    Percentage = await developmentClass.GetLoadingValue();
                                    _ = await progressBar.ProgressTo(Percentage / 100, 100, Easing.CubicOut);
                                }
                                #endregion

                                #region Frequenza fertilizzante suolo
                                LoadingAllreadyStared = false;
                                Percentage = 0;

                                lblLoading.Text = "Carico frequenza fertilizzanti suoli..";

                                while (Percentage < 100)
                                {
                                    if (!LoadingAllreadyStared)
                                    {
                                        LoadingAllreadyStared = true;
                                        getDefaultDataFromDB.GetOrganicFertOrgFrequency(database, dBDefinition.SoilOrganicFertFrequencyCollection, dBDefinition.LastModify);
                                    }

                                    Percentage = await developmentClass.GetLoadingValue();
                                    _ = await progressBar.ProgressTo(Percentage / 100, 100, Easing.CubicOut);
                                }
                                #endregion

                                #region Periodo fertilizzante suolo
                                LoadingAllreadyStared = false;
                                Percentage = 0;

                                lblLoading.Text = "Carico periodo fertilizzanti suoli..";

                                while (Percentage < 100)
                                {
                                    if (!LoadingAllreadyStared)
                                    {
                                        LoadingAllreadyStared = true;
                                        getDefaultDataFromDB.GetOrganicFertOrgPeriod(database, dBDefinition.SoilOrganicFertPeriodCollection, dBDefinition.LastModify);
                                    }

                                    Percentage = await developmentClass.GetLoadingValue();
                                    _ = await progressBar.ProgressTo(Percentage / 100, 100, Easing.CubicOut);
                                }
                                #endregion

                                #region Prodotto Forage
                                LoadingAllreadyStared = false;
                                Percentage = 0;

                                lblLoading.Text = "Carico prodotti foraggi..";

                                while (Percentage < 100)
                                {
                                    if (!LoadingAllreadyStared)
                                    {
                                        LoadingAllreadyStared = true;
                                        getDefaultDataFromDB.GetProductsForage(database, dBDefinition.ForageProductCollection, dBDefinition.LastModify);
                                    }

                                    Percentage = await developmentClass.GetLoadingValue();
                                    _ = await progressBar.ProgressTo(Percentage / 100, 100, Easing.CubicOut);
                                }
                                #endregion

                                #region Addittivo microbiologico forage
                                LoadingAllreadyStared = false;
                                Percentage = 0;

                                lblLoading.Text = "Carico addittivi foraggi..";

                                while (Percentage < 100)
                                {
                                    if (!LoadingAllreadyStared)
                                    {
                                        LoadingAllreadyStared = true;
                                        getDefaultDataFromDB.GetAndStoreMicrobiologicalAdditive(database, dBDefinition.ForageMicrobiologicalAdditiveCollection, dBDefinition.LastModify);
                                    }

                                    Percentage = await developmentClass.GetLoadingValue();
                                    _ = await progressBar.ProgressTo(Percentage / 100, 100, Easing.CubicOut);
                                }
                                #endregion

                                #region Ibrid Forage
                                LoadingAllreadyStared = false;
                                Percentage = 0;

                                lblLoading.Text = "Carico ibridi foraggi..";

                                while (Percentage < 100)
                                {
                                    if (!LoadingAllreadyStared)
                                    {
                                        LoadingAllreadyStared = true;
                                        getDefaultDataFromDB.GetAndStoreForageIbridVariety(database, dBDefinition.ForageIbridVarietyCollection, dBDefinition.LastModify);
                                    }

                                    Percentage = await developmentClass.GetLoadingValue();
                                    _ = await progressBar.ProgressTo(Percentage / 100, 100, Easing.CubicOut);
                                }
                                #endregion

                                #region Lista Aziende
                                LoadingAllreadyStared = false;
                                Percentage = 0;

                                lblLoading.Text = "Carico lista aziende..";

                                while (Percentage < 100)
                                {
                                    if (!LoadingAllreadyStared)
                                    {
                                        LoadingAllreadyStared = true;
                                        // Unlike the other steps, this one is awaited, so polling
                                        // starts only after it returns. It passes a cutoff 1000
                                        // days before today.
                                        await getDefaultDataFromDB.GetCompanyList(database, user.User_Document, dBDefinition.CompanyCollection, dBDefinition.LastModifyCompany, DateTime.Today.AddDays(-1000));
                                    }

                                    Percentage = await developmentClass.GetLoadingValue();
                                    _ = await progressBar.ProgressTo(Percentage / 100, 100, Easing.CubicOut);
                                }
                                #endregion

                                LoadingAllreadyStared = false;
                                Percentage = 0;

                                DefaultClass.DefaultDefinitionClass defaultDefinitionClass = new DefaultClass.DefaultDefinitionClass();

                                // User_Can_Load is split on the shared separator into the list
                                // passed to GetUsersUnderBoss. This step has no progress loop. If
                                // the field is null, Split throws and the inner catch skips the
                                // waiting-room steps.
                                getDefaultDataFromDB.GetUsersUnderBoss(database, dBDefinition.CredentialCollection, user.User_Can_Load.Split(defaultDefinitionClass.Separetor), user.User_Document);

                                #region Sala d'attesa

                                lblLoading.Text = "Carico sala d'attesa..";
                                while (Percentage < 100)
                                {
                                    if (!LoadingAllreadyStared)
                                    {
                                        lblDownloading.Text = "Carico sala d'attesa 1..";

                                        LoadingAllreadyStared = true;
                                        // The returned task is discarded; completion is tracked
                                        // only through the polled loading value.
                                        _ = connetionDBClass.GetAllWaitingSamplesFromDB();
                                    }

                                    Percentage = await developmentClass.GetLoadingValue();
                                    _ = await progressBar.ProgressTo(Percentage / 100, 100, Easing.CubicOut);
                                }

                                LoadingAllreadyStared = false;
                                Percentage = 0;

                                while (Percentage < 100)
                                {
                                    if (!LoadingAllreadyStared)
                                    {
                                        lblDownloading.Text = "Carico sala d'attesa 2..";

                                        LoadingAllreadyStared = true;
                                        // The second waiting-room stage starts only after the
                                        // first stage's loop has seen 100.
                                        connetionDBClass.SetAllWaitingSamples();
                                    }

                                    Percentage = await developmentClass.GetLoadingValue();
                                    _ = await progressBar.ProgressTo(Percentage / 100, 100, Easing.CubicOut);
                                }
                                #endregion
                            }
                        }
                        catch (Exception ex)
                        {
                            // The error is only logged, and execution continues to navigation with
                            // whatever data was stored before the failure.
                            errorClass.PublicErrorInDB(ex.ToString());
                        }
                        #endregion
                    }
                }
                else
                {
                    await Task.Delay(500);
                    int i = 0;

                    while (i < 0)
                    {
                        await progressBar.ProgressTo(i / 100, 100, Easing.CubicOut);
                        await Task.Delay(500);
                    }

                    // The offline notice is shown as a long-duration toast with a 14-point text
                    // size.
                    CommunityToolkit.Maui.Core.IToast toast = CommunityToolkit.Maui.Alerts.Toast.Make("Connessione assente. Impossibile aggiornare i dati.", CommunityToolkit.Maui.Core.ToastDuration.Long, 14);
                    // The token cancels the show call after 5000 ms.
                    CancellationTokenSource cancellationTokenSource = new CancellationTokenSource(5000);

                    await toast.Show(cancellationTokenSource.Token);
                }

                // Navigation happens whether or not the connection succeeded. An account type that
                // is neither sampler nor admin leaves this page in place with the progress bar
                // hidden.
                if (Type == applicationCurrentProprieties.AT_Sampler)
                {
                    Application.Current.MainPage = new NavigationPage(new MainPage());
                }
                else if (Type == applicationCurrentProprieties.AT_Admin)
                {
                    Application.Current.MainPage = new NavigationPage(new AppPages.AdminPages.AdminPage());
                }

                progressBar.IsVisible = false;
            }
            catch (Exception ex)
            {
                // Any failure outside the download steps, including the permission request and the
                // connection test, lands here. No navigation follows.
                errorClass.PublicErrorInDB(ex.ToString());

                DefaultClass.MessageBoxClass messageBox = new DefaultClass.MessageBoxClass();
                string[] boxMessage = messageBox.ErrorDuringProcess();

                await DisplayAlert(boxMessage[0], boxMessage[1], boxMessage[2]);
            }
        }
	}
}
