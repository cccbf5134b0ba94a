/*
 * Holds a native unpacker pointer for managed callers. Dispose() runs the disposing path, which
 * calls wm(), and then suppresses finalization; Dispose(false) does nothing.
 */
using System;
using alnonex.t2sdk.impl;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.VisualC;

namespace alnonex.t2sdk
{
    /// <summary>
    /// CT2UnPacker
    /// </summary>
    public partial class CT2UnPacker : IDisposable
    {
        internal unsafe IF2UnPacker* m_unpacker;
        internal unsafe void* m_ownerBuf;
        internal bool bNeedRelease;
        /// <param name="lpUnPacker">解析对象</param>
        public unsafe CT2UnPacker(IF2UnPacker* lpUnPacker)
        {
            // Stored as passed, null included.
            m_unpacker = lpUnPacker;
            // A freshly wrapped pointer starts with no owned buffer and with bNeedRelease false,
            // so this constructor does not mark it for release.
            m_ownerBuf = null;
            bNeedRelease = false;
        }

        /// <summary>
        /// 非托管资源清理
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool t)
        {
            if (t)
            {
                wm();
            }
        }

        /**
         *  托管对象销毁
         */
        public void Dispose()
        {
            Dispose(true);
            /* To stop this destructor being called by the finalizer */
            System.GC.SuppressFinalize(this);
        }

    }
}
