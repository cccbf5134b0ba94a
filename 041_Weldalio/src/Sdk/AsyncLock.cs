/*
 * Provides a one-holder asynchronous lock over a SemaphoreSlim of size one. LockAsync waits for
 * the slot and yields an IDisposable whose Dispose returns the slot, so callers write using (await
 * lock.LockAsync()).
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Weldalio.Sdk
{
    public sealed class AsyncLock
    {
        private readonly Task<IDisposable> m_releaser;
        private readonly SemaphoreSlim m_semaphoreSlim = new SemaphoreSlim(1, 1);

        public AsyncLock()
        {
            m_releaser = Task.FromResult((IDisposable)new Releaser(this));
        }

        public Task<IDisposable> LockAsync()
        {
            var wait = m_semaphoreSlim.WaitAsync();
            // An uncontended wait reuses the cached completed task; otherwise the continuation
            // hands back the same releaser once the slot is granted.
            return wait.IsCompleted ?
                    m_releaser :
                    wait.ContinueWith((_, state) => (IDisposable)state,
                        m_releaser.Result, CancellationToken.None,
                        TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        public int CurrentCount => m_semaphoreSlim.CurrentCount;

        private sealed class Releaser : IDisposable
        {
            private readonly AsyncLock m_toRelease;
            internal Releaser(AsyncLock toRelease) { m_toRelease = toRelease; }
            public void Dispose() { m_toRelease.m_semaphoreSlim.Release(); }
        }
    }
}
