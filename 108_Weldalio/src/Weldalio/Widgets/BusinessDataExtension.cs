/*
 * Extension helpers for securities and series replies: they get a security's previous reference
 * price from the local data pool or the server, build time-zone conversion arguments, fetch the
 * current trade day over HTTP, and unwrap aggregated series replies. Only the price request and
 * the trade-day request are asynchronous, and neither needs the other to run first.
 */
using Weldalio.Core;
using Weldalio.Core.Common.Extensions;
using Weldalio.Core.Extension;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using GalvoLin.Charting;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Weldalio.Widgets
{
    public static class BusinessDataExtension
    {
        /// <summary>
        /// Futures, spot and option markets use pre_settlement as the reference price, and all
        /// other markets use prev_close; the cached pool values are read first.
        /// </summary>
        public async static Task<double> RequestPreClose(this Security sec)
        {
            bool isFuture = sec.Market.IsFutureOrSpot() || sec.Market.IsOption();
            var fields = new List<QuoteField> { QuoteFields.pre_settlement, QuoteFields.prev_close };
            object prev_close = Weldalio.Core.Protocols.DataPool.GetValue(sec, QuoteFields.prev_close);
            object pre_settlement = Weldalio.Core.Protocols.DataPool.GetValue(sec, QuoteFields.pre_settlement);
            // The server is asked only when the field that this kind of security prefers is bad in
            // the cache, and the request asks for both fields whatever the kind.
            if ((isFuture && pre_settlement.IsBad()) || (!isFuture && prev_close.IsBad()))
            {
                //not in cache, request from server
                var reply = await NewProtocol.DataCenter.RequestRealtimeV2(200, sec.Market, new List<Code>() { sec.Code }, fields);
                var orignal_data = new RealtimeReplyData(reply, sec, fields).data;
                // A field missing from the reply keeps its cached value, so a good cached
                // prev_close still survives as a fallback.
                if (orignal_data[sec].ContainsKey(QuoteFields.prev_close))
                {
                    prev_close = orignal_data[sec][QuoteFields.prev_close];
                }

                if (orignal_data[sec].ContainsKey(QuoteFields.pre_settlement))
                {
                    pre_settlement = orignal_data[sec][QuoteFields.pre_settlement];
                }
            }

            // A future whose pre_settlement is still bad falls through to prev_close; when both
            // are bad the method throws instead of returning a default.
            if (isFuture && !pre_settlement.IsBad())
            {
                return Convert.ToDouble(pre_settlement);
            }
            else if (!prev_close.IsBad())
            {
                return Convert.ToDouble(prev_close);
            }
            else
            {
                throw new Exception("prev_close");
            }
        }

        /// <summary>
        /// Converts from the security's own time zone and daylight flag to the constant local zone,
        /// with daylight saving always off on the target side.
        /// </summary>
        public static ConvertTimeArg GetTimeConvertArg(this Security security)
        {
            return new ConvertTimeArg
            {
                TimeZone = time_zone_market_info_service.instance.get_time_zone(security),
                IsDayLight = time_zone_market_info_service.instance.get_time_daylights(security),
                TimeZoneConvert = Constants.local_time_zone,
                IsDayLightConvert = false
            };
        }

        /// <summary>
        /// Never throws: any network or parse failure, and any reply without the expected marker,
        /// yields today's local date with the time part zeroed.
        /// </summary>
        public async static Task<DateTime> RequestTradeTime()
        {
            string url = "http://sp.tradecalendar.example/api/tradeday/get/"; //获取交易日数据文件
            using HttpClient client = new HttpClient();
            try
            {
                var result = await client.GetStringAsyncWithLog(url);
                int start = result.IndexOf("\"result\":[\"");//去掉格式："{"errorcode":0,"errormsg":"操作成功","result":["20220708"]}"  
                if (start > 0)
                {
                    // 11 is the length of the marker text, so the 8 characters that follow it are
                    // the yyyyMMdd date; a reply too short for them makes Substring throw, and the
                    // catch returns today.
                    var tradeday = result.Substring(start + 11, 8);
                    if (tradeday.Length == 8)
                    {
                        // A malformed date string makes ParseExact throw, which the catch below
                        // handles.
                        return DateTime.ParseExact(tradeday, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                    }
                }
            }
            catch
            {
                return DateTime.Now.Date;
            }
            return DateTime.Now.Date;
        }

        /// <summary>
        /// Succeeds only when the reply is an aggregate that holds an entry for this pack and that
        /// entry is of type T; otherwise data is null and the result is false.
        /// </summary>
        public static bool TryGetDataFromAggrate<T>(this SeriesReplyData replyData, SeriesPackBase seriesPack, out T data) where T : SeriesReplyData
        {
            if (replyData is AggrateReplyData aggrateData && aggrateData.TotalData.ContainsKey(seriesPack) && aggrateData.TotalData[seriesPack] is T d)
            {
                data = d;
                return true;
            }
            data = null;
            return false;
        }
    }
}
