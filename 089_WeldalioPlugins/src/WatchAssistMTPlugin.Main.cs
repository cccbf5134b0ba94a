using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml.Linq;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Plugin.Interface;
using Weldalio.Plugins.WatchAssist;
using Weldalio.Sdk;
using Weldalio.Table;
using Weldalio.UI.Attach;
using Weldalio.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Label = System.Windows.Controls.Label;
using Security = Weldalio.Core.Security;

namespace Weldalio.Plugins
{
    /// <summary>
    /// The main part of the short-term event plug-in (短线精灵), which its other partial files
    /// and its callers use. It lays out the title bar's
    /// pause button, the column header, the rows (WatchPanel), the scroll bar and the empty-list prompt;
    /// keeps one event list per filter (all markets, favourites, the current security, indexes, blocks);
    /// requests a page of events, subscribes to the pushes and screens them by the user's watch assist
    /// configuration; and answers the context menu that InitMTPluginContextMenu builds.
    /// </summary>
    public partial class WatchAssistMTPlugin
    {
        /// <summary>The most events a list keeps (TrimDataListToMax drops the oldest beyond it).</summary>
        private const int MAX_DATA_COUNT = 500;

        /// <summary>The cap on how many held events a paging request counts back (MarketRequestInfo.AdditionalCount).</summary>
        private const int AddtionalLimitCount = 100;

        /// <summary>The pushed "rise quickly" event ids, one per speed band of _scale (as WatchAssistService names them).</summary>
        private static readonly List<string> _riseQuicklyId = new List<string> { "1074269404", "1074269423", "1074269424", "1074269425", "1074269426", "1074269427" };

        private static readonly List<string> _fallQuicklyId = new List<string> { "1074269405", "1074269428", "1074269429", "1074269430", "1074269431", "1074269432" };

        /// <summary>
        /// The band edges of the rise/fall speed slider, ascending (GetIndex searches it): band i runs from
        /// _scale[i] to _scale[i + 1]; 10.5 is the slider's open upper end.
        /// </summary>
        private static readonly List<double> _scale = new List<double> { 0, 2, 4, 6, 8, 10, 10.5 };

        /// <summary>The markets whose stocks a favourites or block request asks for (one request per market).</summary>
        private readonly HashSet<Market> SurportedSubMarkets = new HashSet<Market>
        {
            Markets.ShanghaiStockA, Markets.ShanghaiRisk, Markets.StockOff, Markets.ShenzhenStockA, Markets.QuitArrange
        };

        /// <summary>The configuration the settings window edits; the window saves it into WatchAssistsUserConfig on OK.</summary>
        public static WatchAssistsConfig _watchAssistsConfig = null;

        private readonly Dictionary<DisplayFilters, string> _menuKeys = new Dictionary<DisplayFilters, string>
        {
            { DisplayFilters.AllMarket, "WatchAssist.FullMarket" },
            { DisplayFilters.FavourteStock, "WatchAssist.MyFavourite" },
            { DisplayFilters.CurrentStcok, "WatchAssist.CurrentSecurity" },
            { DisplayFilters.Index, "WatchAssist.Index" },
            { DisplayFilters.Block, "WatchAssist.Block" },
        };

        private readonly object _sync = new object();
        private readonly Weldalio.Sdk.AsyncLock _syncUp = new Weldalio.Sdk.AsyncLock();

        private readonly List<WatchAssistItemData> _orginalDataList = new List<WatchAssistItemData>();
        private readonly List<WatchAssistItemData> _favourteDataList = new List<WatchAssistItemData>();
        private readonly List<WatchAssistItemData> _singleDataList = new List<WatchAssistItemData>();
        private readonly List<WatchAssistItemData> _indexDataList = new List<WatchAssistItemData>();
        private readonly List<WatchAssistItemData> _blockDataList = new List<WatchAssistItemData>();
        private readonly Dictionary<Market, long> _dicMarketToTimeStamp = new Dictionary<Market, long>();

        private HashSet<Security> _myFavouriteSet = new HashSet<Security>();
        private List<Security> blockStockSecurity = new List<Security>();
        private Security _currentSecurity = Security.BadSecurity;

        private readonly List<DataPushJob> _pushJobShas = new List<DataPushJob>();
        private readonly List<DataPushJob> _pushJobSzas = new List<DataPushJob>();
        private readonly List<DataPushJob> _pushJobIndexs = new List<DataPushJob>();

        private int _viewCount;
        private int _FirstIndex;
        private int _screenCount;
        private int _requestCount;
        private WatchAssistItemData _firstItem;
        private bool _isTopToEnd;
        private bool _isAgainRequest;
        private bool _isSetScrollBarValue;
        private bool _suspended;
        private bool suspended;
        private bool IsSelectAllFlag;
        private string _unitBoardLot;
        private string _unitWan;
        private string _componentId;
        private double _rowHeight;
        private Action _refreshPanel;

        private readonly List<WatchPanel> _panelesList = new List<WatchPanel>();
        private readonly TransactionDetailScrollBarManger _scrollBarManger = new TransactionDetailScrollBarManger();
        private readonly ScrollBar _scrollBar = new ScrollBar { Orientation = Orientation.Vertical, SmallChange = 1 };
        private readonly WrapPanel _wrapMainPanel = new WrapPanel { Orientation = Orientation.Vertical, Focusable = true };
        private readonly Grid _mainPanel = new Grid();
        private readonly TextBlock PromatText = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Visibility = Visibility.Collapsed };
        private readonly Label suspendOrPlayLable = new Label { Width = 18, Height = 18, Padding = new Thickness(0), Cursor = Cursors.Hand };
        private MildTip _mildTip;

        private readonly MenuItem allMarketHelperMenu = new MenuItem();
        private readonly MenuItem favourteStockHelperMenu = new MenuItem();
        private readonly MenuItem currentStcokHelperMenu = new MenuItem();
        private readonly MenuItem indexHelperMenu = new MenuItem();
        private readonly MenuItem blockHelperMenu = new MenuItem();
        private readonly MenuItem miniHelperMenu = new MenuItem();
        private readonly MenuItem showAmoutOrHandMenu = new MenuItem();
        private readonly MenuItem screeningMenu = new MenuItem();
        private Popup _displayStyleSelectorPopup;
        private Border _displayStylePopupBorder;
        private RadioButton _newestDataOnTopRadioButton;
        private RadioButton _newestDataOnBottomRadioButton;

        public WatchAssistMTPlugin(PluginDirectorBase director) : base(director)
        {
            _rowHeight = Weldalio.UI.Theme.Fonts.MakeFormattedText("国", System.Windows.Media.Brushes.White, FontSize).Height + 2.0;
            _refreshPanel = OnRefreshPanel;
            InitLayout();
            SetTitle();
            WatchAssistManager.Instance.change_dic_check_event += OnConfigChanged;
            Loaded += WatchAssistMTPlugin_Loaded;
            Unloaded += WatchAssistMTPlugin_Unloaded;
            _ = InitFavouritesAsync();
        }

        /// <summary>The security the "current security" filter follows; a new one reloads that filter.</summary>
        public Security Security
        {
            get => _currentSecurity;
            set
            {
                if (Security.IsNullOrBad(value) || value.Equals(_currentSecurity))
                    return;
                _currentSecurity = value;
                if (CurrentFilter == DisplayFilters.CurrentStcok)
                    DoRequest();
            }
        }

        /// <summary>A copy shown in the mini-app window offers no "open in the mini-app window" item.</summary>
        public bool IsMiniApp
        {
            get => _isMiniApp;
            set
            {
                _isMiniApp = value;
                miniHelperMenu.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
            }
        }
        private bool _isMiniApp;

        /// <summary>Set by the ranking page that hosts the plug-in.</summary>
        public bool Isrank { get; set; }

        /// <summary>Newest event on the first row (true) or on the last row (false).</summary>
        private bool IsReverse { get; set; }

        private DisplayFilters CurrentFilter
        {
            get => MTOptions.GeneralSettings.WatchFilter;
            set => MTOptions.GeneralSettings.WatchFilter = value;
        }

        private DisplyTypes CurrentDisplyType
        {
            get => MTOptions.GeneralSettings.WatchType;
            set => MTOptions.GeneralSettings.WatchType = value;
        }

        private void InitLayout()
        {
            suspendOrPlayLable.Content = new WeldalioIcon("DrawingGroup.DetailsStop");
            suspendOrPlayLable.set_text_tooltip("Transaction.Stop");
            suspendOrPlayLable.MouseLeftButtonDown += (sender, e) => SuspendedOrPlay();
            MTPluginTitleBar.AddTitleBarTailElement(suspendOrPlayLable);

            _scrollBar.DataContext = _scrollBarManger;
            _scrollBar.SetBinding(RangeBase.ValueProperty, new Binding("value") { Mode = BindingMode.TwoWay });
            _scrollBar.SetBinding(ScrollBar.ViewportSizeProperty, new Binding("viewport_size"));
            _scrollBar.SetBinding(RangeBase.MaximumProperty, new Binding("maximum"));
            _scrollBar.SetBinding(VisibilityProperty, new Binding("visibility"));
            _scrollBar.ValueChanged += (sender, e) =>
            {
                // A move made by FirstIndex itself is not fed back.
                if (!_isSetScrollBarValue)
                    FirstIndex = (int)e.NewValue;
            };

            PromatText.Text = Weldalio.UI.Theme.Languages.GetCurrentLanguageText("暂无短线信息");
            PromatText.SetForegroundKey(BrushKeys.C2);
            _mainPanel.Children.Add(_wrapMainPanel);
            _mainPanel.Children.Add(PromatText);
            _mainPanel.SizeChanged += (sender, e) => ReSizePanel(e.NewSize.Width, e.NewSize.Height);

            var dockPanel = new DockPanel { LastChildFill = true };
            dockPanel.AddChild(new WatchHeader(), Dock.Top);
            dockPanel.AddChild(_scrollBar, Dock.Right);
            dockPanel.AddChild(_mainPanel, Dock.Left);
            MTPluginContent = dockPanel;

            _wrapMainPanel.PreviewKeyDown += WrapMainPanel_PreviewKeyDown;
            _wrapMainPanel.PreviewMouseWheel += WrapMainPanel_PreviewMouseWheel;
            _wrapMainPanel.PreviewMouseLeftButtonDown += WrapMainPanel_PreviewMouseLeftButtonDown;
            _wrapMainPanel.MouseLeftButtonDown += WrapMainPanel_MouseLeftButtonDown;
        }

        private void SetTitle()
        {
            MTPluginTitleBar.TitleLabel.Content = Weldalio.UI.Theme.Languages.GetCurrentLanguageText("短线精灵", fontBold: false, isNeedConvert: false) + "（" + Weldalio.UI.Theme.Languages.GetCurrentLanguageText(_menuKeys[CurrentFilter], fontBold: false, isNeedConvert: false) + "）";
        }

        private async Task InitFavouritesAsync()
        {
            NewProtocol.SelfStock.SelfStockChanged -= SelfStock_SelfStockChanged;
            var favourites = await NewProtocol.SelfStock.Query();
            lock (_sync)
            {
                _myFavouriteSet = new HashSet<Security>(favourites ?? new List<Security>());
            }
            NewProtocol.SelfStock.SelfStockChanged += SelfStock_SelfStockChanged;
        }

        private void SelfStock_SelfStockChanged(object sender, SelfStockChangedEventArgs args)
        {
            lock (_sync)
            {
                _myFavouriteSet.ExceptWith(args.Removed);
                _myFavouriteSet.UnionWith(args.Added);
            }
            if (CurrentFilter == DisplayFilters.FavourteStock)
                Dispatcher.BeginInvoke((Action)DoRequest);
        }

        private void WatchAssistMTPlugin_Loaded(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);
            if (window != null)
                window.PreviewMouseDown += OnOutsideMouseDown;
        }

        private void WatchAssistMTPlugin_Unloaded(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);
            if (window != null)
                window.PreviewMouseDown -= OnOutsideMouseDown;
        }

        /// <summary>The settings window saved a new configuration: the shown filter is requested again.</summary>
        private void OnConfigChanged()
        {
            DoRequest();
        }

        public override void StartDataFeed()
        {
            DoRequest();
        }

        public override void StopDataFeed()
        {
            cancle_all_request_and_subscriptor();
        }

        public override void Dispose()
        {
            WatchAssistManager.Instance.change_dic_check_event -= OnConfigChanged;
            NewProtocol.SelfStock.SelfStockChanged -= SelfStock_SelfStockChanged;
            cancle_all_request_and_subscriptor();
            base.Dispose();
        }

        /// <summary>
        /// Clears every list and subscription, requests the latest page of the current filter, shows it
        /// newest first in view, and subscribes to the pushes (not when no event kind is ticked).
        /// </summary>
        public async void DoRequest()
        {
            cancle_all_request_and_subscriptor();
            if (CurrentFilter == DisplayFilters.Block)
            {
                blockStockSecurity = await GetBlockSecurityAsync();
            }
            await Request(_viewCount);
            FillDataToTable();
            if (!IsSelectAllFlag)
            {
                DoAllSubscribe();
            }
        }

        /// <summary>
        /// Pages back from the given (oldest shown) event; the rows that were in view stay in view.
        /// </summary>
        private async Task DoAllRequest(int count, WatchAssistItemData item)
        {
            try
            {
                if (item == null)
                    return;
                int before = GetRealDataCount();
                _screenCount = 0;
                await Request(count, item.TimeStamp);
                int added = GetRealDataCount() - before;
                if (added <= 0)
                {
                    _isTopToEnd = true;
                }
                FirstIndex = IsReverse ? _FirstIndex : _FirstIndex + added;
            }
            finally
            {
                _isAgainRequest = false;
            }
        }

        private void FillDataToTable()
        {
            if (GetRealDataCount() != 0)
            {
                PromatText.Visibility = Visibility.Collapsed;
                ScrollToNewest();
                return;
            }
            ClearAllRowData();
            PromatText.Text = CurrentFilter == DisplayFilters.Block && blockStockSecurity.Count == 0
                ? Weldalio.UI.Theme.Languages.GetCurrentLanguageText("请选择需要监控的板块")
                : Weldalio.UI.Theme.Languages.GetCurrentLanguageText("暂无短线信息");
            PromatText.Visibility = Visibility.Visible;
        }

        /// <summary>Index events come from the index market's pushes; every other filter from both exchanges'.</summary>
        private void DoAllSubscribe()
        {
            if (!IsVisible)
                return;
            if (CurrentFilter == DisplayFilters.Index)
            {
                var pushJobIndex = NewProtocol.DataCenter.SubscribeShortTermEventsV3(Markets.JalsavanIndex, "add");
                pushJobIndex.Pushed += PushJob_Pushed;
                _pushJobIndexs.Add(pushJobIndex);
            }
            else
            {
                var pushJob = NewProtocol.DataCenter.SubscribeShortTermEventsV3(Markets.ShanghaiIndex, "add");
                pushJob.Pushed += PushJob_Pushed;
                _pushJobShas.Add(pushJob);
                var pushJob2 = NewProtocol.DataCenter.SubscribeShortTermEventsV3(Markets.ShenzhenIndex, "add");
                pushJob2.Pushed += PushJob_Pushed;
                _pushJobSzas.Add(pushJob2);
            }
        }

        private async void PushJob_Pushed(DataPushJob push_job, DataResponse data_response)
        {
            var replied = new WatchAssistDataV3(data_response as DataResponseV3);
            var dataList = await Task.Run(() => replied.data.Select(CreateWatchAssistItem).Where(item => item != null).ToList());
            if (dataList.Count == 0)
                return;
            await Dispatcher.BeginInvoke((Action)(() => UpdatePushData(dataList)));
        }

        /// <summary>
        /// Screens pushed events for the current filter, adds them to the lists they belong to, keeps each
        /// list within MAX_DATA_COUNT and within the all-market list's time window, and follows the newest
        /// event unless paused (then a tip tells of new events).
        /// </summary>
        private void UpdatePushData(List<WatchAssistItemData> dataList)
        {
            var list = get_need_item_data_list(dataList);
            int count;
            lock (_sync)
            {
                _orginalDataList.TryAddWithoutDuplicates(list);
                var favourites = list.Where(item => _myFavouriteSet.Contains(item.Security)).ToList();
                var single = list.Where(item => item.Security.Equals(_currentSecurity)).ToList();
                var blocks = list.Where(item => blockStockSecurity.Contains(item.Security)).ToList();
                _favourteDataList.TryAddWithoutDuplicates(favourites);
                _singleDataList.TryAddWithoutDuplicates(single);
                _blockDataList.TryAddWithoutDuplicates(blocks);
                if (CurrentFilter == DisplayFilters.Index)
                    _indexDataList.TryAddWithoutDuplicates(list);
                Sort(_orginalDataList);
                TrimDataListToMax(_orginalDataList, DisplayFilters.AllMarket);
                foreach (var (target, filter) in new[] { (_favourteDataList, DisplayFilters.FavourteStock), (_singleDataList, DisplayFilters.CurrentStcok), (_indexDataList, DisplayFilters.Index), (_blockDataList, DisplayFilters.Block) })
                {
                    Sort(target);
                    TrimDataListToMax(target, filter);
                    if (filter != DisplayFilters.Index)
                        TrimDataListByTimestamp(target, _orginalDataList);
                }
                count = CurrentFilter switch
                {
                    DisplayFilters.FavourteStock => favourites.Count,
                    DisplayFilters.CurrentStcok => single.Count,
                    DisplayFilters.Block => blocks.Count,
                    _ => list.Count,
                };
            }
            if (count != 0)
            {
                PromatText.Visibility = Visibility.Collapsed;
            }
            if (!_suspended)
            {
                ScrollToNewest();
            }
            else if (count > 0)
            {
                ShowTipMessage();
            }
        }

        private void ShowTipMessage()
        {
            if (_mildTip != null && _mildTip.IsOpen)
                return;
            _mildTip = suspendOrPlayLable.ShowDefaultTip(DirectionType.Bottom, TipIconType.Info, "WatchAssist.NewNotify", closeType: BubbleCloseType.OnClickCloseBtn);
        }

        /// <summary>
        /// Keeps an event only when the current filter's ticked entry of the same id with two thresholds
        /// lets it through (volume or amount; the growth boards read the second row); events of other ids
        /// and every index event pass. Events that EliminateDate drops are dropped.
        /// </summary>
        private WatchAssistItemData getItemData(WatchAssistItemData item)
        {
            if (item == null || EliminateDate(item))
                return null;
            if (CurrentFilter == DisplayFilters.Index)
                return item;
            foreach (var items in WatchAssistsUserConfig.Instance.WatchAssistsConfig.WatchAssistItemes.Where(i => i.Identity == CurrentFilter.ToString()))
            {
                foreach (var parent in items.ItemParent)
                {
                    foreach (var target in parent.WatchAssistItems)
                    {
                        if (target.IsChecked && target.Id == item.ID && target.ControlsTitle.Count == 2)
                        {
                            var growth = SecurityToBlock.instance.IsKCBSecurity(item.Security) || SecurityToBlock.instance.IsCYBSecurity(item.Security);
                            var title = target.ControlsTitle[growth ? 1 : 0];
                            bool passes = item.Number >= title.WatchAssistControls[0].Value
                                || (item.Price >= 10000 ? item.Price >= title.WatchAssistControls[1].Value * 10000 : item.Price >= title.WatchAssistControls[1].Value);
                            return passes ? item : null;
                        }
                    }
                }
            }
            return item;
        }

        /// <summary>Oldest first, by time stamp.</summary>
        private static void Sort(List<WatchAssistItemData> items)
        {
            items.Sort(new WatchAssistItemDataCompare());
        }

        private List<WatchAssistItemData> GetCurrentListRefer()
        {
            switch (CurrentFilter)
            {
                case DisplayFilters.FavourteStock:
                    return _favourteDataList;
                case DisplayFilters.CurrentStcok:
                    return _singleDataList;
                case DisplayFilters.Index:
                    return _indexDataList;
                case DisplayFilters.Block:
                    return _blockDataList;
                default:
                    return _orginalDataList;
            }
        }

        private int GetRealDataCount()
        {
            return GetCurrentDataList().Count;
        }

        /// <summary>The newest event comes into view: the first page when newest is on top, else the last.</summary>
        private void ScrollToNewest()
        {
            FirstIndex = IsReverse ? 0 : GetRealDataCount() - _viewCount;
        }

        private void OnRefreshPanel()
        {
            FirstIndex = _FirstIndex;
        }

        /// <summary>
        /// Fits as many rows as the height holds at the row height of the font size; the first time rows
        /// fit, the current filter is requested.
        /// </summary>
        private void ReSizePanel(double width, double height)
        {
            if (width <= 0 || height <= 0 || _rowHeight <= 0)
                return;
            bool first = _viewCount == 0;
            _viewCount = (int)(height / _rowHeight);
            _wrapMainPanel.ItemWidth = width;
            _wrapMainPanel.ItemHeight = _rowHeight;
            while (_panelesList.Count < _viewCount)
            {
                var panel = new WatchPanel();
                _panelesList.Add(panel);
                _wrapMainPanel.Children.Add(panel);
            }
            for (int i = 0; i < _panelesList.Count; i++)
            {
                _panelesList[i].Visibility = i < _viewCount ? Visibility.Visible : Visibility.Collapsed;
                _panelesList[i].Index = i < _viewCount ? i : -1;
            }
            _scrollBarManger.viewport_size = _viewCount;
            if (first && _viewCount > 0 && IsVisible)
                DoRequest();
            else
                ScrollToNewest();
        }

        private int GetFocusIndex()
        {
            return _panelesList.FindIndex(panel => panel.IsFocus);
        }

        private void WatchAssistMTPlugin_LostFocus()
        {
            int i = GetFocusIndex();
            if (i >= 0)
                _panelesList[i].UnFocus();
        }

        /// <summary>
        /// Moves the focused row; past the view's edge the view scrolls. Reaching the oldest event asks for
        /// the page before it.
        /// </summary>
        private void MoveFocus(NavigationDirection direction, int count)
        {
            int i = GetFocusIndex();
            bool towardsOlder = IsReverse ? direction == NavigationDirection.Down : direction == NavigationDirection.Up;
            if (i < 0)
            {
                ScrollBy(direction == NavigationDirection.Up ? -count : count);
            }
            else
            {
                int index = direction == NavigationDirection.Up ? i - count : i + count;
                _panelesList[i].UnFocus();
                if (index >= 0 && index < _viewCount)
                {
                    _panelesList[index].SetFocus();
                }
                else
                {
                    ScrollBy(direction == NavigationDirection.Up ? -count : count);
                    _panelesList[index < 0 ? 0 : Math.Max(0, _viewCount - 1)].SetFocus();
                }
            }
            int dataCount = GetRealDataCount();
            bool atOldest = IsReverse ? _FirstIndex >= dataCount - _viewCount : _FirstIndex == 0;
            if (towardsOlder && atOldest && dataCount > 0)
            {
                _ = RequestMore(_viewCount);
            }
        }

        private void ScrollBy(int delta)
        {
            FirstIndex = _FirstIndex + delta;
        }

        private void WrapMainPanel_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Prior:
                    MoveFocus(NavigationDirection.Up, _viewCount);
                    break;
                case Key.Next:
                    MoveFocus(NavigationDirection.Down, _viewCount);
                    break;
                case Key.Up:
                    MoveFocus(NavigationDirection.Up, 1);
                    break;
                case Key.Down:
                    MoveFocus(NavigationDirection.Down, 1);
                    break;
                case Key.Enter:
                    CastFocusedSecurity();
                    break;
            }
            e.Handled = true;
        }

        private void WrapMainPanel_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            int step = Math.Max(1, Math.Min(SystemParameters.WheelScrollLines, _viewCount - 1));
            var direction = e.Delta < 0 ? NavigationDirection.Down : NavigationDirection.Up;
            WatchAssistMTPlugin_LostFocus();
            MoveFocus(direction, step);
            e.Handled = true;
        }

        /// <summary>A click on a row focuses it and pauses the list, so the row stays where it is.</summary>
        private void WrapMainPanel_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var source = e.OriginalSource as DependencyObject;
            while (source != null && !(source is WatchPanel))
            {
                source = System.Windows.Media.VisualTreeHelper.GetParent(source);
            }
            var panel = source as WatchPanel;
            if (panel == null || string.IsNullOrEmpty(panel.FullCode))
                return;
            WatchAssistMTPlugin_LostFocus();
            panel.SetFocus();
            _wrapMainPanel.Focus();
            Suspend();
        }

        /// <summary>A double click on a row casts its security.</summary>
        private void WrapMainPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
                CastFocusedSecurity();
        }

        /// <summary>The focused row's security goes to the plug-ins linked with this one.</summary>
        private void CastFocusedSecurity()
        {
            int i = GetFocusIndex();
            if (i < 0 || string.IsNullOrEmpty(_panelesList[i].FullCode))
                return;
            var args = new PluginSecurityArgs(this, PluginSecurityArgs.ConditionCallBack)
            {
                CastSecurity = Security.FromString(_panelesList[i].FullCode)
            };
            CastMessage(args);
        }

        private void SuspendedOrPlay()
        {
            if (_suspended)
            {
                Play();
                return;
            }
            if (GetRealDataCount() < _viewCount)
                return;
            _suspended = true;
            suspendOrPlayLable.Content = new WeldalioIcon("DrawingGroup.DetailsStart");
            suspendOrPlayLable.set_text_tooltip("Transaction.Start");
        }

        /// <summary>Pausing by a click on the list marks the pause icon orange; a short list is not paused.</summary>
        private void Suspend()
        {
            if (_suspended || GetRealDataCount() < _viewCount)
                return;
            suspended = true;
            _suspended = true;
            suspendOrPlayLable.Content = new WeldalioIcon("DrawingGroup.DetailsStart") { IconFillKey = BrushKeys.Orange6 };
            suspendOrPlayLable.set_text_tooltip("Transaction.Start");
        }

        private void Play()
        {
            _suspended = false;
            suspended = false;
            suspendOrPlayLable.Content = new WeldalioIcon("DrawingGroup.DetailsStop");
            suspendOrPlayLable.set_text_tooltip("Transaction.Stop");
            _mildTip?.CloseTip();
            ScrollToNewest();
        }

        private DockPanel MakeUserMenu(string key)
        {
            var text = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
            text.set_ui_text(key);
            var dockPanel = new DockPanel { LastChildFill = true };
            dockPanel.AddChild(text, Dock.Left);
            return dockPanel;
        }

        private void SetScreenMenuItemIsCheck()
        {
            allMarketHelperMenu.IsChecked = CurrentFilter == DisplayFilters.AllMarket;
            favourteStockHelperMenu.IsChecked = CurrentFilter == DisplayFilters.FavourteStock;
            currentStcokHelperMenu.IsChecked = CurrentFilter == DisplayFilters.CurrentStcok;
            indexHelperMenu.IsChecked = CurrentFilter == DisplayFilters.Index;
            blockHelperMenu.IsChecked = CurrentFilter == DisplayFilters.Block;
        }

        /// <summary>A filter item (its Tag names the filter) switches the list, saves it and requests it.</summary>
        private void allMarketHelp(object sender, RoutedEventArgs e)
        {
            if (!(sender is MenuItem menuItem) || !(menuItem.Tag is DisplayFilters filter))
                return;
            CurrentFilter = filter;
            SetScreenMenuItemIsCheck();
            SetTitle();
            SaveSettings();
            DoRequest();
        }

        private void amoutOrHandHelp(object sender, RoutedEventArgs e)
        {
            CurrentDisplyType = CurrentDisplyType == DisplyTypes.Money ? DisplyTypes.BoardLot : DisplyTypes.Money;
            showAmoutOrHandMenu.IsChecked = CurrentDisplyType == DisplyTypes.Money;
            SaveSettings();
            OnRefreshPanel();
        }

        private void MinHelp(object sender, RoutedEventArgs e)
        {
            MiniApp.AppWindowShow(typeof(WatchAssistMTPlugin), MinAppType.WatchAssistTab, string.Empty, null);
        }

        /// <summary>
        /// Opens the watch assist settings on the current filter's page, on a copy of the saved
        /// configuration (OK saves it and tells the plug-ins; cancel drops it).
        /// </summary>
        private void screeningHelp(object sender, RoutedEventArgs e)
        {
            _watchAssistsConfig = new WatchAssistsConfig();
            // ExportConfig wraps the list in its user-config element; ImportConfig reads the inner one.
            _watchAssistsConfig.ImportConfig(WatchAssistsUserConfig.Instance.WatchAssistsConfig.ExportConfig().Element("WatchAssistsConfig"));
            int index = Math.Max(0, _watchAssistsConfig.WatchAssistItemes.FindIndex(item => item.Identity == CurrentFilter.ToString()));
            var window = new WeldalioWindow(false, false)
            {
                Height = 600.0,
                Width = 700.0,
                Content = new WatchAssistConfigWindow(_watchAssistsConfig, index),
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ResizeMode = ResizeMode.NoResize,
                Owner = Window.GetWindow(this),
            };
            window.HideMaxAndMinBtn();
            window.SetTitleContentByKey("WatchAssist.Setting");
            window.ShowDialog();
        }

        /// <summary>The display style item opens a pop-up beside it: font size and where the newest event goes.</summary>
        private void DisplayStyleItemMouseEnter(object sender, MouseEventArgs e)
        {
            if (_displayStyleSelectorPopup == null)
            {
                var panel = new StackPanel { Margin = new Thickness(8, 4, 8, 4) };
                foreach (var size in new[] { Weldalio.UI.Theme.Fonts.Smaller, Weldalio.UI.Theme.Fonts.Small, Weldalio.UI.Theme.Fonts.Normal })
                {
                    var sizeButton = new RadioButton { GroupName = "WatchAssistFontSize", Content = size.ToString(), IsChecked = FontSize == size, Margin = new Thickness(0, 2, 0, 2) };
                    sizeButton.Checked += (s, args) => FontSize = size;
                    panel.Children.Add(sizeButton);
                }
                panel.Children.Add(new Separator());
                _newestDataOnTopRadioButton = new RadioButton { GroupName = "WatchAssistNewest", IsChecked = IsReverse, Margin = new Thickness(0, 2, 0, 2) };
                _newestDataOnTopRadioButton.Content = Weldalio.UI.Theme.Languages.GetCurrentLanguageText("最新数据在上");
                _newestDataOnTopRadioButton.PreviewMouseDown += NewestDataOnTopItem_MouseDown;
                _newestDataOnBottomRadioButton = new RadioButton { GroupName = "WatchAssistNewest", IsChecked = !IsReverse, Margin = new Thickness(0, 2, 0, 2) };
                _newestDataOnBottomRadioButton.Content = Weldalio.UI.Theme.Languages.GetCurrentLanguageText("最新数据在下");
                _newestDataOnBottomRadioButton.PreviewMouseDown += NewestDataOnBottomItem_MouseDown;
                panel.Children.Add(_newestDataOnTopRadioButton);
                panel.Children.Add(_newestDataOnBottomRadioButton);
                _displayStylePopupBorder = new Border { Child = panel, BorderThickness = new Thickness(1) };
                _displayStylePopupBorder.SetBackgroundKey(BrushKeys.Gray3);
                _displayStylePopupBorder.SetBorderBrushKey(BrushKeys.L4);
                _displayStylePopupBorder.MouseLeave += DisplayStylePopupBorder_MouseLeave;
                _displayStyleSelectorPopup = new Popup { Child = _displayStylePopupBorder, Placement = PlacementMode.Right, StaysOpen = true, AllowsTransparency = true };
            }
            _displayStyleSelectorPopup.PlacementTarget = sender as UIElement;
            _displayStyleSelectorPopup.IsOpen = true;
        }
    }
}
