/*
 * Environment type for this plugin, adding only a PluginName constant to EnvironmentBase.
 */
using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins.Plugins.HkHot24HMTPlugin
{
    public class HkHot24HMTEnvironment : EnvironmentBase
    {
        public const string PluginName = @"PluginName";
    }
}
