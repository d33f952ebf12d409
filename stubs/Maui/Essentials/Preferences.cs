// Stand-in for Microsoft.Maui.Storage.Preferences (MAUI Essentials): key/value pairs kept in <data>/preferences.json.
using System.Globalization;
using System.Text.Json;

namespace Microsoft.Maui.Storage;

public static class Preferences
{
    static readonly object gate = new();
    static string loadedFrom;
    static Dictionary<string, string> values = new();

    static string FilePath => Path.Combine(StandIn.DataDirectory, "preferences.json");

    static Dictionary<string, string> Load()
    {
        var path = FilePath;
        // The file is read from disk only when the data directory path changes, so edits made to
        // preferences.json outside this class are not seen until then.
        if (path != loadedFrom)
        {
            values = File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new()
                : new();
            loadedFrom = path;
        }
        return values;
    }

    static string Read(string key) { lock (gate) return Load().TryGetValue(key, out var v) ? v : null; }

    static void Write(string key, string value)
    {
        lock (gate)
        {
            var map = Load();
            if (value == null) map.Remove(key); else map[key] = value;
            File.WriteAllText(loadedFrom, JsonSerializer.Serialize(map, new JsonSerializerOptions { WriteIndented = true }));
        }
    }

    static T Parse<T>(string key, T defaultValue, Func<string, T> parse)
    {
        var s = Read(key);
        if (s == null) return defaultValue;
        try { return parse(s); } catch (FormatException) { return defaultValue; } catch (OverflowException) { return defaultValue; }
    }

    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    public static bool ContainsKey(string key) => Read(key) != null;

    public static string Get(string key, string defaultValue) => Read(key) ?? defaultValue;
    public static bool Get(string key, bool defaultValue) => Parse(key, defaultValue, bool.Parse);
    public static int Get(string key, int defaultValue) => Parse(key, defaultValue, s => int.Parse(s, Inv));
    public static long Get(string key, long defaultValue) => Parse(key, defaultValue, s => long.Parse(s, Inv));
    public static double Get(string key, double defaultValue) => Parse(key, defaultValue, s => double.Parse(s, Inv));
    public static DateTime Get(string key, DateTime defaultValue) =>
        Parse(key, defaultValue, s => DateTime.Parse(s, Inv, DateTimeStyles.RoundtripKind));

    public static void Set(string key, string value) => Write(key, value);
    public static void Set(string key, bool value) => Write(key, value.ToString());
    public static void Set(string key, int value) => Write(key, value.ToString(Inv));
    public static void Set(string key, long value) => Write(key, value.ToString(Inv));
    public static void Set(string key, double value) => Write(key, value.ToString("R", Inv));
    public static void Set(string key, DateTime value) => Write(key, value.ToString("O", Inv));
}
