/*
 * List of forage samples labelled by DateYear. The base constructor copies the passed list and
 * throws if it is null.
 */
using ZentaRa.AppPages.ModelClass.SamplesCollectionClass;

namespace ZentaRa.AppPages.ModelClass.GroupClass;

public class ForageGroupClass : List<ForageMonitoringClass>
{
    public string DateYear { get; private set; }
    public ForageGroupClass(string dateYear, List<ForageMonitoringClass> forage) : base(forage)
    {
        DateYear = dateYear;
    }
}
