/*
 * Draws a sub-chart of per-bar QZXCJL volume as columns, with three moving-average lines over the
 * same values, and formats those values for the title bar. ReCalculateDicData fills kdj_dic from
 * the quote dictionary, and UpdateSeriseFromMainSeriesStep2 fills dic_mavol_list with one averaged
 * list per period in list_param. GetSeriesData then reads both stores for the visible window,
 * builds the column and polyline data, and sets the y-axis range. GetSeriesData only shows what
 * those earlier calls stored: times missing from either store add no point. UpdateTitleData and
 * summary_from_position read the same stores to build labels, colours and rise or drop marks for a
 * selected bar and the bar before it.
 */
using Weldalio.Core;
using Weldalio.DataVisualization;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Weldalio.DataModel.Business;

namespace Weldalio.Widgets
{
    public class CandleFutureQZXPack : CandleBasePack
    {
        /// <summary>
        /// The only quote field this pack asks for. get_need_request_data_ids returns this same
        /// list instance, so a caller that changes the returned list changes the stored one.
        /// </summary>
        readonly List<QuoteField> request_fields = new List<QuoteField>()
        {
            QuoteFields.QZXCJL
        };
        public override List<QuoteField> get_need_request_data_ids()
        {
            return request_fields;
        }
        public override string pack_name => "期转现";
        public override string display_name => "期转现";
        /// <summary>
        /// Holds one column per visible bar, with QZXCJL volume as its height. GetSeriesData
        /// replaces its series_data on every call, and ClearReDraw sets it to null.
        /// </summary>
        column_series candle_volume_series = new column_series()
        {
            is_qzx_column = true
        };
        public column_series gets_candle_volume_series => candle_volume_series;
        /// <summary>
        /// These three lists and dic_mavol_list are parallel and indexed 0 to 2, so position i in
        /// each refers to the same moving average. The constructor adds exactly three entries to
        /// each.
        /// </summary>
        public List<polyline_series> mavol_series_list = new List<polyline_series>();
        List<polyline_series_data> mavol_series_data_list = new List<polyline_series_data>();
        private List<List<MavolData>> dic_mavol_list = new List<List<MavolData>>();
        /// <summary>
        /// Keyed by bar time. k_value holds the QZXCJL volume, d_value the close and j_value the
        /// open. Because it is sorted, GetListDateTime returns the times in ascending order.
        /// </summary>
        SortedDictionary<DateTime, kdj_item_data> kdj_dic = new SortedDictionary<DateTime, kdj_item_data>();
        /// <summary>
        /// One (min, max) pair per period parameter, matching the 0 to 999 bounds that
        /// is_param_correct checks.
        /// </summary>
        List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>() { new KeyValuePair<int, int>(0, 999), new KeyValuePair<int, int>(0, 999), new KeyValuePair<int, int>(0, 999) };
        /// <summary>
        /// Orders MavolData by time ticks only and ignores volume, so BinarySearch with a probe
        /// MavolData(time, 0) finds the entry with that exact time. The search needs the list in
        /// ascending time order, which calculate_mavol_data gives by adding entries in list_time
        /// order.
        /// </summary>
        public class mavol_data_compare : IComparer<MavolData>
        {
            public virtual int Compare(MavolData x, MavolData y)
            {
                long num = x.time.Ticks;
                long ticks = y.time.Ticks;
                if (num > ticks)
                    return 1;
                if (num < ticks)
                    return -1;
                return 0;
            }
        }
        /// <summary>
        /// group_manager_id is stored and later picks the candle_info (bar width, spacing and plot
        /// start) that GetSeriesData reads from candle_instance.
        /// </summary>
        public CandleFutureQZXPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
        : base(chart_navi, 0)
        {
            parent_chart_navi = chart_navi;
            parent_canvas.axis_y.show_unit = true;
            parent_canvas.axis_ya.show_unit = true;
            // The column series is added with true and the moving-average series later with false.
            parent_canvas.add_series(candle_volume_series, true);
            parent_canvas.axis_x.family = chart_family.quotation;
            candle_volume_series.family = chart_family.quotation;
            parent_canvas.grid_lines.family = chart_family.quotation;
            candle_volume_series.name = "虚拟成交量";
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
            // Builds the three moving-average lines, with the third hidden at start. They go into
            // list_series before the column series, so list_series[0..2] are the MA lines that
            // summary_from_position checks for is_show and make_mavol_volume_unit reads ColorIndex
            // from.
            for (int index = 0; index < 3; index++)
            {
                var find = new polyline_series();
                if(index == 0)
                {
                    find.series_pen = Theme.Pens.MakePen(Weldalio.UI.BrushKeys.Gray8,find._line_width);
                    find.name = "MA1";
                }
                else if (index == 1)
                {
                    find.series_pen = Theme.Pens.MakePen(BrushKeys.DataUnchanged, find._line_width);
                    find.name = "MA2";
                }
                else
                {
                    find.series_pen = Theme.Pens.MakePen(BrushKeys.Pink6, find._line_width);
                    find.name = "MA3";
                    find.is_show = false;
                }
                list_series.Add(find);
                mavol_series_list.Add(find);
                mavol_series_data_list.Add(new polyline_series_data());
                dic_mavol_list.Add(new List<MavolData>());
            }
            list_series.Add(candle_volume_series);
            foreach (var mv_series in mavol_series_list)
            {
                parent_canvas.add_series(mv_series, false);
                mv_series.family = chart_family.quotation;
            }

            // When the canvas is resized while visible, the base class refreshes the series from
            // the main series.
            parent_canvas.SizeChanged += (sender, e) =>
            {
                if (parent_canvas.IsVisible)
                {
                    base.UpdateSeriseFromMainSeries(this.Security, false, true);
                }
            };

            this.list_check = new List<int> { (int)Visible.True, (int)Visible.True, (int)ValueWay.First, (int)Visible.True };
        }

        public override int get_cache_count()
        {
            return kdj_dic.Count;
        }
        /// <summary>
        /// Rebuilds kdj_dic from scratch. Times in sorted_time that are missing from dic are
        /// skipped, and a missing QZXCJL field counts as 0. The open and close fields are read with
        /// the dictionary indexer, so a bar without them throws KeyNotFoundException.
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            kdj_dic.Clear();
            for (int i = 0; i < sorted_time.Count; i++)
            {
                DateTime time = sorted_time[i];
                if (dic.ContainsKey(time))
                {
                    var value = dic[time];
                    double volume = 0;
                    if (value.ContainsKey(QuoteFields.QZXCJL))
                    {
                        volume = value[QuoteFields.QZXCJL].ValueAsDouble();
                    }
                    double open = value[QuoteFields.open].ValueAsDouble();
                    double close = value[QuoteFields.close].ValueAsDouble();
                    kdj_item_data kdj_item = new kdj_item_data()
                    {
                        k_value = volume,
                        d_value = close,
                        j_value = open
                    };
                    kdj_dic[time] = kdj_item;
                }
            }
        }

        public override List<DateTime> GetListDateTime()
        {
            return kdj_dic.Keys.ToList();
        }
        /// <summary>
        /// Fills the visible window, which starts at candle_info.m_plot_start_index and spans
        /// visible_count(true) bars, stopping early past the end of sorted_time or at a negative
        /// index. Example: start 95, count 10, 100 times gives i = 95..99, returns sorted_time[99]
        /// and sets last_time_before to sorted_time[98]. When the window starts at 0,
        /// last_time_before is sorted_time[0] itself.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            column_series_data series_data = new column_series_data();
            var candle_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            series_data.stick_interval = candle_info.interval_width;
            series_data.stick_width = candle_info.point_width;   
            parent_canvas.axis_x.stick_interval = candle_info.interval_width;
            parent_canvas.axis_x.stick_width = candle_info.point_width;
            parent_canvas.grid_lines.stick_interval = candle_info.interval_width;
            parent_canvas.grid_lines.stick_width = candle_info.point_width;
            // Returned unchanged when no bar is in the window. UpdateTitleData treats years below
            // 1500 as no selection.
            DateTime now_time = new DateTime(1, 1, 1);
            // Collects the largest column or moving-average value in the window for the y-axis
            // range. Starting at 0 keeps the axis from going negative.
            double max_k_value = 0;
            foreach(var mavol_serise_data in mavol_series_data_list)
            {
                mavol_serise_data.points.Clear();
                mavol_serise_data.stick_interval = candle_info.interval_width;
                mavol_serise_data.stick_width = candle_info.point_width;
            }
            int count = visible_count(true);
            DateTime current_time = Sdk.NewProtocol.DataCenter.ServerTimeV2;
            var contain_rt_time = false;
            // The last bar in sorted_time is the real-time bar when it falls on the current
            // server date.
            if (sorted_time.Count > 0)
            {
                contain_rt_time = sorted_time[sorted_time.Count - 1].Date == current_time.Date;
            }
            // Recomputed on each call from the current security's market, so switching security
            // changes whether the estimate below applies.
            candle_volume_series.is_draw_vr_volume = Security.Market.IsOneOfShanghaiShenzhenStockA() ||
                Security.Market.IsOneOf(Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.JalsavanIndex, Markets.JalsavanTreeIndustry);
            for (int i = candle_info.m_plot_start_index; i < candle_info.m_plot_start_index + count; i++)
            {
                if (i > sorted_time.Count - 1 || i < 0)
                    break;
                var datetime = sorted_time[i];
                now_time = datetime;
                last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];
                if (kdj_dic.ContainsKey(datetime))
                {
                    var kdj_data = kdj_dic[datetime];
                    // The column's height is the volume. The open (j_value) and close (d_value)
                    // are passed along with it to the point.
                    series_data.points.Add(new column_point(0, kdj_data.k_value, datetime, kdj_data.j_value, kdj_data.d_value, ""));
                    if (kdj_data.k_value > max_k_value)
                    {
                        max_k_value = kdj_data.k_value;
                    }
                }
                // For each moving average, the list is searched for an entry with this bar's time.
                // If there is none, that line gets no point for this bar.
                foreach (var mavol_data in mavol_series_data_list)
                {
                    var index = mavol_series_data_list.IndexOf(mavol_data);
                    var list = dic_mavol_list[index];
                    var cmp = new MavolData(datetime, 0);
                    int barIndex = list.BinarySearch(cmp, new mavol_data_compare());

                    if (barIndex >= 0)
                    {
                        var bar = list[barIndex];
                        mavol_data.points.Add(new polyline_point(bar.volume, bar.time));
                        if (bar.volume > max_k_value)
                        {
                            max_k_value = bar.volume;
                        }
                    }
                }

                // Applies only to the last stored bar, and only when the column series is shown,
                // the market allows it, the volume period is daily and that bar is on today's
                // date. The result only raises the axis maximum and adds no point. Example:
                // k_value 1,200 with OS.minutes 120 gives 1200 * 241 / 120 = 2,410.
                if (sorted_time.IndexOf(datetime) == sorted_time.Count - 1 && candle_volume_series.is_show && candle_volume_series.is_draw_vr_volume && candle_volume_series.volume_candle_period == Periods.day
                        && contain_rt_time)
                {
                    // get now temp vr value
                    var simulate_vr = kdj_dic[datetime].k_value * 241.0 / OS.minutes;
                    if (simulate_vr > max_k_value)
                    {
                        max_k_value = simulate_vr;
                    }
                }
            }
            // Adds 10% headroom. A maximum of 2,000 gives a range of 0 to 2,200, while an all-zero
            // window gives a range of 0 to 0.
            var range = max_k_value * 1.1f;
            parent_canvas.axis_y.base_value = 0;
            parent_canvas.axis_y.set_single_range(0, range);
            parent_canvas.axis_ya.base_value = 0;
            parent_canvas.axis_ya.set_single_range(0, range);
            if (!Security.IsNullOrBad(_security))
            {
                // Axis labels are scaled by the market's shares per unit. This is skipped when the
                // security is null or bad, leaving the previous scale in place.
                parent_canvas.axis_y.unit_scale = _security.Market.Info.ShareCountPerUnit;
                parent_canvas.axis_ya.unit_scale = this._security.Market.Info.ShareCountPerUnit;
            }

            // The y axis and horizontal grid are split evenly into get_y_ratios() parts, and the x
            // axis into 8.
            uint now_ratio = get_y_ratios();
            parent_canvas.axes.x_ratios = Misc.average_layout(8);
            parent_canvas.axes.y_ratios = Misc.average_layout(now_ratio);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(now_ratio);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);
            parent_canvas.axis_x.clear();
            // Data is assigned only after every point is built, so the series never holds a
            // part-filled window.
            candle_volume_series.series_data = series_data;

            foreach (var serise in mavol_series_list)
            {
                serise.series_data = mavol_series_data_list[mavol_series_list.IndexOf(serise)];
            }
            return now_time;
        }

        /// <summary>
        /// Computes the three averages, using list_param[0], [1] and [2] as their periods.
        /// list_param must have at least three entries; is_param_correct accepts exactly three.
        /// </summary>
        public override void UpdateSeriseFromMainSeriesStep2(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            calculate_mavol_data(sorted_time, list_param[0], 0, dic);
            calculate_mavol_data(sorted_time, list_param[1], 1, dic);
            calculate_mavol_data(sorted_time, list_param[2], 2, dic);
        }
        /// <summary>
        /// Replaces the list at index. It gathers one volume per time in list_time order, runs
        /// formulas.moving_average over them with period count, and pairs the i-th result with
        /// list_time[i]. The resulting list is in the same ascending order as list_time, which the
        /// binary searches rely on.
        /// </summary>
        public void calculate_mavol_data(List<DateTime> list_time, int count, int index, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            dic_mavol_list[index].Clear();
            List<double> vol_list = new List<double>();
            for (int i = 0; i < list_time.Count; i++)
            {
                // Unlike ReCalculateDicData, this indexes dic directly. Every time in list_time
                // must be present, or the lookup throws. A missing QZXCJL field counts as 0.
                var value = dic[list_time[i]];
                var volume = value.ContainsKey(QuoteFields.QZXCJL) ? value[QuoteFields.QZXCJL].ValueAsDouble() : 0;
                vol_list.Add(volume);
            }
            // Only ma_vol.Count entries are paired with list_time, one for each value the formula
            // returns.
            var ma_vol = formulas.moving_average(vol_list, count);
            for (int i = 0; i < ma_vol.Count; i++)
            {
                dic_mavol_list[index].Add(new MavolData(list_time[i], ma_vol[i]));
            }
        }
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            // A year below 1500 means nothing is selected, for example the DateTime(1, 1, 1) that
            // GetSeriesData returns for an empty window. The title bar then gets its default
            // content.
            if (select_time.Year < 1500)
            {
                // default
                parent_chart_Widget.FillTitleBarContent(null, typeof(int), null);
                return;
            }
            if (kdj_dic.Any())
            {
                DateTime datetime = select_time;
                kdj_item_data data;
                if (kdj_dic.TryGetValue(datetime, out data))
                {
                    // make_volume_unit also looks up select_before_date in kdj_dic with the
                    // indexer, so that date must be present as well as the selected one.
                    var volume_unit = make_volume_unit(datetime, select_before_date, kdj_dic);
                    List<string> final_strs = new List<string>();
                    if (volume_unit != null)
                        final_strs.Add(volume_unit.string_value);
                    // Returns when the chart style is not MarginTrading and either the widget is
                    // not a quotation chart group or its style is power_today. So it goes on for
                    // MarginTrading, or for a quotation group whose style is not power_today.
                    if (parent_chart_Widget.chart_style_type != ChartGroupType.MarginTrading
                        && (!parent_chart_Widget.is_quotation_chart_group || parent_chart_Widget.chart_style_type == ChartGroupType.power_today))
                    {
                        return;
                    }
                    var list_result = summary_from_position(datetime, select_before_date);
                    // Sends the same summary to every child widget in the grid whose pack is a
                    // CandleFutureQZXPack.
                    foreach (ChartWidget child in parent_chart_Widget.chart_grid.Children)
                    {
                        if (child.series_pack is CandleFutureQZXPack)
                        {
                            parent_chart_Widget.update_chart_Widget_ui(child, list_result);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Drops the drawn data and empties the moving-average lists but keeps kdj_dic.
        /// ClearDataCache is the one that also clears kdj_dic.
        /// </summary>
        public override void ClearReDraw()
        {
            if (candle_volume_series.series_data != null)
            {
                candle_volume_series.series_data = null;
            }
            base.ClearReDraw();
            if (dic_mavol_list != null)
            {
                foreach (var mavol_series in dic_mavol_list)
                {
                    mavol_series.Clear();
                }
            }

            foreach (var mavol_serise_data in this.mavol_series_list)
            {
                mavol_serise_data.series_data = null;
            }
        }
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime cur_mouse_x_date_time, DateTime before_time)
        {
            // Both times must be in kdj_dic, or an empty list is returned.
            if (kdj_dic.ContainsKey(cur_mouse_x_date_time) && kdj_dic.ContainsKey(before_time))
            {
                // The rows are a header, the total volume, one row per shown MA line labelled with
                // its period, and a note when right_opt excludes volume and its status is known.
                List<KeyValuePair<string, summary_value>> total_result = new List<KeyValuePair<string, summary_value>>();
                total_result.Add(new KeyValuePair<string, summary_value>("期转现成交量", new summary_value("", BrushKeys.Gray8, SeriesMark.None, "", "", false)));
                total_result.Add(new KeyValuePair<string, summary_value>($"总量:", make_volume_unit(cur_mouse_x_date_time, before_time, kdj_dic)));
                if (this.list_series[0].is_show)
                    total_result.Add(new KeyValuePair<string, summary_value>($"MA{this.list_param[0]}:", make_mavol_volume_unit(cur_mouse_x_date_time, before_time, dic_mavol_list, 0)));
                if (this.list_series[1].is_show)
                    total_result.Add(new KeyValuePair<string, summary_value>($"MA{this.list_param[1]}:", make_mavol_volume_unit(cur_mouse_x_date_time, before_time, dic_mavol_list, 1)));
                if (this.list_series[2].is_show)
                    total_result.Add(new KeyValuePair<string, summary_value>($"MA{this.list_param[2]}:", make_mavol_volume_unit(cur_mouse_x_date_time, before_time, dic_mavol_list, 2)));

                if (right_opt.IsVolumeExclude && right_opt.Status != RightStatus.Unknown)
                {
                    total_result.Add(new KeyValuePair<string, summary_value>($"成交量已复权", new summary_value(" ", BrushKeys.Gray8, SeriesMark.None, "", "", false)));
                }
                return total_result;
            }
            return new List<KeyValuePair<string, summary_value>>();
        }
        /// <summary>
        /// The raw volume is divided by ShareCountPerUnit and then scaled. Example: k_value
        /// 360,000,000 with 100 per unit gives 3,600,000, which is at least 10,000, so the text is
        /// 360.00 with the 万 suffix. The colour starts as DataRise and changes only when both open
        /// and close are numbers.
        /// </summary>
        private summary_value make_volume_unit(DateTime datetime, DateTime before_time, SortedDictionary<DateTime, kdj_item_data> kdj_dic)
        {
            var info = kdj_dic[datetime];
            double volume = info.k_value / this._security.Market.Info.ShareCountPerUnit;
            summary_value result = new summary_value("", BrushKeys.DataRise, SeriesMark.None, "", "", false);
            // A NaN value gives an empty string here, where the moving-average version shows "--".
            if (double.IsNaN(volume))
            {
                result.string_value = string.Empty;
            }
            else if (volume >= 1000000000000)
            {
                result.string_value = (volume / 1000000000000).ToString("F2") + "万亿";
            }
            else if (100000000 <= volume && volume < 1000000000000)
            {
                result.string_value = (volume / 100000000).ToString("F2") + "亿";
            }
            else if (volume >= 10000 && volume < 100000000)
            {
                result.string_value = (volume / 10000).ToString("F2") + "万";
            }
            else
            {
                result.string_value = volume.ToString("F2");
            }
            if (!double.IsNaN(info.j_value))
            {
                if (!double.IsNaN(info.d_value))
                {
                    // Open and close within 1e-5 count as equal and take DataRise, the same as an
                    // open below the close. An open above the close takes DataFall.
                    if (Math.Abs(info.j_value - info.d_value) < 0.00001)
                    {
                        result.foreground_resource_key = BrushKeys.DataRise;
                    }
                    else if (info.j_value > info.d_value)
                    {
                        result.foreground_resource_key = BrushKeys.DataFall;
                    }
                    else
                    {
                        result.foreground_resource_key = BrushKeys.DataRise;
                    }
                }
            }
            // The mark compares this bar's volume with the bar at before_time: higher gives Raise,
            // lower gives Drop, and equal gives None.
            var cur = kdj_dic[datetime].k_value;
            var last = kdj_dic[before_time].k_value;
            SeriesMark mark = SeriesMark.None;
            if (cur > last)
            {
                mark = SeriesMark.Raise;
            }
            else if (cur < last)
            {
                mark = SeriesMark.Drop;
            }
            result.show_mark = mark;
            return result;
        }
        /// <summary>
        /// Returns "--" with DataUnchanged when there are not exactly three lists, the index is out
        /// of range, the list is empty or no entry has this time. Otherwise it formats the average
        /// with the same thresholds as make_volume_unit and colours it from the line's palette
        /// index.
        /// </summary>
        private summary_value make_mavol_volume_unit(DateTime datetime, DateTime before_time, List<List<MavolData>> dic_mavol_list, int index)
        {
            double mavol_volumn = 0;
            if (dic_mavol_list.Count != 3 || index >= dic_mavol_list.Count)
            {
                return new summary_value("--", BrushKeys.DataUnchanged, SeriesMark.None, "", "", false);
            }
            var the_mavol_volume = dic_mavol_list[index];
            var compare_key = new MavolData(datetime, 0);
            if (the_mavol_volume.Count <= 0)
            {
                return new summary_value("--", BrushKeys.DataUnchanged, SeriesMark.None, "", "", false);
            }
            int idx = the_mavol_volume.BinarySearch(compare_key, new mavol_data_compare());
            // BinarySearch returns a negative number when the time is not found, so the idx < 0
            // test is what catches a missing bar.
            if (idx >= the_mavol_volume.Count || idx < 0)
            {
                return new summary_value("--", BrushKeys.DataUnchanged, SeriesMark.None, "", "", false);
            }
            var mavol = the_mavol_volume[idx];
            if (mavol == null)
            {
                return new summary_value("", BrushKeys.DataUnchanged, SeriesMark.None, "", "", false);
            }
            mavol_volumn = mavol.volume;
            double volume = mavol_volumn / this._security.Market.Info.ShareCountPerUnit;
            summary_value result = new summary_value("", BrushKeys.DataRise, SeriesMark.None, "", "", false);
            if (double.IsNaN(volume))
            {
                result.string_value = "--";
            }
            else if (volume >= 1000000000000)
            {
                result.string_value = (volume / 1000000000000).ToString("F2") + "万亿";
            }
            else if (100000000 <= volume && volume < 1000000000000)
            {
                result.string_value = (volume / 100000000).ToString("F2") + "亿";
            }
            else if (volume >= 10000 && volume < 100000000)
            {
                result.string_value = (volume / 10000).ToString("F2") + "万";
            }
            else
            {
                result.string_value = volume.ToString("F2");
            }
            var ma_width = Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(list_series[index].ColorIndex);
            if (index == 0)
            {
                result.foreground_resource_key = ma_width;
            }
            else if (index == 1)
            {
                result.foreground_resource_key = ma_width;
            }
            else
            {
                result.foreground_resource_key = ma_width;
            }

            // The brush for the palette key is also stored as a string, so consumers can use the
            // line colour without looking it up again.
            result.diy_color_str = Weldalio.UI.Theme.Brushes[ma_width].ToString();
            compare_key = new MavolData(before_time, 0);
            // If before_time has no average, the result is returned without a rise or drop mark.
            idx = the_mavol_volume.BinarySearch(compare_key, new mavol_data_compare());
            if (idx >= the_mavol_volume.Count || idx < 0)
            {
                return result;
            }
            mavol = the_mavol_volume[idx];
            if (mavol == null)
            {
                return result;
            }
            var before_volume = mavol.volume;
            SeriesMark mark = SeriesMark.None;
            if (mavol_volumn > before_volume)
            {
                mark = SeriesMark.Raise;
            }
            else if (mavol_volumn < before_volume)
            {
                mark = SeriesMark.Drop;
            }
            result.show_mark = mark;
            return result;
        }
        /// <summary>
        /// Clears all computed data. GetSeriesData shows nothing until ReCalculateDicData and
        /// UpdateSeriseFromMainSeriesStep2 run again.
        /// </summary>
        public override void ClearDataCache()
        {
            kdj_dic.Clear();
            foreach (var mavol_list in dic_mavol_list)
                mavol_list.Clear();
        }
        /// <summary>
        /// Has no effect for this pack.
        /// </summary>
        public override void move_to_first_point(bool is_first)
        {

        }
        /// <summary>
        /// Default periods for MA1, MA2 and MA3, in that order.
        /// </summary>
        public override List<int> get_default_param()
        {
            return new List<int> { 5, 10, 20 };
        }
        public override List<int> get_default_show()
        {
            return new List<int> { (int)Visible.True, (int)Visible.True };
        }
        public override List<string> get_default_color()
        {
            return new List<string> { "15", "7", "13" }; 
        }
        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }
        /// <summary>
        /// The same label three times, one for each period parameter.
        /// </summary>
        public override List<string> get_left_param_name()
        {
            List<string> result = new List<string>();
            for (int i = 0; i < 3; i++)
            {
                result.Add("移动平均周期");
            }
            return result;
        }
        /// <summary>
        /// Accepts exactly three parameters, each from 0 to 999 inclusive, matching the pairs in
        /// list_min_max. Any other count is rejected.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count == 3)
            {
                foreach (var param in load_list_param)
                {
                    if (param < 0 || param > 999)
                        return false;
                }
                return true;
            }
            return false;
        }
    }

}
