/*
 * Android launcher activity that hosts the MAUI app and starts with the MAUI splash theme. It
 * handles the listed configuration changes itself, so rotation or a change of density or UI mode
 * does not recreate it.
 */
namespace ZentaRa;

[global::Android.App.ActivityAttribute(Theme = "@style/Maui.SplashTheme",
    MainLauncher = true,
    ConfigurationChanges = global::Android.Content.PM.ConfigChanges.ScreenSize | global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.UiMode | global::Android.Content.PM.ConfigChanges.ScreenLayout | global::Android.Content.PM.ConfigChanges.SmallestScreenSize | global::Android.Content.PM.ConfigChanges.Density)]
public class MainActivity : MauiAppCompatActivity
{
}
