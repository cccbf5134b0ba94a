/*
 * Pairs the general and secure settings into one options object, built either from serialized
 * PluginSettings or from two existing settings instances, each passed straight to the base.
 */
using Weldalio.Plugin.Settings;

namespace Weldalio.Plugins
{
	public class NewBidAskBoardMTOptions : Weldalio.Plugin.Settings.PluginSettingsObject<NewBidAskBoardMTGeneralSettings, NewBidAskBoardMTSecureSettings>
	{
		public NewBidAskBoardMTOptions(Weldalio.Plugin.Settings.PluginSettings serializedSettings) : base(serializedSettings)
		{
		}

		public NewBidAskBoardMTOptions(NewBidAskBoardMTGeneralSettings generalSettings, NewBidAskBoardMTSecureSettings secureSettings) : base(generalSettings, secureSettings)
		{
		}
	}
}
