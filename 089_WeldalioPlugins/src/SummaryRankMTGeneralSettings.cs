using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    /// <summary>
    /// The ranking's saved choices: its group and channel, the ranking kind (a key of the plug-in's
    /// ranking table; empty matches none, so the widget keeps its defaults) and the speed period
    /// (its simplified name).
    /// </summary>
    public class SummaryRankMTGeneralSettings : IPluginGroupSettings
    {
        public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.One;

        public ChannelIDs ChannelID { get; set; }

        public string RankTypeName { get; set; } = string.Empty;

        public string SpeedType { get; set; }
    }
}
