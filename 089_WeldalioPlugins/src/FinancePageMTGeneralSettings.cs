/*
 * Group settings for the finance page plugin: a channel ID and a plugin group that defaults to
 * One.
 */
using Weldalio.UI.Controls;
using Weldalio.Plugin.Interface;
using Weldalio.Plugin.Settings;

namespace Weldalio.Plugins
{
	public class FinancePageMTGeneralSettings : IPluginGroupSettings
	{
		public ChannelIDs ChannelID { get; set; }

		public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.One;
	}
}
