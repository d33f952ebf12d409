// Stand-in for CommunityToolkit.Maui.Views Popup and PopupExtensions (v1–v11 API): the popup is "shown" until Close(result).
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CommunityToolkit.Maui.Views;

[ContentProperty(nameof(Content))]
public class Popup : Element
{
    readonly TaskCompletionSource<object> result = new(TaskCreationOptions.RunContinuationsAsynchronously);
    View content;

    public View Content
    {
        get => content;
        set { if (ReferenceEquals(content, value)) return; ReplaceChild(content, value); content = value; OnPropertyChanged(); }
    }

    public Size Size { get; set; }
    public bool CanBeDismissedByTappingOutsideOfPopup { get; set; } = true;

    /// <summary>Completes when the popup is closed, with the value given to Close.</summary>
    public Task<object> Result => result.Task;

    public override IEnumerable<Element> LogicalChildren => content == null ? [] : [content];

    public void Close(object result = null)
    {
        if (this.result.TrySetResult(result)) Parent = null;
    }
}

public static class PopupExtensions
{
    /// <summary>Shows the popup over the page (writes "[POPUP] type", records it in StandIn.Shown) and returns the result it closes with.</summary>
    public static Task<object> ShowPopupAsync<TPopup>(this Page page, TPopup popup, CancellationToken token = default) where TPopup : Popup
    {
        ArgumentNullException.ThrowIfNull(page);
        ArgumentNullException.ThrowIfNull(popup);
        if (!popup.Result.IsCompleted) popup.Parent = page;
        AlertLog.Write("[POPUP] " + popup.GetType().Name, popup.GetType().Name);
        return popup.Result.WaitAsync(token);
    }
}
