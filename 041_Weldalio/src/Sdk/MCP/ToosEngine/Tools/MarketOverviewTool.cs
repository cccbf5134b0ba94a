/*
 * Builds a market summary for one of three markets (ashare, hkshare, usshare), chosen by the
 * caller's "market" argument. Up to three independent queries can run: limit-up/down statistics
 * for A-shares only, a hot index list, and snapshots of the index securities in the static market
 * table. They start together on the shared data accessor and are awaited as a group. Each query
 * helper catches its own exceptions and returns an empty or zeroed result, so one failed query
 * does not remove the others from the reply. The results go into a JObject envelope; a bad
 * argument, a missing accessor or an exception reaching ExecuteAsync yields a CreateErrorResponse
 * object instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Weldalio.Context;
using Weldalio.Context.Interface;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using PrefabComponent.Business;
using QueryLimitUpperParam = Weldalio.Api.Quotes.Protocols.DataModel.Params.QueryLimitUpperParameters;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    /// <summary>
    /// 市场概览查询工具
    /// 通过请求服务端 API 获取市场涨跌统计、板块涨幅 Top5、涨跌停统计，返回结构化 JSON 数据
    /// 数据以 marketState（概览）、hotIndex、涨跌停统计 为核心，前端发送选择的市场代码，查询对应大盘状态
    /// </summary>
    public class MarketOverviewTool : AgentFunctionToolBase
    {
        /// <summary>
        /// 市场配置：市场代码 → IndexCode 映射（沪市、深综、北京、恒生）
        /// 通过 DataAccessor.RequestRealtimeDataAsync 请求这些指数的实时行情数据
        /// </summary>
        private static Dictionary<string, Security> marketConfigs = new Dictionary<string, Security>
        {
            { "沪", Security.FromString("USHI", "1A0001") },
            { "深", Security.FromString("USZI", "399001") },
            { "京", Security.FromString("USTI", "899050") },
            { "恒生", new Security("UHKI", "HSI") },
        };

        /// <summary>数据请求接口，复用 IDataAccessor 已实现的数据请求能力</summary>
        private IDataAccessor DataAccessor { get; } = WeldalioContextHelper.DataAccessor;

        /// <summary>全局上下文</summary>
        private IWeldalioContext WeldalioContext => WeldalioContextHelper.WeldalioContext;

        /// <summary>
        /// This name is also written as "toolName" into both the success envelope and every error
        /// envelope.
        /// </summary>
        public override string ToolName => "marketOverview";

        /// <summary>
        /// Market validation runs before the accessor check, so an invalid market is reported even
        /// while the data service is unavailable; every path inside the try returns a JObject
        /// rather than letting an exception escape.
        /// </summary>
        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            LoggerAi.Step($"marketOverview 入口 [toolId: {toolId}]");
            try
            {
                // 解析 market 参数，未传时默认 ashare
                var marketType = input?["market"]?.ToString()?.Trim()?.ToLower();
                // usshare passes validation but only the hot index section reacts to it; limit
                // statistics are A-share only and the snapshot block skips it, so a usshare reply
                // carries at most MarketType and HotIndex.
                if (!string.IsNullOrEmpty(marketType) && marketType != "ashare" && marketType != "hkshare" && marketType != "usshare")
                {
                    LoggerAi.Info($"[marketOverview] [toolId: {toolId}] 无效的 market 参数: {marketType}，有效值: ashare, hkshare, usshare");
                    return CreateErrorResponse(toolId, $"无效的 market 参数: {marketType}，有效值: ashare (A股), hkshare (港股), usshare (美股)");
                }

                // Each switch defaults to true, and only the text "false" in any case turns one
                // off; values such as "0" or "no" leave the section on.
                var includeLimit = TryGetParam(input, "includeLimit", true);
                var includeHotIndex = TryGetParam(input, "includeHotIndex", true);
                var includeMarketState = TryGetParam(input, "includeMarketState", true);

                // 检查 DataAccessor 是否已初始化
                if (DataAccessor == null ||  DataAccessor.ContextProvider == null)
                {
                    LoggerAi.Error($"[marketOverview] [toolId: {toolId}] DataAccessor 不可用，请确保客户端已连接服务器");
                    return CreateErrorResponse(toolId, "数据服务不可用，请确保客户端已连接服务器");
                }

                // The default is applied after validation, so a missing or empty market passes the
                // check above. Both null and an empty string become ashare.
                if (string.IsNullOrEmpty(marketType))
                {
                    marketType = "ashare";
                }

                LoggerAi.Info($"[marketOverview] [toolId: {toolId}] market={marketType}, includeLimit={includeLimit}, includeHotIndex={includeHotIndex}, includeMarketOverview={includeMarketState}");

                // 并行发起各项请求
                var tasks = new List<Task>();
                // A task stays null when its section is skipped, and the assembly steps below rely
                // on that null to leave the matching keys out.
                Task<LimitStatisticsResult> limitTask = null;
                Task<List<HotIndexItem>> hotIndexTask = null;
                Task<List<MarketOverviewItem>> marketOverviewTask = null;

                // 涨跌停统计
                if (includeLimit && marketType == "ashare")
                {
                    // The trading date for the limit query comes from the server's clock held by
                    // the context provider, not from the local machine.
                    limitTask = GetLimitUpStatisticsAsync(toolId, DataAccessor.ContextProvider.ServerTime);
                    tasks.Add(limitTask);
                }

                // 热门指数
                if (includeHotIndex)
                {
                    hotIndexTask = GetHotIndicesAsync(toolId, marketType);
                    tasks.Add(hotIndexTask);
                }

                // 市场概览
                if (includeMarketState)
                {
                    var markets = new List<string>();
                    // No snapshot task is created for usshare even when includeMarketState is
                    // true, so that reply has no timestamp or data keys.
                    if (marketType == "ashare" || marketType == "hkshare")
                    {
                        // These keys must match marketConfigs keys exactly; a key that matches
                        // nothing makes the snapshot helper fall back to all four markets.
                        if (marketType == "ashare") markets.AddRange(new List<string> { "沪", "深", "京" });
                        else if (marketType == "hkshare") markets.AddRange(new List<string> { "恒生" });
                        marketOverviewTask = GetMarketOverviewDataAsync(toolId, markets);
                        tasks.Add(marketOverviewTask);
                    }
                }

                if (tasks.Count > 0)
                {
                    // The requests run concurrently; because each helper catches its own
                    // exceptions, the group normally completes without faulting, and the later
                    // Result reads only fetch finished values.
                    await Task.WhenAll(tasks);
                }

                // MarketType is echoed upper-cased, e.g. "ASHARE".
                var data = new JObject
                {
                    ["MarketType"] = marketType.ToUpper(),
                };

                if (includeLimit && limitTask != null)
                {
                    var limitResult = limitTask.Result;
                    data["LimitUpCount"] = limitResult.LimitUpCount;
                    data["LimitDownCount"] = limitResult.LimitDownCount;
                    data["LockingRate"] = limitResult.LockingRate;
                }

                if (includeHotIndex && hotIndexTask != null)
                {
                    // Hot index entries use lower camel-case keys, unlike the PascalCase limit
                    // keys written above.
                    data["HotIndex"] = new JArray(hotIndexTask.Result.Select(h => new JObject
                    {
                        ["name"] = h.Name,
                        ["code"] = h.Code,
                        ["risePercent"] = h.RisePercent,
                    }));
                }

                if (includeMarketState && marketOverviewTask != null)
                {
                    var marketOverviewResult = await marketOverviewTask;
                    // The timestamp is read from the server time after the queries have finished,
                    // in a fixed "yyyy-MM-dd HH:mm:ss" format.
                    data["timestamp"] = DataAccessor.ContextProvider.ServerTime.ToString("yyyy-MM-dd HH:mm:ss");
                    data["data"] = new JArray(marketOverviewResult.Select(m => new JObject
                    {
                        ["market"] = m.Market,
                        ["indexCode"] = m.IndexCode,
                        ["indexName"] = m.IndexName,
                        ["changePercent"] = m.ChangePercent,
                        ["changeTotalAmount"] = m.ChangeTotalAmount,
                        ["limitUpCount"] = m.LimitUpCount,
                        ["advanceCount"] = m.AdvanceCount,
                        ["declineCount"] = m.DeclineCount,
                        ["netBuyAmount"] = m.NetBuyAmount,
                    }));
                }

                // The success envelope mirrors the error envelope's tool_id, toolName and success
                // keys, but carries "data" where the error carries "message".
                var result = new JObject
                {
                    ["tool_id"] = toolId,
                    ["toolName"] = this.ToolName,
                    ["success"] = true,
                    ["data"] = data,
                };

                LoggerAi.Info($"[marketOverview] 返回成功 [toolId: {toolId}]");
                return result;
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"marketOverview 执行异常 [toolId: {toolId}]: {ex.Message}\n{ex.StackTrace}");
                return CreateErrorResponse(toolId, $"执行异常: {ex.Message}");
            }
        }

        /// <summary>
        /// A token that is present but holds JSON null converts to an empty string and so yields
        /// true; JSON false converts to "False", which lower-cases to "false" and yields false.
        /// </summary>
        private bool TryGetParam(JObject input, string key, bool defaultValue)
        {
            if (input == null || !input.TryGetValue(key, out var token))
                return defaultValue;
            if (token == null) return defaultValue;
            return token.ToString().Trim().ToLower() != "false";
        }

        /// <summary>
        /// Reads the token as a 32-bit integer and passes it to
        /// WeldalioHelper.UnixTimeStampToDateTime; the default is returned only when the input or
        /// key is absent.
        /// </summary>
        private DateTime TryGetParam(JObject input, string key, DateTime defaultValue)
        {
            if (input == null || !input.TryGetValue(key, out var token))
                return defaultValue;
            if (token == null) return defaultValue;
            return WeldalioHelper.UnixTimeStampToDateTime(token.ValueAsInt32());
        }

        /// <summary>
        /// 获取涨跌停统计数据
        /// </summary>
        private async Task<LimitStatisticsResult> GetLimitUpStatisticsAsync(string toolId, DateTime date)
        {
            // The result starts with zero counts and rate, so a non-OK response, missing data or a
            // caught exception all return 0/0/0 rather than null.
            var result = new LimitStatisticsResult();
            try
            {
                // The DateTimeOffset constructor takes its offset from the DateTime's Kind: zero
                // for Utc, the local offset otherwise.
                var limitParam = new QueryLimitUpperParam
                {
                    Filter = new List<string> { "HS" },
                    Date = new DateTimeOffset(date)
                };
                var response = await DataAccessor.QueryLimitUpperInfoAsync(limitParam);
                if (response.InvokeCode == ResultCode.OK && response.Value != null)
                {
                    var todayInfo = response.Value.Data?.LimitUpInfo;
                    if (todayInfo != null)
                    {
                        // The cast to int drops any fractional part of the count.
                        result.LimitUpCount = (int)todayInfo.Today.ToLimitPriceCount;
                        // The down count falls back to 0 when LimitDownInfo or its Today entry is missing.
                        result.LimitDownCount = (int)(response.Value.Data?.LimitDownInfo?.Today?.ToLimitPriceCount ?? 0);
                        // The locking rate is passed through unrounded, unlike the percentages in
                        // the other sections.
                        result.LockingRate = todayInfo.Today.lockingRate;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"[marketOverview] 获取涨跌停统计失败 [toolId: {toolId}]: {ex.Message}");
            }

            return result;
        }

        /// <summary>
        /// 获取热门指数
        /// 美股：固定指数（SPX、DJI、NDAQ）
        /// A股：行业板块涨幅 Top5；港股：港股行业涨幅 Top5
        /// </summary>
        private async Task<List<HotIndexItem>> GetHotIndicesAsync(string toolId, string marketType)
        {
            var result = new List<HotIndexItem>();
            try
            {
                // The US path uses three fixed securities and adds only those the realtime reply
                // contains, keeping the array's order, so the list holds zero to three items.
                if (marketType == "usshare")
                {
                    var indices = new Security[]
                    {
                        Security.FromString("UFII", "SPX"),
                        Security.FromString("UFII", "DJI"),
                        Security.FromString("UNQQ", "NDAQ")
                    };
                    var realtimeParam = DataAccessor.ParameterFactory.Realtime.Create(indices, new List<QuoteField>
                    {
                        QuoteFields.rise_percentage,
                        QuoteFields.security_name,
                        QuoteFields.full_code
                    });
                    var realtimeResult = await DataAccessor.RequestRealtimeDataAsync(realtimeParam);
                    if (realtimeResult != null)
                    {
                        foreach (var sec in indices)
                        {
                            if (realtimeResult.IsExists(sec))
                            {
                                result.Add(new HotIndexItem
                                {
                                    Name = realtimeResult.GetStringValue(sec, QuoteFields.security_name),
                                    Code = sec.Code.ToString(),
                                    RisePercent = Math.Round(realtimeResult.GetDoubleValue(sec, QuoteFields.rise_percentage), 2)
                                });
                            }
                        }
                    }
                }
                else
                {
                    // ashare sorts the hy_index_bk block and hkshare the HK_HY block, descending
                    // by rise percentage, with 0 and 5 as the range arguments.
                    var block = marketType == "ashare" ? Blocks.hy_index_bk : Blocks.HK_HY;
                    var sortParam = DataAccessor.ParameterFactory.Sort.Create(block, QuoteFields.rise_percentage, SortOrder.Desc, 0, 5);
                    var sortResult = await DataAccessor.RequestSortDataAsync(sortParam);
                    // Both log branches only record the condition; neither returns, and a null or
                    // empty result simply produces no items below.
                    if (sortResult == null)
                    {
                        LoggerAi.Info($"[marketOverview] [toolId: {toolId}] {block.name} 获取排序数据结果为空，marketType={marketType}");
                    }
                    else if (sortResult.securities == null || sortResult.securities.Count == 0)
                    {
                        LoggerAi.Info($"[marketOverview] [toolId: {toolId}] {block.name} securities 为空，marketType={marketType}，可能是非交易时段或数据源问题");
                    }

                    if (sortResult != null && sortResult.securities != null)
                    {
                        // Names come from a second realtime request, while each rise percentage is
                        // read from the sort reply; Take(5) caps the list at five whatever the
                        // sort reply holds.
                        var realtimeParam = DataAccessor.ParameterFactory.Realtime.Create(new List<Security>(sortResult.securities), new List<QuoteField> { QuoteFields.security_name });
                        var realtimeResult = await DataAccessor.RequestRealtimeDataAsync(realtimeParam);
                        foreach (var sec in sortResult.securities.Take(5))
                        {
                            // The name falls back to the security code when the realtime reply is
                            // null or returns a null name.
                            var name = realtimeResult?.GetStringValue(sec, QuoteFields.security_name) ?? sec.Code.ToString();
                            result.Add(new HotIndexItem
                            {
                                Name = name,
                                Code = sec.Code.ToString(),
                                RisePercent = Math.Round(sortResult.GetDoubleValue(sec, QuoteFields.rise_percentage), 2)
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"[marketOverview] 获取热门指数失败 [toolId: {toolId}]: {ex.Message}");
            }

            return result;
        }

        /// <summary>
        /// 获取各市场概览数据
        /// 调用服务端 RealTime 接口获取 Quote 数据，包含 rise_percentage、security_name、full_code、
        /// upperlim、lowerlim、transaction_amount、rise_count、fall_count、BUYMONEY5 等字段
        /// </summary>
        private async Task<List<MarketOverviewItem>> GetMarketOverviewDataAsync(string toolId, List<string> markets)
        {
            // A failure anywhere in this method is logged and yields an empty or partial list
            // instead of an exception.
            var result = new List<MarketOverviewItem>();
            try
            {
                // 根据 market 参数过滤需要查询的市场
                Dictionary<string, Security> reqMarketConfigs = new Dictionary<string, Security>();
                if(markets != null && markets.Count > 0)
                {
                    // Requested keys are trimmed before matching: ["沪","深","京"] selects three
                    // entries and ["恒生"] one, while unknown keys select nothing and trigger the
                    // fallback below.
                    var targetMarkets = new HashSet<string>(markets.Select(m => m.Trim()));
                    reqMarketConfigs = marketConfigs
                        .Where(kv => targetMarkets.Contains(kv.Key))
                        .ToDictionary(kv => kv.Key, kv => kv.Value);
                }

                // 当 markets 为空或未匹配到任何市场时，返回全部市场
                if (reqMarketConfigs.Count == 0)
                {
                    // In the fallback the shared static table itself is used, not a copy; this
                    // method only reads it.
                    reqMarketConfigs = marketConfigs;
                }

                var securities = reqMarketConfigs.Values.ToArray();
                // 使用服务端 RealTime 接口批量获取全部行情数据
                var realtimeParam = DataAccessor.ParameterFactory.Realtime.Create(
                    securities, new List<QuoteField> {
                        QuoteFields.rise_percentage,
                        QuoteFields.security_name,
                        QuoteFields.full_code,
                        QuoteFields.upperlim,
                        QuoteFields.lowerlim,
                        QuoteFields.transaction_amount,
                        QuoteFields.rise_count,
                        QuoteFields.fall_count,
                        QuoteFields.BUYMONEY5
                    });
                // All selected indices are fetched in one realtime request carrying the nine
                // listed fields.
                var realtimeResult = await DataAccessor.RequestRealtimeDataAsync(realtimeParam);
                // 按有效 market 构建结果，只包含需要的市场
                foreach (var kv in reqMarketConfigs)
                {
                    var sec = kv.Value;
                    // When the realtime reply is null every numeric field stays 0 and the index
                    // name falls back to its code.
                    var changePercent = realtimeResult != null ? realtimeResult.GetDoubleValue(sec, QuoteFields.rise_percentage) : 0;
                    var changeTotalAmount = realtimeResult != null ? realtimeResult.GetDoubleValue(sec, QuoteFields.transaction_amount) : 0;
                    var upperlim = realtimeResult != null ? realtimeResult.GetDoubleValue(sec, QuoteFields.upperlim) : 0;
                    var riseCount = realtimeResult != null ? realtimeResult.GetDoubleValue(sec, QuoteFields.rise_count) : 0;
                    var fallCount = realtimeResult != null ? realtimeResult.GetDoubleValue(sec, QuoteFields.fall_count) : 0;
                    var buyMoney5 = realtimeResult != null ? realtimeResult.GetDoubleValue(sec, QuoteFields.BUYMONEY5) : 0;

                    // 容错：服务端未返回字段时置 0，避免前端展示 NaN
                    if (double.IsNaN(changePercent)) changePercent = 0;
                    if (double.IsNaN(changeTotalAmount)) changeTotalAmount = 0;
                    if (double.IsNaN(upperlim)) upperlim = 0;
                    if (double.IsNaN(riseCount)) riseCount = 0;
                    if (double.IsNaN(fallCount)) fallCount = 0;
                    if (double.IsNaN(buyMoney5)) buyMoney5 = 0;

                    result.Add(new MarketOverviewItem
                    {
                        Market = kv.Key,
                        IndexCode = sec.Code.ToString(),
                        IndexName = realtimeResult?.GetStringValue(sec, QuoteFields.security_name) ?? sec.Code.ToString(),
                        ChangePercent = Math.Round(changePercent, 2),
                        ChangeTotalAmount = Math.Round(changeTotalAmount / 100000000.0, 2),
                        LimitUpCount = (int)upperlim,
                        AdvanceCount = (int)riseCount,
                        DeclineCount = (int)fallCount,
                        NetBuyAmount = buyMoney5
                    });
                }
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"[marketOverview] 获取市场概览数据失败 [toolId: {toolId}]: {ex.Message}");
            }

            return result;
        }

        /// <summary>
        /// Error replies keep the same envelope keys as success replies, so callers can branch on
        /// "success" alone.
        /// </summary>
        private JObject CreateErrorResponse(string toolId, string message)
        {
            return new JObject
            {
                ["tool_id"] = toolId,
                ["toolName"] = this.ToolName,
                ["success"] = false,
                ["message"] = message,
            };
        }

        /// <summary>
        /// This holder is filled by GetLimitUpStatisticsAsync and read only while the reply is
        /// assembled; its defaults of zero are what a failed query returns.
        /// </summary>
        private class LimitStatisticsResult
        {
            public int LimitUpCount { get; set; }
            public int LimitDownCount { get; set; }
            public double LockingRate { get; set; }
        }

        /// <summary>
        /// Each hot index entry is written out as name, code and a rise percentage rounded to two
        /// places.
        /// </summary>
        private class HotIndexItem
        {
            public string Name { get; set; }
            public string Code { get; set; }
            public double RisePercent { get; set; }
        }

        /// <summary>
        /// Each snapshot entry becomes one element of the "data" array; ChangeTotalAmount is
        /// already scaled down by 10^8 when stored here.
        /// </summary>
        private class MarketOverviewItem
        {
            public string Market { get; set; }
            public string IndexCode { get; set; }
            public string IndexName { get; set; }
            public double ChangePercent { get; set; }
            public double ChangeTotalAmount { get; set; }
            public int LimitUpCount { get; set; }
            public int AdvanceCount { get; set; }
            public int DeclineCount { get; set; }
            public double NetBuyAmount { get; set; }
        }
    }
}
