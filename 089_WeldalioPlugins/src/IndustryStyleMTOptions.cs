using Weldalio.Plugin.Settings;
using System;

namespace Weldalio.Plugins
{
    /// <summary>
    /// Binds the general and secure settings types of this plugin to the shared settings base; both
    /// constructors only forward to it, so loading and defaults come from the base.
    /// </summary>
    public class IndustryStyleMTOptions : PluginSettingsObject<IndustryStyleMTGeneralSettings, IndustryStyleMTSecureSettings>
    {
        /// <summary>
        /// Initializes a new instance of the IndustryStyleMTOptions class.
        /// </summary>
        /// <param name="serializedSettings">String containing serialized settings.</param>
        public IndustryStyleMTOptions(PluginSettings serializedSettings) : base(serializedSettings)
        {
            // Constructor
        }

        /// <summary>
        /// Initializes a new instance of the IndustryStyleMTOptions class.
        /// </summary>
        public IndustryStyleMTOptions(IndustryStyleMTGeneralSettings generalSettings, IndustryStyleMTSecureSettings secureSettings) : base(generalSettings, secureSettings)
        {
            // Constructor
        }
    }
}
