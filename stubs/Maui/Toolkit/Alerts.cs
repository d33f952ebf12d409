// Stand-in for CommunityToolkit.Maui Toast and Snackbar (Alerts, Core): written to standard output and recorded in StandIn.Shown.
using CommunityToolkit.Maui.Core;
using Microsoft.Maui;
using Microsoft.Maui.Graphics;

namespace CommunityToolkit.Maui.Core
{
    public enum ToastDuration { Short, Long }

    public interface IAlert
    {
        Task Show(CancellationToken token = default);
        Task Dismiss(CancellationToken token = default);
    }

    public interface IToast : IAlert
    {
        string Text { get; }
        ToastDuration Duration { get; }
        double TextSize { get; }
    }

    public interface ISnackbar : IAlert
    {
        string Text { get; }
        string ActionButtonText { get; }
        TimeSpan Duration { get; }
    }

    public class SnackbarOptions
    {
        public Color BackgroundColor { get; set; } = Colors.LightGray;
        public Color TextColor { get; set; } = Colors.Black;
        public Color ActionButtonTextColor { get; set; } = Colors.Black;
    }
}

namespace CommunityToolkit.Maui
{
    /// <summary>Writes a line to standard output and records the text in StandIn.Shown.</summary>
    internal static class AlertLog
    {
        internal static void Write(string line, string text)
        {
            lock (StandIn.Shown) StandIn.Shown.Add(text);
            Console.WriteLine(line);
        }
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    public class Toast : IToast
    {
        public string Text { get; init; } = "";
        public ToastDuration Duration { get; init; }
        public double TextSize { get; init; } = 14;

        public static IToast Make(string message, ToastDuration duration = ToastDuration.Short, double textSize = 14) =>
            new Toast { Text = message, Duration = duration, TextSize = textSize };

        public Task Show(CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            AlertLog.Write("[TOAST] " + Text, Text);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Nothing stays on screen, so Dismiss has nothing to remove.
        /// </summary>
        public Task Dismiss(CancellationToken token = default) => Task.CompletedTask;
    }

    public class Snackbar : ISnackbar
    {
        public string Text { get; init; } = "";
        public string ActionButtonText { get; init; } = "OK";
        public TimeSpan Duration { get; init; } = TimeSpan.FromSeconds(3);
        public Action Action { get; init; }
        public SnackbarOptions VisualOptions { get; init; } = new();

        /// <summary>
        /// anchor is ignored, since nothing is placed on screen.
        /// </summary>
        public static ISnackbar Make(string message, Action action = null, string actionButtonText = "OK",
            TimeSpan? duration = null, SnackbarOptions visualOptions = null, IView anchor = null) =>
            new Snackbar
            {
                Text = message, Action = action, ActionButtonText = actionButtonText,
                Duration = duration ?? TimeSpan.FromSeconds(3), VisualOptions = visualOptions ?? new()
            };

        public Task Show(CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            // The action button is only printed; Action is never invoked, because no button can be
            // tapped.
            AlertLog.Write($"[SNACKBAR] {Text} [{ActionButtonText}]", Text);
            return Task.CompletedTask;
        }

        public Task Dismiss(CancellationToken token = default) => Task.CompletedTask;
    }
}
