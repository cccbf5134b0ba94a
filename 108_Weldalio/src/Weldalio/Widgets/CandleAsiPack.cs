/*
 * Computes the ASI indicator and its ASIT companion line from each bar's close, high, low and open
 * values and draws both as polylines on a sub-chart aligned with the candle main chart.
 * ReCalculateDicData gathers the bar values and fills a missing low with the close. It runs
 * formulas.asi with two period parameters and stores the results as kdj_item_data entries in a
 * time-keyed cache. GetSeriesData draws the visible window of that cache and sets the axis ranges
 * from it. UpdateTitleData and summary_from_position compare a selected bar with its previous bar
 * to pick rise or fall marks, so the cache must be filled before any of them has output.
 */
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Weldalio.Sdk;

namespace Weldalio.Widgets
{
    public class CandleAsiPack : CandleBasePack
    {
        /// <summary>
        /// Returns request_fields itself, not a copy; pre_request_fields holds the same four fields
        /// but is not the list handed out here.
        /// </summary>
        public override List<QuoteField> get_need_request_data_ids()
        {
            return request_fields;
        }
        /// <summary>
        /// The setters ignore any assigned value, so both names stay fixed at ASI.
        /// </summary>
        public override string pack_name { get => "ASI"; set { } }
        public override string display_name { get => "ASI"; set { } }

        private readonly List<QuoteField> pre_request_fields = new()
        {
            QuoteFields.close,
            QuoteFields.high,
            QuoteFields.low,
            QuoteFields.open,
        };

        private readonly List<QuoteField> request_fields = new()
        {
            QuoteFields.close,
            QuoteFields.high,
            QuoteFields.low,
            QuoteFields.open,
        };

        private readonly List<QuoteField> subscription_fields = new()
        {
            QuoteFields.latest,
        };

        polyline_series asi_series = new();
        polyline_series asit_series = new();

        /// <summary>
        /// Cache keyed by bar time. k_value holds the ASI result and d_value the ASIT result, as
        /// paired in ReCalculateDicData and in the series the values feed.
        /// </summary>
        SortedDictionary<DateTime, kdj_item_data> kdj_dic = new();

        /// <summary>
        /// Inclusive bounds per parameter in list_param order: the first period must be 5 to 300
        /// and the second 1 to 300.
        /// </summary>
        List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>()
        {
            {new KeyValuePair<int, int>(5,300)},
            {new KeyValuePair<int, int>(1,300)}
        };

        public CandleAsiPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;

            parent_canvas.add_series(asi_series);
            parent_canvas.add_series(asit_series, false);

            asi_series.name = "ASI";
            asit_series.name = "ASIT";

            list_series.Add(asi_series);
            list_series.Add(asit_series);

            parent_canvas.grid_lines.family = chart_family.mobile;
            parent_canvas.axis_x.family = chart_family.mobile;

            asi_series.family = chart_family.mobile;
            asit_series.family = chart_family.mobile;

            this.m_group_manager_id = group_manager_id;

            this._is_main_serise_in_group = is_main_series_in_group;
            //resize 刷新序列
            this.parent_canvas.SizeChanged += (x, y) =>
            {
                // Recomputes from the main series after a resize only when the pack asks for it
                // and the canvas is visible, so hidden panels skip the work.
                if (IsNeedReSize && this.parent_canvas.IsVisible)
                {
                    this.UpdateSeriseFromMainSeries(this.Security);
                }
            };
        }
        /// <summary>
        /// Drops only computed values; the drawn lines keep their points until ClearReDraw or the
        /// next GetSeriesData.
        /// </summary>
        public override void ClearDataCache()
        {
            kdj_dic.Clear();
        }
        public override void ClearReDraw()
        {
            // The chained assignment nulls both series' data, removing the drawn lines while the
            // cache stays for a later redraw.
            asi_series.series_data = asit_series.series_data = null;
            base.ClearReDraw();
        }
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            List<double> close = new();

            List<double> high = new();
            List<double> low = new();

            List<double> open = new();

            for (int i = 0; i < sorted_time.Count; ++i)
            {
                DateTime time1 = sorted_time[i];
                // Bars whose time is missing from dic are skipped; each found bar adds one value
                // to all four lists, so they stay aligned by index.
                if (dic.ContainsKey(time1))
                {
                    var inCloseValue = dic[time1][QuoteFields.close].ValueAsDouble();
                    var inHighValue = dic[time1][QuoteFields.high].ValueAsDouble();
                    var inLowValue = dic[time1][QuoteFields.low].ValueAsDouble();
                    var inOpenValue = dic[time1][QuoteFields.open].ValueAsDouble();
                    // If close is also NaN, the low stays NaN; high and open get no such
                    // substitution.
                    if (double.IsNaN(inLowValue) && !double.IsNaN(inCloseValue))
                    {//低价缺失时 以收价代替这个位置
                        inLowValue = inCloseValue;
                    }
                    close.Add(inCloseValue);
                    high.Add(inHighValue);
                    low.Add(inLowValue);
                    open.Add(inOpenValue);
                }
            }

            double[] data = close.ToArray();
            double[] result_k = new double[data.Length];
            double[] result_d = new double[data.Length];

            // formulas.asi fills result_k and result_d, both sized to the collected bar count;
            // list_param[0] and list_param[1] are the two periods, 26 and 10 by default.
            formulas.asi(
                   close.ToArray(),
                   high.ToArray(),
                   low.ToArray(),
                   open.ToArray(),
                   result_k,
                   result_d,
                   list_param[0],
                   list_param[1]);

            #region 保存为指标数据包

            //rest for new data
            kdj_dic.Clear();
            // The i-th result is stored under sorted_time[i], so results are matched to times by
            // their position in sorted_time.
            for (int i = 0; i < close.Count; ++i)
            {
                DateTime time1 = sorted_time[i];
                kdj_item_data item_data = new kdj_item_data()
                {
                    k_value = result_k[i],
                    d_value = result_d[i]
                };
                kdj_dic[time1] = item_data;
            }

            //no need to sync with chart group since analysis chart group, the whole data is consistent

            #endregion
        }
        public override List<DateTime> GetListDateTime()
        {
            return kdj_dic.Keys.ToList();
        }
        /// <summary>
        /// Builds the lines only for the visible window: visible_count bars from the group's
        /// m_plot_start_index. Negative indices are skipped and the loop stops past the end of
        /// sorted_time. Each drawn point overwrites firstTimeInSortedTime and last_time_before, so
        /// they end as the last drawn time and the bar before it (index clamped at 0). With nothing
        /// drawn, the return is 1/1/0001 and last_time_before keeps its incoming value.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            polyline_series_data kSeries = new();
            polyline_series_data dSeries = new();
            DateTime firstTimeInSortedTime = new(1, 1, 1);
            //需要适配 作为辅助图表绑定到K线主图
            {

                // Both bounds start at zero, so the range always includes zero: ASI from -40 to 25
                // and ASIT from -30 to 10 give a range of -40 to 25.
                double min_value = 0f, max_value = 0f;
                bool have_set_range = false;

                var candle_info = candle_instance.get_instance().get_candle_info(this.m_group_manager_id);
                if (kdj_dic.Any())
                {
                    int visible_count = this.visible_count();
                    for (int i = candle_info.m_plot_start_index;
                      i < candle_info.m_plot_start_index + visible_count;
                     i++)
                    {
                        if (i > sorted_time.Count - 1)
                            break;
                        if (i >= 0)
                        {
                            DateTime key = sorted_time[i];

                            if (kdj_dic.ContainsKey(key))
                            {
                                firstTimeInSortedTime = key;
                                last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];
                                kdj_item_data kdj_item_data = kdj_dic[key];
                                kSeries.points.Add(new polyline_point(kdj_item_data.k_value, key));
                                dSeries.points.Add(new polyline_point(kdj_item_data.d_value, key));

                                //only visible serise part need to compute max and min value
                                if (!double.IsNaN(kdj_item_data.k_value))
                                {
                                    // A NaN value still gets a point above but never moves the
                                    // range; if every visible value is NaN, have_set_range stays
                                    // false.
                                    max_value = Math.Max(max_value, kdj_item_data.k_value);
                                    min_value = Math.Min(min_value, kdj_item_data.k_value);
                                    have_set_range = true;
                                }

                                if (!double.IsNaN(kdj_item_data.d_value))
                                {
                                    max_value = Math.Max(max_value, kdj_item_data.d_value);
                                    min_value = Math.Min(min_value, kdj_item_data.d_value);
                                    have_set_range = true;
                                }
                            }
                        }
                    }
                }

                var multiple = drawline_instance.get_instance()._Widget.candle_group_id;
                //跟随主图的间距
                kSeries.stick_interval = candle_info.interval_width;
                // Copying the group's spacing and width keeps each ASI and ASIT point under its
                // candle in the main chart.
                dSeries.stick_interval = candle_info.interval_width;
                //跟随主图的宽度
                kSeries.stick_width = candle_info.point_width;
                dSeries.stick_width = candle_info.point_width;
                //网格线的y轴坐标位置,只用parent的，neighbor的会重叠
                parent_canvas.axis_x.stick_interval = candle_info.interval_width;
                parent_canvas.axis_x.stick_width = candle_info.point_width;

                parent_canvas.grid_lines.stick_interval = candle_info.interval_width;
                parent_canvas.grid_lines.stick_width = candle_info.point_width;

                parent_canvas.axis_y.base_value = 0f;
                parent_canvas.axis_ya.base_value = 0f;
                //在主图中的位置和宽度
                {
                    // The x axis is split into eight equal parts. The y split count from
                    // get_y_ratios is shared by the axes and the grid lines so they line up.
                    parent_canvas.axes.x_ratios = Misc.average_layout(8);
                }
                {
                    uint axes_count = this.get_y_ratios();
                    parent_canvas.axes.y_ratios = Misc.average_layout(axes_count);
                    parent_canvas.grid_lines.y_ratios = Misc.average_layout(axes_count);
                    parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);
                }

                if (have_set_range)
                {
                    // Skipped when no visible value is usable, so the axes keep their previous
                    // ranges.
                    parent_canvas.axis_y.set_single_range(min_value, max_value);
                    parent_canvas.axis_ya.set_single_range(min_value, max_value);
                }

                // Runs on every call, whether or not a range was set above.
                parent_canvas.axis_x.clear();

            }
            {
                this.asi_series.series_pen = this.list_series[0].series_pen;
                this.asit_series.series_pen = this.list_series[1].series_pen;

                this.asi_series.series_data = kSeries;
                this.asit_series.series_data = dSeries;
            }
            return firstTimeInSortedTime;
        }
        /// <summary>
        /// Changes the title bar only when both select_time and select_before_date are cached;
        /// otherwise it returns without touching it.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (kdj_dic.Any())
            {
                var key = select_time;
                kdj_item_data value = null;
                double k_value = 0;
                double d_value = 0;
                // Both lookups only test presence; the values are read again by indexer below, so
                // the out variable's final content does not matter.
                if (kdj_dic.TryGetValue(key, out value) && kdj_dic.TryGetValue(select_before_date, out value))
                {
                    k_value = kdj_dic[key].k_value;
                    d_value = kdj_dic[key].d_value;

                    var k_value_before = kdj_dic[select_before_date].k_value;
                    var d_value_before = kdj_dic[select_before_date].d_value;

                    // Rise when the value grew and Fall when it dropped; equal values, or a NaN on
                    // either side (every comparison with NaN is false), keep InitialMark. For
                    // example, 12.3 now against 11.8 before gives Rise.
                    SeriesMark k_seriesmark = SeriesMark.InitialMark;
                    if (k_value > k_value_before)
                    {
                        k_seriesmark = SeriesMark.Rise;
                    }
                    else if (k_value < k_value_before)
                    {
                        k_seriesmark = SeriesMark.Fall;
                    }

                    SeriesMark d_seriesmark = SeriesMark.InitialMark;
                    if (d_value > d_value_before)
                    {
                        d_seriesmark = SeriesMark.Rise;
                    }
                    else if (d_value < d_value_before)
                    {
                        d_seriesmark = SeriesMark.Fall;
                    }
                    List<summary_value> list = new();
                    // The header shows both periods, for example ASI(26,10).
                    list.Add(new summary_value($"ASI({list_param[0]},{list_param[1]})", BrushKeys.Gray8, SeriesMark.InitialMark));

                    if (list_series[0].is_show)
                    {
                        // NaN shows as 0.00 and other values with two decimals via F2, so 12.3
                        // displays as ASI:12.30.
                        list.Add(new summary_value($"ASI:{(double.IsNaN(k_value) ? "0.00" : k_value.ToString("F2"))}", "kdj.k", k_seriesmark, asi_series.series_pen.Brush.ToString()));
                    }

                    if (list_series[1].is_show)
                    {
                        list.Add(new summary_value($"ASIT:{(double.IsNaN(d_value) ? "0.00" : d_value.ToString("F2"))}", "kdj.d", d_seriesmark, asit_series.series_pen.Brush.ToString()));
                    }
                    parent_chart_Widget.FillTitleBarContent(list, this.GetType());
                }
            }
        }
        /// <summary>
        /// Returns the same header and value entries as the title bar, with labels as keys and text
        /// in the summary values. Returns an empty list when either time is not cached.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            if (kdj_dic.ContainsKey(date_time) && kdj_dic.ContainsKey(before_time))
            {
                var vaList = new List<KeyValuePair<string, summary_value>>();
                var k_value = kdj_dic[date_time].k_value;
                var k_value_before = kdj_dic[before_time].k_value;

                // The same mark rule as the title bar: Rise, Fall, or InitialMark for equal or NaN
                // values.
                SeriesMark k_seriesmark = SeriesMark.InitialMark;
                if (k_value > k_value_before)
                {
                    k_seriesmark = SeriesMark.Rise;
                }
                else if (k_value < k_value_before)
                {
                    k_seriesmark = SeriesMark.Fall;
                }

                var d_value = kdj_dic[date_time].d_value;
                var d_value_before = kdj_dic[before_time].d_value;

                SeriesMark d_seriesmark = SeriesMark.InitialMark;
                if (d_value > d_value_before)
                {
                    d_seriesmark = SeriesMark.Rise;
                }
                else if (d_value < d_value_before)
                {
                    d_seriesmark = SeriesMark.Fall;
                }

                // The header entry carries the periods in its key and an empty text.
                vaList.Add(new KeyValuePair<string, summary_value>($"ASI({list_param[0]},{list_param[1]})", new summary_value("", BrushKeys.Gray8, SeriesMark.InitialMark)));
                if (list_series[0].is_show)
                {
                    vaList.Add(new KeyValuePair<string, summary_value>($"ASI:", new summary_value(double.IsNaN(k_value) ? "0.00" : k_value.ToString("F2"), "kdj.k", k_seriesmark, asi_series.series_pen.Brush.ToString())));
                }

                if (list_series[1].is_show)
                {
                    vaList.Add(new KeyValuePair<string, summary_value>($"ASIT:", new summary_value(double.IsNaN(d_value) ? "0.00" : d_value.ToString("F2"), "kdj.d", d_seriesmark, asit_series.series_pen.Brush.ToString())));
                }

                return vaList;
            }

            return new List<KeyValuePair<string, summary_value>>();
        }
        public override void move_to_first_point(bool is_first)
        {
            move_to_first_point(is_first, asi_series);

        }

        public override List<int> get_default_param()
        {
            // Defaults are 26 for the first period and 10 for the second, both inside their
            // list_min_max bounds.
            return new List<int>() { 26, 10 };
        }

        public override List<string> get_default_color()
        {
            // One color code per series in list_series order, ASI first and then ASIT.
            return new List<string>() { "4", "10" };
        }
        public override List<int> get_default_show()
        {
            // One show flag per series, so both lines are shown by default.
            return new List<int>() { 1, 1 };
        }
        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }
        public override List<string> get_left_param_name()
        {
            // Both parameters get the same label text, one per entry in list_param.
            return new List<string>() { "移动平均周期", "移动平均周期" };
        }
        /// <summary>
        /// Needs exactly two parameters, each within its own bounds: {26,10} passes, {4,10} fails
        /// on the first bound and {26,0} on the second.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count == 2)
            {
                if (load_list_param[0] >= list_min_max[0].Key && load_list_param[0] <= list_min_max[0].Value)
                {
                    if (load_list_param[1] >= list_min_max[1].Key && load_list_param[1] <= list_min_max[1].Value)
                        return true;
                }
            }

            return false;
        }
    }
}
