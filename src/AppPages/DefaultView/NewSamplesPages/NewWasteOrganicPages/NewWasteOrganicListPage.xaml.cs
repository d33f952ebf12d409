/*
 * Lists the organic-waste samples stored in the local SQLite waiting-room table that are not yet
 * in the waiting room and not marked deleted, and lets the user search, send, park or discard
 * them. Every appearance, search edit and finished action reloads the list through CreateList,
 * which fills the full list and passes the current search text to SearchFilter to build the
 * visible subset. Send, move and cancel all act on that filtered subset, not on every loaded row.
 * SetEnable locks the buttons and search bar while these run, and item taps are ignored while it
 * is locked.
 */
using ZentaRa.AppPages.ModelClass;
using ZentaRa.AppPages.DefaultClass;
using SQLite;
using ZentaRa.AppPages.Forms;
using ZentaRa.AppPages.DefaultClass.DBConn;
using SamplesWaitingRoom = ZentaRa.AppPages.ModelClass.SamplesWaitingRoom;

namespace ZentaRa.AppPages.DefaultView.NewSamplesPages.NewWasteOrganicPages;

public partial class NewWasteOrganicListPage : ContentPage
	{
        /// <summary>
        /// Holds the raw query rows after each load; SearchFilter then replaces it with the
        /// filtered subset, so it is the set that send, move and cancel act on.
        /// </summary>
        List<SamplesWaitingRoom.WasteOrganicWRClass> wasteOrganicWRClassResults = new List<SamplesWaitingRoom.WasteOrganicWRClass>();
        /// <summary>
        /// Holds every row from the last load; the swipe handler looks items up here and
        /// SearchFilter filters from it.
        /// </summary>
        List<SamplesWaitingRoom.WasteOrganicWRClass> wasteOrganicWRClass = new List<SamplesWaitingRoom.WasteOrganicWRClass>();
        public NewWasteOrganicListPage()
        {
            InitializeComponent();
        }

        private void ContentPage_Appearing(object sender, EventArgs e)
        {
            // The search text picks the filter: empty or null loads everything, otherwise the
            // current text is applied as the filter.
            if(string.IsNullOrEmpty(txtSearchbar.Text))
            {
                txtSearchbar.Text = "";
                CreateList(null);
            }
            else
            {
                string text = txtSearchbar.Text;
                txtSearchbar.Text = text;
                CreateList(text);
            }
        }

        /// <summary>
        /// Runs as async void, so callers do not wait for it; its errors are logged through
        /// ErrorClass and not shown to the user.
        /// </summary>
        private async void CreateList(string filter)
        {
            try
            {
                var ddClass = new DefaultDefinitionClass();
                SQLiteDBClass dbClass = new SQLiteDBClass();
                // Loads rows that are neither already in the waiting room nor carrying the delete
                // status from the DefaultDefinitionClass instance.
                wasteOrganicWRClassResults = await dbClass.QueryConfigWaitingRoom()
                .Table<SamplesWaitingRoom.WasteOrganicWRClass>()
                .Where(c => c.IsInWaitingRoom == false && c.Status != ddClass.Status_Delete)
                .ToListAsync();
                // The list is cleared and refilled in place so the same list object stays the full
                // data source for filtering and swipe lookups.
                wasteOrganicWRClass.Clear();
                foreach (var element in wasteOrganicWRClassResults)
                {
                    wasteOrganicWRClass.Add(element);
                }
                if (wasteOrganicWRClass.Count > 0)
                {
                    collectionView.ItemsSource = wasteOrganicWRClass;
                    SearchFilter(filter);
                }
                else
                {
                    // When nothing is left to show, the page returns to the root only if at least
                    // two pages are on the navigation stack, so it never pops when it is the root
                    // itself.
                    if (Navigation.NavigationStack.Count - 2 >= 0)
                    {
                        GoBack();
                    }
                }
            }
            catch (Exception w)
            {
                var errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(w.ToString());
            }
        }

        private async void GoBack()
        {
            try
            {
                await Navigation.PopToRootAsync();
            }
            catch (Exception w)
            {
                var errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(w.ToString());
            }            
        }

        /// <summary>
        /// Matching is a case-insensitive substring test on reference, contact name, product name
        /// and contact code, with null fields treated as empty; for example "ab" matches a
        /// reference "LAB-1". Both branches also keep only rows with Id zero or above.
        /// </summary>
        private void SearchFilter(string searchText)
        {
            if (!string.IsNullOrEmpty(searchText))
            {
                searchText = searchText.ToLower();
                wasteOrganicWRClassResults = wasteOrganicWRClass.Where(c => c.Id >= 0 && (
                    (c.Reference ?? "").ToLower().Contains(searchText) ||
                    (c.Contact_Name ?? "").ToLower().Contains(searchText) ||
                    (c.Product_Name ?? "").ToLower().Contains(searchText) ||
                    (c.Contact_Code ?? "").ToLower().Contains(searchText)
                )
                ).ToList();
            }
            else
            {
                wasteOrganicWRClassResults = wasteOrganicWRClass.Where(c => c.Id >= 0).ToList();
            }

            // The visible items are sorted by NumberInList, while wasteOrganicWRClassResults keeps
            // the unsorted filtered order used when sending.
            collectionView.ItemsSource = (from c in wasteOrganicWRClassResults orderby c.NumberInList select c).ToList();
        }

        private void txtSearchbar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each keystroke re-queries the database rather than filtering in memory.
            CreateList(txtSearchbar.Text);
        }

        private async void btnSent_Clicked(object sender, EventArgs e)
        {
            // Controls stay locked for the whole send, including the alerts, and are unlocked only
            // at the end of the method.
            SetEnable(false);
            var messageBox = new MessageBoxClass();
            var dbConn = new DBConnection();
            var conn = await dbConn.TestConnection();
            if (conn == true)
            {
                string listReferenteSuccess = string.Empty;
                string listReferenteError = string.Empty;
                string listSamplesAlreadyPresent = String.Empty;
                var ddClass = new DefaultDefinitionClass();
                var converterClass = new ConverterClass();
                var developmentClass = new DevelopmentClass();

                bool hasDuplicates = false;
                int arraySize = 0;
                // The array is sized to the number of rows, and only its first arraySize slots are
                // compared, so empty slots are never searched. For references A, B, A the third
                // row finds A among the first two and sets hasDuplicates.
                string[] references = new string[wasteOrganicWRClassResults.Count];
                foreach (SamplesWaitingRoom.WasteOrganicWRClass element in wasteOrganicWRClassResults)
                {
                    if (references.Take(arraySize).Contains(element.Reference))
                    {
                        hasDuplicates = true;
                        break;
                    }
                    references[arraySize] = element.Reference;
                    arraySize = arraySize + 1;
                }

                if (hasDuplicates == false)
                {
                    var dbOperation = new DBOperation();
                    var dbDefinition = new DBDefinition();
                    var wasteAdapter = new DefaultClass.Adapter.WasteOrganicAdapter();
                    SQLiteDBClass sQLiteDBClass = new SQLiteDBClass();
                    SQLiteAsyncConnection db = sQLiteDBClass.QueryConfigWaitingRoom();
                    foreach (SamplesWaitingRoom.WasteOrganicWRClass element in wasteOrganicWRClassResults)
                    {
                        // A non-empty answer from the readiness check means the sample is not
                        // ready to send; its reference is added to the error list and the sample
                        // stays stored locally.
                        string val = developmentClass.CheckIfSampleIsReadyToSent(ddClass.WasteOrganic, element);
                        if (!string.IsNullOrEmpty(val))
                        {
                            listReferenteError = listReferenteError + element.Reference + ";";
                            continue;
                        }
                        // Both dates are relabelled as UTC without changing their clock values
                        // before conversion and upload.
                        element.Samples_Date = DateTime.SpecifyKind(element.Samples_Date, DateTimeKind.Utc);
                        element.LastModify = DateTime.SpecifyKind(element.LastModify, DateTimeKind.Utc);
                        var convertedClass = await converterClass.ConvertFromWaitingRoomToWasteOrganicDB(element);
                        // A false result means the reference was not written remotely; it is
                        // reported as already present and the local row is kept.
                        bool resultSet = await dbOperation.SetDataDB(wasteAdapter.GetWasteModelFromClass(convertedClass), dbDefinition.WasteOrganicCollection, element.Reference);
                        if (!resultSet)
                        {
                            listSamplesAlreadyPresent = listSamplesAlreadyPresent + element.Reference + ";";
                            continue;
                        }
                        // The local row is deleted only after the remote write succeeded, so a
                        // failed sample can be retried.
                        sQLiteDBClass.DeleteData(db, element);
                        listReferenteSuccess = listReferenteSuccess + element.Reference + ";";
                    }
                    // Up to three alerts can follow one another: missing mandatory fields,
                    // references already present, then success.
                    if (!string.IsNullOrEmpty(listReferenteError))
                    {
                        string[] messageClass = messageBox.MandatoryField(listReferenteError);
                        await DisplayAlert(messageClass[0], messageClass[1], messageClass[2]);
                    }
                    if (!string.IsNullOrEmpty(listSamplesAlreadyPresent))
                    {
                        string[] messageClass = messageBox.ReferenceAlreadyPresent(listSamplesAlreadyPresent);
                        await DisplayAlert(messageClass[0], messageClass[1], messageClass[2]);
                    }
                    if (!string.IsNullOrEmpty(listReferenteSuccess))
                    {
                        // A per-reference success message is used when some samples failed the
                        // readiness check; otherwise a general success message is shown.
                        if (!string.IsNullOrEmpty(listReferenteError))
                        {
                            string[] messageClass = messageBox.ReferenceSuccess(listReferenteSuccess);
                            await DisplayAlert(messageClass[0], messageClass[1], messageClass[2]);
                        }
                        else
                        {
                            string[] messageClass = messageBox.SuccessProcess();
                            await DisplayAlert(messageClass[0], messageClass[1], messageClass[2]);
                        }
                    }
                    // Refreshing after sending drops the sent rows; if none remain, CreateList
                    // navigates back to the root.
                    CheckSamples();
                }
                else
                {
                    string[] messageClass = messageBox.SameReference();
                    await DisplayAlert(messageClass[0], messageClass[1], messageClass[2]);
                }
            }
            else
            {
                string[] messageClass = messageBox.NoConnection();
                // Without a connection the user can choose, from the four-part prompt, to move the
                // samples into the waiting room.
                var res = await DisplayAlert(messageClass[0], messageClass[1], messageClass[2], messageClass[3]);
                if (res)
                {
                    await MoveInWaitingRoom();
                }
            }
            SetEnable(true);
        }

        private async void btnWaiting_Clicked(object sender, EventArgs e)
        {
            await MoveInWaitingRoom();
        }

        /// <summary>
        /// Moves each currently filtered sample into the waiting room, using the same UTC
        /// relabelling as sending. An exception stops the loop, so earlier samples stay moved, and
        /// the list is refreshed either way.
        /// </summary>
        private async Task MoveInWaitingRoom()
        {
            SetEnable(false);
            var ddClass = new DefaultDefinitionClass();
            var developmentClass = new DevelopmentClass();
            SQLiteDBClass sQLiteDBClass = new SQLiteDBClass();
            SQLiteAsyncConnection db = sQLiteDBClass.QueryConfigWaitingRoom();
            try
            {
                foreach (SamplesWaitingRoom.WasteOrganicWRClass element in wasteOrganicWRClassResults)
                {
                    element.Samples_Date = DateTime.SpecifyKind(element.Samples_Date, DateTimeKind.Utc);
                    element.LastModify = DateTime.SpecifyKind(element.LastModify, DateTimeKind.Utc);
                    await developmentClass.SentInWaitingRoom(ddClass.WasteOrganic, element, db);
                }
            }
            catch (Exception w)
            {
                var errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(w.ToString());
            }
            CheckSamples();
            SetEnable(true);
        }

        private async void btnCanc_Clicked(object sender, EventArgs e)
        {
            var messageBox = new MessageBoxClass();
            string[] messageClass = messageBox.ConfirmCanc();
            var res = await DisplayAlert(messageClass[0], messageClass[1], messageClass[2], messageClass[3]);
            // Deletion happens only when the user confirms; it removes every filtered sample from
            // the local table and then returns to the root page.
            if (res == true)
            {
                SetEnable(false);
                SQLiteDBClass sQLiteDBClass = new SQLiteDBClass();
                SQLiteAsyncConnection db = sQLiteDBClass.QueryConfigWaitingRoom();
                foreach (SamplesWaitingRoom.WasteOrganicWRClass element in wasteOrganicWRClassResults)
                {
                    sQLiteDBClass.DeleteData(db, element);
                }
                GoBack();
                SetEnable(true);
            }
        }

        /// <summary>
        /// Clearing a non-empty search box raises TextChanged, which reloads the list, so only the
        /// empty case needs an explicit CreateList call.
        /// </summary>
        private void CheckSamples()
        {
            if (string.IsNullOrEmpty(txtSearchbar.Text))
            {
                CreateList(null);
            }
            else
            {
                txtSearchbar.Text = "";
            }
        }

        private async void SwipeItem_Clicked(object sender, EventArgs e)
        {
            var swipeItem = (SwipeItem)sender;
            var ddClass = new DefaultDefinitionClass();
            var devClass = new DevelopmentClass();
            // The swipe item's ClassId carries the sample Id as text, and the sample is looked up
            // among all loaded rows.
            var samplesClass = wasteOrganicWRClass.Where(c => c.Id.ToString() == swipeItem.ClassId).First();
            await devClass.CheckForDeleteData(ddClass.WasteOrganic, samplesClass);
            CreateList(txtSearchbar.Text);
        }

        private async void CollectionViewItem_Tapped(object sender, TappedEventArgs e)
        {
            // A disabled search bar means an operation is running, so taps are ignored until
            // SetEnable(true).
            if (txtSearchbar.IsEnabled)
            {
                SQLiteDBClass sQLiteDBClass = new SQLiteDBClass();
                SQLiteAsyncConnection db = sQLiteDBClass.QueryConfigWaitingRoom();
                var grid = sender as Grid;
                var waste = grid.BindingContext as SamplesWaitingRoom.WasteOrganicWRClass;
                var ddClass = new DefaultDefinitionClass();
                // The form page gets the same waiting-room connection so it can edit the tapped
                // sample in place.
                await Navigation.PushAsync(new GlobalFormPage(ddClass.WasteOrganic, waste, db));
            }
        }

        private void collectionView_SizeChanged(object sender, EventArgs e)
        {
            var collectionView = sender as CollectionView;
            // Capping the list height at its container's height keeps the list within the
            // container's area.
            collectionView.MaximumHeightRequest = collectionContainer.Height;
        }

        private void SetEnable(bool val)
        {
            btnSent.IsEnabled = val;
            btnWaiting.IsEnabled = val;
            btnCanc.IsEnabled = val;
            txtSearchbar.IsEnabled = val;
        }
    }
