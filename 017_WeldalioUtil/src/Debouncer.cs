using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Weldalio.Util
{
    /// <summary>
    /// Runs an action once a key has had no new call for the delay: each call under a key cancels
    /// the one still waiting under it, so a burst of calls ends in one run of the last action.
    /// </summary>
    public sealed class Debouncer : IDisposable
    {
        private readonly Dictionary<string, CancellationTokenSource> _pending = new Dictionary<string, CancellationTokenSource>();
        private readonly object _lock = new object();
        private bool _disposed;

        public void Debounce(string key, Func<Task> action, TimeSpan delay)
        {
            var cts = new CancellationTokenSource();
            lock (_lock)
            {
                if (_disposed)
                {
                    return;
                }
                if (_pending.TryGetValue(key, out var previous))
                {
                    previous.Cancel();
                }
                _pending[key] = cts;
            }
            RunAfter(key, action, delay, cts);
        }

        private async void RunAfter(string key, Func<Task> action, TimeSpan delay, CancellationTokenSource cts)
        {
            try
            {
                await Task.Delay(delay, cts.Token);
            }
            catch (OperationCanceledException)
            {
                return;
            }
            lock (_lock)
            {
                if (!_pending.TryGetValue(key, out var current) || current != cts)
                {
                    return;
                }
                _pending.Remove(key);
            }
            try
            {
                await action();
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "Debouncer " + key);
            }
        }

        /// <summary>Cancels every waiting action; later calls are ignored.</summary>
        public void Dispose()
        {
            lock (_lock)
            {
                _disposed = true;
                foreach (var cts in _pending.Values)
                {
                    cts.Cancel();
                }
                _pending.Clear();
            }
        }
    }
}
