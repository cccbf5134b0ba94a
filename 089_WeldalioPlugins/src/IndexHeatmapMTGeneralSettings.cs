/*
 * Holds the group and channel settings for one index heatmap plugin, along with an empty
 * secure-settings class. An options type combines the two and can be built from serialized
 * settings or from both parts. The setters notify only when the new value differs.
 */
using Weldalio.Plugin.Settings;

using Weldalio.Plugin.Interface;
namespace Weldalio.Plugins
{
    /// <summary>
    /// 插件用户配置类型（注意该类型与底层数据结构存在渲染，要求该类型需要实现 INotifyPropertyChanged 接口（PropertyChanged.PropertyChangedViewModel 实现相关功能））
    /// </summary>
    public class IndexHeatmapMTGeneralSettings : PropertyChangedViewModel, IPluginGroupSettings
    {
        /// <summary>
        /// Starts at the type's default value, while the group ID starts at One.
        /// </summary>
        private ChannelIDs _ChannelID;

        /// <summary>
        /// 获取或设置屏蔽组编号
        /// </summary>
        public PluginGroupIDs PluginGroupID
        {
            get => _PluginGroupID;
            set
            {
                // An equal assignment returns early, so no PropertyChanged event is raised for an
                // unchanged value.
                if (_PluginGroupID == value)
                    return;
                _PluginGroupID = value;
                OnPropertyChanged(nameof(PluginGroupID));
            }
        }

        /// <summary>
        /// 获取或设置数据通道号
        /// </summary>
        public ChannelIDs ChannelID
        {
            get => _ChannelID;
            set
            {
                if (_ChannelID == value)
                    return;
                _ChannelID = value;
                OnPropertyChanged(nameof(ChannelID));
            }
        }
        /// <summary>
        /// This is the group used before any assignment.
        /// </summary>
        private PluginGroupIDs _PluginGroupID = PluginGroupIDs.One;
    }

    /// <summary>
    /// 插件用户的隐私配置（用例：可在此添加通过登录服务器获得的用户账号信息）
    /// </summary>
    public class IndexHeatmapMTSecureSettings
    {
    }

    public class IndexHeatmapMTOptions : PluginSettingsObject<IndexHeatmapMTGeneralSettings, IndexHeatmapMTSecureSettings>
    {
        /// <summary>
        /// Rebuilds the options from serialized settings through the base constructor.
        /// </summary>
        public IndexHeatmapMTOptions(PluginSettings serializedSettings) : base(serializedSettings)
        {
        }

        public IndexHeatmapMTOptions(IndexHeatmapMTGeneralSettings generalSettings, IndexHeatmapMTSecureSettings secureSettings)
            : base(generalSettings, secureSettings)
        {
        }
    }
}
