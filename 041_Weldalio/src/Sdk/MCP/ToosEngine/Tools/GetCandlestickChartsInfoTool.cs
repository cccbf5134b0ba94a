/*
 * Answers the getCandlestickChartsInfo tool call by asking the chart indicator service, on the WPF
 * dispatcher thread, for the active candlestick chart's information and wrapping it in a
 * success/data JSON object. ExecuteAsync hands the work to ExecuteOnUIThreadWithTimeoutAsync. That
 * method queues it with BeginInvoke and races it against a 10-second delay, and the queued
 * callback and the timeout share a completion flag so only the first outcome counts. The resulting
 * tuple becomes one of three responses: chart data, a trend-chart hint pointing to
 * switchChartPeriod, or a plain error message.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using System.Windows;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    /// <summary>
    /// 获取 K 线图信息工具 - MCP 封装
    /// 返回当前活动 K 线图和光标指标数据
    /// </summary>
    public class GetCandlestickChartsInfoTool : AgentFunctionToolBase
    {
        public override string ToolName => "getCandlestickChartsInfo";

        /// <summary>
        /// The input object is not read, so the response depends only on the chart currently shown.
        /// Every path, including exceptions, returns a JObject carrying a success flag rather than
        /// throwing.
        /// </summary>
        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            LoggerAi.Step($"getCandlestickChartsInfo 入口 [toolId: {toolId}]");
            Logger.Debug($"[DEBUG] [GetCandlestickChartsInfoTool] 入口方法调用 [toolId: {toolId}]", true);

            try
            {
                var (success, data, isTrendChart, error) = await ExecuteOnUIThreadWithTimeoutAsync(toolId);

                Logger.Debug($"[DEBUG] [GetCandlestickChartsInfoTool] 执行完成 - isTrendChart:{isTrendChart}, hasData:{data != null} [toolId: {toolId}]", true);

                // Checked before success because the trend-chart case comes back with success
                // false; testing success first would report it as a plain failure.
                if (isTrendChart)
                {
                    LoggerAi.Info($"当前在分时页面 [toolId: {toolId}]");
                    return new JObject
                    {
                        ["success"] = false,
                        ["message"] = "获取 K 线信息失败，但当前在分时页面，也可使用 switchChartPeriod 工具切换周期"
                    };
                }

                if (!success)
                {
                    LoggerAi.Error($"获取 K 线信息失败 [toolId: {toolId}]: {error}");
                    return CreateErrorResponse(error);
                }

                LoggerAi.Info($"获取 K 线信息成功 [toolId: {toolId}]");
                Logger.Debug($"[DEBUG] [GetCandlestickChartsInfoTool] 获取成功 [toolId: {toolId}]", true);

                return new JObject
                {
                    ["success"] = true,
                    ["data"] = data
                };
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"getCandlestickChartsInfo 执行异常 [toolId: {toolId}]: {ex.Message}");
                Logger.Debug($"[DEBUG] [GetCandlestickChartsInfoTool] 执行异常 - error:{ex.Message} [toolId: {toolId}]", true);
                return CreateErrorResponse("获取 K 线信息失败: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns success with data when a candlestick chart answers. When only a trend chart
        /// answers it returns isTrendChart true with success false, and otherwise success false
        /// with an error text. The dispatcher callback and the timeout both write through the
        /// isCompleted flag.
        /// </summary>
        private static async Task<(bool success, JObject data, bool isTrendChart, string error)> ExecuteOnUIThreadWithTimeoutAsync(string toolId)
        {
            // RunContinuationsAsynchronously keeps the awaiting code from running inline on the UI
            // thread inside TrySetResult.
            var tcs = new TaskCompletionSource<(bool, JObject, bool, string)>(TaskCreationOptions.RunContinuationsAsynchronously);
            int isCompleted = 0;

            // 只设置一次结果
            void SetResultOnce((bool, JObject, bool, string) result)
            {
                // CompareExchange flips the flag from 0 to 1 exactly once. Whichever of the
                // callback or the timeout gets there first wins, and any later call does nothing.
                if (System.Threading.Interlocked.CompareExchange(ref isCompleted, 1, 0) == 0)
                {
                    tcs.TrySetResult(result);
                }
            }

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // 通过依赖注入容器获取服务
                    if (!McpBridge.TryResolve<Weldalio.Sdk.IMcpChartIndicator>(out var chartService))
                    {
                        LoggerAi.Error($"IMcpChartIndicator 服务不可用 [toolId: {toolId}]");
                        SetResultOnce((false, null, false, "图表指标服务不可用"));
                        return;
                    }

                    JObject kLineInfo = chartService.GetCandlestickChartsInfo();
                    if (kLineInfo != null)
                    {
                        SetResultOnce((true, kLineInfo, false, null));
                    }
                    else
                    {
                        // The trend-chart query is tried only after the candlestick query returned
                        // null. Any non-null trend result is taken to mean the trend page is
                        // showing, and its content is discarded.
                        JObject trendInfo = chartService.GetTrendChartsInfo();
                        if (trendInfo != null)
                        {
                            SetResultOnce((false, null, true, "当前在分时页面"));
                        }
                        else
                        {
                            SetResultOnce((false, null, false, "当前不在 K 线页面"));
                        }
                    }
                }
                catch (Exception ex)
                {
                    LoggerAi.Error($"GetCandlestickChartsInfo 执行异常 [toolId: {toolId}]: {ex.Message}");
                    SetResultOnce((false, null, false, $"获取 K 线信息异常: {ex.Message}"));
                }
            }), System.Windows.Threading.DispatcherPriority.Normal);

            // 返回 10 秒延迟任务用于超时比较
            Task timeoutTask = Task.Delay(TimeSpan.FromSeconds(10));
            
            // 使用 WhenAny 比较，而不是 Wait，避免阻塞
            var completedTask = await Task.WhenAny(tcs.Task, timeoutTask);
            
            // The 10-second delay starts only after the callback is queued, so time spent waiting
            // in the dispatcher queue counts toward it.
            if (completedTask == timeoutTask)
            {
                // Marking the flag here turns any later result from the still-queued or
                // still-running callback into a no-op. The caller then sees this timeout tuple.
                System.Threading.Interlocked.Exchange(ref isCompleted, 1);
                LoggerAi.Error($"处理超时 (10秒) [toolId: {toolId}]");
                return (false, null, false, "处理超时 (10秒)");
            }

            // Reached only when tcs finished first, so this await completes at once with the
            // callback's tuple.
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
