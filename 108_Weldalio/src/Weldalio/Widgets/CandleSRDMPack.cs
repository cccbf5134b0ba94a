/*
 * Computes the SRDM and ASRDM indicator lines from each bar's high and low, and draws them as two
 * polylines in a sub-chart of a candle chart. ReCalculateDicData runs the formula once over the
 * whole history and caches one SRDMPack per bar time. GetSeriesData then reads only the visible
 * window of that cache, sets the axes and hands the points to the two series. UpdateTitleData and
 * summary_from_position look up the cached values for a selected bar and the bar before it, and
 * build labelled readouts with a trend mark. The single period parameter is read from
 * list_param[0] and must lie in 1..100.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Common;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Overrides the CandleBasePack hooks for data, drawing, readouts and parameters; _srdmDic
    /// links the calculation step to the drawing and readout steps.
    /// </summary>
    public class CandleSRDMPack : CandleBasePack
    {
        /// <summary>
        /// ReCalculateDicData reads exactly these two fields for each bar, so both must be present
        /// in every bar's field dictionary.
        /// </summary>
        private readonly List<QuoteField> request_fields = new List<QuoteField>()
                                                                  {
                                                                      QuoteFields.high,
                                                                      QuoteFields.low,
                                                                  };

        private readonly List<QuoteField> subscription_fields = new List<QuoteField>()
                                                                    {
                                                                        QuoteFields.latest,
                                                                    };

        /// <summary>
        /// Returns the field itself rather than a copy, so a caller that edits the list changes
        /// what this pack requests.
        /// </summary>
        public override List<QuoteField> get_need_request_data_ids()
        {
            return request_fields;
        }

        /// <summary>
        /// The setter ignores the value, so the name stays "SRDM".
        /// </summary>
        public override string pack_name
        {
            get { return "SRDM"; }
            set
            {
            }
        }

        public override string display_name
        {
            get { return "SRDM"; }
            set
            {
            }
        }

        #region 数据成员
        private polyline_series _srdmSeries = new polyline_series();
        private polyline_series _asrdmSeries = new polyline_series();
        /// <summary>
        /// Indicator values keyed by bar time; being sorted, its keys come out in ascending time
        /// order in GetListDateTime.
        /// </summary>
        private SortedDictionary<DateTime, SRDMPack> _srdmDic = new SortedDictionary<DateTime, SRDMPack>();
        /// <summary>
        /// One (min, max) pair per parameter: the period must lie in 1..100, which is_param_correct
        /// checks.
        /// </summary>
        private List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>()
                                                                         {
                                                                             new KeyValuePair<int, int>(1, 100)
                                                                         };
        #endregion

        #region 接口函数
        /// <summary>
        /// Adds SRDM before ASRDM to list_series, and the readout code relies on that order when it
        /// reads list_series[0] for SRDM and list_series[1] for ASRDM.
        /// </summary>
        public CandleSRDMPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
            : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            parent_canvas.add_series(_srdmSeries);
            parent_canvas.add_series(_asrdmSeries, false);
            _srdmSeries.name = ("SRDM");
            _asrdmSeries.name = ("ASRDM");
            list_series.Add(_srdmSeries);
            list_series.Add(_asrdmSeries);
            parent_canvas.axis_x.family = chart_family.future;
            parent_canvas.grid_lines.family = chart_family.future;
            _srdmSeries.family = chart_family.future;
            _asrdmSeries.family = chart_family.future;
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
            parent_canvas.axis_y.format_string = PriceDecimal;
            parent_canvas.axis_ya.format_string = PriceDecimal;
            // Rebuilds the drawn series from the main series after a resize, but only when a
            // resize is wanted and the canvas is visible, so hidden panels do no work.
            parent_canvas.SizeChanged += (sender, e) =>
                {
                    if (IsNeedReSize && parent_canvas.IsVisible)
                    {
                        UpdateSeriseFromMainSeries(Security, false);
                    }
                };
        }

        public override void DoThemeColorChanged()
        {
            base.DoThemeColorChanged();
            _srdmSeries.DoThemeColorChanged();
            _asrdmSeries.DoThemeColorChanged();
        }

        /// <summary>
        /// Drops cached values only; the series keep their last drawn data until ClearReDraw or the
        /// next GetSeriesData.
        /// </summary>
        public override void ClearDataCache()
        {
            _srdmDic.Clear();
        }

        public override void ClearReDraw()
        {
            _srdmSeries.series_data = null;
            _asrdmSeries.series_data = null;
            base.ClearReDraw();
        }

        /// <summary>
        /// Collects high and low for each time found in dic, runs the formula once over the full
        /// arrays, then rebuilds the cache from scratch. Results are stored by position: the i-th
        /// output is keyed by sorted_time[i].
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            var h = new List<double>();
            var l = new List<double>();
            for (var i = 0; i < sorted_time.Count; i++)
            {
                var time = sorted_time[i];
                if (dic.ContainsKey(time))
                {
                    h.Add(dic[time][QuoteFields.high].ValueAsDouble());
                    l.Add(dic[time][QuoteFields.low].ValueAsDouble());
                }
            }
            // Output buffers sized to the number of collected bars; the formula fills them in
            // place.
            var srdm = new double[h.Count];
            var asrdm = new double[h.Count];

            // list_param[0] is the period, 30 by default.
            formulas.SRDM(h.ToArray(), l.ToArray(), srdm, asrdm, list_param[0]);
            // Cleared just before refilling, so times no longer in sorted_time do not keep stale
            // values.
            _srdmDic.Clear();
            for (var i = 0; i < h.Count; i++)
            {
                var time = sorted_time[i];
                var pack = new SRDMPack { SRDMValue = srdm[i], ASRDMValue = asrdm[i] };
                _srdmDic[time] = pack;
            }
        }

        public override List<DateTime> GetListDateTime()
        {
            return _srdmDic.Keys.ToList();
        }

        /// <summary>
        /// Builds points for the visible window, which starts at the group's m_plot_start_index and
        /// spans visible_count() bars. Returns the time of the last bar plotted and writes the time
        /// of the bar before it into last_time_before.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            var srdm_data = new polyline_series_data();
            var asrdm_data = new polyline_series_data();
            // Returned unchanged as DateTime(1,1,1) when no visible bar has a cached value.
            var last_time = new DateTime(1, 1, 1);
            // Both extremes start at 0, so the y range always includes zero. For example, values
            // from 5 to 12 give a range of 0 to 12, and values from -3 to 4 give -3 to 4.
            var min_value = 0.0;
            var max_value = 0.0;
            var need_redraw = false;
            var info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            int n = visible_count(), i;
            for (i = info.m_plot_start_index; i < info.m_plot_start_index + n; ++i)
            {
                // Stops once the window runs past the last bar, so a window near the right edge
                // yields fewer than n points.
                if (i > sorted_time.Count - 1)
                {
                    break;
                }
                // Slots at negative indices, where the window starts before the first bar, are
                // skipped rather than indexed.
                if (i >= 0)
                {
                    var time = sorted_time[i];
                    if (_srdmDic.ContainsKey(time))
                    {
                        last_time = time;
                        // For the first bar (i = 0) there is no predecessor, so the bar itself is
                        // used.
                        last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];
                        var pack = _srdmDic[time];
                        srdm_data.points.Add(new polyline_point(pack.SRDMValue, time));
                        asrdm_data.points.Add(new polyline_point(pack.ASRDMValue, time));
                        // NaN values are still added to the lines but are left out of the range;
                        // need_redraw turns true once at least one real value is seen.
                        if (!(double.IsNaN(pack.SRDMValue)))
                        {
                            max_value = Math.Max(max_value, pack.SRDMValue);
                            min_value = Math.Min(min_value, pack.SRDMValue);
                            need_redraw = true;
                        }
                        if (!(double.IsNaN(pack.ASRDMValue)))
                        {
                            max_value = Math.Max(max_value, pack.ASRDMValue);
                            min_value = Math.Min(min_value, pack.ASRDMValue);
                            need_redraw = true;
                        }
                    }
                }
            }
            // Both lines take the group's bar spacing and width, and the x axis and grid use the
            // same values, so points sit on the candle positions.
            srdm_data.stick_interval = asrdm_data.stick_interval = info.interval_width;
            srdm_data.stick_width = asrdm_data.stick_width = info.point_width;
            parent_canvas.axis_x.stick_interval = info.interval_width;
            parent_canvas.axis_x.stick_width = info.point_width;
            parent_canvas.grid_lines.stick_interval = info.interval_width;
            parent_canvas.grid_lines.stick_width = info.point_width;
            var ratio = get_y_ratios();
            // Both y axes get base 0 and, below, the same range, so the left and right labels
            // match.
            parent_canvas.axis_y.base_value = 0;
            parent_canvas.axis_ya.base_value = 0;
            // The x axis is split into 8 equal parts and the y axis into get_y_ratios() parts; the
            // grid reuses the y split with a single x part.
            parent_canvas.axes.x_ratios = Misc.average_layout(8);
            parent_canvas.axes.y_ratios = Misc.average_layout(ratio);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(ratio);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);
            // When every visible value is NaN or missing, the axes keep their previous range.
            if (need_redraw)
            {
                parent_canvas.axis_x.clear();
                parent_canvas.axis_y.set_single_range(min_value, max_value);
                parent_canvas.axis_ya.set_single_range(min_value, max_value);
            }
            // Pens come from the same list_series entries whose is_show flags the readouts check.
            _srdmSeries.series_pen = list_series[0].series_pen;
            _asrdmSeries.series_pen = list_series[1].series_pen;
            _srdmSeries.series_data = srdm_data;
            _asrdmSeries.series_data = asrdm_data;
            return last_time;
        }

        /// <summary>
        /// Fills the title bar when both select_time and select_before_date have cached values;
        /// otherwise the title bar is left untouched.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (_srdmDic.Any())
            {
                var last_time = select_time;
                SRDMPack last_pack;
                // Both lookups only test presence; last_pack is not read afterwards.
                if (_srdmDic.TryGetValue(last_time, out last_pack) &&
                    _srdmDic.TryGetValue(select_before_date, out last_pack))
                {
                    var srdm_value = _srdmDic[last_time].SRDMValue;
                    var asrdm_value = _srdmDic[last_time].ASRDMValue;
                    // GetSeriesMark compares each current value with the previous bar's value to
                    // choose the mark.
                    var srdm_label = GetSeriesMark(srdm_value, _srdmDic[select_before_date].SRDMValue);
                    var asrdm_label = GetSeriesMark(asrdm_value, _srdmDic[select_before_date].ASRDMValue);
                    var list = new List<summary_value>();
                    // The header shows the period, for example "SRDM(30)" with the default
                    // parameter.
                    list.Add(new summary_value("SRDM(" + list_param[0].ToString() + ")", BrushKeys.Gray8, SeriesMark.EQUAL));
                    if (list_series[0].is_show)
                    {
                        // A NaN value prints as SeriesPackDefaultValue instead of a number, and a
                        // hidden line gets no entry.
                        list.Add(new summary_value(
                            "SRDM:" + (double.IsNaN(srdm_value)
                                           ? SeriesPackDefaultValue
                                           : srdm_value.ToString(PriceDecimal)),
                            "kdj.k",
                            srdm_label,
                            _srdmSeries.series_pen.Brush.ToString()));
                    }
                    if (list_series[1].is_show)
                    {
                        list.Add(new summary_value(
                            "ASRDM:" + (double.IsNaN(asrdm_value)
                                          ? SeriesPackDefaultValue
                                          : asrdm_value.ToString(PriceDecimal)),
                            "kdj.d",
                            asrdm_label,
                            _asrdmSeries.series_pen.Brush.ToString()));
                    }
                    parent_chart_Widget.FillTitleBarContent(list, GetType());
                }
            }
        }

        /// <summary>
        /// Gives the same content as UpdateTitleData, as label/value pairs returned to the caller,
        /// and an empty list when either time is missing from the cache.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            if (_srdmDic.ContainsKey(date_time) && _srdmDic.ContainsKey(before_time))
            {
                var ret = new List<KeyValuePair<string, summary_value>>();
                var srdm_value = _srdmDic[date_time].SRDMValue;
                var srdm_label = GetSeriesMark(srdm_value, _srdmDic[before_time].SRDMValue);
                var asrdm_value = _srdmDic[date_time].ASRDMValue;
                var asrdm_label = GetSeriesMark(asrdm_value, _srdmDic[before_time].ASRDMValue);
                ret.Add(new KeyValuePair<string, summary_value>("SRDM(" + list_param[0].ToString() + ")", new summary_value("", BrushKeys.Gray8, SeriesMark.EQUAL)));
                if (list_series[0].is_show)
                {
                    ret.Add(new KeyValuePair<string, summary_value>("SRDM:",
                                                                    new summary_value(double.IsNaN(srdm_value)
                                                                                          ? SeriesPackDefaultValue
                                                                                          : srdm_value.ToString(PriceDecimal),
                                                                                      "kdj.k",
                                                                                      srdm_label,
                                                                                      _srdmSeries.series_pen.Brush.ToString())));
                }
                if (list_series[1].is_show)
                {
                    ret.Add(new KeyValuePair<string, summary_value>("ASRDM:",
                                                                    new summary_value(double.IsNaN(asrdm_value)
                                                                                          ? SeriesPackDefaultValue
                                                                                          : asrdm_value.ToString(PriceDecimal),
                                                                                      "kdj.d",
                                                                                      asrdm_label,
                                                                                      _asrdmSeries.series_pen.Brush.ToString())));
                }
                return ret;
            }
            return new List<KeyValuePair<string, summary_value>>();
        }

        /// <summary>
        /// Uses the SRDM series as the reference line for the base positioning logic.
        /// </summary>
        public override void move_to_first_point(bool is_first)
        {
            move_to_first_point(is_first, _srdmSeries);
        }

        /// <summary>
        /// A single default parameter, a period of 30, matching the single bounds pair in
        /// list_min_max.
        /// </summary>
        public override List<int> get_default_param()
        {
            return new List<int> { 30 };
        }

        /// <summary>
        /// One show flag and one color key for each line, in the order SRDM, ASRDM.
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
        /// Accepts exactly one parameter within the list_min_max bounds, 1 to 100 inclusive; 0, 101
        /// or a list of two values are rejected.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count == 1)
            {
                if (load_list_param[0] >= list_min_max[0].Key)
                {
                    if (load_list_param[0] <= list_min_max[0].Value)
                        return true;
                }
            }
            return false;
        }
        #endregion
    }

    /// <summary>
    /// The pair of results for one bar; either field may be NaN, which the drawing and readout code
    /// handle.
    /// </summary>
    class SRDMPack
    {
        public double SRDMValue;
        public double ASRDMValue;
    }
}
