/*
 * Looks up a stock's limit-up history from a remote HTTP endpoint and reshapes the JSON reply into
 * a tool response. ExecuteAsync validates the code, fetches the reply and checks its error code.
 * It then copies the "data" object's fields as text through GetString and turns the nested
 * limitup_data list into newest-first events through ParseLimitupEvents. Any exception, including
 * malformed JSON or an unexpected JSON shape, is caught in ExecuteAsync and returned as an error
 * response rather than thrown.
 */
using Weldalio.Core;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    public class QueryLimitupGeneTool : AgentFunctionToolBase
    {
        public override string ToolName => "queryLimitupGene";

        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            LoggerAi.Step($"queryLimitupGene 入口 [toolId: {toolId}]");
            try
            {
                // The code is trimmed before the empty check, so a whitespace-only code is
                // rejected the same way as a missing one.
                string code = input?["code"]?.ToString()?.Trim();
             
                
                if (string.IsNullOrEmpty(code))
                {
                    return CreateErrorResponse(toolId, "参数不完整，缺少: code");
                }

              
                LoggerAi.Info($"[queryLimitupGene] 参数解析完成 [toolId: {toolId}] code={code}");

                // The code is escaped, so characters such as '&' or spaces cannot break the query
                // string.
                string url = $"http://ai.quotesvendor.example/transfer/index/index/?app=21&code={Uri.EscapeDataString(code)}";
                LoggerAi.Info($"[queryLimitupGene] 开始请求涨停基因接口 [toolId: {toolId}] url={url}");
                string content = await Globals.HttpGetStringAsync(url, false);
                LoggerAi.Info($"[queryLimitupGene] 涨停基因接口返回 [toolId: {toolId}] length={content?.Length ?? 0}");
                if (string.IsNullOrWhiteSpace(content))
                {
                    return CreateErrorResponse(toolId, "涨停基因接口返回为空");
                }

                // Parse throws on text that is not valid JSON; the catch below turns that into an
                // error response.
                using var document = JsonDocument.Parse(content);
                var root = document.RootElement;
                // A reply without err_code is treated as -1 and so takes the failure path. An
                // err_code that is not a JSON integer makes GetInt32 throw, which also ends in the
                // catch.
                int errCode = root.TryGetProperty("err_code", out var errCodeElement) ? errCodeElement.GetInt32() : -1;
                if (errCode != 0)
                {
                    string errMsg = root.TryGetProperty("err_msg", out var errMsgElement)
                        ? errMsgElement.ToString()
                        : "涨停基因接口失败";
                    LoggerAi.Error($"[queryLimitupGene] 接口返回失败 [toolId: {toolId}] errCode={errCode}, errMsg={errMsg}");
                    return CreateErrorResponse(toolId, errMsg);
                }

                // No data, null data or an empty array written as "[]" counts as success with no
                // events. That response carries only the requested code and an empty
                // limitupEvents.
                if (!root.TryGetProperty("data", out var dataElement) || dataElement.ValueKind == JsonValueKind.Null || dataElement.ToString() == "[]")
                {
                    return CreateSuccessResponse(toolId, new JObject
                    {
                        ["code"] = code,
                         
                        ["limitupEvents"] = new JArray()
                    });
                }

                var data = dataElement;
                // Every field is copied as text, including numeric ones. An absent or null field
                // becomes an empty string rather than a missing key.
                JObject result = new JObject
                {
                    ["id"] = GetString(data, "id"),
                    ["code"] = GetString(data, "stock_code"),
                    ["name"] = GetString(data, "stock_name"),
                    ["limitupTimes"] = GetString(data, "limitup_times"),
                    ["limitupHitTimes"] = GetString(data, "hit_times"),
                    ["naturalLimitupTimes"] = GetString(data, "natural_limitup_times"),
                    ["nextdayRiseRate"] = GetString(data, "nextday_rise_rate"),
                    ["avgRiseRate"] = GetString(data, "avg_rise_rate"),
                    ["highOpenProbability"] = GetString(data, "high_probability"),
                    ["averageOpenIncome"] = GetString(data, "average_openincome"),
                    ["createdAt"] = GetString(data, "created_at"),
                    ["updatedAt"] = GetString(data, "updated_at"),
           
                    ["limitupEvents"] = ParseLimitupEvents(GetString(data, "limitup_data"))
                };

                var eventCount = (result["limitupEvents"] as JArray)?.Count ?? 0;
                LoggerAi.Info($"[queryLimitupGene] 解析成功 [toolId: {toolId}] code={result.Value<string>("code")}, eventCount={eventCount}");
                return CreateSuccessResponse(toolId, result);
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"queryLimitupGene 执行异常 [toolId: {toolId}]: {ex.Message}");
                return CreateErrorResponse(toolId, $"执行异常: {ex.Message}");
            }
        }

        /// <summary>
        /// Returns a property's text, or an empty string when it is absent or JSON null. A string
        /// value yields its contents, and an object or array yields its raw JSON text. It throws if
        /// data is not a JSON object.
        /// </summary>
        private static string GetString(JsonElement data, string name)
        {
            return data.TryGetProperty(name, out var element) && element.ValueKind != JsonValueKind.Null
                ? element.ToString()
                : string.Empty;
        }

        /// <summary>
        /// raw may be either the contents of a JSON string or the raw text of an inline array,
        /// because GetString renders both. Either form is parsed here into one array.
        /// </summary>
        private static JArray ParseLimitupEvents(string raw)
        {
            var events = new JArray();
            if (string.IsNullOrWhiteSpace(raw))
            {
                return events;
            }

            using var document = JsonDocument.Parse(raw);
            // Items are sorted by their raw date text, descending. This is newest-first only when
            // all dates share one fixed-width, zero-padded format such as yyyyMMdd. Items without
            // a date sort last. A root that is not an array throws.
            var items = document.RootElement.EnumerateArray()
                .OrderByDescending(item => GetString(item, "date"))
                .ToList();
            foreach (var item in items)
            {
                var desc = GetString(item, "desc");
                var date = GetString(item, "date");
                events.Add(new JObject
                {
                    ["date"] = date,
                    ["desc"] = desc,
                    ["reason"] = GetString(item, "reason"),
                    ["isLimitup"] = desc == "涨停板"
                });
            }

            return events;
        }
    }
}
