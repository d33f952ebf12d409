/*
 * Soil sample record mapped to Firestore and SQLite, linking a sampler and a contact to a named
 * field, a reference, a sample date, coordinates and a sample type. DocumentId comes from the
 * Firestore document ID, while Id is assigned by SQLite and also written to Firestore.
 */
using Google.Cloud.Firestore;
using SQLite;

namespace ZentaRa.AppPages.ModelClass;

[FirestoreData]
public class SoilGeneralDBClass
{
    [FirestoreDocumentId] public string DocumentId { get; set; }

    [FirestoreProperty, PrimaryKey, AutoIncrement] public int Id { get; set; }

    [FirestoreProperty] public string Sampler_Document { get; set; }
    [FirestoreProperty] public string Sampler_Code { get; set; }
    [FirestoreProperty] public string Sampler_Name { get; set; }
    [FirestoreProperty] public string Contact_Document { get; set; }
    [FirestoreProperty] public string Contact_Code { get; set; }
    [FirestoreProperty] public string Contact_Name { get; set; }
    [FirestoreProperty] public string Field_Name { get; set; }
    [FirestoreProperty] public string Reference { get; set; }
    [FirestoreProperty] public DateTime Samples_Date { get; set; }
    /// <summary>
    /// Latitude and Longitude are stored as strings, so any numeric use has to parse them first.
    /// </summary>
    [FirestoreProperty] public string Latitude { get; set; }
    [FirestoreProperty] public string Longitude { get; set; }
    [FirestoreProperty] public string Samples_Type { get; set; }
}
