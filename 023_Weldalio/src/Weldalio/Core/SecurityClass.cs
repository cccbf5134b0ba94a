/*
 * Holds string keys for quotation and field-grid layouts, a table of quote field definitions,
 * reply objects built from server responses, and a shared lookup for time zones and
 * daylight-saving securities. CodeListReplyData turns a text response of newline-separated,
 * pipe-delimited records into CodeListItem entries. AllRankOrderReplyDataV2 turns a decoded stock
 * order list into RankOrder_ReplyDataV2 items, choosing a scaling direction by whether the
 * response was pushed. Both parsing constructors read the clock before parsing and pass that time
 * to AddStatisticInfo. PublicDictionary exposes public collections, and its two lookups read them
 * under a private lock.
 */
using System;
using System.Collections.Generic;
using DataProtocolHandlers;
using Weldalio.DataModel.Business;

namespace Weldalio.Core
{
    public static class QuotationLayoutKeys
    {
        public static string SHSZ { get; } = "SHSZ";
        public static string INDEX { get; } = "INDEX";
        public static string Fund { get; } = "Fund";
        public static string IndexFuture { get; } = "IndexFuture";
        public static string hongkong { get; } = "hongkong";
        public static string global { get; } = "global";
        public static string USA { get; } = "USA";
        public static string Block { get; } = "Block";
        public static string UK { get; } = "UK";
        public static string YesterdayUpperBlock { get; } = "YesterdayUpperBlock";
        public static string Exchange { get; } = "Exchange";
        public static string GoldSpot { get; } = "GoldSpot";        
        public static string Bonds { get; } = "Bonds";
        public static string NewThreeBoard { get; } = "NewThreeBoard";
        public static string NewThreeBoardT { get; } = "NewThreeBoardT";
        public static string NewThreeBoardIndex { get; } = "NewThreeBoardIndex";
        public static string NewQuotationOrMarketDefault { get; } = "NewQuotationOrMarketDefault";
        public static string OtcFund { get; } = "OtcFund";
        public static string FuturesIndex { get; } = "FuturesIndex";
        public static string FuturesIndexContract { get; } = "FuturesIndexContract";
        public static string LondonGold { get; } = "LondonGold";
        public static string REITs { get; } = "REITs";
        public static string HSGT { get; } = "HSGT";

    }

    public static class FieldGridLayoutKeys
    {
        public static string KeZhuan_Bonds { get; } = "GongSiKeZhuanZhai";
        public static string BeiJing_KeZhuan_Bonds { get; } = "BeiJingKeZhuanZhai";
    }

    public class CodeListReplyData : ReplyData
    {
        public List<CodeListItem> data { get; private set; } = new List<CodeListItem>();
        public CodeListReplyData(Weldalio.Core.Protocols.DataResponseV2 data_response)
        {
            // The time is taken before the text is read or parsed, and the same value is later
            // handed to AddStatisticInfo together with the response.
            var time = DateTime.Now;
            var text = data_response.AsString();
            // A bad response returns here with data left empty, and AddStatisticInfo is not
            // reached, so no statistics are recorded for it.
            if (data_response.IsBad)
                return;

            // RemoveEmptyEntries drops blank lines, including the empty piece after a trailing
            // newline.
            var lines = text.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var line in lines)
            {
                if (line.Length == 0)
                    continue;
                // Empty fields are removed as well, so later fields shift left: "600000||SH"
                // splits into two parts, and "SH" lands in name while market_str stays empty.
                var parts = line.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                var code = string.Empty;
                var name = string.Empty;
                var market_str = string.Empty;
                var code_display = string.Empty;
                // Only the first four parts are used by position; extra parts are ignored, and
                // missing ones leave their variables as empty strings.
                for (int i = 0; i < parts.Length; i++)
                {
                    switch (i)
                    {
                        case 0:
                            code = parts[0];
                            break;
                        case 1:
                            name = parts[1];
                            break;
                        case 2:
                            market_str = parts[2];
                            break;
                        case 3:
                            code_display = parts[3];
                            break;
                    }
                }
                // The display code falls back to the raw code, so "000001|Name|SZ" yields
                // code_display "000001".
                if (code_display.Length == 0)
                {
                    code_display = code;
                }
                CodeListItem item = new CodeListItem(market_str, code, name, code_display);
                data.Add(item);
            }
            AddStatisticInfo(new List<Weldalio.Core.Protocols.DataResponseV2>() { data_response }, time);
        }

        /// <summary>
        /// Wraps an existing list as is, with no parsing and no statistics call.
        /// </summary>
        public CodeListReplyData(List<CodeListItem> data)
        {
            this.data = data;
        }
    }

    public class RankOrder_ReplyDataV2 : ReplyData
    {
        public uint time;
        public double Price;
        public double Count;
        public uint record;
        public uint Total;
        public uint OrderOptions;
        public List<int> Volumes;
        public string old_code;
        public byte old_market;
        public int ErrorCode = 0;

        /// <summary>
        /// Volumes keeps the passed list reference; old_code and old_market are not set here and
        /// are filled by an object initializer where the reply is parsed.
        /// </summary>
        public RankOrder_ReplyDataV2(uint ltime, double m_hxPrice, double m_hxCount, uint m_record, uint m_nTotal, uint m_lOrderOptions, List<int> lVolume)
        {
            this.time = ltime;
            this.Price = m_hxPrice;
            this.Count = m_hxCount;
            this.record = m_record;
            this.Total = m_nTotal;
            this.OrderOptions = m_lOrderOptions;
            Volumes = lVolume;
        }

        /// <summary>
        /// Keeps only the low 12 bits of record, so a record of 0x1005 gives 5.
        /// </summary>
        public uint GetRecord()
        {
            return record & 0x0FFF;
        }
    }


    public class AllRankOrderReplyDataV2 : ReplyData
    {
        public List<RankOrder_ReplyDataV2> list = new List<RankOrder_ReplyDataV2>();
        public int ErrorCode = 0;
        /// <summary>
        /// Creates an empty reply with no statistics, for callers that fill list themselves.
        /// </summary>
        public AllRankOrderReplyDataV2()
        {

        }
        /// <summary>
        /// Unlike CodeListReplyData, statistics are recorded even for a bad response, and in that
        /// case list stays empty.
        /// </summary>
        public AllRankOrderReplyDataV2(Weldalio.Core.Protocols.DataResponse data_response_v2)
        {
            var time = DateTime.Now;
            if (data_response_v2.IsBad == false)
            {
                handle_reply_data(data_response_v2);
            }
            AddStatisticInfo(new List<Weldalio.Core.Protocols.DataResponse>() { data_response_v2 }, time);
        }

        void handle_reply_data(Weldalio.Core.Protocols.DataResponse data_response_v2)
        {
            try
            {
                // Pushed responses apply Ascending and others Descending; the chosen direction is
                // passed to Apply on both the price and the count of every order.
                DataProtocolHandlers.Direction token_to_apply = DataProtocolHandlers.Direction.Descending;
                if (data_response_v2.IsPushResponse == true)
                    token_to_apply = DataProtocolHandlers.Direction.Ascending;
                // Each decoded order becomes one list item, in the order AsStockOrderDataList
                // returns them.
                var order_datas = data_response_v2.AsStockOrderDataList();
                foreach (var order_data in order_datas)
                {
                    // The order length from the protocol goes into the OrderOptions field, and the
                    // market and code are copied into old_market and old_code.
                    var item = new RankOrder_ReplyDataV2((uint)order_data.info.m_lTime,
                        order_data.info.m_hxPrice.Apply(token_to_apply),
                        order_data.info.m_hxCount.Apply(token_to_apply),
                        (uint)order_data.info.m_nRecord,
                        (uint)order_data.info.m_nTotal,
                        (uint)order_data.info.m_nOrderLength,
                        order_data.volumes)
                    {
                        old_market = order_data.Market,
                        old_code = order_data.code,
                    };
                    list.Add(item);
                }
            }
            catch (Exception)
            {
                // Any exception from decoding propagates out of the constructor to its caller.
                throw;
            }
        }
    }

    /// <summary>
    /// Each field pairs a numeric id with a display label, an unsigned two-decimal fixed-point data
    /// type and the Stock trade class.
    /// </summary>
    public static class RenamedQuoteFields
    {
        public static QuoteField YJLX { get; } = new QuoteField(80u, "押金/印花税", FieldDataType.UnsignedFixedPoint2, TradeClass.Stock);
        public static QuoteField HQSYL { get; } = new QuoteField(91u, "滚动市盈率(ttm)", FieldDataType.UnsignedFixedPoint2, TradeClass.Stock);
        public static QuoteField HQSYL2 { get; } = new QuoteField(81u, "押金/印花税", FieldDataType.UnsignedFixedPoint2, TradeClass.Stock);
        public static QuoteField ETFJZZDF { get; } = new QuoteField(3303u, "ETF净值折溢价", FieldDataType.UnsignedFixedPoint2, TradeClass.Stock);
        public static QuoteField rise_percentage { get; } = new QuoteField(199112u, "涨速(%)", FieldDataType.UnsignedFixedPoint2, TradeClass.Stock);
        public static QuoteField transaction_volume { get; } = new QuoteField(13u, "成交量", FieldDataType.UnsignedFixedPoint2, TradeClass.Stock);
        public static QuoteField transaction_amount { get; } = new QuoteField(19u, "成交金额", FieldDataType.UnsignedFixedPoint2, TradeClass.Stock);
        public static QuoteField GM { get; } = new QuoteField(1024u, "规模(万)", FieldDataType.UnsignedFixedPoint2, TradeClass.Stock);
        public static QuoteField SYGM { get; } = new QuoteField(2025u, "剩余规模(万)", FieldDataType.UnsignedFixedPoint2, TradeClass.Stock);
        public static QuoteField CZJZ { get; } = new QuoteField(2039u, "场内净值(优先工具)", FieldDataType.UnsignedFixedPoint2, TradeClass.Stock);
        public static QuoteField QQJZ { get; } = new QuoteField(2041u, "前强约条款", FieldDataType.UnsignedFixedPoint2, TradeClass.Stock);
        public static QuoteField ZGJG { get; } = new QuoteField(592503u, "强赎价格(优先工具)", FieldDataType.UnsignedFixedPoint2, TradeClass.Stock);
        public static QuoteField ZGZF { get; } = new QuoteField(592504u, "强赎占比(优先工具)", FieldDataType.UnsignedFixedPoint2, TradeClass.Stock);
        public static QuoteField ZGJZ { get; } = new QuoteField(592505u, "强赎结果(优先工具)", FieldDataType.UnsignedFixedPoint2, TradeClass.Stock);
        public static QuoteField ZGYJ { get; } = new QuoteField(592506u, "强赎原因(优先工具)", FieldDataType.UnsignedFixedPoint2, TradeClass.Stock);
    }

    public class PublicDictionary
    {
        /// <summary>
        /// Per-security time-zone values read by get_time_zone; securities missing from this map
        /// get the fallback there.
        /// </summary>
        public Dictionary<Security, int> combinecode_to_time_zone = new Dictionary<Security, int>();
        public Dictionary<Market, int> market_to_time_zone = new Dictionary<Market, int>();
        /// <summary>
        /// Neither this map, market_to_time_zone nor market_to_daylight is read by the lookups in
        /// this class.
        /// </summary>
        public Dictionary<Security, string> combinecode_to_time_zone_string = new Dictionary<Security, string>();
        //时令市场
        public List<Market> market_to_daylight = new List<Market>();
        //(存combinecode)时令市场证券
        public List<Security> combinecode_to_daylight = new List<Security>();
        /// <summary>
        /// Guards the lookups below; the public collections can still be changed directly by anyone
        /// holding the instance.
        /// </summary>
        private object _object = new object();
        //时令市场，唯一确定交易所的市场
        private List<Market> now_daylight = new List<Market>()
        {
            Weldalio.DataModel.Business.Markets.foreign_exchange,
            Weldalio.DataModel.Business.Markets.ZhengZhouFutures,
            Weldalio.DataModel.Business.Markets.ForeignFutures,
            Weldalio.DataModel.Business.Markets.PreciousMetal,
            Weldalio.DataModel.Business.Markets.ForeignFutures,
            Weldalio.DataModel.Business.Markets.DaLianFutures,
            Weldalio.DataModel.Business.Markets.ShangHaiFutures,
            Weldalio.DataModel.Business.Markets.ZhengZhouFutures,
            Weldalio.DataModel.Business.Markets.UsaIndex,
            Weldalio.DataModel.Business.Markets.IndexFuture,
            Weldalio.DataModel.Business.Markets.UCTF,
            Weldalio.DataModel.Business.Markets.UNXF,
            Weldalio.DataModel.Business.Markets.UCXF,
            Weldalio.DataModel.Business.Markets.UMEF,
        };

        public PublicDictionary()
        {
        }

        /// <summary>
        /// The shared instance is created once when the class is first used, but the public
        /// constructor still lets other, separate instances be made.
        /// </summary>
        static public PublicDictionary instance = new PublicDictionary();

        /// <summary>
        /// Looks the security up under the lock and returns its stored value; when the security is
        /// absent, the lock is released and -28800 is returned.
        /// </summary>
        public int get_time_zone(Security code)
        {
            lock (_object)
            {
                if (combinecode_to_time_zone.ContainsKey(code))
                {
                    return combinecode_to_time_zone[code];
                }
            }
            // Callers cannot tell this fallback from a stored value of -28800.
            return -28800;
        }

        /// <summary>
        /// Returns true only when the security appears in combinecode_to_daylight; IndexOf scans
        /// the list in order, so cost grows with its length.
        /// </summary>
        public bool get_time_daylights(Security code)
        {
            lock (_object)
            {
                if (combinecode_to_daylight.IndexOf(code) >= 0)
                {
                    return true;
                }
            }
            return false;
        }
    }

}
