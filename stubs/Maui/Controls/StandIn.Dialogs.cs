// Stand-in for the platform's alert, action-sheet and prompt dialogs (stub-only): printed to standard output and answered by responders a host or test may set.
namespace Microsoft.Maui;

public static partial class StandIn
{
    /// <summary>(title, message, accept, cancel) → true for accept. Default: accept (false when there is no accept button).</summary>
    public static Func<string, string, string, string, bool> AlertResponder = (title, message, accept, cancel) => accept != null;

    /// <summary>(title, cancel, destruction, buttons) → the chosen button text. Default: the first button (else destruction, else cancel).</summary>
    public static Func<string, string, string, string[], string> ActionSheetResponder =
        (title, cancel, destruction, buttons) => buttons?.FirstOrDefault() ?? destruction ?? cancel;

    /// <summary>(title, message) → the text typed; null means cancelled. Default: "".</summary>
    public static Func<string, string, string> PromptResponder = (title, message) => "";

    /// <summary>Every dialog/toast text shown, in order ("title | message" for dialogs).</summary>
    public static List<string> Shown = new();

    /// <summary>
    /// Returns at once with the responder's answer, where a real alert waits for the user to tap a
    /// button.
    /// </summary>
    internal static bool ShowAlert(string title, string message, string accept, string cancel)
    {
        Record("ALERT", $"{title} | {message}");
        var r = AlertResponder?.Invoke(title, message, accept, cancel) ?? accept != null;
        if (accept != null) Console.WriteLine($"[ALERT]   -> {(r ? accept : cancel)}");
        return r;
    }

    internal static string ShowActionSheet(string title, string cancel, string destruction, string[] buttons)
    {
        Record("ACTIONS", $"{title} | {string.Join(", ", buttons ?? [])}");
        var r = ActionSheetResponder?.Invoke(title, cancel, destruction, buttons ?? []);
        Console.WriteLine($"[ACTIONS]   -> {r}");
        return r;
    }

    internal static string ShowPrompt(string title, string message, string accept, string cancel, string initialValue)
    {
        Record("PROMPT", $"{title} | {message}");
        var r = PromptResponder != null ? PromptResponder(title, message) : initialValue;
        Console.WriteLine($"[PROMPT]   -> {(r == null ? "(" + cancel + ")" : r)}");
        return r;
    }

    static void Record(string kind, string text)
    {
        lock (Shown) Shown.Add(text);
        Console.WriteLine($"[{kind}] {text}");
    }
}
