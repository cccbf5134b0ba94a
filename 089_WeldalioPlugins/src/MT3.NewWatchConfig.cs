/*
 * Defines the settings types for the key statistics plugin: general settings holding a channel and
 * a plugin group ID that defaults to One, and an empty secure-settings class. An options object
 * combines both and is built either from serialized settings or from the two objects.
 */
#region

using System.Windows.Controls;
using Weldalio.LayoutManager.Interface;
using Weldalio.Plugin.Interface;
using Weldalio.Plugin.Settings;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using System.Windows;

#endregion

namespace Weldalio.Plugins
{
    public class NewWatchMTGeneralSettings : IPluginGroupSettings
    {
        public ChannelIDs ChannelID { get; set; }

        /// <summary>
        /// 插件组ID
        /// </summary>
        public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.One;
    }
    /// <summary>
    /// Has no members; it fills the secure-settings type argument of the options and plugin.
    /// </summary>
    public class NewWatchMTSecureSettings
    {
    }

    public class NewWatchMTOptions :
        PluginSettingsObject<NewWatchMTGeneralSettings, NewWatchMTSecureSettings>
    {
        public NewWatchMTOptions(Plugin.Settings.PluginSettings serializedSettings)
            : base(serializedSettings)
        {
        }

        public NewWatchMTOptions(NewWatchMTGeneralSettings generalSettings, NewWatchMTSecureSettings secureSettings)
            : base(generalSettings, secureSettings)
        {
        }
    }
}
