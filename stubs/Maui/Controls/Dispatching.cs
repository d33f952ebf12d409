// Stand-in for Microsoft.Maui.Dispatching: IDispatcher and a Dispatcher that runs work on the synchronization context of the thread that created it.
namespace Microsoft.Maui.Dispatching;

public interface IDispatcher
{
    bool IsDispatchRequired { get; }
    bool Dispatch(Action action);
    bool DispatchDelayed(TimeSpan delay, Action action);
}

public sealed class Dispatcher : IDispatcher
{
    readonly SynchronizationContext _context;
    public Dispatcher(SynchronizationContext context) { _context = context; }

    /// <summary>A dispatcher for the calling thread's synchronization context.</summary>
    public static IDispatcher GetForCurrentThread() => new Dispatcher(SynchronizationContext.Current);

    SynchronizationContext Target => _context ?? SynchronizationContext.Current ?? StandInLoop.Main;

    public bool IsDispatchRequired => Target != null && !ReferenceEquals(Target, SynchronizationContext.Current);

    /// <summary>Posts to the context (the creating thread's, else the caller's, else the app's StandInLoop) if there is one, else runs inline.</summary>
    public bool Dispatch(Action action)
    {
        ArgumentNullException.ThrowIfNull(action);
        var ctx = Target;
        if (ctx == null) action();
        else ctx.Post(_ => action(), null);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        var ctx = Target;
        ctx?.OperationStarted();
        Task.Delay(delay).ContinueWith(_ =>
        {
            if (ctx == null) action();
            else { ctx.Post(_ => action(), null); ctx.OperationCompleted(); }
        });
        return true;
    }
}

public static class DispatcherExtensions
{
    public static Task DispatchAsync(this IDispatcher dispatcher, Action action)
        => dispatcher.DispatchAsync(() => { action(); return true; });

    public static Task<T> DispatchAsync<T>(this IDispatcher dispatcher, Func<T> func)
    {
        var tcs = new TaskCompletionSource<T>();
        dispatcher.Dispatch(() => { try { tcs.SetResult(func()); } catch (Exception e) { tcs.SetException(e); } });
        return tcs.Task;
    }

    public static Task DispatchAsync(this IDispatcher dispatcher, Func<Task> func)
        => dispatcher.DispatchAsync<object>(async () => { await func(); return null; });

    public static Task<T> DispatchAsync<T>(this IDispatcher dispatcher, Func<Task<T>> func)
    {
        var tcs = new TaskCompletionSource<T>();
        dispatcher.Dispatch(async () => { try { tcs.SetResult(await func()); } catch (Exception e) { tcs.SetException(e); } });
        return tcs.Task;
    }
}
