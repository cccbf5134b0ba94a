/*
 * Returns one of two Hong Kong stock lists, the 24-hour hot list or the well-known company list,
 * each fetched from a remote JSON endpoint. ExecuteAsync normalizes listType and picks the query
 * method. Each method checks the endpoint's status field, resolves the raw codes through one fuzzy
 * search in ResolveHkSecuritiesAsync, and emits an entry for every source item with its resolved
 * market and code. Results are wrapped with listType and total. Any exception, from the request,
 * parsing or lookup, becomes an error response in ExecuteAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Newtonsoft.Json.Linq;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    public class QueryHkHot24HTool : AgentFunctionToolBase
    {
        public override string ToolName => "queryHkHot24h";

        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            LoggerAi.Step($"queryHkHot24h 入口 [toolId: {toolId}]");

            try
            {
                // A missing listType defaults to hot24h, but an empty string is not null and ends
                // in the error branch; lowercasing lets HOT24H, Hot and WellKnown all match.
                var listType = input?["listType"]?.ToString()?.Trim()?.ToLower() ?? "hot24h";
                if (listType == "hot" || listType == "24h")
                    listType = "hot24h";
                else if (listType == "known" || listType == "wellknown")
                    listType = "wellKnown";

                LoggerAi.Info($"[queryHkHot24h] 参数解析完成 [toolId: {toolId}] listType={listType}");

                // Only the two normalized names reach a query; anything else returns the list of
                // valid values.
                return listType switch
                {
                    "hot24h" => await QueryHot24HAsync(toolId),
                    "wellKnown" => await QueryWellKnownAsync(toolId),
                    _ => CreateErrorResponse(toolId, "无效的 listType，有效值: hot24h, wellKnown")
                };
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"queryHkHot24h 执行异常 [toolId: {toolId}]: {ex.Message}");
                return CreateErrorResponse(toolId, $"执行异常: {ex.Message}");
            }
        }

        private async Task<JObject> QueryHot24HAsync(string toolId)
        {
            LoggerAi.Info($"[queryHkHot24h] 开始请求港股24H热门接口 [toolId: {toolId}]");
            var json = await Globals.HttpGetStringAsync("https://hot.quotes.example/api/index.php?action=hotstocktopc&type=HK", false);
            LoggerAi.Info($"[queryHkHot24h] 港股24H热门接口返回 [toolId: {toolId}] length={json?.Length ?? 0}");
            // A null or malformed body makes Parse throw, and ExecuteAsync's catch returns that as
            // an error.
            using var doc = JsonDocument.Parse(json);
            var root = doc.RootElement;
            // Success requires ret to render as 0; otherwise the server's msg is returned when
            // present.
            if (!root.TryGetProperty("ret", out var ret) || ret.ToString() != "0")
                return CreateErrorResponse(toolId, root.TryGetProperty("msg", out var msg) ? msg.ToString() : "港股24H热门接口失败");

            var rows = JsonSerializer.Deserialize<List<JsonElement>>(root.GetProperty("result").ToString()) ?? new List<JsonElement>();
            // Blank codes are left out of the lookup, but their rows still appear below with the
            // raw code.
            var codes = rows.Select(row => row.GetProperty("stockcode").ToString()).Where(code => !string.IsNullOrWhiteSpace(code)).ToList();
            LoggerAi.Info($"[queryHkHot24h] 解析热门原始代码完成 [toolId: {toolId}] codeCount={codes.Count}");
            var securities = await ResolveHkSecuritiesAsync(codes);
            LoggerAi.Info($"[queryHkHot24h] 港股证券解析完成 [toolId: {toolId}] securityCount={securities.Count}");
            // Keyed by code text to join resolved securities back to source rows. A code listed
            // twice resolves twice, so ToDictionary throws on the duplicate key and the catch in
            // ExecuteAsync turns that into an error.
            var dict = securities.ToDictionary(sec => sec.Code.ToString(), sec => sec);
            var array = new JArray();
            // One output entry per source row, in source order; an unresolved code keeps its raw
            // value and gets an empty market.
            foreach (var row in rows)
            {
                var stockCode = row.GetProperty("stockcode").ToString();
                dict.TryGetValue(stockCode, out var sec);
                array.Add(new JObject
                {
                    ["sourceCode"] = stockCode,
                    ["attention"] = row.TryGetProperty("attention", out var attention) ? attention.ToString() : string.Empty,
                    ["market"] = Security.IsNullOrBad(sec) ? string.Empty : sec.Market.ToString(),
                    ["code"] = Security.IsNullOrBad(sec) ? stockCode : sec.Code.ToString()
                });
            }
            LoggerAi.Info($"[queryHkHot24h] 热门列表解析成功 [toolId: {toolId}] count={array.Count}");
            return CreateSuccessResponse(toolId, new JObject { ["listType"] = "hot24h", ["total"] = array.Count, ["data"] = array });
        }

        private async Task<JObject> QueryWellKnownAsync(string toolId)
        {
            LoggerAi.Info($"[queryHkHot24h] 开始请求港股知名公司接口 [toolId: {toolId}]");
            var json = await Globals.HttpGetStringAsync("http://info.quotes.example/globalinfo/hk/wellKnownCompany", false);
            LoggerAi.Info($"[queryHkHot24h] 港股知名公司接口返回 [toolId: {toolId}] length={json?.Length ?? 0}");
            using var doc = JsonDocument.Parse(json);
            var root = doc.RootElement;
            // This endpoint reports status in code rather than ret, and its data is a plain array
            // of code strings.
            if (!root.TryGetProperty("code", out var code) || code.ToString() != "0")
                return CreateErrorResponse(toolId, root.TryGetProperty("msg", out var msg) ? msg.ToString() : "港股知名公司接口失败");

            var codes = JsonSerializer.Deserialize<List<string>>(root.GetProperty("data").ToString()) ?? new List<string>();
            LoggerAi.Info($"[queryHkHot24h] 解析知名公司原始代码完成 [toolId: {toolId}] codeCount={codes.Count}");
            var securities = await ResolveHkSecuritiesAsync(codes);
            LoggerAi.Info($"[queryHkHot24h] 港股证券解析完成 [toolId: {toolId}] securityCount={securities.Count}");
            var dict = securities.ToDictionary(sec => sec.Code.ToString(), sec => sec);
            var array = new JArray();
            foreach (var sourceCode in codes)
            {
                dict.TryGetValue(sourceCode, out var sec);
                array.Add(new JObject
                {
                    ["sourceCode"] = sourceCode,
                    ["market"] = Security.IsNullOrBad(sec) ? string.Empty : sec.Market.ToString(),
                    ["code"] = Security.IsNullOrBad(sec) ? sourceCode : sec.Code.ToString()
                });
            }
            LoggerAi.Info($"[queryHkHot24h] 知名公司列表解析成功 [toolId: {toolId}] count={array.Count}");
            return CreateSuccessResponse(toolId, new JObject { ["listType"] = "wellKnown", ["total"] = array.Count, ["data"] = array });
        }

        private static async Task<List<Security>> ResolveHkSecuritiesAsync(List<string> codes)
        {
            // All codes go into one fuzzy search. Each code then takes the first Hong Kong
            // security whose code text matches exactly, so results keep input order and unmatched
            // codes are dropped.
            var response = new SearchLikeSecurityReplyData(await DataCenter.Current.RequestFuzzySecurityV2(codes));
            var result = new List<Security>();
            foreach (var code in codes)
            {
                var sec = response.securities.FirstOrDefault(sec => sec.Market.IsOneOfHongkong() && sec.Code.ToString() == code);
                if (!Security.IsNullOrBad(sec))
                    result.Add(sec);
            }
            return result;
        }
    }
}
