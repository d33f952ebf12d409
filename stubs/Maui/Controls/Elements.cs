// Stand-in for Microsoft.Maui.Controls (element tree): Element, NavigableElement, VisualElement, View, gestures, names, styles, resources.
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui
{
    /// <summary>Marker for a view in a layout (Layout.Children is IList&lt;IView&gt;).</summary>
    public interface IView
    {
        bool IsEnabled { get; }
        double Width { get; }
        double Height { get; }
    }
}

namespace Microsoft.Maui.Controls
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute(string name) : Attribute
    {
        public string Name { get; } = name;
    }

    /// <summary>A list whose items become children of an owner element (parent set on add, cleared on remove).</summary>
    public class ElementCollection<T> : ObservableCollection<T>
    {
        readonly Element _owner;
        public ElementCollection(Element owner) { _owner = owner; }
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); _owner.Adopt(item as Element); }
        protected override void SetItem(int index, T item) { _owner.Orphan(this[index] as Element); base.SetItem(index, item); _owner.Adopt(item as Element); }
        protected override void RemoveItem(int index) { var old = this[index]; base.RemoveItem(index); _owner.Orphan(old as Element); }
        protected override void ClearItems() { var old = this.ToList(); base.ClearItems(); foreach (var o in old) _owner.Orphan(o as Element); }
    }

    public abstract class Element : BindableObject
    {
        Element _parent;
        readonly Dictionary<string, object> _names = new();

        public static readonly BindableProperty ClassIdProperty = BindableProperty.Create(nameof(ClassId), typeof(string), typeof(Element));
        public string ClassId { get => (string)GetValue(ClassIdProperty); set => SetValue(ClassIdProperty, value); }
        /// <summary>
        /// In this stub, AutomationId is a plain property that can be set any number of times. MAUI
        /// throws InvalidOperationException when it is set a second time.
        /// </summary>
        public string AutomationId { get; set; }
        public string StyleId { get; set; }
        public Guid Id { get; } = Guid.NewGuid();

        public event EventHandler ParentChanged;

        public Element Parent
        {
            get => _parent;
            set
            {
                if (ReferenceEquals(_parent, value)) return;
                _parent = value;
                if (value != null) SetInheritedBindingContext(value.BindingContext);
                OnParentSet();
                ParentChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected virtual void OnParentSet() { }

        /// <summary>The element's children in the tree (Content, Children, gesture recognizers...).</summary>
        public virtual IEnumerable<Element> LogicalChildren => Array.Empty<Element>();

        internal override IEnumerable<BindableObject> ContextChildren() => LogicalChildren;

        internal void Adopt(Element child) { if (child != null) child.Parent = this; }
        internal void Orphan(Element child) { if (child != null && ReferenceEquals(child.Parent, this)) child.Parent = null; }

        /// <summary>Replaces a single child (e.g. Content): orphans the old one, adopts the new one.</summary>
        internal void ReplaceChild(object oldValue, object newValue) { Orphan(oldValue as Element); Adopt(newValue as Element); }

        /// <summary>Stub-only: records an x:Name in this element's name scope (the XAML generator calls it on the root).</summary>
        public void RegisterName(string name, object scopedElement) => _names[name] = scopedElement;

        /// <summary>Looks the name up in this element's name scope, then in its ancestors' (as MAUI does).</summary>
        public object FindByName(string name)
        {
            for (var e = this; e != null; e = e.Parent)
                if (e._names.TryGetValue(name, out var found)) return found;
            return null;
        }

        /// <summary>This element and everything below it.</summary>
        public IEnumerable<Element> Descendants()
        {
            yield return this;
            foreach (var c in LogicalChildren)
                if (c != null) foreach (var d in c.Descendants()) yield return d;
        }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name) => element.FindByName(name) is T t ? t : default;
    }

    public abstract class NavigableElement : Element
    {
        /// <summary>
        /// In this stub, replacing a style only applies the new one, so values set by the old style
        /// stay. MAUI unapplies the old style first.
        /// </summary>
        public static readonly BindableProperty StyleProperty = BindableProperty.Create(nameof(Style), typeof(Style), typeof(NavigableElement),
            propertyChanged: (b, o, n) => (n as Style)?.ApplyTo(b));

        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }

        /// <summary>The navigation of the page this element is on (its NavigationPage, or the page's own stack).</summary>
        public INavigation Navigation => Controls.Navigation.For(this);
    }

    public class FocusEventArgs(VisualElement visualElement, bool isFocused) : EventArgs
    {
        public VisualElement VisualElement { get; } = visualElement;
        public bool IsFocused { get; } = isFocused;
    }

    public abstract class VisualElement : NavigableElement, IView
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement));
        public static readonly BindableProperty BackgroundProperty = BindableProperty.Create(nameof(Background), typeof(Brush), typeof(VisualElement));
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double), typeof(VisualElement), 1.0);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create(nameof(WidthRequest), typeof(double), typeof(VisualElement), -1.0);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1.0);
        public static readonly BindableProperty MinimumWidthRequestProperty = BindableProperty.Create(nameof(MinimumWidthRequest), typeof(double), typeof(VisualElement), -1.0);
        public static readonly BindableProperty MinimumHeightRequestProperty = BindableProperty.Create(nameof(MinimumHeightRequest), typeof(double), typeof(VisualElement), -1.0);
        public static readonly BindableProperty MaximumWidthRequestProperty = BindableProperty.Create(nameof(MaximumWidthRequest), typeof(double), typeof(VisualElement), double.PositiveInfinity);
        public static readonly BindableProperty MaximumHeightRequestProperty = BindableProperty.Create(nameof(MaximumHeightRequest), typeof(double), typeof(VisualElement), double.PositiveInfinity);
        public static readonly BindableProperty TranslationXProperty = BindableProperty.Create(nameof(TranslationX), typeof(double), typeof(VisualElement));
        public static readonly BindableProperty TranslationYProperty = BindableProperty.Create(nameof(TranslationY), typeof(double), typeof(VisualElement));
        public static readonly BindableProperty ScaleProperty = BindableProperty.Create(nameof(Scale), typeof(double), typeof(VisualElement), 1.0);
        public static readonly BindableProperty RotationProperty = BindableProperty.Create(nameof(Rotation), typeof(double), typeof(VisualElement));
        public static readonly BindableProperty InputTransparentProperty = BindableProperty.Create(nameof(InputTransparent), typeof(bool), typeof(VisualElement));

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public Brush Background { get => (Brush)GetValue(BackgroundProperty); set => SetValue(BackgroundProperty, value); }
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double MinimumWidthRequest { get => (double)GetValue(MinimumWidthRequestProperty); set => SetValue(MinimumWidthRequestProperty, value); }
        public double MinimumHeightRequest { get => (double)GetValue(MinimumHeightRequestProperty); set => SetValue(MinimumHeightRequestProperty, value); }
        public double MaximumWidthRequest { get => (double)GetValue(MaximumWidthRequestProperty); set => SetValue(MaximumWidthRequestProperty, value); }
        public double MaximumHeightRequest { get => (double)GetValue(MaximumHeightRequestProperty); set => SetValue(MaximumHeightRequestProperty, value); }
        public double TranslationX { get => (double)GetValue(TranslationXProperty); set => SetValue(TranslationXProperty, value); }
        public double TranslationY { get => (double)GetValue(TranslationYProperty); set => SetValue(TranslationYProperty, value); }
        public double Scale { get => (double)GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }
        public double Rotation { get => (double)GetValue(RotationProperty); set => SetValue(RotationProperty, value); }
        public bool InputTransparent { get => (bool)GetValue(InputTransparentProperty); set => SetValue(InputTransparentProperty, value); }

        public ResourceDictionary Resources { get; set; } = new();
        /// <summary>
        /// In this stub, adding a behavior to this plain list calls no OnAttachedTo, unlike MAUI,
        /// where adding a behavior to Behaviors attaches it to the element and removing it detaches
        /// it.
        /// </summary>
        public IList<Behavior> Behaviors { get; } = new List<Behavior>();

        public double X { get; private set; }
        public double Y { get; private set; }
        public double Width { get; private set; } = -1;
        public double Height { get; private set; } = -1;
        public Rect Bounds => new(X, Y, Width, Height);
        public event EventHandler SizeChanged;

        /// <summary>Gives the element its on-screen bounds (what the platform layout pass does); raises SizeChanged when the size changes.</summary>
        public void Layout(Rect bounds)
        {
            X = bounds.X; Y = bounds.Y;
            if (Width == bounds.Width && Height == bounds.Height) return;
            Width = bounds.Width; Height = bounds.Height;
            OnSizeAllocated(Width, Height);
            SizeChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Stub-only shorthand for Layout(new Rect(X, Y, width, height)).</summary>
        public void SetSize(double width, double height) => Layout(new Rect(X, Y, width, height));

        protected virtual void OnSizeAllocated(double width, double height) { }

        public bool IsFocused { get; private set; }
        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;

        public bool Focus()
        {
            if (!IsEnabled || !IsVisible) return false;
            if (IsFocused) return true;
            // one focused element per page: unfocus the previous one
            var root = this as Element; while (root.Parent != null && root is not Page) root = root.Parent;
            foreach (var other in root.Descendants().OfType<VisualElement>().Where(v => v.IsFocused && v != this).ToList()) other.Unfocus();
            IsFocused = true;
            OnPropertyChanged(nameof(IsFocused));
            Focused?.Invoke(this, new FocusEventArgs(this, true));
            return true;
        }

        public void Unfocus()
        {
            if (!IsFocused) return;
            IsFocused = false;
            OnPropertyChanged(nameof(IsFocused));
            Unfocused?.Invoke(this, new FocusEventArgs(this, false));
        }
    }

    public abstract class View : VisualElement
    {
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View));

        readonly ElementCollection<IGestureRecognizer> _gestures;
        protected View() { _gestures = new ElementCollection<IGestureRecognizer>(this); }

        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
        public IList<IGestureRecognizer> GestureRecognizers => _gestures;

        public override IEnumerable<Element> LogicalChildren => _gestures.OfType<Element>();
    }

    // ---- gestures ----
    public interface IGestureRecognizer { }

    public class GestureRecognizer : Element, IGestureRecognizer { }

    public class TappedEventArgs(object parameter) : EventArgs
    {
        public object Parameter { get; } = parameter;
        /// <summary>
        /// In this stub, the tap position is always null. In MAUI it comes from the platform.
        /// </summary>
        public Point? GetPosition(Element relativeTo) => null;
    }

    public class TapGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TapGestureRecognizer));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TapGestureRecognizer));
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public int NumberOfTapsRequired { get; set; } = 1;
        public event EventHandler<TappedEventArgs> Tapped;

        /// <summary>Stub-only: a tap on <paramref name="sender"/> (the view carrying this recognizer, which MAUI passes as sender).</summary>
        public void SendTapped(View sender)
        {
            // In this stub, NumberOfTapsRequired is ignored and one call is one tap. In MAUI, a
            // recognizer needing two taps fires only after a double tap.
            if (sender is { IsEnabled: false }) return;
            if (Command?.CanExecute(CommandParameter) ?? false) Command.Execute(CommandParameter);
            Tapped?.Invoke(sender ?? Parent as object ?? this, new TappedEventArgs(CommandParameter));
        }
    }

    public static class GestureExtensions
    {
        /// <summary>Stub-only: taps a view: every TapGestureRecognizer on it fires with the view as sender. Returns false if it has none.</summary>
        public static bool SendTap(this View view)
        {
            var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            foreach (var t in taps) t.SendTapped(view);
            return taps.Count > 0;
        }
    }

    // ---- behaviors ----
    public abstract class Behavior : BindableObject
    {
        protected virtual void OnAttachedTo(BindableObject bindable) { }
        protected virtual void OnDetachingFrom(BindableObject bindable) { }
    }

    public abstract class Behavior<T> : Behavior where T : BindableObject
    {
        /// <summary>
        /// In this stub, nothing calls these typed overloads, and the BindableObject overloads
        /// above do not forward to them. In MAUI, attaching a behavior calls
        /// OnAttachedTo(BindableObject), which forwards to OnAttachedTo(T).
        /// </summary>
        protected virtual void OnAttachedTo(T bindable) { }
        protected virtual void OnDetachingFrom(T bindable) { }
    }

    // ---- styles and resources ----
    [ContentProperty(nameof(Setters))]
    public sealed class Style
    {
        public Style(Type targetType) { TargetType = targetType; }
        public Type TargetType { get; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        public bool ApplyToDerivedTypes { get; set; }
        public bool CanCascade { get; set; }
        public Style BasedOn { get; set; }
        public string Class { get; set; }

        internal void ApplyTo(BindableObject target)
        {
            BasedOn?.ApplyTo(target);
            foreach (var s in Setters)
                if (s.Property != null && s.Property.DeclaringType.IsInstanceOfType(target))
                {
                    // In this stub, values are set as given, with no type conversion, and a value
                    // of the wrong type is silently dropped. Setter.TargetName and
                    // ApplyToDerivedTypes are not consulted.
                    try { target.SetValue(s.Property, s.Value); } catch (InvalidCastException) { }
                }
        }
    }

    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
        public string TargetName { get; set; }
    }

    /// <summary>Keyed resources; lookups fall back to MergedDictionaries (last merged wins, as in MAUI).</summary>
    public class ResourceDictionary : Dictionary<string, object>
    {
        public ICollection<ResourceDictionary> MergedDictionaries { get; } = new List<ResourceDictionary>();
        public string Source { get; set; }

        public new object this[string key]
        {
            get => TryGetValue(key, out var v) ? v : throw new KeyNotFoundException($"The resource '{key}' is not present in the dictionary.");
            set => base[key] = value;
        }

        public new bool TryGetValue(string key, out object value)
        {
            if (base.TryGetValue(key, out value)) return true;
            foreach (var m in MergedDictionaries.Reverse())
                if (m.TryGetValue(key, out value)) return true;
            value = null;
            return false;
        }

        public new bool ContainsKey(string key) => TryGetValue(key, out _);

        /// <summary>Implicit style: keyed by the target type's full name.</summary>
        public void Add(Style style) => base[style.TargetType.FullName] = style;
    }
}
