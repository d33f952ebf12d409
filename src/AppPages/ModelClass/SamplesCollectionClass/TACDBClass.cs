/*
 * Local SQLite row for one TAC sample, with sampler and contact references, field position,
 * residue and fertilisation flags, and previous and future crops. Id is the generated key, and no
 * Firestore attributes apply.
 */
using Google.Cloud.Firestore;
using SQLite;

namespace ZentaRa.AppPages.ModelClass.SamplesCollectionClass
{
    public class TACDBClass
    {
        public string DocumentId { get; set; }
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Sampler_Document { get; set; }
        public string Sampler_Code { get; set; }
        public string Sampler_Name { get; set; }
        public string Contact_Document { get; set; }
        public string Contact_Code { get; set; }
        public string Contact_Name { get; set; }
        public string Field_Name { get; set; }
        public string Reference { get; set; }

        public DateTime Samples_Date { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public bool If_Crop_Residues { get; set; }

        /// <summary>
        /// IfFertDistributePreviusYear and IfFertDistribute are separate columns; setting one does
        /// not affect the other.
        /// </summary>
        public bool IfFertDistributePreviusYear { get; set; }

        public bool IfFertDistribute { get; set; }

        public string Fert_Name { get; set; }
        public string Fert_Period { get; set; }
        public string Fert_Frequency { get; set; }
        public string Fert_Quantity { get; set; }
        public string Org_Fert_Landfill { get; set; }
        public bool IfNLock { get; set; }
        public string PreviusCrop { get; set; }
        public string FutureCrop { get; set; }
        /// <summary>
        /// Kept as text like the other quantities, so its format is whatever the input supplied.
        /// </summary>
        public string YieldExpected { get; set; }
        public string Note { get; set; }

        public DateTime Sent_Date { get; set; }

        public DateTime LastModify { get; set; }
    }
}
