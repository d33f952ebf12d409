/*
 * Same labelled-list shape for SoilGeneralDBClass items, with DateYear fixed at construction.
 */
namespace ZentaRa.AppPages.ModelClass.GroupClass
{
    public class SoilGroupClass : List<SoilGeneralDBClass>
    {
        public string DateYear { get; private set; }
        public SoilGroupClass(string dateYear, List<SoilGeneralDBClass> soil) : base(soil)
        {
            DateYear = dateYear;
        }
    }
}
