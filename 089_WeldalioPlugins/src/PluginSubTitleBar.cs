/*
 * Wraps a PluginTitleBar in a user control for sub-components and attaches a context menu to it.
 * Init must supply the settings and the owning business before the menu first opens, because the
 * group menu item is created from those values on that first opening. When the user changes the
 * group, the owning business saves its settings. For docking layouts, the change is also reported
 * through SendActionNew.
 */
using System;

using System.Windows;
using System.Windows.Controls;

using PrefabComponent.UI;
using PrefabComponent.Plugin;
using Weldalio.UI.Controls;
using Weldalio.UI;
using Weldalio.Sdk;
using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    public class PluginSubTitleBar : UserControl
    {
        public PluginGroupSetMenuItem GroupSetMenuItem { get; private set; }

        public ContextMenu TitleContextMenu { get; private set; } = new();
        public ICustomBusiness MainCustomBusiness { get; set; }
        public PluginTitleBar TitleBar { get; private set; } = new PluginTitleBar();
        public PluginSubTitleBarSettings TitleBarSettings { get; set; }

        public PluginSubTitleBar()
        {
            TitleBar.PluginMenu = TitleContextMenu;
            TitleContextMenu.Opened += this.TitleContextMenu_Opened;
            Content = TitleBar;
        }

        private void GroupSetMenuItem_PluginGroupSettingChanged(PluginGroupSetMenuItem menuItem)
        {
            MainCustomBusiness?.SaveSettings();
            // The floating flag chooses between two action IDs and labels. Both carry the layout
            // title and the group's integer value, and a third action follows in either case.
            if (MainCustomBusiness.IsDockingLayout)
            {
                if (MainCustomBusiness.DockingLayout.IsFloating)
                {
                    WeldalioBratenor.Current.SendActionNew(24988, WeldalioBratenor.NoneKey, WeldalioBratenor.NoneMouse, "组件库", MainCustomBusiness.DockingLayout.Title, $"子组件.分组{(int)menuItem.MenuItemSettings.PluginGroupID}");
                }
                else
                {
                    WeldalioBratenor.Current.SendActionNew(24989, WeldalioBratenor.NoneKey, WeldalioBratenor.NoneMouse, "标签页", MainCustomBusiness.DockingLayout.Title, $"子组件.分组{(int)menuItem.MenuItemSettings.PluginGroupID}");
                }
                WeldalioBratenor.Current.SendActionNew(24990, WeldalioBratenor.NoneKey, WeldalioBratenor.NoneMouse, MainCustomBusiness.DockingLayout.Title, "子组件.分组");
            }
        }

        private void TitleContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // Created only on the first opening; later openings reuse the same item and the same
            // settings object.
            if (GroupSetMenuItem is null)
            {
                GroupSetMenuItem = new PluginGroupSetMenuItem();
                // The settings object is shared, not copied, so group picks are written straight
                // into TitleBarSettings.
                GroupSetMenuItem.MenuItemSettings = TitleBarSettings;
                GroupSetMenuItem.PluginGroupSettingChanged += this.GroupSetMenuItem_PluginGroupSettingChanged;
                GroupSetMenuItem.Header = MainCustomBusiness?.Director.Environment["PluginSubGroupset"];
                TitleContextMenu.Items.Add(GroupSetMenuItem);
            }
        }

        public void Init(PluginSubTitleBarSettings settings, ICustomBusiness customBusiness)
        {
            TitleBarSettings = settings;
            MainCustomBusiness = customBusiness;
        }
    }
}
