// Stand-in for Microsoft.Maui.Controls animations and visual states: ViewExtensions (TranslateTo, FadeTo...) jump to the end value at once; VisualStateManager.GoToState is a no-op.
namespace Microsoft.Maui.Controls;

public static class ViewExtensions
{
    public static Task<bool> TranslateTo(this VisualElement view, double x, double y, uint length = 250, Easing easing = null)
    { view.TranslationX = x; view.TranslationY = y; return Task.FromResult(true); }

    public static Task<bool> FadeTo(this VisualElement view, double opacity, uint length = 250, Easing easing = null)
    { view.Opacity = opacity; return Task.FromResult(true); }

    public static Task<bool> ScaleTo(this VisualElement view, double scale, uint length = 250, Easing easing = null)
    { view.Scale = scale; return Task.FromResult(true); }

    public static Task<bool> RotateTo(this VisualElement view, double rotation, uint length = 250, Easing easing = null)
    { view.Rotation = rotation; return Task.FromResult(true); }

    public static Task<bool> RelRotateTo(this VisualElement view, double drotation, uint length = 250, Easing easing = null)
        => view.RotateTo(view.Rotation + drotation, length, easing);

    public static Task<bool> RelScaleTo(this VisualElement view, double dscale, uint length = 250, Easing easing = null)
        => view.ScaleTo(view.Scale + dscale, length, easing);

    public static void CancelAnimations(this VisualElement view) { }
}

public static class VisualStateManager
{
    public static class CommonStates
    {
        public const string Normal = "Normal";
        public const string Disabled = "Disabled";
        public const string Focused = "Focused";
        public const string Selected = "Selected";
        public const string PointerOver = "PointerOver";
    }

    /// <summary>No visual state groups are defined by the app, so there is never a state to go to.</summary>
    public static bool GoToState(VisualElement visualElement, string name) => false;
}
