/*
 * Wraps a native market_service object and frees it through the standard dispose pattern: the
 * public Dispose calls the protected overload with true, which disposes the native object, then
 * suppresses finalization.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace Weldalio.Core
{
    public class MarketsService : Weldalio.Core.IService, IDisposable
    {
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    native_market_service.Dispose();
                }
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        private readonly weldalio_cpp.market_service native_market_service;
    };

}
