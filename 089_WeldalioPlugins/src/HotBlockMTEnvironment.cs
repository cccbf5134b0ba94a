using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 热点板块 环境变量
    /// </summary>
    public class HotBlockMTEnvironment: EnvironmentBase
    {
        /// <summary>
        /// 全局——根据组件类型指定的环境变量:名称
        /// </summary>
        public const string PluginName = "PluginName";
        /// <summary>
        /// Key for the stock-list tip text in this plugin's resource file.
        /// </summary>
        public const string StockListTip = "StockListTip";

    }



}
