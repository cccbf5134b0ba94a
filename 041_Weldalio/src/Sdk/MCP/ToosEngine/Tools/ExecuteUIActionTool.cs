/*
 * Carries out one page-level UI action, such as clicking, typing, selecting or scrolling, for an
 * agent tool call. ExecuteAsync parses action and data from either a nested parameters object or
 * the root, and rejects anything outside a fixed set of seven action names.
 * ExecuteOnUIThreadWithTimeoutAsync then queues an async call to the page service on the WPF
 * dispatcher and races it against a 15-second delay. A shared flag lets only the first of the page
 * outcome and the timeout settle the result. On success the page's reply is wrapped under result;
 * failures become {success:false, message}.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Weldalio.Context.Interface.MCP;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.WebIntegration;
using Newtonsoft.Json.Linq;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    /// <summary>
    /// 执行UI操作工具
    /// </summary>
    public class ExecuteUIActionTool : AgentFunctionToolBase
    {
        public override string ToolName => "executeUIAction";

        public override async System.Threading.Tasks.Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            LoggerAi.Step($"executeUIAction 入口 [toolId: {toolId}]");

            try
            {
                var (action, data) = ParseParameters(input);

                var validationError = ValidateParameters(action, data, toolId);
                if (validationError != null)
                {
                    return validationError;
                }

                LoggerAi.Info($"[executeUIAction] [toolId: {toolId}] 执行操作 - action: {action}, data: {data}");

                // 通过 McpBridge 调用 IMcpPage 接口执行 UI 操作
                var uiResult = await ExecuteOnUIThreadWithTimeoutAsync(action, data, toolId);

                // A page reply whose success is false or missing also lands here; its message is
                // used and the rest of the reply is dropped.
                if (!uiResult.Success)
                {
                    LoggerAi.Error($"UI 操作失败 [toolId: {toolId}]: {uiResult.ErrorMessage}");
                    return CreateErrorResponse(uiResult.ErrorMessage);
                }

                LoggerAi.Info($"UI 操作成功 [toolId: {toolId}]: {action}");
                Weldalio.Core.Protocols.Logger.Debug($"[DEBUG] [ExecuteUIActionTool] 执行完成 - success:true, action:{action} [toolId: {toolId}]", addLineFile: true);

                // The page's full reply, including its own success and message fields, is nested
                // under result.
                return new JObject
                {
                    ["success"] = true,
                    ["result"] = uiResult.Result,
                    ["message"] = "操作执行成功"
                };
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"executeUIAction 执行异常 [toolId: {toolId}]: {ex.Message}");
                return CreateErrorResponse($"执行 UI 操作时发生异常: {ex.Message}");
            }
        }

        /// <summary>
        /// 解析输入参数
        /// </summary>
        private static (string action, JObject data) ParseParameters(JObject input)
        {
            // Both values come back null, so validation reports a missing action first.
            if (input == null)
            {
                return (null, null);
            }

            string action = null;
            JObject data = null;

            // 兼容两种格式：
            // 1. {"parameters": {"action": "xxx", "data": {...}}}
            if (input.ContainsKey("parameters"))
            {
                // A parameters value that is not an object is ignored, and the root is tried
                // instead.
                if (input["parameters"] is JObject param)
                {
                    action = param["action"]?.ToString()?.Trim();
                    data = param["data"] as JObject;
                }
            }

            // 2. {"action": "xxx", "data": {...}} （直接在根对象）
            if (string.IsNullOrEmpty(action))
            {
                // Each field falls back on its own:
                // {"parameters":{"action":"click_element"},"data":{...}} takes action from
                // parameters and data from the root.
                action = input["action"]?.ToString()?.Trim();
            }
            if (data == null)
            {
                data = input["data"] as JObject;
            }

            return (action, data);
        }

        /// <summary>
        /// 验证输入参数
        /// </summary>
        private static JObject ValidateParameters(string action, JObject data, string toolId)
        {
            // Checks run in the order action, data, action name, so only the first problem is
            // reported.
            if (string.IsNullOrEmpty(action))
            {
                LoggerAi.Error($"参数不完整，缺少: action [toolId: {toolId}]");
                return CreateErrorResponse("缺少必需参数: action");
            }

            if (data == null)
            {
                LoggerAi.Error($"参数不完整，缺少: data [toolId: {toolId}]");
                return CreateErrorResponse("缺少必需参数: data");
            }

            // 验证 action 值
            string[] validActions = new[]
            {
                "click_element",
                "input_text",
                "clear_text",
                "select_item",
                "scroll_to_percent",
                "scroll_to_top",
                "scroll_to_bottom"
            };

            // The comparison is exact and case-sensitive, so 'Click_Element' is rejected.
            bool isValidAction = false;
            foreach (string validAction in validActions)
            {
                if (action == validAction)
                {
                    isValidAction = true;
                    break;
                }
            }

            if (!isValidAction)
            {
                LoggerAi.Error($"无效的 action 值: {action} [toolId: {toolId}]");
                // The names in this message are written out separately from validActions, so both
                // need the same change.
                return CreateErrorResponse($"无效的 action 值: {action}，有效值: click_element, input_text, clear_text, select_item, scroll_to_percent, scroll_to_top, scroll_to_bottom");
            }

            return null;
        }

        /// <summary>
        /// 在 UI 线程上执行操作，带超时和重复执行防护
        /// </summary>
        private static async System.Threading.Tasks.Task<(bool Success, JObject Result, string ErrorMessage)> ExecuteOnUIThreadWithTimeoutAsync(
            string action,
            JObject data,
            string toolId)
        {
            var tcs = new System.Threading.Tasks.TaskCompletionSource<(bool, JObject, string)>(System.Threading.Tasks.TaskCreationOptions.RunContinuationsAsynchronously);
            int isCompleted = 0;

            // The lambda is async but passed as an Action, so the dispatcher's operation ends at
            // the first await. Only TrySetComplete reports the real outcome, and the try/catch is
            // what turns exceptions raised after the await into a result.
            Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
            {
                try
                {
                    if (!McpBridge.TryResolve<IMcpPage>(out var mcpPage))
                    {
                        LoggerAi.Error($"IMcpPage 服务不可用 [toolId: {toolId}]");
                        TrySetComplete((false, null, "UI 操作服务不可用"));
                        return;
                    }

                    var result = await mcpPage.ExecuteUIActionAsync(action, data);

                    if (result == null)
                    {
                        TrySetComplete((false, null, "UI 操作返回空结果"));
                        return;
                    }

                    // A missing success field counts as false, so {"message":"x"} is treated as a
                    // failure with message x; a value that cannot convert to bool throws into the
                    // catch.
                    var success = result["success"]?.Value<bool>() ?? false;
                    // Without a message, the text is chosen from the success flag.
                    var message = result["message"]?.ToString() ?? (success ? "操作成功" : "操作失败");
                    TrySetComplete((success, result, message));
                }
                catch (Exception ex)
                {
                    LoggerAi.Error($"ExecuteUIActionAsync 执行异常 [toolId: {toolId}]: {ex.Message}");
                    TrySetComplete((false, null, $"UI 操作异常: {ex.Message}"));
                }
            }), DispatcherPriority.Normal);

            // The delay starts once the callback is queued, so queue time and the page's async
            // work share the 15 seconds.
            var timeoutTask = System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(15));
            var completedTask = await System.Threading.Tasks.Task.WhenAny(tcs.Task, timeoutTask);

            if (completedTask == timeoutTask)
            {
                // A page call that is still running keeps going; when it finishes, its
                // TrySetComplete finds the flag set and its result is dropped.
                Interlocked.Exchange(ref isCompleted, 1);
                LoggerAi.Error($"处理超时 (15秒) [toolId: {toolId}]");
                return (false, null, "处理超时 (15秒)");
            }

            return await tcs.Task;

            void TrySetComplete((bool, JObject, string) result)
            {
                // Only the first caller to move the flag from 0 to 1 sets the task.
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
