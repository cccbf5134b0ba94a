/*
 * Checks an adjustType argument, maps it to a numeric code and writes that code as the first of
 * two comma-separated values under the "fuquan_state" key through RightManager, then asks
 * RightManager to notify listeners. ExecuteAsync validates the input and turns the outcome into a
 * JSON reply. ExecuteOnUIThreadAsync queues the actual write on the WPF dispatcher and races it
 * against a ten-second delay. A TaskCompletionSource and an interlocked flag make sure only the
 * first outcome, result or timeout, is reported.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.MCP;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    /// <summary>
    /// SetAdjustPriceTool：复权设置工具
    /// 
    /// 设置主图的复权类型，支持不复权、前复权、后复权三种方式
    /// 
    /// 设计原则：
    /// - 入口处输出 LoggerAi.Step("setAdjustPrice 入口 [toolId: {toolId}]")
    /// - 复权类型参数验证
    /// - 使用 RightManager 设置复权类型
    /// - 异常安全空兜底
    /// </summary>
    public class SetAdjustPriceTool : AgentFunctionToolBase
    {
        public override string ToolName => "setAdjustPrice";

        /// <summary>
        /// 执行复权设置工具
        /// </summary>
        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            LoggerAi.Step($"setAdjustPrice 入口 [toolId: {toolId}]");
            Logger.Debug($"[DEBUG] [SetAdjustPriceTool] 入口方法调用 - 参数:adjustType={input?["adjustType"]?.ToString()} [toolId: {toolId}]", addLineFile: true);

            try
            {
                // 1. 验证并获取复权类型参数
                string adjustType = input?["adjustType"]?.ToString();
                // Null input, a missing key and an empty string all stop here, before any
                // UI-thread work is queued.
                if (string.IsNullOrEmpty(adjustType))
                {
                    return CreateErrorResponse("缺少必需参数: adjustType");
                }

                // 2. 验证复权类型是否有效
                var validTypes = new[] { "none", "forward", "backward" };
                // The comparison ignores case, so "Forward" passes, and the original spelling is
                // kept in the reply message. The later switch lowercases it before mapping.
                if (!Array.Exists(validTypes, t => t.Equals(adjustType, StringComparison.OrdinalIgnoreCase)))
                {
                    return CreateErrorResponse($"无效的 adjustType: {adjustType}，可选值: {string.Join(", ", validTypes)}");
                }

                // 3. 在 UI 线程执行复权设置
                var resultTuple = await ExecuteOnUIThreadAsync(toolId, adjustType);

                // A timeout comes back here as (false, "处理超时"), and that text is returned to the
                // caller as the error message.
                if (resultTuple.isSuccess)
                {
                    LoggerAi.Info($"复权设置成功 [toolId: {toolId}, adjustType: {adjustType}]");
                    Logger.Debug($"[DEBUG] [SetAdjustPriceTool] 执行完成 - success:true,adjustType={adjustType} [toolId: {toolId}]", addLineFile: true);

                    return new JObject
                    {
                        ["success"] = true,
                        ["message"] = $"复权类型已设置为: {adjustType}"
                    };
                }
                else
                {
                    return CreateErrorResponse(resultTuple.message);
                }
            }
            catch (Exception ex)
            {
                // This catches failures raised before or while awaiting the dispatcher work, such
                // as Application.Current being null. Exceptions inside the dispatched callback are
                // turned into a failed tuple instead.
                LoggerAi.Error($"setAdjustPrice 执行异常 [toolId: {toolId}]: {ex.Message}");
                Logger.Debug($"[DEBUG] [SetAdjustPriceTool] 执行异常 - error:{ex.Message} [toolId: {toolId}]", addLineFile: true);
                return CreateErrorResponse($"设置复权失败: {ex.Message}");
            }
        }

        /// <summary>
        /// 在 UI 线程执行复权设置
        /// </summary>
        private static async Task<(bool isSuccess, string message)> ExecuteOnUIThreadAsync(string toolId, string adjustType)
        {
            // Continuations run asynchronously, so completing the source from the dispatcher
            // callback does not resume ExecuteAsync inline on the UI thread.
            var tcs = new TaskCompletionSource<(bool, string)>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Shared flag, 0 while pending and 1 once either the callback or the timeout has
            // claimed the outcome.
            int isCompleted = 0;

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // 获取 right_manager_config 的配置 key 值
                    // 映射关系: none -> 0, forward -> 1, backward -> 2
                    string fuquanType;
                    // Example: "Backward" lowercases to "backward" and maps to "2". Because of the
                    // earlier validation, the default branch is only reached by "none".
                    switch (adjustType.ToLower())
                    {
                        case "forward":
                            fuquanType = "1";
                            break;
                        case "backward":
                            fuquanType = "2";
                            break;
                        case "none":
                        default:
                            fuquanType = "0";
                            break;
                    }

                    // 获取当前复权状态，保持其他设置不变
                    string currentState = RightManager.instance.get_key_value("fuquan_state");
                    // Example: a stored "1,2" with adjustType none gives "0,2". A null value, an
                    // empty value or one without a comma such as "1" falls back to a second value
                    // of "0", giving "0,0".
                    string currentValue = "0"; // 默认不复权

                    // 解析当前状态，保留第二个值
                    if (!string.IsNullOrEmpty(currentState) && currentState.Contains(","))
                    {
                        var parts = currentState.Split(',');
                        if (parts.Length >= 2)
                        {
                            currentValue = parts[1];
                        }
                    }

                    // 组合新的状态值：[主图复权类型],[原第二个值]
                    string newValue = $"{fuquanType},{currentValue}";

                    // 保存到配置
                    if (RightManager.instance.write_key_value("fuquan_state", newValue))
                    {
                        // 获取新的复权信息
                        RightArgs right = RightManager.instance.GetRight(newValue);

                        // 通知所有图表更新
                        RightManager.instance.notify_changed(null, right);

                        // Reached only after write_key_value returned true. GetRight and
                        // notify_changed both receive the combined string, and both run before the
                        // result is published.
                        LoggerAi.Info($"复权设置成功 [toolId: {toolId}, adjustType: {adjustType}, value: {newValue}]");
                        SetResult((true, $"复权类型已设置为: {adjustType}"));
                    }
                    else
                    {
                        // The write failed, so no notification is sent and the stored value is
                        // left as it was.
                        SetResult((false, "保存复权设置失败"));
                    }
                }
                catch (Exception ex)
                {
                    LoggerAi.Error($"SetAdjustPrice 执行异常 [toolId: {toolId}]: {ex.Message}");
                    // The exception is reported through the tuple so that it does not escape into
                    // the dispatcher.
                    SetResult((false, $"设置异常: {ex.Message}"));
                }
            }), System.Windows.Threading.DispatcherPriority.Normal);

            // 超时等待
            var timeoutTask = Task.Delay(TimeSpan.FromSeconds(10));
            // On timeout, the queued callback is not cancelled. It may still write and notify
            // later, but SetResult then drops its outcome because isCompleted is already 1.
            var completedTask = await Task.WhenAny(tcs.Task, timeoutTask);

            if (completedTask == timeoutTask)
            {
                Interlocked.Exchange(ref isCompleted, 1);
                return (false, "处理超时");
            }
            else
            {
                // The source has already completed, so this await returns at once with the
                // callback's tuple.
                return await tcs.Task;
            }

            void SetResult((bool, string) result)
            {
                // Only the first caller to flip isCompleted from 0 to 1 completes the source. Any
                // later caller is ignored.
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
            // Error replies carry only success and message, with no toolId.
            return new JObject
            {
                ["success"] = false,
                ["message"] = message
            };
        }
    }
}
