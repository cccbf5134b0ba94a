/*
 * Provides a one-shot wait handle for a reply that arrives from another caller. Request waits on a
 * semaphore that starts at zero, and SetResult or SetException stores the outcome before releasing
 * it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Product.B2B
{
    public sealed class RequestAsync<T> : IDisposable
    {
        SemaphoreSlim _semaphore = new SemaphoreSlim(0);
        T _result = default(T);
        Exception _exception = null;

        public async Task<T> Request(int timeout)
        {
            // The boolean that WaitAsync returns is discarded, so after the timeout Request
            // carries on and returns default(T) unless a result was set.
            await _semaphore.WaitAsync(timeout);  //收到的地方，做 Release() 操作
            if (_exception != null)
            {
                // An exception stored by SetException is rethrown here, in preference to any
                // result.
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
            _exception = new Exception(exMessage);
            // The numeric code travels in HResult, so callers can read it from the caught
            // exception.
            _exception.HResult = exCode;
            _semaphore.Release();
        }


        public void Dispose()
        {
            _semaphore.Dispose();
        }
    }
}
