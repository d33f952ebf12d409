// Stand-in for Microsoft.Maui.Controls.Maps (Map, Pin) and Microsoft.Maui.Maps (MapType, MapSpan, Distance).
using System.Collections.ObjectModel;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Maps;

namespace Microsoft.Maui.Maps
{
    public enum MapType { Street, Satellite, Hybrid }

    public readonly struct Distance
    {
        const double EarthRadiusKm = 6371;
        public Distance(double meters) => Meters = meters;

        public double Meters { get; }
        public double Kilometers => Meters / 1000;

        public static Distance FromMeters(double meters) => new(meters);
        public static Distance FromKilometers(double kilometers) => new(kilometers * 1000);

        internal double Degrees => Kilometers / EarthRadiusKm * 180 / Math.PI;
    }

    public sealed class MapSpan
    {
        public MapSpan(Location center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = Math.Min(latitudeDegrees, 90);
            LongitudeDegrees = Math.Min(longitudeDegrees, 180);
        }

        public Location Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }

        public static MapSpan FromCenterAndRadius(Location center, Distance radius) =>
            new(center, 2 * radius.Degrees, 2 * radius.Degrees / Math.Max(Math.Cos(center.Latitude * Math.PI / 180), 1e-6));
    }
}

namespace Microsoft.Maui.Controls.Maps
{
    public enum PinType { Generic, Place, SavedPin, SearchResult }

    public class Pin : Element
    {
        public string Label { get; set; }
        public string Address { get; set; }
        public PinType Type { get; set; }
        public Location Location { get; set; }
    }

    /// <summary>A map view that keeps its pins and the region it was last moved to.</summary>
    public class Map : View
    {
        public MapType MapType { get; set; }
        public bool IsTrafficEnabled { get; set; }
        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();
        public MapSpan VisibleRegion { get; private set; }

        /// <summary>
        /// Sets VisibleRegion at once, while on a device it follows the rendered map.
        /// </summary>
        public void MoveToRegion(MapSpan mapSpan) => VisibleRegion = mapSpan ?? throw new ArgumentNullException(nameof(mapSpan));
    }
}
