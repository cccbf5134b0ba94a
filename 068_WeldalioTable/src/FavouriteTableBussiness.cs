/*
 * Builds a table model for favourites-style blocks whose order panel holds a settings icon and a
 * restore icon. The settings icon opens a drop-down menu that is built once and reused; its items'
 * visibility is recomputed from the current Block on every open. The restore icon, the
 * label-ordering item and SortField changes all coordinate through the shared
 * SelfStockService.IsDefaultSort flag. HandleDragRowAble then turns row dragging on only when the
 * block is a self block, the default order is active and no sort is set. MenuFunctionHandler,
 * stored by SetOrderPanelAndMenu, must be set before any path that reaches HandleDragRowAble.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Widgets.WeldalioTable;
using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using Weldalio.Widgets.WeldalioTable.InternalModule;

namespace Weldalio.Table
{
    public class FavouriteTableBussiness : TableBusinessBase
    {
        /// <summary>
        /// Stays null until SetOrderPanelAndMenu runs. ResetRestoreHeadVisibility checks for null,
        /// but RestoreSort and CheckSortBySetting do not.
        /// </summary>
        private Label _restoreHead;
        /// <summary>
        /// This field and the three menu items below are created together by GetDropContextMenu on
        /// first use.
        /// </summary>
        private ContextMenu _dropContextMenu;
        private MenuItem _addStockMenuItem;
        private MenuItem _checkItem;
        private MenuItem _modifySchemeMenuItem;
        /// <summary>
        /// 构建业务模型
        /// </summary>
        /// <param name="boardTypeName">板块唯一的标识名</param>
        /// <param name="boardTypeID">链接ID唯一的标识</param>
        public FavouriteTableBussiness(
            string boardTypeName,
            int boardTypeID,
            string id,
            bool enableHeaderMenu = true,
            bool enableHeaderSwitch = false)
        {
            this.Block = Blocks.my_favourite;
            this.SortOrder = SortOrder.no;
            this.SortField = QuoteFields.zero;

            // Unlike the other favourites models, the third identity value comes from the caller's
            // id rather than from HeadSchemeService.
            this.SetGridIdentity(boardTypeName, boardTypeID, id);

            FavouriteMenus favouriteMenu = new FavouriteMenus();
            this.SetMenuBussiness(favouriteMenu);
            this.HeaderSupportsSetting = enableHeaderMenu;
            if(enableHeaderMenu)
            {
                this.HeaderSwitchMenus = new HeaderSwitchMenus(enableHeaderSwitch);
            }

            // Subscribed after the starting values are set, so the constructor's own assignments
            // do not trigger a visibility update.
            PropertyChanged += OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(this.SortField))
            {
                ResetRestoreHeadVisibility();
            }
        }

        private void ResetRestoreHeadVisibility()
        {
            if(_restoreHead == null)
            {
                return;
            }
            // The icon is hidden only when no sort field is set and the shared flag marks the
            // default order. For example, after CheckSortBySetting the field is zero but the flag
            // is false, so the icon stays visible.
            if(this.SortField.Equals(QuoteFields.zero)  && TableInternalInstance.Instance.SelfStockService.IsDefaultSort)
            {
                _restoreHead.Visibility = Visibility.Hidden;
            }
            else
            {
                _restoreHead.Visibility = Visibility.Visible;
            }
        }

        public IMenuFunctionHandler MenuFunctionHandler{get;set;}
        public override void SetOrderPanelAndMenu(IMenuFunctionHandler iMenuFunctionHandler)
        {
            this.MenuFunctionHandler = iMenuFunctionHandler;
            #region 序号菜单配置
            this.OrderPanel = new DockPanel();

            WeldalioIcon img1 = new WeldalioIcon("DrawingGroup.Settings");
            Label LabelSortSetting = new Label()
            {
                Content = img1,
                BorderThickness = new Thickness(0),
                Background = Brushes.Transparent,
                Margin = new Thickness(-3,0,0,0)
            };

            this.OrderPanel.Children.Add(LabelSortSetting);
            DockPanel.SetDock(LabelSortSetting, Dock.Right);



            LabelSortSetting.PreviewMouseDown += (sender, e) =>
            {
                var headMenu = GetDropContextMenu();
                // GetDropContextMenu has just run, so the item fields are assigned before they are
                // used here.
                _checkItem.IsEnabled = true;

                if(_addStockMenuItem != null)
                {
                    // Adding stocks is hidden for local securities, recent and held stocks. The
                    // label-ordering item below is hidden only for local securities and held
                    // stocks, so it stays visible on the recent block.
                    _addStockMenuItem.Visibility = this.Block.Equals(Blocks.local_securities) || this.Block.Equals(Blocks.my_recent) || this.Block.Equals(Blocks.HoldStock) ? Visibility.Collapsed : Visibility.Visible;
                }
                if(_checkItem != null)
                {
                    _checkItem.Visibility = this.Block.Equals(Blocks.local_securities) || this.Block.Equals(Blocks.HoldStock) ? Visibility.Collapsed : Visibility.Visible;
                }
                // This overrides the OrderPanel target set in GetDropContextMenu, so the menu
                // drops below the settings icon.
                headMenu.PlacementTarget = LabelSortSetting;
                headMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                headMenu.IsOpen = true;
                // Marking the event handled stops the mouse-down from routing on to elements
                // further along its route.
                e.Handled = true;
            };

            // The icon starts Hidden and becomes visible through ResetRestoreHeadVisibility or
            // CheckSortBySetting.
            this._restoreHead = new Label()
            {
                Margin = new Thickness(2, 0, 4, 0),
                BorderThickness = new Thickness(0),
                Background = Theme.Brushes[BrushKeys.Transparent],
                Content = new WeldalioIcon("DrawingGroup.Recover"),
                VerticalAlignment = VerticalAlignment.Center,
                ToolTip = "还原成默认排序",
                Visibility = Visibility.Hidden
            };
            _restoreHead.PreviewMouseDown += RestoreHead_PreviewMouseDown;
            DockPanel.SetDock(_restoreHead, Dock.Right);
            this.OrderPanel.Children.Add(_restoreHead);
            #endregion
        }

        private void RestoreHead_PreviewMouseDown(object sender, MouseButtonEventArgs e) => RestoreSort();

        private void RestoreSort()
        {
            this.SortField = QuoteFields.zero;
            this.SortOrder = SortOrder.no;

            // The default-sort flag and the drag check apply only to favourites or to blocks
            // SelfStockService reports as self blocks. Other blocks only have their sort cleared.
            if (this.Block.Equals(Blocks.my_favourite) || TableInternalInstance.Instance.SelfStockService.IsSelfBlock(this.Block))
            {
                TableInternalInstance.Instance.SelfStockService.IsDefaultSort = true;
                HandleDragRowAble();
            }
            // Hidden directly, whatever the SortField change handler decided.
            _restoreHead.Visibility = Visibility.Hidden;
            this.MenuFunctionHandler?.StartRequestAsync();
        } 

        public override void HandleDragRowAble()
        {
            // All four conditions must hold for dragging. For example, favourites with
            // IsDefaultSort true, SortField zero and SortOrder no gives true. The same block
            // sorted by any field, or after CheckSortBySetting clears the flag, gives false.
            if(this.Block.Equals(Blocks.my_favourite) || TableInternalInstance.Instance.SelfStockService.IsSelfBlock(this.Block))
            {
                 if(TableInternalInstance.Instance.SelfStockService.IsDefaultSort && this.SortField == QuoteFields.zero && this.SortOrder == SortOrder.no)
                {
                    // MenuFunctionHandler is used without a null check, so SetOrderPanelAndMenu
                    // must already have run.
                    MenuFunctionHandler.EnableDragRow = true;
                    return;
                }
            }
            MenuFunctionHandler.EnableDragRow = false;
        }

        internal ContextMenu GetDropContextMenu()
        {
            // Later calls return the same menu, so items and click handlers are created and wired
            // once.
            if (_dropContextMenu != null) return _dropContextMenu;

            _dropContextMenu = new ContextMenu();
            _addStockMenuItem = MenuBussinessBase.GetMenuItem("SecurityGrid.AddStock");
            _checkItem = MenuBussinessBase.GetMenuItem("SecurityGrid.LabelOrdering");
            _modifySchemeMenuItem = MenuBussinessBase.GetMenuItem("SecurityGrid.EditHeader");
            // A newly created menu has no items, so this branch runs on the first build.
            if (_dropContextMenu.Items.Count < 2)
            {
                _dropContextMenu.Items.Add(_addStockMenuItem);
                _dropContextMenu.Items.Add(_checkItem);
                _dropContextMenu.Items.Add(_modifySchemeMenuItem);
                _dropContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
    
                _modifySchemeMenuItem.Click += ModifySchemeBySetting;
                _addStockMenuItem.Click += AddStockBySetting;
                _checkItem.Click += CheckSortBySetting;
            }

            _dropContextMenu.PlacementTarget = OrderPanel;

            return _dropContextMenu;
        }

        private void ModifySchemeBySetting(object obj, RoutedEventArgs e)
        {
            this.HeaderSwitchMenus.ShowSchemeWindow(this.GridIdentity, this.OrderPanel, this.Block);
        }

        private void AddStockBySetting(object obj, RoutedEventArgs e)
        {
        }

        private void CheckSortBySetting(object obj, RoutedEventArgs e)
        {
            this.SortField = QuoteFields.zero;
            TableInternalInstance.Instance.SelfStockService.IsDefaultSort = false;
            _restoreHead.Visibility = Visibility.Visible;
            // This request asks for the securities again and clears the data pool, unlike
            // RestoreSort's plain request.
            this.MenuFunctionHandler?.StartRequestAsync(requestSecurities: true, clearDataPool: true);
            // With the flag now false, this always disables row dragging.
            HandleDragRowAble();
        }

    
    }
}
