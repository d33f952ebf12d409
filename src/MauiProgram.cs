/*
 * Builds the MAUI app with App as its root, registering the Community Toolkit, the ZXing barcode
 * reader and map support.
 */
using CommunityToolkit.Maui;
using ZXing.Net.Maui.Controls;

namespace ZentaRa;

public static partial class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>().UseMauiCommunityToolkit().UseBarcodeReader().UseMauiMaps();
        return builder.Build();
    }
}
