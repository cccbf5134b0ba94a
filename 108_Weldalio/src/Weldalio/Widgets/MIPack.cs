/*
 * Turns a bar series' close prices into two indicator lines, A and MI, and draws them in their own
 * chart pane. ReCalculateDicData passes the closes and a single period to formulas.MI and caches
 * the two outputs by bar time. GetSeriesData takes the group's visible window from the shared
 * candle_info, pulls those bars from the cache into two polylines and sets the Y range.
 * UpdateTitleData and summary_from_position read that cache to show a bar's values against an
 * earlier bar. Nothing is drawn or shown until ReCalculateDicData has filled the cache.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SeriesMark = Weldalio.Sdk.SeriesMark;

namespace Weldalio.Widgets
{
    public class CandleMIPack : CandleBasePack
    {
        /// <summary>
        /// Close is the only field requested, matching the single field ReCalculateDicData reads.
        /// </summary>
        public override List<QuoteField> get_need_request_data_ids()
        {
            return request_fields;
        }

        public override string pack_name { get => "MI"; set { } }
        public override string display_name { get => "MI"; set { } }

        private readonly List<QuoteField> request_fields = new List<QuoteField>
        {
            QuoteFields.close,
        };
        private readonly List<QuoteField> subscription_fields = new List<QuoteField>
        {
            QuoteFields.latest,
        };

        private polyline_series _aSeries = new polyline_series();
        private polyline_series _miSeries = new polyline_series();

        /// <summary>
        /// Cache of A and MI values per bar time, kept in ascending time order. It is replaced
        /// whole by ReCalculateDicData and emptied by ClearDataCache.
        /// </summary>
        private SortedDictionary<DateTime, MIPack> _miDictionary = new SortedDictionary<DateTime, MIPack>();

        /// <summary>
        /// The inclusive bounds of the one period parameter. The same list instance is returned by
        /// get_list_min_max and checked by is_param_correct.
        /// </summary>
        private List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>
        {
            new KeyValuePair<int,int>(1,300),
        };

        /// <summary>
        /// Adds A then MI to the canvas and to list_series. The title, summary and pen code address
        /// them as list_series[0] and list_series[1], so this order matters. group_manager_id
        /// selects which shared candle_info sets the visible window.
        /// </summary>
        public CandleMIPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            parent_canvas.add_series(_aSeries, true);
            parent_canvas.add_series(_miSeries, false);
            _aSeries.name = "A";
            _miSeries.name = "MI";
            list_series.Add(_aSeries);
            list_series.Add(_miSeries);
            parent_canvas.axis_x.family = Sdk.chart_family.NONE;
            parent_canvas.grid_lines.family = Sdk.chart_family.NONE;
            _aSeries.family = Sdk.chart_family.NONE;
            _miSeries.family = Sdk.chart_family.NONE;
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
            parent_canvas.axis_y.format_string = PriceDecimal;
            parent_canvas.axis_ya.format_string = PriceDecimal;
            // Rebuilds the series from the main series after a resize, but only while IsNeedReSize
            // is set and the canvas is visible.
            parent_canvas.SizeChanged += (sender, e) =>
            {
                if (IsNeedReSize && parent_canvas.IsVisible)
                    UpdateSeriseFromMainSeries(Security, false);
            };
        }

        public override void DoThemeColorChanged()
        {
            base.DoThemeColorChanged();
            _aSeries.DoThemeColorChanged();
            _miSeries.DoThemeColorChanged();
        }

        /// <summary>
        /// Empties the computed cache only; series data already drawn is left until ClearReDraw.
        /// </summary>
        public override void ClearDataCache()
        {
            _miDictionary.Clear();
        }

        /// <summary>
        /// The A and MI series drop their points before the base class clear.
        /// </summary>
        public override void ClearReDraw()
        {
            _aSeries.series_data = null;
            _miSeries.series_data = null;
            base.ClearReDraw();
        }

        /// <summary>
        /// Replaces the cache on every call. Closes are collected in sorted_time order, formulas.MI
        /// fills one A and one MI value per close, and the i-th pair is keyed by sorted_time[i].
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            var c = new List<double>();

            for (int i = 0; i < sorted_time.Count; i++)
            {
                var _dime = sorted_time[i];
                // Times with no entry in dic are skipped, which can make c shorter than
                // sorted_time. The storing loop pairs by index, so keys line up with their closes
                // only when dic holds every time in sorted_time.
                if (dic.ContainsKey(_dime))
                {
                    // The close lookup uses a Dictionary indexer and throws KeyNotFoundException
                    // for a bar that lacks the close field.
                    c.Add(dic[_dime][QuoteFields.close].ValueAsDouble());
                }
            }
            // One output slot per collected close for each of the two lines.
            var list_a = new double[c.Count];
            var list_mi = new double[c.Count];

            formulas.MI(c.ToArray(), list_a, list_mi, list_param[0]);

            // Cleared before refilling, so times missing from this input keep no earlier values.
            _miDictionary.Clear();
            for (int i = 0; i < c.Count; i++)
            {
                var _dime = sorted_time[i];
                var pack = new MIPack();
                pack.AValue = list_a[i];
                pack.MIValue = list_mi[i];
                _miDictionary[_dime] = pack;
            }
        }

        public override List<DateTime> GetListDateTime()
        {
            return _miDictionary.Keys.ToList();
        }


        /// <summary>
        /// Fills the two polylines from the cache for the visible window only, from
        /// m_plot_start_index over visual_count bars. Returns the last visible bar time that has a
        /// value, or DateTime(1,1,1) when there is none. Also writes the bar before that time into
        /// last_time_before.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            polyline_series_data data_a = new polyline_series_data();
            polyline_series_data data_mi = new polyline_series_data();

            DateTime select_time = new DateTime(1, 1, 1);

            // Both bounds start at zero, so zero always lies within the Y range. Values of 4 to 9
            // give a range of 0 to 9; values of -6 to -2 give -6 to 0.
            double data_min = 0;
            double data_max = 0;

            bool has_data = false;


            candle_info candle_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            var visual_count = visible_count(true);

            // Indices below zero are skipped and the loop ends past the last time. For example, a
            // start index of -2 with a visible count of 4 over 10 times gives i values of -2 and
            // -1, which are skipped, then 0 and 1. That leaves select_time as sorted_time[1] and
            // last_time_before as sorted_time[0].
            for (int i = candle_info.m_plot_start_index; i < candle_info.m_plot_start_index + visual_count; i++)
            {
                if (i > sorted_time.Count - 1)
                    break;
                if (i < 0)
                    continue;

                var time = sorted_time[i];
                if (_miDictionary.ContainsKey(time))
                {
                    select_time = time;
                    // For the bar at index 0, the bar before is clamped to index 0 itself.
                    last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];

                    var value = _miDictionary[time];

                    // Points are added even when the value is NaN; NaN only stays out of the range
                    // calculation.
                    data_a.points.Add(new polyline_point(value.AValue, time));
                    data_mi.points.Add(new polyline_point(value.MIValue, time));

                    if (!double.IsNaN(value.AValue))
                    {
                        data_max = Math.Max(data_max, value.AValue);
                        data_min = Math.Min(data_min, value.AValue);
                        has_data = true;
                    }
                    if (!double.IsNaN(value.MIValue))
                    {
                        data_max = Math.Max(data_max, value.MIValue);
                        data_min = Math.Min(data_min, value.MIValue);
                        has_data = true;
                    }

                }
            }

            // for draw chart
            data_a.stick_interval = data_mi.stick_interval = candle_info.interval_width;
            data_a.stick_width = data_mi.stick_width = candle_info.point_width;
            parent_canvas.axis_x.stick_interval = candle_info.interval_width;
            parent_canvas.axis_x.stick_width = candle_info.point_width;
            parent_canvas.grid_lines.stick_interval = candle_info.interval_width;
            parent_canvas.grid_lines.stick_width = candle_info.point_width;

            var y_ratio = get_y_ratios();

            parent_canvas.axis_y.base_value = 0;
            parent_canvas.axis_ya.base_value = 0;

            parent_canvas.axes.x_ratios = Misc.average_layout(8);
            parent_canvas.axes.y_ratios = Misc.average_layout(y_ratio);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_ratio);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);

            // When the window has no numeric value, the previous axis ranges remain and the X axis
            // is not cleared.
            if (has_data)
            {
                parent_canvas.axis_x.clear();
                parent_canvas.axis_y.set_single_range(data_min, data_max);
                parent_canvas.axis_ya.set_single_range(data_min, data_max);
            }

            _aSeries.series_pen = list_series[0].series_pen;
            _miSeries.series_pen = list_series[1].series_pen;

            _aSeries.series_data = data_a;
            _miSeries.series_data = data_mi;

            return select_time;
        }

        /// <summary>
        /// Updates the title bar only if both select_time and select_before_date are cached;
        /// otherwise it does nothing. GetSeriesMark gets each line's current value together with
        /// its value at the earlier bar.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (_miDictionary.Any())
            {
                DateTime _select_dateTime = select_time;
                if (_miDictionary.TryGetValue(_select_dateTime, out _) && _miDictionary.TryGetValue(select_before_date, out _))
                {
                    //跟前一个比较
                    double a = _miDictionary[_select_dateTime].AValue;
                    double mi = _miDictionary[_select_dateTime].MIValue;

                    Weldalio.Sdk.SeriesMark series_mark_a = GetSeriesMark(a, _miDictionary[select_before_date].AValue);
                    Weldalio.Sdk.SeriesMark series_mark_d = GetSeriesMark(mi, _miDictionary[select_before_date].MIValue);

                    List<Weldalio.Sdk.summary_value> texts = new List<summary_value>();
                    // The header shows the period in use, for example MI(12) with the default.
                    texts.Add(new summary_value("MI(" + list_param[0] + ")", BrushKeys.Gray8, SeriesMark.NONE));
                    // Hidden series are not listed. NaN values appear as SeriesPackDefaultValue
                    // instead of a formatted number.
                    if (list_series[0].is_show)
                        texts.Add(new summary_value("A:" + (double.IsNaN(a) ? SeriesPackDefaultValue : a.ToString(PriceDecimal)), "kdj.k", series_mark_a, _aSeries.series_pen.Brush.ToString()));
                    if (list_series[1].is_show)
                        texts.Add(new summary_value("MI:" + (double.IsNaN(mi) ? SeriesPackDefaultValue : mi.ToString(PriceDecimal)), "kdj.d", series_mark_d, _miSeries.series_pen.Brush.ToString()));

                    parent_chart_Widget.FillTitleBarContent(texts, GetType());
                }

            }
        }

        /// <summary>
        /// Returns the same values as UpdateTitleData as label and value pairs for an arbitrary
        /// position. It returns an empty list if either time is missing from the cache. The first
        /// pair holds the parameter header with an empty value.
        /// </summary>
        public override List<KeyValuePair<string, Weldalio.Sdk.summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            if (_miDictionary.ContainsKey(date_time) && _miDictionary.ContainsKey(before_time))
            {
                List<KeyValuePair<string, Weldalio.Sdk.summary_value>> result = new List<KeyValuePair<string, summary_value>>();
                double a = _miDictionary[date_time].AValue;
                Weldalio.Sdk.SeriesMark series_mark_a = GetSeriesMark(a, _miDictionary[before_time].AValue);
                double mi = _miDictionary[date_time].MIValue;
                Weldalio.Sdk.SeriesMark series_mark_d = GetSeriesMark(mi, _miDictionary[before_time].MIValue);


                result.Add(new KeyValuePair<string, summary_value>("MI(" + list_param[0] + ")", new summary_value("", BrushKeys.Gray8, SeriesMark.NONE)));
                if (list_series[0].is_show)
                    result.Add(new KeyValuePair<string, summary_value>("A:", new summary_value(double.IsNaN(a) ? SeriesPackDefaultValue : a.ToString(PriceDecimal), "kdj.k", series_mark_a, _aSeries.series_pen.Brush.ToString())));
                if (list_series[1].is_show)
                    result.Add(new KeyValuePair<string, summary_value>("MI:", new summary_value(double.IsNaN(mi) ? SeriesPackDefaultValue : mi.ToString(PriceDecimal), "kdj.d", series_mark_d, _miSeries.series_pen.Brush.ToString())));
                return result;
            }
            return new List<KeyValuePair<string, summary_value>>();
        }

        public override void move_to_first_point(bool is_first)
        {
            // The A series is the reference passed for this move.
            move_to_first_point(is_first, _aSeries);
        }

        /// <summary>
        /// The single default period, 12, lies within the 1 to 300 bound and so passes
        /// is_param_correct.
        /// </summary>
        public override List<int> get_default_param()
        {
            return new List<int> { 12 };
        }

        /// <summary>
        /// One flag per series, A then MI, in list_series order.
        /// </summary>
        public override List<int> get_default_show()
        {
            return new List<int> { 1, 1 };
        }

        public override List<string> get_default_color()
        {
            return new List<string> { "7", "6" };
        }

        public override List<string> get_left_param_name()
        {
            return new List<string> { "计算周期" };
        }

        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        /// <summary>
        /// Accepts exactly one value within the inclusive 1 to 300 range. For example, {12} and
        /// {300} pass, while {0}, {301} and {12,5} fail.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count == 1
               && load_list_param[0] >= list_min_max[0].Key
               && load_list_param[0] <= list_min_max[0].Value)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// One bar's cached A and MI pair. Either value may be NaN, which the title and summary code
    /// show as SeriesPackDefaultValue.
    /// </summary>
    internal class MIPack
    {
        public double AValue;
        public double MIValue;
    }
}
