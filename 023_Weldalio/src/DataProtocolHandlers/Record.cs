/*
 * Packed ten-byte record; Pack = 1 keeps Payload at offset two with no padding.
 */
using System.Runtime.InteropServices;

namespace DataProtocolHandlers
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct Record
    {
        public short Code;
        public int Payload;
        public int Checksum;
    }
}
