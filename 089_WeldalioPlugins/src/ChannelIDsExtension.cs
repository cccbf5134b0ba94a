/*
 * Treats every ChannelIDs value other than Disable as an enabled channel.
 */
using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    public static class ChannelIDsExtension
    {
        public static bool IsEnabled(this ChannelIDs channelID)
        {
            return channelID != ChannelIDs.Disable;
        }
    }
}
