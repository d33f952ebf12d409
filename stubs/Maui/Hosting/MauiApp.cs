// Stand-in for Microsoft.Maui.Hosting MauiApp/MauiAppBuilder: a plain container built with Microsoft.Extensions.DependencyInjection.
using Microsoft.Extensions.DependencyInjection;

namespace Microsoft.Maui.Hosting;

public sealed class MauiApp : IDisposable
{
    MauiApp(IServiceProvider services) => Services = services;

    public IServiceProvider Services { get; }

    /// <summary>
    /// useDefaults is ignored, so no default MAUI services or handlers are registered whatever its
    /// value.
    /// </summary>
    public static MauiAppBuilder CreateBuilder(bool useDefaults = true) => new();

    internal static MauiApp Create(IServiceCollection services) => new(services.BuildServiceProvider());

    public void Dispose() => (Services as IDisposable)?.Dispose();
}

public sealed class MauiAppBuilder
{
    internal MauiAppBuilder() { }

    public IServiceCollection Services { get; } = new ServiceCollection();

    internal FontCollection Fonts { get; } = new();

    /// <summary>Registers the app class as a singleton; the host resolves it from MauiApp.Services.</summary>
    public MauiAppBuilder UseMauiApp<TApp>() where TApp : class
    {
        StandIn.AppAssembly = typeof(TApp).Assembly;
        Services.AddSingleton<TApp>();
        return this;
    }

    public MauiAppBuilder ConfigureFonts(Action<IFontCollection> configureDelegate)
    {
        configureDelegate?.Invoke(Fonts);
        return this;
    }

    public MauiApp Build() => MauiApp.Create(Services);
}

public interface IFontCollection
{
    IFontCollection AddFont(string filename, string alias = null);
}

/// <summary>Font file → alias registrations (nothing renders them here).</summary>
internal sealed class FontCollection : List<(string Filename, string Alias)>, IFontCollection
{
    public IFontCollection AddFont(string filename, string alias = null)
    {
        Add((filename, alias));
        return this;
    }
}
