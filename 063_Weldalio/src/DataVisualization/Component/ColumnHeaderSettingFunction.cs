/*
 * Adds a gear icon at the top left of a paint grid's parent container and turns a left click on it
 * into a drop-down menu of grid actions. The host passes in the events listed in NeededEvents
 * through OnNotifyCustomizedEvent: grid load creates the icon once, a pending column sort hides
 * it, and a mouse-down on the header row shows it again. The menu is built on the first click and
 * then reused. On every click, each item's visibility is recomputed from the business config that
 * SecurityGrid exposes, so config changes show up the next time the menu opens. Item handlers act
 * on SecurityGrid, open dialogs owned by its window, or ask the host to refresh through
 * NotifyHostEvent.
 */
using Weldalio.BusinessModule;
using Weldalio.Core;
using Weldalio.UI.StandardWindows;
using Weldalio.Interface;
using System;
using System.Collections.Generic;
using System.Windows;
using Weldalio.CompositeControl;
using Jalsavan.Sdk;
using Jalsavan.Sdk.DiyArbitrage;
using Weldalio.UI.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Util;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 列头设置功能 (齿轮功能)
    /// </summary>
    class ColumnHeaderSettingFunction : IPaintGridFunction, IPaintGridDataProvider, IPaintGridContainerProvider, IPaintGridFunctionEventRegister
    {
        #region 成员变量

        /// <summary>
        /// Created lazily by LocateIcon and kept for the component's lifetime; it stays null until
        /// the grid loads while its paint panel is visible, which is why the visibility helpers
        /// check it for null.
        /// </summary>
        WeldalioIcon _headerSettingIcon;
        /// <summary> 右键菜单列表 </summary>
        private ContextMenu _contextMenu;
        /// <summary> 标记排序右键菜单 </summary>
        private MenuItem _menuMarkSort;
        /// <summary> 添加股票右键菜单 </summary>
        private MenuItem _menuAddSecurity;
        /// <summary> 列头设置 </summary>
        private MenuItem _editColumnHeader;
        /// <summary> 添加自定义套利 </summary>
        private MenuItem _menuAddArbitrage;

        #endregion

        #region IPaintGridFunction 成员

        /// <summary> 功能类型 </summary>
        public PaintGridComponentType ComponentType
        {
            get { return PaintGridComponentType.ColumnHeaderSetting; }
        }

        /// <summary> 数据提供 </summary>
        public IPaintGridOuterDataProvider DataProvider{get;set;}

        /// <summary> 容器 </summary>
        public IPaintGridContainer Containers { get; set; }

        /// <summary> 通知需要响应的事件 </summary>
        public List<PaintGridEventType> NeededEvents {get;set;}

        /// <summary> 通知宿主需要执行的事件 </summary>
        public event GridNotifyHostEventHandler NotifyHostEvent;

        /// <summary> 控件上自定义的事件响应 </summary>
        public void OnNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e)
        {
            // Only the three events registered in the constructor are handled; any other type
            // falls through with no effect.
            switch(type)
            {
                case PaintGridEventType.PaintGridLoaded:
                    LocateIcon();
                    break;

                case PaintGridEventType.PreColumnSort:
                    HandleColumnSortIconVisibility(Visibility.Collapsed);
                    break;

                case PaintGridEventType.GridHeaderRowMouseDown:
                    HandleColumnSortIconVisibility(Visibility.Visible);
                    break;
            }
        }

        /// <summary>
        /// Does nothing before LocateIcon has created the icon, for example when a sort runs before
        /// the grid has loaded.
        /// </summary>
        private void HandleColumnSortIconVisibility(Visibility visibility)
        {
            if (_headerSettingIcon != null)
            {
                _headerSettingIcon.Visibility = visibility;
            }
        }

        void LocateIcon()
        {
            // If the paint panel is hidden when the grid loads, no icon is created; a later
            // PaintGridLoaded event while the panel is visible creates it then.
            if (!Containers.GetPaintPanel().IsVisible) return;

            // The null check makes repeated load events reuse the existing icon instead of adding
            // duplicates to the parent grid.
            if (_headerSettingIcon == null)
            {
                _headerSettingIcon = new WeldalioIcon("GeometryGroup.SysSetting.Settings")
                {
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                    SizePattern = IconSizePattern.SizeFix26x26,
                    Cursor = Cursors.Hand,
                    Height = 16,
                    Width = 16,
                    Background = Brushes.Transparent
                };
                // With left and top alignment, this margin puts the icon 25 units from the left
                // and 5 from the top of the parent grid, whatever the grid's size.
                _headerSettingIcon.Margin = new Thickness(25, 5, 0, 0);
                _headerSettingIcon.MouseLeftButtonUp += HeaderSettingIcon_MouseLeftButtonUp;
                Containers.GetParentGrid().Children.Add(_headerSettingIcon);
            }
        }

        private void HeaderSettingIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Without a host grid, none of the menu actions has a target, so the click is consumed
            // and no menu opens.
            if (SecurityGrid == null)
            {
                e.Handled = true;
                return;
            }

            // InitializeContextMenu uses the icon as its placement target, and the icon must exist
            // here because the click came from it.
            if (_contextMenu == null)
            {
                InitializeContextMenu();
            }

            // Runs on every click and overrides the initial Collapsed set on the header-setting
            // item; an item is collapsed when its flag is false or the grid has no config.
            _menuAddArbitrage.Visibility = IsSupportAddArbitrageMenuItem() ? Visibility.Visible : Visibility.Collapsed;
            _menuAddSecurity.Visibility = IsSupportAddSecurityMenuIten() ? Visibility.Visible : Visibility.Collapsed;
            _menuMarkSort.Visibility = IsSupportMarkSortMenuItem() ? Visibility.Visible : Visibility.Collapsed;
            _editColumnHeader.Visibility = IsSupportColumnHeaderSet() ? Visibility.Visible : Visibility.Collapsed;
            // Mark sort can be visible but disabled when SelfStockManager reports that the user
            // has nothing checked.
            _menuMarkSort.IsEnabled = SelfStockManager.instance.IsUserHaschecked();
            _contextMenu.IsOpen = true;
        }

        /// <summary>
        /// Returns false when SecurityGrid does not implement IPaintGridBusinessConfig or has no
        /// current config, so the delegate only runs with a non-null CurrentSecurityGridConfig.
        /// </summary>
        private bool IsFeatureSupported(Func<IPaintGridBusinessConfig, bool> featureCheck)
        {
            IPaintGridBusinessConfig config = SecurityGrid as IPaintGridBusinessConfig;
            return config != null && config.CurrentSecurityGridConfig != null && featureCheck(config);
        }

        private bool IsSupportColumnHeaderSet()
        {
            return IsFeatureSupported(config => config.CurrentSecurityGridConfig.IsSupportColumnHeaderSetting);
        }

        private bool IsSupportAddSecurityMenuIten()
        {
            return IsFeatureSupported(config => config.CurrentSecurityGridConfig.IsSupportAddSecurityMenuIten);
        }

        private bool IsSupportAddArbitrageMenuItem()
        {
            return IsFeatureSupported(config => config.CurrentSecurityGridConfig.IsSupportAddArbitrageMenuItem);
        }

        private bool IsSupportMarkSortMenuItem()
        {
            return IsFeatureSupported(config => config.CurrentSecurityGridConfig.IsSupportMarkSortMenuItem);
        }

        private void InitializeContextMenu()
        {
           
            // Bottom placement with the icon as target drops the menu directly below the gear.
            _contextMenu = new ContextMenu
            {
                Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom,
                PlacementTarget = _headerSettingIcon
            };

            _menuAddArbitrage = CreateMenuItem("添加自定义套利", HandleAddArbitrageClick);
            _menuAddSecurity = CreateMenuItem("添加股票", HandleAddSecurityClick);
            _menuMarkSort = CreateMenuItem("标记排序", HandleMarkSortAsync);
            _editColumnHeader = CreateMenuItem("表头设置", EditColumnHeader_Click);
            _editColumnHeader.Visibility = Visibility.Collapsed;

            // The items keep this order; a collapsed item simply takes no space.
            _contextMenu.Items.Add(_menuAddArbitrage);
            _contextMenu.Items.Add(_menuAddSecurity);
            _contextMenu.Items.Add(_menuMarkSort);
            _contextMenu.Items.Add(_editColumnHeader);
        }

        private MenuItem CreateMenuItem(string header, RoutedEventHandler clickHandler)
        {
            MenuItem menuItem = new MenuItem();
            menuItem.Header = header;
            menuItem.Click += clickHandler;
            return menuItem;
        }

        private async void HandleMarkSortAsync(object sender, RoutedEventArgs e)
        {
            // Because of the null-conditional call, a grid that does not implement
            // IBoardTypeSettable takes the non-arbitrage path below.
            IBoardTypeSettable isDiyArbitrage = SecurityGrid as IBoardTypeSettable;
            if (isDiyArbitrage?.GetBordType() == board_type.board_type_arbitrage)
            {
                // For arbitrage boards, the custom arbitrage list is loaded asynchronously,
                // reordered by CheckSort and pushed straight into the grid, and the host refresh
                // below is skipped.
                List< Core.Security > list= await DiyArbitrageContractManager.GetDiyArbitrageSecurityList();
                List<Core.Security> securitys= SelfStockManager.instance.CheckSort(list);
                SecurityGrid.OutSetLocalSecurities(securitys);
                return;
            }
            // For other boards, the sort mode is set on SelfStockManager before the host is asked
            // to refresh the local securities; the icon is then hidden and the host is told to
            // clear the user's column-click data.
            SelfStockManager.instance.sort_type = SelfStockSortType.WithUp;
            NotifyHostEvent?.Invoke(PaintGridEventType.LocalSecurityRefreshed, null, null);
            if (_headerSettingIcon != null)
            {
                _headerSettingIcon.Visibility = Visibility.Collapsed;
            }
            NotifyHostEvent?.Invoke(PaintGridEventType.ClearUserClickColData, null, null);
        }

        private void EditColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            // A grid without IBoardTypeSettable yields null and no dialog opens, because the
            // settings window is built for a specific board type.
            var boardType = (SecurityGrid as IBoardTypeSettable)?.GetBordType();
            if (boardType == null)
            {
                return;
            }

            // The owner is the window hosting the grid, and ShowDialog blocks until the dialog
            // closes.
            var window = new GridHeaderSettingWindow(boardType.Value)
            {
                Owner = Window.GetWindow(SecurityGrid as DependencyObject)
            };
            window.ShowDialog();
        }

        private void HandleAddArbitrageClick(object sender, RoutedEventArgs e)
        {
            // Opens the custom arbitrage editor with the Contract operation and a null last
            // argument, owned by the grid's window.
            DiyArbitrageEditControl.ShowDiyArbitrageEditWindow(
                Window.GetWindow(SecurityGrid as DependencyObject),
                DiyArbitrageOperation.Contract, null);
        }
        
        private void HandleAddSecurityClick(object sender, RoutedEventArgs e)
        {
            // The add-stock window gets the grid's parent window, the nearest ancestor of the
            // paint panel that implements IBlockStockChangeSetable, and the grid's current block.
            Helpers.ShowBlockStockAddSecuritesWindow("Common.AddStock",
                                                             WeldalioWindow.GetParentWindow(Containers.GetPaintPanel()),
                                                             Helpers.GetNearestParentWithType<IBlockStockChangeSetable>(Containers.GetPaintPanel()),
                                                              SecurityGrid.GridBlock);
            // After the window call returns, a user-action record is sent with the favourites
            // page, a left-button input and the two labels as its context.
            BratenorControl.SendActionAnywhere(24894, PageNames.FavouritesPage, Bratenor.BratenorKeyInput.NoneKey, Bratenor.BratenorMouseInput.LeftButtonDown, Bratenor.BratenorBurying.DoubleClickMinimize, null, new string[] { "添加股票", "齿轮设置" });
        }
               
        /// <summary>
        /// 删除外接元素
        /// </summary>
        public void RemoveComponent()
        {

        }

        /// <summary>
        /// 是否在收到通知事件的时候，回传通知
        /// </summary>
        public bool IsNeedReverseNotify { get; set; } = true;

        #endregion

        #region SdkSetable 成员

        /// <summary> 宿主控件 </summary>
        public ISecurityGrid SecurityGrid { get; set; }

        #endregion

        #region 构造

        /// <summary>
        /// 构造
        /// </summary>
        public ColumnHeaderSettingFunction()
        {
            // Registers the events the host should forward; OnNotifyCustomizedEvent handles
            // exactly these three.
            NeededEvents = new List<PaintGridEventType>();
            NeededEvents.Add(PaintGridEventType.PaintGridLoaded);
            NeededEvents.Add(PaintGridEventType.PreColumnSort);
            NeededEvents.Add(PaintGridEventType.GridHeaderRowMouseDown);
        }

        #endregion
    }
}
