/*
 * SQLite row that pairs one sampler's document, code and name with a second set suffixed _Share,
 * plus the share date; Id auto-increments as primary key.
 */
namespace ZentaRa.AppPages.ModelClass;

public class CompanyShareClass
{
    public string DocumentId { get; set; }

    [SQLite.PrimaryKey, SQLite.AutoIncrement]
    public int Id { get; set; }
    public string Sampler_Document { get; set; }
    public string Sampler_Code { get; set; }
    public string Sampler_Name { get; set; }
    public string DocumentId_Share { get; set; }
    public string Sampler_Document_Share { get; set; }
    public string Sampler_Code_Share { get; set; }
    public string Sampler_Name_Share { get; set; }
    public DateTime Date_Share { get; set; }
}
