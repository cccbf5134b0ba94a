/*
 * An async mutual-exclusion lock built on a one-slot SemaphoreSlim: callers await LockAsync and
 * dispose the returned object to free the slot. The same Releaser is handed out on every
 * acquisition, so each acquisition needs exactly one Dispose, typically in a using block.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Weldalio.Sdk
{
    public sealed class AsyncLock
    {
        private readonly Task<IDisposable> m_releaser;

        private readonly SemaphoreSlim m_semaphoreSlim = new SemaphoreSlim(1,1);

        public AsyncLock()
        {
            m_releaser = Task.FromResult((IDisposable)new Releaser(this));
        }

        public Task<IDisposable> LockAsync()
        {
            Task wait = m_semaphoreSlim.WaitAsync();
            if (wait.IsCompleted)
            {
                return m_releaser;
            }

            // When the wait is still pending, this continuation hands back the shared Releaser
            // once the slot is acquired, running on the thread that completes the wait.
            return wait.ContinueWith((_, state) => (IDisposable)state,
                m_releaser.Result, CancellationToken.None,
                TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);

        }

        /// <summary>
        /// This is 1 while the lock is free and 0 while it is held.
        /// </summary>
        public int CurrentCount => m_semaphoreSlim.CurrentCount;
        private sealed class Releaser : IDisposable
        {
            private readonly AsyncLock m_toRelease;
            internal Releaser(AsyncLock toRelease)
            {
                m_toRelease = toRelease;
            }

            public void Dispose()
            {
                m_toRelease.m_semaphoreSlim.Release();
            }
        }

    }
}
