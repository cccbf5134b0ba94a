/*
 * Shows a favourites panel that switches between futures, stock and, when arbitrage quotes are
 * enabled, DIY arbitrage lists. When the widget is wide it shows a full grid; when it is narrow it
 * shows one shared switching list. InitWatchListButton builds a row of toggle tags for the list
 * types and folds the ones that don't fit behind a combo tag with a drop-down menu. Clicking a tag
 * runs OnCustomSelectionChanged, which queries the self-stock service, feeds the switching list
 * and places the right control in gridMain through ShowTheWidgetInGridMain. Selections from every
 * child end in OnSecurityChangedInternal, which pushes the security to the enclosing
 * DiyWidgetContainer and to chart linkage. Self-stock changes and list switches show or hide an
 * overlay with add and import buttons when the current list is empty.
 */
using WatchListType = Weldalio.Sdk.FuturePro.WatchListType;

using Weldalio.BusinessModule;
using Weldalio.CompositeControl;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using Jalsavan.Sdk;
using Jalsavan.Sdk.DiyArbitrage;

namespace Weldalio.Widgets
{
    // IDiySecurityGridListType 期货DIY添加切换自选列表的能力
    public class DiyWatchListSecurityGridListWidget : Widget, IDiySecurityGridListType, IDiyMenuItemSettable, IDiyWidget, IkeyboardHandle, IDiyConfig, IBlockStockChangeSetable, IBlockStockManageOpen
    {
        private bool _isDiyWidget = false;
        /// <summary>
        /// Set on the first Loaded event so the initial orientation is decided once; WPF can raise
        /// Loaded again when the element re-enters the visual tree, and those later calls return
        /// early.
        /// </summary>
        private bool _isFirstLoad = false;

        /// <summary>
        /// Holds the display description of the last chosen list type, not the enum value. Rebuilds
        /// of the tag row and the drop-down check marks compare GetDynamicDescription output
        /// against it to restore the selection.
        /// </summary>
        private string _lastSelectType = "";
        /// <summary>
        /// Top row host for the type tags; LastChildFill is false so the last tag is not stretched
        /// over the remaining width.
        /// </summary>
        private DockPanel dpWatchList = new DockPanel() { LastChildFill = false };
        public bool IsDiyWidget
        {
            get => _isDiyWidget;
            set
            {
                // widgetSecurityList is created in the constructor, so the forwarding cast below
                // has a target whenever a caller can reach this setter.
                _isDiyWidget = value;
                ((IDiyWidget)widgetSecurityList).IsDiyWidget = _isDiyWidget;
            }
        }

        /// <summary>
        /// Width threshold for the layout: above 240 the horizontal form shows a full grid; at or
        /// below it, only the compact switching list is shown.
        /// </summary>
        public double TransformWidth { get; set; } = 240;

        private Grid gridMain;
        private DockPanel dpEmptyBtn;
        private DockPanel dpImport;
        private TextBlock tbAddStock;

        /// <summary>
        /// The stock and futures grids are used only in the horizontal form. widgetSecurityList is
        /// the compact list that stands in for every type in the vertical form.
        /// </summary>
        private Widget _stockSecurityGrid;
        private Widget _futuresSecurityGrid;
        /// <summary>
        /// Created later on the dispatcher in InitWidgetByType and only when arbitrage quotes are
        /// enabled, so this can be null.
        /// </summary>
        private DiyArbitrageGridControl widgetGridDiyArbitrageList;
        private Widget widgetSecurityList;
        private WeldalioTag weldalioTagRange = null;
        private WeldalioCustomComboBox cbRange = null;
        private ContextMenu menuRange = null;
        /// <summary>
        /// Types that did not fit in the tag row; cleared and refilled on every InitWatchListButton
        /// call, and used to build menuRange.
        /// </summary>
        List<WatchListType> listNeedFold = new List<WatchListType>();
        /// <summary>
        /// Nullable so that the first assignment always differs from the stored value (null ==
        /// false is false) and runs ChangeForm, even when the first value is false.
        /// </summary>
        private bool? _isHorizontalForm;
        private bool IsHorizontalForm
        {
            get => _isHorizontalForm ?? false;
            set
            {
                if (_isHorizontalForm == value) return;
                _isHorizontalForm = value;
                ChangeForm();
            }
        }

        WatchListType _currentWatchListType = WatchListType.Futures;
        private WatchListType CurrentWatchListType
        {
            get => _currentWatchListType;
            set
            {
                // The value is stored before the refresh because RefreshEmptyBtnVisible filters by
                // the current type.
                _currentWatchListType = value;

                RefreshEmptyBtnVisible(CurrentBlock);
            }
        }

        Core.Block _currentBlock = Blocks.my_favourite;
        private Core.Block CurrentBlock
        {
            get => _currentBlock;
            set
            {
                _currentBlock = value;

                // The recent block skips the empty-overlay refresh, so the overlay keeps its
                // previous visibility.
                if (value.Equals(Blocks.my_recent))
                    return;
                RefreshEmptyBtnVisible(value);
            }
        }
        /// <summary>
        /// Order here sets the tag order, and the first entry's label width is used to estimate how
        /// many tags fit. DiyArbitrage is removed in InitWatchListButton when arbitrage quotes are
        /// disabled.
        /// </summary>
        public List<WatchListType> WatchListTypes
        {
            get;
            set;
        } = new List<WatchListType>()
        {
            WatchListType.Futures, WatchListType.Stock, WatchListType.DiyArbitrage
        };

        LayoutWindow _ownerWindow;
        /// <summary>
        /// The order matters. CreateDefaultLayout creates tbAddStock, cbRange, menuRange and
        /// gridMain, which the next calls use. InitWatchListButton raises a click on a tag, and
        /// that click needs the grids that InitWidgetByType builds.
        /// </summary>
        public DiyWatchListSecurityGridListWidget(LayoutWindow ownerWindow)
        {
            this._ownerWindow = ownerWindow;
            Child = CreateDefaultLayout();

            this.Loaded += new RoutedEventHandler(OnLoaded);

            InitWidgetByType();
            InitWatchListButton();

            // Unsubscribed in Dispose.
            AppService.GetService<ISelfStockFun>().SelfStockChanged += OnSelfStockChanged;
            SizeChanged += OnSizeChanged;


            // Opens the fold menu under the combo box and sets each item's check mark by comparing
            // its description with _lastSelectType. Marking the event handled stops the routed
            // click from reaching handlers on enclosing elements.
            cbRange.DropDownButton.Click += (o, e) =>
            {
                menuRange.PlacementTarget = cbRange;
                menuRange.Placement = PlacementMode.Bottom;
                menuRange.IsOpen = true;
                foreach (var item in menuRange.Items)
                {
                    // Every item in menuRange is a MenuItem added in InitWatchListButton, and each
                    // Tag holds a WatchListType.
                    MenuItem menuItem = item as MenuItem;

                    if (WatchListDisplayService.GetDynamicDescription((WatchListType)menuItem.Tag) == _lastSelectType)
                    {
                        menuItem.IsChecked = true;
                    }
                    else
                    {
                        menuItem.IsChecked = false;
                    }
                }

                e.Handled = true;
            };
        }

        /// <summary>
        /// Builds a two-row grid: a 25-unit row for the tags and a star row for the list. The fold
        /// tag, its combo box and its menu are built once here and reused across every tag rebuild.
        /// </summary>
        private UIElement CreateDefaultLayout()
        {
            gridMain = new Grid();

            //新的range
            weldalioTagRange = new WeldalioTag()
            {
                Margin = new Thickness(5, 3, 5, 3),
                Padding = new Thickness(7, 0, 7, 0),
                Name = "WatchRadio",
                MaxWidth = 120
            };

            cbRange = new WeldalioCustomComboBox();
            cbRange.TitleBlock.MaxWidth = 70;

            weldalioTagRange.Content = cbRange;

            menuRange = new ContextMenu();

            dpEmptyBtn = new DockPanel()
            {
                LastChildFill = false,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };

            // Clicking these icons opens the add-securities window and the import dialog.
            var imgAddBlackStock = new Label { Content = new WeldalioIcon("GeometryGroup.AddToFavorite") { SizePattern = IconSizePattern.BIG } };
            var imgImportBlackStock = new Label { Content = new WeldalioIcon("GeometryGroup.ImportToFavorite") { SizePattern = IconSizePattern.BIG } };

            imgAddBlackStock.MouseLeftButtonDown += OnStockAdd;
            imgImportBlackStock.MouseLeftButtonDown += OnStockImport;

            tbAddStock = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Center };
            var tbImportStock = new TextBlock() { Text = "导入自选", HorizontalAlignment = HorizontalAlignment.Center };

            dpImport = new DockPanel { LastChildFill = false, Margin = new Thickness(0, 0, 20, 0) };
            dpImport.AddChild(imgImportBlackStock, Dock.Top);
            dpImport.AddChild(tbImportStock, Dock.Top);

            var dpAdd = new DockPanel { LastChildFill = false, Margin = new Thickness(20, 0, 0, 0) };
            dpAdd.AddChild(imgAddBlackStock, Dock.Top);
            dpAdd.AddChild(tbAddStock, Dock.Top);

            dpEmptyBtn.AddChild(dpImport, Dock.Left);
            dpEmptyBtn.AddChild(dpAdd, Dock.Left);

            Grid grid = new Grid();
            grid.AddRows(new[] { new GridLength(25), new GridLength(1, GridUnitType.Star) });
            grid.AddChild(dpWatchList, 0, 0);
            grid.AddChild(gridMain, 0, 1);
            // Shares gridMain's cell and is added after it, so the empty-list buttons are drawn
            // over the list.
            grid.AddChild(dpEmptyBtn, 0, 1);
            return grid;
        }
        /// <summary>
        /// Builds two grids from almost the same models: the futures grid uses the default board
        /// type and supports the security filter, while the stock grid uses STANDARD_STOCK. Both
        /// report selection to OnSecurityChanged and allow row dragging.
        /// </summary>
        private void InitWidgetByType()
        {
            var futureModel = new SecurityGridModel()
            {
                ReqBlock = Blocks.my_favourite,
                IsSupportOrderMenuItem = true,
                BoardType = board_type.default_type,
                SortField = QuoteFields.zero,
                SortOrder = SortOrder.None,
                DefaultFrozenColumnCount = 3,
                IsSupportGoToQuotationPage = false,
                IsFromDiyPageWidget = true,
                IsSupportSecurityFilter = true,
                IsSupportColumnSet = true,
                CurrentWatchListType = WatchListType.Futures,
                IsSupportAddSecurityIcon = true
            };
            _futuresSecurityGrid = SecurityGridHelper.CreateSecurityGridByType(futureModel);
            _futuresSecurityGrid.CastGroup = WidgetGroups.InLayout;
            ((ISecurityGridSelectionInterface)_futuresSecurityGrid).SecuritySelectionChanged += OnSecurityChanged;
            ((ISecurityGridViewInterface)_futuresSecurityGrid).RowDraggable = true;

            var stockModel = new SecurityGridModel()
            {
                ReqBlock = Blocks.my_favourite,
                IsSupportOrderMenuItem = true,
                BoardType = board_type.STANDARD_STOCK,
                SortField = QuoteFields.zero,
                SortOrder = SortOrder.None,
                DefaultFrozenColumnCount = 3,
                IsSupportGoToQuotationPage = false,
                IsFromDiyPageWidget = true,
                IsSupportColumnSet = true,
                CurrentWatchListType = WatchListType.Stock,
                IsSupportAddSecurityIcon = true
            };
            _stockSecurityGrid = SecurityGridHelper.CreateSecurityGridByType(stockModel);
            _stockSecurityGrid.CastGroup = WidgetGroups.InLayout;
            ((ISecurityGridSelectionInterface)_stockSecurityGrid).SecuritySelectionChanged += OnSecurityChanged;
            ((ISecurityGridViewInterface)_stockSecurityGrid).RowDraggable = true;

            tbAddStock.Text = "添加自选股";

            // This one switching list serves every type in the vertical form. Its code changes
            // come back through OnSecurityListChanged.
            widgetSecurityList = ModuleHost.CreateWidget(WidgetKeys.FutureSecurityList, _ownerWindow);
            widgetSecurityList.CastGroup = WidgetGroups.InLayout;
            ((IChangeCodeNotify)widgetSecurityList).SendProcessMessage += OnSecurityListChanged;
            ((IDiyWidget)widgetSecurityList).IsDiyWidget = true;

            // Registers, in a shared dictionary, the pairing from the list's hash-code string to
            // the futures grid's hash-code string. The indexer overwrites any earlier entry for
            // the same key.
            FuturesWatchListFilterManager.GetInstance().FuturesListHashCodeToSecurityGridHashCodeDic[widgetSecurityList.GetHashCode().ToString()] = _futuresSecurityGrid.GetHashCode().ToString();

            if (DiyArbitrageHelper.IsArbitrageQuoteEnable())
            {
                // 先创建
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    widgetGridDiyArbitrageList = new DiyArbitrageGridControl(false);
                    widgetGridDiyArbitrageList.SelectionChanged += WidgetGridDiyArbitrageList_SelectionChanged;
                });


            }

        }

        /// <summary>
        /// Rebuilds the tag row from scratch on each call, from the constructor and on every size
        /// change, and then re-raises a click to restore the previous selection.
        /// </summary>
        private void InitWatchListButton()
        {
            if (!DiyArbitrageHelper.IsArbitrageQuoteEnable())
            {
                WatchListTypes.Remove(WatchListType.DiyArbitrage);
            }

            dpWatchList.Children.RemoveRange(0, dpWatchList.Children.Count);
            listNeedFold.Clear();
            // Example: width 300 and a measured tag width of 60 give 5, so all 3 types fit. Width
            // 150 gives 2, which is less than 3, so maxNum becomes 1: one tag is shown and two are
            // folded. Before layout, ActualWidth is 0, so the result is 0, maxNum becomes -1, and
            // every type is folded.
            int maxNum = GetSelfMaxShowCount(WatchListTypes.First());
            //计算是否需要折叠
            if (maxNum < WatchListTypes.Count)
            {
                // Keeps one slot free for the fold tag.
                maxNum--;//保留一空位为"更多"
            }
            for (int i = 0; i < WatchListTypes.Count; i++)
            {
                WatchListType item = WatchListTypes[i];
                // When maxNum is 0 or less, every type goes to the fold menu, and dpWatchList ends
                // up holding only weldalioTagRange.
                if (i >= maxNum)//放在折叠菜单里
                {
                    listNeedFold.Add(item);
                    continue;
                }
                WeldalioTag tag = new WeldalioTag()
                {
                    Margin = new Thickness(5, 3, 5, 3),
                    Padding = new Thickness(7, 0, 7, 0),
                    Name = "WatchRadio",
                    Tag = item
                };
                tag.Content = WatchListDisplayService.GetDynamicDescription(item);

                tag.Click += OnCustomSelectionChanged;

                dpWatchList.AddChild(tag);
            }


            MenuItem currentMenuItem = null;
            if (listNeedFold != null && listNeedFold.Any())
            {
                menuRange.Items.Clear();
                foreach (WatchListType range in listNeedFold)
                {
                    var item = new MenuItem()
                    {
                        Header = new Label
                        {
                            Content = WatchListDisplayService.GetDynamicDescription(range),
                            MaxWidth = 120
                        }
                    };
                    item.Tag = range;

                    // Remembers the folded item that matches the last choice so its click can be
                    // replayed below.
                    if (WatchListDisplayService.GetDynamicDescription(range) == _lastSelectType)
                    {
                        currentMenuItem = item;
                    }

                    item.Click += OnFoldMenuItemClick;
                    menuRange.Items.Add(item);
                }

                // The fold tag shows the first folded type and starts unchecked until one of its
                // menu items is chosen.
                WatchListType firstRange = listNeedFold.First();
                //设置为展开菜单项中的第一项
                weldalioTagRange.Tag = firstRange;
                weldalioTagRange.IsChecked = false;
                cbRange.TitleBlock.Text = WatchListDisplayService.GetDynamicDescription(firstRange);
                dpWatchList.AddChild(weldalioTagRange);
                // The fold tag lives across rebuilds, so the handler is removed before it is added
                // to avoid stacking duplicates on every resize.
                weldalioTagRange.Click -= OnCustomSelectionChanged;
                weldalioTagRange.Click += OnCustomSelectionChanged;
            }

            if (currentMenuItem != null)
            {
                // Replaying the menu item's Click runs OnFoldMenuItemClick, which checks the fold
                // tag, updates its title and switches the list.
                RoutedEventArgs args = new RoutedEventArgs()
                {
                    RoutedEvent = MenuItem.ClickEvent
                };
                currentMenuItem.RaiseEvent(args);
            }
            else
            {
                // When no type matches, Find returns the enum's default value. An index that is
                // missing or outside the shown tags falls back to child 0, which is the fold tag
                // when everything is folded.
                var selectRange = WatchListTypes.Find((r) => { return WatchListDisplayService.GetDynamicDescription(r) == _lastSelectType; });
                int selectIndex = 0;
                selectIndex = WatchListTypes.IndexOf(selectRange);
                if (selectIndex < 0 || selectIndex >= dpWatchList.Children.Count)
                    selectIndex = 0;
                var tagTemp = dpWatchList.Children[selectIndex] as WeldalioTag;
                // Raising ClickEvent directly runs the Click handlers without toggling, so the
                // check state is set by hand first.
                tagTemp.IsChecked = true;
                RoutedEventArgs args = new RoutedEventArgs()
                {
                    RoutedEvent = ToggleButton.ClickEvent
                };
                tagTemp.RaiseEvent(args);
            }
        }

        private void OnFoldMenuItemClick(object sender, RoutedEventArgs e)
        {
            // The sender is the MenuItem, whose Tag holds the type. OnCustomSelectionChanged reads
            // the same Tag from this sender.
            WatchListType range = (WatchListType)(sender as FrameworkElement).Tag;
            cbRange.TitleBlock.Text = WatchListDisplayService.GetDynamicDescription(range);
            weldalioTagRange.IsChecked = true;
            weldalioTagRange.Tag = range;
            OnCustomSelectionChanged(sender, e);
        }
        /// <summary>
        /// Measures a temporary tag with unbounded space and divides the widget width by its
        /// desired width. For example, 250 / 62 ≈ 4.03 gives 4. A width no larger than one tag
        /// returns 0.
        /// </summary>
        private int GetSelfMaxShowCount(WatchListType range)
        {
            var actualWidth = this.ActualWidth;

            var tagTemp = new WeldalioTag()
            {
                Margin = new Thickness(5, 3, 5, 3),
                Padding = new Thickness(7, 0, 7, 0),
                Content = WatchListDisplayService.GetDynamicDescription(range)
            };

            tagTemp.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            var size = tagTemp.DesiredSize;
            if (actualWidth <= size.Width)
                return 0;
            var count = actualWidth / size.Width;
            return (int)count;
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // At exactly TransformWidth the form becomes vertical. The setter only calls
            // ChangeForm when the value changes.
            if (this.ActualWidth <= TransformWidth && IsHorizontalForm)//水平方式
            {
                IsHorizontalForm = false;
            }
            else if (this.ActualWidth > TransformWidth && !IsHorizontalForm)//垂直方式
            {
                IsHorizontalForm = true;
            }

            // Runs on every size change, so each resize rebuilds the tags and replays the current
            // selection, which queries the self-stock service again.
            InitWatchListButton();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_isFirstLoad)
                return;
            _isFirstLoad = true;
            //用于播放时。wizard是默认水平形式，默认可能不是水平的widget
            IsHorizontalForm = this.ActualWidth > TransformWidth;
        }

        /// <summary>
        /// Records the selection before any await so rebuilds restore it. For futures and stock, it
        /// splits the self-stock list by IsFuturesSelf, feeds the switching list and refreshes the
        /// matching grid. Setting CurrentWatchListType first lets the empty-overlay check use the
        /// new type.
        /// </summary>
        private async void OnCustomSelectionChanged(object sender, RoutedEventArgs e)
        {
            WatchListType range = (WatchListType)(sender as FrameworkElement).Tag;

            var listTypeStr = WatchListDisplayService.GetDynamicDescription(range);
            _lastSelectType = listTypeStr;

            if (range == WatchListType.Futures)
            {
                CurrentWatchListType = WatchListType.Futures;

                var list = (await Jalsavan.Sdk.AppService.GetService<ISelfStockFun>().Query()).Where((f) => f.Market.IsFuturesSelf()).ToList();

                ((ISecurityListSettable)widgetSecurityList).CurrentWatchListType = WatchListType.Futures;
                ((IBlockSettable)widgetSecurityList).block = Blocks.my_favourite;
                ((ILocalSecuritiesSettable)widgetSecurityList).local_securities = list;

                ((ISecurityGrid)_futuresSecurityGrid).RequestBlockSecurities(Blocks.my_favourite);
                ShowTheWidgetInGridMain(_futuresSecurityGrid);

            }
            else if (range == WatchListType.Stock)
            {
                CurrentWatchListType = WatchListType.Stock;
                var list = (await Jalsavan.Sdk.AppService.GetService<ISelfStockFun>().Query()).Where((f) => !f.Market.IsFuturesSelf()).ToList();

                ((ISecurityListSettable)widgetSecurityList).CurrentWatchListType = WatchListType.Stock;
                ((IBlockSettable)widgetSecurityList).block = Blocks.my_favourite;
                ((ILocalSecuritiesSettable)widgetSecurityList).local_securities = list;

                ((ISecurityGrid)_stockSecurityGrid).RequestBlockSecurities(Blocks.my_favourite);
                ShowTheWidgetInGridMain(_stockSecurityGrid);
            }
            else if (range == WatchListType.DiyArbitrage)
            {
                CurrentWatchListType = WatchListType.DiyArbitrage;
                // The arbitrage grid is shown before its data arrives. The switching list then
                // moves to the local_securities block, filled with the arbitrage securities
                // instead of the favourites.
                ShowTheWidgetInGridMain(widgetGridDiyArbitrageList);

                // 构造数据
                var listLocal = await DiyArbitrageContractManager.GetDiyArbitrageSecurityList();

                // 查看行情的切换品种列表
                ((IBlockSettable)widgetSecurityList).block = Blocks.local_securities;
                ((ILocalSecuritiesSettable)widgetSecurityList).local_securities = listLocal;
            }
        }

        private void WidgetGridDiyArbitrageList_SelectionChanged(object sender, Security sec)
        {
            OnSecurityChangedInternal(sender, sec);
        }

        /// <summary>
        /// Passes a null sender, so the internal handler uses the given security directly.
        /// </summary>
        private void OnSecurityListChanged(Security security, KeyboardElfResultCastArgs _args)
        {
            OnSecurityChangedInternal(null, security);
        }
        /// <summary>
        /// Holds the last security pushed to the container, so repeated notifications for the same
        /// security are not broadcast again.
        /// </summary>
        private Security _lastSecurity = null;

        /// <summary>
        /// Walks up three parents: this element's parent, a TabControl, then a DiyWidgetContainer.
        /// If any link is missing, it returns silently. A grid sender supplies its first selected
        /// security and the argument is ignored; any other sender uses the argument.
        /// </summary>
        private void OnSecurityChangedInternal(object sender, Security security)
        {
            var faceWidget = this.Parent as FrameworkElement;
            if (faceWidget == null)
                return;
            var parentTab = faceWidget.Parent as TabControl;
            if (parentTab == null)
                return;
            var _container = (parentTab as FrameworkElement).Parent as DiyWidgetContainer;
            if (_container == null)
                return;
            var selectionSender = sender as ISecurityGridSelectionInterface;
            //兼容内部未实现ISecurityGridSelectionInterface的切换品种列表
            if (selectionSender != null)
            {

                if (selectionSender.SelectedSecurities != null && selectionSender.SelectedSecurities.Count > 0)
                {
                    var sec = selectionSender.SelectedSecurities[0];
                    if (sec != _lastSecurity)
                    {
                        _lastSecurity = sec;
                        _container.SelectedSecurity = sec;
                        var chartLinkagePara = _container.GetLinkageRangeParam();
                        ChartLinkageManager.GetInstance().NotifySecurityLinkage(chartLinkagePara, sec);
                    }
                }
            }
            else
            {
                if (security != _lastSecurity)
                {
                    _lastSecurity = security;
                    _container.SelectedSecurity = security;
                    var chartLinkagePara = _container.GetLinkageRangeParam();
                    ChartLinkageManager.GetInstance().NotifySecurityLinkage(chartLinkagePara, security);
                }
            }
        }



        /// <summary>
        /// Grid selection events carry no security, so null is passed and the internal handler
        /// reads the grid's SelectedSecurities.
        /// </summary>
        private void OnSecurityChanged(object sender, EventArgs es)
        {
            OnSecurityChangedInternal(sender, null);

        }

        /// <summary>
        /// Also called with null arguments from the DIY menu item, so neither parameter may be used
        /// here.
        /// </summary>
        private void OnStockAdd(object sender, MouseButtonEventArgs e)
        {
            Helpers.ShowBlockStockAddSecuritesWindow("Common.AddStock", Weldalio.UI.Controls.WeldalioWindow.GetParentWindow(this), this, Blocks.my_favourite);
        }

        private void OnStockImport(object sender, MouseButtonEventArgs e)
        {
            var BlockStockPopupSecond = new WeldalioWindow(false, false)
            {
                Title = "导入自选",
                Padding = new Thickness(2),
                Height = 280,
                Width = 420
            };

            // This widget gets this object as its BlockManager below, so imported securities come
            // back through AddSecurityToBlock.
            var widget = ModuleHost.CreateWidget(WidgetKeys.ShowImporWindows);
            widget.Tag = "favorite_create";
            BlockStockPopupSecond.Content = widget;
   
            BlockStockPopupSecond.BorderThickness = new Thickness(1);
            BlockStockPopupSecond.Owner = WeldalioWindow.GetParentWindow(this);
            BlockStockPopupSecond.EnableEscapeQuit();
            BlockStockPopupSecond.EnableDragging();
            BlockStockPopupSecond.Loaded += (sender1, e1) =>
            {
                BlockStockPopupSecond.CaptionBar.Visibility = Visibility.Visible;
                BlockStockPopupSecond.MaximizeButton.Visibility = Visibility.Collapsed;
                BlockStockPopupSecond.MinimizeButton.Visibility = Visibility.Collapsed;
                BlockStockPopupSecond.ResizeMode = ResizeMode.NoResize;
                BlockStockPopupSecond.SetTitleContent("导入自选");
            };

            (widget as IBlockStockSetable).BlockManager = this;
            (widget as IwhereFromImport).IsFromToBlocklist = false;
            (widget as IwhereFromImport).IsFromToFavorite = true;
            BlockStockPopupSecond.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // ShowDialog blocks until the import window closes.
            BlockStockPopupSecond.ShowDialog();
        }

        private void OnSelfStockChanged(object sender, Weldalio.Sdk.SelfStockChangedEventArgs args)
        {
            // Only changes to the favourite block affect the empty overlay.
            if (!CurrentBlock.Equals(Blocks.my_favourite))
                return;
            RefreshEmptyBtnVisible(CurrentBlock);
        }

        /// <summary>
        /// Re-shows the control for the current type after an orientation change;
        /// ShowTheWidgetInGridMain swaps in the switching list when the form is vertical.
        /// </summary>
        private void ChangeForm()
        {
            if (CurrentWatchListType == WatchListType.Futures)
            {
                ShowTheWidgetInGridMain(_futuresSecurityGrid);
            }
            else if (CurrentWatchListType == WatchListType.Stock)
            {
                ShowTheWidgetInGridMain(_stockSecurityGrid);
            }
            else if (CurrentWatchListType == WatchListType.DiyArbitrage)
            {
                ShowTheWidgetInGridMain(widgetGridDiyArbitrageList);
            }
        }

        /// <summary>
        /// gridMain holds one child at a time. In the vertical form the argument is replaced by
        /// widgetSecurityList, so switching from futures to stock there finds the same child and
        /// returns without swapping.
        /// </summary>
        private void ShowTheWidgetInGridMain(UIElement securityGridWidget)
        {
            if (!IsHorizontalForm)
            {
                securityGridWidget = widgetSecurityList;
            }

            UIElement gridChild = null;
            if (gridMain.Children.Count > 0)
            {
                gridChild = gridMain.Children[0];
            }

            securityGridWidget.Visibility = Visibility.Visible;
            if (gridChild != null)
            {
                //优化同一个page，但两个wizard切换时。tab不同。公用SecurityGrid的场景导致的垂直tab不切换问题
                if (securityGridWidget == gridChild)
                    return;

                gridMain.Children.Remove(gridChild);
            }
            gridMain.Children.Add(securityGridWidget);
        }

        /// <summary>
        /// For the favourite block, it counts the self-stock entries of the current type; for any
        /// other block, it reads the block manager. The overlay shows only when the result is empty
        /// and the current type is not DiyArbitrage.
        /// </summary>
        private async void RefreshEmptyBtnVisible(Core.Block block)
        {
            List<Security> result;
            if (block.Equals(Blocks.my_favourite))
            {
                result = await GetCurrentSelfStockCount();
            }
            else
            {
                result = BlockStockManager.current.GetBlockSecurities(block.id);
            }

            if (result.Count <= 0 && CurrentWatchListType != WatchListType.DiyArbitrage)
            {
                dpEmptyBtn.Visibility = Visibility.Visible;
            }
            else
            {
                dpEmptyBtn.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Returns the filtered list, not a number. For DiyArbitrage, the whole self-stock list is
        /// returned unfiltered.
        /// </summary>
        private async Task<List<Security>> GetCurrentSelfStockCount()
        {
            var allSecurities = await Jalsavan.Sdk.AppService.GetService<ISelfStockFun>().Query();
            if (CurrentWatchListType == WatchListType.Futures)
            {
                return allSecurities.Where((f) => f.Market.IsFuturesSelf()).ToList();
            }
            else if (CurrentWatchListType == WatchListType.Stock)
            {
                return allSecurities.Where((f) => !f.Market.IsFuturesSelf()).ToList();
            }

            return allSecurities;
        }

        public override bool isLogicSealMember
        {
            get;
            set;
        }

        /// <summary>
        /// Empty; this widget does no market or feed work of its own on these calls.
        /// </summary>
        public override void MarketChanged(string market)
        {

        }

        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }

        /// <summary>
        /// Unsubscribes from the self-stock service and disposes each child that implements
        /// IDisposable; the ?. calls allow a null arbitrage grid.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            AppService.GetService<ISelfStockFun>().SelfStockChanged -= OnSelfStockChanged;
            (widgetSecurityList as IDisposable)?.Dispose();
            (_stockSecurityGrid as IDisposable)?.Dispose();
            (widgetGridDiyArbitrageList as IDisposable)?.Dispose();
            (_futuresSecurityGrid as IDisposable)?.Dispose();
        }


        List<DiyMenuItem> _menuItems = new List<DiyMenuItem>();
        /// <summary>
        /// The list is rebuilt on every read, and the setter always throws.
        /// </summary>
        public List<DiyMenuItem> MenuItems
        {
            get
            {
                InitMenuItems();
                return _menuItems;
            }
            set
            {
                throw (new NotImplementedException("不允许set MenuItems"));
            }
        }

        private void InitMenuItems()
        {
            _menuItems.Clear();
            // The only entry added calls OnStockAdd with null sender and null arguments.
            DiyMenuItem menuitemadd = new DiyMenuItem("", false, () =>
            {
                OnStockAdd(null, null);
            });
            menuitemadd.Header = "添加自选股";
            _menuItems.Add(menuitemadd);
        }

        #region IkeyboardHandle

        public void OnkeyboardHandle(object obj, KeyboardElfResultCastArgs e)
        {
            // Keyboard results are forwarded to the switching list only, whatever form is showing.
            if (widgetSecurityList is IkeyboardHandle)
                (widgetSecurityList as IkeyboardHandle)?.OnkeyboardHandle(obj, e);
        }
        #endregion

        /// <summary>
        /// Saves the futures grid's filter tag indexes as comma-joined text; for example, {1, 3}
        /// becomes "1,3" and an empty set becomes an empty string.
        /// </summary>
        public string GetConfig()
        {
            var filterLeftSet = (_futuresSecurityGrid as ISecurityGrid).CurrentFilterTagIndexSet;

            return string.Join(",", filterLeftSet);
        }

        /// <summary>
        /// Parses comma-separated integers, drops empty and non-numeric parts and removes
        /// duplicates. For example, "1,,x,3,1" gives {1, 3}. The same set instance goes to both the
        /// futures grid and the switching list. config must not be null.
        /// </summary>
        public void SetConfig(string config)
        {
            var dirTemps = config.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            var dirs = new HashSet<int>();
            foreach (var dirTemp in dirTemps)
            {
                int dir;
                if (int.TryParse(dirTemp, out dir))
                {
                    dirs.Add(dir);
                }
            }
            (_futuresSecurityGrid as ISecurityGrid).CurrentFilterTagIndexSet = dirs;
            (widgetSecurityList as IFuturesWatchListFilterConfig).CurrentFilterTagIndexSet = dirs;
        }

        #region 自选区/板块请求

        /// <summary>
        /// Only favourite membership is checked; every other block reports false.
        /// </summary>
        public bool IsInBlock(Block blockid, Security security)
        {
            if (blockid.Equals(Blocks.my_favourite))
            {
                return Jalsavan.Sdk.AppService.GetService<ISelfStockFun>().Contains(security);
            }

            return false;
        }

        public bool AddSecurityToBlock(Block blockid, List<Security> codes)
        {
            if (blockid.Equals(Blocks.my_favourite))
            {
                // When the personal-center setting reads "true", each security is added through
                // Add with true; otherwise the given securities are moved to the end.
                // Non-favourite blocks are ignored, and the result is true either way.
                if (personal_center.instance.GetValue("function_set/myfavourte/up") == "true")
                {
                    foreach (var item in codes)
                    {
                        AppService.GetService<ISelfStockFun>().Add(item, true);
                    }
                }
                else
                {
                    AppService.GetService<ISelfStockFun>().MoveSecuritiesToEnd(codes);
                }
            }
            return true;
        }

        /// <summary>
        /// Removes from the favourites only; returns true for every block.
        /// </summary>
        public bool DelBlock(Block blockid, List<Security> codes)
        {
            if (blockid.Equals(Blocks.my_favourite))
                AppService.GetService<ISelfStockFun>().RemoveRange(codes);

            return true;
        }

        #endregion

        /// <summary>
        /// Opens the same add-securities window as the empty-list add button.
        /// </summary>
        public void OpenBlockStockManage()
        {
            Helpers.ShowBlockStockAddSecuritesWindow("Common.AddStock", WeldalioWindow.GetParentWindow(this), this, Blocks.my_favourite);
        }
    }
}
