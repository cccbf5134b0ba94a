/*
 * Supplies the plugin's base environment, adding only a name constant and a parameterless
 * constructor to EnvironmentBase.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 插件的基础环境对象
    /// </summary>
    public class CommonPrefabMTEnvironment : EnvironmentBase
    {
        public const string PluginName = "PluginName";

        public CommonPrefabMTEnvironment() { }
    }
}
