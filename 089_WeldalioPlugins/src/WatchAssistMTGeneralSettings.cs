
/*
 * General settings for the multi-product watch plugin group. Defaults are group One, the theme's
 * smaller font size and plugin block settings turned off.
 */
using Weldalio.Plugin.Interface;
namespace Weldalio.Plugins
{
    /// <summary>
    /// 异动监控多品种通用数据
    /// </summary>
    public class WatchAssistMTGeneralSettings : IPluginGroupSettings
    {
        public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.One;
        public double FontSize { get; set; } = Weldalio.UI.Theme.Fonts.Smaller;

        public ChannelIDs ChannelID
        {
            get; set;
        }
        public DisplayFilters WatchFilter { set; get; }

        public DisplyTypes WatchType { get; set; }

        public bool UsePluginBlockSetting { get; set; } = false;

        public string BlockEditJsonString { get; set; }

        public WatchAssistMTGeneralSettings()
        {
        }
    }
}
