// Stand-in for Microsoft.Maui.Controls.Maps' UseMauiMaps builder extension: the Map view needs no handler here.
using Microsoft.Maui.Hosting;

namespace Microsoft.Maui.Controls.Hosting;

public static class MapsAppHostBuilderExtensions
{
    public static MauiAppBuilder UseMauiMaps(this MauiAppBuilder builder) => builder;
}
