/*
 * Ranks the stocks of an A-share board by a chosen quote metric and returns the top rows with
 * extra realtime fields. ExecuteAsync normalises market, metric, order and limit. It maps market
 * to a Block with TryResolveBlock and metric and order to a field and direction with
 * TryResolveMetric. It then requests sorted securities and, for those securities, a second
 * realtime quote request. Rows keep the sort reply's order and are numbered from 1, and numeric
 * values pass through SafeDouble.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.DataModel.Business;
using Weldalio.Util;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    public class QueryMarketRankingTool : AgentFunctionToolBase
    {
        /// <summary>
        /// Pairs the metric name reported back to the caller with the quote field to sort on and
        /// the sort direction.
        /// </summary>
        private class MetricConfig
        {
            public MetricConfig(string name, QuoteField field, SortOrder order)
            {
                Name = name;
                Field = field;
                Order = order;
            }

            public string Name { get; }

            public QuoteField Field { get; }

            public SortOrder Order { get; }
        }

        /// <summary>
        /// Read from the context helper on every access, so the null check below sees the current
        /// accessor.
        /// </summary>
        private static IDataAccessor DataAccessor => WeldalioContextHelper.DataAccessor;

        public override string ToolName => "queryMarketRanking";

        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            LoggerAi.Step($"queryMarketRanking 入口 [toolId: {toolId}]");
            try
            {
                // Inputs are trimmed and lowercased, so "riseSpeed" matches "risespeed". The
                // defaults apply only when a key is missing or null. An empty string is kept as is
                // and fails the market or metric lookup.
                string market = input?["market"]?.ToString()?.Trim()?.ToLower() ?? "ashare";
                string metric = input?["metric"]?.ToString()?.Trim()?.ToLower() ?? "rise";
                string order = input?["order"]?.ToString()?.Trim()?.ToLower() ?? "desc";

                // limit defaults to 20 and is capped at 100; see ParseLimit for which tokens
                // count.
                int limit = ParseLimit(input, defaultValue: 20, maxValue: 100);
                LoggerAi.Info($"[queryMarketRanking] 参数解析完成 [toolId: {toolId}] market={market}, metric={metric}, order={order}, limit={limit}");

                if (DataAccessor == null)
                {
                    return CreateErrorResponse(toolId, "数据服务不可用");
                }

                if (!TryResolveBlock(market, out var block, out string blockError))
                {
                    return CreateErrorResponse(toolId, blockError);
                }

                if (!TryResolveMetric(metric, order, out var metricConfig, out string metricError))
                {
                    return CreateErrorResponse(toolId, metricError);
                }

                // The sort request asks for the resolved block, sorted by the metric's field in
                // its direction, with limit as the last argument.
                ISortQuoteParmeters sortParameter = DataAccessor.ParameterFactory.Sort.Create(
                    block,
                    metricConfig.Field,
                    metricConfig.Order,
                    0,
                    limit);

                LoggerAi.Info($"[queryMarketRanking] 开始请求排序数据 [toolId: {toolId}] block={block.name}, field={metricConfig.Field.FieldID}, order={metricConfig.Order}, limit={limit}");
                ISortMarketReplyData sortResult = await DataAccessor.RequestSortDataAsync(sortParameter);
                // Take(limit) caps the list even if the reply holds more securities. A null reply
                // or list gives an empty ranking, not an error.
                List<Security> securities = sortResult?.securities?.Take(limit).ToList() ?? new List<Security>();
                LoggerAi.Info($"[queryMarketRanking] 排序数据返回 [toolId: {toolId}] count={securities.Count}");

                JArray rows = new JArray();
                // The realtime request is skipped when there are no securities, and rows stays an
                // empty array.
                if (securities.Count > 0)
                {
                    var quoteFields = new List<QuoteField>
                    {
                        QuoteFields.security_name,
                        QuoteFields.full_code,
                        QuoteFields.latest,
                        QuoteFields.rise_percentage,
                        QuoteFields.transaction_amount,
                        QuoteFields.volume_ratio,
                        QuoteFields.BLOCK_ACCER
                    };

                    IRealtimeQuoteParameters quoteParameter = DataAccessor.ParameterFactory.Realtime.Create(securities, quoteFields);
                    LoggerAi.Info($"[queryMarketRanking] 开始请求排名补充实时字段 [toolId: {toolId}] fields={quoteFields.Count}");
                    IRealtimeReplyData quoteResult = await DataAccessor.RequestRealtimeDataAsync(quoteParameter);
                    LoggerAi.Info($"[queryMarketRanking] 排名补充实时字段返回 [toolId: {toolId}] quoteResultNull={quoteResult == null}");

                    // Ranks start at 1 and follow the order returned by the sort reply.
                    int rank = 1;
                    foreach (var security in securities)
                    {
                        rows.Add(new JObject
                        {
                            ["rank"] = rank++,
                            ["market"] = security.Market.ToString(),
                            ["code"] = security.Code.ToString(),
                            ["fullCode"] = quoteResult?.GetStringValue(security, QuoteFields.full_code) ?? security.ToString(),
                            ["name"] = quoteResult?.GetStringValue(security, QuoteFields.security_name) ?? security.Code.ToString(),
                            ["latest"] = SafeDouble(quoteResult?.GetDoubleValue(security, QuoteFields.latest)),
                            ["risePercent"] = SafeDouble(quoteResult?.GetDoubleValue(security, QuoteFields.rise_percentage)),
                            ["transactionAmount"] = SafeDouble(quoteResult?.GetDoubleValue(security, QuoteFields.transaction_amount)),
                            ["volumeRatio"] = SafeDouble(quoteResult?.GetDoubleValue(security, QuoteFields.volume_ratio)),
                            ["riseSpeed"] = SafeDouble(quoteResult?.GetDoubleValue(security, QuoteFields.BLOCK_ACCER)),
                            ["sortValue"] = SafeDouble(sortResult?.GetDoubleValue(security, metricConfig.Field))
                        });
                    }
                }

                return CreateSuccessResponse(toolId, new JObject
                {
                    ["market"] = market,
                    ["blockName"] = block.name,
                    ["metric"] = metricConfig.Name,
                    ["order"] = metricConfig.Order == SortOrder.Desc ? "desc" : "asc",
                    ["limit"] = limit,
                    ["rows"] = rows
                });
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"queryMarketRanking 执行异常 [toolId: {toolId}]: {ex.Message}");
                return CreateErrorResponse(toolId, $"执行异常: {ex.Message}");
            }
        }

        /// <summary>
        /// Only a JSON integer token is accepted. A string "30" or a float 10.0 falls back to 20.
        /// Zero or negative values also give 20, and 250 becomes 100.
        /// </summary>
        private static int ParseLimit(JObject input, int defaultValue, int maxValue)
        {
            var token = input?["limit"];

            if (token == null || token.Type != JTokenType.Integer)
            {
                return defaultValue;
            }

            int limit = token.Value<int>();
            if (limit <= 0)
            {
                return defaultValue;
            }

            return Math.Min(limit, maxValue);
        }

        /// <summary>
        /// Maps the lowercased market key to its board. Any other value fails with an error that
        /// lists the accepted keys.
        /// </summary>
        private static bool TryResolveBlock(string market, out Block block, out string error)
        {
            switch (market)
            {
                case "ashare":
                    block = Blocks.sh_sz_a;
                    error = null;
                    return true;
                case "sh":
                    block = Blocks.sh_a;
                    error = null;
                    return true;
                case "sz":
                    block = Blocks.sz_a;
                    error = null;
                    return true;
                case "bj":
                    block = Blocks.BeiJingA;
                    error = null;
                    return true;
                default:
                    block = null;
                    error = $"无效的 market: {market}，有效值: ashare, sh, sz, bj";
                    return false;
            }
        }

        private static bool TryResolveMetric(string metric, string order, out MetricConfig config, out string error)
        {
            // Any order other than exactly "asc", for example "ascending" or "up", sorts
            // descending.
            SortOrder sortOrder = order == "asc" ? SortOrder.Asc : SortOrder.Desc;

            switch (metric)
            {
                case "rise":
                case "risepercent":
                    config = new MetricConfig("rise", QuoteFields.rise_percentage, sortOrder);
                    error = null;
                    return true;
                case "decline":
                    // decline sorts the same field as rise but always ascending, so the requested
                    // order is ignored here.
                    config = new MetricConfig("decline", QuoteFields.rise_percentage, SortOrder.Asc);
                    error = null;
                    return true;
                case "risespeed":
                    // The reported name is the canonical spelling, so both "transactionamount" and
                    // "amount" report "amount".
                    config = new MetricConfig("riseSpeed", QuoteFields.BLOCK_ACCER, sortOrder);
                    error = null;
                    return true;
                case "amount":
                case "transactionamount":
                    config = new MetricConfig("amount", QuoteFields.transaction_amount, sortOrder);
                    error = null;
                    return true;
                case "volumeratio":
                    config = new MetricConfig("volumeRatio", QuoteFields.volume_ratio, sortOrder);
                    error = null;
                    return true;
                default:
                    config = null;
                    error = $"无效的 metric: {metric}，有效值: rise, decline, riseSpeed, amount, volumeRatio";
                    return false;
            }
        }

        /// <summary>
        /// Returns JSON null for a missing, NaN or infinite value. Anything else is rounded to 4
        /// decimal places, so 3.14159265 becomes 3.1416.
        /// </summary>
        private static JToken SafeDouble(double? value)
        {
            if (!value.HasValue || double.IsNaN(value.Value) || double.IsInfinity(value.Value))
            {
                return JValue.CreateNull();
            }

            return Math.Round(value.Value, 4);
        }
    }
}
