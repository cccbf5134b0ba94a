using System;
using alnonex.mcapi.impl;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.VisualC;

namespace alnonex.mcapi
{
    /// <summary>
    /// CT2FilterInterface wrap CFilterInterface
    /// </summary>
    public partial class CT2FilterInterface : IDisposable
    {
        /// <summary>
        /// Raw native filter pointer held unchecked.
        /// </summary>
        internal unsafe CFilterInterface* m_Filter;

        /// <summary>
        /// The caller's filter pointer is stored as given. Null is accepted here.
        /// </summary>
        public unsafe CT2FilterInterface(CFilterInterface* lpFilter)
        {
            m_Filter = lpFilter;
        }

        /// <summary>
        /// 非托管资源清理
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool t)
        {
            if (t)
            {
                // Called only when t is true. Dispose(false) leaves the native filter alone.
                ws();
            }
        }

        /// <summary>
        /// 托管对象销毁
        /// </summary>
        public void Dispose()
        {
            // Dispose(true) runs before SuppressFinalize, so a throw during cleanup keeps the
            // finalizer registered.
            Dispose(true);
            /* To stop this destructor being called by the finalizer */
            System.GC.SuppressFinalize(this);
        }

    }
}
