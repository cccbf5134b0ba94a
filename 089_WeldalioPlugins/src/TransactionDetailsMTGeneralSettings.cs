
/*
 * General plugin settings: a channel, a plugin group defaulting to One, and a money display flag
 * that defaults to on.
 */
using Weldalio.Plugin.Interface;
namespace Weldalio.Plugins
{
    public class TransactionDetailsMTGeneralSettings : IPluginGroupSettings
    {
        public ChannelIDs ChannelID { get; set; }

        public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.One;

        public bool ShowMoney { get; set; } = true;
    }
}
