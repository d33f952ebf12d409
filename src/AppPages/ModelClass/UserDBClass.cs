using Google.Cloud.Firestore;
using SQLite;

namespace ZentaRa.AppPages.ModelClass;

/// <summary>
/// User record whose Firestore document ID also serves as the SQLite primary key; User_Can_Load and
/// Devices are plain strings.
/// </summary>
[FirestoreData]
public class UserDBClass
{
    [FirestoreDocumentId, PrimaryKey] public string DocumentId { get; set; }

    [FirestoreProperty] public string User_Document { get; set; }
    [FirestoreProperty] public string User_Can_Load { get; set; }
    [FirestoreProperty] public string Devices { get; set; }
}
