/*
 * Lets the user build a map filter from a sample type, two switches, a year, a company and a
 * sampler, and packs those choices into one delimited string. The constructor sets the company and
 * sampler to the default labels. It then calls SetDatas, which fills the year picker and the
 * sampler list from the local SQLite company table and, when a previous filter string is passed
 * in, restores every control from it. Company and sampler are picked on pushed pages whose
 * selection handlers update the current models, refresh the button text and pop back. Apply and
 * Delete write the result into ckbFilter.ClassId and check ckbFilter, which CheckBoxFilter exposes
 * so the opener can read the outcome.
 */
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.DefaultClass.User;
using ZentaRa.AppPages.ModelClass;
using ZentaRa.AppPages.ModelClass.DevelopModel;
using Microsoft.Maui.Controls;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using Font = Microsoft.Maui.Font;

namespace ZentaRa.AppPages.DefaultView.FilterPages
{
    public partial class MapFilterPage : ContentPage
    {
        /// <summary>
        /// Distinct samplers in the same order as the picker built in btnSampler_Clicked, so a
        /// picker index maps straight back to an entry here.
        /// </summary>
        private List<CompleteSamplerModel> SamplersList = new List<CompleteSamplerModel>();

        private CompleteCompanyModel completeCompanyModel;

        private CompleteSamplerModel completeSamplerModel;

        /// <summary>
        /// These labels mean no filter: GetResult compares the button text against them to decide
        /// whether to emit an empty field.
        /// </summary>
        private string defaultCompany = "Tutte";
        private string defaultSampler = "Tutti";

        /// <summary>
        /// Read-only handle the calling page uses to learn that Apply or Delete was pressed and to
        /// read the filter string from ClassId.
        /// </summary>
        public CheckBox CheckBoxFilter
        {
            get { return ckbFilter; }
        }

        public MapFilterPage(string filter)
        {
            InitializeComponent();
            completeCompanyModel = new CompleteCompanyModel
            {
                Company_Code = null,
                Company_Name = defaultCompany,
                Company_DocumentID = null,
            };
            completeSamplerModel = new CompleteSamplerModel
            {
                Sampler_Code = null,
                Sampler_Name = defaultSampler,
                Sampler_DocumentID = null,
            };
            SetDatas(filter);
        }

        /// <summary>
        /// async void, so failures cannot reach the constructor; every exception is caught and
        /// logged.
        /// </summary>
        private async void SetDatas(string filter)
        {
            try
            {
                //PopolaSamplerList
                int year = 2022;
                // One entry per year from 2022 to the current year inclusive, e.g. in 2024 this
                // gives "2022", "2023", "2024".
                var anni = new string[DateTime.Now.Year - year + 1];
                for (int i = 0; i < anni.Length; i++)
                {
                    anni[i] = (year + i).ToString();
                }
                pckYear.ItemsSource = anni;
                SQLiteDBClass sqLiteDBClass = new SQLiteDBClass();
                SQLiteAsyncConnection dbConn = sqLiteDBClass.QueryConfigWaitingRoom();
                AsyncTableQuery<CompanyClass> query = dbConn.Table<CompanyClass>();
                // Keeps only rows with a sampler document, one row per sampler document, sorted by
                // sampler name.
                List<CompanyClass> ListCompanyClass = (await query.ToListAsync()).Where(x => !string.IsNullOrEmpty(x.Sampler_Document)).DistinctBy(x => x.Sampler_Document).OrderBy(x => x.Sampler_Name).ToList();
                SamplersList = new List<CompleteSamplerModel>();
                foreach (CompanyClass company in ListCompanyClass)
                {
                    SamplersList.Add(new CompleteSamplerModel
                    {
                        Sampler_DocumentID = company.Sampler_Document,
                        Sampler_Code = company.Sampler_Code,
                        Sampler_Name = company.Sampler_Name,
                    });
                }

                GetUserInfo getUserInfo = new GetUserInfo();
                string usercode = await getUserInfo.GetUserCode();
                if (string.IsNullOrEmpty(filter))
                {
                    swcWaitingRoom.IsToggled = true;
                    swcFormSent.IsToggled = true;
                    // With no saved filter the last year, the current one, is preselected.
                    pckYear.SelectedIndex = pckYear.Items.Count - 1;
                    // Preselects the first sampler whose code contains the user's code, otherwise
                    // the default label stays.
                    if (SamplersList.Where(x => x.Sampler_Code.Contains(usercode)).Count() > 0)
                    {
                        completeSamplerModel = SamplersList.Where(x => x.Sampler_Code.Contains(usercode)).First();
                    }
                }
                else
                {
                    DefaultDefinitionClass definitionClass = new DefaultDefinitionClass();
                    // Fields by position: 0 sample type, 1 the two switch states joined by
                    // SeparetorTwo, 2 year, 3 company document id, 4 sampler document id, the same
                    // layout GetResult writes.
                    string[] filters = filter.Split(definitionClass.Separetor);
                    rdbTAC.IsChecked = filters[0] == definitionClass.TAC ? true : false;
                    // A switch value that does not parse as a boolean falls back to on.
                    swcWaitingRoom.IsToggled = !bool.TryParse(filters[1].Split(definitionClass.SeparetorTwo)[0], out bool status) ? true : status;
                    swcFormSent.IsToggled = !bool.TryParse(filters[1].Split(definitionClass.SeparetorTwo)[1], out status) ? true : status;
                    pckYear.SelectedItem = filters[2];
                    string compDocument = filters[3];
                    if (!string.IsNullOrEmpty(compDocument))
                    {
                        // Looks the company up again in the table; if nothing matches, the default
                        // company is kept.
                        List<CompanyClass> lstcom = await query.Where(c => c.DocumentId.Contains(compDocument)).ToListAsync();
                        if (lstcom.Count() > 0)
                        {
                            CompanyClass com = lstcom.Where(c => c.DocumentId.Contains(compDocument)).First();
                            completeCompanyModel = new CompleteCompanyModel
                            {
                                Company_Code = com.Contact_Code,
                                Company_Name = com.Contact_Name,
                                Company_DocumentID = com.DocumentId,
                            };
                        }
                    }

                    // An empty sampler field, or one that matches no loaded sampler, leaves the
                    // current sampler selection unchanged.
                    if (!string.IsNullOrEmpty(filters[4]) && SamplersList.Where(x => x.Sampler_DocumentID.Contains(filters[4])).Count() > 0)
                    {
                        completeSamplerModel = SamplersList.Where(x => x.Sampler_DocumentID.Contains(filters[4])).First();
                    }
                }
                // Must run after the models are settled, because GetResult reads the button text
                // to tell a real choice from the default.
                SetCompany();
                SetSampler();
            }
            catch (Exception ex)
            {
                // Errors are written through ErrorClass instead of being shown to the user.
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(ex.ToString());
            }
        }

        private void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            try
            {
                Switch Switch = sender as Switch;
                string state = (sender as Switch).IsToggled ? "On" : "Off";
                // Moves the switch into the "On" or "Off" visual state so its look follows the
                // toggle.
                VisualStateManager.GoToState(Switch, state);
            }
            catch (Exception ex)
            {
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(ex.ToString());
            }
        }

        private void btnDelete_Clicked(object sender, EventArgs e)
        {
            // An empty ClassId tells the opener the filter was cleared; IsChecked is the signal
            // that a choice was made.
            ckbFilter.ClassId = "";
            ckbFilter.IsChecked = true;
        }

        private void btnApply_Clicked(object sender, EventArgs e)
        {
            ckbFilter.ClassId = GetResult();
            ckbFilter.IsChecked = true;
        }

        private string GetResult()
        {
            DefaultDefinitionClass definition = new DefaultDefinitionClass();
            // E.g. Soil, waiting room on, form sent off, year 2023, no company, sampler "D1" gives
            // Soil, then True SeparetorTwo False, then 2023, an empty field and D1, all joined by
            // Separetor.
            string result = (rdbSoil.IsChecked ? definition.Soil : definition.TAC) + definition.Separetor +
                string.Format("{0}{1}{2}", swcWaitingRoom.IsToggled, definition.SeparetorTwo, swcFormSent.IsToggled) + definition.Separetor +
                (string.IsNullOrEmpty(pckYear.SelectedItem.ToString()) ? "" : pckYear.SelectedItem.ToString()) + definition.Separetor +
                (btnCompany.Text == defaultCompany ? "" : completeCompanyModel.Company_DocumentID) + definition.Separetor +
                (btnSampler.Text == defaultSampler ? "" : completeSamplerModel.Sampler_DocumentID);
            return result;
        }

        private async void btnCompany_Clicked(object sender, EventArgs e)
        {
            ListCompanyPage companyPage = new ListCompanyPage(false);
            // The handler is attached before the page is pushed; any selection builds the company
            // model, updates the button and pops back to this page.
            companyPage.GetCollectionView.SelectionChanged += (source, args) =>
            {
                CompanyClass companyClass = args.CurrentSelection.First() as CompanyClass;
                completeCompanyModel = new CompleteCompanyModel
                {
                    Company_Code = companyClass.Contact_Code,
                    Company_Name = companyClass.Contact_Name,
                    Company_DocumentID = companyClass.DocumentId,
                };
                SetCompany();
                Navigation.PopAsync();
            };

            await Navigation.PushAsync(companyPage);
        }

        private void SetCompany()
        {
            // The default shows its plain label; a real company shows as "(code) name", e.g.
            // "(C01) Alpha".
            btnCompany.Text = completeCompanyModel.Company_Name == defaultCompany ? completeCompanyModel.Company_Name : "(" + completeCompanyModel.Company_Code + ") " + completeCompanyModel.Company_Name;
        }

        //Le persone che hanno fatto i campionamenti che posso visualizzare
        private async void btnSampler_Clicked(object sender, EventArgs e)
        {
            // Labels are built in SamplersList order so the picker's indices stay aligned with the
            // list.
            string[] stringSampler = new string[SamplersList.Count];
            int i = 0;
            foreach (var item in SamplersList)
            {
                stringSampler[i] = "(" + item.Sampler_Code + ") " + item.Sampler_Name;
                i++;
            }

            // defaultSampler is passed to the picker as its reset option.
            GenericItemsCollection samplerCollection = new GenericItemsCollection(stringSampler, defaultSampler);
            samplerCollection.GetCollectionView.SelectionChanged += (source, args) =>
            {
                GenericModel genericModel = args.CurrentSelection.First() as GenericModel;
                // Id 0 resets to the default sampler; any other Id is shifted down by one to index
                // SamplersList.
                if (genericModel.Id == 0)
                {
                    completeSamplerModel = new CompleteSamplerModel
                    {
                        Sampler_Code = null,
                        Sampler_Name = defaultSampler,
                        Sampler_DocumentID = null,
                    };
                }
                else
                {
                    completeSamplerModel = SamplersList[genericModel.Id - 1];
                }
                SetSampler();
                Navigation.PopAsync();
            };
            await Navigation.PushAsync(samplerCollection);
        }

        private void SetSampler()
        {
            // Same label rule as SetCompany: plain default text, otherwise "(code) name".
            btnSampler.Text = completeSamplerModel.Sampler_Name == defaultSampler ? completeSamplerModel.Sampler_Name : "(" + completeSamplerModel.Sampler_Code + ") " + completeSamplerModel.Sampler_Name;
        }

        private void Grid_SizeChanged(object sender, EventArgs e)
        {
            Grid grid = sender as Grid;
            // Caps each button at the grid width minus the first column, both paddings and the
            // column spacing, e.g. 400 - 120 - 10 - 10 - 8 = 252.
            btnCompany.MaximumWidthRequest = grid.Width - grid.ColumnDefinitions[0].Width.Value - grid.Padding.Left - grid.Padding.Right - grid.ColumnSpacing;
            btnSampler.MaximumWidthRequest = grid.Width - grid.ColumnDefinitions[0].Width.Value - grid.Padding.Left - grid.Padding.Right - grid.ColumnSpacing;
        }
    }
}
