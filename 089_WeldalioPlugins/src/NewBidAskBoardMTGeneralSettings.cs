/*
 * Holds the plugin's group-level options. The defaults are group One, queue-details key shown and
 * count mode Ten, with money and the delegate queue hidden.
 */
using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
	public class NewBidAskBoardMTGeneralSettings : IPluginGroupSettings
	{
		public ChannelIDs ChannelID { get; set; }
		public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.One;
		public bool ShowQueueDetailsKey { get; set; } = true;
		public bool ShowMoney { get; set; }
		public ShowCountMode ShowCount { get; set; } = ShowCountMode.Ten;
		public bool ShowDelegateQueue { get; set; }

		public NewBidAskBoardMTGeneralSettings()
		{
		}
	}
}
