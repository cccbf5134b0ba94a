/*
 * Packed four-byte trailer: a 16-bit offset, followed by one byte each for flags and version.
 */
using System.Runtime.InteropServices;

namespace DataProtocolHandlers
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct PacketTrailer
    {
        public short Offset;
        public byte Flags;
        public byte Version;
    }
}
