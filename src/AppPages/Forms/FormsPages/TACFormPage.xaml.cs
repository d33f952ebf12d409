/*
 * Loads a TACWRClass record into an editable sample form and builds a new TACWRClass back from the
 * form's controls. The constructor starts LoadVisual, which calls SetFormData; that in turn starts
 * OrganicFert and FullPickerData without awaiting them, so the fertilizer list and choice lists
 * fill in later. Company, location, previous crop and landfill choices come from pages pushed on
 * the navigation stack, whose selection handlers write the result back and pop. GetFormData reads
 * every control, joins the fertilizer rows into separator-delimited strings, and reuses or
 * generates ID_SamplePlusSampler from the record kept in tacWRClassProv.
 */
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.DefaultClass.User;
using ZentaRa.AppPages.DefaultView;
using ZentaRa.AppPages.ModelClass;
using ZentaRa.AppPages.ModelClass.DevelopModel;
using ZentaRa.AppPages.ModelClass.GeneralModelClass;
using ZentaRa.AppPages.ModelClass.SamplesWaitingRoom;
using Microsoft.Maui.Devices;

namespace ZentaRa.AppPages.Forms.FormsPages;

public partial class TACFormPage : ContentView
{
    /// <summary>
    /// Last record passed to SetFormData; GetFormData takes ID_SamplePlusSampler and PublishedInDB
    /// from it, so with no record those come from this default instance.
    /// </summary>
    TACWRClass tacWRClassProv = new();
    /// <summary>
    /// Outer layout supplied by the host page; it can be null, and Switch_Toggled checks for that
    /// before changing it.
    /// </summary>
    StackLayout stackLayoutGlobalPage = null;
    /// <summary>
    /// Replaced by SetCompanyName; GetFormData copies its three fields into Contact_Code,
    /// Contact_Name and Contact_Document.
    /// </summary>
    CompleteCompanyModel completeCompanyModel = new();
    /// <summary>
    /// Filled by FullPickerData only after its database query finishes; btnPreviusCrop_Clicked
    /// passes whatever it holds at that moment.
    /// </summary>
    string[] listCrop;
    string[] listOrgFertLandfill;

    public TACFormPage(TACWRClass tacWRClass, bool isEnable = true, StackLayout views = null)
    {
        InitializeComponent();
        stackLayoutGlobalPage = views;
        // LoadVisual is async void and not awaited, so the constructor returns before the form is
        // filled.
        LoadVisual(isEnable, tacWRClass);
    }

    /// <summary>
    /// Awaits devclass.RegTask(200) on a thread-pool thread before touching any control, then fills
    /// the form and reveals it.
    /// </summary>
    async void LoadVisual(bool isEnable, TACWRClass tacWRClass = null)
    {

        DevelopmentClass devclass = new DevelopmentClass();

        await Task.Run(() =>
        { devclass.RegTask(200); });

        //INITIALIZING THE FORM
        SetFormData(tacWRClass);
        ckbEnable.IsChecked = isEnable;

        // An empty name here means SetCompanyName was not called, so the default company name is
        // shown as a light gray placeholder; GetFormData strips it again.
        if (string.IsNullOrEmpty(txtCompanyName.Text))
        {
            DefaultDefinitionClass ddClass = new DefaultDefinitionClass();
            txtCompanyName.Text = ddClass.DefaultCompanyName;
            txtCompanyName.TextColor = Colors.LightGray;
        }

        // The frame is shown only after the data has been set.
        frmGlobal.IsVisible = true;
    }

    void gridIntestation_SizeChanged(object sender, EventArgs e)
    {
        // Caps the frame widths to the grid's free space, using the numeric value of the first
        // column's width. Example: width 400, first column 120, padding 10 and 10 gives 260 for
        // company and reference, while the field name frame, which ignores the column, gets 380.
        frmCompanyName.MaximumWidthRequest = gridIntestation.Width - gridIntestation.ColumnDefinitions[0].Width.Value - gridIntestation.Padding.Left - gridIntestation.Padding.Right;

        frmReference.MaximumWidthRequest = gridIntestation.Width - gridIntestation.ColumnDefinitions[0].Width.Value - gridIntestation.Padding.Left - gridIntestation.Padding.Right;
        frmFieldName.MaximumWidthRequest = gridIntestation.Width - gridIntestation.Padding.Left - gridIntestation.Padding.Right;
    }

    /// <summary>
    /// Creazione delle liste di scelta
    /// </summary>
    async void FullPickerData(string defaultCrop = null, string defaultCropDestination = null, string defaultOrgFertLandfill = null)
    {
        DefaultDefinitionClass ddClass = new();
        SQLiteDBClass sqLiteDBClass = new SQLiteDBClass();

        // The buttons start with the default labels; GetFormData treats a button still showing its
        // label, in any letter case, as "no choice".
        btnPreviusCrop.Text = ddClass.Coltura;
        btnOrgFertLandfill.Text = ddClass.Interramento;

        var allCrops = sqLiteDBClass.QueryConfigWaitingRoom().Table<CropClass>();
        List<CropClass> listCrops = new List<CropClass>();
        listCrops = await allCrops.ToListAsync();


        // The array is sized to the row count and filled in order sorted by the Crop text.
        listCrop = new string[listCrops.Count];
        int i = 0;
        foreach (var item in listCrops.OrderBy(c => c.Crop))
        {
            listCrop[i] = item.Crop;
            i++;
        }

        if (!string.IsNullOrEmpty(defaultCrop))
        {
            btnPreviusCrop.Text = defaultCrop;
        }

        // pckFutureCrop
        string[] cropDestination = new string[] { "Mais da granella (granella)", "Mais da granella (pianta intera)", "Mais trinciato" };
        // Fixed destination options; if the saved value is not among them, the picker keeps a
        // negative index and the check below selects the first option.
        pckFutureCrop.ItemsSource = cropDestination;

        if (!string.IsNullOrEmpty(defaultCropDestination))
        {
            pckFutureCrop.SelectedItem = defaultCropDestination;        
        }

        if (pckFutureCrop.SelectedIndex < 0)
        {
            pckFutureCrop.SelectedIndex = 0;
        }

        // Only the button text shows the landfill value; the array is used by
        // btnOrgFertLandfill_Clicked to offer the choices.
        listOrgFertLandfill = new string[] { "Immediato", "Dopo 1 o più giorni" };
        if (!string.IsNullOrEmpty(defaultOrgFertLandfill))
        {
            btnOrgFertLandfill.Text = defaultOrgFertLandfill;
        }
    }

    /// <summary>
    /// Set data on form
    /// </summary>
    public void SetFormData(TACWRClass tacWRClass)
    {
        // With no record, BindingContext is left as is and only the fertilizer list and choice
        // lists are built with defaults.
        if (tacWRClass != null)
        {
            tacWRClassProv = tacWRClass;
            // Bindings declared in the XAML read from this record.
            BindingContext = tacWRClass;

            // The company is set only when both code and name are present; otherwise LoadVisual
            // shows the placeholder.
            if (!string.IsNullOrEmpty(tacWRClass.Contact_Code) && !string.IsNullOrEmpty(tacWRClass.Contact_Name))
            {
                SetCompanyName(tacWRClass.Contact_Document, tacWRClass.Contact_Code, tacWRClass.Contact_Name);
            }

            // Passes the four stored fertilizer strings to OrganicFert, which builds the list
            // shown in collectionView.
            OrganicFert(tacWRClass.Fert_Name, tacWRClass.Fert_Period, tacWRClass.Fert_Frequency, tacWRClass.Fert_Quantity);

            FullPickerData(tacWRClass.PreviusCrop, tacWRClass.FutureCrop, tacWRClass.Org_Fert_Landfill);
        }
        else
        {
            OrganicFert();

            FullPickerData();
        }

    }


    /// <summary>
    /// Formatta i dati del form per l'oggetto TACWRClass
    /// </summary>
    public async Task<TACWRClass> GetFormData()
    {
        DefaultDefinitionClass ddClass = new();
        GetUserInfo getUserInfo = new GetUserInfo();
        // These awaits run before the try, so a failure here is not caught by the handler below.
        string? samplerCode = await getUserInfo.GetUserCode();
        string? samplerDocument = await getUserInfo.GetUserDocument(true);
        try
        {

            // Removes the placeholder from the visible text as well as from the value read.
            txtCompanyName.Text = txtCompanyName.Text.Replace(ddClass.DefaultCompanyName, "");



            string fert_Name = "";
            string fert_Period = "";
            string fert_Frequency = "";
            string fert_Quantity = "";

            // Every row appends to all four strings, with a separator before each row after the
            // first, so positions stay aligned: rows A and B give "A", separator, "B" for the
            // names.
            int i = 0;
            foreach (var item in collectionView.ItemsSource)
            {
                OrganicaFeritlizerClass organicFert = item as OrganicaFeritlizerClass;
                if (i > 0)
                {
                    fert_Name += ddClass.Separetor;
                    fert_Period += ddClass.Separetor;
                    fert_Frequency += ddClass.Separetor;
                    fert_Quantity += ddClass.Separetor;
                }

                fert_Name += organicFert.Fert_Name;
                fert_Period += organicFert.Fert_Period;
                fert_Frequency += organicFert.Frequency;
                fert_Quantity += organicFert.Quantity;

                i++;
            }


            string _ID_SamplePlusSampler = "";
            // An existing ID is kept so a resaved record keeps its identity; otherwise it is built
            // as Id, sampler document and 8 random characters, e.g. 5, D and the random part give
            // "5_D_" followed by those characters.
            if (string.IsNullOrEmpty(tacWRClassProv.ID_SamplePlusSampler))
            {
                DevelopmentClass devclass = new DevelopmentClass();
                string getRndString = devclass.GetRandomString(8);
                // Non-numeric lblId text makes Convert.ToInt32 throw, which ends in the catch and
                // a null result.
                _ID_SamplePlusSampler = string.Format("{0}_{1}_{2}", Convert.ToInt32(lblId.Text).ToString(), samplerDocument, getRndString);
            }
            else
            {
                _ID_SamplePlusSampler = tacWRClassProv.ID_SamplePlusSampler;
            }



            // Reference and Field_Name are uppercased, empty text becomes "", and SpecifyKind only
            // relabels the kind of the sample date and current time as UTC without converting
            // them.
            TACWRClass _tacWRClass = new TACWRClass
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

                YieldExpected = string.IsNullOrEmpty(txtYieldExpected.Text) ? "" : txtYieldExpected.Text,

                Note = string.IsNullOrEmpty(lblNote.Text) ? "" : lblNote.Text,

                IfFertDistribute = ckbFertDistribute.IsToggled,
                IfFertDistributePreviusYear = ckbFertDistributePreviusYear.IsToggled,

                IfNLock = ckbNLock.IsToggled,

                If_Crop_Residues = ckbIfCropResidues.IsToggled,

                FutureCrop = (pckFutureCrop.SelectedIndex >= 0) ? pckFutureCrop.SelectedItem.ToString() : "",
                PreviusCrop = (btnPreviusCrop.Text.ToLower() != ddClass.Coltura.ToLower()) ? btnPreviusCrop.Text : "",

                Org_Fert_Landfill = (btnOrgFertLandfill.Text.ToLower() != ddClass.Interramento.ToLower()) ? btnOrgFertLandfill.Text : "",

                Fert_Name = fert_Name,
                Fert_Period = fert_Period,
                Fert_Frequency = fert_Frequency,
                Fert_Quantity = fert_Quantity,

                ID_SamplePlusSampler = _ID_SamplePlusSampler,

                Samples_Date = DateTime.SpecifyKind(dtpSampleDate.Date, DateTimeKind.Utc),
                LastModify = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc),
                Status = ddClass.Status_Active,

                PublishedInDB = tacWRClassProv.PublishedInDB

            };

            return _tacWRClass;

        }
        catch (Exception ex)
        {
            // The exception is logged through ErrorClass and null is returned, so callers must
            // check the result.
            ErrorClass errorClass = new ErrorClass();
            errorClass.PublicErrorInDB(ex.ToString());
           
            return null;
        }
    }

    async void btnGetLocation_Clicked(object sender, EventArgs e)
    {
        // The last argument passes whether the field name is editable.
        MapsPage page = new MapsPage(txtReference.Text, txtFieldName.Text, completeCompanyModel.Company_DocumentID, null, false, txtLatitude.Text, txtLongitude.Text, txtFieldName.IsEnabled ? true : false);

        page.GetbtnGet.Clicked += (source, args) =>
        {
            bool setBingMapValue = false;
            if (!string.IsNullOrEmpty(page.GetCoordinate()))
            {
                string getCoordinate = page.GetCoordinate();

                // The coordinate is expected as "latitude;longitude"; each part is cut to at most
                // 12 characters.
                if (getCoordinate.Contains(';'))
                {
                    string[] coordinate = page.GetCoordinate().Split(';');

                    //cleanning value
                    txtLatitude.Text = (coordinate[0].Length > 12) ? coordinate[0].Substring(0, 12) : coordinate[0];
                    txtLongitude.Text = (coordinate[1].Length > 12) ? coordinate[1].Substring(0, 12) : coordinate[1];

                    setBingMapValue = true;
                }
            }

            // A missing coordinate or one without a semicolon sets both fields to "0".
            if (!setBingMapValue)
            {
                txtLatitude.Text = "0";
                txtLongitude.Text = "0";
            }

            Navigation.PopAsync();
        };

        await Navigation.PushAsync(page);
    }

    async void btnCamera_Clicked(object sender, EventArgs e)
    {
        // Waits one second, then shows an alert and stops if the device cannot capture photos.
        await Task.Delay(1000);
        if (!MediaPicker.Default.IsCaptureSupported)
        {
            if (Application.Current != null)
            {
                // The alert is shown only when an application instance exists.
                await Application.Current.MainPage.DisplayAlert("Attenzione", "Questo dispositivo non è in grado di effettuare foto.", "OK");
            }
            return;
        }

        FileResult photo = await MediaPicker.Default.CapturePhotoAsync();

        await Task.Delay(500);
    }


    #region [COMPANIES]
    private void btnSearchCompany_Clicked(object sender, EventArgs e)
    {
        GetCompany();
    }

    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        // Tapping opens the company list only while ckbEnable is checked; the search button does
        // not check it.
        if (ckbEnable.IsChecked)
            GetCompany();
    }

    async void GetCompany()
    {
        ListCompanyPage listCompanyPage = new ListCompanyPage(getSampleOfTheDay: false);

        listCompanyPage.GetCollectionView.SelectionChanged += (source, args) =>
        {
            // Takes the first selected item and stores it as the form's company before popping the
            // list.
            CompanyClass companyClass = args.CurrentSelection.First() as CompanyClass;

            SetCompanyName(companyClass.DocumentId, companyClass.Contact_Code, companyClass.Contact_Name);

            Navigation.PopAsync();
        };

        await Navigation.PushAsync(listCompanyPage);
    }

    void SetCompanyName(string document, string code, string name)
    {
        completeCompanyModel = new CompleteCompanyModel
        {
            Company_DocumentID = document,
            Company_Code = code,
            Company_Name = name
        };


        // Code C1 and name N display as "(C1) N"; black text marks a real choice against the gray
        // placeholder.
        txtCompanyName.Text = "(" + code + ") " + name;
        txtCompanyName.TextColor = Colors.Black;
    }

    #endregion


    #region [Organic Fertilizer]

    async void OrganicFert(string name = null, string time = null, string frequency = null, string quantity = null)
    {
        DevelopmentClass devclass = new DevelopmentClass();
        // The list is replaced by the items GetFertOrg builds from the given values, and the
        // height is fixed at 325.
        collectionView.ItemsSource = await devclass.GetFertOrg(name, time, frequency, quantity);
        collectionView.HeightRequest = 325;
    }

    void Switch_Toggled(object sender, ToggledEventArgs e)
    {
        Switch switcher = sender as Switch;

        string activeState = switcher.IsToggled ? "On" : "Off"; //uso il valore booleano della propriaetè IsToggled
        // The switch's visual state follows its value, "On" or "Off".
        VisualStateManager.GoToState(switcher, activeState);


        //poichè i form sono divisi nelle varie pagine TabPage, alcuni campi restavano nascosti dalla tabbar
        //il codice qui sotto serve per far comparire i campi 'nascosti'
        if (stackLayoutGlobalPage != null && switcher == ckbFertDistribute)
        {
            // Only the fertilizer switch changes the outer layout: on lets it expand, off sets it
            // back to Start.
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

    async void lblNote_Focused(object sender, FocusEventArgs e)
    {
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            // On iOS the frame is moved up 280 units over 50 ms while the note has focus and moved
            // back when focus leaves.
            await frmGlobal.TranslateTo(0, -280, 50);
        }
    }

    async void lblNote_Unfocused(object sender, FocusEventArgs e)
    {
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            await frmGlobal.TranslateTo(0, 0, 50);
        }
    }

    async void btnPreviusCrop_Clicked(object sender, EventArgs e)
    {
        // Opens a selection page with the crop list and a "Non indicare" entry; the chosen name is
        // written to the button and the page popped.
        GenericItemsCollection listGenericItemsCollection = new GenericItemsCollection(listCrop, "Non indicare");

        listGenericItemsCollection.GetCollectionView.SelectionChanged += (source, args) =>
        {
            GenericModel genericModel = args.CurrentSelection.First() as GenericModel;

            btnPreviusCrop.Text = genericModel.Name;

            Navigation.PopAsync();
        };

        await Navigation.PushAsync(listGenericItemsCollection);
    }

    async void btnOrgFertLandfill_Clicked(object sender, EventArgs e)
    {
        // Same flow as the crop choice, using the two landfill options.
        GenericItemsCollection listGenericItemsCollection = new GenericItemsCollection(listOrgFertLandfill, "Non indicare");

        listGenericItemsCollection.GetCollectionView.SelectionChanged += (source, args) =>
        {
            GenericModel genericModel = args.CurrentSelection.First() as GenericModel;

            btnOrgFertLandfill.Text = genericModel.Name;

            Navigation.PopAsync();
        };

        await Navigation.PushAsync(listGenericItemsCollection);
    }

    #endregion


}
