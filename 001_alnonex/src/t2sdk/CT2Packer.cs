using System;
using alnonex.t2sdk.impl;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.VisualC;

namespace alnonex.t2sdk
{
    /// <summary>
    /// CT2Packer 
    /// </summary>
    public partial class CT2Packer : IDisposable
    {
        /// <summary>
        /// Raw native packer pointer held by this wrapper. Nothing here checks it for null before
        /// use.
        /// </summary>
        internal unsafe IF2Packer* m_packer;
        internal bool m_isOwnBuf;
        /// <summary>
        /// 非托管资源清理
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool t)
        {
            // Cleanup runs only when t is true. A call with false releases nothing.
            if (t)
            {
                wl();
            }
        }

        /// <summary>
        /// 托管对象销毁
        /// </summary>
        public void Dispose()
        {
            // Native cleanup must run before the finalizer is suppressed. Reversing the order
            // would still skip finalization if cleanup throws partway.
            Dispose(true);
            /* To stop this destructor being called by the finalizer */
            System.GC.SuppressFinalize(this);
        }
    }
}
