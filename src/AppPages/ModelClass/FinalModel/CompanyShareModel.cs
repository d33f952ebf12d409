/*
 * Firestore document shape pairing Sampler_Document with Sampler_Document_Share and DocumentId
 * with DocumentId_Share, plus a share date. Id is a plain int field here, with no local database
 * key.
 */
using Google.Cloud.Firestore;

namespace ZentaRa.AppPages.ModelClass.FinalModel
{
    [FirestoreData]
    public class CompanyShareModel
    {
        [FirestoreDocumentId]
        public string DocumentId { get; set; }
        [FirestoreProperty]
        public int Id { get; set; }
        [FirestoreProperty]
        public string Sampler_Document { get; set; }

        [FirestoreProperty]
        public string DocumentId_Share { get; set; }

        [FirestoreProperty]
        public string Sampler_Document_Share { get; set; }

        [FirestoreProperty]
        public DateTime Date_Share { get; set; }
    }
}
