/*
 * Holds one rank-order reply record: time, price, count, a packed record word, total, option flags
 * and a volume list. The error code and old code/market fields are left at their defaults by the
 * constructor.
 */
using System.Collections.Generic;
namespace Weldalio.Core
{
    public class RankOrder_ReplyDataV2 : ReplyData
    {
        public uint time;
        public double Price;
        public double Count;
        public uint record;
        public uint Total;
        public uint OrderOptions;
        public List<int> Volumes;
        public int ErrorCode;
        public string old_code;
        public byte old_market;
        /// <summary>
        /// Keeps only the low 12 bits of record. For example, 0x00012345 &amp; 0xfff gives 0x345.
        /// </summary>
        public uint GetRecord()
        {
            return record & 0x00000fff;
        }

        public RankOrder_ReplyDataV2(uint ltime, double m_hxPrice, double m_hxCount, uint m_record, uint m_nTotal, uint m_lOrderOptions, List<int> lVolume)
        {
            time = ltime;
            Price = m_hxPrice;
            Count = m_hxCount;
            record = m_record;
            Total = m_nTotal;
            OrderOptions = m_lOrderOptions;
            Volumes = lVolume;
        }
    }
}
