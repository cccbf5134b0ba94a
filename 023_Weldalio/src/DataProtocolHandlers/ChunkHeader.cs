/*
 * Packed six-byte chunk header: a four-byte length, then a two-byte channel.
 */
using System.Runtime.InteropServices;

namespace DataProtocolHandlers
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct ChunkHeader
    {
        public int Length;
        public short Channel;
    }
}
