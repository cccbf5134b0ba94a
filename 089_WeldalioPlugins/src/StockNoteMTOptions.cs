/*
 * Bundles the general and secure settings types for the stock note plugin. It is built either from
 * serialized plugin settings or from the two settings objects directly.
 */
using Weldalio.Plugin.Settings;

namespace Weldalio.Plugins
{
    public class StockNoteMTOptions : PluginSettingsObject<StockNoteMTGeneralSettings, StockNoteMTSecureSettings>
    {
        public StockNoteMTOptions(PluginSettings serializedSettings) : base(serializedSettings)
        {
        }

        public StockNoteMTOptions(StockNoteMTGeneralSettings generalSettings, StockNoteMTSecureSettings secureSettings) : base(generalSettings, secureSettings)
        {
        }
    }
}
