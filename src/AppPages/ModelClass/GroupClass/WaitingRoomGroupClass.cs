/*
 * Labelled list of WaitingRoomClass items, keyed by a Name that only the constructor sets.
 */
namespace ZentaRa.AppPages.ModelClass.GroupClass;

public class WaitingRoomGroupClass : List<WaitingRoomClass>
{
    public string Name { get; private set; }
    public WaitingRoomGroupClass(string name, List<WaitingRoomClass> waiting) : base(waiting)
    {
        Name = name;
    }
}
