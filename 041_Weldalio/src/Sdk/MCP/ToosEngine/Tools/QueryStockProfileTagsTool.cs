/*
 * Answers an agent tool call for a stock's profile tags. It resolves the input code, and the
 * market if one is given, to a Security. It then reads name, full code and industry from a
 * realtime quote request, calls an HTTP highlights endpoint and folds that payload into the same
 * JSON object. The realtime step is required, and a failure there becomes an error response. The
 * highlights step is best effort: any problem yields null, and the merge then leaves the empty
 * defaults in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Util;
using Weldalio.Util;
using Newtonsoft.Json.Linq;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    /// <summary>
    /// 股票概要 Agent 工具 - 查询标的基本面/简档标签
    /// 获取公司所属行业、概念贴题等基本信息
    /// </summary>
    public class QueryStockProfileTagsTool : AgentFunctionToolBase
    {
        /// <summary>
        /// 工具名称
        /// </summary>
        public override string ToolName => "queryStockProfileTags";

        /// <summary>
        /// Base of the highlights request; the market, code and indexCode query parameters are
        /// appended directly after the trailing '?'.
        /// </summary>
        private const string HighlightsUrlPrefix = "http://dq.quotes-service.example/telsatix/pc_weldalio_ztjj/focus_limit_up/v1/short-term-highlights?";

        /// <summary>
        /// Read from WeldalioContextHelper on every access rather than cached; ExecuteAsync checks
        /// it for null before the helpers below dereference it.
        /// </summary>
        private static IDataAccessor DataAccessor => WeldalioContextHelper.DataAccessor;

        /// <summary>
        /// 执行工具
        /// </summary>
        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            LoggerAi.Step($"queryStockProfileTags 入口 [toolId: {toolId}]");

            try
            {
                // A missing key or null input yields null rather than throwing; both values are
                // trimmed.
                string code = input?["code"]?.ToString()?.Trim();
                string market = input?["market"]?.ToString()?.Trim();

                LoggerAi.Info($"[queryStockProfileTags] 参数解析完成 [toolId: {toolId}] code={code}, market={market}");

                if (string.IsNullOrEmpty(code))
                {
                    return CreateErrorResponse(toolId, "参数不完整，缺少: code");
                }

                if (DataAccessor == null)
                {
                    return CreateErrorResponse(toolId, "数据服务不可用");
                }

                // A non-null resolveError comes with the bad placeholder Security, so the log line
                // may print its fields, but the method returns before using it.
                var (security, resolveError) = await ResolveSecurityAsync(code, market);
                LoggerAi.Info($"[queryStockProfileTags] 证券解析结果 [toolId: {toolId}] market={security.Market}, code={security.Code}, error={resolveError}");
                if (resolveError != null)
                {
                    return CreateErrorResponse(toolId, resolveError);
                }

                // Order matters: the base request creates every key and the coverage flags, and
                // MergeHighlights only overwrites entries in that object. A missing realtime row
                // throws into the catch below, while a failed highlights call yields null and the
                // merge does nothing.
                var data = await RequestBaseQuoteTagsAsync(security, toolId);
                var highlights = await RequestShortTermHighlightsAsync(security, toolId);
                MergeHighlights(data, highlights);
                LoggerAi.Info($"[queryStockProfileTags] 解析成功 [toolId: {toolId}] code={data.Value<string>("code")}, industry={data.Value<string>("industry")}, concepts={data["concepts"]?.Count() ?? 0}, highlights={data["highlights"]?.Count() ?? 0}");
                return CreateSuccessResponse(toolId, data);
            }
            catch (Exception ex)
            {
                // Exceptions from resolution, the realtime request or the merge become an error
                // response instead of propagating.
                LoggerAi.Error($"queryStockProfileTags 执行异常 [toolId: {toolId}]: {ex.Message}");
                return CreateErrorResponse(toolId, $"执行异常: {ex.Message}");
            }
        }

        /// <summary>
        /// Builds the full response shape with every field present and empty, so callers always see
        /// the same keys; coverage marks which fields were actually filled, and only industry
        /// can start true, when the realtime row holds a non-empty value.
        /// </summary>
        private static async Task<JObject> RequestBaseQuoteTagsAsync(Security security, string toolId)
        {
            var fields = new List<QuoteField>
            {
                QuoteFields.security_name,
                QuoteFields.full_code,
                QuoteFields.industry
            };

            var request = DataAccessor.ParameterFactory.Realtime.Create(new List<Security> { security }, fields);
            LoggerAi.Info($"[queryStockProfileTags] 开始请求实时基础标签字段 [toolId: {toolId}] fields={fields.Count}");
            var response = await DataAccessor.RequestRealtimeDataAsync(request);
            LoggerAi.Info($"[queryStockProfileTags] 实时基础标签字段返回 [toolId: {toolId}] exists={response != null && response.IsExists(security)}");
            // A null response or no row for this security is a hard failure, unlike the highlights
            // request, which returns null quietly.
            if (response == null || !response.IsExists(security))
            {
                throw new InvalidOperationException("基础标签行情数据为空");
            }

            return new JObject
            {
                ["market"] = security.Market.ToString(),
                ["code"] = security.Code.ToString(),
                ["fullCode"] = response.GetStringValue(security, QuoteFields.full_code) ?? security.ToString(),
                ["name"] = response.GetStringValue(security, QuoteFields.security_name) ?? string.Empty,
                ["industry"] = response.GetStringValue(security, QuoteFields.industry) ?? string.Empty,
                ["concepts"] = new JArray(),
                ["highlights"] = new JArray(),
                ["mainBusiness"] = string.Empty,
                ["mostProfitableBusiness"] = string.Empty,
                ["ultimateController"] = string.Empty,
                ["region"] = string.Empty,
                ["hotRank"] = string.Empty,
                ["coverage"] = new JObject
                {
                    ["industry"] = !string.IsNullOrEmpty(response.GetStringValue(security, QuoteFields.industry)),
                    ["concepts"] = false,
                    ["highlights"] = false,
                    ["mainBusiness"] = false,
                    ["controller"] = false,
                    ["region"] = false,
                    ["hotRank"] = false
                }
            };
        }

        private static async Task<JObject> RequestShortTermHighlightsAsync(Security security, string toolId)
        {
            try
            {
                // With three or more characters in the market text, indexCode takes the two at
                // positions 1 and 2 ('ABCD' gives 'BC'); shorter text is used whole. It is
                // appended to the code as code.indexCode.
                string marketText = security.Market.ToString();
                string indexCode = marketText.Length >= 3 ? marketText.Substring(1, 2) : marketText;
                string url = HighlightsUrlPrefix +
                    $"market={security.Market.OldIdOrNewMarket}&code={security.Code}&indexCode={security.Code}.{indexCode}";
                var cookies = WeldalioContextHelper.WeldalioContext?.CookieManager?.OfficialSiteCookies;
                var headers = new Dictionary<string, string>
                {
                    { "Referer", "PC_Weldalio_FocusLimitUp_IndividualStockAnalysisWidget" }
                };

                LoggerAi.Info($"[queryStockProfileTags] 开始请求短线看点 [toolId: {toolId}] market={security.Market}, code={security.Code}");
                var response = await DataAccessor.DataProviders.HttpProvider.HttpGetStringAsync(url, cookies, headers);
                if (string.IsNullOrEmpty(response))
                {
                    LoggerAi.Info($"[queryStockProfileTags] 短线看点返回为空 [toolId: {toolId}]");
                    return null;
                }

                using JsonDocument document = JsonDocument.Parse(response);
                JsonElement root = document.RootElement;
                // Only a status_code whose text is exactly '0' counts as success; a missing key or
                // any other value returns null, as do an empty body and a non-object data member.
                if (!root.TryGetProperty("status_code", out JsonElement statusCode) || statusCode.ToString() != "0")
                {
                    LoggerAi.Info($"[queryStockProfileTags] 短线看点状态非成功 [toolId: {toolId}] status={statusCode.ToString()}");
                    return null;
                }

                if (!root.TryGetProperty("data", out JsonElement data) || data.ValueKind != JsonValueKind.Object)
                {
                    LoggerAi.Info($"[queryStockProfileTags] 短线看点 data 为空 [toolId: {toolId}]");
                    return null;
                }

                // Re-parsed into a Newtonsoft JObject because the merge works on JToken types;
                // malformed JSON is caught below and also becomes null.
                return JObject.Parse(data.GetRawText());
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"[queryStockProfileTags] 获取短线看点异常 [toolId: {toolId}]: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Overwrites defaults in data and sets the matching coverage flag only when a non-empty
        /// value was found; data must already hold the coverage object built by
        /// RequestBaseQuoteTagsAsync.
        /// </summary>
        private static void MergeHighlights(JObject data, JObject highlights)
        {
            if (highlights == null)
            {
                return;
            }

            JObject coverage = data["coverage"] as JObject;
            var machineHighlights = new JArray();
            // high_lights may be an array of objects, a single object or a scalar. Each shape is
            // reduced to non-empty strings: the 'value' property from objects, the token text from
            // scalars.
            var highLights = highlights["high_lights"];
            if (highLights is JArray highLightArray)
            {
                foreach (JObject item in highLightArray.OfType<JObject>())
                {
                    string value = item.Value<string>("value");
                    if (!string.IsNullOrEmpty(value))
                    {
                        machineHighlights.Add(value);
                    }
                }
            }
            else if (highLights is JObject highLightObject)
            {
                string value = highLightObject.Value<string>("value");
                if (!string.IsNullOrEmpty(value))
                {
                    machineHighlights.Add(value);
                }
            }
            else if (highLights != null && highLights.Type != JTokenType.Null)
            {
                string value = highLights.ToString();
                if (!string.IsNullOrEmpty(value))
                {
                    machineHighlights.Add(value);
                }
            }
            if (machineHighlights.Count > 0)
            {
                coverage["highlights"] = true;
            }
            data["highlights"] = machineHighlights;

            var concepts = new JArray();
            var seenNames = new HashSet<string>();
            if (highlights["concepts"] is JArray fullConceptArray)
            {
                foreach (JObject conceptItem in fullConceptArray.OfType<JObject>())
                {
                    string code = conceptItem.Value<string>("concept_code");
                    string name = conceptItem.Value<string>("concept");
                    // A concept is kept only with a name, a code starting with '0003', and a name
                    // not seen before; HashSet.Add returns false on a repeat, so of two entries
                    // named 'X' only the first survives.
                    if (string.IsNullOrEmpty(name) ||
                        code == null ||
                        !code.StartsWith("0003") ||
                        !seenNames.Add(name))
                    {
                        continue;
                    }

                    concepts.Add(new JObject
                    {
                        ["name"] = name,
                        ["code"] = code
                    });
                }
            }
            if (concepts.Count > 0)
            {
                data["concepts"] = concepts;
                coverage["concepts"] = true;
            }

            // These payload members are objects with the text in an inner property; a non-object
            // token gives null through GetString, and the field stays empty.
            string mainBusiness = GetString(highlights["main_business"], "main_business");
            if (!string.IsNullOrEmpty(mainBusiness))
            {
                data["mainBusiness"] = mainBusiness;
                coverage["mainBusiness"] = true;
            }

            string controller = GetString(highlights["ultimate_controller"], "controller");
            if (!string.IsNullOrEmpty(controller))
            {
                data["ultimateController"] = controller;
                coverage["controller"] = true;
            }

            // Takes the first non-empty value under most_profitable_business.data; it fills only
            // data, because the coverage object has no key for it.
            string mostProfitableBusiness = GetFirstObjectString((highlights["most_profitable_business"] as JObject)?["data"], "most_profitable_business");
            if (!string.IsNullOrEmpty(mostProfitableBusiness))
            {
                data["mostProfitableBusiness"] = mostProfitableBusiness;
            }

            JToken regionData = (highlights["region"] as JObject)?["data"];
            string province = GetFirstObjectString(regionData, "province");
            string city = GetFirstObjectString(regionData, "city");
            // Joined with a full-width comma, skipping empty parts: province 'A' and city 'B' give
            // 'A，B', and a missing city gives 'A'.
            string region = string.Join("，", new[] { province, city }.Where(item => !string.IsNullOrEmpty(item)));
            if (!string.IsNullOrEmpty(region))
            {
                data["region"] = region;
                coverage["region"] = true;
            }

            // Uses the third element of hot_rank.valueList; a list of two or fewer elements, or a
            // missing or non-object hot_rank, leaves hotRank empty.
            string hotRank = (highlights["hot_rank"] as JObject)?["valueList"] is JArray valueList && valueList.Count > 2
                ? valueList[2]?.ToString()
                : null;
            if (!string.IsNullOrEmpty(hotRank))
            {
                data["hotRank"] = hotRank;
                coverage["hotRank"] = true;
            }
        }

        private static string GetString(JToken token, string propertyName)
        {
            return token is JObject obj ? obj.Value<string>(propertyName) : null;
        }

        /// <summary>
        /// For an array, scans its object entries in order and returns the first non-empty value,
        /// so [{p:''},{p:'x'}] yields 'x'. For an object, it returns the property directly;
        /// anything else gives null.
        /// </summary>
        private static string GetFirstObjectString(JToken token, string propertyName)
        {
            if (token is JArray array)
            {
                return array.OfType<JObject>()
                    .Select(item => item.Value<string>(propertyName))
                    .FirstOrDefault(value => !string.IsNullOrEmpty(value));
            }

            return token is JObject obj ? obj.Value<string>(propertyName) : null;
        }

        /// <summary>
        /// With a market, builds the Security from the market and code returned by
        /// StockValidationHelper. Without one, looks the code up through SecurityService. Failure
        /// returns BadSecurity with a message; success pairs the Security with a null error.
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

                return (new Security(Market.Parse(validation.Market), validation.Code), null);
            }

            var security = await Singleton<SecurityService>.GetInstance().GetSecurityAsync("-1", code);
            if (Security.IsNullOrBad(security))
            {
                return (Security.BadSecurity, $"无效的股票代码: {code}");
            }

            return (security, null);
        }

    }
}
