using System.Runtime.InteropServices;
using Weldalio.New.Internals;

namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// Head of one order-rank record of the binary protocol, as the order readers use it: the
    /// time, the packed price and count (each a 32-bit packed decimal, decoded by the readers),
    /// the record and total counts and the length of the order list that follows.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct HxStockOrderRank2
    {
        public int m_lTime;
        public HxLong m_hxPrice;
        public HxLong m_hxCount;
        public int m_nRecord;
        public int m_nTotal;
        public int m_nOrderLength;
    }
}
