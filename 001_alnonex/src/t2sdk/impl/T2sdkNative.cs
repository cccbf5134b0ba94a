using System.Runtime.InteropServices;

namespace alnonex.t2sdk.impl
{
    /// <summary>
    /// The native t2sdk packer. Only reached by pointer; like every t2sdk interface, the object
    /// starts with its vtable, whose first slots are IKnown's (QueryInterface, AddRef, Release).
    /// </summary>
    public unsafe struct IF2Packer
    {
        public void** lpVtbl;
    }

    /// <summary>
    /// The native t2sdk unpacker (a result set over a packed buffer); see <see cref="IF2Packer"/>.
    /// </summary>
    public unsafe struct IF2UnPacker
    {
        public void** lpVtbl;
    }

    /// <summary>
    /// The native t2sdk configuration object; see <see cref="IF2Packer"/>.
    /// </summary>
    public unsafe struct CConfigInterface
    {
        public void** lpVtbl;
    }

    /// <summary>
    /// Functions that t2sdk.dll exports, and the release of its reference-counted objects.
    /// </summary>
    public static unsafe class Module1
    {
        const string T2sdkLibrary = "t2sdk.dll";

        /// <summary>
        /// The library's version number.
        /// </summary>
        [DllImport(T2sdkLibrary, EntryPoint = "GetVersionInfo", CallingConvention = CallingConvention.StdCall)]
        public static extern int GetVersionInfo();

        /// <summary>
        /// The packing-format version of a packed buffer.
        /// </summary>
        [DllImport(T2sdkLibrary, EntryPoint = "GetPackVersion", CallingConvention = CallingConvention.StdCall)]
        public static extern int GetPackVersion(void* lpBuffer);

        /// <summary>
        /// Drops one reference of a native t2sdk object through IKnown::Release, the third slot of
        /// its vtable; the library frees the object when the count reaches zero. A null pointer is
        /// left alone.
        /// </summary>
        internal static uint Release(void* lpKnown)
        {
            if (lpKnown == null)
            {
                return 0;
            }

            void** vtable = *(void***)lpKnown;
            return ((delegate* unmanaged[Stdcall]<void*, uint>)vtable[2])(lpKnown);
        }
    }
}
