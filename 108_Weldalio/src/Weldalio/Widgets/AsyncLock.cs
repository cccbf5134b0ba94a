/*
 * Serializes async callers through a one-slot semaphore: LockAsync waits for the slot and yields a
 * disposable whose Dispose releases it, so a caller holds the lock for the body of a using block.
 */
using System;
using System.Threading.Tasks;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 异步锁
    /// </summary>
    public sealed class AsyncLock
    {
        private readonly Task<IDisposable> m_releaser;
        private readonly System.Threading.SemaphoreSlim m_semaphoreSlim = new System.Threading.SemaphoreSlim(1, 1);

        public int CurrentCount => m_semaphoreSlim.CurrentCount;

        public AsyncLock()
        {
            // One releaser is wrapped once in a completed task and reused, so an uncontended lock
            // creates no new task.
            m_releaser = Task.FromResult((IDisposable)new Releaser(this));
        }

        public Task<IDisposable> LockAsync()
        {
            var wait = m_semaphoreSlim.WaitAsync();

            // A wait that finished at once returns the cached task; otherwise a continuation
            // yields the same releaser after the slot is granted.
            if (wait.IsCompleted)
                return m_releaser;
            else
                return wait.ContinueWith((_, state) => (IDisposable)state,
                    m_releaser.Result, System.Threading.CancellationToken.None,
                    TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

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
