/*
 * Organic waste sample in the waiting room, mapped to Firestore and SQLite alike. Compared with
 * WasteOrganicDBClass, it drops Sampler_Name and Sent_Date and adds the list position, Status and
 * a published flag.
 */
using Google.Cloud.Firestore;
using SQLite;

namespace ZentaRa.AppPages.ModelClass.SamplesWaitingRoom
{
    [FirestoreData]
    public class WasteOrganicWRClass
    {
        /// <summary>
        /// Not written back as a field; Firestore supplies it from the document path when reading.
        /// </summary>
        [FirestoreDocumentId]
        public string DocumentId { get; set; }
        [FirestoreProperty]
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        [FirestoreProperty]
        public string Sampler_Code { get; set; }
        [FirestoreProperty]
        public string Sampler_Document { get; set; }
        [FirestoreProperty]
        public string Contact_Document { get; set; }
        [FirestoreProperty]
        public string Contact_Code { get; set; }
        [FirestoreProperty]
        public string Contact_Name { get; set; }
        [FirestoreProperty]
        public string Reference { get; set; }
        [FirestoreProperty]
        public string Notes { get; set; }
        [FirestoreProperty]
        public string Product_Name { get; set; }
        [FirestoreProperty]
        public DateTime Samples_Date { get; set; }

        [FirestoreProperty]
        public bool IsInWaitingRoom { get; set; }

        /// <summary>
        /// Plain int with no uniqueness or range rule enforced here; it is 0 when the document
        /// lacks it.
        /// </summary>
        [FirestoreProperty]
        public int NumberInList { get; set; }

        [FirestoreProperty]
        public string ID_SamplePlusSampler { get; set; }

        [FirestoreProperty]
        public DateTime LastModify { get; set; }

        [FirestoreProperty]
        public string Status { get; set; }

        [FirestoreProperty]
        public bool PublishedInDB { get; set; }
    }
}
