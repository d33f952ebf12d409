/*
 * Shows and edits one organic-waste sample record as a form. The constructor starts LoadVisual,
 * which waits for a background delay, fills the controls from an optional existing record and then
 * reveals the frame. GetFormData later reads the controls back into a new record. The chosen
 * company lives in completeCompanyModel, which SetCompanyName sets either from the loaded record
 * or from the company list page. Product, reference and company are each chosen on a pushed page
 * whose handler writes the result and pops back.
 */
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.ModelClass;
using ZentaRa.AppPages.ModelClass.DevelopModel;
using ZentaRa.AppPages.ModelClass.SamplesWaitingRoom;
using Microsoft.Maui.Controls;
using System;
using System.Threading.Tasks;

namespace ZentaRa.AppPages.Forms.FormsPages;

public partial class WasteOrganicPage : ContentView
{
	/// <summary>
	/// Filled by FullPickerData and handed to the product selection page; it stays null until
	/// SetFormData runs.
	/// </summary>
	string[] listPrdouctName;
	/// <summary>
	/// Keeps the record passed to SetFormData so GetFormData can reuse its ID_SamplePlusSampler and
	/// PublishedInDB; a fresh empty instance when creating a new sample.
	/// </summary>
	WasteOrganicWRClass wasteOrganicWRClassProv = new WasteOrganicWRClass();
	/// <summary>
	/// Replaced on every company selection; GetFormData copies the contact fields from here, not
	/// from the txtCompanyName text.
	/// </summary>
	CompleteCompanyModel completeCompanyModel = new CompleteCompanyModel();

	public WasteOrganicPage(WasteOrganicWRClass wasteOrganicWRClass = null, bool isEnable = true)
	{

		InitializeComponent();

		// LoadVisual is async void, so the constructor returns before the controls are filled.
		LoadVisual(wasteOrganicWRClass, isEnable);


	}

	async void LoadVisual(WasteOrganicWRClass wasteOrganicWRClass = null, bool isEnable = true)
	{
		DevelopmentClass developmentClass = new DevelopmentClass();
		// RegTask runs off the UI thread; the rest of the method resumes after it on the calling
		// context.
		await Task.Run(() =>
		{
			developmentClass.RegTask(200);
		});

		SetFormData(wasteOrganicWRClass);

		ckbEnable.IsChecked = isEnable;

		// With no company set, the default name is shown in light gray as a placeholder;
		// SetCompanyName turns the text black.
		if(string.IsNullOrEmpty(txtCompanyName.Text))
		{
			DefaultDefinitionClass defaultClass = new DefaultDefinitionClass();
			txtCompanyName.Text = defaultClass.DefaultCompanyName;
			txtCompanyName.TextColor = Colors.LightGray;
		}
		frmGlobal.IsVisible = true;
	}

	private void gridIntestation_SizeChanged(object sender, EventArgs e)
	{
		// Example: grid width 400, first column 100, padding 10 and 10 gives a maximum width of
		// 280.
		frmCompanyName.MaximumWidthRequest = gridIntestation.Width - gridIntestation.ColumnDefinitions[0].Width.Value - gridIntestation.Padding.Left - gridIntestation.Padding.Right;
		frmReference.MaximumWidthRequest = gridIntestation.Width - gridIntestation.ColumnDefinitions[0].Width.Value - gridIntestation.Padding.Left - gridIntestation.Padding.Right;
	}

	void FullPickerData(string defaultProductName = null)
	{
		DefaultDefinitionClass defaultDefinitionClass = new DefaultDefinitionClass();

		listPrdouctName = ["Liquame bovino", "Liquame suino", "Letame", "Pollina", "Idrolisi", "Fermentatore primario", "Fermentatore secondario", "Prodotto non separato", "Separato liquido", "Separato solido"];

		// The default product text acts as a placeholder; GetFormData maps it back to an empty
		// Product_Name.
		btnProductName.Text = string.IsNullOrEmpty(defaultProductName) ? defaultDefinitionClass.Product : defaultProductName;
	}

	public void SetFormData(WasteOrganicWRClass wasteOrganicWRClass)
	{
		if (wasteOrganicWRClass != null)
		{
			this.wasteOrganicWRClassProv = wasteOrganicWRClass;
			BindingContext = wasteOrganicWRClass;

			// The company is shown only when both code and name are present.
			if (!string.IsNullOrEmpty(wasteOrganicWRClass.Contact_Code) && !string.IsNullOrEmpty(wasteOrganicWRClass.Contact_Name))
			{
				SetCompanyName(wasteOrganicWRClass.Contact_Document, wasteOrganicWRClass.Contact_Code, wasteOrganicWRClass.Contact_Name);
			}

			FullPickerData(wasteOrganicWRClass.Product_Name);
		}
		else
			FullPickerData();
	}

	public async Task<WasteOrganicWRClass> GetFormData()
	{
		DefaultDefinitionClass ddClass = new DefaultDefinitionClass();
		DefaultClass.User.GetUserInfo userInfo = new DefaultClass.User.GetUserInfo();
		string samplerCode = await userInfo.GetUserCode();
		string samplerDocument = await userInfo.GetUserDocument(true);

		try
		{
			// Removes the placeholder from the displayed text so it is not mistaken for a real
			// name.
			txtCompanyName.Text = txtCompanyName.Text.Replace(ddClass.DefaultCompanyName, "");

			string id_SamplePlusSampler = "";

			// A new id joins Id, sampler document and 8 random characters, e.g. Id 12 and document
			// "D1" give "12_D1_" plus the random part. Convert.ToInt32 throws on non-numeric lblId
			// text, and the catch below handles it.
			if (string.IsNullOrEmpty(wasteOrganicWRClassProv.ID_SamplePlusSampler))
			{
				DevelopmentClass developmentClass = new DevelopmentClass();
				string randomChar = developmentClass.GetRandomString(8);
				id_SamplePlusSampler = string.Format("{0}_{1}_{2}", Convert.ToInt32(lblId.Text).ToString(), samplerDocument, randomChar);
			}
			else
				id_SamplePlusSampler = wasteOrganicWRClassProv.ID_SamplePlusSampler;

			return new WasteOrganicWRClass()
			{
				Id = Convert.ToInt32(lblId.Text),
				Contact_Code = completeCompanyModel.Company_Code,
				Contact_Name = completeCompanyModel.Company_Name,
				Contact_Document = completeCompanyModel.Company_DocumentID,
				Sampler_Code = samplerCode,
				Sampler_Document = samplerDocument,
				Reference = string.IsNullOrEmpty(txtReference.Text) ? "" : txtReference.Text.ToUpper(),
				Notes = string.IsNullOrEmpty(lblNote.Text) ? "" : lblNote.Text,
				Product_Name = btnProductName.Text == ddClass.Product ? "" : btnProductName.Text,
				ID_SamplePlusSampler = id_SamplePlusSampler,
				Samples_Date = DateTime.SpecifyKind(dtpSampleDate.Date, DateTimeKind.Utc),
				LastModify = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc),
				Status = ddClass.Status_Active,
				PublishedInDB = wasteOrganicWRClassProv.PublishedInDB
			};


		}
		catch (Exception ex)
		{
			// Any failure in the try block is logged and yields null, so callers must check for
			// null.
			ErrorClass errorClass = new ErrorClass();
			errorClass.PublicErrorInDB(ex.ToString());
			return null;
		}
	}

	async void btnCamera_Clicked(object sender, EventArgs e)
	{
		if (await new DefaultClass.Develop.PermissionQuery().AskForPermissionCamera() == PermissionStatus.Granted)
		{
			// Both paths break, so the loop body runs at most once.
			while (true)
			{
				if (!await Application.Current.MainPage.DisplayAlert("Codice campione", "Vuoi scansionare il codice campione?", "Apri camera", "Esci"))
					break;
						
				Camera.CameraPage camera = new Camera.CameraPage();
				// OnBarcodesDetected unsubscribes itself on the first detection, so only one scan
				// is taken.
				camera.GetScannerView.BarcodesDetected += OnBarcodesDetected;
				await Navigation.PushAsync(camera);
						

				break;
			}
		}
	}

	void OnBarcodesDetected(object sender, ZXing.Net.Maui.BarcodeDetectionEventArgs e)
	{
		((ZXing.Net.Maui.Controls.CameraBarcodeReaderView)sender).BarcodesDetected -= OnBarcodesDetected;
		// The detection event may arrive off the UI thread, so control updates are dispatched;
		// only the first result is used.
		Dispatcher.Dispatch(() =>
		{
			txtReference.Text = e.Results[0].Value;
			Navigation.PopAsync();
		});
	}

	private void btnSearchCompany_Clicked(object sender, EventArgs e)
	{
		this.GetCompany();
	}

	private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
	{
		// A tap opens the company list only while the checkbox is checked; the search button has
		// no such check.
		if (ckbEnable.IsChecked)
		{
			this.GetCompany();
		}
	}

	async void GetCompany()
	{
		DefaultView.ListCompanyPage listCompanyPage = new DefaultView.ListCompanyPage(false);

		listCompanyPage.GetCollectionView.SelectionChanged += (source, args) =>
		{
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
			Company_Name = name,
		};
		// Example: code "C01" and name "Farm" display as "(C01) Farm".
		txtCompanyName.Text = "(" + code + ") " + name;
		txtCompanyName.TextColor = Colors.Black;
	}

	private async void lblNote_Focused(object sender, FocusEventArgs e)
	{
		// On iOS, slides the frame up 280 units in 50 ms while the note has focus; the Unfocused
		// handler moves it back to 0.
		if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
			await frmGlobal.TranslateTo(0, -280, 50);
	}

	private async void lblNote_Unfocused(object sender, FocusEventArgs e)
	{
		if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
			await frmGlobal.TranslateTo(0, 0, 50);
	}

	private async void btnProductName_Clicked(object sender, EventArgs e)
	{
		DefaultView.GenericItemsCollection genericItemsCollection = new DefaultView.GenericItemsCollection(listPrdouctName, "Non indicare");

		genericItemsCollection.GetCollectionView.SelectionChanged += (source, args) =>
		{
			// The picked item's Name replaces the button text, which GetFormData later reads as
			// the product.
			GenericModel genericModel = args.CurrentSelection.First() as GenericModel;
			btnProductName.Text = genericModel.Name;
			Navigation.PopAsync();
		};

		await Navigation.PushAsync(genericItemsCollection);
	}
}
