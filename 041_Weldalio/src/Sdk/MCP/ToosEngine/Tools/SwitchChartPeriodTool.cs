/*
 * Switches the chart's K-line period on an agent's request. ExecuteAsync reads the period from
 * parameters.period or the root and hands it to ExecuteOnUIThreadWithTimeoutAsync. That method
 * queues the switch on the WPF dispatcher, resolves IMcpChartIndicator through McpBridge there,
 * and waits at most 10 seconds on a TaskCompletionSource. A shared isCompleted flag, changed only
 * with Interlocked, lets the first of the dispatcher result or the timeout decide the outcome.
 * Replies carry only success and message, without tool_id or toolName.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Weldalio.Core.Protocols;
using Weldalio.Context.Interface.MCP;
using Newtonsoft.Json.Linq;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    /// <summary>
    /// 切换图表周期工具
    /// 用于在图表中切换K线周期
    /// </summary>
    public class SwitchChartPeriodTool : AgentFunctionToolBase
    {
        /// <summary>
        /// 工具名称
        /// </summary>
        public override string ToolName => "switchChartPeriod";

        /// <summary>
        /// 执行切换周期工具
        /// </summary>
        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            LoggerAi.Step($"switchChartPeriod 入口 [toolId: {toolId}]");
            // 添加调试输出
            Logger.Debug($"[DEBUG] [SwitchChartPeriodTool] 入口方法调用 [toolId: {toolId}]", true);
            
            try
            {
                // 解析 period 参数（从 parameters.period 或根级别）
                string period = ParsePeriodParameter(input);
                // Whitespace-only periods are rejected too, before any UI work is queued.
                if (string.IsNullOrWhiteSpace(period))
                {
                    LoggerAi.Error($"参数不完整，缺少: period [toolId: {toolId}]");
                    return CreateErrorResponse("参数 'period' 不能为空");
                }
                
                // 添加调试输出
                Logger.Debug($"[DEBUG] [SwitchChartPeriodTool] 参数解析 - period:{period} [toolId: {toolId}]", true);

                LoggerAi.Info($"[switchChartPeriod] [toolId: {toolId}] 切换周期: {period}");

                // 使用线程同步机制防止死锁
                var result = await ExecuteOnUIThreadWithTimeoutAsync(period, toolId);

                // Failure covers a missing chart service, a rejected period, an exception on the
                // UI thread and the 10-second timeout, each with its own message.
                if (!result.Success)
                {
                    LoggerAi.Error($"切换周期失败 [toolId: {toolId}]: {result.Message}");
                    
                    return CreateErrorResponse(result.Message);
                }

                LoggerAi.Info($"切换周期成功 [toolId: {toolId}]: {period}");

                // 添加调试输出
                Logger.Debug($"[DEBUG] [SwitchChartPeriodTool] 切换成功 - period:{period} [toolId: {toolId}]", true);

                // The success reply echoes the period as given, after trimming.
                return new JObject
                {
                    ["success"] = true,
                    ["message"] = $"周期 '{period}' 切换成功"
                };
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"switchChartPeriod 执行异常 [toolId: {toolId}]: {ex.Message}");
                
                // 添加调试输出
                Logger.Debug($"[DEBUG] [SwitchChartPeriodTool] 执行异常 - error:{ex.Message} [toolId: {toolId}]", true);
                
                // Exceptions outside the dispatcher callback, such as a missing
                // Application.Current, end here.
                return CreateErrorResponse($"切换周期失败: {ex.Message}");
            }
        }

        /// <summary>
        /// 解析 period 参数
        /// </summary>
        private static string ParsePeriodParameter(JObject input)
        {
            // A null input yields null, which the caller reports as a missing period.
            if (input == null) return null;

            // 情况1：parameters 中有 period
            if (input.ContainsKey("parameters"))
            {
                // parameters.period wins when it is non-blank; a non-object parameters value or a
                // blank period there falls back to the root, e.g.
                // {"parameters":{"period":""},"period":"p1"} gives "p1".
                string paramFromBlock = (input["parameters"] as JObject)?["period"]?.ToString()?.Trim();
                if (!string.IsNullOrEmpty(paramFromBlock))
                {
                    return paramFromBlock;
                }
            }

            // 情况2：根级别直接有 period
            return input["period"]?.ToString()?.Trim();
        }

        /// <summary>
        /// 在 UI Thread 上执行切换周期，使用 TaskCompletionSource 避免死锁
        /// </summary>
        private async Task<(bool Success, string Message)> ExecuteOnUIThreadWithTimeoutAsync(
            string period,
            string toolId)
        {
            // 使用 TaskCompletionSource 替代 ManualResetEvent
            var tcs = new TaskCompletionSource<(bool Success, string Message)>(
                TaskCreationOptions.RunContinuationsAsynchronously);

            // 0 means no result yet and 1 means settled; it is shared by the UI callback and the
            // timeout path.
            int isCompleted = 0;

            // 使用 Dispatcher 确保操作在 UI 线程执行
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Every outcome in the callback, including exceptions, goes through
                // CompleteWithResult, so the waiting task gets a result whenever the callback
                // runs.
                try
                {
                    // 检查服务是否可用
                    if (!McpBridge.TryResolve<IMcpChartIndicator>(out var chartService))
                    {
                        LoggerAi.Error($"IMcpChartIndicator 服务不可用 [toolId: {toolId}]");
                        CompleteWithResult((false, "图表指标服务不可用"));
                        return;
                    }

                    // 执行切换，在 UI Thread 上
                    bool success = chartService.SwitchPeriod(period);

                    // SwitchPeriod returning false is reported as an unsupported period or failed
                    // switch, without retry.
                    if (success)
                    {
                        CompleteWithResult((true, $"周期 '{period}' 切换成功"));
                    }
                    else
                    {
                        CompleteWithResult((false, $"不支持的周期或切换失败: {period}"));
                    }
                }
                catch (Exception ex)
                {
                    LoggerAi.Error($"SwitchPeriod 执行异常 [toolId: {toolId}]: {ex.Message}");
                    CompleteWithResult((false, $"切换周期异常: {ex.Message}"));
                }
            }), System.Windows.Threading.DispatcherPriority.Normal);

            // 使用 Task.WhenAny 配合超时，避免死锁
            var timeoutTask = Task.Delay(TimeSpan.FromSeconds(10));
            // The wait runs on the calling thread, so a busy UI thread costs at most 10 seconds
            // instead of blocking the tool.
            var completedTask = await Task.WhenAny(tcs.Task, timeoutTask);

            // Setting the flag on timeout makes a later CompleteWithResult a no-op; the switch
            // itself may still run on the UI thread after the timeout has been reported.
            if (completedTask == timeoutTask)
            {
                // 超时
                System.Threading.Interlocked.Exchange(ref isCompleted, 1);
                LoggerAi.Error($"处理超时 (10秒) [toolId: {toolId}]");
                return (false, "处理超时 (10秒)");
            }

            // Reached only when tcs finished first, so this await returns at once.
            return await tcs.Task;

            void CompleteWithResult((bool Success, string Message) result)
            {
                // Only the call that moves the flag from 0 to 1 sets the result; any other call is
                // ignored.
                if (System.Threading.Interlocked.CompareExchange(ref isCompleted, 1, 0) == 0)
                    tcs.TrySetResult(result);
            }
        }

        /// <summary>
        /// 创建错误响应
        /// </summary>
        private static JObject CreateErrorResponse(string message)
        {
            // No tool_id or toolName here, matching the success reply above.
            return new JObject
            {
                ["success"] = false,
                ["message"] = message
            };
        }
    }
}
