/*
 * Keeps at most one pending request and runs at most one worker at a time, so only the newest
 * request submitted while the slot is waiting or busy gets processed. Enqueue stores the request
 * and then either restarts a one-shot timer when idle or cancels the running worker's token when
 * busy. The timer's Elapsed handler calls StartLatest, which takes the pending request under the
 * lock and runs the worker on the thread pool. When a worker ends, its finally block clears the
 * running state and starts the next pending request directly, without waiting for the timer again.
 * All mutable fields are read and written under _lock.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Timer = System.Timers.Timer;

namespace Weldalio.Table.Core.OptimizedRendering;

internal sealed class LatestRenderRequestSlot<TRequest> : IDisposable
    where TRequest : class
{
    private readonly Timer _timer;
    private readonly Func<TRequest, CancellationToken, Task> _worker;
    private readonly Action _pendingRequestReplaced;
    private readonly Action _runningCancellationRequested;
    private readonly Action _taskCanceled;
    private readonly Action _taskCompleted;
    private readonly object _lock = new();

    private CancellationTokenSource _runningCancellation;
    private TRequest _latestRequest;
    private bool _isRunning;
    private bool _disposed;

    public LatestRenderRequestSlot(
        TimeSpan interval,
        Func<TRequest, CancellationToken, Task> worker,
        Action pendingRequestReplaced = null,
        Action runningCancellationRequested = null,
        Action taskCanceled = null,
        Action taskCompleted = null)
    {
        _worker = worker ?? throw new ArgumentNullException(nameof(worker));
        _pendingRequestReplaced = pendingRequestReplaced;
        _runningCancellationRequested = runningCancellationRequested;
        _taskCanceled = taskCanceled;
        _taskCompleted = taskCompleted;

        // The Math.Max guard turns a zero or negative interval into 1 ms. With AutoReset off the
        // timer fires once per Start, so a burst of Enqueue calls collapses into one run: with a
        // 50 ms interval, calls at 0 ms and 30 ms restart the countdown and only the second
        // request starts, at about 80 ms.
        _timer = new Timer(Math.Max(1, interval.TotalMilliseconds))
        {
            AutoReset = false
        };
        _timer.Elapsed += OnElapsed;
    }

    public void Enqueue(TRequest request)
    {
        if (request == null)
            return;

        lock (_lock)
        {
            if (_disposed)
                return;

            // A request still held here has not been taken by StartLatest yet, so overwriting it
            // drops that request, which the callback reports.
            if (_latestRequest != null)
                _pendingRequestReplaced?.Invoke();

            _latestRequest = request;

            if (_isRunning)
            {
                // While busy, the new request waits in _latestRequest and the worker's token is
                // cancelled so it can finish early. The IsCancellationRequested check makes the
                // callback fire only once, however many requests arrive during one run.
                if (_runningCancellation != null && !_runningCancellation.IsCancellationRequested)
                {
                    _runningCancellationRequested?.Invoke();
                    _runningCancellation.Cancel();
                }
            }
            else
            {
                _timer.Stop();
                _timer.Start();
            }
        }
    }

    private void OnElapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        StartLatest();
    }

    private void StartLatest()
    {
        TRequest request;
        CancellationTokenSource cancellation;

        lock (_lock)
        {
            // The timer can still fire after Dispose, while a worker runs, or after the pending
            // request was cleared, so each case is rejected here.
            if (_disposed || _isRunning || _latestRequest == null)
                return;

            request = _latestRequest;
            _latestRequest = null;
            _isRunning = true;
            _runningCancellation = new CancellationTokenSource();
            cancellation = _runningCancellation;
        }

        // The lock is already released, so the worker and its callbacks never run while _lock is
        // held.
        Task.Run(async () =>
        {
            try
            {
                await _worker(request, cancellation.Token).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                _taskCanceled?.Invoke();
            }
            finally
            {
                bool shouldStartNext;
                lock (_lock)
                {
                    // Only the source created for this run is disposed and cleared.
                    if (ReferenceEquals(_runningCancellation, cancellation))
                    {
                        _runningCancellation.Dispose();
                        _runningCancellation = null;
                    }

                    _isRunning = false;
                    // The decision is taken under the lock, but StartLatest re-checks every
                    // condition under its own lock before starting anything.
                    shouldStartNext = !_disposed && _latestRequest != null;
                }

                if (shouldStartNext)
                    StartLatest();

                // This runs after the next request may already have been started, so a chained run
                // can be in progress when the callback fires.
                _taskCompleted?.Invoke();
            }
        });
    }

    /// <summary>
    /// A request still waiting on the timer counts as pending, so the slot is not idle until that
    /// request has run.
    /// </summary>
    public bool IsIdle
    {
        get
        {
            lock (_lock)
            {
                return !_isRunning && _latestRequest == null;
            }
        }
    }

    /// <summary>
    /// Unlike Dispose, this leaves the slot usable, and later Enqueue calls work as before.
    /// </summary>
    public void ClearPendingAndCancelRunning()
    {
        lock (_lock)
        {
            if (_disposed)
                return;

            _latestRequest = null;
            _timer.Stop();

            if (_runningCancellation != null && !_runningCancellation.IsCancellationRequested)
            {
                _runningCancellationRequested?.Invoke();
                _runningCancellation.Cancel();
            }
        }
    }

    /// <summary>
    /// Cancels the running worker without waiting for it. The worker's finally block then sees
    /// _disposed and starts nothing more. The timer itself is disposed outside the lock.
    /// </summary>
    public void Dispose()
    {
        lock (_lock)
        {
            if (_disposed)
                return;

            _disposed = true;
            _latestRequest = null;
            _timer.Stop();
            _timer.Elapsed -= OnElapsed;
            _runningCancellation?.Cancel();
        }

        _timer.Dispose();
    }
}
