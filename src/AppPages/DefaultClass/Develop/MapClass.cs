using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Maps;
using Map = Microsoft.Maui.Controls.Maps.Map;

namespace ZentaRa.AppPages.DefaultClass.Develop
{
    public class MapClass
    {
        /// <summary>
        /// Fits the map to the box holding all points. Both arrays must be non-empty, or Min() and
        /// Max() throw. Index i of lats pairs with index i of longs.
        /// </summary>
        public void SetMapZoom(double[] lats, double[] longs, Map map)
        {
            // Both branches give max − min. For example, lats 44.0 and 46.0 give a span of 2.0 and
            // a centre latitude of 45.0.
            double latApplied = (lats.Min() < 0) ? lats.Max() + Math.Abs(lats.Min()) : lats.Max() - lats.Min();   //latitudine più grande meno latitudine più piccola per ottenere il primo lato del rettangolo dove devono esserci tutti i punti
            double longApplied = (longs.Min() < 0) ? longs.Max() + Math.Abs(longs.Min()) : longs.Max() - longs.Min();   //longitudine più grande meno longitudine più piccola per ottenere il secondo lato del rettangolo dove devono esserci tutti i punti
            double zoomValue = 80;

            // The larger span sets the radius. A 2-degree span × 80 gives a radius of 160 km.
            double distanceSize = (latApplied >= longApplied) ? latApplied * zoomValue : longApplied * zoomValue;   //prendo il lato più grande dove dovranno rientrare tutti i punti e ne moltiplico la lunghezza per 80 altrimenti non entrano tutti
            // The centre is the midpoint of the box: the minimum plus half the span on each axis.
            map.MoveToRegion(MapSpan.FromCenterAndRadius(new Location(lats.Min() + latApplied / 2, longs.Min() + longApplied / 2), Distance.FromKilometers(distanceSize)));
        }
    }
}
