using Newtonsoft.Json.Linq;

namespace Weldalio.Sdk
{
    /// <summary>
    /// MCP页面布局接口
    /// </summary>
    public interface IMcpPageLayout
    {
        /// <summary>
        /// 添加组件到页面
        /// </summary>
        /// <param name="pluginId">插件ID</param>
        /// <param name="position">位置（上下左右）</param>
        /// <param name="targetWidgetId">目标组件ID（与位置配套使用）</param>
        /// <param name="pageName">页面名称（默认"自选股"）</param>
        /// <returns>添加结果（含布局信息和新增的widgetId）</returns>
        JObject InsertWidget(string pluginId, string position, string targetWidgetId = null, string pageName = "自选股");

        /// <summary>
        /// 移动布局组件到页面其他位置
        /// </summary>
        /// <param name="operationWidgetId">需移动的目标组件ID</param>
        /// <param name="position">移动目标位置（上下左右）</param>
        /// <param name="targetWidgetId">移动参照的目标组件ID（可选）</param>
        /// <param name="pageName">页面名称（默认&quot;自选股&quot;）</param>
        /// <returns>移动结果（含布局信息的操作响应）</returns>
        JObject MoveWidget(string operationWidgetId, string position, string targetWidgetId = null, string pageName = "自选股");

        /// <summary>
        /// 从页面移除指定组件
        /// </summary>
        /// <param name="operationWidgetId">需移除的目标组件ID</param>
        /// <param name="pageName">页面名称（默认&quot;自选股&quot;）</param>
        /// <returns>移除结果（含布局信息的操作响应）</returns>
        JObject RemoveWidget(string operationWidgetId, string pageName = "自选股");
    }
}
