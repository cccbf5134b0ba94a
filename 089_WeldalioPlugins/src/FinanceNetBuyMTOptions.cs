/*
 * Joins the net-buy general and secure settings types into one settings object, built either from
 * serialized settings or from an explicit general and secure pair.
 */
using Weldalio.Plugin.Settings;

namespace Weldalio.Plugins
{
    public class FinanceNetBuyMTOptions : PluginSettingsObject<FinanceNetBuyMTGeneralSettings, FinanceNetBuyMTSecureSettings>
	{
		public FinanceNetBuyMTOptions(PluginSettings serializedSettings)
			: base(serializedSettings)
		{
		}

		public FinanceNetBuyMTOptions(FinanceNetBuyMTGeneralSettings generalSettings, FinanceNetBuyMTSecureSettings secureSettings)
			: base(generalSettings, secureSettings)
		{
		}
	}
}
