/*
 * Ibrid lookup entry with the same shape as the other lookup classes: a generated Id, one text
 * value, Status and LastModify.
 */
using Google.Cloud.Firestore;
using SQLite;

namespace ZentaRa.AppPages.ModelClass.GeneralModelClass
{
    [FirestoreData]
    public class IbridClass
    {
        /// <summary>
        /// Set from the document path when reading and left out when writing.
        /// </summary>
        [FirestoreDocumentId]
        public string DocumentId { get; set; }
        [FirestoreProperty]
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        [FirestoreProperty]
        public string Ibrid { get; set; }
        [FirestoreProperty]
        public string Status { get; set; }
        [FirestoreProperty]
        public DateTime LastModify { get; set; }
    }
}
