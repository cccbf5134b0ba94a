/*
 * Draws a heat treemap of commodity index securities. Each index becomes a rectangle laid out by a
 * squarified treemap from its traded volume or summed capital flow, and filled by its rise/fall
 * percentage; an optional constituent grid sits below. InitControl is the single load path: it
 * stops the timer and detaches handlers, then fills the shared dictionaries in order (member
 * rise/fall counts, then volume and percentage, then capital flow), redraws, reattaches handlers
 * and restarts the timer. The one-minute timer, the sort combo and the rise/fall mode setting all
 * rerun InitControl. Hovering a rectangle builds a tooltip from those dictionaries, clicking one
 * sends the index to the parent container and the grid, and GetConfig/SetConfig persist the layout
 * as a pipe-separated string.
 */
using GalvoLin.Interactions;
using Flight.Base;
using Weldalio.BusinessModule;
using Weldalio.CompositeControl;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.CommodityIndex;
using Weldalio.Sdk.FuturePro;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.Widgets.DiyHeatRectangleMap;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Jalsavan.Sdk;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 用于外汇指数行情、黄金与贵金属行情板块的热力矩阵图
    /// </summary>
    public class HeatRectangleMapWidget : Widget, INewThemeColorChangedInterface, ISecuritySettable, IDiyMenuItemSettable, IDiyConfig
    {
        private Grid _gridMain = new Grid();//主描画布局
        /// <summary>
        /// Lives in grid row 1 and is shown only while the constituent list is visible; the
        /// ShowSecurityList setter toggles it together with the row heights.
        /// </summary>
        private GridSplitter _splitterMain = new GridSplitter() { Height = 1, HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, ShowsPreview = true, Visibility = Visibility.Collapsed };//分割控件
        private Border _borderTopMain = new Border();//热力矩阵图最外层布局
        private StackPanel _stackTopMain = new StackPanel();//包含上沿面板和绘画面板的布局
        /// <summary>
        /// Created in the constructor, so the ShowSecurityList setter and the click handler can use
        /// it without a null check once construction has finished.
        /// </summary>
        private Widget _securityGridWidget;//成分股联动组件
        private TreeMapSquarified _algorithm = new TreeMapSquarified();//矩形模型
        /// <summary>
        /// Keys are thresholds written as fractions, so 0.01 means 1%. GetRectangleColor walks them
        /// in ascending order. Item1 is the fill for values at or below that key, and Item2 of the
        /// largest key is the fill for values above every key. The constructor builds the legend
        /// from the same entries.
        /// </summary>
        public Dictionary<double, Tuple<Color, Color>> DicRectangleColor = new Dictionary<double, Tuple<Color, Color>>();//涨跌幅对应矩形颜色字典
        /// <summary>
        /// Filled once by InitVarietyCapital and reused on every later refresh, because that method
        /// returns early as soon as the dictionary holds at least one entry.
        /// </summary>
        private Dictionary<string, double> _dicKindCapital = new Dictionary<string, double>();//指数对应品种资金流向字典
        /// <summary>
        /// Keyed by index code string. InitCapitalData writes it; the treemap uses it when
        /// _sortMethod is 0, and the tooltip shows it.
        /// </summary>
        private Dictionary<string, double> _dicSecurityCapital = new Dictionary<string, double>();//指数对应资金流向字典
        private Dictionary<string, double> _dicSecurityVolume = new Dictionary<string, double>();//股票对应成交量字典
        /// <summary>
        /// Item1 counts members at or above zero and Item2 counts members below zero. The
        /// dictionary is cleared at the start of every InitBlockSecurityMemberRiseFall run.
        /// </summary>
        private Dictionary<string, Tuple<int, int>> _dicSecurityMemberRiseFall = new Dictionary<string, Tuple<int, int>>();//指数对应上涨下跌数字典
        /// <summary>
        /// Values are fractions after InitVolumeData divides by 100, and may be NaN when the feed
        /// returned NaN.
        /// </summary>
        private Dictionary<string, double> _dicSecurityRiseFall = new Dictionary<string, double>();//指数对应涨跌数字典
        /// <summary>
        /// InitVolumeData replaces this whole with the volume/position reply. The hover handler
        /// reads it, so tooltips only appear for indexes present in the latest reply.
        /// </summary>
        private Dictionary<Security, Dictionary<Field, object>> _requestDictionary = new Dictionary<Security, Dictionary<Field, object>>();//矩形对应各种数据
        /// <summary>
        /// Matches the combo index: 0 draws by capital flow, 1 by volume. DrawHeatRectangle draws
        /// nothing for any other value.
        /// </summary>
        private int _sortMethod = 1;//排列方式，资金流向或成交量
        private Canvas _canvas = new Canvas() { Margin = new Thickness(8, 8, 8, 8) };//热力矩阵集合
        private DockPanel _dockTitlePanel = new DockPanel() { LastChildFill = false, Margin = new Thickness(0, 5, 0, 0) };//热力矩阵图上沿
        private TextBlock _fallCountBlock = new TextBlock() { FontSize = 12, Foreground = Theme.Brushes[BrushKeys.DataFall] };//涨跌数
        private TextBlock _riseCountBlock = new TextBlock() { FontSize = 12, Foreground = Theme.Brushes[BrushKeys.DataRise], Margin = new Thickness(0, 0, 8, 0) };//涨跌数
        private ComboBox _comboxSort = new ComboBox
        {
            Width = 120,
            Height = 18,
            HorizontalContentAlignment = HorizontalAlignment.Right,
            VerticalContentAlignment = VerticalAlignment.Center,
            ItemsSource = new List<ComboBoxItem>
                {
                    new ComboBoxItem
                    {
                        Content = "按资金流向排序"
                    },
                    new ComboBoxItem
                    {
                        Content = "按成交量排序"
                    }
                },
        };//排列方式下拉框
        private DockPanel _stackRiseFall = new DockPanel() { LastChildFill = false, Margin = new Thickness(0, 3, 10, 0) };//涨跌数
        private DiyToolTip _diyToolTipVisual =new  DiyToolTip();//tip展示区域
        /// <summary>
        /// 60000 ms means one refresh per minute. InitControl stops the timer while it loads and
        /// starts it again when it finishes.
        /// </summary>
        private System.Timers.Timer _timerRefresh { get; } = new System.Timers.Timer() { Interval = 60000 };//定时更新数据
        private bool _needHide = false;//矩形所有数据为空时，不展示浮窗数据以及矩形区域
        private Canvas _colorCanvas = new Canvas() { Width = 250, Margin = new Thickness(0, 8, 0, 0) };//矩形颜色指示图
        public override bool isLogicSealMember { get; set; }
        private Security _security; // 当前选中交易品种
        private List<DiyMenuItem>? _menuItems = new List<DiyMenuItem>();
        private bool _showSecurityList = false;
        /// <summary>
        /// Row 0 holds the treemap, row 1 the splitter and row 2 the constituent grid. A hidden row
        /// is kept at zero height instead of being removed, so the Grid.SetRow indices stay fixed.
        /// </summary>
        private RowDefinition _rectangleRowDefinition = new RowDefinition() { Height = new GridLength(250, GridUnitType.Star) };
        private RowDefinition _splitterRowDefinition = new RowDefinition() { Height = new GridLength(0) };
        private RowDefinition _securityListRowDefinition = new RowDefinition() { Height = new GridLength(0) };
        /// <summary>
        /// The share of the grid height that the treemap row takes when the list is shown. It
        /// starts at 1, which the ShowSecurityList setter treats as out of range and replaces with
        /// 0.7.
        /// </summary>
        private double _rectangleHeightRatio = 1;
        /// <summary>
        /// Makes the deferred Loaded handler apply the saved config only on the first Loaded event,
        /// since Loaded can fire again when the control re-enters the visual tree.
        /// </summary>
        private bool _isFirstLoaded = true;
        private bool _isDisposed = false;
        /// <summary>
        /// Equals the canvas margin of 8 on each side, and is subtracted from both the width and
        /// the height so the rectangles stay inside the border.
        /// </summary>
        private const int CONTENTTOBORDER = 16;
        // The framework casts securities through ISecuritySettable.Security.
        Security ISecuritySettable.Security { get => security; set => security = value; }

        public Security security
        {
            get
            {
                return _security;
            }

            set
            {
                // Assigning the instance already held returns at once. A new value is only stored;
                // the setter itself triggers no reload.
                if (_security == value) { return; }

                _security = value;  // 外部设置的值，组件刚创建时，该属性为null
            }
        }

        public List<DiyMenuItem> MenuItems
        {
            get
            {
                // The list is rebuilt on every read, so the menu entry always carries the current
                // ShowSecurityList value.
                InitMenuItems();
                return _menuItems;
            }

            set
            {
                // The menu list can only be read; assigning it always throws.
                throw new NotImplementedException("不允许set MenuItems");
            }
        }

        public bool ShowSecurityList
        {
            get
            {
                return _showSecurityList;
            }

            set
            {
                _showSecurityList = value;
                if (value)
                {
                    // Ratios of 0 or less, or 1 or more, would leave no room for one of the two
                    // rows, so they fall back to 0.7.
                    if (_rectangleHeightRatio >= 1 || _rectangleHeightRatio <= 0)
                    {
                        _rectangleHeightRatio = 0.7;
                    }
                    // Example: with a grid height of 500, the treemap row gets 350 pixels and the
                    // star-sized list row takes what remains after the 5-pixel splitter.
                    _rectangleRowDefinition.Height = new GridLength(_gridMain.ActualHeight * _rectangleHeightRatio, GridUnitType.Pixel);
                    _splitterRowDefinition.Height = new GridLength(5, GridUnitType.Pixel);
                    _securityListRowDefinition.Height = new GridLength(50, GridUnitType.Star);
                    _splitterMain.Visibility = Visibility.Visible;
                    _securityGridWidget.Visibility = Visibility.Visible;
                }
                else
                {
                    // When hiding the list, the treemap row takes the full current grid height;
                    // HeatRectangleMapWidget_SizeChanged keeps it in step afterwards.
                    _rectangleRowDefinition.Height = new GridLength(_gridMain.ActualHeight, GridUnitType.Pixel);
                    _splitterRowDefinition.Height = new GridLength(0);
                    _securityListRowDefinition.Height = new GridLength(0);
                    _splitterMain.Visibility = Visibility.Collapsed;
                    _securityGridWidget.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Builds the visual tree, the color legend and the constituent grid, and starts the first
        /// InitControl. Its task is not awaited, so construction finishes before any data arrives.
        /// </summary>
        public HeatRectangleMapWidget() : base()
        {
            base.Child = _gridMain;
            _gridMain.RowDefinitions.Add(_rectangleRowDefinition);
            _gridMain.RowDefinitions.Add(_splitterRowDefinition);
            _gridMain.RowDefinitions.Add(_securityListRowDefinition);
            _stackTopMain.Children.Add(_dockTitlePanel);
            _stackTopMain.Children.Add(_canvas);
            _borderTopMain.Child = _stackTopMain;
            // Set before AddEvent attaches SelectionChanged, so this initial index does not start
            // a second load.
            _comboxSort.SelectedIndex = _sortMethod;
            DicRectangleColor.Clear();
            DicRectangleColor.Add(-0.03, new Tuple<Color, Color>(Color.FromArgb(0xFF, 0x00, 0x4E, 0x1A), Color.FromArgb(0xFF, 0x00, 0x7A, 0x39)));
            DicRectangleColor.Add(-0.02, new Tuple<Color, Color>(Color.FromArgb(0xFF, 0x00, 0x7A, 0x39), Color.FromArgb(0xFF, 0x2F, 0xA8, 0x61)));
            DicRectangleColor.Add(-0.01, new Tuple<Color, Color>(Color.FromArgb(0xFF, 0x2F, 0xA8, 0x61), Color.FromArgb(0xFF, 0x6B, 0xC7, 0x8B)));
            DicRectangleColor.Add(0.00, new Tuple<Color, Color>(Color.FromArgb(0xFF, 0x6B, 0xC7, 0x8B), Color.FromArgb(0xFF, 0xFF, 0x6C, 0x6F)));
            DicRectangleColor.Add(0.01, new Tuple<Color, Color>(Color.FromArgb(0xFF, 0xFF, 0x6C, 0x6F), Color.FromArgb(0xFF, 0xE6, 0x3C, 0x47)));
            DicRectangleColor.Add(0.02, new Tuple<Color, Color>(Color.FromArgb(0xFF, 0xE6, 0x3C, 0x47), Color.FromArgb(0xFF, 0xAD, 0x01, 0x26)));
            DicRectangleColor.Add(0.03, new Tuple<Color, Color>(Color.FromArgb(0xFF, 0xAD, 0x01, 0x26), Color.FromArgb(0xFF, 0xFF, 0x00, 0x00)));
            int currentIndex = 0;
            // The legend has one swatch per key plus one extra for values above the top key. With
            // 7 keys on a 250-wide canvas, each swatch is 250 / 8 = 31.25 wide.
            double colorWidth = _colorCanvas.Width / (DicRectangleColor.Count + 1);
            foreach (var item in DicRectangleColor)
            {
                Border colorRectangle = new Border { Height = 10, Width = colorWidth, Background = new SolidColorBrush(item.Value.Item1) };
                TextBlock percentText = new TextBlock
                {
                    Text = item.Key.ToString("P1"),
                    Margin = new Thickness(0, 3, 0, 0),
                    FontSize = 10,
                    HorizontalAlignment = HorizontalAlignment.Center,
                };
                // The swatch for entry i starts at i * 31.25. The label placed just after the
                // increment starts at (i + 0.5) * 31.25, the middle of that swatch.
                Canvas.SetLeft(colorRectangle, currentIndex * colorWidth);
                currentIndex++;
                Canvas.SetLeft(percentText, (currentIndex - 0.5) * colorWidth);
                Canvas.SetTop(percentText, colorRectangle.Height);
                _colorCanvas.Children.Add(colorRectangle);
                _colorCanvas.Children.Add(percentText);
                // On the last key, an eighth swatch is added one slot further right, using that
                // key's Item2 fill.
                if (currentIndex >= DicRectangleColor.Count)
                {
                    Border lastColorRectangle = new Border { Height = 10, Width = colorWidth, Background = new SolidColorBrush(item.Value.Item2) };
                    TextBlock lastPercentText = new TextBlock
                    {
                        Text = item.Key.ToString("P1"),
                        Margin = new Thickness(0, 3, 0, 0),
                        FontSize = 10,
                        HorizontalAlignment = HorizontalAlignment.Center,
                    };
                    Canvas.SetLeft(lastColorRectangle, (currentIndex) * colorWidth);
                    Canvas.SetLeft(lastPercentText, (currentIndex - 0.5) * colorWidth);
                    Canvas.SetTop(lastPercentText, colorRectangle.Height);
                    _colorCanvas.Children.Add(lastColorRectangle);
                    _colorCanvas.Children.Add(lastPercentText);
                }
            }
            _dockTitlePanel.Children.Add(_colorCanvas);
            var fallCountBlock = new TextBlock() { Text = "下跌", Foreground = Theme.Brushes[BrushKeys.DataFall], FontSize = 12, Margin = new Thickness(0, 0, 2, 0) };
            var riseCountBlock = new TextBlock() { Text = "上涨", Foreground = Theme.Brushes[BrushKeys.DataRise], FontSize = 12, Margin = new Thickness(0, 0, 2, 0) };
            DockPanel.SetDock(_riseCountBlock, Dock.Right);
            DockPanel.SetDock(_fallCountBlock, Dock.Right);
            DockPanel.SetDock(riseCountBlock, Dock.Right);
            DockPanel.SetDock(fallCountBlock, Dock.Right);
            _stackRiseFall.Children.Add(_fallCountBlock);
            _stackRiseFall.Children.Add(fallCountBlock);
            _stackRiseFall.Children.Add(_riseCountBlock);
            _stackRiseFall.Children.Add(riseCountBlock);
            DockPanel _title = new DockPanel();
            DockPanel.SetDock(_comboxSort, Dock.Top);
            DockPanel.SetDock(_stackRiseFall, Dock.Top);
            _title.Children.Add(_comboxSort);
            _title.Children.Add(_stackRiseFall);
            DockPanel.SetDock(_title, Dock.Right);
            _dockTitlePanel.Children.Add(_title);
            // At construction the Width is usually NaN and the ActualWidth 0, so ChangeControlSize
            // exits early here. The size is applied again after the data loads.
            InitControl(double.IsNaN(this.Width) ? this.ActualWidth : this.Width, double.IsNaN(this.Height) ? this.ActualHeight : this.Height);
            Border _securityGridWidegt = new Border();
            _securityGridWidegt.Margin = new Thickness(0, 0, 0, 8);
            SecurityGridModel securityGridModel = new SecurityGridModel()
            {
                ReqBlock = new Core.Block(Blocks.local_securities.id, "成分股"),
                IsSupportOrderMenuItem = true,
                BoardType = board_type.MOTHER,
                SortField =  QuoteFields.rise_percentage,
                SortOrder = Core.SortOrder.DESC,
                GridDisplayName = "成分股",
                DefaultFrozenColumnCount = 1,
                IsSupportGoToQuotationPage = false,
                IsFromDiyPageWidget = true,
            };
            // Sort field and order are set in the model above. The grid starts collapsed and
            // appears only through ShowSecurityList.
            _securityGridWidget = SecurityGridHelper.CreateSecurityGridByType(securityGridModel);
            _securityGridWidget.CastGroup = WidgetGroups.NoGroup;
            _securityGridWidget.VerticalAlignment = VerticalAlignment.Stretch;
            _securityGridWidget.Visibility = Visibility.Collapsed;
            ((ISecurityGridSelectionInterface)_securityGridWidget).SecuritySelectionChanged += OnSecurityChanged;
            _securityGridWidegt.Child = _securityGridWidget;
            // These row indices match the three row definitions added above: treemap, splitter and
            // list.
            Grid.SetRow(_borderTopMain, 0);
            Grid.SetRow(_splitterMain, 1);
            Grid.SetRow(_securityGridWidegt, 2);
            _gridMain.Children.Add(_borderTopMain);
            _gridMain.Children.Add(_splitterMain);
            _gridMain.Children.Add(_securityGridWidegt);
        }

        private void InitMenuItems()
        {
            // Cleared first because the toggle action calls this method again, and entries would
            // otherwise pile up.
            _menuItems.Clear();
            DiyMenuItem item1 = new DiyMenuItem("合约列表",
                ShowSecurityList,
                () =>
                    {
                        // Flips the list visibility, then rebuilds the menu so the entry reflects
                        // the new state.
                        ShowSecurityList = !ShowSecurityList;
                        InitMenuItems();
                    });
            _menuItems.Add(item1);
        }

        private void ClearEvent()
        {
            // Called at the start of InitControl so that a reload does not end up with handlers
            // attached twice, and no handler fires while data is half loaded.
            this.SizeChanged -= HeatRectangleMapWidget_SizeChanged;
            _comboxSort.SelectionChanged -= ComboxSort_SelectionChanged;
            _timerRefresh.Elapsed -= TimerRefresh_Elapsed;
            AppService.ConfigAccessor.Unsubscribe<ChartShowConfig, int>(s => s.RiseAndFallMode, RiseTypeCommand_binding_Executed);
            _borderTopMain.SizeChanged -= BorderTopMain_SizeChanged;
        }

        private void AddEvent()
        {
            // Attached only after a load has finished, which is why the SetConfigValue comment
            // says the combo handler is absent before the first InitControl completes.
            this.SizeChanged += HeatRectangleMapWidget_SizeChanged;
            _comboxSort.SelectionChanged += ComboxSort_SelectionChanged;
            _timerRefresh.Elapsed += TimerRefresh_Elapsed;
            AppService.ConfigAccessor.Subscribe<ChartShowConfig, int>(s => s.RiseAndFallMode, RiseTypeCommand_binding_Executed);
            _borderTopMain.SizeChanged += BorderTopMain_SizeChanged;
        }

        private void BorderTopMain_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A size change of the treemap border can change the row height that ChangeControlSize
            // reads, so the canvas is resized and the rectangles are laid out again.
            ChangeControlSize(double.IsNaN(this.Width) ? this.ActualWidth : this.Width, double.IsNaN(this.Height) ? this.ActualHeight : this.Height);
            DrawHeatRectangle();
        }

        /// <summary>
        /// Each step writes dictionaries that later steps or DrawHeatRectangle read, so the order
        /// of the awaits below matters. This method runs on the UI thread, including timer
        /// refreshes, which come through Dispatcher.Invoke.
        /// </summary>
        private async Task InitControl(double width, double height)
        {
            // The timer stays stopped across the awaits, so a slow load does not overlap the next
            // timed refresh.
            _timerRefresh.Stop();
            ClearEvent();
            ChangeControlSize(width, height);
            //初始化矩形图总体信息
            var securityList = await CommodityIndexManager.GetInstance().GetCommodityIndexList();
            // Two specific codes in the commodity index market are dropped before any data
            // request, so they never get a rectangle.
            securityList.RemoveAll((Security f) =>
            {
                return ((Code)f.Code).ToString() == "850001" && f.Market.Equals(Markets.CommodityIndex) || ((Code)f.Code).ToString() == "850002" && f.Market.Equals(Markets.CommodityIndex);
            });
            await InitBlockSecurityMemberRiseFall();
            await InitVolumeData(securityList);
            await InitCapitalData(securityList);
            // Dispose may run during the awaits. This check stops a finished load from redrawing,
            // reattaching handlers or restarting a disposed timer.
            if (_isDisposed)
            {
                return;
            }
            // The size is re-read here because the layout may have settled while the data was
            // loading.
            ChangeControlSize(double.IsNaN(this.Width) ? this.ActualWidth : this.Width, double.IsNaN(this.Height) ? this.ActualHeight : this.Height);
            DrawHeatRectangle();
            AddEvent();
            UpdateRiseFallCount();
            _timerRefresh.Start();
        }

        private void ChangeControlSize(double width, double height)
        {
            // Skips NaN or non-positive sizes, which occur before the first layout pass.
            if (double.IsNaN(width) || double.IsNaN(height) || width <= 0 || height <= 0)
            {
                return;
            }
            // The width is truncated to an integer: a width of 500.7 gives a canvas width of 484.
            _canvas.Width = (int)(width - CONTENTTOBORDER);
            _dockTitlePanel.Width = width - CONTENTTOBORDER;
            // Below 380 wide the sort combo and the rise/fall counts are hidden rather than
            // squeezed, and keep their layout space.
            if (width < 380)
            {
                _stackRiseFall.Visibility = Visibility.Hidden;
                _comboxSort.Visibility = Visibility.Hidden;
            }
            else
            {
                _stackRiseFall.Visibility = Visibility.Visible;
                _comboxSort.Visibility = Visibility.Visible;
            }
            //根据热力矩阵能占用的高度，为canvas设置合适的高度，使热力矩阵不会覆盖图画区边线
            double actualHeight = _gridMain.RowDefinitions[0].ActualHeight;
            // Example: a row height of 400 with a 40-high title gives a canvas height of 400 - 40
            // - 16 = 344. A negative result leaves the previous height unchanged.
            double height_Rectangle = actualHeight - _dockTitlePanel.ActualHeight - CONTENTTOBORDER;
            if (height_Rectangle >= 0)
            {
                _canvas.Height = height_Rectangle;
            }
        }

        private void UpdateRiseFallCount()
        {
            // Counts indexes, not members. A value of exactly 0 or NaN is counted in neither
            // total, because both comparisons are false.
            int weldalioRiseCount = _dicSecurityRiseFall.Count(p => p.Value > 0);
            int weldalioFallCount = _dicSecurityRiseFall.Count(p => p.Value < 0);
            _fallCountBlock.Text = weldalioFallCount.ToString();
            _riseCountBlock.Text = weldalioRiseCount.ToString();
        }

        #region 绘制热力矩阵
        /// <summary>
        /// 绘制矩形图
        /// </summary>
        private void DrawHeatRectangle()
        {
            RectModel rect = new RectModel()
            {
                OffsetX = 0,
                OffsetY = 0,
                Width = _canvas.Width,
                Heighth = _canvas.Height,
            };
            TreeMapModel treeMap;
            // The volume dictionary is used when _sortMethod is 1 and the capital dictionary when
            // it is 0. Any other value returns before the canvas is cleared, so the previous
            // drawing stays.
            if (_sortMethod == 1)
            {
                treeMap = new TreeMapModel(_dicSecurityVolume, _canvas.Width, _canvas.Height, true);
            }
            else if (_sortMethod == 0)
            {
                treeMap = new TreeMapModel(_dicSecurityCapital, _canvas.Width, _canvas.Height, true);
            }
            else
            {
                return;
            }
            // Squarified fills in each item's Bounds inside rect, which DrawRectangle later reads
            // for size and position.
            _algorithm.Squarified(treeMap.TreeMapItems, rect);
            List<TreeMapItem> treeMapList = treeMap.TreeMapItems;
            List<Border> rectangleList = new List<Border>();
            foreach (TreeMapItem item in treeMapList)
            {
                item.DisplayTitle = CodeDBHelper.GetSecurityName(item.Id);
                if (_sortMethod == 1 && _dicSecurityVolume.ContainsKey(item.Id))
                {
                    item.SortValue = _dicSecurityVolume[item.Id];
                }
                else if (_sortMethod == 0 && _dicSecurityCapital.ContainsKey(item.Id))
                {
                    item.SortValue = _dicSecurityCapital[item.Id];
                }
                // An index with no percentage entry is drawn with value 0, which GetRectangleColor
                // maps to white, and shows 0.00%.
                if (_dicSecurityRiseFall.ContainsKey(item.Id))
                {
                    item.DisplayValue = _dicSecurityRiseFall[item.Id];
                }
                else
                {
                    item.DisplayValue = 0;
                }
                var temp = DrawRectangle(item);
                rectangleList.Add(temp);
            }
            // When every value is NaN, no rectangle or tooltip is shown. An empty list also gives
            // true here, leaving the canvas blank.
            _needHide = treeMapList.All(i => double.IsNaN(i.DisplayValue));
            // The old rectangles, and the handlers attached to them, are dropped on every redraw.
            // Each new Border gets its own handlers below.
            _canvas.Children.Clear();
            if (!_needHide)
            {
                foreach (Border rect1 in rectangleList)
                {
                    _canvas.Children.Add(rect1);
                    rect1.PreviewMouseMove += Rectangle_PreviewMouseMove;
                    rect1.MouseLeave += Rectangle_MouseLeave;
                    rect1.PreviewMouseLeftButtonDown += Rectangle_PreviewMouseLeftButtonDown;
                }
                // The tooltip is added last so it sits in the same canvas as the rectangles.
                // SetPlotPosition also raises its ZIndex above a hovered rectangle.
                _canvas.Children.Add(_diyToolTipVisual);
            }
        }

        private async void Rectangle_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Tag holds the index code that DrawRectangle stored. A rectangle without a code, or a
            // widget without a parent container, does nothing.
            Border ? border = sender as Border;
            if (border != null)
            {
                string? id= border.Tag as string;
                if (!string.IsNullOrEmpty(id))
                {
                    var parentContainer = DiyWidgetContainer.GetParentContainer(this);
                    if (parentContainer != null)
                    {
                        // The code is wrapped as a commodity index security. The container is
                        // updated before the await, so its selection changes even while the member
                        // list is still loading.
                        parentContainer.SelectedSecurity = new Security(Markets.CommodityIndex, id);
                        List<Security>? data = await IndustrySecurityClass.Getinstance().GetKindIndexSecurity(id);
                        ((ISecurityGrid)_securityGridWidget).OutSetLocalSecurities(data);
                        // The linkage is notified with the container's selection after the grid
                        // has received the member list.
                        ChartLinkageRangeParam chartLinkagePara = parentContainer.ChartLinkagePara;
                        LinkageManager.GetInstance().NotifySecurityLinkage(chartLinkagePara, parentContainer.SelectedSecurity);
                    }
                }
            }
        }

        /// <summary>
        /// 初始化涨跌个数家数
        /// </summary>
        private async Task InitBlockSecurityMemberRiseFall()
        {
            // Cleared on each run so counts from the previous refresh are not added onto.
            _dicSecurityMemberRiseFall.Clear();

            List<Security> allIndexSecurities = await IndustrySecurityClass.Getinstance().GetAllIndexSecurities(false);
            List<Security> allCommoditySecurities = await IndustrySecurityClass.Getinstance().GetCommoditySecurity();
            if (allCommoditySecurities.Count > 0)
            {
                allIndexSecurities.AddRange(allCommoditySecurities);
            }
            QuoteField riseFallPercentField = RiseFallModeHelper.GetRiseFallPercentField();
            // One sorted request covers every index and commodity security, asking for as many
            // rows as there are securities. The member lookups below only find members that appear
            // in this reply.
            DataResponseV2 dataResponse = await DataCenterWrap.RequestSortedSecuritiesV2(allIndexSecurities, 0, allIndexSecurities.Count, riseFallPercentField, Core.SortOrder.DESC);
            RealtimeReplyData realtimeReplyData = new RealtimeReplyData(dataResponse);
            if (realtimeReplyData != null && realtimeReplyData.data != null)
            {
                // Each commodity security's members are fetched one by one and tallied under the
                // commodity's code string.
                foreach (Security security in allCommoditySecurities)
                {
                    List<Security> allSecurities = await IndustrySecurityClass.Getinstance().GetKindIndexSecurity(((Code)security.Code).ToString());
                    foreach (Security childSecurity in allSecurities)
                    {
                        if (realtimeReplyData.data.TryGetValue(childSecurity, out Dictionary<Field, object> fieldsDictionary))
                        {
                            double result = Convert.ToDouble(fieldsDictionary[riseFallPercentField]);
                            // A NaN percentage is skipped, so it counts as neither a rise nor a
                            // fall.
                            if (double.IsNaN(result))
                            {
                                continue;
                            }
                            if (!_dicSecurityMemberRiseFall.ContainsKey(((Code)security.Code).ToString()))
                            {
                                _dicSecurityMemberRiseFall[((Code)security.Code).ToString()] = new Tuple<int, int>(0, 0);
                            }
                            // Zero counts as a rise. Example: members at 1.2, 0, -0.5 and NaN give
                            // (2, 1).
                            if (result >= 0)
                            {
                               _dicSecurityMemberRiseFall[((Code)security.Code).ToString()] = new Tuple<int, int>(_dicSecurityMemberRiseFall[((Code)security.Code).ToString()].Item1 + 1, _dicSecurityMemberRiseFall[((Code)security.Code).ToString()].Item2);
                            }
                            else
                            {
                                _dicSecurityMemberRiseFall[((Code)security.Code).ToString()] = new Tuple<int, int>(_dicSecurityMemberRiseFall[((Code)security.Code).ToString()].Item1, _dicSecurityMemberRiseFall[((Code)security.Code).ToString()].Item2 + 1);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 初始化指数资金流向数据
        /// </summary>
        private async Task InitCapitalData(List<Security> securityList)
        {
            //获取指数所纳入的品种信息
            Dictionary<string, List<string>> dicSecurityKind = await CommodityIndexManager.GetInstance().GetCommodityIndexVariety();
            //初始化品种资金流向字典
            Dictionary<string, double> dicKindCapital = await InitVarietyCapital();
            //计算指数资金流向
            foreach (var item in securityList)
            {
                // Example: an index with kinds A, B and C, where A = 100, B = -30 and C has no
                // capital entry, gets 100 - 30 = 70. An index with no kind list gets 0.
                string security = ((Code)item.Code).ToString();
                double capital = 0;
                if (dicSecurityKind.ContainsKey(security))
                {
                    foreach (string kind in dicSecurityKind[security])
                    {
                        if (!dicKindCapital.ContainsKey(kind))
                        {
                            continue;
                        }
                        capital = capital + dicKindCapital[kind];
                    }
                }
                // Entries are overwritten by key on every refresh; this method does not remove
                // keys.
                _dicSecurityCapital[security] = capital;
            }
        }

        /// <summary>
        /// 获取指数对应的成交量和涨跌幅数据
        /// </summary>
        private async Task InitVolumeData(List<Security> securityList)
        {
            List<QuoteField> queryFieldList = new List<QuoteField>
            {
                QuoteFields.TransactionVolume,
                QuoteFields.position,
                QuoteFields.pre_posistion,
            };
            //获取股票对应的成交量
            IEnumerable<DataResponseV2> dataSources = await DataCenterWrap.RequestRealtimeV2(200, securityList, queryFieldList);
            // This reply carries volume, position and previous position. Its data also feeds the
            // tooltip through _requestDictionary.
            RealtimeReplyData reply = new RealtimeReplyData(dataSources, queryFieldList);
            QuoteField percentField = RiseFallModeHelper.GetRiseFallPercentField();
            //获取指数对应的涨跌幅
            List<QuoteField> list = new List<QuoteField>
            {
                percentField
            };
            // The percentage field comes from the current rise/fall mode, which is why a change of
            // that setting triggers a reload.
            DataResponseV2 response = await DataCenterWrap.RequestRealtimeV2(202, securityList, list);
            RealtimeReplyData reply1 = new RealtimeReplyData(response);
            // When the volume reply has no data, neither dictionary is updated and the values from
            // the previous refresh stay.
            if (reply != null && reply.data != null)
            {
                _requestDictionary = reply.data;
                foreach (Security security in securityList)
                {
                    if (reply.data.TryGetValue(security, out Dictionary<Field, object> dict))
                    {
                        _dicSecurityVolume[((Code)security.Code).ToString()] = Convert.ToDouble(dict[QuoteFields.TransactionVolume]);
                    }
                    //若指数占比图中接口未返回对应指数的涨跌幅，则不将数据加入字典中
                    if (reply1 != null && reply1.data != null && reply1.data.TryGetValue(security, out Dictionary<Field, object> dict1) && dict1.ContainsKey(percentField))
                    {

                        double result = Convert.ToDouble(dict1[percentField]);
                        if (!double.IsNaN(result))
                        {
                            // Example: 1.5 becomes 0.015. That matches the fraction keys in
                            // DicRectangleColor and shows as 1.50% with the P2 format. NaN is
                            // stored unchanged.
                            result = result / 100;  //指数占比的涨跌幅是*100的，所以此处需除以100
                        }
                        _dicSecurityRiseFall[((Code)security.Code).ToString()] = result;
                    }
                }
            }
        }

        /// <summary>
        /// 获取品种对应的资金流向数据
        /// </summary>
        private async Task<Dictionary<string, double>> InitVarietyCapital()
        {
            // Once any capital has been parsed, the cached dictionary is returned without a new
            // request. An empty result is not cached, so the next refresh tries again.
            if (_dicKindCapital.Count >= 1)
            {
                return _dicKindCapital;
            }
            string result = string.Empty;
            result = await HttpHelper.HttpGetStringAsync(HttpManager.GetReplaceUrl(UrlType.Flight_GetVarietyCapital));
            // An empty response returns the still-empty dictionary, so every index gets a capital
            // of 0.
            if (!string.IsNullOrEmpty(result))
            {
                JsonObject data = JsonHelper.GetJObjectByString(result);
                var code = data["errorcode"];
                // A non-zero error code is logged, and the "result" array is not read.
                if (code.ToString() != "0")
                {
                    LogHelper.Quote.LogError($"Request UrlCapital error,code：{code},msg：{data["errormsg"]}");
                    return _dicKindCapital;
                }
                var resultData = data["result"].AsArray();
                foreach (var item in resultData)
                {
                    try
                    {
                        // Codes are upper-cased before storage. If a code appears twice, the first
                        // entry wins, and a capital that does not parse as a double is skipped.
                        string veriety = item["code"].ToString().ToUpper();
                        if (!_dicKindCapital.ContainsKey(veriety) && double.TryParse(item["capital"].ToString(), out double capital))
                        {
                            _dicKindCapital.Add(veriety, capital);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Quote.LogError($"Analysis GetVarietyCapital Error:{ex}");
                    }
                }
            }
            return _dicKindCapital;
        }

        /// <summary>
        /// 绘制一个矩形
        /// </summary>
        /// <param name="mapItem">矩形对应的数据项</param>
        private Border DrawRectangle(TreeMapItem mapItem)
        {
            // Bounds were set by the Squarified call in DrawHeatRectangle.
            RectModel rect = mapItem.Bounds;
            Color rectangleColor = GetRectangleColor(mapItem.DisplayValue);
            Border rectangle = new Border
            {
                Tag = mapItem.Id,
                Name = mapItem.DisplayTitle,
                Width = Math.Abs(rect.Width),
                Height = Math.Abs(rect.Heighth),
                BorderThickness = new Thickness(1),
                Background = new SolidColorBrush(rectangleColor)
            };
            StackPanel dockPanel = new StackPanel
            {
                Orientation = Orientation.Vertical,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            TextBlock textBlock = new TextBlock { Text = mapItem.DisplayTitle,};
            textBlock.SetForegroundKey(BrushKeys.C1);
            TextBlock valueTextBlock = new TextBlock();
            valueTextBlock.SetForegroundKey(BrushKeys.C1);
            // A NaN value shows "--" and, through GetRectangleColor, a transparent fill.
            if (double.IsNaN(mapItem.DisplayValue))
            {
                valueTextBlock.Text = "--";
            }
            else
            {
                valueTextBlock.Text = mapItem.DisplayValue.ToString("P2");
            }
            dockPanel.Children.Add(textBlock);
            dockPanel.Children.Add(valueTextBlock);
            rectangle.Child = dockPanel;
            // The offsets are rounded to whole pixels before positioning.
            Canvas.SetTop(rectangle, Math.Round(rect.OffsetY));
            Canvas.SetLeft(rectangle, Math.Round(rect.OffsetX));
            return rectangle;
        }

        /// <summary>
        /// Example: 250000000 gives "2.50亿", 35000 gives "3.50万", and 9000 is shown as is. The
        /// limits are strict, so exactly 10000 stays unscaled. NaN and infinity give "--".
        /// </summary>
        private string SetFormatValue(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return "--";
            }
            if (Math.Abs(value) > 100000000)
            {
                return string.Format("{0:f2}亿", value / 100000000);
            }
            else if (Math.Abs(value) > 10000)
            {
                return string.Format("{0:f2}万", value / 10000);
            }
            else
            {
                return value.ToString();
            }
        }

        /// <summary>
        /// The tooltip flips to the left of the cursor on the right half of the canvas, and above
        /// it on the lower half. Example: on a 600-wide canvas, X = 400 is past 300, so the tooltip
        /// is shifted left by its own width.
        /// </summary>
        private void SetPlotPosition(Point point)
        {
            double left = 0;
            double right = 0;
            if (point.X >= 0.5 * _canvas.ActualWidth)
            {
                left = left - _diyToolTipVisual.ActualWidth;
            }
            if (point.Y >= 0.5 * _canvas.ActualHeight)
            {
                right = right - _diyToolTipVisual.ActualHeight;
            }
            Canvas.SetTop(_diyToolTipVisual, point.Y + right);
            Canvas.SetLeft(_diyToolTipVisual, point.X + left);
            // ZIndex 2 keeps the tooltip above a hovered rectangle, which is raised to 1.
            Panel.SetZIndex(_diyToolTipVisual, 2);
        }
        /// <summary>
        /// 获取矩形区域涨跌幅对应的颜色
        /// </summary>
        /// <param name="currentValue">矩形区域涨跌幅</param>
        /// <returns></returns>
        private Color GetRectangleColor(double currentValue)
        {
            if (DicRectangleColor.Count < 1)
            {
                return Colors.White;
            }
            List<double> keys = DicRectangleColor.Keys.OrderBy(x => x).ToList();
            foreach (double key in keys)
            {
                // NaN is checked inside the loop, so it only returns Transparent when
                // DicRectangleColor has at least one key.
                if (double.IsNaN(currentValue))
                {
                    return Colors.Transparent;
                }
                if (currentValue == 0)
                {
                    return Colors.White;
                }
                // Picks the first key that is not below the value. With keys from -0.03 to 0.03:
                // -0.015 gets Item1 of -0.01, 0.005 gets Item1 of 0.01, and -0.05 gets Item1 of
                // -0.03.
                if (currentValue <= key)
                {
                    return DicRectangleColor[key].Item1;
                }
                // Values at or above the top key, such as 0.05, get Item2 of 0.03.
                if (key == keys.Last() && currentValue >= key)
                {
                    return DicRectangleColor[key].Item2;
                }
            }
            return DicRectangleColor[keys.Last()].Item2;
        }
        #endregion

        #region 事件处理
        private void TimerRefresh_Elapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the reload is run
            // through the dispatcher on the UI thread that owns the controls.
            Dispatcher.Invoke(() => 
            {
                InitControl(double.IsNaN(this.Width) ? this.ActualWidth : this.Width, double.IsNaN(this.Height) ? this.ActualHeight : this.Height);
            });
        }

        private void Rectangle_MouseLeave(object sender, MouseEventArgs e)
        {
            var ? rect = sender as Border;
            if (rect != null)
            {
                // Undoes the highlight and raised ZIndex from the mouse-move handler, and empties
                // the tooltip's data.
                rect.BorderBrush = null;
                Panel.SetZIndex(rect, 0);
            }
            _diyToolTipVisual.SetData(null);
        }

        private void Rectangle_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Border rect = sender as Border;
            if (rect != null)
            {
                // No tooltip is shown until both the member counts and the volume reply hold data.
                if (_dicSecurityMemberRiseFall.Count <= 0 || _requestDictionary.Count <= 0)
                {
                    return;
                }
                // The highlight and ZIndex are applied before the checks below. If a later check
                // returns early, the rectangle stays highlighted until MouseLeave.
                rect.BorderBrush = Theme.Brushes[BrushKeys.Gray10];
                Panel.SetZIndex(rect, 1);
                string currentMarker = rect.Tag.ToString();
                // Rebuilds the key from the Tag code in the commodity index market, which must
                // equal the key used by the volume reply.
                Security security = new Security(Markets.CommodityIndex, new Code(currentMarker));
                if (!_requestDictionary.TryGetValue(security, out Dictionary<Field, object> requestDictionary))
                {
                    return;
                }
                Dictionary<string, string> dictionaryData = new Dictionary<string, string>();
                // A missing, empty or non-numeric volume ends the handler, and so does the same
                // failure for position and previous position below.
                if (!requestDictionary.TryGetValue(QuoteFields.TransactionVolume, out object volume) || string.IsNullOrEmpty(volume.ToString())|| !double.TryParse(volume.ToString(), out double _volume))
                {
                    return;
                }
                dictionaryData.Add(FieldEx.GetFieldDisplayName(QuoteFields.TransactionVolume), SetFormatValue(_volume));
                if (!requestDictionary.TryGetValue(QuoteFields.position, out object position) || string.IsNullOrEmpty(position.ToString()) || !double.TryParse(position.ToString(), out double _position))
                {
                    return;
                }
                dictionaryData.Add("持仓量", SetFormatValue(_position));
                if (!requestDictionary.TryGetValue(QuoteFields.pre_posistion, out object pre_position) || string.IsNullOrEmpty(pre_position.ToString()) || !double.TryParse(pre_position.ToString(), out double _pre_position))
                {
                    return;
                }
                // Example: a position of 12000 and a previous position of 11500 give a daily
                // increase of 500.
                double position_increase = _position - _pre_position;
                dictionaryData.Add("日增仓", SetFormatValue(position_increase));

                DockPanel dockPanel = new DockPanel() { LastChildFill = false, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 4, 0, 0) };
                dockPanel.AddChild(new TextBlock() {Text = "资金流向:", FontSize = 11 }, Dock.Left);
                // The capital and member-count rows are only built when this index has entries in
                // both dictionaries.
                if (!_dicSecurityCapital.ContainsKey(currentMarker) || !_dicSecurityMemberRiseFall.ContainsKey(currentMarker))
                {
                    return;
                }
                dockPanel.AddChild(new TextBlock()
                {
                    Text = SetFormatValue(_dicSecurityCapital[currentMarker]),
                    FontSize = 11,
                    Foreground = _dicSecurityCapital[currentMarker] >= 0 ? Theme.Brushes[BrushKeys.DataRise] : Theme.Brushes[BrushKeys.DataFall],
                }, Dock.Right);
                DockPanel dockPanel1 = new DockPanel() { LastChildFill = false, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 4, 0, 0) };
                dockPanel1.AddChild(new TextBlock() {Text = "涨跌对比:", FontSize = 11 }, Dock.Left);
                // The count rows dock right, so the last one added sits leftmost: the rise count,
                // then ":", then the fall count read from left to right.
                dockPanel1.AddChild(new TextBlock() 
                {
                    Text = _dicSecurityMemberRiseFall[currentMarker].Item2.ToString(),
                    FontSize = 11,
                    Foreground = Theme.Brushes[BrushKeys.DataFall],
                }, Dock.Right);
                dockPanel1.AddChild(new TextBlock()
                {
                    Text = ":",
                    FontSize = 11,
                    Foreground = Theme.Brushes[BrushKeys.C2],
                }, Dock.Right);
                dockPanel1.AddChild(new TextBlock()
                {
                    Text = $"{_dicSecurityMemberRiseFall[currentMarker].Item1}",
                    FontSize = 11,
                    Foreground = Theme.Brushes[BrushKeys.DataRise],
                }, Dock.Right);
                // The blurred background is inserted only when the tooltip has at most one layer,
                // so repeated moves do not stack it.
                if (_diyToolTipVisual.Layers.Children.Count <= 1)
                {
                    BlurryUserControl bg = _canvas.MakeBlurryLayer();
                    bg.SetBackgroundKey(Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.F3, 1));
                    _diyToolTipVisual.TextContainer.Margin = new Thickness(8, 8, 8, 0);
                    _diyToolTipVisual.Layers.Children.Insert(0, bg);
                }
                _diyToolTipVisual.SetTitle(rect.Name);

                // An index without a percentage entry gets its title set but no data, so the
                // tooltip is not filled or moved.
                if(!_dicSecurityRiseFall.ContainsKey(currentMarker))
                {
                    return;
                }
                double percent = _dicSecurityRiseFall[currentMarker];
                _diyToolTipVisual.SetPercetBlock(percent, percent >= 0 ? Theme.Brushes[BrushKeys.DataRise] : Theme.Brushes[BrushKeys.DataFall]);
                _diyToolTipVisual.SetData(dictionaryData);
                _diyToolTipVisual.AddChild(dockPanel, Dock.Top);
                _diyToolTipVisual.AddChild(dockPanel1, Dock.Top);
                Point point = e.GetPosition(_canvas);
                SetPlotPosition(point);
            }
        }

        private void ComboxSort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 selects capital flow and index 1 volume. The whole data set is reloaded
            // instead of only redrawn.
            _sortMethod = _comboxSort.SelectedIndex;
            InitControl(double.IsNaN(this.Width) ? this.ActualWidth : this.Width, double.IsNaN(this.Height) ? this.ActualHeight : this.Height);
        }

        private void HeatRectangleMapWidget_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Size newSize = e.NewSize;
            if (double.IsNaN(newSize.Width) || double.IsNaN(newSize.Height) || newSize.Width <= 0 || newSize.Height <= 0)
            {
                return;
            }
            // While the list is hidden, the treemap row follows the widget height. While it is
            // shown, the splitter and the ShowSecurityList ratio control the split.
            if (!ShowSecurityList)
            {
                _gridMain.RowDefinitions[0].Height = new GridLength(newSize.Height);
            }
        }

        private void RiseTypeCommand_binding_Executed()
        {
            // A rise/fall mode change alters the percentage field used in the requests, so all
            // data is fetched again.
            InitControl(double.IsNaN(this.Width) ? this.ActualWidth : this.Width, double.IsNaN(this.Height) ? this.ActualHeight : this.Height);
        }

        private void OnSecurityChanged(object sender, EventArgs e)
        {
            ISecurityGridSelectionInterface ? iface = sender as ISecurityGridSelectionInterface;

            // Only the first selected security is forwarded. An empty or null selection is
            // ignored.
            if (iface != null && iface.SelectedSecurities != null && iface.SelectedSecurities.Count > 0)
            {
                Security security = iface.SelectedSecurities[0];
                DiyWidgetContainer ? parentContainer = DiyWidgetContainer.GetParentContainer(this);
                if (parentContainer != null)
                {
                    parentContainer.SelectedSecurity = security;
                    ChartLinkageRangeParam chartLinkagePara = parentContainer.ChartLinkagePara;
                    LinkageManager.GetInstance().NotifySecurityLinkage(chartLinkagePara, security);
                }
            }
        }
        #endregion

        #region override
        public override void Dispose()
        {
            // Set first so any InitControl still awaiting data stops before redrawing or
            // restarting the timer.
            _isDisposed = true;
            _timerRefresh.Elapsed -= TimerRefresh_Elapsed;
            _timerRefresh.Dispose();
            _securityGridWidget?.Dispose();
            AppService.ConfigAccessor.Unsubscribe<ChartShowConfig, int>(s => s.RiseAndFallMode, RiseTypeCommand_binding_Executed);
            base.Dispose();
        }

        public override void StartDataFeed()
        {
            // Enabling and disabling the timer only affects timed refreshes; the combo and setting
            // changes still reload.
            _timerRefresh.Enabled = true;
        }

        public override void StopDataFeed()
        {
            _timerRefresh.Enabled = false;
        }

        public override void MarketChanged(string market)
        {
        }
        #endregion

        #region INewThemeColorChangedInterface

        /// <summary>
        /// 切换配色方案的时候，或者月线种类的时候
        /// </summary>
        public void HandleThemeColorChanged()
        {
        }
        #endregion
        #region IDiyConofig
        public string GetConfig()
        {
            // Example result: "True|1|350|145" holds the list visibility, the sort method, then
            // the treemap and list row heights in pixels.
            return string.Join("|", new object[] { ShowSecurityList, _sortMethod, _rectangleRowDefinition.ActualHeight, _securityListRowDefinition.ActualHeight });
        }
        public void SetConfig(string config)
        {
            if (string.IsNullOrEmpty(config))
            {
                return;
            }
            // The split parts are kept in a field so the Loaded handler can apply them later.
            _array = config.Split('|');
            // Before the control is loaded, row heights and the combo are not ready, so applying
            // is deferred to the first Loaded event.
            if (!this.IsLoaded)
            {
                this.Loaded += HeatRectangleMapWidgetSetConfig_Loaded;
                return;
            }
            SetConfigValue();
        }
        string[] _array;
        private void HeatRectangleMapWidgetSetConfig_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isFirstLoaded)
            {
                SetConfigValue();
                _isFirstLoaded = false;
            }
        }

        private void SetConfigValue()
        {
            // Fewer than four parts leaves every current value unchanged.
            if (_array.Length < 4)
            {
                return;
            }
            if (bool.TryParse(_array[0], out bool showSecurityList))
            {
                // Runs the ShowSecurityList setter, which sets the row heights first. The saved
                // heights below then override them.
                ShowSecurityList = showSecurityList;
            }
            if (int.TryParse(_array[1], out int sort))
            {
                // When the combo handler is attached, changing the index raises SelectionChanged,
                // which sets the sort method and reloads the data. Before the first InitControl
                // finishes, the handler is not attached yet, so the sort method is set here too.
                _comboxSort.SelectedIndex = sort;
                _sortMethod = _comboxSort.SelectedIndex;
            }
            if (double.TryParse(_array[2], out double rectangleHeight))
            {
                // The saved treemap height is restored as an exact pixel height.
                _rectangleRowDefinition.Height = new GridLength(rectangleHeight, GridUnitType.Pixel);
            }
            if (!ShowSecurityList)
            {
                _splitterRowDefinition.Height = new GridLength(0);
                _securityListRowDefinition.Height = new GridLength(0);
            }
            else
            {
                _splitterRowDefinition.Height = new GridLength(5, GridUnitType.Pixel);
                if (double.TryParse(_array[3], out double securityHeight))
                {
                    // The saved list height is reused as a star weight. When the treemap row is in
                    // pixels, this is the only star row, so it takes all remaining height whatever
                    // the weight.
                    _securityListRowDefinition.Height = new GridLength(securityHeight, GridUnitType.Star);
                }
                else
                {
                    _securityListRowDefinition.Height = new GridLength(50, GridUnitType.Star);
                }
            }
        }
        #endregion
    }
}
