/*
 * Answers an agent's question about whether a stock is trading and which days around a date are
 * trade days. ExecuteAsync reads action, code, market, date, next and prev, then resolves a
 * Security: through StockValidationHelper when a market is given, otherwise through
 * SecurityService with "-1" as the market argument. The lowercased action then selects
 * ExecuteGetTradeStatusAsync or ExecuteGetTradeDaysAsync. Trade status comes from the context's
 * IStockStatusQueryService, and trade days come from the StockQueryService singleton property.
 * Both methods default the date to now and parse it with TryParseDate. Error replies use this
 * class's own CreateErrorResponse versions, which hide the base ones and can list candidate
 * stocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Context.Interface;
using Weldalio.ContextImpl;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Util;
using Weldalio.Sdk.Util;
using Newtonsoft.Json.Linq;
using Weldalio.Sdk.StockNameQuery;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    /// <summary>
    /// 股票状态查询工具
    ///
    /// 用于查询股票的交易状态和历史交易日
    /// 用户可用：当用户询问股票是否可以交易、当前交易状态等问题时使用
    /// 行为：调用 IStockStatusQueryService 查询股票的交易状态和历史交易日
    /// </summary>
    public class StockStatusQueryTool : AgentFunctionToolBase
    {
        /// <summary>
        /// 获取股票状态查询服务
        /// </summary>
        private IStockStatusQueryService StockStatusQueryService
        {
            get
            {
                // Each read fetches the StockQueryService singleton and exposes it only through
                // the IStockStatusQueryService interface; it is used for the trade-days path.
                return Singleton<StockQueryService>.GetInstance();
            }
        }

        /// <summary>
        /// 工具唯一名称
        /// </summary>
        public override string ToolName => "stockStatusQuery";

        /// <summary>
        /// 执行股票状态查询工具（统一入口）
        /// </summary>
        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            LoggerAi.Step($"stockStatusQuery 入口 [toolId: {toolId}]");

            try
            {
                // 解析 action 参数
                string action = input["action"]?.ToString()?.Trim()?.ToLower();

                // 解析通用参数
                string code = input["code"]?.ToString()?.Trim();
                string market = input["market"]?.ToString()?.Trim();
                string dateStr = input["date"]?.ToString()?.Trim();
                // next and prev default to 0 when absent; a string that cannot convert to int
                // throws and reaches the outer catch as "执行异常".
                int nextCount = input["next"]?.Value<int>() ?? 0;
                int prevCount = input["prev"]?.Value<int>() ?? 0;

                // 参数校验
                if (string.IsNullOrEmpty(action))
                {
                    // action was lowercased when read, so "GetTradeStatus" and "gettradestatus"
                    // both pass here and match below; action is checked before code.
                    return CreateErrorResponse(toolId, "参数不完整，缺少必填参数: action");
                }

                if (string.IsNullOrEmpty(code))
                {
                    return CreateErrorResponse(toolId, "参数不完整，缺少必填参数: code");
                }

                // 1. 推断市场或验证股票代码
                string stockName = null;
                Security security;

                // A market that is only whitespace trims to empty and takes the inference branch
                // below.
                if (!string.IsNullOrEmpty(market))
                {
                    // 有市场参数，使用现有流程
                    var validationResult = await StockValidationHelper.ValidateAndSearchAsync(code, market, 5);
                    // An invalid result may come with matching candidates, which are returned so
                    // the caller can pick a precise code.
                    if (!validationResult.IsValid)
                    {
                        LoggerAi.Error($"[stockStatusQuery] [toolId: {toolId}] {validationResult.ErrorMessage}");
                        return CreateErrorResponse(toolId, validationResult.ErrorMessage, validationResult.Candidates);
                    }

                    // Code, market and name are taken from the validation result, not from the raw
                    // input.
                    security = new Security(Weldalio.Core.Market.Parse(validationResult.Market), validationResult.Code);
                    stockName = validationResult.Name;
                }
                else
                {
                    // 无市场参数，先尝试简单推断方式（适用于上证指数等指数代码）
                    try
                    {
                        var securityService = Singleton<SecurityService>.GetInstance();
                        // Without a market, the lookup is made with "-1" as the market argument
                        // and the raw code.
                        var guessedSecurity = await securityService.GetSecurityAsync("-1", code);

                        if (Security.IsNullOrBad(guessedSecurity))
                        {
                            // The text shows "自动推断" only when market was absent; a blank market
                            // shows as empty.
                            return CreateErrorResponse(toolId, $"无效的股票代码: {code}，市场: {market ?? "自动推断"}");
                        }

                        security = guessedSecurity;
                        // The name comes from the cache first, and CommonUtils is asked only on a
                        // miss; it may still be null, which the replies turn into "".
                        stockName = StockNameCache.instance.GetStockNameByType(security, StockNameType.SecurityName);
                        if (string.IsNullOrEmpty(stockName))
                        {
                            stockName = await CommonUtils.GetStockNameAsync(security);
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggerAi.Error($"[stockStatusQuery] [toolId: {toolId}] 推断市场失败: {ex.Message}");
                        // Lookup failures here get their own log line but the same "执行异常" prefix
                        // as the outer catch.
                        return CreateErrorResponse(toolId, "执行异常: " + ex.Message);
                    }
                }

                // The Security is resolved before the action is routed, so even an unknown action
                // costs one lookup.
                LoggerAi.Info($"[stockStatusQuery] [toolId: {toolId}] action={action}, code={code}, market={security.Market}");

                // 2. 根据 action 路由到不同实现
                switch (action)
                {
                    case "gettradestatus":
                    case "getTradeStatus":
                        return await ExecuteGetTradeStatusAsync(security, stockName, dateStr, toolId);

                    case "gettradedays":
                    case "getTradeDays":
                        return await ExecuteGetTradeDaysAsync(security, stockName, dateStr, nextCount, prevCount, toolId);

                    default:
                        // Reached for any action other than the two names, listing the accepted
                        // values.
                        return CreateErrorResponse(toolId, $"无效的 action: {action}，有效值: getTradeStatus, getTradeDays");
                }
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"stockStatusQuery 执行异常 [toolId: {toolId}]: {ex.Message}\n{ex.StackTrace}");
                // The full stack trace is logged, but only the message goes back to the caller.
                return CreateErrorResponse(toolId, "执行异常: " + ex.Message);
            }
        }

        /// <summary>
        /// 执行获取股票交易状态
        /// </summary>
        private async Task<JObject> ExecuteGetTradeStatusAsync(Security security, string stockName, string dateStr, string toolId)
        {
            try
            {
                DateTime dateTime;

                // 解析日期
                if (!string.IsNullOrEmpty(dateStr))
                {
                    // DateTime.TryParse follows the current culture. A compact value such as
                    // "20240102" is then parsed with the exact yyyyMMdd format that the error
                    // text lists as accepted.
                    if (!TryParseDate(dateStr, out dateTime))
                    {
                        return CreateErrorResponse(toolId, $"无效的日期格式: {dateStr}，正确格式: yyyy-MM-dd HH:mm:ss 或 yyyyMMdd");
                    }
                }
                else
                {
                    // With no date, the current local time is used, so the status reflects this
                    // moment.
                    dateTime = DateTime.Now;
                }

                // 调用服务获取交易状态
                var statusService = WeldalioContextHelper.WeldalioContext.GetInterface<IStockStatusQueryService>();
                // The returned status supplies code, market, time and trade fields; only the name
                // comes from the earlier lookup.
                var tradeStatus = await statusService?.GetTradeStatusAsync(security, dateTime);

                // 返回结果
                var result = new
                {
                    code = tradeStatus.Code,
                    market = tradeStatus.Market,
                    name = stockName ?? "",
                    currentTime = tradeStatus.CurrentTime.ToString("yyyy-MM-dd HH:mm:ss"),
                    isTradeDay = tradeStatus.IsTradeDay,
                    tradeClass = tradeStatus.TradeStatus.ToString(),
                    tradePeriod = tradeStatus.TradePeriod ?? string.Empty,
                    tradeStatus = tradeStatus.TradeStatus.ToString(),
                    isCallAuction = tradeStatus.IsCallAuction,
                    timeZone = tradeStatus.TimeZone.ToString(),
                    message = tradeStatus.Message ?? string.Empty
                };

                // JObject.FromObject keeps the anonymous type's camelCase property names as the
                // keys under data.
                return new JObject
                {
                    ["tool_id"] = toolId,
                    ["toolName"] = ToolName,
                    ["success"] = true,
                    ["data"] = JObject.FromObject(result)
                };
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"[stockStatusQuery] GetTradeStatus 执行异常 [toolId: {toolId}]: {ex.Message}");
                // Service failures are reported with their message, prefixed "查询交易状态失败: ".
                return CreateErrorResponse(toolId, "查询交易状态失败: " + ex.Message);
            }
        }

        /// <summary>
        /// 执行获取历史交易日
        /// </summary>
        private async Task<JObject> ExecuteGetTradeDaysAsync(Security security, string stockName, string dateStr, int next, int prev, string toolId)
        {
            try
            {
                DateTime dateTime;

                // 解析日期
                if (!string.IsNullOrEmpty(dateStr))
                {
                    // The date is checked before the counts, so a bad date is reported even when
                    // next and prev are also invalid.
                    if (!TryParseDate(dateStr, out dateTime))
                    {
                        return CreateErrorResponse(toolId, $"无效的日期格式: {dateStr}，正确格式: yyyy-MM-dd HH:mm:ss 或 yyyyMMdd");
                    }
                }
                else
                {
                    dateTime = DateTime.Now;
                }

                // 验证参数
                if (next < 0 || prev < 0)
                {
                    // For example next=3, prev=0 passes, while next=-1 fails here and next=0,
                    // prev=0 fails at the next check.
                    return CreateErrorResponse(toolId, "参数 next 和 prev 必须 >= 0");
                }

                if (next == 0 && prev == 0)
                {
                    return CreateErrorResponse(toolId, "参数 next 和 prev 至少有一个 > 0");
                }

                // 调用服务获取交易日
                var tradeDays = await StockStatusQueryService.GetTradeDaysAsync(security, dateTime, next, prev);

                // 返回结果
                var result = new
                {
                    code = security.Code.ToString(),
                    market = security.Market.ToString(),
                    name = stockName ?? "",
                    queryDate = dateTime.ToString("yyyy-MM-dd"),
                    nextCount = next,
                    prevCount = prev,
                    tradeDays = new JArray(tradeDays)
                };

                // queryDate keeps only the date part, and tradeDays wraps the service result in a
                // JArray in the order returned.
                return new JObject
                {
                    ["tool_id"] = toolId,
                    ["toolName"] = ToolName,
                    ["success"] = true,
                    ["data"] = JObject.FromObject(result)
                };
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"[stockStatusQuery] GetTradeDays 执行异常 [toolId: {toolId}]: {ex.Message}");
                // Failures from the trade-days service are prefixed "查询交易日失败: ".
                return CreateErrorResponse(toolId, "查询交易日失败: " + ex.Message);
            }
        }

        /// <summary>
        /// Parses a date with the current culture, or else with the exact yyyyMMdd format.
        /// </summary>
        private static bool TryParseDate(string dateStr, out DateTime dateTime)
        {
            // The exact yyyyMMdd attempt runs only when the culture-based parse fails; if both
            // fail the method returns false and no date is used.
            return DateTime.TryParse(dateStr, out dateTime)
                || DateTime.TryParseExact(dateStr, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dateTime);
        }

        /// <summary>
        /// 创建错误响应
        /// </summary>
        protected new JObject CreateErrorResponse(string toolId, string message)
        {
            // Unlike SmartStockSelectionTool's error reply, this one has no data key.
            return new JObject
            {
                ["tool_id"] = toolId,
                ["toolName"] = ToolName,
                ["success"] = false,
                ["message"] = message
            };
        }

        /// <summary>
        /// 创建带候选列表的错误响应
        /// </summary>
        protected new JObject CreateErrorResponse(string toolId, string message, List<StockSearchResult> candidates)
        {
            // The candidates key is always present and holds an empty array when there are no
            // candidates; each entry carries only code, market and name.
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
