/*
 * Settings object for the deal grid, built from serialized plugin settings or from the general and
 * secure settings pair of the position grid.
 */
using Weldalio.Plugin.Settings;
namespace Product.B2B
{
    internal class IntradeDealGridMTOptions : PluginSettingsObject<PositionGridMTGeneralSettings, PositionGridMTSecureSettings>
    {
        public IntradeDealGridMTOptions(PluginSettings serializedSettings)
            : base(serializedSettings)
        { }

        public IntradeDealGridMTOptions(PositionGridMTGeneralSettings generalSettings, PositionGridMTSecureSettings secureSettings)
            : base(generalSettings, secureSettings)
        { }
    }
}
