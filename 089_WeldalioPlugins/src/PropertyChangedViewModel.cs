/*
 * Base class that gives settings objects a change-notified PluginSetting string and a single
 * PropertyChanged event. Three protected helper names all raise that one event.
 */
using System.ComponentModel;
using PrefabComponent.Plugin.Interface;

namespace Weldalio.Plugins
{
    /// <summary>
    /// Settings base that raises PropertyChanged for PluginSetting and for whatever its subclasses
    /// report through OnPropertyChanged, RaisePropertyChanged or NotifyPropertyChanged.
    /// </summary>
    public class PropertyChangedViewModel : IPluginSetting, INotifyPropertyChanged
    {
        private string _pluginSetting;

        public string PluginSetting
        {
            get => _pluginSetting;
            set
            {
                // Assigning the same string raises no event, so listeners that save on change are
                // not triggered by writes that change nothing.
                if (_pluginSetting == value)
                    return;
                _pluginSetting = value;
                OnPropertyChanged(nameof(PluginSetting));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers, nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertyChanged(string propertyName) => OnPropertyChanged(propertyName);

        protected void NotifyPropertyChanged(string propertyName) => OnPropertyChanged(propertyName);
    }
}
