/*
 * Builds text requests for trade history and quotes on a Security and sends them through the
 * DataCenter, either as V1 requests with a binary header or as plain V2 requests. Each method
 * first sets a missing preReceivedBeginTime to the current time, then returns an empty response
 * for a null or bad security. It then formats market, code, count or time bounds and field ids
 * with StringTable templates, joins them, wraps the request in statistic trace info and awaits the
 * DataCenter call. The DateTime trade-history overload converts its begin time and delegates to
 * the int overload. The V1 stamp query fills a BookQuery and delegates to the private V1 helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.Text;
using DataProtocolHandlers;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Core;
using Weldalio.DataModel.Business;

// ReSharper disable once CheckNamespace
namespace Weldalio.Core {
    public static partial class DataCenterExtension {
        /// <summary>
        /// Shared V1 path: turns a security, a field list and a BookQuery into one joined parameter
        /// string plus an UltiDataHead. The same request id goes into both, so the id in the text
        /// matches the id in the header.
        /// </summary>
        private static async Task<DataResponseV1> RequestWithParamsV1Async(this DataCenter dataCenter,
            Security                                security, ICollection<QuoteField> fields,
            BookQuery                               query, string customTokenId         = null,
            DateTime?                               preReceivedBeginTime = default) {
            // The default is taken before the security check, so the trace start time is the
            // moment of the call.
            if (preReceivedBeginTime is null) {
                preReceivedBeginTime = DateTime.Now;
            }

            if (Security.IsNullOrBad(security)) {
                return new DataResponseV1();
            }

            // The next instance id is shifted into the upper 16 bits and passed through
            // UTID_REALID, which gives each request its own id.
            var requestId     = UltiDataConsts.UTID_REALID((short)InstanceIDProvider.GetNext() << 16);
            var str0          = string.Format(StringTable.GetString447(), requestId);
            var securityStr   = string.Format(StringTable.CachedString1002(), security.Market.OldIdOrNewMarket, security.Code);
            var strSecurities = JoinPair(StringTable.GetString589(), securityStr);
            var strFields     = JoinValues(StringTable.GetString692(), fields.Select(SelectorCache.Instance.FieldIdCode), StringTable.Text345());
            var strToken      = JoinPair(StringTable.CachedString1081(), customTokenId);
            // The fixed parameters come first, in this order, followed by whatever the query adds
            // from BuildParameters.
            var str1 = new List<String> {
                str0, strSecurities, strFields, strToken
            }.Concat(query.BuildParameters());
            string        str2            = JoinWithSeparator(str1.ToArray());
            // The header's channel comes from the same query as the string parameters, so
            // SetChannel must be called before this helper runs.
            UltiDataHead ultiDataHead   = new UltiDataHead((uint)requestId, 9, 1, 0, query.GetChannel());
            // The trace info is built from the full request string, so it records exactly what is
            // sent.
            var hqStatisticTraceInfo = GetStatisticTraceInfoForHq(str2, customTokenId, preReceivedBeginTime, StringTable.Text64());
            DataResponseV1 waitAResult =
                await dataCenter.RequestDataV1Async(
                    str2, ultiDataHead, hqStatisticTraceInfo);
            
            return waitAResult;
        }

        /// <summary>
        /// When begin is DateTime.MinValue, the begin stamp stays 0. Otherwise the stamp is
        /// computed with the security's own time zone and daylight data, not with local time.
        /// </summary>
        public static async Task<DataResponseV2> RequestTradeHistoryV2(this DataCenter hdpService, Security security,
            DateTime begin, int count, ICollection<QuoteField> fields, string customTokenId = null, bool matchTimeArrear = false,
            string maxTokenId = null, string selectDates = null, DateTime? preReceivedBeginTime = null) {
            if (preReceivedBeginTime is null) {
                    preReceivedBeginTime = DateTime.Now;
                }

            if (Security.IsNullOrBad(security)) {
                return new DataResponseV2();
            }
            long beginTimeStamp = 0L;
            var time_zone = PublicDictionary.instance.get_time_zone(security);
            var time_daylight = PublicDictionary.instance.get_time_daylights(security);
            if (!begin.Equals(DateTime.MinValue))
            {
                beginTimeStamp = WeldalioHelper.ToTimeStamp(begin, time_zone, time_daylight);
            }
            // The long stamp is narrowed to int, and the call resolves to the int overload below,
            // which does the formatting and sending.
            DataResponseV2 waitAResult =
                await RequestTradeHistoryV2(hdpService, security, (int)beginTimeStamp, count, fields, 
                customTokenId, matchTimeArrear, maxTokenId, selectDates, preReceivedBeginTime);
            return waitAResult;
        }        

        /// <summary>
        /// Builds the trade-history request string and sends it as V2.
        /// </summary>
        public static async Task<DataResponseV2> RequestTradeHistoryV2(this DataCenter hdpService,
            Security security, int begin, int count, ICollection<QuoteField> fields,
            string customTokenId = null, bool matchTimeArrear = false,
            string maxTokenId = null, string selectDates = null, DateTime? preReceivedBeginTime = null) {
            if (preReceivedBeginTime is null) {
                    preReceivedBeginTime = DateTime.Now;
                }

            if (Security.IsNullOrBad(security)) {
                return new DataResponseV2();
            }

            var prefix      = StringTable.CachedString1138();
            // The count is sent negated. For example, count 50 is formatted as -50.
            var countStr    = string.Format(StringTable.CachedString1096(), -count);
            var beginStr    = string.Format(StringTable.CachedString1134(), begin);
            var marketStr   = string.Format(StringTable.GetString437(), security.Market);
            var codeStr     = string.Format(StringTable.GetString793(), security.Code);
            var fieldsStr   = JoinValues(StringTable.GetString439(), fields.Select(SelectorCache.Instance.FieldIdText), StringTable.Text345());
            // The token part stays empty when no customTokenId is given, but it still takes its
            // place in the joined list.
            var tokenStr    = string.Empty;
            if (!string.IsNullOrEmpty(customTokenId)) {
                tokenStr = StringTable.CachedString1135() + customTokenId;
            }
            // This is computed in both cases, but it is only added to the request when
            // matchTimeArrear is true, so a 0 flag is never sent.
            var matchStr    = string.Format(StringTable.CachedString1136(), matchTimeArrear ? 1 : 0);
            var maxTokenStr = StringTable.Text64();
            if (!string.IsNullOrEmpty(maxTokenId)) {
                maxTokenStr = StringTable.CachedString1139() + maxTokenId;
            }

            // The two layouts differ only by matchStr, which sits between the token and the field
            // list.
            string tradesHistoryAnalysisStr;
            if (matchTimeArrear) {
                tradesHistoryAnalysisStr = JoinAll(new[] {
                    prefix, marketStr, codeStr, countStr, beginStr, tokenStr, matchStr, fieldsStr, maxTokenStr
                });
            } else {
                tradesHistoryAnalysisStr = JoinAll(new[] {
                    prefix, marketStr, codeStr, countStr, beginStr, tokenStr, fieldsStr, maxTokenStr
                });
            }
            
            var hqStatisticTraceInfo = GetStatisticTraceInfoForHq(
                tradesHistoryAnalysisStr, customTokenId, preReceivedBeginTime, StringTable.Text64());
            
            var waitAResult = await hdpService.RequestDataV2Async(tradesHistoryAnalysisStr, hqStatisticTraceInfo);

            return waitAResult;
        }

        /// <summary>
        /// Adds date_time to the caller's fields collection when it is missing. This changes the
        /// passed collection, so a read-only collection cannot be used here.
        /// </summary>
        public static async Task<DataResponseV1> RequestQuotesByStampV1Async(this DataCenter dataCenter, Security security,
            ICollection<QuoteField> fields, long startStamp, long endStamp, string exchange, ushort interval) {
            if (Security.IsNullOrBad(security)) {
                return new DataResponseV1();
            }

            if (!fields.Contains(QuoteFields.date_time)) {
                fields.Add(QuoteFields.date_time);
            }

            // The interval becomes the header channel in RequestWithParamsV1Async, the stamps
            // become the timestamp and deadline parameters, and the exchange goes in as the
            // account. The offset is fixed at -1.
            var query = new BookQuery();
            query.SetChannel(interval);
            query.SetTimestamp(startStamp);
            query.SetDeadline(endStamp);
            query.SetAccount(exchange);
            query.SetOffset(-1);

            // The preReceivedBeginTime argument is null here, so the helper falls back to the time
            // of this call.
            DataResponseV1 waitAResult =
                await RequestWithParamsV1Async(dataCenter, security, fields, query, StringTable.Text64(), null);

            return waitAResult;
        }

        /// <summary>
        /// Requests count quotes starting at startTime. As with trade history, the count is
        /// negated.
        /// </summary>
        public static async Task<DataResponseV2> RequestQuotesFromTimeV2Async(this DataCenter hdpService, Security security,
            IEnumerable<QuoteField> fields, int count, DateTime startTime, string customTokenId = null,
            DateTime? preReceivedBeginTime = null) {
            if (preReceivedBeginTime is null) {
                    preReceivedBeginTime = DateTime.Now;
                }

            if (Security.IsNullOrBad(security)) {
                return new DataResponseV2();
            }

            var prefix    = StringTable.CachedString1140();
            var marketStr = string.Format(StringTable.GetString437(), security.Market);
            var codeStr   = string.Format(StringTable.GetString793(), security.Code);
            var countStr  = string.Format(StringTable.CachedString1096(), -count);
            string startStr;
            // A startTime of DateTime.MinValue sends a fixed template string instead of a stamp.
            if (startTime.Equals(DateTime.MinValue)) {
                startStr = StringTable.CachedString1100();
            } else {
                long unixStart = WeldalioHelper.DateTimeToUnixTimeStamp(startTime);
                // For the four foreign-exchange markets, 28800 is added to the stamp. For example,
                // 1000 becomes 29800. Other markets send the stamp unchanged.
                if (security.Market.IsOneOf(new Market[] {
                        Markets.BasicForeignExchange, Markets.RegularForeignExChange,
                        Markets.ReverseForeignExchange, Markets.CrossForeignExchange
                    })) {
                    unixStart += 28800L;
                }
                startStr = string.Format(StringTable.CachedString1134(), unixStart);
            }
            // Each builder in this class maps fields with its own SelectorCache selector. Keep the
            // selector that matches the request type when copying code between methods.
            var fieldsStr = JoinValues(StringTable.GetString439(), fields.Select(SelectorCache.Instance.FieldIdString), StringTable.Text345());
            var requestStr = JoinAll(new[] { prefix, marketStr, codeStr, countStr, startStr, fieldsStr });

            var hqStatisticTraceInfo = GetStatisticTraceInfoForHq(requestStr, customTokenId, preReceivedBeginTime, StringTable.Text64());

            var waitAResult = await hdpService.RequestDataV2Async(requestStr, hqStatisticTraceInfo);

            return waitAResult;
        }

        /// <summary>
        /// Sends the raw stamps unchanged, with no market shift. The start stamp uses the template
        /// that the count uses in the other builders, and the end stamp uses the begin-time
        /// template.
        /// </summary>
        public static async Task<DataResponseV2> RequestQuotesByStampV2Async(this DataCenter hdpService, Security security,
            IEnumerable<QuoteField> fields, long startStamp, long endStamp, string customTokenId = null,
            DateTime? preReceivedBeginTime = null) {
            if (preReceivedBeginTime is null) {
                    preReceivedBeginTime = DateTime.Now;
                }

            if (Security.IsNullOrBad(security)) {
                return new DataResponseV2();
            }

            var prefix    = StringTable.CachedString1140();
            var marketStr = string.Format(StringTable.GetString437(), security.Market);
            var codeStr   = string.Format(StringTable.GetString793(), security.Code);
            var startStr  = string.Format(StringTable.CachedString1096(), startStamp);
            var endStr    = string.Format(StringTable.CachedString1134(), endStamp);
            var fieldsStr = JoinValues(StringTable.GetString439(), fields.Select(SelectorCache.Instance.FieldIdName), StringTable.Text345());
            var requestStr = JoinAll(new[] { prefix, marketStr, codeStr, startStr, endStr, fieldsStr });

            var hqStatisticTraceInfo = GetStatisticTraceInfoForHq(requestStr, customTokenId, preReceivedBeginTime, StringTable.Text64());

            var waitAResult = await hdpService.RequestDataV2Async(requestStr, hqStatisticTraceInfo);

            return waitAResult;
        }

        /// <summary>
        /// Converts begin and end to Unix stamps and sends a V2 range request with the same layout
        /// as RequestQuotesByStampV2Async.
        /// </summary>
        public static async Task<DataResponseV2> TradeHistory(this DataCenter hdpService, Security security,
            DateTime begin, DateTime end, IEnumerable<QuoteField> fields, string customTokenId = null, DateTime? preReceivedBeginTime = null) {
            if (preReceivedBeginTime is null) {
                    preReceivedBeginTime = DateTime.Now;
                }

            if (Security.IsNullOrBad(security)) {
                return new DataResponseV2();
            }

            var prefix      = StringTable.CachedString1140();
            var marketStr   = string.Format(StringTable.GetString437(), security.Market);
            var codeStr     = string.Format(StringTable.GetString793(), security.Code);
            long startStamp = WeldalioHelper.DateTimeToUnixTimeStamp(begin);
            long endStamp   = WeldalioHelper.DateTimeToUnixTimeStamp(end);
            // Both bounds get the same 28800 shift for foreign-exchange markets, so the length of
            // the range is kept.
            if (security.Market.IsOneOf(new Market[] {
                    Markets.BasicForeignExchange, Markets.RegularForeignExChange,
                    Markets.ReverseForeignExchange, Markets.CrossForeignExchange
                })) {
                startStamp += 28800L;
                endStamp   += 28800L;
            }
            var startStr  = string.Format(StringTable.CachedString1096(), startStamp);
            var endStr    = string.Format(StringTable.CachedString1134(), endStamp);
            var fieldsStr = JoinValues(StringTable.GetString439(), fields.Select(SelectorCache.Instance.FieldIdTitle), StringTable.Text345());
            var requestStr = JoinAll(new[] { prefix, marketStr, codeStr, startStr, endStr, fieldsStr });

            var hqStatisticTraceInfo = GetStatisticTraceInfoForHq(requestStr, customTokenId, preReceivedBeginTime, StringTable.Text64());

            var requestTradeHistoryV2 = await hdpService.RequestDataV2Async(requestStr, hqStatisticTraceInfo);

            return requestTradeHistoryV2;
        }
    }
}
