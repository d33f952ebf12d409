// Stand-in for ZXing.Net.Maui's UseBarcodeReader builder extension: the reader view needs no camera handler here.
using Microsoft.Maui.Hosting;

namespace ZXing.Net.Maui.Controls;

public static class AppHostBuilderExtensions
{
    public static MauiAppBuilder UseBarcodeReader(this MauiAppBuilder builder) => builder;
}
