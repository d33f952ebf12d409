/*
 * Local SQLite row for one organic waste sample: sampler and contact references, product name,
 * notes and three timestamps. Id is generated by SQLite on insert.
 */
using Google.Cloud.Firestore;
using SQLite;

namespace ZentaRa.AppPages.ModelClass.SamplesCollectionClass
{
    public class WasteOrganicDBClass
    {
        public string DocumentId { get; set; }
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Sampler_Code { get; set; }

        public string Sampler_Name { get; set; }
        public string Sampler_Document { get; set; }
        public string Contact_Document { get; set; }
        public string Contact_Code { get; set; }
        public string Contact_Name { get; set; }
        public string Reference { get; set; }
        public string Notes { get; set; }
        public string Product_Name { get; set; }
        public DateTime Samples_Date { get; set; }
        /// <summary>
        /// Stays DateTime.MinValue until assigned.
        /// </summary>
        public DateTime Sent_Date { get; set; }
        public DateTime LastModify { get; set; }
    }
}
