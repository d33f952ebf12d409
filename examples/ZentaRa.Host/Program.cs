// The start: does the phone's part for the app (what Android and the MAUI runtime do) and no more.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;

namespace ZentaRa.Host;

public static class Phone
{
    /// <summary>Starts the app on a single-threaded loop, lets its start-up work settle and returns it.</summary>
    public static App Start(StandInLoop loop)
    {
        App app = null;
        loop.Run(() =>
        {
            MauiApp mauiApp = MauiProgram.CreateMauiApp();
            app = mauiApp.Services.GetRequiredService<App>();
            app.SendStart();
        });
        return app;
    }

    /// <summary>The page reached: its type, title, and the visible labels and entries.</summary>
    public static string Describe(Page page)
    {
        var lines = new List<string> { $"{page.GetType().FullName} \"{page.Title}\"" };
        foreach (Element element in page.Descendants().Where(IsShown))
        {
            if (element is Label label && !string.IsNullOrEmpty(label.DisplayedText))
                lines.Add($"  Label: {label.DisplayedText}");
            else if (element is Entry entry)
                lines.Add($"  Entry: {entry.Placeholder} = {entry.Text}");
        }
        return string.Join(Environment.NewLine, lines);
    }

    static bool IsShown(Element element)
    {
        for (Element e = element; e != null; e = e.Parent)
            if (e is VisualElement v && !v.IsVisible) return false;
        return true;
    }

    public static void Main()
    {
        Start(new StandInLoop());
        Console.WriteLine(Describe(Application.Current.VisiblePage));
    }
}
