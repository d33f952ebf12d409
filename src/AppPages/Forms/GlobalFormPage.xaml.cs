/*
 * Hosts exactly one sample form (soil, TAC, forage monitoring or organic waste), chosen by the
 * type string passed to the constructor, inside stackLayoutCast, and routes the page's buttons to
 * that form. Every button handler reads stackLayoutCast.Children[0], switches on its runtime type,
 * pulls the current values with GetFormData and hands them to helper classes. Those helpers
 * validate and upload the sample, move it to the waiting room, save it locally, or delete it. The
 * static db connection is set during construction and reused by the save and waiting-room paths.
 * The visibility of btnWaitingRoom also records whether the sample is already in the waiting room,
 * which changes what Send and Save do.
 */
using ZentaRa.AppPages.DefaultClass.Adapter;
using ZentaRa.AppPages.DefaultClass.DBConn;
using ZentaRa.AppPages.ModelClass.SamplesCollectionClass;
using ZentaRa.AppPages.ModelClass.SamplesWaitingRoom;
using Microsoft.Maui;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Layouts;
using SQLite;
using ZentaRa.AppPages.Forms.FormsPages;
using Microsoft.Maui.Networking;
using ZentaRa.AppPages.DefaultClass;
using Newtonsoft.Json;
using ZentaRa.AppPages.ModelClass;

namespace ZentaRa.AppPages.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GlobalFormPage : ContentPage
    {

        /// <summary>
        /// Static, so it is shared by every instance of this page; each new page overwrites it in
        /// LoadComponents, and the save and waiting-room paths always use the most recently
        /// assigned connection.
        /// </summary>
        private static SQLiteAsyncConnection db;

        /// <summary>
        /// Helper used for the local SQLite updates in btnSave_Clicked and SaveData.
        /// </summary>
        SQLiteDBClass sqliteDBClass = new SQLiteDBClass();

        public GlobalFormPage(string type, object oClass, SQLiteAsyncConnection database)
        {
            InitializeComponent();
            // LoadComponents is async void, so the constructor does not wait for it. The
            // assignment of db and the clearing of the container run before its first await, so
            // they finish before the constructor returns. The form itself is only added after the
            // background call completes.
            LoadComponents(type, oClass, database);
        }

        /// <summary>
        /// Method that loads operation based on sample type
        /// </summary>
        /// <param name="type">type of sample</param>
        /// <param name="oClass">waiting room class</param>
        /// <param name="database">local database connection</param>
        private async void LoadComponents(string type, object oClass,SQLiteAsyncConnection database)
        {
            db = database;
            // The container is hidden and emptied so no stale form shows while the new one is
            // built; it is made visible again at the end whether or not building succeeded.
            stackLayoutCast.IsVisible = false;
            stackLayoutCast.Children.Clear();

            DefaultDefinitionClass ddClass = new DefaultDefinitionClass();
            DevelopmentClass developmentClass = new DevelopmentClass();

            // RegTask(800) runs on a thread-pool thread and is awaited before any form is created,
            // so the page stays responsive while it runs.
            await Task.Run(() =>
            {
                developmentClass.RegTask(800);
            });

            try
            {
                // Each case compares the type string with a value from DefaultDefinitionClass. For
                // example, a type equal to ddClass.TAC casts oClass to TACWRClass and hosts a
                // TACFormPage. If no case matches, nothing is added and an empty container is
                // shown.
                switch (type)
                {
                    case var value when value == ddClass.Soil:

                        // The cast throws if oClass is not the class that matches the type string;
                        // the catch below logs the error and the page is left with an empty
                        // container.
                        NormalSoilWRClass nswrc = (NormalSoilWRClass)oClass;

                        // Hiding the button marks the sample as already waiting. btnSent_Clicked
                        // reads this visibility to decide whether to offer a move offline, and
                        // btnSave_Clicked reads it to decide whether to refresh the waiting-room
                        // records.
                        if (nswrc.IsInWaitingRoom)
                        {
                            btnWaitingRoom.IsVisible = false;
                        }
                        // An empty or null reference leaves the title defined in XAML unchanged.
                        if (!string.IsNullOrEmpty(nswrc.Reference))
                        {
                            Title = nswrc.Reference;
                        }

                        NormailSoilFormPage fsp = new NormailSoilFormPage(nswrc, true, stackLayoutCast,false);
                        // Clearing again keeps exactly one child in the container, because every
                        // handler assumes the form is Children[0].
                        stackLayoutCast.Children.Clear();
                        stackLayoutCast.Children.Add(fsp);

                        break;

                    case var value when value == ddClass.TAC:

                        TACWRClass TACWRC = (TACWRClass)oClass;

                        if (TACWRC.IsInWaitingRoom)
                        {
                            btnWaitingRoom.IsVisible = false;
                        }
                        if (!string.IsNullOrEmpty(TACWRC.Reference))
                        {
                            Title = TACWRC.Reference;
                        }

                        Forms.FormsPages.TACFormPage tfp = new Forms.FormsPages.TACFormPage(TACWRC, true, stackLayoutCast);
                        stackLayoutCast.Children.Clear();
                        stackLayoutCast.Children.Add(tfp);

                        break;

                    case var value when value == ddClass.ForageMonitoring:

                        ForageWRClass FWRC = (ForageWRClass)oClass;

                        if (FWRC.IsInWaitingRoom)
                        {
                            btnWaitingRoom.IsVisible = false;
                        }

                        if (!string.IsNullOrEmpty(FWRC.Reference))
                        {
                            Title = FWRC.Reference;
                        }

                        MonitoringForagePage fmp = new MonitoringForagePage(FWRC, true, stackLayoutCast);
                        stackLayoutCast.Children.Clear();
                        stackLayoutCast.Children.Add(fmp);

                        break;

                    case var value when value == ddClass.WasteOrganic:

                        WasteOrganicWRClass wowrc = (WasteOrganicWRClass)oClass;

                        if (wowrc.IsInWaitingRoom)
                        {
                            btnWaitingRoom.IsVisible = false;
                        }

                        if (!string.IsNullOrEmpty(wowrc.Reference))
                        {
                            Title = wowrc.Reference;
                        }

                        WasteOrganicPage wop = new WasteOrganicPage(wowrc, true);
                        stackLayoutCast.Children.Clear();
                        stackLayoutCast.Children.Add(wop);
                        break;
                }
            }
            catch (Exception error)
            {
                ErrorClass errorClass = new ErrorClass();
                // Errors are written through ErrorClass instead of being shown, and execution
                // continues so the container is still made visible.
                errorClass.PublicErrorInDB(error.ToString());
            }


            stackLayoutCast.IsVisible = true;

        }

        /// <summary>
        /// Method that send data to correct collection in Firebase
        /// </summary>
        private async void btnSent_Clicked(object sender, EventArgs e)
        {
            // All four buttons are disabled until the send attempt finishes, so a second tap
            // cannot start an overlapping operation; they are re-enabled at the end of every
            // branch.
            SetEnable(false);

            MessageBoxClass messageBox = new MessageBoxClass();

            DBConnection dBConnection = new DBConnection();

            // The connection test selects one of three paths. Online, the sample is validated and
            // uploaded. Offline, if the sample is not yet waiting, the user is offered a move to
            // the waiting room. Offline and already waiting, only an alert is shown.
            if (await dBConnection.TestConnection())
            {

                DevelopmentClass developmentClass = new DevelopmentClass();
                DefaultDefinitionClass ddClass = new DefaultDefinitionClass();
                ConverterClass converterClass = new ConverterClass();
                DBOperation dBOperation = new DBOperation();
                DBDefinition dBDefinition = new DBDefinition();
                string check = string.Empty;

                try
                {
                    // Throws if the form has not been added yet, for example when a button is
                    // pressed before LoadComponents finishes; the catch below logs it.
                    var page = stackLayoutCast.Children[0];

                    switch (page)
                    {
                        case var _ when page is NormailSoilFormPage:

                            NormailSoilFormPage fsp = (NormailSoilFormPage)page;

                            NormalSoilWRClass nswrc = await fsp.GetFormData();

                            // An empty result means the sample passed validation; otherwise the
                            // returned text is placed into the CompleteAllSteps message.
                            check = developmentClass.CheckIfSampleIsReadyToSent(ddClass.Soil, nswrc);

                            if (string.IsNullOrEmpty(check))
                            {

                                SoilAdapt soilAdapt = new SoilAdapt();

                                // The waiting-room object is converted to the database model, then
                                // the adapter turns it into the model that SetDataDB writes under
                                // the sample's Reference.
                                SoilDBClass soil = await converterClass.ConvertFromWaitingRoomToSoilDB(nswrc);

                                // A false result is reported as the reference already being
                                // present. On success, Send shows a confirmation and then runs the
                                // delete path to remove the local copy.
                                if (await dBOperation.SetDataDB(soilAdapt.GetSoilModelFromClass(soil), dBDefinition.SoilCollection, nswrc.Reference))
                                {
                                    await Send();

                                }
                                else
                                {
                                    string[] values = messageBox.ReferenceAlreadyPresent("");
                                    await DisplayAlert(values[0], values[1], values[2]);
                                }
                            }
                            else
                            {
                                string[] values = messageBox.CompleteAllSteps(check);
                                await DisplayAlert(values[0], values[1], values[2]);
                            }
                            break;
                        case var _ when page is Forms.FormsPages.TACFormPage:

                            Forms.FormsPages.TACFormPage tfp = (Forms.FormsPages.TACFormPage)page;

                            TACWRClass tacrwc = await tfp.GetFormData();

                            check = developmentClass.CheckIfSampleIsReadyToSent(ddClass.TAC, tacrwc);

                            if (string.IsNullOrEmpty(check))
                            {

                                TACAdapter tacAdapter = new TACAdapter();

                                TACDBClass tac = await converterClass.ConvertFromWaitingRoomToTACDB(tacrwc);

                                if (await dBOperation.SetDataDB(tacAdapter.GetTACModelFromClass(tac), dBDefinition.TACCollection, tacrwc.Reference))
                                {
                                    await Send();

                                }
                                else
                                {
                                    string[] values = messageBox.ReferenceAlreadyPresent("");
                                    await DisplayAlert(values[0], values[1], values[2]);
                                }
                            }
                            else
                            {
                                string[] values = messageBox.CompleteAllSteps(check);
                                await DisplayAlert(values[0], values[1], values[2]);
                            }

                            break;
                        case var _ when page is MonitoringForagePage:

                            MonitoringForagePage fmp = (MonitoringForagePage)page;

                            ForageWRClass forageWRClass = await fmp.GetFormData();

                            check = developmentClass.CheckIfSampleIsReadyToSent(ddClass.ForageMonitoring, forageWRClass);

                            if (string.IsNullOrEmpty(check))
                            {

                                ForageMonitoringAdapter forageAdapter = new ForageMonitoringAdapter();

                                ForageMonitoringClass forage = await converterClass.ConvertFromWaitingRoomToForageMonitoringDB(forageWRClass);

                                if (await dBOperation.SetDataDB(forageAdapter.GetForageModelFromClass(forage), dBDefinition.ForageMonitoringCollection, forageWRClass.Reference))
                                {
                                    await Send();

                                }
                                else
                                {
                                    string[] values = messageBox.ReferenceAlreadyPresent("");
                                    await DisplayAlert(values[0], values[1], values[2]);
                                }
                            }
                            else
                            {
                                string[] values = messageBox.CompleteAllSteps(check);
                                await DisplayAlert(values[0], values[1], values[2]);
                            }

                            break;
                        case var _ when page is WasteOrganicPage:

                            Forms.FormsPages.WasteOrganicPage wop = (Forms.FormsPages.WasteOrganicPage)page;

                            WasteOrganicWRClass wowrc = await wop.GetFormData();

                            check = developmentClass.CheckIfSampleIsReadyToSent(ddClass.WasteOrganic, wowrc);

                            if (string.IsNullOrEmpty(check))
                            {

                                WasteOrganicAdapter wasteAdapter = new WasteOrganicAdapter();

                                WasteOrganicDBClass waste = await converterClass.ConvertFromWaitingRoomToWasteOrganicDB(wowrc);

                                // Unlike the other three cases, the key is taken from the
                                // converted object's Reference rather than from the waiting-room
                                // object.
                                if (await dBOperation.SetDataDB(wasteAdapter.GetWasteModelFromClass(waste), dBDefinition.WasteOrganicCollection, waste.Reference))
                                {
                                    await Send();

                                }
                                else
                                {
                                    string[] values = messageBox.ReferenceAlreadyPresent("");
                                    await DisplayAlert(values[0], values[1], values[2]);
                                }
                            }
                            else
                            {
                                string[] values = messageBox.CompleteAllSteps(check);
                                await DisplayAlert(values[0], values[1], values[2]);
                            }

                            break;
                    }
                }
                catch (Exception error)
                {
                    ErrorClass errorClass = new ErrorClass();

                    errorClass.PublicErrorInDB(error.ToString());
                }

            }
            else if (btnWaitingRoom.IsVisible)
            {

                string[] values = messageBox.NoConnection();
                // The four-argument DisplayAlert returns true only when the accept button
                // (values[2]) is chosen.
                if (await DisplayAlert(values[0], values[1], values[2], values[3]))
                {
                    // MoveInWaitingRoom handles its own errors and pops the page on success, so
                    // the SetEnable call below may run after the page has left the stack.
                    await MoveInWaitingRoom();
                }

            }
            else
            {
                string[] values = messageBox.AnyConnenction();
                await DisplayAlert(values[0], values[1], values[2]);
            }


            SetEnable(true);
        }

        /// <summary>
        /// Method that shows message when sample is sent successfully
        /// </summary>
        private async Task Send()
        {
            MessageBoxClass messageBox = new MessageBoxClass();

            string[] values = messageBox.ReferenceSuccess("");
            await DisplayAlert(values[0], values[1], values[2]);

            // After a successful upload, the sample goes through the same CheckForDeleteData path
            // as a user delete, without asking for confirmation.
            await GoToDelete();
        }

        /// <summary>
        /// Method that show confirmation message before delete sample form page operation (button to connect to specific delete function method)
        /// </summary>
        private async void btnDelete_Clicked(object sender, EventArgs e)
        {
            MessageBoxClass messageBox = new MessageBoxClass();

            // ConfirmCanc supplies title, message, accept and cancel texts; the buttons are only
            // disabled once the user accepts.
            string[] values = messageBox.ConfirmCanc();
            if (await DisplayAlert(values[0], values[1], values[2], values[3]))
            {
                SetEnable(false);
                await GoToDelete();
            }
        }

        /// <summary>
        /// Method that delete sample page operation
        /// </summary>
        private async Task GoToDelete()
        {
            try
            {
                DefaultDefinitionClass ddClass = new DefaultDefinitionClass();
                DevelopmentClass developmentClass = new DevelopmentClass();
                bool result = false;

                // The same Children[0] lookup and type switch as in btnSent_Clicked pick which
                // sample class and type constant are passed to CheckForDeleteData.
                var page = stackLayoutCast.Children[0];

                switch (page)
                {
                    case var _ when page is NormailSoilFormPage:

                        NormailSoilFormPage fsp = (NormailSoilFormPage)page;

                        NormalSoilWRClass nswrc = await fsp.GetFormData();

                        result = await developmentClass.CheckForDeleteData(ddClass.Soil, nswrc);

                        break;
                    case var _ when page is Forms.FormsPages.TACFormPage:

                        Forms.FormsPages.TACFormPage tfp = (Forms.FormsPages.TACFormPage)page;

                        TACWRClass tacrwc = await tfp.GetFormData();

                        result = await developmentClass.CheckForDeleteData(ddClass.TAC, tacrwc);

                        break;
                    case var _ when page is MonitoringForagePage:

                        MonitoringForagePage fmp  = (MonitoringForagePage)page;

                        ForageWRClass forageWRClass = await fmp.GetFormData();

                        result = await developmentClass.CheckForDeleteData(ddClass.ForageMonitoring, forageWRClass);

                        break;
                    case var _ when page is WasteOrganicPage:

                        Forms.FormsPages.WasteOrganicPage wop = (Forms.FormsPages.WasteOrganicPage)page;

                        WasteOrganicWRClass wowrc = await wop.GetFormData();

                        result = await developmentClass.CheckForDeleteData(ddClass.WasteOrganic, wowrc);

                        break;

                }


                // The page is popped only when CheckForDeleteData reports true; otherwise the user
                // stays on the form, and the buttons are re-enabled either way.
                if (result)
                {
                    await Navigation.PopAsync();
                }
                SetEnable(true);
            }
            catch(Exception error)
            {
                ErrorClass errorClass = new ErrorClass();

                errorClass.PublicErrorInDB(error.ToString());

                // Buttons are re-enabled before the error alert so the user can retry after
                // dismissing it.
                SetEnable(true);
                string[] values = new MessageBoxClass().ErrorDuringProcess();
                await DisplayAlert(values[0], values[1], values[2]);
            }
            
        }

        /// <summary>
        /// Thin handler so the same move logic can also be started from the offline branch of
        /// btnSent_Clicked.
        /// </summary>
        private async void btnWaitingRoom_Clicked(object sender, EventArgs e)
        {
            await MoveInWaitingRoom();
        }

        /// <summary>
        /// Method that move sample position in waiting room
        /// </summary>
        public async Task MoveInWaitingRoom()
        {
            // Public and returns a Task so callers can await the whole move, including the final
            // navigation.
            SetEnable(false);

            DefaultDefinitionClass ddClass = new DefaultDefinitionClass();
            DevelopmentClass developmentClass = new DevelopmentClass();

            try
            {

                var page = stackLayoutCast.Children[0];

                switch (page)
                {
                    case var _ when page is NormailSoilFormPage:

                        NormailSoilFormPage fsp = (NormailSoilFormPage)page;

                        NormalSoilWRClass nswrc = await fsp.GetFormData();

                        // Each case passes the static db connection, so the sample is stored in
                        // the connection set by the most recently constructed page.
                        await developmentClass.SentInWaitingRoom(ddClass.Soil, nswrc, db);

                        break;
                    case var _ when page is Forms.FormsPages.TACFormPage:

                        Forms.FormsPages.TACFormPage tfp = (Forms.FormsPages.TACFormPage)page;

                        TACWRClass tacrwc = await tfp.GetFormData();

                        await developmentClass.SentInWaitingRoom(ddClass.TAC, tacrwc, db);

                        break;
                    case var _ when page is MonitoringForagePage:

                        MonitoringForagePage fmp = (MonitoringForagePage)page;

                        ForageWRClass forageWRClass = await fmp.GetFormData();

                        await developmentClass.SentInWaitingRoom(ddClass.ForageMonitoring, forageWRClass, db);

                        break;
                    case var _ when page is WasteOrganicPage:

                        Forms.FormsPages.WasteOrganicPage wop = (Forms.FormsPages.WasteOrganicPage)page;

                        WasteOrganicWRClass wowrc = await wop.GetFormData();

                        await developmentClass.SentInWaitingRoom(ddClass.WasteOrganic, wowrc, db);

                        break;
                }

                // The success alert is shown and awaited before PopAsync, so the user sees the
                // confirmation before leaving the page. If an exception occurs, the page is not
                // popped.
                SetEnable(true);

                MessageBoxClass messageBox = new MessageBoxClass();

                string[] values = messageBox.SamplesSendToWR();
                await DisplayAlert(values[0], values[1], values[2]);

                await Navigation.PopAsync();
            }
            catch (Exception error)
            {
                ErrorClass errorClass = new ErrorClass();

                errorClass.PublicErrorInDB(error.ToString());

                SetEnable(true);
                string[] values = new MessageBoxClass().ErrorDuringProcess();
                await DisplayAlert(values[0], values[1], values[2]);
            }
        }

        /// <summary>
        /// Method that save sample data (button to connect to save form page operation)
        /// </summary>
        private async void btnSave_Clicked(object sender, EventArgs e)
        {

            ConnetionDBClass conn = new ConnetionDBClass();

            DBDefinition dBDefinition = new DBDefinition();

            DBConnection dBConnection = new DBConnection();

            SetEnable(false);


            // The connection is tested once before any form data is read; the result only controls
            // whether the remote waiting-room collection is updated.
            bool connection = await dBConnection.TestConnection();

            try
            {

                var page = stackLayoutCast.Children[0];

                switch (page)
                {
                    case var _ when page is NormailSoilFormPage:

                        NormailSoilFormPage fsp = (NormailSoilFormPage)page;

                        NormalSoilWRClass nswrc = await fsp.GetFormData();

                        // A hidden waiting-room button means the sample was opened from the
                        // waiting room. Only then are the waiting-room flag, timestamp, local
                        // waiting-room row and remote waiting-room copy refreshed.
                        if (!btnWaitingRoom.IsVisible)
                        {
                            nswrc.IsInWaitingRoom = true;
                            // SpecifyKind only relabels the local clock value as UTC without
                            // converting it, so the stored time is local wall-clock time marked as
                            // UTC.
                            nswrc.LastModify = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc);
                            // Soil and TAC pass Field_Name as the display name stored in the
                            // waiting-room row; forage passes Product and organic waste passes
                            // Product_Name in the same position.
                            await SaveData(nswrc.ID_SamplePlusSampler, nswrc.Contact_Code, nswrc.Contact_Name, nswrc.Reference, nswrc.Field_Name);
                            if (connection)
                            {
                                // Offline, only the local data is updated here, and the remote
                                // waiting-room copy keeps its previous values.
                                await conn.SetAllWaitingSamplesInDB(nswrc, dBDefinition.WaitingSoilCollection, nswrc.ID_SamplePlusSampler);
                            }
                        }

                        // Runs for every soil sample, waiting or not, so edits are always written
                        // to the local table.
                        sqliteDBClass.UpdateData(db, nswrc);

                        break;
                    case var _ when page is Forms.FormsPages.TACFormPage:

                        Forms.FormsPages.TACFormPage tfp = (Forms.FormsPages.TACFormPage)page;

                        TACWRClass tacrwc = await tfp.GetFormData();

                        if (!btnWaitingRoom.IsVisible)
                        {
                            tacrwc.IsInWaitingRoom = true;
                            tacrwc.LastModify = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc);
                            await SaveData(tacrwc.ID_SamplePlusSampler, tacrwc.Contact_Code, tacrwc.Contact_Name, tacrwc.Reference, tacrwc.Field_Name);
                            if (connection)
                            {
                                await conn.SetAllWaitingSamplesInDB(tacrwc, dBDefinition.WaitingTACCollection, tacrwc.ID_SamplePlusSampler);
                            }
                        }
                        sqliteDBClass.UpdateData(db, tacrwc);

                        break;
                    case var _ when page is MonitoringForagePage:

                        MonitoringForagePage fmp = (MonitoringForagePage)page;

                        ForageWRClass foragerwc = await fmp.GetFormData();

                        if (!btnWaitingRoom.IsVisible)
                        {
                            foragerwc.IsInWaitingRoom = true;
                            foragerwc.LastModify = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc);
                            await SaveData(foragerwc.ID_SamplePlusSampler, foragerwc.Contact_Code, foragerwc.Contact_Name, foragerwc.Reference, foragerwc.Product);
                            if (connection)
                            {
                                await conn.SetAllWaitingSamplesInDB(foragerwc, dBDefinition.WaitingForageMonitoringCollection, foragerwc.ID_SamplePlusSampler);
                            }
                        }

                        sqliteDBClass.UpdateData(db, foragerwc);

                        break;
                    case var _ when page is WasteOrganicPage:

                        Forms.FormsPages.WasteOrganicPage wop = (Forms.FormsPages.WasteOrganicPage)page;

                        WasteOrganicWRClass wowrc = await wop.GetFormData();

                        if (!btnWaitingRoom.IsVisible)
                        {
                            wowrc.IsInWaitingRoom = true;
                            wowrc.LastModify = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc);
                            await SaveData(wowrc.ID_SamplePlusSampler, wowrc.Contact_Code, wowrc.Contact_Name, wowrc.Reference, wowrc.Product_Name);
                            if (connection)
                            {
                                await conn.SetAllWaitingSamplesInDB(wowrc, dBDefinition.WaitingWasteOrganicCollection, wowrc.ID_SamplePlusSampler);
                            }
                        }

                        sqliteDBClass.UpdateData(db, wowrc);

                        break;
                }

                // The page is popped only after the local and, when online, remote writes
                // complete; any exception keeps the user on the form with an error alert.
                await Navigation.PopAsync();
                SetEnable(true);
            }
            catch(Exception error)
            {
                ErrorClass errorClass = new ErrorClass();

                errorClass.PublicErrorInDB(error.ToString());

                SetEnable(true);
                string[] values = new MessageBoxClass().ErrorDuringProcess();
                await DisplayAlert(values[0], values[1], values[2]);
            }
        }

        /// <summary>
        /// Updates the summary row in the local WaitingRoomClass table that matches the sample ID.
        /// The last parameter fills the row's Name column, even though it is named Field_Name.
        /// </summary>
        private async Task SaveData(string ID_SamplePlusSampler, string Contact_Code, string Contact_Name, string Reference, string Field_Name)
        {
            var query = db.Table<WaitingRoomClass>();
            // The count check guards FirstAsync, which would fail on an empty result. When no row
            // has this Id_Sample, for example when the count is 0, nothing is inserted and the
            // method returns without changes.
            if (await query.Where(c => c.Id_Sample == ID_SamplePlusSampler).CountAsync() > 0)
            {
                var check = await query.Where(c => c.Id_Sample == ID_SamplePlusSampler).FirstAsync();
                check.Reference = Reference;
                check.Contact_Code = Contact_Code;
                check.Contact_Name = Contact_Name;
                check.Name = Field_Name;
                // Unlike the sample's own LastModify, this timestamp is stored as plain
                // DateTime.Now without changing its kind.
                check.LastModify = DateTime.Now;

                sqliteDBClass.UpdateData(db, check);
            }
        }

        /// <summary>
        /// Toggles all four action buttons together, so only one send, save, delete or waiting-room
        /// operation can be started at a time.
        /// </summary>
        private void SetEnable(bool val)
        {
            btnSave.IsEnabled = val;
            btnSent.IsEnabled = val;
            btnDelete.IsEnabled = val;
            btnWaitingRoom.IsEnabled = val;
        }

    }

}
