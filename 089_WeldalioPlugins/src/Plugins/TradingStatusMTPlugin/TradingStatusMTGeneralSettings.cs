/*
 * Holds the plugin's group and channel as settings that notify bound views through
 * OnPropertyChanged whenever either one actually changes.
 */
#region using

using Weldalio.Plugin.Interface;
using System.Xml.Serialization;

#endregion

namespace Weldalio.Plugins.Plugins.TradingStatusMTPlugin
{
    /// <summary>
    /// TradingStatusMTGeneralSettings
    /// </summary>
    public class TradingStatusMTGeneralSettings : PropertyChangedViewModel, IPluginGroupSettings
    {
        /// <summary>
        /// 插件所在组
        /// </summary>
        /// <value>The plugin group identifier.</value>
        public PluginGroupIDs PluginGroupID
        {
            get => pluginGroupId;
            set
            {
                // Assigning the value it already holds returns early, so no change notification is
                // raised; ChannelID follows the same rule.
                if (pluginGroupId == value)
                    return;

                pluginGroupId = value;
                OnPropertyChanged(nameof(PluginGroupID));
            }
        }
        /// <summary>
        /// A new settings object starts in group One.
        /// </summary>
        private PluginGroupIDs pluginGroupId = PluginGroupIDs.One;

        /// <summary>
        /// 插件所在频道
        /// </summary>
        /// <value>The channel ID.</value>
        public ChannelIDs ChannelID
        {
            get => channelId;
            set
            {
                if (channelId == value)
                    return;

                channelId = value;
                OnPropertyChanged(nameof(ChannelID));
            }
        }
        /// <summary>
        /// Starts as the enum's zero value until assigned.
        /// </summary>
        private ChannelIDs channelId;

    }
}
