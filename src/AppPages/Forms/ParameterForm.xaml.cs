/*
 * Creates, edits or marks deleted one entry of a parameter collection. The constructor string is
 * either a bare collection name, which opens the page for a new entry, or a Separetor-joined
 * record of collection, value, field names and document id, which opens it for editing. SetDatas
 * loads that string into the controls and into the fields documentID, collectionName and
 * parameterName. btnSave_Clicked then inserts a typed record when documentID is empty, or updates
 * the named fields with values rebuilt by GetValue. btnDelete_Clicked only changes the record's
 * status, and both handlers report the outcome before popping the page.
 */
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.ModelClass.GeneralModelClass;
using static ZentaRa.AppPages.DefaultClass.DBConn.DBOperation;
using ZentaRa.AppPages.DefaultClass.DBConn;
using SQLitePCL;

namespace ZentaRa.AppPages.Forms;

public partial class ParameterForm : ContentPage
{
    /// <summary>
    /// An empty documentID means new-entry mode. Only SetDatas fills it, and the save and delete
    /// handlers both branch on it.
    /// </summary>
    string documentID = string.Empty;
    private string collectionName = string.Empty;
    /// <summary>
    /// Field names joined by SeparetorTwo, read from the third part of the constructor string. They
    /// pair by index with the values GetValue builds when an update is saved.
    /// </summary>
    private string parameterName = string.Empty;
	public ParameterForm(string parameter)
	{
		InitializeComponent();
        // SetDatas writes to the named controls, so it has to run after InitializeComponent has
        // created them.
        SetDatas(parameter);
    }

    private void SetDatas(string parameter)
    {
        DefaultDefinitionClass DDC = new DefaultDefinitionClass();
        // In edit mode values[2] and values[3] are read without a length check, so the string must
        // have at least four Separetor parts.
        if (parameter.Contains(DDC.Separetor))
        {
            string[] values = parameter.Split(DDC.Separetor);
            collectionName = values[0];
            // A value that contains SeparetorTwo is a forage product record: name, code, then
            // flags for nutri, tox, minerals, dig, nitrates, biogas and sieving. Parts 2 to 6 are
            // read without a check, so at least seven parts are needed. Example: parts Hay, H1,
            // True, false, yes, TRUE, False turn on nutri and dig. Minerals stays off because
            // "yes" fails to parse, and biogas and sieving stay off because there are only seven
            // parts.
            if (values[1].Contains(DDC.SeparetorTwo))
            {
                string[] parValues = values[1].Split(DDC.SeparetorTwo);
                txtValue.Text = parValues[0];
                txtValueCode.Text = parValues[1];
                swcNutri.IsToggled = bool.TryParse(parValues[2], out bool result) ? result : false;
                swcTox.IsToggled = bool.TryParse(parValues[3], out bool res) ? res : false;
                swcMinerals.IsToggled = bool.TryParse(parValues[4], out bool resu) ? resu : false;
                swcDig.IsToggled = bool.TryParse(parValues[5], out bool resul) ? resul : false;
                swcNitrates.IsToggled = bool.TryParse(parValues[6], out bool result_) ? result_ : false;
                swcBiogas.IsToggled = parValues.Length > 7 && bool.TryParse(parValues[7], out bool resu_) ? resu_ : false;
                swcSieving.IsToggled = parValues.Length > 8 && bool.TryParse(parValues[8], out bool resul_) ? resul_ : false;
                // This flag also decides later which format GetValue returns.
                verticalStack.IsVisible = true;
            }
            else
                txtValue.Text = values[1];
            parameterName = values[2];
            documentID = values[3];
            btnDelete.IsVisible = true;

        }
        else
        {
            collectionName = parameter;
            // A new entry shows the code field and the switches only for the forage product
            // collection.
            verticalStack.IsVisible = parameter == new DBDefinition().ForageProductCollection;
        }
    }

    private async void btnSave_Clicked(object sender, EventArgs e)
    {
        MessageBoxClass MessageBox = new MessageBoxClass();
        if (!string.IsNullOrEmpty(txtValue.Text))
        {
            DBOperation dBOperation = new DBOperation();
            DBDefinition dBDefinition = new DBDefinition();
            bool success = false;

            // With no document id, a new record is inserted. Otherwise the existing one is
            // updated.
            if (string.IsNullOrEmpty(documentID))
            {
                string status = new DefaultDefinitionClass().Status_Active;
                // The collection name picks the model type. A name that matches no branch leaves
                // success false, so the error message is shown.
                if (collectionName == dBDefinition.ForageProductCollection)
                {
                    // Id is 0 and LastModify is today's date marked as UTC. SetDataToDB returns an
                    // id, and an empty id counts as failure.
                    ProductsForageClass pForageC = new ProductsForageClass { Product = txtValue.Text, ProductCode = txtValueCode.Text, Can_Nutri = swcNutri.IsToggled, Can_Tox = swcTox.IsToggled, Can_Biogas = swcBiogas.IsToggled, Can_DigNDF= swcDig.IsToggled, Can_Minerals = swcMinerals.IsToggled, Can_Nitrates = swcNitrates.IsToggled, Can_Sieving = swcSieving.IsToggled, LastModify= DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Utc), Id = 0, Status = status };
                    string id = await dBOperation.SetDataToDB(pForageC, collectionName);
                    success = !string.IsNullOrEmpty(id);
                }
                else if (collectionName == dBDefinition.ForageIbridVarietyCollection)
                {
                    ForageIbridVarietyClass FIVC = new ForageIbridVarietyClass { IbridVariety = txtValue.Text, Id = 0, LastModify = DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Utc), Status = status };
                    string id = await dBOperation.SetDataToDB(FIVC, collectionName);
                    success = !string.IsNullOrEmpty(id);
                }
                else if (collectionName == dBDefinition.ForageMicrobiologicalAdditiveCollection)
                {
                    ForageMicrobiologicalAdditiveClass FMAC = new ForageMicrobiologicalAdditiveClass { Additive = txtValue.Text, Id = 0, LastModify = DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Utc), Status = status };
                    string id = await dBOperation.SetDataToDB(FMAC, collectionName);
                    success = !string.IsNullOrEmpty(id);
                }
                else if (collectionName == dBDefinition.SoilCropCollection)
                {
                    CropClass CC = new CropClass { Crop = txtValue.Text, Id = 0, LastModify = DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Utc), Status = status };
                    string id = await dBOperation.SetDataToDB(CC, collectionName);
                    success = !string.IsNullOrEmpty(id);
                }
                else if (collectionName == dBDefinition.SoilIbridCollection)
                {
                    IbridClass IC = new IbridClass { Ibrid = txtValue.Text, Id = 0, LastModify = DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Utc), Status = status };
                    string id = await dBOperation.SetDataToDB(IC, collectionName);
                    success = !string.IsNullOrEmpty(id);
                }
                else if (collectionName == dBDefinition.SoilOrganicFertCollection)
                {
                    OrganicFertClass OFC = new OrganicFertClass { OrganicFert = txtValue.Text, Id = 0, LastModify = DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Utc), Status = status };
                    string id = await dBOperation.SetDataToDB(OFC, collectionName);
                    success = !string.IsNullOrEmpty(id);
                }
                else if (collectionName == dBDefinition.SoilOrganicFertFrequencyCollection)
                {
                    OrganicFertFrequencyClass OFC = new OrganicFertFrequencyClass { Frequency = txtValue.Text, Id = 0, LastModify = DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Utc), Status = status };
                    string id = await dBOperation.SetDataToDB(OFC, collectionName);
                    success = !string.IsNullOrEmpty(id);
                }
                else if (collectionName == dBDefinition.SoilOrganicFertPeriodCollection)
                {
                    OrganicFertPeriodClass OFC = new OrganicFertPeriodClass { Period = txtValue.Text, Id = 0, LastModify = DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Utc), Status = status };
                    string id = await dBOperation.SetDataToDB(OFC, collectionName);
                    success = !string.IsNullOrEmpty(id);
                }
            }
            else
            {
                // An update must be confirmed first. Cancelling returns without a message and
                // leaves the page open.
                string[] MessageBoxArray = MessageBox.ConfirmOperation();
                if (await DisplayAlert(MessageBoxArray[0], MessageBoxArray[1], MessageBoxArray[2], MessageBoxArray[3]))
                {
                    DefaultDefinitionClass DDC = new DefaultDefinitionClass();
                    string[] parArr = parameterName.Split(DDC.SeparetorTwo);
                    // GetValue yields values in the same order as the field names in
                    // parameterName, and the loop pairs them by index. valuesArr needs at least as
                    // many parts as parArr. Example: fields Product, ProductCode, Can_Nutri with
                    // values Hay, H1, True give Product "Hay", ProductCode "H1" and Can_Nutri
                    // true.
                    string[] valuesArr = GetValue(DDC).Split(DDC.SeparetorTwo);
                    // Every update also sets LastModify to today and Status to active.
                    // Dictionary.Add throws on duplicates, so field names must be unique and must
                    // differ from these two keys.
                    Dictionary<string, object> pairs = new Dictionary<string, object> { { dBDefinition.LastModify, DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Utc) }, { dBDefinition.Status, DDC.Status_Active } };
                    for (int i = 0; i < parArr.Length; i++)
                    {
                        // Fields whose names start with "Can_" are stored as booleans, and
                        // bool.Parse throws if the value is not True or False. All other fields
                        // are stored as strings.
                        pairs.Add(parArr[i], parArr[i].StartsWith("Can_") ? bool.Parse(valuesArr[i]) : valuesArr[i]);
                    }

                    success = await dBOperation.UpdateParameterInDB(collectionName, documentID, pairs);
                }
                else
                    return;
            }
            if (success)
            {
                string[] MessageBoxArray = MessageBox.SuccessProcess();
                await DisplayAlert(MessageBoxArray[0], MessageBoxArray[1], MessageBoxArray[2]);
            }
            else
            {
                string[] MessageBoxArray = MessageBox.ErrorDuringProcess();
                await DisplayAlert(MessageBoxArray[0], MessageBoxArray[1], MessageBoxArray[2]);
            }
            // The page closes after either the success or the error message.
            await Navigation.PopAsync();
        }
        else
        {
            // An empty value shows a message built from the field's placeholder, and the page
            // stays open.
            string[] MessageBoxArray = MessageBox.CompleteAllSteps(txtValue.Placeholder);
            await DisplayAlert(MessageBoxArray[0], MessageBoxArray[1], MessageBoxArray[2]);
        }
    }

    private string GetValue(DefaultDefinitionClass DDC)
    {
        // Parts are joined in the same order SetDatas reads them, so a loaded forage record saves
        // back with its fields in their places.
        if (verticalStack.IsVisible)
            return txtValue.Text + DDC.SeparetorTwo + txtValueCode.Text + DDC.SeparetorTwo + swcNutri.IsToggled.ToString() + DDC.SeparetorTwo + swcTox.IsToggled.ToString()
                + DDC.SeparetorTwo + swcMinerals.IsToggled.ToString() + DDC.SeparetorTwo + swcDig.IsToggled.ToString() + DDC.SeparetorTwo + swcNitrates.IsToggled.ToString() + DDC.SeparetorTwo + swcBiogas.IsToggled.ToString()+ DDC.SeparetorTwo + swcSieving.IsToggled.ToString();
        else
            return txtValue.Text;
    }

    /// <summary>
    /// Deleting is a status change to Status_Delete, not a removal. The button is shown only in
    /// edit mode, and without a document id a confirmed delete does nothing.
    /// </summary>
    private async void btnDelete_Clicked(object sender, EventArgs e)
    {
        MessageBoxClass MessageBox = new MessageBoxClass();
        string[] MessageBoxArray = MessageBox.ConfirmCanc();
        if (await DisplayAlert(MessageBoxArray[0], MessageBoxArray[1], MessageBoxArray[2], MessageBoxArray[3]))
        {
            if (!string.IsNullOrEmpty(documentID))
            {
                DefaultDefinitionClass DDC = new DefaultDefinitionClass();
                DBOperation dBOperation = new DBOperation();
                DBDefinition dBDefinition = new DBDefinition();
                if (await dBOperation.UpdateParameterInDB(collectionName, documentID, new Dictionary<string, object> { { dBDefinition.Status, DDC.Status_Delete } }))
                {
                    string[] MessageBoxArray_ = MessageBox.SuccessProcess();
                    await DisplayAlert(MessageBoxArray_[0], MessageBoxArray_[1], MessageBoxArray_[2]);
                }
                else
                {
                    string[] MessageBoxArray_ = MessageBox.ErrorDuringProcess();
                    await DisplayAlert(MessageBoxArray_[0], MessageBoxArray_[1], MessageBoxArray_[2]);
                }

                // The page closes only when a status update was attempted, whatever its result.
                await Navigation.PopAsync();
            }
        }
    }
}
