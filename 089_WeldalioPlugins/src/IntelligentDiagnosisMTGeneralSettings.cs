namespace Weldalio.Plugins
{
    /// <summary>
    /// General settings for a plugin.
    /// </summary>
    public class IntelligentDiagnosisMTGeneralSettings : Weldalio.Plugin.Interface.IPluginGroupSettings
    {
        /// <summary>
        /// Channel of data communication.
        /// </summary>
        public Weldalio.Plugin.Interface.ChannelIDs ChannelID { get; set; }

        /// <summary>
        /// Group of plugins.
        /// </summary>
        public Weldalio.Plugin.Interface.PluginGroupIDs PluginGroupID { get; set; } = Weldalio.Plugin.Interface.PluginGroupIDs.One;
    }
}
