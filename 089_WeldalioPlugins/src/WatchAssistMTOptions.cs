/*
 * Combines the watch plugin's general and secure settings into one settings object. It is built
 * either from serialized PluginSettings or from two existing objects, and the base class does all
 * the work.
 */
using Weldalio.Common;
using Weldalio.Core.Interfaces;
using Weldalio.Plugin.Settings;
using Weldalio.Api.Quotes;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization;
namespace Weldalio.Plugins
{
    public class WatchAssistMTOptions : PluginSettingsObject<WatchAssistMTGeneralSettings, WatchAssistMTSecureSettings>

    {
        public WatchAssistMTOptions(PluginSettings serializedSettings)
            : base(serializedSettings)
        {
        }
        public WatchAssistMTOptions(WatchAssistMTGeneralSettings generalSettings, WatchAssistMTSecureSettings secureSettings)
            : base(generalSettings, secureSettings)
        {
        }
    }
}
