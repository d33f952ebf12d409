// Stand-in for Microsoft.Maui.Controls (item views): DataTemplate, ItemsView, SelectableItemsView, GroupableItemsView, CollectionView (one view per item, built from the template).
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Input;

namespace Microsoft.Maui.Controls;

public class ElementTemplate
{
    public Func<object> LoadTemplate { get; set; }

    /// <summary>Builds a new copy of the template's content (null for an empty template such as XAML's &lt;DataTemplate /&gt;).</summary>
    public object CreateContent() => LoadTemplate != null ? LoadTemplate() : throw new InvalidOperationException("LoadTemplate should not be null");
}

public class DataTemplate : ElementTemplate
{
    public DataTemplate() { }
    public DataTemplate(Func<object> loadTemplate) { LoadTemplate = loadTemplate; }
    public DataTemplate(Type type) { ArgumentNullException.ThrowIfNull(type); LoadTemplate = () => Activator.CreateInstance(type); }
}

public class SelectionChangedEventArgs(IReadOnlyList<object> previousSelection, IReadOnlyList<object> currentSelection) : EventArgs
{
    public IReadOnlyList<object> PreviousSelection { get; } = previousSelection;
    public IReadOnlyList<object> CurrentSelection { get; } = currentSelection;
}

public enum ItemsUpdatingScrollMode { KeepItemsInView, KeepScrollOffset, KeepLastItemInView }

/// <summary>Builds one view per item of ItemsSource (template content, BindingContext = item, Parent = this view); rebuilt when the source or template changes or the source raises CollectionChanged.</summary>
public abstract class ItemsView : View
{
    public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsView),
        propertyChanged: (b, o, n) => ((ItemsView)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));
    public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsView),
        propertyChanged: (b, o, n) => ((ItemsView)b).Rebuild());
    public static readonly BindableProperty EmptyViewProperty = BindableProperty.Create(nameof(EmptyView), typeof(object), typeof(ItemsView));

    readonly List<View> _itemViews = new();
    readonly List<View> _headerViews = new();
    readonly List<INotifyCollectionChanged> _watched = new();

    public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
    public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
    public object EmptyView { get => GetValue(EmptyViewProperty); set => SetValue(EmptyViewProperty, value); }
    public DataTemplate EmptyViewTemplate { get; set; }
    public int RemainingItemsThreshold { get; set; } = -1;
    public ItemsUpdatingScrollMode ItemsUpdatingScrollMode { get; set; }
    /// <summary>
    /// In this stub, this event is never raised, whatever RemainingItemsThreshold is set to.
    /// </summary>
    public event EventHandler RemainingItemsThresholdReached;

    /// <summary>Stub-only: the views built for the items (in order; group headers not included).</summary>
    public IReadOnlyList<View> ItemViews => _itemViews;
    /// <summary>Stub-only: the views built for group headers (grouped CollectionView).</summary>
    public IReadOnlyList<View> GroupHeaderViews => _headerViews;

    /// <summary>
    /// Both ScrollTo overloads do nothing in this stub. In MAUI they raise ScrollToRequested and
    /// scroll the platform view.
    /// </summary>
    public void ScrollTo(int index, int groupIndex = -1, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true) { }
    public void ScrollTo(object item, object group = null, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true) { }

    void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue) => Rebuild();

    internal virtual bool Grouped => false;
    internal virtual DataTemplate GroupHeaderTemplateUsed => null;

    internal void Rebuild()
    {
        foreach (var w in _watched) w.CollectionChanged -= SourceCollectionChanged;
        _watched.Clear();
        foreach (var v in _itemViews.Concat(_headerViews)) Orphan(v);
        _itemViews.Clear();
        _headerViews.Clear();

        var source = ItemsSource;
        if (source == null) { OnItemsRebuilt(); return; }
        if (source is INotifyCollectionChanged ncc) { ncc.CollectionChanged += SourceCollectionChanged; _watched.Add(ncc); }
        foreach (var item in source.Cast<object>().ToList())
        {
            if (Grouped && item is IEnumerable group and not string)
            {
                if (GroupHeaderTemplateUsed != null) Build(_headerViews, GroupHeaderTemplateUsed, item);
                if (group is INotifyCollectionChanged g) { g.CollectionChanged += SourceCollectionChanged; _watched.Add(g); }
                foreach (var child in group.Cast<object>().ToList()) Build(_itemViews, ItemTemplate, child);
            }
            else Build(_itemViews, ItemTemplate, item);
        }
        OnItemsRebuilt();
    }

    internal virtual void OnItemsRebuilt() { }

    /// <summary>Adds the view built for the item, unless the template is empty (its content null).</summary>
    void Build(List<View> into, DataTemplate template, object item)
    {
        var content = template == null ? null : template.CreateContent();
        if (template != null && content == null) return;
        View view = content as View ?? new Label { Text = item?.ToString() };
        view.BindingContext = item;
        Adopt(view);
        into.Add(view);
    }

    /// <summary>
    /// In this stub, any change to the source or to a watched group discards every item view and
    /// builds new ones, so views held across a change are orphaned. MAUI updates only the affected
    /// items.
    /// </summary>
    void SourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (Dispatcher.IsDispatchRequired) Dispatcher.Dispatch(Rebuild); else Rebuild();
    }

    public override IEnumerable<Element> LogicalChildren => _headerViews.Concat(_itemViews).Concat(base.LogicalChildren);
}

public abstract class StructuredItemsView : ItemsView
{
    public object Header { get; set; }
    public object Footer { get; set; }
    public DataTemplate HeaderTemplate { get; set; }
    public DataTemplate FooterTemplate { get; set; }
}

public class SelectableItemsView : StructuredItemsView
{
    public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(SelectableItemsView),
        SelectionMode.None, propertyChanged: (b, o, n) => ((SelectableItemsView)b).OnSelectionModeChanged());
    public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SelectableItemsView), null, BindingMode.TwoWay,
        propertyChanged: (b, o, n) => ((SelectableItemsView)b).OnSelectedItemChanged(o, n));
    public static readonly BindableProperty SelectionChangedCommandProperty = BindableProperty.Create(nameof(SelectionChangedCommand), typeof(ICommand), typeof(SelectableItemsView));
    public static readonly BindableProperty SelectionChangedCommandParameterProperty = BindableProperty.Create(nameof(SelectionChangedCommandParameter), typeof(object), typeof(SelectableItemsView));

    ObservableCollection<object> _selectedItems;
    List<object> _lastSelection = new();
    bool _syncing;

    public SelectableItemsView() { SelectedItems = new ObservableCollection<object>(); }

    public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
    public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
    public ICommand SelectionChangedCommand { get => (ICommand)GetValue(SelectionChangedCommandProperty); set => SetValue(SelectionChangedCommandProperty, value); }
    public object SelectionChangedCommandParameter { get => GetValue(SelectionChangedCommandParameterProperty); set => SetValue(SelectionChangedCommandParameterProperty, value); }

    public IList<object> SelectedItems
    {
        get => _selectedItems;
        set
        {
            if (_selectedItems != null) _selectedItems.CollectionChanged -= SelectedItemsChanged;
            _selectedItems = new ObservableCollection<object>(value ?? new List<object>());
            _selectedItems.CollectionChanged += SelectedItemsChanged;
            SelectedItemsChanged(null, null);
        }
    }

    public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

    void OnSelectedItemChanged(object oldValue, object newValue)
    {
        if (SelectionMode != SelectionMode.Single) return;
        _syncing = true;
        try { _selectedItems.Clear(); if (newValue != null) _selectedItems.Add(newValue); }
        finally { _syncing = false; }
        Raise();
    }

    void SelectedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (_syncing || SelectionMode != SelectionMode.Multiple) return;
        Raise();
    }

    void OnSelectionModeChanged()
    {
        if (SelectionMode == SelectionMode.None) { SelectedItem = null; _selectedItems.Clear(); }
    }

    void Raise()
    {
        var previous = _lastSelection;
        var current = _selectedItems.ToList();
        if (previous.SequenceEqual(current)) return;
        _lastSelection = current;
        OnSelectionChanged(new SelectionChangedEventArgs(previous, current));
        if (SelectionChangedCommand?.CanExecute(SelectionChangedCommandParameter) ?? false) SelectionChangedCommand.Execute(SelectionChangedCommandParameter);
        SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(previous, current));
    }

    protected virtual void OnSelectionChanged(SelectionChangedEventArgs args) { }
}

public class GroupableItemsView : SelectableItemsView
{
    public static readonly BindableProperty IsGroupedProperty = BindableProperty.Create(nameof(IsGrouped), typeof(bool), typeof(GroupableItemsView),
        propertyChanged: (b, o, n) => ((ItemsView)b).Rebuild());
    public static readonly BindableProperty GroupHeaderTemplateProperty = BindableProperty.Create(nameof(GroupHeaderTemplate), typeof(DataTemplate), typeof(GroupableItemsView),
        propertyChanged: (b, o, n) => ((ItemsView)b).Rebuild());
    /// <summary>
    /// In this stub, no footer views are built from this template. Rebuild makes only header and
    /// item views.
    /// </summary>
    public static readonly BindableProperty GroupFooterTemplateProperty = BindableProperty.Create(nameof(GroupFooterTemplate), typeof(DataTemplate), typeof(GroupableItemsView));
    public bool IsGrouped { get => (bool)GetValue(IsGroupedProperty); set => SetValue(IsGroupedProperty, value); }
    public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }
    public DataTemplate GroupFooterTemplate { get => (DataTemplate)GetValue(GroupFooterTemplateProperty); set => SetValue(GroupFooterTemplateProperty, value); }
    internal override bool Grouped => IsGrouped;
    internal override DataTemplate GroupHeaderTemplateUsed => GroupHeaderTemplate;
}

public class ReorderableItemsView : GroupableItemsView
{
    public bool CanReorderItems { get; set; }
}

public class CollectionView : ReorderableItemsView { }
