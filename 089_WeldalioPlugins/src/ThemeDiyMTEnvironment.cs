/*
 * Plugin environment; the PluginName constant is the key the director reads for FriendlyName.
 */
using Weldalio.Sdk;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 系统配置
    /// </summary>
    public class ThemeDiyMTEnvironment : EnvironmentBase
    {
        public ThemeDiyMTEnvironment()
        {
        }

        public const string PluginName = "PluginName";
    }
}
