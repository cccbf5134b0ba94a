/*
 * Shows a pop-up intraday trend chart for one past trading day picked from the daily candle
 * series, beside an order-book tab for some stock markets. Host events arrive through
 * OnNotifyCustomizedEvent. A HistoryData event stores the date, page name, security and overlap
 * cache, then calls ShowHistoryTrend. The first time through, that method builds a static window
 * and a chart group with child functions registered on it, among them a second
 * HistoryTrendManagement. Later calls reuse that UI and only push the new date and security. The
 * window is docked near the owner's bottom-left corner and follows it. PageUp/PageDown step to the
 * neighbouring candle date.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Weldalio.DataVisualization.Interface;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.DataModel.Business;
using System.Windows;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core.Auth.V1;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// Instances play two roles. The one receiving HistoryData opens the pop-up. A second one,
    /// created inside ShowHistoryTrend with IsNeedReverseNotify set, is registered on the pop-up's
    /// chart group, and its NotifyHostEvent feeds that group the selected date and previous-close
    /// values.
    /// </summary>
    public class HistoryTrendManagement : IChartFunction, IOverlapFunction
    {
        /// <summary>
        /// Date shown in the pop-up; PageUp/PageDown replace it with the neighbouring candle date
        /// found by index.
        /// </summary>
        private DateTime _currentDateTime;
        private Security _security;
        private string _currentPageName;
        private WidgetContainer _history_tab;
        private Widget _history;
        public bool IsNeedReverseNotify { get; set; }
        public event ChartNotifyHostEventHandler NotifyHostEvent;
        public ITrendOuterDataProvider trendDataCollection { get; set; }

        public ICandleOuterDataProvider candleDataCollection { get; set; }

        public ITickOuterDataProvider tickDataCollection { get; set; }

        public IGetContainer Containers { get; set; }

        public ComponentType componentType
        {
            get { return ComponentType.HistoryTrend; }
        }

        public List<EventType> NeededEvents { get; set; }

        public IOverlapManager OverlapHandler { get; set; }

        public IOuterDataProvider DataProvider { get; set; }

        /// <summary>
        /// Overlap values per security and time, passed through unchanged into every refresh event
        /// raised by ShowHistoryTrend.
        /// </summary>
        private Dictionary<Security, SortedDictionary<DateTime, Dictionary<Field, FieldValue>>> _overlapValueCacheDic;

        /// <summary>
        /// Holds the no-data label; it sits in _historyGrid on top of the tab container and is
        /// toggled by HandleEmptyLabelVisibility.
        /// </summary>
        private readonly DockPanel _emptyHistoryDockPanel = new DockPanel();
        /// <summary>
        /// Static, so one pop-up is shared by every instance, and the static owner-window handlers
        /// can reach it.
        /// </summary>
        private static WeldalioWindow _historyWindow;
        /// <summary>
        /// Set by FindStatusBar to the first visual whose type name contains the searched text;
        /// once set, later searches stop at once.
        /// </summary>
        private object _statusBarWidget = null;
        private readonly Grid _historyGrid = new Grid();
        private Widget _historyTrendChartGroup;
        /// <summary>
        /// Indexed by (int)DayOfWeek, where Sunday is 0, so entry 0 is the Sunday label.
        /// </summary>
        private readonly string[] Weekdays = new[] { "周日", "周一", "周二", "周三", "周四", "周五", "周六", };
        private HistoryTrendBTSpoints btspoints;
        /// <summary>
        /// Nested instance registered on the pop-up chart group; null until the UI is first built.
        /// </summary>
        private HistoryTrendManagement _historyTrendManagement;
        /// <summary>
        /// Title text rebuilt on every ShowHistoryTrend call and applied both there and in the
        /// window's Loaded handler.
        /// </summary>
        private string _historyInfo;

        /// <summary>
        /// 当行情容器被销毁用来通知其他组件取消跨域或逆向事件
        /// </summary>
        public void RemoveComponent()
        {
            // Only hides; the window object stays alive so the next request reuses it.
            if (_historyWindow != null && _historyWindow.IsVisible)
            {
                _historyWindow.Hide();
            }
        }

        /// <summary>
        /// 注册定制事件状态改变委托
        /// </summary>
        /// <param name="type"></param>
        /// <param name="e"></param>
        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            if (EventType.HistoryData == type)
            {
                HistoryTrendEventArgs args = e as HistoryTrendEventArgs;
                if (args != null)
                {
                    // Events not caused by a double-click only refresh a window that is already
                    // visible; a double-click may open it.
                    if (!args.IsFromDoubleClick)
                    {
                        if (_historyWindow == null || !_historyWindow.IsVisible)
                        {
                            return;
                        }
                    }
                    _currentDateTime = args.HistoryDate;
                    _currentPageName = args.PageName;
                    _security = args.CurrentSecurity;
                    _overlapValueCacheDic = args.OverlapValueCacheDic;
                    ShowHistoryTrend(args.HistoryDate, args.PageName, args.CurrentSecurity,
                        args.OverlapValueCacheDic);
                    // Re-dock after showing, since ShowHistoryTrend may have resized the window.
                    ResetHistoryTrendWindow();
                }
            }

            else if (EventType.MENU_HIDE == type)
            {
                // Reports back to the host whether this component took the hide request: true when
                // it hid the window, false otherwise.
                if ((e as KeyResultArgs).ComponentType == ComponentType.HistoryTrend)
                {
                    if (_historyWindow != null && _historyWindow.IsVisible)
                    {
                        (_historyWindow).Hide();

                        NotifyHostEvent?.Invoke(EventType.MENU_HIDE, null,
                            new KeyResultArgs(ComponentType.HistoryTrend, true));
                    }
                    else
                    {
                        NotifyHostEvent?.Invoke(EventType.MENU_HIDE, null,
                            new KeyResultArgs(ComponentType.HistoryTrend, false));

                    }

                }
            }

            else if (EventType.Menu_Show == type)
            {
                KeyResultArgs args = e as KeyResultArgs;
                if (args.ComponentType == ComponentType.HistoryTrend)
                {
                    // IsDone marks a request already consumed by an earlier handler. When this one
                    // hides the window it sets IsDone, so handlers after it skip the request.
                    if (args.IsDone)
                    {
                        return;
                    }

                    if (_historyWindow != null && _historyWindow.IsVisible)
                    {
                        _historyWindow.Hide();
                        args.IsDone = true;
                        NotifyHostEvent?.Invoke(EventType.Menu_Show, null,
                            new KeyResultArgs(ComponentType.HistoryTrend, true));
                    }
                    else
                    {
                        // With the window not visible, a false reply is sent only when the
                        // incoming args carry Result.
                        if (args.Result)
                        {
                            NotifyHostEvent?.Invoke(EventType.Menu_Show, null,
                                new KeyResultArgs(ComponentType.HistoryTrend, false));
                        }

                    }
                }
            }
            else if (EventType.HeaderEvent == type)
            {
                if (_historyWindow != null && _historyWindow.IsVisible)
                {
                    _historyWindow.Hide();
                }
            }
            else if (EventType.TrendQuote == type)
            {
                // When the trend provider's cached reply has no data, the window is shown,
                // re-docked and the no-data panel is raised; otherwise the panel is collapsed so
                // the chart is seen.
                if (trendDataCollection != null)
                {
                    var cachedData = trendDataCollection.GetCachedTrendRepliedData();
                    if (cachedData == null || cachedData.data == null || cachedData.data.Count == 0)
                    {
                        _historyWindow.Show();
                        ResetHistoryTrendWindow();
                        HandleEmptyLabelVisibility(Visibility.Visible);

                    }

                    else
                    {
                        HandleEmptyLabelVisibility(Visibility.Collapsed);
                    }
                }
            }
            else if (EventType.HistoryTrendOverlapEvent == type)
            {
                // Overlap changes are forwarded to the pop-up chart only while it is visible; on
                // becoming visible it rebuilds overlaps itself via
                // UpdateHistoryTrendChartGroupOverlap.
                if (_historyTrendChartGroup != null && _historyTrendChartGroup.IsVisible)
                {
                    var args = e as VarityOverlappingEventArgs;
                    (_historyTrendChartGroup as IHistoryTrendOverlap)?.RaiseOverlapEvent(args.OverlapType, args);
                }
            }
        }

        /// <summary>
        /// Walks the window content's Grid children and sets the visibility and F1 background on
        /// each DockPanel child, which is how the no-data panel is found.
        /// </summary>
        private void HandleEmptyLabelVisibility(Visibility visible)
        {
            if (_historyWindow != null && _historyWindow.Content != null)
            {
                foreach (var element in (_historyWindow.Content as Grid).Children)
                {
                    if (element is DockPanel dockPanel)
                    {
                        dockPanel.Visibility = visible;
                        dockPanel.Background = Theme.Brushes[BrushKeys.F1];
                    }
                }
            }
        }

        /// <summary>
        /// Docks the window 10 px right of the owner's left edge with its bottom 30 px above the
        /// owner's bottom. Example: owner Top 100, ActualHeight 900, window Height 375 gives Top =
        /// 100 + (900 - 375 - 30) = 595.
        /// </summary>
        private void ResetHistoryTrendWindow()
        {
            double top = _historyWindow.Owner.Top;
            double left = _historyWindow.Owner.Left;
            // For a maximized owner, Top and Left are replaced by the working area of the monitor
            // holding the owner's handle, with Y shifted up by 8.
            if (_historyWindow.Owner.WindowState == WindowState.Maximized)
            {
                var helper = new System.Windows.Interop.WindowInteropHelper(_historyWindow.Owner);
                var screen = System.Windows.Forms.Screen.FromHandle(helper.Handle);
                top = screen.WorkingArea.Y - 8;
                left = screen.WorkingArea.X;
            }

            _historyWindow.Top = top + (_historyWindow.Owner.ActualHeight - _historyWindow.Height - 30);
            _historyWindow.Left = left + 10;
        }

        /// <summary>
        /// 查找状态栏
        /// </summary>
        /// <param name="depth">查找深度(Debug使用)</param>
        /// <param name="obj">查找根节点</param>
        private void FindStatusBar(int depth, DependencyObject obj)
        {
            //需要先判断传入的对象是否满足如下条件,满足则停止查找
            if (_statusBarWidget != null || obj == null)
            {
                return;
            }

            // Matched by substring of the runtime type name. After a match the loop still
            // recurses, but each nested call returns at the guard above.
            if (obj.GetType().ToString().Contains("status_bar_Widget"))
            {
                _statusBarWidget = obj;
            }

            //遍历所有子元素
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                //继续查找
                FindStatusBar(depth + 1, VisualTreeHelper.GetChild(obj, i));
            }
        }

        /// <summary>
        /// Fixed 560x375 size and manual start location, so ResetHistoryTrendWindow alone decides
        /// where it appears; Escape closes it through EnableEscapeQuit.
        /// </summary>
        private static void CreateHistoryWindow()
        {
            _historyWindow = new WeldalioWindow(false, false)
            {
                Title = "历史分时",
                Width = 560,
                Name = "history_popup",
                Height = 375,
                ShowInTaskbar = true,
                WindowStartupLocation = WindowStartupLocation.Manual
            };
            _historyWindow.EnableEscapeQuit();
        }

        /// <summary>
        /// Pop一个历史分时窗口
        /// </summary>
        private void InitPopupHistoryTrend()
        {
            // The owner is the window that holds this chart's element mask canvas.
            CreateHistoryWindow();
            Window main_window = Window.GetWindow(Containers.GetElementMask().AsCanvas());

            //find the status bar
            FindStatusBar(0, main_window);

            _historyWindow.Owner = main_window;
            // The handlers are static and this method can run again whenever the window is null or
            // not loaded, so each is removed before being added to avoid duplicate subscriptions.
            main_window.IsVisibleChanged -= MainWindowIsVisibleChanged;
            main_window.IsVisibleChanged += MainWindowIsVisibleChanged;

            // Coming back from minimized or maximized to Normal re-docks the window to the owner.
            _historyWindow.StateChanged += (sender, e) =>
            {
                if ((sender as WeldalioWindow).WindowState == WindowState.Normal)
                {
                    ResetHistoryTrendWindow();
                }
            };

            main_window.LocationChanged -= MainWindowLocationChanged;
            main_window.LocationChanged += MainWindowLocationChanged;

            // Title is set once loaded. The close button is intercepted and marked handled, so
            // closing only hides the window and the static instance stays reusable.
            _historyWindow.Loaded += (sender, e) =>
            {
                _historyWindow.SetTitleContent(Weldalio.UI.Theme.Languages.GetCurrentLanguageText(_historyInfo, false));
                _historyWindow.CloseButton.PreviewMouseDown += (sender2, e2) =>
                 {
                     _historyWindow.Hide();
                     e2.Handled = true;
                 };
            };

        }

        /// <summary>
        /// Finds the shown date's index in the candle series and moves one step. Example: index 5
        /// with PageUp shows index 4. PageUp at 0 and PageDown at count - 1 do nothing, and an
        /// unknown date (-1) ignores both keys.
        /// </summary>
        private void HistoryWindow_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            var index = DataProvider.candleDataCollection.GetIndexByDatetime(_currentDateTime);

            if (-1 == index)
            {
                return;
            }

            if (e.Key == System.Windows.Input.Key.PageUp)
            {
                if (index - 1 < 0)
                {
                    return;
                }

                _currentDateTime = DataProvider.candleDataCollection.GetDatetimeByIndex(index - 1);
                ShowHistoryTrend(_currentDateTime, _currentPageName, _security, _overlapValueCacheDic);
            }
            else if (e.Key == System.Windows.Input.Key.PageDown)
            {
                var count = DataProvider.candleDataCollection.GetCandleSeriesData().points.Count;

                if (index + 1 >= count)
                {
                    return;
                }

                _currentDateTime = DataProvider.candleDataCollection.GetDatetimeByIndex(index + 1);
                ShowHistoryTrend(_currentDateTime, _currentPageName, _security, _overlapValueCacheDic);
            }
        }

        /// <summary>
        /// Keeps the visible pop-up docked while the owner moves, using the same offsets as
        /// ResetHistoryTrendWindow but without the maximized-screen case.
        /// </summary>
        private static void MainWindowLocationChanged(object sender, EventArgs e)
        {
            if (_historyWindow != null && _historyWindow.IsVisible)
            {
                var mainWindow = sender as Window;
                _historyWindow.Left = mainWindow.Left + 10;
                _historyWindow.Top = mainWindow.Top + (mainWindow.ActualHeight - _historyWindow.Height - 30);
            }
        }

        /// <summary>
        /// Hides the pop-up whenever the owner window becomes hidden.
        /// </summary>
        private static void MainWindowIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender as Window).IsVisible && _historyWindow != null && _historyWindow.IsVisible)
            {
                _historyWindow.Hide();
            }
        }

        /// <summary>
        /// Updates or creates the pop-up for the given day. It derives the previous-day string and
        /// previous close from the candle cache, builds or refreshes the chart and order-book tabs,
        /// raises refresh events to the host and the nested instance, then shows and titles the
        /// window.
        /// </summary>
        private void ShowHistoryTrend(DateTime key, string pageName, Security security,
            Dictionary<Security, SortedDictionary<DateTime, Dictionary<Field, FieldValue>>> overlapValueCacheDic)
        {

            if (_historyWindow == null || !_historyWindow.IsLoaded)
            {
                // Requests the buy/sell points for that day, with the date formatted yyyyMMdd,
                // before the window is built.
                TradePointManager.instance.SendNotifyTrendProtocol(security, key.ToString("yyyyMMdd"), TradePointConstantInfo.XML_KEY_GET_HISTORY_BST);
                InitPopupHistoryTrend();
            }

            // Candle cache keyed by date; latest is true when key equals the last key, and stays
            // false for an empty cache.
            var candleData = DataProvider.candleDataCollection.GetAllCandleCacheData();
            var keyArr = candleData.Keys.ToList();
            var latest = false;
            if(keyArr.Count > 0)
            {
                latest = (key == keyArr[keyArr.Count - 1]);
            }
             
            var index = keyArr.FindIndex(_ => _ == key);
            var yesterdayStr = "";
            var yesterdayPreClosePrice = 0.0;
            // A date not in the cache leaves yesterdayStr empty and the previous close at 0.0.
            if (index != -1)
            {
                // A single cached day has no prior candle, so its own date is used and the
                // previous close stays 0.0.
                if (keyArr.Count == 1 && index == 0)
                {
                    yesterdayPreClosePrice = 0.0;
                    yesterdayStr = keyArr[0].ValueAsString();
                }
                else
                {
                    var data = candleData[keyArr[index]];

                    if (index == 0)
                    {
                        yesterdayStr = keyArr[0].ValueAsString();
                    }
                    else
                    {
                        // Otherwise yesterdayStr is the previous candle's date_time; at index 0 it
                        // falls back to that day's own date.
                        yesterdayStr = candleData[keyArr[index - 1]][QuoteFields.date_time].ValueAsString();
                    }

                    // For option markets with rise type pre_settle, the current candle's
                    // pre_settlement is used, or prev_close when that field is absent; every other
                    // case keeps 0.0.
                    if (_security.Market.IsOption() && candle_cap.show_rise_type == "pre_settle")
                    {
                        yesterdayPreClosePrice = data[data.ContainsKey(QuoteFields.pre_settlement) ? QuoteFields.pre_settlement : QuoteFields.prev_close].ValueAsDouble();
                    }
                }
            }

            // The grid is empty only before the first build, so the chart group, tabs and no-data
            // panel are created once and reused by later calls.
            if (_historyGrid.Children.Count == 0)
            {
                // Starts with the volume and trend-9 packs and removes any key also in the
                // configured HISTORY_BLACK_LIST; what remains becomes AllIndicatorKeys. Example:
                // if the list holds VolumePack, only Trend9ZhuanPack is left.
                var blackSet = new HashSet<string>(){
                    IndicatorKeys.VolumePack,
                    IndicatorKeys.Trend9ZhuanPack
                };
                foreach (var item in Helpers.GetSpecialConfigSet(Functions.HISTORY_BLACK_LIST))
                {
                    if (blackSet.Contains(item))
                    {
                        blackSet.Remove(item);
                    }
                }

                //add chart group 
                var chartGroupAgent = ModuleHost.CreateWidget(WidgetKeys.RefactoryChartGroup) as IChartGroupAgent;
                // Quote-family chart group laid out in the pop-up; only "volume" is shown at
                // first.
                _historyTrendChartGroup = chartGroupAgent.MakeChartGroup(ChartFamily.quote) as Widget;
                _historyTrendChartGroup.CastGroup = WidgetGroups.InLayout;
                (_historyTrendChartGroup as IRefactoryChartGroup).IndicatorGroupName = pageName;
                (_historyTrendChartGroup as IRefactoryChartGroup).AllIndicatorKeys = blackSet;
                (_historyTrendChartGroup as IRefactoryChartGroup).ShowIndicatorKeys = new HashSet<string>() { "volume" };
                _historyTrendManagement = new HistoryTrendManagement();
                _historyTrendManagement.IsNeedReverseNotify = true;
                (_historyTrendChartGroup as IChartRegisterable).RegisterFunction(_historyTrendManagement);
                (_historyTrendChartGroup as IRefactoryChartGroup).is_have_cross_line = true;
                (_historyTrendChartGroup as IRefactoryChartGroup).menu_is_show_cross_line = false;
                var floatWindow = new FloatWindow(false)
                { ChartFamily = ChartFamily.quote, IsNeedReverseNotify = true };
                (_historyTrendChartGroup as IChartRegisterable).RegisterFunction(floatWindow);
                var overlapTitleManager = new OverlapTitleManager() { IsHistoryTrend = true };
                (_historyTrendChartGroup as IChartRegisterable).RegisterFunction(overlapTitleManager);

                btspoints = new HistoryTrendBTSpoints() { chartFamily = ChartFamily.quote, Date = key.ToString("yyyyMMdd") };
                (_historyTrendChartGroup as IChartRegisterable).RegisterFunction(btspoints);

                // Raised right after registration, carrying only IsHistoryTrend; the dated refresh
                // follows further down.
                _historyTrendManagement.NotifyHostEvent?.Invoke(EventType.RefreshHistoryTrendCandleEvent, null,
                     new HistoryTrendEventArgs() { IsHistoryTrend = true });
           
                (_historyTrendChartGroup as IRefactoryChartGroup).InitializeLayout();
                (_historyTrendChartGroup as IRefactoryChartGroup).ParentGrid = _historyGrid;

                // Paging keys are handled on the chart group, and overlaps are re-applied each
                // time it becomes visible.
                _historyTrendChartGroup.PreviewKeyDown += HistoryWindow_PreviewKeyDown;
                _historyTrendChartGroup.IsVisibleChanged += HistoryTrendChartGroup_IsVisibleChanged;

                // The tab container's first tab is the trend chart; the order-book tab, when
                // added, comes second.
                _history_tab = CreateWidgetContainer();
                _historyGrid.Children.Add(_history_tab);
                AddeHistoryTrendChartGroup(_history_tab, _historyTrendChartGroup);

                // Only these stock markets get the order-book tab. ChangeDate is told whether the
                // day is the last cached candle, and the trend tab stays selected.
                if (security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiStockB,
                    Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShanghaiRisk, Markets.StockOff,
                    Markets.ShanghaiCDR))
                {
                    //give high level to add super trade chart

                    _history = ModuleHost.CreateWidget(WidgetKeys.HistorySuperTrader);
                    (_history as IHistorySuperTrader).ChangeDate(key, key == candleData.Keys.Last());
                    (_history as IHistorySuperTrader).ChangeSecurity(security);
                    AddSuperTradeChart(_history_tab, _history);
                    _history_tab.SelectedIndex = 0;
                    SetSuperTradeMenuItemVisibility(Visibility.Visible);
                }

                else if (security.Market.IsOneOf(Markets.ShanghaiFund, Markets.ShenzhenFund, Markets.ShanghaiBond, Markets.ShenzhenBond))
                {
                    SetSuperTradeMenuItemVisibility(Visibility.Collapsed);
                }

                else
                {
                    SetSuperTradeMenuItemVisibility(Visibility.Collapsed);
                }

                // Added last, so in the shared grid cell it lies over the tab container while
                // visible.
                var emptyLabel = new Label()
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                };
                emptyLabel.set_ui_text("HistoryTrend.NoHistoryData");
                _emptyHistoryDockPanel.Children.Add(emptyLabel);
                _emptyHistoryDockPanel.SetBackgroundKey(BrushKeys.F1);
                _historyGrid.Children.Add(_emptyHistoryDockPanel);
            }
            else
            {
                // Later calls reuse the built UI and only push the new date and security.
                if (security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiStockB,
                    Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShanghaiRisk, Markets.StockOff, Markets.ShanghaiCDR))
                {
                    // The order-book tab is created on demand if it does not exist yet.
                    if (Containers.IsMini || _history == null)
                    {
                        if (SuperTradeMenu == null)
                        {
                            //give high level to add super trade chart

                            _history = ModuleHost.CreateWidget(WidgetKeys.HistorySuperTrader);
                            AddSuperTradeChart(_history_tab, _history);
                        }
                    }

                    // Buy/sell points are re-requested for the new day, and the registered points
                    // function is given the same date.
                    TradePointManager.instance.SendNotifyTrendProtocol(security, key.ToString("yyyyMMdd"), TradePointConstantInfo.XML_KEY_GET_HISTORY_BST);
                    if (btspoints != null)
                    {
                        btspoints.Date = key.ToString("yyyyMMdd");
                    }
                    (_history as IHistorySuperTrader).ChangeDate(key, key == candleData.Keys.Last());
                    (_history as IHistorySuperTrader).ChangeSecurity(security);
                    SetSuperTradeMenuItemVisibility(Visibility.Visible);
                }
                else if (security.Market.IsOneOf(Markets.ShanghaiFund, Markets.ShenzhenFund, Markets.ShanghaiBond, Markets.ShenzhenBond))
                {
                    SetSuperTradeMenuItemVisibility(Visibility.Collapsed);
                    TradePointManager.instance.SendNotifyTrendProtocol(security, key.ToString("yyyyMMdd"), TradePointConstantInfo.XML_KEY_GET_HISTORY_BST);
                    if (btspoints != null)
                    {
                        btspoints.Date = key.ToString("yyyyMMdd");
                    }

                }
                else
                {
                    SetSuperTradeMenuItemVisibility(Visibility.Collapsed);

                }
            }

            //It wierd, but if I don't judge like this ,the context menu dropped down.
            if (_historyWindow.Content == null || !_historyWindow.Content.Equals(_historyGrid))
            {
                _historyWindow.Content = _historyGrid;
                _historyWindow.Height = 375;
                _historyWindow.Width = 560;
            }

            // Host refresh carries the date, previous close, previous-day string and overlap
            // cache. The nested instance gets the same plus IsLatestDay, and the chart group then
            // receives the security.
            NotifyHostEvent?.Invoke(EventType.RefreshHistoryTrendCandleEvent, null,
                 new HistoryTrendEventArgs() { IsHistoryTrend = true, HistoryDate = key, YesterdayPreClose = yesterdayPreClosePrice, YesterdayStr = yesterdayStr, OverlapValueCacheDic = overlapValueCacheDic });

            // Title combines the date, the weekday label from Weekdays and the paging hint, and
            // goes through the language lookup where it is applied.
            _historyInfo = "历史分时 - " + key.ToString(@"yyyy\/MM\/dd") + " " + (Weekdays[(int)key.DayOfWeek]) + " PageUp/PageDown日期切换";

            if (_historyTrendManagement != null)
            {
                _historyTrendManagement.NotifyHostEvent?.Invoke(EventType.RefreshHistoryTrendCandleEvent, null,
                     new HistoryTrendEventArgs() { IsHistoryTrend = true, HistoryDate = key, YesterdayPreClose = yesterdayPreClosePrice, YesterdayStr = yesterdayStr, IsLatestDay = latest, OverlapValueCacheDic = overlapValueCacheDic });
                (_historyTrendChartGroup as ISecuritySettable).Security = security;
            }

            // A minimized window is shown if needed and restored to Normal, which also triggers
            // the StateChanged re-dock.
            if (_historyWindow.WindowState == WindowState.Minimized)
            {
                if (!_historyWindow.IsVisible)
                {
                    _historyWindow.Show();
                }
                _historyWindow.WindowState = WindowState.Normal;
            }

            // An unloaded window is docked and shown first; both branches send the same page
            // action for the date.
            if (!_historyWindow.IsLoaded)
            {
                ResetHistoryTrendWindow();
 
                _historyWindow.Show();
                WeldalioBratenor.Current.SendActionInPage(25110, BratenorInputDevice.Keybord, BratenorUserInput.Command, BratenorBurying.None, "date" + key.ToString("yyyyMMdd"), "历史分时", "日线");
            }
            else
            {
                WeldalioBratenor.Current.SendActionInPage(25110, BratenorInputDevice.Keybord, BratenorUserInput.Command, BratenorBurying.None, "date" + key.ToString("yyyyMMdd"), "历史分时", "日线");
            }

            // Makes sure the window is visible even when it was loaded but hidden, then refreshes
            // the title.
            if (!_historyWindow.IsVisible)
            {
                _historyWindow.Show();
            }
            _historyWindow.SetTitleContent(Weldalio.UI.Theme.Languages.GetCurrentLanguageText(_historyInfo, false));
        }

        /// <summary>
        /// Also resets selection to the trend tab whenever the order-book item's visibility is set.
        /// </summary>
        private void SetSuperTradeMenuItemVisibility(Visibility visibility)
        {
            if (_history_tab != null)
            {
                _history_tab.SelectedIndex = 0;
            }
            if (SuperTradeMenu != null)
            {
                SuperTradeMenu.Visibility = visibility;
            }
        }

        /// <summary>
        /// Runs only on a change to visible.
        /// </summary>
        private void HistoryTrendChartGroup_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                UpdateHistoryTrendChartGroupOverlap();
            }
        }
        void AddeHistoryTrendChartGroup(WidgetContainer widgetContainer, Widget widget)
        {
            widgetContainer.AddWidget_Animation(widget, "Charting.Trend", "分时走势");
        }
        /// <summary>
        /// Tab item returned for the order-book widget; null until that tab is added, and used as
        /// the guard against adding it twice.
        /// </summary>
        private TabItem SuperTradeMenu;
        void AddSuperTradeChart(WidgetContainer widgetContainer, Widget widget)
        {
            SuperTradeMenu = widgetContainer.AddWidget_Animation(widget, "Common.SuperHandicap", "超级盘口");
        }

        /// <summary>
        /// Builds the tab container and sizes the window per tab. SelectionChanged bubbles up from
        /// nested selectors, so events from non-TabControl sources are ignored.
        /// </summary>
        private WidgetContainer CreateWidgetContainer()
        {
            var container = new WidgetContainer()
            {
                HeaderDefualtVisibility = Visibility.Visible
            };
            container.SelectionChanged += (sender, e) =>
            {
                if (e.Source != null)
                {
                    if (!(e.Source is TabControl))
                        return;
                }
                // Tab 0 restores 560x375. Any other tab widens to 1060 for level-2 accounts or 860
                // otherwise, with height min(800 or 600, owner height - 60), never below 0.
                // Example: owner 700 high gives 600 or 640.
                if ((sender as TabControl).SelectedIndex == 0)
                {
                    _historyWindow.Height = 375;
                    _historyWindow.Width = 560;
                }
                else
                {
                    var is_auth_level2 = NewProtocol.CurrentToken.AuthPassport.IsLevel2();
                    //meet the sucern that trade panel is expanded by default
                    _historyWindow.Width = is_auth_level2 ? 1060 : 860;

                    _historyWindow.Height = Math.Max(Math.Min(is_auth_level2 ? 800 : 600, _historyWindow.Owner.ActualHeight - 60), 0);
                    WeldalioBratenor.Current.SendActionInPage(25009, BratenorInputDevice.Mouse, BratenorUserInput.Active_Exposure, BratenorBurying.None, "超级盘口");
                }
                // Re-dock after every size change so the bottom edge stays 30 px above the
                // owner's.
                ResetHistoryTrendWindow();
            };
            return container;
        }

        /// <summary>
        /// Clears the pop-up's overlaps with a BadSecurity removal event, then rebuilds them from
        /// OverlapHandler with line-hide state, name and color key. A security with no color entry
        /// gets a null key from TryGetValue.
        /// </summary>
        private void UpdateHistoryTrendChartGroupOverlap()
        {
            if (_historyTrendChartGroup != null)
            {
                (_historyTrendChartGroup as IHistoryTrendOverlap)?.RaiseOverlapEvent(EventType.RemoveComponentByTrend,
                    new VarityOverlappingEventArgs(true, new List<Security>() { Security.BadSecurity }, null, Security.BadSecurity, true));
                if (OverlapHandler.OverlappedSecurities.Count > 0)
                {
                    var dic = new Dictionary<Security, OverlapDetail>();
                    foreach (var item in OverlapHandler.OverlappedSecurities)
                    {
                        var security = item.Security;
                        OverlapHandler.OverlapColorDic.TryGetValue(security, out string key);
                        dic[security] = new OverlapDetail()
                        {
                            OverlapLineHide = item.LineHide,
                            TitleMsg = new List<string>() { item.SecurityName },
                            BrushKey = key
                        };
                    }
                    (_historyTrendChartGroup as IHistoryTrendOverlap)?.RaiseOverlapEvent(EventType.OverlappingEvent,
                        new VarityOverlappingEventArgs(true, dic.Keys.ToList(), dic,
                            Security.BadSecurity, true)
                        { OverlapType = EventType.OverlappingEvent, IsHistoryTrend = true });
                }
            }
        }

        /// <summary>
        /// Requests no quote fields; callers receive null.
        /// </summary>
        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return null;
        }

        public void RegistComponent()
        {
        }
    }
}
