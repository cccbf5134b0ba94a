using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    /// <summary>
    /// Embedded parameters for a plugin.
    /// </summary>
    public class IndustryStyleMTEnvironment : EnvironmentBase
    {
        #region Members

        /// <summary>
        /// Plugin name
        /// </summary>
        public const string PluginName = "PluginName";

        #endregion

    }
}
