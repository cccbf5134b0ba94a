/*
 * Handles the keyboard, mouse-wheel and mouse-move input that drives the crosshair, the X/Y
 * sliders and the floating summary window across every chart stacked in chart_grid. Arrow keys
 * step the crosshair one bar or trade time at a time. They take the starting date from the mouse
 * position, the X slider text or the "时间" summary entry, then update grid_mask, the sliders and
 * the float window on the hovered chart. Ctrl+wheel changes the multi-day trend count or zooms
 * each IZoomable child. Mouse moves and leaves refresh or hide the crosshair, and
 * replied_updatefloat rebuilds summary_dictionary. Most of these methods report the new position
 * through _event_move_cross as a (previous time, time, period) triple, and they share
 * menu_is_show_cross_line, summary_dictionary, grid_mask and chart_which_has_summary_reporter.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Module.Charting.Kline_Indicator;
using Module.Charting.Trend;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Module.Charting
{
    public partial class chart_group_Widget : Widget, IChartGroup, ISecuritySettable, IChartGroupConfigurable, IChartFamilySettable, IRelativeSecurityType, IPeriodSettable, i_zoominable, i_can_selecteable, IStatisticConfigurable, i_set_dock_grid, i_jeton_control_setable, IChangeTrendCanldeSettable, IFunctionSettable, IDoubleClick, i_indictorKeys_settable, ITradeInterface, IHistroyCharting, IDateTimeConfigurable, IWeekEventListenerNode
    {
        #region K线键盘事件

        /// <summary>
        /// Moves the crosshair left or right one step on the chart under the mouse. On the first
        /// press it only shows the crosshair and jumps it to an end of the data. Trend-style charts
        /// and candle/volume charts take separate branches, picked by the family of the first
        /// visible chart.
        /// </summary>
        private void handle_LeftRight_key_down(object sender, KeyEventArgs e)
        {
            // Groups built without crosshair support ignore arrow keys entirely, and e.Handled
            // stays false so the key keeps routing.
            if (!_is_have_cross_line)
                return;
            // Captures whether the crosshair was already visible before this press. When it was
            // hidden, the press turns it on and the code below jumps to an end (±1000 steps)
            // instead of stepping by one.
            var is_cross_line = menu_is_show_cross_line;
            if (!menu_is_show_cross_line)
                menu_is_show_cross_line = true;

            // A real year in m_zoom_in_out_sel_date means a zoom anchor date is held; a key move
            // replaces that anchor, so it is reset to the DateTime(1,1,1) "no date" value.
            candle_info scale_info = candle_instance.get_instance().get_candle_info(group_id);
            if (scale_info.m_zoom_in_out_sel_date.Year > 1000)
            {
                scale_info.m_zoom_in_out_sel_date = new DateTime(1, 1, 1);
            }


            // Only the first visible chart decides the branch: candle or volume family sends the
            // key to the bar-stepping branch (showlayout false); any other family, or no visible
            // chart at all, keeps the trend branch.
            bool showlayout = true;
            foreach (ChartWidget chart in chart_grid.Children)
            {
                if (chart.IsVisible)
                {
                    if (chart.series_pack.family != chart_family.candle
                        && chart.series_pack.family != chart_family.volumn)
                    {
                        break;
                    }
                    else
                    {
                        showlayout = false;
                        break;
                    }

                }
            }


            // Filled by get_move_next_point with the series value at the new point; it stays NaN
            // when the series reports none, and then the value slider is left alone.
            double last_seriers_value = double.NaN;
            DateTime cur_select_date = new DateTime(1, 1, 1);
            if (showlayout)
            {
                // mouse_x is only passed to update_float_window; the start date itself comes from
                // grid_mask.mouse_x_value or the summary below.
                Point mouse_pos = Mouse.GetPosition(grid_mask);
                double mouse_x = mouse_pos.X;
                // In simple style the starting date is derived from where the mouse sits on the
                // trend navigator's time axis.
                if (_chart_style_type == ChartGroupType.simple)
                {
                    if (_trend_navi != null)
                    {
                        double vcentro_width = _trend_navi.core_chart.canvas.jihe_area.Width;
                        double axis_y_width = _trend_navi.core_chart.canvas.axis_y_area.Width;
                        double plot_width = _trend_navi.core_chart.canvas.plot_area.Width;

                        // The plot begins after the jihe area and the Y axis, so both widths are
                        // subtracted before dividing by the plot width. Example: mouse_x_value
                        // 500, jihe 40, axis 60, plot 800 gives (500-40-60)/800 = 0.5, the middle
                        // of the axis.
                        double ratio = (grid_mask.mouse_x_value - vcentro_width - axis_y_width) / plot_width;
                        cur_select_date = _trend_navi.core_chart.canvas.axis_x.ratio_to_value(ratio);
                        // Seconds are stripped so the date matches the minute-level trade times
                        // that get_pre_trade_date / get_next_trade_date compare against.
                        cur_select_date = cur_select_date.AddSeconds(-cur_select_date.Second);
                    }
                }
                else
                {
                    if (summary_dictionary != null)
                    {
                        summary_value summary_value = null;
                        // Otherwise the last summary shown in the float window supplies the
                        // current crosshair time, again truncated to the minute.
                        if (dic_try_get_value(summary_dictionary, "时间", ref summary_value))
                        {
                            if (summary_value.date_time != null && (summary_value.date_time != null))
                            {
                                DateTime dateTime = summary_value.date_time.Value;
                                cur_select_date = dateTime.AddSeconds(-summary_value.date_time.Value.Second);
                            }
                        }
                    }
                }
                // Stays at default(DateTime), which equals DateTime(1,1,1), when no visible chart
                // is under the mouse; the event below then sends that empty pair.
                DateTime move_time = default(DateTime);

                // Only the first visible chart under the mouse is moved; the loop breaks after
                // handling it.
                foreach (ChartWidget chart_item in chart_grid.Children)
                {
                    if (chart_item.IsVisible && extention.isChartMouseOver(chart_item))
                    {
                        Point seriers_pos;
                        Point chart_position;
                        if (is_cross_line)
                        {
                            // Steps to the neighbouring trade time and clamps to the last loaded
                            // time, so Right on the final point stays on it.
                            move_time = (e.Key == System.Windows.Input.Key.Left) ? chart_item.core_chart.canvas.axis_x.get_pre_trade_date(cur_select_date) : chart_item.core_chart.canvas.axis_x.get_next_trade_date(cur_select_date);
                            if (move_time > chart_item.core_chart.canvas.main_series.GetLastTime())
                            {
                                move_time = chart_item.core_chart.canvas.main_series.GetLastTime();
                            }

                            seriers_pos = chart_item.core_chart.canvas.main_series.get_move_next_point(e.Key == System.Windows.Input.Key.Left ? -1 : 1, cur_select_date, ref last_seriers_value);
                            chart_position = chart_item.core_chart.canvas.TranslatePoint(seriers_pos, grid_mask);
                        }
                        else
                        {
                            // Crosshair was hidden: Left jumps to the last time and Right to the
                            // first axis scale, and the ±1000 step pushes the series point to the
                            // matching end.
                            move_time = (e.Key == System.Windows.Input.Key.Left) ? chart_item.core_chart.canvas.main_series.GetLastTime() : chart_item.core_chart.canvas.axis_x.get_scales().First();
                            seriers_pos = chart_item.core_chart.canvas.main_series.get_move_next_point(e.Key == System.Windows.Input.Key.Left ? 1000 : -1000, cur_select_date, ref last_seriers_value);
                            chart_position = chart_item.core_chart.canvas.TranslatePoint(seriers_pos, grid_mask);
                        }

                        // Marks the key handled only when a hovered chart was found, so arrow keys
                        // still reach other handlers otherwise.
                        e.Handled = true;
                        grid_mask.move_cross_and_star_location(seriers_pos.X, chart_position.Y, false);
                        // update_float_window returns a non-empty string when it has a Y slider
                        // text; that string then overrides the report_data text set just before.
                        string summary_str = this.update_float_window(move_time, mouse_x);

                        var chart_point_mouse_x = grid_mask.get_date_by_mouse_x(chart_position.X);
                        report_data report_data_y = grid_mask.new_request_report_data(chart_item.core_chart.canvas, chart_point_mouse_x, seriers_pos.Y);

                        if (report_data_y != null)
                            grid_mask.update_y_date_slider(report_data_y.slider_y_content);
                        if (summary_str != string.Empty)
                            grid_mask.update_y_date_slider(summary_str);

                        // The value found by get_move_next_point is formatted with the chart's own
                        // Y-axis unit, max and format and shown on that chart's mask, not on
                        // grid_mask.
                        if (!double.IsNaN(last_seriers_value))
                            chart_item.core_chart.canvas.mask.update_y_date_slider(
                                Helpers.ConverVolumeToString((double)last_seriers_value,
                                     chart_item.core_chart.canvas.axis_y.unit_scale,
                                     chart_item.core_chart.canvas.axis_y.get_max_value(),
                                     chart_item.core_chart.canvas.axis_y.format_string,
                                     false));
                        string t = "";
                        // Multi-day trend spans several days, so the slider includes month/day; a
                        // single-day trend shows only hours and minutes.
                        if (chart_item.core_chart.canvas.axis_x.is_mulity_trend)
                        {
                            t = move_time.ToString("MM/dd HH:mm");
                        }
                        else
                        {
                            t = move_time.ToString("HH:mm");
                        }


                        grid_mask.update_x_date_slider(t);
                        this.FloatWindowLocationUpdate(chart_position);
                        break;
                    }
                }


                // Listeners get the previous axis time and the new time. The empty DateTime(1,1,1)
                // pair is sent unchanged, because get_pre_datetime would look it up on the axis.
                if (this._event_move_cross != null)
                {
                    if ((move_time == new DateTime(1, 1, 1)))
                        this._event_move_cross(new DateTime(1, 1, 1), new DateTime(1, 1, 1), Periods.trend, false);
                    else
                        this._event_move_cross(this.get_pre_datetime(move_time), move_time, Periods.trend, false);
                }

            }
            else
            {
                if (!showlayout)
                {
                    // Bar-stepping branch. The start date comes from the X slider text in realtime
                    // style, from the hovered candle pack's mouse-X mapping in simple style, and
                    // otherwise from the "时间" summary entry.
                    if (_chart_style_type == ChartGroupType.realtime)
                    {
                        string selected = get_cur_sel_date_by_slider_x();
                        cur_select_date = this.convert_string_to_Datetime(selected);
                    }
                    else if (_chart_style_type == ChartGroupType.simple)
                    {
                        foreach (ChartWidget chart_item in chart_grid.Children)
                        {
                            if (chart_item.IsVisible && chart_item.IsMouseOver)
                            {
                                var current_pack = chart_item.series_pack;
                                if (current_pack is CandleBasePack)
                                {
                                    // Every visible, hovered candle-based chart is asked in turn,
                                    // so the last matching one in chart_grid order sets the date.
                                    cur_select_date = (current_pack as CandleBasePack).ConvertMouseXToDateTime(grid_mask.mouse_x_value);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (summary_dictionary != null)
                        {
                            summary_value summary_value = null;
                            if (dic_try_get_value(summary_dictionary, "时间", ref summary_value) && summary_value.date_time != null)
                            {
                                if (summary_value.date_time != null)
                                {
                                    // Volume charts skip the summary time here; they fall back to
                                    // the reporter's HelpTime just below.
                                    if (family != chart_family.volumn)
                                    {
                                        DateTime dateTime = summary_value.date_time.Value;
                                        cur_select_date = dateTime.AddSeconds(-summary_value.date_time.Value.Second);
                                    }
                                }
                            }
                        }
                    }

                    // A year before 1970 means no usable date was found above (the DateTime(1,1,1)
                    // value). A volume group whose reporter is a TradeTrendAndMaPack then starts
                    // from its HelpTime.
                    if (this.family == chart_family.volumn
                        && cur_select_date.Year < 1970
                        && chart_which_has_summary_reporter != null
                        && chart_which_has_summary_reporter.series_pack is TradeTrendAndMaPack)
                    {
                        cur_select_date = (chart_which_has_summary_reporter.series_pack as TradeTrendAndMaPack).HelpTime;
                    }

                    DateTime move_time = default(DateTime);
                    // Every visible chart is passed to move_cross_and_star_with_offset until the
                    // hovered one is reached and the loop breaks. An offset of -1 from it means
                    // the step would leave the visible bars, and the data window must scroll one
                    // bar instead.
                    foreach (ChartWidget chart_item in chart_grid.Children)
                    {
                        if (chart_item.IsVisible)
                        {
                            int offset = grid_mask.move_cross_and_star_with_offset(e.Key == System.Windows.Input.Key.Left ? -1 : 1, true, cur_select_date);
                            if (!extention.isChartMouseOver(chart_item))
                            {
                                // A chart that is not hovered is scrolled only if it is the
                                // summary reporter, the step left the visible bars and the
                                // crosshair was already showing. That keeps the reporter's window
                                // in step with the key.
                                if (chart_item.is_summary_reporter && offset == -1 && is_cross_line && chart_item.series_pack is CandleBasePack)
                                {
                                    (chart_item.series_pack as CandleBasePack)?.move_offset(e.Key == System.Windows.Input.Key.Left ? -1 : 1, false);
                                }
                            }
                            else
                            {
                                // Flags that the last crosshair move came from an arrow key, for
                                // code outside this handler that reads the field.
                                _is_candle_key_down_left_or_right = true;
                                // An empty X axis has no dates to step to, so the handler returns
                                // before marking the key handled or firing the event.
                                if (chart_item.core_chart.canvas.axis_x.get_scales().Count == 0)
                                    return;
                                Point seriers_pos;
                                Point chart_position;
                                if (is_cross_line)
                                {
                                    move_time = (e.Key == System.Windows.Input.Key.Left ? chart_item.core_chart.canvas.axis_x.get_pre_trade_date(cur_select_date) : chart_item.core_chart.canvas.axis_x.get_next_trade_date(cur_select_date));
                                    // At the first visible scale, the axis cannot supply an
                                    // earlier date, so the previous key is taken from the
                                    // reporter's main-series cache. The same applies at the last
                                    // scale for Right.
                                    if (e.Key == System.Windows.Input.Key.Left && chart_item.core_chart.canvas.axis_x.get_scales().First() == cur_select_date)
                                    {
                                        move_time = get_cache_date_time(cur_select_date, -1);
                                    }
                                    if (e.Key == System.Windows.Input.Key.Right && chart_item.core_chart.canvas.axis_x.get_scales().Last() == cur_select_date)
                                    {
                                        move_time = get_cache_date_time(cur_select_date, 1);
                                    }
                                    // Formula packs compute the next point themselves; other packs
                                    // delegate to the canvas main series.
                                    if (chart_item.series_pack is CandleFormulaPack)
                                    {
                                        seriers_pos = (chart_item.series_pack as CandleFormulaPack).get_move_next_point(e.Key == System.Windows.Input.Key.Left ? -1 : 1, cur_select_date, ref last_seriers_value);
                                    }
                                    else
                                    {
                                        seriers_pos = chart_item.core_chart.canvas.main_series.get_move_next_point(e.Key == System.Windows.Input.Key.Left ? -1 : 1, cur_select_date, ref last_seriers_value);
                                    }
                                    chart_position = chart_item.core_chart.canvas.TranslatePoint(seriers_pos, grid_mask);
                                }
                                else
                                {
                                    // First press with the crosshair hidden: Left jumps to the
                                    // last scale, Right to the first. The offset is zeroed so the
                                    // data window is not scrolled on this press.
                                    move_time = (e.Key == System.Windows.Input.Key.Left ? chart_item.core_chart.canvas.axis_x.get_scales().Last() : chart_item.core_chart.canvas.axis_x.get_scales().First());
                                    if (chart_item.series_pack is CandleFormulaPack)
                                    {
                                        seriers_pos = (chart_item.series_pack as CandleFormulaPack).get_move_next_point(e.Key == System.Windows.Input.Key.Left ? 1000 : -1000, cur_select_date, ref last_seriers_value);
                                    }
                                    else
                                    {
                                        seriers_pos = chart_item.core_chart.canvas.main_series.get_move_next_point(e.Key == System.Windows.Input.Key.Left ? 1000 : -1000, cur_select_date, ref last_seriers_value);
                                    }
                                    chart_position = chart_item.core_chart.canvas.TranslatePoint(seriers_pos, grid_mask);
                                    if (offset == -1)
                                        offset = 0;
                                }


                                grid_mask.move_cross_and_star_location(seriers_pos.X, chart_position.Y, false);
                                Point midPoint1 = Mouse.GetPosition(grid_mask);
                                string summary_str = update_float_window(move_time, seriers_pos.X);
                                if (this._candle_navi != null && this._candle_navi.series_pack is CandlePack)
                                {
                                    var newsummary_dictionary = (this._candle_navi.series_pack as CandlePack).summary_from_position(seriers_pos.X, 0);
                                    this.remove_ma_value(newsummary_dictionary, (this._candle_navi.series_pack as CandlePack));
                                }
                                // Builds the X slider text from move_time; its format must stay
                                // one that convert_string_to_Datetime can parse back.
                                string string_time = "";
                                // Volume shows seconds. Over-day periods show yyyyMMdd plus the
                                // current culture's day name, which convert_string_to_Datetime
                                // cuts off before parsing.
                                if (family == chart_family.volumn)
                                {
                                    string_time = move_time.ToString("HH:mm:ss");
                                }
                                else if (chart_item.series_pack.candle_period.IsOverDay)
                                {
                                    string_time = move_time.ToString("yyyyMMdd");
                                    string week_day = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(move_time.DayOfWeek);
                                    string_time += " " + week_day;
                                }
                                else
                                {
                                    string_time = move_time.ToString("MM-dd HH:mm");
                                }
                                // Trend and tick-volume packs show the Y slider from the current
                                // summary, using the "最新" and "单笔量" entries respectively, instead
                                // of a computed value.
                                if (chart_item.series_pack is TradeTrendAndMaPack)
                                {
                                    summary_value key = null;
                                    if (dic_try_get_value(summary_dictionary, "最新", ref key))
                                    {
                                        var trend_value_string = key.string_value;
                                        grid_mask.update_y_date_slider(trend_value_string);
                                    }
                                }
                                else if (chart_item.series_pack is TradeVolumePack)
                                {
                                    summary_value key = null;
                                    if (dic_try_get_value(summary_dictionary, "单笔量", ref key))
                                    {
                                        var trend_value_string = key.string_value;
                                        grid_mask.update_y_date_slider(trend_value_string);
                                    }
                                }

                                grid_mask.update_x_date_slider(string_time);

                                // A non-empty float-window result replaces the summary-based Y
                                // slider text set just above.
                                if (summary_str != string.Empty)
                                    grid_mask.update_y_date_slider(summary_str);

                                // Maps the crosshair X back to a bar index so the report data for
                                // the Y slider uses the same bar the crosshair landed on.
                                int index = grid_mask.get_cur_mouse_x_index(chart_position.X);
                                bool is_over_day = chart_item.series_pack.candle_period.IsOverDay;
                                report_data report_data_y = grid_mask.new_request_report_data_with_index(chart_item.core_chart.canvas, index, seriers_pos.Y, is_over_day);
                                if (report_data_y != null)
                                {
                                    // A real series value goes to the chart's own mask in its axis
                                    // format; without one, the generic report text goes to
                                    // grid_mask.
                                    if (!double.IsNaN(last_seriers_value))
                                    {
                                        chart_item.core_chart.canvas.mask.update_y_date_slider(
                                                   Helpers.ConverVolumeToString((double)last_seriers_value,
                                                   chart_item.core_chart.canvas.axis_y.unit_scale,
                                                   chart_item.core_chart.canvas.axis_y.get_max_value(),
                                                   chart_item.core_chart.canvas.axis_y.format_string, false));
                                    }
                                    else
                                    {
                                        grid_mask.update_y_date_slider(report_data_y.slider_y_content);
                                    }
                                }
                                // The step crossed the edge of the visible bars, so the hovered
                                // pack scrolls its window one bar in the key's direction.
                                if (offset == -1 && chart_item.series_pack is CandleBasePack)
                                {
                                    (chart_item.series_pack as CandleBasePack)?.move_offset(e.Key == System.Windows.Input.Key.Left ? -1 : 1, false);
                                }
                                this.FloatWindowLocationUpdate(chart_position);
                                break;
                            }
                        }
                    }
                    // Set after the loop, so in this branch the key is handled even when no chart
                    // was hovered, unless the empty-axis return above ran first.
                    e.Handled = true;
                    // Reports the move with the candle navigator's period; when no chart was
                    // hovered move_time is still default(DateTime).
                    if (this._event_move_cross != null && this._candle_navi != null)
                        this._event_move_cross(get_pre_datetime(move_time), move_time, this._candle_navi.series_pack.candle_period, false);
                }
            }
        }

        /// <summary>
        /// Returns the key beside date_time in the reporter pack's group_main_series_cache_dic,
        /// taken in the order its Keys enumerate. Example: keys [a,b,c], date b, offset -1 gives a,
        /// and offset +1 gives c. Date a is returned unchanged because the index must be above 0.
        /// Date c with +1 runs past the end, and the catch returns c.
        /// </summary>
        private DateTime get_cache_date_time(DateTime date_time, int offset)
        {
            // A null reporter or a neighbour index past the end throws; the catch turns either
            // case into the unchanged date.
            try
            {
                if (chart_which_has_summary_reporter.series_pack.group_main_series_cache_dic != null)
                {
                    if (chart_which_has_summary_reporter.series_pack.group_main_series_cache_dic.ContainsKey(date_time))
                    {
                        int index = chart_which_has_summary_reporter.series_pack.group_main_series_cache_dic.Keys.ToList().IndexOf(date_time);
                        if (index > 0)
                        {
                            return chart_which_has_summary_reporter.series_pack.group_main_series_cache_dic.Keys.ToList()[index + offset];
                        }
                    }
                }
            }
            catch (Exception)
            {

                return date_time;
            }

            return date_time;
        }

        /// <summary>
        /// Ctrl+wheel only: wheel-up (or a zero delta) is mapped to Key.Prior and wheel-down to
        /// Key.Next. Without Ctrl the event is not handled and scrolls normally.
        /// </summary>
        private void on_mouse_wheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            System.Windows.Input.Key key = (e.Delta < 0) ? System.Windows.Input.Key.Next : System.Windows.Input.Key.Prior;
            if (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl) || System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl))
            {
                // Prior: trend and volume groups change the multi-day trend on the "分时" chart via
                // add_mulity_trend(1, reduce_button); candle groups only log an action. Every
                // IZoomable child is then zoomed in around the slider date.
                if (key == System.Windows.Input.Key.Prior)
                {
                    if (this._family == Weldalio.Sdk.chart_family.trend || this._family == Weldalio.Sdk.chart_family.volumn)
                    {
                        // Assumes find_chart returns a chart for "分时" in trend and volume groups;
                        // the visibility check needs a non-null result.
                        UIElement chart_item = find_chart("分时");
                        if (chart_item.IsVisible)
                        {
                            ChartWidget chart = chart_item as ChartWidget;
                            if (chart.series_pack is TrendAndMaPack)
                            {
                                (chart.series_pack as TrendAndMaPack).add_mulity_trend(1, chart.core_chart.reduce_button);
                                // Usage action only; it sends an action name and label and does
                                // not affect the chart.
                                WeldalioBratenor.Current.SendActionOnce("trend_roll_remove", PageNames.QuotationPage,
                                    BratenorInputDevice.Keyboard, BratenorUserInput.KeyDown, BratenorBurying.单点, new[] { "多日分时减少" });
                            }
                            else if (chart.series_pack is TradeTrendAndMaPack)
                            {
                                (chart.series_pack as TradeTrendAndMaPack).add_mulity_trend(1, chart.core_chart.reduce_button);
                                WeldalioBratenor.Current.SendActionOnce("trend_roll_remove", PageNames.QuotationPage,
                                    BratenorInputDevice.Keyboard, BratenorUserInput.KeyDown, BratenorBurying.单点, new[] { "多日分时减少" });
                            }
                        }
                    }
                    else if (this._family == chart_family.candle)
                    {
                        WeldalioBratenor.Current.SendActionOnce("candle_roll_small", PageNames.QuotationPage,
             BratenorInputDevice.Mouse, BratenorUserInput.KeyDown, BratenorBurying.单点, new[] { "K线放大" }
             );
                    }
                    // Zoom is applied to every IZoomable visual descendant of this group, passing
                    // the crosshair state and slider date so each can keep the selected bar in
                    // view.
                    foreach (IZoomable zoom in Helpers.find_visual_children<IZoomable>(this))
                    {
                        zoom.zoom_in(menu_is_show_cross_line, get_cur_sel_date_by_slider_x());
                    }
                    e.Handled = true;
                }
                else if (key == System.Windows.Input.Key.Next)
                {
                    if (this._family == Weldalio.Sdk.chart_family.trend || this._family == Weldalio.Sdk.chart_family.volumn)
                    {
                        UIElement chart_item = find_chart("分时");
                        if (chart_item.IsVisible)
                        {
                            ChartWidget chart = chart_item as ChartWidget;
                            if (chart.series_pack is TrendAndMaPack)
                            {
                                (chart.series_pack as TrendAndMaPack).add_mulity_trend(0, chart.core_chart.add_button);
                                WeldalioBratenor.Current.SendActionOnce("trend_roll_add", PageNames.QuotationPage,
                BratenorInputDevice.Keyboard, BratenorUserInput.KeyDown, BratenorBurying.单点, new[] { "多日分时增加" });
                            }
                            else if (chart.series_pack is TradeTrendAndMaPack)
                            {
                                (chart.series_pack as TradeTrendAndMaPack).add_mulity_trend(0, chart.core_chart.add_button);
                                WeldalioBratenor.Current.SendActionOnce("trend_roll_add", PageNames.QuotationPage,
BratenorInputDevice.Keyboard, BratenorUserInput.KeyDown, BratenorBurying.单点, new[] { "多日分时增加" });
                            }
                        }
                    }
                    else if (this._family == chart_family.candle)
                    {
                        WeldalioBratenor.Current.SendActionOnce("candle_roll_big", PageNames.QuotationPage,
BratenorInputDevice.Mouse, BratenorUserInput.KeyDown, BratenorBurying.单点, new[] { "K线缩小" }
);
                    }
                    foreach (IZoomable zoom in Helpers.find_visual_children<IZoomable>(this))
                    {
                        zoom.zoom_out(menu_is_show_cross_line, get_cur_sel_date_by_slider_x());
                    }
                    e.Handled = true;
                }
            }
        }
        #endregion

        #region 鼠标事件
        /// <summary>
        /// Hides the summary box when the float window is fixed. When it is movable and the mouse
        /// went onto the box itself, nothing changes, so the user can reach the box. Otherwise the
        /// top bar shows the data at the right edge of the plot.
        /// </summary>
        private void on_mouse_leave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!this.is_can_move_float)
            {
                this.summary_box.Visibility = Visibility.Hidden;
            }
            else
            {
                if (summary_box.IsMouseOver)
                    return;
            }

            if (this.IsVisible)
            {
                // Right edge of the plot (grid width minus the default plot margin) at y 0, i.e.
                // the last bar, so the top bar falls back to the latest values.
                Point position = new Point(this.chart_grid.ActualWidth - ChartCanvas.default_plot_margin_x, 0);
                this.IndexTopBarDataUpate(position);

                // Only quotation groups and simple-style groups also refresh their UI info from
                // that edge point.
                if (this.is_quotation_chart_group || this.chart_style_type == ChartGroupType.simple)
                {
                    this.UpdateUiInfo(position);
                }
            }
        }



        /// <summary>
        /// Parses X slider text back into a date. Volume: the text before the last colon is read as
        /// MM-dd HH:mm with the year of candle_date_time, and the two characters after it as
        /// seconds, 0 if not a number. Over-day: the first 8 characters are read as yyyyMMdd when a
        /// space and a day name follow. Anything else: yyyy-MM-dd HH:mm. Any failure, or volume
        /// text with no colon after its first character, gives DateTime(1,1,1).
        /// </summary>
        public DateTime convert_string_to_Datetime(string str_date)
        {
            try
            {
                if (family == chart_family.volumn)
                {
                    // Volume text ends with ":ss"; the last colon separates the seconds from the
                    // "MM-dd HH:mm" part.
                    int split_index = str_date.LastIndexOf(":");
                    if (split_index > 0)
                    {
                        string string_no_second = str_date.Substring(0, split_index);
                        // The slider text has no year, so the year of candle_date_time is prefixed
                        // before parsing.
                        string_no_second = this.candle_date_time.Year.ToString() + "-" + string_no_second;
                        DateTime no_second_ret = DateTime.ParseExact(string_no_second, "yyyy-MM-dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);
                        // Takes exactly two characters after the colon. Text ending in "10:30:45"
                        // adds 45 seconds; fewer than two characters throws and ends in the catch.
                        string second_string = str_date.Substring(split_index + 1, 2);
                        int seconds = 0;
                        int.TryParse(second_string, out seconds);
                        no_second_ret = no_second_ret.AddSeconds(seconds);
                        return no_second_ret;
                    }
                }
                else
                {
                    if (this.module_period.IsOverDay)
                    {
                        // Over-day slider text is "yyyyMMdd dayname"; a space at index 8 marks the
                        // day name, which is cut off. Text without it is parsed as is and must be
                        // exactly 8 digits.
                        if (str_date.IndexOf(' ') == 8)
                            str_date = str_date.Substring(0, 8);
                        return System.DateTime.ParseExact(str_date, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        return System.DateTime.ParseExact(str_date, "yyyy-MM-dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
            }
            catch (Exception)
            {
            }
            // Reached from the catch and from volume text whose last colon is at index 0 or
            // missing; callers treat DateTime(1,1,1) as "no date".
            return new System.DateTime(1, 1, 1);
        }
        /// <summary>
        /// Returns true when the mouse is outside chart_grid or inside the top 24-pixel header
        /// band, which condition-family groups do not have. When outside, it hides a fixed summary
        /// box and, by default, the crosshair.
        /// </summary>
        private bool is_out_of_chart_grid(bool is_hide_cross = true)
        {
            Point mousePosition = Mouse.GetPosition(chart_grid);
            int head_size = 24;
            if (this._family == chart_family.condition)
                head_size = 0;
            if (mousePosition.X < 0 || mousePosition.X > this.chart_grid.ActualWidth
                || mousePosition.Y < head_size || mousePosition.Y > this.chart_grid.ActualHeight)
            {
                if (this.is_can_move_float == false)
                {
                    this.summary_box.Visibility = Visibility.Hidden;
                }

                if (is_hide_cross)
                {
                    foreach (ChartWidget chart in chart_grid.Children)
                    {
                        if (chart.IsVisible)
                        {
                            // hide_all acts on the whole grid mask, so it is enough once; it runs
                            // for each visible chart but repeats the same work.
                            this.grid_mask.hide_all();
                        }
                    }

                }
                return true;
            }

            return false;
        }



        /// <summary>
        /// 更新其他图的坐标轴
        /// </summary>
        /// <param name="is_mulity_trend"></param>
        /// <param name="mulity_count"></param>
        /// <param name="has_jihe"></param>
        public void update_other_chart_axis(bool is_mulity_trend, int mulity_count, bool has_jihe)
        {
            foreach (ChartWidget chart in chart_grid.Children)
            {
                if (chart.IsVisible)
                {
                    chart.series_pack.parent_canvas.axis_x.is_mulity_trend = is_mulity_trend;
                    chart.series_pack.parent_canvas.axis_x.mulity_count = mulity_count;
                    chart.series_pack.parent_canvas.has_jihe = has_jihe;
                }

            }

        }

        /// <summary>
        /// Same check as is_out_of_chart_grid but for a given point, with a fixed 24-pixel header
        /// and the right plot margin excluded, and no side effects.
        /// </summary>
        public bool is_out_chart_grid(System.Windows.Point point)
        {
            return point.X < 0 || point.X > this.chart_grid.ActualWidth - ChartCanvas.default_plot_margin_x || point.Y < 24 || point.Y > this.chart_grid.ActualHeight;
        }
        /// <summary>
        /// Moves the crosshair to the mouse on the first visible chart whose canvas contains the
        /// mouse vertically, then updates the sliders and fires _event_move_cross. Over a chart's
        /// top panel, or outside every chart, the crosshair is hidden.
        /// </summary>
        public void update_cross_and_slider()
        {

            if (!this.menu_is_show_cross_line)
                return;
            // With a parent window, mouse moves over other windows are ignored so the crosshair
            // does not jump.
            if (ParentWindow != null)
            {
                if (!this.ParentWindow.IsMouseOver)
                {
                    return;
                }
            }
            double material_seriers_value = double.NaN;
            // Starts as NaN and -9999 so the candle branch always computes the index and snapped X
            // from the mouse.
            int material_index = -9999;
            Point mouse = Mouse.GetPosition(grid_mask);
            if (is_out_chart_grid(mouse))
            {
                this.grid_mask.hide_all();
                // Only the group under the mouse reports the crosshair as hidden, so a group the
                // mouse is not over does not announce a hide.
                if (this._event_show_hide_cross != null && this.IsMouseOver)
                    this._event_show_hide_cross(false);
                return;
            }

            foreach (ChartWidget chart in chart_grid.Children)
            {
                if (chart.IsVisible)
                {
                    Point inner_point = Mouse.GetPosition(chart.core_chart.canvas);
                    if (inner_point.Y >= 0 && inner_point.Y <= chart.core_chart.canvas.ActualHeight)
                    {
                        DateTime selected_time = default(DateTime);
                        // The crosshair X is snapped by GetTrendCurMouseX to a trend point, while
                        // the time below is read from the raw mouse X inside the canvas.
                        double mouse_x = this.grid_mask.GetTrendCurMouseX(mouse.X);
                        if (this.family == Weldalio.Sdk.chart_family.trend || this.family == Weldalio.Sdk.chart_family.volumn)
                        {
                            this.grid_mask.move_cross_and_star_location(mouse_x, mouse.Y, true);
                            // Same plot ratio as in the key handler: mouse X minus jihe and Y-axis
                            // widths over the plot width, read in the hovered canvas's own
                            // coordinates.
                            double ratio = (inner_point.X - chart.core_chart.canvas.jihe_area.Width - chart.core_chart.canvas.axis_y_area.Width) / (chart.core_chart.canvas.plot_area.Width);
                            DateTime orginal_time = default(DateTime);
                            DateTime chart_select = chart.core_chart.canvas.axis_x.ratio_to_value(ratio);
                            orginal_time = chart.core_chart.canvas.axis_x.ratio_to_value(ratio);
                            selected_time = chart_select.AddSeconds(-orginal_time.Second);

                            // Past the last loaded point the crosshair time is clamped to the last
                            // time, so listeners never get a time beyond the data.
                            if (selected_time > chart.core_chart.canvas.main_series.GetLastTime())
                            {
                                selected_time = chart.core_chart.canvas.main_series.GetLastTime();
                            }

                            if (this._event_move_cross != null)
                            {
                                if (selected_time == new DateTime(1, 1, 1))
                                    this._event_move_cross(new DateTime(1, 1, 1), new DateTime(1, 1, 1), Periods.trend, false);
                                else
                                    this._event_move_cross(this.get_pre_datetime(selected_time), selected_time, Periods.trend, false);
                            }
                        }

                        if (this.family == Weldalio.Sdk.chart_family.candle)
                        {
                            // Candle groups need the candle navigator for period and config;
                            // without it nothing is updated or reported.
                            if (this._candle_navi == null)
                                return;
                            int config_index = this._candle_navi.series_pack.config_index;
                            var isOverDay = this._candle_navi.series_pack.candle_period.IsOverDay;
                            if (double.IsNaN(material_seriers_value) || material_index < 0)
                            {
                                // Snaps to the bar under the mouse: the mouse X gives a bar index,
                                // and the index gives the bar's X on screen.
                                material_index = grid_mask.get_cur_mouse_x_index(mouse.X);
                                material_seriers_value = grid_mask.get_cur_mouse_x_by_index(material_index);
                            }
                            grid_mask.move_cross_and_star_location(material_seriers_value, mouse.Y, true);
                            report_data report_data_x = grid_mask.new_request_report_data_with_index(chart.core_chart.canvas, material_index, inner_point.Y, isOverDay);
                            if (report_data_x != null)
                                report_data_x.apply(grid_mask);

                            if (this._event_move_cross != null)
                            {
                                BaseSeries bianhuashiyi = chart.core_chart.canvas.serieses.First();
                                // The bar index is clamped to the last bar of the first series'
                                // axis. Example: 120 bars and index 125 gives 119.
                                if (material_index >= bianhuashiyi.parent_canvas.axis_x.get_count())
                                {
                                    material_index = bianhuashiyi.parent_canvas.axis_x.get_count() - 1;
                                }
                                if (material_index < bianhuashiyi.parent_canvas.axis_x.get_count())
                                {
                                    var candlestr = get_cur_sel_date_by_slider_x();

                                    // Without slider text the bar's date comes from the axis by
                                    // index; with it, the candle pack parses the slider text,
                                    // which follows the visible slider.
                                    if (string.IsNullOrEmpty(candlestr))
                                    {
                                        var my_select = bianhuashiyi.parent_canvas.axis_x.index_to_value(material_index);
                                        this._event_move_cross(this.get_pre_datetime(my_select), my_select, this._candle_navi.series_pack.candle_period, false);
                                    }
                                    else
                                    {
                                        DateTime m_str = _candle_navi.series_pack.get_data_time(candlestr);
                                        this._event_move_cross(this.get_pre_datetime(m_str), m_str, this._candle_navi.series_pack.candle_period, false);
                                    }

                                }
                            }
                        }
                        else
                        {
                            // Non-candle families build the report from the time computed in the
                            // trend branch; other families get default(DateTime) here.
                            report_data report_data_x = grid_mask.new_request_report_data(chart.core_chart.canvas, selected_time, inner_point.Y);
                            if (report_data_x != null)
                                report_data_x.apply(grid_mask);
                        }
                        return;

                    }
                }
            }
            // No canvas contained the mouse; over a chart's top panel the crosshair is hidden so
            // it does not overlap the header.
            foreach (ChartWidget chart in chart_grid.Children)
            {
                if (chart.IsVisible)
                {
                    Point top_panel_point = Mouse.GetPosition(chart.core_chart.top_panel);
                    if (top_panel_point.Y >= 0 && top_panel_point.Y <= chart.core_chart.top_panel.ActualHeight)
                    {
                        grid_mask.hide_all();
                        return;
                    }
                }
            }

            grid_mask.hide_all();
        }
        /// <summary>
        /// Returns the axis value one bar before time on the main plot canvas of grid_mask.
        /// Example: time at index 5 gives index 4's value. At index 0 or below, time itself is
        /// returned, so the first bar is its own predecessor.
        /// </summary>
        private DateTime get_pre_datetime(DateTime time)
        {
            ChartCanvas canvas = grid_mask.main_grid_plot_canvas;
            int index = canvas.axis_x.value_to_index(time);
            if (index <= 0)
                return time;
            return canvas.axis_x.index_to_value(index - 1);
        }
        /// <summary>
        /// UI info follows the mouse only while the crosshair is shown and a reporter exists; the
        /// float window position is updated on every move.
        /// </summary>
        private void mouse_move_update(Point position)
        {
            if (this.menu_is_show_cross_line && this.chart_which_has_summary_reporter != null)
                this.UpdateUiInfo(position);
            this.FloatWindowLocationUpdate(position);
        }

        /// <summary>
        /// Rebuilds the float window summary at the crosshair position stored in grid_mask. It
        /// needs a summary reporter and a visible crosshair, and ends by storing the result in
        /// summary_dictionary, which the key handler later reads for "时间".
        /// </summary>
        private void replied_updatefloat()
        {
            if (this.chart_which_has_summary_reporter == null)
                return;

            if (!this.menu_is_show_cross_line)
                return;
            List<KeyValuePair<string, summary_value>> summaryDictionary = new List<KeyValuePair<string, summary_value>>();
            // Only the first visible chart is used, and just to translate the stored grid_mask
            // point into canvas coordinates; the summary always comes from the reporter.
            foreach (ChartWidget chart in this.chart_grid.Children)
            {
                if (chart.IsVisible)
                {
                    Point point = new Point(this.grid_mask.mouse_x_value, this.grid_mask.mouse_y_value);
                    point = this.grid_mask.TranslatePoint(point, chart.core_chart.canvas);
                    SecuritySeriesPack seriesPack = this.chart_which_has_summary_reporter.series_pack;
                    // Candle packs use both coordinates and have their MA entries removed by
                    // remove_ma_value; other packs use X only.
                    if (seriesPack is CandlePack)
                    {
                        summaryDictionary = (seriesPack as CandlePack).summary_from_position(point.X, point.Y);
                        summaryDictionary = this.remove_ma_value(summaryDictionary, seriesPack as CandlePack);
                        break;
                    }
                    else
                    {
                        summaryDictionary = this.chart_which_has_summary_reporter.summary_from_position(point.X);
                        break;
                    }
                }


            }
            // With no visible chart the list stays empty, and both updates and the stored field
            // get the empty list. The field is replaced only after both window updates.
            this.UpdateFloatWindowForYData(summaryDictionary);
            this.UpdateFloatWindow(summaryDictionary);

            this.summary_dictionary = summaryDictionary;
        }
        #endregion
    }
}
