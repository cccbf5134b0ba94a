/*
 * Settings holder for the position grid. It combines the general and secure position-grid
 * settings, taken either from serialized data or from the two objects.
 */
using Weldalio.Plugin.Settings;

namespace Product.B2B
{
    internal class IntradePositionGridMTOptions : PluginSettingsObject<PositionGridMTGeneralSettings, PositionGridMTSecureSettings>
    {
        public IntradePositionGridMTOptions(PluginSettings serializedSettings) : base(serializedSettings) { }

        public IntradePositionGridMTOptions(PositionGridMTGeneralSettings generalSettings,
            PositionGridMTSecureSettings secureSettings)
            : base(generalSettings, secureSettings) { }
    }
}
