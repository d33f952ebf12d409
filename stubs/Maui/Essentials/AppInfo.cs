// Stand-in for Microsoft.Maui.ApplicationModel AppInfo, AppTheme and Launcher (MAUI Essentials).
using System.Reflection;

namespace Microsoft.Maui.ApplicationModel;

public enum AppTheme { Unspecified, Light, Dark }

public interface IAppInfo
{
    string Name { get; }
    string PackageName { get; }
    string VersionString { get; }
    string BuildString { get; }
    void ShowSettingsUI();
}

/// <summary>Name and version of the app assembly (the one given to UseMauiApp, else the entry assembly).</summary>
public static class AppInfo
{
    public static IAppInfo Current { get; } = new AppInfoImplementation();

    sealed class AppInfoImplementation : IAppInfo
    {
        static Assembly App => StandIn.AppAssembly ?? Assembly.GetEntryAssembly();
        static Version Version => App?.GetName().Version ?? new Version(1, 0, 0, 0);

        public string Name => App?.GetCustomAttribute<AssemblyTitleAttribute>()?.Title ?? App?.GetName().Name ?? "";
        public string PackageName => App?.GetName().Name ?? "";
        /// <summary>
        /// Built from the assembly version, not read from the device: version 2.3 has build -1,
        /// which Math.Max turns into 0, giving "2.3.0".
        /// </summary>
        public string VersionString => $"{Version.Major}.{Version.Minor}.{Math.Max(Version.Build, 0)}";
        public string BuildString => Math.Max(Version.Revision, 0).ToString();
        public void ShowSettingsUI() => StandIn.Open("SETTINGS", "app-settings:" + PackageName);
    }
}

public interface ILauncher
{
    Task<bool> CanOpenAsync(Uri uri);
    Task<bool> OpenAsync(Uri uri);
    Task<bool> TryOpenAsync(Uri uri);
}

public static class Launcher
{
    public static ILauncher Default { get; } = new LauncherImplementation();

    /// <summary>Writes the uri it is asked to open and records it in StandIn.Opened.</summary>
    sealed class LauncherImplementation : ILauncher
    {
        /// <summary>
        /// Always true; nothing checks whether any app can handle the uri.
        /// </summary>
        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
        public Task<bool> OpenAsync(Uri uri) { StandIn.Open("OPEN", uri.ToString()); return Task.FromResult(true); }
        public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
    }
}

public static class LauncherExtensions
{
    public static Task<bool> TryOpenAsync(this ILauncher launcher, string uri) => launcher.TryOpenAsync(new Uri(uri));
    public static Task<bool> OpenAsync(this ILauncher launcher, string uri) => launcher.OpenAsync(new Uri(uri));
}
