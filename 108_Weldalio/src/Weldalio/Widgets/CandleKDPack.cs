/*
 * Draws the two-line KD oscillator in a chart pane below the candles. ReCalculateDicData turns
 * each bar's close, high and low into K and D values and caches them by bar time in _kdjDic.
 * GetSeriesData reads that cache for the bars in the group's visible window, fills the two
 * polyline series and sets the Y range. UpdateTitleData and summary_from_position read the same
 * cache to show the values at a selected bar. All drawing and label methods depend on the cache,
 * so ReCalculateDicData must run before they can show anything, and ClearDataCache empties it.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Widgets
{
    public class CandleKDPack : CandleBasePack
    {
        private readonly List<QuoteField> pre_request_fields = new() { QuoteFields.close };
        /// <summary>
        /// Close, high and low are all required because ReCalculateDicData reads these three fields
        /// for every bar; get_need_request_data_ids hands out this same list instance.
        /// </summary>
        private readonly List<QuoteField> request_fields = new() { QuoteFields.close, QuoteFields.high, QuoteFields.low };
        private readonly List<QuoteField> subscription_fields = new() { QuoteFields.latest };
        public override List<QuoteField> get_need_request_data_ids()
        {
            return request_fields;
        }

        /// <summary>
        /// The setter is empty, so assigning a name has no effect and the pack always reports "KD".
        /// </summary>
        public override string pack_name { get => "KD"; set { } }
        public override string display_name { get => "KD"; set { } }
        /// <summary>
        /// K and D lines; the title, summary and pen code find them through list_series by index,
        /// not through these fields.
        /// </summary>
        private polyline_series _kSeries = new();
        private polyline_series _dSeries= new();
        /// <summary>
        /// Cached K and D values keyed by bar time; the sorted keys give GetListDateTime its
        /// ascending order.
        /// </summary>
        private SortedDictionary<DateTime, kdj_item_data> _kdjDic = new();
        /// <summary>
        /// Inclusive (min, max) for each entry of list_param in order: the calculation period may
        /// be 1 to 100, and each of the two moving-average periods 2 to 40.
        /// </summary>
        private List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>() { new(1, 100), new(2, 40), new(2, 40) };

        public CandleKDPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;

            parent_canvas.add_series(_kSeries, true);
            parent_canvas.add_series(_dSeries, false);

            _kSeries.name = "K";
            _dSeries.name = "D";

            // The order matters: list_series[0] must be K and list_series[1] must be D, because
            // pens and is_show flags are read by these indexes.
            list_series.Add(_kSeries);
            list_series.Add(_dSeries);

            this.parent_canvas.axis_x.family = chart_family.instrument;
            this.parent_canvas.grid_lines.family = chart_family.instrument;

            _kSeries.family = chart_family.instrument;
            _dSeries.family = chart_family.instrument;

            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;

            // The Y labels use the same PriceDecimal format as the K and D values in the title and
            // summary.
            parent_canvas.axis_y.format_string = PriceDecimal;
            parent_canvas.axis_ya.format_string = PriceDecimal;

            // On resize, rebuilds the series from the main series only when a resize redraw is
            // wanted and the pane is visible, so hidden panes do no work.
            this.parent_canvas.SizeChanged += (sender, e) =>
            {
                if (IsNeedReSize && parent_canvas.IsVisible)
                {
                    UpdateSeriseFromMainSeries(Security, false, true);
                }
            };
        }

        public override void DoThemeColorChanged()
        {
            base.DoThemeColorChanged();
            _kSeries.DoThemeColorChanged();
            _dSeries.DoThemeColorChanged();
        }

        public override void ClearDataCache()
        {
            _kdjDic.Clear();
        }

        public override void ClearReDraw()
        {
            // The series data is dropped first, so the lines have nothing to draw until
            // GetSeriesData fills them again.
            _kSeries.series_data = null;
            _dSeries.series_data = null;
            base.ClearReDraw();
        }

        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)  //重算K线之外的其他序列数据
        {
            // Bars whose time is missing from dic are skipped, so the three lists hold only bars
            // that have quotes, in sorted_time order.
            List<double> close = new();
            List<double> high = new();
            List<double> low = new();
            for (int i = 0; i < sorted_time.Count; i++)
            {
                DateTime time_key = sorted_time[i];
                if (dic.ContainsKey(time_key))
                {
                    double temp_close = dic[time_key][QuoteFields.close].ValueAsDouble();
                    double temp_high = dic[time_key][QuoteFields.high].ValueAsDouble();
                    double temp_low = dic[time_key][QuoteFields.low].ValueAsDouble();
                    // A missing high or low falls back to the close. For example, a bar with close
                    // 10.5 and NaN high and low enters the calculation as high 10.5, low 10.5,
                    // close 10.5.
                    if (double.IsNaN(temp_high))
                    {
                        temp_high = temp_close;
                    }
                    if (double.IsNaN(temp_low))
                    {
                        temp_low = temp_close;
                    }
                    close.Add(temp_close);
                    high.Add(temp_high);
                    low.Add(temp_low);
                }
            }
            double[] k_values = new double[close.Count];
            double[] d_values = new double[close.Count];
            double[] j_values = new double[close.Count];
            // list_param supplies the period and the two moving-average periods, for example the
            // defaults 9, 3, 3; the three result arrays are filled in place with one value per
            // collected bar.
            formulas.kdj(high.ToArray(), low.ToArray(), close.ToArray(), list_param[0], list_param[1], list_param[2], k_values, d_values, j_values);
            // The cache is rebuilt from scratch, so no values from an earlier parameter set or
            // data load survive.
            _kdjDic.Clear();
            // Result i is stored under sorted_time[i]; only K and D are kept in this pack.
            for (int i = 0; i < close.Count; i++)
            {
                DateTime time_key = sorted_time[i];
                kdj_item_data old_item = new()
                {
                    k_value = k_values[i],
                    d_value = d_values[i],
                };
                _kdjDic[time_key] = old_item;
            }
        }

        public override List<DateTime> GetListDateTime()
        {
            return _kdjDic.Keys.ToList();
        }

        /// <summary>
        /// Walks the candle group's visible window, starting at m_plot_start_index and covering
        /// visible_count(true) bars. It returns the time of the last bar found in the cache, or
        /// 1/1/0001 when none is found, and sets last_time_before to the bar just before it, or to
        /// sorted_time[0] at index 0.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            polyline_series_data k_data = new();
            polyline_series_data d_data = new();

            DateTime first_time = new(1, 1, 1);

            // Both bounds start at 0, so the Y range always includes zero. For example, visible
            // values from 20 to 85 give an axis from 0 to 85.
            double display_min_value = 0d;
            double display_max_value = 0d;
            bool have_value = false;

            candle_info temp_candle_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            int rsi_visible_count = visible_count(true);
            for (int i = temp_candle_info.m_plot_start_index; i < temp_candle_info.m_plot_start_index + rsi_visible_count; i++)
            {
                // An index past the end stops the walk; a negative index, from a window starting
                // before the first bar, is skipped.
                if (i > sorted_time.Count - 1)
                {
                    break;
                }
                if (i < 0)
                {
                    continue;
                }
                DateTime time_key = sorted_time[i];
                if (_kdjDic.ContainsKey(time_key))
                {
                    // This is overwritten on each match, so after the loop it holds the last
                    // plotted time.
                    first_time = time_key;
                    last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];
                    kdj_item_data item_data = _kdjDic[time_key];
                    // NaN values are still added as points; the checks below only leave them out
                    // of the Y range.
                    k_data.points.Add(new polyline_point(item_data.k_value, time_key));
                    d_data.points.Add(new polyline_point(item_data.d_value, time_key));

                    if (!double.IsNaN(item_data.k_value))
                    {
                        display_max_value = Math.Max(display_max_value, item_data.k_value);
                        display_min_value = Math.Min(display_min_value, item_data.k_value);
                        have_value = true;
                    }
                    if (!double.IsNaN(item_data.d_value))
                    {
                        display_max_value = Math.Max(display_max_value, item_data.d_value);
                        display_min_value = Math.Min(display_min_value, item_data.d_value);
                        have_value = true;
                    }
                    if (!double.IsNaN(item_data.j_value))
                    {
                        display_max_value = Math.Max(display_max_value, item_data.j_value);
                        display_min_value = Math.Min(display_min_value, item_data.j_value);
                        have_value = true;
                    }
                    if (!double.IsNaN(item_data.extra_value))
                    {
                        display_max_value = Math.Max(display_max_value, item_data.extra_value);
                        display_min_value = Math.Min(display_min_value, item_data.extra_value);
                        have_value = true;
                    }
                }
            }
            // Copying the group's interval and width keeps the lines, X axis and grid aligned with
            // the candles that use the same candle_info.
            k_data.stick_interval = d_data.stick_interval = temp_candle_info.interval_width;
            k_data.stick_width = d_data.stick_width = temp_candle_info.point_width;

            parent_canvas.axis_x.stick_interval = temp_candle_info.interval_width;
            parent_canvas.axis_x.stick_width = temp_candle_info.point_width;
            parent_canvas.grid_lines.stick_interval = temp_candle_info.interval_width;
            parent_canvas.grid_lines.stick_width = temp_candle_info.point_width;

            uint y_ratio = get_y_ratios();
            parent_canvas.axis_y.base_value = 0;
            parent_canvas.axis_ya.base_value = 0;
            // The X axis is divided into 8 equal parts and the X grid into 1; the Y axis and Y
            // grid both use the count from get_y_ratios.
            parent_canvas.axes.x_ratios = Misc.average_layout(8);
            parent_canvas.axes.y_ratios = Misc.average_layout(y_ratio);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_ratio);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);
            // When no finite value is in view, the previous Y range is left unchanged.
            if (have_value)
            {
                parent_canvas.axis_x.clear();
                parent_canvas.axis_y.set_single_range(display_min_value, display_max_value);
                parent_canvas.axis_ya.set_single_range(display_min_value, display_max_value);
            }

            _kSeries.series_pen = list_series[0].series_pen;
            _dSeries.series_pen = list_series[1].series_pen;

            _kSeries.series_data = k_data;
            _dSeries.series_data = d_data;
            return first_time;
        }

        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (_kdjDic.Any())
            {
                DateTime time_key = select_time;
                kdj_item_data old_item = null!;
                // Both the selected bar and the bar before it must be cached, otherwise the title
                // is left unchanged; only the success of the two lookups matters, not the out
                // value.
                if (_kdjDic.TryGetValue(time_key, out old_item) && _kdjDic.TryGetValue(select_before_date, out old_item))
                {
                    double data_1 = _kdjDic[time_key].k_value;
                    double data_2 = _kdjDic[time_key].d_value;

                    // Each mark is taken from the selected bar's value and the previous bar's
                    // value, in that order.
                    SeriesMark data_1_changed_flag = GetSeriesMark( data_1, _kdjDic[select_before_date].k_value);
                    SeriesMark data_2_changed_flag = GetSeriesMark( data_2, _kdjDic[select_before_date].d_value);


                    List<summary_value> list_value = new();
                    // Only the first two parameters appear, giving "KD(9,3)" for the defaults.
                    list_value.Add(new summary_value("KD(" + list_param[0] + "," + list_param[1] + ")", BrushKeys.Gray8));
                    // Hidden lines get no entry, so the list holds one, two or three items.
                    if (list_series[0].is_show)
                    {
                        // A NaN shows as SeriesPackDefaultValue; the pen brush's text is passed
                        // along with the formatted value.
                        list_value.Add(new summary_value("K:" + (double.IsNaN(data_1) ? SeriesPackDefaultValue : data_1.ToString(PriceDecimal)), "kdj.k", data_1_changed_flag, _kSeries.series_pen.Brush!.ToString()!));
                    }
                    if (list_series[1].is_show)
                    {
                        list_value.Add(new summary_value("D:" + (double.IsNaN(data_2) ? SeriesPackDefaultValue : data_2.ToString(PriceDecimal)), "kdj.d", data_2_changed_flag, _dSeries.series_pen.Brush!.ToString()!));
                    }
                    parent_chart_Widget.FillTitleBarContent(list_value, GetType());
                }
            }
        }

        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            // Returns an empty list unless both times are cached; each pair holds a label and its
            // formatted value with its change mark.
            if (_kdjDic.ContainsKey(date_time) && _kdjDic.ContainsKey(before_time))
            {
                List<KeyValuePair<string, summary_value>> list_value = new();
                double data_1 = _kdjDic[date_time].k_value;
                SeriesMark data_1_changed_flag = GetSeriesMark(data_1, _kdjDic[before_time].k_value);

                double data_2 = _kdjDic[date_time].d_value;
                SeriesMark data_2_changed_flag = GetSeriesMark(data_2, _kdjDic[before_time].d_value);


                list_value.Add(new KeyValuePair<string, summary_value>("KD(" + list_param[0] + "," + list_param[1] + ")", new summary_value("", BrushKeys.Gray8)));
                if (list_series[0].is_show)
                {
                    list_value.Add(new KeyValuePair<string, summary_value>("K:", new summary_value(double.IsNaN(data_1) ? SeriesPackDefaultValue : data_1.ToString(PriceDecimal), "kdj.k", data_1_changed_flag, _kSeries.series_pen.Brush!.ToString()!)));
                }
                if (list_series[1].is_show)
                {
                    list_value.Add(new KeyValuePair<string, summary_value>("D:", new summary_value(double.IsNaN(data_2) ? SeriesPackDefaultValue : data_2.ToString(PriceDecimal), "kdj.d", data_2_changed_flag, _dSeries.series_pen.Brush!.ToString()!)));
                }
                return list_value;
            }
            return new List<KeyValuePair<string, summary_value>>();
        }

        public override void move_to_first_point(bool is_first)
        {
            // The K line is the series passed to the base move.
            move_to_first_point(is_first, _kSeries);
        }

        /// <summary>
        /// Three parameters; the defaults 9, 3, 3 lie inside the ranges in list_min_max.
        /// </summary>
        public override List<int> get_default_param() { return new List<int>() { 9, 3, 3 }; }
        public override List<int> get_default_show() { return new List<int>() { 1, 1, 1 }; }
        public override List<string> get_default_color() { return new List<string>() { "7", "6", "13" }; }
        public override List<string> get_left_param_name() { return new List<string>() { "计算周期", "移动平均周期", "移动平均周期" }; }
        public override List<KeyValuePair<int, int>> get_list_min_max() { return list_min_max; }

        /// <summary>
        /// Returns true only when there are exactly three values and each lies within its inclusive
        /// range. {9,3,3} passes; {9,1,3} fails because 1 is below 2; {101,3,3} fails because 101
        /// is above 100.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count == 3)
            {
                if (load_list_param[0] >= list_min_max[0].Key && load_list_param[0] <= list_min_max[0].Value)
                {
                    if (load_list_param[1] >= list_min_max[1].Key && load_list_param[1] <= list_min_max[1].Value)
                    {
                        if (load_list_param[2] >= list_min_max[2].Key && load_list_param[2] <= list_min_max[2].Value)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
