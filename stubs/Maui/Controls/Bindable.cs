// Stand-in for Microsoft.Maui.Controls (bindable objects and bindings): BindableProperty, BindableObject, Binding, MultiBinding, IValueConverter.
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using Microsoft.Maui.Dispatching;

namespace Microsoft.Maui.Controls;

public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

public interface IValueConverter
{
    object Convert(object value, Type targetType, object parameter, CultureInfo culture);
    object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
}

public interface IMultiValueConverter
{
    object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);
    object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture);
}

public sealed class BindableProperty
{
    public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
    public delegate object CoerceValueDelegate(BindableObject bindable, object value);

    public string PropertyName { get; }
    public Type ReturnType { get; }
    public Type DeclaringType { get; }
    public object DefaultValue { get; }
    public BindingMode DefaultBindingMode { get; }
    internal BindingPropertyChangedDelegate Changed;
    internal CoerceValueDelegate Coerce;
    internal bool IsAttached;

    BindableProperty(string name, Type type, Type owner, object def, BindingMode mode)
    {
        PropertyName = name; ReturnType = type; DeclaringType = owner;
        DefaultValue = def ?? (type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null);
        DefaultBindingMode = mode == BindingMode.Default ? BindingMode.OneWay : mode;
    }

    /// <summary>
    /// validateValue and propertyChanging are taken as plain objects and never called in this stub,
    /// unlike MAUI, where a validateValue that returns false makes the set throw ArgumentException
    /// and propertyChanging runs before each change.
    /// </summary>
    public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
        BindingMode defaultBindingMode = BindingMode.OneWay, object validateValue = null,
        BindingPropertyChangedDelegate propertyChanged = null, object propertyChanging = null, CoerceValueDelegate coerceValue = null)
        => new(propertyName, returnType, declaringType, defaultValue, defaultBindingMode) { Changed = propertyChanged, Coerce = coerceValue };

    public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
        BindingMode defaultBindingMode = BindingMode.OneWay, object validateValue = null,
        BindingPropertyChangedDelegate propertyChanged = null, object propertyChanging = null, CoerceValueDelegate coerceValue = null)
        => new(propertyName, returnType, declaringType, defaultValue, defaultBindingMode) { Changed = propertyChanged, Coerce = coerceValue, IsAttached = true };

    public override string ToString() => DeclaringType.Name + "." + PropertyName;
}

/// <summary>Base of everything that holds bindable values; keeps values, bindings and the (inherited) BindingContext.</summary>
public abstract class BindableObject : INotifyPropertyChanged
{
    public static readonly BindableProperty BindingContextProperty =
        BindableProperty.Create(nameof(BindingContext), typeof(object), typeof(BindableObject));

    readonly Dictionary<BindableProperty, object> _values = new();
    readonly Dictionary<BindableProperty, BindingExpression> _bindings = new();
    object _context;
    bool _contextExplicit;
    readonly SynchronizationContext _createdOn = SynchronizationContext.Current;
    IDispatcher _dispatcher;

    public event PropertyChangedEventHandler PropertyChanged;
    public event PropertyChangingEventHandler PropertyChanging;
    public event EventHandler BindingContextChanged;

    public IDispatcher Dispatcher => _dispatcher ??= new Dispatching.Dispatcher(_createdOn);

    public object BindingContext
    {
        get => _context;
        set { _contextExplicit = value != null; SetContext(value); }
    }

    internal void SetInheritedBindingContext(object value)
    {
        if (_contextExplicit) return;
        SetContext(value);
    }

    public static void SetInheritedBindingContext(BindableObject bindable, object value) => bindable?.SetInheritedBindingContext(value);

    void SetContext(object value)
    {
        if (ReferenceEquals(_context, value)) return;
        _context = value;
        foreach (var b in _bindings.Values.ToList()) if (b.Binding is not Binding { Source: not null }) b.Apply();
        OnPropertyChanged(nameof(BindingContext));
        OnBindingContextChanged();
    }

    protected virtual void OnBindingContextChanged()
    {
        BindingContextChanged?.Invoke(this, EventArgs.Empty);
        foreach (var child in ContextChildren()) child?.SetInheritedBindingContext(_context);
    }

    /// <summary>The objects this one hands its BindingContext down to.</summary>
    internal virtual IEnumerable<BindableObject> ContextChildren() => Array.Empty<BindableObject>();

    public object GetValue(BindableProperty property)
    {
        if (property == BindingContextProperty) return _context;
        return _values.TryGetValue(property, out var v) ? v : property.DefaultValue;
    }

    public bool IsSet(BindableProperty property) => _values.ContainsKey(property);

    public void SetValue(BindableProperty property, object value) => SetValueCore(property, value, fromBinding: false);

    public void ClearValue(BindableProperty property)
    {
        if (_values.ContainsKey(property)) { var old = GetValue(property); _values.Remove(property); Changed(property, old, property.DefaultValue, false); }
    }

    internal void SetValueCore(BindableProperty property, object value, bool fromBinding)
    {
        if (property == BindingContextProperty) { BindingContext = value; return; }
        value = Coerce(value, property.ReturnType, property.DefaultValue);
        if (property.Coerce != null) value = property.Coerce(this, value);
        var old = GetValue(property);
        if (_values.ContainsKey(property) && Equals(old, value)) return;
        _values[property] = value;
        if (Equals(old, value)) return;
        Changed(property, old, value, fromBinding);
    }

    void Changed(BindableProperty property, object old, object value, bool fromBinding)
    {
        OnPropertyChanging(property.PropertyName);
        property.Changed?.Invoke(this, old, value);
        OnPropertyChanged(property.PropertyName);
        if (!fromBinding && _bindings.TryGetValue(property, out var b)) b.PushBack();
    }

    public void SetBinding(BindableProperty targetProperty, BindingBase binding)
    {
        if (_bindings.Remove(targetProperty, out var old)) old.Detach();
        var expr = new BindingExpression(this, targetProperty, binding);
        _bindings[targetProperty] = expr;
        expr.Apply();
    }

    public void RemoveBinding(BindableProperty targetProperty)
    {
        if (_bindings.Remove(targetProperty, out var old)) old.Detach();
    }

    public BindingBase GetBinding(BindableProperty targetProperty) => _bindings.TryGetValue(targetProperty, out var b) ? b.Binding : null;

    protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    protected virtual void OnPropertyChanging([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        => PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));

    /// <summary>Converts a value to the type a property or source member expects (invariant culture, as MAUI's binding does).</summary>
    internal static object Coerce(object value, Type type, object fallback = null)
    {
        if (type == null || type == typeof(object)) return value;
        var target = Nullable.GetUnderlyingType(type) ?? type;
        if (value == null) return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? fallback ?? Activator.CreateInstance(type) : null;
        if (type.IsInstanceOfType(value)) return value;
        if (target == typeof(string)) return System.Convert.ToString(value, CultureInfo.InvariantCulture);
        var conv = value.GetType().GetMethods(BindingFlags.Public | BindingFlags.Static)
            .Concat(target.GetMethods(BindingFlags.Public | BindingFlags.Static))
            .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == target && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
        if (conv != null) return conv.Invoke(null, new[] { value });
        try
        {
            if (target.IsEnum) return value is string s ? Enum.Parse(target, s, true) : Enum.ToObject(target, value);
            if (value is string str && string.IsNullOrWhiteSpace(str) && target.IsValueType) throw new FormatException();
            if (target == typeof(DateTime) && value is DateTimeOffset dto) return dto.DateTime;
            return System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
        catch (Exception e) when (e is FormatException or InvalidCastException or OverflowException or ArgumentException)
        {
            throw new InvalidCastException($"Cannot convert '{value}' ({value.GetType().Name}) to {type.Name}", e);
        }
    }
}

public abstract class BindingBase
{
    public BindingMode Mode { get; set; }
    public string StringFormat { get; set; }
    public object TargetNullValue { get; set; }
    public object FallbackValue { get; set; }
}

public sealed class Binding : BindingBase
{
    public const string SelfPath = ".";
    public Binding() { }
    public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null, string stringFormat = null, object source = null)
    { Path = path; Mode = mode; Converter = converter; ConverterParameter = converterParameter; StringFormat = stringFormat; Source = source; }
    public string Path { get; set; } = SelfPath;
    public object Source { get; set; }
    public IValueConverter Converter { get; set; }
    public object ConverterParameter { get; set; }
}

public sealed class MultiBinding : BindingBase
{
    public IList<BindingBase> Bindings { get; set; } = new List<BindingBase>();
    public IMultiValueConverter Converter { get; set; }
    public object ConverterParameter { get; set; }
}

/// <summary>One live binding: follows the source path (listening to INotifyPropertyChanged on every step) and writes the target; writes back for two-way.</summary>
internal sealed class BindingExpression
{
    readonly BindableObject _target;
    readonly BindableProperty _property;
    public readonly BindingBase Binding;
    readonly List<PathWatch> _watches = new();
    readonly List<BindingExpression> _parts = new(); // for MultiBinding
    bool _updating;
    object _leafOwner; PropertyInfo _leafProp;

    sealed record PathWatch(INotifyPropertyChanged Source, PropertyChangedEventHandler Handler);

    public BindingExpression(BindableObject target, BindableProperty property, BindingBase binding)
    { _target = target; _property = property; Binding = binding; }

    BindingMode Mode => Binding.Mode == BindingMode.Default ? _property.DefaultBindingMode : Binding.Mode;

    public void Detach()
    {
        foreach (var w in _watches) w.Source.PropertyChanged -= w.Handler;
        _watches.Clear();
        foreach (var p in _parts) p.Detach();
        _parts.Clear();
    }

    public void Apply()
    {
        Detach();
        if (Binding is MultiBinding mb) { ApplyMulti(mb); return; }
        var b = (Binding)Binding;
        object source = b.Source ?? _target.BindingContext;
        var ok = Resolve(source, b.Path, subscribe: Mode != BindingMode.OneTime, out var value);
        if (Mode == BindingMode.OneWayToSource) { PushBack(); return; }
        if (!ok) value = Binding.FallbackValue ?? _property.DefaultValue;
        else value = Format(value, b.Converter, b.ConverterParameter);
        Write(value);
    }

    object Format(object value, IValueConverter converter, object parameter)
    {
        if (converter != null) value = converter.Convert(value, _property.ReturnType, parameter, CultureInfo.CurrentCulture);
        if (value == null && Binding.TargetNullValue != null) value = Binding.TargetNullValue;
        if (Binding.StringFormat != null && value != null) value = string.Format(CultureInfo.CurrentCulture, Unescape(Binding.StringFormat), value);
        return value;
    }

    static string Unescape(string format) => format.StartsWith("{}") ? format[2..] : format;

    void Write(object value)
    {
        _updating = true;
        try
        {
            object v;
            try { v = BindableObject.Coerce(value, _property.ReturnType, _property.DefaultValue); }
            catch (InvalidCastException) { v = _property.DefaultValue; }
            _target.SetValueCore(_property, v, fromBinding: true);
        }
        finally { _updating = false; }
    }

    bool Resolve(object source, string path, bool subscribe, out object value)
    {
        _leafOwner = null; _leafProp = null;
        value = source;
        if (string.IsNullOrWhiteSpace(path) || path.Trim() == ".") return source != null;
        var parts = path.Split('.', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
        object cur = source;
        for (int i = 0; i < parts.Length; i++)
        {
            if (cur == null) { value = null; return false; }
            if (subscribe && cur is INotifyPropertyChanged inpc)
            {
                var name = parts[i];
                PropertyChangedEventHandler h = (_, e) =>
                {
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name || e.PropertyName == "Item[]") Reapply();
                };
                inpc.PropertyChanged += h;
                _watches.Add(new PathWatch(inpc, h));
            }
            // Indexer steps such as Items[0] find no property here and fail the whole path, and an
            // indexer property reached by name yields null, unlike MAUI, whose binding paths
            // accept indexers.
            var prop = cur.GetType().GetProperty(parts[i], BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
            if (prop == null)
            {
                // Public fields are followed as path steps here, unlike MAUI, which binds only to
                // properties.
                var field = cur.GetType().GetField(parts[i], BindingFlags.Public | BindingFlags.Instance);
                if (field == null) { value = null; return false; }
                cur = field.GetValue(cur);
                continue;
            }
            if (i == parts.Length - 1) { _leafOwner = cur; _leafProp = prop; }
            cur = prop.GetIndexParameters().Length == 0 ? prop.GetValue(cur) : null;
        }
        value = cur;
        return true;
    }

    void Reapply()
    {
        if (_updating) return;
        if (_target.Dispatcher.IsDispatchRequired) _target.Dispatcher.Dispatch(Apply);
        else Apply();
    }

    /// <summary>Target changed (not by this binding): write back to the source for TwoWay / OneWayToSource.</summary>
    public void PushBack()
    {
        // A MultiBinding never writes back here, unlike MAUI, which calls
        // IMultiValueConverter.ConvertBack for two-way multi-bindings.
        if (_updating || Binding is not Binding b) return;
        if (Mode != BindingMode.TwoWay && Mode != BindingMode.OneWayToSource) return;
        if (_leafProp == null) Resolve(b.Source ?? _target.BindingContext, b.Path, false, out _);
        if (_leafProp == null || !_leafProp.CanWrite || _leafOwner == null) return;
        var value = _target.GetValue(_property);
        if (b.Converter != null) value = b.Converter.ConvertBack(value, _leafProp.PropertyType, b.ConverterParameter, CultureInfo.CurrentCulture);
        object converted;
        try { converted = BindableObject.Coerce(value, _leafProp.PropertyType); }
        catch (InvalidCastException) { return; } // MAUI leaves the source alone when the text does not parse
        _updating = true;
        try { if (!Equals(_leafProp.GetValue(_leafOwner), converted)) _leafProp.SetValue(_leafOwner, converted); }
        finally { _updating = false; }
    }

    void ApplyMulti(MultiBinding mb)
    {
        var values = new object[mb.Bindings.Count];
        for (int i = 0; i < values.Length; i++)
        {
            // A nested MultiBinding is skipped and leaves null in its slot, unlike MAUI, which
            // evaluates a MultiBinding placed inside another.
            if (mb.Bindings[i] is not Binding child) continue;
            var src = child.Source ?? _target.BindingContext;
            var sub = new BindingExpression(_target, _property, child);
            sub.Resolve(src, child.Path, true, out var v);
            // re-evaluate the whole MultiBinding when one part changes
            foreach (var w in sub._watches) { w.Source.PropertyChanged -= w.Handler; PropertyChangedEventHandler h = (_, _) => Reapply(); w.Source.PropertyChanged += h; _watches.Add(new PathWatch(w.Source, h)); }
            values[i] = child.Converter != null ? child.Converter.Convert(v, typeof(object), child.ConverterParameter, CultureInfo.CurrentCulture) : v;
        }
        object result = mb.Converter != null
            ? mb.Converter.Convert(values, _property.ReturnType, mb.ConverterParameter, CultureInfo.CurrentCulture)
            : mb.StringFormat != null ? string.Format(CultureInfo.CurrentCulture, Unescape(mb.StringFormat), values) : values.FirstOrDefault();
        Write(result);
    }
}

public static class BindableObjectExtensions
{
    public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default,
        IValueConverter converter = null, string stringFormat = null)
        => self.SetBinding(targetProperty, new Binding(path, mode, converter, stringFormat: stringFormat));
}
