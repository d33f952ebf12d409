/*
 * Soil sample in the waiting room, mapped to both Firestore and SQLite. It has the sample fields
 * of SoilDBClass except Sampler_Name and Sent_Date, and adds IsInWaitingRoom, NumberInList,
 * ID_SamplePlusSampler, Status and PublishedInDB. Property names double as Firestore field names
 * and SQLite column names, so renaming one leaves existing stored values unread. Id is generated
 * on insert and is also sent to Firestore as a plain field.
 */
using Google.Cloud.Firestore;
using SQLite;

namespace ZentaRa.AppPages.ModelClass.SamplesWaitingRoom
{
    [FirestoreData]
    public class NormalSoilWRClass
    {
        /// <summary>
        /// Set from the Firestore document reference on read and left out when writing; in SQLite
        /// it is an ordinary text column.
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
        public string Field_Name { get; set; }
        [FirestoreProperty]
        public string Reference { get; set; }
        [FirestoreProperty]
        public DateTime Samples_Date { get; set; }
        [FirestoreProperty]
        public string Type { get; set; }
        [FirestoreProperty]
        public string Latitude { get; set; }
        [FirestoreProperty]
        public string Longitude { get; set; }
        [FirestoreProperty]
        public string Area { get; set; }

        [FirestoreProperty]
        public bool IfLivestockFarm { get; set; }

        [FirestoreProperty]
        public bool IfIrrigated { get; set; }

        [FirestoreProperty]
        public bool IfStalks { get; set; }

        [FirestoreProperty]
        public string PreviusCrop { get; set; }
        [FirestoreProperty]
        public string Ibrid { get; set; }
        [FirestoreProperty]
        public string YieldAverage { get; set; }
        [FirestoreProperty]
        public string Skeleton { get; set; }
        [FirestoreProperty]
        public string FertN { get; set; }
        [FirestoreProperty]
        public string FertP2O5 { get; set; }
        [FirestoreProperty]
        public string FertK2O { get; set; }

        [FirestoreProperty]
        public bool IfFertDistribute { get; set; }

        [FirestoreProperty]
        public string Fert_Name { get; set; }
        [FirestoreProperty]
        public string Fert_Period { get; set; }
        [FirestoreProperty]
        public string Fert_Frequency { get; set; }
        [FirestoreProperty]
        public string Fert_Quantity { get; set; }
        [FirestoreProperty]
        public string Note { get; set; }

        [FirestoreProperty]
        public bool IfMesoMicro { get; set; }

        [FirestoreProperty]
        public bool IfXRF { get; set; }

        [FirestoreProperty]
        public bool IfSalinit { get; set; }

        /// <summary>
        /// Waiting-room bookkeeping fields. A document missing any of them deserializes with the C#
        /// default: false, 0 or null.
        /// </summary>
        [FirestoreProperty]
        public bool IsInWaitingRoom { get; set; }

        [FirestoreProperty]
        public int NumberInList { get; set; }

        [FirestoreProperty]
        public string ID_SamplePlusSampler { get; set; }

        /// <summary>
        /// Must have Kind Utc when written to Firestore, or serialization throws; values read back
        /// from Firestore are UTC.
        /// </summary>
        [FirestoreProperty]
        public DateTime LastModify { get; set; }

        [FirestoreProperty]
        public string Status { get; set; }

        [FirestoreProperty]
        public bool PublishedInDB { get; set; }
    }
}
