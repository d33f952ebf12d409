// Stand-in for Microsoft.Maui.Controls (controls): Label/Span, Button, ImageButton, Image, inputs (Entry, Editor, SearchBar), CheckBox, Switch, RadioButton, DatePicker, Picker, ActivityIndicator, ProgressBar, menu and swipe items.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Input;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Controls;

public class TextChangedEventArgs(string oldTextValue, string newTextValue) : EventArgs
{
    public string OldTextValue { get; } = oldTextValue;
    public string NewTextValue { get; } = newTextValue;
}

public class ToggledEventArgs(bool value) : EventArgs { public bool Value { get; } = value; }
public class CheckedChangedEventArgs(bool value) : EventArgs { public bool Value { get; } = value; }

public class DateChangedEventArgs(DateTime oldDate, DateTime newDate) : EventArgs
{
    public DateTime OldDate { get; } = oldDate;
    public DateTime NewDate { get; } = newDate;
}

// ---- text ----
[ContentProperty(nameof(Text))]
public class Label : View
{
    public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Label));
    public static readonly BindableProperty FormattedTextProperty = BindableProperty.Create(nameof(FormattedText), typeof(FormattedString), typeof(Label),
        propertyChanged: (b, o, n) => ((Element)b).ReplaceChild(o, n));
    public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(Label));
    public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(Label), 14.0);
    public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create(nameof(FontAttributes), typeof(FontAttributes), typeof(Label));
    public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(Label));
    public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(Label));
    public static readonly BindableProperty VerticalTextAlignmentProperty = BindableProperty.Create(nameof(VerticalTextAlignment), typeof(TextAlignment), typeof(Label));
    public static readonly BindableProperty LineBreakModeProperty = BindableProperty.Create(nameof(LineBreakMode), typeof(LineBreakMode), typeof(Label), LineBreakMode.WordWrap);
    public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Label));
    public static readonly BindableProperty MaxLinesProperty = BindableProperty.Create(nameof(MaxLines), typeof(int), typeof(Label), -1);
    public static readonly BindableProperty TextDecorationsProperty = BindableProperty.Create(nameof(TextDecorations), typeof(TextDecorations), typeof(Label));

    public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    public FormattedString FormattedText { get => (FormattedString)GetValue(FormattedTextProperty); set => SetValue(FormattedTextProperty, value); }
    public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
    public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
    public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
    public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
    public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
    public LineBreakMode LineBreakMode { get => (LineBreakMode)GetValue(LineBreakModeProperty); set => SetValue(LineBreakModeProperty, value); }
    public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
    public int MaxLines { get => (int)GetValue(MaxLinesProperty); set => SetValue(MaxLinesProperty, value); }
    public TextDecorations TextDecorations { get => (TextDecorations)GetValue(TextDecorationsProperty); set => SetValue(TextDecorationsProperty, value); }

    /// <summary>Stub-only: the text as displayed (Text, or the spans of FormattedText joined).</summary>
    public string DisplayedText => FormattedText != null ? string.Concat(FormattedText.Spans.Select(s => s.Text)) : Text;

    public override IEnumerable<Element> LogicalChildren => (FormattedText == null ? [] : new Element[] { FormattedText }).Concat(base.LogicalChildren);
}

[ContentProperty(nameof(Spans))]
public class FormattedString : Element
{
    readonly ElementCollection<Span> _spans;
    public FormattedString() { _spans = new ElementCollection<Span>(this); }
    public IList<Span> Spans => _spans;
    public override IEnumerable<Element> LogicalChildren => _spans;
    public override string ToString() => string.Concat(_spans.Select(s => s.Text));
    public static implicit operator FormattedString(string text) => new() { Spans = { new Span { Text = text } } };
}

[ContentProperty(nameof(Text))]
public class Span : Element
{
    public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Span), "");
    public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(Span));
    public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(Span));
    public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(Span), 14.0);
    public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create(nameof(FontAttributes), typeof(FontAttributes), typeof(Span));
    public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
    public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
    public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
    public IList<IGestureRecognizer> GestureRecognizers { get; } = new List<IGestureRecognizer>();
}

// ---- buttons ----
public class Button : View
{
    public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Button));
    public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(Button));
    public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(Button), 14.0);
    public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create(nameof(FontAttributes), typeof(FontAttributes), typeof(Button));
    public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(Button));
    public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(Button), -1.0);
    public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(int), typeof(Button), -1);
    public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Button));
    public static readonly BindableProperty LineBreakModeProperty = BindableProperty.Create(nameof(LineBreakMode), typeof(LineBreakMode), typeof(Button));
    public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(Button));
    public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(Button));
    public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(Button));

    public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
    public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
    public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
    public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
    public int CornerRadius { get => (int)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
    public LineBreakMode LineBreakMode { get => (LineBreakMode)GetValue(LineBreakModeProperty); set => SetValue(LineBreakModeProperty, value); }
    public ImageSource ImageSource { get => (ImageSource)GetValue(ImageSourceProperty); set => SetValue(ImageSourceProperty, value); }
    public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
    public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

    public event EventHandler Clicked;
    public event EventHandler Pressed;
    public event EventHandler Released;

    /// <summary>A tap on the button: Pressed, Released, Command, Clicked (nothing when disabled or hidden).</summary>
    public void SendClicked()
    {
        // Unlike MAUI, whose SendClicked only runs Command (when CanExecute allows) and raises
        // Clicked if the button is enabled, this stub also raises Pressed and Released first, and
        // it does nothing while the button is hidden.
        if (!IsEnabled || !IsVisible) return;
        Pressed?.Invoke(this, EventArgs.Empty);
        Released?.Invoke(this, EventArgs.Empty);
        if (Command?.CanExecute(CommandParameter) ?? false) Command.Execute(CommandParameter);
        Clicked?.Invoke(this, EventArgs.Empty);
    }
}

public class ImageButton : View
{
    public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(ImageButton));
    public static readonly BindableProperty AspectProperty = BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(ImageButton));
    public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(ImageButton));
    public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(ImageButton), -1.0);
    public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(int), typeof(ImageButton), -1);
    public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(ImageButton));
    public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ImageButton));
    public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(ImageButton));

    public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
    public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
    public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
    public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
    public int CornerRadius { get => (int)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
    public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
    public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

    public event EventHandler Clicked;
    public event EventHandler Pressed;
    public event EventHandler Released;

    /// <summary>
    /// As with Button here, this raises Pressed and Released before Clicked and skips hidden
    /// buttons, which MAUI's ImageButton.SendClicked does not do.
    /// </summary>
    public void SendClicked()
    {
        if (!IsEnabled || !IsVisible) return;
        Pressed?.Invoke(this, EventArgs.Empty);
        Released?.Invoke(this, EventArgs.Empty);
        if (Command?.CanExecute(CommandParameter) ?? false) Command.Execute(CommandParameter);
        Clicked?.Invoke(this, EventArgs.Empty);
    }
}

public class Image : View
{
    public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(Image));
    public static readonly BindableProperty AspectProperty = BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(Image));
    public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
    public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
}

public class ActivityIndicator : View
{
    public static readonly BindableProperty IsRunningProperty = BindableProperty.Create(nameof(IsRunning), typeof(bool), typeof(ActivityIndicator));
    public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(ActivityIndicator));
    public bool IsRunning { get => (bool)GetValue(IsRunningProperty); set => SetValue(IsRunningProperty, value); }
    public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
}

public class ProgressBar : View
{
    public static readonly BindableProperty ProgressProperty = BindableProperty.Create(nameof(Progress), typeof(double), typeof(ProgressBar),
        coerceValue: (_, v) => Math.Clamp((double)v, 0, 1));
    public static readonly BindableProperty ProgressColorProperty = BindableProperty.Create(nameof(ProgressColor), typeof(Color), typeof(ProgressBar));
    public double Progress { get => (double)GetValue(ProgressProperty); set => SetValue(ProgressProperty, value); }
    public Color ProgressColor { get => (Color)GetValue(ProgressColorProperty); set => SetValue(ProgressColorProperty, value); }

    /// <summary>Sets Progress to the end value at once (no animation frames) and completes.</summary>
    public Task<bool> ProgressTo(double value, uint length, Easing easing) { Progress = value; return Task.FromResult(true); }
}

// ---- text input ----
public abstract class InputView : View
{
    public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(InputView), null, BindingMode.TwoWay,
        propertyChanged: (b, o, n) => ((InputView)b).OnTextChanged((string)o, (string)n));
    public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(InputView));
    public static readonly BindableProperty PlaceholderColorProperty = BindableProperty.Create(nameof(PlaceholderColor), typeof(Color), typeof(InputView));
    public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(InputView));
    public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(InputView), 14.0);
    public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create(nameof(FontAttributes), typeof(FontAttributes), typeof(InputView));
    public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(InputView), Keyboard.Default);
    public static readonly BindableProperty IsReadOnlyProperty = BindableProperty.Create(nameof(IsReadOnly), typeof(bool), typeof(InputView));
    public static readonly BindableProperty MaxLengthProperty = BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(InputView), int.MaxValue);
    public static readonly BindableProperty IsSpellCheckEnabledProperty = BindableProperty.Create(nameof(IsSpellCheckEnabled), typeof(bool), typeof(InputView), true);
    public static readonly BindableProperty IsTextPredictionEnabledProperty = BindableProperty.Create(nameof(IsTextPredictionEnabled), typeof(bool), typeof(InputView), true);

    public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
    public Color PlaceholderColor { get => (Color)GetValue(PlaceholderColorProperty); set => SetValue(PlaceholderColorProperty, value); }
    public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
    public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
    public Keyboard Keyboard { get => (Keyboard)GetValue(KeyboardProperty); set => SetValue(KeyboardProperty, value); }
    public bool IsReadOnly { get => (bool)GetValue(IsReadOnlyProperty); set => SetValue(IsReadOnlyProperty, value); }
    public int MaxLength { get => (int)GetValue(MaxLengthProperty); set => SetValue(MaxLengthProperty, value); }
    public bool IsSpellCheckEnabled { get => (bool)GetValue(IsSpellCheckEnabledProperty); set => SetValue(IsSpellCheckEnabledProperty, value); }
    public bool IsTextPredictionEnabled { get => (bool)GetValue(IsTextPredictionEnabledProperty); set => SetValue(IsTextPredictionEnabledProperty, value); }

    public event EventHandler<TextChangedEventArgs> TextChanged;
    protected virtual void OnTextChanged(string oldValue, string newValue) => TextChanged?.Invoke(this, new TextChangedEventArgs(oldValue, newValue));
}

public class Entry : InputView
{
    public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(Entry));
    public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(Entry));
    public static readonly BindableProperty VerticalTextAlignmentProperty = BindableProperty.Create(nameof(VerticalTextAlignment), typeof(TextAlignment), typeof(Entry), TextAlignment.Center);
    public static readonly BindableProperty ClearButtonVisibilityProperty = BindableProperty.Create(nameof(ClearButtonVisibility), typeof(ClearButtonVisibility), typeof(Entry));
    public static readonly BindableProperty ReturnTypeProperty = BindableProperty.Create(nameof(ReturnType), typeof(ReturnType), typeof(Entry));
    public bool IsPassword { get => (bool)GetValue(IsPasswordProperty); set => SetValue(IsPasswordProperty, value); }
    public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
    public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
    public ClearButtonVisibility ClearButtonVisibility { get => (ClearButtonVisibility)GetValue(ClearButtonVisibilityProperty); set => SetValue(ClearButtonVisibilityProperty, value); }
    public ReturnType ReturnType { get => (ReturnType)GetValue(ReturnTypeProperty); set => SetValue(ReturnTypeProperty, value); }
    /// <summary>
    /// SendCompleted raises only this event; MAUI's Entry also runs its ReturnCommand on
    /// completion, and this stub has no ReturnCommand.
    /// </summary>
    public event EventHandler Completed;
    /// <summary>The user pressed the return key.</summary>
    public void SendCompleted() { if (IsEnabled) Completed?.Invoke(this, EventArgs.Empty); }
}

public enum EditorAutoSizeOption { Disabled, TextChanges }

public class Editor : InputView
{
    public static readonly BindableProperty AutoSizeProperty = BindableProperty.Create(nameof(AutoSize), typeof(EditorAutoSizeOption), typeof(Editor));
    public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(Editor));
    public static readonly BindableProperty VerticalTextAlignmentProperty = BindableProperty.Create(nameof(VerticalTextAlignment), typeof(TextAlignment), typeof(Editor));
    public EditorAutoSizeOption AutoSize { get => (EditorAutoSizeOption)GetValue(AutoSizeProperty); set => SetValue(AutoSizeProperty, value); }
    public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
    public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
    public event EventHandler Completed;
    public void SendCompleted() { if (IsEnabled) Completed?.Invoke(this, EventArgs.Empty); }
}

public class SearchBar : InputView
{
    public static readonly BindableProperty SearchCommandProperty = BindableProperty.Create(nameof(SearchCommand), typeof(ICommand), typeof(SearchBar));
    public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(SearchBar));
    public static readonly BindableProperty VerticalTextAlignmentProperty = BindableProperty.Create(nameof(VerticalTextAlignment), typeof(TextAlignment), typeof(SearchBar));
    public ICommand SearchCommand { get => (ICommand)GetValue(SearchCommandProperty); set => SetValue(SearchCommandProperty, value); }
    /// <summary>
    /// This is a plain property here, so it cannot be the target of a binding, unlike MAUI, where
    /// SearchCommandParameter is a bindable property.
    /// </summary>
    public object SearchCommandParameter { get; set; }
    public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
    public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
    public event EventHandler SearchButtonPressed;
    public void OnSearchButtonPressed()
    {
        if (!IsEnabled) return;
        // In MAUI, a SearchCommand whose CanExecute returns false ends the call, so
        // SearchButtonPressed is not raised either; here the event is raised anyway.
        if (SearchCommand?.CanExecute(SearchCommandParameter) ?? false) SearchCommand.Execute(SearchCommandParameter);
        SearchButtonPressed?.Invoke(this, EventArgs.Empty);
    }
}

// ---- toggles ----
public class CheckBox : View
{
    public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay,
        propertyChanged: (b, o, n) => ((CheckBox)b).CheckedChanged?.Invoke(b, new CheckedChangedEventArgs((bool)n)));
    public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(CheckBox));
    public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
    public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
    public event EventHandler<CheckedChangedEventArgs> CheckedChanged;
}

public class Switch : View
{
    public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(Switch), false, BindingMode.TwoWay,
        propertyChanged: (b, o, n) => ((Switch)b).Toggled?.Invoke(b, new ToggledEventArgs((bool)n)));
    public static readonly BindableProperty OnColorProperty = BindableProperty.Create(nameof(OnColor), typeof(Color), typeof(Switch));
    public static readonly BindableProperty ThumbColorProperty = BindableProperty.Create(nameof(ThumbColor), typeof(Color), typeof(Switch));
    public bool IsToggled { get => (bool)GetValue(IsToggledProperty); set => SetValue(IsToggledProperty, value); }
    public Color OnColor { get => (Color)GetValue(OnColorProperty); set => SetValue(OnColorProperty, value); }
    public Color ThumbColor { get => (Color)GetValue(ThumbColorProperty); set => SetValue(ThumbColorProperty, value); }
    public event EventHandler<ToggledEventArgs> Toggled;
}

public class RadioButton : View
{
    public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(RadioButton), false, BindingMode.TwoWay,
        propertyChanged: (b, o, n) => ((RadioButton)b).OnIsCheckedChanged((bool)n));
    public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(object), typeof(RadioButton));
    public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(object), typeof(RadioButton));
    public static readonly BindableProperty GroupNameProperty = BindableProperty.Create(nameof(GroupName), typeof(string), typeof(RadioButton));
    public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(RadioButton));
    public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(RadioButton), 14.0);

    public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
    public object Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
    public string GroupName { get => (string)GetValue(GroupNameProperty); set => SetValue(GroupNameProperty, value); }
    public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
    public event EventHandler<CheckedChangedEventArgs> CheckedChanged;

    void OnIsCheckedChanged(bool value)
    {
        if (value)
        {
            // only one button of a group is checked: same GroupName under the same page (or, without a name, the same parent)
            IEnumerable<Element> scope;
            if (string.IsNullOrEmpty(GroupName)) scope = Parent?.LogicalChildren ?? [];
            else { Element root = this; while (root.Parent != null && root is not Page) root = root.Parent; scope = root.Descendants(); }
            foreach (var other in scope.OfType<RadioButton>().Where(r => r != this && r.IsChecked && r.GroupName == GroupName).ToList())
                other.IsChecked = false;
        }
        CheckedChanged?.Invoke(this, new CheckedChangedEventArgs(value));
    }
}

// ---- pickers ----
public class DatePicker : View
{
    /// <summary>
    /// The DateTime.Today default is read once, when the type is initialised, and shared by every
    /// picker; MAUI computes it per picker through a default value creator.
    /// </summary>
    public static readonly BindableProperty DateProperty = BindableProperty.Create(nameof(Date), typeof(DateTime), typeof(DatePicker), DateTime.Today, BindingMode.TwoWay,
        propertyChanged: (b, o, n) => ((DatePicker)b).DateSelected?.Invoke(b, new DateChangedEventArgs((DateTime)o, (DateTime)n)),
        coerceValue: (b, v) => ((DatePicker)b).Clamp(((DateTime)v).Date));
    /// <summary>
    /// In this stub, changing MinimumDate or MaximumDate leaves an out-of-range Date where it is,
    /// and a minimum later than the maximum is accepted. MAUI rejects such a minimum or maximum and
    /// moves Date into the new range.
    /// </summary>
    public static readonly BindableProperty MinimumDateProperty = BindableProperty.Create(nameof(MinimumDate), typeof(DateTime), typeof(DatePicker), new DateTime(1900, 1, 1));
    public static readonly BindableProperty MaximumDateProperty = BindableProperty.Create(nameof(MaximumDate), typeof(DateTime), typeof(DatePicker), new DateTime(2100, 12, 31));
    public static readonly BindableProperty FormatProperty = BindableProperty.Create(nameof(Format), typeof(string), typeof(DatePicker), "d");
    public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(DatePicker));
    public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(DatePicker), 14.0);

    public DateTime Date { get => (DateTime)GetValue(DateProperty); set => SetValue(DateProperty, value); }
    public DateTime MinimumDate { get => (DateTime)GetValue(MinimumDateProperty); set => SetValue(MinimumDateProperty, value); }
    public DateTime MaximumDate { get => (DateTime)GetValue(MaximumDateProperty); set => SetValue(MaximumDateProperty, value); }
    public string Format { get => (string)GetValue(FormatProperty); set => SetValue(FormatProperty, value); }
    public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
    public event EventHandler<DateChangedEventArgs> DateSelected;

    DateTime Clamp(DateTime d) => d < MinimumDate ? MinimumDate : d > MaximumDate ? MaximumDate : d;
}

/// <summary>Picker: Items (strings) or ItemsSource (+ ItemDisplayBinding); SelectedIndex and SelectedItem kept consistent.</summary>
public class Picker : View
{
    public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Picker));
    public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(Picker),
        propertyChanged: (b, o, n) => ((Picker)b).OnItemsSourceChanged((IList)o, (IList)n));
    public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(Picker), -1, BindingMode.TwoWay,
        propertyChanged: (b, o, n) => ((Picker)b).OnSelectedIndexChanged(),
        coerceValue: (b, v) => Math.Clamp((int)v, -1, ((Picker)b).Count - 1));
    public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(Picker), null, BindingMode.TwoWay,
        propertyChanged: (b, o, n) => ((Picker)b).OnSelectedItemChanged(n));
    public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(Picker));
    public static readonly BindableProperty TitleColorProperty = BindableProperty.Create(nameof(TitleColor), typeof(Color), typeof(Picker));
    public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(Picker), 14.0);
    public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(Picker));
    public static readonly BindableProperty VerticalTextAlignmentProperty = BindableProperty.Create(nameof(VerticalTextAlignment), typeof(TextAlignment), typeof(Picker), TextAlignment.Center);

    readonly ObservableCollection<string> _items = new();
    bool _syncing;

    public Picker()
    {
        _items.CollectionChanged += (_, _) => { if (ItemsSource == null) Resync(); };
    }

    public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
    public IList<string> Items => _items;
    public IList ItemsSource { get => (IList)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
    public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
    public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
    /// <summary>
    /// A plain property here, so setting it after ItemsSource does not rebuild Items; MAUI's Picker
    /// refreshes its display items when ItemDisplayBinding changes.
    /// </summary>
    public BindingBase ItemDisplayBinding { get; set; }
    public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    public Color TitleColor { get => (Color)GetValue(TitleColorProperty); set => SetValue(TitleColorProperty, value); }
    public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
    public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
    public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }

    public event EventHandler SelectedIndexChanged;

    int Count => ItemsSource?.Count ?? _items.Count;
    object ItemAt(int i) => i < 0 || i >= Count ? null : ItemsSource != null ? ItemsSource[i] : _items[i];

    /// <summary>The text shown for an item (ItemDisplayBinding path if set, else ToString()).</summary>
    public string GetDisplayText(object item)
    {
        if (item == null) return null;
        // Only the binding's Path is used. Each dot-separated part is read as a public property by
        // reflection, and a missing part gives null. A Converter, StringFormat or indexer path,
        // which MAUI's binding engine would apply, is ignored.
        if (ItemDisplayBinding is Binding { Path: { Length: > 0 } path } && path != ".")
        {
            object cur = item;
            foreach (var part in path.Split('.')) cur = cur?.GetType().GetProperty(part)?.GetValue(cur);
            return cur?.ToString();
        }
        return item.ToString();
    }

    void OnItemsSourceChanged(IList oldValue, IList newValue)
    {
        if (oldValue is INotifyCollectionChanged o) o.CollectionChanged -= SourceChanged;
        if (newValue is INotifyCollectionChanged n) n.CollectionChanged += SourceChanged;
        _syncing = true;
        try { _items.Clear(); if (newValue != null) foreach (var x in newValue) _items.Add(GetDisplayText(x)); }
        finally { _syncing = false; }
        Resync();
    }

    void SourceChanged(object sender, NotifyCollectionChangedEventArgs e) => OnItemsSourceChanged(null, ItemsSource);

    /// <summary>After the list changed: keep the selected item if it is still there, else clamp the index.</summary>
    void Resync()
    {
        if (_syncing) return;
        var item = SelectedItem;
        int idx = -1;
        if (item != null) for (int i = 0; i < Count; i++) if (Equals(ItemAt(i), item)) { idx = i; break; }
        if (idx >= 0) SelectedIndex = idx;
        else { var clamped = Math.Clamp(SelectedIndex, -1, Count - 1); SetValue(SelectedIndexProperty, clamped); _syncing = true; try { SelectedItem = ItemAt(clamped); } finally { _syncing = false; } }
    }

    void OnSelectedIndexChanged()
    {
        if (!_syncing)
        {
            _syncing = true;
            try { SelectedItem = ItemAt(SelectedIndex); } finally { _syncing = false; }
        }
        SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
    }

    void OnSelectedItemChanged(object item)
    {
        if (_syncing) return;
        int idx = -1;
        for (int i = 0; i < Count; i++) if (Equals(ItemAt(i), item)) { idx = i; break; }
        _syncing = true;
        try { SelectedIndex = idx; } finally { _syncing = false; }
    }
}

// ---- menu and swipe items ----
public class MenuItem : Element
{
    public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(MenuItem));
    public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(MenuItem));
    public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(MenuItem));
    public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(MenuItem));
    public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(MenuItem), true);
    public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
    public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
    public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
    public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
    public event EventHandler Clicked;

    public void SendClicked()
    {
        if (!IsEnabled) return;
        if (Command?.CanExecute(CommandParameter) ?? false) Command.Execute(CommandParameter);
        Clicked?.Invoke(this, EventArgs.Empty);
    }
}

public interface ISwipeItem { }

public class SwipeItem : MenuItem, ISwipeItem
{
    public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(SwipeItem));
    public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(SwipeItem), true);
    public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
    public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
    public event EventHandler<EventArgs> Invoked;

    /// <summary>Stub-only: the user swiped and tapped this item: Command, Clicked, Invoked.</summary>
    public void SendInvoked()
    {
        if (!IsEnabled || !IsVisible) return;
        SendClicked();
        Invoked?.Invoke(this, EventArgs.Empty);
    }
}

public enum SwipeMode { Reveal, Execute }

[ContentProperty(nameof(Items))]
public class SwipeItems : Element, IList<ISwipeItem>
{
    readonly ElementCollection<ISwipeItem> _items;
    public SwipeItems() { _items = new ElementCollection<ISwipeItem>(this); }
    public SwipeItems(IEnumerable<ISwipeItem> items) : this() { foreach (var i in items) _items.Add(i); }
    public SwipeMode Mode { get; set; }
    public IList<ISwipeItem> Items => _items;
    public override IEnumerable<Element> LogicalChildren => _items.OfType<Element>();

    public ISwipeItem this[int index] { get => _items[index]; set => _items[index] = value; }
    public int Count => _items.Count;
    public bool IsReadOnly => false;
    public void Add(ISwipeItem item) => _items.Add(item);
    public void Clear() => _items.Clear();
    public bool Contains(ISwipeItem item) => _items.Contains(item);
    public void CopyTo(ISwipeItem[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);
    public IEnumerator<ISwipeItem> GetEnumerator() => _items.GetEnumerator();
    public int IndexOf(ISwipeItem item) => _items.IndexOf(item);
    public void Insert(int index, ISwipeItem item) => _items.Insert(index, item);
    public bool Remove(ISwipeItem item) => _items.Remove(item);
    public void RemoveAt(int index) => _items.RemoveAt(index);
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public class SwipeView : ContentView
{
    public static readonly BindableProperty LeftItemsProperty = BindableProperty.Create(nameof(LeftItems), typeof(SwipeItems), typeof(SwipeView),
        propertyChanged: (b, o, n) => ((Element)b).ReplaceChild(o, n));
    public static readonly BindableProperty RightItemsProperty = BindableProperty.Create(nameof(RightItems), typeof(SwipeItems), typeof(SwipeView),
        propertyChanged: (b, o, n) => ((Element)b).ReplaceChild(o, n));
    public static readonly BindableProperty TopItemsProperty = BindableProperty.Create(nameof(TopItems), typeof(SwipeItems), typeof(SwipeView),
        propertyChanged: (b, o, n) => ((Element)b).ReplaceChild(o, n));
    public static readonly BindableProperty BottomItemsProperty = BindableProperty.Create(nameof(BottomItems), typeof(SwipeItems), typeof(SwipeView),
        propertyChanged: (b, o, n) => ((Element)b).ReplaceChild(o, n));

    public SwipeView()
    {
        LeftItems = new SwipeItems(); RightItems = new SwipeItems(); TopItems = new SwipeItems(); BottomItems = new SwipeItems();
    }

    public SwipeItems LeftItems { get => (SwipeItems)GetValue(LeftItemsProperty); set => SetValue(LeftItemsProperty, value); }
    public SwipeItems RightItems { get => (SwipeItems)GetValue(RightItemsProperty); set => SetValue(RightItemsProperty, value); }
    public SwipeItems TopItems { get => (SwipeItems)GetValue(TopItemsProperty); set => SetValue(TopItemsProperty, value); }
    public SwipeItems BottomItems { get => (SwipeItems)GetValue(BottomItemsProperty); set => SetValue(BottomItemsProperty, value); }
    /// <summary>
    /// Open and Close have empty bodies here: no items are revealed, no state is kept and no event
    /// is raised, unlike MAUI's SwipeView.
    /// </summary>
    public void Open(OpenSwipeItem openSwipeItem, bool animated = true) { }
    public void Close(bool animated = true) { }

    public override IEnumerable<Element> LogicalChildren
        => base.LogicalChildren.Concat(new Element[] { LeftItems, RightItems, TopItems, BottomItems }.Where(x => x != null));
}

public enum OpenSwipeItem { LeftItems, TopItems, RightItems, BottomItems }
