/*
 * Lists forage samples stored in the local SQLite waiting-room table that are not yet in the
 * waiting room and not marked deleted, and lets the user search, send, park or discard them. Every
 * appearance and every search keystroke runs CreateList, which reloads the rows and then calls
 * SearchFilter to narrow and sort what the CollectionView shows. The filtered list is shared
 * state: the send, waiting-room and cancel buttons act only on those visible rows. After a send or
 * park, CheckSamples triggers a reload, and an empty table pops the navigation stack back to the
 * root page.
 */
using System.Data;
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.DefaultClass.Adapter;
using ZentaRa.AppPages.DefaultClass.DBConn;
using ZentaRa.AppPages.ModelClass.SamplesWaitingRoom;
using SQLite;
using static ZentaRa.AppPages.DefaultClass.DevelopmentClass;
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace ZentaRa.AppPages.DefaultView.NewSamplesPages.NewForagePages;

public partial class NewForageListPage : ContentPage
{
    /// <summary>
    /// forageWRClass holds every row loaded by the last query. forageWRClassResults holds the
    /// filtered subset that the buttons act on.
    /// </summary>
    private List<ForageWRClass> forageWRClass = [];
    private List<ForageWRClass> forageWRClassResults = [];


    public NewForageListPage()
    {
    	InitializeComponent();
    }

    /// <summary>
    /// Reloading on each appearance makes edits saved in the pushed form page show up here, and the
    /// current search text is applied again.
    /// </summary>
    private void ContentPage_Appearing(object sender, EventArgs e)
    {
        if (String.IsNullOrEmpty(txtSearchbar.Text))
        {
            txtSearchbar.Text = "";
            CreateList(null);
        }
        else
        {
            var filtertext = txtSearchbar.Text;
            txtSearchbar.Text = filtertext;
            CreateList(filtertext);
        }
    }

    /// <summary>
    /// The method is async void, so callers do not wait for it and exceptions are only logged
    /// through ErrorClass. The query excludes rows already in the waiting room and rows whose
    /// Status equals the delete status.
    /// </summary>
    private async void CreateList(string filter)
    {
        try
        {
            DefaultDefinitionClass ddClass = new();
            SQLiteDBClass sqliteDBClass = new();

            SQLiteAsyncConnection db = sqliteDBClass.QueryConfigWaitingRoom();

            List<ForageWRClass> results = await db.Table<ForageWRClass>()
                                                .Where(c => c.IsInWaitingRoom == false && c.Status != ddClass.Status_Delete)
                                                .ToListAsync();

            // Until SearchFilter runs, the results list holds the unfiltered rows. It stays that
            // way if the list turns out empty.
            forageWRClassResults = results;

            forageWRClass.Clear();
            foreach (ForageWRClass result in forageWRClassResults)
                forageWRClass.Add(result);

            if (forageWRClass.Count > 0)
            {
                collectionView.ItemsSource = forageWRClass;

                SearchFilter(filter);
            }
            else
            {
                // Leaves the page only when it is not alone on the stack. For example, a stack of
                // [root, this] gives 2 - 2 = 0, so it pops to root. An empty list then closes the
                // page automatically.
                if ((Navigation.NavigationStack.Count - 2) >= 0)
                    GoBack();
            }
        }
        catch (Exception ex)
        {
            ErrorClass err = new();
            err.PublicErrorInDB(ex.ToString());
        }
    }

    private async void GoBack()
    {
        try
        {
            await Navigation.PopToRootAsync();
        }
        catch (Exception e)
        {
            ErrorClass err = new();
            err.PublicErrorInDB(e.ToString());
        }
    }

    /// <summary>
    /// Matching is a case-insensitive substring test against Reference, Contact_Name, Product and
    /// Contact_Code, with a null field treated as "". For example, "abc" matches a Reference of
    /// "XABC1". An empty filter keeps every row with Id &gt;= 0.
    /// </summary>
    private void SearchFilter(string searchText)
    {
        try
        {
            if (String.IsNullOrEmpty(searchText))
                forageWRClassResults = forageWRClass.Where(c => c.Id >= 0).ToList();
            else
                forageWRClassResults = forageWRClass.Where(c => c.Id >= 0).Where(c =>
                                  (c.Reference ?? "").ToLower().Contains(searchText.ToLower()) ||
                                  (c.Contact_Name ?? "").ToLower().Contains(searchText.ToLower()) ||
                                  (c.Product ?? "").ToLower().Contains(searchText.ToLower()) ||
                                  (c.Contact_Code ?? "").ToLower().Contains(searchText.ToLower())
                            ).ToList();

            // Only the displayed sequence is sorted by NumberInList. forageWRClassResults itself
            // keeps query order, and that is the order the buttons process rows in.
            collectionView.ItemsSource = forageWRClassResults.OrderBy(c => c.NumberInList);
        }
        catch (Exception e)
        {
            ErrorClass err = new();
            err.PublicErrorInDB(e.ToString());
        }
    }

    /// <summary>
    /// Each keystroke runs a fresh database query, not an in-memory filter of the loaded rows.
    /// </summary>
    private void txtSearchbar_TextChanged(object sender, TextChangedEventArgs e)
    {
        CreateList(txtSearchbar.Text);
    }

    /// <summary>
    /// Controls are disabled for the whole operation, so the buttons, search and item taps cannot
    /// start a second run. Without a connection, the user is offered parking the samples in the
    /// waiting room instead.
    /// </summary>
    private async void btnSent_Clicked(object sender, EventArgs e)
    {
        SetEnable(false);
        MessageBoxClass messageBox = new();
        DBConnection dBConnection = new();

        if (await dBConnection.TestConnection(null))
        {
            string listReferenteSuccess = string.Empty;
            string listReferenteError = string.Empty;
            string listSamplesAlreadyPresent = string.Empty;
            ConverterClass converterClass = new();
            DevelopmentClass developmentClass = new();

            // CHECK SAME REFERENCE ANOMALY
            bool foundSameReference = false;
            int indexNumber = 0;
            // The duplicate check covers only the visible filtered rows.
            string[] list = new string[forageWRClassResults.Count];
            foreach (ForageWRClass item in forageWRClassResults)
            {
                // Only the slots filled so far are compared, so the unset slots are ignored. For
                // example, with references A, B, A, the third item finds A in the first two slots
                // and stops the send.
                if (list.Take(indexNumber).Contains(item.Reference))
                {
                    foundSameReference = true;
                    break;
                }

                list[indexNumber] = item.Reference;
                indexNumber += 1;
            }

            if (!foundSameReference)
            {
                DefaultDefinitionClass ddClass = new();
                DBOperation dBOperation = new();
                DBDefinition dBDefinition = new();
                ForageMonitoringAdapter forageAdapter = new();
                SQLiteDBClass sqliteDBClass = new();
                SQLiteAsyncConnection db = sqliteDBClass.QueryConfigWaitingRoom();

                foreach (ForageWRClass forage in forageWRClassResults)
                {
                    // An empty or null string from the readiness check means the sample can be
                    // sent. Anything else puts its reference in the error list.
                    if (String.IsNullOrEmpty(developmentClass.CheckIfSampleIsReadyToSent(ddClass.ForageMonitoring, forage)))
                    {
                        // SpecifyKind keeps the stored clock value and only labels it as UTC. It
                        // does not convert the time.
                        forage.Samples_Date = System.DateTime.SpecifyKind(forage.Samples_Date, DateTimeKind.Utc);
                        forage.LastModify = System.DateTime.SpecifyKind(forage.LastModify, DateTimeKind.Utc);
                        ModelClass.SamplesCollectionClass.ForageMonitoringClass forageClass = await converterClass.ConvertFromWaitingRoomToForageMonitoringDB(forage);

                        // The remote record is keyed by Reference. The local row is deleted only
                        // when this write returns true. A false result keeps the row and reports
                        // it as already present.
                        if (await dBOperation.SetDataDB(forageAdapter.GetForageModelFromClass(forageClass), dBDefinition.ForageMonitoringCollection, forage.Reference, null))
                        {
                            sqliteDBClass.DeleteData(db, forage);
                            listReferenteSuccess = listReferenteSuccess + forage.Reference + ";";
                        }
                        else
                        {
                            listSamplesAlreadyPresent = listSamplesAlreadyPresent + forage.Reference + ";";
                        }
                    }
                    else
                    {
                        listReferenteError = listReferenteError + forage.Reference + ";";
                    }
                }

                if (!string.IsNullOrEmpty(listReferenteError))
                {
                    string[] message = messageBox.MandatoryField(listReferenteError);
                    await DisplayAlert(message[0], message[1], message[2]);
                }

                if (!string.IsNullOrEmpty(listSamplesAlreadyPresent))
                {
                    string[] message = messageBox.ReferenceAlreadyPresent(listSamplesAlreadyPresent);
                    await DisplayAlert(message[0], message[1], message[2]);
                }

                // When some samples failed the mandatory-field check, the dialog names the sent
                // references. Otherwise the generic success message is shown.
                if (!string.IsNullOrEmpty(listReferenteSuccess))
                {
                    if (!string.IsNullOrEmpty(listReferenteError))
                    {
                        string[] message = messageBox.ReferenceSuccess(listReferenteSuccess);
                        await DisplayAlert(message[0], message[1], message[2]);
                    }
                    else
                    {
                        string[] message = messageBox.SuccessProcess();
                        await DisplayAlert(message[0], message[1], message[2]);
                    }
                }

                // Refreshes the list so sent rows disappear. If none remain, CreateList navigates
                // back.
                CheckSamples();
            }
            else
            {
                string[] message = messageBox.SameReference();
                await DisplayAlert(message[0], message[1], message[2]);
            }
        }
        else
        {
            string[] message = messageBox.NoConnection();
            // This alert has accept and cancel buttons and returns true on accept.
            if (await DisplayAlert(message[0], message[1], message[2], message[3]))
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
    /// Applies the same UTC labelling as sending, then hands each visible row to SentInWaitingRoom.
    /// The rows are processed one at a time, in list order.
    /// </summary>
    private async Task MoveInWaitingRoom()
    {
        try
        {
            SetEnable(false);
            DefaultDefinitionClass ddClass = new();
            DevelopmentClass developmentClass = new();
            SQLiteDBClass sqliteDBClass = new();
            SQLiteAsyncConnection db = sqliteDBClass.QueryConfigWaitingRoom();

            foreach (ForageWRClass forage in forageWRClassResults)
            {
                forage.Samples_Date = System.DateTime.SpecifyKind(forage.Samples_Date, DateTimeKind.Utc);
                forage.LastModify = System.DateTime.SpecifyKind(forage.LastModify, DateTimeKind.Utc);
                await developmentClass.SentInWaitingRoom(ddClass.ForageMonitoring, forage, db);
            }

            CheckSamples();
        }
        catch (Exception e)
        {
            ErrorClass err = new();
            err.PublicErrorInDB(e.ToString());
        }
        SetEnable(true);
    }

    /// <summary>
    /// After confirmation, every currently visible row is deleted from the local table without
    /// awaiting, and the page pops to root.
    /// </summary>
    private async void btnCanc_Clicked(object sender, EventArgs e)
    {
        MessageBoxClass messageBox = new();
        string[] message = messageBox.ConfirmCanc();
        if (await DisplayAlert(message[0], message[1], message[2], message[3]))
        {
            SetEnable(false);
            SQLiteDBClass sqliteDBClass = new();
            SQLiteAsyncConnection db = sqliteDBClass.QueryConfigWaitingRoom();
            foreach (ForageWRClass forageWRClass in forageWRClassResults)
            {
                sqliteDBClass.DeleteData(db, forageWRClass);
            }
            GoBack();
            SetEnable(true);
        }
    }

    /// <summary>
    /// Clearing a non-empty search bar raises TextChanged, which reloads the full list. An empty
    /// bar needs the direct call instead.
    /// </summary>
    private void CheckSamples()
    {
        if (String.IsNullOrEmpty(txtSearchbar.Text))
            CreateList(null);
        else
            txtSearchbar.Text = "";
    }

    private async void SwipeItem_Clicked(object sender, EventArgs e)
    {
        SwipeItem swipeItem = (SwipeItem)sender;
        DevelopmentClass developmentClass = new();
        DefaultDefinitionClass ddClass = new();
        // The swipe item's ClassId carries the row Id as text, and it is compared with the string
        // form of Id.
        var clickedItem = forageWRClass
                        .Where(c => c.Id.ToString() == swipeItem.ClassId)
                        .First();

        await developmentClass.CheckForDeleteData(ddClass.ForageMonitoring, clickedItem, null);
        // Reloads with the current search text so a removed row leaves the view.
        CreateList(txtSearchbar.Text);
    }

    private async void CollectionViewItem_Tapped(object sender, TappedEventArgs e)
    {
        // The search bar doubles as a busy flag, since SetEnable turns it off during send, park
        // and cancel. Taps are therefore ignored while an operation runs.
        if (txtSearchbar.IsEnabled)
        {
            SQLiteDBClass sqliteDBClass = new();
            SQLiteAsyncConnection db = sqliteDBClass.QueryConfigWaitingRoom();
            ForageWRClass item = (sender as Grid).BindingContext as ForageWRClass;
            DefaultDefinitionClass ddClass = new();
            await Navigation.PushAsync(new Forms.GlobalFormPage(ddClass.ForageMonitoring, item, db));
        }
    }

    /// <summary>
    /// Caps the list at its container's height so it scrolls inside the container instead of
    /// growing past it.
    /// </summary>
    private void collectionView_SizeChanged(object sender, EventArgs e)
    {
        (sender as CollectionView).MaximumHeightRequest = collectionContainer.Height;
    }

    private void SetEnable(bool val)
    {
        btnSent.IsEnabled = val;
        btnWaiting.IsEnabled = val;
        btnCanc.IsEnabled = val;
        txtSearchbar.IsEnabled = val;
    }
}
