/*
 * Packed 18-byte packet header made of seven unsigned 16-bit fields and one 32-bit Reserved field
 * after Size; Pack = 1 keeps padding out of the layout.
 */
using System.Runtime.InteropServices;

namespace DataProtocolHandlers
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct PacketHeader
    {
        internal ushort Id;
        internal ushort Kind;
        internal ushort Size;
        internal uint Reserved;
        internal ushort Tag;
        internal ushort Count;
        internal ushort Index;
        internal ushort Extra;
    }
}
