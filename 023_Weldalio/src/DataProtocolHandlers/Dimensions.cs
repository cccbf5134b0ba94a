/*
 * Packed four-byte width and height pair, each a signed 16-bit short.
 */
using System.Runtime.InteropServices;

namespace DataProtocolHandlers
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct Dimensions
    {
        public short Width;
        public short Height;
    }
}
