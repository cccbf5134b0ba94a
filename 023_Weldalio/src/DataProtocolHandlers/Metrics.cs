/*
 * Packed 16-byte record: three four-byte counters, followed by one byte each for red, green, blue
 * and alpha.
 */
using System.Runtime.InteropServices;

namespace DataProtocolHandlers
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct Metrics
    {
        internal int Count;
        internal int Total;
        internal int Peak;
        internal byte Red;
        internal byte Green;
        internal byte Blue;
        internal byte Alpha;
    }
}
