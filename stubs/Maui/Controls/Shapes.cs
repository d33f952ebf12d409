// Stand-in for Microsoft.Maui.Controls.Shapes: Shape, Line, Rectangle, RoundRectangle, Ellipse (geometry kept as properties; nothing is drawn).
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Controls.Shapes;

/// <summary>
/// MAUI's Shape also has Aspect, StrokeDashArray, StrokeLineCap and StrokeLineJoin, which this one
/// lacks, and nothing here is drawn.
/// </summary>
public abstract class Shape : View
{
    public static readonly BindableProperty FillProperty = BindableProperty.Create(nameof(Fill), typeof(Brush), typeof(Shape));
    public static readonly BindableProperty StrokeProperty = BindableProperty.Create(nameof(Stroke), typeof(Brush), typeof(Shape));
    public static readonly BindableProperty StrokeThicknessProperty = BindableProperty.Create(nameof(StrokeThickness), typeof(double), typeof(Shape), 1.0);
    public Brush Fill { get => (Brush)GetValue(FillProperty); set => SetValue(FillProperty, value); }
    public Brush Stroke { get => (Brush)GetValue(StrokeProperty); set => SetValue(StrokeProperty, value); }
    public double StrokeThickness { get => (double)GetValue(StrokeThicknessProperty); set => SetValue(StrokeThicknessProperty, value); }
}

public class Line : Shape
{
    public static readonly BindableProperty X1Property = BindableProperty.Create(nameof(X1), typeof(double), typeof(Line));
    public static readonly BindableProperty Y1Property = BindableProperty.Create(nameof(Y1), typeof(double), typeof(Line));
    public static readonly BindableProperty X2Property = BindableProperty.Create(nameof(X2), typeof(double), typeof(Line));
    public static readonly BindableProperty Y2Property = BindableProperty.Create(nameof(Y2), typeof(double), typeof(Line));
    public Line() { }
    public Line(double x1, double y1, double x2, double y2) { X1 = x1; Y1 = y1; X2 = x2; Y2 = y2; }
    public double X1 { get => (double)GetValue(X1Property); set => SetValue(X1Property, value); }
    public double Y1 { get => (double)GetValue(Y1Property); set => SetValue(Y1Property, value); }
    public double X2 { get => (double)GetValue(X2Property); set => SetValue(X2Property, value); }
    public double Y2 { get => (double)GetValue(Y2Property); set => SetValue(Y2Property, value); }
}

/// <summary>
/// Unlike MAUI, RadiusX and RadiusY are plain properties here, with no bindable property behind
/// them, so bindings and styles cannot set them.
/// </summary>
public class Rectangle : Shape
{
    public double RadiusX { get; set; }
    public double RadiusY { get; set; }
}

public class RoundRectangle : Shape
{
    public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(RoundRectangle));
    public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
}

public class Ellipse : Shape { }
