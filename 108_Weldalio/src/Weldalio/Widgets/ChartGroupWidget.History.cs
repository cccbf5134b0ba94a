/*
 * Keeps the chart group's period, history-trend and security-name state in step with its child
 * chart widgets and with a separate popup window that shows one day's intraday chart. Setting
 * module_period pushes the new period into every ChartWidget under chart_grid and restarts the
 * data feed of the visible ones. A double click on a daily candle maps the mouse x value to a date
 * and calls show_history_trend. That method builds the popup through init_popup_and_trend, creates
 * a nested trend-family chart group on first use, marks its trend, volume and beat packs as
 * history for that date and places the window against its owner with RestPopUpWindow.
 * request_code_name fetches quote fields for the current security asynchronously and refreshes the
 * name labels from the reply.
 */
using Weldalio.DataModel.Business;
using Weldalio.Api.Quotes.Cache;
using Weldalio.DataVisualization;
using Weldalio.DataVisualization.Component;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System.Security.Principal;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Core.Common;
using Weldalio.Api.Quotes;
using Weldalio.Sdk.Interface;
using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.Core.Extension;
using static Weldalio.Widgets.chart_grid_mask;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public partial class ChartGroupWidget : Widget, IChartGroup, ISecuritySettable, IChartGroupConfigurable, IChartFamilySettable, IRelativeSecurityType, IPeriodSettable, i_zoominable, i_can_selecteable, IStatisticConfigurable, i_set_dock_grid, i_jeton_control_setable, IChangeTrendCanldeSettable, IFunctionSettable, IDoubleClick, i_indictorKeys_settable, ITradeInterface, IHistroyCharting, IDateTimeConfigurable, IBTSDateReplyed, ICancelDrawWarnLine, INewThemeColorChangedInterface, ISmallWindowConfig, ISmallWindowIndicatorConfig, IUSATradingStateSettable, ITempChartGroupForMultiPeriod
    {
        /// <summary>
        /// Write-only and one-way: only false does anything, collapsing the top panel of each chart
        /// in chart_grid; setting true leaves the panels as they are.
        /// </summary>
        public bool show_title { set { if (!value) foreach (ChartWidget cw in chart_grid.Children) { if (cw != null) cw.core_chart.top_panel.Visibility = Visibility.Collapsed; } } }
        /// <summary>
        /// Gives a value only when chart_grid holds exactly one child, choosing by the exact
        /// runtime type of that chart's series pack; the moving-average pack's number goes through
        /// ToString, while the other three packs supply text themselves.
        /// </summary>
        public string series_last_point_value
        {
            get
            {
                if (chart_grid.Children.Count == 1)
                {
                    UIElement element = chart_grid.Children[0];
                    // GetType equality, not "is", so a subclass of one of these packs matches none
                    // of the branches and falls through to "0".
                    if ((element as ChartWidget).series_pack.GetType() == typeof(TrendAndMaPack))
                    {
                        TrendAndMaPack trendAndMaPack = (element as ChartWidget).series_pack as TrendAndMaPack;
                        if (trendAndMaPack != null)
                        {
                            return trendAndMaPack.get_last_point_ma_value().ToString();
                        }
                    }
                    else if ((element as ChartWidget).series_pack.GetType() == typeof(StrengthPack))
                    {
                        StrengthPack strengthPack = (element as ChartWidget).series_pack as StrengthPack;
                        if (strengthPack != null)
                        {
                            return strengthPack.get_last_point_value();
                        }
                    }
                    else if ((element as ChartWidget).series_pack.GetType() == typeof(InvestPack))
                    {
                        InvestPack investPack = (element as ChartWidget).series_pack as InvestPack;
                        if (investPack != null)
                        {
                            return investPack.get_last_point_value();
                        }
                    }
                    else if ((element as ChartWidget).series_pack.GetType() == typeof(OffshoreFundsPack))
                    {
                        OffshoreFundsPack offshoreFundsPack = (element as ChartWidget).series_pack as OffshoreFundsPack;
                        if (offshoreFundsPack != null)
                        {
                            return offshoreFundsPack.get_last_point_value();
                        }
                    }
                }
                // Reached when the grid has zero or several children or the single pack is none of
                // the four types.
                return "0";
            }
        }
        public security_releted_type releted_type { get; set; }

        /// <summary>
        /// Set by a page while it restores a saved period (IPeriodSettable).
        /// </summary>
        public bool IsPeriodInit { get; set; }

        /// <summary>
        /// Cross line and jeton control are reset for every assigned value, including trend and
        /// tick, before the period is looked at.
        /// </summary>
        public Period module_period
        {
            get { return _module_period; }
            set
            {
                this.reset_cross_line();
                this.reset_jetoncontrol();

                // Trend and tick are never stored: _module_period keeps its old value and no feed
                // restarts; only each chart's period menu is set to show the selection.
                if (value == Periods.trend)
                {
                    foreach (var cw in Helpers.find_visual_children<ChartWidget>(this.chart_grid))
                    {//更新所有头部的周期选择框,解决走势下无法选中五分钟
                        if (cw.core_chart.cb_period_menu != null)
                            set_sel_period_by_peiod(cw.core_chart.cb_period_menu, Periods.trend);
                    }
                    return;
                }
                else if (value == Periods.tick)
                {
                    foreach (var cw in Helpers.find_visual_children<ChartWidget>(this.chart_grid))
                    {
                        if (cw.core_chart.cb_period_menu != null)
                            set_sel_period_by_peiod(cw.core_chart.cb_period_menu, Periods.tick);
                    }
                    return;
                }

                _module_period = value;
                // Runs before the loop below restarts any feed, and only for periods that are
                // actually stored.
                Weldalio.DataVisualization.LocalCadleCache.instance.candleQueue.ClearCacheData(_security);

                // True only when all four hold: candle family, day period, the ShowHSZAndXTSign
                // config on (false when unset) and a China futures market; for example a minute
                // period always makes it false.
                this.is_show_rise_type = family == chart_family.candle && _module_period == Periods.day && Helpers.GetSpecialConfig(Functions.ShowHSZAndXTSign, false) && Security.Market.IsChinaFutures();

                // Second-based periods show the second label; any other stored period restores it
                // through RecoverSetSecondLabel.
                bool IsSecond = value.IsSecond;
                if (IsSecond)
                {
                    SetSecondLabel();
                }
                else
                {
                    RecoverSetSecondLabel();
                }

                foreach (var cw in Helpers.find_visual_children<ChartWidget>(this.chart_grid))
                {
                    // Pack and x axis take the new period before StartDataFeed below, so the
                    // restarted feed sees it; hidden charts are updated here too but their feeds
                    // are left running as they were.
                    cw.series_pack.candle_period = _module_period;
                    cw.core_chart.canvas.axis_x._period = _module_period;

                    if (cw.core_chart.cb_period_menu != null)
                        set_sel_period_by_peiod(cw.core_chart.cb_period_menu, this.module_period);

                    if (cw.IsVisible)
                    {
                        // Order matters: the feed is stopped, the old axis ticks are cleared, then
                        // the feed restarts under the new period.
                        cw.StopDataFeed();
                        cw.series_pack.parent_canvas.axis_x.clear(); // 此处要清除axis_x原来的刻度信息，不然会有bug
                        cw.StartDataFeed();
                        if (r_k_name_lab.IsVisible)
                        {
                            r_k_name_lab.Content = _module_period.ToString();
                        }

                        // The pending focus request is consumed by the first visible candle chart
                        // in the loop, so later charts don't take focus.
                        if (_foucs_return_to_chart_group && cw.series_pack is CandlePack)
                        {
                            cw.Focusable = true;
                            cw.Focus();
                            _foucs_return_to_chart_group = false;
                        }
                    }
                }
                // Any stored period change hides an open history popup.
                if (_history_window != null && _history_window.IsVisible)
                {
                    _history_window.Hide();
                }
            }
        }
        /// <summary>
        /// Depth-first walk of the visual tree that matches by the type name containing
        /// "status_bar_Widget"; once m_status_bar_Widget is set every further call returns at once,
        /// so the lookup happens only until the first hit.
        /// </summary>
        private void find_status_bar(int depth, DependencyObject obj)
        {
            if (m_status_bar_Widget != null || obj == null)
            {
                return;
            }
            if (obj.GetType().ToString().Contains("status_bar_Widget"))
            {
                m_status_bar_Widget = obj;
            }
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                find_status_bar(depth + 1, System.Windows.Media.VisualTreeHelper.GetChild(obj, i));
            }
        }

        /// <summary>
        /// Null until init_popup_and_trend has run.
        /// </summary>
        public WeldalioWindow history_window
        {
            get { return _history_window; }
        }
        /// <summary>
        /// Builds a fresh popup window each time it is called; show_history_trend calls it when
        /// there is no window yet or the current one is not loaded.
        /// </summary>
        private void init_popup_and_trend()
        {
            this._history_window = new WeldalioWindow(false, false) { Title = Languages.GetCurrentLanguageText("历史分时"), Width = 560, Name = "history_popup", Height = 375, ShowInTaskbar = true };

            // The popup is owned by the window that hosts this widget and shares this widget's
            // resources, so its content renders with the same styles.
            Window window = Window.GetWindow(this);
            find_status_bar(0, window);
            _history_window.Owner = window;
            _history_window.WindowStartupLocation = WindowStartupLocation.Manual;
            _history_window.Content = history_dock_panel;
            _history_window.Resources = this.Resources;
            // Remove-then-add keeps a repeated init from attaching the same handler twice to this
            // widget or to the owner window.
            this.IsVisibleChanged -= this.hide_history_on_invisible;
            this.IsVisibleChanged += this.hide_history_on_invisible;
            // Whenever the popup returns to Normal state, for example after being minimized, it is
            // placed again relative to its owner.
            _history_window.StateChanged += delegate (object sender, EventArgs e)
            {
                if ((sender as WeldalioWindow).WindowState == WindowState.Normal)
                {
                    this.RestPopUpWindow();
                }
            };
            window.LocationChanged -= this.main_window_location_changed;
            window.LocationChanged += this.main_window_location_changed;
            _history_window.Loaded += delegate (object sender, RoutedEventArgs e)
            {
                // The title is set from HistoryInfo as it is at load time; show_history_trend sets
                // it again after each Show.
                _history_window.SetTitleContent(Languages.GetCurrentLanguageText(HistoryInfo));

                // Marking the preview event handled keeps the button's own click handling from
                // running, so the window is only hidden and can be shown again later.
                _history_window.CloseButton.PreviewMouseDown += delegate (object sender2, MouseButtonEventArgs e2)
                {
                    _history_window.Hide();
                    e2.Handled = true;
                };
            };
        }
        /// <summary>
        /// Attached only after the popup exists, so _history_window is set whenever this runs.
        /// </summary>
        private void hide_history_on_invisible(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!this.IsVisible && this._history_window.IsVisible)
            {
                this._history_window.Hide();
            }
        }
        /// <summary>
        /// Follows the owner: left edges line up and the popup's bottom sits on the owner's bottom;
        /// owner Top 100, ActualHeight 900 and popup Height 375 give Top = 100 + 900 - 375 = 625.
        /// </summary>
        private void main_window_location_changed(object sender, EventArgs e)
        {
            if (this._history_window != null && this._history_window.IsVisible)
            {
                var window = Window.GetWindow(this) as WeldalioWindow;
                this._history_window.Left = window.Left;
                this._history_window.Top = window.Top + (window.ActualHeight - this._history_window.Height);
            }
        }
        /// <summary>
        /// When the notify label is showing, the popup content is restored before the new date is
        /// stored.
        /// </summary>
        public DateTime history_trend_date
        {
            get { return _history_trend_date; }
            set
            {
                if (is_nofity_lb_show)
                {
                    recover_popup_content();
                }
                this._history_trend_date = value;
            }
        }
        public bool is_history_lastest_day
        {
            get { return _is_history_lastest_day; }
            set
            {
                _is_history_lastest_day = value;
            }
        }
        /// <summary>
        /// The title bar of the trend chart is rebuilt only on an actual change and only when
        /// _trend_navi exists.
        /// </summary>
        public USATradingState usa_trading_state
        {
            get { return _usa_trading_state; }
            set
            {
                if (_usa_trading_state != value)
                {
                    _usa_trading_state = value;
                    if (_trend_navi != null)
                        this.AddUSABeforeAndAfterTitleBar(_trend_navi);
                }
            }
        }
        public bool is_history_trend
        {
            get { return this._is_history_trend; }
            set
            {
                this._is_history_trend = value;
            }
        }

        /// <summary>
        /// kv_pair.Key is the day to show; kv_pair.Value is the flag forwarded as
        /// is_history_lastest_day.
        /// </summary>
        private void show_history_trend(KeyValuePair<DateTime, bool> kv_pair)
        {
            // A missing or unloaded window is rebuilt, which also moves history_dock_panel into
            // it.
            if (this._history_window == null || !this._history_window.IsLoaded)
            {
                init_popup_and_trend();
            }
            // The nested trend group is created once and reused: history-only trend family, no
            // context menu, and only the trend/MA and volume indicators.
            if (this.trend_chart_group == null)
            {
                this.trend_chart_group = ModuleHost.CreateWidget(WidgetKeys.ChartGroup);
                (this.trend_chart_group.CastGroup) = WidgetGroups.InLayout;

                (this.trend_chart_group as IChartFamilySettable).family = chart_family.trend;
                (this.trend_chart_group as IDateTimeConfigurable).is_history_trend = true;
                (this.trend_chart_group as IChartGroupConfigurable).is_show_context_menu = false;
                (this.trend_chart_group as i_indictorKeys_settable).indicatorKeys = new HashSet<string>() { indictorskeys.TrendAndMaPack, indictorskeys.VolumePack };
                this.trend_chart_group.BorderThickness = new Thickness(2);
                DockPanel.SetDock(this.trend_chart_group, Dock.Bottom);
                // For these Shanghai and Shenzhen markets the trend group is wrapped in a tab
                // container next to a HistorySuperTraderPage; other markets get the bare trend
                // group. The layout is chosen only on creation, so it stays as built for the first
                // security's market.
                if (Security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiStockB, Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShanghaiRisk, Markets.StockOff, Markets.ShanghaiCDR))
                {
                    _history = new HistorySuperTraderPage();
                    _history.ChangeSecurity(this.Security);
                    _history.ChangeDate(kv_pair.Key, kv_pair.Value);
                    _history_tab = CreateSuperTradeTab(this.trend_chart_group, _history);
                    this.history_dock_panel.Children.Add(_history_tab);
                }
                else
                {
                    this.history_dock_panel.Children.Add(this.trend_chart_group);
                }
            }
            else
            {
                // Later calls refresh only the tabbed layout: the trend tab (index 0) is selected
                // and the page receives the current security and date.
                if (Security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiStockB, Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShanghaiRisk, Markets.StockOff, Markets.ShanghaiCDR) && _history != null)
                {
                    _history_tab.SelectedIndex = 0;
                    _history.ChangeSecurity(this.Security);
                    _history.ChangeDate(kv_pair.Key, kv_pair.Value);
                }
            }

            // If the nested group's grid is hidden and its content has been swapped for a
            // DockPanel, its normal content is restored before the date is applied.
            UserControl u = (this.trend_chart_group as ChartGroupWidget).Child as UserControl;
            if (!(this.trend_chart_group as ChartGroupWidget).chart_grid.IsVisible && u != null && u.Content is DockPanel)
            {
                (this.trend_chart_group as ChartGroupWidget).recover_popup_content();
            }
            (this.trend_chart_group as IDateTimeConfigurable).history_trend_date = kv_pair.Key;

            // The escaped slash keeps "/" literal whatever the culture's date separator; weekdays
            // is indexed by DayOfWeek, where Sunday is 0.
            this.HistoryInfo = "历史分时" + " - " + kv_pair.Key.ToString("yyyy\\/MM\\/dd") + " " + weekdays[(int)kv_pair.Key.DayOfWeek] + " " + "page up/page down日期切换";

            foreach (ChartWidget chart in (this.trend_chart_group as ChartGroupWidget).chart_grid.Children)
            {
                if (chart == null)
                {
                    continue;
                }
                // Trend, volume and beat packs are marked as history. The latest-day flag ends up
                // true only when Value is true and the market trade date is unavailable or equals
                // the clicked day in yyyyMMdd form; a different trade date or a false Value gives
                // false.
                if (chart.series_pack is TrendAndMaPack || chart.series_pack is VolumePack || chart.series_pack is BeatPack)
                {
                    (chart.series_pack as IDateTimeConfigurable).is_history_trend = true;
                    if (kv_pair.Value)
                    {
                        string tradeDate = time_zone_market_info_service.instance.GetTradeDate(this._security);
                        if (!string.IsNullOrEmpty(tradeDate))
                        {
                            if (tradeDate != kv_pair.Key.ToString("yyyyMMdd"))
                                (chart.series_pack as IDateTimeConfigurable).is_history_lastest_day = false;
                            else(chart.series_pack as IDateTimeConfigurable).is_history_lastest_day = kv_pair.Value;
                        }
                        else (chart.series_pack as IDateTimeConfigurable).is_history_lastest_day = kv_pair.Value;
                    }
                    else (chart.series_pack as IDateTimeConfigurable).is_history_lastest_day = kv_pair.Value;
                    (chart.series_pack as IDateTimeConfigurable).history_trend_date = kv_pair.Key;
                }
                // The nested group's title bar gets this group's name and code directly rather
                // than from a request of its own.
                if (chart.series_pack is TrendAndMaPack)
                {
                    var events = new TitleBarDataNotifyEventArgs();
                    events.FieldDataDic.Add(QuoteFields.security_name, new FieldValue(this.security_name));
                    events.FieldDataDic.Add(QuoteFields.full_code, new FieldValue(this.Security.Code.ToString()));
                    chart.core_chart.titleConfig.ApplyData(null, events);

                   
                }
            }
            (this.trend_chart_group as ISecuritySettable).Security = this._security;

            //展示或高亮分时走势
            if (this._history_window.WindowState == WindowState.Minimized)
            {
                // A minimized popup is shown if hidden and set back to Normal, which fires
                // StateChanged and repositions it.
                if (!this._history_window.IsVisible)
                {
                    this._history_window.Show();
                }

                this._history_window.WindowState = WindowState.Normal;
                this._history_window.WindowState = WindowState.Normal;
            }

            // An unloaded window is positioned before its first Show; a loaded one keeps its place
            // and is only shown if hidden. Both paths send the same usage action carrying the
            // date.
            if (!this.history_window.IsLoaded)
            {
                this.RestPopUpWindow();

                this._history_window.Show();

                this._history_window.SetTitleContent(Languages.GetCurrentLanguageText(HistoryInfo));
                // The action data is "date" followed by the day in yyyyMMdd form.
                WeldalioBratenor.Current.SendActionInPage(25110, BratenorInputDevice.UnKnown, BratenorUserInput.ToolButtonClick, BratenorBurying.UnKnown, "date" + kv_pair.Key.ToString("yyyyMMdd"), "历史分时", "日线");//小窗行为统计

            }
            else
            {

                WeldalioBratenor.Current.SendActionInPage(25110, BratenorInputDevice.UnKnown, BratenorUserInput.ToolButtonClick, BratenorBurying.UnKnown, "date" + kv_pair.Key.ToString("yyyyMMdd"), "历史分时", "日线");//小窗行为统计
                if (!this._history_window.IsVisible)
                {
                    this._history_window.Show();
                }

                this._history_window.SetTitleContent(Languages.GetCurrentLanguageText(HistoryInfo));

            }
        }
        /// <summary>
        /// Applies history settings to another chart group, which must be a ChartGroupWidget;
        /// unlike show_history_trend, the latest-day flag is taken as given with no trade-date
        /// check, and the caller supplies name and code.
        /// </summary>
        public void set_history_trend(Widget chartgroup, KeyValuePair<DateTime, bool> kv_pair, string securityname, string fullcode)
        {
            foreach (ChartWidget chart in (chartgroup as ChartGroupWidget).chart_grid.Children)
            {
                if (chart == null)
                {
                    continue;
                }
                if (chart.series_pack is TrendAndMaPack || chart.series_pack is VolumePack || chart.series_pack is BeatPack)
                {
                    (chart.series_pack as IDateTimeConfigurable).is_history_trend = true;
                    (chart.series_pack as IDateTimeConfigurable).history_trend_date = kv_pair.Key;
                    (chart.series_pack as IDateTimeConfigurable).is_history_lastest_day = kv_pair.Value;
                }
                if (chart.series_pack is TrendAndMaPack)
                {
                    var events = new TitleBarDataNotifyEventArgs();
                    events.FieldDataDic.Add(QuoteFields.security_name, new FieldValue(securityname));
                    events.FieldDataDic.Add(QuoteFields.full_code, new FieldValue(fullcode));
                    chart.core_chart.titleConfig.ApplyData(null, events);
                }
            }

        }
        /// <summary>
        /// Places the popup near the owner's bottom-left: owner Top 0, Left 0, ActualHeight 1000
        /// and popup Height 375 give Top = 0 + 1000 - 375 - 30 = 595 and Left = 10.
        /// </summary>
        private void RestPopUpWindow()
        {
            var top = this._history_window.Owner.Top;
            var left = this._history_window.Owner.Left;

            //2018-10-31 如果是最大化会跳出显示器的窗口,需要修正
            if (this._history_window.Owner.WindowState == WindowState.Maximized)
            {
                // For a maximized owner the screen's working area origin replaces the owner's Top
                // and Left; with a working area at Y 0, top becomes -8 before the same formula is
                // applied.
                var screen = System.Windows.Forms.Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(this._history_window.Owner).Handle);
                top = screen.WorkingArea.Y - 8;
                left = screen.WorkingArea.X;
            }

            this._history_window.Top = top + this._history_window.Owner.ActualHeight - this._history_window.Height - 30;
            this._history_window.Left = left + 10;
        }
        /// <summary>
        /// Two tabs: the trend group first, which is why index 0 selects it, and the super handicap
        /// page second.
        /// </summary>
        private WidgetContainer CreateSuperTradeTab(Widget trend_chart_group, HistorySuperTraderPage history)
        {
            var tab = new WidgetContainer() { HeaderDefualtVisibility = System.Windows.Visibility.Visible };

            var trend_tag = tab.AddWidget_Animation(trend_chart_group, "Charting.Trend", "分时走势");
            tab.SelectionChanged += delegate (object sender, SelectionChangedEventArgs e)
            {
                // SelectionChanged also bubbles up from selectors inside the tab content; events
                // whose source is set but isn't a TabControl are ignored.
                if (e.Source != null && e.Source is System.Windows.Controls.TabControl == false)
                    return;
                if (trend_tag.IsSelected)
                {
                    // The trend tab restores the popup's default 560 by 375 size.
                    _history_window.Width = 560;
                    _history_window.Height = 375;
                    this.RestPopUpWindow();
                }
                else
                {
                    // The handicap tab is 1060 wide for a level-2 token and 860 otherwise; height
                    // is capped at 800 or 600 and at owner height minus 60, never below 0. An
                    // owner height of 700 gives min(800, 640) = 640 for level 2.
                    if (Weldalio.Core.Auth.V1.AuthTokenExtension.IsLevel2(NewProtocol.CurrentToken.AuthPassport))
                    {
                        _history_window.Width = 1060;
                        _history_window.Height = Math.Max(Math.Min(800, this._history_window.Owner.ActualHeight - 60), 0);
                        this.RestPopUpWindow();
                    }
                    else
                    {
                        _history_window.Width = 860;
                        _history_window.Height = Math.Max(Math.Min(600, this._history_window.Owner.ActualHeight - 60), 0);
                        this.RestPopUpWindow();
                    }
                    //如果要统计高级盘口，得单独引入baseinfo
                    WeldalioBratenor.Current.SendActionInPage(25009, BratenorInputDevice.left_click, BratenorUserInput.ReadMoreDetail, BratenorBurying.UnKnown, "超级盘口");//详情行为统计
                }
            };
            tab.AddWidget_Animation(history, "Common.SuperHandicap", "超级盘口");

            return tab;
        }

        /// <summary>
        /// Only candle charts in the day period react; the x value comes from grid_mask's tracked
        /// mouse position, while y comes from the click.
        /// </summary>
        private void on_candle_double_click(ChartWidget cn, MouseButtonEventArgs e)
        {
            if (cn.series_pack is CandlePack)
            {
                if (this.module_period == Periods.day)
                {
                    Point position = e.GetPosition(grid_mask);
                    double x_value = grid_mask.mouse_x_value;
                    double y_value = position.Y;

                    KeyValuePair<DateTime, bool> kv_pair = (cn.series_pack as CandlePack).HistoryMouseXToDateTime(x_value);
                    // No date found for x, or a click at most 36 units from grid_mask's top,
                    // leaves the popup untouched.
                    if (kv_pair.Key == default(DateTime) || position.Y <= 36)
                    {
                        return;
                    }
                    show_history_trend(kv_pair);
                    // Placed again after show_history_trend, so the popup ends up at the
                    // RestPopUpWindow position on every double click.
                    this.RestPopUpWindow();
                   
                }
            }
        }
        /// <summary>
        /// Four fields are always requested; A-share and risk markets in the rising-and-falling
        /// style also request limit prices and first-level order book fields.
        /// </summary>
        async public void request_code_name()
        {
            List<QuoteField> requestFields = new List<QuoteField>() {
                QuoteFields.full_code,
                QuoteFields.prev_close,
                QuoteFields.security_name,
                QuoteFields.latest,
            };
            // When the security is null or bad the method returns without sending anything.
            if (Security.IsNullOrBad(_security))
            {
                return;
            }
            if (this._security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk)
                && chart_style_type == ChartGroupType.rising_and_falling_trading)
            {
                requestFields.Add(QuoteFields.upperlim);
                requestFields.Add(QuoteFields.lowerlim);
                requestFields.Add(QuoteFields.ask_count_1);
                requestFields.Add(QuoteFields.ask_price_1);
                requestFields.Add(QuoteFields.bid_price_1);
            }
            string stype = family == chart_family.trend ? "分时" : "k线";
            // Pre-increment gives this call its own id; after the await, a different field value
            // means a newer request has started.
            var now_request_id = ++request_code_name_id;

            Logger.Debug(stype + "请求request_code_name" + _security.ToString());
            // The await yields to the caller; the code after it runs once the reply arrives.
            DataResponseV2WithCacheInfo info = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security>() { _security }, requestFields.Cast<QuoteField>());
            RealtimeReplyDataWithCache reply = new RealtimeReplyDataWithCache(info);
            // A missing reply or missing security resets the name to "--" only when no newer
            // request has been issued, so a stale failure can't wipe a fresher name.
            if (reply.Data == null || !reply.Data.ContainsKey(_security))
            {
                if (now_request_id == request_code_name_id)
                {
                    security_name = "--";
                    reset_code_name();
                }
                if (reply.Data == null)
                    Logger.Debug(stype + "请求数据不存在");
                else
                    Logger.Debug(stype + "返回数据代码不存在");
                return;
            }
            try
            {
                // Any failure from here on, such as a missing field or a value that cannot be
                // converted, is caught and logged below, and the remaining steps are
                // skipped.
                var code_name = reply.Data[_security][QuoteFields.security_name].ValueAsString();
                security_name = code_name;

                Logger.Debug(stype + " 显示代码 " + security_name);

                // The header update finishes before the labels are refreshed.
                if (_is_quotation_chart_group)
                {
                    await set_belongs_header(false);
                }
                reset_code_name();
                // The upper-limit button and follow-up request run only for the rising-and-falling
                // style with a visible trend chart.
                if (_trend_navi != null && _trend_navi.IsVisible && chart_style_type == ChartGroupType.rising_and_falling_trading)
                {
                    init_upperlim_btn(_security, reply, code_name);
                    do_important_request(_security, code_name);
                }
                if (family == chart_family.trend)
                {
                    var _f10 = this._trend_navi.core_chart.simple_F10;
                    if (F10_show)
                    {
                        // A latest price below the previous close puts the F10 panel at the top,
                        // otherwise at the bottom; latest 9.8 with prev_close 10.0 gives Top, and
                        // equal prices give Bottom.
                        _f10.VerticalAlignment = Convert.ToDouble(reply.Data[_security][QuoteFields.latest]) < Convert.ToDouble(reply.Data[_security][QuoteFields.prev_close]) ? VerticalAlignment.Top : VerticalAlignment.Bottom;
                        _f10.Security = _security;
                    }

                }
                // After a successful reply the second label is chosen by market, not by the
                // current period.
                if (!Security.IsNullOrBad(Security) && !Security.Market.IsHasSecondPeriodChinaFutures())
                {
                    this.SetSecondLabel();
                }
                else
                {
                    this.RecoverSetSecondLabel();
                }
            }
            catch (Exception ex)
            {
                Logger.Debug(stype + " request_code_name " + ex.ToString());
            }
        }
        /// <summary>
        /// Pushes security_name to whichever navigation charts exist: the candle labels (name,
        /// period and self-stock color key) when the candle chart is visible, and the pack name of
        /// the trend chart.
        /// </summary>
        private void reset_code_name()
        {
            string skColorKey = Helpers.GetSelfStockBrushColorKey(this.Security);

            if (_candle_navi != null && _candle_navi.Visibility == Visibility.Visible)
            {
                this.security_name_lab.Content = Languages.GetCurrentLanguageText(security_name.Trim(), false);
                string t =  module_period.ToString();
                this.r_k_name_lab.Content = t;

                this.security_name_lab.SetForegroundKey(skColorKey);
            }

            if (_trend_navi != null)
            {
                // The two pack checks are independent, so a pack matching both types gets both
                // assignments.
                if (_trend_navi.series_pack is TrendAndMaPack)
                {
                    (_trend_navi.series_pack as TrendAndMaPack).security_name = Languages.GetCurrentLanguageText(this.security_name, false);
                }
                if (_trend_navi.series_pack is TradeTrendAndMaPack)
                {
                    (_trend_navi.series_pack as TradeTrendAndMaPack).security_name = Languages.GetCurrentLanguageText(security_name, false);
                }
            }
        }

        /// <summary>
        /// Every set calls app_set_focus_cast_command, even when the value is unchanged.
        /// </summary>
        public bool is_can_be_foucs
        {
            get
            {
                return _is_can_be_focus;
            }
            set
            {
                _is_can_be_focus = value;
                app_set_focus_cast_command();
            }
        }
        /// <summary>
        /// Write-only; forwards straight to is_in_quotation.
        /// </summary>
        public bool set_is_in_quotation { set { is_in_quotation = value; } }
    }
}
