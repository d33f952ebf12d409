/*
 * Firestore-mapped record of one sampling form and its crop rows. Every property of
 * CommonFormModel is a string except ListCrop, so dates, coordinates, numbers and yes/no flags are
 * stored as text. Readers must parse them and handle empty or malformed values.
 */
using Google.Cloud.Firestore;

namespace ZentaRa.Model
{
    [FirestoreData]
    public class CommonFormModel
    {
        [FirestoreProperty]
        public string UID { get; set; }
        [FirestoreProperty]
        public string Company { get; set; }
        [FirestoreProperty]
        public string Reference { get; set; }
        [FirestoreProperty]
        public string Field_Name { get; set; }
        [FirestoreProperty]
        public string Type { get; set; }
        /// <summary>
        /// Stored as text, not a timestamp, so any ordering or year filter must parse it first.
        /// </summary>
        [FirestoreProperty]
        public string Samples_Date { get; set; }
        /// <summary>
        /// Latitude and Longitude are text as well; the format depends on whatever wrote them.
        /// </summary>
        [FirestoreProperty]
        public string Latitude { get; set; }
        [FirestoreProperty]
        public string Longitude { get; set; }
        /// <summary>
        /// The If-prefixed flags are strings, not booleans.
        /// </summary>
        [FirestoreProperty]
        public string IfLivestockFarm { get; set; }
        [FirestoreProperty]
        public string IfIrrigated { get; set; }
        [FirestoreProperty]
        public string Area { get; set; }
        [FirestoreProperty]
        public string Previous_Culture { get; set; }
        [FirestoreProperty]
        public string IfStalks { get; set; }
        [FirestoreProperty]
        public string HybridName { get; set; }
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
        public string IfFertDistribute { get; set; }
        [FirestoreProperty]
        public string IfMesoMicro { get; set; }
        [FirestoreProperty]
        public string IfXRF { get; set; }
        [FirestoreProperty]
        public string IfSalinit { get; set; }
        [FirestoreProperty]
        public string Note { get; set; }
        /// <summary>
        /// A nested array; each element maps through the FirestoreData class below.
        /// </summary>
        [FirestoreProperty]
        public List<Codici_Colture_Culturali> ListCrop { get; set; }
        [FirestoreProperty]
        public string IfEnable { get; set; }
        [FirestoreProperty]
        public string Button_1 { get; set; }
        [FirestoreProperty]
        public string Button_2 { get; set; }
        [FirestoreProperty]
        public string Id { get; set; }
    }

    /// <summary>
    /// One crop row of a form; every field is a string.
    /// </summary>
    [FirestoreData]
    public class Codici_Colture_Culturali
    {
        [FirestoreProperty]
        public string Coltura { get; set; }
        [FirestoreProperty]
        public string Codice { get; set; }
        [FirestoreProperty]
        public string Raygrass { get; set; }
        [FirestoreProperty]
        public string Varietà { get; set; }
        /// <summary>
        /// Area in hectares, kept as text.
        /// </summary>
        [FirestoreProperty]
        public string Superificie_Ha { get; set; }
        [FirestoreProperty]
        public string Area_Condotta { get; set; }
        [FirestoreProperty]
        public string Gestione_Agronomica { get; set; }
        [FirestoreProperty]
        public string Epoca_Raccolta { get; set; }
        [FirestoreProperty]
        public string Avvicendamento { get; set; }
        [FirestoreProperty]
        public string Note_Coltura { get; set; }
    }
}
