/*
 * Drives a form for one forage sample record: it fills the controls and choice lists, lets the
 * user pick a company and a product on pushed pages, and rebuilds a ForageWRClass from the
 * controls on request. The constructor runs LoadVisual, which calls SetFormData, which starts
 * FullPickerData without awaiting it, so the lists may still be loading after the form is shown.
 * SetFormData and SetCompanyName keep the record in forageWRClassProv and the company in
 * completeCompanyModel. GetFormData reads both fields, so their values decide the contact, ID and
 * publish fields it returns.
 */
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.DefaultClass.User;
using ZentaRa.AppPages.DefaultView;
using ZentaRa.AppPages.ModelClass;
using ZentaRa.AppPages.ModelClass.DevelopModel;
using ZentaRa.AppPages.ModelClass.GeneralModelClass;
using ZentaRa.AppPages.ModelClass.SamplesWaitingRoom;

namespace ZentaRa.AppPages.Forms.FormsPages
{
    public partial class MonitoringForagePage : ContentView
    {
        StackLayout stackLayoutGlobalPage;
        public MonitoringForagePage(ForageWRClass forageWRClass, bool isEnable = true, StackLayout views = null)
        {
            InitializeComponent();
            this.stackLayoutGlobalPage = views;
            LoadVisual(isEnable, forageWRClass);
        }
        /// <summary>
        /// Starts as an empty record, so GetFormData still works when no record was passed in: an
        /// empty ID_SamplePlusSampler makes it generate a new ID.
        /// </summary>
        ForageWRClass forageWRClassProv = new ForageWRClass();
        string[] listPrdouct;
        string[] listIbrid;
        string[] listAdditive;

        List<ProductsForageClass> productsForageList = new List<ProductsForageClass>();
        /// <summary>
        /// Stays empty until SetCompanyName replaces it, and GetFormData takes the Contact_* fields
        /// from here, not from the company text box.
        /// </summary>
        CompleteCompanyModel completeCompanyModel = new CompleteCompanyModel();
        private async void LoadVisual(bool isEnable, ForageWRClass forageWRClass = null)
        {
            DevelopmentClass developmentClass = new DevelopmentClass();
            await Task.Run(() => developmentClass.RegTask(200));

            // Fills the controls before the placeholder check below, so a company set from the
            // record is not overwritten by the default name.
            SetFormData(forageWRClass);

            ckbEnable.IsChecked = isEnable;

            // Shows the default company name in light gray when no company was set; GetFormData
            // removes this text again with Replace.
            if (string.IsNullOrEmpty(txtCompanyName.Text))
            {
                DefaultDefinitionClass defaultDefinitionClass = new DefaultDefinitionClass();
                txtCompanyName.Text = defaultDefinitionClass.DefaultCompanyName;
                txtCompanyName.TextColor = Colors.LightGray;
            }

            // The frame is made visible only after the awaited RegTask call and the form fill
            // above.
            this.frmGlobal.IsVisible = true;
        }
        private void gridIntestation_SizeChanged(object sender, EventArgs e)
        {
            // Caps both frames to the grid width minus column 0 and the side padding, e.g. width
            // 400, column 120, padding 10 and 10 gives 260.
            frmCompanyName.MaximumWidthRequest = gridIntestation.Width - gridIntestation.ColumnDefinitions[0].Width.Value - gridIntestation.Padding.Left - gridIntestation.Padding.Right;
            frmReference.MaximumWidthRequest = gridIntestation.Width - gridIntestation.ColumnDefinitions[0].Width.Value - gridIntestation.Padding.Left - gridIntestation.Padding.Right;
        }
        /// <summary>
        /// Resets the three choice buttons to their placeholder texts, loads the product, variety
        /// and additive tables from the config database into sorted arrays, then applies any
        /// non-empty defaults to the buttons and pickers.
        /// </summary>
        private async void FullPickerData(string defaultProduct = null, string defaultIbridVariety = null, string defaultMicrobiologicalAdditive = null, string defaultSawing = null, string defaultconcervationMethod = null, string defaultFarm = null)
        {
            DefaultDefinitionClass defaultDefinitionClass = new DefaultDefinitionClass();
            SQLiteDBClass sQLiteDBClass = new SQLiteDBClass();
            btnProduct.Text = defaultDefinitionClass.Product;
            btnIbridVariety.Text = defaultDefinitionClass.IbridVariety;
            btnMicrobiologicAddittiv.Text = defaultDefinitionClass.Addittiv;

            var dbConfig = sQLiteDBClass.QueryConfigWaitingRoom();

            productsForageList = await dbConfig.Table<ProductsForageClass>().ToListAsync();

            // The array is sized from the row count and filled in Product order, e.g. rows "MAIS",
            // "ERBA" give ["ERBA", "MAIS"].
            listPrdouct = new string[productsForageList.Count];
            var counter = 0;
            foreach (var prd in productsForageList.OrderBy(c => c.Product))
            {
                listPrdouct[counter] = prd.Product;
                counter++;
            }

            if (!string.IsNullOrEmpty(defaultProduct))
            {
                btnProduct.Text = defaultProduct;
            }
            // Called even when no default was passed, so it can receive null or an empty string.
            SetProductAnalysis(defaultProduct);
            //Ibrid
            List<ForageIbridVarietyClass> listIbridclass = new List<ForageIbridVarietyClass>();
            listIbridclass = await dbConfig.Table<ForageIbridVarietyClass>().ToListAsync();

            listIbrid = new string[listIbridclass.Count];
            counter = 0;
            foreach (var ibrd in listIbridclass.OrderBy(c => c.IbridVariety))
            {
                listIbrid[counter] = ibrd.IbridVariety;
                counter++;
            }
            if (!string.IsNullOrEmpty(defaultIbridVariety))
            {
                btnIbridVariety.Text = defaultIbridVariety;
            }

            //Additive
            List<ForageMicrobiologicalAdditiveClass> listAdd= new List<ForageMicrobiologicalAdditiveClass>();
            listAdd = await dbConfig.Table<ForageMicrobiologicalAdditiveClass>().ToListAsync();

            listAdditive = new string[listAdd.Count];
            counter = 0;
            foreach (var ad in listAdd.OrderBy(c => c.Additive))
            {
                listAdditive[counter] = ad.Additive;
                counter++;
            }
            if (!string.IsNullOrEmpty(defaultMicrobiologicalAdditive))
            {
                btnMicrobiologicAddittiv.Text = defaultMicrobiologicalAdditive;
            }

            // The three pickers use fixed lists, and a default is applied only when it is
            // non-empty.
            string[] sawingList = new string[] { "1^EPOCA", "2^EPOCA", "3^EPOCA" };
            pckSawing.ItemsSource = sawingList;
            if (!string.IsNullOrEmpty(defaultSawing))
            {
                pckSawing.SelectedItem = defaultSawing;
            }

            string[] conservation_MethodList = new string[] { "TRINCEA", "CUMULO", "SILOBAG", "FASCIATO" };
            pckConcervationMethod.ItemsSource = conservation_MethodList;
            if (!string.IsNullOrEmpty(defaultconcervationMethod))
            {
                pckConcervationMethod.SelectedItem = defaultconcervationMethod;
            }

            string[] farmType = new string[] { "BOVINO LATTE", "BOVINO CARNE", "BIOGAS", "BUFALE", "SUINI", "ALTRO" };
            pckFarmType.ItemsSource = farmType;
            if (!string.IsNullOrEmpty(defaultFarm))
            {
                pckFarmType.SelectedItem = defaultFarm;
            }
        }
        public void SetFormData(ForageWRClass forageWRClass)
        {
            if (forageWRClass != null)
            {
                // Kept so GetFormData can reuse this record's ID_SamplePlusSampler and
                // PublishedInDB.
                forageWRClassProv = forageWRClass;

                this.BindingContext = forageWRClass;
                // Both code and name must be non-empty; otherwise completeCompanyModel stays empty
                // and the placeholder is shown.
                if (!string.IsNullOrEmpty(forageWRClass.Contact_Code) && !string.IsNullOrEmpty(forageWRClass.Contact_Name))
                {
                    SetCompanyName(forageWRClass.Contact_Document, forageWRClass.Contact_Code, forageWRClass.Contact_Name);
                }


                FullPickerData(forageWRClass.Product, forageWRClass.IbridVariety, forageWRClass.Additiv, forageWRClass.Sawing, forageWRClass.ConservationMethod, forageWRClass.FarmType);
            }
            else
            {
                // With no record, every button and picker keeps its placeholder or empty
                // selection.
                FullPickerData();
            }

        }
        public async Task<ForageWRClass> GetFormData()
        {

            DefaultDefinitionClass ddClass = new DefaultDefinitionClass();
            GetUserInfo getUserInfo = new GetUserInfo();
            // These awaits run before the try block, so a failure here is not logged by the catch
            // below.
            string samplerCode = await getUserInfo.GetUserCode();
            string samplerDoc = await getUserInfo.GetUserDocument(true);

            try
            {
                // Only the displayed text changes here, because the contact fields come from
                // completeCompanyModel.
                txtCompanyName.Text = txtCompanyName.Text.Replace(ddClass.DefaultCompanyName, "");

                string id_sampleplussampler = string.Empty;
                // A new sample gets "{Id}_{samplerDoc}_{8 random chars}", e.g. Id "12" and
                // document "ABC" give "12_ABC_" followed by the random string. An existing ID is
                // kept unchanged. A non-numeric lblId makes Convert.ToInt32 throw, which ends in
                // the catch.
                if (string.IsNullOrEmpty(forageWRClassProv.ID_SamplePlusSampler))
                {
                    DevelopmentClass developmentClass = new DevelopmentClass();
                    string randomString = developmentClass.GetRandomString(8);
                    id_sampleplussampler = string.Format("{0}_{1}_{2}", Convert.ToInt32(lblId.Text).ToString(), samplerDoc, randomString);
                }
                else
                {
                    id_sampleplussampler = forageWRClassProv.ID_SamplePlusSampler;
                }


                // Buttons still showing their placeholder (compared case-insensitively) and
                // pickers with SelectedIndex -1 become "". SpecifyKind only marks the local clock
                // values as UTC without converting them, and Status is always Status_Active.
                return new ForageWRClass()
                {
                    Id = Convert.ToInt32(lblId.Text),
                    Contact_Code = completeCompanyModel.Company_Code,
                    Contact_Name = completeCompanyModel.Company_Name,
                    Contact_Document = completeCompanyModel.Company_DocumentID,
                    Sampler_Code = samplerCode,
                    Sampler_Document = samplerDoc,
                    Reference = string.IsNullOrEmpty(txtReference.Text) ? "" : txtReference.Text.ToUpper(),
                    Notes = string.IsNullOrEmpty(lblNote.Text) ? "" : lblNote.Text,
                    IfAfla = ckbAfla.IsToggled,
                    IfDon = ckbDon.IsToggled,
                    IfZeara = ckbZeara.IsToggled,
                    IfFumo = ckbFumo.IsToggled,
                    IfBiogas = ckbBiogas.IsToggled,
                    IfDig = ckbDigNDF.IsToggled,
                    IfMinerals = ckbMinerals.IsToggled,
                    IfNutri = ckbNutrizional.IsToggled,
                    IfSieving = ckbSieving.IsToggled,
                    IfInoculant = ckbInoculant.IsToggled,
                    IfNitrates = ckbNitrates.IsToggled,
                    IfIrrigated = ckbIrrigated.IsToggled,
                    IfPiralid = ckbPiralid.IsToggled,
                    Additiv = btnMicrobiologicAddittiv.Text.ToLower() == ddClass.Addittiv.ToLower() ? "" : btnMicrobiologicAddittiv.Text,
                    ConservationMethod = pckConcervationMethod.SelectedIndex >= 0 ? pckConcervationMethod.SelectedItem.ToString() : "",
                    FarmType = pckFarmType.SelectedIndex >= 0 ? pckFarmType.SelectedItem.ToString() : "",
                    Sawing = pckSawing.SelectedIndex >= 0 ? pckSawing.SelectedItem.ToString() : "",
                    Product = btnProduct.Text.ToLower() == ddClass.Product.ToLower() ? "" : btnProduct.Text,
                    IbridVariety = btnIbridVariety.Text.ToLower() == ddClass.IbridVariety.ToLower() ? "" : btnIbridVariety.Text,
                    ID_SamplePlusSampler = id_sampleplussampler,
                    Samples_Date = DateTime.SpecifyKind(dtpSampleDate.Date, DateTimeKind.Utc),
                    LastModify = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc),
                    Status = ddClass.Status_Active,
                    PublishedInDB = forageWRClassProv.PublishedInDB,
                };
            }
            catch (Exception EX)
            {
                // Logs the full exception text and returns null, so callers must check for null.
                ErrorClass errorInfo = new ErrorClass();
                errorInfo.PublicErrorInDB(EX.ToString());
                return null;
            }
        }
        private void btnCamera_Clicked(object sender, EventArgs e)
        {
            OnCaptureBarcodeClicked(sender, e);
        }
        private void btnSearchCompany_Clicked(object sender, EventArgs e)
        {
            GetCompany();
        }
        /// <summary>
        /// Tapping opens the company list only while ckbEnable is checked, while the search button
        /// at btnSearchCompany_Clicked opens it without this check.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
        {
            if (ckbEnable.IsChecked)
            {
                GetCompany();
            }
        }
        private async void GetCompany()
        {
            ListCompanyPage listCompany = new ListCompanyPage(false);

            // The handler is attached before the page is pushed; it takes the first selected item
            // as a CompanyClass, stores it, and pops the page without awaiting.
            listCompany.GetCollectionView.SelectionChanged += (object source, SelectionChangedEventArgs args) =>
            {
                var selected = args.CurrentSelection.First() as CompanyClass;
                SetCompanyName(selected.DocumentId, selected.Contact_Code, selected.Contact_Name);

                Navigation.PopAsync();
            };

            await Navigation.PushAsync(listCompany);
        }

        private void SetCompanyName(string document, string code, string name)
        {
            // Replacing this model is the only way the company reaches GetFormData.
            this.completeCompanyModel = new CompleteCompanyModel()
            {
                Company_DocumentID = document,
                Company_Code = code,
                Company_Name = name
            };

            // Shows "(code) name", e.g. "C01" and "FARM" give "(C01) FARM", in black so it differs
            // from the gray placeholder.
            this.txtCompanyName.Text = "(" + code + ") " + name;
            this.txtCompanyName.TextColor = Colors.Black; 
        }
        private void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            if (sender is Switch sw)
            {
                // Moves the switch into the visual state "On" or "Off" to match IsToggled.
                string visualState = (sender as Switch).IsToggled ? "On" : "Off";
                VisualStateManager.GoToState(sw, visualState);
            }
        }
        private async void lblNote_Focused(object sender, FocusEventArgs e)
        {
            // Only on iOS the frame moves up 280 units in 50 ms when the note gets focus, and the
            // Unfocused handler moves it back to 0; other platforms keep it in place.
            if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
            {
                await frmGlobal.TranslateTo(0, -280, 50);
            }
        }
        private async void lblNote_Unfocused(object sender, FocusEventArgs e)
        {
            if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
            {
                await frmGlobal.TranslateTo(0, 0, 50);
            }
        }
        private async void btnProduct_Clicked(object sender, EventArgs e)
        {
            // Built from listPrdouct, which stays null until FullPickerData has loaded the product
            // table; "Non indicare" is passed as an extra option text.
            GenericItemsCollection listItems = new GenericItemsCollection(this.listPrdouct,"Non indicare");

            listItems.GetCollectionView.SelectionChanged += (object source, SelectionChangedEventArgs args) =>
            {
                // The chosen name becomes the button text; if it equals the placeholder,
                // GetFormData stores the product as "".
                var selected = args.CurrentSelection.First() as GenericModel;
                btnProduct.Text = selected.Name;
                SetProductAnalysis(selected.Name);

                Navigation.PopAsync();
            };

            await Navigation.PushAsync(listItems);
        }
    }
}
