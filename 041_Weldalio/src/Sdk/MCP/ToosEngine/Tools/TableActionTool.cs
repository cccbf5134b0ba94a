/*
 * Runs a named action on one visible quote table and returns that table's own JObject result.
 * ExecuteAsync reads action, parameters and componentId, then on the WPF dispatcher picks the
 * target from TableServiceProvider.Instance.VisibleTables: the table with that componentId, or the
 * only visible table when none is given. The action must appear in the table's GetSupportedActions
 * (case-insensitive) before ExecuteMcpAction runs. A TaskCompletionSource with a 10-second timeout
 * and an Interlocked flag hands the result back.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Weldalio.Context.Interface.MCP;
using Weldalio.Table;
using Newtonsoft.Json.Linq;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    public class TableActionTool : AgentFunctionToolBase
    {
        public override string ToolName => "tableAction";

        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            LoggerAi.Step($"tableAction 开始 [toolId: {toolId}]");
            try
            {
                var action = input["action"]?.ToString()?.Trim();
                // A missing or non-object parameters value becomes an empty object, so the table
                // always receives a JObject.
                var parameters = input["parameters"] as JObject ?? new JObject();
                var componentId = input["componentId"]?.ToString()?.Trim();

                // Only action is required here; componentId is optional.
                if (string.IsNullOrEmpty(action))
                    return Error("action 不能为空");

                var tcs = new TaskCompletionSource<JObject>(TaskCreationOptions.RunContinuationsAsynchronously);
                // Stays 0 until the UI callback calls Complete; the timeout path does not change
                // it.
                int isCompleted = 0;

                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        IMcpComponentInstance tableTarget;

                        // componentId must match exactly and case-sensitively among the tables
                        // visible when the callback runs.
                        if (!string.IsNullOrEmpty(componentId))
                        {
                            // 用户指定了 componentId，直接查找
                            tableTarget = TableServiceProvider.Instance.VisibleTables
                                .FirstOrDefault(w => w.ComponentId == componentId);
                            if (tableTarget == null)
                            {
                                Complete(Error($"未找到 componentId={componentId} 的行情表格"));
                                return;
                            }
                        }
                        else
                        {
                            // 未指定 componentId，自动选择
                            var allTables = TableServiceProvider.Instance.VisibleTables.ToList();
                            if (allTables.Count == 0)
                            {
                                Complete(Error("未找到可见的行情表格"));
                                return;
                            }
                            // With several tables and no componentId, no table is guessed; the
                            // error lists each as Name(Id) so the caller can retry with
                            // componentId.
                            if (allTables.Count > 1)
                            {
                                var candidates = string.Join(", ", allTables.Select(w => $"{w.ComponentName}({w.ComponentId})"));
                                Complete(Error($"页面有多个行情表格，请先用 inspectPage 获取组件实例ID，再通过 componentId 参数指定目标表格。当前可见表格：{candidates}"));
                                return;
                            }
                            tableTarget = allTables[0];
                        }

                        // The supported-action check ignores case, but the action is passed to the
                        // table unchanged, e.g. "SORT" passes when "sort" is supported.
                        if (!tableTarget.GetSupportedActions().Contains(action, StringComparer.OrdinalIgnoreCase))
                        {
                            Complete(Error($"行情表格不支持操作: {action}，支持: {string.Join(", ", tableTarget.GetSupportedActions())}"));
                            return;
                        }

                        // The table's reply is returned as it stands, without tool_id or an added
                        // success flag.
                        Complete(tableTarget.ExecuteMcpAction(action, parameters));
                    }
                    catch (Exception ex)
                    {
                        // Exceptions inside the UI callback become an error reply carrying the raw
                        // exception message.
                        Complete(Error(ex.Message));
                    }
                }), DispatcherPriority.Normal);

                var timeout = Task.Delay(TimeSpan.FromSeconds(10));
                // On timeout the callback may still run later and set tcs, but that result is no
                // longer read.
                if (await Task.WhenAny(tcs.Task, timeout) == timeout)
                    return Error("操作超时");

                return await tcs.Task;

                void Complete(JObject r)
                {
                    // The flag lets only the first Complete call set the result.
                    if (Interlocked.CompareExchange(ref isCompleted, 1, 0) == 0)
                        tcs.TrySetResult(r);
                }
            }
            catch (Exception ex)
            {
                // Reached by failures outside the UI callback, such as a missing
                // Application.Current.
                LoggerAi.Error($"tableAction 异常 [toolId: {toolId}]: {ex.Message}");
                return Error($"操作失败: {ex.Message}");
            }
        }

        /// <summary>
        /// Error replies carry only success=false and a message.
        /// </summary>
        private static JObject Error(string message)
            => new JObject { ["success"] = false, ["message"] = message };
    }
}
