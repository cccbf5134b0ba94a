/*
 * Saved options for the cloud-map plugin: channel, plugin group, whether to show the logo, and two
 * quote-field IDs that choose which figure drives color (rise percentage by default) and which
 * drives area (market capitalization by default).
 */
using Weldalio.Context.Interface;
using Weldalio.Core.DataModel;

using Weldalio.Plugin.Interface;
namespace Weldalio.Plugins
{
    public class MarketCloudMapMTGeneralSettings : IPluginGroupSettings
    {
        public ChannelIDs ChannelID { get; set; }
        public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.One;

        /// <summary>
        /// 显示Logo
        /// </summary>
        public bool IsShowIcon { get; set; } = true;

        /// <summary>
        /// 基于颜色的指标选择
        /// </summary>
        public uint SelectColorId { get; set; } = Weldalio.Core.QuoteFields.rise_percentage.FieldID;

        /// <summary>
        /// 基于面积的指标选择
        /// </summary>
        public uint SelectAreaId { get; set; } = Weldalio.Core.QuoteFields.market_capitalization.FieldID;
    }
}
