using Weldalio.Plugin.Settings;
using System;

namespace Weldalio.Plugins
{
    /// <summary>
    /// Binds this plugin's general and secure settings to the shared settings base; both
    /// constructors only forward to it.
    /// </summary>
    public class KeyStatisticsMTOptions : PluginSettingsObject<KeyStatisticsMTGeneralSettings, KeyStatisticsMTSecureSettings>
    {
        /// <summary>
        /// Initializes a new instance of the KeyStatisticsMTOptions class.
        /// </summary>
        /// <param name="serializedSettings">String containing serialized settings.</param>
        public KeyStatisticsMTOptions(PluginSettings serializedSettings) : base(serializedSettings)
        {
            // Constructor
        }

        /// <summary>
        /// Initializes a new instance of the KeyStatisticsMTOptions class.
        /// </summary>
        public KeyStatisticsMTOptions(KeyStatisticsMTGeneralSettings generalSettings, KeyStatisticsMTSecureSettings secureSettings) : base(generalSettings, secureSettings)
        {
            // Constructor
        }
    }
}
