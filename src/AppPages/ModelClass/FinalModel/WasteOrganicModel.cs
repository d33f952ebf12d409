/*
 * Maps a short Firestore sample document: linked sampler and contact keys and a reference as
 * strings, a product name, notes, and three dates that must be Utc-kind when written. DocumentId
 * is taken from the document's own ID.
 */
namespace ZentaRa.AppPages.ModelClass.FinalModel;

using Google.Cloud.Firestore;

[FirestoreData]
public class WasteOrganicModel
{
    [FirestoreDocumentId]
    public string DocumentId { get; set; }

    [FirestoreProperty]
    public string Sampler_Document { get; set; }

    [FirestoreProperty]
    public string Contact_Document { get; set; }

    [FirestoreProperty]
    public string Reference { get; set; }

    [FirestoreProperty]
    public string Notes { get; set; }

    [FirestoreProperty]
    public string Product_Name { get; set; }

    [FirestoreProperty]
    public DateTime Samples_Date { get; set; }

    [FirestoreProperty]
    public DateTime Sent_Date { get; set; }

    [FirestoreProperty]
    public DateTime LastModify { get; set; }
}
