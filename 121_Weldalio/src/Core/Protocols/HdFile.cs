using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// An HD file of order data (the V2 order-queue replies), laid out as <see cref="HxFile"/>.
    /// Past the descriptors its head may hold an index: an int count, then that many entries of
    /// 24 bytes (market id byte, 15 bytes ASCII code zero-padded, int first record, int record
    /// count) naming the security of a run of records. Each record is an
    /// <see cref="HxStockOrderRank2"/> followed by its orders' volumes (ints, m_nOrderLength of
    /// them, as many as the record holds).
    /// </summary>
    public class HdFile : HxFile
    {
        private const int IndexEntrySize = 24;

        public HdFile(byte[] bytes, int offset) : base(bytes, offset, HxLongConversion.AsResponse)
        {
        }

        public bool isBad => IsBad || Head.RecordLength < Marshal.SizeOf<HxStockOrderRank2>();

        public unsafe List<StockOrderData> AsStockOrderDataList()
        {
            var items = new List<StockOrderData>();
            if (isBad)
            {
                return items;
            }
            var runs = new List<(byte market, string code, int begin, int count)>();
            int indexAt = start + Head.StructHeadSize;
            if (Head.HeadSize - Head.StructHeadSize >= 4)
            {
                int count = BitConverter.ToInt32(bytes, indexAt);
                for (int i = 0; i < count && (i + 1) * IndexEntrySize <= Head.HeadSize - Head.StructHeadSize - 4; i++)
                {
                    int at = indexAt + 4 + i * IndexEntrySize;
                    runs.Add((bytes[at], Encoding.ASCII.GetString(bytes, at + 1, 15).Split('\0')[0],
                        BitConverter.ToInt32(bytes, at + 16), BitConverter.ToInt32(bytes, at + 20)));
                }
            }
            if (runs.Count == 0)
            {
                runs.Add((0, string.Empty, 0, Head.RecordCount));
            }
            int rankSize = Marshal.SizeOf<HxStockOrderRank2>();
            fixed (byte* data = bytes)
            {
                foreach (var run in runs)
                {
                    for (int r = Math.Max(0, run.begin); r < Math.Min(Head.RecordCount, run.begin + run.count); r++)
                    {
                        int at = start + Head.HeadSize + r * Head.RecordLength;
                        var item = new StockOrderData { info = *(HxStockOrderRank2*)(data + at), code = run.code, Market = run.market };
                        int orders = Math.Min(Math.Max(0, item.info.m_nOrderLength), (Head.RecordLength - rankSize) / 4);
                        for (int i = 0; i < orders; i++)
                        {
                            item.volumes.Add(BitConverter.ToInt32(bytes, at + rankSize + i * 4));
                        }
                        items.Add(item);
                    }
                }
            }
            return items;
        }
    }
}
