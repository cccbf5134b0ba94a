/*
 * Handles one tool call that reads, sets or clears the color mark on a single security.
 * ExecuteAsync first checks action and code, then resolves the security. If market is given it
 * uses StockValidationHelper; otherwise it uses SecurityService plus a name lookup. It then passes
 * the resolved security and name to ExecuteGet, ExecuteSet or ExecuteDelete. Color names map to
 * the mark manager's ValidateColorMarks list by position. Writes run on the WPF dispatcher and are
 * followed by Save. Each response is a JObject carrying tool_id, toolName and success, and
 * exceptions inside ExecuteAsync become error responses.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Newtonsoft.Json.Linq;
using Weldalio.Core;
using Weldalio.Context;
using Weldalio.Util;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    public class ManageColorMarkTool : AgentFunctionToolBase
    {
        /// <summary>
        /// Position is the mapping: ColorNames[i] names ValidateColorMarks[i], so "blue" (index 3)
        /// means ValidateColorMarks[3]; reordering this array changes which mark every name
        /// selects.
        /// </summary>
        private static readonly string[] ColorNames = new[] { "red", "orange", "pink", "blue", "green", "purple" };

        /// <summary>
        /// Also copied into the toolName field of every success and error response.
        /// </summary>
        public override string ToolName => "manageColorMark";

        /// <summary>
        /// 从 ColorMark 对象反查名称 (red/orange/pink/blue/green/purple)
        /// </summary>
        private static string GetColorMarkName(ColorMark mark)
        {
            if (mark == null) return null;
            var markManager = WeldalioContextHelper.MarkManager;
            if (markManager?.ValidateColorMarks == null) return null;

            // Only the first six list entries can match, because the index must also fall inside
            // ColorNames; a mark found beyond them yields null.
            for (int i = 0; i < markManager.ValidateColorMarks.Count; i++)
            {
                var listMark = markManager.ValidateColorMarks[i];
                
                // 按 ColorResource 匹配
                if (i < ColorNames.Length) 
                {
                    // Matches by ColorResource equality rather than object identity, and returns
                    // the first hit, so two entries sharing a resource both resolve to the earlier
                    // name.
                    if (listMark.ColorResource == mark.ColorResource) 
                    {
                        return ColorNames[i];
                    }
                }
            }
            
            return null;
        }

        private static ColorMark GetColorMarkByName(string name, IMarkManager markManager)
        {
            if (string.IsNullOrEmpty(name) || markManager?.ValidateColorMarks == null) return null;

            // The name is lowercased before lookup, so "Blue" becomes "blue" and gives index 3;
            // that index is used only if ValidateColorMarks has at least four entries, otherwise
            // null is returned.
            int index = Array.IndexOf(ColorNames, name.ToLower());
            if (index >= 0 && index < markManager.ValidateColorMarks.Count)
            {
                return markManager.ValidateColorMarks[index];
            }
            return null;
        }

        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            LoggerAi.Step($"manageColorMark 入口 [toolId: {toolId}]");

            try
            {
                // Action is trimmed and lowercased so "GET" or " Set " still dispatch; code is
                // only trimmed and keeps its case.
                string action = input["action"]?.ToString()?.Trim()?.ToLower();
                string code = input["code"]?.ToString()?.Trim();

                if (string.IsNullOrEmpty(action))
                {
                    return CreateErrorResponse(toolId, "参数不完整，缺少: action");
                }

                if (string.IsNullOrEmpty(code))
                {
                    return CreateErrorResponse(toolId, "参数不完整，缺少: code");
                }

                // 市场参数可选
                string market = input["market"]?.ToString()?.Trim();

                Security security;
                string stockName = null;

                // 如果传了市场参数，走验证逻辑
                if (!string.IsNullOrEmpty(market))
                {
                    // When validation fails, its candidate list is passed to the three-argument
                    // error overload so the caller can pick a matching security.
                    var validationResult = await StockValidationHelper.ValidateAndSearchAsync(code, market);
                    if (!validationResult.IsValid)
                    {
                        LoggerAi.Error($"[manageColorMark] [toolId: {toolId}] {validationResult.ErrorMessage}");
                        return CreateErrorResponse(toolId, validationResult.ErrorMessage, validationResult.Candidates);
                    }
                    // The security is built from the validated market and code rather than the raw
                    // input, so the validator's normalized values are what the mark is stored
                    // under.
                    security = new Security(Weldalio.Core.Market.Parse(validationResult.Market), validationResult.Code);
                    stockName = validationResult.Name;
                }
                else
                {
                    // 没传市场参数，使用 SecurityService 自动推断
                    try
                    {
                        // The fixed string "-1" is passed where the market would go, and the code
                        // alone drives the lookup.
                        security = await Singleton<Weldalio.Sdk.Util.SecurityService>.GetInstance().GetSecurityAsync("-1", code);
                        if (Security.IsNullOrBad(security))
                        {
                            return CreateErrorResponse(toolId, $"无效的股票代码: {code}");
                        }
                        // Tries the cached security name first and falls back to the async query
                        // only when the cache returns null or empty.
                        stockName = Weldalio.Sdk.StockNameQuery.StockNameCache.instance.GetStockNameByType(security, StockNameType.SecurityName);
                        if (string.IsNullOrEmpty(stockName))
                        {
                            stockName = await CommonUtils.GetStockNameAsync(security);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Lookup failures are logged with a market-inference tag here, but return
                        // the same "执行异常" message shape as the outer catch.
                        LoggerAi.Error($"[manageColorMark] [toolId: {toolId}] 推断市场失败: {ex.Message}");
                        return CreateErrorResponse(toolId, $"执行异常: {ex.Message}");
                    }
                }

                // "自动推断" is logged in place of the market when none was supplied.
                LoggerAi.Info($"[manageColorMark] [toolId: {toolId}] action={action}, code={code}, market={market ?? "自动推断"}, name={stockName}");

                JObject response;

                // The security is resolved before action is checked, so an unknown action still
                // performs the lookup before returning its error.
                switch (action)
                {
                    case "get":
                        response = ExecuteGet(security, stockName, toolId);
                        break;

                    case "set":
                        response = ExecuteSet(security, stockName, input, toolId);
                        break;

                    case "delete":
                        response = ExecuteDelete(security, stockName, toolId);
                        break;

                    default:
                        response = CreateErrorResponse(toolId, $"无效的 action: {action}，有效值: get, set, delete");
                        break;
                }

                return response;
            }
            catch (Exception ex)
            {
                // Catches anything thrown by validation, dispatch or the Execute methods, so
                // callers always receive a JObject instead of an exception.
                LoggerAi.Error($"manageColorMark 执行异常 [toolId: {toolId}]: {ex.Message}");
                return CreateErrorResponse(toolId, $"执行异常: {ex.Message}");
            }
        }

        private JObject ExecuteGet(Security security, string stockName, string toolId)
        {
            var markManager = WeldalioContextHelper.MarkManager;
            if (markManager == null)
            {
                return CreateErrorResponse(toolId, "标记服务不可用");
            }

            // A null result means the security has no mark; this is reported as success with
            // hasMark false and a null value, not as an error.
            var colorMark = markManager.GetColorMarkInfo(security);
            
            if (colorMark == null)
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

            // A mark that exists but cannot be matched to one of the six names is reported as
            // "unknown" while hasMark stays true.
            string colorName = GetColorMarkName(colorMark);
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
                     ["value"] = colorName ?? "unknown",
                     ["hasMark"] = true
                }
            };
        }

        private JObject ExecuteSet(Security security, string stockName, JObject input, string toolId)
        {
            // The value is trimmed but keeps its case; it is echoed back as given, so "Blue"
            // returns "Blue" even though "blue" was applied.
            string colorStr = input["value"]?.ToString()?.Trim();
            if (string.IsNullOrEmpty(colorStr))
            {
                return CreateErrorResponse(toolId, "set 操作需要提供 value 参数 (red/orange/pink/blue/green/purple)");
            }

            var markManager = WeldalioContextHelper.MarkManager;
            if (markManager == null)
            {
                return CreateErrorResponse(toolId, "标记服务不可用");
            }

            // 根据颜色名称匹配 ColorMark 对象
            var targetMark = GetColorMarkByName(colorStr, markManager);
            if (targetMark == null)
            {
                return CreateErrorResponse(toolId, $"无效的 value: {colorStr}，有效值: red, orange, pink, blue, green, purple");
            }

            // Invoke is synchronous, so the set and the save both finish on the UI thread before
            // the success log and response; Save runs after SetColorMark so the change is
            // persisted.
            Application.Current?.Dispatcher?.Invoke(() =>
            {
                markManager.SetColorMark(security, targetMark);
                markManager.Save();
            });

            LoggerAi.Info($"设置颜色标记成功 [toolId: {toolId}]: {security} = {colorStr}");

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
                    ["value"] = colorStr
                }
            };
        }

        private JObject ExecuteDelete(Security security, string stockName, string toolId)
        {
            var markManager = WeldalioContextHelper.MarkManager;
            if (markManager == null)
            {
                return CreateErrorResponse(toolId, "标记服务不可用");
            }

            // Uses the same dispatcher pattern as set, with null as the mark.
            Application.Current?.Dispatcher?.Invoke(() =>
            {
                markManager.SetColorMark(security, null); // 传 null 即为删除
                markManager.Save();
            });

            LoggerAi.Info($"删除颜色标记成功 [toolId: {toolId}]: {security}");

            // The delete response has no value or hasMark field, only the security's code, market
            // and name.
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

        /// <summary>
        /// Basic failure shape used for every error that has no candidate list.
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

        private JObject CreateErrorResponse(string toolId, string message, List<StockSearchResult> candidates)
        {
            // Candidates is always present as an array and is empty when the list is null or
            // empty; each entry copies only code, market and name.
            return new JObject
            {
                ["tool_id"] = toolId,
                ["toolName"] = ToolName,
                ["success"] = false,
                ["message"] = message,
                ["candidates"] = candidates != null && candidates.Count > 0 ? new JArray(
                    candidates.Select(c => new JObject
                    {
                        ["code"] = c.Code,
                        ["market"] = c.Market,
                        ["name"] = c.Name
                    })
                ) : new JArray()
            };
        }
    }
}
