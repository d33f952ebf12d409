/*
 * Code-behind for a soil-sample form view. It copies the on-screen fields and a crop list kept in
 * Preferences into a CommonFormModel, and keeps records in the Firestore collection
 * "SoilNormalData", filtered by the user code stored under "codice". A record's string field
 * IfEnable carries its state: "FALSE" for waiting, "TRUE" for chosen, and "MOVE" for ready to
 * rewrite. At construction the form is locked and WaitingEntry either opens a waiting-room view or
 * ticks ckbWaitingroom. UpdateOldEntries, CheckIfOldData and UploadOldData then move records
 * between these states, sharing the oldData collection.
 */
using ZentaRa.Custom_class;
using ZentaRa.Model;
using ZentaRa.AppPages.DefaultClass.DBConn;
using CommunityToolkit.Maui.Layouts;
using CommunityToolkit.Maui.Views;
using Google.Cloud.Firestore;
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using static System.Net.Mime.MediaTypeNames;
using static System.Runtime.InteropServices.JavaScript.JSType;

namespace ZentaRa.AppPages.Forms.FormsPages;

public partial class NormailSoilFormPage : ContentView
{
    #region attributi

    /// <summary>
    /// Raised by SetFormData once every field of _formData has been filled, so handlers can read
    /// FormData straight away.
    /// </summary>
    public event EventHandler DataCompiled;
    /// <summary>
    /// Reused crop buffer for UploadOldData. It is cleared for each record and then handed to that
    /// record's model as its ListCrop.
    /// </summary>
    List<Codici_Colture_Culturali> list = new List<Codici_Colture_Culturali>();
    /// <summary>
    /// Records gathered for re-upload. CheckIfOldData adds the "TRUE" record and UploadOldData adds
    /// the "MOVE" ones, and the collection is not emptied between those calls.
    /// </summary>
    ObservableCollection<CommonFormModel> oldData = new ObservableCollection<CommonFormModel>();

    CommonFormModel _formData = null;
    public CommonFormModel FormData
    {
        get { return _formData; }
        set
        {
            _formData = value;
        }
    }
    #endregion

    #region metodi

    /// <summary>
    /// Rebuilds _formData from the controls. Toggles become the strings "TRUE"/"FALSE", and a
    /// button still showing its placeholder caption ("Coltura", "Ibrido") is stored as an empty
    /// string. The method always returns true.
    /// </summary>
    public async Task<bool> SetFormData()
    {
        _formData = new CommonFormModel();
        _formData.UID = Preferences.Get("codice", "");
        _formData.Company = txtCompanyName.Text;
        _formData.Reference = txtReference.Text;
        _formData.Field_Name = txtFieldName.Text;
        _formData.Type = pckType.SelectedItem != null ? pckType.SelectedItem.ToString() : "";
        // Stores the date as year-month-day text, so sorting the strings in int_GetOldData gives
        // chronological order.
        _formData.Samples_Date = dtpSampleDate.Date.ToString("yyyy-MM-dd");
        _formData.Latitude = txtLatitude.Text;
        _formData.Longitude = txtLongitude.Text;
        _formData.IfLivestockFarm = ckbLivestockFarm.IsToggled ? "TRUE" : "FALSE";
        _formData.IfIrrigated = ckbIrrigated.IsToggled ? "TRUE" : "FALSE";
        _formData.Area = txtAreas.Text;
        _formData.Previous_Culture = btnPreviusCrop.Text == "Coltura" ? "" : btnPreviusCrop.Text;
        _formData.IfStalks = ckbStalks.IsToggled ? "TRUE" : "FALSE";
        _formData.HybridName = btnIbrid.Text == "Ibrido" ? "" : btnIbrid.Text;
        _formData.YieldAverage = txtYieldAverage.Text;
        _formData.Skeleton = pckSkeleton.SelectedItem != null ? pckSkeleton.SelectedItem.ToString() : "";
        _formData.FertN = txtN.Text;
        _formData.FertP2O5 = txtP2O5.Text;
        _formData.FertK2O = txtK2O.Text;
        _formData.IfFertDistribute = ckbFertDistribute.IsToggled ? "TRUE" : "FALSE";
        _formData.IfMesoMicro = ckbMesoMicro.IsToggled ? "TRUE" : "FALSE";
        _formData.IfXRF = ckbXRF.IsToggled ? "TRUE" : "FALSE";
        _formData.IfSalinit = ckbSalinit.IsToggled ? "TRUE" : "FALSE";
        // Building the crop list also resets the "lineNumber" preference to 0, so a second call
        // finds only index 0.
        _formData.ListCrop = (await CreateCollectionToAdd()).ToList();
        _formData.Note = lblNote.Text;
        _formData.IfEnable = ckbEnable.IsChecked ? "TRUE" : "FALSE";
        // Button_1 and Button_2 record whether the previous-crop and hybrid buttons were visible,
        // not what they contain.
        _formData.Button_1 = btnPreviusCrop.IsVisible ? "TRUE" : "FALSE";
        _formData.Button_2 = btnIbrid.IsVisible ? "TRUE" : "FALSE";

        DataCompiled?.Invoke(this, EventArgs.Empty);

        return true;
    }
    /// <summary>
    /// Reads one crop per index from 0 through "lineNumber" inclusive, using Preferences keys of
    /// the form name+index. For example, lineNumber 2 reads indices 0, 1 and 2. Entries with a
    /// blank title are skipped, and placeholder prompts are turned into empty strings.
    /// </summary>
    private async Task<ObservableCollection<Codici_Colture_Culturali>> CreateCollectionToAdd()
    {
        ObservableCollection<Codici_Colture_Culturali> listToPass = new ObservableCollection<Codici_Colture_Culturali>();
        var lineNumber = Preferences.Get("lineNumber", 0);
        for (int i = 0; i <= lineNumber; i++) 
        {
            // A blank title means the line was never filled, so none of its other keys are read.
            if (string.IsNullOrWhiteSpace(Preferences.Get("lineEntryTitle" + i, "")))
                continue;

            Codici_Colture_Culturali cropToAdd = new Codici_Colture_Culturali();
            if(Preferences.Get("lineEntryTitle" + i, "") != "Inserisci la coltura...")
                cropToAdd.Coltura = Preferences.Get("lineEntryTitle" + i, "");
            else cropToAdd.Coltura = "";

            if (Preferences.Get("lineEntryCode" + i, "") != "Inserisci codice valido *")
                cropToAdd.Codice = Preferences.Get("lineEntryCode" + i, "");
            else cropToAdd.Codice = "";

            // The ryegrass key starts with a capital "L", unlike the others. Any "€" sign is
            // stripped from the stored value.
            if (Preferences.Get("LineEntryRyeGrass" + i, "") != "Raygrass *")
                cropToAdd.Raygrass = Preferences.Get("LineEntryRyeGrass" + i, "").Replace("€", "");
            else cropToAdd.Raygrass = "";

            cropToAdd.Varietà = Preferences.Get("lineEntryVariety" + i, "");
            cropToAdd.Superificie_Ha = Preferences.Get("lineEntrySurface" + i, "");
            cropToAdd.Area_Condotta = Preferences.Get("lineEntryLeadArea" + i, "");
            cropToAdd.Gestione_Agronomica = Preferences.Get("lineEntryAgronomicManagement" + i, "");

            if(Preferences.Get("lineEntryHarvest_date" + i, "") != "")
                cropToAdd.Epoca_Raccolta = Preferences.Get("lineEntryHarvest_date" + i, "");
            else cropToAdd.Epoca_Raccolta = "";

            if (Preferences.Get("lineEntryCulture_rotation" + i, "") != "" )
                cropToAdd.Avvicendamento = Preferences.Get("lineEntryCulture_rotation" + i, "");
            else cropToAdd.Avvicendamento = "";

            cropToAdd.Note_Coltura = Preferences.Get("lineEntryCulture_rotationNote" + i, "");
            listToPass.Add(cropToAdd);
        }
        // Resets the line count after the read, so later reads start again from a single line.
        Preferences.Set("lineNumber", 0);
        return listToPass;
    }
    /// <summary>
    /// Fetches this user's records ordered by Samples_Date and keeps only the first record for each
    /// Reference. With that ordering, the record kept is the one whose date string sorts lowest.
    /// </summary>
    internal async Task<List<CommonFormModel>> int_GetOldData()
    {
        FirestoreDb _firestoreDb = FirestoreDb.Create(AppConstants.ProjectId);
        List<CommonFormModel> repositories = new List<CommonFormModel>();

        string uID = Preferences.Get("codice", "");

        Query forms = _firestoreDb.Collection("SoilNormalData");
        QuerySnapshot c = await forms.WhereEqualTo("UID", uID).OrderBy("Samples_Date").GetSnapshotAsync();

        foreach (var docum in c.Documents)
        {
            CommonFormModel formList = docum.ConvertTo<CommonFormModel>();
            // The deduplication is a linear Exists scan, so its cost grows with the square of the
            // number of records.
            if (!repositories.Exists(r => r.Reference == formList.Reference))
                repositories.Add(formList);
        }

        return repositories;
    }

    /// <summary>
    /// For each of this user's "FALSE" records, sets IfEnable to "TRUE" when its Id equals the
    /// "LatestWaitingEntry" preference and to "MOVE" otherwise. Every waiting record therefore
    /// leaves the "FALSE" state, and at most the matching one becomes "TRUE".
    /// </summary>
    public async Task<bool> UpdateOldEntries()
    {
        var val = Preferences.Get("LatestWaitingEntry", "");
        FirestoreDb _firestoreDb = FirestoreDb.Create(AppConstants.ProjectId);
        CollectionReference collection = _firestoreDb.Collection("SoilNormalData");

        QuerySnapshot snapshot = await collection.WhereEqualTo("UID", Preferences.Get("codice", "")).GetSnapshotAsync();

        foreach (DocumentSnapshot document in snapshot.Documents)
        {
            CommonFormModel formList = document.ConvertTo<CommonFormModel>();
            if (formList.IfEnable == "FALSE")
            {
                // Here the document is addressed by the record's Id field. Other methods address
                // documents by the Samples_Date+Reference key.
                DocumentReference docRef = _firestoreDb.Collection("SoilNormalData").Document(formList.Id);

                Dictionary<string, object> updates = new Dictionary<string, object>
                {
                    { "IfEnable", val == formList.Id ? "TRUE" : "MOVE" }
                };

                await docRef.UpdateAsync(updates);
            }
        }
        return true;
    }
    /// <summary>
    /// Returns true when the user has no records at all, or after handling the first "TRUE" record
    /// found. It returns false when records exist but none is "TRUE".
    /// </summary>
    public async Task<bool> CheckIfOldData()
    {
        FirestoreDb _firestoreDb = FirestoreDb.Create(AppConstants.ProjectId);
        CollectionReference collection = _firestoreDb.Collection("SoilNormalData");
        QuerySnapshot snapshot = await collection.WhereEqualTo("UID", Preferences.Get("codice", "")).GetSnapshotAsync();

        if (snapshot.Count > 0)
        {
            foreach (DocumentSnapshot document in snapshot.Documents)
            {
                CommonFormModel formList = document.ConvertTo<CommonFormModel>();
                if (formList.IfEnable == "TRUE")
                {
                    // Marks the form frame and queues the chosen record in oldData before its
                    // stored copy is switched to "MOVE".
                    frmGlobal.BackgroundColor = Colors.Transparent;
                    oldData.Add(formList);

                    string arrayID = formList.Id;
                    Query forms = _firestoreDb.Collection("SoilNormalData");
                    QuerySnapshot c = await forms.WhereEqualTo("Id", arrayID).GetSnapshotAsync();

                    foreach (var docum in c.Documents)
                    {
                        CommonFormModel Res = docum.ConvertTo<CommonFormModel>();
                        // Rebuilds the document key from Samples_Date followed by Reference, with
                        // each "/" turned into "-". For example, Reference "A/1" contributes
                        // "A-1". In Firestore a slash would otherwise split the key into a
                        // subcollection path.
                        DocumentReference docRef = _firestoreDb.Collection("SoilNormalData").Document((Res.Samples_Date + Res.Reference).Replace("/", "-"));

                        Dictionary<string, object> update = new Dictionary<string, object>
                        {
                            { "IfEnable", "MOVE" }
                        };

                        await docRef.UpdateAsync(update);
                    }
                    // Only the first "TRUE" record is processed, and the loop ends here.
                    return true;
                }
            }
            return false;
        }
        return true;
    }
    /// <summary>
    /// Adds every "MOVE" record to oldData, then writes each oldData entry back under its
    /// Samples_Date+Reference key as a full copy with IfEnable "FALSE". This returns the records to
    /// the waiting state.
    /// </summary>
    public async Task<bool> UploadOldData()
    {
        FirestoreDb _firestoreDb = FirestoreDb.Create(AppConstants.ProjectId);
        CollectionReference collection = _firestoreDb.Collection("SoilNormalData");
        QuerySnapshot snapshot = await collection.WhereEqualTo("UID", Preferences.Get("codice", "")).GetSnapshotAsync();

        foreach (DocumentSnapshot document in snapshot.Documents)
        {
            CommonFormModel formList = document.ConvertTo<CommonFormModel>();
            if (formList.IfEnable == "MOVE")
                oldData.Add(formList);
        }

        foreach (CommonFormModel formData in oldData)
        {
            // The buffer is shared across iterations. Each SetAsync is awaited before the next
            // Clear, so the current write serializes its own crops.
            list.Clear();
            foreach(var item in formData.ListCrop)
            {
                // Copies each crop field by field into the shared buffer, and the new model's
                // ListCrop is set to that buffer.
                list.Add(new Codici_Colture_Culturali
                {
                    Coltura = item.Coltura,
                    Codice = item.Codice,
                    Raygrass = item.Raygrass,
                    Varietà = item.Varietà,
                    Superificie_Ha = item.Superificie_Ha,
                    Area_Condotta = item.Area_Condotta,
                    Gestione_Agronomica = item.Gestione_Agronomica,
                    Epoca_Raccolta = item.Epoca_Raccolta,
                    Avvicendamento = item.Avvicendamento,
                    Note_Coltura = item.Note_Coltura
                });
            }

            var recipe = new CommonFormModel
            {
                UID = formData.UID,
                Company = formData.Company,
                Reference = formData.Reference,
                Field_Name = formData.Field_Name,
                Type = formData.Type,
                Samples_Date = formData.Samples_Date,
                Latitude = formData.Latitude,
                Longitude = formData.Longitude,
                IfLivestockFarm = formData.IfLivestockFarm,
                IfIrrigated = formData.IfIrrigated,
                Area = formData.Area,
                Previous_Culture = formData.Previous_Culture,
                IfStalks = formData.IfStalks,
                HybridName = formData.HybridName,
                YieldAverage = formData.YieldAverage,
                Skeleton = formData.Skeleton,
                FertN = formData.FertN,
                FertP2O5 = formData.FertP2O5,
                FertK2O = formData.FertK2O,
                IfFertDistribute = formData.IfFertDistribute,
                IfMesoMicro = formData.IfMesoMicro,
                IfXRF = formData.IfXRF,
                IfSalinit = formData.IfSalinit,
                ListCrop = list,
                Note = formData.Note,
                IfEnable = "FALSE",
                Button_1 = formData.Button_1,
                Button_2 = formData.Button_2
            };

            // SetAsync replaces the whole document at this key, so fields not on the new model are
            // dropped.
            DocumentReference document = _firestoreDb.Collection("SoilNormalData").Document((formData.Samples_Date + formData.Reference).Replace("/", "-"));

            // Removes crops without a name before writing. Because ListCrop is the shared buffer,
            // the buffer itself shrinks too.
            recipe.ListCrop.RemoveAll(x => string.IsNullOrWhiteSpace(x.Coltura));
            await document.SetAsync(recipe);
        }

        return true;
    }
    #endregion

    #region eventi

    /// <summary>
    /// Creates the view locked. The user code is shown, today's date is preset, the crop-line
    /// counter is reset, and the waiting-records check starts without being awaited.
    /// </summary>
    public NormailSoilFormPage()
    {
        InitializeComponent();
        // FormData is still null here, because _formData is only assigned by SetFormData.
        this.BindingContext = FormData;

        lblId.Text = Preferences.Get("codice", "");
        dtpSampleDate.Date = DateTime.Today;
        LineCropMethod(true);
        LockingInsertionForm(false);

        // WaitingEntry is async void. The constructor returns before the Firestore query finishes,
        // and failures are handled inside it.
        WaitingEntry();
    }
    /// <summary>
    /// With true, resets the "lineNumber" preference so crop lines start from index 0. With false,
    /// it does nothing.
    /// </summary>
    private void LineCropMethod(bool v)
    {
        if (v)
            Preferences.Set("lineNumber", 0);
    }
    /// <summary>
    /// Scanning only works while ckbEnable is checked. The modal camera page is pushed first, and
    /// then a handler is attached to its scanner.
    /// </summary>
    private async void btnCamera_Clicked(object sender, EventArgs e)
    {
        if(ckbEnable.IsChecked) 
        { 
            Camera.CameraPage control = new Camera.CameraPage();
            await App.Current.MainPage.Navigation.PushModalAsync(control);
            EventHandler<ZXing.Net.Maui.BarcodeDetectionEventArgs> detected = null;
            // The handler removes itself on the first detection, so only one barcode is used. It
            // passes the value of the first result.
            detected = (s, b) => { control.GetScannerView.BarcodesDetected -= detected; End_Command(s, b.Results[0].Value); };
            control.GetScannerView.BarcodesDetected += detected;
        }
    }
    /// <summary>
    /// Puts the scanned value in txtReference and closes the camera modal. The work is sent through
    /// the dispatcher so it runs on the UI thread. The pop is started but not awaited.
    /// </summary>
    private void End_Command(object sender, string e)
    {
        Dispatcher.Dispatch(() =>
        {
            frmCompanyName.BackgroundColor = Colors.Transparent;
            txtReference.Text = e; 
            App.Current.MainPage.Navigation.PopModalAsync(true); 
        });
    }
    #region LOCK_UNLOCK

    /// <summary>
    /// Sets IsEnabled on every input of the form to v. ckbEnable and ckbWaitingroom are not in the
    /// list, so they stay usable while the form is locked.
    /// </summary>
    private void LockingInsertionForm(bool v)
    {
        if(v)
        {
            btnSearchCompany.IsEnabled = true;
            txtCompanyName.IsEnabled = true;
            btnCamera.IsEnabled = true;
            txtReference.IsEnabled = true;
            txtFieldName.IsEnabled = true;
            pckType.IsEnabled = true;
            dtpSampleDate.IsEnabled = true;
            btnGetLocation.IsEnabled = true;
            txtLatitude.IsEnabled = true;
            txtLongitude.IsEnabled = true;
            ckbLivestockFarm.IsEnabled = true;
            ckbIrrigated.IsEnabled = true;
            txtAreas.IsEnabled = true;
            btnPreviusCrop.IsEnabled = true;
            ckbStalks.IsEnabled = true;
            btnIbrid.IsEnabled = true;
            txtYieldAverage.IsEnabled = true;
            pckSkeleton.IsEnabled = true;
            txtN.IsEnabled = true;
            txtP2O5.IsEnabled = true;
            txtK2O.IsEnabled = true;
            ckbFertDistribute.IsEnabled = true;
            collectionView.IsEnabled = true;
            lblNote.IsEnabled = true;
            ckbMesoMicro.IsEnabled = true;
            ckbXRF.IsEnabled = true;
            ckbSalinit.IsEnabled = true;
        }
        else
        {
            btnSearchCompany.IsEnabled = false;
            txtCompanyName.IsEnabled = false;
            btnCamera.IsEnabled = false;
            txtReference.IsEnabled = false;
            txtFieldName.IsEnabled = false;
            pckType.IsEnabled = false;
            dtpSampleDate.IsEnabled = false;
            btnGetLocation.IsEnabled = false;
            txtLatitude.IsEnabled = false;
            txtLongitude.IsEnabled = false;
            ckbLivestockFarm.IsEnabled = false;
            ckbIrrigated.IsEnabled = false;
            txtAreas.IsEnabled = false;
            btnPreviusCrop.IsEnabled = false;
            ckbStalks.IsEnabled = false;
            btnIbrid.IsEnabled = false;
            txtYieldAverage.IsEnabled = false;
            pckSkeleton.IsEnabled = false;
            txtN.IsEnabled = false;
            txtP2O5.IsEnabled = false;
            txtK2O.IsEnabled = false;
            ckbFertDistribute.IsEnabled = false;
            collectionView.IsEnabled = false;
            lblNote.IsEnabled = false;
            ckbMesoMicro.IsEnabled = false;
            ckbXRF.IsEnabled = false;
            ckbSalinit.IsEnabled = false;
        }
    }
    /// <summary>
    /// Loads the deduplicated records and keeps those still "FALSE". If any exist, it replaces the
    /// main page's "instFormContainer" content with a WaitingRoomCoil view that receives them along
    /// with the collection name. Otherwise it ticks ckbWaitingroom.
    /// </summary>
    private async void WaitingEntry()
    {
        try
        {
            List<CommonFormModel> form = new List<CommonFormModel>();
            form = await int_GetOldData();

            List<CommonFormModel> waitingForm = new List<CommonFormModel> ();
            waitingForm = form.Where(r => r.IfEnable == "FALSE").ToList();

            if (waitingForm.Count > 0)
            {
                WaitingRoomCoil waitingRoomCoil = new WaitingRoomCoil();
                // FindByName returns null when the main page has no "instFormContainer" element.
                // The resulting exception is caught below.
                App.Current.MainPage.FindByName<ContentView>("instFormContainer").Content = waitingRoomCoil;
                waitingRoomCoil.FormRecord(waitingForm, "SoilNormalData");
            }
            else
            {
                this.ckbWaitingroom.IsChecked = true;
            }
        }
        catch(Exception ex)
        {
            // Logs the full exception text, then shows an alert whose title, message and button
            // come from the three strings returned by ErrorDuringProcess.
            new DefaultClass.ErrorClass().PublicErrorInDB(ex.ToString());
            string[] values = new DefaultClass.MessageBoxClass().ErrorDuringProcess();
            await App.Current.MainPage.DisplayAlert(values[0], values[1], values[2]);
        }
    }
    #endregion
    #endregion
}
