/*
 * Plugin group options held as settable properties with defaults; the general half of the settings
 * pair that WeituoDetailMTPluginMTOptions wraps.
 */
using static Weldalio.UI.Theme;

using Weldalio.Plugin.Interface;
namespace Weldalio.Plugins
{
    public class WeituoDetailMTPluginMTGeneralSettings : IPluginGroupSettings
    {
        public ChannelIDs ChannelID { get; set; }
        public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.One;

        public bool ShowCancelOrderPanel { get; set; } = true;
        /// <summary>
        /// Fonts comes from the static import of Weldalio.UI.Theme above.
        /// </summary>
        public double FontSize { get; set; } = Fonts.Smaller;

        public bool IsCheckFilter { get; set; } = false;
        /// <summary>
        /// Filter and mark bounds start at -1, with their IsCheck flags off.
        /// </summary>
        public int FilterMin { get; set; } = -1;
        public int FilterMax { get; set; } = -1;
        public bool IsCheckMark { get; set; } = false;
        public int MarkMin { get; set; } = -1;
        public int MarkMax { get; set; } = -1;
        public int FilterTypeIndex { get; set; } = 0;
        public int MarkTypeIndex { get; set; } = 0;
    }
}
