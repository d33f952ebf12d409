/*
 * Forage product catalogue entry stored in both Firestore and SQLite. It holds a name and a code,
 * Status, LastModify and seven independent Can_* booleans named after analyses.
 */
using Google.Cloud.Firestore;
using SQLite;

namespace ZentaRa.AppPages.ModelClass.GeneralModelClass
{
    [FirestoreData]
    public class ProductsForageClass
    {
        [FirestoreDocumentId]
        public string DocumentId { get; set; }
        [FirestoreProperty]
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        [FirestoreProperty]
        public string Product { get; set; }
        [FirestoreProperty]
        public string ProductCode { get; set; }
        /// <summary>
        /// Each Can_* flag is its own field and column. A flag missing from a Firestore document
        /// reads as false.
        /// </summary>
        [FirestoreProperty]
        public bool Can_Tox { get; set; }
        [FirestoreProperty]
        public bool Can_Sieving { get; set; }
        [FirestoreProperty]
        public bool Can_Nutri { get; set; }
        [FirestoreProperty]
        public bool Can_Nitrates { get; set; }
        [FirestoreProperty]
        public bool Can_Minerals { get; set; }
        [FirestoreProperty]
        public bool Can_DigNDF { get; set; }
        [FirestoreProperty]
        public bool Can_Biogas { get; set; }

        [FirestoreProperty]
        public string Status { get; set; }

        /// <summary>
        /// Must have Kind Utc when written to Firestore.
        /// </summary>
        [FirestoreProperty]
        public DateTime LastModify { get; set; }
    }
}
