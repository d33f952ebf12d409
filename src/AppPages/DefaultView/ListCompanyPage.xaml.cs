/*
 * Lists the companies cached in local SQLite, with a text search. When the constructor flag is
 * set, it also counts today's non-deleted samples per company across four waiting-room tables.
 * LoadComponents runs async from the constructor: it fills samplesOfTheDay, reads and deduplicates
 * the companies, then applies whatever search text is already typed. Each row's label shows its
 * count when its binding context arrives. GetCollectionView exposes the list so the caller can
 * react to a selection.
 */
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.ModelClass;
using ZentaRa.AppPages.ModelClass.SamplesWaitingRoom;
using SQLite;

namespace ZentaRa.AppPages.DefaultView;

public partial class ListCompanyPage : ContentPage
{
    // Aziende che il tecnico può usare (sue e condivise), scaricate da LoadingPage
    List<CompanyClass> companyClasses = new List<CompanyClass>();
    // Contact_Document dei campioni con data di oggi (uno per campione)
    List<string> samplesOfTheDay = new List<string>();
    /// <summary>
    /// Set before LoadComponents and read again by every row label.
    /// </summary>
    bool getSampleOfTheDay;

    public ListCompanyPage(bool getSampleOfTheDay)
    {
        InitializeComponent();
        this.getSampleOfTheDay = getSampleOfTheDay;
        LoadComponents();
    }

    /// <summary>
    /// Gives callers access to the list, for example to subscribe to its selection.
    /// </summary>
    public CollectionView GetCollectionView
    {
        get => collectionView;
    }

    private async void LoadComponents()
    {
        try
        {
            SQLiteDBClass sqliteDBClass = new SQLiteDBClass();
            SQLiteAsyncConnection db = sqliteDBClass.QueryConfigWaitingRoom();

            if (getSampleOfTheDay)
            {
                DefaultDefinitionClass ddClass = new DefaultDefinitionClass();

                // One entry per sample, so a company with three samples today appears three times.
                samplesOfTheDay.AddRange((await db.Table<NormalSoilWRClass>().ToListAsync()).Where(c => c.Samples_Date.Date == DateTime.Today && c.Status != ddClass.Status_Delete).Select(c => c.Contact_Document));
                samplesOfTheDay.AddRange((await db.Table<TACWRClass>().ToListAsync()).Where(c => c.Samples_Date.Date == DateTime.Today && c.Status != ddClass.Status_Delete).Select(c => c.Contact_Document));
                samplesOfTheDay.AddRange((await db.Table<ForageWRClass>().ToListAsync()).Where(c => c.Samples_Date.Date == DateTime.Today && c.Status != ddClass.Status_Delete).Select(c => c.Contact_Document));
                samplesOfTheDay.AddRange((await db.Table<WasteOrganicWRClass>().ToListAsync()).Where(c => c.Samples_Date.Date == DateTime.Today && c.Status != ddClass.Status_Delete).Select(c => c.Contact_Document));
            }

            // DistinctBy keeps the first row read for each DocumentId; the rest are sorted by
            // Contact_Name.
            companyClasses = (await db.Table<CompanyClass>().ToListAsync()).DistinctBy(c => c.DocumentId).OrderBy(c => c.Contact_Name).ToList();

            // Applies any text typed before the load finished.
            SearchBarFilter(txtSearchbar.Text);
        }
        catch (Exception ex)
        {
            ErrorClass errorClass = new ErrorClass();
            errorClass.PublicErrorInDB(ex.ToString());
        }
    }

    private void txtSearchbar_TextChanged(object sender, TextChangedEventArgs e)
    {
        SearchBarFilter(txtSearchbar.Text);
    }

    private void SearchBarFilter(string search)
    {
        // An empty or null search shows the full list.
        List<CompanyClass> filterList = companyClasses;

        if (!string.IsNullOrEmpty(search))
        {
            search = search.ToLower();
            // Lowercasing both sides makes the match case-insensitive, on name or code.
            filterList = companyClasses.Where(c => c.Contact_Name.ToLower().Contains(search) || c.Contact_Code.ToLower().Contains(search)).ToList();
        }

        collectionView.ItemsSource = filterList;

        // Exactly one of the empty message and the list is visible.
        lblNoCompany.IsVisible = filterList.Count == 0;
        collectionView.IsVisible = filterList.Count > 0;
    }

    private void SamplesOfTheDay_BindingContextChanged(object sender, EventArgs e)
    {
        Label label = sender as Label;

        if (getSampleOfTheDay && label.BindingContext is CompanyClass company)
        {
            // Counts by equality, so three matching entries give "Campioni di oggi: 3". The label
            // is only made visible here.
            label.Text = "Campioni di oggi: " + samplesOfTheDay.Count(c => c == company.DocumentId);
            label.IsVisible = true;
        }
    }
}
