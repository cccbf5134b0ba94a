using Weldalio.Plugin.Settings;
using System.Linq;

namespace Weldalio.Plugins
{
    /// <summary>
    /// Defines the settings object which is passed to the plugin.
    /// </summary>
    public class WeituoDetailMTPluginMTOptions : PluginSettingsObject<WeituoDetailMTPluginMTGeneralSettings,
                                                             WeituoDetailMTPluginMTSecureSettings>
    {
        /// <summary>
        /// Called when a plugin attempts to read the settings which were loaded from a serialized source.
        /// </summary>
        /// <param name="serializedSettings">The settings loaded from a serialized source.</param>
        public WeituoDetailMTPluginMTOptions(PluginSettings serializedSettings)
            : base(serializedSettings)
        {
        }

        /// <summary>
        /// Called when a plugin wants to configure its default options.
        /// </summary>
        /// <param name="generalSettings">A <c>WeituoDetailMTPluginMTGeneralSettings</c> instance containing the default values.</param>
        /// <param name="secureSettings">A <c>WeituoDetailMTPluginMTSecureSettings</c> instance containing the default values.</param>
        public WeituoDetailMTPluginMTOptions(WeituoDetailMTPluginMTGeneralSettings generalSettings, WeituoDetailMTPluginMTSecureSettings secureSettings)
            : base(generalSettings, secureSettings)
        {
        }
    }
}
