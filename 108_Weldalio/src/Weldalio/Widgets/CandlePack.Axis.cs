/*
 * Sets the vertical price axis of a candle chart pack and keeps the chart's grouped series in step
 * with it. change_axis_y_type switches the axis between plain, percent and base-10 log scales. It
 * widens the range with the pack's stored extremes, the current pack's extremes and any
 * overlapping series, and falls back to the plain scale when the data cannot be shown on the
 * chosen one. UpdateCandlePackAsync refreshes the pack for a candle_info: it awaits each grouped
 * main formula pack, grows the stored extremes, rescales the axis in the current mode, redraws
 * grouped series and titles, shifts drawing lines and restores the cross line at a zoom date. Both
 * methods read and write pack_and_cur_pack_max and pack_and_cur_pack_min, and both give axis_ya
 * the same range as axis_y.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Weldalio.Api.Quotes;
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.UI;

namespace Weldalio.Widgets 
{
    public sealed partial class CandlePack : CandleBasePack
    {
        /// <summary>
        /// Orders candle points by timestamp ticks, earliest first. UpdateCandlePackAsync passes it
        /// to List.BinarySearch to find the point at a zoom date, which only gives right answers
        /// when the points list is already in ascending date order.
        /// </summary>
        public class series_date_compare : IComparer<candle_point>
        {
            public series_date_compare()
            { }
            /// <summary>
            /// Compares ticks directly rather than subtracting them and returns 1, -1 or 0. Only
            /// date_time is looked at, so two points at the same moment compare equal whatever
            /// their prices.
            /// </summary>
            public int Compare(candle_point x, candle_point y)
            {
                long xticks = x.date_time.Ticks;
                long yticks = y.date_time.Ticks;

                if (xticks > yticks)
                {
                    return 1;
                }
                else if (xticks < yticks)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// Pairs a Security with a display name; color_index starts at -1 and the constructor
        /// leaves it there.
        /// </summary>
        public class code_to_name
        {
            public Security _se = null;
            public string _name = null;
            public int color_index = -1;

            public code_to_name(Security se, string name)
            {
                _se = se;
                _name = name;
            }
        }

        /// <summary>
        /// Widens four running extremes with every overlapping candle series, both in price units
        /// and as a fraction of change from that series' own first valid open. The ref arguments
        /// come in holding the main pack's values and are only pushed outward, never narrowed. On a
        /// minute period it returns at once and leaves all four untouched. Example: first open 10,
        /// highest 12 and lowest 9 give 0.2 and -0.1, so percent_overlap_up becomes at least 0.2
        /// and percent_overlap_down at most -0.1.
        /// </summary>
        public void cal_max_min_y_range(ref double price_overlap_up,
                                        ref double price_overlap_down,
                                        ref double percent_overlap_up,
                                        ref double percent_overlap_down)
        {
            if (candle_period.IsMinute)
            {
                return;
            }

            foreach (candle_series candle in this.list_over_lap_candle)
            {
                // -1 means no valid open has been found yet; the scan skips leading NaN opens and
                // stops at the first real one.
                double first_valid_open = -1;

                foreach (candle_point point in (candle.series_data as candle_series_data).points)
                {
                    if (double.IsNaN(point.open) == false)
                    {
                        first_valid_open = point.open;
                        break;
                    }
                }

                // first_valid_open stays -1 when every open is NaN, so such a series widens
                // neither range. An open of exactly 0 also widens neither range.
                if (first_valid_open > 0)
                {
                    double converted_up = ((candle.series_data as candle_series_data).highest - first_valid_open) / first_valid_open;
                    double converted_down = ((candle.series_data as candle_series_data).lowest - first_valid_open) / first_valid_open;
                    price_overlap_up = Math.Max((candle.series_data as candle_series_data).highest, price_overlap_up);
                    price_overlap_down = Math.Min((candle.series_data as candle_series_data).lowest, price_overlap_down);
                    percent_overlap_up = Math.Max(percent_overlap_up, converted_up);
                    percent_overlap_down = Math.Min(percent_overlap_down, converted_down);
                }
            }
        }

        /// <summary>
        /// Switches this pack's axes and every grouped main pack's axes to the given scale and sets
        /// a matching range. Percent mode falls back to a recursive Default call when the lowest
        /// value is below zero, and log mode when it is at or below zero. The range in place before
        /// the call is saved so that reloading happens only if the range moved. Any exception, such
        /// as reading points[0] of an empty series, lands in the catch, which restores the plain
        /// range from the stored extremes.
        /// </summary>
        public void change_axis_y_type(AxisYType type, candle_series_data main_series_data, Security CurPacksSecurity, bool is_from_set_ya = false)
        {
            // Both stay 0 when the axis has no ranges, so any non-zero new range counts as a
            // change further down.
            double real_max = 0;
            double real_min = 0;
            if (this.parent_canvas.axis_y.is_ranges_empty() == false)
            {
                real_max = this.parent_canvas.axis_y.get_max_value();
                real_min = this.parent_canvas.axis_y.get_min_value();
            }

            try
            {
                if (main_series_data == null)
                {
                    // A null argument means this pack's own main candle series, which is what the
                    // recursive fallback calls pass.
                    main_series_data = this.MainCandleSeries.series_data as candle_series_data;
                }

                this.parent_canvas.axis_y.show_type = type;
                this.parent_canvas.axis_ya.show_type = type;

                GroupGather group_gather = null;
                // flag is reused further down to decide whether grouped main packs are redrawn.
                bool flag = ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(this.m_group_manager_id, out group_gather);
                if (flag)
                {
                    foreach (SecuritySeriesPack serise in group_gather.all_main_serise)
                    {
                        serise.parent_canvas.axis_y.show_type = type;
                        serise.parent_canvas.axis_ya.show_type = type;
                    }
                }

                if (type == AxisYType.Percent)
                {
                    // The first point's open is the 0% baseline: with open 10, a max of 12 maps to
                    // 0.2 and a min of 8 to -0.2.
                    double first_open = main_series_data.points[0].open;
                    // The percent base is written only when coming from the secondary axis and
                    // only while it is still NaN, so an earlier base survives later switches.
                    if (is_from_set_ya && double.IsNaN(this.parent_canvas.axis_y._base_value_for_percent_y))
                    {
                        this.parent_canvas.axis_y._base_value_for_percent_y = first_open;
                    }

                    double original_axis_max = this.pack_and_cur_pack_max;
                    double original_axis_min = this.pack_and_cur_pack_min;
                    double temp_cur_pack_min = main_series_data.lowest;
                    {
                        if (cur_show_pack != null)
                        {
                            // A current-pack min of NaN or -1 counts as unset and is ignored;
                            // otherwise the lower of the two minima is used.
                            temp_cur_pack_min = (double.IsNaN(cur_show_pack.min) || cur_show_pack.min == -1) ? main_series_data.lowest : Math.Min(main_series_data.lowest, cur_show_pack.min);
                        }
                    }                    
                    // A negative minimum sends the whole call back through Default mode, and this
                    // call returns without setting a percent range.
                    if (temp_cur_pack_min < 0)
                    {
                        this.change_axis_y_type(AxisYType.Default, null, CurPacksSecurity, is_from_set_ya);
                        return;
                    }
                    double converted_up = (original_axis_max - first_open) / first_open;
                    double converted_down = (original_axis_min - first_open) / first_open;
                    // Starts from the main pack's extremes and lets overlap series push both the
                    // price and the percent bounds outward before the percent pair becomes the
                    // axis range.
                    this.cal_max_min_y_range(ref original_axis_max,
                                             ref original_axis_min,
                                             ref converted_up,
                                             ref converted_down);

                    this.parent_canvas.axis_y.set_single_range(converted_down, converted_up);
                    this.parent_canvas.axis_ya.set_single_range(converted_down, converted_up);

                    if (this._jeton_control != null)
                    {
                        // _jeton_control receives the same first open that serves as the percent
                        // baseline.
                        this._jeton_control.percent_first_open = first_open;
                    }
                }
                else if (type == AxisYType.Default)
                {
                    // Plain mode uses the stored extremes as they stand, with no overlap widening.
                    this.parent_canvas.axis_y.set_single_range(this.pack_and_cur_pack_min, this.pack_and_cur_pack_max);
                    this.parent_canvas.axis_ya.set_single_range(this.pack_and_cur_pack_min, this.pack_and_cur_pack_max);
                    type = this._security.Market.Info.DefaultAxisYType;
                }
                else if (type == AxisYType.Logarithm)
                {
                    // Log10 is undefined at or below zero. A non-positive main lowest or highest,
                    // or a non-positive current-pack max or min that is set (not NaN and not -1),
                    // therefore sends the call back to Default mode.
                    if (this.MainCandleSeriesData.lowest <= 0
                        ||
                        this.MainCandleSeriesData.highest <= 0
                        || (cur_show_pack != null && (!double.IsNaN(cur_show_pack.max)) && (cur_show_pack.max != -1) && (cur_show_pack.max) <= 0) // Lite-12061: 当前是技术指标副框，切换对数坐标时，如果副框值小于0报错
                        || (cur_show_pack != null && (!double.IsNaN(cur_show_pack.min)) && (cur_show_pack.min != -1) && (cur_show_pack.min) <= 0)) // Lite-12022: 如果行情页是幅图，对主指标设置对数坐标，入参为0，报错，暂加提示
                    {
                        this.change_axis_y_type(AxisYType.Default, null, CurPacksSecurity, is_from_set_ya);
                        return;
                    }
                    // NaN extremes are replaced by 0 before the logarithm is taken.
                    double needed_max = double.IsNaN(main_series_data.highest) ? 0 : main_series_data.highest;
                    double needed_min = double.IsNaN(main_series_data.lowest) ? 0 : main_series_data.lowest;
                    needed_min = Math.Log10(needed_min);
                    needed_max = Math.Log10(needed_max);
                    var core_chart = this.parent_chart_navi.core_chart.find_stack_grid_nogrid() as candle_event;
                    double handle_bar_height = 0;
                    if (core_chart != null)
                    {
                        if (this.parent_canvas.plot_area.Height > 0)
                        {
                            // handle_bar_height is the ratio of the core chart canvas height to
                            // this plot area height. It is 0 when no core chart is found or the
                            // plot area has no height.
                            handle_bar_height = core_chart.canvas_height / this.parent_canvas.plot_area.Height;
                        }
                        else
                        {
                            handle_bar_height = 0;
                        }
                    }
                    // The log minimum is pushed down by that ratio times the log span. With lowest
                    // 10, highest 1000 and a ratio of 0.1, the logs are 1 and 3, so the min passed
                    // in is 1 - 0.1 * 2 = 0.8. The calculator's m_maxprice and m_minprice then
                    // become the range, widened by the log of any set current-pack max or min.
                    calc_candle_axis_info axis_calculator = new calc_candle_axis_info(needed_min - handle_bar_height * (needed_max - needed_min), needed_max);
                    needed_max = (cur_show_pack == null || double.IsNaN(cur_show_pack.max) || cur_show_pack.max == -1) ? (axis_calculator.m_maxprice) : Math.Max(axis_calculator.m_maxprice, Math.Log10(cur_show_pack.max));
                    needed_min = (cur_show_pack == null || double.IsNaN(cur_show_pack.min) || cur_show_pack.min == -1) ? (axis_calculator.m_minprice) : Math.Min(axis_calculator.m_minprice, Math.Log10(cur_show_pack.min));


                    this.parent_canvas.axis_y.set_single_range(needed_min, needed_max);
                    this.parent_canvas.axis_ya.set_single_range(needed_min, needed_max);
                }

                if (this._jeton_control != null)
                {
                    // _jeton_control gets the final axis bounds in whatever scale was just
                    // applied, so in those modes they are percent or log values, not prices.
                    this._jeton_control.max_price = this.parent_canvas.axis_y.get_max_value();
                    this._jeton_control.min_price = this.parent_canvas.axis_y.get_min_value();
                }

                // Everything below runs only when the new bounds differ from the ones saved at the
                // start.
                if (this.parent_canvas.axis_y.get_max_value() != real_max || this.parent_canvas.axis_y.get_min_value() != real_min)
                {
                    // With overlap series present, a change not coming from the secondary axis
                    // stops here and skips the series reassignment, the data update and the
                    // overlap reload.
                    if (this.list_over_lap.Count > 0 
                        && is_from_set_ya == false)
                    {
                        return;
                    }

                    if (is_from_set_ya)
                    {
                        // Reassigns the main and info-mine series data, and the latest-price
                        // series when that special config is on. It then replots cur_show_pack and
                        // the main line for the new range.
                        this.MainCandleSeries.series_data = this.MainCandleSeriesData;
                        this.InfoMineSeries.series_data = this.InfoMineSeriesData;
                        //Jirs: 最新价保持在右侧，不随坐标变化
                        if (Helpers.GetSpecialConfig(Functions.IsShowCurrentPriceWhenZoom))
                        {
                            this.LatestPriceSeries.series_data = LatestPriceSeriesData;
                        }
                        if (this.cur_show_pack != null)
                        {
                            this.cur_show_pack.plot_series_data(CurPacksSecurity);
                        }
                        this.SetMainLineSeriesData(CurPacksSecurity);
                        if (flag)
                        {
                            // Each grouped main pack is drawn with the first range of the primary
                            // axis, passed max first, then min.
                            foreach (SecuritySeriesPack serise in group_gather.all_main_serise)
                            {
                                (serise as CandleMainFormulaPack).DrawMainPack(this.parent_canvas.axis_y.ranges[0].max, this.parent_canvas.axis_y.ranges[0].min);
                            }
                        }

                    }
                    this.update_kxyd_series_data();

                    // Overlaps are reloaded only on the quotation page, once the first load is
                    // over and while no drag is under way.
                    if (IsInQuotationPage && is_first_load_cur_pack == false)
                    {
                        if (candle_instance.get_instance().is_state_in_draging == false)
                        {
                            this.load_all_over_lap(false, false, false);
                        }
                    }
                }
            }
            catch
            {
                // Any failure above leaves both axes on the plain range built from the stored
                // extremes.
                this.parent_canvas.axis_y.set_single_range(this.pack_and_cur_pack_min, this.pack_and_cur_pack_max);
                this.parent_canvas.axis_ya.set_single_range(this.pack_and_cur_pack_min, this.pack_and_cur_pack_max);
                type = this._security.Market.Info.DefaultAxisYType;
            }
        }

        /// <summary>
        /// Refreshes the pack for a candle_info. The grouped part runs only when this pack has a
        /// positive group id and is the group's main series; it awaits each main formula pack's
        /// result in turn, then rescales, redraws and retitles. The rest runs on every call:
        /// recording the visible candle count, reloading overlaps on the quotation page, moving
        /// drawing lines, placing the cross line at a zoom date and setting the main line data.
        /// is_lastest_update changes several of these steps.
        /// </summary>
        public async Task UpdateCandlePackAsync(ChartGroupWidget p_chart_Widget, candle_info info, bool is_lastest_update, Security CurPacksSecurity, DateTime last_time_before, DateTime time)
        {
            if (this.m_group_manager_id > 0 && this._is_main_serise_in_group)
            {
                GroupGather group_gather = null;
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(this.m_group_manager_id, out group_gather))
                {
                    // Title updates further down are skipped while the mouse is over this widget
                    // or any other grouped chart.
                    bool isMouseOverChart = false;
                    foreach (SecuritySeriesPack serise in group_gather.all_other_serise)
                    {
                        if (serise.parent_chart_navi.IsMouseOver)
                        {
                            isMouseOverChart = true;
                        }
                    }
                    if (p_chart_Widget.IsMouseOver)
                    {
                        isMouseOverChart = true;
                    }

                    bool need_update_axis = false;
                    // The loop casts every main series to CandleMainFormulaPack, so the group's
                    // main list must hold only that type. Results are awaited one pack at a time,
                    // in list order.
                    foreach (CandleMainFormulaPack serise in group_gather.all_main_serise)
                    {
                        var result = await serise.GetResultAsync(
                            info,
                            is_lastest_update, false, group_gather);

                        if (result == null)
                        {
                            continue;
                        }
                        foreach (SeriesListPoint item in result)
                        {
                            // Items with no data points are ignored. The rest can only raise the
                            // stored max or lower the stored min, and any such change marks the
                            // axis for rescaling.
                            if (item.ListData.Count != 0)
                            {
                                if (this.pack_and_cur_pack_max < item.high)
                                {
                                    need_update_axis = true;
                                    this.pack_and_cur_pack_max = item.high;
                                }
                                if (this.pack_and_cur_pack_min > item.low)
                                {
                                    need_update_axis = true;
                                    this.pack_and_cur_pack_min = item.low;
                                }
                            }
                        }
                    }
                    double original_axis_min = this.pack_and_cur_pack_min;
                    double original_axis_max = this.pack_and_cur_pack_max;
                    double open = double.NaN;
                    // Only the first point's open is taken as the percent baseline; it stays NaN
                    // when the series has no points.
                    foreach (candle_point p in this.MainCandleSeriesData.points)
                    {
                        open = p.open;
                        break;
                    }
                    if (this.parent_canvas.axis_y.show_type == AxisYType.Percent)
                    {
                        // Same conversion as in change_axis_y_type: with open 10 and stored
                        // extremes 8 and 12, the range becomes -0.2 to 0.2.
                        double converted_min = (this.pack_and_cur_pack_min - open) / open;
                        double converted_max = (this.pack_and_cur_pack_max - open) / open;
                        original_axis_min = converted_min;
                        original_axis_max = converted_max;
                    }
                    else if (this.parent_canvas.axis_y.show_type == AxisYType.Logarithm)
                    {
                        // The log conversion is skipped when the min is zero or negative, so the axis
                        // keeps the plain values in that case.
                        if (original_axis_min > 0)
                        {
                            original_axis_min = Math.Log10(original_axis_min);
                            original_axis_max = Math.Log10(original_axis_max);
                        }
                    }
                    // The axis range is set only if some result moved the stored extremes;
                    // otherwise the existing range stays.
                    if (need_update_axis)
                    {
                        this.parent_canvas.axis_y.set_single_range(original_axis_min, original_axis_max); //更新Y轴
                        this.parent_canvas.axis_ya.set_single_range(original_axis_min, original_axis_max);
                    }

                    // When the index draw step can run, the main series and grouped main packs are
                    // drawn with the converted bounds, which are percent or log units in those
                    // modes. Otherwise an empty x axis is only seeded from the main series' dates
                    // and stick sizes.
                    if (IsCalculateAllDataAndCanDraw(DrawStep.Index))
                    {
                        //Plot main Series if needed;
                        MainCandleSeries.series_data = MainCandleSeriesData;
                        if (cur_show_pack != null)
                        {
                            cur_show_pack.plot_series_data(CurPacksSecurity);
                        }

                        foreach (SecuritySeriesPack serise in group_gather.all_main_serise)
                        {
                            (serise as CandleMainFormulaPack).SetOpenPrice(open);
                            (serise as CandleMainFormulaPack).DrawMainPack(original_axis_max, original_axis_min);
                        }
                    }
                    else
                    {
                        if (this.parent_canvas.axis_x.is_empty())
                        {
                            foreach (candle_point t in this.MainCandleSeriesData.points)
                            {
                                this.parent_canvas.axis_x.add(t.date_time);
                            }
                            this.parent_canvas.axis_x.stick_width = this.MainCandleSeriesData.stick_width;
                            this.parent_canvas.axis_x.stick_interval = this.MainCandleSeriesData.stick_interval;
                        }
                    }
                    //Plot other pack
                    foreach (SecuritySeriesPack serise in group_gather.all_other_serise)
                    {
                        // Only other series whose chart is visible or that are pinned get updated,
                        // and on the first load their parameters are loaded before the update.
                        if (serise.parent_chart_navi.IsVisible
                            ||
                            serise.is_show_pin_momement)
                        {
                            if (this.is_first_load_cur_pack)
                            {
                                serise.load_param(true, false, false);
                            }

                            serise.UpdateSeriseFromMainSeries(Security, is_lastest_update, true);
                        }
                    }

                    try
                    {
                        foreach (SecuritySeriesPack serise in group_gather.all_other_serise)
                        {
                            if (isMouseOverChart == false)
                            {
                                serise.UpdateTitleData(last_time_before, time);
                            }
                        }
                        // result_for_tip is threaded through every main pack, each one receiving
                        // the list returned by the one before, and only the last pack sets the
                        // title from the accumulated list. With no main packs the title bar is
                        // filled with an empty list.
                        List<List<summary_value>> result_for_tip = new List<List<summary_value>>();
                        if (group_gather.all_main_serise.Count == 0)
                        {
                            p_chart_Widget.FillMainFormulaTitleBarContent(result_for_tip);
                        }
                        else
                        {
                            int i = 0;
                            foreach (SecuritySeriesPack serise in group_gather.all_main_serise)
                            {
                                result_for_tip = (serise as CandleMainFormulaPack).UpdateMainFormulaTitle(result_for_tip, last_time_before, time, false);
                                i++;
                                if (i == group_gather.all_main_serise.Count)
                                {
                                    // While the cross line menu is shown, an update of the latest
                                    // data leaves the title alone.
                                    if (!(is_lastest_update == true && p_chart_Widget.menu_is_show_cross_line == true))
                                    {
                                        (serise as CandleMainFormulaPack).SetTitle(result_for_tip);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    { }
                }

                group_gather = null;
            }
            // On the first load, or on an update that is not of the latest data, the visible
            // candle count is set to the number of main points and right_opt is copied into info.
            // The first-load flag is cleared here either way.
            if (this.is_first_load_cur_pack || is_lastest_update == false)
            {
                if (this.MainCandleSeries != null && this.MainCandleSeries.series_data != null && this.MainCandleSeries.series_data is candle_series_data)
                {
                    info.m_visble_kline_count = (this.MainCandleSeries.series_data as candle_series_data).points.Count;
                    info.right_opt = this.right_opt;
                }
                this.is_first_load_cur_pack = false;
            }
            if (this.IsInQuotationPage)
            {
                this.load_all_over_lap(this.is_first_load_cur_pack,
                                              is_lastest_update,
                                              true);
            }

            try
            {
                // Both lists are read at Count - 1, so an empty axis or an empty cache throws, and
                // the surrounding catch leaves the drawing lines as they are.
                List<DateTime> list_times_out = this.parent_canvas.axis_x.get_list_times();
                DateTime last_man_x_time = list_times_out[list_times_out.Count - 1];

                List<DateTime> dates = group_main_series_cache_dic.Keys.ToList();
                listDateTime = dates;
                DateTime cur_series_last_time = listDateTime[listDateTime.Count - 1];

                // On a latest-data update whose cached last date differs from the axis's last
                // date, drawing lines are neither reloaded nor moved.
                if (cur_series_last_time.CompareTo(last_man_x_time) != 0 && is_lastest_update == true)
                {
                }
                else
                {
                    // An update that is not of the latest data reloads drawing lines through the
                    // app command on the main window. On the quotation page it then records the
                    // axis's last time as the new reference.
                    if (!is_lastest_update)
                    {
                        ((RoutedCommand)ConsoleCommands.app_reload_drawline_command.command).Execute(null, Application.Current.MainWindow);
                        if (this.IsInQuotationPage)
                        {
                            this.SetFirstDrawLineTime(last_man_x_time);
                        }
                    }
                    else
                    {
                        if (this.IsInQuotationPage)
                        {
                            if (FirstDrawLineTime != default(DateTime))
                            {
                                // On a latest-data update with a recorded reference time, a
                                // positive offset shifts the current drawing lines and the
                                // rectangle's start and end by that amount. The axis's last time
                                // then becomes the new reference.
                                double offset = CalculateDrawLineOffSet();

                                if (offset > 0)
                                {
                                    drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().MoveCurrentDrawLine(offset);
                                    this.SetFirstDrawLineTime(last_man_x_time);
                                    if (this.parent_canvas.ranctange.can_plot)
                                    {
                                        this.parent_canvas.ranctange.linestart -= offset;
                                        this.parent_canvas.ranctange.lineend -= offset;
                                        this.parent_canvas.ranctange.replot();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception error)
            {
            }

            // default(DateTime) has year 1, so the year check skips a zoom date that was never
            // set.
            if (info.m_zoom_in_out_sel_date.Year > 1000)
            {
                // Only the probe point's date matters, because the comparer looks at nothing else.
                candle_point p = new candle_point(info.m_zoom_in_out_sel_date, 0, 0, 0, 0);
                int idx = (this.MainCandleSeries.series_data as candle_series_data).points.BinarySearch(p, new CandlePack.series_date_compare());

                // A negative index means no point has exactly that timestamp, and nothing is
                // moved.
                if (idx >= 0)
                {
                    // The cross line target is the found candle's close, converted to drawing
                    // space and then translated into the mask's coordinates.
                    double pos = (this.MainCandleSeries.series_data as candle_series_data).points[idx].close;
                    Point point_in_my_space = this.MainCandleSeries.point_to_candle_crosee_line_drawing_point(idx, pos,
                                                                                                               info.point_width,
                                                                                                               info.interval_width);
                    Point point_parent = this.parent_chart_navi.core_chart.canvas.TranslatePoint(point_in_my_space,
                                                                                                this.parent_chart_navi.core_chart.canvas.mask);
                    var group_widget = Helpers.get_nearest_parent_with_type<ChartGroupWidget>(this.parent_chart_navi);
                    // Only while the cross line is showing is it moved. In that case the group
                    // widget's last_position is stored in this pack's own drawing space and the
                    // slider label is set to the close price.
                    if (this.parent_chart_navi.core_chart.canvas.mask.is_show_cross_line)
                    {
                        this.parent_chart_navi.core_chart.canvas.mask.move_cross_and_star_location(point_parent.X,
                                                                                                  point_parent.Y, chart_family.candle);
                        //与放大无关系,记下方便Term/zoom_in_out_command... 触发使用
                        group_widget.last_position = point_in_my_space;
                        this.parent_chart_navi.core_chart.canvas.mask.update_y_date_slider(pos.ToString());
                    }
                }
            }

            // Main line data is set at the end of every call, whether or not the pack is in a
            // group.
            this.SetMainLineSeriesData(CurPacksSecurity);
        }
    }
}
