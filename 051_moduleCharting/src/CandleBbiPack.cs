/*
 * Computes an indicator line from closing prices and charts it, together with the close itself, as
 * two polylines on an index-based axis, with matching title-bar and position summaries.
 * ReCalculateDicData must run first: it fills bbi_dic with one entry per time, and every other
 * method reads that dictionary. GetSeriesData then walks only the visible window, builds fresh
 * point lists and the min/max range, and plot_series_data hands those lists to the two series.
 * UpdateTitleData and summary_from_position look up two times in bbi_dic and compare the pair to
 * choose an up, down or eq mark.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.Core;

namespace Module.Charting
{
    public class CandleBbiPack : CandleBasePack
    {
        /// <summary>
        /// Returns the same list instance on every call, so a caller that changes it changes this
        /// pack's request set. Only the close field is requested.
        /// </summary>
        public override List<Field> get_need_request_data_ids()
        {
            return request_fields;
        }

        public override string pack_name
        {
            get { return "牛熊线"; }
        }

        public override string display_name
        {
            get { return "牛熊线"; }
        }

        private readonly List<Field> request_fields = new List<Field> { QuoteFields.close };
        polyline_series bbi_series = new polyline_series();
        polyline_series close_series = new polyline_series();
        /// <summary>
        /// Keyed by bar time in ascending order. It is filled by ReCalculateDicData, read by the
        /// drawing and summary methods, and emptied by ClearDataCache.
        /// </summary>
        SortedDictionary<DateTime, bbi_item_data> bbi_dic = new SortedDictionary<DateTime, bbi_item_data>();

        /// <summary>
        /// Replaced on every GetSeriesData call and attached to the visible series only in
        /// plot_series_data.
        /// </summary>
        polyline_series_data bbi_series_data = new polyline_series_data();
        polyline_series_data close_series_data = new polyline_series_data();

        /// <summary>
        /// Holds one inclusive (min, max) pair per entry in list_param, in the same order.
        /// is_param_correct checks against these pairs.
        /// </summary>
        List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>
        {
            new KeyValuePair<int, int>(1, 300),
            new KeyValuePair<int, int>(1, 300),
            new KeyValuePair<int, int>(1, 300),
            new KeyValuePair<int, int>(1, 300),
        };

        public class bbi_item_data
        {
            public double bbi_value;
            public double close_value;
        }

        /// <summary>
        /// Series order matters: list_series[0] is the BBI line and list_series[1] is the close
        /// line. plot_series_data and both summary methods index them that way. The close line
        /// starts hidden.
        /// </summary>
        public CandleBbiPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
            : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            bbi_series.name = "BBI";
            close_series.name = "收盘价";
            list_series.Add(bbi_series);
            list_series.Add(close_series);
            close_series.is_show = false;

            bbi_series.series_pen = QuickPens.kdj_k;
            close_series.series_pen = QuickPens.kdj_j;
            parent_canvas.axis_x.family = chart_family.by_index;
            parent_canvas.grid_lines.family = chart_family.by_index;
            bbi_series.family = chart_family.by_index;
            close_series.family = chart_family.by_index;
            // This id selects the shared candle layout that GetSeriesData reads from
            // candle_instance.
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
            list_check = new List<int>() { 1, 0 };
        }

        public override void ClearReDraw()
        {
            // Detaches the drawn data before the base redraw. The series get data again only when
            // plot_series_data runs.
            bbi_series.series_data = close_series.series_data = null;
            base.ClearReDraw();
        }

        public override void ClearDataCache()
        {
            // Clears only the computed cache. bbi_series_data and close_series_data keep their
            // last points until the next GetSeriesData.
            bbi_dic.Clear();
        }

        /// <summary>
        /// Collects closes in sorted_time order, skipping times that dic lacks. It then passes the
        /// four values from list_param[0..3] to formulas.get_bbi_data, which writes its results
        /// into bbi_array, one slot per collected close.
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            var list_close_prices = new List<double>();
            for (var i = 0; i < sorted_time.Count(); i++)
            {
                DateTime time = sorted_time[i];
                if (dic.ContainsKey(time))
                {
                    var close_value = dic[time][QuoteFields.close].ValueAs<double>();
                    list_close_prices.Add(close_value);
                }
            }
            var close_array = list_close_prices.ToArray();
            var bbi_array = new double[list_close_prices.Count];
            formulas.get_bbi_data(close_array, bbi_array, list_param[0], list_param[1], list_param[2], list_param[3]);
            // Cleared just before the refill so that times from an earlier, longer list do not
            // survive.
            bbi_dic.Clear();
            // Pairs each time with the indicator value and close at the same index.
            for (var i = 0; i < sorted_time.Count(); i++)
            {
                var bbi_data = new bbi_item_data()
                {
                    bbi_value = bbi_array[i],
                    close_value = list_close_prices[i],
                };
                bbi_dic[sorted_time[i]] = bbi_data;
            }
        }

        public override List<DateTime> GetListDateTime()
        {
            return bbi_dic.Keys.ToList();
        }

        /// <summary>
        /// Builds point lists for the visible bars only and returns the last visible time that
        /// bbi_dic holds. It also sets last_time_before to the bar just before that time.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            // If no visible bar is found, min and max stay NaN and select_time stays at
            // DateTime(1, 1, 1).
            max = double.NaN;
            min = double.NaN;
            var candle_instance_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            bbi_series_data = new polyline_series_data();
            close_series_data = new polyline_series_data();
            bbi_series_data.stick_interval = close_series_data.stick_interval = candle_instance_info.interval_width;
            bbi_series_data.stick_width = close_series_data.stick_width = candle_instance_info.point_width;
            int visible_count;
            int j;
            DateTime select_time = new DateTime(1, 1, 1);
            bool is_first = true;
            {
                visible_count = this.visible_count(true);
                // The window starts at the shared plot start index and spans visible_count bars.
                // The break below stops it at the end of sorted_time.
                for (j = candle_instance_info.m_plot_start_index;
                    j < candle_instance_info.m_plot_start_index + visible_count; j++)
                {
                    if (j > sorted_time.Count - 1)
                    {
                        break;
                    }
                    DateTime t_time = sorted_time[j];
                    if (bbi_dic.ContainsKey(t_time))
                    {
                        select_time = t_time;
                        // The index is clamped at 0. With j = 0 the "before" time equals the
                        // current time, so comparisons against it give eq.
                        last_time_before = sorted_time[j - 1 >= 0 ? j - 1 : 0];
                        var data_item = bbi_dic[t_time];
                        var bbi_value = data_item.bbi_value;
                        var close_value = data_item.close_value;
                        {
                            var polyline_bbi_point = new polyline_point(bbi_value, t_time);
                            bbi_series_data.points.Add(polyline_bbi_point);
                        }
                        var polyline_close_point = new polyline_point(close_value, t_time);
                        close_series_data.points.Add(polyline_close_point);
                        // Seeds the range from the first visible close. Example: close 10 with the
                        // indicator at NaN gives min = max = 10; a next bar with close 12 and
                        // indicator 11 gives max 12 and min 10.
                        if (is_first)
                        {
                            min = close_value;
                            max = close_value;
                            is_first = false;
                        }
                        if (!double.IsNaN(bbi_value))
                        {
                            max = Math.Max(max, bbi_value);
                        }
                        // Zero or negative values can raise max but never lower min, so they do
                        // not stretch the range down to zero.
                        if (!double.IsNaN(bbi_value) && bbi_value > 0)
                        {
                            min = Math.Min(min, bbi_value);
                        }
                        if (!double.IsNaN(close_value))
                        {
                            max = Math.Max(max, close_value);
                        }
                        if (!double.IsNaN(close_value) && close_value > 0)
                        {
                            min = Math.Min(min, close_value);
                        }
                    }
                }
            }
            return select_time;
        }

        /// <summary>
        /// Copies pens from list_series so that pen changes made through the list reach the two
        /// named series.
        /// </summary>
        public override void plot_series_data()
        {
            bbi_series.series_pen = list_series[0].series_pen;
            bbi_series.series_data = bbi_series_data;
            close_series.series_pen = list_series[1].series_pen;
            close_series.series_data = close_series_data;
        }

        public override void move_to_first_point(bool is_first)
        {
            move_to_first_point(is_first, bbi_series);
        }

        /// <summary>
        /// Fills the title bar for select_time. It returns early when the cache is empty or either
        /// time is missing.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (!bbi_dic.Any()) return;

            bbi_item_data temp;
            double bbi_value = 0;
            double close_value = 0;
            if (!bbi_dic.TryGetValue(select_time, out temp)) return;
            if (!bbi_dic.TryGetValue(select_before_date, out temp)) return;
            bbi_value = bbi_dic[select_time].bbi_value;
            close_value = bbi_dic[select_time].close_value;
            var last_bbi_value = bbi_dic[select_before_date].bbi_value;
            var color_mark = SeriesMark.eq;
            // Example: 10.5 against a previous 10.2 gives up. A NaN on either side makes both
            // comparisons false, which leaves eq.
            if (bbi_value > last_bbi_value)
            {
                color_mark = SeriesMark.up;
            }
            else if (bbi_value < last_bbi_value)
            {
                color_mark = SeriesMark.down;
            }
            // Only series whose is_show is set get an entry. NaN values are shown as "0.00";
            // others are shown with two decimals.
            var list_sum = new List<summary_value>();
            if (list_series[0].is_show)
            {
                list_sum.Add(new summary_value("BBI " + (double.IsNaN(bbi_value) ? "0.00" : bbi_value.ToString("F2")), "boll.lower",
                    color_mark, bbi_series.series_pen.Brush.ToString(), "", false));
            }
            if (list_series[1].is_show)
            {
                // The close entry reuses the indicator's mark, not a close-to-close comparison.
                list_sum.Add(new summary_value("收盘价 " + (double.IsNaN(close_value) ? "0.00" : close_value.ToString("F2")), "boll.mid",
                    color_mark, close_series.series_pen.Brush.ToString(), "", false));
            }
            parent_chart_Widget.FillTitleBarContent(list_sum, GetType(), null); //填充标题栏数据
        }

        /// <summary>
        /// Same lookup as UpdateTitleData, but for an arbitrary cursor position. It returns an
        /// empty list when either time is missing from bbi_dic.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            if (bbi_dic.ContainsKey(date_time) && bbi_dic.ContainsKey(before_time))
            {
                var list_sum = new List<KeyValuePair<string, summary_value>>();
                var bbi_value = bbi_dic[date_time].bbi_value;
                var last_bbi_value = bbi_dic[before_time].bbi_value;
                var color_mark = SeriesMark.eq;
                if (bbi_value > last_bbi_value)
                {
                    color_mark = SeriesMark.up;
                }
                else if (bbi_value < last_bbi_value)
                {
                    color_mark = SeriesMark.down;
                }
                var close_value = bbi_dic[date_time].close_value;
                var last_close_value = bbi_dic[before_time].close_value;
                // Unlike the title bar, the close entry here gets its own mark from comparing
                // closes. Example: 9.8 after 10.0 gives down.
                var eq_color_mark = SeriesMark.eq;
                if (close_value > last_close_value)
                {
                    eq_color_mark = SeriesMark.up;
                }
                else if (close_value < last_close_value)
                {
                    eq_color_mark = SeriesMark.down;
                }
                if (list_series[0].is_show)
                {
                    list_sum.Add(new KeyValuePair<string, summary_value>("BBI ", new summary_value(double.IsNaN(bbi_dic[date_time].bbi_value) ? "0.00" : bbi_dic[date_time].bbi_value.ToString("F2"),
                        "boll.lower", color_mark, bbi_series.series_pen.Brush.ToString(),
                        "", true)));

                }
                if (list_series[1].is_show)
                {
                    list_sum.Add(new KeyValuePair<string, summary_value>("收盘价 ", new summary_value(double.IsNaN(bbi_dic[date_time].close_value) ? "0.00" : bbi_dic[date_time].close_value.ToString("F2"),
                        "boll.mid", eq_color_mark, close_series.series_pen.Brush.ToString(),
                        "", true)));
                }
                return list_sum;
            }
            return new List<KeyValuePair<string, summary_value>>();
        }

        public override List<int> get_default_param()
        {
            // Default lengths for the four parameters, each within the 1..300 ranges in
            // list_min_max.
            return new List<int> { 3, 6, 12, 24 };
        }

        public override List<int> get_default_show()
        {
            return new List<int> { 1 };
        }

        public override List<string> get_default_color()
        {
            return new List<string> { "7", "17" };
        }

        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        public override List<string> get_left_param_name()
        {
            return new List<string> { "移动平均周期", "移动平均周期", "移动平均周期", "移动平均周期" };
        }

        /// <summary>
        /// Requires exactly four values, each within its pair's inclusive range. Example: {3, 6,
        /// 12, 24} passes, while {0, 6, 12, 24} or a three-value list fails.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count == 4)
            {
                if (load_list_param[0] >= list_min_max[0].Key &&
                    load_list_param[0] <= list_min_max[0].Value &&
                    load_list_param[1] >= list_min_max[1].Key &&
                    load_list_param[1] <= list_min_max[1].Value &&
                    load_list_param[2] >= list_min_max[2].Key &&
                    load_list_param[2] <= list_min_max[2].Value &&
                    load_list_param[3] >= list_min_max[3].Key &&
                    load_list_param[3] <= list_min_max[3].Value)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
