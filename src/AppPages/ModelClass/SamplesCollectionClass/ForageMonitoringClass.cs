/*
 * Local SQLite row for one forage sample: sampler and contact references, product and growing
 * details, and If* flags for the analyses requested. No Firestore attributes are applied, so only
 * the SQLite mapping shapes this type.
 */
using Google.Cloud.Firestore;
using SQLite;

namespace ZentaRa.AppPages.ModelClass.SamplesCollectionClass;


public class ForageMonitoringClass
{
    public string DocumentId { get; set; }
    /// <summary>
    /// Left at 0 before Insert; SQLite assigns the key and writes it back here.
    /// </summary>
    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }
    public string Sampler_Document { get; set; }
    public string Sampler_Code { get; set; }
    public string Sampler_Name { get; set; }
    public string Contact_Document { get; set; }
    public string Contact_Code { get; set; }
    public string Contact_Name { get; set; }
    public string Reference { get; set; }
    public DateTime Samples_Date { get; set; }

    public string Product { get; set; }
    public string IbridVariety { get; set; }
    public string Sawing { get; set; }
    public string ConservationMethod { get; set; }

    public bool IfInoculant { get; set; }
    public string Additiv { get; set; }

    public bool IfIrrigated { get; set; }
    public bool IfPiralid { get; set; }
    public string FarmType { get; set; }
    public string Notes { get; set; }
    /// <summary>
    /// Analysis request flags, each stored as its own column and false until set.
    /// </summary>
    public bool IfNutri { get; set; }
    public bool IfDig { get; set; }
    public bool IfBiogas { get; set; }
    public bool IfSieving { get; set; }
    public bool IfMinerals { get; set; }
    public bool IfNitrates { get; set; }
    public bool IfAfla { get; set; }
    public bool IfFumo { get; set; }
    public bool IfDon { get; set; }
    public bool IfZeara { get; set; }

    /// <summary>
    /// Sent_Date and LastModify are separate values; neither is set by this type.
    /// </summary>
    public DateTime Sent_Date { get; set; }

    public DateTime LastModify { get; set; }
}
