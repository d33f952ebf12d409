// Stand-in for Microsoft.Maui.Controls (navigation): INavigation and the per-root page stacks behind Page.Navigation, plus the modal stack.
namespace Microsoft.Maui.Controls;

/// <summary>
/// Each navigation call here changes its stack or the app's modal list and raises Appearing and
/// Disappearing at once, then returns an already completed task; the animated argument is ignored.
/// In MAUI, the platform runs the transition, animating it when asked, and the task completes when
/// it ends.
/// </summary>
public interface INavigation
{
    IReadOnlyList<Page> NavigationStack { get; }
    IReadOnlyList<Page> ModalStack { get; }
    void InsertPageBefore(Page page, Page before);
    void RemovePage(Page page);
    Task PushAsync(Page page);
    Task PushAsync(Page page, bool animated);
    Task<Page> PopAsync();
    Task<Page> PopAsync(bool animated);
    Task PopToRootAsync();
    Task PopToRootAsync(bool animated);
    Task PushModalAsync(Page page);
    Task PushModalAsync(Page page, bool animated);
    Task<Page> PopModalAsync();
    Task<Page> PopModalAsync(bool animated);
}

/// <summary>A navigation stack: the one of a NavigationPage, or the implicit one of a page shown without a NavigationPage.</summary>
internal sealed class NavigationStackImpl : INavigation
{
    public readonly Page Owner;
    public readonly List<Page> Pages = new();
    static readonly List<Page> DetachedModals = new();

    public NavigationStackImpl(Page owner)
    {
        Owner = owner;
        if (owner != null && owner is not NavigationPage) Pages.Add(owner);
    }

    NavigationPage NavPage => Owner as NavigationPage;
    Element ParentFor => NavPage ?? Owner?.Parent;

    internal void SetRoot(Page root)
    {
        ArgumentNullException.ThrowIfNull(root);
        Pages.Add(root);
        Attach(root);
    }

    void Attach(Page page)
    {
        if (page is not NavigationPage) page.HostNav = this;
        if (ParentFor != null) page.Parent = ParentFor;
    }

    void Detach(Page page)
    {
        if (ReferenceEquals(page.HostNav, this)) page.HostNav = null;
        if (page.Parent != null && ReferenceEquals(page.Parent, ParentFor)) page.Parent = null;
    }

    public IReadOnlyList<Page> NavigationStack => Pages.ToList();
    public IReadOnlyList<Page> ModalStack => Modals.ToList();
    static List<Page> Modals => Application.Current?.Modals ?? DetachedModals;

    public Task PushAsync(Page page, bool animated) => PushAsync(page);
    public Task PushAsync(Page page)
    {
        ArgumentNullException.ThrowIfNull(page);
        if (Pages.Contains(page)) throw new InvalidOperationException("Page must not already be in the navigation stack.");
        var prev = Pages.LastOrDefault();
        bool shown = prev?.HasAppeared ?? Owner?.HasAppeared ?? false;
        Pages.Add(page);
        Attach(page);
        if (shown) { prev?.SendDisappearing(); page.SendAppearing(); }
        NavPage?.RaisePushed(page);
        return Task.CompletedTask;
    }

    public Task<Page> PopAsync(bool animated) => PopAsync();
    public Task<Page> PopAsync()
    {
        if (Pages.Count <= 1) return Task.FromResult<Page>(null);
        var top = Pages[^1];
        bool shown = top.HasAppeared;
        Pages.RemoveAt(Pages.Count - 1);
        if (shown) top.SendDisappearing();
        Detach(top);
        if (shown) Pages[^1].SendAppearing();
        NavPage?.RaisePopped(top);
        return Task.FromResult(top);
    }

    public Task PopToRootAsync(bool animated) => PopToRootAsync();
    public Task PopToRootAsync()
    {
        if (Pages.Count <= 1) return Task.CompletedTask;
        var top = Pages[^1];
        bool shown = top.HasAppeared;
        var removed = Pages.Skip(1).ToList();
        Pages.RemoveRange(1, Pages.Count - 1);
        if (shown) top.SendDisappearing();
        foreach (var p in removed) Detach(p);
        if (shown) Pages[0].SendAppearing();
        NavPage?.RaisePoppedToRoot(Pages[0]);
        return Task.CompletedTask;
    }

    public void InsertPageBefore(Page page, Page before)
    {
        var i = Pages.IndexOf(before);
        if (i < 0) throw new ArgumentException("before must be in the navigation stack", nameof(before));
        Pages.Insert(i, page);
        Attach(page);
    }

    public void RemovePage(Page page)
    {
        // A page that is not in the stack is silently ignored here, unlike MAUI, which throws
        // ArgumentException.
        if (ReferenceEquals(page, Pages.LastOrDefault())) { PopAsync(); return; }
        if (Pages.Remove(page)) Detach(page);
    }

    public Task PushModalAsync(Page page, bool animated) => PushModalAsync(page);
    public Task PushModalAsync(Page page)
    {
        ArgumentNullException.ThrowIfNull(page);
        var app = Application.Current;
        var prevShown = Navigation.Shown(Modals.LastOrDefault() ?? app?.MainPage);
        Modals.Add(page);
        if (app != null) page.Parent = app;
        if (page is not NavigationPage) page.HostNav ??= new NavigationStackImpl(page);
        prevShown?.SendDisappearing();
        page.SendAppearing();
        return Task.CompletedTask;
    }

    public Task<Page> PopModalAsync(bool animated) => PopModalAsync();
    public Task<Page> PopModalAsync()
    {
        if (Modals.Count == 0) return Task.FromResult<Page>(null);
        var top = Modals[^1];
        Modals.RemoveAt(Modals.Count - 1);
        Navigation.Shown(top).SendDisappearing();
        if (top.Parent is Application) top.Parent = null;
        Navigation.Shown(Modals.LastOrDefault() ?? Application.Current?.MainPage)?.SendAppearing();
        return Task.FromResult(top);
    }
}

internal static class Navigation
{
    /// <summary>The stack an element navigates with: the nearest page that has one, else a new implicit stack on its top-level page.</summary>
    public static INavigation For(Element element)
    {
        for (var e = element; e != null; e = e.Parent)
        {
            if (e is Page p && p.HostNav != null) return p.HostNav;
            if ((e.Parent == null || e.Parent is Application) && e is Page root) return root.HostNav = new NavigationStackImpl(root);
        }
        return new NavigationStackImpl(null);
    }

    /// <summary>The page that gets Appearing/Disappearing when a root is shown or hidden: the top of its implicit stack, else the root itself.</summary>
    public static Page Shown(Page p)
        => p is not NavigationPage && p?.HostNav is { } s && ReferenceEquals(s.Owner, p) && s.Pages.Count > 1 ? s.Pages[^1] : p;

    /// <summary>The page a user sees given a shown root: NavigationPages and implicit stacks are followed to their top page.</summary>
    public static Page Visible(Page p)
    {
        while (p != null)
        {
            if (p is NavigationPage np) { if (np.CurrentPage == null) return np; p = np.CurrentPage; continue; }
            if (p.HostNav is { } s && ReferenceEquals(s.Owner, p) && s.Pages.Count > 1) { p = s.Pages[^1]; continue; }
            return p;
        }
        return null;
    }
}
