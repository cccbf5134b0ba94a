/*
 * Packed eight-byte pair of two signed 32-bit integers, First then Second.
 */
using System.Runtime.InteropServices;

namespace DataProtocolHandlers
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct Pair
    {
        public int First;
        public int Second;
    }
}
