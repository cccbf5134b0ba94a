using PrefabComponent.Business;
using System.Xml.Serialization;

namespace Weldalio.Plugins
{
    /// <summary>
    /// General settings for a plugin.
    /// </summary>
    public class KeyStatisticsMTGeneralSettings : Weldalio.Plugin.Interface.IPluginGroupSettings
    {
        /// <summary>
        /// Channel of data communication
        /// </summary>
        public Weldalio.Plugin.Interface.ChannelIDs ChannelID { get; set; }

        /// <summary>
        /// 未查分组-没有设置/失效
        /// 分时  - 用'0'表示
        /// 日k   - 用'5'表示
        /// 值域
        /// 分时,日线,周线,月线,年线,1分钟,5分钟,15分钟,30分钟,60分钟
        /// </summary>
        [XmlElement("DataDirection")]
        public DataDirection DataDirection { get; set; }

        /// <summary>
        /// 布局的类型
        /// 靠右(1) and 靠左(2)
        /// </summary>
        [XmlElement("TypeSize")]
        public TypeSizes TypeSize { get; set; } = TypeSizes.MaxRight;

        /// <summary>
        /// 插件关联组
        /// </summary>
        public Weldalio.Plugin.Interface.PluginGroupIDs PluginGroupID { get; set; } = Weldalio.Plugin.Interface.PluginGroupIDs.One;
    }
}
