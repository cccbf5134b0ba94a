/*
 * Per-instance settings for the plugin. The group defaults to One, the channel to its enum
 * default, and ShowMoney to false.
 */
using System.Windows;
using Weldalio.Plugin.Settings;
using Weldalio.UI.Controls;
using Weldalio.Util;

using Weldalio.Plugin.Interface;
namespace Weldalio.Plugins
{
    public class TradingHistoryMTGeneralSettings : IPluginGroupSettings
    {

        public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.One;


        public ChannelIDs ChannelID { get; set; }

        //参数设置-分时逐笔倍增-是否展示委量, 保存 切换账户 切换布局
        public bool ShowMoney { get; set; } 
    }
}
