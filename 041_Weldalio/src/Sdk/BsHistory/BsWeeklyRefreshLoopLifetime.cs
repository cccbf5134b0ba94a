/*
 * Runs at most one cancellable background loop at a time and stops or disposes it, changing all
 * state under one lock. TryStart creates a fresh token source, StopAsync cancels the loop and
 * awaits it, and Dispose cancels without waiting. A non-null token source marks the loop as
 * running.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Weldalio.Sdk.BsHistory
{
    // Keeps the cancellation state of the weekly background loop.
    internal sealed class BsWeeklyRefreshLoopLifetime : IDisposable
    {
        private readonly object _syncRoot = new object();
        private CancellationTokenSource _cancellation;
        private Task _loopTask;

        public bool IsRunning
        {
            get
            {
                lock (_syncRoot)
                {
                    return _cancellation != null;
                }
            }
        }

        public bool TryStart(
            Func<CancellationToken, Task> loopFactory)
        {
            if (loopFactory == null)
            {
                throw new ArgumentNullException(nameof(loopFactory));
            }

            lock (_syncRoot)
            {
                // Starting again while a loop runs returns false and leaves the running loop in
                // place.
                if (_cancellation != null)
                {
                    return false;
                }

                CancellationTokenSource newCancellation =
                    new CancellationTokenSource();
                try
                {
                    // The factory runs under the lock, so it should return its task promptly. A
                    // null task is stored as a completed one, and the token source is published
                    // only after the factory returns.
                    _loopTask = loopFactory(newCancellation.Token)
                        ?? Task.CompletedTask;
                    _cancellation = newCancellation;
                    return true;
                }
                catch
                {
                    // If the factory throws, the new token source is disposed and the lifetime
                    // stays stopped before the exception is rethrown.
                    newCancellation.Dispose();
                    _loopTask = null;
                    throw;
                }
            }
        }

        public async Task StopAsync()
        {
            CancellationTokenSource cancellation;
            Task loopTask;
            lock (_syncRoot)
            {
                if (_cancellation == null)
                {
                    return;
                }
                cancellation = _cancellation;
                loopTask = _loopTask;
            }

            // Cancel and await happen outside the lock, since C# cannot await inside a lock
            // statement.
            cancellation.Cancel();
            // Cancellation exceptions from this run are swallowed; any other exception from the
            // loop still propagates after the finally block has cleared the state.
            try
            {
                if (loopTask != null)
                {
                    await loopTask.ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException)
                when (cancellation.IsCancellationRequested)
            {
            }
            finally
            {
                lock (_syncRoot)
                {
                    // Clears the fields only if they still belong to this run, so a run started
                    // after Dispose detached this one keeps its state.
                    if (ReferenceEquals(_cancellation, cancellation))
                    {
                        _cancellation = null;
                        _loopTask = null;
                    }
                }
                cancellation.Dispose();
            }
        }

        public void Dispose()
        {
            (CancellationTokenSource Cancellation, Task LoopTask) = Detach();
            if (Cancellation == null)
            {
                return;
            }

            Cancellation.Cancel();
            // Dispose does not wait. If the loop is still running, a continuation disposes the
            // token source once the loop ends, so the loop's token stays usable until it finishes.
            if (LoopTask != null && !LoopTask.IsCompleted)
            {
                LoopTask.ContinueWith(
                    _ => Cancellation.Dispose(),
                    CancellationToken.None,
                    TaskContinuationOptions.ExecuteSynchronously,
                    TaskScheduler.Default);
            }
            else
            {
                Cancellation.Dispose();
            }
        }

        /// <summary>
        /// Takes and clears both fields in one locked step, so Dispose works on its own snapshot.
        /// </summary>
        private (CancellationTokenSource, Task) Detach()
        {
            lock (_syncRoot)
            {
                var state = (_cancellation, _loopTask);
                _cancellation = null;
                _loopTask = null;
                return state;
            }
        }
    }
}
