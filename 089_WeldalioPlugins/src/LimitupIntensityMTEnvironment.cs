/*
 * Supplies localized strings for this plugin through EnvironmentBase; the Filter constants are
 * further lookup keys whose values equal their names.
 */
using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 涨停强度排行榜 环境变量
    /// </summary>
    public class LimitupIntensityMTEnvironment: EnvironmentBase
    {
        /// <summary>
        /// 全局——根据组件类型指定的环境变量:名称
        /// </summary>
        public const string PluginName = "PluginName";
        public const string FilterGem2Star = "FilterGem2Star";
        public const string FilterST = "FilterST";
    }



}
