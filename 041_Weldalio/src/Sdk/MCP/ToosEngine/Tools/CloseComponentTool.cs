/*
 * Handles the closeComponent agent request by closing one trading-panel component through the
 * IMcpComponent service. ExecuteAsync reads instanceId and an optional checkFloating flag and
 * rejects an empty id. It then runs CloseComponent on the WPF dispatcher with a 15-second limit.
 * On success the service's own JSON reply is returned unchanged. On failure the service's message
 * and error code are rewrapped by CreateErrorResponse, and exceptions become EXECUTION_ERROR
 * replies.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Weldalio.Sdk.WebIntegration;
using Weldalio.Util;
using Newtonsoft.Json.Linq;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    /// <summary>
    /// CloseComponentTool - 智能体关闭组件工具
    /// 根据 instanceId 关闭指定的交易盘面组件
    /// 
    /// 协议格式（params）:
    /// {
    ///   "instanceId": "xxx",             // 组件实例ID，必需
    ///   "checkFloating": false           // 是否检测浮动持仓，可选
    /// }
    ///
    /// 特性：
    /// - 根据唯一 instanceId 精确关闭组件
    /// - 支持浮动持仓检测和确认
    /// - 统一的错误处理
    /// </summary>
    public class CloseComponentTool : AgentFunctionToolBase
    {
        public override string ToolName => "closeComponent";

        /// <summary>
        /// 执行关闭组件
        /// </summary>
        /// <param name="input">输入参数 params</param>
        /// <param name="toolId">工具ID（用于追踪）</param>
        /// <returns>执行结果</returns>
        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            LoggerAi.Step($"closeComponent 入口 [toolId: {toolId}]");
            Weldalio.Core.Protocols.Logger.Debug($"[DEBUG] [CloseComponentTool] 入口方法调用 [toolId: {toolId}]", true);
            
            try
            {
                string instanceId = input["instanceId"]?.ToString()?.Trim();
                // Missing or unrecognised values default to false.
                bool checkFloating = ParseBoolParameter(input["checkFloating"], false);

                Weldalio.Core.Protocols.Logger.Debug($"[DEBUG] [CloseComponentTool] 参数解析 - instanceId:{instanceId}, checkFloating:{checkFloating} [toolId: {toolId}]", true);

                // 参数验证
                LoggerAi.Info($"[closeComponent] [toolId: {toolId}] instanceId={instanceId}, checkFloating={checkFloating}");
                // Returns a ready error response, or null when the input is usable.
                var validationError = ValidateParameters(instanceId, toolId);
                if (validationError != null)
                {
                    return validationError;
                }

                // 在 UI 线程执行关闭操作
                var (success, response, error, errorCode) = await ExecuteOnUIThreadWithTimeoutAsync(instanceId, checkFloating, toolId);

                // Failures return a rebuilt error object rather than the service's response,
                // keeping only its message and error code.
                if (!success)
                {
                    LoggerAi.Error($"关闭组件失败 [toolId: {toolId}]: {error}");
                    return CreateErrorResponse(error, errorCode);
                }
                
                LoggerAi.Info($"关闭组件成功 [toolId: {toolId}]: {instanceId}");
                Weldalio.Core.Protocols.Logger.Debug($"[DEBUG] [CloseComponentTool] 关闭成功 - instanceId:{instanceId} [toolId: {toolId}]", true);
                // On success the component service's response is passed through as is.
                return response;
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"closeComponent 执行异常 [toolId: {toolId}]: {ex.Message}");
                Weldalio.Core.Protocols.Logger.Debug($"[DEBUG] [CloseComponentTool] 执行异常 - error:{ex.Message} [toolId: {toolId}]", true);
                return CreateErrorResponse("关闭组件失败: " + ex.Message, "EXECUTION_ERROR");
            }
        }

        /// <summary>
        /// 解析布尔参数
        /// </summary>
        private static bool ParseBoolParameter(JToken token, bool defaultValue)
        {
            if (token == null) return defaultValue;
            // Accepts true/false and 1/0 in any case with surrounding spaces. A JSON boolean true
            // prints as "True" and lowers to "true". Anything else, such as "yes", yields
            // defaultValue.
            var str = token.ToString()?.Trim()?.ToLower();
            if (str == "true" || str == "1") return true;
            if (str == "false" || str == "0") return false;
            return defaultValue;
        }

        /// <summary>
        /// 验证输入参数
        /// </summary>
        private JObject ValidateParameters(string instanceId, string toolId)
        {
            if (string.IsNullOrEmpty(instanceId))
            {
                LoggerAi.Error($"instanceId 不能为空 [toolId: {toolId}]");
                return CreateErrorResponse("instanceId 不能为空", "MISSING_PARAM");
            }
            return null;
        }

        /// <summary>
        /// 在 UI 线程安全执行关闭操作，带超时机制
        /// </summary>
        private async Task<(bool success, JObject response, string error, string errorCode)> ExecuteOnUIThreadWithTimeoutAsync(
            string instanceId, bool checkFloating, string toolId)
        {
            // RunContinuationsAsynchronously keeps the awaiting code off the UI thread.
            // isCompleted decides whether the dispatcher result or the timeout is reported first.
            var tcs = new TaskCompletionSource<(bool success, JObject response, string error, string errorCode)>(
                TaskCreationOptions.RunContinuationsAsynchronously);
            int isCompleted = 0;

            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (!McpBridge.TryResolve<IMcpComponent>(out var componentService))
                    {
                        LoggerAi.Error($"IMcpComponent 服务不可用 [toolId: {toolId}]");
                        SetCompleted((false, null, "组件服务不可用", "SERVICE_UNAVAILABLE"));
                        return;
                    }

                    var response = componentService.CloseComponent(instanceId, checkFloating);
                    // A reply without a success field counts as failure. Its message and
                    // error.code become the error text and code, and may be null.
                    bool success = response["success"]?.Value<bool>() ?? false;
                    
                    SetCompleted((success, response, response["message"]?.ToString(), response["error"]?["code"]?.ToString()));
                }
                catch (Exception ex)
                {
                    LoggerAi.Error($"CloseComponent 执行异常 [toolId: {toolId}]: {ex.Message}");
                    SetCompleted((false, null, "关闭组件异常: " + ex.Message, "EXECUTION_ERROR"));
                }
            }), System.Windows.Threading.DispatcherPriority.Normal);

            // The queued close races a 15-second delay, and whichever finishes first decides the
            // result.
            if (await Task.WhenAny(tcs.Task, Task.Delay(TimeSpan.FromSeconds(15))) == tcs.Task)
            {
                return await tcs.Task;
            }

            // Claims the flag so that a late result is dropped. The queued close is not cancelled
            // and may still run after the timeout reply.
            Interlocked.Exchange(ref isCompleted, 1);
            LoggerAi.Error($"关闭组件超时 (15秒) [toolId: {toolId}]");
            return (false, null, "关闭组件超时 (15秒)", "TIMEOUT");

            void SetCompleted((bool success, JObject response, string error, string errorCode) result)
            {
                if (Interlocked.CompareExchange(ref isCompleted, 1, 0) == 0)
                {
                    tcs.TrySetResult(result);
                }
            }
        }

        /// <summary>
        /// 创建错误响应
        /// </summary>
        private static JObject CreateErrorResponse(string message, string errorCode)
        {
            // details repeats message. A null errorCode, for example from a service reply without
            // error.code, becomes UNKNOWN_ERROR.
            return new JObject
            {
                ["success"] = false,
                ["message"] = message,
                ["error"] = new JObject
                {
                    ["code"] = errorCode ?? "UNKNOWN_ERROR",
                    ["details"] = message
                }
            };
        }
    }
}
