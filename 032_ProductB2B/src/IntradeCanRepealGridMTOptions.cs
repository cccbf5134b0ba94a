/*
 * Settings object for the cancellable-order grid, built from serialized plugin settings or from
 * the general and secure settings pair of the position grid.
 */
using Weldalio.Plugin.Settings;
namespace Product.B2B
{
    internal class IntradeCanRepealGridMTOptions : PluginSettingsObject<PositionGridMTGeneralSettings, PositionGridMTSecureSettings>
    {
        public IntradeCanRepealGridMTOptions(PluginSettings serializedSettings)
            : base(serializedSettings)
        { }

        public IntradeCanRepealGridMTOptions(PositionGridMTGeneralSettings generalSettings, PositionGridMTSecureSettings secureSettings)
            : base(generalSettings, secureSettings)
        { }
    }
}
