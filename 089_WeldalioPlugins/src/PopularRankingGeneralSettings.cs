/*
 * Defines the plugin group settings, with the group defaulting to One and a channel, plus an empty
 * secure settings type.
 */
using Weldalio.Plugin.Settings;

using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    public class PopularRankingMTGeneralSettings : IPluginGroupSettings
    {
        public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.One;

        public ChannelIDs ChannelID { get; set; }
    }

    public class PopularRankingMTSecureSettings
    {
    }
}
