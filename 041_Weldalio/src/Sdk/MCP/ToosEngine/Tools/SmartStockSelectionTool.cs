/*
 * Turns an agent's list of stock-picking conditions into one comma-joined query, runs it through
 * the WenCaiHttpQuery singleton and returns each matching stock as a market, code and name entry.
 * ExecuteAsync parses and checks the conditions and runs the query. It treats an empty hit list as
 * success and caps the list at 1000 before BuildStockResultAsync adds names. Names come first from
 * StockNameCache, and only cache misses go to one batched real-time request. Success and error
 * replies both carry tool_id, toolName, success and data, and a thrown exception becomes an error
 * reply instead of leaving the method.
 */
using System;
using Weldalio.Sdk.StockNameQuery;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Context.Interface;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.ContextImpl;
using Weldalio.Sdk;
using Weldalio.Util;
using Newtonsoft.Json.Linq;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    /// <summary>
    /// 智能选股工具
    /// </summary>
    public class SmartStockSelectionTool : AgentFunctionToolBase
    {
        /// <summary>
        /// 工具唯一名称
        /// </summary>
        public override string ToolName => "smartStockSelection";

        /// <summary>
        /// 执行智能选股工具
        /// </summary>
        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            // 写入日志
            LoggerAi.Step($"smartStockSelection 入口 [toolId: {toolId}]");

            // Any exception from parsing, the remote query or building the result is caught below
            // and returned as an error reply, so callers always receive a JObject.
            try
            {
                // 1. 解析查询条件
                var queryConditions = ParseQueryConditions(input);
                // An empty array, or one whose entries are all blank, reaches here as a
                // zero-length array and is reported as missing conditions. So does a single blank
                // string or a JSON null.
                if (queryConditions == null || queryConditions.Length == 0)
                {
                    LoggerAi.Info($"[smartStockSelection] [toolId: {toolId}] 查询条件为空");
                    // Parameter errors return success=false with an empty data array and no total
                    // field.
                    return CreateErrorResponse(toolId, "参数不完整，缺少: conditions (选股条件数组)");
                }

                // 2. 拼接查询语句
                string query = string.Join(",", queryConditions);
                
                // 3. 调用选股功能
                LoggerAi.Info($"[smartStockSelection] [toolId: {toolId}] 查询条件: {query}");
                // The joined query has conditions in their input order, e.g. ["市盈率<20", "ROE>15%"]
                // becomes "市盈率<20,ROE>15%"; the two extra arguments are passed as they stand.
                List<Security> securities =await  Singleton<WenCaiHttpQuery>.GetInstance().GetQuerySecuritiesAsync(query, 3000, true);

                // 3. 检查结果
                if (securities == null || securities.Count == 0) 
                {
                    LoggerAi.Info($"[smartStockSelection] 未找到符合条件的股票 [toolId: {toolId}]");
                    // Finding nothing is not a failure: the reply has success=true, total 0 and an
                    // empty data array.
                    return CreateSuccessResponse(toolId, new JArray());
                }

                // 4. 检查并截断超过1000条的结果
                bool isTruncated = false;
                // Exactly 1000 results are kept whole; for example 2500 results keep the first
                // 1000 in query order, log 2500 as the total and set isTruncated so the reply adds
                // a hint message.
                if (securities.Count > 1000)
                {
                    int totalCount = securities.Count;
                    securities = securities.Take(1000).ToList();
                    isTruncated = true;
                    LoggerAi.Info($"[smartStockSelection] 查询结果过多({totalCount}只)，已截断至前{1000}只 [toolId: {toolId}]");
                }

                // 5. 构建返回结果
                var result = await BuildStockResultAsync(securities, toolId);
                
                // 6. 写入日志
                LoggerAi.Info($"[smartStockSelection] 查询成功，返回 {result.Count} 只股票 [toolId: {toolId}]");

                // total in the reply counts built entries, which can be below securities.Count
                // because null securities are skipped while building.
                return CreateSuccessResponse(toolId, result, isTruncated);
            }
            catch (Exception ex)
            {
                // 写入日志
                LoggerAi.Error($"smartStockSelection 执行异常 [toolId: {toolId}]: {ex.Message}\n{ex.StackTrace}");

                // The exception message is passed back to the caller, prefixed with "执行异常: ".
                return CreateErrorResponse(toolId, "执行异常: " + ex.Message);
            }
        }

        /// <summary>
        /// 解析查询条件
        /// </summary>
        /// <param name="input">输入参数对象</param>
        /// <returns>查询条件数组，解析失败返回 null</returns>
        private string[] ParseQueryConditions(JObject input)
        {
            // A null input gives a null token here, which the caller reports as missing
            // conditions.
            var conditionsToken = input?["conditions"];
            
            if (conditionsToken == null)
            {
                return null;
            }

            // conditions 应该是一个数组
            if (conditionsToken is JArray conditionsArray)
            {
                // Each element is stringified and trimmed; a nested array or object element would
                // become its JSON text, and blank entries are dropped without an error.
                return conditionsArray
                    .Select(t => t?.ToString()?.Trim())
                    .Where(s => !string.IsNullOrEmpty(s))
                    .ToArray();
            }

            // 如果是单个字符串，转换为数组
            var single = conditionsToken.ToString().Trim();
            // Any non-array token becomes one condition, e.g. the number 5 becomes the single
            // condition "5".
            return string.IsNullOrEmpty(single) ? new string[0] : new[] { single };
        }

        /// <summary>
        /// 构建股票结果结构化对象（使用结构化返回，不序列化为字符串，提高性能）
        /// </summary>
        /// <param name="securities">股票列表</param>
        /// <param name="toolId">工具ID</param>
        /// <returns>股票结果结构化对象列表（按输入顺序返回，空证券跳过，未取到名称的返回空名称）</returns>
        private async Task<JArray> BuildStockResultAsync(List<Security> securities, string toolId)
        {
            // 结果数组：按输入证券列表的顺序构建
            JArray resultArray = new JArray();

            // 第一步：尝试从缓存快速获取股票名称
            var nameDict = new Dictionary<Security, string>();
            // First pass only reads the local cache, so stocks already known cost no network call.
            foreach (var security in securities)
            {
                if (security == null)
                {
                    continue;
                }

                var nameFromCache = StockNameCache.instance.GetStockNameByType(security, StockNameType.SecurityName);
                if (!string.IsNullOrEmpty(nameFromCache))
                {
                    // The dictionary is keyed by Security, so a stock listed twice shares one
                    // entry and both result rows get the same name.
                    nameDict[security] = nameFromCache;
                }
            }

            // 第二步：找出缓存未命中的股票，批量获取名称
            var missingSecurities = securities.Where(s => s != null && !nameDict.ContainsKey(s)).ToList();
            // The batch request is made only when at least one non-null stock missed the cache.
            if (missingSecurities.Any())
            {
                // A failed batch is logged and swallowed, so those stocks keep empty names instead
                // of failing the whole selection.
                try
                {
                    // 使用 DataCenter.RequestRealTimeV2WithCache 批量获取股票名称（带缓存，提高性能）
                    var dataCenter = NewProtocol.DataCenter;
                    var fields = new List<QuoteField> { QuoteFields.security_name };
                    // Only the security_name field is requested, and only for the missing stocks,
                    // in a single call.
                    var replyData = new RealtimeReplyDataWithCache(await dataCenter.RequestRealTimeV2WithCache(missingSecurities, fields));
                    
                    // 从返回结果中提取名称
                    foreach (var kvp in replyData.Data)
                    {
                        var security = kvp.Key;
                        var pairs = kvp.Value;
                        
                        var name = pairs[QuoteFields.security_name].ToString();
                        // "--" is treated like an empty name, so such stocks stay absent from the
                        // dictionary and end up with "".
                        if (!string.IsNullOrEmpty(name) && name != "--")
                        {
                            nameDict[security] = name;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LoggerAi.Error($"[smartStockSelection] 获取股票名称失败 [toolId: {toolId}]: {ex.Message}");
                }
            }

            // 第三步：按原始顺序构建结果
            foreach (var security in securities)
            {
                // Null entries are skipped here as in the cache pass, so the output keeps the
                // input order minus nulls.
                if (security == null)
                {
                    continue;
                }

                // A miss leaves stockName null, which the name field below turns into an empty
                // string.
                nameDict.TryGetValue(security, out string stockName);

                // Market and code are written as strings, and a null becomes "" so every entry has
                // all three keys.
                resultArray.Add(new JObject
                {
                    ["market"] = security.Market?.ToString() ?? string.Empty,
                    ["code"] = security.Code?.ToString() ?? string.Empty,
                    ["name"] = !string.IsNullOrEmpty(stockName) ? stockName : string.Empty
                });
            }

            return resultArray;
        }

        /// <summary>
        /// 创建成功响应
        /// </summary>
        /// <param name="toolId">工具ID</param>
        /// <param name="data">股票数据</param>
        /// <param name="isTruncated">结果是否被截断</param>
        /// <returns>成功响应对象</returns>
        private JObject CreateSuccessResponse(string toolId, JArray data, bool isTruncated = false)
        {
            // total is taken from data.Count, so it always matches the array sent.
            var response = new JObject
            {
                ["tool_id"] = toolId,
                ["toolName"] = ToolName,
                ["success"] = true,
                ["total"] = data.Count,
                ["data"] = data
            };

            if (isTruncated)
            {
                // The message key is present only when the list was cut to 1000.
                response["message"] = "选股结果共超过1000条，当前返回前1000条。建议使用更精确的条件进行查询以获得更准确的结果。";
            }

            return response;
        }

        /// <summary>
        /// 创建错误响应
        /// </summary>
        /// <param name="toolId">工具ID</param>
        /// <param name="message">错误信息</param>
        /// <returns>错误响应对象</returns>
        private JObject CreateErrorResponse(string toolId, string message)
        {
            // Error replies include an empty data array but no total, unlike success replies.
            return new JObject
            {
                ["tool_id"] = toolId,
                ["toolName"] = ToolName,
                ["success"] = false,
                ["message"] = message,
                ["data"] = new JArray()
            };
        }
    }
}
