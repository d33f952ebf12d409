using SQLite;

namespace ZentaRa.AppPages.ModelClass;

/// <summary>
/// SQLite row recording a double Loading_Value with its date, keyed by an auto-increment Id.
/// </summary>
public class LoadingModel
{
    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }
    public double Loading_Value { get; set; }
    public DateTime Loading_Date { get; set; }
}
