/*
 * Implements the listChartElements agent tool, which asks an IMcpChartIndicator service for chart
 * elements of one type and returns them as a single flat JSON object. The request runs on the WPF
 * UI thread and must finish within 10 seconds. ExecuteAsync gets the type from ParseElementType,
 * maps 'all' or empty to 'indicators', and awaits ExecuteOnUIThreadWithTimeoutAsync. That method
 * fetches the elements and calls CheckIsTrendChart to spot a reply that is only a message while a
 * trend chart is available. The dispatcher callback and the timeout share an isCompleted flag, so
 * only the first of them fixes the result; failures return success false with a message.
 */
using System;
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
    /// MCP 图表元素获取工具 - 获取图表K线的买点、盘口追踪、关键K线等元素
    /// </summary>
    public class ListChartElementsTool : AgentFunctionToolBase
    {
        /// <summary>
        /// 工具名称
        /// </summary>
        public override string ToolName => "listChartElements";

        /// <summary>
        /// 执行获取图表元素
        /// </summary>
        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            // ★ 阶段标记：入口
            LoggerAi.Step($"listChartElements 入口 [toolId: {toolId}]");
            Logger.Debug($"[DEBUG] [ListChartElementsTool] 入口方法调用 [toolId: {toolId}]");

            try
            {
                string elementType = ParseElementType(input);

                // 如果是 all 或空，使用默认值 indicators
                if (elementType == "all" || string.IsNullOrEmpty(elementType))
                {
                    // ParseElementType already turns a missing value into 'indicators', but a
                    // nested elementType of '' still arrives empty and is caught here. The 'all'
                    // test is case-sensitive, so 'ALL' is passed on to the service unchanged.
                    elementType = "indicators";
                }

                Logger.Debug($"[DEBUG] [ListChartElementsTool] 参数解析 - elementType:{elementType} [toolId: {toolId}]");
                LoggerAi.Info($"[listChartElements] [toolId: {toolId}] 获取元素列表，类型: {elementType}");

                var result = await ExecuteOnUIThreadWithTimeoutAsync(elementType, toolId);
                if (!result.Success)
                {
                    return CreateErrorResponse(result.ErrorMessage);
                }

                // This is checked before the emptiness test because in that case the array is not
                // empty: it holds the message object. If the message is there but
                // GetTrendChartsInfo gave null, the message object goes on to be flattened below.
                if (result.IsTrendChart)
                {
                    LoggerAi.Info($"[listChartElements] [toolId: {toolId}] 当前在分时页面");
                    return CreateErrorResponse("当前不在主图，但当前在分时页面，也可使用switchChartPeriod工具切换周期");
                }

                // On success Data is never null, because a null from the service became an empty
                // JArray, so in practice this is the empty-array case.
                if (result.Data == null || result.Data.Count == 0)
                {
                    LoggerAi.Info($"[listChartElements] [toolId: {toolId}] 当前不在主图或无可用元素");
                    return CreateErrorResponse("当前不在主图或无可用元素");
                }

                LoggerAi.Info($"[listChartElements] [toolId: {toolId}] 成功获取 {result.Data.Count} 个元素");
                Logger.Debug($"[DEBUG] [ListChartElementsTool] 获取成功 - count:{result.Data.Count} [toolId: {toolId}]");

                // 带上 elementType，避免为空
                var raw = new JObject
                {
                    ["success"] = true,
                    ["elementType"] = elementType
                };

                // 将原本的操作结果折叠到一级中（避免嵌套 data）
                foreach (var item in result.Data)
                {
                    // The cast throws for any element that is not a JSON object, and the outer
                    // catch turns that into an error response. The first value seen for a key
                    // wins: success and elementType are never overwritten, and if two elements
                    // both carry 'name', only the first one's name is kept.
                    foreach (var prop in ((JObject)item).Properties())
                    {
                        if (!raw.ContainsKey(prop.Name))
                        {
                            raw[prop.Name] = prop.Value;
                        }
                    }
                }

                return raw;
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"listChartElements 执行异常 [toolId: {toolId}]: {ex.Message}");
                Logger.Debug($"[DEBUG] [ListChartElementsTool] 执行异常 - error:{ex.Message} [toolId: {toolId}]");
                return CreateErrorResponse($"获取图表元素失败: {ex.Message}");
            }
        }

        /// <summary>
        /// 解析元素类型参数（兼容直接参数和嵌套 parameters 格式）
        /// </summary>
        private static string ParseElementType(JObject input)
        {
            // The direct key is tried first; a missing, empty or whitespace-only value falls back
            // to parameters.elementType. With null input both lookups give null and the result is
            // 'indicators'.
            string elementType = input?["elementType"]?.ToString()?.Trim();

            if (string.IsNullOrEmpty(elementType))
            {
                elementType = input?["parameters"]?["elementType"]?.ToString()?.Trim();
            }

            // A nested value of '' is returned as is, since only null is replaced.
            return elementType ?? "indicators";
        }

        /// <summary>
        /// 在 UI 线程上异步执行图表元素获取（带超时保护）
        /// 设计：UI 线程异步执行，避免卡死 Dispatcher 队列
        /// </summary>
        private async Task<(bool Success, JArray Data, bool IsTrendChart, string ErrorMessage)>
            ExecuteOnUIThreadWithTimeoutAsync(string elementType, string toolId)
        {
            // 使用 TaskCompletionSource 实现异步
            var tcs = new TaskCompletionSource<(bool, JArray, bool, string)>(TaskCreationOptions.RunContinuationsAsynchronously);
            // This flag is shared by the callback and the timeout path. As in the other tools,
            // RunContinuationsAsynchronously keeps awaiting code from resuming inside the
            // UI-thread callback.
            int isCompleted = 0;

            // 派发到 UI 线程（异步返回 Task，不阻塞）
            var dispatcher = Application.Current.Dispatcher;
            dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (!McpBridge.TryResolve<IMcpChartIndicator>(out var mcpChartIndicator))
                    {
                        SetResult((false, null, false, "IMcpChartIndicator 服务不可用"));
                        return;
                    }

                    // A null from the service is replaced by an empty JArray, so a successful
                    // result always carries an array.
                    var elements = mcpChartIndicator.GetListChartElements(elementType) ?? new JArray();
                    // This runs inside the same callback, so GetTrendChartsInfo is also called on
                    // the UI thread.
                    bool isTrendChart = CheckIsTrendChart(elements, mcpChartIndicator, toolId);

                    SetResult((true, elements, isTrendChart, null));
                }
                catch (Exception ex)
                {
                    LoggerAi.Error($"GetListChartElements 执行异常 [toolId: {toolId}]: {ex.Message}");
                    SetResult((false, null, false, $"获取图表元素异常: {ex.Message}"));
                }

                void SetResult((bool Success, JArray Data, bool IsTrendChart, string ErrorMessage) result)
                {
                    // Only the first call moves isCompleted from 0 to 1 and completes the task; a
                    // result arriving after the timeout has set the flag is dropped.
                    if (Interlocked.CompareExchange(ref isCompleted, 1, 0) == 0)
                    {
                        tcs.TrySetResult(result);
                    }
                }
            }), DispatcherPriority.Normal);

            // 10秒超时保护（图表获取相对较快）
            var timeoutTask = Task.Delay(TimeSpan.FromSeconds(10));
            // The 10-second delay is not cancelled when the work wins; it only bounds how long the
            // caller waits.
            var completedTask = await Task.WhenAny(tcs.Task, timeoutTask);

            if (completedTask == timeoutTask)
            {
                // Closing the flag here stops a late callback from completing the abandoned task;
                // the service call itself is not stopped.
                Interlocked.Exchange(ref isCompleted, 1);
                LoggerAi.Error($"处理超时 (10秒) [toolId: {toolId}]");
                return (false, null, false, "处理超时 (10秒)");
            }

            return await tcs.Task;
        }

        /// <summary>
        /// 检查是否为分时图
        /// </summary>
        private static bool CheckIsTrendChart(JArray elements, IMcpChartIndicator chartIndicatorService, string toolId)
        {
            // Only the first element is inspected. The reply counts as trend-chart only when that
            // element is a JSON object whose message field contains the checked phrase and
            // GetTrendChartsInfo returns non-null.
            if (elements == null || elements.Count == 0)
            {
                return false;
            }

            try
            {
                var firstElement = elements[0] as JObject;
                if (firstElement == null)
                    return false;

                // 如果返回了简单消息（当前不在K线）
                if (!firstElement.ContainsKey("message"))
                    return false;

                var message = firstElement["message"]?.ToString() ?? string.Empty;
                // This is a substring match, so extra text around the phrase still counts.
                if (!message.Contains("当前不在K线"))
                    return false;

                // 检查是否有分时版本
                return chartIndicatorService.GetTrendChartsInfo() != null;
            }
            catch (Exception ex)
            {
                // Any error here, including one from GetTrendChartsInfo, is logged and treated as
                // not a trend chart, so the elements go through the normal path.
                LoggerAi.Error($"CheckIsTrendChart 检查分时图时出错 [toolId: {toolId}]: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// 创建错误响应 JObject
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
