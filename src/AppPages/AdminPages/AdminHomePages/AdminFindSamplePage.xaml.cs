/*
 * Looks up a sample by its reference code and shows it in an embedded sample form, along with who
 * sampled it and whether it has been shipped or is still in the waiting room. The reference is
 * typed in, or scanned: btnCamera_Clicked obtains camera permission, pushes a camera page and
 * wires OnBarcodesDetected, which writes the scanned value into txtReference and closes that page.
 * btnSearchCompany_Clicked tests the connection and hides the result panels. It then asks
 * LoadingPopup which collection holds the reference, fetches the document and converts it per
 * collection. Finally it fills stkCenter and the labels and shows the panels again.
 */
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.DefaultClass.Adapter;
using ZentaRa.AppPages.DefaultClass.DBConn;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Views;
using ZXing.Net.Maui;

namespace ZentaRa.AppPages.AdminPages.AdminHomePages;

public partial class AdminFindSamplePage : ContentPage
{
	public AdminFindSamplePage()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Unsubscribes first so that repeated detections from the same scan fill the text and pop the
	/// camera page only once; the UI work is dispatched onto the page's dispatcher, and only the
	/// first detected result is used.
	/// </summary>
	private void OnBarcodesDetected(object sender, BarcodeDetectionEventArgs e)
	{
		((ZXing.Net.Maui.Controls.CameraBarcodeReaderView)sender).BarcodesDetected -= OnBarcodesDetected;
		this.Dispatcher.Dispatch(() =>
		{
			txtReference.Text = e.Results[0].Value;
			Navigation.PopAsync();
		});
	}

    private async void btnCamera_Clicked(object sender, EventArgs e)
    {
		PermissionStatus status = await Permissions.CheckStatusAsync<Permissions.Camera>();

		if (status != PermissionStatus.Granted)
		{
			// The rationale alert appears only on iOS and only when the platform reports that one
			// should be shown; every platform then goes on to the permission request.
			if (DeviceInfo.Platform == DevicePlatform.iOS)
			{
				if (Permissions.ShouldShowRationale<Permissions.Camera>())
				{
					await Shell.Current.DisplayAlert("Richesta di autorizzazione alla fotocamera", "Per scansionare il codice a barre, dobbiamo accedere alla fotocamera.", "OK");
				}
			}
			status = await Permissions.RequestAsync<Permissions.Camera>();
		}

		// When permission is still denied, only WinUI gets an explanation pointing to the Windows
		// privacy settings; on other platforms the tap ends silently.
		if (status == PermissionStatus.Granted)
		{
			Camera.CameraPage camera = new Camera.CameraPage();
			// The handler is attached before the page is pushed so no detection is missed; it
			// detaches itself on the first hit.
			camera.GetScannerView.BarcodesDetected += OnBarcodesDetected;
			await Navigation.PushAsync(camera);
		}
		else
		{
			if (DeviceInfo.Platform == DevicePlatform.WinUI)
			{
				await Shell.Current.DisplayAlert("Richesta di autorizzazione alla fotocamera", "Non abbiamo accesso alla fotocamera.Per continuare, accedi a Windows 11: Impostazioni > Privacy e sicurezza > Consenti alle app di accedere alla tua fotocamera E Consenti alle app desktop di accedere alla tua fotocamera.", "OK");
			}
		}
    }

	private async void btnSearchCompany_Clicked(object sender, EventArgs e)
	{
		try
		{
			// An empty or null reference makes the button do nothing at all.
			if (!string.IsNullOrEmpty(txtReference.Text))
			{
				// Upper-casing makes the lookup case-insensitive from the user's side, e.g. "ab12"
				// is searched as "AB12".
				string reference = txtReference.Text.ToUpper();
				DBConnection dbConnection = new DBConnection();
				if (await dbConnection.TestConnection())
				{
					ConnetionDBClass connetionDBClass = new ConnetionDBClass();

					// The result panels are hidden before the search, so a previous sample is not
					// shown while the popup runs; on the no-result and error paths they stay
					// hidden.
					frmSampler.IsVisible = false;

					stkBody.IsVisible = false;

					DevelopmentClass dev = new DevelopmentClass();
					dev.RegTask(200);

					stkStatus.IsVisible = false;

					// The popup's result is used as the name of the collection that holds the
					// reference. A second popup with the flag set to false is tried only when the
					// first returns null, and a null from both ends in the no-result alert.
					var c = await this.ShowPopupAsync(new LoadingPopup(connetionDBClass, reference, true));
					if (c == null)
					{
						c = await this.ShowPopupAsync(new LoadingPopup(connetionDBClass, reference, false));
					}
					string sampleExist = c != null ? c.ToString() : "";
					if (!string.IsNullOrEmpty(sampleExist))
					{
						// The document is fetched from the collection the popup reported; a null
						// result is treated as a processing error, not as "not found".
						var result = await connetionDBClass.GetValueDB(sampleExist, reference);
						if (result != null)
						{
							DBDefinition dbDefinition = new DBDefinition();

							// Only the first document is used. If the result holds none, First
							// throws and the outer catch logs it and shows the error alert.
							var qsnapshot = result.First();
							ModelClass.DevelopModel.CompleteCompanyModel? completeCompanyModel = null;

							DefaultClass.Develop.CompleteCompany completeCompanyClass = new DefaultClass.Develop.CompleteCompany();

							// Each sample type has two branches. The shipped collection goes
							// through an adapter to get the sampler's name and contact document,
							// then overrides the contact code and name with the company record.
							// The waiting-room collection converts the snapshot directly and shows
							// only the sampler code.
							if (sampleExist == dbDefinition.SoilCollection)
							{
								SoilAdapt soilAdapt = new SoilAdapt();
								// The snapshot is converted twice: to the final model so the
								// adapter can supply the sampler name and contact document, and to
								// the waiting-room class that the form page takes.
								ModelClass.FinalModel.SoilModel soilModel = qsnapshot.ConvertTo<ModelClass.FinalModel.SoilModel>();
								var sampleClass = await soilAdapt.GetSoilClassFromModel(soilModel);

								lblSampler.Text = string.Format("{0} ({1})", sampleClass.Sampler_Name, sampleClass.Sampler_Code);

								sampleClass.DocumentId = qsnapshot.Id;

								ModelClass.SamplesWaitingRoom.NormalSoilWRClass soilClass = qsnapshot.ConvertTo<ModelClass.SamplesWaitingRoom.NormalSoilWRClass>();

								// When no company is found, the contact code and name already in
								// the converted snapshot are left as they are.
								completeCompanyModel = await completeCompanyClass.GetCompanyFromDocumentID(sampleClass.Contact_Document);
								if (completeCompanyModel != null)
								{
									soilClass.Contact_Code = completeCompanyModel.Company_Code;
									soilClass.Contact_Name = completeCompanyModel.Company_Name;
								}

								Forms.FormsPages.NormailSoilFormPage normailSoilForm = new Forms.FormsPages.NormailSoilFormPage(soilClass, false);

								// Clearing before adding keeps exactly one form in the center area
								// across repeated searches.
								stkCenter.Children.Clear();
								stkCenter.Children.Add(normailSoilForm);

								lblStatus.Text = "Spedito";
							}
							else if (sampleExist == dbDefinition.WaitingSoilCollection)
							{
								// A waiting-room sample has no adapter step, so only the sampler
								// code is shown and no company lookup is made.
								ModelClass.SamplesWaitingRoom.NormalSoilWRClass soilClass = qsnapshot.ConvertTo<ModelClass.SamplesWaitingRoom.NormalSoilWRClass>();

								lblSampler.Text = soilClass.Sampler_Code;

								soilClass.DocumentId = qsnapshot.Id;

								Forms.FormsPages.NormailSoilFormPage normailSoilForm = new Forms.FormsPages.NormailSoilFormPage(soilClass, false);

								stkCenter.Children.Clear();
								stkCenter.Children.Add(normailSoilForm);

								lblStatus.Text = "Sala D'attesa";
							}
							else if (sampleExist == dbDefinition.TACCollection)
							{
								// Same shipped flow as soil, using the TAC adapter and form page.
								TACAdapter tacAdapter = new TACAdapter();
								ModelClass.FinalModel.TACModel tacModel = qsnapshot.ConvertTo<ModelClass.FinalModel.TACModel>();
								var sampleClass = await tacAdapter.GetTACClassFromModel(tacModel);

								lblSampler.Text = string.Format("{0} ({1})", sampleClass.Sampler_Name, sampleClass.Sampler_Code);

								sampleClass.DocumentId = qsnapshot.Id;

								ModelClass.SamplesWaitingRoom.TACWRClass tacClass = qsnapshot.ConvertTo<ModelClass.SamplesWaitingRoom.TACWRClass>();

								completeCompanyModel = await completeCompanyClass.GetCompanyFromDocumentID(sampleClass.Contact_Document);
								if (completeCompanyModel != null)
								{
									tacClass.Contact_Code = completeCompanyModel.Company_Code;
									tacClass.Contact_Name = completeCompanyModel.Company_Name;
								}

								Forms.FormsPages.TACFormPage tacForm = new Forms.FormsPages.TACFormPage(tacClass, false);

								stkCenter.Children.Clear();
								stkCenter.Children.Add(tacForm);

								lblStatus.Text = "Spedito";
							}
							else if (sampleExist == dbDefinition.WaitingTACCollection)
							{
								// Waiting-room TAC sample, handled like the waiting-room soil
								// branch.
								ModelClass.SamplesWaitingRoom.TACWRClass tacClass = qsnapshot.ConvertTo<ModelClass.SamplesWaitingRoom.TACWRClass>();
								tacClass.DocumentId = qsnapshot.Id;

								lblSampler.Text = tacClass.Sampler_Code;

								Forms.FormsPages.TACFormPage tacForm = new Forms.FormsPages.TACFormPage(tacClass, false);

								stkCenter.Children.Clear();
								stkCenter.Children.Add(tacForm);

								lblStatus.Text = "Sala D'attesa";
							}
							else if (sampleExist == dbDefinition.ForageMonitoringCollection)
							{
								// Same shipped flow for forage monitoring, with console output
								// recording whether the company lookup found a record.
								ForageMonitoringAdapter forageMonitoringAdapter = new ForageMonitoringAdapter();
								ModelClass.FinalModel.ForageMonitoringModel forageMonitoringModel = qsnapshot.ConvertTo<ModelClass.FinalModel.ForageMonitoringModel>();
								var sampleClass = await forageMonitoringAdapter.GetForageClassFromModel(forageMonitoringModel);

								sampleClass.DocumentId = qsnapshot.Id;

								lblSampler.Text = string.Format("{0} ({1})", sampleClass.Sampler_Name, sampleClass.Sampler_Code);

								ModelClass.SamplesWaitingRoom.ForageWRClass fgClass = qsnapshot.ConvertTo<ModelClass.SamplesWaitingRoom.ForageWRClass>();

								completeCompanyModel = await completeCompanyClass.GetCompanyFromDocumentID(sampleClass.Contact_Document);
								if (completeCompanyModel != null)
								{
									System.Console.WriteLine($"Contact_Code:{completeCompanyModel.Company_Code}; Company_Name:{completeCompanyModel.Company_Name};");
									fgClass.Contact_Code = completeCompanyModel.Company_Code;
									fgClass.Contact_Name = completeCompanyModel.Company_Name;
								} else
								{
									System.Console.WriteLine("completeCompanyModel is null");
								}

								Forms.FormsPages.MonitoringForagePage forageMonitoringForm = new Forms.FormsPages.MonitoringForagePage(fgClass, false);

								stkCenter.Children.Clear();
								stkCenter.Children.Add(forageMonitoringForm);

								lblStatus.Text = "Spedito";
							}
							else if (sampleExist == dbDefinition.WaitingForageMonitoringCollection)
							{
								// Waiting-room forage sample, converted directly with only the
								// sampler code shown.
								ModelClass.SamplesWaitingRoom.ForageWRClass foageClass = qsnapshot.ConvertTo<ModelClass.SamplesWaitingRoom.ForageWRClass>();
								foageClass.DocumentId = qsnapshot.Id;

								lblSampler.Text = foageClass.Sampler_Code;

								Forms.FormsPages.MonitoringForagePage forageMonitoringForm = new Forms.FormsPages.MonitoringForagePage(foageClass, false);

								stkCenter.Children.Clear();
								stkCenter.Children.Add(forageMonitoringForm);

								lblStatus.Text = "Sala D'attesa";
							}
							else if (sampleExist == dbDefinition.WasteOrganicCollection)
							{
								// Same shipped flow for organic waste via its adapter.
								WasteOrganicAdapter wasteOrganicAdapter = new WasteOrganicAdapter();
								ModelClass.FinalModel.WasteOrganicModel wasteOrganicModel = qsnapshot.ConvertTo<ModelClass.FinalModel.WasteOrganicModel>();
								var sampleClass = await wasteOrganicAdapter.GetWasteClassFromModel(wasteOrganicModel);
								sampleClass.DocumentId = qsnapshot.Id;

								lblSampler.Text = string.Format("{0} ({1})", sampleClass.Sampler_Name, sampleClass.Sampler_Code);

								ModelClass.SamplesWaitingRoom.WasteOrganicWRClass woClass = qsnapshot.ConvertTo<ModelClass.SamplesWaitingRoom.WasteOrganicWRClass>();

								completeCompanyModel = await completeCompanyClass.GetCompanyFromDocumentID(sampleClass.Contact_Document);
								if (completeCompanyModel != null)
								{
									woClass.Contact_Code = completeCompanyModel.Company_Code;
									woClass.Contact_Name = completeCompanyModel.Company_Name;
								}

								Forms.FormsPages.WasteOrganicPage wasteOrganicForm = new Forms.FormsPages.WasteOrganicPage(woClass, false);

								stkCenter.Children.Clear();
								stkCenter.Children.Add(wasteOrganicForm);

								lblStatus.Text = "Spedito";
							}
							else if (sampleExist == dbDefinition.WaitingWasteOrganicCollection)
							{
								// Waiting-room organic waste sample, converted directly.
								ModelClass.SamplesWaitingRoom.WasteOrganicWRClass woReClass = qsnapshot.ConvertTo<ModelClass.SamplesWaitingRoom.WasteOrganicWRClass>();
								woReClass.DocumentId = qsnapshot.Id;

								lblSampler.Text = woReClass.Sampler_Code;

								Forms.FormsPages.WasteOrganicPage wasteOrganicForm = new Forms.FormsPages.WasteOrganicPage(woReClass, false);

								stkCenter.Children.Clear();
								stkCenter.Children.Add(wasteOrganicForm);

								lblStatus.Text = "Sala D'attesa";
							}
							// The panels are shown again only after a document was fetched and
							// processed without an exception.
							frmSampler.IsVisible = true;
							stkBody.IsVisible = true;

							stkStatus.IsVisible = true;
						}
						else
						{
							// The message arrays supply the title, message and button text passed
							// to DisplayAlert.
							MessageBoxClass messageBoxClass = new MessageBoxClass();
							string[] msg = messageBoxClass.ErrorDuringProcess();
							await DisplayAlert(msg[0], msg[1], msg[2]);
						}
					}
					else
					{
						MessageBoxClass messageBoxClass = new MessageBoxClass();
						string[] msg = messageBoxClass.NoResult();
						await DisplayAlert(msg[0], msg[1], msg[2]);
					}

				}
				else
				{
					// A failed connection test only shows a short toast; the panels and the
					// previous form are left as they were.
					var toast = Toast.Make("Connessione non riuscita.", CommunityToolkit.Maui.Core.ToastDuration.Short, 14);
					var cancellationTokenSource = new CancellationTokenSource();
					await toast.Show(cancellationTokenSource.Token);
				}
			}
		}
		catch (Exception ex)
		{
			// Any exception in the lookup or conversion is written to the error store as its full
			// text, and then the user sees the same generic error alert used for a null fetch
			// result.
			ErrorClass error = new ErrorClass();
			error.PublicErrorInDB(ex.ToString());

			MessageBoxClass messageBoxClass = new MessageBoxClass();
			string[] msg = messageBoxClass.ErrorDuringProcess();
			await DisplayAlert(msg[0], msg[1], msg[2]);
		}
	}
}
