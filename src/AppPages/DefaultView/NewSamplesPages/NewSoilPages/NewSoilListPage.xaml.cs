/*
 * Shows either soil or TAC samples from the local waiting-room database, chosen by the type string
 * given to the constructor. Only rows not yet in the waiting room and not marked deleted are
 * shown. CreateList reloads those rows into a full list, and SearchFilter narrows them into a
 * results list that the collection view displays sorted. The send, waiting-room and cancel actions
 * act on that results list. While they run, SetEnable turns off the buttons and search bar, and a
 * row tap opens the form only while the search bar is enabled.
 */
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.DefaultClass.Adapter;
using ZentaRa.AppPages.DefaultClass.DBConn;
using ZentaRa.AppPages.ModelClass.SamplesCollectionClass;
using ZentaRa.AppPages.ModelClass.SamplesWaitingRoom;
using ZentaRa.AppPages.Forms;
using SQLite;

namespace ZentaRa.AppPages.DefaultView.NewSamplesPages.NewSoilPages
{
    public partial class NewSoilListPage : ContentPage
    {
        /// <summary>
        /// Holds the subset currently shown after filtering; send, move and cancel iterate this
        /// list, while the list below keeps every loaded row.
        /// </summary>
        List<NormalSoilWRClass> normalSoilWRClassResults = new List<NormalSoilWRClass>();
        List<NormalSoilWRClass> normalSoilWRClass = new List<NormalSoilWRClass>();

        List<TACWRClass> tacWRClass = new List<TACWRClass>();
        List<TACWRClass> tacWRClassResults = new List<TACWRClass>();

        /// <summary>
        /// Compared against ddClass.Soil everywhere; any other value makes the page work with TAC
        /// samples.
        /// </summary>
        string type = "";
        public NewSoilListPage(string ty)
        {
            InitializeComponent();
            type = ty;
        }

        /// <summary>
        /// Loads rows where IsInWaitingRoom is false and Status is not the delete status, copies
        /// them into the full list, then applies the filter. If the query returns nothing, the page
        /// pops to root.
        /// </summary>
        private async void CreateList(string filter)
        {
            DefaultDefinitionClass ddClass = new DefaultDefinitionClass();
            bool thereAreSamples = true;
            SQLiteDBClass queryCl = new SQLiteDBClass();
            SQLiteAsyncConnection db = queryCl.QueryConfigWaitingRoom();

            if (type == ddClass.Soil)
            {
                List<NormalSoilWRClass> results = await db.Table<NormalSoilWRClass>().Where(c => c.IsInWaitingRoom == false && c.Status != ddClass.Status_Delete).ToListAsync();
                normalSoilWRClassResults = results;

                // Cleared first because this runs on every appearance, text change and refresh;
                // without it the rows would pile up as duplicates.
                normalSoilWRClass.Clear();
                foreach (NormalSoilWRClass result in normalSoilWRClassResults)
                {
                    normalSoilWRClass.Add(result);
                }

                if (normalSoilWRClass.Count > 0)
                {
                    // This binding is replaced at once by SearchFilter, which also overwrites the
                    // results list with the filtered subset.
                    collectionView.ItemsSource = normalSoilWRClass;

                    SearchFilter(filter);
                }
                else
                {
                    thereAreSamples = false;
                }
            }
            else
            {
                List<TACWRClass> results = await db.Table<TACWRClass>().Where(c => c.IsInWaitingRoom == false && c.Status != ddClass.Status_Delete).ToListAsync();
                tacWRClassResults = results;

                tacWRClass.Clear();
                foreach (TACWRClass result in tacWRClassResults)
                {
                    tacWRClass.Add(result);
                }

                if (tacWRClass.Count > 0)
                {
                    collectionView.ItemsSource = tacWRClass;

                    SearchFilter(filter);
                }
                else
                {
                    thereAreSamples = false;
                }
            }

            // Decided on the full query result, not the filtered one, so a search that hides every
            // row keeps the page open with an empty view.
            if (!thereAreSamples)
            {
                GoBack();
            }
        }

        /// <summary>
        /// Uploads the shown samples when the remote connection works; otherwise it offers to move
        /// them to the waiting room. Controls are disabled for the whole run.
        /// </summary>
        private async void btnSent_Clicked(object sender, EventArgs e)
        {
            SetEnable(false);
            DBConnection dBConnection = new DBConnection();
            MessageBoxClass messageBox = new MessageBoxClass();

            if (await dBConnection.TestConnection())
            {
                string listReferenteSuccess = string.Empty;
                string listReferenteError = string.Empty;
                string listSamplesAlreadyPresent = string.Empty;

                ConverterClass converterClass = new ConverterClass();
                DevelopmentClass developmentClass = new DevelopmentClass();

                DBOperation dBOperation = new DBOperation();
                DBDefinition dBDefinition = new DBDefinition();

                DefaultDefinitionClass ddClass = new DefaultDefinitionClass();

                SQLiteDBClass sqliteDBClass = new SQLiteDBClass();
                SQLiteAsyncConnection db = sqliteDBClass.QueryConfigWaitingRoom();

                bool stopProcedure = false;

                // numList counts the filled slots of refeList, so Take(numList) checks only
                // references already seen. Example: references A, B, A stop at the third item,
                // nothing is uploaded and the same-reference alert is shown.
                int numList = 0;
                if (type == ddClass.Soil)
                {
                    string[] refeList = new string[normalSoilWRClassResults.Count];
                    foreach (NormalSoilWRClass item in normalSoilWRClassResults)
                    {
                        if (refeList.Take(numList).Contains(item.Reference))
                        {
                            stopProcedure = true;
                            break;
                        }
                        else
                        {
                            refeList[numList] = item.Reference;
                            numList++;
                        }
                    }

                    if (!stopProcedure)
                    {
                        SoilAdapt soilAdapt = new SoilAdapt();

                        foreach (NormalSoilWRClass item in normalSoilWRClassResults)
                        {
                            // A non-empty return marks the sample as not ready; its reference is
                            // collected for the mandatory-field alert and the row stays local.
                            if (!string.IsNullOrEmpty(developmentClass.CheckIfSampleIsReadyToSent(ddClass.Soil, item)))
                            {
                                listReferenteError += item.Reference + ";";
                            }
                            else
                            {
                                // SpecifyKind only relabels the kind and does not shift the clock
                                // value, so 10:00 Unspecified becomes 10:00 UTC.
                                item.Samples_Date = DateTime.SpecifyKind(item.Samples_Date, DateTimeKind.Utc);
                                item.LastModify = DateTime.SpecifyKind(item.LastModify, DateTimeKind.Utc);
                                // Converts the waiting-room row into the soil database form; the
                                // adapter below then builds the model that is written to the
                                // remote soil collection under the sample reference.
                                SoilDBClass normalSoilDB = await converterClass.ConvertFromWaitingRoomToSoilDB(item);

                                // A false result is reported as "already present" and the row is
                                // kept; on success the local row is deleted. Each list is built as
                                // semicolon-terminated references, e.g. "R1;R2;".
                                if (!await dBOperation.SetDataDB(soilAdapt.GetSoilModelFromClass(normalSoilDB), dBDefinition.SoilCollection, item.Reference))
                                {
                                    listSamplesAlreadyPresent += item.Reference + ";";
                                }
                                else
                                {
                                    sqliteDBClass.DeleteData(db, item);
                                    listReferenteSuccess += item.Reference + ";";
                                }
                            }
                        }
                    }
                    else
                    {
                        string[] messageC = messageBox.SameReference();
                        await DisplayAlert(messageC[0], messageC[1], messageC[2]);
                    }
                }
                else
                {
                    // Same duplicate check, readiness check and upload as the soil branch, using
                    // the TAC collection and adapter.
                    string[] refeList = new string[tacWRClassResults.Count];
                    foreach (TACWRClass item in tacWRClassResults)
                    {
                        if (refeList.Take(numList).Contains(item.Reference))
                        {
                            stopProcedure = true;
                            break;
                        }
                        else
                        {
                            refeList[numList] = item.Reference;
                            numList++;
                        }
                    }

                    if (!stopProcedure)
                    {
                        TACAdapter tacAdapt = new TACAdapter();

                        foreach (TACWRClass item in tacWRClassResults)
                        {
                            if (!string.IsNullOrEmpty(developmentClass.CheckIfSampleIsReadyToSent(ddClass.TAC, item)))
                            {
                                listReferenteError += item.Reference + ";";
                            }
                            else
                            {
                                item.Samples_Date = DateTime.SpecifyKind(item.Samples_Date, DateTimeKind.Utc);
                                item.LastModify = DateTime.SpecifyKind(item.LastModify, DateTimeKind.Utc);
                                TACDBClass normalTACDB = await converterClass.ConvertFromWaitingRoomToTACDB(item);

                                if (!await dBOperation.SetDataDB(tacAdapt.GetTACModelFromClass(normalTACDB), dBDefinition.TACCollection, item.Reference))
                                {
                                    listSamplesAlreadyPresent += item.Reference + ";";
                                }
                                else
                                {
                                    sqliteDBClass.DeleteData(db, item);
                                    listReferenteSuccess += item.Reference + ";";
                                }
                            }
                        }
                    }
                    else
                    {
                        string[] messageC = messageBox.SameReference();
                        await DisplayAlert(messageC[0], messageC[1], messageC[2]);
                    }
                }

                // Alerts appear in order: missing fields, already present, then success.
                if (!string.IsNullOrEmpty(listReferenteError))
                {
                    string[] messageC = messageBox.MandatoryField(listReferenteError);
                    await DisplayAlert(messageC[0], messageC[1], messageC[2]);
                }

                if (!string.IsNullOrEmpty(listSamplesAlreadyPresent))
                {
                    string[] messageC = messageBox.ReferenceAlreadyPresent(listSamplesAlreadyPresent);
                    await DisplayAlert(messageC[0], messageC[1], messageC[2]);
                }

                // Success with some errors lists the sent references; otherwise the general
                // success message is shown, even if some samples were already present.
                if (!string.IsNullOrEmpty(listReferenteSuccess))
                {
                    if (!string.IsNullOrEmpty(listReferenteError))
                    {
                        string[] messageC = messageBox.ReferenceSuccess(listReferenteSuccess);
                        await DisplayAlert(messageC[0], messageC[1], messageC[2]);
                    }
                    else
                    {
                        string[] messageC = messageBox.SuccessProcess();
                        await DisplayAlert(messageC[0], messageC[1], messageC[2]);
                    }
                }

                // Refreshes the list so sent rows disappear, and pops to root if none remain.
                CheckSamples();
            }
            else
            {
                string[] messageC = messageBox.NoConnection();
                // The four-string alert returns true when the accept button is chosen, which moves
                // the samples to the waiting room.
                if (await DisplayAlert(messageC[0], messageC[1], messageC[2], messageC[3]))
                {
                    await MoveInWaitingRoom();
                }
            }
            // Reached on both the connected and the disconnected path.
            SetEnable(true);
        }

        private async void btnWaiting_Clicked(object sender, EventArgs e)
        {
            await MoveInWaitingRoom();
        }

        /// <summary>
        /// Picks the branch by comparing the full list counts rather than the type. Only the list
        /// matching the page type is ever filled, so the non-empty one wins; when both are empty
        /// the TAC branch runs over an empty list. Exceptions are written through ErrorClass, and
        /// the controls are re-enabled afterwards.
        /// </summary>
        private async Task MoveInWaitingRoom()
        {
            try
            {
                SetEnable(false);

                DefaultDefinitionClass ddClass = new DefaultDefinitionClass();
                DevelopmentClass developmentClass = new DevelopmentClass();
                SQLiteDBClass queryCl = new SQLiteDBClass();
                SQLiteAsyncConnection db = queryCl.QueryConfigWaitingRoom();

                if (normalSoilWRClass.Count > tacWRClass.Count)
                {
                    foreach (NormalSoilWRClass item in normalSoilWRClassResults)
                    {
                        item.Samples_Date = DateTime.SpecifyKind(item.Samples_Date, DateTimeKind.Utc);
                        item.LastModify = DateTime.SpecifyKind(item.LastModify, DateTimeKind.Utc);
                        // Dates are marked UTC before the record is handed to SentInWaitingRoom
                        // with the shared connection.
                        await developmentClass.SentInWaitingRoom(ddClass.Soil, item, db);
                    }
                }
                else
                {
                    foreach (TACWRClass item in tacWRClassResults)
                    {
                        item.Samples_Date = DateTime.SpecifyKind(item.Samples_Date, DateTimeKind.Utc);
                        item.LastModify = DateTime.SpecifyKind(item.LastModify, DateTimeKind.Utc);
                        await developmentClass.SentInWaitingRoom(ddClass.TAC, item, db);
                    }
                }
                CheckSamples();
            }
            catch (Exception ex)
            {
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(ex.ToString());
            }
            SetEnable(true);
        }

        /// <summary>
        /// After confirmation, deletes every row in the current results list from the local
        /// database and returns to the root page. Declining leaves the controls untouched.
        /// </summary>
        private async void btnCanc_Clicked(object sender, EventArgs e)
        {
            MessageBoxClass messageBoxClass = new MessageBoxClass();

            string[] messageConfirm = messageBoxClass.ConfirmCanc();
            if (await DisplayAlert(messageConfirm[0], messageConfirm[1], messageConfirm[2], messageConfirm[3]))
            {
                SetEnable(false);
                SQLiteDBClass queryCl = new SQLiteDBClass();
                SQLiteAsyncConnection db = queryCl.QueryConfigWaitingRoom();
                if (normalSoilWRClass.Count > tacWRClass.Count)
                {
                    foreach (NormalSoilWRClass item in normalSoilWRClassResults)
                    {
                        queryCl.DeleteData(db, item);
                    }
                }
                else
                {
                    foreach (TACWRClass item in tacWRClassResults)
                    {
                        queryCl.DeleteData(db, item);
                    }
                }

                GoBack();
                SetEnable(true);
            }
        }

        /// <summary>
        /// Navigation failures are logged through ErrorClass rather than passed to the caller.
        /// </summary>
        private async void GoBack()
        {
            try
            {
                await Navigation.PopToRootAsync();
            }
            catch (Exception ex)
            {
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(ex.ToString());
            }
        }

        /// <summary>
        /// With an empty search bar it reloads directly. Otherwise clearing the text raises
        /// TextChanged, which reloads with an empty filter, so the list is rebuilt once either way.
        /// </summary>
        private void CheckSamples()
        {
            if (string.IsNullOrEmpty(txtSearchbar.Text))
            {
                CreateList(null);
            }
            else
            {
                txtSearchbar.Text = String.Empty;
            }
        }

        /// <summary>
        /// Each keystroke requeries the database and then filters, so results always reflect the
        /// current local rows.
        /// </summary>
        private void txtSearchbar_TextChanged(object sender, TextChangedEventArgs e)
        {
            CreateList(txtSearchbar.Text);
        }

        /// <summary>
        /// Lowercases the search text and matches it as a substring of Reference, Contact_Name,
        /// Field_Name or Contact_Code, treating null fields as "". Example: "Ab" becomes "ab" and
        /// matches Reference "LAB-1". Only rows with Id of 0 or more are kept. The results list
        /// keeps load order; only the displayed sequence is sorted by NumberInList.
        /// </summary>
        private void SearchFilter(string? searchText)
        {
            DefaultDefinitionClass ddClass = new DefaultDefinitionClass();
            searchText = searchText?.ToLower();
            if (type == ddClass.Soil)
            {
                if (String.IsNullOrEmpty(searchText))
                {
                    normalSoilWRClassResults = normalSoilWRClass.Where(c => c.Id >= 0).ToList();
                }
                else
                {
                    normalSoilWRClassResults = normalSoilWRClass.Where(c => c.Id >= 0).Where(c => ((c.Reference ?? "").ToLower().Contains(searchText) || (c.Contact_Name ?? "").ToLower().Contains(searchText) || (c.Field_Name ?? "").ToLower().Contains(searchText) || (c.Contact_Code ?? "").ToLower().Contains(searchText))).ToList();
                }

                collectionView.ItemsSource = normalSoilWRClassResults.OrderBy(c => c.NumberInList);
            }
            else
            {
                if (String.IsNullOrEmpty(searchText))
                {
                    tacWRClassResults = tacWRClass.Where(c => c.Id >= 0).ToList();
                }
                else
                {
                    tacWRClassResults = tacWRClass.Where(c => c.Id >= 0).Where(c => ((c.Reference ?? "").ToLower().Contains(searchText) || (c.Contact_Name ?? "").ToLower().Contains(searchText) || (c.Field_Name ?? "").ToLower().Contains(searchText) || (c.Contact_Code ?? "").ToLower().Contains(searchText))).ToList();
                }

                collectionView.ItemsSource = tacWRClassResults.OrderBy(c => c.NumberInList);
            }
        }

        /// <summary>
        /// Runs each time the page appears, including on return from the form, so edits are
        /// reloaded with the current search text.
        /// </summary>
        private void ContentPage_Appearing(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txtSearchbar.Text))
            {
                CreateList(null);
            }
            else
            {
                CreateList(txtSearchbar.Text);
            }
        }

        /// <summary>
        /// The swipe item's ClassId carries the row Id as a string. First throws if no loaded row
        /// has that Id. After the delete check, the list is reloaded with the current filter.
        /// </summary>
        private async void SwipeItem_Clicked(object sender, EventArgs e)
        {
            SwipeItem swipeItem = (SwipeItem)sender;

            DefaultDefinitionClass ddClass = new DefaultDefinitionClass();
            DevelopmentClass developmentClass = new DevelopmentClass();

            // Chooses soil or TAC by which full list has more rows, the same way MoveInWaitingRoom
            // does.
            if (normalSoilWRClass.Count > tacWRClass.Count)
            {
                NormalSoilWRClass clickSample = normalSoilWRClass.Where(c => c.Id.ToString() == swipeItem.ClassId).First();
                await developmentClass.CheckForDeleteData(ddClass.Soil, clickSample);
            }
            else
            {
                TACWRClass clickSample = tacWRClass.Where(c => c.Id.ToString() == swipeItem.ClassId).First();
                await developmentClass.CheckForDeleteData(ddClass.TAC, clickSample);
            }

            CreateList(txtSearchbar.Text);
        }

        /// <summary>
        /// Ignored while an operation has the controls disabled. The row's BindingContext type
        /// selects whether the form opens as soil or TAC, and a new waiting-room connection is
        /// passed along.
        /// </summary>
        private async void CollectionViewItem_Tapped(object sender, TappedEventArgs e)
        {
            if (txtSearchbar.IsEnabled)
            {
                SQLiteDBClass queryCl = new SQLiteDBClass();
                SQLiteAsyncConnection db = queryCl.QueryConfigWaitingRoom();

                Grid grid = sender as Grid;

                DefaultDefinitionClass ddClass = new DefaultDefinitionClass();

                switch (grid.BindingContext)
                {
                    case NormalSoilWRClass normalSoilWRClass:
                        await Navigation.PushAsync(new GlobalFormPage(ddClass.Soil, normalSoilWRClass, db));
                        break;
                    case TACWRClass tacWRClass:
                        await Navigation.PushAsync(new GlobalFormPage(ddClass.TAC, tacWRClass, db));
                        break;
                }
            }
        }

        /// <summary>
        /// Limits the list height to its container so it does not grow past the visible area.
        /// </summary>
        private void collectionView_SizeChanged(object sender, EventArgs e)
        {
            CollectionView collectionView = sender as CollectionView;
            collectionView.MaximumHeightRequest = collectionContainer.Height;
        }

        /// <summary>
        /// Toggles the three action buttons and the search bar together; the search bar's enabled
        /// state also serves as the busy flag checked by row taps.
        /// </summary>
        void SetEnable(bool val)
        {
            btnSent.IsEnabled = val;
            btnWaiting.IsEnabled = val;
            btnCanc.IsEnabled = val;
            txtSearchbar.IsEnabled = val;
        }
    }
}
