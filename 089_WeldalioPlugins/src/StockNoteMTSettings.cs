

/*
 * Holds the stock note plugin's settings: the plugin group, the channel and the global-mode
 * switch. Each raises a change notification only when its value actually changes. The plugin
 * listens for IsGlobalMode changes to retitle itself and reads the switch to choose its reload
 * rules. The secure settings class carries no values.
 */
using Weldalio.Plugin.Interface;
namespace Weldalio.Plugins
{
    public class StockNoteMTGeneralSettings : PropertyChangedViewModel, IPluginGroupSettings
    {
        /// <summary>
        /// New settings start in group One, while channel and global mode start at their type
        /// defaults.
        /// </summary>
        private PluginGroupIDs _pluginGroup = PluginGroupIDs.One;
        public PluginGroupIDs PluginGroupID
        {
            get { return _pluginGroup; }
            set
            {
                if (_pluginGroup == value) { return; }
                _pluginGroup = value;
                OnPropertyChanged(nameof(PluginGroupID));
            }
        }

        private ChannelIDs _channelId;
        public ChannelIDs ChannelID
        {
            get { return _channelId; }
            set
            {
                if (_channelId == value) { return; }
                _channelId = value;
                OnPropertyChanged(nameof(ChannelID));
            }
        }

        private bool _isGlobalMode;

        public bool IsGlobalMode
        {
            get => _isGlobalMode;
            set
            {
                if (_isGlobalMode == value) { return; }
                _isGlobalMode = value;
                OnPropertyChanged(nameof(IsGlobalMode));
            }
        }
    }

    public class StockNoteMTSecureSettings
    {
    }
}
