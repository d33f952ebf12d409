// Stand-in for Microsoft.Maui.Controls (layouts): Layout, StackLayout family, Grid and its definitions, ContentView, Frame, Border, ScrollView.
using System.Collections;
using System.Collections.ObjectModel;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Controls;

[ContentProperty(nameof(Children))]
public abstract class Layout : View, IEnumerable<IView>
{
    public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Layout));
    public static readonly BindableProperty IsClippedToBoundsProperty = BindableProperty.Create(nameof(IsClippedToBounds), typeof(bool), typeof(Layout));
    readonly ElementCollection<IView> _children;

    protected Layout() { _children = new ElementCollection<IView>(this); }

    public IList<IView> Children => _children;
    public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
    public bool IsClippedToBounds { get => (bool)GetValue(IsClippedToBoundsProperty); set => SetValue(IsClippedToBoundsProperty, value); }

    public int Count => _children.Count;
    public IView this[int index] { get => _children[index]; set => _children[index] = value; }
    public void Add(IView child) => _children.Add(child);
    public void Insert(int index, IView child) => _children.Insert(index, child);
    public bool Remove(IView child) => _children.Remove(child);
    public void RemoveAt(int index) => _children.RemoveAt(index);
    public void Clear() => _children.Clear();
    public bool Contains(IView child) => _children.Contains(child);
    public int IndexOf(IView child) => _children.IndexOf(child);

    public IEnumerator<IView> GetEnumerator() => _children.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public override IEnumerable<Element> LogicalChildren => _children.OfType<Element>().Concat(base.LogicalChildren);
}

public abstract class StackBase : Layout
{
    public static readonly BindableProperty SpacingProperty = BindableProperty.Create(nameof(Spacing), typeof(double), typeof(StackBase));
    public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }
}

public class StackLayout : StackBase
{
    public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(StackOrientation), typeof(StackLayout));
    public StackOrientation Orientation { get => (StackOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
}

public class VerticalStackLayout : StackBase { }
public class HorizontalStackLayout : StackBase { }

public class AbsoluteLayout : Layout { }

// ---- Grid ----
public interface IGridDefinition { }

public sealed class ColumnDefinition : BindableObject, IGridDefinition
{
    public static readonly BindableProperty WidthProperty = BindableProperty.Create(nameof(Width), typeof(GridLength), typeof(ColumnDefinition), GridLength.Star);
    public ColumnDefinition() { }
    public ColumnDefinition(GridLength width) { Width = width; }
    public GridLength Width { get => (GridLength)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
    /// <summary>
    /// In this stub, ActualWidth stays 0 because nothing runs a grid layout pass. In MAUI it is set
    /// during layout.
    /// </summary>
    public double ActualWidth { get; internal set; }
}

public sealed class RowDefinition : BindableObject, IGridDefinition
{
    public static readonly BindableProperty HeightProperty = BindableProperty.Create(nameof(Height), typeof(GridLength), typeof(RowDefinition), GridLength.Star);
    public RowDefinition() { }
    public RowDefinition(GridLength height) { Height = height; }
    public GridLength Height { get => (GridLength)GetValue(HeightProperty); set => SetValue(HeightProperty, value); }
    /// <summary>
    /// In this stub, ActualHeight stays 0 because nothing runs a grid layout pass. In MAUI it is
    /// set during layout.
    /// </summary>
    public double ActualHeight { get; internal set; }
}

public class DefinitionCollection<T> : ObservableCollection<T> where T : IGridDefinition
{
    internal DefinitionCollection() { }
    internal DefinitionCollection(T[] items) : base(items ?? Array.Empty<T>()) { }
}

public sealed class ColumnDefinitionCollection : DefinitionCollection<ColumnDefinition>
{
    public ColumnDefinitionCollection() { }
    public ColumnDefinitionCollection(params ColumnDefinition[] definitions) : base(definitions) { }
}

public sealed class RowDefinitionCollection : DefinitionCollection<RowDefinition>
{
    public RowDefinitionCollection() { }
    public RowDefinitionCollection(params RowDefinition[] definitions) : base(definitions) { }
}

public class Grid : Layout
{
    public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0);
    public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0);
    public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1);
    public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1);
    public static readonly BindableProperty RowSpacingProperty = BindableProperty.Create(nameof(RowSpacing), typeof(double), typeof(Grid));
    public static readonly BindableProperty ColumnSpacingProperty = BindableProperty.Create(nameof(ColumnSpacing), typeof(double), typeof(Grid));

    ColumnDefinitionCollection _columns;
    RowDefinitionCollection _rows;

    public Grid() { ColumnDefinitions = new(); RowDefinitions = new(); }

    /// <summary>Definitions share the grid's BindingContext (Width="{Binding ColumnWidth}").</summary>
    void Track<T>(DefinitionCollection<T> defs) where T : BindableObject, IGridDefinition
    {
        foreach (var d in defs) d.SetInheritedBindingContext(BindingContext);
        defs.CollectionChanged += (_, e) => { foreach (var d in e.NewItems?.OfType<T>() ?? []) d.SetInheritedBindingContext(BindingContext); };
    }

    public ColumnDefinitionCollection ColumnDefinitions
    {
        get => _columns;
        set { _columns = value ?? new(); Track(_columns); }
    }

    public RowDefinitionCollection RowDefinitions
    {
        get => _rows;
        set { _rows = value ?? new(); Track(_rows); }
    }

    public double RowSpacing { get => (double)GetValue(RowSpacingProperty); set => SetValue(RowSpacingProperty, value); }
    public double ColumnSpacing { get => (double)GetValue(ColumnSpacingProperty); set => SetValue(ColumnSpacingProperty, value); }

    internal override IEnumerable<BindableObject> ContextChildren()
        => base.ContextChildren().Concat(_columns).Concat<BindableObject>(_rows);

    public static int GetRow(BindableObject bindable) => (int)bindable.GetValue(RowProperty);
    public static int GetColumn(BindableObject bindable) => (int)bindable.GetValue(ColumnProperty);
    public static int GetRowSpan(BindableObject bindable) => (int)bindable.GetValue(RowSpanProperty);
    public static int GetColumnSpan(BindableObject bindable) => (int)bindable.GetValue(ColumnSpanProperty);
    public static void SetRow(BindableObject bindable, int value) => bindable.SetValue(RowProperty, value);
    public static void SetColumn(BindableObject bindable, int value) => bindable.SetValue(ColumnProperty, value);
    public static void SetRowSpan(BindableObject bindable, int value) => bindable.SetValue(RowSpanProperty, value);
    public static void SetColumnSpan(BindableObject bindable, int value) => bindable.SetValue(ColumnSpanProperty, value);

    public void SetRow(IView view, int row) => SetRow((BindableObject)view, row);
    public void SetColumn(IView view, int col) => SetColumn((BindableObject)view, col);
    public void SetRowSpan(IView view, int span) => SetRowSpan((BindableObject)view, span);
    public void SetColumnSpan(IView view, int span) => SetColumnSpan((BindableObject)view, span);
    public int GetRow(IView view) => GetRow((BindableObject)view);
    public int GetColumn(IView view) => GetColumn((BindableObject)view);
    public int GetRowSpan(IView view) => GetRowSpan((BindableObject)view);
    public int GetColumnSpan(IView view) => GetColumnSpan((BindableObject)view);
}

public static class GridExtensions
{
    public static void Add(this Grid grid, IView view, int column = 0, int row = 0)
    {
        if (view is BindableObject b) { Grid.SetColumn(b, column); Grid.SetRow(b, row); }
        grid.Add(view);
    }

    public static void AddWithSpan(this Grid grid, IView view, int row = 0, int column = 0, int rowSpan = 1, int columnSpan = 1)
    {
        if (view is BindableObject b) { Grid.SetRow(b, row); Grid.SetColumn(b, column); Grid.SetRowSpan(b, rowSpan); Grid.SetColumnSpan(b, columnSpan); }
        grid.Add(view);
    }
}

// ---- single-content views ----
[ContentProperty(nameof(Content))]
public class ContentView : View
{
    public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentView),
        propertyChanged: (b, o, n) => ((Element)b).ReplaceChild(o, n));
    public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(ContentView));
    public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
    public override IEnumerable<Element> LogicalChildren => (Content == null ? [] : new Element[] { Content }).Concat(base.LogicalChildren);
}

public class Frame : ContentView
{
    public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(Frame));
    public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(Frame), -1f);
    public static readonly BindableProperty HasShadowProperty = BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(Frame), true);
    public Frame() { Padding = 20; }
    public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
    public float CornerRadius { get => (float)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    public bool HasShadow { get => (bool)GetValue(HasShadowProperty); set => SetValue(HasShadowProperty, value); }
}

[ContentProperty(nameof(Content))]
public class Border : View
{
    public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(Border),
        propertyChanged: (b, o, n) => ((Element)b).ReplaceChild(o, n));
    public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Border));
    public static readonly BindableProperty StrokeProperty = BindableProperty.Create(nameof(Stroke), typeof(Brush), typeof(Border));
    public static readonly BindableProperty StrokeThicknessProperty = BindableProperty.Create(nameof(StrokeThickness), typeof(double), typeof(Border), 1.0);
    public static readonly BindableProperty StrokeShapeProperty = BindableProperty.Create(nameof(StrokeShape), typeof(Shapes.Shape), typeof(Border));
    public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
    public Brush Stroke { get => (Brush)GetValue(StrokeProperty); set => SetValue(StrokeProperty, value); }
    public double StrokeThickness { get => (double)GetValue(StrokeThicknessProperty); set => SetValue(StrokeThicknessProperty, value); }
    public Shapes.Shape StrokeShape { get => (Shapes.Shape)GetValue(StrokeShapeProperty); set => SetValue(StrokeShapeProperty, value); }
    public override IEnumerable<Element> LogicalChildren => (Content == null ? [] : new Element[] { Content }).Concat(base.LogicalChildren);
}

public enum ScrollBarVisibility { Default, Always, Never }

[ContentProperty(nameof(Content))]
public class ScrollView : View
{
    public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ScrollView),
        propertyChanged: (b, o, n) => ((Element)b).ReplaceChild(o, n));
    public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(ScrollView));
    public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(ScrollOrientation), typeof(ScrollView));
    public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
    public ScrollOrientation Orientation { get => (ScrollOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
    public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }
    public ScrollBarVisibility HorizontalScrollBarVisibility { get; set; }
    public double ScrollX { get; private set; }
    public double ScrollY { get; private set; }
    public event EventHandler<ScrolledEventArgs> Scrolled;
    /// <summary>
    /// In this stub, the scroll happens at once and `animated` is ignored, so the returned task is
    /// already complete. The offsets are stored exactly as given.
    /// </summary>
    public Task ScrollToAsync(double x, double y, bool animated) { ScrollX = x; ScrollY = y; Scrolled?.Invoke(this, new ScrolledEventArgs(x, y)); return Task.CompletedTask; }
    /// <summary>
    /// In this stub, this overload scrolls to (0, 0) whatever the element and position. MAUI
    /// scrolls to bring the element to the requested position.
    /// </summary>
    public Task ScrollToAsync(Element element, ScrollToPosition position, bool animated) => ScrollToAsync(0, 0, animated);
    public override IEnumerable<Element> LogicalChildren => (Content == null ? [] : new Element[] { Content }).Concat(base.LogicalChildren);
}

public enum ScrollToPosition { MakeVisible, Start, Center, End }

public class ScrolledEventArgs(double x, double y) : EventArgs
{
    public double ScrollX { get; } = x;
    public double ScrollY { get; } = y;
}
