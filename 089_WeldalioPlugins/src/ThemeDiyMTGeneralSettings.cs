/*
 * General settings stored for the theme plugin; ListThemeCells holds the editable themes and
 * starts as an empty list rather than null.
 */
using System.Collections.Generic;

using Weldalio.Plugin.Interface;
namespace Weldalio.Plugins
{
    /// <summary>
    /// 常规配置
    /// </summary>
    public class ThemeDiyMTGeneralSettings : IPluginGroupSettings
    {
        public PluginGroupIDs PluginGroupID { get; set; }

        public ChannelIDs ChannelID { get; set; }
       
        public List<ThemeCell> ListThemeCells { get; set; } = new List<ThemeCell>();
        public ThemeDiyMTGeneralSettings()
        {
        }
    }
}
