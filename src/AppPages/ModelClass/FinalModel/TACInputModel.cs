/*
 * Maps one Firestore document through TACModel, a class whose name differs from the file's, with
 * each marked property stored as a field of the same name. It repeats the sampler, contact,
 * location and Fert_* fields of the soil model as strings and adds its own flags, such as
 * If_Crop_Residues and IfNLock.
 */
namespace ZentaRa.AppPages.ModelClass.FinalModel;

using Google.Cloud.Firestore;

[FirestoreData]
public class TACModel
{
    /// <summary>
    /// Read from the document ID and not stored as a field.
    /// </summary>
    [FirestoreDocumentId]
    public string DocumentId { get; set; }

    [FirestoreProperty]
    public string Sampler_Document { get; set; }

    [FirestoreProperty]
    public string Contact_Document { get; set; }

    [FirestoreProperty]
    public string Field_Name { get; set; }

    [FirestoreProperty]
    public string Reference { get; set; }

    /// <summary>
    /// Stored as a Timestamp, so the SDK needs Utc-kind DateTime values when writing this date and
    /// the other two.
    /// </summary>
    [FirestoreProperty]
    public DateTime Samples_Date { get; set; }

    [FirestoreProperty]
    public string Latitude { get; set; }

    [FirestoreProperty]
    public string Longitude { get; set; }


    /// <summary>
    /// Unlike the other If* flags, this name keeps an underscore, and it must match the stored key
    /// exactly.
    /// </summary>
    [FirestoreProperty]
    public bool If_Crop_Residues { get; set; }


    [FirestoreProperty]
    public bool IfFertDistributePreviusYear { get; set; }

    [FirestoreProperty]
    public bool IfFertDistribute { get; set; }

    [FirestoreProperty]
    public string Fert_Name { get; set; }

    [FirestoreProperty]
    public string Fert_Period { get; set; }

    [FirestoreProperty]
    public string Fert_Frequency { get; set; }

    [FirestoreProperty]
    public string Fert_Quantity { get; set; }

    [FirestoreProperty]
    public string Org_Fert_Landfill { get; set; }

    [FirestoreProperty]
    public bool IfNLock { get; set; }

    [FirestoreProperty]
    public string PreviusCrop { get; set; }

    [FirestoreProperty]
    public string FutureCrop { get; set; }

    [FirestoreProperty]
    public string YieldExpected { get; set; }

    [FirestoreProperty]
    public string Note { get; set; }

    [FirestoreProperty]
    public DateTime Sent_Date { get; set; }

    [FirestoreProperty]
    public DateTime LastModify { get; set; }
}
