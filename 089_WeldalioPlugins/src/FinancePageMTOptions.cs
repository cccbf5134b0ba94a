/*
 * Joins the finance page general and secure settings into one settings object, built from
 * serialized settings or from an explicit pair.
 */
using Weldalio.Plugin.Settings;

namespace Weldalio.Plugins
{
    public class FinancePageMTOptions : PluginSettingsObject<FinancePageMTGeneralSettings, FinancePageMTSecureSettings>
	{
		public FinancePageMTOptions(PluginSettings serializedSettings)
			: base(serializedSettings)
		{
		}

		public FinancePageMTOptions(FinancePageMTGeneralSettings generalSettings, FinancePageMTSecureSettings secureSettings)
			: base(generalSettings, secureSettings)
		{
		}
	}
}
