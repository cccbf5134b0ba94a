/*
 * Environment type for this plugin; it adds only one string constant, PluginName, to
 * EnvironmentBase.
 */
using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins.Plugins.TradingStatusMTPlugin
{
    /// <summary>
    /// The TradingStatusMT environment.
    /// </summary>
    public class TradingStatusMTEnvironment : EnvironmentBase
    {
        public const string PluginName = "PluginName";
    }
}
