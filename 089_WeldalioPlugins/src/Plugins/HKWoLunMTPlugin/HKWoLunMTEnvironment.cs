/*
 * Environment type for this plugin, adding only a PluginName constant to EnvironmentBase.
 */
using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins.Plugins.HKWoLunMTPlugin
{
    public class HKWoLunMTEnvironment : EnvironmentBase
    {
        public const string PluginName = @"PluginName";
    }
}
