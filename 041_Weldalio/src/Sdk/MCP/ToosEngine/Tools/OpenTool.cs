/*
 * Implements the agent tool "open", which turns a JSON request into opening a page, a component or
 * a function inside the running WPF application. ExecuteAsync normalizes the input, checks the
 * fields the chosen type requires, then hands off to one of three open routines. Each routine
 * resolves a service through McpBridge and does its work in a delegate that
 * ExecuteOnUIThreadWithTimeoutAsync runs on the WPF dispatcher under a 15-second limit. Outcomes,
 * validation failures and caught exceptions all come back as a JObject built by
 * CreateSuccessResponse or CreateErrorResponse.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Weldalio.Core.Protocols;
using Weldalio.Indicator;
using Weldalio.Sdk.Util;
using Newtonsoft.Json.Linq;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    public class OpenTool : AgentFunctionToolBase
    {
        public override string ToolName => "open";

        /// <summary>
        /// Returns a response object rather than throwing for anything raised inside the try block;
        /// the selected open routine's response is passed through unchanged.
        /// </summary>
        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            LoggerAi.Step("open 入口 [toolId: " + toolId + "]");
            Logger.Debug("[DEBUG] [OpenTool] 入口方法调用 [toolId: " + toolId + "]");
            try
            {
                // Missing keys give null through the null-conditional chain, and present values
                // are trimmed, so "  AAPL " becomes "AAPL".
                var pageParam = input["page"]?.ToString()?.Trim();
                var symbol = input["symbol"]?.ToString()?.Trim();
                var period = input["period"]?.ToString()?.Trim();

                Logger.Debug("[DEBUG] [OpenTool] 参数解析 - page:" + pageParam + ", symbol:" + symbol + ", period:" + period + " [toolId: " + toolId + "]");

                string type;
                string parentCategory;
                string name;

                // A non-empty "page" value is a shortcut that ignores any "type", "parentCategory"
                // and "name" in the input and forces type "page" with category "quote".
                if (!string.IsNullOrEmpty(pageParam))
                {
                    type = "page";
                    parentCategory = "quote";
                    name = pageParam;
                }
                else
                {
                    type = input["type"]?.ToString()?.Trim();
                    parentCategory = input["parentCategory"]?.ToString()?.Trim();
                    name = input["name"]?.ToString()?.Trim();
                }

                // Only a JSON object is accepted here; a string, array or missing "params" leaves
                // extraParams null, which each open routine passes on as is.
                var extraParams = input["params"] as JObject;

                Logger.Debug("[DEBUG] [OpenTool] 参数字段解析 - type:" + type + ", parentCategory:" + parentCategory + ", name:" + name + " [toolId: " + toolId + "]");

                LoggerAi.Info("[open] [toolId: " + toolId + "] type=" + type + ", parentCategory=" + parentCategory + ", name=" + name + ", symbol=" + symbol + ", period=" + period);

                var validation = ValidateParameters(type, parentCategory, name, symbol, toolId);
                // The validators signal success with an empty JObject, which has no "success" key,
                // so only an explicit false stops execution here.
                if (validation["success"] != null && validation["success"].Value<bool>() == false)
                {
                    return validation;
                }

                if (type == "page")
                {
                    Logger.Debug("[DEBUG] [OpenTool] 开始打开页面 [toolId: " + toolId + "]");
                    return await OpenPageAsync(parentCategory, name, symbol, period, extraParams, toolId);
                }
                else if (type == "component")
                {
                    Logger.Debug("[DEBUG] [OpenTool] 开始打开组件 [toolId: " + toolId + "]");
                    return await OpenComponentAsync(parentCategory, name, symbol, period, extraParams, toolId);
                }
                else if (type == "function")
                {
                    Logger.Debug("[DEBUG] [OpenTool] 开始打开功能 [toolId: " + toolId + "]");
                    return await OpenFunctionAsync(name, extraParams, toolId);
                }
                else
                {
                    LoggerAi.Error("未知的打开类型: " + type + " [toolId: " + toolId + "]");
                    return CreateErrorResponse(type, "未知的打开类型: " + type, "INVALID_TYPE", "type 参数值无效");
                }
            }
            catch (Exception ex)
            {
                LoggerAi.Error("open 执行异常 [toolId: " + toolId + "]: " + ex.Message);
                Logger.Debug("[DEBUG] [OpenTool] 执行异常 - error:" + ex.Message + " [toolId: " + toolId + "]");
                // Reads "type" from the raw input, not the local, because the failure may have
                // happened before the local was assigned.
                return CreateErrorResponse(input["type"]?.ToString(), "执行异常: " + ex.Message, "EXECUTION_ERROR", ex.Message);
            }
        }

        /// <summary>
        /// Checks in order: type present, type in the allowed set, then the fields that type
        /// requires; the first failure is returned as an error response.
        /// </summary>
        private JObject ValidateParameters(string type, string parentCategory, string name, string symbol, string toolId)
        {
            if (string.IsNullOrEmpty(type))
            {
                LoggerAi.Error("参数不完整，缺少: type [toolId: " + toolId + "]");
                return CreateErrorResponse(null, "参数不完整，缺少: type", "MISSING_PARAM", "type 是必填参数");
            }

            // The comparison is exact and case-sensitive, so "Page" or "PAGE" is rejected as
            // INVALID_TYPE.
            if (!new[] { "page", "component", "function" }.Contains(type))
            {
                LoggerAi.Error("无效的 type 值: " + type + " [toolId: " + toolId + "]");
                return CreateErrorResponse(type, "无效的 type 值: " + type + "，有效值: page, component, function", "INVALID_TYPE", "type 参数值不在允许的枚举范围内");
            }

            if (type == "page")
            {
                return ValidatePageParameters(parentCategory, symbol, toolId);
            }
            else if (type == "component")
            {
                return ValidateComponentParameters(name, toolId);
            }
            else if (type == "function")
            {
                return ValidateFunctionParameters(name, toolId);
            }

            return new JObject();
        }

        private JObject ValidatePageParameters(string parentCategory, string symbol, string toolId)
        {
            if (string.IsNullOrEmpty(parentCategory))
            {
                LoggerAi.Error("type=page 时，parentCategory 为必填 [toolId: " + toolId + "]");
                return CreateErrorResponse("page", "type=page 时，parentCategory 为必填", "MISSING_PARAM", "打开页面需要指定父级分类");
            }

            // A symbol is required only for this one category; the page shortcut in ExecuteAsync
            // always uses "quote", so it never triggers this check.
            if (parentCategory == "个股" && string.IsNullOrEmpty(symbol))
            {
                LoggerAi.Error("parentCategory=个股 时，symbol 为必填 [toolId: " + toolId + "]");
                return CreateErrorResponse("page", "parentCategory=个股 时，symbol 为必填", "MISSING_PARAM", "打开个股页面需要指定股票代码");
            }

            return new JObject();
        }

        private JObject ValidateComponentParameters(string name, string toolId)
        {
            if (string.IsNullOrEmpty(name))
            {
                LoggerAi.Error("type=component 时，name 为必填 [toolId: " + toolId + "]");
                return CreateErrorResponse("component", "type=component 时，name 为必填", "MISSING_PARAM", "打开组件需要指定组件名称");
            }

            return new JObject();
        }

        private JObject ValidateFunctionParameters(string name, string toolId)
        {
            if (string.IsNullOrEmpty(name))
            {
                LoggerAi.Error("type=function 时，name 为必填 [toolId: " + toolId + "]");
                return CreateErrorResponse("function", "type=function 时，name 为必填", "MISSING_PARAM", "打开功能需要指定功能名称");
            }

            return new JObject();
        }

        /// <summary>
        /// Delegates the actual opening to IMcpPage on the UI thread and converts its boolean
        /// outcome into a success or error response.
        /// </summary>
        private async Task<JObject> OpenPageAsync(string parentCategory, string name, string symbol, string period, JObject extraParams, string toolId)
        {
            LoggerAi.Info("[open] [toolId: " + toolId + "] 打开页面: parentCategory=" + parentCategory + ", name=" + (name ?? "(默认)") + ", symbol=" + (symbol ?? "(无)") + ", period=" + (period ?? "(默认)"));

            var result = await ExecuteOnUIThreadWithTimeoutAsync(async () =>
            {
                // The service is resolved inside the dispatched delegate, so an unavailable
                // service is reported as a normal failure tuple and not as a timeout.
                if (!McpBridge.TryResolve<IMcpPage>(out var pageService))
                {
                    return (false, (JObject)null, "IMcpPage 服务不可用", "SERVICE_UNAVAILABLE");
                }

                try
                {
                    var openResult = await pageService.OpenPageAsync(parentCategory, name, symbol, period, extraParams);

                    if (openResult)
                    {
                        // Null optional fields are echoed back as empty strings, so the "current"
                        // object always has all four keys.
                        var resultData = new JObject
                        {
                            ["parentCategory"] = parentCategory,
                            ["name"] = name ?? string.Empty,
                            ["symbol"] = symbol ?? string.Empty,
                            ["period"] = period ?? string.Empty
                        };

                        return (true, resultData, null as string, null as string);
                    }
                    else
                    {
                        return (false, (JObject)null, "页面打开失败: " + parentCategory + "/" + (name ?? "(默认)"), "PAGE_OPEN_FAILED");
                    }
                }
                catch (Exception ex)
                {
                    LoggerAi.Error("OpenPageAsync 内部异常 [toolId: " + toolId + "]: " + ex.Message);
                    return (false, (JObject)null, "页面打开异常: " + ex.Message, "PAGE_OPEN_ERROR");
                }
            }, toolId);

            if (!result.success)
            {
                // The helper copies the message into details, so on failure error.details repeats
                // the message text.
                return CreateErrorResponse("page", result.message, result.errorCode, result.details);
            }

            LoggerAi.Info("页面打开成功: " + parentCategory + "/" + (name ?? "(默认)") + " [toolId: " + toolId + "]");
            Logger.Debug("[DEBUG] [OpenTool] 页面打开成功 [toolId: " + toolId + "]");
            return CreateSuccessResponse("page", result.data, "页面已成功打开");
        }

        private async Task<JObject> OpenComponentAsync(string parentCategory, string name, string symbol, string period, JObject extraParams, string toolId)
        {
            LoggerAi.Info("[open] [toolId: " + toolId + "] 打开组件: parentCategory=" + parentCategory + ", name=" + name);

            // The delegate does all its work synchronously and wraps each outcome with
            // Task.FromResult to fit the helper's asynchronous signature.
            var result = await ExecuteOnUIThreadWithTimeoutAsync(() =>
            {
                if (!McpBridge.TryResolve<IMcpComponent>(out var componentService))
                {
                    return Task.FromResult((false, (JObject)null, "IMcpComponent 服务不可用", "SERVICE_UNAVAILABLE"));
                }

                try
                {
                    // Looks up the plugin by name first; no match ends the call with
                    // COMPONENT_NOT_FOUND before OpenComponent is called.
                    var pluginId = FindPluginIdByName(componentService, name);
                    if (string.IsNullOrEmpty(pluginId))
                    {
                        return Task.FromResult((false, (JObject)null, "未找到组件: " + name, "COMPONENT_NOT_FOUND"));
                    }

                    // pluginId is passed by reference, so the value reported in the result is
                    // whatever the service leaves in it after opening.
                    var openResult = componentService.OpenComponent(name, ref pluginId, symbol, period, extraParams);

                    // Comparing with true treats a missing or null "success" key the same as
                    // false.
                    if (openResult["success"]?.Value<bool>() == true)
                    {
                        var resultData = new JObject
                        {
                            ["parentCategory"] = parentCategory,
                            ["name"] = name,
                            ["pluginId"] = pluginId,
                            ["symbol"] = symbol ?? string.Empty
                        };

                        return Task.FromResult((true, resultData, null as string, null as string));
                    }
                    else
                    {
                        // Uses the service's own message when it gives one, otherwise a generic
                        // failure text.
                        var errorMessage = openResult["message"]?.ToString() ?? "组件打开失败";
                        return Task.FromResult((false, (JObject)null, errorMessage, "COMPONENT_OPEN_FAILED"));
                    }
                }
                catch (Exception ex)
                {
                    LoggerAi.Error("OpenComponentAsync 内部异常 [toolId: " + toolId + "]: " + ex.Message);
                    return Task.FromResult((false, (JObject)null, "组件打开异常: " + ex.Message, "COMPONENT_OPEN_ERROR"));
                }
            }, toolId);

            if (!result.success)
            {
                return CreateErrorResponse("component", result.message, result.errorCode, result.details);
            }

            LoggerAi.Info("组件打开成功: " + parentCategory + "/" + name + " [toolId: " + toolId + "]");
            Logger.Debug("[DEBUG] [OpenTool] 组件打开成功 - name:" + name + " [toolId: " + toolId + "]");
            return CreateSuccessResponse("component", result.data, "组件已成功打开");
        }

        /// <summary>
        /// Matches by substring against library keys and returns the value of the first key, in
        /// enumeration order, that contains the name; for example, name "K线" matches a key "K线图".
        /// Returns an empty string when the library is null, empty or has no match.
        /// </summary>
        private static string FindPluginIdByName(IMcpComponent componentService, string name)
        {
            var library = componentService.GetLibraryComponentsList();
            if (library == null || library.Count == 0)
            {
                return string.Empty;
            }
            foreach (var kvp in library)
            {
                if (kvp.Key != null && kvp.Key.Contains(name))
                {
                    return kvp.Value;
                }
            }
            return string.Empty;
        }

        private async Task<JObject> OpenFunctionAsync(string name, JObject extraParams, string toolId)
        {
            LoggerAi.Info("[open] [toolId: " + toolId + "] 打开功能: name=" + name);

            var result = await ExecuteOnUIThreadWithTimeoutAsync(() =>
            {
                if (!McpBridge.TryResolve<IMcpComponent>(out var componentService))
                {
                    return Task.FromResult((false, (JObject)null, "IMcpComponent 服务不可用", "SERVICE_UNAVAILABLE"));
                }

                try
                {
                    // The functions list is read from the "FunctionsList" property; a missing key
                    // or a non-array value is handled like an empty list.
                    var functionsListResult = componentService.GetGlobalFunctionsList();
                    var functionsList = functionsListResult["FunctionsList"] as JArray;
                    if (functionsList == null || functionsList.Count == 0)
                    {
                        // An empty or absent list is reported as FUNCTION_NOT_IMPLEMENTED, which
                        // is a different code from a name that is not found.
                        return Task.FromResult((false, (JObject)null, "功能列表暂未实现", "FUNCTION_NOT_IMPLEMENTED"));
                    }

                    // FindFunctionByName returns an empty JObject as its not-found marker, so the
                    // Count check means no match.
                    var function = FindFunctionByName(functionsList, name);
                    if (function.Count == 0)
                    {
                        return Task.FromResult((false, (JObject)null, "未找到功能: " + name, "FUNCTION_NOT_FOUND"));
                    }

                    // A function entry without "functionId" falls through with an empty ID and can
                    // still be routed by name alone.
                    var functionId = function["functionId"]?.ToString() ?? string.Empty;
                    // ExecuteFunctionOpen runs synchronously here, still on the dispatcher thread,
                    // which OpenIndicatorMall needs for window access.
                    return Task.FromResult(ExecuteFunctionOpen(functionId, name, extraParams, toolId));
                }
                catch (Exception ex)
                {
                    LoggerAi.Error("OpenFunctionAsync 内部异常 [toolId: " + toolId + "]: " + ex.Message);
                    return Task.FromResult((false, (JObject)null, "功能打开异常: " + ex.Message, "FUNCTION_OPEN_ERROR"));
                }
            }, toolId);

            if (!result.success)
            {
                return CreateErrorResponse("function", result.message, result.errorCode, result.details);
            }

            LoggerAi.Info("功能打开成功: " + name + " [toolId: " + toolId + "]");
            Logger.Debug("[DEBUG] [OpenTool] 功能打开成功 - name:" + name + " [toolId: " + toolId + "]");
            return CreateSuccessResponse("function", result.data, "功能已成功打开");
        }

        /// <summary>
        /// Uses exact, case-sensitive string equality on each entry's "name" and returns the first
        /// match.
        /// </summary>
        private static JObject FindFunctionByName(JArray functionsList, string name)
        {
            foreach (var func in functionsList)
            {
                var funcName = func["name"]?.ToString();
                if (funcName == name)
                {
                    return func as JObject;
                }
            }
            return new JObject();
        }

        /// <summary>
        /// Routes to the indicator-mall opener or the default handler; an exception from either
        /// becomes a FUNCTION_OPEN_ERROR tuple.
        /// </summary>
        private (bool success, JObject data, string message, string errorCode) ExecuteFunctionOpen(string functionId, string name, JObject extraParams, string toolId)
        {
            try
            {
                if (IsIndicatorMallFunction(functionId, name))
                {
                    return OpenIndicatorMall(name, functionId, extraParams, toolId);
                }
                return OpenDefaultFunction(name, functionId, extraParams, toolId);
            }
            catch (Exception ex)
            {
                LoggerAi.Error("ExecuteFunctionOpen 异常 [toolId: " + toolId + "]: " + ex.Message);
                return (false, new JObject(), "功能打开异常: " + ex.Message, "FUNCTION_OPEN_ERROR");
            }
        }

        /// <summary>
        /// Any one of the four checks is enough, so an entry is routed here by its ID or by either
        /// of the two names.
        /// </summary>
        private bool IsIndicatorMallFunction(string functionId, string name)
        {
            return functionId == "3" || functionId == "indicator_mall" || name == "指标商城" || name == "指标管理";
        }

        /// <summary>
        /// Reads Application.Current.MainWindow and walks its visual tree, so it must run on the
        /// dispatcher thread, as it does when called from OpenFunctionAsync.
        /// </summary>
        private (bool success, JObject data, string message, string errorCode) OpenIndicatorMall(string name, string functionId, JObject extraParams, string toolId)
        {
            try
            {
                // The optional "type" inside params is forwarded to the editor; without it an
                // empty string is passed.
                var type = extraParams?["type"]?.ToString() ?? string.Empty;
                var mainWindow = System.Windows.Application.Current.MainWindow;
                if (mainWindow == null)
                {
                    return (false, new JObject(), "主窗口未找到", "MAIN_WINDOW_NOT_FOUND");
                }

                var chartGroups = VirtualTreeHelpers.FindVisualChildren<IChartGroupDataInterface>(mainWindow);
                if (chartGroups == null || !chartGroups.Any())
                {
                    return (false, new JObject(), "图表组件未找到", "CHART_GROUP_NOT_FOUND");
                }

                // When several chart groups exist, only the first one found in the visual tree
                // opens the editor.
                chartGroups.First().ShowFuncEditor(null, type, null);

                var resultData = new JObject
                {
                    ["name"] = name,
                    ["functionId"] = functionId,
                    ["type"] = type
                };

                LoggerAi.Info("指标商城打开成功 [toolId: " + toolId + "], type=" + type);
                return (true, resultData, null, null);
            }
            catch (Exception ex)
            {
                LoggerAi.Error("打开指标商城异常 [toolId: " + toolId + "]: " + ex.Message);
                return (false, new JObject(), "打开指标商城失败: " + ex.Message, "INDICATOR_MALL_ERROR");
            }
        }

        /// <summary>
        /// Reports success with "implemented" set to false, so the caller can tell that a function
        /// was found but nothing was opened.
        /// </summary>
        private (bool success, JObject data, string message, string errorCode) OpenDefaultFunction(string name, string functionId, JObject extraParams, string toolId)
        {
            LoggerAi.Info("功能 '" + name + "' (ID: " + functionId + ") 尚未实现具体打开逻辑 [toolId: " + toolId + "]");
            var resultData = new JObject
            {
                ["name"] = name,
                ["functionId"] = functionId,
                ["implemented"] = false
            };
            return (true, resultData, null, null);
        }

        /// <summary>
        /// Runs the action on the WPF dispatcher and waits at most 15 seconds, returning a
        /// five-field tuple whose details field is filled from the message.
        /// </summary>
        private async Task<(bool success, JObject data, string message, string errorCode, string details)> ExecuteOnUIThreadWithTimeoutAsync(
            Func<Task<(bool success, JObject data, string message, string errorCode)>> action,
            string toolId)
        {
            // RunContinuationsAsynchronously keeps the awaiting code below from resuming inline on
            // the dispatcher thread when the result is set there.
            var tcs = new TaskCompletionSource<(bool success, JObject data, string message, string errorCode, string details)>(
                TaskCreationOptions.RunContinuationsAsynchronously);

            // Shared flag between the timeout path and the dispatched action; whichever sets it
            // from 0 to 1 first decides the outcome.
            int isCompleted = 0;

            void TrySetResult((bool success, JObject data, string message, string errorCode, string details) value)
            {
                // CompareExchange lets only the first caller through, so a result that arrives
                // after a timeout is dropped instead of completing the task.
                if (System.Threading.Interlocked.CompareExchange(ref isCompleted, 1, 0) == 0)
                {
                    tcs.TrySetResult(value);
                }
            }

            // BeginInvoke queues the work and returns at once; the async lambda catches its own
            // exceptions, so a failure is reported through TrySetResult.
            Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
            {
                try
                {
                    var result = await action();
                    // A null data from the action is replaced with an empty object, and the
                    // message is copied into details.
                    TrySetResult((result.success, result.data ?? new JObject(), result.message, result.errorCode, result.message));
                }
                catch (Exception ex)
                {
                    LoggerAi.Error("UI 线程执行异常 [toolId: " + toolId + "]: " + ex.Message);
                    TrySetResult((false, (JObject)null, "执行异常: " + ex.Message, "UI_THREAD_ERROR", ex.Message));
                }
            }), System.Windows.Threading.DispatcherPriority.Normal);

            // The delay is not cancelled and the dispatched work is not stopped; on timeout the UI
            // action may still finish later with no effect on the result.
            var timeoutTask = Task.Delay(TimeSpan.FromSeconds(15));
            var completedTask = await Task.WhenAny(tcs.Task, timeoutTask);

            if (completedTask == timeoutTask)
            {
                // Marks the call as finished so any late result from the dispatched action is
                // ignored by TrySetResult.
                System.Threading.Interlocked.Exchange(ref isCompleted, 1);
                LoggerAi.Error("处理超时 (15秒) [toolId: " + toolId + "]");
                return (false, (JObject)null, "处理超时 (15秒)", "TIMEOUT", "操作在15秒内未完成");
            }
            else
            {
                // tcs.Task is already complete on this branch, so the await returns its result
                // without waiting.
                return await tcs.Task;
            }
        }

        /// <summary>
        /// A null current is replaced with an empty object, so "current" is always a JSON object.
        /// </summary>
        private static JObject CreateSuccessResponse(string type, JObject current, string message)
        {
            return new JObject()
            {
                ["success"] = true,
                ["type"] = type,
                ["current"] = current ?? new JObject(),
                ["message"] = message
            };
        }

        /// <summary>
        /// Prefixes the message and fills defaults; for example, CreateErrorResponse(null, "x",
        /// null, null) gives type "unknown", message "打开失败：x", code "UNKNOWN_ERROR" and details
        /// "x".
        /// </summary>
        private static JObject CreateErrorResponse(string type, string message, string errorCode, string details)
        {
            return new JObject()
            {
                ["success"] = false,
                ["type"] = type ?? "unknown",
                ["message"] = "打开失败：" + message,
                ["error"] = new JObject()
                {
                    ["code"] = errorCode ?? "UNKNOWN_ERROR",
                    ["details"] = details ?? message
                }
            };
        }
    }
}
