/*
 * Turns a bar series' close prices into two indicator lines, DIF and MICD, and draws them in their
 * own chart pane. ReCalculateDicData runs the three-parameter formulas.MICD over the closes and
 * caches the results by bar time in a sorted dictionary. GetSeriesData reads only the bars in the
 * group's visible window from that cache, fills both polylines and sizes the Y axes.
 * UpdateTitleData and summary_from_position read the same cache to show a chosen bar's values
 * against the bar before it. ReCalculateDicData must therefore run before any of them can show
 * anything, and ClearDataCache empties that shared cache.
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
    public class CandleMICDPack : CandleBasePack
    {
        /// <summary>
        /// Only the close field is requested, since ReCalculateDicData reads nothing else from each
        /// bar.
        /// </summary>
        public override List<QuoteField> get_need_request_data_ids()
        {
            return request_fields;
        }

        public override string pack_name { get => "MICD"; set { } }
        public override string display_name { get => "MICD"; set { } }

        private readonly List<QuoteField> request_fields = new List<QuoteField>
        {
            QuoteFields.close,
        };
        private readonly List<QuoteField> subscription_fields = new List<QuoteField>
        {
            QuoteFields.latest,
        };

        private polyline_series _difSeries = new polyline_series();
        private polyline_series _micdSeries = new polyline_series();

        /// <summary>
        /// Computed values keyed by bar time. Keys are kept in ascending order, so GetListDateTime
        /// returns times in order. ReCalculateDicData refills the whole cache and ClearDataCache
        /// empties it.
        /// </summary>
        private SortedDictionary<DateTime, MICDPack> _micdDictionary = new SortedDictionary<DateTime, MICDPack>();

        /// <summary>
        /// The inclusive minimum and maximum for each of the three parameters, in parameter order.
        /// is_param_correct checks against these bounds, and get_list_min_max hands out this same
        /// list instance rather than a copy.
        /// </summary>
        private List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>
        {
            new KeyValuePair<int,int>(1,100),
            new KeyValuePair<int,int>(1,100),
            new KeyValuePair<int,int>(1,100),
        };

        /// <summary>
        /// Registers both series on the canvas and in list_series, DIF first and MICD second. The
        /// later methods read visibility and pens through list_series[0] and list_series[1], so
        /// this order matters. group_manager_id is kept to fetch the shared candle_info that
        /// defines the visible window.
        /// </summary>
        public CandleMICDPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            parent_canvas.add_series(_difSeries, true);
            parent_canvas.add_series(_micdSeries, false);
            _difSeries.name = "DIF";
            _micdSeries.name = "MICD";
            list_series.Add(_difSeries);
            list_series.Add(_micdSeries);
            parent_canvas.axis_x.family = Sdk.chart_family.NONE;
            parent_canvas.grid_lines.family = Sdk.chart_family.NONE;
            _difSeries.family = Sdk.chart_family.NONE;
            _micdSeries.family = Sdk.chart_family.NONE;
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
            parent_canvas.axis_y.format_string = PriceDecimal;
            parent_canvas.axis_ya.format_string = PriceDecimal;
            // A resize can change how many bars fit in the pane, so the series are rebuilt from
            // the main series. This happens only when IsNeedReSize is set and the canvas is
            // visible.
            parent_canvas.SizeChanged += (sender, e) =>
            {
                if (IsNeedReSize && parent_canvas.IsVisible)
                    UpdateSeriseFromMainSeries(Security, false);
            };
        }

        public override void DoThemeColorChanged()
        {
            base.DoThemeColorChanged();
            _difSeries.DoThemeColorChanged();
            _micdSeries.DoThemeColorChanged();
        }

        /// <summary>
        /// Drops only the computed values; the points already handed to the series stay until
        /// ClearReDraw.
        /// </summary>
        public override void ClearDataCache()
        {
            _micdDictionary.Clear();
        }

        /// <summary>
        /// Both series lose their drawn points before the base class clear runs.
        /// </summary>
        public override void ClearReDraw()
        {
            _difSeries.series_data = null;
            _micdSeries.series_data = null;
            base.ClearReDraw();
        }

        /// <summary>
        /// Rebuilds the whole cache on each call. Closes are gathered in sorted_time order and run
        /// through formulas.MICD with the three parameters. The i-th output pair is then stored
        /// under sorted_time[i].
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            var c = new List<double>();

            for (int i = 0; i < sorted_time.Count; i++)
            {
                var _dime = sorted_time[i];
                // Times missing from dic are skipped, so c can be shorter than sorted_time. The
                // store loop below pairs outputs with times by index, so keys match their closes
                // only when every time in sorted_time is present in dic.
                if (dic.ContainsKey(_dime))
                {
                    // The inner lookup is a Dictionary indexer, so a bar without a close field
                    // throws KeyNotFoundException here.
                    c.Add(dic[_dime][QuoteFields.close].ValueAsDouble());
                }
            }
            // Output buffers with one slot per collected close, filled by formulas.MICD.
            var list_dif = new double[c.Count];
            var list_micd = new double[c.Count];

            formulas.MICD(c.ToArray(), list_dif, list_micd, list_param[0], list_param[1], list_param[2]);

            // Cleared right before refilling, so bar times absent from this input leave no old
            // values behind.
            _micdDictionary.Clear();
            for (int i = 0; i < c.Count; i++)
            {
                var _dime = sorted_time[i];
                var micd = new MICDPack();
                micd.DIFValue = list_dif[i];
                micd.MICDValue = list_micd[i];
                _micdDictionary[_dime] = micd;
            }
        }

        public override List<DateTime> GetListDateTime()
        {
            return _micdDictionary.Keys.ToList();
        }


        /// <summary>
        /// Builds the two polylines for the visible window only, starting at m_plot_start_index and
        /// covering visual_count bars. Returns the last visible bar time that has a cached value,
        /// or DateTime(1,1,1) if there is none. Also sets last_time_before to the bar before that
        /// time, which UpdateTitleData uses for its comparison.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            polyline_series_data data_dif = new polyline_series_data();
            polyline_series_data data_micd = new polyline_series_data();

            DateTime select_time = new DateTime(1, 1, 1);

            // Min and max both start at 0, so the Y range always includes zero. Values from 2 to 5
            // give a range of 0 to 5; values from -3 to -1 give -3 to 0.
            double data_min = 0;
            double data_max = 0;
            bool has_data = false;

            candle_info candle_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            var visual_count = visible_count(true);

            // Indices below zero are skipped and the loop stops at the end of sorted_time. For
            // example, with a start index of 5, a visible count of 3 and 7 times, i takes the
            // values 5 and 6, then 7 breaks the loop. That leaves select_time as sorted_time[6]
            // and last_time_before as sorted_time[5].
            for (int i = candle_info.m_plot_start_index; i < candle_info.m_plot_start_index + visual_count; i++)
            {
                if (i > sorted_time.Count - 1)
                    break;
                if (i < 0)
                    continue;

                var time = sorted_time[i];
                if (_micdDictionary.ContainsKey(time))
                {
                    select_time = time;
                    // At index 0 there is no earlier bar, so the bar before is clamped to the same
                    // bar.
                    last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];

                    var value = _micdDictionary[time];

                    // NaN values are still added as points; they are only kept out of the min and
                    // max below.
                    data_dif.points.Add(new polyline_point(value.DIFValue, time));
                    data_micd.points.Add(new polyline_point(value.MICDValue, time));

                    if (!double.IsNaN(value.DIFValue))
                    {
                        data_max = Math.Max(data_max, value.DIFValue);
                        data_min = Math.Min(data_min, value.DIFValue);
                        has_data = true;
                    }
                    if (!double.IsNaN(value.MICDValue))
                    {
                        data_max = Math.Max(data_max, value.MICDValue);
                        data_min = Math.Min(data_min, value.MICDValue);
                        has_data = true;
                    }
                }
            }


            // for draw chart
            data_dif.stick_interval = data_micd.stick_interval = candle_info.interval_width;
            data_dif.stick_width = data_micd.stick_width = candle_info.point_width;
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

            // If no visible value is a number, the axes keep their previous range and the X axis
            // is not cleared.
            if (has_data)
            {
                parent_canvas.axis_x.clear();
                parent_canvas.axis_y.set_single_range(data_min, data_max);
                parent_canvas.axis_ya.set_single_range(data_min, data_max);
            }

            _difSeries.series_pen = list_series[0].series_pen;
            _micdSeries.series_pen = list_series[1].series_pen;

            _difSeries.series_data = data_dif;
            _micdSeries.series_data = data_micd;

            return select_time;
        }

        /// <summary>
        /// Writes the title bar only when both select_time and select_before_date have cached
        /// values; otherwise the title is left unchanged. Each value gets a mark from
        /// GetSeriesMark, which compares it with the same series' value at the earlier bar.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (_micdDictionary.Any())
            {
                DateTime _select_dateTime = select_time;
                if (_micdDictionary.TryGetValue(_select_dateTime, out _) && _micdDictionary.TryGetValue(select_before_date, out _))
                {
                    //跟前一个比较
                    double a = _micdDictionary[_select_dateTime].DIFValue;
                    double d = _micdDictionary[_select_dateTime].MICDValue;

                    Weldalio.Sdk.SeriesMark series_mark_a = GetSeriesMark(a, _micdDictionary[select_before_date].DIFValue);
                    Weldalio.Sdk.SeriesMark series_mark_d = GetSeriesMark(d, _micdDictionary[select_before_date].MICDValue);

                    List<Weldalio.Sdk.summary_value> texts = new List<summary_value>();
                    // The header shows the current parameters, for example MICD(3,10,20) with the
                    // defaults.
                    texts.Add(new summary_value("MICD(" + list_param[0] + "," + list_param[1] + "," + list_param[2] + ")", BrushKeys.Gray8, SeriesMark.NONE));
                    // Hidden series are left out. A NaN value is shown as SeriesPackDefaultValue
                    // instead of a formatted number.
                    if (list_series[0].is_show)
                        texts.Add(new summary_value("DIF:" + (double.IsNaN(a) ? SeriesPackDefaultValue : a.ToString(PriceDecimal)), "kdj.k", series_mark_a, _difSeries.series_pen.Brush.ToString()));
                    if (list_series[1].is_show)
                        texts.Add(new summary_value("MICD:" + (double.IsNaN(d) ? SeriesPackDefaultValue : d.ToString(PriceDecimal)), "kdj.d", series_mark_d, _micdSeries.series_pen.Brush.ToString()));

                    parent_chart_Widget.FillTitleBarContent(texts, GetType());
                }

            }
        }

        /// <summary>
        /// Does the same lookup as UpdateTitleData but returns label and value pairs for a given
        /// position. It returns an empty list when either time has no cached value. The header
        /// entry carries the parameter text as its key and an empty value text.
        /// </summary>
        public override List<KeyValuePair<string, Weldalio.Sdk.summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            if (_micdDictionary.ContainsKey(date_time) && _micdDictionary.ContainsKey(before_time))
            {
                List<KeyValuePair<string, Weldalio.Sdk.summary_value>> result = new List<KeyValuePair<string, summary_value>>();
                double a = _micdDictionary[date_time].DIFValue;
                Weldalio.Sdk.SeriesMark series_mark_a = GetSeriesMark(a, _micdDictionary[before_time].DIFValue);
                double d = _micdDictionary[date_time].MICDValue;
                Weldalio.Sdk.SeriesMark series_mark_d = GetSeriesMark(d, _micdDictionary[before_time].MICDValue);


                result.Add(new KeyValuePair<string, summary_value>("MICD(" + list_param[0] + "," + list_param[1] + "," + list_param[2] + ")", new summary_value("", BrushKeys.Gray8, SeriesMark.NONE)));
                if (list_series[0].is_show)
                    result.Add(new KeyValuePair<string, summary_value>("DIF:", new summary_value(double.IsNaN(a) ? SeriesPackDefaultValue : a.ToString(PriceDecimal), "kdj.k", series_mark_a, _difSeries.series_pen.Brush.ToString())));
                if (list_series[1].is_show)
                    result.Add(new KeyValuePair<string, summary_value>("MICD:", new summary_value(double.IsNaN(d) ? SeriesPackDefaultValue : d.ToString(PriceDecimal), "kdj.d", series_mark_d, _micdSeries.series_pen.Brush.ToString())));
                return result;
            }
            return new List<KeyValuePair<string, summary_value>>();
        }

        public override void move_to_first_point(bool is_first)
        {
            // The DIF series is the one passed as the reference for this move.
            move_to_first_point(is_first, _difSeries);
        }

        /// <summary>
        /// Defaults in parameter order. Each lies within its 1 to 100 bound in list_min_max, so the
        /// defaults pass is_param_correct.
        /// </summary>
        public override List<int> get_default_param()
        {
            return new List<int> { 3, 10, 20 };
        }

        public override List<int> get_default_show()
        {
            // One entry per series, DIF then MICD, matching the order of list_series.
            return new List<int> { 1, 1 };
        }

        public override List<string> get_default_color()
        {
            return new List<string> { "7", "6" };
        }

        public override List<string> get_left_param_name()
        {
            return new List<string> { "计算周期", "计算周期", "计算周期" };
        }

        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        /// <summary>
        /// Accepts exactly three values, each within its inclusive list_min_max bounds. For
        /// example, {3,10,20} passes, while {0,10,20} and {3,10} fail.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count == 3
               && load_list_param[0] >= list_min_max[0].Key
               && load_list_param[0] <= list_min_max[0].Value
                && load_list_param[1] >= list_min_max[1].Key
               && load_list_param[1] <= list_min_max[1].Value
                && load_list_param[2] >= list_min_max[2].Key
               && load_list_param[2] <= list_min_max[2].Value)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// One bar's cached result pair. Either value may be NaN, which the title and summary code show
    /// as SeriesPackDefaultValue.
    /// </summary>
    internal class MICDPack
    {
        public double DIFValue;
        public double MICDValue;
    }
}
