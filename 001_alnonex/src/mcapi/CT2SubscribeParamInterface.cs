using System;
using alnonex.mcapi.impl;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.VisualC;

namespace alnonex.mcapi
{
    /// <summary>
    ///  CT2SubscribeParamInterface wrap CSubscribeParamInterface
    /// </summary>
    public partial class CT2SubscribeParamInterface : IDisposable
    {
        /// <summary>
        /// Raw native subscribe parameter pointer, with no null check.
        /// </summary>
        internal unsafe CSubscribeParamInterface * m_lpParam;

        /// <summary>
        /// Stores the caller's pointer. This wrapper and the caller then refer to the same native
        /// object.
        /// </summary>
        public unsafe CT2SubscribeParamInterface(CSubscribeParamInterface *lpParam)
        {
            m_lpParam = lpParam;
        }

        /// <summary>
        /// 非托管资源清理
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool t)
        {
            if (t)
            {
                // Reached only on the disposing path. With t false nothing is released.
                wt();
            }
        }

        /// <summary>
        /// 托管对象销毁
        /// </summary>
        public void Dispose()
        {
            // Cleanup runs before finalizer suppression. An exception in cleanup leaves
            // finalization enabled.
            Dispose(true);
            /* To stop this destructor being called by the finalizer */
            System.GC.SuppressFinalize(this);
        }

    }
}
