/*
 * Builds candle (K-line) data requests for a DataCenter and sends them asynchronously. The public
 * RequestCandle overloads reject a null or bad security, default the request time to now, turn the
 * period and right arguments into protocol values, and hand off to RequestCandleV2.
 * RequestCandleV2 splits the requested fields into chunks and issues one request per chunk
 * concurrently. Each chunk request joins key/value pairs into a single target string with
 * JoinPair, JoinFields and JoinAll, attaches trace info from CreateTraceInfo, and calls
 * RequestDataV2Async. RequestFormattedData builds a differently shaped target from formatted parts
 * and sends it as a single request.
 */
using App.Text;
using Weldalio.Core.DataModel;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.MarketData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Core
{
    /// <summary>
    /// 提供Hevo.Core.DataCenter的扩展方法
    /// </summary>
    public static partial class DataCenterExtension
    {
        #region rq
        /// <summary>
        /// 得到K线数据及业务相关的信息
        /// </summary>
        /// <param name="dataCenter">对象DataCenter</param>
        /// <param name="security">代码</param>
        /// <param name="period">多周期类型</param>
        /// <param name="count">一个数据包中最多返回的数据条数</param>
        /// <param name="position">
        /// 取为-1时，返回最新的数据；
        /// 否则返回position位置往前推count个周期数据
        /// </param>
        /// <param name="quoteFields">返回的字段枚举列表，可以自己定义传入的列表</param>
        /// <param name="requestTime">请求时间 为null时为当前时间</param>
        /// <returns>响应集合</returns>
        public static async Task<IEnumerable<DataResponseV2>> RequestCandle(this DataCenter dataCenter, Security security,
            Period period, long count, string position, IEnumerable<QuoteField> quoteFields, RightArgs rightargs, string sessionKeepTime = null, DateTime? requestTime = null)
        {
            if (Security.IsNullOrBad(security))
            {
                // Returns an empty list rather than null, so callers can enumerate the result
                // without a null check and no request is sent.
                return new List<DataResponseV2>();
            }
            requestTime = requestTime ?? DateTime.Now;
            // The adjustment status and the volume-exclude flag become protocol strings here; the
            // chunk builders append them only when they are non-empty and the market is neither
            // future/spot nor option.
            var right = RightConverter.ToProtocolString(rightargs.Status);
            var volumeType = RightConverter.VolumeToProtocolString(rightargs.IsVolumeExclude);
            // Convert.ToInt64 throws FormatException for a non-numeric position and turns null
            // into 0. The period is sent as its real id, not as the enum value.
            return await dataCenter.RequestCandleV2(security, (uint)period.GetRealId(), count, System.Convert.ToInt64(position), quoteFields, right, volumeType, sessionKeepTime, requestTime);
        }
        /// <summary>
        /// 得到K线数据及业务相关的信息
        /// </summary>
        /// <param name="dataCenter">对象DataCenter</param>
        /// <param name="security">代码</param>
        /// <param name="period">多周期类型</param>
        /// <param name="start">起始位置</param>
        /// <param name="end">终止位置</param>
        /// <param name="quoteFields">返回的字段枚举列表，可以自己定义传入的列表</param>
        /// <param name="requestTime">请求时间 为null时为当前时间</param>
        /// <returns>响应集合</returns>
        public static async Task<IEnumerable<DataResponseV2>> RequestCandle(this DataCenter dataCenter, Security security,
            Period period, string start, string end, IEnumerable<QuoteField> quoteFields, RightArgs rightargs, string sessionKeepTime = null, DateTime? requestTime = null)
        {
            if (Security.IsNullOrBad(security))
            {
                return new List<DataResponseV2>();
            }
            requestTime = requestTime ?? DateTime.Now;
            var right = RightConverter.ToProtocolString(rightargs.Status);
            var volumeType = RightConverter.VolumeToProtocolString(rightargs.IsVolumeExclude);
            // Unlike the count-based overload, start and end stay strings and pass unchanged to
            // the range-based RequestCandleV2.
            return await dataCenter.RequestCandleV2(security, (uint)period.GetRealId(), start, end, quoteFields, right, volumeType, sessionKeepTime, requestTime);
        }

        /// <summary>
        /// Count/position variant: BuildRequestInfos splits fieldList into chunks, each with its
        /// own request id and field subset. One RequestCandleTicksInternal call runs per chunk, and
        /// the responses come back in chunk order.
        /// </summary>
        private static async Task<IEnumerable<DataResponseV2>> RequestCandleV2(this DataCenter dataCenter, Security requestSecurity, uint requestPeriodType, long requestDataCount,
            long requestDataPosition, IEnumerable<QuoteField> fieldList, string rightType, string volumeType, string sessionKeepTime, DateTime? requestTime)
        {
            if (Security.IsNullOrBad(requestSecurity))
            {
                return new List<DataResponseV2>();
            }
            requestTime = requestTime ?? DateTime.Now;

            // 按字段分块，每块单独请求
            List<QuoteFieldRequestInfo> fieldSeg = BuildRequestInfos(fieldList, DataSourceKind.Primary);
            // Each task starts as soon as it is added, so the chunk requests run concurrently
            // rather than one after another.
            List<Task<DataResponseV2>> tasks = new List<Task<DataResponseV2>>();
            foreach (var eachField in fieldSeg)
            {
                tasks.Add(RequestCandleTicksInternal(dataCenter, eachField.request_id, requestSecurity, requestPeriodType,
                    requestDataCount, requestDataPosition, eachField.request_ids, rightType, volumeType, sessionKeepTime, requestTime));
            }
            // Task.WhenAll keeps the result order of the task array. If any chunk request faults,
            // the exception surfaces here and no partial array is returned.
            DataResponseV2[] multipleResponse = await Task.WhenAll(tasks.ToArray());
            // When BuildRequestInfos yields no chunks, WhenAll returns an empty array; this guard
            // keeps index 0 from being read in that case.
            if (multipleResponse.Length >= 1)
            {
                // Only the first response carries the requested security, so consumers that merge
                // the chunks must read it from element 0.
                multipleResponse[0].requestSecurity = requestSecurity;
            }

            return multipleResponse;
        }

        /// <summary>
        /// 得到K线数据及业务相关的信息
        /// </summary>
        /// <param name="dataCenter">对象DataCenter</param>
        /// <param name="security">代码</param>
        /// <param name="period">多周期类型</param>
        /// <param name="start">起始位置</param>
        /// <param name="end">终止位置</param>
        /// <param name="quoteFields">返回的字段枚举列表，可以自己定义传入的列表</param>
        /// <param name="requestTime">请求时间 为null时为当前时间</param>
        /// <returns>响应集合</returns>
        public static async Task<IEnumerable<DataResponseV2>> RequestCandleV2(this DataCenter dataCenter, Security security,
            uint period, string start, string end, IEnumerable<QuoteField> quoteFields, string right, string volumeType, string sessionKeepTime, DateTime? requestTime = null)
        {
            // There is no security check at this level. Each chunk's RequestCandleInternal returns
            // an empty DataResponseV2 for a null or bad security, so the array still holds one
            // entry per chunk.
            requestTime = requestTime ?? DateTime.Now;

            // 按字段分块，每块单独请求
            List<QuoteFieldRequestInfo> fieldSeg = BuildRequestInfos(quoteFields, DataSourceKind.Primary);
            List<Task<DataResponseV2>> tasks = new List<Task<DataResponseV2>>();
            foreach (var eachField in fieldSeg)
            {
                tasks.Add(RequestCandleInternal(dataCenter, eachField.request_id, security, period, start, end,
                    eachField.request_ids, right, volumeType, sessionKeepTime, requestTime));
            }
            DataResponseV2[] multipleResponse = await Task.WhenAll(tasks.ToArray());
            if (multipleResponse.Length >= 1)
            {
                multipleResponse[0].requestSecurity = security;
            }

            return multipleResponse;
        }

        /// <summary>
        /// Builds one range request for a single field chunk. Its target holds the request id,
        /// market, code, start, end, field list and period, plus optional right and volume entries.
        /// </summary>
        private static async Task<DataResponseV2> RequestCandleInternal(this DataCenter dataCenter, int request_id, Security security,
            uint period, string start, string end, IEnumerable<QuoteField> quoteFields, string right, string volumeType, string sessionKeepTime, DateTime? requestTime = null)
        {
            if (Security.IsNullOrBad(security))
            {
                return new DataResponseV2();
            }
            requestTime = requestTime ?? DateTime.Now;
            string requestId = JoinPair(StringTable.Text276(), request_id.ToString());
            string market = JoinPair(StringTable.Text81(), security.Market.ToString());
            string code = JoinPair(StringTable.Text80(), security.Code.ToString());
            string start_str = JoinPair(StringTable.CachedString1025(), start.ToString());
            string end_str = JoinPair(StringTable.CachedString1026(), end.ToString());
            string requestPeriodType = JoinPair(StringTable.CachedString1027(), period.ToString());
            string field = JoinFields(StringTable.GetString439(), quoteFields.Select(quoteField => quoteField.ToString()), StringTable.Text345());
            // The pairs go into the target in this list order, followed by any right and volume
            // entries added below.
            List<string> statisticProperty = new List<string>{requestId,
                                                              market,
                                                              code,
                                                              start_str,
                                                              end_str,
                                                              field,
                                                              requestPeriodType,
                                                              };
            // Futures, spot and option markets never get the right or volume-type pairs. For other
            // markets, each pair is added only when its string is non-empty, so an empty right
            // leaves the target without that key.
            if (!security.Market.IsFutureOrSpot() && !security.Market.IsOption())
            {
                if (right.Length > 0) statisticProperty.Add(JoinPair(StringTable.CachedString1028(), right));
                if (volumeType.Length > 0) statisticProperty.Add(JoinPair(StringTable.CachedString1029(), volumeType));
            }
            string target = JoinAll(statisticProperty.ToArray());
            HqStatisticTraceInfo trace = CreateTraceInfo(target, sessionKeepTime, requestTime, StringTable.Text64());
            return await dataCenter.RequestDataV2Async(target, trace);
        }

        /// <summary>
        /// Same layout as RequestCandleInternal, but it fills the start and end slots with a count
        /// and a position instead of a range.
        /// </summary>
        private static async Task<DataResponseV2> RequestCandleTicksInternal(this DataCenter dataCenter, int request_id, Security security,
            uint period, long count, long position, IEnumerable<QuoteField> quoteFields, string right, string volumeType, string sessionKeepTime, DateTime? requestTime = null)
        {
            if (Security.IsNullOrBad(security))
            {
                return new DataResponseV2();
            }
            requestTime = requestTime ?? DateTime.Now;
            string requestId = JoinPair(StringTable.Text276(), request_id.ToString());
            string market = JoinPair(StringTable.Text81(), security.Market.ToString());
            string code = JoinPair(StringTable.Text80(), security.Code.ToString());
            // The count is negated and placed under the same key used for start, and position goes
            // under the key used for end. For example, count 300 with position -1 is sent as -300
            // and -1.
            string requestDataCount = JoinPair(StringTable.CachedString1025(), (-count).ToString());
            string position_str = JoinPair(StringTable.CachedString1026(), position.ToString());
            string requestPeriodType = JoinPair(StringTable.CachedString1027(), period.ToString());
            string field = JoinFields(StringTable.GetString439(), quoteFields.Select(quoteField => quoteField.ToString()), StringTable.Text345());
            List<string> statisticProperty = new List<string>{requestId,
                                                              market,
                                                              code,
                                                              requestDataCount,
                                                              position_str,
                                                              field,
                                                              requestPeriodType,
                                                              };
            if (!security.Market.IsFutureOrSpot() && !security.Market.IsOption())
            {
                if (right.Length > 0) statisticProperty.Add(JoinPair(StringTable.CachedString1028(), right));
                if (volumeType.Length > 0) statisticProperty.Add(JoinPair(StringTable.CachedString1029(), volumeType));
            }
            string target = JoinAll(statisticProperty.ToArray());
            HqStatisticTraceInfo trace = CreateTraceInfo(target, sessionKeepTime, requestTime, StringTable.Text64());

            return await dataCenter.RequestDataV2Async(target, trace);
        }

        /// <summary>
        /// Builds a formatted-data request from ten parts in a fixed order: prefix, market, code,
        /// fields, step, count, index, suffix, start and end. It sends one request with no field
        /// chunking and no right or volume entries.
        /// </summary>
        public static async Task<DataResponseV2> RequestFormattedData(this DataCenter dataCenter, Security security, int index, string suffix,
            int step, int count, long start, long end, IEnumerable<QuoteField> quoteFields, string sessionKeepTime, DateTime? requestTime)
        {
            if (Security.IsNullOrBad(security))
            {
                return new DataResponseV2();
            }
            requestTime = requestTime ?? DateTime.Now;
            string prefix = StringTable.CachedString1030();
            // Market, code, step, count, index, start and end are each inserted through a format
            // string from the string table, not through JoinPair as the candle builders do.
            string marketText = string.Format(StringTable.GetString437(), security.Market);
            string codeText = string.Format(StringTable.GetString793(), security.Code);
            string field = JoinFields(StringTable.GetString439(), quoteFields.Select(quoteField => quoteField.ToString()), StringTable.Text345());
            string stepText = string.Format(StringTable.CachedString1031(), step);
            string countText = string.Format(StringTable.CachedString1032(), count);
            string indexText = string.Format(StringTable.CachedString1033(), index);
            // The suffix is appended by plain concatenation, so its text lands in the target
            // exactly as given, and a null suffix adds nothing.
            string suffixText = StringTable.CachedString1034() + suffix;
            string startText = string.Format(StringTable.CachedString1035(), start);
            string endText = string.Format(StringTable.CachedString1036(), end);
            string target = JoinAll(new string[] { prefix, marketText, codeText, field, stepText, countText, indexText, suffixText, startText, endText });

            // The trace is built from the same target string that is sent, so the trace record and
            // the request always match.
            HqStatisticTraceInfo trace = CreateTraceInfo(target, sessionKeepTime, requestTime, StringTable.Text64());
            return await dataCenter.RequestDataV2Async(target, trace);
        }
        #endregion
    }
}
