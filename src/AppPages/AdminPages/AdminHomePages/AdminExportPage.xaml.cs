/*
 * Lets an admin choose a sample collection and date range, load the matching Firestore documents
 * into a list, and export the loaded records under a name the admin types. btnFilter_Clicked opens
 * a filter page whose checkbox hands back a separator-joined string of collection name, start date
 * and end date. GetSamples parses that string, fetches the snapshots and turns each document into
 * an export record and a waiting-room row for display. btnExcel_Clicked then exports the record
 * list that matches collectionName, so an export reflects the most recent load. SetDatas keeps the
 * export button and a bound column width in step with whether the list is showing.
 */
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.DefaultClass.Adapter;
using ZentaRa.AppPages.DefaultClass.DBConn;
using ZentaRa.AppPages.DefaultView;
using ZentaRa.AppPages.DefaultView.FilterPages;
using ZentaRa.AppPages.ModelClass;
using ZentaRa.AppPages.ModelClass.FinalModel;
using ZentaRa.AppPages.ModelClass.SamplesCollectionClass;
using ZentaRa.AppPages.ModelClass.SamplesWaitingRoom;
using Google.Cloud.Firestore;
using System.Linq;

namespace ZentaRa.AppPages.AdminPages.AdminHomePages;

public partial class AdminExportPage : ContentPage
{
    /// <summary>
    /// Export records from the last load. GetSamples clears all four lists before each load and
    /// then fills only the one that matches collectionName.
    /// </summary>
    List<SoilDBClass> soilDBClasses = new List<SoilDBClass>();
    List<TACDBClass> tacDBClasses = new List<TACDBClass>();
    List<ForageMonitoringClass> forageMonitoringClasses = new List<ForageMonitoringClass>();
    List<WasteOrganicDBClass> wasteOrganicDBClasses = new List<WasteOrganicDBClass>();
    /// <summary>
    /// Empty until the first filter is applied. Both export and the tap lookup branch on this
    /// value.
    /// </summary>
    string collectionName = "";
    /// <summary>
    /// Starts at 60, but the constructor's SetDatas(true) sets it to 0 before the page shows any
    /// rows.
    /// </summary>
    int _columnWidth = 60;
    public int ColumnWidth
    {
        get => _columnWidth;
        // Raising OnPropertyChanged makes XAML bound to ColumnWidth update, because the page is
        // its own BindingContext.
        set { _columnWidth = value; OnPropertyChanged(nameof(ColumnWidth)); }
    }
    /// <summary>
    /// Holds the collection, the start date and the end date joined by the Separetor value, with
    /// both dates written as dd-MM-yyyy.
    /// </summary>
    string filter = "";
    public AdminExportPage()
    {
        InitializeComponent();
        BindingContext = this;
        // Passing true hides the export button and collapses the column before any data exists.
        SetDatas(true);
    }

    private async void btnExcel_Clicked(object sender, EventArgs e)
    {
        var messageBox = new MessageBoxClass();
        var exportName = messageBox.ExportName();
        var result = await DisplayPromptAsync(exportName[0], exportName[1]);
        // DisplayPromptAsync returns null on cancel and an empty string on blank input, and both
        // skip the export.
        if (!string.IsNullOrEmpty(result))
        {
            var success = true;
            var db = new DBDefinition();
            var export = new ExportClass();
            if (collectionName == db.SoilCollection)
                success = await export.ExportSamplesSoil(result, soilDBClasses);
            else if (collectionName == db.TACCollection)
                success = await export.ExportSamplesTAC(result, tacDBClasses);
            else if (collectionName == db.ForageMonitoringCollection)
                success = await export.ExportSamplesForageMonitoring(result, forageMonitoringClasses);
            else if (collectionName == db.WasteOrganicCollection)
                success = await export.ExportSamplesWasteOrganic(result, wasteOrganicDBClasses);
            // Each message array holds the title, the text and the button label, in the order
            // DisplayAlert takes them.
            var message = success ? messageBox.SuccessProcess() : messageBox.ErrorDuringProcess();
            await DisplayAlert(message[0], message[1], message[2]);
        }
    }

    private async void btnFilter_Clicked(object sender, EventArgs e)
    {
        var filterPage = new AdminExportFilterPage(filter);
        // The handler reads the new filter string from the sender's ClassId, reloads and pops the
        // filter page. GetSamples is async void, so the pop runs while the load is still in
        // progress.
        filterPage.CheckBoxFilter.CheckedChanged += (s, c) =>
        {
            var checkbox = s as CheckBox;
            filter = checkbox.ClassId;
            GetSamples();
            Navigation.PopAsync();
        };
        await Navigation.PushAsync(filterPage);
    }

    private async void GetSamples()
    {
        try
        {
            var waitingRooms = new List<WaitingRoomClass>();
            waitingRooms.Clear();
            soilDBClasses.Clear(); tacDBClasses.Clear();
            forageMonitoringClasses.Clear(); wasteOrganicDBClasses.Clear();
            // Shows the loading panel in place of the main view. Both the success path and the
            // catch block switch them back.
            viewCenter.IsVisible = false; stkLoading.IsVisible = true;
            var defaultClasses = new DefaultDefinitionClass();
            var dbClasses = new ConnetionDBClass();
            if(!string.IsNullOrEmpty(filter))
            {
                // A part count below three or a date not in dd-MM-yyyy format throws, and the
                // catch block below handles it.
                var filterSplit = filter.Split(defaultClasses.Separetor);
                collectionName = filterSplit[0];
                var dateIn = DateTime.ParseExact(filterSplit[1], "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
                var dateEd = DateTime.ParseExact(filterSplit[2], "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
                // A null result leaves waitingRooms empty, so the page shows its no-samples label.
                var snapshots = await dbClasses.GetSamplesForAdminSearching(collectionName, dateIn, dateEd);
                if (snapshots != null)
                {
                    var converterClass = new ConverterClass();
                    var dbDefinitons = new DBDefinition();
                    var soilAdapt = new SoilAdapt();
                    var tacAdapt = new TACAdapter();
                    var forageAdapter = new ForageMonitoringAdapter();
                    var wasteAdapter = new WasteOrganicAdapter();
                    // Drives the progress label. After the third of ten documents it reads "3/10".
                    var count = 0;
                    foreach (var snapshot in snapshots.Documents)
                    {
                        WaitingRoomClass wrClass = null;
                        if (collectionName == dbDefinitons.SoilCollection)
                        {
                            // Each document yields two objects: a DB class kept for export and a
                            // display object. Contact and sampler fields are copied from the DB
                            // class onto the display object before it is converted to a
                            // waiting-room row.
                            var soilModel = snapshot.ConvertTo<SoilModel>();
                            var soilDB = await soilAdapt.GetSoilClassFromModel(soilModel);
                            soilDBClasses.Add(soilDB);
                            var soil = soilAdapt.GetNormalSoilClass(soilModel);
                            soil.Contact_Code = soilDB.Contact_Code; soil.Contact_Name = soilDB.Contact_Name;
                            soil.Sampler_Code = soilDB.Sampler_Code;
                            Console.WriteLine($"Reference: {soil.Reference}; Contact_Name: {soil.Contact_Name}; Sampler_Code: {soil.Sampler_Code};");
                            wrClass = converterClass.ConvertIntoWaitingRoom(defaultClasses.Soil,
                                 soil);
                            // Displays the sampler as code in brackets followed by name. Code S01
                            // with name North gives "(S01) North".
                            wrClass.Sampler_Code = $"({soilDB.Sampler_Code}) {soilDB.Sampler_Name}";
                            // DocumentId holds the sent date as a two-digit day and an abbreviated
                            // month name. This branch reads the date from the model, while the
                            // other three branches read it from the DB class.
                            wrClass.DocumentId = soilModel.Sent_Date.ToString("dd MMM");
                        }
                        else if (collectionName == dbDefinitons.TACCollection)
                        {
                            var tacModel = snapshot.ConvertTo<TACModel>();
                            var tacDBClass = await tacAdapt.GetTACClassFromModel(tacModel);
                            tacDBClasses.Add(tacDBClass);
                            // The TAC and waste-organic display conversions are awaited, but the
                            // soil and forage ones are not.
                            var tac = await tacAdapt.GetTACWRClassFromModel(tacModel);
                            tac.Contact_Code = tacDBClass.Contact_Code; tac.Contact_Name = tacDBClass.Contact_Name;
                            tac.Sampler_Code = tacDBClass.Sampler_Code;
                            wrClass = converterClass.ConvertIntoWaitingRoom(defaultClasses.TAC,
                                 tac);
                            wrClass.Sampler_Code = $"({tacDBClass.Sampler_Code}) {tacDBClass.Sampler_Name}";
                            wrClass.DocumentId = tacDBClass.Sent_Date.ToString("dd MMM");
                        }
                        else if (collectionName == dbDefinitons.ForageMonitoringCollection)
                        {
                            var forageModel = snapshot.ConvertTo<ForageMonitoringModel>();
                            var forageMonitoringClass = await forageAdapter.GetForageClassFromModel(forageModel);
                            forageMonitoringClasses.Add(forageMonitoringClass);
                            var forage = forageAdapter.GetForageWRFromModel(forageModel);
                            forage.Contact_Code = forageMonitoringClass.Contact_Code;
                            forage.Contact_Name = forageMonitoringClass.Contact_Name;
                            forage.Sampler_Code = forageMonitoringClass.Sampler_Code;
                            wrClass = converterClass.ConvertIntoWaitingRoom(defaultClasses.ForageMonitoring,
                                 forage);
                            wrClass.Sampler_Code = $"({forageMonitoringClass.Sampler_Code}) {forageMonitoringClass.Sampler_Name}";
                            wrClass.DocumentId = forageMonitoringClass.Sent_Date.ToString("dd MMM");
                        }
                        else if (collectionName == dbDefinitons.WasteOrganicCollection)
                        {
                            var wasteModel = snapshot.ConvertTo<WasteOrganicModel>();
                            var wasteOrganicDBClass = await wasteAdapter.GetWasteClassFromModel(wasteModel);
                            wasteOrganicDBClasses.Add(wasteOrganicDBClass);
                            var waste = await wasteAdapter.GetWasteWRFromModel(wasteModel);
                            waste.Contact_Code = wasteOrganicDBClass.Contact_Code;
                            waste.Contact_Name = wasteOrganicDBClass.Contact_Name;
                            waste.Sampler_Code = wasteOrganicDBClass.Sampler_Code;
                            wrClass = converterClass.ConvertIntoWaitingRoom(defaultClasses.WasteOrganic, waste);
                            wrClass.Sampler_Code = $"({wasteOrganicDBClass.Sampler_Code}) {wasteOrganicDBClass.Sampler_Name}";
                            wrClass.DocumentId = wasteOrganicDBClass.Sent_Date.ToString("dd MMM");
                        }
                        count++;
                        // Updated once per document, so the label shows progress while the
                        // adapters' awaits run.
                        lblCounting.Text = $"{count}/{snapshots.Documents.Count}";
                        Console.WriteLine("Count: " + count.ToString());
                        waitingRooms.Add(wrClass);
                    }
                }
            }
            lblCount.Text = waitingRooms.Count.ToString();
            if (waitingRooms.Count > 0)
            {
                // Rows are sorted by LastModify, then Contact_Code, then Name. OrderBy is
                // deferred, so sorting happens when the collection view enumerates the source.
                collectionView.ItemsSource = waitingRooms
                    .OrderBy(x => x.LastModify).ThenBy(x => x.Contact_Code).ThenBy(x => x.Name);
                collectionView.IsVisible = true;
                lblNoSamples.IsVisible = false;
            }
            else
            {
                collectionView.IsVisible = false;
                lblNoSamples.IsVisible = true;
            }
            // Must come after the visibility assignments, because SetDatas reads
            // collectionView.IsVisible.
            SetDatas();
            viewCenter.IsVisible = true; stkLoading.IsVisible = false;
        }
        catch (Exception ex)
        {
            // Logs the error and resets the page to the empty state. Lists filled by documents
            // processed before the failure keep their records, and a later export uses them.
            var errorClass = new ErrorClass();
            errorClass.PublicErrorInDB(ex.ToString());
            lblCount.Text = "0";
            collectionView.IsVisible = false; lblNoSamples.IsVisible = true;
            SetDatas();
            viewCenter.IsVisible = true; stkLoading.IsVisible = false;
            var message = new MessageBoxClass().ErrorDuringProcess();
            await DisplayAlert(message[0], message[1], message[2]);
        }
    }

    void SetDatas(bool first = false)
    {
        // On first load the button is hidden. Otherwise it is visible exactly when the list is.
        btnExcel.IsVisible = first ? false : collectionView.IsVisible ? true : false;
        // The column width is 0 on first load or when the list is hidden, and 60 otherwise.
        ColumnWidth = first ? 0 : !collectionView.IsVisible ? 0 : 60;
    }

    private async void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        try
        {
            var stacklayout = sender as Grid;
            var dbClasses = new ConnetionDBClass();
            // The tapped row's Grid carries the document id in its ClassId, and the lookup uses
            // the current collectionName. Any failure is only logged.
            var snapshot = await dbClasses.GetValueDB(collectionName, stacklayout.ClassId);
            if (snapshot != null)
            {
                snapshot.First();
            }
        }
        catch (Exception ex)
        {
            var errorClass = new ErrorClass();
            errorClass.PublicErrorInDB(ex.ToString());
        }
    }

    private void Stacklayout_SizeChanged(object sender, EventArgs e)
    {
        var grid = sender as Grid;
        // Column 0 takes whatever width column 1 leaves. A collection view 400 wide with column 1
        // at 60 gives column 0 a width of 340.
        grid.ColumnDefinitions[0] = new ColumnDefinition( collectionView.Width - grid.ColumnDefinitions[1].Width.Value);
    }
}
