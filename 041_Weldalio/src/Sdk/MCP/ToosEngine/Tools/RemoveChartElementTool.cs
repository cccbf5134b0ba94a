/*
 * Removes a drawing or an indicator-like element (indicator, strategy, pattern, pinescript,
 * otherindicator) from a chart in response to an agent tool call. ExecuteAsync reads elementType,
 * elementId, elementName and operationType from the JSON input and checks them with
 * ValidateParameters. It then queues the removal on the WPF dispatcher through
 * ExecuteOnUIThreadWithTimeoutAsync, which waits at most 10 seconds. On the dispatcher, drawings
 * go to RemoveDrawingElement; the other types first pass through ResolveIndicatorName, which maps
 * names to script identifiers, and then go to RemoveIndicatorElement. Results and the failures
 * caught inside the try block come back as a JObject with success and message fields.
 */
using System;
using System.Linq;

using System.Threading.Tasks;
using System.Windows;

using Weldalio.Util;
using Weldalio.Context;
using Weldalio.ContextImpl;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Common;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools {
    /// <summary>
    /// 删除图表元素工具
    /// 支持删除图表上的画线和指标元素
    /// </summary>
    public class RemoveChartElementTool : AgentFunctionToolBase {
       
        public override string ToolName => "removeChartElement";

        /// <summary>
        /// 删除图表元素
        /// </summary>
        /// <param name="input">包含 elementType、elementId/elementName 等参数的 JSON</param>
        /// <param name="toolId">工具调用ID</param>
        /// <returns>操作结果</returns>
        public override async Task<Newtonsoft.Json.Linq.JObject> ExecuteAsync(
            Newtonsoft.Json.Linq.JObject input,
            string toolId)
        {
            LoggerAi.Step($"removeChartElement 入口 [toolId: {toolId}]");
            Logger.Debug($"[DEBUG] [RemoveChartElementTool] 入口方法调用 [toolId: {toolId}]", true);

            try
            {
                // Each field is trimmed, so a whitespace-only value becomes empty and counts as
                // missing in validation, and an absent field gives null.
                var elementType = input["elementType"]?.ToString()?.Trim();
                var uuid = input["elementId"]?.ToString()?.Trim();
                var name = input["elementName"]?.ToString()?.Trim();
                // operationType matters only for indicator-like types: "uninstall" in any case
                // selects removal by script ID, and any other value, including none, closes the
                // indicator by script name.
                var operationType = input["operationType"]?.ToString()?.Trim();

                Logger.Debug($"[DEBUG] [RemoveChartElementTool] 参数解析 - elementType:{elementType}, name:{name}, uuid:{uuid} [toolId: {toolId}]", true);
                LoggerAi.Info($"[removeChartElement] [toolId: {toolId}] 删除元素，类型: {elementType}, 名称: {name}, uuid: {uuid}");

                // A null result means the input passed; otherwise the error response is returned
                // as it is.
                var validationResult = ValidateParameters(elementType, uuid, name, toolId);
                if (validationResult != null)
                {
                    return validationResult;
                }

                // Item1 is the success flag and Item2 the message, which becomes the response
                // message on both success and failure.
                var result = await ExecuteOnUIThreadWithTimeoutAsync(elementType, uuid, name, toolId, operationType);

                if (!result.Item1)
                {
                    LoggerAi.Error($"删除元素失败 [toolId: {toolId}]: {result.Item2}");
                    return CreateErrorResponse(result.Item2);
                }

                LoggerAi.Info($"删除元素成功 [toolId: {toolId}]: 类型={elementType}, 名称={name}");
                Logger.Debug($"[DEBUG] [RemoveChartElementTool] 删除成功 - elementType:{elementType}, name:{name} [toolId: {toolId}]", true);

                return new Newtonsoft.Json.Linq.JObject
                {
                    ["success"] = true,
                    ["message"] = result.Item2
                };
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"removeChartElement 执行异常 [toolId: {toolId}]: {ex.Message}");
                Logger.Debug($"[DEBUG] [RemoveChartElementTool] 执行异常 - error:{ex.Message} [toolId: {toolId}]", true);
                return CreateErrorResponse($"删除失败: {ex.Message}");
            }
        }

        /// <summary>
        /// This list both gates accepted types and is printed in the error text, so it has to stay
        /// in step with the ElementTypes constants.
        /// </summary>
        private static readonly string[] ValidElementTypes = new[]
        {
            "drawing",
            "indicator",
            "strategy",
            "pattern",
            "pinescript",
            "otherindicator"
        };

        /// <summary>
        /// The constants are compared with plain == against a lower-cased type, so they must stay
        /// lowercase.
        /// </summary>
        private static class ElementTypes
        {
            public const string Drawing = "drawing";
            public const string Indicator = "indicator";
            public const string Strategy = "strategy";
            public const string Pattern = "pattern";
            public const string PineScript = "pinescript";
            public const string OtherIndicator = "otherindicator";
        }

        /// <summary>
        /// 验证参数有效性
        /// </summary>
        private Newtonsoft.Json.Linq.JObject ValidateParameters(string elementType, string uuid, string name, string toolId)
        {
            if (string.IsNullOrEmpty(elementType))
            {
                LoggerAi.Error($"参数不完整，缺少: elementType [toolId: {toolId}]");
                return CreateErrorResponse("参数不完整，缺少: elementType");
            }

            // 校验 elementType 是否为有效值
            var normalizedType = elementType.ToLowerInvariant();
            // Because the type is lower-cased first, an input such as "PineScript" becomes
            // "pinescript", passes this check and then selects the indicator branch below.
            if (!ValidElementTypes.Any(t => string.Equals(t, normalizedType, StringComparison.OrdinalIgnoreCase)))
            {
                LoggerAi.Error($"无效的 elementType 值: {elementType} [toolId: {toolId}]");
                return CreateErrorResponse($"无效的 elementType 值: {elementType}，有效值: {string.Join(", ", ValidElementTypes)}");
            }

            if (normalizedType == ElementTypes.Drawing)
            {
                // For drawings either identifier is enough, and when both are given both are
                // passed on to RemoveDrawLine.
                if (string.IsNullOrEmpty(uuid) && string.IsNullOrEmpty(name))
                {
                    LoggerAi.Error($"删除画线时，uuid 或 name 至少需要提供一个 [toolId: {toolId}]");
                    return CreateErrorResponse("删除画线时，uuid 或 name 至少需要提供一个");
                }
            }
            else if (IsIndicatorType(normalizedType))
            {
                if (string.IsNullOrEmpty(name) && string.IsNullOrEmpty(uuid))
                {
                    LoggerAi.Error($"删除指标时，name 或 uuid 至少需要提供一个 [toolId: {toolId}]");
                    return CreateErrorResponse("删除指标时，name 或 uuid 至少需要提供一个");
                }
            }

            // Every valid type lands in one of the two branches above, so null is reached only
            // with a known type and at least one non-empty identifier.
            return null;
        }

        /// <summary>
        /// 判断是否为指标类型（包含指标/策略/形态/PineScript/其他指标）
        /// </summary>
        private bool IsIndicatorType(string elementType)
        {
            // Drawing is the only valid type not accepted here.
            return elementType == ElementTypes.Indicator
                || elementType == ElementTypes.Strategy
                || elementType == ElementTypes.Pattern
                || elementType == ElementTypes.PineScript
                || elementType == ElementTypes.OtherIndicator;
        }

        /// <summary>
        /// 在UI线程执行删除操作（10秒超时）
        /// </summary>
        private async Task<(bool, string)> ExecuteOnUIThreadWithTimeoutAsync(
            string elementType, string uuid, string name, string toolId, string operationType)
        {
            // RunContinuationsAsynchronously stops the awaiting code from running inline on the
            // dispatcher thread when TrySetResult is called from the UI callback.
            var tcs = new TaskCompletionSource<(bool, string)>(TaskCreationOptions.RunContinuationsAsynchronously);
            // A 0/1 flag shared by the dispatcher callback and the timeout path, so only the first
            // of them decides the outcome.
            int isCompleted = 0;

            void SafeComplete((bool, string) result)
            {
                // Only the caller that swaps 0 to 1 sets the result, so a late dispatcher result
                // after a timeout is dropped.
                if (System.Threading.Interlocked.CompareExchange(ref isCompleted, 1, 0) == 0)
                {
                    tcs.TrySetResult(result);
                }
            }

            // BeginInvoke only queues the work and returns at once, so the chart services are
            // called on the UI thread while this method waits on the task below.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // The original elementType is passed in, not the lower-cased copy made during
                    // validation, so the type is lower-cased again here.
                    var resolvedElementType = elementType.ToLowerInvariant();

                    if (resolvedElementType == ElementTypes.Drawing)
                    {
                        var result = RemoveDrawingElement(uuid, name, toolId);
                        SafeComplete(result);
                    }
                    else if (IsIndicatorType(resolvedElementType))
                    {
                        // For example, "Uninstall" or "UNINSTALL" both give isRemove true.
                        var isRemove = operationType?.ToLower() == "uninstall";
                        var identifier = ResolveIndicatorName(resolvedElementType, uuid, name, isRemove);
                        
                        var result = RemoveIndicatorElement(identifier, toolId, isRemove);
                        SafeComplete(result);
                    }
                    else
                    {
                        SafeComplete((false, $"不支持的元素类型: {elementType}"));
                    }
                }
                catch (Exception ex)
                {
                    LoggerAi.Error($"UI 线程删除失败 [toolId: {toolId}]: {ex.Message}");
                    SafeComplete((false, $"删除操作异常: {ex.Message}"));
                }
            }), System.Windows.Threading.DispatcherPriority.Normal);

            // The wait races the UI result against a 10-second delay, and whichever finishes first
            // wins.
            var completedTask = await Task.WhenAny(tcs.Task, Task.Delay(TimeSpan.FromSeconds(10)));
            if (completedTask != tcs.Task)
            {
                // Marking completion makes any later SafeComplete a no-op; the queued UI work is
                // not cancelled and may still run, but its result is discarded.
                System.Threading.Interlocked.Exchange(ref isCompleted, 1);
                LoggerAi.Error($"处理超时 (10秒) [toolId: {toolId}]");
                return (false, "处理超时 (10秒)");
            }

            // The task has already completed at this point, so this await returns its result at
            // once.
            return await tcs.Task;
        }

        /// <summary>
        /// 指标/策略/形态/PineScript 删除时，若入参是脚本名称或显示名，则解析为脚本ID。
        /// uuid 优先；name 其次。解析成功则返回对应 ID；失败则返回原 name。
        /// </summary>
        private static string ResolveIndicatorName(string elementType, string uuid, string name, bool isRemove)
        {
            // Indicator and otherindicator are passed through as the raw name, or the uuid when no
            // name is given. Only strategy, pattern and pinescript are looked up in the script manager.
            if (!IsScriptIndicatorType(elementType))
            {
                // For these types a non-empty name wins over the uuid, and neither is checked
                // against the script manager.
                return string.IsNullOrEmpty(name) ? uuid : name;
            }

            var pineScriptManager = Singleton<PineScriptManagerImpl>.GetInstance();

            // 优先按 uuid 精确匹配
            if (!string.IsNullOrEmpty(uuid))
            {
                // A uuid that matches no script falls through to the name lookups rather than
                // failing.
                var byId = pineScriptManager.GetScriptByID(uuid);
                if (byId != null)
                {
                    return GetScriptIdentifier(byId, isRemove);
                }
            }

            if (string.IsNullOrEmpty(name))
            {
                // A uuid was given but did not match and no name exists, so the empty name, not
                // the uuid, is what gets passed on.
                return name;
            }

            // 再按脚本名（file name）精确匹配
            var matchedByName = pineScriptManager.GetScriptByName(name);
            if (matchedByName != null)
            {
                return GetScriptIdentifier(matchedByName, isRemove);
            }

            // 最后按 ProcessIndexNameForDisplay(script.Name) 反向匹配（空格转下划线对比）
            var matchedByDisplayName = pineScriptManager.GetAllScripts()
                .FirstOrDefault(script => string.Equals(
                    FormatScriptNameForDisplay(script.Name), name, StringComparison.OrdinalIgnoreCase));

            // Display-name matching runs ProcessIndexNameForDisplay on each script name, replaces
            // spaces with underscores, and compares the result to the input ignoring case. For
            // example, if the display form is "Trend Line", it becomes "Trend_Line", so the input
            // "trend_line" matches. The first match in GetAllScripts order is taken.
            if (matchedByDisplayName == null)
            {
                // An unmatched name is passed through unchanged, and the indicator service then
                // decides whether it exists.
                return name;
            }

            return GetScriptIdentifier(matchedByDisplayName, isRemove);
        }

        /// <summary>
        /// 根据操作类型返回脚本标识：卸载用ID，关闭用FileName
        /// </summary>
        private static string GetScriptIdentifier(IPineScript script, bool isRemove)
        {
            // Uninstalling goes by script ID and closing by script Name, so the same script yields
            // different identifiers depending on operationType.
            return isRemove ? script.ID : script.Name;
        }

        private static bool IsScriptIndicatorType(string elementType)
        {
            return elementType == ElementTypes.Strategy
                || elementType == ElementTypes.Pattern
                || elementType == ElementTypes.PineScript;
        }

        private static string FormatScriptNameForDisplay(string name)
        {
            // When the display text is null the result is null, which never equals the non-empty
            // name it is compared with.
            return Weldalio.Sdk.Common.DisplayUtils.ProcessIndexNameForDisplay(name)?.Replace(" ", "_");
        }

        /// <summary>
        /// 调用 IMcpDrawLine 删除画线元素
        /// </summary>
        private (bool, string) RemoveDrawingElement(string uuid, string name, string toolId)
        {
            // An unresolved service gives a failure result instead of an exception.
            if (!McpBridge.TryResolve(out IMcpDrawLine drawLine))
            {
                LoggerAi.Error($"IMcpDrawLine 服务不可用 [toolId: {toolId}]");
                return (false, "画线服务不可用");
            }

            try
            {
                // RemoveDrawLine takes the name first and the uuid second, the reverse of this
                // method's parameter order.
                var success = drawLine.RemoveDrawLine(name, uuid);
                if (success)
                {
                    return (true, "画线删除成功");
                }
                else
                {
                    // A false return from the service is reported as element not found, with both
                    // identifiers echoed back.
                    return (false, $"找不到该画线元素（名称: {name}, uuid: {uuid}）");
                }
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"RemoveDrawLine 执行异常 [toolId: {toolId}]: {ex.Message}");
                return (false, $"删除画线异常: {ex.Message}");
            }
        }

        /// <summary>
        /// 调用 IMcpChartIndicator 删除指标/策略/形态
        /// </summary>
        private (bool, string) RemoveIndicatorElement(string name, string toolId, bool isRemove = true)
        {
            // As with drawings, a missing service becomes an ordinary failure result.
            if (!McpBridge.TryResolve(out IMcpChartIndicator chartIndicator))
            {
                LoggerAi.Error($"IMcpChartIndicator 服务不可用 [toolId: {toolId}]");
                return (false, "指标服务不可用");
            }

            try
            {
                // isRemove is forwarded, so the same call either uninstalls or closes depending on
                // the operationType resolved earlier.
                var success = chartIndicator.RemoveIndicator(name, isRemove);
                if (success)
                {
                    var actionDesc = isRemove ? "指标已卸载" : "指标已关闭";
                    return (true, actionDesc);
                }
                else
                {
                    return (false, $"找不到该指标（名称: {name}）");
                }
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"RemoveIndicator 执行异常 [toolId: {toolId}]: {ex.Message}");
                return (false, $"删除指标异常: {ex.Message}");
            }
        }

        /// <summary>
        /// 创建错误响应
        /// </summary>
        private static Newtonsoft.Json.Linq.JObject CreateErrorResponse(string message)
        {
            // Errors use the same two-field shape as the success response, so callers can always
            // read success and message.
            return new Newtonsoft.Json.Linq.JObject
            {
                ["success"] = false,
                ["message"] = message
            };
        }
    }
}
