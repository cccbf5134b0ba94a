/*
 * Handles the importComponentConfig tool call by checking that a component is identified by id or
 * name and that configFiles is non-empty. It then asks the IMcpComponent service, resolved through
 * McpBridge, to import the files on the WPF dispatcher. ExecuteOnUIThreadWithTimeoutAsync races
 * that work against a 15-second timer and reduces the outcome to a success flag, the service's
 * reply and an error message. ExecuteAsync returns the service's reply unchanged on success, and
 * otherwise a minimal success=false object.
 */
using Weldalio.Core.DataModel;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    public class ImportComponentConfigTool : AgentFunctionToolBase
    {
        public override string ToolName => "importComponentConfig";

        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            LoggerAi.Step($"importComponentConfig 入口 [toolId: {toolId}]");
            Weldalio.Core.Protocols.Logger.Debug($"[DEBUG] [ImportComponentConfigTool] 入口方法调用 [toolId: {toolId}]");

            try
            {
                string componentId = input["componentId"]?.ToString()?.Trim();
                string name = input["name"]?.ToString()?.Trim();
                // configFiles must be a JSON array; any other token type becomes null and fails
                // validation.
                JArray configFiles = input["configFiles"] as JArray;

                Weldalio.Core.Protocols.Logger.Debug($"[DEBUG] [ImportComponentConfigTool] 参数解析 - componentId:{componentId}, name:{name}, configFilesCount:{configFiles?.Count ?? 0} [toolId: {toolId}]");

                JObject validationError = ValidateParameters(componentId, name, configFiles, toolId);
                if (validationError != null)
                {
                    return validationError;
                }

                LoggerAi.Info($"[importComponentConfig] [toolId: {toolId}] 组件ID: {componentId}, 组件名称: {name}, 配置文件数量: {configFiles.Count}");

                // On failure only errorMessage is used, so a reply the service returned alongside
                // a failure is not passed back to the caller.
                var (success, result, errorMessage) = await ExecuteOnUIThreadWithTimeoutAsync(componentId, name, configFiles, toolId);

                if (!success)
                {
                    LoggerAi.Error($"导入配置失败 [toolId: {toolId}]: {errorMessage}");
                    return CreateErrorResponse(errorMessage);
                }

                LoggerAi.Info($"导入配置成功 [toolId: {toolId}]");
                Weldalio.Core.Protocols.Logger.Debug($"[DEBUG] [ImportComponentConfigTool] 导入配置成功 [toolId: {toolId}]");

                return result;
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"importComponentConfig 执行异常 [toolId: {toolId}]: {ex.Message}");
                Weldalio.Core.Protocols.Logger.Debug($"[DEBUG] [ImportComponentConfigTool] 执行异常 - error:{ex.Message} [toolId: {toolId}]");
                return CreateErrorResponse($"导入配置失败: {ex.Message}");
            }
        }

        /// <summary>
        /// Returns null when the input is usable: componentId alone, name alone or both pass the
        /// identity check, and configFiles needs at least one element.
        /// </summary>
        private JObject ValidateParameters(string componentId, string name, JArray configFiles, string toolId)
        {
            if (string.IsNullOrEmpty(componentId) && string.IsNullOrEmpty(name))
            {
                LoggerAi.Error($"componentId 或 name 至少需要提供一个 [toolId: {toolId}]");
                return CreateErrorResponse("componentId 或 name 至少需要提供一个");
            }

            if (configFiles == null || configFiles.Count == 0)
            {
                LoggerAi.Error($"configFiles 参数不能为空 [toolId: {toolId}]");
                return CreateErrorResponse("configFiles 参数不能为空");
            }

            return null;
        }

        private async Task<(bool success, JObject result, string errorMessage)> ExecuteOnUIThreadWithTimeoutAsync(
            string componentId, string name, JArray configFiles, string toolId)
        {
            // RunContinuationsAsynchronously keeps ExecuteAsync's continuation off the dispatcher
            // thread that calls TrySetResult.
            var tcs = new TaskCompletionSource<(bool success, JObject result, string errorMessage)>(TaskCreationOptions.RunContinuationsAsynchronously);
            // One-way flag shared by SetResult and the timeout path. The first to change it from 0
            // to 1 decides the outcome, so a dispatcher result arriving after a timeout is
            // discarded.
            int isCompleted = 0; // 0: false, 1: true

            Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
            {
                try
                {
                    if (!McpBridge.TryResolve<IMcpComponent>(out var componentService))
                    {
                        LoggerAi.Error($"IMcpComponent 服务不可用 [toolId: {toolId}]");
                        SetResult((false, null, "组件服务不可用"));
                        return;
                    }

                    LoggerAi.Info($"ImportComponentConfigAsync 调用开始 [toolId: {toolId}]");
                    var result = await componentService.ImportComponentConfigAsync(componentId, name, configFiles);
                    LoggerAi.Info($"ImportComponentConfigAsync 调用完成 [toolId: {toolId}]");

                    if (result == null)
                    {
                        SetResult((false, null, "导入配置返回空结果"));
                        return;
                    }

                    // A missing or false success field counts as failure. The message is taken
                    // from error, then from message, then from a fixed fallback.
                    if (!(result["success"]?.Value<bool>() ?? false))
                    {
                        string errorMessage = result["error"]?.ToString() ?? result["message"]?.ToString() ?? "导入失败";
                        SetResult((false, result, errorMessage));
                        return;
                    }

                    SetResult((true, result, null));
                }
                catch (Exception ex)
                {
                    LoggerAi.Error($"ImportComponentConfigAsync 执行异常 [toolId: {toolId}]: {ex.Message}");
                    SetResult((false, null, $"导入配置异常: {ex.Message}"));
                }

                // Every exit of the callback goes through this guard, so only the first outcome
                // reaches tcs.
                void SetResult((bool success, JObject result, string errorMessage) result)
                {
                    if (Interlocked.CompareExchange(ref isCompleted, 1, 0) == 0)
                    {
                        tcs.TrySetResult(result);
                    }
                }
            }), System.Windows.Threading.DispatcherPriority.Normal);

            var timeoutTask = Task.Delay(TimeSpan.FromSeconds(15));
            var completedTask = await Task.WhenAny(tcs.Task, timeoutTask);

            if (completedTask == timeoutTask)
            {
                Interlocked.Exchange(ref isCompleted, 1);
                LoggerAi.Error($"处理超时 (15秒) [toolId: {toolId}]");
                return (false, null, "处理超时 (15秒)");
            }

            return await tcs.Task;
        }


        /// <summary>
        /// Error replies from this tool carry only success and message, with no tool id or tool
        /// name.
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
