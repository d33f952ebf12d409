/*
 * Maps one forage sample document in Firestore. The SDK fills DocumentId from the document's own
 * ID and copies every other marked property to and from a field with the same name.
 * Sampler_Document and Contact_Document hold linked document keys as plain text, not as Firestore
 * reference values. A long run of bool flags records yes/no choices, and a flag stays false when a
 * stored document lacks its field.
 */
namespace ZentaRa.AppPages.ModelClass.FinalModel;

using Google.Cloud.Firestore;

[FirestoreData]
public class ForageMonitoringModel
{
    /// <summary>
    /// Set from the document's ID when read; it is not written back as a field.
    /// </summary>
    [FirestoreDocumentId]
    public string DocumentId { get; set; }

    [FirestoreProperty]
    public string Sampler_Document { get; set; }

    [FirestoreProperty]
    public string Contact_Document { get; set; }

    [FirestoreProperty]
    public string Reference { get; set; }

    /// <summary>
    /// The SDK stores DateTime as a Timestamp and rejects values whose Kind isn't Utc, which holds
    /// for all three dates here.
    /// </summary>
    [FirestoreProperty]
    public DateTime Samples_Date { get; set; }

    [FirestoreProperty]
    public string Product { get; set; }

    [FirestoreProperty]
    public string IbridVariety { get; set; }

    [FirestoreProperty]
    public string Sawing { get; set; }

    [FirestoreProperty]
    public string ConservationMethod { get; set; }

    [FirestoreProperty]
    public bool IfInoculant { get; set; }

    [FirestoreProperty]
    public string Additiv { get; set; }

    [FirestoreProperty]
    public bool IfIrrigated { get; set; }

    [FirestoreProperty]
    public bool IfPiralid { get; set; }

    [FirestoreProperty]
    public string FarmType { get; set; }

    [FirestoreProperty]
    public string Notes { get; set; }

    [FirestoreProperty]
    public bool IfNutri { get; set; }

    [FirestoreProperty]
    public bool IfDig { get; set; }

    [FirestoreProperty]
    public bool IfBiogas { get; set; }

    [FirestoreProperty]
    public bool IfSieving { get; set; }

    [FirestoreProperty]
    public bool IfMinerals { get; set; }

    [FirestoreProperty]
    public bool IfNitrates { get; set; }

    [FirestoreProperty]
    public bool IfAfla { get; set; }

    [FirestoreProperty]
    public bool IfFumo { get; set; }

    [FirestoreProperty]
    public bool IfDon { get; set; }

    [FirestoreProperty]
    public bool IfZeara { get; set; }

    [FirestoreProperty]
    public DateTime Sent_Date { get; set; }

    [FirestoreProperty]
    public DateTime LastModify { get; set; }
}
