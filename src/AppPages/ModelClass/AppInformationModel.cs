/*
 * Firestore-mapped record with a Version value and separate Android and iPhone minimum versions,
 * all doubles; DocumentId is filled from the Firestore document ID.
 */
using Google.Cloud.Firestore;

namespace ZentaRa.AppPages.ModelClass;

[FirestoreData]
public class AppInformationModel
{
    [FirestoreDocumentId]
    public string DocumentId { get; set; }

    [FirestoreProperty]
    public double AndroidMinVersion { get; set; }

    [FirestoreProperty]
    public double IPhoneMinVersion { get; set; }

    [FirestoreProperty]
    public double Version { get; set; }
}
