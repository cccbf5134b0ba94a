/*
 * Settings used by the position, deal and favorite grid plugins: a channel, a plugin group that
 * defaults to Group1, and an empty secure part.
 */
namespace Product.B2B
{
    using Weldalio.Plugin.Interface;
    using Weldalio.Plugins;

    public class PositionGridMTGeneralSettings : IPluginGroupSettings
    {
        public ChannelIDs ChannelID { get; set; }

        public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.Group1;
    }

    public class PositionGridMTSecureSettings
    {
    }
}
