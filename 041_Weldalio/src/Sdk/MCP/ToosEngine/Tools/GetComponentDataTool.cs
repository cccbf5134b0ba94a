/*
 * Answers the getComponentData tool call by returning either a Pine script's metadata and source
 * code, or component data fetched from the component service on the WPF dispatcher thread.
 * ExecuteAsync parses and defaults the input, applies a strategy-module shortcut, and checks that
 * an id or name is present. When includeDataConfig is set, it first tries a direct script lookup
 * in the PineScriptManagerImpl singleton and returns at once on a hit. Otherwise it falls through
 * to ExecuteOnUIThreadWithTimeoutAsync, which races the async service call against a 20-second
 * delay. Every outcome becomes a JObject with a success flag and either data or message.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using System.Windows;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    /// <summary>
    /// 获取组件数据工具 - MCP 工具封装
    /// 支持查询复盘趋势图组件等，可灵活配置返回数据
    /// </summary>
    public class GetComponentDataTool : AgentFunctionToolBase
    {
        public override string ToolName => "getComponentData";

        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            LoggerAi.Step($"getComponentData 开始 [toolId: {toolId}]");
            Logger.Debug($"[DEBUG] [GetComponentDataTool] 入口方法调用 [toolId: {toolId}]", true);

            try
            {
                // A missing key gives null, and surrounding whitespace is removed, so a name made
                // only of spaces becomes empty and fails the check below.
                var componentId = input["componentId"]?.ToString()?.Trim();
                var componentName = input["name"]?.ToString()?.Trim();
                // Lowercased, so the "strategy" comparison below only succeeds against the
                // lowercase name; the script-name match ignores case.
                var module = input["module"]?.ToString()?.Trim()?.ToLower();
                // includeDataConfig defaults to false and includeCurrentData to true when the
                // value is absent or not recognised as a boolean.
                bool includeDataConfig = ParseBoolParameter(input["includeDataConfig"], false);
                bool includeCurrentData = ParseBoolParameter(input["includeCurrentData"], true);

                Logger.Debug($"[DEBUG] [GetComponentDataTool] 参数解析 - componentId:{componentId}, name:{componentName}, module:{module}, includeDataConfig:{includeDataConfig}, includeCurrentData:{includeCurrentData} [toolId: {toolId}]", true);

                LoggerAi.Info($"[getComponentData] [toolId: {toolId}] componentId={componentId}, name={componentName}, module={module}, includeDataConfig={includeDataConfig}, includeCurrentData={includeCurrentData}");

                // 当 module = strategy 且没有指定 componentId/componentName 时，自动设置为 K线分析图
                if (module == "strategy" && string.IsNullOrEmpty(componentId) && string.IsNullOrEmpty(componentName))
                {
                    componentName = "K线分析图";
                    LoggerAi.Info($"[getComponentData] [toolId: {toolId}] module=strategy，自动设置 componentName={componentName}");
                }

                // 参数验证
                var validationError = ValidateParameters(componentId, componentName, toolId);
                if (validationError != null)
                    return validationError;

                // 需要获取配置信息时，先尝试直接从 PineScriptManagerImpl 读取
                if (includeDataConfig)
                {
                    // The direct lookup uses the id when present and the module otherwise. A
                    // request carrying only a name never reaches the script manager here.
                    Weldalio.Context.IPineScript targetScript = null;

                    // 根据 componentId 查找脚本
                    if (!string.IsNullOrEmpty(componentId))
                    {
                        var scriptManager = Weldalio.Util.Singleton<Weldalio.ContextImpl.PineScriptManagerImpl>.GetInstance();
                        targetScript = scriptManager.GetScriptByID(componentId);
                    }
                    // 根据 module 查找脚本
                    else if (!string.IsNullOrEmpty(module))
                    {
                        var scriptManager = Weldalio.Util.Singleton<Weldalio.ContextImpl.PineScriptManagerImpl>.GetInstance();
                        // Takes the first script whose Name equals the module ignoring case;
                        // duplicates beyond the first are ignored.
                        targetScript = System.Linq.Enumerable.FirstOrDefault(scriptManager.GetAllScripts(),
                            script => string.Equals(script.Name, module, StringComparison.OrdinalIgnoreCase));
                    }

                    // A miss here is not an error: the request continues to the UI-thread path
                    // with includeDataConfig still true.
                    if (targetScript != null)
                    {
                        // Only script fields are returned on this path. includeCurrentData is
                        // ignored and the component service is not called.
                        var scriptInfo = new JObject
                        {
                            ["id"] = targetScript.ID,
                            ["name"] = targetScript.Name,
                            ["description"] = targetScript.Description,
                            ["type"] = targetScript.Type,
                            ["owner"] = targetScript.Owner,
                            ["title"] = targetScript.Title,
                            ["model"] = targetScript.Model,
                            ["scriptSourceCode"] = targetScript.ScriptSourceCode
                        };
                        return new JObject
                        {
                            ["success"] = true,
                            ["data"] = scriptInfo
                        };
                    }
                }

                // 在 UI 线程执行，添加超时机制
                var (success, data, error) = await ExecuteOnUIThreadWithTimeoutAsync(componentId, componentName, module, includeDataConfig, includeCurrentData, toolId);

                if (!success)
                {
                    LoggerAi.Error($"获取组件数据失败 [toolId: {toolId}]: {error}");
                    return CreateErrorResponse(error);
                }

                // A successful call that yields an empty array is reported as the component not
                // being found rather than as success.
                if (data == null || data.Count == 0)
                {
                    LoggerAi.Error($"未找到指定组件 [toolId: {toolId}]");
                    return CreateErrorResponse("未找到指定组件");
                }

                LoggerAi.Info($"获取组件数据成功 [toolId: {toolId}]，数据项数量: {data.Count}");
                Logger.Debug($"[DEBUG] [GetComponentDataTool] 获取成功 - 数据项数:{data.Count} [toolId: {toolId}]", true);

                return new JObject
                {
                    ["success"] = true,
                    ["data"] = data
                };
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"getComponentData 执行异常 [toolId: {toolId}]: {ex.Message}");
                Logger.Debug($"[DEBUG] [GetComponentDataTool] 执行异常 - error:{ex.Message} [toolId: {toolId}]", true);
                return CreateErrorResponse("获取组件数据失败: " + ex.Message);
            }
        }

        /// <summary>
        /// Accepts true/false and 1/0 in any letter case with surrounding whitespace, e.g. " TRUE "
        /// becomes true. Any other text, such as "yes", returns defaultValue.
        /// </summary>
        private static bool ParseBoolParameter(JToken token, bool defaultValue)
        {
            if (token == null) return defaultValue;

            var str = token.ToString()?.Trim()?.ToLower();
            if (str == "true" || str == "1") return true;
            if (str == "false" || str == "0") return false;

            return defaultValue;
        }

        /// <summary>
        /// Returns null when at least one identifier is non-empty. Callers treat a non-null result
        /// as the ready-made error response.
        /// </summary>
        private JObject ValidateParameters(string componentId, string componentName, string toolId)
        {
            if (string.IsNullOrEmpty(componentId) && string.IsNullOrEmpty(componentName))
            {
                LoggerAi.Error($"componentId 或 name 至少需要提供一个 [toolId: {toolId}]");
                return CreateErrorResponse("componentId 或 name 至少需要提供一个");
            }
            return null;
        }

        /// <summary>
        /// The queued callback and a 20-second delay both go through the isCompleted flag, and the
        /// first to set it decides the returned tuple. The delay starts after queuing, so
        /// dispatcher queue wait counts toward it.
        /// </summary>
        private async Task<(bool success, Newtonsoft.Json.Linq.JArray data, string error)> ExecuteOnUIThreadWithTimeoutAsync(
            string componentId, string componentName, string module, bool includeDataConfig, bool includeCurrentData, string toolId)
        {
            var tcs = new TaskCompletionSource<(bool, Newtonsoft.Json.Linq.JArray, string)>(TaskCreationOptions.RunContinuationsAsynchronously);
            int isCompleted = 0;

            // 只设置一次结果
            void SetResultOnce((bool, Newtonsoft.Json.Linq.JArray, string) result)
            {
                if (System.Threading.Interlocked.CompareExchange(ref isCompleted, 1, 0) == 0)
                {
                    tcs.TrySetResult(result);
                }
            }

            // 在主线程安全地执行 getComponentDataAsync
            Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
            {
                // The callback is an async lambda passed as Action, so it runs only until its
                // first await yields. Exceptions thrown after the await still land in this catch
                // because they surface inside the lambda.
                try
                {
                    // 通过依赖注入容器获取服务
                    if (!McpBridge.TryResolve<Weldalio.Sdk.IMcpComponent>(out var componentService))
                    {
                        LoggerAi.Error($"IMcpComponent 服务不可用 [toolId: {toolId}]");
                        SetResultOnce((false, null, "组件服务不可用"));
                        return;
                    }

                    var componentData = await componentService.GetComponentDataAsync(componentId, componentName, module, includeDataConfig, includeCurrentData);
                    
                    // A null array from the service is a failure here. This is separate from an
                    // empty array, which ExecuteAsync treats as not found.
                    if (componentData == null)
                    {
                        SetResultOnce((false, null, "获取组件数据返回空结果"));
                        return;
                    }

                    SetResultOnce((true, componentData, null));
                }
                catch (Exception ex)
                {
                    LoggerAi.Error($"GetComponentDataAsync 执行异常 [toolId: {toolId}]: {ex.Message}");
                    SetResultOnce((false, null, $"获取组件数据异常: {ex.Message}"));
                }
            }), System.Windows.Threading.DispatcherPriority.Normal);

            // 返回 20 秒延迟任务用于超时比较
            Task timeoutTask = Task.Delay(TimeSpan.FromSeconds(20));
            
            // 使用 WhenAny 比较，而不是 Wait，避免阻塞
            var completedTask = await Task.WhenAny(tcs.Task, timeoutTask);
            
            if (completedTask == timeoutTask)
            {
                // Setting the flag stops the still-pending service call from setting a result when
                // it finishes later, and its data is dropped.
                System.Threading.Interlocked.Exchange(ref isCompleted, 1);
                LoggerAi.Error($"操作超时 (20秒) [toolId: {toolId}]");
                return (false, null, "操作超时 (20秒)");
            }

            // Completes at once, since tcs won the race.
            return await tcs.Task;
        }

        private static JObject CreateErrorResponse(string message)
        {
            return new JObject
            {
                ["success"] = false,
                ["message"] = message
            };
        }
    }
}
