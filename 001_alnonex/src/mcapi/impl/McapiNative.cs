using alnonex.mcapi.impl;
using alnonex.t2sdk.impl;

namespace alnonex.mcapi.impl
{
    /// <summary>
    /// The native message-centre filter. Reached by pointer only; the object starts with its
    /// vtable, IKnown's slots first, like every t2sdk interface.
    /// </summary>
    public unsafe struct CFilterInterface
    {
        public void** lpVtbl;
    }

    /// <summary>
    /// The native publisher of message-centre topics; see <see cref="CFilterInterface"/>.
    /// </summary>
    public unsafe struct CPublishInterface
    {
        public void** lpVtbl;
    }

    /// <summary>
    /// The native subscriber of message-centre topics; see <see cref="CFilterInterface"/>.
    /// </summary>
    public unsafe struct CSubscribeInterface
    {
        public void** lpVtbl;
    }

    /// <summary>
    /// The native parameters of one subscription; see <see cref="CFilterInterface"/>.
    /// </summary>
    public unsafe struct CSubscribeParamInterface
    {
        public void** lpVtbl;
    }
}

namespace alnonex.mcapi
{
    public partial class CT2FilterInterface
    {
        /// <summary>
        /// Releases the native filter once.
        /// </summary>
        private unsafe void ws()
        {
            Module1.Release(m_Filter);
            m_Filter = null;
        }
    }

    public partial class CT2PublishInterface
    {
        /// <summary>
        /// Releases the native publisher once.
        /// </summary>
        private unsafe void ww()
        {
            Module1.Release(m_lpPub);
            m_lpPub = null;
        }
    }

    public partial class CT2SubscribeInterface
    {
        /// <summary>
        /// Releases the native subscriber once and lets its managed callback go.
        /// </summary>
        private unsafe void wu()
        {
            Module1.Release(m_lpSub);
            m_lpSub = null;
            m_lpCallback = null;
        }
    }

    public partial class CT2SubscribeParamInterface
    {
        /// <summary>
        /// Releases the native subscription parameters once.
        /// </summary>
        private unsafe void wt()
        {
            Module1.Release(m_lpParam);
            m_lpParam = null;
        }
    }
}
