/*
 * Keeps a case-insensitive registry of agent tools and dispatches calls to them by name. The
 * constructor registers a fixed set of tool instances, each under its lower-cased ToolName and,
 * when set, its lower-cased OldName, so one instance can sit under two keys. ExecuteToolAsync
 * looks up the lower-cased name and returns the tool's own task, or a completed task holding an
 * error JObject when the name is empty or unknown. GetAllTools collapses aliases back to one entry
 * per tool name. Only that listing takes the lock; registration and lookup use the dictionary
 * without it.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Util;
using Newtonsoft.Json.Linq;
using Weldalio.Sdk.MCP.ToosEngine.Tools;

namespace Weldalio.Sdk.MCP.ToosEngine
{

    /// <summary>
    /// 函数工具引擎
    /// </summary>
    public class AgentFunctionToolEngine : Singleton<AgentFunctionToolEngine>
    {

        // 工具注册表：工具名 -> 工具实例
        private readonly Dictionary<string, IAgentFunctionTool> _tools = new Dictionary<string, IAgentFunctionTool>();
        /// <summary>
        /// Guards only the snapshot in GetAllTools; RegisterTool and ExecuteToolAsync do not take
        /// it.
        /// </summary>
        private readonly object _lock = new object();

        /// <summary>
        /// 获取所有工具（按名字去重）
        /// </summary>
        public IEnumerable<IAgentFunctionTool> GetAllTools()
        {
            lock (_lock)
            {
                // Grouping by lower-cased ToolName drops the extra entry an OldName alias creates,
                // e.g. a tool keyed under "x" and alias "y" is listed once. Tools whose ToolName
                // is null all fall into one null group, so only the first of them is kept. ToList
                // copies inside the lock so the caller enumerates a snapshot.
                return _tools.Values
                    .GroupBy(t => t.ToolName?.ToLower())
                    .Select(g => g.First())
                    .ToList();
            }
        }

        /// <summary>
        /// 获取所有工具名字列表
        /// </summary>
        public IEnumerable<string> GetAllToolNames()
        {
            // Tools with a null or empty ToolName are left out here even though GetAllTools can
            // still return one of them.
            return GetAllTools()
                .Select(t => t.ToolName)
                .Where(n => !string.IsNullOrEmpty(n));
        }

        /// <summary>
        /// Registration order matters only when two tools share a lower-cased name or alias: the
        /// later call overwrites the earlier key, and the earlier tool becomes unreachable under
        /// that name.
        /// </summary>
        public AgentFunctionToolEngine()
        {
            // 自动注册所有核心工具
            RegisterTool(new GetCandlestickChartsInfoTool());

            /* 绘图+画线工具 */
            RegisterTool(new AddDrawingToolTool());

            /* 指标工具 */
            RegisterTool(new AddSystemIndicatorTool());
            RegisterTool(new GenerateIndicatorTool());

            /* K线图通用工具 */
            RegisterTool(new RemoveChartElementTool());
            RegisterTool(new ListChartElementsTool());
            RegisterTool(new SwitchChartPeriodTool());

            /* 行情工具 */
            RegisterTool(new SearchInformationTool());
            RegisterTool(new OpenTool());

            /* 板块管理 */
            RegisterTool(new UpdateSectorStocksTool());
            RegisterTool(new ManageSectorTool());

            /* 组件 */
            RegisterTool(new GetComponentDataTool());
            RegisterTool(new ImportComponentConfigTool());
            RegisterTool(new InspectPageTool());
            RegisterTool(new ExecuteUIActionTool());
            RegisterTool(new SetAdjustPriceTool());
            RegisterTool(new QueryUserSectorsTool());
            RegisterTool(new ComponentActionTool());
            RegisterTool(new ListComponentActionsTool());
            RegisterTool(new ManageNumberMarkTool());
            RegisterTool(new ManageColorMarkTool());
            RegisterTool(new ManageStickyNoteTool());
            RegisterTool(new TableHeadSchemeTool());
            RegisterTool(new WidgetLayoutTool());
            RegisterTool(new ManageDividerLineTool());
            RegisterTool(new SearchStockTool());
            RegisterTool(new CloseComponentTool());
            RegisterTool(new TableActionTool());
            RegisterTool(new GetStockInfoEventsTool());
            RegisterTool(new MarketOverviewTool());
            RegisterTool(new QueryLimitupGeneTool());
            RegisterTool(new QueryCapitalFlowTool());
            RegisterTool(new QueryHkHot24HTool());
            RegisterTool(new QueryMarginTradingBalanceTool());
            RegisterTool(new QueryNorthboundCapitalFlowTool());
            RegisterTool(new QueryStockProfileTagsTool());
            RegisterTool(new QuerySecurityBelongsTool());
            RegisterTool(new QueryMarketRankingTool());
            RegisterTool(new SmartStockSelectionTool());
            RegisterTool(new StockStatusQueryTool());
            RegisterTool(new QueryCallAuctionTool());
            RegisterTool(new SetMaskBorderTool());
        }

        /// <summary>
        /// 注册函数工具
        /// </summary>
        public void RegisterTool(IAgentFunctionTool tool)
        {
            if (tool == null)
            {
                LoggerAi.Error("[ToolEngine] 尝试注册空工具");
                return;
            }

            // Lower-casing here and in ExecuteToolAsync makes lookup case-insensitive. A tool with
            // a null or empty ToolName gets no primary key and can be reached only through its
            // OldName, if it has one.
            var name = tool.ToolName?.ToLower() ?? "";
            if (!string.IsNullOrEmpty(name))
            {
                // Indexer assignment replaces an existing entry instead of throwing on a duplicate
                // key.
                _tools[name] = tool;
            }

            if (!string.IsNullOrEmpty(tool.OldName))
            {
                // The alias key points at the same instance as the primary key.
                _tools[tool.OldName.ToLower()] = tool;
            }

            LoggerAi.Info("[ToolEngine] 已注册工具: " + tool.ToolName);
        }

        /// <summary>
        /// 执行工具并返回结果字典
        /// </summary>
        /// <param name="toolName">工具名称</param>
        /// <param name="input">工具输入(JSON格式)</param>
        /// <param name="toolId">工具ID</param>
        /// <param name="isExternal">是否为外部工具(兼容参数，保留原值穿透)</param>
        /// <returns>工具执行结果 JObject</returns>
        public System.Threading.Tasks.Task<JObject> ExecuteToolAsync(string toolName, JObject input, string toolId, bool isExternal)
        {
            // Covers both null and empty; a whitespace-only name passes this check and fails the
            // lookup below.
            if (string.IsNullOrEmpty(toolName))
            {
                LoggerAi.Error("[ToolEngine] 工具名称为空");
                // 错误结构：tool_id, toolName, error 字段全部保留 string 格式
                return System.Threading.Tasks.Task.FromResult(new JObject
                {
                    ["tool_id"] = toolId,
                    ["toolName"] = toolName,
                    ["success"] = false,
                    ["error"] = "工具名称不能为空"
                } as JObject);
            }

            LoggerAi.Step("[ToolEngine] 异步执行工具: " + toolName);

            var nameLower = toolName.ToLower();
            if (_tools.TryGetValue(nameLower, out var tool))
            {
                // isExternal is only written to the log and is not passed on to the tool.
                LoggerAi.Info($"[ToolEngine] 执行工具: {toolName} (tool_id: {toolId}, is_external: {isExternal})");
                // The tool's task is returned unawaited, so any exception the tool does not handle
                // itself reaches the caller instead of becoming an error JObject here.
                return tool.ExecuteAsync(input, toolId);
            }

            LoggerAi.Info("[ToolEngine] 未找到工具: " + toolName);
            // An unknown name yields success false with a message asking the agent to pick another
            // tool.
            return System.Threading.Tasks.Task.FromResult(new JObject
            {
                ["tool_id"] = toolId,
                ["toolName"] = toolName,
                ["success"] = false,
                ["error"] = "执行错误:当前客户端版本不支持该工具，请执行其他工具"
            } as JObject);
        }
    }
}
