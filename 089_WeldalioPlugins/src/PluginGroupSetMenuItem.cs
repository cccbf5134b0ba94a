/*
 * Builds a context-menu item that lets the user pick which plugin group a component belongs to.
 * The item binds its icon and check state to a PluginGroupSetMenuItemViewMode, and assigning
 * MenuItemSettings seeds that view model. The group list is filled the first time the submenu
 * opens. A click on a group border updates the view model, writes the new group into the shared
 * settings object and raises PluginGroupSettingChanged. The date-link checkbox state is relayed
 * from the view model through IsDateLinkChanged.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using BrushKeys = Weldalio.UI.BrushKeys;
using PrefabComponent.Business;

namespace Weldalio.Plugins
{
    public class PluginGroupSetMenuItem : MenuItem
    {
        private IPluginGroupSettings _menuItemSetting;

        public event Action<PluginGroupSetMenuItem> PluginGroupSettingChanged;
        public event Action<bool> IsDateLinkChanged;
        /// <summary>
        /// The setter dereferences value, so a non-null settings object must be assigned. That same
        /// object is later changed in place when the user picks a group.
        /// </summary>
        public IPluginGroupSettings MenuItemSettings
        {
            get => _menuItemSetting;
            set
            {
                _menuItemSetting = value;
                MenuItemViewMode.GroupID = value.PluginGroupID;
                MenuItemViewMode.CheckBrush = GetBrush(value.PluginGroupID);
            }
        }
        private readonly PluginGroupSetMenuItemViewMode MenuItemViewMode = new PluginGroupSetMenuItemViewMode();

        /// <summary>
        /// Adds one placeholder child whose header template renders the group choices. Having a
        /// child makes this item a submenu header, which is what raises SubmenuOpened.
        /// </summary>
        public PluginGroupSetMenuItem()
        {
            IsVisibleChanged += this.PluginGroupSetMenuItem_IsVisibleChanged;
            this.SubmenuOpened += PluginGroupSetMenuItem_SubmenuOpened;
            MenuItemViewMode.IsDateLinkChanged += DateLinkChanged;
            this.SetResourceReference(StyleProperty, typeof(MenuItem));
            var subMenuItem = new MenuItem() { Padding = new Thickness(0) };
            subMenuItem.SetResourceReference(HeaderTemplateProperty, "GroupSetSubMenuItemTemplate");
            subMenuItem.Loaded += SubMenuItem_Loaded;
            Items.Add(subMenuItem);
            Icon = InitIcon();
            DataContext = MenuItemViewMode;
        }

        private void DateLinkChanged(bool isDateLink)
        {
            IsDateLinkChanged?.Invoke(isDateLink);
        }

        private void SubMenuItem_Loaded(object sender, RoutedEventArgs e)
        {
            // GetTemplateChild is protected, so reflection is used to reach the placeholder's
            // "templateGrid". The result is null if no template part by that name is found, and
            // the method then stops.
            var templateGrid = typeof(MenuItem).GetMethod(
                "GetTemplateChild",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(sender, new object[] { "templateGrid" }) as Grid;
            if (templateGrid is null)
            {
                return;
            }
            templateGrid.ShowGridLines = false;

            GridLength tempWidth = new GridLength(1, GridUnitType.Star);

            // Every column not sized 1* is squeezed to zero width, leaving only the star column.
            // For instance, an Auto-sized column ends with MinWidth and MaxWidth both 0.
            foreach (var item in templateGrid.ColumnDefinitions)
            {
                if (item.Width != tempWidth)
                {
                    item.MinWidth = 0;
                    item.MaxWidth = 0;
                }

            }
        }

        private void PluginGroupSetMenuItem_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs only on becoming visible. The brushes are looked up again from Theme.Brushes,
            // so the icon and item colours follow whatever the theme currently returns.
            if ((bool)e.NewValue)
            {
                MenuItemViewMode.CheckBrush = GetBrush(MenuItemViewMode.GroupID);
                MenuItemViewMode.GroupItems.ToList().ForEach((i) =>
                {
                    i.ItemBrush = GetBrush(i.ItemGroupID);
                });
            }
        }

        private Border InitIcon()
        {
            Border border = new Border() { CornerRadius = new CornerRadius(2), Width = 16, Height = 16, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };

            var path = new System.Windows.Shapes.Path()
            {
                Stretch = System.Windows.Media.Stretch.None,
                Height = 16,
                Width = 16,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
            };

            path.SetResourceReference(System.Windows.Shapes.Path.FillProperty, BrushKeys.C2);

            Binding pathDataBind = new Binding("GroupID")
            {
                Source = MenuItemViewMode,
                Converter = new PluginGroupIDsToPathDataConverter()
            };
            Binding bgBind = new Binding("CheckBrush")
            {
                Source = MenuItemViewMode,
                Mode = BindingMode.OneWay
            };
            path.SetBinding(System.Windows.Shapes.Path.DataProperty, pathDataBind);
            border.SetBinding(Border.BackgroundProperty, bgBind);

            border.Child = path;
            return border;
        }
        private void PluginGroupSetMenuItem_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            // Builds the group list once; later openings reuse it because the count is then
            // non-zero.
            if (MenuItemViewMode.GroupItems.Count == 0)
            {
                InitData();
            }
        }

        private void InitData()
        {
            MenuItemViewMode.GroupItems.Clear();
            // Takes the enum's values in Enum.GetValues order, removes duplicates, drops the first
            // and appends Disable, so Disable is listed last. The entry equal to the current
            // GroupID starts checked.
            foreach (PluginGroupIDs item in Enum.GetValues(typeof(PluginGroupIDs)).Cast<PluginGroupIDs>().Distinct().Skip(1).Append(PluginGroupIDs.Disable))
            {
                GroupItem group = new GroupItem() { ItemGroupID = item, ItemBrush = GetBrush(item) };
                if (group.ItemGroupID == MenuItemViewMode.GroupID)
                {
                    group.IsChecked = true;
                }
                MenuItemViewMode.GroupItems.Add(group);
            }
        }

        /// <summary>
        /// The nine named groups each get their own colour; Disable and any other value fall
        /// through to Blue4.
        /// </summary>
        public static Brush GetBrush(PluginGroupIDs groupId)
        {
            return groupId switch
            {
                PluginGroupIDs.One => Theme.Brushes[BrushKeys.DarkBlue4],
                PluginGroupIDs.Two => Theme.Brushes[BrushKeys.Purple4],
                PluginGroupIDs.Three => Theme.Brushes[BrushKeys.Pink4],
                PluginGroupIDs.Four => Theme.Brushes[BrushKeys.Orange5],
                PluginGroupIDs.Five => Theme.Brushes[BrushKeys.Gold4],
                PluginGroupIDs.Six => Theme.Brushes[BrushKeys.Yellow4],
                PluginGroupIDs.Seven => Theme.Brushes[BrushKeys.Cyan4],
                PluginGroupIDs.Eight => Theme.Brushes[BrushKeys.Green4],
                PluginGroupIDs.Nine => Theme.Brushes[BrushKeys.Red4],
                _ => Theme.Brushes[BrushKeys.Blue4],
            };
        }

        /// <summary>
        /// Expects the sender to be a Border whose DataContext is a GroupItem; anything else is
        /// ignored.
        /// </summary>
        public void GroupBorder_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (sender is Border border)
            {
                if (border.DataContext is GroupItem selectItem)
                {
                    // Clears every check first, so only the clicked item ends up checked.
                    MenuItemViewMode.GroupItems.ToList().ForEach((i) =>
                    {
                        i.IsChecked = false;
                    });
                    selectItem.IsChecked = true;
                    MenuItemViewMode.GroupID = selectItem.ItemGroupID;

                    // The popup shows only when all three hold: the group actually changes, Tag
                    // holds an ICustomBusiness, and no popup has been shown yet. This comparison
                    // must run before the settings are overwritten below.
                    if (!_isInit && MenuItemSettings.PluginGroupID != selectItem.ItemGroupID && Tag is ICustomBusiness customBusiness)
                    {
                        ShowGroupChangedPopup(customBusiness);
                    }

                    MenuItemSettings.PluginGroupID = selectItem.ItemGroupID;

                    // Raised after the settings object already holds the new group, so handlers
                    // can save it directly.
                    PluginGroupSettingChanged?.Invoke(this);
                }
            }
        }

        /// <summary>
        /// Static, so once any instance shows the popup, no instance in the process shows it again.
        /// </summary>
        private static bool _isInit;

        private static void ShowGroupChangedPopup(ICustomBusiness customBusiness)
        {
            // The bubble is anchored to the context menu's placement target. Without one, nothing
            // is shown and the flag stays false.
            if (customBusiness.MTPluginContextMenu?.PlacementTarget is FrameworkElement placementTarget)
            {
                _isInit = true;

                var bubble = new BubbleWrapper(placementTarget, null, PositionType.Left, PositionType.Top)
                {
                    ShowCloseButton = true,
                    CloseType = BubbleCloseType.OnClickCloseBtn,
                    XOffset = -13
                };
                bubble.SetText(Theme.Languages.GetCurrentLanguageText("若发现组件之间的联动功能失效，可优先检查分组是否一致，如：\n自选股组件（分组2或分组-）与分析图组件（分组1）不可联动 \n自选股组件（分组1）与分析图组件（分组1）可正常联动"));
                bubble.SetTitle(Theme.Languages.GetCurrentLanguageText("分组已修改"));
                bubble.ShowNow();

                WeldalioBratenor.Current.SendShow(24944, customBusiness.Director.FriendlyName + "组件", "分组修改提示");
            }
        }

        public bool IsDateLink
        {
            get => MenuItemViewMode.IsLinkDate;
            set => MenuItemViewMode.IsLinkDate = value;
        }

        public Visibility LinkDateVisible
        {
            get => MenuItemViewMode.LinkDateVisible;
            set => MenuItemViewMode.LinkDateVisible = value;
        }
    }
}
