/*
 * Group settings for the net-buy plugin: a channel ID and a plugin group that defaults to One.
 */
using Weldalio.UI.Controls;
using Weldalio.Plugin.Interface;
using Weldalio.Plugin.Settings;

namespace Weldalio.Plugins
{
	public class FinanceNetBuyMTGeneralSettings : IPluginGroupSettings
	{
		public ChannelIDs ChannelID { get; set; }

		public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.One;
	}
}
