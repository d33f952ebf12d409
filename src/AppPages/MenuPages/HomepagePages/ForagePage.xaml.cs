/*
 * Shows forage monitoring samples grouped by sample year, with a text search and a filter by
 * sampler. The constructor stores the given filter and starts LoadComponents, which builds the
 * sampler list and the distinct years from the passed samples, then sets isEditable and runs
 * SearchFilter once. SearchFilter is the single place that rebuilds the grouped ItemsSource, the
 * total label and the empty-state visibility; the search bar and the sampler filter page both call
 * it. Until isEditable is set, SearchFilter does nothing, so earlier text events are ignored.
 */
using ZentaRa.AppPages.DefaultClass.DBConn;
using ZentaRa.AppPages.DefaultClass.User;
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.DefaultView.FilterPages;
using ZentaRa.AppPages.DefaultView;
using ZentaRa.AppPages.Forms;
using ZentaRa.AppPages.ModelClass.GroupClass;
using ZentaRa.AppPages.ModelClass.SamplesCollectionClass;
using ZentaRa.AppPages.ModelClass.SamplesWaitingRoom;
using Microsoft.Maui.Controls;
using System.Linq;

namespace ZentaRa.AppPages.MenuPages.HomepagePages;

public partial class ForagePage : ContentPage
{
    // Column Width
    public int ColumnWidth
    {
        get => _columnWidth;
        set
        {
            _columnWidth = value;
            // Raising the change lets bindings on ColumnWidth refresh; LoadComponents sets it to 0
            // when there is at most one sampler.
            OnPropertyChanged(nameof(ColumnWidth));
        }
    }

	// Colleciton view source
	private List<ForageMonitoringClass> foragesMonitoringClass = new();
    // Date year
    private int[] DateYearList;
    // Filter value
    private string filter = "";
    // Width of column
    private int _columnWidth = 50;
    // Flag to modification list
    private Boolean isEditable;
    // Samplers array
    private string[] samplers;

    public ForagePage(List<ForageMonitoringClass> fgdbc, string fil)
	{
		InitializeComponent();
        BindingContext = this;
        filter = fil;
        // LoadComponents is async void, so the constructor returns before the data is in place;
        // its exceptions are logged through ErrorClass instead of reaching the caller.
        LoadComponents(fgdbc);
    }


    private async void LoadComponents(List<ForageMonitoringClass> fgdbc)
    {
        try
        {
            DevelopmentClass development = new DevelopmentClass();
            await Task.Run(() => development.RegTask(200));
            // With no filter passed in, the string from GetUserDocument(true) is used, so only
            // samples whose Sampler_Document contains it are shown at first.
            if (string.IsNullOrEmpty(filter))
                filter = await new GetUserInfo().GetUserDocument(true);
            if (fgdbc != null)
            {
                // Leggo la query e conto il numero di Aziende (Sampler_Document)
                int ind = 0;
                // One entry per distinct Sampler_Document, built as document, code and name joined
                // by the separator; CompanyFilterPage receives these strings.
                samplers = new string[fgdbc.DistinctBy(c => c.Sampler_Document).Count()];
                foreach (var item in fgdbc.DistinctBy(c => c.Sampler_Document))
                {
                    samplers[ind] = string.Join(new DefaultDefinitionClass().Separetor, item.Sampler_Document, item.Sampler_Code, item.Sampler_Name);
                    ind++;
                }
                // With zero or one sampler there is nothing to choose between, so the filter
                // button is hidden and the column collapsed.
                if (samplers.Count() <= 1)
                {
                    btnFilter.IsVisible = false;
                    ColumnWidth = 0;
                }

                // An empty list makes First throw; the catch logs it and isEditable stays false,
                // so the page never fills.
                ThisPage.Title = fgdbc.DistinctBy(c => c.Contact_Code).First().Contact_Code;

                ind = 0;

                // Years are distinct and newest first, e.g. samples from 2022, 2024 and 2022 give
                // [2024, 2022], which is the order the groups appear in.
                List<int> re = fgdbc.Select(c => c.Samples_Date.Year).Distinct().OrderDescending().ToList();

                DateYearList = new int[fgdbc.Select(c => c.Samples_Date.Year).Distinct().Count()];

                foreach (var item in re)
                {
                    DateYearList[ind] = item;
                    ind++;
                }

                foragesMonitoringClass = fgdbc;

                // Flag to modification list
                isEditable = true;
                // Search filter with all forage monitoring samples
                SearchFilter(null);
            }
        }
        catch (Exception error)
        {
            new ErrorClass().PublicErrorInDB(error.ToString());
        }
    }

    /// <summary>
    /// Text change detect when user typing it
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void txtSearchbar_TextChanged(object sender, TextChangedEventArgs e)
    {
        SearchFilter(txtSearchbar.Text.ToLower());
    }
    /// <summary>
    /// Search filter with bar text
    /// </summary>
    /// <param name="searchText"></param>
    private void SearchFilter(string searchText)
    {
        if (isEditable)
        {
            DefaultDefinitionClass def = new DefaultDefinitionClass();
            // Each part of the filter is trimmed and matched as a substring of Sampler_Document,
            // so "A{sep}B" keeps samples from either sampler; a sample matching several parts is
            // added once per match.
            var samplerFilter = filter.Split(def.Separetor);
            List<ForageMonitoringClass> filtered = new();
            for (int i = 0; i < samplerFilter.Length; i++)
            {
                foreach (var item in foragesMonitoringClass.Where(c => c.Sampler_Document.Contains($"{samplerFilter[i].Trim()}")))
                {
                    filtered.Add(item);
                }
            }
            List<ForageMonitoringClass> currentForages = new();
            List<ForageGroupClass> fgc = new();
            fgc.Clear();
            int count = 0;
            for (int i = 0; i < DateYearList.Length; i++)
            {
                // Samples with a negative Id are left out; without search text each group keeps
                // the source order, and only searched groups are sorted by date descending.
                currentForages = filtered.Where(c => c.Id >= 0 && c.Samples_Date.Year == DateYearList[i]).ToList();
                if (!string.IsNullOrEmpty(searchText))
                {
                    // The search is case-insensitive and matches either Reference or Product.
                    currentForages = currentForages.Where(c => c.Reference.ToLower().Contains(searchText.ToLower()) ||
                    c.Product.ToLower().Contains(searchText.ToLower())).OrderByDescending(x => x.Samples_Date).ToList();
                }
                if (currentForages.Count > 0)
                {
                    fgc.Add(new ForageGroupClass(GetCollectionHeader(currentForages, DateYearList[i]), currentForages));
                }
                // The total counts every sample shown across all year groups; it drives lblCount
                // and the no-samples label.
                count += currentForages.Count;
            }
            // Set total
            lblCount.Text = count.ToString();


            if (count == 0)
            {
                collectionView.IsVisible = false;
                lblNoSamples.IsVisible = true;
            }
            else
            {
                lblNoSamples.IsVisible = false;
                collectionView.IsVisible = true;
            }

            // Set collection view
            collectionView.ItemsSource = fgc;
        }
    }

    /// <summary>
    /// Construct collection view by headers
    /// </summary>
    /// <param name="forages"></param>
    /// <returns></returns>
    private string GetCollectionHeader(List<ForageMonitoringClass> forages, int year)
    {
        // For example, year 2024 with three samples gives "2024 - (3)".
        return $"{year} - ({forages.Count})";
    }

    /// <summary>
    /// Collection view tapped
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void CollectionViewItem_Tapped(object sender, TappedEventArgs e)
    {
        DefaultDefinitionClass def = new DefaultDefinitionClass();
        ForageMonitoringClass forage = (sender as Grid).BindingContext as ForageMonitoringClass;
        GetCompleteForm getForages = new GetCompleteForm();
        // The full sample is fetched by its Reference before GlobalPage opens in ForageMonitoring
        // mode.
        await Navigation.PushAsync(new GlobalPage(def.ForageMonitoring, await getForages.GetSampleForage(forage.Reference)));
    }

    /// <summary>
    /// Button filter, opens the page to filter by sampler
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void btnFilter_Clicked(object sender, EventArgs e)
    {
        CompanyFilterPage fpg = new CompanyFilterPage(samplers, filter);
        // Checking a box replaces the whole filter with that box's ClassId, reapplies the current
        // search text and closes the filter page.
        fpg.CheckBoxFilter.CheckedChanged += (object c, CheckedChangedEventArgs args) =>
        {
            CheckBox check = c as CheckBox;
            filter = check.ClassId;
            SearchFilter(txtSearchbar.Text);
            Navigation.PopAsync();
        };
        await Navigation.PushAsync(fpg);
    }

    private void DateLabel_BindingContextChanged(object sender, EventArgs e)
    {
        try
        {
            Span label = sender as Span;

            if (!string.IsNullOrEmpty(label.Text))
            {
                // Only the text before the first space is parsed, under the current culture; if
                // parsing fails, the text is left as it was.
                string s = label.Text.Split(' ')[0];
                // Try to parse date
                if (!string.IsNullOrEmpty(s) && DateTime.TryParse(s, out DateTime d))
                {
                    label.Text = d.ToString("dd MMMM");
                }
            }
        }
        catch (Exception ee)
        {
            // Errors here are only written to the console and not logged to the database.
            Console.WriteLine(ee.ToString());
        }
    }
}
