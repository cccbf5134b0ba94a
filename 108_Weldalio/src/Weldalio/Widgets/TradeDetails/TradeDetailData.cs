/*
 * Plain data holders for trade detail records and for the lookup state of a single minute.
 * TradeDetailData is one record. InqueryInfo sums up one minute's time, price, volume and count.
 * CurTimeDetailData holds the index bounds, counters and the long-keyed record list used while
 * collecting that minute's data.
 */
using System.Collections.Generic;

namespace Weldalio.Widgets.TradeDetails
{
    public class TradeDetailData
    {
        public long DateTime { get; set; }
        public double LastPrice { get; set; }
        public double TransactionVolume { get; set; }
        public int VolClass { get; set; }
        public int SellOrder { get; set; }
        public int BuyOrder { get; set; }
    }

    // 当前分时的信息
    public class InqueryInfo
    {
        /// <summary>
        /// The constructor sets all four fields, so the NaN default on Curprice is always replaced
        /// by the price passed in.
        /// </summary>
        public InqueryInfo(long Time, double price, int Volume, int TimesCount)
        {
            CurTime = Time;
            Curprice = price;
            CurVolume = Volume;
            CurTimesCount = TimesCount;
        }
        // 分时的时间
        public long CurTime;
        // 分时的价格
        public double Curprice = double.NaN;
        // 分时的成交量
        public int CurVolume;
        // 分时的成交笔数
        public int CurTimesCount;    
    };

    public class CurTimeDetailData
    {
        // 可拿数据的起始索引
        public int Start;
        // 可拿数据的结束索引
        public int End;
        // 当前分钟内数据的起始索引
        public int CacheStartIndex;
        // 当前分钟内数据的结束索引
        public int CacheEndIndex;
        // 当前分钟内的数据个数
        public int CacheCount = 0;
        // 当前分时查询到的信息
        public InqueryInfo info = null;
        // 判断当前分钟内是否有数据
        public bool bFind;
        // 当前 Tradedata 的索引
        public int CacheIndex = 0;

        /// <summary>
        /// Each entry pairs a long key with its record; the shown code does not sort or deduplicate
        /// it.
        /// </summary>
        public List<System.Tuple<long, TradeDetailData>> valuelist = new List<System.Tuple<long, TradeDetailData>>();
        // 老数据和新数据临界的地方，就是最后一个需要拿的 TradeDetailData，考虑特例，Start应为 1
        public int CurIndex = 1;
    };
}
