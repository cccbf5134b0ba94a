/*
 * Holds the MassiveGainOrLossMT plugin's general settings as change-notifying properties: plugin
 * group, channel, a time range index and an auto-auction flag. It also declares an empty
 * secure-settings type to pair with them in the options class.
 */
using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    public class MassiveGainOrLossMTGeneralSettings: PropertyChangedViewModel, IPluginGroupSettings
    {
        /// <summary>
        /// Defaults to group One; the channel, index and flag start at their type defaults.
        /// </summary>
        private PluginGroupIDs pluginGroupID=PluginGroupIDs.One;
        public PluginGroupIDs PluginGroupID
        {
            get
            {
                return pluginGroupID;
            }
            set
            {
                // Each setter returns early when the value is unchanged, so PropertyChanged fires
                // only on a real change, and always with the property's own name.
                if (pluginGroupID == value)
                    return;
                pluginGroupID = value;
                NotifyPropertyChanged(nameof(PluginGroupID));
            }
        }

        private ChannelIDs channelID;
        public ChannelIDs ChannelID
        {
            get
            {
                return channelID;
            }
            set
            {
                if (channelID == value)
                    return;
                channelID = value;
                NotifyPropertyChanged(nameof(ChannelID));
            }
        }

        private int timeRangeIndex;
        public int TimeRangeIndex
        {
            get { return timeRangeIndex; }
            set
            {
                if (timeRangeIndex == value)
                    return;
                timeRangeIndex = value;
                NotifyPropertyChanged(nameof(TimeRangeIndex));
            }
        }

        private bool isAutoAuction;
        public bool IsAutoAuction
        {
            get { return isAutoAuction; }
            set
            {
                if (isAutoAuction == value)
                    return;
                isAutoAuction = value;
                NotifyPropertyChanged(nameof(IsAutoAuction));
            }
        }
    }

    public class MassiveGainOrLossMTSecureSettings
    {        

    }
}
