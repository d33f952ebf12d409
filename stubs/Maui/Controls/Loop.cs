// Stand-in for the platform UI thread (Android's main looper): a single-threaded SynchronizationContext that runs posted work until the app settles.
namespace Microsoft.Maui;

/// <summary>
/// A single-threaded work queue. Post enqueues from any thread; Run installs the loop as SynchronizationContext.Current on the
/// calling thread, runs the start action and pumps until settled: the queue is empty and no async-void operation is outstanding
/// for a quiet period, or the timeout passes. Unhandled exceptions from posted work are recorded in Errors and written to stderr.
/// </summary>
public sealed class StandInLoop : SynchronizationContext
{
    readonly object _gate = new();
    readonly Queue<(SendOrPostCallback Callback, object State)> _queue = new();
    int _outstanding;
    Thread _thread;

    /// <summary>How long the loop must be idle before Run returns (default 300 ms).</summary>
    public TimeSpan QuietPeriod { get; set; } = TimeSpan.FromMilliseconds(300);
    /// <summary>Default for Run's timeout (60 s).</summary>
    public TimeSpan DefaultTimeout { get; set; } = TimeSpan.FromSeconds(60);
    /// <summary>Exceptions thrown by posted work (e.g. from async void handlers), in order.</summary>
    public List<Exception> Errors { get; } = new();
    /// <summary>True if the last Run stopped at its timeout instead of settling.</summary>
    public bool TimedOut { get; private set; }
    /// <summary>Async-void operations started and not yet completed.</summary>
    public int OutstandingOperations => Volatile.Read(ref _outstanding);
    public int PendingCount { get { lock (_gate) return _queue.Count; } }

    /// <summary>The loop that ran most recently: the app's "main thread" for dispatchers created with no synchronization context.</summary>
    public static StandInLoop Main { get; private set; }

    public override void Post(SendOrPostCallback d, object state)
    {
        ArgumentNullException.ThrowIfNull(d);
        lock (_gate) { _queue.Enqueue((d, state)); Monitor.PulseAll(_gate); }
    }

    public override void Send(SendOrPostCallback d, object state)
    {
        if (_thread == null || Thread.CurrentThread == _thread) { d(state); return; }
        Exception error = null;
        using var done = new ManualResetEventSlim();
        Post(s => { try { d(s); } catch (Exception e) { error = e; } finally { done.Set(); } }, state);
        done.Wait();
        if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(error);
    }

    public override void OperationStarted() => Interlocked.Increment(ref _outstanding);

    public override void OperationCompleted()
    {
        Interlocked.Decrement(ref _outstanding);
        lock (_gate) Monitor.PulseAll(_gate);
    }

    public override SynchronizationContext CreateCopy() => this;

    /// <summary>Runs <paramref name="start"/> on this thread with the loop installed, then pumps until settled or timed out.</summary>
    public void Run(Action start, TimeSpan? timeout = null)
        => RunCore(() => { start?.Invoke(); return null; }, timeout);

    /// <summary>Runs the async function with the loop installed until its task completes and the loop settles; returns its result.</summary>
    public T Run<T>(Func<Task<T>> f, TimeSpan? timeout = null)
    {
        var task = (Task<T>)RunCore(() => f(), timeout);
        if (!task.IsCompleted) throw new TimeoutException($"The task did not complete within {timeout ?? DefaultTimeout}.");
        return task.GetAwaiter().GetResult();
    }

    /// <summary>Runs the async function with the loop installed until its task completes and the loop settles.</summary>
    public void Run(Func<Task> f, TimeSpan? timeout = null)
    {
        var task = RunCore(f, timeout);
        if (!task.IsCompleted) throw new TimeoutException($"The task did not complete within {timeout ?? DefaultTimeout}.");
        task.GetAwaiter().GetResult();
    }

    Task RunCore(Func<Task> start, TimeSpan? timeout)
    {
        var previous = Current;
        var previousThread = _thread;
        _thread = Thread.CurrentThread;
        Main = this;
        SetSynchronizationContext(this);
        try
        {
            var task = start();
            Pump(task, DateTime.UtcNow + (timeout ?? DefaultTimeout));
            return task ?? Task.CompletedTask;
        }
        finally
        {
            SetSynchronizationContext(previous);
            _thread = previousThread;
        }
    }

    void Pump(Task task, DateTime deadline)
    {
        TimedOut = false;
        DateTime? quietSince = null;
        while (true)
        {
            (SendOrPostCallback Callback, object State) item;
            lock (_gate)
            {
                if (_queue.Count == 0)
                {
                    var now = DateTime.UtcNow;
                    bool idle = OutstandingOperations <= 0 && (task == null || task.IsCompleted);
                    if (idle)
                    {
                        quietSince ??= now;
                        if (now - quietSince >= QuietPeriod) return;
                    }
                    else quietSince = null;
                    if (now >= deadline) { TimedOut = true; return; }
                    Monitor.Wait(_gate, TimeSpan.FromMilliseconds(25));
                    continue;
                }
                item = _queue.Dequeue();
            }
            quietSince = null;
            try { item.Callback(item.State); }
            catch (Exception e) { Report(e); }
        }
    }

    void Report(Exception e)
    {
        lock (Errors) Errors.Add(e);
        Console.Error.WriteLine($"[UNHANDLED] {e.GetType().Name}: {e.Message}");
        Console.Error.WriteLine(e.StackTrace);
    }
}
