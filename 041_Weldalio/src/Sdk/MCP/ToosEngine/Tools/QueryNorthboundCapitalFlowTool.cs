/*
 * Fetches a fixed northbound main-money net-buy series and returns the newest N daily points as
 * tool output. ExecuteAsync parses count and end date, has BuildRequest build a six-month daily
 * window ending on that date, sends it to the interval-data API, and passes the raw text to
 * ParseResponse. ParseResponse pairs timestamps with values, drops gaps, sorts by date and keeps
 * the last count entries. Problems it detects give an empty items array inside a success response,
 * while thrown exceptions become an error response.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.DataApi;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Newtonsoft.Json.Linq;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    /// <summary>
    /// 查询北向资金近 N 个交易日主力净买入数据工具
    /// 数据口径固定为沪深股通主力资金净买入
    /// </summary>
    public class QueryNorthboundCapitalFlowTool : AgentFunctionToolBase
    {
        /// <summary>
        /// The request and the lookup in ParseResponse both use LgtCode, so changing it moves both
        /// sides together.
        /// </summary>
        private const string LgtCode = "48:883957";
        private const string IndexId = "lgt_main_money";
        private const int DefaultCount = 60;
        private const int MaxCount = 120;

        public override string ToolName => "queryNorthboundCapitalFlow";

        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            LoggerAi.Step($"queryNorthboundCapitalFlow 入口 [toolId: {toolId}]");

            try
            {
                var count = ParseCount(input?["count"]);
                var endDate = ParseEndDate(input?["endDate"]);

                LoggerAi.Info(
                    $"[queryNorthboundCapitalFlow] 参数解析完成 [toolId: {toolId}] count={count}, endDate={endDate:yyyy-MM-dd}");

                // The window is six months whatever count is, and ParseResponse then trims it to
                // the newest count points. A window holding fewer valid points returns fewer
                // items.
                var request = BuildRequest(endDate.AddMonths(-6), endDate);
                LoggerAi.Info(
                    $"[queryNorthboundCapitalFlow] 开始请求扶摇区间数据 [toolId: {toolId}] code={LgtCode}, indexId={IndexId}");
                var responseText = await DataApiHelper.RequestTelsatixIntervalDataStringAsync(
                    request,
                    "b2cweb-hsgtconnect");

                LoggerAi.Info(
                    $"[queryNorthboundCapitalFlow] 扶摇区间数据返回 [toolId: {toolId}] length={responseText?.Length ?? 0}");

                // An empty or bad response arrives here as an empty array, not an exception, so
                // the tool still reports success with no items.
                var points = ParseResponse(responseText, count, toolId);
                LoggerAi.Info(
                    $"[queryNorthboundCapitalFlow] 解析成功 [toolId: {toolId}] itemCount={points.Count}");

                // The count written here is the clamped request and can be larger than the number
                // of items.
                return CreateSuccessResponse(toolId, new JObject
                {
                    ["market"] = "northbound",
                    ["code"] = LgtCode,
                    ["indexId"] = IndexId,
                    ["endDate"] = endDate.ToString("yyyy-MM-dd"),
                    ["count"] = count,
                    ["items"] = points
                });
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"queryNorthboundCapitalFlow 执行异常 [toolId: {toolId}]: {ex.Message}");
                return CreateErrorResponse(toolId, $"执行异常: {ex.Message}");
            }
        }

        /// <summary>
        /// 构建扶摇区间数据请求
        /// 时间范围为截止日前六个月至截止日，后续再截取最近 N 日
        /// </summary>
        internal static RequestIntervalDataModel BuildRequest(DateTime start, DateTime end)
        {
            return new RequestIntervalDataModel
            {
                TimeRange = new IntervalTimeRange
                {
                    Start = WeldalioHelper.DateTimeToLocalUnixTimeStamp(start).ToString(),
                    End = WeldalioHelper.DateTimeToLocalUnixTimeStamp(end).ToString(),
                    TimeType = "DAY_1"
                },
                Indexes = new List<IntervalIndex>
                {
                    new IntervalIndex
                    {
                        Codes = new List<string> {LgtCode},
                        IndexInfos = new List<IntervalIndexinfo>
                        {
                            new IntervalIndexinfo {IndexId = IndexId}
                        }
                    }
                }
            };
        }

        /// <summary>
        /// 解析扶摇响应并生成 items
        /// </summary>
        internal static JArray ParseResponse(string response, int count, string toolId)
        {
            var items = new JArray();
            if (string.IsNullOrWhiteSpace(response))
            {
                LoggerAi.Error($"[queryNorthboundCapitalFlow] 响应为空 [toolId: {toolId}]");
                return items;
            }

            // Malformed JSON makes Deserialize throw, and the catch in ExecuteAsync turns that
            // into an error response.
            var responseModel = JsonSerializer.Deserialize<ResponseIntervalModel>(response);
            // A null model makes the lifted comparison null != 0 true, so the check stops before
            // Data is read.
            if (responseModel?.StatusCode != 0 || responseModel.Data == null)
            {
                LoggerAi.Error(
                    $"[queryNorthboundCapitalFlow] 响应状态异常 [toolId: {toolId}] statusCode={responseModel?.StatusCode}, statusMsg={responseModel?.StatusMsg}");
                return items;
            }

            // Only the first entry whose Code matches LgtCode is used, and from it only the first
            // value series.
            var data = responseModel.Data.Data?.FirstOrDefault(item => item != null && item.Code == LgtCode);
            var values = data?.Values?.FirstOrDefault()?.Values;
            var timeRanges = responseModel.Data.TimeRanges;
            if (values == null || timeRanges == null)
            {
                LoggerAi.Error($"[queryNorthboundCapitalFlow] 响应缺少时间或数值 [toolId: {toolId}]");
                return items;
            }

            var allItems = new List<JObject>();
            // Timestamps and values are paired by position and the loop stops at the shorter list,
            // so 130 times and 128 values give at most 128 points.
            for (var index = 0; index < timeRanges.Count && index < values.Count; index++)
            {
                // Null or NaN values and unparseable timestamps are skipped without shifting the
                // pairing, because the index still advances.
                if (!values[index].HasValue || double.IsNaN(values[index].Value))
                {
                    continue;
                }

                if (!long.TryParse(timeRanges[index], out var timestamp))
                {
                    continue;
                }

                var date = WeldalioHelper.UnixTimeStampToDateTime(timestamp);
                allItems.Add(new JObject
                {
                    ["date"] = date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                    ["mainNetBuy"] = values[index].Value,
                    ["unit"] = "yuan"
                });
            }

            // Sorting on the yyyy-MM-dd text is chronological because the format is fixed-width
            // with the year first. Points sharing a date are all kept.
            var tailItems = allItems
                .OrderBy(item => item.Value<string>("date"))
                .ToList();

            // With 100 points and count 60, skip is 40 and indices 40 to 99 are returned. With 30
            // points, skip is 0 and all 30 are returned.
            var skip = Math.Max(0, tailItems.Count - count);
            for (var index = skip; index < tailItems.Count; index++)
            {
                items.Add(tailItems[index]);
            }

            return items;
        }

        private static int ParseCount(JToken token)
        {
            // Text that is not an integer, such as "abc" or "30.5", gives DefaultCount.
            if (token == null || !int.TryParse(token.ToString(), out var count))
            {
                return DefaultCount;
            }

            // Clamps into 1..MaxCount: 0 or -5 become 1, 500 becomes 120, and 45 stays 45.
            return Math.Max(1, Math.Min(MaxCount, count));
        }

        private static DateTime ParseEndDate(JToken token)
        {
            // Parsing uses the current culture, and any time of day is dropped, so the window ends
            // at midnight of that date.
            if (token != null && DateTime.TryParse(token.ToString(), out var date))
            {
                return date.Date;
            }

            return DateTime.Now.Date;
        }
    }
}
