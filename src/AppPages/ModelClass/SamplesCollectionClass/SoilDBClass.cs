/*
 * Local SQLite row for one soil sample: who sampled it and for whom, field position, crop and
 * fertilisation history, and If* flags for extra analyses. Values such as Area, YieldAverage and
 * FertN are strings, so they are kept as entered and not converted or checked here.
 */
using Google.Cloud.Firestore;
using SQLite;

namespace ZentaRa.AppPages.ModelClass.SamplesCollectionClass
{
    public class SoilDBClass
    {
        public string DocumentId { get; set; }
        /// <summary>
        /// Generated by SQLite on Insert. DocumentId is an ordinary text column with no key role in
        /// the table.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Sampler_Code { get; set; }
        public string Sampler_Document { get; set; }
        public string Sampler_Name { get; set; }
        public string Contact_Document { get; set; }
        public string Contact_Code { get; set; }
        public string Contact_Name { get; set; }
        public string Field_Name { get; set; }
        public string Reference { get; set; }
        public DateTime Samples_Date { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// Latitude and Longitude are stored as text, so any parsing to numbers happens outside
        /// this type.
        /// </summary>
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string Area { get; set; }

        public bool IfLivestockFarm { get; set; }

        public bool IfIrrigated { get; set; }

        public bool IfStalks { get; set; }

        public string PreviusCrop { get; set; }
        public string Ibrid { get; set; }
        public string YieldAverage { get; set; }
        public string Skeleton { get; set; }
        public string FertN { get; set; }
        public string FertP2O5 { get; set; }
        public string FertK2O { get; set; }

        public bool IfFertDistribute { get; set; }

        /// <summary>
        /// The Fert_* details are independent of IfFertDistribute; nothing here clears them when
        /// the flag is false.
        /// </summary>
        public string Fert_Name { get; set; }
        public string Fert_Period { get; set; }
        public string Fert_Frequency { get; set; }
        public string Fert_Quantity { get; set; }
        public string Note { get; set; }

        public bool IfMesoMicro { get; set; }

        public bool IfXRF { get; set; }

        public bool IfSalinit { get; set; }

        /// <summary>
        /// DateTime.MinValue until assigned, since DateTime is a value type.
        /// </summary>
        public DateTime Sent_Date { get; set; }

        public DateTime LastModify { get; set; }
    }
}
