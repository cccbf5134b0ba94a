/*
 * Builds a capital-flow summary for one security from a single realtime quote. ExecuteAsync
 * requires code and resolves it to a Security through ResolveSecurityAsync. It then requests
 * turnover, name and six buy/sell money fields plus their P_ counterparts, and hands the reply to
 * BuildCapitalFlowData. That method pairs each field with its P_ twin, derives a small-order
 * remainder and lays out net, inflow and outflow figures in units of ten thousand. Failed
 * validation, a missing data service, an empty reply or any exception yields an error response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Util;
using Weldalio.Util;
using Newtonsoft.Json.Linq;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    public class QueryCapitalFlowTool : AgentFunctionToolBase
    {
        /// <summary>
        /// Read from WeldalioContextHelper on every access, so the null check in ExecuteAsync tests
        /// the value at that moment.
        /// </summary>
        private static IDataAccessor DataAccessor => WeldalioContextHelper.DataAccessor;

        public override string ToolName => "queryCapitalFlow";

        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            LoggerAi.Step($"queryCapitalFlow 入口 [toolId: {toolId}]");

            try
            {
                // ToString also accepts a numeric token, so 600519 sent as a number becomes
                // "600519"; market may be absent and only selects the lookup path.
                var code = input?["code"]?.ToString()?.Trim();
                var market = input?["market"]?.ToString()?.Trim();

                LoggerAi.Info($"[queryCapitalFlow] 参数解析完成 [toolId: {toolId}] code={code}, market={market}");

                if (string.IsNullOrEmpty(code))
                    return CreateErrorResponse(toolId, "参数不完整，缺少: code");
                if (DataAccessor == null)
                    return CreateErrorResponse(toolId, "数据服务不可用");

                // On failure security is Security.BadSecurity and error carries the message, so
                // error is the value to test.
                var (security, error) = await ResolveSecurityAsync(code, market);
                LoggerAi.Info($"[queryCapitalFlow] 证券解析结果 [toolId: {toolId}] market={security.Market}, code={security.Code}, error={error}");
                if (error != null)
                    return CreateErrorResponse(toolId, error);

                // The money fields are read in pairs by Add, each with its P_ variant;
                // security_name only supplies the label.
                var fields = new List<QuoteField>
                {
                    QuoteFields.transaction_amount,
                    QuoteFields.BIGBUYMONEY1, QuoteFields.BIGSELLMONEY1,
                    QuoteFields.BIGBUYMONEY2, QuoteFields.BIGSELLMONEY2,
                    QuoteFields.BIGBUYMONEY3, QuoteFields.BIGSELLMONEY3,
                    QuoteFields.P_BIGBUYMONEY1, QuoteFields.P_BIGSELLMONEY1,
                    QuoteFields.P_BIGBUYMONEY2, QuoteFields.P_BIGSELLMONEY2,
                    QuoteFields.P_BIGBUYMONEY3, QuoteFields.P_BIGSELLMONEY3,
                    QuoteFields.security_name,
                };
                var quoteParam = DataAccessor.ParameterFactory.Realtime.Create(new List<Security> { security }, fields);
                LoggerAi.Info($"[queryCapitalFlow] 开始请求实时资金流字段 [toolId: {toolId}] fields={fields.Count}");
                var quoteResult = await DataAccessor.RequestRealtimeDataAsync(quoteParam);

                LoggerAi.Info($"[queryCapitalFlow] 实时资金流字段返回 [toolId: {toolId}] exists={quoteResult != null && quoteResult.IsExists(security)}");
                // A null reply and a reply with no row for this security are both reported as
                // empty data.
                if (quoteResult == null || !quoteResult.IsExists(security))
                    return CreateErrorResponse(toolId, "资金流行情数据为空");

                var data = BuildCapitalFlowData(quoteResult, security);

                LoggerAi.Info($"[queryCapitalFlow] 解析成功 [toolId: {toolId}] code={data.Value<string>("code")}, amount={data.Value<double>("amount")}");
                return CreateSuccessResponse(toolId, data);
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"queryCapitalFlow 执行异常 [toolId: {toolId}]: {ex.Message}");
                return CreateErrorResponse(toolId, $"执行异常: {ex.Message}");
            }
        }

        /// <summary>
        /// With a market, the helper validates the pair and its returned market and code build the
        /// Security; without one, SecurityService looks the code up alone. Both paths return
        /// BadSecurity with a message on failure.
        /// </summary>
        private static async Task<(Security security, string error)> ResolveSecurityAsync(string code, string market)
        {
            if (!string.IsNullOrEmpty(market))
            {
                var validation = await StockValidationHelper.ValidateAndSearchAsync(code, market, 5);
                if (!validation.IsValid)
                    return (Security.BadSecurity, validation.ErrorMessage);

                return (new Security(Market.Parse(validation.Market), validation.Code), null);
            }

            var security = await Singleton<SecurityService>.GetInstance().GetSecurityAsync("-1", code);
            if (Security.IsNullOrBad(security))
                return (Security.BadSecurity, $"无效的股票代码: {code}");

            return (security, null);
        }

        private static JObject BuildCapitalFlowData(
            Weldalio.Core.Interfaces.Reponse.IRealtimeReplyData quoteResult,
            Security security)
        {
            // length holds the total transaction amount; NaN in it or in any field below is
            // treated as 0 through SafeDouble.
            var length = quoteResult.GetDoubleValue(security, QuoteFields.transaction_amount);

            // Each bucket is a field plus its P_ counterpart: BIGBUYMONEY1 300000 and
            // P_BIGBUYMONEY1 50000 give bigBuy 350000.
            var bigBuy = Add(quoteResult, security, QuoteFields.BIGBUYMONEY1, QuoteFields.P_BIGBUYMONEY1);
            var bigSell = Add(quoteResult, security, QuoteFields.BIGSELLMONEY1, QuoteFields.P_BIGSELLMONEY1);
            var bigInBuy = Add(quoteResult, security, QuoteFields.BIGBUYMONEY2, QuoteFields.P_BIGBUYMONEY2);
            var bigOutBuy = Add(quoteResult, security, QuoteFields.BIGSELLMONEY2, QuoteFields.P_BIGSELLMONEY2);
            var middle = Add(quoteResult, security, QuoteFields.BIGBUYMONEY3, QuoteFields.P_BIGBUYMONEY3);
            var middleOut = Add(quoteResult, security, QuoteFields.BIGSELLMONEY3, QuoteFields.P_BIGSELLMONEY3);
            // Small orders have no field of their own and are the remainder of the total after the
            // three other buy buckets, floored at 0. With amount 1000000, bigBuy 350000, bigInBuy
            // 200000 and middle 100000, small is 350000. smallOut does the same with the sell
            // buckets.
            var small = Math.Max(0, SafeDouble(length) - bigBuy - bigInBuy - middle);
            var smallOut = Math.Max(0, SafeDouble(length) - bigSell - bigOutBuy - middleOut);

            // amount stays in raw units while every net, inflow and outflow value goes through
            // ToWan. Net main is the bigger net plus the big net: with bigBuy 350000, bigSell
            // 250000, bigInBuy 200000 and bigOutBuy 150000, main is (100000 + 50000) / 10000 = 15.
            var result = new JObject
            {
                ["market"] = security.Market.ToString(),
                ["code"] = security.Code.ToString(),
                ["name"] = quoteResult.GetStringValue(security, QuoteFields.security_name) ?? string.Empty,
                ["amount"] = SafeDouble(length),
                ["unit"] = "yuan",
                ["net"] = new JObject
                {
                    ["main"] = ToWan(bigBuy - bigSell + bigInBuy - bigOutBuy),
                    ["bigger"] = ToWan(bigBuy - bigSell),
                    ["big"] = ToWan(bigInBuy - bigOutBuy),
                    ["middle"] = ToWan(middle - middleOut),
                    ["small"] = ToWan(small - smallOut),
                },
                ["inflow"] = new JObject
                {
                    ["bigger"] = ToWan(bigBuy),
                    ["big"] = ToWan(bigInBuy),
                    ["middle"] = ToWan(middle),
                    ["small"] = ToWan(small),
                },
                ["outflow"] = new JObject
                {
                    ["bigger"] = ToWan(bigSell),
                    ["big"] = ToWan(bigOutBuy),
                    ["middle"] = ToWan(middleOut),
                    ["small"] = ToWan(smallOut),
                },
            };

            return result;
        }

        /// <summary>
        /// Maps NaN to 0 on each side before adding, so one NaN field does not make the whole sum
        /// NaN.
        /// </summary>
        private static double Add(
            Weldalio.Core.Interfaces.Reponse.IRealtimeReplyData quoteResult,
            Security security,
            QuoteField first,
            QuoteField second)
        {
            return SafeDouble(quoteResult.GetDoubleValue(security, first)) +
                SafeDouble(quoteResult.GetDoubleValue(security, second));
        }

        private static double SafeDouble(double value)
        {
            return double.IsNaN(value) ? 0 : value;
        }

        /// <summary>
        /// Divides by 10000 and rounds to two decimals, so 123456 becomes 12.35.
        /// </summary>
        private static double ToWan(double value)
        {
            return Math.Round(value / 10000.0, 2);
        }
    }
}
