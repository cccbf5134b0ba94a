/*
 * Holds a native file-update object pointer for managed code. Dispose() runs the disposing path,
 * which calls wn(), and then suppresses finalization; Dispose(false) does nothing.
 */
using System;
using alnonex.t2sdk;
using alnonex.fileupdate.impl;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.VisualC;

namespace alnonex.fileupdate
{
    /// <summary>
    ///  CT2FileUpdateInterface wrap c++ CFileUpdateInterface
    /// </summary>
    public partial class CT2FileUpdateInterface : IDisposable
    {
        /// <summary>
        /// Kept exactly as passed to the constructor, null included.
        /// </summary>
        internal unsafe CFileUpdateInterface* m_lpFileUpdate;
        /// <summary>
        /// The constructor does not assign this, so it stays null until other code sets it.
        /// </summary>
        internal CT2FileUpdateCallbackInterface m_lpCallback;

        public unsafe CT2FileUpdateInterface(CFileUpdateInterface* lpFileUpdate)
        {
            m_lpFileUpdate = lpFileUpdate;
        }

        /// <summary>
        /// 非托管资源清理
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool t)
        {
            if (t)
            {
                wn();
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
