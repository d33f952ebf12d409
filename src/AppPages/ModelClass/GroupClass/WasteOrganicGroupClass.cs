/*
 * Groups WasteOrganicDBClass records under a DateYear label. The group is a copy of the passed
 * list, so adding to it does not change the source list.
 */
using ZentaRa.AppPages.ModelClass.SamplesCollectionClass;

namespace ZentaRa.AppPages.ModelClass.GroupClass
{
    public class WasteOrganicGroupClass : List<WasteOrganicDBClass>
    {
        public string DateYear { get; private set; }
        public WasteOrganicGroupClass(string dateYear, List<WasteOrganicDBClass> wasteOrg) : base(wasteOrg)
        {
            DateYear = dateYear;
        }
    }
}
