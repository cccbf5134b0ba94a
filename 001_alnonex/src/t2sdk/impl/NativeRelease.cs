using alnonex.t2sdk.impl;

namespace alnonex.t2sdk
{
    public partial class CT2Packer
    {
        /// <summary>
        /// Releases the native packer once; later calls find the pointer cleared.
        /// </summary>
        private unsafe void wl()
        {
            Module1.Release(m_packer);
            m_packer = null;
        }
    }

    public partial class CT2UnPacker
    {
        /// <summary>
        /// Releases the native unpacker when this wrapper owns it (bNeedRelease); an unpacker
        /// handed in by the library's callbacks stays the library's.
        /// </summary>
        private unsafe void wm()
        {
            if (bNeedRelease)
            {
                Module1.Release(m_unpacker);
                bNeedRelease = false;
            }
            m_unpacker = null;
        }
    }

    public partial class CT2Configinterface
    {
        /// <summary>
        /// Releases the native configuration object once.
        /// </summary>
        private unsafe void wv()
        {
            Module1.Release(m_config);
            m_config = null;
        }
    }
}
