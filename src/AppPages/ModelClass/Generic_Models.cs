using SQLite;

namespace ZentaRa.AppPages.ModelClass;

/// <summary>
/// Plain Id-and-Name pair that carries no storage attributes of its own.
/// </summary>
public class GenericModel
{
    public int Id { get; set; }
    public string Name { get; set; }
}
