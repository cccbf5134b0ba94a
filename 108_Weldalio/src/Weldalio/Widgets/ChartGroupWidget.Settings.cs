using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.CompositeControl;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The chart group's settings that its interfaces name and that its other partials read and write
    /// over the backing fields declared in ChartGroupWidget.xaml.cs (as the older chart_group_Widget's
    /// properties): what the
    /// menus switch (cross line, average line, auctions, info-mine bar, gaps, rise type, simple F10),
    /// the tags on the trend chart, and the date moves of IChangeTrendCanldeSettable.
    /// </summary>
    public partial class ChartGroupWidget
    {
        public bool IsNeedCollectData { get; set; }

        public ChartGroupBarTypes CurrentChartTypes { get; set; }

        public USATradingState UsaTradingState
        {
            get { return usa_trading_state; }
            set { usa_trading_state = value; }
        }

        public jeton_control get_jeton_control
        {
            get { return (_candle_navi?.series_pack as CandlePack)?.jeton_control; }
            set
            {
                if (_candle_navi?.series_pack is CandlePack candle_pack)
                    candle_pack.jeton_control = value;
            }
        }

        public bool foucs_return_to_chart_group
        {
            get { return _foucs_return_to_chart_group; }
            set
            {
                _foucs_return_to_chart_group = value;
                UIElement main = family == chart_family.candle ? find_chart("K线") : _trend_navi;
                if (main != null)
                {
                    main.Focusable = true;
                    main.Focus();
                }
            }
        }

        public object get_main_chart
        {
            get
            {
                if (family == chart_family.trend)
                    return _trend_navi?.core_chart;
                if (family == chart_family.candle)
                    return _candle_navi?.core_chart;
                return null;
            }
        }

        public bool is_candle_db_click
        {
            get { return _is_Candle_db_click; }
            set { _is_Candle_db_click = value; }
        }

        public bool is_have_cross_line
        {
            get { return _is_have_cross_line; }
            set { _is_have_cross_line = value; }
        }

        public bool show_unusual_button
        {
            get { return _show_unusual_button; }
            set { _show_unusual_button = value; }
        }

        public bool IsEnableDoubleClick
        {
            get { return _IsEnableDoubleClick; }
            set { _IsEnableDoubleClick = value; }
        }

        /// <summary>The trend chart's auction area and the bid bars of the trend and volume packs.</summary>
        public bool is_show_bid_message
        {
            set
            {
                foreach (ChartWidget child in chart_grid.Children.OfType<ChartWidget>())
                {
                    child.core_chart.canvas.has_jihe = value;
                    child.series_pack.is_need_actuion = value;
                    if (child.series_pack is TrendAndMaPack trend_pack)
                        trend_pack.is_need_bid = value;
                    if (child.series_pack is VolumePack volume_pack)
                        volume_pack.is_need_bid = value;
                }
            }
        }

        public bool is_show_danmaku_input_box
        {
            set
            {
                if (danmaku_widget == null)
                {
                    danmaku_widget = ModuleHost.CreateWidget(WidgetKeys.Danmaku);
                    danmaku_panel.Children.Add(danmaku_widget);
                    DockPanel.SetDock(danmaku_widget, Dock.Left);
                }
                danmaku_widget.Height = value ? 40 : 0;
                danmaku_widget.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public bool menu_is_show_cross_line
        {
            get { return grid_mask.Visibility == Visibility.Visible; }
            set
            {
                // Hiding a shown cross line puts the title bars back on the latest values (the plot's right end).
                if (grid_mask.Visibility == Visibility.Visible && !value)
                {
                    Point default_mouse_point = new Point(chart_grid.ActualWidth - ChartCanvas.default_plot_margin_x, 0);
                    IndexTopBarDataUpate(default_mouse_point, value);
                    if (is_quotation_chart_group || chart_style_type == ChartGroupType.charting_quotation)
                        UpdateUiInfo(default_mouse_point, default_mouse_point);
                }
                grid_mask.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                grid_mask.is_show_cross_line = value;
                if (value)
                    update_cross_and_slider();
                if (_event_show_hide_cross != null && IsMouseOver)
                    _event_show_hide_cross(value);
                if (!value)
                    summary_box.Visibility = Visibility.Hidden;
            }
        }

        public bool menu_is_show_ma_line
        {
            get
            {
                if (_trend_navi != null)
                {
                    if (_trend_navi.series_pack is TrendAndMaPack trend_pack)
                        return trend_pack.is_need_ma_line;
                    if (_trend_navi.series_pack is TradeTrendAndMaPack trade_pack)
                        return trade_pack.is_need_ma_line;
                }
                else if (_candle_navi != null)
                {
                    IconToggleButton ma = list_toggle?.FirstOrDefault(b => b != null && b.Name == "MA");
                    return ma != null && ma.IsChecked == true;
                }
                return false;
            }
            set
            {
                if (_trend_navi != null)
                {
                    if (_trend_navi.series_pack is TrendAndMaPack trend_pack && trend_pack.is_need_ma_line != value)
                    {
                        trend_pack.is_need_ma_line = value;
                        trend_pack.StopDataFeed();
                        trend_pack.StartDataFeed();
                    }
                    else if (_trend_navi.series_pack is TradeTrendAndMaPack trade_pack)
                        trade_pack.set_is_show_ma_line(value);
                }
                else if (_candle_navi != null && list_toggle != null)
                {
                    foreach (IconToggleButton icon_button in list_toggle.Where(b => b != null && b.Name == "MA"))
                        icon_button.IsChecked = value;
                }
            }
        }

        /// <summary>The trend chart's auction area (not while several trend days are shown).</summary>
        public bool menu_is_show_jihe
        {
            get { return (find_chart("分时") as ChartWidget)?.series_pack is TrendAndMaPack trend_pack && trend_pack.is_need_actuion; }
            set
            {
                if (((find_chart("分时") as ChartWidget)?.series_pack as TrendAndMaPack)?.mulity_day_trend_count > 1)
                    return;
                foreach (ChartWidget child in chart_grid.Children.OfType<ChartWidget>())
                {
                    child.core_chart.canvas.has_jihe = value;
                    child.series_pack.is_need_actuion = value;
                    if (child.series_pack is TrendAndMaPack trend_pack)
                    {
                        trend_pack.is_need_bid = value;
                        // A widened auction area (over 200) is put back to its first width.
                        if (value && child.core_chart.canvas.jihe_area.Width > 200)
                            OnJiheAreaClick(child, true);
                    }
                    if (child.series_pack is VolumePack volume_pack)
                        volume_pack.is_need_bid = value;
                    if (child.IsVisible)
                    {
                        child.series_pack.StopDataFeed();
                        child.series_pack.StartDataFeed();
                    }
                }
            }
        }

        /// <summary>The STAR-market after-hours auction area (not while several trend days are shown).</summary>
        public bool menu_is_show_kcb
        {
            get { return (find_chart("分时") as ChartWidget)?.series_pack is TrendAndMaPack trend_pack && trend_pack.is_need_kcb; }
            set
            {
                if (((find_chart("分时") as ChartWidget)?.series_pack as TrendAndMaPack)?.mulity_day_trend_count > 1)
                    return;
                foreach (ChartWidget child in chart_grid.Children.OfType<ChartWidget>())
                {
                    child.core_chart.canvas.has_kcb_jihe = value;
                    if (child.series_pack is TrendAndMaPack trend_pack)
                    {
                        trend_pack.is_need_kcb = value;
                        if (value && child.core_chart.canvas.KCB_jihe_area.Width > 200)
                            OnKcbJiheAreaClick(child, true);
                    }
                    if (child.series_pack is VolumePack volume_pack)
                        volume_pack.is_need_kcb = value;
                    if (child.IsVisible)
                    {
                        child.series_pack.StopDataFeed();
                        child.series_pack.StartDataFeed();
                    }
                }
            }
        }

        public bool is_mulity_trend
        {
            get { return (chart_which_has_summary_reporter?.series_pack as TrendAndMaPack)?.mulity_day_trend_count > 1; }
        }

        public bool menu_is_show_info_mine_bar
        {
            get
            {
                if (_trend_navi != null)
                    return (_trend_navi.series_pack as TrendAndMaPack)?.is_need_info_mine_bar ?? false;
                if (_candle_navi != null)
                    return (_candle_navi.series_pack as CandlePack)?.IsNeedInfoMineBar ?? false;
                return false;
            }
            set
            {
                if (_trend_navi?.series_pack is TrendAndMaPack trend_pack)
                {
                    trend_pack.is_need_info_mine_bar = value;
                    trend_pack.StopDataFeed();
                    trend_pack.StartDataFeed();
                }
                else if (_candle_navi?.series_pack is CandlePack candle_pack)
                    candle_pack.set_is_show_info_mine_bar(value);
            }
        }

        public bool menu_is_show_kxyd
        {
            get { return _trend_navi == null && (_candle_navi?.series_pack as CandlePack)?.IsShowKXYD == true; }
            set { (_candle_navi?.series_pack as CandlePack)?.set_is_show_kxyd(value); }
        }

        /// <summary>
        /// The price-gap setting ("false", "true", "two_cap" ... "five_cap"), saved under
        /// function_set/information/show_gap; a new value redraws the visible candle charts.
        /// </summary>
        public string is_show_cap
        {
            get { return personal_center.instance.GetValue("function_set/information/show_gap"); }
            set
            {
                candle_cap.is_show_cap = value;
                redraw_candle_packs();
            }
        }

        /// <summary>What a candle's rise is measured from ("pre_close" or "pre_settle"); a new value redraws the candle charts.</summary>
        public string show_rise_type
        {
            get { return candle_cap.show_rise_type; }
            set
            {
                candle_cap.show_rise_type = value;
                redraw_candle_packs();
            }
        }

        /// <summary>Whether the rise-type menu applies (a day candle chart of a security that has a settle price).</summary>
        public bool is_show_rise_type { get; set; }

        public bool is_show_simple_F10
        {
            get { return F10_show; }
            set
            {
                F10_show = value;
                if (_trend_navi?.core_chart?.simple_F10 != null)
                    _trend_navi.core_chart.simple_F10.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void redraw_candle_packs()
        {
            foreach (ChartWidget cw in chart_grid.Children.OfType<ChartWidget>())
            {
                if (cw.IsVisible && cw.series_pack is CandlePack candle_pack)
                    candle_pack.update_series_data(true, _security);
            }
        }

        /// <summary>The limit-up tag on the trend chart (made on first use, except on the charting quotation style).</summary>
        public bool is_show_limit_analysis
        {
            get { return _trend_navi?.core_chart.LimitUpTag?.is_show == true; }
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
            get { return _trend_navi?.core_chart.LimitLowTag?.is_show == true; }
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

        /// <summary>The breaking-news tag on the trend chart (only where the chart made one).</summary>
        public bool is_show_important_event
        {
            get { return _trend_navi?.core_chart.BreakingNewsTag?.is_show == true; }
            set
            {
                PromptTag tag = _trend_navi?.core_chart.BreakingNewsTag;
                if (tag != null)
                    tag.is_show = value;
            }
        }

        public bool show_tag
        {
            set { toggle_panel.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>The trend chart's vertical grid ratios (its horizontal ones stay 8) and the volume chart's grid and axis ratios.</summary>
        public uint set_grid_or_axes_cout
        {
            set
            {
                foreach (ChartWidget child in chart_grid.Children.OfType<ChartWidget>())
                {
                    if (child.series_pack is TrendAndMaPack trend_pack)
                    {
                        trend_pack.grid_lines_x_ratios = value;
                        trend_pack.grid_lines_y_ratios = 8;
                    }
                    if (child.series_pack is VolumePack volume_pack)
                    {
                        volume_pack.grid_line_x_ratio_count = value;
                        volume_pack.axex_x_ratio_count = value;
                    }
                }
            }
        }

        /// <summary>"axis_hide_y_and_ya" hides the trend and volume charts' value axes; "small_helper" lays them out for a mini app.</summary>
        public string y_axis_style
        {
            get { return _y_axis_style; }
            set
            {
                _y_axis_style = value;
                foreach (ChartWidget child in chart_grid.Children.OfType<ChartWidget>())
                {
                    if (!(child.series_pack is TrendAndMaPack || child.series_pack is VolumePack))
                        continue;
                    ChartCanvas canvas = child.core_chart.canvas;
                    if (value == "axis_hide_y_and_ya")
                        canvas.axis_ya_area_type = AxisAreaLayoutType.axis_hide_y_and_ya;
                    else if (value == "small_helper")
                    {
                        if (child.series_pack is TrendBasePack trend_base)
                            trend_base.IsMiniApp = true;
                        canvas.axis_ya_area_type = AxisAreaLayoutType.in_mini_app;
                        canvas.axis_y.IsMiniApp = true;
                        canvas.axis_ya.IsMiniApp = true;
                        canvas.axis_x.IsMiniApp = true;
                        canvas.grid_lines.IsMiniApp = true;
                    }
                }
            }
        }

        /// <summary>The main pack: the candle pack of a candle group, else the trend pack.</summary>
        private SecuritySeriesPack main_series_pack
        {
            get { return family == chart_family.candle ? _candle_navi?.series_pack : _trend_navi?.series_pack; }
        }

        public DateTime GetCrossDateTime()
        {
            return candle_date_time;
        }

        public DateTime GetPreCrossDatetime(DateTime CurTime)
        {
            return main_series_pack?.get_date_time_before(CurTime) ?? default(DateTime);
        }

        public DateTime GetPreDatetimeInCache(DateTime CurTime)
        {
            return main_series_pack?.get_date_time_before(CurTime) ?? default(DateTime);
        }

        /// <summary>Puts the cross line on the span from preDateTime to dateTime (shown first when asked).</summary>
        public void MoveToDate(DateTime dateTime, DateTime preDateTime, Period OriginPeriod, bool isShowCorssLine, double priceValue)
        {
            if (isShowCorssLine)
                menu_is_show_cross_line = true;
            move_cross_to_datetime(preDateTime, dateTime, OriginPeriod, true);
            candle_date_time = dateTime;
        }

        /// <summary>Puts the cross line on the date's bar at the given height.</summary>
        public void MoveToDateAndPointY(DateTime dateTime, double pointY)
        {
            menu_is_show_cross_line = true;
            move_cross_to_datetime(dateTime, dateTime, _module_period, true);
            grid_mask.move_cross_x_by_position(pointY);
            candle_date_time = dateTime;
        }

        /// <summary>Puts the cross line on the date that links this group to another period's chart.</summary>
        public void SetIntermediateTime(Period period, DateTime intermediateDate)
        {
            move_cross_to_datetime(intermediateDate, intermediateDate, period, true);
            candle_date_time = intermediateDate;
        }

        /// <summary>Puts the cross line on the span from beginDate to endDate of a linked chart (preDate: the period before it).</summary>
        public void SetDateRange(DateTime preDate, Period period, DateTime beginDate, DateTime endDate)
        {
            move_cross_to_datetime(beginDate, endDate, period, true);
            candle_date_time = endDate;
        }
    }
}
