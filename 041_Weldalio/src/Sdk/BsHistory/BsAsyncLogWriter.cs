/*
 * Queues pairs of trace and index text and writes them one at a time, in order, on a single
 * background loop that starts in the constructor, so callers never wait on the write delegate.
 * Writers enqueue through TryWrite from any thread. FlushAsync puts a barrier into the same queue,
 * and CompleteAsync closes the queue and waits for the loop to drain it. Write failures are not
 * thrown to the writer. They are kept in a lock-guarded field until the next barrier takes them or
 * shutdown reports them.
 */
using System;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace Weldalio.Sdk.BsHistory
{
    /// <summary>
    /// The processor task reads the channel on its own. The only state it shares with callers is
    /// the pending failure, and _failureSync guards it.
    /// </summary>
    public sealed class BsAsyncLogWriter
    {
        // QueueItem keeps either a payload to write or a barrier to complete.
        private sealed class QueueItem
        {
            public string TraceContent { get; init; } = string.Empty;
            public string IndexContent { get; init; } = string.Empty;
            /// <summary>
            /// A non-null Barrier marks a flush request, and the text properties are then ignored.
            /// </summary>
            public TaskCompletionSource<bool> Barrier { get; init; }
        }

        private readonly Channel<QueueItem> _channel;
        private readonly Func<string, string, Task> _writeAsync;
        private readonly Action<Exception> _writeFailure;
        private readonly Task _processor;
        private readonly object _failureSync = new();
        /// <summary>
        /// Holds the failures seen since the last barrier. Several failures are nested into
        /// AggregateException. A barrier resets it to null, but CompleteAsync and the drain path
        /// only read it.
        /// </summary>
        private Exception _pendingWriteFailure;

        public BsAsyncLogWriter(Func<string, string, Task> writeAsync, Action<Exception> writeFailure = null)
        {
            _writeAsync = writeAsync ?? throw new ArgumentNullException(nameof(writeAsync));
            _writeFailure = writeFailure;
            _channel = Channel.CreateUnbounded<QueueItem>(new UnboundedChannelOptions
            {
                SingleReader = true,
                SingleWriter = false
            });
            // The loop has to be running before any TryWrite. Since the channel is unbounded,
            // items queued early just wait in memory.
            _processor = Task.Run(ProcessAsync);
        }

        /// <summary>
        /// Returns false only once CompleteAsync has closed the writer, and that entry is lost.
        /// Null arguments are stored as empty strings.
        /// </summary>
        public bool TryWrite(string traceContent, string indexContent)
        {
            return _channel.Writer.TryWrite(new QueueItem
            {
                TraceContent = traceContent ?? string.Empty,
                IndexContent = indexContent ?? string.Empty
            });
        }

        public Task FlushAsync()
        {
            // Reuse the same ordered queue so the barrier only completes after
            // every earlier entry has been written.
            var barrier = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            // TryWrite fails here only after the channel has been completed. The barrier cannot
            // join the queue then, so it is settled once the loop exits.
            if (!_channel.Writer.TryWrite(new QueueItem { Barrier = barrier }))
            {
                _ = CompleteBarrierAfterDrainAsync(barrier);
            }

            return barrier.Task;
        }

        /// <summary>
        /// The loop has already drained everything, so the barrier gets whatever failure is still
        /// pending. Unlike a queued barrier, it does not clear that failure.
        /// </summary>
        private async Task CompleteBarrierAfterDrainAsync(TaskCompletionSource<bool> barrier)
        {
            try
            {
                await _processor.ConfigureAwait(false);
            }
            catch
            {
                // The barrier reports the first write failure; keep shutdown flushes from faulting on it.
            }

            Exception failure;
            lock (_failureSync)
            {
                failure = _pendingWriteFailure;
            }

            if (failure == null)
            {
                barrier.TrySetResult(true);
                return;
            }

            barrier.TrySetException(failure);
        }

        /// <summary>
        /// Returns false if the loop has not finished within timeout, and the loop keeps draining
        /// in the background. It returns true on a clean drain and throws if any failure was left
        /// unclaimed by a barrier. Later calls see that same failure again.
        /// </summary>
        public async Task<bool> CompleteAsync(TimeSpan timeout)
        {
            // Closing the writer ends the read loop once everything queued has been processed.
            _channel.Writer.TryComplete();
            // Do not tear down the logger until all previously queued entries
            // have reached disk or know they must be dropped.
            var completed = await Task.WhenAny(_processor, Task.Delay(timeout)).ConfigureAwait(false) == _processor;
            if (!completed)
            {
                return false;
            }

            Exception failure;
            lock (_failureSync)
            {
                failure = _pendingWriteFailure;
            }

            if (failure != null)
            {
                throw new InvalidOperationException("Failed to flush queued BS trace logs before shutdown.", failure);
            }

            return true;
        }

        /// <summary>
        /// The outer wait returns false only after the writer is completed and the queue is empty.
        /// Items and barriers queued before CompleteAsync are therefore all processed.
        /// </summary>
        private async Task ProcessAsync()
        {
            // ReadAllAsync is not in the net48 build of the channels package: the same loop.
            while (await _channel.Reader.WaitToReadAsync().ConfigureAwait(false))
            while (_channel.Reader.TryRead(out var item))
            {
                // Barriers are handled in queue order. For example, if writes 1 and 2 fail before
                // a flush, that flush faults with AggregateException(e1, e2), and the next flush
                // succeeds if nothing failed in between.
                if (item.Barrier != null)
                {
                    Exception failure;
                    lock (_failureSync)
                    {
                        failure = _pendingWriteFailure;
                        _pendingWriteFailure = null;
                    }

                    if (failure == null)
                    {
                        item.Barrier.TrySetResult(true);
                    }
                    else
                    {
                        item.Barrier.TrySetException(failure);
                    }

                    continue;
                }

                try
                {
                    // Each write is awaited before the next item is read, which keeps trace and
                    // index output in enqueue order.
                    await _writeAsync(item.TraceContent, item.IndexContent).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    lock (_failureSync)
                    {
                        // The first failure is stored as is. Later ones wrap the accumulated
                        // value, so three failures give AggregateException(AggregateException(e1,
                        // e2), e3).
                        _pendingWriteFailure = _pendingWriteFailure == null
                            ? ex
                            : new AggregateException(_pendingWriteFailure, ex);
                    }

                    // Logging must never break the business flow in UI/Core.
                    try
                    {
                        _writeFailure?.Invoke(ex);
                    }
                    catch (Exception callbackEx)
                    {
                        lock (_failureSync)
                        {
                            // A throwing callback is recorded with the write failure and does not
                            // stop the loop.
                            _pendingWriteFailure = new AggregateException(_pendingWriteFailure, callbackEx);
                        }
                    }
                }
            }
        }
    }
}
