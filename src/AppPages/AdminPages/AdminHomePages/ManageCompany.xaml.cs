/*
 * Lists companies from a database collection, filtered by a choice made on a separate filter page
 * and then narrowed by search text. Sampler credentials are loaded once when the page is built,
 * and the same list is handed to the filter, add and detail pages. Checking a box on the filter
 * page queries companies, fills in each company's sampler code and name, reapplies the search and
 * closes the filter page. The companyClasses list is the state shared by the search, tap and
 * export handlers, and it stays null until a filter has run.
 */
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.DefaultClass.Adapter;
using ZentaRa.AppPages.DefaultClass.DBConn;
using ZentaRa.AppPages.DefaultView.FilterPages;
using ZentaRa.AppPages.ModelClass;
using ZentaRa.AppPages.ModelClass.FinalModel;
using ZentaRa.AppPages.Forms;

namespace ZentaRa.AppPages.AdminPages.AdminHomePages
{
    public partial class ManageCompany : ContentPage
    {
        /// <summary>
        /// Filled by SetDatas after the constructor has returned, so it remains null until
        /// GetSamplersList completes.
        /// </summary>
        List<CredentialClass> credentialList;
        /// <summary>
        /// Holds the full result of the last filter query and is replaced as a whole each time;
        /// SearchFilter derives the visible list from it without changing it.
        /// </summary>
        List<CompanyClass> companyClasses;

        public ManageCompany()
        {
            InitializeComponent();
            // SetDatas is async void, so construction does not wait for the credentials to load.
            SetDatas();

        }

        private async void SetDatas()
        {
            DevelopmentAdminClass developmentAdminClass = new DevelopmentAdminClass();

            credentialList = await developmentAdminClass.GetSamplersList();

        }

        private async void btnFilter_Clicked(object sender, EventArgs e)
        {
            AdminCompanyFilter adminCompanyFilter = new AdminCompanyFilter(credentialList);
            // ClassId holds a field name and a value joined by def.Separetor, so "Sampler_Code"
            // plus the separator plus "S01" splits into ["Sampler_Code", "S01"].
            adminCompanyFilter.GetCheckbox.CheckedChanged += async (s, a) =>
            {
                CheckBox checkBox = s as CheckBox;
                if (!string.IsNullOrEmpty(checkBox.ClassId))
                {
                    DefaultDefinitionClass def = new DefaultDefinitionClass();
                    var result = checkBox.ClassId.Split(def.Separetor, StringSplitOptions.None);
                    Console.WriteLine("B_result[0]" + result[0] + "; result[1]:" + result[1]);

                    // Companies are queried by Sampler_Document, so a sampler code is swapped for
                    // that sampler's DocumentId. If no credential has the code, the code itself
                    // stays as the value.
                    if (result[0] == "Sampler_Code")
                    {
                        result[0] = "Sampler_Document";
                        if(credentialList.Where(x=>x.Code == result[1]).Count()>0)
                        {
                            result[1] = credentialList.Where(x => x.Code == result[1]).First().DocumentId;
                        }
                    }
                    Console.WriteLine("result[0]" + result[0] + "; result[1]:" + result[1]);

                    DBDefinition defDB = new DBDefinition();
                    DBOperation db = new DBOperation();

                    // Fetches the companies whose field named result[0] equals result[1].
                    var querySnapshot = await db.GetCollectionUsingWhere(defDB.CompanyCollection, result[0], result[1], null);

                    if (querySnapshot != null)
                    {
                        CompanyAdapt companyAdapt = new CompanyAdapt();
                        companyClasses = new List<CompanyClass>();

                        foreach (var docs in querySnapshot)
                        {
                            CompanyClass comp = companyAdapt.GetCompanyClassFromModel(docs.ConvertTo<CompanyModel>());
                            // Companies that share a Sampler_Document reuse the code and name
                            // already resolved. Only the first company for each sampler calls
                            // GetSamplerFromDocument.
                            if (companyClasses.Where(x => x.Sampler_Document == comp.Sampler_Document).Count() > 0)
                            {
                                var take = companyClasses.Where(x => x.Sampler_Document == comp.Sampler_Document).First();
                                comp.Sampler_Code = take.Sampler_Code;
                                comp.Sampler_Name = take.Sampler_Name;
                            }
                            else
                            {
                                comp = await companyAdapt.GetSamplerFromDocument(comp);
                            }
                            // A company for which GetSamplerFromDocument returned null is left out
                            // of the list.
                            if (comp != null)
                            {
                                companyClasses.Add(comp);
                            }

                        }
                        collectionView.ItemsSource = companyClasses;
                    }
                    // Runs with an empty search, so the whole new list is shown ordered by
                    // Contact_Name and the count is refreshed; any text left in the search bar is
                    // not applied here.
                    SearchFilter(string.Empty);

                }
                // Runs even when ClassId is empty, so any checkbox change closes the filter page.
                await Navigation.PopAsync();

            };
            await Navigation.PushAsync(adminCompanyFilter);
        }

        private async void btnAdd_Clicked(object sender, EventArgs e)
        {
            CompanyPage companyPage = new CompanyPage(null, credentialList, true);
            await Navigation.PushAsync(companyPage);
        }

        private void txtSearchbar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The text is lowercased here and each field is lowercased in SearchFilter, which
            // makes the match case-insensitive.
            SearchFilter(txtSearchbar.Text.ToLower());
        }

        private void SearchFilter(string searchText)
        {
            int count = 0;
            if (companyClasses != null)
            {
                List<CompanyClass> filterList = new List<CompanyClass>();
                if (string.IsNullOrEmpty(searchText))
                {
                    filterList = companyClasses;
                }
                else
                {
                    // A company is kept if the text appears inside any of the five fields. For
                    // example, "tor" keeps a company whose Account_City is "Toronto".
                    filterList = companyClasses.Where(x => (x.Contact_Name.ToLower().Contains(searchText))

                                                    || (x.Account_City.ToLower().Contains(searchText))
                                                    || (x.Account_Province.ToLower().Contains(searchText))
                                                    || (x.Account_Code.ToLower().Contains(searchText))
                                                    || (x.Contact_Code.ToLower().Contains(searchText))
                                                    ).ToList();

                }
                // If companyClasses is null, count stays 0 and the empty-state view is shown
                // instead of the list.
                count = filterList.Count;
                collectionView.ItemsSource = filterList.OrderBy(x => x.Contact_Name);
                
            }
            lblCount.Text = count.ToString();
            if (count > 0)
            {
                noSamples.IsVisible = false;
                collectionView.IsVisible = true;
            }
            else
            {
                collectionView.IsVisible = false;
                noSamples.IsVisible = true;
            }
        }

        private async void GridTapGesture_Tapped(object sender, TappedEventArgs e)
        {
            Grid grid = sender as Grid;

            // The tapped grid's ClassId is matched against DocumentId, and the first matching
            // company is opened in CompanyPage.
            if (companyClasses.Where(x => x.DocumentId == grid.ClassId).Count() > 0)
            {
                await Navigation.PushAsync(new CompanyPage(companyClasses.Where(x => x.DocumentId == grid.ClassId).First(), credentialList, true));
            }
        }

        private async void btnExport_Clicked(object sender, EventArgs e)
        {
            if (companyClasses != null && companyClasses.Count > 0)
            {
                MessageBoxClass messageBox = new MessageBoxClass();
                var arr = messageBox.ExportName();

                // If the prompt is cancelled or left empty, no export happens. Export uses the
                // whole companyClasses list, not the search-filtered view.
                string values = await DisplayPromptAsync(arr[0], arr[1], "OK", "Cancel");
                if (!string.IsNullOrEmpty(values))
                {
                    ExportClass expClass = new ExportClass();
                    bool result = await expClass.ExportCompanies(values, companyClasses);
                    var message = result ? messageBox.SuccessProcess() : messageBox.ErrorDuringProcess();
                    await DisplayAlert(message[0], message[1], message[2]);
                }
            }

        }
    }

}
