/*
 * Company account record stored as a Firestore document. The serializer reads and writes each
 * [FirestoreProperty] under its exact property name, so renaming a property leaves existing stored
 * values unread.
 */
using Google.Cloud.Firestore;

namespace ZentaRa.AppPages.ModelClass.FinalModel
{
    [FirestoreData]
    public class CompanyModel
    {
        /// <summary>
        /// Filled from the document reference on read and not written as a field.
        /// </summary>
        [FirestoreDocumentId]
        public string DocumentId { get; set; }
        [FirestoreProperty]
        public string Account_Code { get; set; }
        [FirestoreProperty]
        public string Contact_Code { get; set; }
        [FirestoreProperty]
        public string Account_Address { get; set; }
        [FirestoreProperty]
        public string Account_City { get; set; }
        [FirestoreProperty]
        public string Account_Province { get; set; }
        [FirestoreProperty]
        public string Contact_Name { get; set; }
        [FirestoreProperty]
        public string Sampler_Document { get; set; }

        [FirestoreProperty]
        public string Status { get; set; }

        /// <summary>
        /// Stored in Firestore as a timestamp; when writing, the serializer throws if Kind is not
        /// Utc.
        /// </summary>
        [FirestoreProperty]
        public DateTime Last_Modify { get; set; }
    }
}
