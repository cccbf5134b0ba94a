/*
 * Settings holder that pairs the position-grid general and secure settings. It is built either
 * from serialized plugin settings or from the two parts directly.
 */
namespace Product.B2B
{
    using Weldalio.Plugin.Settings;

    internal class IntradeFavoriteGridMTOptions : PluginSettingsObject<PositionGridMTGeneralSettings, PositionGridMTSecureSettings>
    {
        public IntradeFavoriteGridMTOptions(PluginSettings serializedSettings) : base(serializedSettings) { }

        public IntradeFavoriteGridMTOptions(PositionGridMTGeneralSettings generalSettings,
            PositionGridMTSecureSettings secureSettings)
            : base(generalSettings, secureSettings) { }
    }
}
