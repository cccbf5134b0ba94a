/*
 * Forwards a call-auction query for one security to the PipeService bridge under the name
 * QueryCallAuctionDataAsync. ExecuteAsync requires code and market, rejects unknown properties,
 * wraps the security in a one-element securities array, copies the optional parameters through,
 * and returns the bridge's reply as a JObject tagged with tool_id and toolName. Any exception,
 * from parsing or from dispatch, comes back as an error response instead of being thrown.
 */
using System;
using System.Text.Json;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    /// <summary>
    /// 查询证券集合竞价实时数据。
    /// 通过 PipeService SDK 桥接转发到 QueryCallAuctionDataAsync。
    /// </summary>
    public class QueryCallAuctionTool : AgentFunctionToolBase
    {
        /// <summary>
        /// JSON Schema for the input: code and market are required strings, auctionType is limited
        /// to opening or closing, and fields is an array of integers of at least 1;
        /// additionalProperties false matches the name check in ExecuteAsync.
        /// </summary>
        public const string InputSchemaJson = "{\"type\":\"object\",\"properties\":{\"code\":{\"type\":\"string\",\"description\":\"单只证券代码，例如 600519。\"},\"market\":{\"type\":\"string\",\"description\":\"证券市场，例如 USHA、USZA；使用证券搜索返回的市场。\"},\"date\":{\"type\":\"string\",\"description\":\"查询日期 yyyy-MM-dd，默认北京时间当天，不允许未来日期。\"},\"auctionType\":{\"type\":\"string\",\"enum\":[\"opening\",\"closing\"],\"description\":\"opening 开盘集合竞价（默认），closing 收盘集合竞价。\"},\"fields\":{\"type\":\"array\",\"items\":{\"type\":\"integer\",\"minimum\":1},\"description\":\"可选 QuoteField ID 数组；省略时使用对应市场的竞价字段，始终返回时间字段。\"}},\"required\":[\"code\",\"market\"],\"additionalProperties\":false}";
        public override string ToolName => "queryCallAuction";

        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            try
            {
                var code = input?["code"]?.Value<string>()?.Trim();
                var market = input?["market"]?.Value<string>()?.Trim();

                // Checked after trimming, so a value made only of spaces counts as missing.
                if (string.IsNullOrEmpty(code) || string.IsNullOrEmpty(market))
                    return CreateErrorResponse(toolId, "code 和 market 为必填参数");

                // input is non-null here because code was non-empty; a single unknown name stops
                // the call before anything is forwarded.
                foreach (var prop in input.Properties())
                {
                    if (prop.Name is not ("code" or "market" or "date" or "auctionType" or "fields"))
                        return CreateErrorResponse(toolId, $"不支持的参数: {prop.Name}");
                }

                // 构造转发 JSON（规范化为单证券 securities 数组，透传其余可选参数）
                var forwardJson = new JObject
                {
                    ["securities"] = new JArray(new JObject
                    {
                        ["code"] = code,
                        ["market"] = market
                    })
                };

                foreach (var key in new[] { "date", "auctionType", "fields" })
                {
                    if (input[key] != null)
                        forwardJson[key] = input[key].DeepClone();
                }

                // DispatchAsync takes a System.Text.Json element, so the Newtonsoft object is
                // serialized and reparsed; the using keeps the document alive until the awaited
                // dispatch has finished.
                using var doc = JsonDocument.Parse(forwardJson.ToString());
                var domainResult = await PipeServiceSdkAdapter.DispatchAsync(
                    "QueryCallAuctionDataAsync", doc.RootElement);

                JObject response;
                // A JsonElement reply is copied through its raw text, and any other object is
                // serialized by Newtonsoft.
                if (domainResult is JsonElement jsonElement)
                    response = JObject.Parse(jsonElement.GetRawText());
                else
                    response = JObject.FromObject(domainResult);

                response["tool_id"] = toolId;
                response["toolName"] = ToolName;
                return response;
            }
            catch (Exception ex)
            {
                return CreateErrorResponse(toolId, ex.Message);
            }
        }
    }
}
