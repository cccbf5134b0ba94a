/*
 * Delays an action per string key and runs it on a WPF dispatcher only if no newer call for that
 * key arrived during the delay. Each Debounce stores a PendingOperation in a shared concurrent
 * map, cancels the operation it replaces, and starts a delay task. When the delay ends, that task
 * posts a callback which runs the action only if its operation is still the map's value for the
 * key. Cancel and Flush remove the entry first, so a late callback finds nothing to run.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Weldalio.Context
{
    public sealed class DebounceService : IDebounceService
    {
        /// <summary>
        /// Keys compare ordinally, so "Chart" and "chart" are separate debounce slots.
        /// </summary>
        private readonly ConcurrentDictionary<string, PendingOperation> _operations =
            new ConcurrentDictionary<string, PendingOperation>(StringComparer.Ordinal);

        public DebounceService()
        {
        }

        public void Debounce(string key, TimeSpan delay, Dispatcher dispatcher, Action action)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentException("防抖键不能为空。", nameof(key));
            }

            // A zero delay is allowed, and the action is still posted to the dispatcher rather
            // than run inline.
            if (delay < TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException(nameof(delay));
            }

            if (dispatcher == null)
            {
                throw new ArgumentNullException(nameof(dispatcher));
            }

            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            CancellationTokenSource cancellation = new CancellationTokenSource();
            PendingOperation operation = new PendingOperation(cancellation, dispatcher, action);
            // Replacing an entry cancels the previous operation's delay. For calls at 0 ms and 100
            // ms with a 300 ms delay, only the second action runs, at about 400 ms.
            _operations.AddOrUpdate(
                key,
                operation,
                (_, previous) =>
                {
                    RequestCancellation(previous);
                    return operation;
                });

            _ = ExecuteAsync(key, operation, delay);
        }

        public void Cancel(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                return;
            }

            if (_operations.TryRemove(key, out PendingOperation operation))
            {
                RequestCancellation(operation);
            }
        }

        public bool Flush(string key)
        {
            if (string.IsNullOrWhiteSpace(key) || !_operations.TryRemove(key, out PendingOperation operation))
            {
                return false;
            }

            // Removing the entry already stops a callback that was posted but not yet run from
            // executing, and cancelling ends a pending delay, so the action runs once.
            RequestCancellation(operation);
            Invoke(operation);
            return true;
        }

        private async Task ExecuteAsync(string key, PendingOperation operation, TimeSpan delay)
        {
            bool callbackPosted = false;
            try
            {
                // ConfigureAwait(false) lets the continuation run on a pool thread, which is why
                // the action is posted back through the dispatcher instead of being called here.
                await Task.Delay(delay, operation.Cancellation.Token).ConfigureAwait(false);
                operation.Dispatcher.BeginInvoke(
                    new Action(() => ExecuteIfCurrent(key, operation)),
                    DispatcherPriority.Background);
                callbackPosted = true;
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                // Once the callback is posted, ExecuteIfCurrent disposes the source. Otherwise the
                // delay was cancelled, and the source is disposed here.
                if (!callbackPosted)
                {
                    operation.Cancellation.Dispose();
                }
            }
        }

        /// <summary>
        /// Runs only if this exact operation is still registered under the key; a later Debounce,
        /// Cancel or Flush replaces or removes it. Removing the pair (ICollection.Remove on .NET
        /// Framework) also matches the value.
        /// </summary>
        private void ExecuteIfCurrent(string key, PendingOperation operation)
        {
            try
            {
                KeyValuePair<string, PendingOperation> current =
                    new KeyValuePair<string, PendingOperation>(key, operation);
                // PendingOperation does not override Equals, so the pair matches only the same
                // instance.
                if (((ICollection<KeyValuePair<string, PendingOperation>>)_operations).Remove(current))
                {
                    operation.Action();
                }
            }
            finally
            {
                operation.Cancellation.Dispose();
            }
        }

        private static void Invoke(PendingOperation operation)
        {
            // On the dispatcher's own thread the action runs before Flush returns. From any other
            // thread it is only queued at Background priority, so a true result does not mean the
            // action has finished.
            if (operation.Dispatcher.CheckAccess())
            {
                try
                {
                    operation.Action();
                }
                finally
                {
                    operation.Cancellation.Dispose();
                }

                return;
            }

            operation.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    try
                    {
                        operation.Action();
                    }
                    finally
                    {
                        operation.Cancellation.Dispose();
                    }
                }),
                DispatcherPriority.Background);
        }

        private static void RequestCancellation(PendingOperation operation)
        {
            try
            {
                // The source may already have been disposed by a finished or cancelled path, so
                // ObjectDisposedException is ignored.
                operation.Cancellation.Cancel();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// Ties one Debounce call's cancellation source to the dispatcher and action it will run.
        /// Instances are told apart by identity, not by contents.
        /// </summary>
        private sealed class PendingOperation
        {
            internal PendingOperation(
                CancellationTokenSource cancellation,
                Dispatcher dispatcher,
                Action action)
            {
                Cancellation = cancellation;
                Dispatcher = dispatcher;
                Action = action;
            }

            internal CancellationTokenSource Cancellation { get; }

            internal Dispatcher Dispatcher { get; }

            internal Action Action { get; }
        }
    }
}
