/*
 * Drives the chart group's settings and cross-hair placement. Property setters switch toolbar
 * buttons, indicator toggle buttons and floating panels on the child chart widgets.
 * move_cross_to_datetime maps a time range onto x positions on the shared grid mask's axis, then
 * refreshes the summaries of the visible charts. Indicator selections are read from layout values
 * stored per page and matched against toggle button captions. The limit and breaking-news tags on
 * the trend chart are reset for each security and filled only for three listed markets; the news
 * data comes from a file request whose reply is parsed as XML.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Xml;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Quotes;
using System.Windows.Media;

namespace Module.Charting
{
    public partial class chart_group_Widget : Widget, IChartGroup, ISecuritySettable,
        IChartGroupConfigurable, IChartFamilySettable, 
        IRelativeSecurityType, IPeriodSettable,
        i_zoominable, i_can_selecteable,
        IStatisticConfigurable, i_set_dock_grid, i_jeton_control_setable, IChangeTrendCanldeSettable,
        IFunctionSettable, IDoubleClick, i_indictorKeys_settable, ITradeInterface,IHistroyCharting,
        IDateTimeConfigurable,IWeekEventListenerNode
    {
        /// <summary>
        /// The setter stores the flag first, so app_set_focus_cast_command reads the new value when
        /// it decides whether to subscribe.
        /// </summary>
        public bool is_can_be_foucs {
            get {
                return _is_can_be_focus;
            }
            set {
                _is_can_be_focus = value;
                app_set_focus_cast_command();
            }
        }

        public bool set_is_in_quotation
        {
            set
            {
                is_in_quotation = value;
            }
        }
        /// <summary>
        /// Toggles toolbars and indicator state by chart family. A true value on a trend group
        /// needs the trend pack to be a TrendAndMaPack, because add_mulity_trend is copied from it
        /// through an `as` cast.
        /// </summary>
        public bool is_quotation_chart_group
        {
            get
            {
                return _is_quotation_chart_group;
            }
            set
            {
                _is_quotation_chart_group = value;
                if (value && family == chart_family.trend)
                {
                    _trend_navi.core_chart.add_button.Visibility = Visibility.Visible;
                    _trend_navi.core_chart.reduce_button.Visibility = Visibility.Visible;
                    _trend_navi.core_chart.refresh_button.Visibility = Visibility.Visible;
                    add_mulity_trend = (_trend_navi.series_pack as TrendAndMaPack).add_mulity_trend;
                }
                // In the candle family, true shows the tool buttons (when a candle navigator
                // exists) and falls through to init_main_candle_serise. False re-checks the MA
                // toggle only when a cross-move delegate has been set.
                if (family == Weldalio.Sdk.chart_family.candle)
                {
                    if (value)
                    {
                        if (_candle_navi != null)
                        {
                            _candle_navi.core_chart.lock_zoom_button.Visibility = Visibility.Visible;
                            _candle_navi.core_chart.clear_data_button.Visibility = Visibility.Visible;
                            _candle_navi.core_chart.add_button.Visibility = Visibility.Visible;
                            _candle_navi.core_chart.reduce_button.Visibility = Visibility.Visible;
                            _candle_navi.core_chart.refresh_button.Visibility = Visibility.Visible;
                            (_candle_navi.series_pack as CandlePack).IsInQuotationPage = true;
                            _candle_navi.core_chart.set_button.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        if (_event_move_cross != null)
                        {
                            foreach (var child in toggle_panel.Children)
                            {
                                if (child is IconToggleButton && (child as IconToggleButton).Visibility == Visibility.Visible)
                                {
                                    string content = (child as IconToggleButton).Content.ToString();
                                    if (content == "MA" || content == "均线")
                                    {
                                        (child as IconToggleButton).IsChecked = true;
                                    }
                                }
                            }
                        }
                        if (_chart_style_type == ChartGroupType.strength_K)
                        {
                            init_main_candle_serise();
                        }
                        // Returning here skips the final init_main_candle_serise, so leaving
                        // quotation mode reloads the stored indicators only for strength_K groups.
                        return;
                    }
                }
                else
                {
                    // Every non-candle family lands here, trend included. A true value marks the
                    // trend pack as being on the quotation page.
                    if (value && _trend_navi != null)
                    {
                        (_trend_navi.series_pack as TrendAndMaPack).is_in_quotation_page = true;
                    }
                }
                // Reached for a true value in the candle family and for any value in the other
                // families.
                init_main_candle_serise();
            }
        }

        /// <summary>
        /// Rebuilds the indicator toggles from the stored layout string and picks the main overlay
        /// pack on candle charts. is_first_init stays true while the toggles are being checked and
        /// is cleared at the end.
        /// </summary>
        private void init_main_candle_serise()
        {
            string defaut_main_index = "";
            is_first_init = true;

            if (family == chart_family.trend)
            {
                // Trend and candle groups read different layout keys under the same page_name, so
                // the two families keep separate selections.
                defaut_main_index = Weldalio.Sdk.personal_center.instance.GetLayoutValue(page_name, "trend_index");
            }
            else
            {
                defaut_main_index = Weldalio.Sdk.personal_center.instance.GetLayoutValue(page_name, "candle_index");
            }
            List<string> show_list = new List<string>();
            foreach (var child in toggle_panel.Children)
            {
                if (child is IconToggleButton && (child as IconToggleButton).Visibility == Visibility.Visible)
                {
                    string content = (child as IconToggleButton).Content.ToString();
                    // The tag defaults to the caption. Each caption listed below is replaced with
                    // the ASCII tag that the layout string holds, for example "W&R" becomes "WR".
                    string tag = content;
                    if (content == "W&R")
                    {
                        tag = "WR";
                    }
                    if (content == "成交量")
                    {
                        tag = "volume";
                    }
                    if(content == "成交额")
                    {
                        tag = "amount";
                    }
                    if (content == "主力")
                    {
                        tag = "zhuli";
                    }
                    if (content == "持仓量")
                    {
                        tag = "position";
                    }
                    if (content == "牛熊线")
                    {
                        tag = "BBI";
                    }
                    if (content == "神奇九转")
                    {
                        tag = "9zhuan";
                    }
                    if (content == "多空线")
                    {
                        tag = "DKX";
                    }
                    // Contains is a substring test. A stored value of "EXPMA,BOLL" therefore also
                    // checks a toggle tagged "MA", because "MA" occurs inside "EXPMA".
                    if (defaut_main_index.Contains(tag))
                    {
                        (child as ToggleButton).IsChecked = true;
                        // Only main-chart overlay indicators on candle groups are collected.
                        // show_list holds the caption (content), not the tag, because pack names
                        // are compared against it below.
                        if (family == chart_family.candle && (tag == "MA" || tag == "BOLL" || tag == "EXPMA" || tag == "BBI" || tag == "9zhuan" || tag == "ENE" || tag == "DKX" || tag == "OBV" || tag == "资金仓位"))
                        {
                            show_list.Add(content);
                        }
                    }
                    else
                    {
                        (child as ToggleButton).IsChecked = false;
                    }
                }
            }
            if (family == chart_family.candle)
            {
                bool is_set = false;
                SecuritySeriesPack set_secuity_pack = null;
                // Every match overwrites set_secuity_pack, so the last caption in show_list that
                // names a pack wins. If "MA" and "BOLL" both match, the BOLL pack is shown.
                foreach (string item in show_list)
                {
                    foreach (SecuritySeriesPack pack in (_candle_navi.series_pack as CandlePack).AllMainSerise)
                    {
                        if (item == pack.pack_name)
                        {
                            is_set = true;
                            set_secuity_pack = pack;
                        }
                    }
                }
                // When no collected caption names a main pack, cur_show_pack is cleared and no
                // overlay is shown.
                if (is_set)
                {
                    (_candle_navi.series_pack as CandlePack).cur_show_pack = set_secuity_pack as CandleBasePack;


                }
                else
                {
                    (_candle_navi.series_pack as CandlePack).cur_show_pack = null;
                }
            }
            is_first_init = false;

        }

        /// <summary>
        /// Casts every child of chart_grid to ChartWidget. For strength_K it passes the type only
        /// to the first child whose pack is a CandlePack, then stops.
        /// </summary>
        public ChartGroupType chart_style_type
        {
            get
            {
                return _chart_style_type;
            }
            set
            {
                _chart_style_type = value;
                if (value == ChartGroupType.strength_K)
                {
                    foreach (ChartWidget item in chart_grid.Children)
                    {
                        if (item.series_pack is CandlePack)
                        {
                            (item.series_pack as CandlePack).parent_chart_style_type = value;
                            return;
                        }
                    }
                }
            }
        }
        public bool is_sizechanged_request
        {
            get
            {
                return _is_sizechanged_request;
            }
            set
            {
                _is_sizechanged_request = value;
                // Restarts feeds only while the group is visible. It walks the whole visual tree
                // under chart_grid, not just its direct children, and skips hidden charts.
                if (value && IsVisible)
                {
                    foreach (ChartWidget item in Weldalio.Sdk.Helpers.find_visual_children<ChartWidget>(chart_grid).Where(item => item.IsVisible == true))
                    {
                        item.RestartDataFeed();
                    }
                }
            }
        }
        /// <summary>
        /// The value is ignored. Any assignment creates the FloatSuperTrade panel once and adds it
        /// to the dock grid if it is not already there. Without a dock grid, nothing happens.
        /// </summary>
        public bool is_show_supertrade
        {
            set
            {
                if (_dock_grid == null)
                {
                    return;
                }
                if (superTrade == null)
                {
                    superTrade = new FloatSuperTrade();
                }
                if (!_dock_grid.Children.Contains(superTrade))
                {
                    _dock_grid.Children.Add(superTrade);
                }
            }
        }

        /// <summary>
        /// Moves summary_box between the group's root grid and the outer dock grid. It does nothing
        /// without a dock grid or when the value is unchanged, so the margin offset below is never
        /// added twice in a row.
        /// </summary>
        public bool is_can_move_float
        {
            get
            {
                return _is_can_move_float;
            }
            set
            {
                if (_dock_grid == null || _is_can_move_float == value)
                {
                    return;
                }
                if (value)
                {//放到DockPanel中
                    root_grid.Children.Remove(summary_box);
                    if (!_dock_grid.Children.Contains(summary_box))
                    {
                        _dock_grid.Children.Add(summary_box);
                        // A box moved out while the group's own grid is not shown stays hidden
                        // instead of appearing in the dock grid.
                        if (!root_grid.IsVisible)
                        {
                            summary_box.Visibility = Visibility.Hidden;
                        }
                    }
                    // The box spans every dock column, and its left margin grows by the actual
                    // widths of the columns before its own. In column 2 with widths 100 and 150,
                    // the margin grows by 250.
                    Grid.SetColumnSpan(summary_box, _dock_grid.ColumnDefinitions.Count);
                    double width = 0;
                    for (int i = 0, k = Grid.GetColumn(summary_box); i < k; i++)
                    {
                        ColumnDefinition ss = _dock_grid.ColumnDefinitions[i];
                        width += ss.ActualWidth;
                    }
                    summary_box.Margin = new Thickness(summary_box.Margin.Left + width, summary_box.Margin.Top, summary_box.Margin.Right, summary_box.Margin.Bottom);
                    // Setting the flag and attaching the move handle lets the box be dragged
                    // inside the dock grid.
                    is_need_rest_float_window = true;
                    summary_box.AddMoveHandle();
                }
                else
                {//还原到ChartGroup中
                    // Restoring takes the box out of the dock grid, resets its spans to 1 and
                    // replaces the accumulated margin with the fixed position 58, 40.
                    _dock_grid.Children.Remove(summary_box);
                    if (!root_grid.Children.Contains(summary_box))
                    {
                        root_grid.Children.Add(summary_box);
                    }
                    Grid.SetColumnSpan(summary_box, 1);
                    Grid.SetRowSpan(summary_box, 1);
                    summary_box.Margin = new Thickness(58, 35 + 5, 0, 0);
                    summary_box.RemoveMoveHander();
                }
                _is_can_move_float = value;
            }
        }

        /// <summary>
        /// Shows or collapses the top panel of every chart except the summary-reporter charts.
        /// </summary>
        public bool is_show_deputy_bar
        {
            set
            {
                foreach (ChartWidget iter in chart_grid.Children)
                {
                    if (iter.is_summary_reporter == false)
                    {
                        iter.core_chart.top_panel.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// The value is not read. The mask's cross-line style is reapplied once for each child
        /// chart.
        /// </summary>
        public bool is_drag_cross
        {
            set
            {
                foreach (ChartWidget iter in chart_grid.Children)
                {   //修改光标不同
                    grid_mask.set_cross_line_style();
                }
            }
        }

        public List<KeyValuePair<DateTime, double>> big_trade_series_data
        {
            set
            {
                // Data is forwarded only when the trend pack is a BigTradePack; otherwise the list
                // is dropped.
                if (_trend_navi != null && (_trend_navi.series_pack is BigTradePack))
                {
                    (_trend_navi.series_pack as BigTradePack).big_trade_series_data = value;
                }
            }
        }

        public string main_index_name
        {
            // Returns an empty string when there is no candle navigator or no overlay pack is
            // shown.
            get
            {   if (_candle_navi == null)
                {
                    return "";
                }
                CandleBasePack main_pack = (_candle_navi.series_pack as CandlePack).cur_show_pack;
                if (main_pack == null)
                {
                    return "";
                }
                return main_pack.pack_name;
            }
            set
            {
                if (_candle_navi == null)
                {
                    return;
                }
                // Selects the first main pack whose name equals the value. An unknown name leaves
                // the current pack unchanged.
                foreach (SecuritySeriesPack pack in (_candle_navi.series_pack as CandlePack).AllMainSerise)
                {
                    if (value == pack.pack_name)
                    {
                        (_candle_navi.series_pack as CandlePack).cur_show_pack = pack as CandleBasePack;
                        return;
                    }
                }
            }
        }

        public string select_index_name
        {
            get
            {
                // Builds a comma-terminated list of the names of checked toggles, for example
                // "A,B,". IsChecked.Value requires every toggle to hold a non-null checked state.
                string SelectStr = "";
                foreach (var child in list_toggle)
                {
                    if (child.IsChecked.Value)
                    {
                        SelectStr += child.Name + ",";
                    }
                }
                return SelectStr;
            }
            set
            {
                string SelectStr = value;
                foreach (var child  in list_toggle)
                {
                    // Searches for name plus comma, so the setter expects the getter's format.
                    // Hidden toggles are always unchecked, even when named in the string.
                    if (child.Visibility == Visibility.Visible && SelectStr.IndexOf(child.Name + ",") >= 0)
                    {
                        child.IsChecked = true;
                    }
                    else
                    {
                        child.IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// The getter always reports none_function. The setter acts on two commands only and
        /// ignores every other value.
        /// </summary>
        public weldalio_function weldalio_func { 
            get 
            { 
                return weldalio_function.none_function; 
            }
            set 
            {
                if (value == weldalio_function.titlebar_set_config)
                {
                    // Uses the main trend field set for styles up to tri_double in enum order, and
                    // the multi-trend set for any later style.
                    title_trend_config.FieldConfigList = chart_style_type <= ChartGroupType.tri_double ? TitleConfigStyle.main_trend : TitleConfigStyle.mulit_trend;
                }
                else if (value == weldalio_function.super_trade_shape_locate)
                {
                    // Needs a trend navigator. add_mulity_trend is copied only when the pack is a
                    // TradeTrendAndMaPack.
                    _trend_navi.core_chart.add_button.Visibility = Visibility.Visible;
                    _trend_navi.core_chart.reduce_button.Visibility = Visibility.Visible;
                    _trend_navi.core_chart.refresh_button.Visibility = Visibility.Visible;
                    if (_trend_navi.series_pack is TradeTrendAndMaPack)
                    {
                        add_mulity_trend = (_trend_navi.series_pack as TradeTrendAndMaPack).add_mulity_trend;
                    }
                }
            } 
        }

        public delegate_change_trend_candle Change_Trend_Candle
        {
            set
            {
                _change_trend_candle = value;
            }
        }

        public delegate_move_cross event_move_cross
        {
            set
            {
                _event_move_cross = value;
            }
        }
        public delegate_show_hide_cross event_show_hide_cross
        {
            set
            {
                _event_show_hide_cross = value;
            }
        }
        
        /// <summary>
        /// Public entry point that passes its arguments unchanged to the private positioning
        /// routine.
        /// </summary>
        public void move_to_datetime(DateTime start_time, DateTime end_time, Period mouse_over_pack_period, bool can_equal)
        {
            move_cross_to_datetime(start_time, end_time, mouse_over_pack_period, can_equal);
        }

        /// <summary>
        /// Turns the cross-hair on. A daily candle group in quotation mode, with a visible candle
        /// chart and a non-empty axis, is positioned at once. Otherwise the move is stored as a
        /// LocationCross callback on the first CandlePack child for that pack to run later.
        /// </summary>
        public void datetime_axis_unloaded_location(DateTime value)
        {
            // 显示十字光标
            menu_is_show_cross_line = true;
            can_location = true;
            var date = value;
            if (_candle_navi.IsVisible && !this.grid_mask.main_grid_plot_canvas.axis_x.is_empty() && _candle_navi.series_pack is CandlePack && (_candle_navi.series_pack as CandlePack).family == chart_family.candle && is_quotation_chart_group && module_period == Periods.day)
            {
                // K线图的特殊处理
                move_cross_to_datetime(date, date, Periods.day , true);
                // can_location is true only while the immediate move or the callback registration
                // runs.
                can_location = false;
            }
            else
            {
                foreach (ChartWidget iter in chart_grid.Children)
                {
                    if (iter.series_pack is CandlePack)
                    {
                        (iter.series_pack as CandlePack).LocationCross = () => move_cross_to_datetime(date, date, Periods.day, true);
                        break;
                    }
                }
                can_location = false;
            }
        }

        /// <summary>
        /// Two passes. The first pass positions the cross on the first visible chart only and then
        /// breaks. The second pass refreshes the summary of every visible chart except volume
        /// charts.
        /// </summary>
        private void move_cross_to_datetime(DateTime start, DateTime end, Period mouse_over_pack_period, bool can_equal = false)
        {
            double relative_mouse_x = 0;
            double end_relative_mouse_x = 0;
            foreach (ChartWidget iter in chart_grid.Children)
            {
                if (iter.IsVisible)
                {
                    // 特殊处理
                    if (start.Year == 1 || end.Year == 1)
                    {
                        // A date in year 1 or year 2 sends a fixed marker triple to the mask and
                        // ends the method before any summary is refreshed.
                        grid_mask.move_cross_y(-1, -1, -1);
                        return;
                    }
                    // 一字板 集合竞价等特别处理
                    if (start.Year == 2 || end.Year == 2)
                    {
                        grid_mask.move_cross_y(-99, -99, -1);
                        return;
                    }

                    // Charts whose pack is candle-based with a period over a day compare dates
                    // only, so both times are cut to midnight.
                    bool is_cur_day = iter.series_pack is CandleBasePack && iter.series_pack.candle_period.IsOverDay;
                    if (is_cur_day)
                    {
                        start = new DateTime(start.Year, start.Month, start.Day);
                        end = new DateTime(end.Year, end.Month, end.Day);
                    }

                    relative_mouse_x = 0;
                    end_relative_mouse_x = 0;
                    int next_date_big_than_this_index = -1;

                    // start != end start 表示 当前时间 end 表示 离这个时间最近的位置

                    // 60分钟 -> 日k
                    if (!mouse_over_pack_period.IsOverDay & is_cur_day)
                    {
                        // An intraday hover mapped onto a daily chart uses end for both positions,
                        // with equality allowed, so the cross lands on that day's bar.
                        relative_mouse_x = find_relative_mouse_x(end, grid_mask, true);
                        end_relative_mouse_x = find_relative_mouse_x(end, grid_mask, true);
                    }

                    // 日k -> 60分钟
                    else if (mouse_over_pack_period.IsOverDay && !is_cur_day)
                    {
                        // A daily hover mapped onto an intraday chart spans from the first bar
                        // after the last bar of start's date to the last bar of end's date.
                        relative_mouse_x = find_relative_mouse_x_over_day_start(start, grid_mask);
                        end_relative_mouse_x = find_relative_mouse_x_over_day_end(end, grid_mask);
                    }

                    // others
                    else
                    {
                        // Same kind of period on both sides: start uses the caller's equality rule
                        // and end always allows an equal time.
                        relative_mouse_x = find_relative_mouse_x(start, grid_mask, can_equal);
                        end_relative_mouse_x = find_relative_mouse_x(end, grid_mask, true);

                        // 新股上市第一天！
                        if (relative_mouse_x >= 0 && end_relative_mouse_x == -1 && iter.series_pack is TrendBasePack)
                        {
                            var rect = this.grid_mask.main_grid_plot_canvas.plot_area;
                            end_relative_mouse_x = rect.Right;
                        }

                        // When both positions coincide (including both being -1), the axis index
                        // of the next later date is passed so the mask can resolve the bar.
                        if (relative_mouse_x == end_relative_mouse_x)
                        {
                            next_date_big_than_this_index = this.grid_mask.main_grid_plot_canvas.axis_x.get_next_date_big_than_this(start, can_equal);
                        }
                    }

                    // next_date_big_than_this_index stays -1 unless the equal-position case above
                    // computed it.
                    grid_mask.move_cross_y(relative_mouse_x, end_relative_mouse_x, next_date_big_than_this_index);

                    break;
                }
            }

            foreach (ChartWidget iter in chart_grid.Children)
            {
                if (iter.IsVisible && !(iter.series_pack is VolumePack))
                {
                    if (iter.series_pack is TrendAndMaPack)
                    {
                        (iter.series_pack as TrendAndMaPack).UpdateTopBarInfo(end);
                    }
                    else if (iter.series_pack is CandlePack)
                    {
                        // Candle summaries are taken at the end position and the current mouse
                        // height over the mask, then filtered through remove_ma_value.
                        var mouse_postion = Mouse.GetPosition(grid_mask);
                        List<KeyValuePair<string, summary_value>> items = (iter.series_pack as CandlePack).summary_from_position(end_relative_mouse_x, mouse_postion.Y);
                        items = remove_ma_value(items, iter.series_pack as CandlePack);
                    }
                    else
                    {
                        List<KeyValuePair<string, summary_value>> items = new List<KeyValuePair<string, summary_value>>();
                        // Other packs look up their summary by time when they belong to the candle
                        // family, and by x position otherwise.
                        if (iter.series_pack.family == chart_family.candle)
                        {
                            items = iter.summary_from_position(end);
                        }
                        else
                        {
                            items = iter.summary_from_position(end_relative_mouse_x);
                        }
                        update_chart_Widget_ui(iter, items);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the x of the first axis entry after time (or equal to it when allowed). If there
        /// is none, it falls back to the previous trading date's entry, and returns -1 when both
        /// lookups fail.
        /// </summary>
        public double find_relative_mouse_x(DateTime time, chart_grid_mask mask, bool is_can_equal)
        {
            int next_date_big_than_this_index = mask.main_grid_plot_canvas.axis_x.get_next_date_big_than_this(time , is_can_equal);
            if (next_date_big_than_this_index != -1)
            {
                return mask.get_cur_mouse_x_by_index(next_date_big_than_this_index);
            }

            var pre_trade_date_index = mask.main_grid_plot_canvas.axis_x.get_pre_trade_date_index(time); // 这个主要给5日分时图用
            if (pre_trade_date_index != -1)
            {
                return mask.get_cur_mouse_x_by_index(pre_trade_date_index);
            }

            return -1;
        }

        /// <summary>
        /// Returns the x of the bar after the last bar of time's date, or -1 when that date is
        /// absent or its last bar is the final axis entry. With 50 entries, an end index of 30
        /// gives bar 31, while 49 gives -1.
        /// </summary>
        public double find_relative_mouse_x_over_day_start(DateTime time, chart_grid_mask mask)
        {
            int same_date_end_index = mask.main_grid_plot_canvas.axis_x.get_same_date_end(time);
            if (same_date_end_index != -1)
            {
                int count = mask.main_grid_plot_canvas.axis_x.get_count();
                // 必须是当前时间小于 屏幕上的最后一个时间 才有这个特殊处理
                if (same_date_end_index + 1 <= count - 1)
                {
                    return mask.get_cur_mouse_x_by_index(same_date_end_index + 1);
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the x of the last axis bar on time's date, or -1 if the date is not on the axis.
        /// </summary>
        public double find_relative_mouse_x_over_day_end(DateTime time, chart_grid_mask mask)
        {
            int same_date_end_index = mask.main_grid_plot_canvas.axis_x.get_same_date_end(time);
            if (same_date_end_index != -1)
            {
                return mask.get_cur_mouse_x_by_index(same_date_end_index);
            }

            return -1;
        }

        public string page_name
        {
            get { return _page_name; }
            set { _page_name = value; }
        }
        public bool IsDataFromSuperTradeCache
        {
            get { return _IsDataFromSuperTradeCache; }
            set { _IsDataFromSuperTradeCache = value; }
        }
        public DateTime CurTime
        {
            get { return _CurTime; }
            // Values are ignored unless the data comes from the super-trade cache. The trend pack
            // must then be a TradeTrendAndMaPack, and its help line and top bar are moved to the
            // time.
            set 
            {
                /*初始加载的时候就会有该项，会导致十字光标显示错误，所以判断一下*/
                if (!_IsDataFromSuperTradeCache)
                    return;
                if (_trend_navi != null)
                {
                    (_trend_navi.series_pack as TradeTrendAndMaPack).SetTradeHelpLine(value);
                    (_trend_navi.series_pack as TradeTrendAndMaPack).UpdateTopBarInfo(value);
                }
                _CurTime = value; 
            }
        }

        /// <summary>
        /// Subscribes a handler to the shared focus command only when the group is focusable. Each
        /// call made with the flag true adds another handler.
        /// </summary>
        public void app_set_focus_cast_command()
        {
            if (is_can_be_foucs)
            {
                ConsoleCommands.app_set_foucs_command.command_binding.Executed += (object sender, ExecutedRoutedEventArgs e) =>
                {
                    // Reacts only to the "search_function" parameter while the group is visible.
                    // It then makes every visible chart focusable and focuses it.
                    if (e.Parameter.ToString() == "search_function")
                    {
                        if (!IsVisible)
                        {
                            return;
                        }
                        foreach (ChartWidget item in chart_grid.Children)
                        {
                            if (item.IsVisible)
                            {
                                item.Focusable = true;
                                item.Focus();
                            }
                        }
                    }
                };
            }
        }

        /// <summary>
        /// Stops both limit tags before reassigning them, so a feed never runs with the old
        /// security's record. Both tags share one record.
        /// </summary>
        public void init_upperlim_btn(Security currentsecurity, RealtimeReplyData replay, string codename)
        {
            if (_trend_navi == null)
            {
                return;
            }
            _trend_navi.core_chart.LimitUpTag.StopDataFeed();
            _trend_navi.core_chart.LimitLowTag.StopDataFeed();
            record cur_record = new record(currentsecurity, codename, false, false);
            _trend_navi.core_chart.LimitUpTag.cur_record = cur_record;
            if (currentsecurity.market.IsOneOfStockB)
            {
                _trend_navi.core_chart.LimitUpTag.Visibility = Visibility.Collapsed;
            }
            _trend_navi.core_chart.LimitLowTag.cur_record = cur_record;
            
            // For any market outside the three listed, the tags keep the new record but their
            // feeds stay stopped.
            if (!currentsecurity.market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk))
            {
                return;
            }
            // The realtime reply must hold an entry for this security, since the indexer is used
            // directly.
            var dic = replay.data[currentsecurity];
            _trend_navi.core_chart.LimitUpTag.change_status_self(dic);
            _trend_navi.core_chart.LimitUpTag.ParentModule = this.ParentModule;
            _trend_navi.core_chart.LimitUpTag.StartDataFeed();

            _trend_navi.core_chart.LimitLowTag.change_status_self(dic);
            _trend_navi.core_chart.LimitLowTag.ParentModule = this.ParentModule;
            _trend_navi.core_chart.LimitLowTag.StartDataFeed();
        }
        /// <summary>
        /// Completion handler for do_important_request. UserData must be the ImportantData created
        /// there; once the news tag is set up, the request is handed to GC_Timer_Instance.
        /// </summary>
        private void handle_important_request(Weldalio.Sdk.Requestor req, ReplyData data)
        {
            ImportantData userdata = (ImportantData)((req.request_args as InfoServerFileRequestArgs).UserData);
            var replay = data as InfoServerFileReplyData;
            init_important_btn(userdata.security, replay, userdata.CodeName);
            GC_Timer_Instance.GetInstance().AddNewRequest(req);
        }
        /// <summary>
        /// Resets the news tag to a hidden state for the new security. Only for the three listed
        /// markets does it request that security's review file, whose reply arrives in
        /// handle_important_request.
        /// </summary>
        public void do_important_request(Security currentsecurity, string codename)
        {
            if (_trend_navi == null)
            {
                return;
            }
            record cur_record = new record(currentsecurity, codename, false, false);
            _trend_navi.core_chart.BreakingNewsTag.cur_record = cur_record;
            _trend_navi.core_chart.BreakingNewsTag.Visibility = Visibility.Collapsed;
            if (!currentsecurity.market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk))
            {
                return;
            }
            InfoServerFileRequestArgs args = new InfoServerFileRequestArgs(@"Base/client/review/" + currentsecurity.code.ToString() + ".xml") { UserData = new ImportantData() { security = currentsecurity, CodeName = codename } };
            DataService.Current.Provider.SendRequest(args).DoneUI(handle_important_request);

        }

        /// <summary>
        /// Parses the review XML and shows the news tag only when the tag's is_show flag is set and
        /// both a time and a link were found. A parse error returns and leaves the tag hidden.
        /// </summary>
        public void init_important_btn(Security currentsecurity, InfoServerFileReplyData reply, string codename)
        {   
            if (_trend_navi == null)
            {
                return;
            }
            record cur_record = new record(currentsecurity, codename, false, false);
            _trend_navi.core_chart.BreakingNewsTag.cur_record = cur_record;
            _trend_navi.core_chart.BreakingNewsTag.Visibility = Visibility.Collapsed;
            string review_url = string.Empty;
            string l_time = string.Empty;
             try
             {
                var datastr = reply.data;
                XmlDocument x = new XmlDocument();
                // With no resolver set, LoadXml does not fetch external entities or DTDs named in
                // the reply.
                x.XmlResolver = null;
                x.LoadXml(datastr);
                string eleStr = "/review/item";
                XmlNodeList nodes = x.SelectNodes(eleStr);
                // Every /review/item overwrites the pair, so the last item's first child gives the
                // time and its last child gives the link.
                foreach (XmlNode ele in nodes)
                {
                   
                    l_time = ele.FirstChild.InnerText;
                    review_url = ele.LastChild.InnerText;
                }
             }
             catch (Exception )
             {
                 return ;
             }
            if (review_url.Length > 0 && l_time.Length > 0) 
            {
                cur_record.need_visible = true;
                cur_record.url = review_url;
                {

                    // A first matching record with close_flag set keeps the tag hidden. Any other
                    // matching record shows it with the disabled brush, and a security with no
                    // record shows it highlighted.
                    if (_trend_navi.core_chart.BreakingNewsTag.is_show)
                    {
                        var matched_records = _trend_navi.core_chart.BreakingNewsTag.limit_record_list.Where(item => item.this_security == currentsecurity).ToList();
                        if (matched_records.Count > 0)
                        {

                            if (matched_records.First().close_flag)
                            {
                                return;
                            }
                            else
                            {
                                DockPanelExtension.SetBackgroundKey(_trend_navi.core_chart.BreakingNewsTag.main_doc, "Brush.Disabled");
                                _trend_navi.core_chart.BreakingNewsTag.Visibility = Visibility.Visible;
                            }
                        }
                        else
                        {
                            DockPanelExtension.SetBackgroundKey(_trend_navi.core_chart.BreakingNewsTag.main_doc, "Brush.HighLight");
                            _trend_navi.core_chart.BreakingNewsTag.Visibility = Visibility.Visible;
                        }
                    }
                }
            }
           
        }

        /// <summary>
        /// Zooming in is refused only when both the bar interval and the point width equal the
        /// first entries of Misc's tables; any other combination allows it.
        /// </summary>
        public bool is_can_zoom_in()
        {
            var cur_axis_info = candle_instance.get_instance().get_candle_info(group_id);
            if (cur_axis_info.interval_width == Misc.point_intervals[0] && cur_axis_info.point_width == Misc.point_widths[0]) // zoom in
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Passes the rectangle to every i_zoominable found in this group's visual tree.
        /// </summary>
        public void zoom_in(Rect rect)
        {
            foreach (i_zoominable iter in Weldalio.Sdk.Helpers.find_visual_children<i_zoominable>(this))
            {
                iter.zoom_in(rect);
            }
        }

        /// <summary>
        /// Candle and trend groups accept a selection only when its left edge lies over the series;
        /// any other family always accepts.
        /// </summary>
        public bool is_can_selected(Rect rect)
        {
            if (family == chart_family.candle)
            {
                return grid_mask.is_in_of_series(rect.TopLeft.X);
            }

            else if (family == chart_family.trend)
            {
                return grid_mask.is_in_of_series(rect.TopLeft.X);
            }

            return true;
        }
        /// <summary>
        /// Returns the first Label in the top bar's DockPanel whose string content contains either
        /// text. It returns null when the content is not a DockPanel or no label matches.
        /// </summary>
        private Label get_title_label(ChartWidget iter_chart, string type1, string type2)
        {
            var item_dock = iter_chart.core_chart.top_bar.Content as DockPanel;
            if (item_dock != null)
            {
                foreach (var item_label in item_dock.Children)
                {
                    if (item_label is Label)
                    {
                        var tip_name = (item_label as Label).Content as string;
                        if (tip_name != null)
                            if (tip_name.IndexOf(type1) >= 0 || tip_name.IndexOf(type2) >= 0 )
                            {
                                return item_label as Label;
                            }
                    }
                }
            }
            return null;
        }
    }
}
