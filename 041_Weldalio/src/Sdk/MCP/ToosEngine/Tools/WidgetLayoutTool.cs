/*
 * Routes a widget layout request by its "action" field to an insert, move or remove handler, and
 * rejects any other action. Each handler resolves the page layout service through McpBridge on
 * every call and returns that service's JObject result unchanged. Insert first turns a component
 * name into a plugin id by searching the component library list; move and remove work on an
 * existing widget id instead. The failures checked here return a JObject with success false, the
 * tool name, tool_id and a message rather than throwing.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    /// <summary>
    /// 组件布局工具 — 操作 WELDALIO 自选股首页的组件布局
    /// 包括插入、移动和移除组件到指定页面
    /// </summary>
    public class WidgetLayoutTool : AgentFunctionToolBase
    {
        public override string ToolName => "widgetLayout";

        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            // Lowercasing makes matching case-insensitive, so "Move" routes like "move"; a missing
            // action becomes null and falls through to default.
            string action = input["action"]?.ToString()?.ToLower();
            switch (action)
            {
                case "insert":
                    return await ExecuteInsertAsync(input, toolId);
                case "move":
                    return await ExecuteMoveAsync(input, toolId);
                case "remove":
                    return await ExecuteRemoveAsync(input, toolId);
                default:
                    // A null action leaves the interpolated slot in the message empty.
                    return CreateInvalidActionResponse(action, toolId);
            }
        }

        private async Task<JObject> ExecuteInsertAsync(JObject input, string toolId)
        {
            // The service is looked up on each request instead of being cached, so it is only
            // reported unavailable while it cannot be resolved.
            if (!McpBridge.TryResolve<IMcpPageLayout>(out var layout))
                return CreateServiceUnavailableResponse(toolId);

            string name = input["name"]?.ToString();
            string position = input["position"]?.ToString();
            string targetWidgetId = input["targetWidgetId"]?.ToString();
            // Only pageName gets a default; position and targetWidgetId are passed on as they are,
            // even when null.
            string pageName = input["pageName"]?.ToString() ?? "自选股";

            // 通过组件名称查找 PluginId
            string pluginId = FindPluginIdByName(name);
            if (string.IsNullOrEmpty(pluginId))
            {
                return new JObject
                {
                    ["success"] = false,
                    ["toolName"] = ToolName,
                    ["tool_id"] = toolId,
                    ["message"] = $"未找到组件: {name}"
                };
            }

            // InsertWidget runs synchronously, and Task.FromResult only wraps its result to fit
            // the async signature.
            return await Task.FromResult(layout.InsertWidget(pluginId, position, targetWidgetId, pageName));
        }

        /// <summary>
        /// 通过组件名称查找 PluginId
        /// </summary>
        private static string FindPluginIdByName(string name)
        {
            // An empty string, not null, stands for "not found", which ExecuteInsertAsync detects
            // with IsNullOrEmpty.
            if (string.IsNullOrEmpty(name))
                return string.Empty;

            if (!McpBridge.TryResolve<IMcpComponent>(out var componentService))
                return string.Empty;

            var libraryComponents = componentService.GetLibraryComponentsList();
            if (libraryComponents == null || libraryComponents.Count == 0)
                return string.Empty;

            // 模糊匹配：按 key（导航名称）包含匹配
            foreach (var kvp in libraryComponents)
            {
                // Match is a case-sensitive ordinal substring test, and the first key in
                // enumeration order wins; for example, the name "K线" would match a key "K线图" and
                // return its value.
                if (kvp.Key != null && kvp.Key.Contains(name))
                    return kvp.Value;
            }

            return string.Empty;
        }

        private async Task<JObject> ExecuteMoveAsync(JObject input, string toolId)
        {
            if (!McpBridge.TryResolve<IMcpPageLayout>(out var layout))
                return CreateServiceUnavailableResponse(toolId);

            string operationWidgetId = input["operationWidgetId"]?.ToString();
            string position = input["position"]?.ToString();
            string targetWidgetId = input["targetWidgetId"]?.ToString();
            string pageName = input["pageName"]?.ToString() ?? "自选股";

            // Only the widget id is required; a missing position or target is left for MoveWidget
            // to handle.
            if (string.IsNullOrEmpty(operationWidgetId))
            {
                return new JObject
                {
                    ["success"] = false,
                    ["toolName"] = ToolName,
                    ["tool_id"] = toolId,
                    ["message"] = "缺少必填参数: operationWidgetId"
                };
            }

            return await Task.FromResult(layout.MoveWidget(operationWidgetId, position, targetWidgetId, pageName));
        }

        private async Task<JObject> ExecuteRemoveAsync(JObject input, string toolId)
        {
            if (!McpBridge.TryResolve<IMcpPageLayout>(out var layout))
                return CreateServiceUnavailableResponse(toolId);

            string operationWidgetId = input["operationWidgetId"]?.ToString();
            string pageName = input["pageName"]?.ToString() ?? "自选股";

            // Remove needs nothing but the widget id and page name, so this is the only input
            // check.
            if (string.IsNullOrEmpty(operationWidgetId))
            {
                return new JObject
                {
                    ["success"] = false,
                    ["toolName"] = ToolName,
                    ["tool_id"] = toolId,
                    ["message"] = "缺少必填参数: operationWidgetId"
                };
            }

            return await Task.FromResult(layout.RemoveWidget(operationWidgetId, pageName));
        }

        /// <summary>
        /// The message names IMcpPageLayout because all three actions depend on that one service.
        /// </summary>
        private JObject CreateServiceUnavailableResponse(string toolId)
        {
            return new JObject
            {
                ["success"] = false,
                ["toolName"] = ToolName,
                ["tool_id"] = toolId,
                ["message"] = "IMcpPageLayout 服务不可用"
            };
        }

        private JObject CreateInvalidActionResponse(string action, string toolId)
        {
            return new JObject
            {
                ["success"] = false,
                ["toolName"] = ToolName,
                ["tool_id"] = toolId,
                ["message"] = $"无效的 action: {action}。可选值：insert, move, remove"
            };
        }
    }
}
