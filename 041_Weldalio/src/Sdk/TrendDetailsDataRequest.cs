/*
 * Wraps three async data-center requests: tick-level trade history for one security and date, a
 * short daily candle series, and a realtime snapshot. The history request uses the Level-2 field
 * list when the current passport is Level2. Its raw response is parsed on a thread-pool thread by
 * TrendDetailsDataCache. The candle and realtime requests wrap the response in a reply object and
 * then reset it. On any exception they log it and return null, while errors from the history
 * request reach the caller. TrendDetailsRequestIds holds the field lists passed to these requests.
 */
using System;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Context.Misc;
using System.Collections.Generic;
using Weldalio.DataModel.Business;
using Weldalio.Core.Auth.V1;
using TradeHistoryReplyData = Weldalio.Context.Misc.TradeHistoryReplyData;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 历史分时数据请求封装
    /// </summary>
    internal class TrendDetailsDataRequest
    {
        /// <summary>
        /// 请求历史分时相关数据
        /// </summary>
        /// <param name="code"></param>
        /// <param name="date"></param>
        public async Task<TradeHistoryReplyData> RequestDetailsData(Security code, DateTime date)
        {
            // The Level-2 list adds bid and ask levels 6–10 and the average buy and sell prices to
            // the default list.
            var fields = (NewProtocol.CurrentToken.AuthPassport).IsLevel2() ? TrendDetailsRequestIds.Level2DefaultFields : TrendDetailsRequestIds.DefaultFields;

            var reqDate = date.ToString("yyyyMMdd");
            // An empty request date means the current trading day. It is used when the date
            // matches the market's current trade date, or when the date is DateTime.MinValue.
            if (reqDate == time_zone_market_info_service.instance.GetTradeDate(code) || date == DateTime.MinValue)
            {
                reqDate = string.Empty;
            }
#pragma warning disable CS0618 // 类型或成员已过时
            DataResponseV2 response;
            if (!string.IsNullOrEmpty(reqDate))
            {
                DateTime originRqeDateTime;
                // For a past day, the time sent is the next day's midnight plus 9.25 hours, which
                // is 09:15 on the following day, whatever time of day was passed in.
                originRqeDateTime = date.Date.AddDays(1).AddHours(9.25);
                response = await NewProtocol.DataCenter.RequestTradeHistoryV2(code, originRqeDateTime, 10000, fields, reqDate, true);
            }
            else
            {
                // The current-day request passes 0 in place of a time, together with the empty
                // date string.
                response = await NewProtocol.DataCenter.RequestTradeHistoryV2(code, 0, 10000, fields, reqDate, true);
            }
#pragma warning restore CS0618 // 类型或成员已过时
            // No try/catch here, so request failures propagate to the awaiting caller; parsing
            // runs off the calling thread.
            return await GetTradeHistoryReplyDataAsync(response);
        }

        private static Task<TradeHistoryReplyData> GetTradeHistoryReplyDataAsync(DataResponseV2 rsp)
        {
            return Task.Run(() => TrendDetailsDataCache.FromDataResponseV2(rsp));
        }

        /// <summary>
        /// 单独请求部分历史分时明细涉及到的其他数据
        /// </summary>
        /// <param name="code"></param>
        /// <param name="date"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        public async Task<CandleReplyDataV2> RequestExtraData(Security code, DateTime date, List<QuoteField> fields)
        {
            try
            {
                var reqDate = date.ToString("yyyyMMdd");
                // Unlike the history request, the current trade date is sent as "0" here, and
                // DateTime.MinValue gets no special case.
                if (reqDate == time_zone_market_info_service.instance.GetTradeDate(code))
                {
                    reqDate = "0";
                }
                // Asks for 4 daily candles ending at the date, with no rights adjustment.
                var rsp = await NewProtocol.DataCenter.RequestCandleV2(code, Periods.day, 4, reqDate, fields, new RightArgs { Status = RightStatus.None });
                var ssss = new CandleReplyDataV2(rsp, Periods.day);
                // Reset is called only after the reply object has been built from rsp.
                rsp.Reset();
                return ssss;
            }
            catch (Exception e)
            {
                // Failures are logged and null is returned, so callers must check for null.
                Logger.Error($"RequestExtraData Error {e.ToString()}");
            }

            return null;
        }

        /// <summary>
        /// 实时数据请求
        /// </summary>
        /// <param name="code"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        public async Task<RealtimeReplyData> RequestRealtimeData(Security code, List<QuoteField> fields)
        {
            try
            {
                var dc = NewProtocol.DataCenter;
                var rsp = await dc.RequestRealtimeV2(code, fields);
                // As with the candle request, the reply is built before the raw response is reset;
                // on an exception the result is null.
                var _data = new RealtimeReplyData(rsp);
                rsp.Reset();
                return _data;
            }
            catch (Exception e)
            {
                Logger.Error($"RequestRealtimeData Error {e.ToString()}");
            }


            return null;
        }
    }

    /// <summary>
    /// 历史分时相关明细数据需要使用的QuoteField静态类
    /// </summary>
    static class TrendDetailsRequestIds
    {
        //历史分时明细涉及到的数据字段
        public static List<QuoteField> DefaultFields { get; } = new List<QuoteField>()
        {
            QuoteFields.date_time,
            QuoteFields.latest,
            QuoteFields.volclass,
            QuoteFields.transaction_volume,
            QuoteFields.out_volume,
            QuoteFields.transaction_count,
            QuoteFields.transaction_amount,
            QuoteFields.buy_in,
            QuoteFields.buy_out,
            QuoteFields.bid_count_1,
            QuoteFields.bid_price_1,
            QuoteFields.bid_count_2,
            QuoteFields.bid_price_2,
            QuoteFields.bid_price_3,
            QuoteFields.bid_count_3,
            QuoteFields.bid_price_4,
            QuoteFields.bid_count_4,
            QuoteFields.bid_price_5,
            QuoteFields.bid_count_5,
            QuoteFields.ask_price_1,
            QuoteFields.ask_count_1,
            QuoteFields.ask_price_2,
            QuoteFields.ask_count_2,
            QuoteFields.ask_price_3,
            QuoteFields.ask_count_3,
            QuoteFields.ask_price_4,
            QuoteFields.ask_count_4,
            QuoteFields.ask_price_5,
            QuoteFields.ask_count_5,
            QuoteFields.latest_transaction_volume,
            QuoteFields.total_capitalization,
            QuoteFields.all_buy_count,
            QuoteFields.all_sell_count
        };

        //历史分时明细涉及到的Level2相关数据字段
        public static List<QuoteField> Level2DefaultFields { get; } = new List<QuoteField>()
        {
            QuoteFields.date_time,
            QuoteFields.latest,
            QuoteFields.volclass,
            QuoteFields.transaction_volume,
            QuoteFields.out_volume,
            QuoteFields.transaction_count,
            QuoteFields.transaction_amount,
            QuoteFields.buy_in,
            QuoteFields.buy_out,
            QuoteFields.bid_count_1,
            QuoteFields.bid_price_1,
            QuoteFields.bid_count_2,
            QuoteFields.bid_price_2,
            QuoteFields.bid_price_3,
            QuoteFields.bid_count_3,
            QuoteFields.bid_price_4,
            QuoteFields.bid_count_4,
            QuoteFields.bid_price_5,
            QuoteFields.bid_count_5,
            QuoteFields.bid_price_6,
            QuoteFields.bid_count_6,
            QuoteFields.bid_price_7,
            QuoteFields.bid_count_7,
            QuoteFields.bid_price_8,
            QuoteFields.bid_count_8,
            QuoteFields.bid_price_9,
            QuoteFields.bid_count_9,
            QuoteFields.bid_price_10,
            QuoteFields.bid_count_10,
            QuoteFields.avg_buy_price,
            QuoteFields.ask_price_1,
            QuoteFields.ask_count_1,
            QuoteFields.ask_price_2,
            QuoteFields.ask_count_2,
            QuoteFields.ask_price_3,
            QuoteFields.ask_count_3,
            QuoteFields.ask_price_4,
            QuoteFields.ask_count_4,
            QuoteFields.ask_price_5,
            QuoteFields.ask_count_5,
            QuoteFields.ask_price_6,
            QuoteFields.ask_count_6,
            QuoteFields.ask_price_7,
            QuoteFields.ask_count_7,
            QuoteFields.ask_price_8,
            QuoteFields.ask_count_8,
            QuoteFields.ask_price_9,
            QuoteFields.ask_count_9,
            QuoteFields.ask_price_10,
            QuoteFields.ask_count_10,
            QuoteFields.avg_sell_price,
            QuoteFields.latest_transaction_volume,
            QuoteFields.total_capitalization,
            QuoteFields.all_buy_count,
            QuoteFields.all_sell_count
        };

        //部分历史分时明细涉及到的其他默认数据字段
        public static List<QuoteField> ExtraDefaultFields { get; } = new List<QuoteField>()
        {
            QuoteFields.high,
            QuoteFields.low,
            QuoteFields.average_price
        };

        //部分历史分时明细涉及到的其他数据字段
        public static List<QuoteField> CandleExtraFields { get; } = new List<QuoteField>()
        {
            QuoteFields.date_time,
            QuoteFields.prev_close,
            QuoteFields.open
        };


        public static List<QuoteField> CandleFinanceFields { get; } = new List<QuoteField>()
        {
            QuoteFields.JLR,
            QuoteFields.outstanding_shares,
            QuoteFields.ZGB

        };

        /// <summary>
        /// The bid and ask lists hold only the volume fields for levels 1–5, without the matching
        /// price fields.
        /// </summary>
        public static List<QuoteField> Level1BidFields { get; } = new List<QuoteField>()
        {
            QuoteFields.bid_count_1,
            QuoteFields.bid_count_2,
            QuoteFields.bid_count_3,
            QuoteFields.bid_count_4,
            QuoteFields.bid_count_5
        };

        public static List<QuoteField> Level1AskFields { get; } = new List<QuoteField>()
        {
            QuoteFields.ask_count_1,
            QuoteFields.ask_count_2,
            QuoteFields.ask_count_3,
            QuoteFields.ask_count_4,
            QuoteFields.ask_count_5
        };
    }
}
