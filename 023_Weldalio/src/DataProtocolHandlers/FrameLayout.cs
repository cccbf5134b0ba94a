/*
 * Packed 28-byte frame layout: a 16-byte inline mode buffer, then three four-byte integers; the
 * fixed buffer requires unsafe code.
 */
using System.Runtime.InteropServices;

namespace DataProtocolHandlers
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal unsafe struct FrameLayout
    {
        internal fixed byte Mode[16];
        internal int Sequence;
        internal int Timestamp;
        internal int Checksum;
    }
}
