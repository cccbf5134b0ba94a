/*
 * Reports which groups a security belongs to: the self-stock list, user-defined blocks, and system
 * blocks such as industry, region and concept, each with a rise percentage where one is available.
 * ExecuteAsync resolves code and optional market to a Security, then passes one shared list
 * through the three Append methods in turn and finally through FillRisePercentAsync. That last
 * step only touches entries carrying an index code, which only AppendSystemBlocksAsync sets, so it
 * must run after it. Each step catches and logs its own exceptions, so one failing source leaves
 * the other sources' entries in place.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Util;
using Weldalio.Util;
using Newtonsoft.Json.Linq;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    /// <summary>
    /// 查询股票所属板块工具
    /// 支持自选股、自定义板块、系统板块归属，并按分类排序展示
    /// </summary>
    public class QuerySecurityBelongsTool : AgentFunctionToolBase
    {
        public override string ToolName => "querySecurityBelongs";

        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            LoggerAi.Step($"querySecurityBelongs 入口 [toolId: {toolId}]");

            try
            {
                // A missing or blank market leaves market null or empty, which sends
                // ResolveSecurityAsync down the default-search path.
                var code = input?["code"]?.ToString()?.Trim();
                var market = input?["market"]?.ToString()?.Trim();

                LoggerAi.Info($"[querySecurityBelongs] 参数解析完成 [toolId: {toolId}] code={code}, market={market}");

                if (string.IsNullOrEmpty(code))
                {
                    return CreateErrorResponse(toolId, "参数不完整，缺少: code");
                }

                var securityResult = await ResolveSecurityAsync(code, market);
                // Only the error string is checked. On failure the returned security is
                // BadSecurity and is not used.
                if (securityResult.error != null)
                {
                    LoggerAi.Error($"[querySecurityBelongs] 证券解析失败 [toolId: {toolId}] error={securityResult.error}");
                    return CreateErrorResponse(toolId, securityResult.error);
                }

                var security = securityResult.security;
                var belongs = new List<BelongItem>();

                await AppendSelfStockAsync(security, belongs, toolId);
                AppendCustomBlocks(security, belongs, toolId);
                await AppendSystemBlocksAsync(security, belongs, toolId);
                await FillRisePercentAsync(belongs, toolId);

                // CategoryOrder places self-stock (0) first, then custom (1), industry (2), region
                // (3), concept (4) and other (9). Within one category, entries are sorted by name
                // with the default string comparer.
                var orderedBelongs = belongs
                    .OrderBy(item => item.CategoryOrder)
                    .ThenBy(item => item.Name)
                    .ToList();

                var response = new JObject
                {
                    ["market"] = security.Market.ToString(),
                    ["code"] = security.Code.ToString(),
                    ["belongs"] = new JArray(orderedBelongs.Select(ToJson))
                };

                LoggerAi.Info($"[querySecurityBelongs] 查询成功 [toolId: {toolId}] count={orderedBelongs.Count}");
                return CreateSuccessResponse(toolId, response);
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"querySecurityBelongs 执行异常 [toolId: {toolId}]: {ex.Message}");
                return CreateErrorResponse(toolId, $"执行异常: {ex.Message}");
            }
        }

        /// <summary>
        /// 追加自选股归属
        /// </summary>
        private static async Task AppendSelfStockAsync(Security security, List<BelongItem> belongs, string toolId)
        {
            try
            {
                List<Security> selfList = await NewProtocol.SelfStock.Query();
                // Membership compares only the code text, so the security's market is not part of
                // the match.
                if (selfList != null && selfList.Any(item => item.Code.ToString().Equals(security.Code.ToString())))
                {
                    // StockCount is the size of the whole self-stock list.
                    belongs.Add(new BelongItem
                    {
                        Category = "selfStock",
                        CategoryText = "自选股",
                        CategoryOrder = 0,
                        Name = "自选股",
                        StockCount = selfList.Count
                    });
                }

                // A null list logs a count of 0 and adds nothing.
                LoggerAi.Info($"[querySecurityBelongs] 自选股归属解析完成 [toolId: {toolId}] selfStockCount={selfList?.Count ?? 0}");
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"[querySecurityBelongs] 自选股归属解析异常 [toolId: {toolId}]: {ex.Message}");
            }
        }

        /// <summary>
        /// 追加自定义板块归属
        /// </summary>
        private static void AppendCustomBlocks(Security security, List<BelongItem> belongs, string toolId)
        {
            try
            {
                var blocks = NewProtocol.BlockStock.Getblocklist();
                if (blocks == null)
                {
                    LoggerAi.Info($"[querySecurityBelongs] 自定义板块列表为空 [toolId: {toolId}]");
                    return;
                }

                foreach (var block in blocks)
                {
                    if (block.securities == null) continue;
                    // Matching uses Security's equality operator against each block member. A
                    // security found in several blocks adds one entry per block.
                    if (!block.securities.Any(item => item == security)) continue;

                    // Custom entries carry no IndexCode, so FillRisePercentAsync never gives them
                    // a rise percentage.
                    belongs.Add(new BelongItem
                    {
                        Category = "custom",
                        CategoryText = "自定义",
                        CategoryOrder = 1,
                        BlockId = block.id.ToString(),
                        Name = block.name,
                        StockCount = block.securities.Count
                    });
                }

                LoggerAi.Info($"[querySecurityBelongs] 自定义板块归属解析完成 [toolId: {toolId}] blockCount={blocks.Count}");
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"[querySecurityBelongs] 自定义板块归属解析异常 [toolId: {toolId}]: {ex.Message}");
            }
        }

        /// <summary>
        /// 追加系统板块归属（行业/地域/概念）
        /// </summary>
        private static async Task AppendSystemBlocksAsync(Security security, List<BelongItem> belongs, string toolId)
        {
            try
            {
                var response = await NewProtocol.DataCenter.RequestSecurityBlockNamesV2(security);
                var blockInfo = response.AsString();
                LoggerAi.Info($"[querySecurityBelongs] 系统板块归属返回 [toolId: {toolId}] empty={string.IsNullOrEmpty(blockInfo)}");

                if (string.IsNullOrEmpty(blockInfo))
                {
                    return;
                }

                // The reply is a semicolon-separated list of records, each comma-separated as
                // block id, name, index code, stock count and category code. For example,
                // "7,Name,URFIabc,42,1" becomes an industry entry with order 2, index code
                // "URFIabc" and 42 stocks.
                var blocks = blockInfo.Split(';');
                foreach (var blockStr in blocks)
                {
                    // Empty records and the exact record "0,,,0" are skipped.
                    if (string.IsNullOrEmpty(blockStr) || blockStr == "0,,,0")
                    {
                        continue;
                    }

                    var blockInfos = blockStr.Split(',');
                    // Records with fewer than five fields or an empty name are dropped.
                    if (blockInfos.Length < 5 || string.IsNullOrEmpty(blockInfos[1]))
                    {
                        continue;
                    }

                    var categoryInfo = ParseCategory(blockInfos[4]);
                    // A non-numeric count leaves stockCount at 0, since TryParse writes 0 on
                    // failure.
                    int.TryParse(blockInfos[3], out var stockCount);

                    belongs.Add(new BelongItem
                    {
                        Category = categoryInfo.category,
                        CategoryText = categoryInfo.categoryText,
                        CategoryOrder = categoryInfo.order,
                        BlockId = blockInfos[0],
                        Name = blockInfos[1].Trim(),
                        IndexCode = blockInfos[2],
                        StockCount = stockCount
                    });
                }
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"[querySecurityBelongs] 系统板块归属解析异常 [toolId: {toolId}]: {ex.Message}");
            }
        }

        /// <summary>
        /// 批量补充板块涨幅
        /// 板块 indexCode 形如 URFI + 证券码，拆分后请求 rise_percentage
        /// </summary>
        private static async Task FillRisePercentAsync(List<BelongItem> belongs, string toolId)
        {
            // Only index codes that start with "URFI" and are longer than four characters qualify.
            // The first four characters become the market and the trimmed remainder becomes the
            // code, so "URFIabc" gives market "URFI" and code "abc". This projection runs outside
            // the try, so an exception here reaches the handler in ExecuteAsync.
            var securities = belongs
                .Where(item => !string.IsNullOrEmpty(item.IndexCode) && item.IndexCode.StartsWith("URFI") && item.IndexCode.Length > 4)
                .Select(item => new
                {
                    Item = item,
                    Security = new Security(
                        item.IndexCode.Substring(0, 4),
                        new Code(item.IndexCode.Substring(4).Trim()))
                })
                .ToList();

            // With no qualifying entries, no request is sent and every RisePercent stays null.
            if (securities.Count == 0)
            {
                return;
            }

            try
            {
                var fields = new List<QuoteField> { QuoteFields.rise_percentage };
                LoggerAi.Info($"[querySecurityBelongs] 开始请求板块涨幅 [toolId: {toolId}] count={securities.Count}");

                // All qualifying blocks are requested in one call for the single rise_percentage
                // field.
                var response = await NewProtocol.DataCenter.RequestRealtimeV2(
                    securities.Select(item => item.Security).ToList(),
                    fields);
                var data = new RealtimeReplyData(response, fields);
                // Reset is called only after RealtimeReplyData has been built from the response.
                response.Reset();

                foreach (var security in securities)
                {
                    // A block that is missing from the reply, lacks the field, or has a value
                    // flagged bad keeps a null RisePercent, which ToJson writes as JSON null.
                    if (data.data != null &&
                        data.data.TryGetValue(security.Security, out var fieldValue) &&
                        fieldValue.TryGetValue(QuoteFields.rise_percentage, out var value) &&
                        !value.IsBad())
                    {
                        security.Item.RisePercent = value.ValueAsDouble();
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"[querySecurityBelongs] 板块涨幅请求异常 [toolId: {toolId}]: {ex.Message}");
            }
        }

        /// <summary>
        /// 映射系统板块 category 字段为 AI 口径分类
        /// </summary>
        private static (string category, string categoryText, int order) ParseCategory(string category)
        {
            // Unrecognized category codes map to "other" with order 9, which sorts them after
            // every known category.
            return category switch
            {
                "1" => ("industry", "行业", 2),
                "2" => ("region", "地域", 3),
                "3" => ("concept", "概念", 4),
                _ => ("other", "其他", 9)
            };
        }

        private static JObject ToJson(BelongItem item)
        {
            // Null strings are written as empty strings, and rise percentages are rounded to four
            // decimals, so 1.234567 becomes 1.2346.
            return new JObject
            {
                ["category"] = item.Category,
                ["categoryText"] = item.CategoryText,
                ["blockId"] = item.BlockId ?? string.Empty,
                ["name"] = item.Name ?? string.Empty,
                ["indexCode"] = item.IndexCode ?? string.Empty,
                ["stockCount"] = item.StockCount,
                ["risePercent"] = item.RisePercent.HasValue
                    ? new JValue(Math.Round(item.RisePercent.Value, 4))
                    : JValue.CreateNull()
            };
        }

        /// <summary>
        /// 解析证券并校验
        /// 带 market：经 StockValidationHelper 校验并搜索
        /// 不带 market：由 SecurityService 按 "-1" 市场默认搜索
        /// </summary>
        private static async Task<(Security security, string error)> ResolveSecurityAsync(string code, string market)
        {
            if (!string.IsNullOrEmpty(market))
            {
                var validation = await StockValidationHelper.ValidateAndSearchAsync(code, market, 5);
                if (!validation.IsValid)
                {
                    return (Security.BadSecurity, validation.ErrorMessage);
                }

                // The market text returned by validation is parsed into a Market and paired with
                // the validated code, not the raw input.
                return (new Security(Weldalio.Core.Market.Parse(validation.Market), validation.Code), null);
            }

            var security = await Singleton<SecurityService>.GetInstance().GetSecurityAsync("-1", code);
            // A null or bad result becomes an error message that names the input code.
            if (Security.IsNullOrBad(security))
            {
                return (Security.BadSecurity, $"无效的股票代码: {code}");
            }

            return (security, null);
        }

        /// <summary>
        /// The Append methods create these entries, and FillRisePercentAsync later sets RisePercent
        /// on the same instances, so the entries must stay the same objects between steps.
        /// </summary>
        private class BelongItem
        {
            public string Category { get; set; }
            public string CategoryText { get; set; }
            public int CategoryOrder { get; set; }
            public string BlockId { get; set; }
            public string Name { get; set; }
            public string IndexCode { get; set; }
            public int StockCount { get; set; }
            /// <summary>
            /// Null means no rise percentage was obtained for the entry.
            /// </summary>
            public double? RisePercent { get; set; }
        }
    }
}
