/*
 * Shows organic waste sample records grouped by year, newest year first, and filtered by sampler
 * document and by search text. The constructor stores the filter and starts LoadComponents, which
 * fills the sampler list, the year list and the stored records. It then sets isEditable and runs
 * SearchFilter once. SearchFilter rebuilds all groups from the stored records after each text
 * change or filter choice. Tapping a row opens a GlobalPage with a copy of that record, and the
 * filter button opens a page whose checkbox replaces the filter.
 */
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.DefaultView.FilterPages;
using ZentaRa.AppPages.Forms;
using ZentaRa.AppPages.ModelClass.GroupClass;
using ZentaRa.AppPages.ModelClass.SamplesCollectionClass;
using ZentaRa.AppPages.ModelClass.SamplesWaitingRoom;

namespace ZentaRa.AppPages.MenuPages.HomepagePages;

public partial class WasteOrganicPage : ContentPage
{
    List<WasteOrganicDBClass> wasteOrganicDBClass = new List<WasteOrganicDBClass>();

    int[] DateYearList;
    /// <summary>
    /// Stays false until LoadComponents has filled DateYearList and the records, so SearchFilter
    /// ignores text changes made before loading ends.
    /// </summary>
    bool isEditable;

    string filter = "";
    string[] samplers;

    /// <summary>
    /// Raises PropertyChanged so bindings on this page update; LoadComponents sets it to 0 when
    /// there is at most one sampler.
    /// </summary>
    public int ColumnWidth { get { return _columnWidth; } set { _columnWidth = value; OnPropertyChanged(nameof(ColumnWidth)); } }
    int _columnWidth = 50;

    public WasteOrganicPage(List<WasteOrganicDBClass> wodbc, string fil)
	{
        InitializeComponent();
        BindingContext = this;

        filter = fil;

        // LoadComponents is async void, so the constructor returns before loading finishes.
        LoadComponents(wodbc);
    }

    private async void LoadComponents(List<WasteOrganicDBClass> wodbc)
    {
        DevelopmentClass devClass = new DevelopmentClass();
        await Task.Run(() => { devClass.RegTask(200); });

        if (string.IsNullOrEmpty(filter))
        {
            // An empty filter falls back to the current user's document.
            filter = await new ZentaRa.AppPages.DefaultClass.User.GetUserInfo().GetUserDocument(true);
        }

        if (wodbc != null)
        {
            var InC = 0;
            // One entry per distinct Sampler_Document, taken from the first record with that
            // document, joined as document, code and name with the separator.
            samplers = new string[wodbc.DistinctBy(c => c.Sampler_Document).Count()];
            foreach (var Wo in wodbc.DistinctBy(c => c.Sampler_Document))
            {
                samplers[InC] = string.Join(new DefaultDefinitionClass().Separetor, Wo.Sampler_Document, Wo.Sampler_Code, Wo.Sampler_Name);
                InC++;
            }

            if (samplers.Count() <= 1)
            {
                btnFilter.IsVisible = false;
                ColumnWidth = 0;
            }

            ThisPage.Title = wodbc.DistinctBy(c => c.Contact_Code).First().Contact_Code;

            int m = 0;
            // Distinct years sorted descending, so the groups appear newest year first.
            var listSort = wodbc.Select(c => c.Samples_Date.Year).Distinct().ToList().OrderDescending().ToList();

            DateYearList = new int[wodbc.Select(c => c.Samples_Date.Year).Distinct().Count()];

            foreach (var i in listSort)
            {
                DateYearList[m] = i;
                m++;
            }

            wasteOrganicDBClass = wodbc;

            isEditable = true;

            SearchFilter(null);
        }
    }

    private void txtSearchbar_TextChanged(object sender, TextChangedEventArgs e)
    {
        SearchFilter(txtSearchbar.Text.ToLower());
    }
    private void SearchFilter(string searchText)
    {
        if (isEditable)
        {
            DefaultDefinitionClass defults = new DefaultDefinitionClass();
            // The filter is split on the same separator, so a filter holding document, code and
            // name matches on any of the three pieces. A record matching several pieces is added
            // once for each match.
            var samplerFilter = filter.Split(defults.Separetor);

            List<WasteOrganicDBClass> sampFilter = new List<WasteOrganicDBClass>();

            for (int i = 0; i < samplerFilter.Length; i++)
            {
                foreach (var Wo in wasteOrganicDBClass.Where(c => c.Sampler_Document.Contains(samplerFilter[i].Trim())))
                {
                    sampFilter.Add(Wo);
                }
            }

            var setCollection = new List<WasteOrganicDBClass>();

            List<WasteOrganicGroupClass> GroupList = new List<WasteOrganicGroupClass>();

            GroupList.Clear();

            int cl = 0;

            for (int i = 0; i < DateYearList.Length; i++)
            {
                // Records with a negative Id are left out of every group.
                setCollection = sampFilter.Where(c => c.Id >= 0 && c.Samples_Date.Year == DateYearList[i]).ToList();

                if (!string.IsNullOrEmpty(searchText))
                {
                    // Matches Reference or Product_Name without regard to case.
                    setCollection = setCollection.Where(c => c.Reference.ToLower().Contains(searchText.ToLower()) || c.Product_Name.ToLower().Contains(searchText.ToLower())).ToList();
                }

                if (setCollection.Count > 0)
                {
                    // Only years with at least one matching record get a group.
                    GroupList.Add(new WasteOrganicGroupClass(GetCollectionHeader(setCollection, DateYearList[i]), setCollection));
                }

                // cl totals the shown records over all years; zero swaps the list for the
                // no-samples label.
                cl += setCollection.Count;
            }

            lblCount.Text = cl.ToString();

            if (cl == 0)
            {
                collectionView.IsVisible = false;
                lblNoSamples.IsVisible = true;
            }
            else
            {
                lblNoSamples.IsVisible = false;
                collectionView.IsVisible = true;
            }

            collectionView.ItemsSource = GroupList;
        }
    }

    private string GetCollectionHeader(List<WasteOrganicDBClass> wasteOrganicDBClassResult, int year)
    {
        var count = wasteOrganicDBClassResult.Count;
        // For a year Y with 3 records this gives "Y - (3)".
        return $"{year.ToString()} - ({count})";
    }

    private async void CollectionViewItem_Tapped(object sender, TappedEventArgs e)
    {
        var grid = sender as Grid;
        var data = grid.BindingContext as WasteOrganicDBClass;

        // Only the listed fields are copied; Contact_Name and Notes come along, but Id and
        // Sampler_Name do not.
        var wasteOrganicWRClass = new WasteOrganicWRClass
        {
            Contact_Code = data.Contact_Code,
            Contact_Name = data.Contact_Name,
            Notes = data.Notes,
            Product_Name = data.Product_Name,
            Sampler_Code = data.Sampler_Code,
            Samples_Date = data.Samples_Date,
            Reference = data.Reference,
            Sampler_Document = data.Sampler_Document
        };

        DefaultDefinitionClass def = new DefaultDefinitionClass();

        await Navigation.PushAsync(new GlobalPage(def.WasteOrganic, wasteOrganicWRClass));
    }

    private async void btnFilter_Clicked(object sender, EventArgs e)
    {
        CompanyFilterPage companyFilterPage = new CompanyFilterPage(samplers, filter);
        companyFilterPage.CheckBoxFilter.CheckedChanged += (c, args) =>
        {
            CheckBox check = c as CheckBox;
            // The checkbox's ClassId becomes the new filter. The groups are rebuilt with the
            // current search text, then the filter page is popped.
            filter = check.ClassId;

            SearchFilter(txtSearchbar.Text);
            Navigation.PopAsync();
        };

        await Navigation.PushAsync(companyFilterPage);
    }
}
