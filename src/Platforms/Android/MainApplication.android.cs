/*
 * Android application class that hands MAUI startup to MauiProgram.CreateMauiApp; the Android
 * runtime creates it through the handle constructor.
 */
namespace ZentaRa;

[global::Android.App.ApplicationAttribute]
public class MainApplication : MauiApplication
{
    public MainApplication(IntPtr handle, global::Android.Runtime.JniHandleOwnership ownership) : base(handle, ownership)
    {
    }

    protected override Microsoft.Maui.Hosting.MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
