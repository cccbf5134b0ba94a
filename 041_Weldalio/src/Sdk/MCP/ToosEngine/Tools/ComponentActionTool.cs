/*
 * Runs a named action on one loaded component instance for an agent tool call. ExecuteAsync reads
 * instanceId, action and optional parameters, and rejects an empty id or action. It then hands the
 * work to ExecuteOnUIThreadWithTimeoutAsync, which queues the service lookup and the component
 * call on the WPF dispatcher and races them against a 15-second delay. The dispatcher callback and
 * the timeout share a completion flag, so only the first outcome is reported. On success the
 * component's own result object comes back with instance details added; every failure becomes a
 * {success:false, message} object.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Weldalio.Context.Interface.MCP;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.WebIntegration;
using Newtonsoft.Json.Linq;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    /// <summary>
    /// 组件操作工具
    /// 对指定 Agent 面板上的已加载组件实例执行操作
    /// 
    /// 参数格式：
    /// {
    ///   "instanceId": "string",       // 组件实例ID
    ///   "action": "string",           // 操作名称（如 send_message）
    ///   "parameters": { }             // 附加参数（可选）
    /// }
    /// </summary>
    public class ComponentActionTool : AgentFunctionToolBase
    {
        public override string ToolName => "componentAction";

        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            LoggerAi.Step($"componentAction 入口 [toolId: {toolId}]");
            Logger.Debug($"[DEBUG] [ComponentActionTool] 入口方法调用 [toolId: {toolId}]", addLineFile: true);

            try
            {
                // Parameters is never null here: a missing or non-object value comes back as an
                // empty JObject, so components always receive an object.
                var (instanceId, action, parameters) = ParseParameters(input);

                // A null input yields a null instanceId, so that case stops at this check.
                if (string.IsNullOrEmpty(instanceId))
                {
                    LoggerAi.Error($"instanceId 不能为空 [toolId: {toolId}]");
                    return CreateErrorResponse("instanceId 不能为空");
                }

                if (string.IsNullOrEmpty(action))
                {
                    LoggerAi.Error($"action 不能为空 [toolId: {toolId}]");
                    return CreateErrorResponse("action 不能为空");
                }

                Logger.Debug($"[DEBUG] [ComponentActionTool] 参数解析 - instanceId:{instanceId}, action:{action} [toolId: {toolId}]", addLineFile: true);

                LoggerAi.Info($"[componentAction] [toolId: {toolId}] instanceId={instanceId}, action={action}");

                var result = await ExecuteOnUIThreadWithTimeoutAsync(instanceId, action, parameters, toolId);

                // Failure covers a missing service, an unknown instance, an unsupported action, an
                // exception from the component call and the timeout.
                if (!result.Success)
                {
                    LoggerAi.Error($"组件操作失败 [toolId: {toolId}]: {result.ErrorMessage}");
                    return CreateErrorResponse(result.ErrorMessage);
                }

                LoggerAi.Info($"组件操作成功 [toolId: {toolId}]: {action}");
                Logger.Debug($"[DEBUG] [ComponentActionTool] 操作成功 - action:{action} [toolId: {toolId}]", addLineFile: true);
                // The component's object is returned as is, not wrapped in an envelope, so the
                // reply's shape depends on the component.
                return result.Result;
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"componentAction 执行异常 [toolId: {toolId}]: {ex.Message}");
                Logger.Debug($"[DEBUG] [ComponentActionTool] 执行异常 - error:{ex.Message} [toolId: {toolId}]", addLineFile: true);
                return CreateErrorResponse($"组件操作失败: {ex.Message}");
            }
        }

        /// <summary>
        /// 解析输入参数
        /// </summary>
        private (string instanceId, string action, JObject parameters) ParseParameters(JObject input)
        {
            string instanceId = null;
            string action = null;
            JObject parameters = new JObject();

            if (input == null)
                return (instanceId, action, parameters);

            // Trimming means a whitespace-only value counts as empty and is rejected by
            // ExecuteAsync; a non-string token is turned into its JSON text.
            instanceId = input["instanceId"]?.ToString()?.Trim();
            action = input["action"]?.ToString()?.Trim();

            if (input["parameters"] is JObject paramsObj)
            {
                parameters = paramsObj;
            }

            return (instanceId, action, parameters);
        }

        /// <summary>
        /// 在 UI 线程上执行组件操作，带超时和重复执行防护
        /// </summary>
        private async Task<(bool Success, JObject Result, string ErrorMessage)> ExecuteOnUIThreadWithTimeoutAsync(
            string instanceId,
            string action,
            JObject parameters,
            string toolId)
        {
            // RunContinuationsAsynchronously keeps the awaiting code from running inline on the UI
            // thread when the dispatcher callback sets the result.
            var tcs = new TaskCompletionSource<(bool, JObject, string)>(TaskCreationOptions.RunContinuationsAsynchronously);
            // 0 means no outcome yet; the dispatcher callback and the timeout branch both try to
            // flip it to 1, and whichever does so first decides the result.
            int isCompleted = 0;

            // BeginInvoke only queues the callback, so this method goes straight on to start the
            // timeout.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // 获取组件服务
                    if (!McpBridge.TryResolve<IMcpComponent>(out var componentService))
                    {
                        LoggerAi.Error($"IMcpComponent 服务不可用 [toolId: {toolId}]");
                        TrySetComplete((false, null, "组件服务不可用"));
                        return;
                    }

                    // 查找组件实例
                    var instance = componentService.GetInstanceService(instanceId);
                    if (instance == null)
                    {
                        LoggerAi.Error($"未找到组件实例: {instanceId} [toolId: {toolId}]");
                        TrySetComplete((false, null, $"未找到组件实例: {instanceId}"));
                        return;
                    }

                    // 检查操作是否在支持列表中
                    var supportedActions = instance.GetSupportedActions();
                    // The match ignores case, so 'Send_Message' passes for a component listing
                    // 'send_message'; the caller's casing is what gets passed on.
                    if (!supportedActions.Contains(action, StringComparer.OrdinalIgnoreCase))
                    {
                        LoggerAi.Error($"组件 {instance.ComponentName} 不支持操作: {action} [toolId: {toolId}]");
                        TrySetComplete((false, null,
                            $"组件不支持操作: {action}，支持的操作: {string.Join(", ", supportedActions)}"));
                        return;
                    }

                    // 执行操作
                    var result = instance.ExecuteMcpAction(action, parameters);
                    // 在返回结果中附加实例信息
                    result["instanceId"] = instanceId;
                    // These writes, with the instanceId one above, replace same-named keys the
                    // component returned; a null result from ExecuteMcpAction makes the first
                    // write throw, and the catch below reports it.
                    result["componentName"] = instance.ComponentName;
                    result["action"] = action;

                    TrySetComplete((true, result, null));
                }
                catch (Exception ex)
                {
                    LoggerAi.Error($"ComponentAction 执行异常 [toolId: {toolId}]: {ex.Message}");
                    TrySetComplete((false, null, $"组件操作异常: {ex.Message}"));
                }
            }), DispatcherPriority.Normal);

            // The 15 seconds start after queueing, so time the callback waits in the dispatcher
            // queue counts against it.
            var timeoutTask = Task.Delay(TimeSpan.FromSeconds(15));
            var completedTask = await Task.WhenAny(tcs.Task, timeoutTask);

            if (completedTask == timeoutTask)
            {
                // Setting the flag makes a late callback drop its result; the queued work is not
                // cancelled and can still run after this returns.
                Interlocked.Exchange(ref isCompleted, 1);
                LoggerAi.Error($"操作超时 (15秒) [toolId: {toolId}]");
                return (false, null, "操作超时 (15秒)");
            }

            return await tcs.Task;

            void TrySetComplete((bool, JObject, string) result)
            {
                // Only the call that moves the flag from 0 to 1 sets the task, so any second
                // outcome is ignored.
                if (Interlocked.CompareExchange(ref isCompleted, 1, 0) == 0)
                {
                    tcs.TrySetResult(result);
                }
            }
        }

        /// <summary>
        /// 创建错误响应
        /// </summary>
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
