// Stand-in for CommunityToolkit.Maui's AppBuilderExtensions.UseMauiCommunityToolkit: nothing to register here.
using Microsoft.Maui.Hosting;

namespace CommunityToolkit.Maui;

public static class AppBuilderExtensions
{
    public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
}
