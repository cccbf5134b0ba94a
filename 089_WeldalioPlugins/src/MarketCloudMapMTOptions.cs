/*
 * Bundles the cloud-map general and secure settings in the base settings object, built either from
 * serialized plugin settings or from two settings instances.
 */
using Weldalio.Plugin.Settings;

namespace Weldalio.Plugins
{
    public class MarketCloudMapMTOptions : PluginSettingsObject<MarketCloudMapMTGeneralSettings, MarketCloudMapMTSecureSettings>
    {
        public MarketCloudMapMTOptions(PluginSettings serializedSettings) : base(serializedSettings)
        {
        }

        public MarketCloudMapMTOptions(MarketCloudMapMTGeneralSettings generalSettings, MarketCloudMapMTSecureSettings secureSettings) : base(generalSettings, secureSettings)
        {
        }
    }
}
