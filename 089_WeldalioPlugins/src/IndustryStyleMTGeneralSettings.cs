using CommunityToolkit.Mvvm.ComponentModel;
using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    /// <summary>
    /// General settings for a plugin.
    /// </summary>
    public class IndustryStyleMTGeneralSettings : PropertyChangedViewModel, IPluginGroupSettings
    {
        /// <summary>
        /// The group that a plugin belongs to
        /// </summary>
        public PluginGroupIDs PluginGroupID
        {
            get { return _pluginGroupID; }
            set
            {
                // Returning early on an equal value means no PropertyChanged is raised when the
                // group is reassigned unchanged.
                if (_pluginGroupID == value) { return; }
                _pluginGroupID = value;
                OnPropertyChanged(nameof(PluginGroupID));
            }
        }

        /// <summary>
        /// Channel of data communication
        /// </summary>
        public ChannelIDs ChannelID
        {
            get { return _channelID; }
            set
            {
                if (_channelID == value) { return; }
                _channelID = value;
                OnPropertyChanged(nameof(ChannelID));
            }
        }

        /// <summary>
        /// New settings start in group One until a saved value replaces it.
        /// </summary>
        private PluginGroupIDs _pluginGroupID = PluginGroupIDs.One;
        private ChannelIDs _channelID;
    }
}
