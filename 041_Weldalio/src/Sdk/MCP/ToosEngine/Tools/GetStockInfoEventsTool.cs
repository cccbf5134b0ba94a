/*
 * Answers the getStockInfoEvents tool call by resolving a stock from a code and an optional
 * market, then gathering its news items, announcements and courier events into one JSON reply.
 * ExecuteAsync validates the input and resolves the Security and display name, then hands off to
 * ExecuteGetInfoEventsAsync. That method runs the data requests on the WPF dispatcher and races
 * them against a 15-second timer. ConvertNewsData and LimitResult trim each list to max_count, and
 * RequestCourierDataAsync fetches courier events over HTTP and reshapes them. Failures come back
 * as success=false objects from CreateErrorResponse rather than as exceptions.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Sdk.StockNameQuery;
using Weldalio.Sdk.Util;
using Weldalio.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    public class GetStockInfoEventsTool : AgentFunctionToolBase
    {
        public override string ToolName => "getStockInfoEvents";
        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            LoggerAi.Step($"getStockInfoEvents 入口 [toolId: {toolId}]");
            try
            {
                // Code and market are trimmed, so a whitespace-only code fails the empty check
                // below. A missing type becomes all, and type is lowercased, so NEWS passes
                // IsValidType.
                string code = input["code"]?.ToString()?.Trim();
                string market = input["market"]?.ToString()?.Trim();
                string type = input["type"]?.ToString()?.Trim()?.ToLower() ?? "all";
                int maxCount = 0;
                // max_count is checked before code, so a bad max_count is reported even when code
                // is also missing. A value too large for int makes Value<int> throw, and the outer
                // catch turns that into an error reply.
                var errorResponse = ValidateMaxCount(input, toolId, out maxCount);
                if (errorResponse != null) return errorResponse;
                if (string.IsNullOrEmpty(code)) return CreateErrorResponse(toolId, "参数不完整，缺少: code");
                if (!IsValidType(type)) return CreateErrorResponse(toolId, $"无效的 type: {type}，有效值: news, announcement, courier, all");

                string stockName = null;
                Security security;

                // With a market given, the code and market pair is checked by a search limited to
                // five results. On failure those candidates are attached to the error reply.
                if (!string.IsNullOrEmpty(market))
                {
                    var validationResult = await StockValidationHelper.ValidateAndSearchAsync(code, market, maxResults: 5);
                    if (!validationResult.IsValid)
                    {
                        LoggerAi.Error($"[getStockInfoEvents] [toolId: {toolId}] {validationResult.ErrorMessage}");
                        return CreateErrorResponse(toolId, validationResult.ErrorMessage, validationResult.Candidates);
                    }

                    security = new Security(Market.Parse(validationResult.Market), validationResult.Code);
                    stockName = validationResult.Name;
                }
                else
                {
                    try
                    {
                        // Without a market, the security is looked up from the code alone, and
                        // IsNullOrBad rejects an unknown code before any name lookup.
                        security = await Singleton<SecurityService>.GetInstance().GetSecurityAsync("-1", code);
                        if (Security.IsNullOrBad(security))
                        {
                            return CreateErrorResponse(toolId, $"无效的股票代码: {code}");
                        }
                        // The name comes from the local cache first; the async lookup runs only
                        // when the cache yields null or empty.
                        stockName = StockNameCache.instance.GetStockNameByType(security, StockNameType.SecurityName);
                        if (string.IsNullOrEmpty(stockName))
                        {
                            stockName = await CommonUtils.GetStockNameAsync(security);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure during this lookup gets its own log text but produces the same
                        // error reply shape as the outer catch.
                        LoggerAi.Error($"[getStockInfoEvents] [toolId: {toolId}] 推断市场失败: {ex.Message}");
                        return CreateErrorResponse(toolId, $"执行异常: {ex.Message}");
                    }
                }

                LoggerAi.Info($"[getStockInfoEvents] [toolId: {toolId}] code={code}, market={market ?? "自动推断"}, type={type}, maxCount={maxCount}");

                return await ExecuteGetInfoEventsAsync(security, stockName, type, maxCount, toolId);
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"getStockInfoEvents 执行异常 [toolId: {toolId}]: {ex.Message}");
                return CreateErrorResponse(toolId, $"执行异常: {ex.Message}");
            }
        }

        /// <summary>
        /// Builds the data on the UI dispatcher at Background priority and waits at most 15
        /// seconds. Whichever finishes first, the dispatcher work or the timer, decides the reply.
        /// </summary>
        private async Task<JObject> ExecuteGetInfoEventsAsync(Security security, string stockName, string type, int maxCount, string toolId)
        {
            // RunContinuationsAsynchronously keeps the awaiting continuation from running inline
            // on the dispatcher thread when TrySetResult is called there.
            var tcs = new TaskCompletionSource<JObject>(TaskCreationOptions.RunContinuationsAsynchronously);
            // One-way flag shared by the dispatcher callback and the timeout path. Only the first
            // to change it from 0 to 1 delivers a reply, so a result that arrives after the
            // timeout is dropped.
            int isCompleted = 0; // 0: false, 1: true

            // 切换到 UI 线程
            Application.Current?.Dispatcher?.BeginInvoke(new Action(async () =>
            {
                try
                {
                    JObject result = new JObject
                    {
                        ["code"] = security.Code.ToString(),
                        ["market"] = security.Market.ToString()
                    };
                    result["name"] = stockName ?? "";

                    // Sections are requested one after another, so with type all their waits add
                    // up against the same 15-second limit. A section not selected by type leaves
                    // its key out of data.
                    if (type == "all" || type == "news")
                    {
                        var newsData = await NewsCenter.Instanse.RequestNews(InfoType.F10资讯, security, NewsRequestType.FirstRequest);
                        result["news"] = ConvertNewsData(newsData, maxCount);
                    }

                    if (type == "all" || type == "announcement")
                    {
                        var announcementData = await NewsCenter.Instanse.RequestNews(InfoType.F10公告, security, NewsRequestType.FirstRequest);
                        result["announcements"] = ConvertNewsData(announcementData, maxCount);
                    }

                    if (type == "all" || type == "courier")
                    {
                        var courierData = await RequestCourierDataAsync(security);
                        result["courier"] = LimitResult(courierData, maxCount);
                    }

                    var res = new JObject
                    {
                        ["tool_id"] = toolId,
                        ["toolName"] = ToolName,
                        ["success"] = true,
                        ["data"] = result
                    };

                    if (Interlocked.CompareExchange(ref isCompleted, 1, 0) == 0)
                    {
                        tcs.TrySetResult(res);
                    }
                }
                catch (Exception ex)
                {
                    // An exception in any section discards the sections already fetched and
                    // replies with an error instead.
                    LoggerAi.Error($"获取个股信息事件异常 [toolId: {toolId}]: {ex.Message}");
                    var errorRes = CreateErrorResponse(toolId, $"获取数据异常: {ex.Message}");
                    if (Interlocked.CompareExchange(ref isCompleted, 1, 0) == 0)
                    {
                        tcs.TrySetResult(errorRes);
                    }
                }
            }), System.Windows.Threading.DispatcherPriority.Background);

            var timeoutTask = Task.Delay(TimeSpan.FromSeconds(15));
            var completedTask = await Task.WhenAny(tcs.Task, timeoutTask);

            if (completedTask == timeoutTask)
            {
                Interlocked.Exchange(ref isCompleted, 1);
                LoggerAi.Error($"获取个股信息事件超时 [toolId: {toolId}]");
                return CreateErrorResponse(toolId, "处理超时 (15秒)");
            }

            return await tcs.Task;
        }

        /// <summary>
        /// Copies entries from listData into flat objects, with null fields replaced by empty
        /// strings; a null reply or list gives an empty array. For example, maxCount 3 over 10
        /// items yields the first 3, and maxCount 0 yields all 10.
        /// </summary>
        private JArray ConvertNewsData(NewsReplyData replyData, int maxCount)
        {
            var result = new JArray();
            if (replyData?.listData == null)
                return result;

            int count = 0;
            foreach (var item in replyData.listData)
            {
                if (maxCount > 0 && count >= maxCount) break;
                var obj = new JObject
                {
                    ["id"] = item.ItemId ?? string.Empty,
                    ["title"] = item.Title ?? string.Empty,
                    ["time"] = item.Time ?? string.Empty,
                    ["url"] = item.Url ?? string.Empty,
                    ["abstract"] = item.AbstractInfo ?? string.Empty,
                    ["type"] = item.Type ?? string.Empty
                };

                result.Add(obj);
                count++;
            }
            return result;
        }
        /// <summary>
        /// When maxCount is 0 or source is null, the same array instance is returned untouched.
        /// Otherwise a new array holds at most maxCount leading items; for example, 2 over [a,b,c]
        /// gives [a,b].
        /// </summary>
        private JArray? LimitResult(JArray? source, int maxCount)
        {
            if (maxCount <= 0 || source == null) return source;
            var result = new JArray();
            int count = 0;
            foreach (var item in source)
            {
                if (count >= maxCount) break;
                result.Add(item);
                count++;
            }
            return result;
        }
        /// <summary>
        /// A missing max_count leaves maxCount at 0, meaning no limit. Only a JSON integer is
        /// accepted: a string such as "5", a float such as 5.0 and any negative value are rejected.
        /// Returns null on success, otherwise the error reply to send.
        /// </summary>
        private JObject ValidateMaxCount(JObject input, string toolId, out int maxCount)
        {
            maxCount = 0;
            var maxCountToken = input["max_count"];
            if (maxCountToken == null) return null;
            if (maxCountToken.Type == JTokenType.Integer)
            {
                int val = maxCountToken.Value<int>();
                if (val < 0) return CreateErrorResponse(toolId, $"无效的 max_count: {val}，必须是非负整数");
                maxCount = val;
                return null;
            }
            var valStr = maxCountToken.ToString();
            return CreateErrorResponse(toolId, $"无效的 max_count: {valStr}，必须是非负整数");
        }
        private static bool IsValidType(string type)
        {
            return type == "all" || type == "news" || type == "announcement" || type == "courier";
        }
        /// <summary>
        /// Requests events for the market's OldID and the code, and maps each event to content,
        /// date, catename and a numeric stime. Any failure, such as the request failing, a missing
        /// property or a non-integer stime, is logged and the events added so far are returned. An
        /// empty body, or a null data or events value, gives an empty array.
        /// </summary>
        private async Task<JArray> RequestCourierDataAsync(Security security)
        {
            JArray result = new JArray();
            try
            {
                if (Security.IsNullOrBad(security))
                    return result;
                string url = string.Format("http://eq.quotes.example/stockCourier/api/courier/eventData/{0}/{1}.txt", security.Market.Info.OldID, security.Code);
                string text = await Globals.HttpGetStringAsync(url);
                if (string.IsNullOrEmpty(text))
                {
                    return result;
                }
                using (JsonDocument document = JsonDocument.Parse(text))
                {
                    JsonElement rootElement = document.RootElement;
                    var dataProp = rootElement.GetProperty("data");
                    if (dataProp.ValueKind != System.Text.Json.JsonValueKind.Null)
                    {
                        var eventsProp = dataProp.GetProperty("events");
                        if (eventsProp.ValueKind != System.Text.Json.JsonValueKind.Null)
                        {
                            foreach (var item in eventsProp.EnumerateArray())
                            {
                                result.Add(new JObject
                                {
                                    ["content"] = item.GetProperty("content").ToString(),
                                    ["date"] = item.GetProperty("date").ToString(),
                                    ["catename"] = item.GetProperty("catename").ToString(),
                                    ["stime"] = Convert.ToInt64(item.GetProperty("stime").ToString())
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerAi.Error("获取个股速递数据异常: " + ex.Message);
            }
            return result;
        }

        private JObject CreateErrorResponse(string toolId, string message)
        {
            return new JObject
            {
                ["tool_id"] = toolId,
                ["toolName"] = ToolName,
                ["success"] = false,
                ["message"] = message
            };
        }

        /// <summary>
        /// Variant used for market validation failures. A null or empty candidate list still yields
        /// an empty candidates array, so the key is always present.
        /// </summary>
        private JObject CreateErrorResponse(string toolId, string message, System.Collections.Generic.List<StockSearchResult> candidates)
        {
            return new JObject
            {
                ["tool_id"] = toolId,
                ["toolName"] = ToolName,
                ["success"] = false,
                ["message"] = message,
                ["candidates"] = candidates != null && candidates.Count > 0
                    ? new JArray(candidates.Select(c => new JObject
                    {
                        ["code"] = c.Code,
                        ["market"] = c.Market,
                        ["name"] = c.Name
                    }))
                    : new JArray()
            };
        }
    }
}
