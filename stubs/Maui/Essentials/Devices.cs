// Stand-in for Microsoft.Maui.Devices DeviceInfo/DevicePlatform/DeviceIdiom and Devices.Sensors.Location (MAUI Essentials).
namespace Microsoft.Maui.Devices
{
    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;
        DevicePlatform(string name) => this.name = name;

        public static DevicePlatform Android { get; } = new("Android");
        public static DevicePlatform iOS { get; } = new("iOS");
        public static DevicePlatform WinUI { get; } = new("WinUI");

        public bool Equals(DevicePlatform other) => name == other.name;
        public override bool Equals(object obj) => obj is DevicePlatform p && Equals(p);
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public override string ToString() => name ?? "";
        public static bool operator ==(DevicePlatform a, DevicePlatform b) => a.Equals(b);
        public static bool operator !=(DevicePlatform a, DevicePlatform b) => !a.Equals(b);
    }

    public readonly struct DeviceIdiom : IEquatable<DeviceIdiom>
    {
        readonly string name;
        DeviceIdiom(string name) => this.name = name;

        public static DeviceIdiom Phone { get; } = new("Phone");
        public static DeviceIdiom Tablet { get; } = new("Tablet");

        public bool Equals(DeviceIdiom other) => name == other.name;
        public override bool Equals(object obj) => obj is DeviceIdiom d && Equals(d);
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public override string ToString() => name ?? "";
        public static bool operator ==(DeviceIdiom a, DeviceIdiom b) => a.Equals(b);
        public static bool operator !=(DeviceIdiom a, DeviceIdiom b) => !a.Equals(b);
    }

    public interface IDeviceInfo
    {
        DevicePlatform Platform { get; }
        DeviceIdiom Idiom { get; }
        string Model { get; }
        string VersionString { get; }
    }

    /// <summary>The stand-in device is an Android phone; model and OS version come from the machine it runs on.</summary>
    public static class DeviceInfo
    {
        public static IDeviceInfo Current { get; } = new DeviceInfoImplementation();
        public static DevicePlatform Platform => Current.Platform;
        public static DeviceIdiom Idiom => Current.Idiom;
        public static string Model => Current.Model;
        public static string VersionString => Current.VersionString;

        sealed class DeviceInfoImplementation : IDeviceInfo
        {
            /// <summary>
            /// Fixed value, so code that branches on iOS or WinUI never takes that branch here.
            /// </summary>
            public DevicePlatform Platform => DevicePlatform.Android;
            public DeviceIdiom Idiom => DeviceIdiom.Phone;
            public string Model => Environment.MachineName;
            public string VersionString => Environment.OSVersion.Version.ToString();
        }
    }
}

namespace Microsoft.Maui.Devices.Sensors
{
    public class Location
    {
        public Location() { }
        public Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public override string ToString() => $"Latitude: {Latitude}, Longitude: {Longitude}";
    }
}
