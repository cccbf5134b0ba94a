/*
 * Reads, sets or clears the number mark, shown to callers as 1 to 9, on a single security.
 * ExecuteAsync checks action and code, then resolves the security in one of two ways: through
 * validated search when a market is given, or through SecurityService when it is not. It then
 * hands off to ExecuteGet, ExecuteSet or ExecuteDelete. Each of these fetches the mark manager
 * from WeldalioContextHelper and returns a JObject with tool_id, toolName and success, plus a data
 * object on success or a message on failure. Writes run on the WPF application dispatcher and are
 * followed by Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Sdk.Util;
using Weldalio.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Weldalio.Sdk.StockNameQuery;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    /// <summary>
    /// 数字标记管理工具
    /// </summary>
    public class ManageNumberMarkTool : AgentFunctionToolBase
    {
        /// <summary>
        /// This name is also echoed as toolName in every response, so changing it changes both the
        /// tool identity and all response payloads.
        /// </summary>
        public override string ToolName => "manageNumberMark";

        /// <summary>
        /// Failures are reported as success=false JObjects rather than thrown; the outer catch
        /// turns any unexpected exception into such a response carrying the exception message.
        /// </summary>
        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            LoggerAi.Step($"manageNumberMark 入口 [toolId: {toolId}]");
            try
            {
                // 解析参数
                string action = input["action"]?.ToString()?.Trim()?.ToLower();
                // Action is lowercased so "GET" and "Get" both reach the switch, while code is
                // only trimmed and keeps its case.
                string code = input["code"]?.ToString()?.Trim();

                // Both checks run before any lookup, and a missing action is reported first even
                // when code is also missing.
                if (string.IsNullOrEmpty(action))
                    return CreateErrorResponse(toolId, "参数不完整，缺少: action");
                if (string.IsNullOrEmpty(code))
                    return CreateErrorResponse(toolId, "参数不完整，缺少: code");

                // 推断市场
                string market = input["market"]?.ToString()?.Trim();
                string stockName = null;
                Security security;

                // When a market is supplied, code and market are validated together; on failure
                // the error also carries candidate matches so the caller can retry with one of
                // them.
                if (!string.IsNullOrEmpty(market))
                {
                    var validationResult = await StockValidationHelper.ValidateAndSearchAsync(code, market, 5);
                    if (!validationResult.IsValid)
                    {
                        LoggerAi.Error($"[manageNumberMark] [toolId: {toolId}] {validationResult.ErrorMessage}");
                        return CreateErrorResponse(toolId, validationResult.ErrorMessage, validationResult.Candidates);
                    }

                    // The market text returned by validation is parsed back into the core Market
                    // type, and the name comes from validation rather than from the name cache.
                    security = new Security(Weldalio.Core.Market.Parse(validationResult.Market), validationResult.Code);
                    stockName = validationResult.Name;
                }
                else
                {
                    // Without a market the security is resolved from the code alone, and
                    // exceptions here are logged as a market inference failure before being
                    // returned.
                    try
                    {
                        security = await Singleton<SecurityService>.GetInstance().GetSecurityAsync("-1", code);
                        // IsNullOrBad covers both a null result and an unusable security, so
                        // either one is reported as an invalid stock code.
                        if (Security.IsNullOrBad(security))
                        {
                            return CreateErrorResponse(toolId, $"无效的股票代码: {code}");
                        }

                        // The cached name is tried first, and the asynchronous lookup runs only
                        // when the cache gives null or empty; stockName may still end up null,
                        // which every response turns into "".
                        stockName = StockNameCache.instance.GetStockNameByType(security, StockNameType.SecurityName);
                        if (string.IsNullOrEmpty(stockName))
                        {
                            stockName = await CommonUtils.GetStockNameAsync(security);
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggerAi.Error($"[manageNumberMark] [toolId: {toolId}] 推断市场失败: {ex.Message}");
                        return CreateErrorResponse(toolId, $"执行异常: {ex.Message}");
                    }
                }

                // The action is only checked against get, set and delete in the switch below, so
                // an unknown action still costs a full security lookup before it is rejected.
                LoggerAi.Info($"[manageNumberMark] [toolId: {toolId}] action={action}, code={code}, market={market ?? "自动推断"}, name={stockName}");

                // 根据操作类型执行
                var result = action switch
                {
                    "get" => ExecuteGet(security, stockName, toolId),
                    "set" => ExecuteSet(security, stockName, input, toolId),
                    "delete" => ExecuteDelete(security, stockName, toolId),
                    _ => CreateErrorResponse(toolId, $"无效的 action: {action}，有效值: get, set, delete")
                };

                return result;
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"manageNumberMark 执行异常 [toolId: {toolId}]: {ex.Message}");
                return CreateErrorResponse(toolId, $"执行异常: {ex.Message}");
            }
        }

        #region 操作方法

        /// <summary>
        /// 获取数字标记
        /// </summary>
        private JObject ExecuteGet(Security security, string stockName, string toolId)
        {
            // MarkManager can be null when the mark service is unavailable, and each operation
            // checks this on its own.
            var markManager = WeldalioContextHelper.MarkManager;
            if (markManager == null)
            {
                return CreateErrorResponse(toolId, "标记服务不可用");
            }

            var mark = markManager.GetNumberMarkInfo(security);
            // An unmarked security is a successful get with value null and hasMark false, not an
            // error.
            if (mark == null)
            {
                return new JObject
                {
                    ["tool_id"] = toolId,
                    ["toolName"] = ToolName,
                    ["success"] = true,
                    ["data"] = new JObject
                    {
                        ["code"] = security.Code.ToString(),
                        ["market"] = security.Market.ToString(),
                        ["name"] = stockName ?? "",
                        ["value"] = null,
                        ["hasMark"] = false
                    }
                };
            }

            // mark.Value 是 0-8 的索引，需要转换为 1-9 的实际显示值
            int displayValue = mark.Value + 1;

            return new JObject
            {
                ["tool_id"] = toolId,
                ["toolName"] = ToolName,
                ["success"] = true,
                ["data"] = new JObject
                {
                    ["code"] = security.Code.ToString(),
                    ["market"] = security.Market.ToString(),
                    ["name"] = stockName ?? "",
                    ["value"] = displayValue,
                    ["hasMark"] = true
                }
            };
        }

        /// <summary>
        /// 设置数字标记
        /// </summary>
        private JObject ExecuteSet(Security security, string stockName, JObject input, string toolId)
        {
            // 获取 value 参数
            var valueToken = input["value"];
            // Only a missing key stops here; an explicit JSON null is a token whose text is empty,
            // so it fails the parse below with the range message instead.
            if (valueToken == null)
            {
                return CreateErrorResponse(toolId, "set 操作需要提供 value 参数 (1-9)");
            }

            int value;
            // The token is parsed from its text, so both 5 and "5" are accepted, while 0, 10 or
            // "abc" all return the same range error.
            if (!int.TryParse(valueToken.ToString(), out value) || value < 1 || value > 9)
            {
                return CreateErrorResponse(toolId, "value 必须为 1-9 之间的整数");
            }

            var markManager = WeldalioContextHelper.MarkManager;
            if (markManager == null)
            {
                return CreateErrorResponse(toolId, "标记服务不可用");
            }

            // 设置数字标记 - 每个数字的标记位置是固定的
            // 数字 1 → 索引 0 → ValidateNumberMarks[0]
            // 数字 2 → 索引 1 → ValidateNumberMarks[1]
            // 数字 3 → 索引 2 → ValidateNumberMarks[2]
            // 数字 4 → 索引 3 → ValidateNumberMarks[3]
            // 数字 5 → 索引 4 → ValidateNumberMarks[4]
            // 数字 6 → 索引 5 → ValidateNumberMarks[5]
            // 数字 7 → 索引 6 → ValidateNumberMarks[6]
            // 数字 8 → 索引 7 → ValidateNumberMarks[7]
            // 数字 9 → 索引 8 → ValidateNumberMarks[8]
            int index = value - 1; // value 是 1-9，转换为 0-8 的索引

            // After the range check the index is always 0 to 8, so this guards against a null list
            // or one with fewer than nine entries; for example, value 9 with an eight-entry list
            // gives index 8, which is not below 8, so it fails.
            if (markManager.ValidateNumberMarks == null || index < 0 || index >= markManager.ValidateNumberMarks.Count)
            {
                return CreateErrorResponse(toolId, "标记服务数据异常");
            }

            // The mark stored is this list entry itself, not a new object built from the value.
            var targetMark = markManager.ValidateNumberMarks[index];

            // Invoke blocks until the set and save have run on the UI thread, so the log line and
            // the response come after the write.
            System.Windows.Application.Current?.Dispatcher?.Invoke(() =>
            {
                // 设置该数字的标记
                markManager.SetNumberMark(security, targetMark);
                // Saving inside the same dispatched call keeps the change and its persistence back
                // to back on the UI thread.
                markManager.Save();
            });

            LoggerAi.Info($"设置数字标记成功 [toolId: {toolId}]: {security} = {value}");

            // The data echoes the requested 1 to 9 value, not the 0 to 8 index that was used.
            return new JObject
            {
                ["tool_id"] = toolId,
                ["toolName"] = ToolName,
                ["success"] = true,
                ["data"] = new JObject
                {
                    ["code"] = security.Code.ToString(),
                    ["market"] = security.Market.ToString(),
                    ["name"] = stockName ?? "",
                    ["value"] = value
                }
            };
        }

        /// <summary>
        /// 删除数字标记
        /// </summary>
        private JObject ExecuteDelete(Security security, string stockName, string toolId)
        {
            var markManager = WeldalioContextHelper.MarkManager;
            if (markManager == null)
            {
                return CreateErrorResponse(toolId, "标记服务不可用");
            }

            // 删除数字标记 - 通过设置 null 来删除
            System.Windows.Application.Current?.Dispatcher?.Invoke(() =>
            {
                // Passing null clears the mark, and no existing mark is required, so deleting an
                // unmarked security still reports success.
                markManager.SetNumberMark(security, null);
                markManager.Save();
            });

            LoggerAi.Info($"删除数字标记成功 [toolId: {toolId}]: {security}");

            // Delete's data carries only code, market and name, with no value or hasMark.
            return new JObject
            {
                ["tool_id"] = toolId,
                ["toolName"] = ToolName,
                ["success"] = true,
                ["data"] = new JObject
                {
                    ["code"] = security.Code.ToString(),
                    ["market"] = security.Market.ToString(),
                    ["name"] = stockName ?? ""
                }
            };
        }

        #endregion

        #region 错误响应

        /// <summary>
        /// The failure shape has success false and a message, and never includes a data object.
        /// </summary>
        private JObject CreateErrorResponse(string toolId, string message)
        {
            return new JObject
            {
                ["tool_id"] = toolId,
                ["toolName"] = ToolName,
                ["success"] = false,
                ["message"] = message
            };
        }

        /// <summary>
        /// Used only for market validation failures; candidates is always present as an array,
        /// empty when the list is null or has no entries.
        /// </summary>
        private JObject CreateErrorResponse(string toolId, string message, List<StockSearchResult> candidates)
        {
            return new JObject
            {
                ["tool_id"] = toolId,
                ["toolName"] = ToolName,
                ["success"] = false,
                ["message"] = message,
                ["candidates"] = candidates != null && candidates.Count > 0
                    ? new JArray(candidates.Select(c => new JObject
                    {
                        ["code"] = c.Code,
                        ["market"] = c.Market,
                        ["name"] = c.Name
                    }))
                    : new JArray()
            };
        }

        #endregion
    }
}
