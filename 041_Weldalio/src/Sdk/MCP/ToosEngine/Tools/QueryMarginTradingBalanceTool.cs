/*
 * Builds a daily series of margin financing and securities-lending balances for one security, with
 * each day's change from the previous valid day. ExecuteAsync reads code, market and count.
 * ResolveSecurityAsync turns code and market into a Security, and QueryBalanceSeriesAsync requests
 * day candles with the two balance fields and converts them to JSON items. Points with an invalid
 * date or balance are dropped. The change is computed against the last point that was kept.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Util;
using Weldalio.Util;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    public class QueryMarginTradingBalanceTool : AgentFunctionToolBase
    {
        /// <summary>
        /// count defaults to 60 and is clamped to the range 1–120 by ParseCount.
        /// </summary>
        private const int DefaultCount = 60;
        private const int MaxCount = 120;

        public override string ToolName => "queryMarginTradingBalance";

        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            LoggerAi.Step($"queryMarginTradingBalance 入口 [toolId: {toolId}]");
            try
            {
                string code = input?["code"]?.ToString()?.Trim();
                string market = input?["market"]?.ToString()?.Trim();
                // count is parsed before code is validated, so a bad count never causes an error.
                // It silently falls back to the default.
                int count = ParseCount(input?["count"]);
                LoggerAi.Info($"[queryMarginTradingBalance] 参数解析完成 [toolId: {toolId}] code={code}, market={market}, count={count}");
                if (string.IsNullOrEmpty(code))
                {
                    return CreateErrorResponse(toolId, "参数不完整，缺少: code");
                }

                var (security, error) = await ResolveSecurityAsync(code, market);
                // This log runs before the error check. On failure it prints the values of
                // Security.BadSecurity.
                LoggerAi.Info($"[queryMarginTradingBalance] 证券解析结果 [toolId: {toolId}] market={security.Market}, code={security.Code}, error={error}");
                if (error != null)
                {
                    return CreateErrorResponse(toolId, error);
                }

                var result = await QueryBalanceSeriesAsync(security, count, toolId);
                LoggerAi.Info($"[queryMarginTradingBalance] 解析成功 [toolId: {toolId}] pointCount={(result["items"] as JArray)?.Count ?? 0}");
                return CreateSuccessResponse(toolId, result);
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"queryMarginTradingBalance 执行异常 [toolId: {toolId}]: {ex.Message}");
                return CreateErrorResponse(toolId, $"执行异常: {ex.Message}");
            }
        }

        private static async Task<JObject> QueryBalanceSeriesAsync(Security security, int count, string toolId)
        {
            // Only the date and the two balance fields are requested; they are the only ones read
            // from each quote.
            var fields = new List<QuoteField>
            {
                QuoteFields.date_time,
                QuoteFields.rz_money,
                QuoteFields.rq_money
            };

            LoggerAi.Info($"[queryMarginTradingBalance] 开始请求日线两融字段 [toolId: {toolId}] fields={fields.Count}");
            // Day candles are requested with forward rights status and the clamped count.
            var response = await NewProtocol.DataCenter.RequestCandleV2(
                security,
                Periods.day,
                count,
                "0",
                fields,
                new RightArgs
                {
                    Status = RightStatus.Forward,
                    IsVolumeExclude = false
                },
                "",
                null);

            var quoteData = new CandleReplyDataV2(response, Periods.day, null);
            LoggerAi.Info($"[queryMarginTradingBalance] 日线两融字段返回 [toolId: {toolId}] rawCount={quoteData.data?.Count ?? 0}");
            var items = new JArray();
            // The bad_value sentinel marks "no earlier valid point". The first kept item therefore
            // gets null changes.
            var previousFinancingBalance = FieldValue.bad_value;
            var previousSecuritiesLendingBalance = FieldValue.bad_value;

            // With no data, the same envelope is returned with an empty items array, so callers
            // always see the same shape.
            if (quoteData.data == null)
            {
                return new JObject
                {
                    ["market"] = security.Market.ToString(),
                    ["code"] = security.Code.ToString(),
                    ["period"] = "day",
                    ["count"] = count,
                    ["items"] = items
                };
            }

            foreach (var quote in quoteData.data)
            {
                quote.TryGetValue(QuoteFields.date_time, out var dateTimeValue);
                quote.TryGetValue(QuoteFields.rz_money, out var financingBalanceValue);
                quote.TryGetValue(QuoteFields.rq_money, out var securitiesLendingBalanceValue);

                // A point missing its date or either balance is skipped entirely. Neither balance
                // is emitted on its own.
                if (IsBadTime(dateTimeValue) || IsBadValue(financingBalanceValue) || IsBadValue(securitiesLendingBalanceValue))
                {
                    continue;
                }

                double financingBalance = financingBalanceValue.ValueAsDouble();
                double securitiesLendingBalance = securitiesLendingBalanceValue.ValueAsDouble();
                // The change is the current balance minus the last kept balance. For example,
                // financing balances 100, 130, 120 give null, 30 and -10. If a point between them
                // was skipped, the difference spans the gap.
                JValue financingNetBuy = IsBadValue(previousFinancingBalance)
                    ? JValue.CreateNull()
                    : new JValue(financingBalance - previousFinancingBalance.ValueAsDouble());
                JValue securitiesLendingNetSell = IsBadValue(previousSecuritiesLendingBalance)
                    ? JValue.CreateNull()
                    : new JValue(securitiesLendingBalance - previousSecuritiesLendingBalance.ValueAsDouble());

                items.Add(new JObject
                {
                    ["date"] = DateTime.ParseExact(dateTimeValue.ValueAsString(), "yyyyMMdd", CultureInfo.CurrentCulture).ToString("yyyy-MM-dd"),
                    ["financingBalance"] = financingBalance,
                    ["securitiesLendingBalance"] = securitiesLendingBalance,
                    ["financingNetBuy"] = financingNetBuy,
                    ["securitiesLendingNetSell"] = securitiesLendingNetSell,
                    ["unit"] = "yuan"
                });

                // previous is updated only after a point is emitted, which is what makes skipped
                // points bridge to the last valid one.
                previousFinancingBalance = financingBalanceValue;
                previousSecuritiesLendingBalance = securitiesLendingBalanceValue;
            }

            // count echoes the requested count, not the number of items, which can be smaller
            // after skips.
            return new JObject
            {
                ["market"] = security.Market.ToString(),
                ["code"] = security.Code.ToString(),
                ["period"] = "day",
                ["count"] = count,
                ["items"] = items
            };
        }

        /// <summary>
        /// With a market given, the helper validates code and market together and returns the
        /// normalised market and code. Without one, the code is looked up on its own. The returned
        /// error is null only on success.
        /// </summary>
        private static async Task<(Security security, string error)> ResolveSecurityAsync(string code, string market)
        {
            if (!string.IsNullOrEmpty(market))
            {
                var validationResult = await StockValidationHelper.ValidateAndSearchAsync(
                    code, market, 5);

                if (!validationResult.IsValid)
                {
                    return (Security.BadSecurity, validationResult.ErrorMessage);
                }

                var parsedMarket = Market.Parse(validationResult.Market);
                return (new Security(parsedMarket, validationResult.Code), null);
            }

            // A null or bad security from the lookup is reported as an invalid stock code.
            var security = await Singleton<SecurityService>.GetInstance().GetSecurityAsync("-1", code);
            if (Security.IsNullOrBad(security))
            {
                return (Security.BadSecurity, $"无效的股票代码: {code}");
            }

            return (security, null);
        }

        /// <summary>
        /// The token's text is parsed as an int, so "30" and 30 both work. Text such as "12.5" or
        /// "abc" gives 60. A parsed value is clamped, so 500 becomes 120 and 0 or -3 becomes 1.
        /// </summary>
        private static int ParseCount(JToken token)
        {
            if (token == null || !int.TryParse(token.ToString(), out int count))
            {
                return DefaultCount;
            }

            return Math.Max(1, Math.Min(MaxCount, count));
        }

        /// <summary>
        /// A date is bad when it is the sentinel, is not int-parsable text, or is zero or negative.
        /// </summary>
        private static bool IsBadTime(FieldValue value)
        {
            if (value.Equals(FieldValue.bad_value))
            {
                return true;
            }

            return !int.TryParse(value.ValueAsString(), out int timeStamp) || timeStamp <= 0;
        }

        /// <summary>
        /// A balance is bad when it is the sentinel or reads as NaN.
        /// </summary>
        private static bool IsBadValue(FieldValue value)
        {
            return value.Equals(FieldValue.bad_value) || double.IsNaN(value.ValueAsDouble());
        }

    }
}
