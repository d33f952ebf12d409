/*
 * Shows one row per company (contact) for the sample type given to the constructor: soil, forage
 * or waste organic. GetList works out the sampler filter, fetches from Firestore only the sampler
 * ids not fetched earlier in this page's life, and passes them to GetDataFromDBCollections. That
 * method adds company and sampler codes and names to each record and writes it to the local SQLite
 * table. Every path ends in CreateLists, which reads the whole local table, keeps the newest
 * record per contact and hands the result to SearchBarFilter to bind and count. The static db
 * connection, type, filter and the loaded result lists are shared across these steps.
 */
using Microsoft.Maui.Controls;
using SQLite;
using Google.Cloud.Firestore;

using ZentaRa.AppPages.ModelClass;
using ZentaRa.AppPages.ModelClass.SamplesCollectionClass;
using ZentaRa.AppPages.DefaultClass.User;

namespace ZentaRa.AppPages.MenuPages.HomepagePages;

public partial class MenuListCompanyPage : ContentPage
{
    #region "Variables"
    /// <summary>
    /// Static, so every instance of this page shares one connection. GetList and
    /// GetDataFromDBCollections both reassign it from QueryConfigWaitingRoom before use, and
    /// CreateLists reads whatever was assigned last.
    /// </summary>
    static SQLiteAsyncConnection db;

    /// <summary>
    /// The full local tables, loaded by CreateLists. They are kept so CollectionViewItem_Tapped can
    /// pass every record of the tapped contact, not only the newest one shown in the list.
    /// </summary>
    private List<ForageMonitoringClass> foragesMonitoringClass = new List<ForageMonitoringClass>();
    private List<SoilGeneralDBClass> soilGeneralDBClassResult = new List<SoilGeneralDBClass>();
    private List<WasteOrganicDBClass> wasteOrganicDBClassResult = new List<WasteOrganicDBClass>();
    /// <summary>
    /// Distinct samplers from GetDistinctSamplers. Its length decides whether the filter button and
    /// column are shown (more than one sampler), and it is passed to the filter page as the
    /// choices.
    /// </summary>
    private string[] samplers;

    /// <summary>
    /// Compared with ddClass.Soil, Forage and WasteOrganic to pick a branch in every method. Any
    /// other value fetches nothing, binds nothing and leaves the list empty.
    /// </summary>
    private string type = "";
    /// <summary>
    /// Sampler document ids joined by ddClass.Separetor. When it is empty, GetList fills it from
    /// the user document. The filter page replaces it with the ClassId of the checked box.
    /// </summary>
    private string filter = "";
    /// <summary>
    /// The filters already fetched, appended with no separator. GetList tests new ids against it
    /// with substring Contains. Example: with "A" already done, a filter of A&lt;sep&gt;B fetches
    /// only B, and the field then becomes "AA&lt;sep&gt;B".
    /// </summary>
    private string filterAlreadyDone = "";
    private int _columnWidth = 50;

    /// <summary>
    /// Bound from the XAML through BindingContext = this. The setter raises OnPropertyChanged so
    /// the layout updates. CreateLists keeps the current width when there is more than one sampler
    /// and sets it to 0 otherwise.
    /// </summary>
    public int ColumnWidth
    {
        get => _columnWidth;
        set
        {
            _columnWidth = value;
            OnPropertyChanged(nameof(ColumnWidth));
        }
    }
    #endregion

    #region "Constructor"
    /// <summary>
    /// t must equal one of the type constants for anything to load. BindingContext is set before
    /// GetList so the ColumnWidth binding resolves. GetList is async void, so the constructor
    /// returns before any data arrives, and the loading indicator covers that gap.
    /// </summary>
    public MenuListCompanyPage(string t, string title)
    {
        InitializeComponent();
        BindingContext = this;
        type = t;
        this.Title = title;
        GetList();
    }
    #endregion

    #region "Get List Methods"
    /// <summary>
    /// Fetches the records of the given sampler ids from Firestore for the current type. It fills
    /// Contact_Code/Name and Sampler_Code/Name from the company and sampler documents, then stores
    /// each record locally, keyed by DocumentId. It always finishes with CreateLists, whether the
    /// fetch works, the connection test fails or an exception is caught, so the loading indicator
    /// is always cleared.
    /// </summary>
    private async void GetDataFromDBCollections(string[] samplerFilter)
    {
        //Declaration
        DefaultClass.DefaultDefinitionClass ddClass = new DefaultClass.DefaultDefinitionClass();
        DefaultClass.SQLiteDBClass sqliteDBClass = new DefaultClass.SQLiteDBClass();
        DefaultClass.DBConn.DBOperation dboperationClass = new DefaultClass.DBConn.DBOperation();
        DefaultClass.DBConn.DBDefinition dbDefinitionClass = new DefaultClass.DBConn.DBDefinition();
        DefaultClass.Develop.CompleteCompany completeCompanyClass = new DefaultClass.Develop.CompleteCompany();
        DefaultClass.Develop.CompleteSampler completeSamplerClass = new DefaultClass.Develop.CompleteSampler();

        db = sqliteDBClass.QueryConfigWaitingRoom();

        try
        {
            DefaultClass.DBConn.DBConnection dbConnection = new DefaultClass.DBConn.DBConnection();

            // When the connection test fails, no query runs and an alert is shown. CreateLists
            // still runs, so records already stored locally remain visible offline.
            if (await dbConnection.TestConnection())
            {

                // Caches that live for this one call, so each company and sampler document is
                // looked up once. Example: ten records spread over two companies cost two
                // GetCompanyFromDocumentID calls, not ten.
                List<ModelClass.DevelopModel.CompleteCompanyModel> companiesList = new List<ModelClass.DevelopModel.CompleteCompanyModel>();
                List<ModelClass.DevelopModel.CompleteSamplerModel> samplersList = new List<ModelClass.DevelopModel.CompleteSamplerModel>();

                if (type == ddClass.Soil)
                {
                    // Parallel arrays: index i pairs a Firestore collection with the Samples_Type
                    // written on its records. Soil and TAC records share the SoilGeneralDBClass
                    // table and are told apart only by Samples_Type.
                    string[] collectionsName = { dbDefinitionClass.SoilCollection, dbDefinitionClass.TACCollection };
                    string[] typeName = { ddClass.Soil, ddClass.TAC };

                    // Soil issues one equality query per sampler and per collection. Example:
                    // three sampler ids give six queries. The forage and waste branches instead
                    // use a single where-in query.
                    for (int s = 0; s < samplerFilter.Length; s++)
                    {
                        for (int i = 0; i < collectionsName.Length; i++)
                        {
                            QuerySnapshot querySnapshot = await dboperationClass.GetCollectionUsingWhere(collectionsName[i], dbDefinitionClass.Sampler_Document, samplerFilter[s]);

                            // A null or empty snapshot adds nothing for this sampler and
                            // collection pair, and the loops move on.
                            if (querySnapshot != null && querySnapshot.Count > 0)
                            {
                                foreach (DocumentSnapshot documentSnapshot in querySnapshot.Documents.ToList())
                                {
                                    SoilGeneralDBClass soilGeneralDBClass = documentSnapshot.ConvertTo<SoilGeneralDBClass>();

                                    ModelClass.DevelopModel.CompleteCompanyModel company;
                                    // Reuses the cached company when one with the same document id
                                    // was already fetched. Otherwise it fetches the company and
                                    // adds it to the cache.
                                    if (companiesList.Where(x => x.Company_DocumentID == soilGeneralDBClass.Contact_Document).Count() > 0)
                                    {
                                        company = companiesList.Where(x => x.Company_DocumentID == soilGeneralDBClass.Contact_Document).First();
                                    }
                                    else
                                    {
                                        company = await completeCompanyClass.GetCompanyFromDocumentID(soilGeneralDBClass.Contact_Document);
                                        companiesList.Add(company);
                                    }

                                    soilGeneralDBClass.Contact_Code = company.Company_Code;
                                    soilGeneralDBClass.Contact_Name = company.Company_Name;

                                    ModelClass.DevelopModel.CompleteSamplerModel sampler;
                                    if (samplersList.Where(x => x.Sampler_DocumentID == soilGeneralDBClass.Sampler_Document).Count() > 0)
                                    {
                                        sampler = samplersList.Where(x => x.Sampler_DocumentID == soilGeneralDBClass.Sampler_Document).First();
                                    }
                                    else
                                    {
                                        sampler = await completeSamplerClass.GetSamplerFromDocumentID(soilGeneralDBClass.Sampler_Document);
                                        samplersList.Add(sampler);
                                    }

                                    soilGeneralDBClass.Sampler_Code = sampler.Sampler_Code;
                                    soilGeneralDBClass.Sampler_Name = sampler.Sampler_Name;

                                    // Stamps the record with the type of the collection it came
                                    // from, so a TAC record keeps its type in the shared soil
                                    // table.
                                    soilGeneralDBClass.Samples_Type = typeName[i];

                                    // Chooses UpdateData when a local row with the same DocumentId
                                    // already exists and InsertData otherwise. This keeps one
                                    // local row per Firestore document across repeated fetches.
                                    if (await db.Table<SoilGeneralDBClass>().Where(x => x.DocumentId == soilGeneralDBClass.DocumentId).CountAsync() > 0)
                                    {
                                        sqliteDBClass.UpdateData(db, soilGeneralDBClass);
                                    }
                                    else
                                    {
                                        sqliteDBClass.InsertData(db, soilGeneralDBClass);
                                    }
                                }
                            }
                        }
                    }
                }
                else if (type == ddClass.Forage)
                {
                    // One where-in query matches any of the sampler ids, instead of the
                    // per-sampler loop used for soil.
                    QuerySnapshot querySnapshot = await dboperationClass.GetCollectionUsingWhereIn(dbDefinitionClass.ForageMonitoringCollection, dbDefinitionClass.Sampler_Document, samplerFilter);

                    if (querySnapshot != null && querySnapshot.Count > 0)
                    {
                        DefaultClass.Adapter.ForageMonitoringAdapter forageAdapter = new DefaultClass.Adapter.ForageMonitoringAdapter();

                        foreach (DocumentSnapshot documentSnapshot in querySnapshot.Documents.ToList())
                        {
                            ModelClass.FinalModel.ForageMonitoringModel model = documentSnapshot.ConvertTo<ModelClass.FinalModel.ForageMonitoringModel>();
                            // The Firestore model is converted into the local table class by the
                            // adapter. The contact and sampler document ids used below come from
                            // that conversion.
                            ForageMonitoringClass forageMonitoringClass = await forageAdapter.GetForageClassFromModel(model);

                            ModelClass.DevelopModel.CompleteCompanyModel company;
                            if (companiesList.Where(x => x.Company_DocumentID == forageMonitoringClass.Contact_Document).Count() > 0)
                            {
                                company = companiesList.Where(x => x.Company_DocumentID == forageMonitoringClass.Contact_Document).First();
                            }
                            else
                            {
                                company = await completeCompanyClass.GetCompanyFromDocumentID(forageMonitoringClass.Contact_Document);
                                companiesList.Add(company);
                            }

                            forageMonitoringClass.Contact_Code = company.Company_Code;
                            forageMonitoringClass.Contact_Name = company.Company_Name;

                            ModelClass.DevelopModel.CompleteSamplerModel sampler;
                            if (samplersList.Where(x => x.Sampler_DocumentID == forageMonitoringClass.Sampler_Document).Count() > 0)
                            {
                                sampler = samplersList.Where(x => x.Sampler_DocumentID == forageMonitoringClass.Sampler_Document).First();
                            }
                            else
                            {
                                sampler = await completeSamplerClass.GetSamplerFromDocumentID(forageMonitoringClass.Sampler_Document);
                                samplersList.Add(sampler);
                            }

                            forageMonitoringClass.Sampler_Code = sampler.Sampler_Code;
                            forageMonitoringClass.Sampler_Name = sampler.Sampler_Name;

                            // Console trace of the resolved names, used for diagnostics only.
                            Console.WriteLine($"Sampler_Name: {forageMonitoringClass.Sampler_Name}; Company_Name: {company.Company_Name}");

                            if (await db.Table<ForageMonitoringClass>().Where(x => x.DocumentId == forageMonitoringClass.DocumentId).CountAsync() > 0)
                            {
                                sqliteDBClass.UpdateData(db, forageMonitoringClass);
                            }
                            else
                            {
                                sqliteDBClass.InsertData(db, forageMonitoringClass);
                            }
                        }
                    }
                }
                else if (type == ddClass.WasteOrganic)
                {
                    // Same flow as forage: one where-in query, adapter conversion, cached company
                    // and sampler lookup, then the DocumentId-keyed store.
                    QuerySnapshot querySnapshot = await dboperationClass.GetCollectionUsingWhereIn(dbDefinitionClass.WasteOrganicCollection, dbDefinitionClass.Sampler_Document, samplerFilter);

                    if (querySnapshot != null && querySnapshot.Count > 0)
                    {
                        DefaultClass.Adapter.WasteOrganicAdapter wasteAdapter = new DefaultClass.Adapter.WasteOrganicAdapter();

                        foreach (DocumentSnapshot documentSnapshot in querySnapshot.Documents.ToList())
                        {
                            ModelClass.FinalModel.WasteOrganicModel model = documentSnapshot.ConvertTo<ModelClass.FinalModel.WasteOrganicModel>();
                            WasteOrganicDBClass wasteOrganicDBClass = await wasteAdapter.GetWasteClassFromModel(model);

                            ModelClass.DevelopModel.CompleteCompanyModel company;
                            if (companiesList.Where(x => x.Company_DocumentID == wasteOrganicDBClass.Contact_Document).Count() > 0)
                            {
                                company = companiesList.Where(x => x.Company_DocumentID == wasteOrganicDBClass.Contact_Document).First();
                            }
                            else
                            {
                                company = await completeCompanyClass.GetCompanyFromDocumentID(wasteOrganicDBClass.Contact_Document);
                                companiesList.Add(company);
                            }

                            wasteOrganicDBClass.Contact_Code = company.Company_Code;
                            wasteOrganicDBClass.Contact_Name = company.Company_Name;

                            ModelClass.DevelopModel.CompleteSamplerModel sampler;
                            if (samplersList.Where(x => x.Sampler_DocumentID == wasteOrganicDBClass.Sampler_Document).Count() > 0)
                            {
                                sampler = samplersList.Where(x => x.Sampler_DocumentID == wasteOrganicDBClass.Sampler_Document).First();
                            }
                            else
                            {
                                sampler = await completeSamplerClass.GetSamplerFromDocumentID(wasteOrganicDBClass.Sampler_Document);
                                samplersList.Add(sampler);
                            }

                            wasteOrganicDBClass.Sampler_Code = sampler.Sampler_Code;
                            wasteOrganicDBClass.Sampler_Name = sampler.Sampler_Name;

                            Console.WriteLine($"Sampler_Name: {wasteOrganicDBClass.Sampler_Name}; Company_Name: {company.Company_Name}");

                            if (await db.Table<WasteOrganicDBClass>().Where(x => x.DocumentId == wasteOrganicDBClass.DocumentId).CountAsync() > 0)
                            {
                                sqliteDBClass.UpdateData(db, wasteOrganicDBClass);
                            }
                            else
                            {
                                sqliteDBClass.InsertData(db, wasteOrganicDBClass);
                            }
                        }
                    }
                }
            }
            else
            {
                DefaultClass.MessageBoxClass messageBoxClass = new DefaultClass.MessageBoxClass();

                string[] message = messageBoxClass.AnyConnenction();

                await DisplayAlert(message[0], message[1], message[2]);
            }

            CreateLists();
        }
        catch (Exception Ex)
        {
            DefaultClass.ErrorClass errorClass = new DefaultClass.ErrorClass();

            errorClass.PublicErrorInDB(Ex.ToString());

            DefaultClass.MessageBoxClass messageBoxClass = new DefaultClass.MessageBoxClass();

            string[] message = messageBoxClass.ErrorDuringProcess();

            await DisplayAlert(message[0], message[1], message[2]);

            CreateLists();
        }
    }

    /// <summary>
    /// Entry point for loading and refreshing. It is called from the constructor, from every search
    /// text change and after a filter choice. It decides whether to fetch remotely or only rebuild
    /// the list from local data.
    /// </summary>
    private async void GetList()
    {
        // Hides the content and shows the activity indicator. CreateLists reverses both at its
        // end.
        viewCenter.IsVisible = false;
        aciLoading.IsVisible = true;
        DefaultClass.DevelopmentClass devClass = new DefaultClass.DevelopmentClass();
        DefaultClass.DefaultDefinitionClass ddClass = new DefaultClass.DefaultDefinitionClass();

        DefaultClass.SQLiteDBClass sqliteDBClass = new DefaultClass.SQLiteDBClass();
        db = sqliteDBClass.QueryConfigWaitingRoom();

        samplers = await devClass.GetDistinctSamplers();

        // With no filter chosen yet, the user document supplies the default sampler filter.
        if (string.IsNullOrEmpty(filter))
        {
            GetUserInfo userInfo = new GetUserInfo();
            filter = await userInfo.GetUserDocument(true);
        }

        Console.WriteLine($"filter: {filter}: filterAlreadyDone: {filterAlreadyDone}");
        string[] samplerFilter = filter.Split(ddClass.Separetor);

        // When the whole filter string already appears in filterAlreadyDone, nothing is fetched
        // and the list is rebuilt from local data.
        if (!filterAlreadyDone.Contains(filter))
        {
            string temp = string.Empty;

            // Collects into temp only the ids not yet seen in filterAlreadyDone, joined with the
            // separator. An empty temp means nothing new to fetch.
            for (int i = 0; i < samplerFilter.Length; i++)
            {
                if (!filterAlreadyDone.Contains(samplerFilter[i]))
                {
                    temp += string.IsNullOrEmpty(temp) ? samplerFilter[i] : ddClass.Separetor + samplerFilter[i];
                }
            }

            Console.WriteLine($"temp: {temp}");
            if (!string.IsNullOrEmpty(temp))
            {
                // Not awaited. GetDataFromDBCollections calls CreateLists itself when it finishes,
                // so this branch does not call it.
                GetDataFromDBCollections(temp.Split(ddClass.Separetor));
            }
            else
            {
                CreateLists();
            }

            // Marks the filter as done as soon as the fetch starts, so a later call with the same
            // filter goes straight to CreateLists.
            filterAlreadyDone += filter;
        }
        else
        {
            CreateLists();
        }
    }

    /// <summary>
    /// Rebuilds the visible list from the local table for the current type and filter. It shows the
    /// newest record of each contact whose Sampler_Document contains one of the filter ids. It then
    /// restores the visible state even if reading fails.
    /// </summary>
    private async void CreateLists()
    {
        //Declaration
        DefaultClass.DefaultDefinitionClass ddClass = new DefaultClass.DefaultDefinitionClass();

        try
        {
            string[] samplersFilters = filter.Split(ddClass.Separetor);

            if (type == ddClass.Soil)
            {
                List<SoilGeneralDBClass> soilGeneralDBClass = new List<SoilGeneralDBClass>();
                // Reads the whole local table, not only the rows fetched in this session, and
                // keeps it for the tap handler.
                soilGeneralDBClassResult = await db.Table<SoilGeneralDBClass>().ToListAsync();

                if (soilGeneralDBClassResult.Count > 0)
                {
                    // Each sampler id selects matching records, ordered newest first. DistinctBy
                    // keeps the first, newest record per contact. The inner check stops a contact
                    // already added under an earlier sampler id from being added again, so the
                    // first id in the filter wins. Example: a contact with an older record under A
                    // and a newer one under B, filtered A<sep>B, shows the older A record.
                    for (int i = 0; i < samplersFilters.Length; i++)
                    {
                        foreach (SoilGeneralDBClass item in
                            soilGeneralDBClassResult
                            .Where(c => c.Sampler_Document.Contains(samplersFilters[i].Trim()))
                            .OrderByDescending(x => x.Samples_Date)
                            .DistinctBy(c => c.Contact_Document))
                        {
                            if (!string.IsNullOrEmpty(item.Contact_Document) && soilGeneralDBClass.Where(c => c.Contact_Document.Trim() == item.Contact_Document.Trim()).Count() == 0)
                            {
                                soilGeneralDBClass.Add(item);
                            }
                        }
                    }
                }

                SearchBarFilter(soilGeneralDBClass: soilGeneralDBClass);
            }
            else if (type == ddClass.Forage)
            {
                List<ForageMonitoringClass> forageClass = new List<ForageMonitoringClass>();
                foragesMonitoringClass = await db.Table<ForageMonitoringClass>().ToListAsync();

                if (foragesMonitoringClass.Count > 0)
                {
                    for (int i = 0; i < samplersFilters.Length; i++)
                    {
                        foreach (ForageMonitoringClass item in
                            foragesMonitoringClass
                            .Where(c => c.Sampler_Document.Contains(samplersFilters[i].Trim()))
                            .OrderByDescending(x => x.Samples_Date)
                            .DistinctBy(c => c.Contact_Document))
                        {
                            if (!string.IsNullOrEmpty(item.Contact_Document) && forageClass.Where(c => c.Contact_Document.Trim() == item.Contact_Document.Trim()).Count() == 0)
                            {
                                forageClass.Add(item);
                            }
                        }
                    }
                }

                SearchBarFilter(forageMonitoringClass: forageClass);
            }
            else if (type == ddClass.WasteOrganic)
            {
                List<WasteOrganicDBClass> wasteOrganicDBClass = new List<WasteOrganicDBClass>();
                wasteOrganicDBClassResult = await db.Table<WasteOrganicDBClass>().ToListAsync();

                if (wasteOrganicDBClassResult.Count > 0)
                {
                    for (int i = 0; i < samplersFilters.Length; i++)
                    {
                        foreach (WasteOrganicDBClass item in
                            wasteOrganicDBClassResult
                            .Where(c => c.Sampler_Document.Contains(samplersFilters[i].Trim()))
                            .OrderByDescending(x => x.Samples_Date)
                            .DistinctBy(c => c.Contact_Document))
                        {
                            // Unlike the soil and forage branches, this duplicate check compares
                            // Contact_Document without trimming.
                            if (!string.IsNullOrEmpty(item.Contact_Document) && wasteOrganicDBClass.Where(x => x.Contact_Document == item.Contact_Document).Count() == 0)
                            {
                                wasteOrganicDBClass.Add(item);
                            }
                        }
                    }
                }

                SearchBarFilter(wasteOrganicDBClass: wasteOrganicDBClass);
            }
        }
        catch (Exception Ex)
        {
            DefaultClass.ErrorClass errorClass = new DefaultClass.ErrorClass();

            errorClass.PublicErrorInDB(Ex.ToString());
        }

        // The filter button and the extra column appear only when there is more than one sampler
        // to choose from.
        btnFilter.IsVisible = samplers.Length > 1;
        ColumnWidth = samplers.Length > 1 ? _columnWidth : 0;

        aciLoading.IsVisible = false;
        viewCenter.IsVisible = true;
    }

    /// <summary>
    /// Each keystroke reruns GetList. Once the filter is marked as done this reduces to
    /// CreateLists, which re-reads the local table and reapplies the search text.
    /// </summary>
    private void txtSearchbar_TextChanged(object sender, TextChangedEventArgs e)
    {
        GetList();
    }

    /// <summary>
    /// Only the list that matches type is read. The other parameters stay null, and a list passed
    /// for a different type is ignored.
    /// </summary>
    private void SearchBarFilter(List<SoilGeneralDBClass> soilGeneralDBClass = null, List<ForageMonitoringClass> forageMonitoringClass = null, List<WasteOrganicDBClass> wasteOrganicDBClass = null)
    {
        DefaultClass.DefaultDefinitionClass ddClass = new DefaultClass.DefaultDefinitionClass();

        // Empty search text shows everything, newest first and then by contact name.
        if (string.IsNullOrEmpty(txtSearchbar.Text))
        {
            if (type == ddClass.Soil)
            {
                collectionView.ItemsSource = soilGeneralDBClass.OrderByDescending(x => x.Samples_Date).ThenBy(x => x.Contact_Name);
            }
            else if (type == ddClass.Forage)
            {
                collectionView.ItemsSource = forageMonitoringClass.OrderByDescending(x => x.Samples_Date).ThenBy(x => x.Contact_Name);
            }
            else if (type == ddClass.WasteOrganic)
            {
                collectionView.ItemsSource = wasteOrganicDBClass.OrderByDescending(x => x.Samples_Date).ThenBy(x => x.Contact_Name);
            }
        }
        else
        {
            if (type == ddClass.Soil)
            {
                // Case-insensitive substring match through ToLower on either Contact_Code or
                // Contact_Name, with the same ordering as the unfiltered view.
                collectionView.ItemsSource = soilGeneralDBClass
                    .Where(c => c.Contact_Code.ToLower().Contains(txtSearchbar.Text.ToLower()) || c.Contact_Name.ToLower().Contains(txtSearchbar.Text.ToLower()))
                    .OrderByDescending(x => x.Samples_Date)
                    .ThenBy(x => x.Contact_Name);
            }
            else if (type == ddClass.Forage)
            {
                collectionView.ItemsSource = forageMonitoringClass
                    .Where(c => c.Contact_Code.ToLower().Contains(txtSearchbar.Text.ToLower()) || c.Contact_Name.ToLower().Contains(txtSearchbar.Text.ToLower()))
                    .OrderByDescending(x => x.Samples_Date)
                    .ThenBy(x => x.Contact_Name);
            }
            else if (type == ddClass.WasteOrganic)
            {
                collectionView.ItemsSource = wasteOrganicDBClass
                    .Where(c => c.Contact_Code.ToLower().Contains(txtSearchbar.Text.ToLower()) || c.Contact_Name.ToLower().Contains(txtSearchbar.Text.ToLower()))
                    .OrderByDescending(x => x.Samples_Date)
                    .ThenBy(x => x.Contact_Name);
            }
        }

        // ItemsSource is a plain IEnumerable holding a lazy ordered query, so it is counted by
        // enumerating it. That count is shown in lblCount.
        int count = 0;
        foreach (var c in collectionView.ItemsSource)
        {
            count++;
        }
        lblCount.Text = count.ToString();

        // With zero items the collection view is hidden and the no-samples label is shown instead.
        if (count > 0)
        {
            collectionView.IsVisible = true;
            lblNoSamples.IsVisible = false;
        }
        else
        {
            collectionView.IsVisible = false;
            lblNoSamples.IsVisible = true;
        }
    }

    /// <summary>
    /// Opens the filter page with the sampler choices and the current filter. Checking a box sets
    /// filter to that box's ClassId, reruns GetList, which fetches any new sampler ids, and pops
    /// the filter page.
    /// </summary>
    private async void btnFilter_Clicked(object sender, System.EventArgs e)
    {
        DefaultView.FilterPages.CompanyFilterPage companyFilterPage = new DefaultView.FilterPages.CompanyFilterPage(samplers, filter);

        companyFilterPage.CheckBoxFilter.CheckedChanged += (c, args) =>
        {
            CheckBox checkBox = c as CheckBox;

            filter = checkBox.ClassId;

            GetList();
            Navigation.PopAsync();
        };

        await Navigation.PushAsync(companyFilterPage);
    }

    /// <summary>
    /// The tapped StackLayout's ClassId is matched against Contact_Document. The detail page
    /// receives every local record of that contact from the full table list, plus the current
    /// filter.
    /// </summary>
    private async void CollectionViewItem_Tapped(object sender, TappedEventArgs e)
    {
        DefaultClass.DefaultDefinitionClass ddClass = new DefaultClass.DefaultDefinitionClass();

        var views = sender as StackLayout;

        if (type == ddClass.Soil)
        {
            await this.Navigation.PushAsync(new SoilPage(soilGeneralDBClassResult.Where(c => c.Contact_Document == views.ClassId).ToList(), filter));
        }
        else if (type == ddClass.Forage)
        {
            await this.Navigation.PushAsync(new ForagePage(foragesMonitoringClass.Where(c => c.Contact_Document == views.ClassId).ToList(), filter));
        }
        else if (type == ddClass.WasteOrganic)
        {
            await this.Navigation.PushAsync(new WasteOrganicPage(wasteOrganicDBClassResult.Where(c => c.Contact_Document == views.ClassId).ToList(), filter));
        }
    }
    #endregion
}
