/*
 * Answers the getGlobalFunctionsList tool call by asking the component service, on the WPF
 * dispatcher thread, for its list of global functions and returning that object itself as the tool
 * response. ExecuteOnUIThreadWithTimeoutAsync queues the call and races it against a 10-second
 * delay through a shared completion flag. ExecuteAsync turns a failure or an exception into a
 * success-false message object.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using System.Windows;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    /// <summary>
    /// 获取独立功能列表工具 - MCP 工具实现
    /// </summary>
    public class GetGlobalFunctionsListTool : AgentFunctionToolBase
    {
        public override string ToolName => "getGlobalFunctionsList";

        /// <summary>
        /// The service's JObject is returned as is, not wrapped under a data key, so its own fields
        /// form the response. The input object is not read.
        /// </summary>
        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            LoggerAi.Step($"getGlobalFunctionsList 入口 [toolId: {toolId}]");

            try
            {
                // 在 UI 线程执行，添加超时机制
                var (success, resultObj, error) = await ExecuteOnUIThreadWithTimeoutAsync(toolId);

                if (!success)
                {
                    LoggerAi.Error($"获取功能列表失败 [toolId: {toolId}]: {error}");
                    return CreateErrorResponse(error);
                }

                LoggerAi.Info($"获取功能列表成功 [toolId: {toolId}]");
                return resultObj;
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"getGlobalFunctionsList 执行异常 [toolId: {toolId}]: {ex.Message}");
                return CreateErrorResponse("获取独立功能列表失败: " + ex.Message);
            }
        }

        private async Task<(bool success, JObject data, string error)> ExecuteOnUIThreadWithTimeoutAsync(string toolId)
        {
            // RunContinuationsAsynchronously keeps the awaiting code from running inline on the UI
            // thread when the callback sets the result.
            var tcs = new TaskCompletionSource<(bool, JObject, string)>(TaskCreationOptions.RunContinuationsAsynchronously);
            int isCompleted = 0;

            // 只设置一次结果
            void SetResultOnce((bool, JObject, string) result)
            {
                if (System.Threading.Interlocked.CompareExchange(ref isCompleted, 1, 0) == 0)
                {
                    tcs.TrySetResult(result);
                }
            }

            // 在主线程安全地执行 GetGlobalFunctionsList
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // 通过依赖注入容器获取服务
                    if (!McpBridge.TryResolve<Weldalio.Sdk.IMcpComponent>(out var componentService))
                    {
                        LoggerAi.Error($"IMcpComponent 服务不可用 [toolId: {toolId}]");
                        SetResultOnce((false, null, "组件服务不可用"));
                        return;
                    }

                    var result = componentService.GetGlobalFunctionsList();
                    
                    // A null result is a failure, while any non-null object, including an empty
                    // one, passes.
                    if (result == null)
                    {
                        SetResultOnce((false, null, "获取功能列表返回空结果"));
                        return;
                    }

                    // 确保返回格式包含 success 字段
                    if (result["success"] == null)
                    {
                        result["success"] = true;
                    }
                    
                    SetResultOnce((true, result, null));
                }
                catch (Exception ex)
                {
                    LoggerAi.Error($"GetGlobalFunctionsList 执行异常 [toolId: {toolId}]: {ex.Message}");
                    SetResultOnce((false, null, $"获取功能列表异常: {ex.Message}"));
                }
            }), System.Windows.Threading.DispatcherPriority.Normal);

            // 返回 10 秒延迟任务用于超时比较
            Task timeoutTask = Task.Delay(TimeSpan.FromSeconds(10));
            
            // 使用 WhenAny 比较，而不是 Wait，避免阻塞
            var completedTask = await Task.WhenAny(tcs.Task, timeoutTask);
            
            // The delay starts after queuing, so time in the dispatcher queue counts toward the 10
            // seconds. On timeout the flag is set so a late result from the callback is discarded.
            if (completedTask == timeoutTask)
            {
                System.Threading.Interlocked.Exchange(ref isCompleted, 1);
                LoggerAi.Error($"处理超时 (10秒) [toolId: {toolId}]");
                return (false, null, "处理超时 (10秒)");
            }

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
