/*
 * Edits one company record and the list of technicians it is shared with. The constructor treats a
 * null company as a new one and builds samplerList, a sorted list of the credentials that have a
 * Code. SetDatas then fills the entries and, for an existing company, loads its share records and
 * draws one checkbox row per technician. The technician picker maps the chosen item back through
 * that same samplerList. Saving checks the required fields and asks for confirmation, then inserts
 * or updates the company. After that it adds a share record for each newly checked row and deletes
 * the records of unchecked rows, reporting one combined success flag.
 */
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.DefaultClass.Adapter;
using ZentaRa.AppPages.DefaultClass.DBConn;
using ZentaRa.AppPages.DefaultView;
using ZentaRa.AppPages.ModelClass;

namespace ZentaRa.AppPages.AdminPages.AdminHomePages
{
    public partial class CompanyPage : ContentPage
    {
        /// <summary>
        /// The record being edited; the entry texts are copied into it only when saving, while the
        /// picked technician is written into it at once.
        /// </summary>
        CompanyClass companyClass;
        /// <summary>
        /// Never null after the constructor, so the LINQ calls below can run on an empty list.
        /// </summary>
        List<CredentialClass> credentialList;
        // Tecnici nell'ordine di DevelopmentClass.GetSamplersArr (GenericModel.Id - 1)
        List<CredentialClass> samplerList;
        // Condivisioni già presenti in CompanyShareCollection
        List<CompanyShareClass> companyShares = new List<CompanyShareClass>();
        /// <summary>
        /// Stays true until an insert returns a DocumentId, so a later save on this page updates
        /// instead of inserting again.
        /// </summary>
        bool isNew;

        public CompanyPage(CompanyClass company, List<CredentialClass> ccl, bool isEnable)
        {
            InitializeComponent();
            credentialList = ccl ?? new List<CredentialClass>();
            // Credentials without a Code are dropped and the rest are sorted by surname, then
            // name. This order also fixes the order of the share rows and is indexed by the
            // picker.
            samplerList = credentialList.Where(x => x.Code != null).OrderBy(x => x.Surname).ThenBy(x => x.Name).ToList();

            // A null company puts the page in creation mode with an empty record.
            if (company == null)
            {
                isNew = true;
                companyClass = new CompanyClass();
                Title = "Nuova azienda";
            }
            else
            {
                companyClass = company;
                Title = company.Contact_Name;
            }

            // SetDatas is async void, so the constructor returns before the share rows are drawn;
            // they appear once GetCompanyShared completes.
            SetDatas(isEnable);
        }

        private async void SetDatas(bool isEnable)
        {
            txtContactCode.Text = companyClass.Contact_Code;
            txtContactName.Text = companyClass.Contact_Name;
            txtAccountCode.Text = companyClass.Account_Code;
            txtAddress.Text = companyClass.Account_Address;
            txtCity.Text = companyClass.Account_City;
            txtProvince.Text = companyClass.Account_Province;
            SetSampler();

            txtContactCode.IsEnabled = isEnable;
            txtContactName.IsEnabled = isEnable;
            txtAccountCode.IsEnabled = isEnable;
            txtAddress.IsEnabled = isEnable;
            txtCity.IsEnabled = isEnable;
            txtProvince.IsEnabled = isEnable;
            btnSampler.IsEnabled = isEnable;
            imgSave.IsVisible = isEnable;

            // A new company has no DocumentId yet, so there are no shares to read: companyShares
            // stays empty and every box starts unchecked.
            if (!isNew)
            {
                ConnetionDBClass conn = new ConnetionDBClass();
                // A null result is replaced by an empty list so the Where calls on companyShares
                // can't throw.
                companyShares = await conn.GetCompanyShared(companyClass.DocumentId, credentialList) ?? new List<CompanyShareClass>();
            }

            // Un tecnico per riga: spuntato se l'azienda è condivisa con lui
            viewShare.Clear();
            foreach (CredentialClass cc in samplerList)
            {
                // A fixed 50-unit column for the checkbox and a star column for the technician's
                // label.
                Grid gridTemp = new Grid()
                {
                    ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition[] {
                                            new ColumnDefinition(50),
                                            new ColumnDefinition()}),
                    HeightRequest = 50
                };
                // ClassId carries the technician's DocumentId; the save loop reads it back to
                // match rows to share records. The box starts checked if any existing share
                // targets that technician.
                gridTemp.Add(new CheckBox
                {
                    ClassId = cc.DocumentId,
                    IsChecked = companyShares.Where(x => x.Sampler_Document_Share == cc.DocumentId).Count() > 0,
                    IsEnabled = isEnable
                }, 0, 0);
                gridTemp.Add(new Label { Text = $"{cc.Surname} {cc.Name} ({cc.Code})", VerticalTextAlignment = TextAlignment.Center }, 1, 0);
                viewShare.Add(gridTemp);
            }
        }

        private void SetSampler()
        {
            // With no technician assigned the button shows the prompt text; otherwise it shows
            // name and code.
            btnSampler.Text = string.IsNullOrEmpty(companyClass.Sampler_Document) ? "Seleziona tecnico" : $"{companyClass.Sampler_Name} ({companyClass.Sampler_Code})";
        }

        private async void btnSampler_Clicked(object sender, EventArgs e)
        {
            DevelopmentClass developmentClass = new DevelopmentClass();
            GenericItemsCollection genericItemsCollection = new GenericItemsCollection(developmentClass.GetSamplersArr(credentialList), string.Empty);
            genericItemsCollection.GetCollectionView.SelectionChanged += (object source, SelectionChangedEventArgs args) =>
            {
                // GenericModel.Id is 1-based, so Id 3 selects samplerList[2]. This only works
                // while GetSamplersArr lists the technicians in samplerList order.
                GenericModel genericModel = args.CurrentSelection.First() as GenericModel;
                CredentialClass cc = samplerList[genericModel.Id - 1];
                // Changes only the in-memory record; the database sees it on the next save.
                companyClass.Sampler_Document = cc.DocumentId;
                companyClass.Sampler_Code = cc.Code;
                companyClass.Sampler_Name = cc.Surname + " " + cc.Name;
                SetSampler();
                Navigation.PopAsync();
            };
            await Navigation.PushAsync(genericItemsCollection);
        }

        /// <summary>
        /// Returns the names of the missing fields joined with "; ". For example, an empty name and
        /// no technician give "Nome; Tecnico; ". An empty result means the data is valid.
        /// </summary>
        private string CheckDatas()
        {
            string result = string.Empty;
            if (string.IsNullOrEmpty(txtContactCode.Text))
                result += "Codice contatto; ";
            if (string.IsNullOrEmpty(txtContactName.Text))
                result += "Nome; ";
            if (string.IsNullOrEmpty(companyClass.Sampler_Document))
                result += "Tecnico; ";
            return result;
        }

        private async void btnSave_Clicked(object sender, EventArgs e)
        {
            MessageBoxClass messageBox = new MessageBoxClass();
            string checkDatas = CheckDatas();
            if (!string.IsNullOrEmpty(checkDatas))
            {
                // The message helpers return the title, message and button texts in that order.
                string[] steps = messageBox.CompleteAllSteps(checkDatas);
                await DisplayAlert(steps[0], steps[1], steps[2]);
                return;
            }

            string[] newProcess = messageBox.ConfirmOperation();
            // The four strings are title, message, accept and cancel; choosing cancel returns
            // before anything is written.
            if (!await DisplayAlert(newProcess[0], newProcess[1], newProcess[2], newProcess[3]))
                return;

            DefaultDefinitionClass ddClass = new DefaultDefinitionClass();
            DBDefinition dBDefinition = new DBDefinition();
            DBOperation dBOperation = new DBOperation();
            CompanyAdapt companyAdapt = new CompanyAdapt();
            CompanyShareAdapt companyShareAdapt = new CompanyShareAdapt();

            // A null entry text is stored as an empty string.
            companyClass.Contact_Code = txtContactCode.Text ?? string.Empty;
            companyClass.Contact_Name = txtContactName.Text ?? string.Empty;
            companyClass.Account_Code = txtAccountCode.Text ?? string.Empty;
            companyClass.Account_Address = txtAddress.Text ?? string.Empty;
            companyClass.Account_City = txtCity.Text ?? string.Empty;
            companyClass.Account_Province = txtProvince.Text ?? string.Empty;
            // Last_Modify più recente: la sincronizzazione dei tecnici (GetCompanyList) la riscarica
            companyClass.Last_Modify = DateTime.UtcNow;
            // Status is set only on creation, so an update keeps whatever status the record
            // already had.
            if (isNew)
                companyClass.Status = ddClass.Status_Active;

            bool ifIsSuccess;
            if (isNew)
            {
                // SetDataToDB returns the new document id; a null or empty id counts as failure.
                companyClass.DocumentId = await dBOperation.SetDataToDB(companyAdapt.GetCompanyModelFromClass(companyClass), dBDefinition.CompanyCollection);
                ifIsSuccess = !string.IsNullOrEmpty(companyClass.DocumentId);
                // Inserita: un nuovo salvataggio (es. dopo una condivisione non riuscita) la aggiorna
                isNew = !ifIsSuccess;
            }
            else
            {
                ifIsSuccess = await dBOperation.UpdateDataInDB(companyAdapt.GetCompanyModelFromClass(companyClass), dBDefinition.CompanyCollection, companyClass.DocumentId);
            }

            // Share records reference companyClass.DocumentId, so they are written only after the
            // company itself was saved.
            if (ifIsSuccess)
            {
                // Condivisioni: una per tecnico spuntato, tolte quelle non più spuntate
                int shared = 0;
                // Walks the rows in display order; each row holds exactly one CheckBox built in
                // SetDatas.
                foreach (Grid grid in viewShare.Children.OfType<Grid>())
                {
                    CheckBox checkBox = grid.Children.OfType<CheckBox>().First();
                    // Existing share records for this row's technician; there may be several, and
                    // all of them are deleted when the box is unchecked.
                    List<CompanyShareClass> present = companyShares.Where(x => x.Sampler_Document_Share == checkBox.ClassId).ToList();
                    if (checkBox.IsChecked)
                    {
                        // Counts every checked row, whether its share already existed or is
                        // created now.
                        shared++;
                        // Rows that are already shared create nothing, so saving twice doesn't
                        // duplicate records.
                        if (present.Count == 0)
                        {
                            CompanyShareClass companyShare = new CompanyShareClass
                            {
                                Sampler_Document = companyClass.Sampler_Document,
                                DocumentId_Share = companyClass.DocumentId,
                                Sampler_Document_Share = checkBox.ClassId,
                                Date_Share = DateTime.Today
                            };
                            // A failed insert clears the overall flag through &=, but the loop
                            // goes on with the other rows.
                            companyShare.DocumentId = await dBOperation.SetDataToDB(companyShareAdapt.ConvertModelToCompanyShared(companyShare), dBDefinition.CompanyShareCollection);
                            ifIsSuccess &= !string.IsNullOrEmpty(companyShare.DocumentId);
                            // Only inserted shares are remembered, so a failed one still has no
                            // match next time and is retried on the next save.
                            if (!string.IsNullOrEmpty(companyShare.DocumentId))
                                companyShares.Add(companyShare);
                        }
                    }
                    else
                    {
                        foreach (CompanyShareClass companyShare in present)
                        {
                            ifIsSuccess &= await dBOperation.DeleteInDB(dBDefinition.CompanyShareCollection, companyShare.DocumentId);
                        }
                    }
                }
                // True when at least one row is checked.
                companyClass.Is_Shared = shared > 0;
            }

            // One message covers the company write and all share writes together.
            newProcess = ifIsSuccess ? messageBox.SuccessProcess() : messageBox.ErrorDuringProcess();
            await DisplayAlert(newProcess[0], newProcess[1], newProcess[2]);

            // On failure the page stays open with its state, so the user can save again.
            if (ifIsSuccess)
                await Navigation.PopAsync();
        }
    }
}
