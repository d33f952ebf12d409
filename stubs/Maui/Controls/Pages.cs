// Stand-in for Microsoft.Maui.Controls (pages and application): Page, ContentPage, NavigationPage, MultiPage/TabbedPage, Shell, Application, Window.
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Controls;

public class Page : VisualElement
{
    public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page));
    public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(Page));
    public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(Page));
    public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Page));
    public static readonly BindableProperty BackgroundImageSourceProperty = BindableProperty.Create(nameof(BackgroundImageSource), typeof(ImageSource), typeof(Page));

    public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
    public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
    public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
    public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
    public ImageSource BackgroundImageSource { get => (ImageSource)GetValue(BackgroundImageSourceProperty); set => SetValue(BackgroundImageSourceProperty, value); }
    public IList<ToolbarItem> ToolbarItems { get; } = new List<ToolbarItem>();

    public event EventHandler Appearing;
    public event EventHandler Disappearing;
    public event EventHandler<NavigatedToEventArgs> NavigatedTo;
    public event EventHandler<NavigatedFromEventArgs> NavigatedFrom;

    /// <summary>The navigation stack this page lives on (set when it becomes a root or is pushed).</summary>
    internal NavigationStackImpl HostNav;
    /// <summary>True between Appearing and Disappearing.</summary>
    public bool HasAppeared { get; private set; }

    protected virtual void OnAppearing() { }
    protected virtual void OnDisappearing() { }
    /// <summary>
    /// Nothing here overrides this, so a back press on a NavigationPage returns false and pops
    /// nothing. MAUI's NavigationPage pops its top page and returns true when more than one page is
    /// stacked.
    /// </summary>
    protected virtual bool OnBackButtonPressed() => false;
    public bool SendBackButtonPressed() => OnBackButtonPressed();
    protected virtual void OnNavigatedTo(NavigatedToEventArgs args) { }
    protected virtual void OnNavigatedFrom(NavigatedFromEventArgs args) { }

    /// <summary>The child page shown inside this one (NavigationPage: the top; TabbedPage: the selected tab).</summary>
    internal virtual Page ShownChild => null;

    /// <summary>Raises Appearing on this page and the page shown inside it (as MAUI does when a page comes on screen).</summary>
    public void SendAppearing()
    {
        if (HasAppeared) return;
        HasAppeared = true;
        OnAppearing();
        Appearing?.Invoke(this, EventArgs.Empty);
        // PreviousPage is always null, and NavigatedTo fires on every appearing, not just after
        // navigation as in MAUI, which passes the page navigated away from.
        NavigatedTo?.Invoke(this, new NavigatedToEventArgs(null));
        ShownChild?.SendAppearing();
    }

    public void SendDisappearing()
    {
        if (!HasAppeared) return;
        HasAppeared = false;
        ShownChild?.SendDisappearing();
        OnDisappearing();
        Disappearing?.Invoke(this, EventArgs.Empty);
        // DestinationPage is always null here, unlike MAUI, which passes the page being navigated
        // to.
        NavigatedFrom?.Invoke(this, new NavigatedFromEventArgs(null));
    }

    // ---- dialogs (answered by StandIn responders) ----
    public Task DisplayAlert(string title, string message, string cancel) => DisplayAlert(title, message, null, cancel);

    public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        => Task.FromResult(StandIn.ShowAlert(title, message, accept, cancel));

    /// <summary>
    /// The flowDirection argument is ignored here, while MAUI lays out the dialog in the given
    /// direction.
    /// </summary>
    public Task<bool> DisplayAlert(string title, string message, string accept, string cancel, FlowDirection flowDirection)
        => DisplayAlert(title, message, accept, cancel);

    public Task DisplayAlertAsync(string title, string message, string cancel) => DisplayAlert(title, message, cancel);
    public Task<bool> DisplayAlertAsync(string title, string message, string accept, string cancel) => DisplayAlert(title, message, accept, cancel);

    public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
        => Task.FromResult(StandIn.ShowActionSheet(title, cancel, destruction, buttons));

    /// <summary>
    /// The placeholder, maxLength and keyboard arguments are ignored and never reach the responder.
    /// MAUI applies them to the prompt's text field.
    /// </summary>
    public Task<string> DisplayPromptAsync(string title, string message, string accept = "OK", string cancel = "Cancel", string placeholder = null,
        int maxLength = -1, Keyboard keyboard = null, string initialValue = "")
        => Task.FromResult(StandIn.ShowPrompt(title, message, accept, cancel, initialValue));

    /// <summary>
    /// Gives the short type name plus the quoted title, for example ContentPage "Settings". MAUI's
    /// Page keeps the default ToString, the full type name.
    /// </summary>
    public override string ToString() => $"{GetType().Name}{(string.IsNullOrEmpty(Title) ? "" : $" \"{Title}\"")}";
}

public enum FlowDirection { MatchParent, LeftToRight, RightToLeft }

public sealed class NavigatedToEventArgs(Page previousPage) : EventArgs { public Page PreviousPage { get; } = previousPage; }
public sealed class NavigatedFromEventArgs(Page destinationPage) : EventArgs { public Page DestinationPage { get; } = destinationPage; }

public class ToolbarItem : MenuItem
{
    public int Priority { get; set; }
}

public class TemplatedPage : Page { }

[ContentProperty(nameof(Content))]
public class ContentPage : TemplatedPage
{
    public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage),
        propertyChanged: (b, o, n) => ((Element)b).ReplaceChild(o, n));
    public static readonly BindableProperty HideSoftInputOnTappedProperty = BindableProperty.Create(nameof(HideSoftInputOnTapped), typeof(bool), typeof(ContentPage));

    public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    public bool HideSoftInputOnTapped { get => (bool)GetValue(HideSoftInputOnTappedProperty); set => SetValue(HideSoftInputOnTappedProperty, value); }
    public override IEnumerable<Element> LogicalChildren => Content == null ? [] : new Element[] { Content };
}

public class NavigationEventArgs(Page page) : EventArgs { public Page Page { get; } = page; }

public class NavigationPage : Page
{
    public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);
    public static readonly BindableProperty HasBackButtonProperty = BindableProperty.CreateAttached("HasBackButton", typeof(bool), typeof(NavigationPage), true);
    public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(NavigationPage));
    public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create(nameof(BarTextColor), typeof(Color), typeof(NavigationPage));

    public static bool GetHasNavigationBar(BindableObject page) => (bool)page.GetValue(HasNavigationBarProperty);
    public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);
    public static bool GetHasBackButton(BindableObject page) => (bool)page.GetValue(HasBackButtonProperty);
    public static void SetHasBackButton(BindableObject page, bool value) => page.SetValue(HasBackButtonProperty, value);

    internal readonly NavigationStackImpl Stack;

    public NavigationPage() { Stack = new NavigationStackImpl(this); HostNav = Stack; }
    public NavigationPage(Page root) : this() { Stack.SetRoot(root); }

    public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
    public Color BarTextColor { get => (Color)GetValue(BarTextColorProperty); set => SetValue(BarTextColorProperty, value); }
    public Page RootPage => Stack.Pages.FirstOrDefault();
    public Page CurrentPage => Stack.Pages.LastOrDefault();

    public event EventHandler<NavigationEventArgs> Pushed;
    public event EventHandler<NavigationEventArgs> Popped;
    public event EventHandler<NavigationEventArgs> PoppedToRoot;
    internal void RaisePushed(Page p) => Pushed?.Invoke(this, new NavigationEventArgs(p));
    internal void RaisePopped(Page p) => Popped?.Invoke(this, new NavigationEventArgs(p));
    internal void RaisePoppedToRoot(Page p) => PoppedToRoot?.Invoke(this, new NavigationEventArgs(p));

    public Task PushAsync(Page page) => Stack.PushAsync(page);
    public Task PushAsync(Page page, bool animated) => Stack.PushAsync(page);
    public Task<Page> PopAsync() => Stack.PopAsync();
    public Task<Page> PopAsync(bool animated) => Stack.PopAsync();
    public Task PopToRootAsync() => Stack.PopToRootAsync();
    public Task PopToRootAsync(bool animated) => Stack.PopToRootAsync();

    internal override Page ShownChild => CurrentPage;
    public override IEnumerable<Element> LogicalChildren => Stack.Pages;
}

[ContentProperty(nameof(Children))]
public abstract class MultiPage<T> : Page where T : Page
{
    readonly ElementCollection<T> _children;
    T _current;

    protected MultiPage()
    {
        _children = new ElementCollection<T>(this);
        _children.CollectionChanged += (_, _) => { if (_current == null || !_children.Contains(_current)) CurrentPage = _children.FirstOrDefault(); };
    }

    public IList<T> Children => _children;
    public event EventHandler CurrentPageChanged;

    public T CurrentPage
    {
        get => _current;
        set
        {
            if (ReferenceEquals(_current, value)) return;
            var old = _current;
            if (HasAppeared) old?.SendDisappearing();
            _current = value;
            OnPropertyChanged(nameof(CurrentPage));
            OnCurrentPageChanged();
            CurrentPageChanged?.Invoke(this, EventArgs.Empty);
            if (HasAppeared) value?.SendAppearing();
        }
    }

    protected virtual void OnCurrentPageChanged() { }
    internal override Page ShownChild => _current;
    public override IEnumerable<Element> LogicalChildren => _children;
}

public class TabbedPage : MultiPage<Page>
{
    public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(TabbedPage));
    public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create(nameof(BarTextColor), typeof(Color), typeof(TabbedPage));
    public static readonly BindableProperty SelectedTabColorProperty = BindableProperty.Create(nameof(SelectedTabColor), typeof(Color), typeof(TabbedPage));
    public static readonly BindableProperty UnselectedTabColorProperty = BindableProperty.Create(nameof(UnselectedTabColor), typeof(Color), typeof(TabbedPage));
    public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
    public Color BarTextColor { get => (Color)GetValue(BarTextColorProperty); set => SetValue(BarTextColorProperty, value); }
    public Color SelectedTabColor { get => (Color)GetValue(SelectedTabColorProperty); set => SetValue(SelectedTabColorProperty, value); }
    public Color UnselectedTabColor { get => (Color)GetValue(UnselectedTabColorProperty); set => SetValue(UnselectedTabColorProperty, value); }
}

/// <summary>The app has no Shell: Current is always null (as in MAUI without AppShell); the type exists so the code compiles.</summary>
public class Shell : Page
{
    public static Shell Current => Application.Current?.MainPage as Shell;
    public static readonly BindableProperty NavBarIsVisibleProperty = BindableProperty.CreateAttached("NavBarIsVisible", typeof(bool), typeof(Shell), true);
    public static bool GetNavBarIsVisible(BindableObject obj) => (bool)obj.GetValue(NavBarIsVisibleProperty);
    public static void SetNavBarIsVisible(BindableObject obj, bool value) => obj.SetValue(NavBarIsVisibleProperty, value);
}

public class Window : NavigableElement
{
    public Window() { }
    public Window(Page page) { Page = page; }
    public Page Page { get; set; }
    public string Title { get; set; }
}

public class Application : Element
{
    static Application _current;
    Page _mainPage;
    AppTheme _userTheme;
    internal readonly List<Page> Modals = new();

    public Application() { Current = this; }

    public static Application Current
    {
        get => _current;
        set => _current = value;
    }

    public ResourceDictionary Resources { get; set; } = new();

    public Page MainPage
    {
        get => _mainPage;
        set
        {
            if (ReferenceEquals(_mainPage, value)) return;
            foreach (var m in Modals.ToList()) { Navigation.Shown(m).SendDisappearing(); Orphan(m); }
            Modals.Clear();
            Navigation.Shown(_mainPage)?.SendDisappearing();
            Orphan(_mainPage);
            _mainPage = value;
            Adopt(value);
            if (value != null) { value.HostNav ??= new NavigationStackImpl(value); }
            OnPropertyChanged(nameof(MainPage));
            Navigation.Shown(value)?.SendAppearing();
        }
    }

    /// <summary>Stub-only: the page the user currently sees: top modal, else MainPage, following NavigationPages to their top page (a TabbedPage is returned itself).</summary>
    public Page VisiblePage => Navigation.Visible(Modals.LastOrDefault() ?? _mainPage);

    public AppTheme UserAppTheme
    {
        get => _userTheme;
        set { if (_userTheme == value) return; _userTheme = value; OnPropertyChanged(); RequestedThemeChanged?.Invoke(this, new AppThemeChangedEventArgs(RequestedTheme)); }
    }

    /// <summary>
    /// Unspecified always maps to Light here. MAUI follows the device's current theme.
    /// </summary>
    public AppTheme RequestedTheme => _userTheme == AppTheme.Unspecified ? AppTheme.Light : _userTheme;
    public event EventHandler<AppThemeChangedEventArgs> RequestedThemeChanged;

    /// <summary>
    /// Each read builds a new Window around MainPage, so two reads never return the same object.
    /// MAUI keeps one lasting Window per open window.
    /// </summary>
    public IReadOnlyList<Window> Windows => _mainPage == null ? [] : new[] { new Window(_mainPage) };

    protected virtual void OnStart() { }
    protected virtual void OnSleep() { }
    protected virtual void OnResume() { }

    /// <summary>Stub-only: what the platform does on launch / background / foreground.</summary>
    public void SendStart() => OnStart();
    public void SendSleep() => OnSleep();
    public void SendResume() => OnResume();

    public override IEnumerable<Element> LogicalChildren => (_mainPage == null ? [] : new Element[] { _mainPage }).Concat(Modals);
}

public class AppThemeChangedEventArgs(AppTheme appTheme) : EventArgs { public AppTheme RequestedTheme { get; } = appTheme; }
