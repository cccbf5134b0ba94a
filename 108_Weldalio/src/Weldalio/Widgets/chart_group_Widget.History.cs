using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Sdk.ModuleModel;
using i_control_index_grid = Weldalio.Sdk.i_control_index_grid;
using Weldalio.Sdk;
using Microsoft.Win32;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets
{
    public partial class chart_group_Widget : Widget, IChartGroup, ISecuritySettable, IChartGroupConfigurable, IChartFamilySettable, IRelativeSecurityType,
        IPeriodSettable, i_zoominable, i_can_selecteable, IStatisticConfigurable, i_set_dock_grid, i_jeton_control_setable,
        IChangeTrendCanldeSettable, IFunctionSettable, IDoubleClick, i_indictorKeys_settable, ITradeInterface, IHistroyCharting, IDateTimeConfigurable,
        IProductTypeSettable, IWeekEventListenerNode
    {
        #region 组合报价专用
        #region 菜单属性设置
        public bool menu_is_show_ma_line
        {
            get
            {
                if (_trend_navi != null)
                {

                    if (_trend_navi.series_pack != null)
                    {
                        if (_trend_navi.series_pack is TrendAndMaPack)
                            return (_trend_navi.series_pack as TrendAndMaPack).is_need_ma_line;
                        if (_trend_navi.series_pack is TradeTrendAndMaPack)
                            return (_trend_navi.series_pack as TradeTrendAndMaPack).is_need_ma_line;
                    }
                }
                else if (_candle_navi != null)
                {
                    foreach (IconToggleButton icon_button in list_toggle)
                    {
                        if (icon_button != null && icon_button.Name == "MA")
                            return (bool)icon_button.IsChecked;
                    }
                }
                return false;
            }
            set
            {
                if (_trend_navi != null)
                {
                    if (_trend_navi.series_pack != null)
                    {
                        if (_trend_navi.series_pack is TrendAndMaPack)
                            (_trend_navi.series_pack as TrendAndMaPack).set_is_show_ma_line(value);
                        else if (_trend_navi.series_pack is TradeTrendAndMaPack)
                            (_trend_navi.series_pack as TradeTrendAndMaPack).set_is_show_ma_line(value);
                    }
                }
                else if (_candle_navi != null)
                {
                    foreach (IconToggleButton icon_button in list_toggle)
                    {
                        if (icon_button != null && icon_button.Name == "MA")
                            icon_button.IsChecked = value;
                    }
                }
            }
        }
        public bool menu_is_show_position_line { set { OnPositionLineClick(value); } }
        public bool menu_is_show_cross_line
        {
            get
            {
                return (grid_mask.Visibility == Visibility.Visible);
            }
            set
            {//is_update_mask_data_and_color为true, 表示需要更新顶部信息，并且使顶部的颜色变成绿
                bool is_update_mask_data_and_color = (grid_mask.Visibility == Visibility.Visible && !value);
                if (is_update_mask_data_and_color)
                {//主图最右边
                    Point default_mouse_point = new Point(chart_grid.ActualWidth - ChartCanvas.default_plot_margin_x, 0);
                    IndexTopBarDataUpate(default_mouse_point, value);
                    if (is_quotation_chart_group || chart_style_type == ChartGroupType.charting_quotation) UpdateUiInfo(default_mouse_point);
                }
                grid_mask.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                grid_mask.is_show_cross_line = value;
                if (value)
                {
                    update_cross_and_slider();
                }
                if (_event_show_hide_cross != null && this.IsMouseOver)
                {
                    _event_show_hide_cross(value);
                }
                if (!value)
                    summary_box.Visibility = Visibility.Hidden;
            }
        }
        #endregion
        #region 涨跌停,重大事件,价格标识
        /// <summary>
        /// 涨跌停信息
        /// </summary>
        public bool is_show_limit_analysis
        {
            get
            {
                PromptTag tag = _trend_navi != null ? _trend_navi.core_chart.LimitUpTag : null;
                return (_trend_navi != null && tag != null && _trend_navi.core_chart.LimitUpTag.is_show);
            }
            set
            {
                if (_trend_navi == null)
                    return;
                if (_trend_navi.core_chart.LimitUpTag == null && chart_style_type != ChartGroupType.charting_quotation)
                    _trend_navi.core_chart.LimitUpTag = new PromptTag(" 涨停分析");
                if (_trend_navi.core_chart.LimitUpTag != null)
                    _trend_navi.core_chart.LimitUpTag.is_show = value;
            }
        }
        public bool is_show_limitlow_analysis
        {
            get
            {
                PromptTag tag = _trend_navi != null ? _trend_navi.core_chart.LimitLowTag : null;
                return (_trend_navi != null && tag != null && _trend_navi.core_chart.LimitLowTag.is_show);
            }
            set
            {
                if (_trend_navi == null)
                    return;
                if (_trend_navi.core_chart.LimitLowTag == null && chart_style_type != ChartGroupType.charting_quotation)
                    _trend_navi.core_chart.LimitLowTag = new PromptTag(" 跌停分析");
                if (_trend_navi.core_chart.LimitLowTag != null)
                    _trend_navi.core_chart.LimitLowTag.is_show = value;
            }
        }
        /// <summary>
        /// 重大事件
        /// </summary>
        public bool is_show_important_event
        {
            get
            {
                PromptTag tag = _trend_navi != null ? _trend_navi.core_chart.BreakingNewsTag : null;
                return (_trend_navi != null && tag != null && _trend_navi.core_chart.BreakingNewsTag.is_show);
            }
            set
            {
                if (_trend_navi == null)
                    return;
                PromptTag tag = _trend_navi.core_chart.BreakingNewsTag;
                if (_trend_navi != null && tag != null)
                    _trend_navi.core_chart.BreakingNewsTag.is_show = value;
            }
        }
        #endregion
        #region 屏蔽币种
        public jeton_control get_jeton_control
        {
            get
            {
                if (_candle_navi != null && _candle_navi.series_pack is CandlePack)
                {
                    return (_candle_navi.series_pack as CandlePack)._jeton_control;
                }
                return null;
            }
            set
            {
                if (_candle_navi != null && _candle_navi.series_pack is CandlePack)
                {
                    (_candle_navi.series_pack as CandlePack)._jeton_control = value;
                }
            }
           
        }
        #endregion
        #region 缺口
        public string is_show_cap { get { return Weldalio.Sdk.personal_center.instance.GetValue("function_set/information/show_gap"); } set { candle_cap.is_show_cap = value; 
            foreach(ChartWidget cw in chart_grid.Children){
                if (cw.IsVisible && cw.series_pack is CandlePack)
                {
                    (cw.series_pack as CandlePack).update_series_data(true, _security);
                }
            }
        } }
        #endregion

        #region 弹幕
        public bool is_show_danmaku_input_box
        {
            set
            {
                if (m_danmaku_view == null && _trend_navi != null)
                {
                    this.m_danmaku_view = new DanmakuView(_trend_navi);
                    DanmakuInstance.instance.target_element = _trend_navi.core_chart.danmaku_canvas;
                    _trend_navi.SizeChanged += on_trend_navi_size_changed;
                    DanmakuInstance.instance.dic_wid_to_danmaku_view[this] = m_danmaku_view;
                    danmaku_widget = ModuleHost.CreateWidget(WidgetKeys.Danmaku);
                    danmaku_panel.Children.Add(danmaku_widget);
                    DockPanel.SetDock(danmaku_widget, Dock.Left);
                    if (Weldalio.Sdk.personal_center.instance.GetValue("danmaku/is_open") == "TRUE")
                        danmaku_widget.Height = 40;
                    else
                        danmaku_widget.Height = 0;
                    danmaku_widget.Visibility = Visibility.Collapsed;
                }

                danmaku_widget.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                if (!value)
                    DanmakuInstance.instance.hide_danmaku(false);
                else
                    danmaku_widget.Height = 40;
                only_set_danmaku_button = true;
                if (DanmakuInstance.instance.is_danmaku_open)
                {
                    m_danmaku_view.show_danmaku(value);
                    danmmaku_button.IsChecked = true;
                }
                else
                {
                    danmmaku_button.IsChecked = false;
                }
                only_set_danmaku_button = false;
            }
        }
        #endregion
        public bool show_title { set { if (value == false)
            {
                foreach(ChartWidget cw in chart_grid.Children)
                {
                    cw.core_chart.top_panel.Visibility = Visibility.Collapsed;
                }
                } 
        }
        }
        #endregion

        public string series_last_point_value
        {
            get
            {
                if (chart_grid.Children.Count == 1)
                {
                    UIElement ui = chart_grid.Children[0];
                    //先判断分时和汇率分时
                    if((ui as ChartWidget).series_pack.GetType() == typeof(TrendAndMaPack))
                    {
                        TrendAndMaPack tabp = ((ChartWidget)ui).series_pack as TrendAndMaPack;
                        if(tabp != null)
                        {
                            return tabp.get_last_point_ma_value().ToString();
                        }
                    }
                    else if ((ui as ChartWidget).series_pack.GetType() == typeof(StrengthPack))
                    {
                        StrengthPack stp= ((ChartWidget)ui).series_pack as StrengthPack;
                        if (stp != null)
                        {
                            return stp.get_last_point_value();
                        }
                    }
                    else if ((ui as ChartWidget).series_pack.GetType() == typeof(InvestPack))
                    {
                        InvestPack investp = ((ChartWidget)ui).series_pack as InvestPack;
                        if (investp != null)
                        {
                            return investp.get_last_point_value();
                        }
                    }
                    else if ((ui as ChartWidget).series_pack.GetType() == typeof(OffshoreFundsPack))
                    {
                        OffshoreFundsPack offshorep = ((ChartWidget)ui).series_pack as OffshoreFundsPack;
                        if (offshorep != null)
                        {
                            return offshorep.get_last_point_value();
                        }
                    }

                }
                return "0";
            }
        }

        public security_releted_type releted_type { get; set; }

        #region 数据请求

        public async void request_code_name()
        {
            List<QuoteField> list = new List<QuoteField>{
                QuoteFields.full_code,
                QuoteFields.prev_close,
                QuoteFields.security_name,
                QuoteFields.latest 
            };
            if (_security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk) && chart_style_type == ChartGroupType.stock_chart)
            {
                list.Add(QuoteFields.upperlim);
                list.Add(QuoteFields.lowerlim);
                list.Add(QuoteFields.ask_count_1);
                list.Add(QuoteFields.ask_price_1);
                list.Add(QuoteFields.bid_price_1);
            }
            if (_security.IsBad) return;

            var s = await NewProtocol.DataCenter.RequestRealtimeV2(_security, list.Cast<QuoteField>());
            var reply = new RealtimeReplyData(s);

            s.Reset();
            if (reply.data == null || !reply.data.ContainsKey(_security))
                return;

            try
            {
                string code_name = reply.data[_security][QuoteFields.security_name].ValueAsString();
                security_name = code_name;
                if (_is_quotation_chart_group)
                    await set_belongs_header(false);
                reset_code_name();
                if (_trend_navi != null && _trend_navi.IsVisible && chart_style_type == ChartGroupType.stock_chart)
                {
                    init_upperlim_btn(_security, reply, code_name);
                    do_important_request(_security, code_name);
                }
            }
            catch (Exception)
            {
#if (DEBUG)
                throw;
#endif
            }
        }
        #endregion

        #region 获取该控件下Mask 以及历史分时
        private void find_status_bar(int depth, DependencyObject obj)
        {
            if (m_status_bar_Widget != null)
                return;
            if (obj.GetType().ToString().Contains("status_bar_Widget")) m_status_bar_Widget = obj;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {

                var child = VisualTreeHelper.GetChild(obj, i);

                find_status_bar(depth + 1, child);

            }
        }

        public WeldalioWindow history_window
        {
            get { return _history_window; }
        }
        private void init_popup_and_trend()
        {

            _history_window = new Weldalio.UI.Controls.WeldalioWindow(false, false)
            {
                Title = "历史分时",
                Width = 560,
                Name = "history_popup",
                Height = 375,
                ShowInTaskbar = true
            };

            WeldalioWindow main_window = Window.GetWindow(this) as WeldalioWindow;

            find_status_bar(0, main_window);
            _history_window.Owner = main_window;
            _history_window.WindowStartupLocation = WindowStartupLocation.Manual;

            _history_window.Content = history_dock_panel;
            _history_window.Resources = Resources;
            IsVisibleChanged -= hide_history_on_invisible;
            IsVisibleChanged += hide_history_on_invisible;

            _history_window.StateChanged += (object sender, EventArgs e) =>
                {
                    if ((sender as WeldalioWindow).WindowState == WindowState.Normal)
                    {
                        RestPopUpWindow();
                    }
                };
            main_window.LocationChanged -= main_window_location_changed;
            main_window.LocationChanged += main_window_location_changed;
            _history_window.Loaded += (object sender, RoutedEventArgs e) =>
            {
                _history_window.SetTitleContent(HistoryInfo);
                _history_window.CloseButton.PreviewMouseDown += (object sender2, System.Windows.Input.MouseButtonEventArgs e2) =>
                {
                    _history_window.Hide();
                    e2.Handled = true;
                };
            };

        }

        private void hide_history_on_invisible(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!IsVisible && _history_window != null && _history_window.IsVisible)
                _history_window.Hide();
        }

        private void main_window_location_changed(object sender, EventArgs e)
        {
            if (_history_window != null && _history_window.IsVisible)
            {
                var main_window = Window.GetWindow(this) as WeldalioWindow;
                _history_window.Left = main_window.Left;
                _history_window.Top = main_window.Top + (main_window.ActualHeight - _history_window.Height);
            }
        }

        public DateTime history_trend_date
        {
            get { return _history_trend_date; }
            set
            {
                if (is_nofity_lb_show)
                {
                    recover_popup_content();
                }
                _history_trend_date = value;
            }
        }
        public bool is_history_lastest_day
        {
            set { _is_history_lastest_day = value; }
            get { return _is_history_lastest_day; }
        }
        public bool is_history_trend
        {
            set
            {
                _is_history_trend = value;
            }
            get { return _is_history_trend; }
        }
        private void show_history_trend(KeyValuePair<DateTime, bool> kv_pair)
        {
            if (_history_window == null || !_history_window.IsLoaded)
            {
                init_popup_and_trend();
            }
            
            if (trend_chart_group == null)
            {
                trend_chart_group = ModuleHost.CreateWidget(WidgetKeys.ChartGroup);
                trend_chart_group.CastGroup = WidgetGroups.InLayout;
                (trend_chart_group as IChartFamilySettable).family = chart_family.stock_chart;
                (trend_chart_group as i_indictorKeys_settable).indicatorKeys = new HashSet<string> { indictorskeys.TrendAndMaPack, indictorskeys.VolumePack };
                (trend_chart_group as Weldalio.Sdk.ModuleModel.IDateTimeConfigurable).is_history_trend = true;
                
                trend_chart_group.BorderThickness = new Thickness(2);
                DockPanel.SetDock(trend_chart_group, Dock.Bottom);
                if (security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiStockB, Markets.ShenzhenStockA, Markets.ShenzhenStockB
                    , Markets.ShanghaiRisk, Markets.StockOff, Markets.ShanghaiCDR))
                {
                    _history = new HistorySuperTraderPage() { security_name = security_name };
                    _history.ChangeSecurity(security);
                    _history.ChangeDate(kv_pair.Key, kv_pair.Value);
                    _history_tab = CreateSuperTradeTab(trend_chart_group, _history);
                    history_dock_panel.Children.Add(_history_tab);
                }
                else
                {
                    history_dock_panel.Children.Add(trend_chart_group);
                }
            }
            else
            {
                if (security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiStockB, Markets.ShenzhenStockA, Markets.ShenzhenStockB
                    , Markets.ShanghaiRisk, Markets.StockOff, Markets.ShanghaiCDR) && _history != null)
                {
                    _history_tab.SelectedIndex = 0;
                    _history.security_name = security_name;
                    _history.ChangeSecurity(security);
                    _history.ChangeDate(kv_pair.Key, kv_pair.Value);
                }
            }
            UserControl user_control = (trend_chart_group as chart_group_Widget).Content as UserControl;
            if (!(trend_chart_group as chart_group_Widget).chart_grid.IsVisible && user_control != null && user_control.Content is System.Windows.Controls.DockPanel)
            {
                (trend_chart_group as chart_group_Widget).recover_popup_content();
            }
            (trend_chart_group as IDateTimeConfigurable).history_trend_date = kv_pair.Key;
            HistoryInfo = "历史分时 - " + kv_pair.Key.ToString("yyyy/MM/dd") + " " + weekdays[(int)kv_pair.Key.DayOfWeek] + " " + "page up/page down日期切换";
            foreach (ChartWidget cw in (trend_chart_group as chart_group_Widget).chart_grid.Children)
            {
                if (cw.series_pack is TrendAndMaPack || cw.series_pack is VolumePack || cw.series_pack is BeatPack)
                {
                    (cw.series_pack as IDateTimeConfigurable).is_history_trend = true;
                    (cw.series_pack as IDateTimeConfigurable).is_history_lastest_day = kv_pair.Value;
                    (cw.series_pack as IDateTimeConfigurable).history_trend_date = kv_pair.Key;
                }
                if (cw.series_pack is TrendAndMaPack)
                {
                    Weldalio.Sdk.TitleBarDataNotifyEventArgs fdi = new Weldalio.Sdk.TitleBarDataNotifyEventArgs();
                    fdi.FieldDataDic.Add(QuoteFields.security_name, new FieldValue(security_name));
                    fdi.FieldDataDic.Add(QuoteFields.full_code, new FieldValue(security.Code.ToString()));
                    cw.core_chart.titleConfig.ApplyData(null, fdi);
                }
            }
            (trend_chart_group as ISecuritySettable).security = _security;

            if (_history_window.WindowState == WindowState.Minimized)
            {
                if (!_history_window.IsVisible)
                    _history_window.Show();
                _history_window.WindowState = WindowState.Normal;
            }
            if (!history_window.IsLoaded)
            {
                RestPopUpWindow();
                _history_window.Show();
                _history_window.SetTitleContent(HistoryInfo);
            }
            else
            {
                if (!_history_window.IsVisible)
                    _history_window.Show();
                _history_window.SetTitleContent(HistoryInfo);
            }


        }
        public void set_history_trend(Widget chartgroup, KeyValuePair<DateTime, bool> kv_pair, string securityname, string fullcode)
        {
            foreach (ChartWidget cw in (chartgroup as chart_group_Widget).chart_grid.Children)
            {
                if (cw.series_pack is TrendAndMaPack || cw.series_pack is VolumePack || cw.series_pack is BeatPack)
                {
                    (cw.series_pack as IDateTimeConfigurable).is_history_trend = true;
                    (cw.series_pack as IDateTimeConfigurable).history_trend_date = kv_pair.Key;
                    (cw.series_pack as IDateTimeConfigurable).is_history_lastest_day = kv_pair.Value;
                }
                if (cw.series_pack is TrendAndMaPack)
                {
                    TitleBarDataNotifyEventArgs fdi = new TitleBarDataNotifyEventArgs();
                    fdi.FieldDataDic.Add(QuoteFields.security_name, new FieldValue(securityname));
                    fdi.FieldDataDic.Add(QuoteFields.full_code, new FieldValue(fullcode));
                    cw.core_chart.titleConfig.ApplyData(null, fdi);
                }
            }
        }
        private void RestPopUpWindow()
        {

            var main_window_Top = _history_window.Owner.Top;
            var main_window_Left = _history_window.Owner.Left;
            if (_history_window.Owner.WindowState == WindowState.Maximized)
            {
                main_window_Top = 0;
                main_window_Left = -8;
            }
            _history_window.Top = main_window_Top
                + (_history_window.Owner.ActualHeight - _history_window.Height - 30);
            _history_window.Left = main_window_Left + 10;

        }


        /// <summary>
        /// 初始化控件添加代码
        /// </summary>
        /// <param name="trend_chart_group"></param>
        /// <param name="history"></param>
        /// <returns></returns>
        private WidgetContainer CreateSuperTradeTab(Widget trend_chart_group, HistorySuperTraderPage history)
        {
            WidgetContainer history_tab = new WidgetContainer() { HeaderDefualtVisibility = Visibility.Visible };
            Weldalio.Sdk.Controls.TabItemAnimation trend_tag = history_tab.AddWidget_Animation(trend_chart_group, "Charting.Trend", "分时走势");
            history_tab.SelectionChanged += (object sender, System.Windows.Controls.SelectionChangedEventArgs e) =>
            {
                if (e.Source != null && !(e.Source is TabControl)) return;
                if (trend_tag.IsSelected)
                {
                    _history_window.Width = 560;
                    _history_window.Height = 375;
                    RestPopUpWindow();
                }
                else
                {
                    if (NewProtocol.CurrentToken.Passport.IsLevel2)
                    {
                        _history_window.Width = 980 + 80;
                        _history_window.Height = Math.Max(Math.Min(800, _history_window.Owner.ActualHeight - 60), 0);
                        RestPopUpWindow();
                    }
                    else
                    {
                        _history_window.Width = 860;
                        _history_window.Height = Math.Max(Math.Min(600, _history_window.Owner.ActualHeight - 60), 0);
                        RestPopUpWindow();
                    }

                    WeldalioBratenor.Current.SendActionInPage(25009, BratenorInputDevice.pointingDevice, BratenorUserInput.left_click, BratenorBurying.no, "超级盘口");
                }
            };
            history_tab.AddWidget_Animation(history, "Common.SuperHandicap", "超级盘口",null);
            return history_tab;
        }
        /// <summary>
        /// 双击显示历史分时
        /// </summary>
        /// <param name="cn"></param>
        /// <param name="e"></param>
        private void on_candle_double_click(ChartWidget cn, System.Windows.Input.MouseButtonEventArgs e)
        {

            if (cn.series_pack is CandlePack && module_period == Periods.day)
            {
                Point mouse_point = e.GetPosition(grid_mask); double x = mouse_point.X, y = mouse_point.Y;
                KeyValuePair<DateTime, bool> kv_pair = (cn.series_pack as CandlePack).HistoryMouseXToDateTime(x);
                if (kv_pair.Key == default(DateTime) || y <= 36)
                    return;
                show_history_trend(kv_pair);
                RestPopUpWindow();

            }
        }
        #endregion

        #region 成员变量
        public Period module_period
        {
            get { return _module_period; }
            set
            {
                reset_cross_line();
                if (value == Periods.trend)
                {
                    foreach (ChartWidget chart in Weldalio.Sdk.Helpers.find_visual_children<ChartWidget>(chart_grid))
                    {
                        if (chart.core_chart.cb_period_menu != null)
                            set_sel_period_by_peiod(chart.core_chart.cb_period_menu, Periods.trend);
                    }

                    return;
                }
                _module_period = value;

                foreach (ChartWidget chart in Weldalio.Sdk.Helpers.find_visual_children<ChartWidget>(chart_grid))
                {
                    chart.series_pack.candle_period = _module_period;
                    chart.core_chart.canvas.axis_x._period = _module_period;
                    if (chart.core_chart.cb_period_menu != null)
                        set_sel_period_by_peiod(chart.core_chart.cb_period_menu, module_period);
                    if (chart.IsVisible)
                    {//如果控件不可见不重置数据流，而是在图表从不可见到可见的时候再重置,reset_on_get_invisble
                        chart.StopDataFeed();
                        chart.series_pack.parent_canvas.axis_x.clear();
                        chart.StartDataFeed();
                        if (this.r_k_name_lab.IsVisible)
                            r_k_name_lab.Content = _module_period.ToString();
                        if (_foucs_return_to_chart_group && chart.series_pack is CandlePack)
                        {
                            chart.Focusable = true;
                            chart.Focus();
                            _foucs_return_to_chart_group = false;
                        }
                    }
                }
                if (_history_window != null && _history_window.IsVisible)
                {
                    _history_window.Hide();
                }
                set_volume_period(value);
                set_amount_period(value);
            }
        }
        private void set_volume_period(Period value)
        {
            var chart_widget = find_chart("成交量") as ChartWidget;
            if (chart_widget == null)
                return;
            var series = (chart_widget.series_pack as candle_volume_pack).gets_candle_volume_series;
            if (series == null)
                return;
            series.volume_candle_period = value;
        }
        private void set_amount_period(Period value)
        {
            var chart_widget = find_chart("成交额") as ChartWidget;
            if (chart_widget == null)
                return;
            var series = (chart_widget.series_pack as candle_amount_pack).gets_candle_volume_series;
            if (series == null)
                return;
            series.volume_candle_period = value;
        }
        #endregion
    }
}
