using PrefabComponent.Plugin.Interface;
using PropertyChanged;

namespace Weldalio.Plugins
{
    /// <summary>
    /// Fody weaves change notification into PluginSetting, so setting it raises PropertyChanged.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class PropertyChangedViewModel : IPluginSetting
    {
        public string PluginSetting { get; set; }
    }
}
