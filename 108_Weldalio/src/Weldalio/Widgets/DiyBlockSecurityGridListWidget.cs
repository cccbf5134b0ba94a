/*
 * Shows the user's securities blocks (watch groups) as a row of tag buttons, and below them the
 * securities of the selected block. The securities appear in a grid widget when the control is
 * wider than the threshold and in a list widget when it is narrower. The constructor builds the
 * layout, creates both child widgets and subscribes to BlockStockManager callbacks, and any later
 * change to the block list or to the width rebuilds the button row. Clicking a tag goes through
 * ChangeBlock, which sets CurrentBlock, asks the grid for that block's securities and hands the
 * list widget a pre-filtered list. The CurrentBlock setter re-evaluates the "add stock"
 * empty-state panel. A security picked in either child is pushed to the enclosing
 * DiyWidgetContainer and to chart linkage, and the filter tag index set is saved and restored as
 * comma-separated integers.
 */
using WatchListType = Weldalio.Sdk.FuturePro.WatchListType;
using CefSharp;
using Weldalio.BusinessModule;
using Weldalio.CompositeControl;
using Weldalio.CompositeControl.WebIntegration;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.UI.StandardWindows;
using Jalsavan.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using ReplyData = Weldalio.Sdk.ReplyData;

namespace Weldalio.Widgets
{
    public class DiyBlockSecurityGridListWidget : Widget, IBlockStockManageOpen, IBlockStockChangeSetable, IDiyMenuItemSettable, IDiyWidget, IkeyboardHandle, IDiyConfig
    {
        /// <summary>
        /// 当宽度大于此值时,自选板块股水平显示;否则垂直显示板块列表跟板块股;
        /// </summary>
        static readonly double _transformWidth = 240;

        private bool _isDiyWidget;
        /// <summary>
        /// Forwards the flag to the list widget. InitWidgetByType already forces the list widget to
        /// true, so this setter is what can turn it back off.
        /// </summary>
        public bool IsDiyWidget
        {
            get => _isDiyWidget;
            set
            {
                _isDiyWidget = value;
                (widgetSecurityList as IDiyWidget).IsDiyWidget = _isDiyWidget;
            }
        }

        /// <summary>
        /// Nullable so that the very first assignment, true or false, always differs from null and
        /// runs ChangeForm. The getter reads null as false. For example, at width 200 SizeChanged
        /// changes nothing, because neither branch applies while the value is null. OnLoaded then
        /// sets false, and since null != false, the list widget is placed into gridMain.
        /// </summary>
        private bool? _isHorizontalForm;
        private bool IsHorizontalForm
        {
            get => _isHorizontalForm == true;
            set
            {
                if (_isHorizontalForm == value)
                {
                    return;
                }
                _isHorizontalForm = value;
                ChangeForm();
            }
        }

        /// <summary>
        /// Set on the first Loaded event so that later Loaded events, such as re-attaching to the
        /// visual tree, do not re-apply the initial form.
        /// </summary>
        private bool _isFirstLoad;
        /// <summary>
        /// Name of the block the user last selected. InitBlockButton uses it to restore the
        /// selection after a rebuild, and the dropdown uses it to tick the matching overflow item.
        /// Matching is by name, not by id.
        /// </summary>
        private string _lastSelectType;

        private Grid gridMain;
        /// <summary>
        /// Top row. From left it holds the visible block tags, the overflow tag, the add-block
        /// icon, and the manage button docked on the right.
        /// </summary>
        private DockPanel dpWatchList = new DockPanel()
        {
            LastChildFill = false,
        };
        /// <summary>
        /// Empty-state panel. It shares gridMain's cell and is drawn over it whenever the current
        /// block has no securities.
        /// </summary>
        private DockPanel dpEmptyBtn;
        private TextBlock tbAddStock;
        /// <summary>
        /// _securityGrid is shown in horizontal form and widgetSecurityList in vertical form. Both
        /// receive every block change, so switching form needs no reload.
        /// </summary>
        private Widget _securityGrid;
        private Widget widgetSecurityList;
        /// <summary>
        /// weldalioTagRange is a single overflow tag reused across rebuilds. Its combobox shows the
        /// chosen folded block, and menuRange lists all folded blocks.
        /// </summary>
        private WeldalioTag weldalioTagRange;
        private WeldalioCustomComboBox cbRange;
        private ContextMenu menuRange;

        private WatchListType _currentWatchListType = WatchListType.MyFolltow;
        /// <summary>
        /// Setting the type re-evaluates the empty panel, because both the filter in
        /// GetCurrentSelfStockCount and the MyRecent exemption depend on it.
        /// </summary>
        private WatchListType CurrentWatchListType
        {
            get => _currentWatchListType;
            set
            {
                _currentWatchListType = value;
                RefreshEmptyBtnVisible(CurrentBlock);
            }
        }
        /// <summary>
        /// listBlocks holds the blocks that fit as tags. listNeedFold holds those that did not fit
        /// and are offered through menuRange.
        /// </summary>
        private List<Block> listBlocks = new List<Block>();
        private List<Block> listNeedFold = new List<Block>();

        /// <summary>
        /// One context menu is shared by all block tags. Its handlers find the right-clicked tag
        /// through PlacementTarget.
        /// </summary>
        private ContextMenu BlockBtnContextMenu;
        private Block _currentBlock = Blocks.my_favourite;

        /// <summary>
        /// For my_recent the empty panel is not refreshed and keeps its previous visibility.
        /// </summary>
        private Block CurrentBlock
        {
            get => _currentBlock;
            set
            {
                _currentBlock = value;
                if (value.Equals(Blocks.my_recent))
                {
                    return;
                }
                RefreshEmptyBtnVisible(value);
            }
        }

        /// <summary>
        /// CreateDefaultLayout must run first because it creates cbRange and menuRange, which the
        /// dropdown handler below uses. The two manager registrations are undone in Dispose.
        /// </summary>
        public DiyBlockSecurityGridListWidget(LayoutWindow ownerWindow)
        {
            _ownerWindow = ownerWindow;
            this.Child = CreateDefaultLayout();
            InitWidgetByType();
            this.SizeChanged += OnSizeChanged;
            BlockStockManager.current.RegistorBlockList(RegistorBlockListCallBack);
            BlockStockManager.current.RegistorBlockSecurities(RegistorBlockSecuritiesCallBack);
            this.Loaded += OnLoaded;
            // Opens the overflow menu below the combobox and ticks only the item whose block name
            // equals _lastSelectType. Marking the click handled stops it from bubbling further to
            // the enclosing tag.
            cbRange.DropDownButton.Click += (sender, e) =>
            {
                menuRange.PlacementTarget = cbRange;
                menuRange.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                menuRange.IsOpen = true;
                foreach (var item in menuRange.Items)
                {
                    MenuItem menu = item as MenuItem;
                    if ((menu.Tag as Block).name == _lastSelectType)
                    {
                        menu.IsChecked = true;
                    }
                    else
                    {
                        menu.IsChecked = false;
                    }
                }
                e.Handled = true;
            };
        }

        /// <summary>
        /// Builds a grid with a 25-pixel row for dpWatchList and a star row shared by gridMain and
        /// dpEmptyBtn. dpEmptyBtn is added later, so it renders above the securities view.
        /// </summary>
        private UIElement CreateDefaultLayout()
        {
            gridMain = new Grid();
            weldalioTagRange = new WeldalioTag()
            {
                Margin = new Thickness(5, 3, 5, 3),
                Padding = new Thickness(7, 0, 7, 0),
                Name = "WatchRadio",
                MaxWidth = 100
            };
            cbRange = new WeldalioCustomComboBox();
            cbRange.TitleBlock.MaxWidth = 50;
            weldalioTagRange.Content = cbRange;
            menuRange = new ContextMenu();
            dpEmptyBtn = new DockPanel()
            {
                LastChildFill = false,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            Label addlabel = new Label()
            {
                Content = new WeldalioIcon("GeometryGroup.AddToFavorite")
                {
                    SizePattern = IconSizePattern.Medium
                }
            };
            // Clicking the add icon opens the add-securities window for CurrentBlock.
            addlabel.MouseLeftButtonDown += OnStockAdd;
            tbAddStock = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                Text = "添加板块股",
            };
            DockPanel dockPanelAdd = new DockPanel()
            {
                LastChildFill = false,
                Margin = new Thickness(20, 0, 0, 0)
            };
            dockPanelAdd.AddChild(addlabel, System.Windows.Controls.Dock.Top);
            dockPanelAdd.AddChild(tbAddStock, System.Windows.Controls.Dock.Top);
            dpEmptyBtn.AddChild(dockPanelAdd, System.Windows.Controls.Dock.Left);
            var grid = new Grid();
            grid.AddRows(new GridLength(25, GridUnitType.Pixel), new GridLength(1, GridUnitType.Star));
            grid.AddChild(dpWatchList, 0, 0);
            grid.AddChild(gridMain, 0, 1);
            grid.AddChild(dpEmptyBtn, 0, 1);
            return grid;
        }
        /// <summary>
        /// Starts the block-stock service, then creates both children. The grid is created with
        /// Block.BadBlock and stays empty until ChangeBlock calls RequestBlockSecurities. It uses
        /// futures columns, no sort, three frozen columns, and draggable rows. Selection events
        /// from both children end up in OnSecurityChangedInternal.
        /// </summary>
        private void InitWidgetByType()
        {
            AppService.GetService<IBlockStockFun>().Start();
            var m = new SecurityGridModel()
            {
                ReqBlock = Block.BadBlock,
                IsSupportOrderMenuItem = true,
                BoardType = board_type.futures,
                SortField = Weldalio.Core.QuoteFields.zero,
                SortOrder = Weldalio.Core.SortOrder.none,
                DefaultFrozenColumnCount = 3,
                IsSupportGoToQuotationPage = false,
                IsFromDiyPageWidget = true,
                IsSupportColumnSet = true
            };
            _securityGrid = SecurityGridHelper.CreateSecurityGridByType(m);
            _securityGrid.CastGroup = WidgetGroups.InLayout;
            (_securityGrid as ISecurityGridSelectionInterface).SecuritySelectionChanged += OnSecurityChanged;
            (_securityGrid as ISecurityGridViewInterface).RowDraggable = true;
            widgetSecurityList = ModuleHost.CreateWidget(WidgetKeys.FutureSecurityList, _ownerWindow);
            widgetSecurityList.CastGroup = WidgetGroups.InLayout;
            (widgetSecurityList as IChangeCodeNotify).SendProcessMessage += OnSecurityListChanged;
            (widgetSecurityList as IDiyWidget).IsDiyWidget = true;
        }

        private LayoutWindow _ownerWindow;

        // 初始化板块切换按钮
        private void InitBlockButton()
        {
            try
            {
                listNeedFold.Clear();
                dpWatchList.Children.Clear();
                listBlocks.Clear();
                // If there are no blocks, one is created with GetNewBlock(0) and AddBlock, and the
                // list is read again, so the loop below has at least that block.
                var rangeItems = BlockStockManager.current.GetBlockList();
                if (rangeItems == null || !rangeItems.Any())
                {
                    Block b = BlockStockManager.current.GetNewBlock(0);
                    BlockStockManager.current.AddBlock(b.name, b.id);
                    rangeItems = BlockStockManager.current.GetBlockList();
                }
                // Blocks at or after index max become overflow entries instead of tags.
                int max = GetMaxShowCount(rangeItems);
                for (int i = 0; i < rangeItems.Count; i++)
                {
                    var blockItem = rangeItems[i];
                    if (i >= max)
                    {
                        listNeedFold.Add(new Block(blockItem.id, blockItem.name));
                        continue;
                    }
                    Block block = new Block(blockItem.id, blockItem.name);
                    listBlocks.Add(block);
                    // Created lazily on the first visible tag and then reused for every tag in
                    // later rebuilds.
                    if (BlockBtnContextMenu == null)
                    {
                        BlockBtnContextMenu = CreateTagBtnContextMenu();
                    }
                    WeldalioTag weldalioTag = new WeldalioTag()
                    {
                        Margin = new Thickness(5, 3, 5, 3),
                        Padding = new Thickness(7, 0, 7, 0),
                        Name = "BlockRadio",
                        Tag = block,
                        Content = blockItem.name,
                        MaxWidth = 100,
                        ContextMenu = BlockBtnContextMenu
                    };
                    // Old tags are discarded by Children.Clear, so these fresh handlers never
                    // double up. The reused overflow tag needs the -= below for the same result.
                    weldalioTag.Click += OnBlockSelectionChanged;
                    dpWatchList.AddChild(weldalioTag, System.Windows.Controls.Dock.Left);
                }
                MenuItem menuItem = null;
                if (listNeedFold != null && listNeedFold.Any())
                {
                    menuRange.Items.Clear();
                    foreach (var item in listNeedFold)
                    {
                        var menu = new MenuItem()
                        {
                            Header = new Label()
                            {
                                Content = item.name,
                                MaxWidth = 120,
                            },
                            Tag = item
                        };
                        if (item.name == _lastSelectType)
                        {
                            menuItem = menu;
                        }
                        menu.Click += OnFoldMenuItemClick;
                        menuRange.Items.Add(menu);
                    }
                    // Until a folded block is picked, the overflow tag shows the first folded
                    // block and stays unchecked.
                    Block block = listNeedFold.First();
                    weldalioTagRange.Tag = block;
                    weldalioTagRange.IsChecked = false;
                    cbRange.TitleBlock.Text = block.name;
                    dpWatchList.AddChild(weldalioTagRange, System.Windows.Controls.Dock.Left);
                    weldalioTagRange.Click -= OnBlockSelectionChanged;
                    weldalioTagRange.Click += OnBlockSelectionChanged;
                }
                // If the last selection is a folded block, raising Click on its menu item runs
                // OnFoldMenuItemClick, which moves it onto the overflow tag and selects it.
                if (menuItem != null)
                {
                    RoutedEventArgs args = new RoutedEventArgs()
                    {
                        RoutedEvent = MenuItem.ClickEvent
                    };
                    menuItem.RaiseEvent(args);
                }
                else
                {
                    // Otherwise the last selected block is looked up by name, and index 0 is used
                    // when it is missing. For example, with five blocks, three visible, and the
                    // second one last selected, index 1 is used and the second tag is checked and
                    // clicked.
                    var t = rangeItems.Find(r => r.name == _lastSelectType);
                    int index = 0;
                    if (t != null)
                    {
                        index = rangeItems.IndexOf(t);
                        // Guards against an index past the visible children, which at this point
                        // are the block tags plus the overflow tag if present.
                        if (index < 0 || index >= dpWatchList.Children.Count)
                        {
                            index = 0;
                        }
                    }
                    WeldalioTag weldalioTag = dpWatchList.Children[index] as WeldalioTag;
                    weldalioTag.IsChecked = true;
                    RoutedEventArgs args = new RoutedEventArgs()
                    {
                        RoutedEvent = WeldalioTag.ClickEvent
                    };
                    weldalioTag.RaiseEvent(args);
                }
            }
            finally
            {
                //板块加 go
                var stockGoto = new WeldalioIcon("GeometryGroup.Add")
                {
                    Margin = new Thickness(5, 3, 5, 3)
                };
                dpWatchList.AddChild(stockGoto, System.Windows.Controls.Dock.Left);
                stockGoto.PreviewMouseLeftButtonDown += OnAddBlock;
                EllipseBtn ellipseBtn = new EllipseBtn()
                {
                    Content = "板块管理",
                    Width = 80,
                    Margin = new Thickness(8, 0, 8, 0)
                };
                dpWatchList.AddChild(ellipseBtn, System.Windows.Controls.Dock.Right);
                ellipseBtn.Click += OnBlockManageClick;
            }
        }
        /// <summary>
        /// Switches form when the width crosses the threshold. For example, growing from 200 to 300
        /// sets horizontal form and swaps in the grid. The buttons are rebuilt on every size change
        /// because the number of tags that fit depends on ActualWidth.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.ActualWidth <= _transformWidth && IsHorizontalForm)
            {
                IsHorizontalForm = false;
            }
            else if (this.ActualWidth > _transformWidth && !IsHorizontalForm)
            {
                IsHorizontalForm = true;
            }
            InitBlockButton();
        }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_isFirstLoad)
                return;
            _isFirstLoad = true;
            IsHorizontalForm = this.ActualWidth > _transformWidth;
        }
        /// <summary>
        /// For block tags the Block comes from the tag's Tag. When called from OnFoldMenuItemClick,
        /// the sender is the MenuItem, whose Tag is also a Block.
        /// </summary>
        private void OnBlockSelectionChanged(object sender, RoutedEventArgs e)
        {
            Block block = (Block)(sender as FrameworkElement).Tag;
            _lastSelectType = block.name;
            ChangeBlock(block);
        }
        /// <summary>
        /// Copies the picked folded block onto the overflow tag (title, checked state, Tag), so
        /// that clicking the tag later reselects this block.
        /// </summary>
        private void OnFoldMenuItemClick(object sender, RoutedEventArgs e)
        {
            Block block = (sender as FrameworkElement).Tag as Block;
            cbRange.TitleBlock.Text = block.name;
            weldalioTagRange.IsChecked = true;
            weldalioTagRange.Tag = block;
            OnBlockSelectionChanged(sender, e);
        }
        /// <summary>
        /// The list widget supplies the security directly. Passing a null sender routes it to the
        /// non-grid branch.
        /// </summary>
        private void OnSecurityListChanged(Security security, KeyboardElfResultCastArgs _args)
        {
            OnSecurityChangedInternal(null, security);
        }
        /// <summary>
        /// Works only when this widget sits in an element whose parent is a TabControl directly
        /// inside a DiyWidgetContainer; otherwise it returns silently. In the grid branch the first
        /// selected security is used. In both branches nothing is sent unless the security differs
        /// from _lastSecurity, and when it does, the container's selection is set and chart linkage
        /// is notified with the container's range.
        /// </summary>
        private void OnSecurityChangedInternal(object sender, Weldalio.Core.Security security)
        {
            var frameWork = this.Parent as FrameworkElement;
            if (frameWork == null)
                return;
            var tabControl = frameWork.Parent as TabControl;
            if (tabControl == null)
                return;
            var widgetContainer = tabControl.Parent as DiyWidgetContainer;
            if (widgetContainer == null)
                return;
            if (sender is Weldalio.Interface.ISecurityGridSelectionInterface grid)
            {
                if (grid.SelectedSecurities != null && grid.SelectedSecurities.Count > 0)
                {
                    var sec = grid.SelectedSecurities[0];
                    if (sec != _lastSecurity)
                    {
                        _lastSecurity = sec;
                        widgetContainer.SelectedSecurity = sec;
                        Weldalio.Interface.ChartLinkageRangeParam range = widgetContainer.GetLinkageRangeParam();
                        ChartLinkageManager.GetInstance().NotifySecurityLinkage(range, sec);
                    }
                }
            }
            else //From widget
            {
                if (security != _lastSecurity)
                {
                    _lastSecurity = security;
                    widgetContainer.SelectedSecurity = security;
                    Weldalio.Interface.ChartLinkageRangeParam range = widgetContainer.GetLinkageRangeParam();
                    ChartLinkageManager.GetInstance().NotifySecurityLinkage(range, security);
                }
            }
        }
        /// <summary>
        /// Shared by both sources, so picking in the list the same security just picked in the grid
        /// sends no second notification.
        /// </summary>
        private Security _lastSecurity;

        private void OnSecurityChanged(object sender, EventArgs es)
        {
            OnSecurityChangedInternal(sender, null);
        }

        private void OnStockAdd(object sender, MouseButtonEventArgs e)
        {
            Helpers.ShowBlockStockAddSecuritesWindow("Common.AddStock", WeldalioWindow.GetParentWindow(this), this, CurrentBlock);
        }
        /// <summary>
        /// Any change to the block list triggers a full rebuild of the button row.
        /// </summary>
        private void RegistorBlockListCallBack(ReplyData replyData)
        {
            InitBlockButton();
        }

        /// <summary>
        /// Reacts only when the changed block is the current one. my_recent is skipped, as in the
        /// CurrentBlock setter.
        /// </summary>
        private void RegistorBlockSecuritiesCallBack(ReplyData replyData)
        {
            BlockSecuritiesChangedReplyData data = replyData as BlockSecuritiesChangedReplyData;
            if (CurrentBlock.id == data.blockid)
            {
                if (CurrentBlock.Equals(Blocks.my_recent))
                {
                    return;
                }
                RefreshEmptyBtnVisible(CurrentBlock);
            }
        }

        /// <summary>
        /// Refuses to create a block once the total count reaches MaxCount and shows a tip instead.
        /// On a valid new block, _lastSelectType is set before AddBlock so that the next
        /// InitBlockButton selects the new block.
        /// </summary>
        private void OnAddBlock(object sender, MouseButtonEventArgs e)
        {
            if (BlockStockManager.current.GetAllBlockListCount() >= BlockStockManager.current.MaxCount)
            {
                CefWindowHelper.ShowMaxBlockTip(WeldalioWindow.GetParentWindow(this));
                return;
            }
            var block = CefWindowHelper.ShowCreateNewBlockWindow(WeldalioWindow.GetParentWindow(this));
            if (!block.IsBad)
            {
                _lastSelectType = block.name;
                BlockStockManager.current.AddBlock(block.name, block.id);
            }
        }

        /// <summary>
        /// Shows the block manager widget in a fixed-size 550x409 modal window. ResizeMode and the
        /// caption settings are applied again in Loaded, once the caption parts exist.
        /// </summary>
        private void OnBlockManageClick(object sender, RoutedEventArgs e)
        {
            var widget = ModuleHost.CreateWidget(WidgetKeys.BlockStockManager, null);
            if (widget is IDiyWidget d1)
            {
                d1.IsDiyWidget = true;
            }
            widget.BorderThickness = ThickNessHelper.zero;
            WeldalioWindow w = new WeldalioWindow(false, false)
            {
                Content = widget,
                Owner = WeldalioWindow.GetParentWindow(this),
                Width = 550,
                Height = 409,
                BorderThickness = new Thickness(1),
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            var module_window = w;
            module_window.Focus();
            module_window.ResizeMode = ResizeMode.NoResize;
            module_window.Loaded += (sender2, e2) =>
            {
                module_window.ResizeMode = ResizeMode.NoResize;
                module_window.SetTitleContentByKey("FavouritePage.BlockStockBar.ManagerBlock");
                module_window.BorderThickness = new Thickness(1);
                module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                module_window.MaximizeButton.Visibility = Visibility.Collapsed;
                module_window.MinimizeButton.Visibility = Visibility.Collapsed;
            };
            var rt = module_window.ShowDialog();
            // A result of false (non-null and not true) asks the manager widget to offer saving.
            // The buttons are rebuilt afterwards in every case, because blocks may have changed.
            if (rt != null && rt != true)
            {
                (widget as ISaveSetAble).QuetionSave();
            }
            InitBlockButton();
        }
        /// <summary>
        /// Setting CurrentBlock refreshes the empty panel. The grid fetches its own data, while the
        /// list widget receives the block together with its securities, excluding null or bad
        /// entries.
        /// </summary>
        private void ChangeBlock(Block block)
        {
            CurrentBlock = block;
            (_securityGrid as ISecurityGrid).RequestBlockSecurities(block);
            var list = BlockStockManager.current.GetBlockSecurities(block.id);
            list = list.Where((code) => !Security.IsNullOrBad(code)).ToList();
            (widgetSecurityList as IBlockSettable).block = block;
            (widgetSecurityList as ILocalSecuritiesSettable).local_securities = list;
        }
        private void ChangeForm()
        {
            ShowTheWidgetInGridMain(_securityGrid);
        }

        /// <summary>
        /// In vertical form the argument is replaced with the list widget. gridMain holds at most
        /// one child. If the wanted child is already there, nothing changes; otherwise the old
        /// child is swapped out.
        /// </summary>
        private void ShowTheWidgetInGridMain(UIElement securityGridWidget)
        {
            if (!IsHorizontalForm)
            {
                securityGridWidget = widgetSecurityList;
            }
            UIElement old = null;
            if (gridMain.Children.Count > 0)
            {
                old = gridMain.Children[0];
            }
            securityGridWidget.Visibility = Visibility.Visible;
            if (old != null)
            {
                if (securityGridWidget == old)
                    return;
                gridMain.Children.Remove(old);
            }
            gridMain.Children.Add(securityGridWidget);
        }

        /// <summary>
        /// Returns how many block names fit as tags. A fixed 236 is subtracted from ActualWidth,
        /// and each name costs its 12-point text width plus 26. For example, at width 500 the
        /// budget is 264. Names measuring 40, 50 and 60 cost 66, 76 and 86, leaving 198, then 122,
        /// then 36. A fourth name costing 66 gives 36 &lt;= 66, so the result is 3. At width 236 or
        /// less the result is 0 and every block folds.
        /// </summary>
        private int GetMaxShowCount(List<BlockStockSubItem> rangeItems)
        {
            double usedWidth = this.ActualWidth;
            usedWidth -= 26;
            usedWidth -= 80;
            usedWidth -= 100;
            usedWidth -= 30;
            for (int i = 0; i < rangeItems.Count; i++)
            {
                var w = Helpers.MakeFormattedText(rangeItems[i].name, Theme.Brushes[BrushKeys.C2], 12).Width + 26;
                if (usedWidth <= w)
                {
                    return i;
                }
                usedWidth -= w;
            }
            return rangeItems.Count;
        }

        /// <summary>
        /// Shows the empty panel when the block has no securities, unless the watch list type is
        /// MyRecent. my_favourite comes from the self-stock query filtered by type; any other block
        /// comes from the manager. Because the method is async void, the visibility is set only
        /// after the query completes.
        /// </summary>
        private async void RefreshEmptyBtnVisible(Block block)
        {
            List<Security> list;
            if (block.Equals(Blocks.my_favourite))
            {
                list = await GetCurrentSelfStockCount();
            }
            else
            {
                list = BlockStockManager.current.GetBlockSecurities(block.id);
            }
            if (list.Count <= 0 && CurrentWatchListType != WatchListType.MyRecent)
            {
                this.dpEmptyBtn.Visibility = Visibility.Visible;
            }
            else
            {
                this.dpEmptyBtn.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Returns the filtered list itself, not a count. MyFolltow keeps only futures-self
        /// markets, HKFolltow keeps the rest, and any other type returns everything.
        /// </summary>
        private async System.Threading.Tasks.Task<List<Security>> GetCurrentSelfStockCount()
        {
            var list = await AppService.GetService<ISelfStockFun>().Query();
            if (CurrentWatchListType == WatchListType.MyFolltow)
            {
                return list.Where((f) => f.Market.IsFuturesSelf()).ToList();
            }
            if (CurrentWatchListType == WatchListType.HKFolltow)
            {
                return list.Where((f) => !f.Market.IsFuturesSelf()).ToList();
            }
            return list;
        }

        /// <summary>
        /// Two entries, rename and delete, both acting on the tag the menu was opened on.
        /// </summary>
        private ContextMenu CreateTagBtnContextMenu()
        {
            ContextMenu menu = new ContextMenu();
            MenuItem modifyBlockMenu = new MenuItem()
            {
                Header = "重命名"
            };
            menu.Items.Add(modifyBlockMenu);
            modifyBlockMenu.Click += OnModifyBlockNameMenuClick;
            MenuItem removeBlockMenu = new MenuItem()
            {
                Header = "删除板块"
            };
            removeBlockMenu.Click += OnDeleteBlockMenuClick;
            menu.Items.Add(removeBlockMenu);
            return menu;
        }
        /// <summary>
        /// A cancelled dialog returns a bad block and nothing changes. The old Tag name is compared
        /// before Tag is replaced, so a renamed selected block keeps being restored under its new
        /// name.
        /// </summary>
        private void OnModifyBlockNameMenuClick(object sender, RoutedEventArgs e)
        {
            var clickBtn = BlockBtnContextMenu.PlacementTarget as WeldalioTag;
            Block block = (Block)clickBtn.Tag;
            block = Helpers.ShowRenameBlockWindow(WeldalioWindow.GetParentWindow(this), block);
            if (block.IsBad)
            {
                return;
            }
            clickBtn.Content = block.name;
            if (((Block)clickBtn.Tag).name == _lastSelectType)
            {
                _lastSelectType = block.name;
            }
            clickBtn.Tag = block;
        }
        /// <summary>
        /// Only after confirmation is the id dropped from the personal watch config and the block
        /// removed from the manager.
        /// </summary>
        private void OnDeleteBlockMenuClick(object sender, RoutedEventArgs e)
        {
            var clickBtn = (BlockBtnContextMenu.PlacementTarget as WeldalioTag);
            Block block = (Block)clickBtn.Tag;
            string msg = "确认删除\"" + block.name + "\"及板块中的股票?";
            var rt = DialogWindowShow.Show(msg, "删除板块",
                "确认删除", "取消", this.GetOwnerWindow());
            if (rt == StandardDialogResult.OK)
            {
                RemoveBlockFromPersonalConfig(block);
                BlockStockManager.current.RemoveBlock(block.id);
            }
        }

        /// <summary>
        /// "blocks/watches" holds comma-separated block ids, and "bad_value" is read as empty.
        /// Empty entries and "-1" are dropped. For example, "3,-1,7" with id 7 becomes "3". The
        /// value is written back only when the id was present.
        /// </summary>
        private void RemoveBlockFromPersonalConfig(Block block)
        {
            var watchs = personal_center.instance.GetValue("blocks/watches");
            if (watchs == "bad_value")
                watchs = string.Empty;
            var ws = watchs.Split(',').Where((se) => !string.IsNullOrEmpty(se) && se != "-1").ToList();
            string bl = block.id.ToString();
            if (ws.Contains(bl))
            {
                ws.Remove(block.id.ToString());
                watchs = string.Join(",", ws);
                personal_center.instance.SetValue("blocks/watches", watchs);
            }
        }

        public override bool isLogicSealMember
        {
            get;
            set;
        }

        public override void MarketChanged(string market)
        {
        }

        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {

        }

        public void OpenBlockStockManage()
        {

        }

        /// <summary>
        /// Only block-stock ids are looked up; every other block answers false.
        /// </summary>
        public bool IsInBlock(Block blockid, Security security)
        {
            if (blockid.isBlockStockId)
            {
                return BlockStockManager.current.IsInBlock(blockid.id, security);
            }
            return false;
        }

        /// <summary>
        /// Adds the securities and tells the manager to notify listeners. It returns true in every
        /// case.
        /// </summary>
        public bool AddSecurityToBlock(Block blockid, List<Security> codes)
        {
            if (blockid.isBlockStockId)
            {
                BlockStockManager.current.AddSecurityToBlock(blockid.id, codes);
                BlockStockManager.current.NotifyUpdate();
            }
            return true;
        }

        /// <summary>
        /// Removes the given securities from the block, not the block itself. It returns true in
        /// every case.
        /// </summary>
        public bool DelBlock(Block blockid, List<Security> codes)
        {
            if (blockid.isBlockStockId)
            {
                BlockStockManager.current.DelSecurityToBlock(blockid.id, codes);
            }
            return true;
        }

        /// <summary>
        /// Unregisters the callbacks added in the constructor so the manager no longer calls into
        /// this widget, then disposes both children.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            BlockStockManager.current.UnRegistorBlockList(RegistorBlockListCallBack);
            BlockStockManager.current.UnRegistorBlockSecurities(RegistorBlockSecuritiesCallBack);
            (widgetSecurityList as IDisposable)?.Dispose();
            (_securityGrid as IDisposable)?.Dispose();
            BlockStockManager.current.GetBlockList();
        }

        private List<DiyMenuItem> _menuItems = new List<DiyMenuItem>();

        /// <summary>
        /// Every read rebuilds the list. Assigning it throws.
        /// </summary>
        public List<DiyMenuItem> MenuItems
        {
            get
            {
                InitMenuItems();
                return _menuItems;
            }
            set => throw new NotImplementedException("不允许set MenuItems");
        }

        private void InitMenuItems()
        {
            _menuItems.Clear();

            // Passes null arguments; OnStockAdd does not use them.
            DiyMenuItem diyMenuItem2 = new DiyMenuItem("", false, () => OnStockAdd(null, null));
            diyMenuItem2.Header = "添加板块股";
            _menuItems.Add(diyMenuItem2);
        }
        /// <summary>
        /// Keyboard input goes only to the list widget.
        /// </summary>
        public void OnkeyboardHandle(object obj, KeyboardElfResultCastArgs e)
        {
            (widgetSecurityList as IkeyboardHandle)?.OnkeyboardHandle(obj, e);
        }

        /// <summary>
        /// Saves the grid's filter tag indices joined by commas; for example, the set {1, 4}
        /// becomes "1,4".
        /// </summary>
        public string GetConfig()
        {
            var ids = (_securityGrid as ISecurityGrid).CurrentFilterTagIndexSet;
            return string.Join(",", ids);
        }

        /// <summary>
        /// Skips empty and non-integer pieces; for example, "1,,x,4" gives {1, 4}. The same set is
        /// applied to both children so that both forms filter alike.
        /// </summary>
        public void SetConfig(string config)
        {
            var strs = config.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            HashSet<int> ids = new HashSet<int>();
            foreach (var str in strs)
            {
                if (int.TryParse(str, out int id))
                {
                    ids.Add(id);
                }
            }
            (_securityGrid as ISecurityGrid).CurrentFilterTagIndexSet = ids;
            (widgetSecurityList as IFuturesWatchListFilterConfig).CurrentFilterTagIndexSet = ids;
        }
    }
}
