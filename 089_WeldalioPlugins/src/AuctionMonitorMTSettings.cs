/*
 * Holds the auction-monitor plug-in's saved settings: a general part with a group, a channel and a
 * block-setting string, each raising a change notification only when its value actually changes,
 * and an empty secure part.
 */
using Weldalio.UI;

using Weldalio.Plugin.Interface;
namespace Weldalio.Plugins
{
    public class AuctionMonitorMTGeneralSettings : PropertyChangedViewModel, IPluginGroupSettings
    {
        public PluginGroupIDs PluginGroupID
        {
            get { return _pluginGroupId; }
            set
            {
                // Skipping equal values means that assigning the current group again raises no
                // PropertyChanged.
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
        /// <summary>
        /// The monitored blocks: the block editor's JSON list (WatchAssistBlockConfig), kept with the
        /// plug-in's settings; empty until blocks are chosen.
        /// </summary>
        public string BlockSetting
        {
            get { return _blockSetting; }
            set
            {
                // Strings are compared by value, and the field starts null, so the first
                // assignment of any non-null text, even an empty one, raises the notification.
                if (_blockSetting == value)
                {
                    return;
                }
                _blockSetting = value;
                OnPropertyChanged("BlockSetting");
            }
        }

        /// <summary>
        /// The group defaults to One; the channel and the block setting keep their type defaults.
        /// </summary>
        private PluginGroupIDs _pluginGroupId = PluginGroupIDs.One;
        private ChannelIDs _channelId;
        private string _blockSetting;
    }

    public class AuctionMonitorMTSecureSettings
    {
        public AuctionMonitorMTSecureSettings()
        {
        }
    }
}
