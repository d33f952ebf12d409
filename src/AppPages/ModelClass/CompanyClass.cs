/*
 * Row for a local SQLite table holding account and contact codes, address, sampler identifiers, a
 * status, a last-modified time and a sharing flag.
 */
using Google.Cloud.Firestore;

namespace ZentaRa.AppPages.ModelClass;

public class CompanyClass
{
    public string DocumentId { get; set; }

    /// <summary>
    /// Only Id is a key: SQLite assigns it on insert, while DocumentId is just another text column.
    /// </summary>
    [SQLite.PrimaryKey, SQLite.AutoIncrement]
    public int Id { get; set; }
    public string Account_Code { get; set; }
    public string Contact_Code { get; set; }
    public string Account_Address { get; set; }
    public string Account_City { get; set; }
    public string Account_Province { get; set; }
    public string Contact_Name { get; set; }
    public string Sampler_Document { get; set; }
    public string Sampler_Code { get; set; }
    public string Sampler_Name { get; set; }
    public string Status { get; set; }
    public DateTime Last_Modify { get; set; }
    public bool Is_Shared { get; set; }
}
