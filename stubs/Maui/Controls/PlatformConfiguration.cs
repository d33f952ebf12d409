// Stand-in for Microsoft.Maui.Controls.PlatformConfiguration (iOS/Android specifics): only the attached properties the XAML sets; they are stored and have no effect off-device.
namespace Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific
{
    /// <summary>
    /// Only the static Get and Set pairs on BindableObject exist here. The real class also offers
    /// fluent extension methods on a page's On&lt;iOS&gt;() configuration, so code written that way
    /// does not compile against this stub.
    /// </summary>
    public static class Page
    {
        public static readonly BindableProperty UseSafeAreaProperty = BindableProperty.CreateAttached("UseSafeArea", typeof(bool), typeof(Page), false);
        public static readonly BindableProperty PrefersHomeIndicatorAutoHiddenProperty = BindableProperty.CreateAttached("PrefersHomeIndicatorAutoHidden", typeof(bool), typeof(Page), false);
        public static bool GetUseSafeArea(BindableObject element) => (bool)element.GetValue(UseSafeAreaProperty);
        public static void SetUseSafeArea(BindableObject element, bool value) => element.SetValue(UseSafeAreaProperty, value);
        public static bool GetPrefersHomeIndicatorAutoHidden(BindableObject element) => (bool)element.GetValue(PrefersHomeIndicatorAutoHiddenProperty);
        public static void SetPrefersHomeIndicatorAutoHidden(BindableObject element, bool value) => element.SetValue(PrefersHomeIndicatorAutoHiddenProperty, value);
    }
}

namespace Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific
{
    public enum ToolbarPlacement { Default, Top, Bottom }

    public static class TabbedPage
    {
        public static readonly BindableProperty IsSwipePagingEnabledProperty = BindableProperty.CreateAttached("IsSwipePagingEnabled", typeof(bool), typeof(TabbedPage), true);
        public static readonly BindableProperty ToolbarPlacementProperty = BindableProperty.CreateAttached("ToolbarPlacement", typeof(ToolbarPlacement), typeof(TabbedPage), ToolbarPlacement.Top);
        public static bool GetIsSwipePagingEnabled(BindableObject element) => (bool)element.GetValue(IsSwipePagingEnabledProperty);
        public static void SetIsSwipePagingEnabled(BindableObject element, bool value) => element.SetValue(IsSwipePagingEnabledProperty, value);
        public static ToolbarPlacement GetToolbarPlacement(BindableObject element) => (ToolbarPlacement)element.GetValue(ToolbarPlacementProperty);
        public static void SetToolbarPlacement(BindableObject element, ToolbarPlacement value) => element.SetValue(ToolbarPlacementProperty, value);
    }
}
