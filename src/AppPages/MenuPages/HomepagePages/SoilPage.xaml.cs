/*
 * Shows a company's soil and TAC samples grouped by year, with a text search and a technician
 * filter. LoadComponents runs async from the constructor: it fills filter with the user's document
 * if none was given, builds the technician list, sets the title and the years, then turns on
 * isEditable and draws the groups. SearchFilter rebuilds the groups from soilGeneralDBClass on
 * every search or filter change. Tapping a row reloads the full form by Reference and opens it
 * read-only.
 */
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.DefaultClass.DBConn;
using ZentaRa.AppPages.DefaultClass.User;
using ZentaRa.AppPages.DefaultView.FilterPages;
using ZentaRa.AppPages.Forms;
using ZentaRa.AppPages.ModelClass;
using ZentaRa.AppPages.ModelClass.GroupClass;

namespace ZentaRa.AppPages.MenuPages.HomepagePages;

public partial class SoilPage : ContentPage
{
    // Column Width
    public int ColumnWidth
    {
        get => _columnWidth;
        set
        {
            _columnWidth = value;
            OnPropertyChanged(nameof(ColumnWidth));
        }
    }

    // Campioni suolo e TAC dell'azienda
    private List<SoilGeneralDBClass> soilGeneralDBClass = new();
    /// <summary>
    /// Distinct sample years, newest first; each year becomes one group.
    /// </summary>
    private int[] DateYearList;
    /// <summary>
    /// Technician document ids joined by Separetor; each part selects samples by substring match.
    /// </summary>
    private string filter = "";
    /// <summary>
    /// Width of the filter column; it is set to 0 to collapse the column when there is nothing to
    /// filter.
    /// </summary>
    private int _columnWidth = 50;
    /// <summary>
    /// Stays false until the data is loaded, so searches typed earlier do nothing instead of
    /// reading null fields.
    /// </summary>
    private bool isEditable;
    /// <summary>
    /// One entry per technician: document, code and name joined by Separetor, passed to the filter
    /// page.
    /// </summary>
    private string[] samplers;

    public SoilPage(List<SoilGeneralDBClass> sgdbc, string fil)
    {
        InitializeComponent();
        BindingContext = this;
        filter = fil;
        LoadComponents(sgdbc);
    }

    private async void LoadComponents(List<SoilGeneralDBClass> sgdbc)
    {
        try
        {
            DevelopmentClass development = new DevelopmentClass();
            await Task.Run(() => development.RegTask(200));
            if (string.IsNullOrEmpty(filter))
                filter = await new GetUserInfo().GetUserDocument(true);
            if (sgdbc != null)
            {
                int ind = 0;
                samplers = new string[sgdbc.DistinctBy(c => c.Sampler_Document).Count()];
                foreach (var item in sgdbc.DistinctBy(c => c.Sampler_Document))
                {
                    samplers[ind] = string.Join(new DefaultDefinitionClass().Separetor, item.Sampler_Document, item.Sampler_Code, item.Sampler_Name);
                    ind++;
                }
                // With one technician or none there is nothing to choose, so the filter button and
                // its column are hidden.
                if (samplers.Count() <= 1)
                {
                    btnFilter.IsVisible = false;
                    ColumnWidth = 0;
                }

                // The title is the first Contact_Code; an empty list makes First throw, and the
                // catch below logs it.
                ThisPage.Title = sgdbc.DistinctBy(c => c.Contact_Code).First().Contact_Code;

                DateYearList = sgdbc.Select(c => c.Samples_Date.Year).Distinct().OrderDescending().ToArray();

                soilGeneralDBClass = sgdbc;

                isEditable = true;
                // A null search shows every sample that passes the technician filter.
                SearchFilter(null);
            }
        }
        catch (Exception error)
        {
            new ErrorClass().PublicErrorInDB(error.ToString());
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
            DefaultDefinitionClass def = new DefaultDefinitionClass();
            var samplerFilter = filter.Split(def.Separetor);
            List<SoilGeneralDBClass> filtered = new();
            for (int i = 0; i < samplerFilter.Length; i++)
            {
                // Trim and Contains make each part a substring match on Sampler_Document.
                filtered.AddRange(soilGeneralDBClass.Where(c => c.Sampler_Document.Contains(samplerFilter[i].Trim())));
            }

            List<SoilGroupClass> sgc = new();
            int count = 0;
            for (int i = 0; i < DateYearList.Length; i++)
            {
                // Only samples with Id of at least 0 and from this year are kept.
                List<SoilGeneralDBClass> currentSoils = filtered.Where(c => c.Id >= 0 && c.Samples_Date.Year == DateYearList[i]).ToList();
                if (!string.IsNullOrEmpty(searchText))
                {
                    // Only when searching is the list sorted by date, newest first; otherwise it
                    // keeps the loaded order.
                    currentSoils = currentSoils.Where(c => c.Reference.ToLower().Contains(searchText.ToLower()) ||
                    c.Field_Name.ToLower().Contains(searchText.ToLower())).OrderByDescending(x => x.Samples_Date).ToList();
                }
                if (currentSoils.Count > 0)
                {
                    // The header shows the year and the number of samples in parentheses; years
                    // with no samples get no group.
                    sgc.Add(new SoilGroupClass($"{DateYearList[i]} - ({currentSoils.Count})", currentSoils));
                }
                count += currentSoils.Count;
            }

            lblCount.Text = count.ToString();

            lblNoSamples.IsVisible = count == 0;
            collectionView.IsVisible = count > 0;

            collectionView.ItemsSource = sgc;
        }
    }

    /// <summary>
    /// Apre il campione in sola lettura: suolo o TAC, riletto dal DB per reference
    /// </summary>
    private async void CollectionViewItem_Tapped(object sender, TappedEventArgs e)
    {
        DefaultDefinitionClass def = new DefaultDefinitionClass();
        // Each row is a Grid bound to one SoilGeneralDBClass.
        SoilGeneralDBClass soil = (sender as Grid).BindingContext as SoilGeneralDBClass;
        GetCompleteForm getCompleteForm = new GetCompleteForm();

        // Any type other than TAC opens as a soil form.
        if (soil.Samples_Type == def.TAC)
        {
            await Navigation.PushAsync(new GlobalPage(def.TAC, await getCompleteForm.GetSampleTAC(soil.Reference)));
        }
        else
        {
            await Navigation.PushAsync(new GlobalPage(def.Soil, await getCompleteForm.GetSampleSoil(soil.Reference)));
        }
    }

    private async void btnFilter_Clicked(object sender, EventArgs e)
    {
        CompanyFilterPage fpg = new CompanyFilterPage(samplers, filter);
        fpg.CheckBoxFilter.CheckedChanged += (object c, CheckedChangedEventArgs args) =>
        {
            CheckBox check = c as CheckBox;
            // The chosen checkbox's ClassId becomes the new technician filter.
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
                // The first space-separated token is parsed as a date and shown as the day with
                // the full month name in the current culture.
                string s = label.Text.Split(' ')[0];
                if (!string.IsNullOrEmpty(s) && DateTime.TryParse(s, out DateTime d))
                {
                    label.Text = d.ToString("dd MMMM");
                }
            }
        }
        catch (Exception ee)
        {
            Console.WriteLine(ee.ToString());
        }
    }
}
