using System;
using alnonex.mcapi.impl;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.VisualC;

namespace alnonex.mcapi
{
    /// <summary>
    ///  CT2PublishInterface wrap CPublishInterface
    /// </summary>
    public partial class CT2PublishInterface : IDisposable
    {
        /// <summary>
        /// Raw native publisher pointer. There is no null guard in this wrapper.
        /// </summary>
        internal unsafe CPublishInterface* m_lpPub;

        /// <summary>
        /// The publish pointer is stored unchecked and shared with the caller. Only the disposing
        /// path passes it on for cleanup.
        /// </summary>
        public unsafe CT2PublishInterface(CPublishInterface* lpPub)
        {
            m_lpPub = lpPub;
        }

        /// <summary>
        /// 非托管资源清理
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool t)
        {
            if (t)
            {
                // Reached only when t is true. Dispose(false) releases nothing.
                ww();
            }
        }

        /// <summary>
        /// 托管对象销毁
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            /* To stop this destructor being called by the finalizer */
            System.GC.SuppressFinalize(this);
        }
    }
}
