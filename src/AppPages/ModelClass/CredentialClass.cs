/*
 * Credential record mapped both to Firestore and to a local SQLite table, carrying identity,
 * account type, login flags and the time the password last changed.
 */
using Google.Cloud.Firestore;
using SQLite;

namespace ZentaRa.AppPages.ModelClass;

[FirestoreData]
public class CredentialClass
{
    /// <summary>
    /// One string keys both stores, since the Firestore document ID is also the SQLite primary key,
    /// so two rows cannot share a DocumentId.
    /// </summary>
    [FirestoreDocumentId]
    [PrimaryKey]
    public string DocumentId { get; set; }

    [FirestoreProperty]
    public string Code { get; set; }

    [FirestoreProperty]
    public string User_DocumentId { get; set; }

    [FirestoreProperty]
    public string Image { get; set; }

    [FirestoreProperty]
    public string Account_Type { get; set; }

    [FirestoreProperty]
    public string Name { get; set; }

    [FirestoreProperty]
    public string Surname { get; set; }

    [FirestoreProperty]
    public string Email { get; set; }

    [FirestoreProperty]
    public string Password { get; set; }

    [FirestoreProperty]
    public bool IsLogin { get; set; }

    [FirestoreProperty]
    public bool IsAdminLogin { get; set; }

    /// <summary>
    /// Firestore converts DateTime to a Timestamp, which only accepts values whose Kind is Utc.
    /// </summary>
    [FirestoreProperty]
    public DateTime LastTimePasswordChanged { get; set; }
}
