/*
 * Pairs the general settings with an empty secure settings type to form the plugin's settings
 * object.
 */
using Weldalio.Plugin.Settings;

namespace Product.B2B
{
    public class ClearanceStockReviewMTSecureSettings
    {
    }

    public class ClearanceStockReviewMTOptions : PluginSettingsObject<ClearanceStockReviewMTGeneralSettings, ClearanceStockReviewMTSecureSettings>
    {
        /// <summary>
        /// Builds the object from settings already serialized.
        /// </summary>
        public ClearanceStockReviewMTOptions(PluginSettings serializedSettings) : base(serializedSettings)
        {
        }

        /// <summary>
        /// Builds the object directly from its two parts.
        /// </summary>
        public ClearanceStockReviewMTOptions(ClearanceStockReviewMTGeneralSettings generalSettings, ClearanceStockReviewMTSecureSettings secureSettings) : base(generalSettings, secureSettings)
        {
        }

    }
}
