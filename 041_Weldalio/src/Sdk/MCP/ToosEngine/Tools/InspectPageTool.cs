/*
 * Implements the inspectPage agent tool, which turns a JSON request into window, structure-mode
 * and filter-type settings and asks an IMcpPage service, resolved through McpBridge, to describe
 * the current page. ExecuteAsync runs ParseParameters and stops on the first error from
 * ValidateParameters before any UI work. It then awaits ExecuteOnUIThreadWithTimeoutAsync, which
 * queues the inspection on the WPF application dispatcher and races it against a 15-second delay.
 * Failures, thrown exceptions included, come back as a JObject with success false and a message
 * from CreateErrorResponse. On success the service's own JObject is returned with tool_id,
 * toolName and windowTarget written into it.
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
    /// MCP 页面检查工具 - 检查当前页面结构
    /// 支持扁平化和嵌套化两种结构模式
    /// </summary>
    public class InspectPageTool : AgentFunctionToolBase
    {
        /// <summary>
        /// 工具名称
        /// </summary>
        public override string ToolName => "inspectPage";

        /// <summary>
        /// 执行页面检查（在UI线程执行以确保访问View）
        /// </summary>
        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            // ★ 阶段标记：入口
            LoggerAi.Step($"inspectPage 入口 [toolId: {toolId}]");
            Logger.Debug($"[DEBUG] [InspectPageTool] 入口方法调用 [toolId: {toolId}]");

            // Parsing, validation and the dispatcher call all sit inside this try. An exception
            // from any of them, such as a null Application.Current, becomes an error JObject
            // rather than leaving ExecuteAsync.
            try
            {
                // 解析参数（兼容两种格式：直接参数或 {parameters: {...}} 包装）
                var (windowTarget, structureMode, filterType) = ParseParameters(input);

                Logger.Debug($"[DEBUG] [InspectPageTool] 参数解析 - windowTarget:{windowTarget}, structureMode:{structureMode}, filterType:{filterType} [toolId: {toolId}]");
                LoggerAi.Info($"[inspectPage] [toolId: {toolId}] windowTarget={windowTarget}, structureMode={structureMode}, filterType={filterType}");

                // 验证参数
                var validationResult = ValidateParameters(structureMode, filterType, toolId);
                // A non-null value is already a finished error response; returning here keeps a
                // bad mode from ever being queued on the UI thread.
                if (validationResult != null)
                {
                    return validationResult;
                }

                var result = await ExecuteOnUIThreadWithTimeoutAsync(windowTarget, structureMode, filterType, toolId);
                // When the page service itself reported success false, Data holds its JObject.
                // Only ErrorMessage is carried into a new error object, so any other fields the
                // service returned are dropped.
                if (!result.Success)
                {
                    LoggerAi.Error($"页面检查失败 [toolId: {toolId}]: {result.ErrorMessage}");
                    return CreateErrorResponse(result.ErrorMessage);
                }

                LoggerAi.Info($"页面检查成功 [toolId: {toolId}]");
                Logger.Debug($"[DEBUG] [InspectPageTool] 页面检查成功 [toolId: {toolId}]");
                // Data is the service's own object, already stamped with tool_id, toolName and
                // windowTarget on the UI thread.
                return result.Data;
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"inspectPage 执行异常 [toolId: {toolId}]: {ex.Message}");
                Logger.Debug($"[DEBUG] [InspectPageTool] 执行异常 - error:{ex.Message} [toolId: {toolId}]");
                return CreateErrorResponse($"页面检查失败: {ex.Message}");
            }
        }

        /// <summary>
        /// 解析参数（兼容两种格式：直接参数或 {parameters: {...}} 包装）
        /// </summary>
        private (string windowTarget, string structureMode, string filterType) ParseParameters(JObject input)
        {
            // 定义默认值
            const string defaultWindowTarget = "Main";
            const string defaultStructureMode = "flat";
            const string defaultFilterType = "all";

            // The values start as Main, flat and all; each one is kept whenever input is null or
            // its key is absent.
            string windowTarget = defaultWindowTarget;
            string structureMode = defaultStructureMode;
            string filterType = defaultFilterType;

            if (input == null)
                return (windowTarget, structureMode, filterType);

            // 尝试从 parameters 包装中获取
            JObject paramsObj = null;
            // A parameters value that is not a JSON object (a string, say) makes the as-cast give
            // null, and the root object is read instead.
            if (input.ContainsKey("parameters"))
            {
                paramsObj = input["parameters"] as JObject;
            }

            // 如果没有 parameters 包装，直接从根对象获取
            if (paramsObj == null)
            {
                paramsObj = input;
            }

            if (paramsObj != null)
            {
                // Only structureMode and filterType are lowercased; windowTarget keeps its case.
                // Example: {parameters:{structureMode:' Nested '}} yields ('Main', 'nested',
                // 'all').
                windowTarget = paramsObj["windowTarget"]?.ToString()?.Trim() ?? defaultWindowTarget;
                structureMode = paramsObj["structureMode"]?.ToString()?.Trim()?.ToLower() ?? defaultStructureMode;
                filterType = paramsObj["filterType"]?.ToString()?.Trim()?.ToLower() ?? defaultFilterType;
            }

            return (windowTarget, structureMode, filterType);
        }

        /// <summary>
        /// 验证参数合法性
        /// </summary>
        private JObject ValidateParameters(string structureMode, string filterType, string toolId)
        {
            // Matching is exact against already-lowercased text. structureMode is checked first,
            // so when both values are bad only the structureMode error is reported.
            if (structureMode != "flat" && structureMode != "nested")
            {
                LoggerAi.Error($"无效的 structureMode: {structureMode} [toolId: {toolId}]");
                return CreateErrorResponse("无效的 structureMode，仅支持 'flat' 或 'nested'");
            }

            if (filterType != "all" && filterType != "component" && filterType != "element")
            {
                LoggerAi.Error($"无效的 filterType: {filterType} [toolId: {toolId}]");
                return CreateErrorResponse("无效的 filterType，仅支持 'all'、'component' 或 'element'");
            }

            // Null tells ExecuteAsync that both values passed.
            return null;
        }

        /// <summary>
        /// 在 UI 线程上执行页面检查（带超时保护）
        /// 设计：UI 线程异步执行，避免卡死 Dispatcher 队列
        /// </summary>
        private async Task<(bool Success, JObject Data, string ErrorMessage)> ExecuteOnUIThreadWithTimeoutAsync(
            string windowTarget, string structureMode, string filterType, string toolId)
        {
            // 使用 TaskCompletionSource 实现异步
            var tcs = new TaskCompletionSource<(bool, JObject, string)>(TaskCreationOptions.RunContinuationsAsynchronously);
            // isCompleted is shared by the queued callback and this method: 0 while open, 1 once a
            // result or the timeout has claimed the task. The TaskCompletionSource uses
            // RunContinuationsAsynchronously, so code awaiting it does not resume inline on the UI
            // thread inside TrySetResult.
            int isCompleted = 0;

            // 派发到 UI 线程（异步返回 Task，不阻塞）
            var dispatcher = Application.Current.Dispatcher;
            // BeginInvoke only queues the callback at Normal priority and returns at once. The
            // callback runs later on the dispatcher's thread, where the page service can touch the
            // views.
            dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (!McpBridge.TryResolve<IMcpPage>(out var mcpPage))
                    {
                        LoggerAi.Error($"IMcpPage 服务不可用 [toolId: {toolId}]");
                        SetResult((false, null, "页面检查服务不可用"));
                        return;
                    }

                    var options = new InspectPageOptions
                    {
                        WindowTarget = windowTarget,
                        StructureMode = structureMode,
                        FilterType = filterType
                    };

                    // The inspection runs synchronously on the UI thread; the timeout below only
                    // stops waiting for it and does not cancel this call.
                    var result = mcpPage.InspectPage(options);

                    if (result == null)
                    {
                        SetResult((false, null, "页面检查返回空结果"));
                        return;
                    }

                    // A missing success field counts as failure. The service's message, or a
                    // default text, becomes the error.
                    var success = result["success"]?.Value<bool>() ?? false;
                    if (!success)
                    {
                        var message = result["message"]?.ToString() ?? "页面检查失败";
                        SetResult((false, result, message));
                        return;
                    }

                    // These fields are written into the service's own object, replacing any keys
                    // of the same name it already had.
                    result["tool_id"] = toolId;
                    result["toolName"] = "inspectPage";
                    result["windowTarget"] = windowTarget;

                    SetResult((true, result, null));
                }
                catch (Exception ex)
                {
                    LoggerAi.Error($"InspectPage 执行异常 [toolId: {toolId}]: {ex.Message}");
                    SetResult((false, null, $"页面检查异常: {ex.Message}"));
                }

                // CompareExchange flips isCompleted from 0 to 1 only once, so only the first
                // outcome completes the task. After a timeout has set the flag, a late result is
                // silently discarded.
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

            // Setting the flag here makes a callback that finishes later, or is still queued, drop
            // its result instead of completing the abandoned task.
            if (completedTask == timeoutTask)
            {
                Interlocked.Exchange(ref isCompleted, 1);
                LoggerAi.Error($"处理超时 (15秒) [toolId: {toolId}]");
                return (false, null, "处理超时 (15秒)");
            }

            // tcs.Task has already finished at this point, so this await returns its tuple without
            // waiting.
            return await tcs.Task;
        }

        /// <summary>
        /// 创建错误响应 JObject
        /// </summary>
        private static JObject CreateErrorResponse(string message)
        {
            // Same two-field shape as the validation errors, so every failure looks alike to the
            // caller.
            return new JObject
            {
                ["success"] = false,
                ["message"] = message
            };
        }
    }
}
