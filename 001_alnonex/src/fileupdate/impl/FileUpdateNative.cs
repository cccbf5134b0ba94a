using alnonex.t2sdk.impl;

namespace alnonex.fileupdate.impl
{
    /// <summary>
    /// The native file-update client. Reached by pointer only; the object starts with its vtable,
    /// IKnown's slots first, like every t2sdk interface.
    /// </summary>
    public unsafe struct CFileUpdateInterface
    {
        public void** lpVtbl;
    }
}

namespace alnonex.fileupdate
{
    public partial class CT2FileUpdateInterface
    {
        /// <summary>
        /// Releases the native file-update client once and lets its managed callback go.
        /// </summary>
        private unsafe void wn()
        {
            Module1.Release(m_lpFileUpdate);
            m_lpFileUpdate = null;
            m_lpCallback = null;
        }
    }
}
