/*
 * Computes a SHORT line and its MA1 companion from each bar's close, high, low and volume. It
 * draws them as two polylines plus a column series that repeats SHORT as columns from zero.
 * ReCalculateDicData runs ShortLine once over the whole history and caches one ShortLinePack per
 * bar time. GetSeriesData reads the visible window of that cache, and UpdateTitleData and
 * summary_from_position build readouts for a bar compared with the bar before it. The indicator
 * takes no parameters: the formula call passes none, the bounds list is empty, and every parameter
 * list is accepted.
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
    public class CandleShortLinePack : CandleBasePack
    {
        /// <summary>
        /// ReCalculateDicData reads all four fields for each bar; close, high and low are passed on
        /// as they are, while volume gets a NaN fallback.
        /// </summary>
        private readonly List<QuoteField> request_fields = new List<QuoteField>()
                                                                  {
                                                                      QuoteFields.close,
                                                                      QuoteFields.high,
                                                                      QuoteFields.low,
                                                                      QuoteFields.transaction_volume,
                                                                  };

        private readonly List<QuoteField> subscription_fields = new List<QuoteField>()
                                                                    {
                                                                        QuoteFields.latest,
                                                                    };

        public override List<QuoteField> get_need_request_data_ids()
        {
            return request_fields;
        }

        /// <summary>
        /// The setter ignores the value, so the name stays fixed.
        /// </summary>
        public override string pack_name
        {
            get { return "SHORT短线"; }
            set
            {
            }
        }

        public override string display_name
        {
            get { return "SHORT短线"; }
            set
            {
            }
        }

        #region 数据成员
        private polyline_series _shortSeries = new polyline_series();
        private polyline_series _ma1Series = new polyline_series();
        /// <summary>
        /// Repeats SHORT as columns. It is not added to list_series and gets no pen in
        /// GetSeriesData, and the readouts report only the two lines.
        /// </summary>
        private column_series _shortColumnSeries = new column_series();
        private SortedDictionary<DateTime, ShortLinePack> _shortMa1PackDic = new SortedDictionary<DateTime, ShortLinePack>();
        /// <summary>
        /// Left empty, so there are no parameter bounds to check.
        /// </summary>
        private List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>();
        #endregion

        #region 接口函数
        /// <summary>
        /// Registers three series with the canvas but puts only SHORT and MA1 in list_series, in
        /// that order, and the readout code relies on that order through list_series[0] and
        /// list_series[1].
        /// </summary>
        public CandleShortLinePack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
            : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            parent_canvas.add_series(_shortSeries);
            parent_canvas.add_series(_ma1Series, false);
            parent_canvas.add_series(_shortColumnSeries, false);
            _shortSeries.name = ("SHORT");
            _ma1Series.name = ("MA1");
            list_series.Add(_shortSeries);
            list_series.Add(_ma1Series);
            parent_canvas.axis_x.family = chart_family.future;
            parent_canvas.grid_lines.family = chart_family.future;
            _shortSeries.family = chart_family.future;
            _ma1Series.family = chart_family.future;
            _shortColumnSeries.family = chart_family.future;
            // Marks the column series for the small-column drawing style.
            _shortColumnSeries.is_little_column = true;
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
            parent_canvas.axis_y.format_string = PriceDecimal;
            parent_canvas.axis_ya.format_string = PriceDecimal;
            // Rebuilds from the main series after a resize, but only when a resize is wanted and
            // the canvas is visible.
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
            _shortSeries.DoThemeColorChanged();
            _ma1Series.DoThemeColorChanged();
            _shortColumnSeries.DoThemeColorChanged();
        }

        /// <summary>
        /// Drops cached values only; the drawn series keep their data until ClearReDraw or the next
        /// GetSeriesData.
        /// </summary>
        public override void ClearDataCache()
        {
            _shortMa1PackDic.Clear();
        }

        public override void ClearReDraw()
        {
            _shortSeries.series_data = null;
            _ma1Series.series_data = null;
            _shortColumnSeries.series_data = null;
            base.ClearReDraw();
        }

        /// <summary>
        /// Collects four arrays over each time found in dic, runs ShortLine once, then rebuilds the
        /// cache. Results are stored by position, so the i-th output is keyed by sorted_time[i].
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            var m = new List<double>();
            var h = new List<double>();
            var l = new List<double>();
            var v = new List<double>();
            for (var i = 0; i < sorted_time.Count; i++)
            {
                var time = sorted_time[i];
                if (dic.ContainsKey(time))
                {
                    m.Add(dic[time][QuoteFields.close].ValueAsDouble());
                    h.Add(dic[time][QuoteFields.high].ValueAsDouble());
                    l.Add(dic[time][QuoteFields.low].ValueAsDouble());
                    var volume = dic[time][QuoteFields.transaction_volume].ValueAsDouble();
                    // A NaN volume is stored as 0, so the volume array keeps the same length as
                    // the others and the formula receives no NaN volume.
                    if (!double.IsNaN(volume))
                    {
                        v.Add(volume);
                    }
                    else
                    {
                        v.Add(0);
                    }
                }
            }
            var shortLine = new double[m.Count];
            var MA1 = new double[m.Count];
            // ShortLine takes no period argument and fills shortLine and MA1 in place.
            formulas.ShortLine(m.ToArray(), h.ToArray(), l.ToArray(), v.ToArray(), shortLine, MA1);
            // Cleared just before refilling, so times no longer present do not keep stale values.
            _shortMa1PackDic.Clear();
            for (var i = 0; i < m.Count; i++)
            {
                var time = sorted_time[i];
                var pack = new ShortLinePack { SHORTValue = shortLine[i], MA1Value = MA1[i] };
                _shortMa1PackDic[time] = pack;
            }
        }

        public override List<DateTime> GetListDateTime()
        {
            return _shortMa1PackDic.Keys.ToList();
        }

        /// <summary>
        /// Builds points for the bars from m_plot_start_index across visible_count() slots. Returns
        /// the last plotted time and writes the previous bar's time into last_time_before.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            var short_line_data = new polyline_series_data();
            var ma1_data = new polyline_series_data();
            var max_ch = new column_series_data();
            // Returned unchanged as DateTime(1,1,1) when no visible bar has a cached value.
            var last_time = new DateTime(1, 1, 1);
            // Starting both extremes at 0 keeps zero in the y range, so columns drawn from zero
            // stay in view. For example, SHORT from 2 to 9 gives a range of 0 to 9.
            var min_value = 0.0;
            var max_value = 0.0;
            var need_redraw = false;
            var info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            int n = visible_count(), i;
            for (i = info.m_plot_start_index; i < info.m_plot_start_index + n; ++i)
            {
                // Stops past the last bar, so a window at the right edge holds fewer points.
                if (i > sorted_time.Count - 1)
                {
                    break;
                }
                // Slots at negative indices, from a window that starts before the first bar, are
                // skipped.
                if (i >= 0)
                {
                    var time = sorted_time[i];
                    if (_shortMa1PackDic.ContainsKey(time))
                    {
                        last_time = time;
                        // The first bar (i = 0) has no predecessor, so it serves as its own.
                        last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];
                        var pack = _shortMa1PackDic[time];
                        short_line_data.points.Add(new polyline_point(pack.SHORTValue, time));
                        ma1_data.points.Add(new polyline_point(pack.MA1Value, time));
                        // Each column spans from 0 to the SHORT value, so negative values are
                        // drawn below the zero line.
                        max_ch.points.Add(new column_point(0, pack.SHORTValue, time));
                        // NaN values stay in the point lists but are kept out of the range. The
                        // columns carry SHORT values, so they fall inside the range built from
                        // SHORT and MA1.
                        if (!(double.IsNaN(pack.SHORTValue)))
                        {
                            max_value = Math.Max(max_value, pack.SHORTValue);
                            min_value = Math.Min(min_value, pack.SHORTValue);
                            need_redraw = true;
                        }
                        if (!(double.IsNaN(pack.MA1Value)))
                        {
                            max_value = Math.Max(max_value, pack.MA1Value);
                            min_value = Math.Min(min_value, pack.MA1Value);
                            need_redraw = true;
                        }
                    }
                }
            }
            // All three series share the group's bar spacing and width with the x axis and grid,
            // so columns line up with the line points.
            short_line_data.stick_interval = ma1_data.stick_interval = max_ch.stick_interval = info.interval_width;
            short_line_data.stick_width = ma1_data.stick_width = max_ch.stick_width = info.point_width;
            parent_canvas.axis_x.stick_interval = info.interval_width;
            parent_canvas.axis_x.stick_width = info.point_width;
            parent_canvas.grid_lines.stick_interval = info.interval_width;
            parent_canvas.grid_lines.stick_width = info.point_width;
            var ratio = get_y_ratios();
            // Both y axes get base 0 and the same range, so the left and right labels agree.
            parent_canvas.axis_y.base_value = 0;
            parent_canvas.axis_ya.base_value = 0;
            // The x axis is split into 8 parts and the y axis into get_y_ratios() parts; the grid
            // uses the same y split with one x part.
            parent_canvas.axes.x_ratios = Misc.average_layout(8);
            parent_canvas.axes.y_ratios = Misc.average_layout(ratio);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(ratio);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);
            // When nothing real is visible, the previous y range is kept.
            if (need_redraw)
            {
                parent_canvas.axis_x.clear();
                parent_canvas.axis_y.set_single_range(min_value, max_value);
                parent_canvas.axis_ya.set_single_range(min_value, max_value);
            }
            // Pens are set for the two lines only; the column series keeps whatever pen it already
            // has.
            _shortSeries.series_pen = list_series[0].series_pen;
            _ma1Series.series_pen = list_series[1].series_pen;
            _shortSeries.series_data = short_line_data;
            _ma1Series.series_data = ma1_data;
            _shortColumnSeries.series_data = max_ch;
            return last_time;
        }

        /// <summary>
        /// Fills the title bar when both the selected time and the time before it have cached
        /// values, and does nothing otherwise.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (_shortMa1PackDic.Any())
            {
                var last_time = select_time;
                ShortLinePack last_pack;
                // Both lookups only test presence; last_pack is not read afterwards.
                if (_shortMa1PackDic.TryGetValue(last_time, out last_pack) &&
                    _shortMa1PackDic.TryGetValue(select_before_date, out last_pack))
                {
                    var short_value = _shortMa1PackDic[last_time].SHORTValue;
                    var ma1_value = _shortMa1PackDic[last_time].MA1Value;
                    // GetSeriesMark compares each current value with the previous bar's value to
                    // choose the mark.
                    var short_label = GetSeriesMark(short_value, _shortMa1PackDic[select_before_date].SHORTValue);
                    var ma1_label = GetSeriesMark(ma1_value, _shortMa1PackDic[select_before_date].MA1Value);
                    var list = new List<summary_value>();
                    // The header is fixed text with no parameter, unlike indicators that show
                    // their period.
                    list.Add(new summary_value("SHORT短线", BrushKeys.Gray8, SeriesMark.EQUAL));
                    if (list_series[0].is_show)
                    {
                        // A NaN value prints as SeriesPackDefaultValue, and a hidden line gets no
                        // entry.
                        list.Add(new summary_value(
                            "SHORT:" + (double.IsNaN(short_value)
                                           ? SeriesPackDefaultValue
                                           : short_value.ToString(PriceDecimal)),
                            "kdj.k",
                            short_label,
                            _shortSeries.series_pen.Brush.ToString()));
                    }
                    if (list_series[1].is_show)
                    {
                        list.Add(new summary_value(
                            "MA1:" + (double.IsNaN(ma1_value)
                                          ? SeriesPackDefaultValue
                                          : ma1_value.ToString(PriceDecimal)),
                            "kdj.d",
                            ma1_label,
                            _ma1Series.series_pen.Brush.ToString()));
                    }
                    parent_chart_Widget.FillTitleBarContent(list, GetType());
                }
            }
        }

        /// <summary>
        /// Returns the same readout as label/value pairs, or an empty list when either time is
        /// missing from the cache.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            if (_shortMa1PackDic.ContainsKey(date_time) && _shortMa1PackDic.ContainsKey(before_time))
            {
                var ret = new List<KeyValuePair<string, summary_value>>();
                var short_value = _shortMa1PackDic[date_time].SHORTValue;
                var short_label = GetSeriesMark(short_value, _shortMa1PackDic[before_time].SHORTValue);
                var ma1_value = _shortMa1PackDic[date_time].MA1Value;
                var ma1_label = GetSeriesMark(ma1_value, _shortMa1PackDic[before_time].MA1Value);
                ret.Add(new KeyValuePair<string, summary_value>("SHORT短线", new summary_value("", BrushKeys.Gray8, SeriesMark.EQUAL)));
                if (list_series[0].is_show)
                {
                    ret.Add(new KeyValuePair<string, summary_value>("SHORT:",
                                                                    new summary_value(double.IsNaN(short_value)
                                                                                          ? SeriesPackDefaultValue
                                                                                          : short_value.ToString(PriceDecimal),
                                                                                      "kdj.k",
                                                                                      short_label,
                                                                                      _shortSeries.series_pen.Brush.ToString())));
                }
                if (list_series[1].is_show)
                {
                    ret.Add(new KeyValuePair<string, summary_value>("MA1:",
                                                                    new summary_value(double.IsNaN(ma1_value)
                                                                                          ? SeriesPackDefaultValue
                                                                                          : ma1_value.ToString(PriceDecimal),
                                                                                      "kdj.d",
                                                                                      ma1_label,
                                                                                      _ma1Series.series_pen.Brush.ToString())));
                }
                return ret;
            }
            return new List<KeyValuePair<string, summary_value>>();
        }

        /// <summary>
        /// Uses the SHORT line as the reference series for the base positioning logic.
        /// </summary>
        public override void move_to_first_point(bool is_first)
        {
            move_to_first_point(is_first, _shortSeries);
        }

        /// <summary>
        /// Two default values, while get_left_param_name supplies no labels and list_min_max no
        /// bounds.
        /// </summary>
        public override List<int> get_default_param()
        {
            return new List<int> { 1, 1 };
        }

        /// <summary>
        /// One show flag and one color key for each line, in the order SHORT, MA1.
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
            return new List<string> { };
        }

        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        /// <summary>
        /// Always returns true, so any loaded list, including an empty one, is accepted.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            return true;
        }
        #endregion
    }

    /// <summary>
    /// The pair of results for one bar; either field may be NaN.
    /// </summary>
    class ShortLinePack
    {
        public double SHORTValue;
        public double MA1Value;
    }
}
