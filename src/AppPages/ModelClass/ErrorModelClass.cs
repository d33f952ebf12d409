/*
 * Error log entry that is stored in SQLite and also mapped to Firestore, recording the message,
 * time, user, device and versions.
 */
using Google.Cloud.Firestore;
using SQLite;

namespace ZentaRa.AppPages.ModelClass;

[FirestoreData]

public class ErrorModelClass
{
    /// <summary>
    /// Id is assigned by SQLite on insert and is also written to Firestore as an ordinary field.
    /// </summary>
    [FirestoreProperty, AutoIncrement, PrimaryKey]
    public int Id { get; set; }

    [FirestoreProperty]
    public string Error { get; set; }

    [FirestoreProperty]
    public DateTime Date { get; set; }

    [FirestoreProperty]
    public string User { get; set; }

    [FirestoreProperty]
    public string Device { get; set; }

    [FirestoreProperty]
    public string AppVersion { get; set; }

    [FirestoreProperty]
    public string SoftwareVersion { get; set; }
}
