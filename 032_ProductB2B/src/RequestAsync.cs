/*
 * Hands a single result or error from one caller to another awaiting caller, using a semaphore
 * that starts at zero as the signal. The producer stores the value first and then releases, so the
 * waiter reads it after waking.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Product.B2B
{
    public sealed class RequestAsync<T> : IDisposable
    {
        SemaphoreSlim _semaphore = new SemaphoreSlim(0);

        T _result;
        Exception _exception;

        public async Task<T> Request(int timeout)
        {
            // The timeout is in milliseconds. When it expires the wait's false result is ignored,
            // so with no result set the request returns default(T), which is null for reference
            // types.
            await _semaphore.WaitAsync(timeout);
            if (_exception != null)
            {
                throw _exception;
            }
            return _result;
        }

        public void SetResult(T result)
        {
            _result = result;
            _semaphore.Release();
        }

        public void SetException(int exCode, string exMessage)
        {
            // The error code is carried as the exception's ErrorCode, and Request throws it.
            _exception = new System.Runtime.InteropServices.ExternalException(exMessage, exCode);
            _semaphore.Release();
        }


        public void Dispose()
        {
            _semaphore.Dispose();
        }
    }
}
