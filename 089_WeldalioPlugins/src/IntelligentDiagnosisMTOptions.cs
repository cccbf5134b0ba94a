using Weldalio.Plugin.Settings;
using System;

namespace Weldalio.Plugins
{
    /// <summary>
    /// Binds this plugin's general and secure settings to the shared settings base; both
    /// constructors only forward to it.
    /// </summary>
    public class IntelligentDiagnosisMTOptions : PluginSettingsObject<IntelligentDiagnosisMTGeneralSettings, IntelligentDiagnosisMTSecureSettings>
    {
        /// <summary>
        /// Initializes a new instance of the IntelligentDiagnosisMTOptions class.
        /// </summary>
        /// <param name="serializedSettings">String containing serialized settings.</param>
        public IntelligentDiagnosisMTOptions(PluginSettings serializedSettings) : base(serializedSettings)
        {
            // Constructor
        }

        /// <summary>
        /// Initializes a new instance of the IntelligentDiagnosisMTOptions class.
        /// </summary>
        public IntelligentDiagnosisMTOptions(IntelligentDiagnosisMTGeneralSettings generalSettings, IntelligentDiagnosisMTSecureSettings secureSettings) : base(generalSettings, secureSettings)
        {
            // Constructor
        }
    }
}
