/*
 * Implements the listComponentActions agent tool, which describes every action a component
 * instance supports, each with a JSON parameter schema. The instance is found by instance id or by
 * component type name. ExecuteAsync reads both optional ids with ParseParameters, requires at
 * least one through ValidateParameters, and awaits ExecuteOnUIThreadWithTimeoutAsync. That method
 * queues the lookup on the WPF application dispatcher, resolves IMcpComponent through McpBridge,
 * picks an instance and converts each action schema into plain JSON. It races that work against a
 * 15-second delay, with a shared flag so only the first outcome counts, and every failure returns
 * success false with a message.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Weldalio.Context.Interface.MCP;
using Weldalio.Core.Protocols;
using Newtonsoft.Json.Linq;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    /// <summary>
    /// MCP 组件操作列表引擎 - 获取组件支持的 action 列表
    /// 支持按组件名或实例ID查询
    /// </summary>
    public class ListComponentActionsTool : AgentFunctionToolBase
    {
        /// <summary>
        /// 工具名称
        /// </summary>
        public override string ToolName => "listComponentActions";

        /// <summary>
        /// 执行获取组件操作列表（在UI线程执行以确保访问View）
        /// </summary>
        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            // ★ 阶段标记：入口
            LoggerAi.Step($"listComponentActions 入口 [toolId: {toolId}]");
            Logger.Debug($"[DEBUG] [ListComponentActionsTool] 入口方法调用 [toolId: {toolId}]");

            // Any exception thrown before or during the dispatcher call ends in the catch below as
            // an error object.
            try
            {
                // 解析参数（兼容两种格式：直接参数或 {parameters: {...}} 包装）
                var (componentName, instanceId) = ParseParameters(input);

                Logger.Debug($"[DEBUG] [ListComponentActionsTool] 参数解析 - componentName:{componentName}, instanceId:{instanceId} [toolId: {toolId}]");
                LoggerAi.Info($"[listComponentActions] [toolId: {toolId}] componentName={componentName}, instanceId={instanceId}");

                // 验证参数
                var validationResult = ValidateParameters(componentName, instanceId, toolId);
                // Checking here means a request naming neither id never reaches the UI thread.
                if (validationResult != null)
                {
                    return validationResult;
                }

                var result = await ExecuteOnUIThreadWithTimeoutAsync(componentName, instanceId, toolId);
                if (!result.Success)
                {
                    LoggerAi.Error($"获取组件操作列表失败 [toolId: {toolId}]: {result.ErrorMessage}");
                    return CreateErrorResponse(result.ErrorMessage);
                }

                LoggerAi.Info($"获取组件操作列表成功 [toolId: {toolId}]");
                // Data is built entirely in the UI-thread callback and already carries tool_id and
                // toolName.
                return result.Data;
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"listComponentActions 执行异常 [toolId: {toolId}]: {ex.Message}");
                Logger.Debug($"[DEBUG] [ListComponentActionsTool] 执行异常 - error:{ex.Message} [toolId: {toolId}]");
                return CreateErrorResponse($"获取组件操作列表失败: {ex.Message}");
            }
        }

        /// <summary>
        /// 解析参数（兼容两种格式：直接参数或 {parameters: {...}} 包装）
        /// </summary>
        private (string componentName, string instanceId) ParseParameters(JObject input)
        {
            // 定义默认值
            const string defaultComponentName = null;  // 可选参数，默认为 null
            const string defaultInstanceId = null;     // 可选参数，默认为 null

            // Both ids start as null and stay null when input is null, which ValidateParameters
            // then rejects.
            string componentName = defaultComponentName;
            string instanceId = defaultInstanceId;

            if (input == null)
                return (componentName, instanceId);

            // 尝试从 parameters 包装中获取
            JObject paramsObj = null;
            if (input.ContainsKey("parameters"))
            {
                // A parameters value that is not a JSON object makes the as-cast give null, and
                // the root object is read instead.
                paramsObj = input["parameters"] as JObject;
            }

            // 如果没有 parameters 包装，直接从根对象获取
            if (paramsObj == null)
            {
                paramsObj = input;
            }

            if (paramsObj != null)
            {
                // Values are trimmed but not lowercased. An absent key stays null, and a
                // whitespace-only value becomes an empty string.
                componentName = paramsObj["componentName"]?.ToString()?.Trim();
                instanceId = paramsObj["instanceId"]?.ToString()?.Trim();
            }

            return (componentName, instanceId);
        }

        /// <summary>
        /// 验证参数合法性
        /// </summary>
        private JObject ValidateParameters(string componentName, string instanceId, string toolId)
        {
            // Empty and null are treated alike, so two whitespace-only ids, trimmed to '', are
            // rejected just as missing ids are.
            if (string.IsNullOrEmpty(componentName) && string.IsNullOrEmpty(instanceId))
            {
                LoggerAi.Error($"componentName 和 instanceId 不能同时为空 [toolId: {toolId}]");
                return CreateErrorResponse("componentName 和 instanceId 不能同时为空，至少需要提供一个");
            }

            return null;
        }

        /// <summary>
        /// 在 UI 线程上执行获取组件操作列表（带超时保护）
        /// 设计：UI 线程异步执行，避免卡死 Dispatcher 队列
        /// </summary>
        private async Task<(bool Success, JObject Data, string ErrorMessage)> ExecuteOnUIThreadWithTimeoutAsync(
            string componentName, string instanceId, string toolId)
        {
            // 使用 TaskCompletionSource 实现异步
            var tcs = new TaskCompletionSource<(bool, JObject, string)>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The flag is 0 until the callback or the timeout claims the result, then 1; it is
            // read and written only through Interlocked.
            int isCompleted = 0;

            // 派发到 UI 线程（异步返回 Task，不阻塞）
            var dispatcher = Application.Current.Dispatcher;
            // BeginInvoke returns at once; the lookup runs later on the dispatcher's thread at
            // Normal priority.
            dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (!McpBridge.TryResolve<IMcpComponent>(out var mcpComponent))
                    {
                        LoggerAi.Error($"IMcpComponent 服务不可用 [toolId: {toolId}]");
                        SetResult((false, null, "组件服务不可用"));
                        return;
                    }

                    // instance can stay null past the two branches below only if both ids are
                    // empty, which validation has already excluded.
                    IMcpComponentInstance instance = null;
                    var finalComponentName = componentName;

                    // 按优先级查找组件实例：instanceId 优先
                    if (!string.IsNullOrEmpty(instanceId))
                    {
                        // instanceId takes priority, and componentName is then ignored entirely;
                        // the reported name comes from the instance. Example: instanceId 'a' with
                        // componentName 'b' describes instance 'a' under whatever ComponentName it
                        // has.
                        instance = mcpComponent.GetInstanceService(instanceId);
                        if (instance == null)
                        {
                            var error = $"未找到组件实例 '{instanceId}'（该组件可能暂未支持 action）";
                            LoggerAi.Error($"{error} [toolId: {toolId}]");
                            SetResult((false, null, error));
                            return;
                        }
                        // 从实例中获取组件名称
                        finalComponentName = instance.ComponentName;
                    }
                    else if (!string.IsNullOrEmpty(componentName))
                    {
                        // A null list and an empty one both end in the not-found error. With
                        // several instances of the type, the first one the service returns is
                        // described.
                        var instances = mcpComponent.GetInstancesByType(componentName);
                        instance = instances?.FirstOrDefault();
                        if (instance == null)
                        {
                            var error = $"未找到组件 '{componentName}'（该组件可能暂未支持 action）";
                            LoggerAi.Error($"{error} [toolId: {toolId}]");
                            SetResult((false, null, error));
                            return;
                        }
                    }

                    // 获取 actions 列表
                    var supportedActions = instance.GetSupportedActions();
                    // A null or empty action list still yields success with an empty actions
                    // array.
                    var actions = new JArray();

                    if (supportedActions != null && supportedActions.Count > 0)
                    {
                        foreach (var actionName in supportedActions)
                        {
                            // A null schema gives the action an empty description, an empty
                            // parameters object and an empty required array.
                            var schema = instance.GetActionSchema(actionName);

                            // 构建参数 schema
                            var paramsObj = new JObject();
                            var requiredList = new JArray();

                            if (schema?.Parameters != null)
                            {
                                foreach (var param in schema.Parameters)
                                {
                                    // A missing type falls back to 'string' and a missing
                                    // description to an empty string, so every parameter entry has
                                    // both keys.
                                    var paramSchema = new JObject
                                    {
                                        ["type"] = param.Value?.Type ?? "string",
                                        ["description"] = param.Value?.Description ?? ""
                                    };

                                    // enum is written only when it has at least one value, and
                                    // default only when it is non-null, so an absent key means the
                                    // schema did not specify it.
                                    if (param.Value?.Enum != null && param.Value.Enum.Count > 0)
                                    {
                                        paramSchema["enum"] = JArray.FromObject(param.Value.Enum);
                                    }

                                    if (param.Value?.Default != null)
                                    {
                                        paramSchema["default"] = JToken.FromObject(param.Value.Default);
                                    }

                                    paramsObj[param.Key] = paramSchema;
                                }
                            }

                            // Required names are copied as given and are not checked against the
                            // parameter names built above.
                            if (schema?.Required != null)
                            {
                                foreach (var required in schema.Required)
                                {
                                    requiredList.Add(required);
                                }
                            }

                            // Example: an action 'refresh' with no schema becomes
                            // {action:'refresh', description:'', parameters:{}, required:[]}.
                            actions.Add(new JObject
                            {
                                ["action"] = actionName,
                                ["description"] = schema?.Description ?? "",
                                ["parameters"] = paramsObj,
                                ["required"] = requiredList
                            });
                        }
                    }

                    // 构建返回结果
                    var result = new JObject
                    {
                        ["success"] = true,
                        ["componentName"] = finalComponentName,
                        ["instanceId"] = instance.ComponentId,
                        ["actions"] = actions
                    };

                    // instanceId in the response is always instance.ComponentId, even when the
                    // lookup was by type name. componentName is taken from the instance only when
                    // it was found by id; otherwise it echoes the requested name.
                    result["tool_id"] = toolId;
                    result["toolName"] = "listComponentActions";

                    SetResult((true, result, null));
                }
                catch (Exception ex)
                {
                    LoggerAi.Error($"ListComponentActions 执行异常 [toolId: {toolId}]: {ex.Message}");
                    SetResult((false, null, $"获取组件操作列表异常: {ex.Message}"));
                }

                // The first call wins: CompareExchange sets isCompleted once, so a result that
                // arrives after the timeout is dropped.
                void SetResult((bool Success, JObject Data, string ErrorMessage) result)
                {
                    if (Interlocked.CompareExchange(ref isCompleted, 1, 0) == 0)
                    {
                        tcs.TrySetResult(result);
                    }
                }
            }), DispatcherPriority.Normal);

            // 15秒超时保护
            var timeoutTask = Task.Delay(TimeSpan.FromSeconds(15));
            var completedTask = await Task.WhenAny(tcs.Task, timeoutTask);

            if (completedTask == timeoutTask)
            {
                // Marking completion here makes a late callback discard its result; the lookup
                // itself is not cancelled.
                Interlocked.Exchange(ref isCompleted, 1);
                LoggerAi.Error($"处理超时 (15秒) [toolId: {toolId}]");
                return (false, null, "处理超时 (15秒)");
            }

            // The task has already completed, so this simply unwraps its tuple.
            return await tcs.Task;
        }

        /// <summary>
        /// 创建错误响应 JObject
        /// </summary>
        private static JObject CreateErrorResponse(string message)
        {
            // This is the shared error shape: success false plus a message.
            return new JObject
            {
                ["success"] = false,
                ["message"] = message
            };
        }
    }
}
