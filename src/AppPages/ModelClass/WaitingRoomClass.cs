/*
 * Local-only SQLite row with an auto-increment Id. It lists a sample by contact, sampler,
 * reference, name, Sample_Type, Id_Sample and status, and DocumentId is an ordinary text column.
 */
using SQLite;

namespace ZentaRa.AppPages.ModelClass;

public class WaitingRoomClass
{
    public string DocumentId { get; set; }

    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }
    public string Contact_Document { get; set; }
    public string Contact_Code { get; set; }
    public string Contact_Name { get; set; }
    public string Sampler_Document { get; set; }
    public string Sampler_Code { get; set; }
    public string Reference { get; set; }
    public string Name { get; set; }
    public string Sample_Type { get; set; }
    public string Id_Sample { get; set; }
    public DateTime LastModify { get; set; }
    public string Status { get; set; }
}
