/*
 * Plugin settings types: general settings with a channel and a plugin group that defaults to
 * Group1, an empty secure-settings type, and an options type that joins the two. The options type
 * is built either from serialized PluginSettings or from one instance of each settings type.
 */
using Weldalio.Plugins;
using Weldalio.Plugin.Settings;
using Weldalio.Plugin;
using Weldalio.Plugin.Interface;

namespace Product.B2B
{
    public class VeldaFenProfitMTGeneralSettings : IPluginGroupSettings
    {
        public ChannelIDs ChannelID { get; set; }

        public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.Group1;

        public VeldaFenProfitMTGeneralSettings()
        {

        }
    }

    public class VeldaFenProfitMTSecureSettings
    {

        public VeldaFenProfitMTSecureSettings()
        {
        }
    }

    class VeldaFenProfitMTOptions : PluginSettingsObject<VeldaFenProfitMTGeneralSettings, VeldaFenProfitMTSecureSettings>
    {
        public VeldaFenProfitMTOptions(PluginSettings serializedSettings) : base(serializedSettings)
        {

        }

        public VeldaFenProfitMTOptions(VeldaFenProfitMTGeneralSettings generalSettings, VeldaFenProfitMTSecureSettings secureSettings) : base(generalSettings, secureSettings)
        {

        }
    }
}
