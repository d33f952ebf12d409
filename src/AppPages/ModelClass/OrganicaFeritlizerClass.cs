/*
 * Fertilizer record mapped to Firestore and SQLite, with single-valued name, period, frequency and
 * quantity fields.
 */
using Google.Cloud.Firestore;
using SQLite;

namespace ZentaRa.AppPages.ModelClass;

[FirestoreData]
public class OrganicaFeritlizerClass
{
    [FirestoreDocumentId] public string DocumentId { get; set; }

    [FirestoreProperty, PrimaryKey, AutoIncrement] public int Id { get; set; }
    [FirestoreProperty] public string Fert_Name { get; set; }
    [FirestoreProperty] public string Fert_Period { get; set; }
    [FirestoreProperty] public string Frequency { get; set; }
    [FirestoreProperty] public string Quantity { get; set; }
    /// <summary>
    /// The three _List string arrays sit beside the single-valued fields of the same names;
    /// Firestore stores them as arrays.
    /// </summary>
    [FirestoreProperty] public string[] Fert_Name_List { get; set; }
    [FirestoreProperty] public string[] Fert_Period_List { get; set; }
    [FirestoreProperty] public string[] Frequency_List { get; set; }
}
