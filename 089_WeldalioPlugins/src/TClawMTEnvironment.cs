/*
 * Localisation holder for the plugin; its only member is the key that the director looks up to get
 * the display name.
 */
using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 插件的本地化类
    /// </summary>
    public class TClawMTEnvironment : EnvironmentBase
    {
        #region field
        public const string PluginName = "PluginName";
        #endregion

        #region construction
        public TClawMTEnvironment()
        {
        }
        #endregion
    }
}
