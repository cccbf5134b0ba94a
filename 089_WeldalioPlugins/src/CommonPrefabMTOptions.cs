/*
 * Defines the settings types for this plugin: a general settings view model with two group and
 * channel pairs, an empty secure settings class, and an options object that pairs them. Each
 * general setter returns early when the new value equals the current one, and only otherwise
 * raises a change notification under its own property name. Listeners therefore see no event for
 * repeated assignments of the same value.
 */
using Weldalio.Plugin.Settings;

using Weldalio.Plugin.Interface;
namespace Weldalio.Plugins
{
    public class CommonPrefabMTGeneralSettings : PropertyChangedViewModel, IPluginGroupSettings
    {
        /// <summary>
        /// Both group IDs start at PluginGroupIDs.One, while both channel IDs start at their enum's
        /// default value.
        /// </summary>
        private PluginGroupIDs _pluginGroupID = PluginGroupIDs.One;
        public PluginGroupIDs PluginGroupID
        {
            get => _pluginGroupID;
            set
            {
                if (_pluginGroupID == value)
                    return;
                _pluginGroupID = value;
                RaisePropertyChanged(nameof(PluginGroupID));
            }
        }

        private ChannelIDs _channelID;
        public ChannelIDs ChannelID
        {
            get => _channelID;
            set
            {
                if (_channelID == value)
                    return;
                _channelID = value;
                RaisePropertyChanged(nameof(ChannelID));
            }
        }

        private PluginGroupIDs _subPluginGroupID = PluginGroupIDs.One;
        public PluginGroupIDs SubPluginGroupID
        {
            get => _subPluginGroupID;
            set
            {
                if (_subPluginGroupID == value)
                    return;
                _subPluginGroupID = value;
                RaisePropertyChanged(nameof(SubPluginGroupID));
            }
        }

        private ChannelIDs _subChannelID;
        public ChannelIDs SubChannelID
        {
            get => _subChannelID;
            set
            {
                if (_subChannelID == value)
                    return;
                _subChannelID = value;
                RaisePropertyChanged(nameof(SubChannelID));
            }
        }
    }

    public class CommonPrefabMTSecureSettings
    {
    }

    /// <summary>
    /// Wraps the general and secure settings; one constructor restores them from serialized
    /// PluginSettings, and the other takes existing instances directly.
    /// </summary>
    internal class CommonPrefabMTOptions : PluginSettingsObject<CommonPrefabMTGeneralSettings, CommonPrefabMTSecureSettings>
    {
        public CommonPrefabMTOptions(PluginSettings serializedSettings) : base(serializedSettings)
        {
        }

        public CommonPrefabMTOptions(CommonPrefabMTGeneralSettings generalSettings, CommonPrefabMTSecureSettings secureSettings) : base(generalSettings, secureSettings)
        {
        }
    }
}
