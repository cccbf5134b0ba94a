using System;
using System.Threading;

namespace Weldalio.Table.Core.OptimizedRendering;

/// <summary>
/// Lightweight counters for the optimized background virtual-column renderer.
/// </summary>
internal sealed class OptimizedRenderMetrics
{
    /// <summary>
    /// All fields are updated only through Interlocked, so any thread may record while another
    /// reads a snapshot.
    /// </summary>
    private long _requestCount;
    private long _startedTaskCount;
    private long _completedTaskCount;
    private long _canceledTaskCount;
    private long _pendingReplacementCount;
    private long _runningCancellationRequestCount;
    private long _staleResultCount;
    /// <summary>
    /// Grows by the submitted count rather than by one per call.
    /// </summary>
    private long _submittedColumnCount;
    private long _renderTickCount;
    private long _busySkippedTickCount;
    private long _submittedFrameCount;
    /// <summary>
    /// The timing fields hold TimeSpan ticks summed across calls, not averages; for example,
    /// recording 2 ms and 3 ms leaves 50,000 ticks, which is 5 ms.
    /// </summary>
    private long _snapshotTicks;
    private long _backgroundTicks;
    private long _uiCommitTicks;
    /// <summary>
    /// Holds the largest frame seen; it only grows and starts at zero.
    /// </summary>
    private long _maxFrameTicks;

    /// <summary>Adds one render request.</summary>
    public void AddRequest()
    {
        Interlocked.Increment(ref _requestCount);
    }

    /// <summary>Adds one started background task.</summary>
    public void AddStartedTask()
    {
        Interlocked.Increment(ref _startedTaskCount);
    }

    /// <summary>Adds one completed background task.</summary>
    public void AddCompletedTask()
    {
        Interlocked.Increment(ref _completedTaskCount);
    }

    /// <summary>Adds one canceled request or result.</summary>
    public void AddCanceledTask()
    {
        Interlocked.Increment(ref _canceledTaskCount);
    }

    /// <summary>Adds one pending work replacement.</summary>
    public void AddPendingReplacement()
    {
        Interlocked.Increment(ref _pendingReplacementCount);
    }

    /// <summary>Adds one cancellation request sent to a running worker.</summary>
    public void AddRunningCancellationRequest()
    {
        Interlocked.Increment(ref _runningCancellationRequestCount);
    }

    /// <summary>Adds one stale completed result.</summary>
    public void AddStaleResult()
    {
        Interlocked.Increment(ref _staleResultCount);
    }

    /// <summary>Adds the number of columns submitted to the UI.</summary>
    public void AddSubmittedColumns(int count)
    {
        // A negative count lowers the total.
        Interlocked.Add(ref _submittedColumnCount, count);
    }

    /// <summary>Adds one dirty render tick.</summary>
    public void AddRenderTick()
    {
        Interlocked.Increment(ref _renderTickCount);
    }

    /// <summary>Adds one skipped busy render tick.</summary>
    public void AddBusySkippedTick()
    {
        Interlocked.Increment(ref _busySkippedTickCount);
    }

    /// <summary>Adds one submitted frame.</summary>
    public void AddSubmittedFrame()
    {
        Interlocked.Increment(ref _submittedFrameCount);
    }

    /// <summary>Adds UI thread time spent creating the background snapshot.</summary>
    public void AddSnapshot(TimeSpan elapsed)
    {
        Interlocked.Add(ref _snapshotTicks, elapsed.Ticks);
    }

    /// <summary>Adds background worker time spent rendering columns.</summary>
    public void AddBackground(TimeSpan elapsed)
    {
        Interlocked.Add(ref _backgroundTicks, elapsed.Ticks);
    }

    /// <summary>Adds UI thread time spent creating and presenting a visual.</summary>
    public void AddUiCommit(TimeSpan elapsed)
    {
        Interlocked.Add(ref _uiCommitTicks, elapsed.Ticks);
    }

    /// <summary>Includes one frame duration in the max frame metric.</summary>
    public void AddFrameDuration(TimeSpan elapsed)
    {
        var ticks = elapsed.Ticks;
        // Lock-free maximum: the loop runs only while the new value is larger than the stored one.
        var originalMax = Interlocked.Read(ref _maxFrameTicks);
        while (ticks > originalMax)
        {
            // A swap happens only if no other thread changed the max since it was read; otherwise
            // the newer value is retried against. Example: stored 5, this call 8, another thread
            // writes 7 first; the exchange returns 7, 8 > 7, and the retry stores 8.
            var previousMax = Interlocked.CompareExchange(ref _maxFrameTicks, ticks, originalMax);
            if (previousMax == originalMax)
            {
                break;
            }

            originalMax = previousMax;
        }
    }

    /// <summary>Creates an immutable metrics snapshot.</summary>
    public OptimizedRenderMetricsSnapshot CreateSnapshot()
    {
        // Each counter is read atomically on its own, but not all together. Updates made during
        // the snapshot can leave related counters slightly out of step, such as completed against
        // started.
        return new OptimizedRenderMetricsSnapshot(
            Interlocked.Read(ref _requestCount),
            Interlocked.Read(ref _startedTaskCount),
            Interlocked.Read(ref _completedTaskCount),
            Interlocked.Read(ref _canceledTaskCount),
            Interlocked.Read(ref _pendingReplacementCount),
            Interlocked.Read(ref _runningCancellationRequestCount),
            Interlocked.Read(ref _staleResultCount),
            Interlocked.Read(ref _submittedColumnCount),
            Interlocked.Read(ref _renderTickCount),
            Interlocked.Read(ref _busySkippedTickCount),
            Interlocked.Read(ref _submittedFrameCount),
            TimeSpan.FromTicks(Interlocked.Read(ref _snapshotTicks)),
            TimeSpan.FromTicks(Interlocked.Read(ref _backgroundTicks)),
            TimeSpan.FromTicks(Interlocked.Read(ref _uiCommitTicks)),
            TimeSpan.FromTicks(Interlocked.Read(ref _maxFrameTicks)));
    }
}

/// <summary>
/// Immutable snapshot of optimized renderer metrics.
/// </summary>
internal readonly struct OptimizedRenderMetricsSnapshot
{
    /// <summary>
    /// Creates a metrics snapshot.
    /// </summary>
    public OptimizedRenderMetricsSnapshot(long requestCount, long startedTaskCount, long completedTaskCount, long canceledTaskCount,
        long pendingReplacementCount, long runningCancellationRequestCount, long staleResultCount, long submittedColumnCount,
        long renderTickCount, long busySkippedTickCount, long submittedFrameCount, TimeSpan snapshotTime,
        TimeSpan backgroundTime, TimeSpan uiCommitTime, TimeSpan maxFrameTime)
    {
        // This is a copy of the values at capture time and does not change as recording continues.
        RequestCount = requestCount;
        StartedTaskCount = startedTaskCount;
        CompletedTaskCount = completedTaskCount;
        CanceledTaskCount = canceledTaskCount;
        PendingReplacementCount = pendingReplacementCount;
        RunningCancellationRequestCount = runningCancellationRequestCount;
        StaleResultCount = staleResultCount;
        SubmittedColumnCount = submittedColumnCount;
        RenderTickCount = renderTickCount;
        BusySkippedTickCount = busySkippedTickCount;
        SubmittedFrameCount = submittedFrameCount;
        SnapshotTime = snapshotTime;
        BackgroundTime = backgroundTime;
        UiCommitTime = uiCommitTime;
        MaxFrameTime = maxFrameTime;
    }

    /// <summary>Gets the request count.</summary>
    public long RequestCount { get; }

    /// <summary>Gets the started background task count.</summary>
    public long StartedTaskCount { get; }

    /// <summary>Gets the completed background task count.</summary>
    public long CompletedTaskCount { get; }

    /// <summary>Gets the canceled request or result count.</summary>
    public long CanceledTaskCount { get; }

    /// <summary>Gets the pending work replacement count.</summary>
    public long PendingReplacementCount { get; }

    /// <summary>Gets the number of cancellation requests sent to running workers.</summary>
    public long RunningCancellationRequestCount { get; }

    /// <summary>Gets the stale completed result count.</summary>
    public long StaleResultCount { get; }

    /// <summary>Gets the number of submitted columns.</summary>
    public long SubmittedColumnCount { get; }

    /// <summary>Gets the dirty render tick count.</summary>
    public long RenderTickCount { get; }

    /// <summary>Gets the skipped busy render tick count.</summary>
    public long BusySkippedTickCount { get; }

    /// <summary>Gets the submitted frame count.</summary>
    public long SubmittedFrameCount { get; }

    /// <summary>Gets UI thread snapshot time.</summary>
    public TimeSpan SnapshotTime { get; }

    /// <summary>Gets cumulative background worker time.</summary>
    public TimeSpan BackgroundTime { get; }

    /// <summary>Gets UI thread visual commit time.</summary>
    public TimeSpan UiCommitTime { get; }

    /// <summary>Gets the max submitted frame duration.</summary>
    public TimeSpan MaxFrameTime { get; }
}
