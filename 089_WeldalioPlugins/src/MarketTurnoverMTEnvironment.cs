/*
 * Environment for the market turnover plugin, with one constant, PluginName, whose value is its
 * own name.
 */
using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    public class MarketTurnoverMTEnvironment : EnvironmentBase
    {
        /// <summary>
        /// 插件名称
        /// </summary>
        public const string PluginName = nameof(PluginName);

    }
}
