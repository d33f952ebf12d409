/*
 * Shows a waiting list of samples read from a local SQLite table, limited to active rows whose
 * sampler code contains the current user's code and that have a contact document. Each time the
 * page appears, LoadVisual runs a background task and then CreateList. CreateList loads the rows,
 * keeps the unfiltered set, applies the saved filter into waitingRoomClass, and hands off to
 * SearchFilter. SearchFilter groups rows by sample type or by contact, applies the search text,
 * and binds the groups and a total count.
 */
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.DefaultClass.User;
using ZentaRa.AppPages.DefaultView.FilterPages;
using ZentaRa.AppPages.Forms;
using ZentaRa.AppPages.ModelClass;
using ZentaRa.AppPages.ModelClass.GroupClass;
using SQLite;
using System.Linq.Expressions;

namespace ZentaRa.AppPages.MenuPages;

public partial class WaitingRoomPage : ContentPage
{
    /// <summary>
    /// Rows left after the filter page's selection; SearchFilter groups only these.
    /// </summary>
    List<WaitingRoomClass> waitingRoomClass = new List<WaitingRoomClass>();
    /// <summary>
    /// Every loaded row before filtering, so the filter page and the contact headers still list
    /// contacts the filter hides.
    /// </summary>
    List<WaitingRoomClass> WRCForFilter = new List<WaitingRoomClass>();
    /// <summary>
    /// Rebuilt on each SearchFilter call and bound as a copy.
    /// </summary>
    List<WaitingRoomGroupClass> Waitings = new List<WaitingRoomGroupClass>();
    /// <summary>
    /// 0 groups by sample type and any other stored value groups by contact; the item label
    /// handlers compare it with 0 and 1, so it must be set before the view binds.
    /// </summary>
    private int groupByIndex = 0;
    /// <summary>
    /// Empty means no filter; otherwise it is a contact code, Separetor, then sample types joined
    /// by SeparetorTwo.
    /// </summary>
    string filter = "";


    public WaitingRoomPage()
    {
        InitializeComponent();
    }
    private async void LoadVisual()
    {
        DevelopmentClass dgClass = new DevelopmentClass();
        // RegTask runs on a pool thread and is awaited, so the list is only rebuilt after it
        // finishes.
        await Task.Run(new Action(() => { dgClass.RegTask(200); }));
        CreateList();
    }

    private async void CreateList()
    {
        try
        {

            GetUserInfo gtc = new GetUserInfo();
            string username = await gtc.GetUserCode();

            DefaultDefinitionClass ddClass = new DefaultDefinitionClass();

            aciLoading.IsVisible = true;
            aciLoading.IsRunning = true;
            sklList.IsVisible = false;


            SQLiteDBClass sqliteDBClass = new SQLiteDBClass();
            // Both sides are upper-cased, so the sampler match ignores case, and Contains makes it
            // a substring match: a user code "AB" also matches "XAB1".
            List<WaitingRoomClass> Temp = await sqliteDBClass
                .QueryConfigWaitingRoom()
                .Table<WaitingRoomClass>()
                .Where(x => x.Status == ddClass.Status_Active &&
                    x.Sampler_Code.ToUpper().Contains(username.ToUpper()) &&
                    string.IsNullOrEmpty(x.Contact_Document) == false)
                .ToListAsync();

            WRCForFilter = Temp;

            Console.WriteLine("filter: " + filter);
            if (string.IsNullOrEmpty(filter) == false)
            {
                // For "C01" + Separetor + "T1" + SeparetorTwo + "T2", rows are kept for contact
                // C01 with type T1 or T2. An empty first part keeps every contact, and a second
                // part is expected after the separator.
                string[] filters = filter!.Split(ddClass.Separetor);
                Console.WriteLine("filters[0]: " + filters[0]);
                Temp =
                    string.IsNullOrEmpty(filters[0]) ? Temp :
                    Temp.Where(c => c.Contact_Code == filters[0]).ToList();
                // When the contact pass leaves nothing, the type pass is skipped. Each listed type
                // appends its matches, so a type listed twice adds its rows twice.
                if (Temp.Count > 0)
                {
                    string[] filtersSwitch = filters[1].Split(ddClass.SeparetorTwo);
                    List<WaitingRoomClass> TempFilter = new List<WaitingRoomClass>();
                    for (int i = 0; i < filtersSwitch.Length; i++)
                    {
                        TempFilter.AddRange(Temp.Where(c => c.Sample_Type == filtersSwitch[i]).ToList());
                    }
                    Temp = TempFilter;
                }
            }

            // If the query throws before this point, the list keeps its previous rows and the
            // finally block shows those.
            waitingRoomClass.Clear();

            foreach (var item in Temp)
            {
                waitingRoomClass.Add(item);
            }

        }
        catch (Exception ex)
        {
            ErrorClass dError = new ErrorClass();
            dError.PublicErrorInDB(ex.ToString());
        }
        finally
        {
            // Runs on success and failure alike, so the loading indicator is always cleared and
            // the search is reapplied.
            if (waitingRoomClass.Count > 0)
            {
                lblNoSamples.IsVisible = false;
                collectionView.IsVisible = true;
            }
            else
            {
                lblNoSamples.IsVisible = true;
                collectionView.IsVisible = false;
            }

            SearchFilter(txtSearchbar.Text?.ToLower());
            aciLoading.IsVisible = false;
            aciLoading.IsRunning = false;
            sklList.IsVisible = true;
        }

    }

    private void txtSearchbar_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Callers lower-case the text, so SearchFilter compares against lower-cased fields.
        SearchFilter(txtSearchbar.Text.ToLower());
    }
    private void SearchFilter(string searchText)
    {
        try
        {

            DefaultDefinitionClass ddClass = new DefaultDefinitionClass();

            List<WaitingRoomClass> TempList = new List<WaitingRoomClass>();

            groupByIndex = 0;

            ApplicationCurrentProprietiesClass acClass = new ApplicationCurrentProprietiesClass();
            if (Preferences.ContainsKey(acClass.WRFilterGroupBy))
            {
                // The preference is reread on each search; a non-numeric value leaves the index at
                // 0.
                groupByIndex = int.TryParse(Preferences.Get(acClass.WRFilterGroupBy, null)!.ToString(), out int a) ? a : groupByIndex;
            }

            string[] groupByArr = Array.Empty<string>();
                string[]? groupByArrITA = null;

            if (groupByIndex == 0)
            {
                // In type mode the keys are the sample types, and the ITA array supplies each
                // header title at the same index.
                groupByArr = ddClass.Samples_Type_Array;
                groupByArrITA = ddClass.Samples_Type_Array_ITA;
            }
            else
            {
                // Contact mode builds one "(code) name" key per distinct contact document, sorted
                // by name.
                List<WaitingRoomClass> temp = WRCForFilter.DistinctBy(c => c.Contact_Document).ToList();
                temp = temp.OrderBy(c => c.Contact_Name).ToList();
                Console.WriteLine($"temp.Count: {temp.Count}");
                groupByArr = new string[temp.Count];
                for (int i = 0; i < groupByArr.Length; i++)
                {
                    groupByArr[i] = $"({temp[i].Contact_Code}) {temp[i].Contact_Name}";
                }
            }


            Waitings.Clear();

            int count = 0;

            for (int i = 0; i < groupByArr.Length; i++)
            {
                // "(C01) Acme" split at ")" gives "(C01", which becomes "C01". Only contact mode
                // uses it.
                string codToSearch = groupByArr[i].Split(")")[0].Trim().Replace("(", "");
                Console.WriteLine("groupByArr[i]: " + groupByArr[i] + "; codToSearch: " + codToSearch);
                // Type mode also requires Id >= 0. Contact mode trims the stored code so that it
                // matches the parsed one.
                TempList =
                    groupByIndex == 0 ?
                    waitingRoomClass.Where(c => c.Id >= 0 && c.Sample_Type == groupByArr[i]).ToList() :
                    waitingRoomClass.Where(c => c.Contact_Code.Trim() == codToSearch).ToList();

                // A row matches if the search text occurs in its Reference or its Name.
                if (string.IsNullOrEmpty(searchText) == false)
                    TempList = TempList.Where(c => c.Reference.ToLower().Contains(searchText)
                    || c.Name.ToLower().Contains(searchText)).ToList();

                TempList =
                    groupByIndex == 0 ?
                    TempList.OrderBy(c => c.Contact_Name)
                    .ThenBy(c => c.Name).ToList()
                    : TempList.OrderBy(c => c.Sample_Type).ThenBy(c => c.Name).ToList();

                // Empty groups are dropped, so contacts hidden by the filter get no header, and
                // count sums only the rows shown.
                if (TempList.Count > 0)
                {
                    Waitings.Add(new WaitingRoomGroupClass(groupByIndex == 0 ? groupByArrITA![i] : groupByArr[i], TempList));
                    count += TempList.Count;
                }

            }

            // A new list instance is assigned so the view sees a changed source.
            collectionView.ItemsSource = Waitings.ToList();
            lblCountSamples.Text = $"{count}";
        }
        catch (Exception ex)
        {
            ErrorClass eClass = new ErrorClass();
            eClass.PublicErrorInDB(ex.ToString());
        }
    }

    private void ContentPage_Appearing(object sender, EventArgs e)
    {
        LoadVisual();
    }

    private async void SwipeItem_Clicked(object sender, EventArgs e)
    {
        MessageBoxClass messageBoxClass = new MessageBoxClass();
        string[] alertData = messageBoxClass.ConfirmCanc();
        // The four strings are passed as title, message, accept and cancel; the delete only runs
        // on accept.
        if (await DisplayAlert(alertData[0], alertData[1], alertData[2], alertData[3]))
        {
            if (sender is SwipeItem swipeItem)
            {
                SQLiteDBClass db = new SQLiteDBClass();
                SQLiteAsyncConnection QueryConfig = db.QueryConfigWaitingRoom();
                // The swipe item's ClassId carries the row's Id_Sample.
                WaitingRoomClass wrcSelected = await QueryConfig
                    .Table<WaitingRoomClass>()
                    .Where(c => c.Id_Sample == swipeItem.ClassId)
                    .FirstAsync();

                DevelopmentClass dgClass = new DevelopmentClass();
                // Passes the sample type and the sample linked to the waiting row, then reloads
                // the page.
                await dgClass.CheckForDeleteData(
                    wrcSelected.Sample_Type,
                    await dgClass.GetSampleFromWR(QueryConfig, wrcSelected), null);

                LoadVisual();
            }
        }
    }


    private async void CollectionViewItem_Tapped(object sender, TappedEventArgs e)
    {
        if (sender is Grid gdTemp)
        {


            // Each tapped grid is bound to its WaitingRoomClass row.
            WaitingRoomClass wrcSelected = gdTemp.BindingContext as WaitingRoomClass;

            SQLiteDBClass db = new SQLiteDBClass();
            SQLiteAsyncConnection QueryConfig = db.QueryConfigWaitingRoom();

            DevelopmentClass dgClass = new DevelopmentClass();
            dynamic? selectSample = await dgClass.GetSampleFromWR(QueryConfig, wrcSelected);

            // A row with a linked sample opens the form. Without one, the row is deleted and the
            // list is rebuilt.
            if (selectSample != null)
            {
                await Navigation.PushAsync(
                    new GlobalFormPage(
                        wrcSelected.Sample_Type!,
                        selectSample,
                        QueryConfig));
            }
            else
            {
                SQLiteDBClass sQLiteDBClass = new SQLiteDBClass();
                sQLiteDBClass.DeleteData(QueryConfig, wrcSelected);

                CreateList();
            }

        }
    }

    private async void btnFilter_Clicked(object sender, EventArgs e)
    {
        // The filter page gets one row per contact document plus the current filter string.
        WRFilterPage wfPage = new WRFilterPage(WRCForFilter.DistinctBy(x => x.Contact_Document).ToList(), filter);

        // A checkbox change stores its ClassId as the new filter and closes the page, and
        // reappearing reloads the list with it.
        wfPage.checkBox.CheckedChanged += delegate (object? c, CheckedChangedEventArgs args)
        {
            if (c is CheckBox chk)
            {
                filter = chk.ClassId;
            }
            Navigation.PopAsync();
        };

        await Navigation.PushAsync(wfPage);
    }

    private void lblCompany_BindingContextChanged(object sender, EventArgs e)
    {
        // The company label shows only while grouping by sample type.
        if (sender is Label lbl)
            lbl.IsVisible = groupByIndex == 0;
    }

    private void lblType_BindingContextChanged(object sender, EventArgs e)
    {
        // The type label shows only while grouping by contact.
        if (sender is Label lbl)
            lbl.IsVisible = groupByIndex == 1;
    }

    private void Span_BindingContextChanged(object sender, EventArgs e)
    {
        if (sender is Span span)
        {
            // In contact mode the span holds a raw sample type, which is swapped for the ITA title
            // at the matching index.
            if (groupByIndex == 1)
            {
                DefaultDefinitionClass ddClass = new DefaultDefinitionClass();
                if (ddClass.Samples_Type_Array.Contains(span.Text))
                {
                    span.Text = ddClass.Samples_Type_Array_ITA![Array.FindIndex(ddClass.Samples_Type_Array, x => x.Contains(span.Text))];
                }
            }
        }
    }
}
