/*
 * Shows and edits one soil-sample record (NormalSoilWRClass) and turns the screen back into a new
 * record. The constructor keeps an optional outer StackLayout and starts LoadVisual without
 * waiting for it. LoadVisual fills the controls through SetFormData, which also loads the
 * fertilizer rows and picker lists without waiting for them. The company, the coordinates and the
 * previous crop are chosen on pushed pages, whose selection events write back into this view and
 * pop the page. GetFormData reads every control into a fresh record, and uses nswrcSelectedProv
 * (the record loaded last) and completeCompanyModel (the company chosen last), which the other
 * methods set.
 */
using System.Linq;
using ZentaRa.AppPages.ModelClass;
using ZentaRa.AppPages.ModelClass.SamplesWaitingRoom;
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.DefaultClass.User;
using ZentaRa.AppPages.ModelClass.GeneralModelClass;
using ZentaRa.AppPages.DefaultView;
using ZentaRa.AppPages.ModelClass.DevelopModel;
using SQLite;

namespace ZentaRa.AppPages.Forms.FormsPages;

public partial class NormailSoilFormPage : ContentView
{
    /// <summary>
    /// Starts as an empty instance so GetFormData can read ID_SamplePlusSampler and PublishedInDB
    /// when no record was passed. SetFormData replaces it only with a non-null record.
    /// </summary>
    NormalSoilWRClass nswrcSelectedProv = new NormalSoilWRClass();
    /// <summary>
    /// Replaced as a whole by SetCompanyName. GetFormData copies its three fields into the
    /// Contact_* properties, so the company text box itself is never parsed back.
    /// </summary>
    CompleteCompanyModel completeCompanyModel = new CompleteCompanyModel();

    /// <summary>
    /// ckbFertDistribute_Toggled changes the VerticalOptions of this outer layout. When it is null,
    /// toggling only changes the switch's visual state.
    /// </summary>
    StackLayout stackLayoutGlobalPage;

    /// <summary>
    /// Filled by FullPickerData in alphabetical order. They stay null until that asynchronous load
    /// finishes, so an early tap on the crop button passes null to the list page.
    /// </summary>
    string[] listCrop;
    string[] listIbrid;

    public NormailSoilFormPage(NormalSoilWRClass nswrcSelected = null, bool isEnable = true, StackLayout views = null, bool isFromImport = false)
    {
        InitializeComponent();

        stackLayoutGlobalPage = views;

        LoadVisual(isEnable, nswrcSelected);

        // The constructor reaches this block while LoadVisual is still awaiting, so these locks
        // are set before the form is filled. btnGetLocation_Clicked later reads
        // txtFieldName.IsEnabled to pick the map page's mode.
        if (isFromImport)
        {
            txtFieldName.IsEnabled = false;
            txtLatitude.IsEnabled = false;
            txtLongitude.IsEnabled = false;
            btnGetLocation.IsEnabled = false;
        }
    }

    private async void LoadVisual(bool isEnable, NormalSoilWRClass nswrcSelected = null)
    {
        DevelopmentClass developmentClass = new DevelopmentClass();

        // RegTask(200) runs on a thread-pool thread, and the rest of LoadVisual resumes only after
        // it completes. Until then frmGlobal keeps the visibility set in XAML and the controls
        // stay unfilled.
        await Task.Run(() => { developmentClass.RegTask(200); });

        SetFormData(nswrcSelected);

        ckbEnable.IsChecked = isEnable;

        // When SetFormData set no company, the default name is shown in light gray as a
        // placeholder. GetFormData removes this text again with Replace before reading the form.
        if (string.IsNullOrEmpty(txtCompanyName.Text))
        {
            DefaultDefinitionClass dclass = new DefaultDefinitionClass();
            txtCompanyName.Text = dclass.DefaultCompanyName;
            txtCompanyName.TextColor = Colors.LightGray;
        }

        frmGlobal.IsVisible = true;

        if (DeviceInfo.Current.Platform == DevicePlatform.Android)
            txtFieldName.Focus();
    }

    private void gridIntestation_SizeChanged(object sender, EventArgs e)
    {
        // The first two frames share a row with column 0, and the field-name frame spans the full
        // row. For example, with a grid 400 wide, column 0 at 100 and padding 10 on each side, the
        // first two get 280 and the third gets 380.
        frmCompanyName.MaximumWidthRequest = gridIntestation.Width - gridIntestation.ColumnDefinitions[0].Width.Value - gridIntestation.Padding.Left - gridIntestation.Padding.Right;
        frmReference.MaximumWidthRequest = gridIntestation.Width - gridIntestation.ColumnDefinitions[0].Width.Value - gridIntestation.Padding.Left - gridIntestation.Padding.Right;
        frmFieldName.MaximumWidthRequest = gridIntestation.Width - gridIntestation.Padding.Left - gridIntestation.Padding.Right;
    }

    #region Insert of initial porcess

    /// <summary>
    /// The two buttons start with the Coltura and Ibrido placeholder labels. GetFormData compares
    /// against those labels, ignoring case, to decide that nothing was chosen.
    /// </summary>
    private async void FullPickerData(string defaultCrop = null, string defaultIbrid = null, string defaultType = null, string defaultSkeleton = null)
    {
        DefaultDefinitionClass ddClass = new DefaultDefinitionClass();

        SQLiteDBClass db = new SQLiteDBClass();

        btnPreviusCrop.Text = ddClass.Coltura;
        btnIbrid.Text = ddClass.Ibrido;

        //Crop
        SQLiteAsyncConnection conn = db.QueryConfigWaitingRoom();
        AsyncTableQuery<CropClass> asyncTableCrop = conn.Table<CropClass>();
        List<CropClass> lstcrop = new List<CropClass>();
        lstcrop = await asyncTableCrop.ToListAsync();

        // The array is sized to the row count and filled through a running index in crop-name
        // order, so rows "Mais" and "Grano" become ["Grano", "Mais"].
        listCrop = new string[lstcrop.Count];
        int i = 0;
        foreach (CropClass cc in lstcrop.OrderBy(c => c.Crop))
        {
            listCrop[i] = cc.Crop;
            i += 1;
        }

        if (!string.IsNullOrEmpty(defaultCrop))
            btnPreviusCrop.Text = defaultCrop;

        //Ibrid
        AsyncTableQuery<IbridClass> asyncTableIbrid = conn.Table<IbridClass>();
        List<IbridClass> lstIbrid = new List<IbridClass>();
        lstIbrid = await asyncTableIbrid.ToListAsync();

        listIbrid = new string[lstIbrid.Count];
        i = 0;
        foreach (IbridClass cc in lstIbrid.OrderBy(c => c.Ibrid))
        {
            listIbrid[i] = cc.Ibrid;
            i += 1;
        }

        if (!string.IsNullOrEmpty(defaultIbrid))
            btnIbrid.Text = defaultIbrid;

        //Type
        string[] lstTypes = ["Suolo", "Quad", "Precision"];
        pckType.ItemsSource = lstTypes;

        // Right after ItemsSource is set, SelectedIndex is -1, so the first entry "Suolo" is
        // selected. A stored type then overrides it.
        if (pckType.SelectedIndex < 0)
        {
            pckType.SelectedIndex = 0;
        }

        if (!string.IsNullOrEmpty(defaultType))
            pckType.SelectedItem = defaultType;

        //Skeleton
        string[] lstSkeleton = [ddClass.Absent, ddClass.Rare, ddClass.Medium, ddClass.Abundant];
        // Index 0 (ddClass.Absent) becomes the default unless a stored skeleton value is given.
        pckSkeleton.ItemsSource = lstSkeleton;

        if (pckSkeleton.SelectedIndex < 0)
        {
            pckSkeleton.SelectedIndex = 0;
        }

        if (!string.IsNullOrEmpty(defaultSkeleton))
            pckSkeleton.SelectedItem = defaultSkeleton;
    }

    #endregion

    /// <summary>
    /// With a record, it becomes the BindingContext, so the bound XAML fields fill from it. The
    /// company is restored, along with the fertilizer rows and the pickers. With null, an empty
    /// fertilizer list and the default pickers are built. OrganicFert and FullPickerData are not
    /// awaited, so their results land after this method returns.
    /// </summary>
    public void SetFormData(NormalSoilWRClass nswrcSelected)
    {
        if (nswrcSelected != null)
        {
            nswrcSelectedProv = nswrcSelected;

            BindingContext = nswrcSelected;

            // If either the code or the name is empty, the company stays unset and LoadVisual
            // shows the gray placeholder instead.
            if (!string.IsNullOrEmpty(nswrcSelected.Contact_Code) && !string.IsNullOrEmpty(nswrcSelected.Contact_Name))
                SetCompanyName(nswrcSelected.Contact_Document, nswrcSelected.Contact_Code, nswrcSelected.Contact_Name);

            OrganicFert(nswrcSelected.Fert_Name, nswrcSelected.Fert_Period, nswrcSelected.Fert_Frequency, nswrcSelected.Fert_Quantity);

            FullPickerData(nswrcSelected.PreviusCrop, nswrcSelected.Ibrid, nswrcSelected.Type, nswrcSelected.Skeleton);
        }
        else
        {
            //Organic fert
            OrganicFert();

            FullPickerData();
        }
    }

    /// <summary>
    /// Any exception is logged through ErrorClass and turned into a null result. For example, a
    /// non-numeric lblId.Text makes Convert.ToInt32 throw, and the caller gets null.
    /// </summary>
    public async Task<NormalSoilWRClass> GetFormData()
    {
        try
        {
            DefaultDefinitionClass ddClass = new DefaultDefinitionClass();

            GetUserInfo gui = new GetUserInfo();
            string samplerCode = await gui.GetUserCode();
            string samplerDocument = await gui.GetUserDocument(true);

            // This rewrites the visible text box as a side effect. The returned Contact fields
            // come from completeCompanyModel, not from this text.
            txtCompanyName.Text = txtCompanyName.Text.Replace(ddClass.DefaultCompanyName, "");

            string fertName = "", fertPeriod = "", fertQuantity = "", fertFrequency = "";

            // When the switch is off, all four fertilizer strings stay empty even if the
            // collection holds rows.
            if (ckbFertDistribute.IsToggled)
            {
                //Organic fert
                int i = 0;
                foreach (object item in collectionView.ItemsSource)
                {
                    OrganicaFeritlizerClass org = item as OrganicaFeritlizerClass;

                    // A separator goes before every item except the first, so the four strings
                    // stay aligned by position. Rows A and B give "A" + Separetor + "B" for each
                    // field. An item that is not an OrganicaFeritlizerClass becomes null and
                    // throws, which leads to the catch.
                    if (i > 0)
                    {
                        fertName += ddClass.Separetor;
                        fertPeriod += ddClass.Separetor;
                        fertFrequency += ddClass.Separetor;
                        fertQuantity += ddClass.Separetor;
                    }

                    fertName += org.Fert_Name;
                    fertPeriod += org.Fert_Period;
                    fertFrequency += org.Frequency;
                    fertQuantity += org.Quantity;
                    i += 1;
                }
            }

            string idSampler = "";

            // A new key is built only when the loaded record had none, in the form
            // "{Id}_{samplerDocument}_{8 random chars}". Id text "007" with document D gives
            // "7_D_" plus the random part.
            if (string.IsNullOrEmpty(nswrcSelectedProv.ID_SamplePlusSampler))
            {
                DevelopmentClass dc = new DevelopmentClass();
                string randomCode = dc.GetRandomString(8);
                idSampler = string.Format("{0}_{1}_{2}", Convert.ToInt32(lblId.Text).ToString(), samplerDocument, randomCode);
            }
            else
            {
                idSampler = nswrcSelectedProv.ID_SamplePlusSampler;
            }

            // The result is a new object, not nswrcSelectedProv. Empty texts become "", and
            // Reference and Field_Name are upper-cased. Crop and hybrid become "" while their
            // buttons still show the placeholder labels. SpecifyKind only labels the dates as UTC,
            // so DateTime.Now keeps its local clock value. Status is always Status_Active, and
            // PublishedInDB is carried over from the loaded record.
            return new NormalSoilWRClass()
            {
                Id = Convert.ToInt32(lblId.Text),

                Contact_Code = completeCompanyModel.Company_Code,
                Contact_Name = completeCompanyModel.Company_Name,
                Contact_Document = completeCompanyModel.Company_DocumentID,

                Sampler_Code = samplerCode,
                Sampler_Document = samplerDocument,

                Reference = string.IsNullOrEmpty(txtReference.Text) ? "" : txtReference.Text.ToUpper(),
                Field_Name = string.IsNullOrEmpty(txtFieldName.Text) ? "" : txtFieldName.Text.ToUpper(),

                Latitude = string.IsNullOrEmpty(txtLatitude.Text) ? "" : txtLatitude.Text,
                Longitude = string.IsNullOrEmpty(txtLongitude.Text) ? "" : txtLongitude.Text,

                Area = string.IsNullOrEmpty(txtAreas.Text) ? "" : txtAreas.Text,

                FertN = string.IsNullOrEmpty(txtN.Text) ? "" : txtN.Text,
                FertK2O = string.IsNullOrEmpty(txtK2O.Text) ? "" : txtK2O.Text,
                FertP2O5 = string.IsNullOrEmpty(txtP2O5.Text) ? "" : txtP2O5.Text,

                YieldAverage = string.IsNullOrEmpty(txtYieldAverage.Text) ? "" : txtYieldAverage.Text,

                Note = string.IsNullOrEmpty(lblNote.Text) ? "" : lblNote.Text,

                IfFertDistribute = ckbFertDistribute.IsToggled,
                IfIrrigated = ckbIrrigated.IsToggled,
                IfLivestockFarm = ckbLivestockFarm.IsToggled,
                IfMesoMicro = ckbMesoMicro.IsToggled,
                IfSalinit = ckbSalinit.IsToggled,
                IfStalks = ckbStalks.IsToggled,
                IfXRF = ckbXRF.IsToggled,

                Fert_Name = fertName,
                Fert_Period = fertPeriod,
                Fert_Quantity = fertQuantity,
                Fert_Frequency = fertFrequency,

                PreviusCrop = btnPreviusCrop.Text.ToLower() != ddClass.Coltura.ToLower() ? btnPreviusCrop.Text : "",
                Ibrid = btnIbrid.Text.ToLower() != ddClass.Ibrido.ToLower() ? btnIbrid.Text : "",
                Type = pckType.SelectedIndex >= 0 ? pckType.SelectedItem.ToString() : "",
                Skeleton = pckSkeleton.SelectedIndex >= 0 ? pckSkeleton.SelectedItem.ToString() : "",

                ID_SamplePlusSampler = idSampler,

                Samples_Date = DateTime.SpecifyKind(dtpSampleDate.Date, DateTimeKind.Utc),

                LastModify = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc),

                Status = ddClass.Status_Active,
                PublishedInDB = nswrcSelectedProv.PublishedInDB
            };
        }
        catch (Exception ex)
        {
            ErrorClass err=new ErrorClass();
            err.PublicErrorInDB(ex.ToString());

            return null;
        }
    }

    #region Pageclass

    private async void btnGetLocation_Clicked(object sender, EventArgs e)
    {
        string reference = txtReference.Text;
        string fieldName = txtFieldName.Text;
        string documentId = completeCompanyModel.Company_DocumentID;

        string latitude = txtLatitude.Text;
        string longitude = txtLongitude.Text;

        // These two flags are always opposites: a disabled field name opens the map for viewing,
        // and an enabled one opens it with the lock flag set.
        bool ifVisualized = txtFieldName.IsEnabled == false ? true : false;

        bool ifLock = txtFieldName.IsEnabled == true ? true : false;

        MapsPage goToMapsPage = new MapsPage(reference, fieldName, documentId, null, ifVisualized, latitude, longitude, ifLock, dtpSampleDate.Date.Year);
        // The map page is expected to give "lat;lon", and each part is cut to 12 characters, so
        // "45.1234567890123" becomes "45.123456789". Extra parts after the second are ignored. An
        // empty result, or one without ';', sets both fields to "0".
        goToMapsPage.GetbtnGet.Clicked += (source, args) =>
        {
            bool isRetrieved = false;

            string coordinate = goToMapsPage.GetCoordinate();

            if (!string.IsNullOrEmpty(coordinate))
            {
                if (coordinate.Contains(";"))
                {
                    string[] lstCoordinate = coordinate.Split(";".ToCharArray());
                    txtLatitude.Text = lstCoordinate[0].Length > 12 ? lstCoordinate[0].Substring(0, 12) : lstCoordinate[0];
                    txtLongitude.Text = lstCoordinate[1].Length > 12 ? lstCoordinate[1].Substring(0, 12) : lstCoordinate[1];
                    isRetrieved = true;
                }
            }

            if (!isRetrieved)
            {
                txtLatitude.Text = "0";
                txtLongitude.Text = "0";
            }

            Navigation.PopAsync();
        };

        await Navigation.PushAsync(goToMapsPage);
    }

    private void btnSearchCompany_Clicked(object sender, EventArgs e)
    {
        GetCompany();
    }

    /// <summary>
    /// Tapping the company box opens the list only while ckbEnable is checked. The search button
    /// does not check it.
    /// </summary>
    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        if(ckbEnable.IsChecked)
            GetCompany();
    }

    private async void GetCompany()
    {
        ListCompanyPage goToListCompany = new ListCompanyPage(false);
        goToListCompany.GetCollectionView.SelectionChanged += (source, args) =>
        {
            // Only the first selected item is used. It is cast with "as", so a selection that is
            // not a CompanyClass makes SetCompanyName throw on null.
            var currentSelection = args.CurrentSelection.First() as CompanyClass;
            
            SetCompanyName(currentSelection.DocumentId, currentSelection.Contact_Code, currentSelection.Contact_Name);
            
            Navigation.PopAsync();
        };

        await Navigation.PushAsync(goToListCompany);
    }

    private void SetCompanyName(string document, string code, string name)
    {
        completeCompanyModel = new CompleteCompanyModel() { Company_DocumentID = document, Company_Code = code, Company_Name = name };
        // Black text marks a real company, unlike the light-gray placeholder. Code "C01" with name
        // "Farm" shows "(C01) Farm".
        txtCompanyName.Text = "(" + code + ") " + name;
        txtCompanyName.TextColor = Colors.Black;
    }

    private async void OrganicFert(string name = null, string time = null, string frequency = null, string quantity = null)
    {
        DevelopmentClass dc = new DevelopmentClass();

        // GetFertOrg builds the rows from the four stored strings, or from nulls for a new form.
        // This method is async void, so the list is set after its callers continue.
        List<OrganicaFeritlizerClass> lstOfc = await dc.GetFertOrg(name, time, frequency, quantity);

        collectionView.ItemsSource = lstOfc;
        collectionView.HeightRequest = 325;
    }

    #endregion

    #region Ui

    private void Switch_Toggled(object sender, ToggledEventArgs e)
    {
        // The XAML must define visual states named "On" and "Off" for this switch style.
        var state = (sender as Switch).IsToggled ? "On" : "Off";
        VisualStateManager.GoToState(sender as Switch, state);
    }

    private async void lblNote_Focused(object sender, FocusEventArgs e)
    {
        // On iOS the whole form moves up 200 units over 50 ms while the note has focus, and
        // lblNote_Unfocused moves it back.
        if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
            await frmGlobal.TranslateTo(0, -200, 50);
    }

    private async void lblNote_Unfocused(object sender, FocusEventArgs e)
    {
        if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
            await frmGlobal.TranslateTo(0, 0, 50);
    }

    private void ckbFertDistribute_Toggled(object sender, ToggledEventArgs e)
    {
        var state = (sender as Switch).IsToggled ? "On" : "Off";
        VisualStateManager.GoToState(sender as Switch, state);

        // When the fertilizer switch is on, the outer layout is allowed to expand, which fits the
        // extra rows shown. When it is off, the layout returns to Start.
        if (stackLayoutGlobalPage != null)
        {
            if (ckbFertDistribute.IsToggled)
            {
                stackLayoutGlobalPage.VerticalOptions = LayoutOptions.StartAndExpand;
            }
            else
            {
                stackLayoutGlobalPage.VerticalOptions = LayoutOptions.Start;
            }
        }
    }

    async void btnPreviusCrop_Clicked(object sender, EventArgs e)
    {
        // The chosen Name is written onto the button text. GetFormData stores that text unless it
        // still equals the Coltura placeholder.
        var goToGenericsItems = new GenericItemsCollection(listCrop, "Non indicare");
        goToGenericsItems.GetCollectionView.SelectionChanged += (source, args) =>
        {
            var currentSelection = args.CurrentSelection.First() as GenericModel;
            btnPreviusCrop.Text = currentSelection.Name;
            Navigation.PopAsync();
        };

        await Navigation.PushAsync(goToGenericsItems);
    }

    #endregion
}
