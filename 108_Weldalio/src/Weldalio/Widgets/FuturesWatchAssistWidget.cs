/*
 * Shows a live, scrollable grid of unusual futures and option market events, with a title bar to
 * change the range, pause monitoring and open settings. InitData loads history through
 * WatchAssistDataManage, filters it by the current WatchRange, stores it in _allDataList and then
 * subscribes one push job per market. Pushes come in on PushJob_Pushed, pass through the same
 * filter on the UI thread and are appended, while FirstIndex decides which slice of _allDataList
 * fills the reusable WatchPanel rows. Keyboard, wheel and mouse handlers move a single focused row
 * and scroll FirstIndex. Scrolling above the first cached row fetches older history and prepends
 * it.
 */
using Flight.API;
using Flight.Base;
using Flight.Base.AdvancedSetting;
using Flight.BatchHisDataLoader;
using Flight.Sdk.ClientCache;
using Flight.Sdk.Market;
using Flight.User;
using Weldalio;
using Weldalio.Api;
using Weldalio.Api.Global;
using Weldalio.Api.GoldOption;
using Weldalio.Api.Quotes;
using Weldalio.BusinessModule;
using Weldalio.BusinessModule.FuturePro;
using Weldalio.BusinessModule.GoldOption;
using Weldalio.BusinessModule.Stock;
using Weldalio.CompositeControl;
using Weldalio.CompositeControl.WatchAssist;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Cache;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.Widgets;
using Jalsavan.Sdk;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.Widgets
{
    public class FuturesWatchAssistWidget : Widget, ISecuritySettable, ISummaryRankAndWatchAssistConfigurable, IWatchAssittoRank, IFuturesWatchAssist, IDiyMenuItemSettable
    {
        /// <summary>
        /// Reads the visibility of the small-window button directly, so it reflects any change made
        /// through SetSmallWindowButtonVisible as well.
        /// </summary>
        public bool IfShowSmallWindowButton
        {
            get { return (_btnSmallWindow.Visibility.Equals(Visibility.Visible)); }
            set { SetSmallWindowButtonVisible(value); }
        }

        public bool IfShowTitlePanel
        {
            get { return (_titlePanel.Visibility.Equals(Visibility.Visible)); }
            set { SetTitlePanelVisible(value); }
        }

        // remove dependency to be abled to be individual widget 
        public override bool isLogicSealMember { get { return true; } set { } }
        public bool ShowLeftMenuLabel { get => true; set { } }
        public string RadioGroupName { get; set; }

        /// <summary>
        /// These range labels fill the combo box, name the right-click menu items and are compared
        /// as text in OnWatchRangeChanged to pick a WatchRange.
        /// </summary>
        private static readonly string FuturesRange = "期货";
        private static readonly string OptionRange = "期权";
        private static readonly string AllRange = "全部";
        private static readonly string OtherRange = "其他";
        /// <summary>
        /// Static and set in CreateDefaultLayout. It is the divisor for the row count in
        /// WatchAssistWidget_SizeChanged, so it must be set before the first size change.
        /// </summary>
        private static double _rowHeight;
        /// <summary>
        /// Cache of filtered events. Pushes are appended at the end and older history is inserted
        /// at the front, so the newest rows are shown when FirstIndex is count minus _viewCount.
        /// </summary>
        private List<WatchAssistItemDataModel> _allDataList = new List<WatchAssistItemDataModel>();
        private WatchAssistDataManage _dataManage { get => WatchAssistDataManage.GetInstance(); }
        private Security _currentSecurity = Security.BadSecurity;
        /// <summary>
        /// Guards FirstIndex updates, filtering in GetNeedItemDataList and the appends in
        /// UpdatePushData.
        /// </summary>
        private object _sync = new();
        private List<DataPushJob> _pushJobs = new List<DataPushJob>();
        private List<WatchPanel> _panelesList = new();
        private WrapPanelHotKeyControl _wrapMainPanel = new() { Orientation = Orientation.Vertical, Focusable = true };
        private DockPanel _mainPanel = new();
        /// <summary>
        /// Number of visible cells, rows times columns, recomputed on every size change. It is also
        /// the page size for PageUp and PageDown.
        /// </summary>
        private int _viewCount;
        /// <summary>
        /// Minimum column width. The widget adds another column each time its width fits one more
        /// of these.
        /// </summary>
        private double _sigWidth = 250;
        private Label _lab = new Label
        {
            BorderThickness = ThickNessHelper.zero,
            Background = Brushes.Transparent,
            Height = 22,
            Content = "短线精灵",
            FontSize = Theme.Fonts[FontKeys.Smallest],
            Padding = new Thickness(0, 2, 0, 2),
            Margin = new Thickness(8, 1, 0, 0)
        };
        private TransparentButton _btnSetting = new() { Padding = new Thickness(2), Content = new WeldalioIcon("GeometryGroup.SysSetting.Settings"), Focusable = false, Width = 30, ToolTip = "设置" };
        private TransparentButton _btnSmallWindow = new() { Padding = new Thickness(2), Content = new WeldalioIcon("GeometryGroup.MiniBoard"), Focusable = false, Width = 30, ToolTip = "小窗助手" };
        private ComboBox _watchAssistCombo = new ComboBox { Height = 18, FontSize = 12, Background = Brushes.Transparent };

        private DiyMenuItem _futuresRange;
        private DiyMenuItem _optionRange;
        private DiyMenuItem _allRange;


        private WeldalioIcon _iconStart = new WeldalioIcon("GeometryGroup.DetailsStart") { Width = 21, Height = 21, Margin = new Thickness(0, -1, 0, 0) };
        private WeldalioIcon _iconStop = new WeldalioIcon("GeometryGroup.DetailsStop") { Width = 21, Height = 21, Margin = new Thickness(0, -1, 0, 0) };
        private TransparentButton _btnStartOrStop = new() { Padding = new Thickness(2), Content = new WeldalioIcon("GeometryGroup.DetailsStop") { Width = 21, Height = 21, Margin = new Thickness(0, -1, 0, 0) }, Focusable = false, Width = 30, ToolTip = "停止" };
        /// <summary>
        /// True while monitoring runs. When false, the push subscriptions are cancelled and new
        /// data no longer scrolls the view.
        /// </summary>
        private bool _ifStart = true;
        /// <summary>
        /// Read under _checkPush by ShowDataToView. While false, that method stops refreshing rows.
        /// </summary>
        private bool _isNeedUpdate = true;
        private object _checkPush = new();
        private int _firstIndex;
        private DockPanel _titlePanel = new() { Margin = new Thickness(0, 0, 0, 0), Height = 22, LastChildFill = false };
        private StackPanel _headerStack = new StackPanel() { Orientation = Orientation.Horizontal };
        private Border _border = new Border();

        /// <summary>
        /// Serializes the check-and-set of _ifFinishRequest, so only one older-history request can
        /// run at a time.
        /// </summary>
        private readonly AsyncLock _syncUp = new AsyncLock();
        /// <summary>
        /// Serializes DoAllSubscribe, so the cancel-then-resubscribe sequence of one call never
        /// interleaves with another.
        /// </summary>
        private readonly AsyncLock _syncSubscribe = new AsyncLock();
        /// <summary>
        /// Row whose name last opened the mini trend popup. It is used to skip reopening the popup
        /// for the same row.
        /// </summary>
        private WatchPanel _preWatchPanel = null;
        /// <summary>
        /// Upper bound of _allDataList while monitoring runs, and the scan limit in
        /// SetEndTimeStamp.
        /// </summary>
        private int _cacheCount = 1000;
        /// <summary>
        /// False while an older-history request from DoKeyUp is in flight.
        /// </summary>
        private bool _ifFinishRequest = true;
        /// <summary>
        /// Timestamps written by SetEndTimeStamp and passed as end bounds when older history is
        /// requested. Realtime rows and delayed rows each keep their own stamp.
        /// </summary>
        private string _firstStartStamp = string.Empty;
        private string _firstEndStamp = string.Empty;
        private string _firstDelayedStartStamp = string.Empty;
        private string _firstDelayedEndStamp = string.Empty;
        /// <summary>
        /// Settings initialization started in InitFuturesWatchAssist. InitData waits for it before
        /// its first request so that filtering uses loaded settings.
        /// </summary>
        private Task _initFilterFinish;

        public bool set_border_thickness
        {
            set
            {
             
            }
            get { return true; }
        }

        /// <summary>
        /// The getter always returns true. The setter only turns the column headers and frame on,
        /// and never hides them again.
        /// </summary>
        public bool Isrank
        {
            get
            {
                return true;
            }
            set
            {
                if (value)
                {
                    // A visible header stack makes WatchAssistWidget_SizeChanged reserve 37 pixels
                    // of height and 14 of width for the headers and frame.
                    _headerStack.Visibility = System.Windows.Visibility.Visible;
                    _border.BorderThickness = new Thickness(1, 1, 1, 1);
                    _border.SetBorderBrushKey(BrushKeys.L3);
                }
            }
        }

        /// <summary>
        /// Changing the range drops every cached row and clears the panels before asking the base
        /// widget to restart the feed. Setting the same value again does nothing.
        /// </summary>
        public WatchRange WatchRange
    {
      get
      {
        return this._watchRange;
      }
      set
      {
        if (this._watchRange == value)
          return;
        this._watchRange = value;
        this._allDataList.Clear();
        this.ClearAllRowData();

        base.RestartDataFeed();
      }
    }

    /// <summary>
    /// The setter clamps the value so the view never starts past the last full page, then redraws.
    /// For example, with 50 rows and _viewCount 20, a request for 45 becomes min(45, 30) = 30. With
    /// 10 rows, min(v, -10) is clamped up to 0.
    /// </summary>
    private int FirstIndex
        {
            get => _firstIndex;
            set
            {
                lock (_sync)
                {
                    _firstIndex = Math.Max(0, Math.Min(value, _allDataList.Count - _viewCount));
                    ShowDataToView(_firstIndex, _allDataList);
                }


            }
        }

        /// <summary>
        /// Setting the security also jumps the view to the newest page of events.
        /// </summary>
        public Security security
        {
            get
            {
                return _currentSecurity;
            }

            set
            {
                _currentSecurity = value;
                FirstIndex = GetCurrentDataCount() - _viewCount;
            }
        }

        public bool IsDescending { get; set; }

        private WatchRange _watchRange;
        /// <summary>
        /// The settings window singleton is read once and its value discarded. _rowHeight is
        /// computed in CreateDefaultLayout before SizeChanged is hooked, because the size handler
        /// divides by it.
        /// </summary>
        public FuturesWatchAssistWidget()
        {
            _ = WatchAssistSettingWindow.Instance;
            Child = CreateDefaultLayout();
            InitFuturesWatchAssist();

            this.SizeChanged += WatchAssistWidget_SizeChanged;
            this.MouseDown += OnMouseDoubleClick;
            _wrapMainPanel.PreviewMouseLeftButtonDown += OnMouseLeftButtonDown;
            _wrapMainPanel.PreviewKeyDownAction += WrapMainPanelHotKeyHandle;
            _wrapMainPanel.PreviewMouseWheel += WrapMainPanel_PreviewMouseWheel;
            _wrapMainPanel.LostFocus += WatchAssistWidget_LostFocus;
            Loaded += OnAssistLoaded;
            _wrapMainPanel.MouseMove += WrapMainPanelOnMouseMove;
            _wrapMainPanel.MouseLeave += WrapMainPanel_MouseLeave;

            SetSmallWindowButtonVisible(false);
            SetTitlePanelVisible(true);

            //最小化时有订阅通知刷新界面可能会出现问题，先把市场相关的订阅拿走，有需要再放回来
            Jalsavan.Sdk.DistributedEventBus.Instance.Subscribe<MarketChangedArg>(this.OnMarketChanged);
        }

        /// <summary>
        /// Only a non-empty market string triggers a resubscribe, and only while monitoring runs.
        /// DoAllSubscribe cancels the old jobs first.
        /// </summary>
        private void OnMarketChanged(MarketChangedArg arg)
        {
            // Every non-empty market change re-subscribes all markets while monitoring runs.
            if (_ifStart && !String.IsNullOrEmpty(arg.MarketString))
            {
                DoAllSubscribe();
            }
        }

        private void TipBorder_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            lock (_sync)
            {
                if (!_ifStart)
                    StartOrStopPreviewMouseLeftButtonUp(null, null);
                FirstIndex = GetCurrentDataCount() - _viewCount;
            }
        }

        /// <summary>
        /// Unhooks itself so the command handler is attached once. It waits for Loaded because the
        /// owner window is looked up from the visual tree.
        /// </summary>
        private void OnAssistLoaded(object sender, RoutedEventArgs e)
        {
            Loaded -= OnAssistLoaded;
            ConsoleCommands.keyboard_elf_result_cast.GetCommandBinding(this.GetOwnerWindow()).Executed += OnKeyBoardElfResultExecuted;
        }

        /// <summary>
        /// A keyboard-elf result becomes the current security, which scrolls the view to the newest
        /// events.
        /// </summary>
        private void OnKeyBoardElfResultExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            KeyboardElfResultCastArgs arg = e.Parameter as KeyboardElfResultCastArgs;
            var newSecurity = arg.NewSecurity;
            security = newSecurity;
        }

        /// <summary>
        /// Removes the focus highlight from the selected row when the panel loses keyboard focus,
        /// and marks the event handled so it does not bubble.
        /// </summary>
        private void WatchAssistWidget_LostFocus(object sender, RoutedEventArgs e)
        {
            var index = GetIndex();
            if (index >= 0)
            {
                _panelesList[index].UnFocus();
            }
            e.Handled = true;
        }

        /// <summary>
        /// A negative Delta scrolls down and a positive one scrolls up. The step is the system
        /// wheel length capped at _viewCount - 1, so one notch never skips a whole page. For
        /// example, 3 lines with _viewCount 2 gives a step of 1.
        /// </summary>
        private void WrapMainPanel_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            int keyNum = e.Delta < 0 ? 26 : 24;
            int scrollWheelLength = Helpers.GetSystemScrollWheelLength();
            if (scrollWheelLength >= _viewCount)
                scrollWheelLength = _viewCount - 1;
            if (keyNum == 24)
            {
                // Up
                DoKeyUp(scrollWheelLength);
            }
            else
            {
                // Down
                DoKeyDown(scrollWheelLength);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Every key that reaches this handler ends up marked handled. Unlisted keys return early
        /// without moving the selection.
        /// </summary>
        private void WrapMainPanelHotKeyHandle(HotkeyEnum hotkeyEnum, object sender, KeyEventArgs e)
        {
            //屏蔽光标移动到组件空白区域产生的控制台引导键的冒泡
            //光标移到组件空白区域后左右键不能指定合约上屏和显示行情界面
            //修改：标记e.Hangled=true就不执行到下边的快捷键响应了
            if (e.Key == Key.Left || e.Key == Key.Right)
                e.Handled = true;

            if (e.Key == Key.PageUp)
                DoKeyUp(_viewCount);
            else if (e.Key == Key.PageDown)
                DoKeyDown(_viewCount);
            else if (e.Key == Key.Up)
                DoKeyUp(1);
            else if (e.Key == Key.Down)
                DoKeyDown(1);
            else
            {
                e.Handled = true;
                return;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Splits the space into a grid of cells. For example, with height 400, _rowHeight 20,
        /// width 600 and _sigWidth 250, this gives 20 rows, 2 columns, _viewCount 40 and cells of
        /// 300 by 20. A zero-width result still gets one column.
        /// </summary>
        private void WatchAssistWidget_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var height = _headerStack.IsVisible ? (ActualHeight - _titlePanel.ActualHeight - 37) : (ActualHeight - _titlePanel.ActualHeight - 1);
            var width = _headerStack.IsVisible ? (ActualWidth - 14) : ActualWidth;

            if (height <= 0 || width <= 0)
                return;
            int rows = (int)(height / _rowHeight);
            int columns = (int)(width / _sigWidth) == 0 ? 1 : (int)(width / _sigWidth);
            if (rows <= 0 || columns <= 0)
                return;
            _viewCount = (int)(height / _rowHeight);
            double itemWidth = width / columns;
            double itemHeight = height / rows;
            _viewCount = rows * columns;
            _wrapMainPanel.ItemWidth = itemWidth;
            _wrapMainPanel.ItemHeight = itemHeight;
            // Rebuilds one header per column, so the header widths follow the new cell width.
            _headerStack.Children.Clear();
            for (int index = 0; index < columns; index++)
            {
                var header = new WatchAssistHeader()
                {
                    Width = itemWidth
                };
                _headerStack.Children.Add(header);
            }

            if (_viewCount < 0)
                return;
            // Panels are created only when more are needed and never removed. Spare panels are
            // collapsed and given Index -1, so GetIndex and the scroll code only see visible rows.
            if (_viewCount > _panelesList.Count)
            {
                Helpers.LoopAction(_viewCount - _panelesList.Count, () =>
                {
                    WatchPanel panel = new WatchPanel();
                    _panelesList.Add(panel);
                    _wrapMainPanel.Children.Add(panel);
                });
            }
            int value = 0;
            foreach (var panel in _panelesList)
            {
                if (value < _viewCount)
                {
                    panel.Visibility = Visibility.Visible;
                    panel.Index = value;
                }
                else
                {
                    panel.Visibility = Visibility.Collapsed;
                    panel.Index = -1;
                }
                value++;
            }
            // After a resize, the view jumps back to the newest page, which FirstIndex clamps.
            FirstIndex = GetCurrentDataCount() - _viewCount;
        }

        /// <summary>
        /// The first visible panel under the mouse gets the focus and opens the mini trend popup.
        /// Every other visible panel is unfocused, so at most one row stays selected.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var isFocus = false;
            var index = GetIndex();
            if (index >= 0)
            {
                _panelesList[index].UnFocus();
            }
            // Focus moves to the wrap panel so the arrow and page keys reach
            // WrapMainPanelHotKeyHandle.
            _wrapMainPanel.Focus();
            var p = Mouse.GetPosition(this);
            foreach (WatchPanel panel in _panelesList)
            {
                if (panel.Visibility == Visibility.Visible)
                {
                    var p2 = panel.TranslatePoint(new Point(0, 0), this);
                    if (panel.InputHitTest(new Point(p.X - p2.X, p.Y - p2.Y)) != null && !isFocus)
                    {
                        panel.SetFocus();
                        isFocus = true;

                        PopupWindowOpenOrClose(panel.FullCode, panel);
                    }
                    else
                    {
                        panel.UnFocus();
                    }
                }
            }
        }

        //用户双击全部列表应该显示该合约详情
        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a double click continues, and single clicks fall through to
            // OnMouseLeftButtonDown.
            if (e.ClickCount < 2) return;
            var p = Mouse.GetPosition(this);
            foreach (WatchPanel panel in _panelesList)
            {
                if (panel.Visibility == Visibility.Visible)
                {
                    var p2 = panel.TranslatePoint(new Point(0, 0), this);

                    if (panel.InputHitTest(new Point(p.X - p2.X, p.Y - p2.Y)) != null)
                    {
                        _wrapMainPanel.Focus();
                        
                        KeyboardElfResultCastArgs arg = new KeyboardElfResultCastArgs();
                        arg.NewSecurity = Security.FromString(panel.FullCode);
            
                        // The scroll position is saved and restored around the navigation, so
                        // opening the quotation page keeps the list where it was.
                        int firstIndex = FirstIndex;
                        // Navigation is skipped when the clicked code cannot be parsed or is
                        // already the current security.
                        if (!Security.IsNullOrBad(arg.NewSecurity) && (panel.FullCode != _currentSecurity.ToString()))
                        {
                            LayoutWindow parentWindow = this.GetOwnerWindow();
                            parentWindow.MainWidget.GotoPage(PageNames.QuotationPage);
                            ConsoleCommands.keyboard_elf_result_cast.ExecuteCommand(arg, parentWindow);
                        }

                        FirstIndex = firstIndex;
                    }
                }
            }
            e.Handled = true; 
        }

        /// <summary>
        /// Runs for every pushed message. The response is parsed off the UI thread, then the rows
        /// are filtered and appended on the dispatcher. Errors are logged and the push is dropped.
        /// </summary>
        private async void PushJob_Pushed(DataPushJob pushJob, DataResponse dataResponse)
        {
            List<WatchAssistItemDataModel> dataList;
            try
            {
                UnusualEventReplyData eventReplyData = new UnusualEventReplyData(dataResponse as DataResponseV3);
                dataList = await _dataManage.PushInitDataAsync(eventReplyData);
            
                if (_isNeedUpdate)
                    _isNeedUpdate = false;
                else
                    _isNeedUpdate = true;
                // The append runs on the UI thread because it updates WatchPanel controls.
                // _isNeedUpdate is set back to true under _checkPush first, so the redraw in
                // UpdatePushData is not skipped.
                await this.Dispatcher.BeginInvoke(() =>
                {
                    lock (_checkPush)
                        _isNeedUpdate = true;
                    if (dataList.Count > 0)
                        UpdatePushData(dataList);
                });
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError($"{nameof(FuturesWatchAssistWidget)} PushJob_PushedError:{e}");
            }
        }

        /// <summary>
        /// Only a hit on a TextLabel tagged "NameLab" inside a WatchPanel counts as hovering a
        /// contract name. A row with no code closes any open popup instead of opening one.
        /// </summary>
        private void WrapMainPanelOnMouseMove(object sender, MouseEventArgs e)
        {
            var pointerLocation = e.GetPosition(_wrapMainPanel as FrameworkElement);
            var target = _wrapMainPanel.InputHitTest(pointerLocation);

            //当鼠标移动到行情列表控件上，行情列表控件所在的载体控件_wrapMainPanel相应鼠标事件
            if (target != null)
            {
                bool isLeft = false;
                TextLabel nameLab = Helpers.GetNearestParentWithType<TextLabel>(
                    target as DependencyObject);
                if (nameLab != null && nameLab.Tag != null && !string.IsNullOrEmpty(nameLab.Tag.ToString())
                    && nameLab.Tag.ToString().Equals("NameLab"))
                    isLeft = true;
                WatchPanel nearestParentWithType = Helpers.GetNearestParentWithType<WatchPanel>(target as DependencyObject);
                //如果鼠标在合约名称控件上，则打开导行窗口；
                if (isLeft && nearestParentWithType != null)
                {
                    //如果移开的合约名称控件和移入的合约名称控件是同一个控件时，不处理
                    if (nearestParentWithType == _preWatchPanel && MiniTrendWindowPopupManager.Instance.IsPopupOpened())
                        return;

                    //这里加非空判断是为了解决载入行情界面时弹出导图显示加载中问题，因为没有_preWatchPanel控件，e.GetPosition(_preWatchPanel)获取的值X == -1导致M-阅读界面弹出闪现加载中无法显示后续内容
                    if (_preWatchPanel != null)
                    {
                        if (e.GetPosition(_preWatchPanel).X == -1)
                            return;
                    }
                    if (string.IsNullOrEmpty(nearestParentWithType.FullCode))
                    {
                        if (MiniTrendWindowPopupManager.Instance.IsPopupOpened())
                        {
                            MiniTrendWindowPopupManager.Instance.ClosePopup();
                        }
                        return;
                    }
                    PopupWindowOpenOrClose(nearestParentWithType.FullCode, nearestParentWithType);
                    _preWatchPanel = nearestParentWithType;
                }
            }
            MiniTrendWindowPopupManager.Instance.ClosePopup();
        }

        /// <summary>
        /// Passes the selected label text to OnWatchRangeChanged, which turns it into a WatchRange.
        /// </summary>
        private void WatchAssistCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnWatchRangeChanged((_watchAssistCombo.SelectedItem).ToString());
        }

        private void SmallWindowPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            AppService.ConsoleEvent.InvokeOpenSmallWindow(1);
        }

        /// <summary>
        /// Toggles monitoring. Stopping cancels every push job. Starting jumps to the end of the
        /// cache and resubscribes all markets. The icon and tooltip are switched, and
        /// SetDiyMenuItem reuses the tooltip in its menu text.
        /// </summary>
        private void StartOrStopPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_ifStart)
            {
                _ifStart = false;
                _btnStartOrStop.Content = _iconStart;
                _btnStartOrStop.ToolTip = "开始";
                CancleAllRequestAndSubscriptor();
            }
            else
            {
                _ifStart = true;
                _btnStartOrStop.Content = _iconStop;
                _btnStartOrStop.ToolTip = "停止";
                FirstIndex = _allDataList.Count - 1;
                DoAllSubscribe();
            }
        }

        /// <summary>
        /// Opens the shared settings window at the page for the current range, or focuses it if it
        /// is already shown.
        /// </summary>
        private void SettingPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            WatchAssistSettingWindow settingWindow = WatchAssistSettingWindow.Instance;
            settingWindow.GotoMenuContent(_watchRange);
            if (settingWindow.Visibility == Visibility.Visible)
            {
                settingWindow.Focus();
            }
            else
            {
                settingWindow.Show();
            }
            settingWindow.NeedShowWindow = true;
        }

        #region RightMenuItem
        /// <summary>
        /// Each read builds a fresh menu, so the check marks and the start or stop label follow the
        /// current state.
        /// </summary>
        public List<DiyMenuItem> MenuItems
        {
            get => SetDiyMenuItem();
            set { }
        }

        /// <summary>
        /// Checks exactly one range item. Any header other than the option or all labels is treated
        /// as futures.
        /// </summary>
        private void WatchRangeMenuItemClick(object sender)
        {
            if (sender is DiyMenuItem item)
            {
                var header = item.Header;
                if (header == OptionRange)
                {
                    _futuresRange.IsChecked = false;
                    _optionRange.IsChecked = true;
                    _allRange.IsChecked = false;
                }
                else if (header == AllRange)
                {
                    _futuresRange.IsChecked = false;
                    _optionRange.IsChecked = false;
                    _allRange.IsChecked = true;
                }
                else
                {
                    _futuresRange.IsChecked = true;
                    _optionRange.IsChecked = false;
                    _allRange.IsChecked = false;
                }
                OnWatchRangeChanged(header);
            }
        }

        /// <summary>
        /// Any text other than the option or all labels maps to Futures, including the OtherRange
        /// label.
        /// </summary>
        private void OnWatchRangeChanged(string type)
        {
            if (type == OptionRange)
            {
                WatchRange = WatchRange.Option;
            }
            else if (type == AllRange)
                WatchRange = WatchRange.All;
            else
            {
                WatchRange = WatchRange.Futures;
            }
        }

        private void WrapMainPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            MiniTrendWindowPopupManager.Instance.ClosePopup();
        }

        #endregion

        /// <summary>
        /// The three range items are rebuilt here and stored in fields, so WatchRangeMenuItemClick
        /// can update their check marks later.
        /// </summary>
        private List<DiyMenuItem> SetDiyMenuItem()
        {
            var result = new List<DiyMenuItem>();
            List<DiyMenuItem> rangeItems = new List<DiyMenuItem>();
            _futuresRange = new DiyMenuItem(FuturesRange, _watchRange == WatchRange.Futures, () => WatchRangeMenuItemClick(_futuresRange));
            _optionRange = new DiyMenuItem(OptionRange, _watchRange == WatchRange.Option, () => WatchRangeMenuItemClick(_optionRange));
            _allRange = new DiyMenuItem(AllRange, _watchRange == WatchRange.All, () => WatchRangeMenuItemClick(_allRange));

            rangeItems.Add(_futuresRange);
            rangeItems.Add(_optionRange);
            rangeItems.Add(_allRange);

            result.Add(new DiyMenuItem("监控范围", false, null, rangeItems));

            // The label starts with the current tooltip of the start or stop button, so it names
            // the action that a click would take.
            result.Add(new DiyMenuItem(_btnStartOrStop.ToolTip?.ToString() + "监控", false, () => StartOrStopPreviewMouseLeftButtonUp(null, null)));
            result.Add(new DiyMenuItem("参数设置", false, () => SettingPreviewMouseLeftButtonUp(null, null)));

            return result;
        }

        /// <summary>
        /// Stops every push job and empties the list, so later subscriptions start from an empty
        /// set.
        /// </summary>
        private void CancleAllRequestAndSubscriptor()
        {
            if (_pushJobs == null)
                return;
            _pushJobs.Stop();
            _pushJobs?.Clear();
        }

        /// <summary>
        /// Fills visible row i from dataList[cacheIndex + i] and clears any remaining rows. Before
        /// each row it checks _isNeedUpdate, so a refresh already in progress stops once that flag
        /// turns false.
        /// </summary>
        private void ShowDataToView(int cacheIndex, List<WatchAssistItemDataModel> dataList)
        {
            if (_panelesList.Count <= 0) return;
            var dataCount = dataList.Count;
            lock (_checkPush)
            {
                if (!_isNeedUpdate) return;
            }

            for (int index = 0; index < _viewCount; index++)
            {
                lock (_checkPush)
                {
                    if (!_isNeedUpdate) break;;
                }

                if (index >= _panelesList.Count) continue;
                WatchPanel panel = _panelesList[index];
                if (index < dataCount)
                    UpdatePanel(dataList[index + cacheIndex], panel);
                else
                    panel.ClearAll();
            }
        }

        /// <summary>
        /// Moves the selection up by count rows. When the first row is focused at the very top of
        /// the cache, it requests older history instead and prepends it. If the cache is empty, it
        /// loads a fresh first page.
        /// </summary>
        private async Task DoKeyUp(int count)
        {
            var currentIndex = GetIndex();
            if (currentIndex < 0) return;

            if (FirstIndex == 0 && currentIndex == 0)
            {
                // The flag is checked once without the lock as a fast exit, and again inside
                // _syncUp so two key presses cannot start two requests.
                if (!_ifFinishRequest) return;
                using (await _syncUp.LockAsync())
                {
                    if (!_ifFinishRequest) return;
                    _ifFinishRequest = false;
                }

                try
                {
                    if (_allDataList.Count > 0)
                    {
                        // The end stamps come from the front of the cache, so the request returns
                        // only events older than the rows already held.
                        SetEndTimeStamp();
                        var result = await _dataManage.DoAllRequest(string.Empty, _firstEndStamp, string.Empty, _firstDelayedEndStamp);// _firstStartStamp 这个timestamp不起作用
                        var needList = await GetNeedItemDataList(result.Datas, _watchRange);
                        if (needList.Count > 0)
                        {
                            AddNeedDataToList(false, needList);
                            // The view is placed just above the old top row. For example, with 30
                            // older rows prepended and count 1, FirstIndex becomes 29 and the old
                            // top row is now at view index 1.
                            if (needList.Count >= count)
                            {
                                FirstIndex = needList.Count - count;
                            }
                            else
                            {
                                FirstIndex = currentIndex;
                            }
                        }
                    }
                    else
                    {
                        var result = await _dataManage.DoAllRequest(string.Empty, string.Empty);
                        var needList = await GetNeedItemDataList(result.Datas, _watchRange);
                        AddNeedDataToList(true, needList);
                        FillDataToTable();
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Quote.LogError($"{nameof(FuturesWatchAssistWidget)} DoKeyUpError:{e}");
                }
                finally
                {
                    // The flag is reset on every path, so later up presses at the top still work.
                    _ifFinishRequest = true;
                }
                // Focus goes back to the first row once the request ends, whatever its result.
                _panelesList[0].SetFocus();
            }
            else
            {
                // For example, focus at row 5 with count 3 moves to row 2. Focus at row 1 with
                // count 3 scrolls FirstIndex back by 3 and focuses row 0.
                var index = currentIndex - count;
                if (index >= 0 && index < _panelesList.Count)
                {
                    _panelesList[currentIndex].UnFocus();
                    _panelesList[index].SetFocus();
                    PopupWindowOpenOrClose(_panelesList[index].FullCode, _panelesList[index]);
                }
                else
                {
                    FirstIndex -= count;
                    _panelesList[currentIndex].UnFocus();
                    _panelesList[0].SetFocus();
                    PopupWindowOpenOrClose(_panelesList[0].FullCode, _panelesList[0]);
                }
            }
        }

        /// <summary>
        /// Clears all four stamps, then walks the front of the cache, at most _cacheCount rows. It
        /// keeps the time of the first delayed row and of the first realtime row, each minus 1 ms
        /// so the boundary row is not fetched again. It stops once both are found or the cache
        /// ends.
        /// </summary>
        private void SetEndTimeStamp()
        {
            _firstStartStamp = string.Empty;
            _firstEndStamp = string.Empty;
            _firstDelayedStartStamp = string.Empty;
            _firstDelayedEndStamp = string.Empty;
            var isEndSet = false;
            var isDelayedSet = false;
            for (int index = 0; index < _cacheCount; index++)
            {
                if (index >= _allDataList.Count) return;
                if (!isDelayedSet && !string.IsNullOrEmpty(_allDataList[index].DelayedTime))
                {
                    _firstDelayedEndStamp = _allDataList[index].Time.AddMilliseconds(-1).ConvertDateTimeToMicroSecondsStamp().ToString();
                    isDelayedSet = true;
                }
                else if (!isEndSet && string.IsNullOrEmpty(_allDataList[index].DelayedTime))
                {
                    _firstEndStamp = _allDataList[index].Time.AddMilliseconds(-1).ConvertDateTimeToMicroSecondsStamp().ToString();
                    isEndSet = true;
                }
                if ((isEndSet, isDelayedSet) == (true, true))
                    return;
            }

        }

        /// <summary>
        /// An empty code only closes an already open popup. A non-empty code opens the small trend
        /// popup anchored at the given control.
        /// </summary>
        private void PopupWindowOpenOrClose(string codeStr, Control control)
        {
            if (!string.IsNullOrEmpty(codeStr))
            {
                MiniTrendWindowPopupManager.Instance.ShowPopUpWindow(Security.FromString(codeStr), control, MiniTrendWindowPopupManager.PopupStyle.SmallIndexControl);
            }
            else if (MiniTrendWindowPopupManager.Instance.IsPopupOpened())
            {
                {
                    MiniTrendWindowPopupManager.Instance.ClosePopup();
                }
            }
        }

        /// <summary>
        /// Moves the selection down by count. If that would pass the last visible cell, the view
        /// scrolls by count and the last cell is focused. For example, focus 18, count 5 and
        /// _viewCount 20 gives 23 ≥ 20, so FirstIndex rises by 5 and row 19 is focused.
        /// </summary>
        private void DoKeyDown(int count)
        {
            var index = GetIndex();
            if (index < 0) return;
            var resultValue = index + count;
            if (resultValue < _viewCount)
            {
                _panelesList[index].UnFocus();
                _panelesList[resultValue].SetFocus();
                PopupWindowOpenOrClose(_panelesList[resultValue].FullCode, _panelesList[resultValue]);
            }
            else
            {
                FirstIndex += count;
                _panelesList[index].UnFocus();
                _panelesList[_viewCount - 1].SetFocus();
                PopupWindowOpenOrClose(_panelesList[_viewCount - 1].FullCode, _panelesList[_viewCount - 1]);
            }

        }

        private int GetCurrentDataCount()
        {
            return _allDataList.Count;
        }

        /// <summary>
        /// Builds the title bar and panel layout and hooks the buttons. It also starts loading the
        /// filter settings without waiting, and InitData waits for that task later.
        /// </summary>
        private void InitFuturesWatchAssist()
        {
            _titlePanel.SetBackgroundKey(BrushKeys.F3);
            _watchAssistCombo.Items.Add(FuturesRange);
            _watchAssistCombo.Items.Add(OptionRange);
            _watchAssistCombo.Items.Add(AllRange);
            // Selecting index 0 before SelectionChanged is hooked sets the default label without
            // changing WatchRange.
            _watchAssistCombo.SelectedIndex = 0;

            _btnSmallWindow.PreviewMouseLeftButtonUp += SmallWindowPreviewMouseLeftButtonUp;
            _btnStartOrStop.PreviewMouseLeftButtonUp += StartOrStopPreviewMouseLeftButtonUp;
            _btnSetting.PreviewMouseLeftButtonUp += SettingPreviewMouseLeftButtonUp;
            _watchAssistCombo.SelectionChanged += WatchAssistCombo_SelectionChanged;

            // In a DockPanel, docking takes effect in the order children are added, so the title
            // bar and headers are placed above the wrap panel.
            DockPanel.SetDock(_titlePanel, Dock.Top);
            DockPanel.SetDock(_headerStack, Dock.Top);
            DockPanel.SetDock(_wrapMainPanel, Dock.Bottom);
            DockPanel.SetDock(_lab, Dock.Left);
            DockPanel.SetDock(_btnSetting, Dock.Right);
            DockPanel.SetDock(_btnSmallWindow, Dock.Right);
            DockPanel.SetDock(_btnStartOrStop, Dock.Right);
            DockPanel.SetDock(_watchAssistCombo, Dock.Right);
            _headerStack.Visibility = Visibility.Collapsed;

            _titlePanel.Children.Add(_lab);
            _titlePanel.Children.Add(_btnSetting);
            _titlePanel.Children.Add(_btnStartOrStop);
            _titlePanel.Children.Add(_btnSmallWindow);
            _titlePanel.Children.Add(_watchAssistCombo);

            _mainPanel.Children.Add(_titlePanel);
            _mainPanel.Children.Add(_headerStack);
            _mainPanel.Children.Add(_wrapMainPanel);
            _initFilterFinish = _dataManage.InitSettingCache();
        }

        /// <summary>
        /// Sorts and filters the incoming rows under _sync, keeping only those that pass the range
        /// filter. It then looks up display names for all of them in one call. A row keeps its
        /// existing Name when the name cache has no entry for it.
        /// </summary>
        private async Task<List<WatchAssistItemDataModel>> GetNeedItemDataList(List<WatchAssistItemDataModel> orginalList, WatchRange watchRange)
        {
            List<WatchAssistItemDataModel> itemDataList = new List<WatchAssistItemDataModel>();
            lock (_sync)
            {
                _dataManage.SortDataList(orginalList);
                foreach (var newModel in orginalList)
                {
                    if (_dataManage.IsFeedFilterSetting(newModel, watchRange, true))
                        itemDataList.Add(newModel);
                }
            }

            if (itemDataList.Count > 0)
            {
                var nameList = await QuoteFieldCache.Instance.GetQuoteFieldCache(QuoteFields.security_name, itemDataList.Select(p => p.Security).ToList());
                if (nameList != null && nameList.Count > 0)
                {
                    foreach (var data in itemDataList)
                    {
                        if (nameList.ContainsKey(data.Security))
                        {
                            data.Name = nameList[data.Security].SafeToString();
                        }
                    }
                }
            }
            return itemDataList;
        }


        //完成首次请求 显示数据
        private void FillDataToTable()
        {
            FirstIndex = GetCurrentDataCount() - _viewCount;
        }

        //更新行数据
        private void UpdatePanel(WatchAssistItemDataModel data, WatchPanel watchPanel)
        {
            string brush = _dataManage.GetBrush(data.UnusualName.ToString());
            watchPanel.SetData(data.Time.ToString("HH:mm:ss"), data.Name, data.UnusualName.GetDescription(),
                    GetStringNumber(data.UnusualName.ToString(), data), data.FullCode, brush);
            watchPanel.NameLab.ToolTip = data.Name;
        }

        //获得当前行
        private int GetIndex()
        {
            foreach (WatchPanel panel in _panelesList)
            {
                if (panel.IsFocus)
                {
                    return panel.Index;
                }
            }
            return -1;
        }

        //数值格式化
        private string GetStringNumber(string unusualName, WatchAssistItemDataModel model)
        {
            switch (unusualName)
            {
                case "BigSell":
                case "BigBuy":
                case "TopRiseVolumeSlump":
                case "TopFallVolumeSlump":
                case "RiseThan":
                case "FallThan":
                    return $"{(int)model.TransactionAmount}{FindResource(@"Common.Unit.BoardLot")}";
                case "SingleSurge":
                case "SingleSlump":
                case "RiseQuickly":
                case "FallQuickly":
                    return $"{model.TransactionAmount.ToString("F2")}%";
                case "LockTopRise":
                case "UnlockTopRise":
                case "LockTopFall":
                case "UnlockTopFall":
                    return $"{model.TransactionAmount.ToString("F2")}{FindResource(@"Common.Unit.Yuan")}";
                case "RangeVolumeRise":
                case "RangeVolumeFall":
                case "RangeVolumeBalance":
                    return $"{model.TransactionAmount.ToString("F2")}{FindResource(@"Common.Unit.Times")}";
                default:
                    return $"{model.TransactionAmount.ToString("F2")}";
            }
        }

        #region Layout

        //设置默认布局
        private UserControl CreateDefaultLayout()
        {
            // The row height is the height of one character in the smaller theme font plus 2
            // pixels.
            _rowHeight = Helpers.MakeFormattedText("国", Brushes.White, Theme.Fonts[FontKeys.Smaller]).Height + 2; //解决行数显示正好比实际可以显示的少一行的问题
            UserControl contents = new UserControl();

            contents.SetDefaultFontConfig();

            Grid mainGrid = new Grid();
            mainGrid.Children.Add(_mainPanel);
            // The border wraps the whole content so that Isrank can add a frame around it later.
            _border.Child = mainGrid;
            contents.Content = _border;
            return contents;
        }
        #endregion

        /// <summary>
        /// Appends the rows that pass the filter. While monitoring runs and the cache passes
        /// _cacheCount, the oldest half is dropped. For example, at 1001 rows the first 500 are
        /// removed and 501 remain. The view then follows the newest page, but only while monitoring
        /// runs.
        /// </summary>
        private async Task UpdatePushData(List<WatchAssistItemDataModel> dataList)
        {
            var needList = await GetNeedItemDataList(dataList, _watchRange);
            foreach (var model in needList)
            {
                lock (_sync)
                {
                    _allDataList.Add(model);
                    if (_allDataList.Count > _cacheCount && _ifStart)
                        _allDataList.RemoveRange(0, _cacheCount / 2);
                }
            }
            if (_ifStart)
                FirstIndex = GetCurrentDataCount() - _viewCount;
        }

        /// <summary>
        /// Cancels any old subscriptions, waits for the settings to load, requests the first page
        /// of history, filters it into the emptied cache, shows the newest page and subscribes.
        /// Subscribing comes last so history is already in place before pushes are appended.
        /// </summary>
        private async void InitData()
        {
            CancleAllRequestAndSubscriptor();
            if (_initFilterFinish != null && !_initFilterFinish.IsCompleted)
                await _initFilterFinish;
            var result = await _dataManage.DoAllRequest(string.Empty, string.Empty);

            var needList = await GetNeedItemDataList(result.Datas, _watchRange);
            // The history replaces any rows already cached, so a restart does not list events
            // twice.
            _allDataList.Clear();
            AddNeedDataToList(true, needList);
            FillDataToTable();
            await DoAllSubscribe();
        }

        /// <summary>
        /// Appending keeps push order. Inserting older history at the front re-sorts the whole
        /// cache with the data manager's ordering.
        /// </summary>
        private void AddNeedDataToList(bool isAddLast, List<WatchAssistItemDataModel> dataList)
        {
            if (dataList.Count <= 0) return;
            if (isAddLast)
                _allDataList.AddRange(dataList);
            else
            {
                _allDataList.InsertRange(0, dataList);
                _dataManage.SortDataList(_allDataList);
            }
        }

        /// <summary>
        /// One push job is created for each market of WatchRange.All, whatever range is selected.
        /// The selected range is applied later, when rows are filtered in GetNeedItemDataList.
        /// </summary>
        private async Task DoAllSubscribe()
        {
            using (await _syncSubscribe.LockAsync())
            {
                // Calls run one at a time and the old jobs are cancelled first, so calling this
                // again never leaves duplicate handlers on the same markets.
                CancleAllRequestAndSubscriptor();
                if (IsVisible)// 推送执行在OnAssistLoaded 执行前，this.IsVisible还未true
                {
                    var results = _dataManage.GetMarkets(WatchRange.All);
                    foreach (var market in results)
                    {
                        var pushJob = await DataCenterWrap.SubscribeFuturesWatchAssistEventsV3(market);
                        pushJob.Pushed += PushJob_Pushed;
                        _pushJobs.Add(pushJob);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the content of every panel, including collapsed ones.
        /// </summary>
        private void ClearAllRowData()
        {
            foreach(var panel in _panelesList)
            {
                panel.ClearAll();
            }
        }

        /// <summary>
        /// Acts only when range linking is turned on in the settings window. Selecting the matching
        /// combo item raises SelectionChanged, which changes WatchRange. A description with no
        /// matching item changes nothing.
        /// </summary>
        public void SetWatchAssist(WatchRange watchRange)
        {
            string header = watchRange.GetDescription();
            if (WatchAssistSettingWindow.Instance.GetWatchRangeIsLink())
            {
                foreach (var item in _watchAssistCombo.Items)
                {
                    if (item.ToString().Equals(header))
                    {
                        _watchAssistCombo.SelectedItem = item;
                        return;
                    }
                }
            }
        }

        public void SetSmallWindowButtonVisible(bool ifShow)
        {
            _btnSmallWindow.Visibility = ifShow ? Visibility.Visible : Visibility.Collapsed;
        }
        public void SetTitlePanelVisible(bool ifShow)
        {
            _titlePanel.Visibility = ifShow ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// A stopped widget is switched back to running first, then history is reloaded and the
        /// markets are resubscribed.
        /// </summary>
        public override void StartDataFeed()
        {
            if (!_ifStart)
                this.StartOrStopPreviewMouseLeftButtonUp(null, null);
            InitData();
        }

        public override void StopDataFeed()
        {
            CancleAllRequestAndSubscriptor();
        }

        /// <summary>
        /// Restarts only when the market string has two characters and appears at the second
        /// character of the current security's market text. A null or bad current security skips
        /// the check.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (market.Length==2 && !Security.IsNullOrBad(_currentSecurity) && _currentSecurity.Market.ToString().IndexOf(market) == 1)
            {
                ClearAllRowData();
                base.RestartDataFeed();

            }
        }

        /// <summary>
        /// The command handler is removed only when an owner window can still be found. The
        /// market-change subscription from the constructor is dropped so this widget no longer
        /// receives market-change events.
        /// </summary>
        public override void Dispose()
        {
            var ownerWindow = this.GetOwnerWindow();
            if (ownerWindow != null)
                ConsoleCommands.keyboard_elf_result_cast.GetCommandBinding(ownerWindow).Executed -= OnKeyBoardElfResultExecuted;
            base.Dispose();
            Jalsavan.Sdk.DistributedEventBus.Instance.Unsubscribe<MarketChangedArg>(this.OnMarketChanged);
        }

    }
}
