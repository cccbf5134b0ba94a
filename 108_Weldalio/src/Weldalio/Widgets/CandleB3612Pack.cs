/*
 * Computes the two B3612 lines from closing prices and draws them as two polylines in a chart
 * sub-pane. ReCalculateDicData runs the formula over the full close history and caches one
 * B3612Pack per bar time. GetSeriesData reads only the window of that cache that the chart group's
 * shared candle_info marks as visible, building the series and setting the y range.
 * UpdateTitleData and summary_from_position compare the cached values at a selected time with
 * those at the time before it to pick the rise or fall marks. The formula takes no user parameter,
 * so the parameter check accepts any list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;

namespace Weldalio.Widgets
{
    public class CandleB3612Pack : CandleBasePack
    {
        /// <summary>
        /// Only the close field is requested, and it is the only field ReCalculateDicData reads.
        /// </summary>
        private readonly List<QuoteField> request_fields = new()
        {
            QuoteFields.close,
        };

        /// <summary>
        /// Returns the field list itself, so a caller that changes the list changes what this pack
        /// requests.
        /// </summary>
        public override List<QuoteField> get_need_request_data_ids()
        {
            return request_fields;
        }


        private readonly List<QuoteField> subscription_fields = new()
        {
            QuoteFields.latest,
        };

        /// <summary>
        /// The setter discards any assignment, so the name always reads "B3612".
        /// </summary>
        public override string pack_name
        {
            get
            {
                return "B3612";
            }

            set
            {
            }
        }

        public override string display_name
        {
            get
            {
                return "B3612";
            }

            set
            {
            }
        }

        private polyline_series _b36Series = new();
        private polyline_series _b612Series = new();

        /// <summary>
        /// Computed values keyed by bar time, enumerated in ascending time order by
        /// GetListDateTime.
        /// </summary>
        private SortedDictionary<DateTime, B3612Pack> _b3612PackDic = new();

        /// <summary>
        /// Holds a single pair with both bounds 0; is_param_correct does not consult it.
        /// </summary>
        private List<KeyValuePair<int, int>> list_min_max = new() { new KeyValuePair<int, int>() };


        /// <summary>
        /// Registers both series on the pane and in list_series, applies stock-chart styling, and
        /// stores the group id used to fetch the shared candle_info when drawing.
        /// </summary>
        public CandleB3612Pack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;

            parent_canvas.add_series(_b36Series, true);
            parent_canvas.add_series(_b612Series);

            _b36Series.name = "B36";
            _b612Series.name = "B612";

            list_series.Add(_b36Series);
            list_series.Add(_b612Series);

            parent_canvas.axis_x.family = chart_family.stock;
            parent_canvas.grid_lines.family = chart_family.stock;

            _b36Series.family = chart_family.stock;
            _b612Series.family = chart_family.stock;

            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;

            parent_canvas.axis_y.format_string = PriceDecimal;
            parent_canvas.axis_ya.format_string = PriceDecimal;

            // Rebuilds the series after a resize, but only when resizing is flagged and the pane
            // is visible.
            parent_canvas.SizeChanged += (sender, e) =>
            {
                if (IsNeedReSize && parent_canvas.IsVisible)
                {
                    this.UpdateSeriseFromMainSeries(Security, false, true);
                }
            };
        }

        public override void DoThemeColorChanged()
        {
            base.DoThemeColorChanged();

            _b36Series.DoThemeColorChanged();
            _b612Series.DoThemeColorChanged();
        }

        /// <summary>
        /// Drops only the computed values; the drawn lines keep their points until ClearReDraw or
        /// the next GetSeriesData.
        /// </summary>
        public override void ClearDataCache()
        {
            _b3612PackDic.Clear();
        }

        public override void ClearReDraw()
        {
            // Series data is cleared before the base redraw so stale points are not painted.
            _b36Series.series_data = null;
            _b612Series.series_data = null;
            base.ClearReDraw();
        }

        /// <summary>
        /// Collects closes in sorted_time order, skipping times absent from dic, runs the formula
        /// and replaces the whole cache. A time in dic without a close field makes the dictionary
        /// indexer throw.
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            var close_list = new List<double>();
            for (var i = 0; i < sorted_time.Count; i++)
            {
                var time = sorted_time[i];
                if (dic.ContainsKey(time))
                {
                    close_list.Add(dic[time][QuoteFields.close].ValueAsDouble());
                }
            }

            var output1 = new double[close_list.Count];
            var output2 = new double[close_list.Count];
            // No period is passed; output1 becomes B36 and output2 B612, with one slot per
            // collected close, so 250 closes fill 250 slots in each.
            Weldalio.Sdk.Misc.formulas.B3612(close_list.ToArray(), output1, output2);

            // Rebuilt from scratch, so times no longer present in sorted_time drop out of the
            // cache.
            _b3612PackDic.Clear();
            for (var i = 0; i < close_list.Count; i++)
            {
                // Each result is keyed by the time at the same index of sorted_time.
                var time = sorted_time[i];
                var pack = new B3612Pack
                {
                    B36Value = output1[i],
                    B612Value = output2[i],
                };
                _b3612PackDic[time] = pack;
            }
        }

        public override List<DateTime> GetListDateTime()
        {
            return this._b3612PackDic.Keys.ToList();
        }


        /// <summary>
        /// Builds the two polylines from the visible window and returns the last time with cached
        /// data, or DateTime(1,1,1) if none; last_time_before receives the time one bar earlier.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            var b36_series_data = new polyline_series_data();
            var b612_series_data = new polyline_series_data();

            var last_sel_time = new DateTime(1, 1, 1);
            // Starting both bounds at 0 keeps zero in the range: values from -0.8 to 2.1 give -0.8
            // to 2.1, but values from 4 to 9 give 0 to 9.
            double min = 0;
            double max = 0;
            bool has_lastest_data = false;

            var candle_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);

            int plot_count = visible_count(true);
            // Iterates visible_count(true) bars from the plot start, skipping negative indices and
            // stopping at the end of sorted_time.
            for (int i = candle_info.m_plot_start_index; i < candle_info.m_plot_start_index + plot_count; ++i)
            {
                if (i > sorted_time.Count - 1)
                {
                    break;
                }
                if (i >= 0)
                {
                    var time = sorted_time[i];
                    if (_b3612PackDic.ContainsKey(time))
                    {
                        last_sel_time = time;
                        // For the first bar the previous time is clamped to index 0, the bar
                        // itself, so its marks compare each value with itself.
                        last_time_before = sorted_time[(i - 1) >= 0 ? (i - 1) : 0];


                        var pack = _b3612PackDic[time];
                        b36_series_data.points.Add(new polyline_point(pack.B36Value, time));
                        // NaN values still get a point, keeping both lines one point per cached
                        // bar.
                        b612_series_data.points.Add(new polyline_point(pack.B612Value, time));

                        // Only real values widen the range and set has_lastest_data.
                        if (!double.IsNaN(pack.B36Value))
                        {
                            max = Math.Max(max, pack.B36Value);
                            min = Math.Min(min, pack.B36Value);
                            has_lastest_data = true;
                        }

                        if (!double.IsNaN(pack.B612Value))
                        {
                            max = Math.Max(max, pack.B612Value);
                            min = Math.Min(min, pack.B612Value);
                            has_lastest_data = true;
                        }
                    }
                    else
                    {
                        // 无日线数据
                        continue;
                    }
                }
            }

            // Spacing and width are copied from candle_info so the pane aligns with the main
            // candles.
            b36_series_data.stick_interval = b612_series_data.stick_interval = candle_info.interval_width;
            b36_series_data.stick_width = b612_series_data.stick_width = candle_info.point_width;
            parent_canvas.axis_x.stick_interval = candle_info.interval_width;
            parent_canvas.axis_x.stick_width = candle_info.point_width;
            parent_canvas.grid_lines.stick_interval = candle_info.interval_width;
            parent_canvas.grid_lines.stick_width = candle_info.point_width;

            var base_y_ratio = (uint)get_y_ratios();

            parent_canvas.axis_y.base_value = 0;
            parent_canvas.axis_ya.base_value = 0;

            parent_canvas.axes.x_ratios = Misc.average_layout(8);
            // Axes and grid lines share the same y layout so ticks and grid rows coincide.
            parent_canvas.axes.y_ratios = Misc.average_layout(base_y_ratio);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(base_y_ratio);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);

            // If every value in the window was NaN or no bar was cached, the old axis range is
            // kept.
            if (has_lastest_data)
            {
                parent_canvas.axis_x.clear();
                parent_canvas.axis_y.set_single_range(min, max);
                parent_canvas.axis_ya.set_single_range(min, max);
            }

            // Pens are read from list_series on every draw, index 0 for B36 and 1 for B612,
            // matching the order the constructor added them.
            _b36Series.series_pen = list_series[0].series_pen;
            _b612Series.series_pen = list_series[1].series_pen;

            _b36Series.series_data = b36_series_data;
            _b612Series.series_data = b612_series_data;

            return last_sel_time;
        }

        /// <summary>
        /// Updates the title bar only when both select_time and select_before_date are cached,
        /// since the marks compare the two; otherwise it leaves the title bar as it was.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            // 这个值的目的是在邻近的时间序列之间比较大小，那时间必须上下一致的
            if (_b3612PackDic.Any())
            {
                var current_display_time = select_time;
                if (_b3612PackDic.TryGetValue(current_display_time, out _) && _b3612PackDic.TryGetValue(select_before_date, out _))
                {
                    var B36_value = _b3612PackDic[current_display_time].B36Value;
                    var B612_value = _b3612PackDic[current_display_time].B612Value;
                    var B36_mark = GetSeriesMark(B36_value, _b3612PackDic[select_before_date].B36Value);
                    var B612_mark = GetSeriesMark(B612_value, _b3612PackDic[select_before_date].B612Value);

                    List<summary_value> summary = new();
                    // Header label is the fixed name, since the formula takes no parameter.
                    summary.Add(new summary_value("B3612", Weldalio.UI.BrushKeys.Gray8, SeriesMark.UP_ARROW_INDICATOR));
                    if (this.list_series[0].is_show)
                    {
                        // NaN is shown as SeriesPackDefaultValue, and a hidden series adds no
                        // entry.
                        summary.Add(new summary_value("B36:" + (double.IsNaN(B36_value) ? SeriesPackDefaultValue : B36_value.ToString(PriceDecimal)), "kdj.k", B36_mark, this._b36Series.series_pen.Brush.ToString()));
                    }
                    if (this.list_series[1].is_show)
                    {
                        summary.Add(new summary_value("B612:" + (double.IsNaN(B612_value) ? SeriesPackDefaultValue : B612_value.ToString(PriceDecimal)), "kdj.d", B612_mark, this._b612Series.series_pen.Brush.ToString()));
                    }
                    parent_chart_Widget.FillTitleBarContent(summary, GetType());
                }
            }
        }

        /// <summary>
        /// Returns the title-bar content as label/value pairs for the given position, or an empty
        /// list when either time is not cached.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            if (_b3612PackDic.ContainsKey(date_time) && _b3612PackDic.ContainsKey(before_time))
            {
                var summary = new List<KeyValuePair<string, summary_value>>();
                var B36_value = _b3612PackDic[date_time].B36Value;
                var B36_mark = GetSeriesMark(B36_value, _b3612PackDic[before_time].B36Value);
                var B612_value = _b3612PackDic[date_time].B612Value;
                var B612_mark = GetSeriesMark(B612_value, _b3612PackDic[before_time].B612Value);

                summary.Add(new KeyValuePair<string, summary_value>("B3612", new summary_value("", Weldalio.UI.BrushKeys.Gray8, SeriesMark.UP_ARROW_INDICATOR)));
                if (this.list_series[0].is_show)
                {
                    summary.Add(new KeyValuePair<string, summary_value>("B36:", new summary_value(double.IsNaN(B36_value) ? SeriesPackDefaultValue : B36_value.ToString(PriceDecimal), "kdj.k", B36_mark, this._b36Series.series_pen.Brush.ToString())));
                }
                if (this.list_series[1].is_show)
                {
                    summary.Add(new KeyValuePair<string, summary_value>("B612:", new summary_value(double.IsNaN(B612_value) ? SeriesPackDefaultValue : B612_value.ToString(PriceDecimal), "kdj.d", B612_mark, this._b612Series.series_pen.Brush.ToString())));
                }
                return summary;
            }
            return new List<KeyValuePair<string, summary_value>>();
        }

        public override void move_to_first_point(bool is_first)
        {
            // The B36 series is the reference line for moving to the first point.
            move_to_first_point(is_first, this._b36Series);
        }

        public override List<int> get_default_param()
        {
            // ReCalculateDicData passes no parameter to the formula, so these defaults do not
            // change the computed lines.
            return new List<int>() { 36, 12 };
        }

        public override List<int> get_default_show()
        {
            // One visibility flag per series, B36 then B612.
            return new List<int>() { 1, 1 };
        }

        public override List<string> get_default_color()
        {
            return new List<string>() { "7", "6" };
        }

        /// <summary>
        /// Empty: the indicator exposes no named parameter.
        /// </summary>
        public override List<string> get_left_param_name()
        {
            return new List<string>() { };
        }

        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return this.list_min_max;
        }

        public override bool is_param_correct(List<int> load_list_param)
        {
            // 这个指标没有参数，不管传什么东西过来都返回true
            return true;
        }
    }

    internal class B3612Pack
    {
        public double B36Value;
        public double B612Value;
    }
}
