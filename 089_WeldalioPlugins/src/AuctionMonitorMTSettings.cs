using Weldalio.UI;

using Weldalio.Plugin.Interface;
namespace Weldalio.Plugins
{
    /// <summary>
    /// Group and channel settings; each setter raises a change only when the value actually
    /// differs.
    /// </summary>
    public class AuctionMonitorMTGeneralSettings : PropertyChangedViewModel, IPluginGroupSettings
    {
        public PluginGroupIDs PluginGroupID
        {
            get { return _pluginGroupId; }
            set
            {
                if (_pluginGroupId == value)
                {
                    return;
                }
                _pluginGroupId = value;
                OnPropertyChanged("PluginGroupID");
            }
        }

        public ChannelIDs ChannelID
        {
            get { return _channelId; }
            set
            {
                if (_channelId == value)
                {
                    return;
                }
                _channelId = value;
                OnPropertyChanged("ChannelID");
            }
        }

        /// <summary>
        /// New instances start in group One.
        /// </summary>
        private PluginGroupIDs _pluginGroupId = PluginGroupIDs.One;
        private ChannelIDs _channelId;
    }

    public class AuctionMonitorMTSecureSettings
    {
        public AuctionMonitorMTSecureSettings()
        {
        }
    }
}
