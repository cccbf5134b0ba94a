using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using PrefabComponent.Model;

namespace PrefabComponent.ViewModel
{
    /// <summary>
    /// The title-bar model of a ready-made component's view model: the plug-in's name, which the
    /// bar shows as its title, and the plug-in's own menu items, which the bar puts at the top of
    /// the plug-in menu (PluginTitleCommonBar takes it as data context).
    /// </summary>
    public class PluginTitleBarViewModel : ObservableObject
    {
        public PluginBaseBarModel BaseBarModel { get; } = new PluginBaseBarModel();

        public PluginMenuModel MenuModel { get; } = new PluginMenuModel();

        /// <summary>
        /// Replaces the plug-in's own menu items.
        /// </summary>
        public void SetMenuList(ObservableCollection<PluginMenuItemModel> menuList)
        {
            MenuModel.MenuList = menuList ?? new ObservableCollection<PluginMenuItemModel>();
        }
    }

    public class PluginBaseBarModel : ObservableObject
    {
        private string pluginName;

        public string PluginName
        {
            get => pluginName;
            set => SetProperty(ref pluginName, value);
        }
    }

    public class PluginMenuModel : ObservableObject
    {
        private ObservableCollection<PluginMenuItemModel> menuList = new ObservableCollection<PluginMenuItemModel>();

        public ObservableCollection<PluginMenuItemModel> MenuList
        {
            get => menuList;
            set => SetProperty(ref menuList, value);
        }
    }
}
