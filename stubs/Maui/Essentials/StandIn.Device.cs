// Stand-in for the phone itself: the device state that MAUI Essentials would read from Android (stub-only).
namespace Microsoft.Maui;

public static partial class StandIn
{
    /// <summary>The app's data folder, as on Android the same one that LocalApplicationData names (where the app keeps
    /// its SQLite file): $XDG_DATA_HOME, else ~/.local/share. Created on demand.</summary>
    public static string DataDirectory =>
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);

    /// <summary>When true, Connectivity reports NetworkAccess.None.</summary>
    public static bool Offline;

    /// <summary>The file FilePicker and MediaPicker return (null = the user cancelled).</summary>
    public static string PickedFile;

    /// <summary>Everything Launcher, Share, AppInfo.ShowSettingsUI and the MediaPicker camera were asked to open or share.</summary>
    public static List<string> Opened = new();

    /// <summary>The assembly of the app registered with UseMauiApp (for AppInfo).</summary>
    internal static System.Reflection.Assembly AppAssembly;

    internal static void Open(string tag, string what)
    {
        lock (Opened) Opened.Add(what);
        Console.WriteLine($"[{tag}] {what}");
    }
}
