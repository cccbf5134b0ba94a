/*
 * Computes an indicator from close, high, low and volume through formulas.LongLine, caches one
 * LONG/MA1 pair per date, and draws them on a candle chart as two polylines plus a small column
 * series. ReCalculateDicData fills the shared cache _longMa1PackDic from the quote dictionary.
 * GetSeriesData then reads the visible window of that cache into series data and axis ranges.
 * UpdateTitleData and summary_from_position format cached values for the title bar and position
 * summary. Until ReCalculateDicData has run, drawing and summaries find nothing, and
 * ClearDataCache empties the cache again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Extension;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using System.Windows;

namespace Weldalio.Widgets
{
    public class CandleLongLinePack : CandleBasePack
    {
        /// <summary>
        /// Fields requested for history; get_need_request_data_ids hands out this same list
        /// instance on every call, not a copy.
        /// </summary>
        readonly List<QuoteField> request_fields = new List<QuoteField>()
        {
            QuoteFields.close,
            QuoteFields.high,
            QuoteFields.low,
            QuoteFields.transaction_volume
        };

        public override List<QuoteField> get_need_request_data_ids()
        {
            return request_fields;
        }

        readonly List<QuoteField> subscription_fields = new List<QuoteField>() { QuoteFields.latest };
        /// <summary>
        /// The two polylines are appended to list_series in the constructor, and later code reads
        /// list_series[0] and [1] for pens and is_show flags, so that order is relied on; the
        /// column series is never added to list_series.
        /// </summary>
        readonly polyline_series _longSeries = new polyline_series();
        readonly polyline_series _ma1Series = new polyline_series();
        readonly column_series _longColumnSeries = new column_series();

        /// <summary>
        /// Sorted by date, so GetListDateTime returns keys in ascending order.
        /// </summary>
        private SortedDictionary<DateTime, LongLinePack> _longMa1PackDic = new SortedDictionary<DateTime, LongLinePack>(); // 日期 LONG MA1

        /// <summary>
        /// The setter discards the value, so the name stays fixed.
        /// </summary>
        public override string pack_name
        {
            get => "LON长线";
            set { }
        }
        public override string display_name
        {
            get => "LON长线";
            set { }
        }

        /// <summary>
        /// Registers the three series on the canvas and gives them and the canvas axes the candle
        /// family, so they share the candle layout.
        /// </summary>
        public CandleLongLinePack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            parent_canvas.add_series(_longSeries);
            parent_canvas.add_series(_ma1Series, false);
            parent_canvas.add_series(_longColumnSeries, false);

            _longSeries.name = "LONG";
            _ma1Series.name = "MA1";
            list_series.Add(_longSeries);
            list_series.Add(_ma1Series);

            parent_canvas.axis_x.family = chart_family.family_candle_bar;
            parent_canvas.grid_lines.family = chart_family.family_candle_bar;
            _longSeries.family = chart_family.family_candle_bar;
            _ma1Series.family = chart_family.family_candle_bar;
            _longColumnSeries.family = chart_family.family_candle_bar;
            _longColumnSeries.is_little_column = true;

            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
            parent_canvas.axis_y.format_string = PriceDecimal;
            parent_canvas.axis_ya.format_string = PriceDecimal;
            // On resize the pack redraws from the main series, but only when IsNeedReSize is set
            // and the canvas is visible.
            parent_canvas.SizeChanged += (sender, e) =>
            {
                if (IsNeedReSize && parent_canvas.IsVisible)
                {
                    UpdateSeriseFromMainSeries(Security, false, true);
                }
            };
        }

        /// <summary>
        /// Forwards the theme change to all three series before letting the base class handle its
        /// own part.
        /// </summary>
        public override void DoThemeColorChanged()
        {
            _longSeries.DoThemeColorChanged();
            _ma1Series.DoThemeColorChanged();
            _longColumnSeries.DoThemeColorChanged();
            base.DoThemeColorChanged();
        }

        /// <summary>
        /// Empties only the computed values; series already drawn keep their data until
        /// ClearReDraw.
        /// </summary>
        public override void ClearDataCache()
        {
            _longMa1PackDic.Clear();
        }

        public override void ClearReDraw()
        {
            _longSeries.series_data = null;
            _ma1Series.series_data = null;
            _longColumnSeries.series_data = null;
            base.ClearReDraw();
        }

        /// <summary>
        /// Builds parallel input arrays from the quote dictionary, runs formulas.LongLine once over
        /// them, then replaces the whole cache with the results.
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            List<double> _list_close = new List<double>(); // 收盘价
            List<double> _list_high = new List<double>();  // 最高价
            List<double> _list_low = new List<double>();  // 最低价
            List<double> _list_vol = new List<double>();  // 交易量

            for (int i = 0; i < sorted_time.Count; i++)
            {
                DateTime c_time = sorted_time[i];
                // Times absent from dic add nothing, so the input lists can be shorter than
                // sorted_time.
                if (dic.ContainsKey(c_time))
                {
                    _list_close.Add(dic[c_time][QuoteFields.close].ValueAsDouble());
                    _list_high.Add(dic[c_time][QuoteFields.high].ValueAsDouble());
                    _list_low.Add(dic[c_time][QuoteFields.low].ValueAsDouble());
                    double transaction_volume = dic[c_time][QuoteFields.transaction_volume].ValueAsDouble();
                    // Missing volume becomes 0 so the volume array keeps the same length as the
                    // price arrays; NaN close, high or low values are passed through unchanged.
                    if (!double.IsNaN(transaction_volume))
                    {
                        _list_vol.Add(transaction_volume);
                    }
                    else
                    {
                        _list_vol.Add(0);
                    }
                }
            }
            double[] LONGValue;
            double[] MA1Value;
            // Output buffers are sized to the input count and filled in place by LongLine.
            LONGValue = new double[_list_close.Count];
            MA1Value = new double[_list_close.Count];

            formulas.LongLine(_list_close.ToArray(), _list_high.ToArray(), _list_low.ToArray(), _list_vol.ToArray(), LONGValue, MA1Value);

            // The cache is cleared only after the computation, then refilled, so older dates not
            // in this run are dropped.
            _longMa1PackDic.Clear();

            for (int i = 0; i < _list_close.Count; i++)
            {
                DateTime c_time = sorted_time[i];
                LongLinePack c_pack = new LongLinePack();
                c_pack.LONGValue = LONGValue[i];
                c_pack.MA1Value = MA1Value[i];

                // Indexer assignment overwrites any earlier entry for the same time instead of
                // throwing.
                _longMa1PackDic[c_time] = c_pack;
            }
        }

        public override List<DateTime> GetListDateTime()
        {
            return _longMa1PackDic.Keys.ToList();
        }

        /// <summary>
        /// Walks num entries of sorted_time starting at the group's plot start index. For example,
        /// with start -2, num 5 and 10 times, indexes -2 and -1 are skipped and 0 to 2 are drawn.
        /// Returns the time of the last point drawn, or 1/1/0001 when none is drawn.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            polyline_series_data longData = new polyline_series_data();
            polyline_series_data ma1Data = new polyline_series_data();
            column_series_data longColumnData = new column_series_data();
            DateTime first_time = new DateTime(1, 1, 1);

            // The range starts inverted so the first non-NaN value sets both ends.
            double y_min = double.MaxValue;
            double y_max = double.MinValue;
            bool hasData = false;

            int num = visible_count();
            candle_info c_candle_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            for (int i = c_candle_info.m_plot_start_index; i < c_candle_info.m_plot_start_index + num; i++)
            {
                if (i > sorted_time.Count - 1)
                    break;

                if (i >= 0)
                {
                    DateTime c_time = sorted_time[i];
                    if (!_longMa1PackDic.ContainsKey(c_time))
                        continue;

                    first_time = c_time;
                    // Set to the time before the current point, so after the loop it belongs to
                    // the last drawn point; at index 0 it falls back to sorted_time[0] itself.
                    last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];
                    LongLinePack c_pack = _longMa1PackDic[c_time];

                    longData.points.Add(new polyline_point(c_pack.LONGValue, c_time));
                    ma1Data.points.Add(new polyline_point(c_pack.MA1Value, c_time));
                    // Each column spans from 0 up to the LONG value at that time.
                    longColumnData.points.Add(new column_point(0, c_pack.LONGValue, c_time));

                    // NaN values are still added as points but do not widen the y range.
                    if (!double.IsNaN(c_pack.LONGValue))
                    {
                        y_max = Math.Max(y_max, c_pack.LONGValue);
                        y_min = Math.Min(y_min, c_pack.LONGValue);
                        hasData = true;
                    }
                    if (!double.IsNaN(c_pack.MA1Value))
                    {
                        y_max = Math.Max(y_max, c_pack.MA1Value);
                        y_min = Math.Min(y_min, c_pack.MA1Value);
                        hasData = true;
                    }
                }
            }
            double width;
            // The chained assignment gives all three series data the interval width; width is then
            // reused for the point width on the next lines.
            ma1Data.stick_interval = longData.stick_interval = longColumnData.stick_interval = width = c_candle_info.interval_width;
            parent_canvas.axis_x.stick_interval = width;
            parent_canvas.grid_lines.stick_interval = width;
            ma1Data.stick_width = longData.stick_width = longColumnData.stick_width = width = c_candle_info.point_width;
            parent_canvas.axis_x.stick_width = width;
            parent_canvas.grid_lines.stick_width = width;

            uint ySteps = get_y_ratios();
            parent_canvas.axis_y.base_value =
            parent_canvas.axis_ya.base_value = 0;
            // Eight x divisions on the axes, ySteps y divisions from get_y_ratios, and one x
            // division for the grid.
            parent_canvas.axes.x_ratios = Misc.average_layout(8);
            parent_canvas.axes.y_ratios = Misc.average_layout(ySteps);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(ySteps);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);
            // With only NaN values in view, the y axes keep whatever range they had before.
            if (hasData)
            {
                parent_canvas.axis_x.clear();
                parent_canvas.axis_y.set_single_range(y_min, y_max);
                parent_canvas.axis_ya.set_single_range(y_min, y_max);
            }

            _longSeries.series_pen = list_series[0].series_pen;
            _ma1Series.series_pen = list_series[1].series_pen;
            _longSeries.series_data = longData;
            _ma1Series.series_data = ma1Data;
            _longColumnSeries.series_data = longColumnData;

            return first_time;
        }

        /// <summary>
        /// Updates the title only when both the selected time and its previous time are cached;
        /// otherwise the title is left as it was.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (_longMa1PackDic.Any())
            {
                DateTime show_time = select_time;
                if (_longMa1PackDic.TryGetValue(show_time, out _) && _longMa1PackDic.TryGetValue(select_before_date, out _))
                {
                    double LONGValue = _longMa1PackDic[show_time].LONGValue;
                    double MA1Value = _longMa1PackDic[show_time].MA1Value;
                    // Each mark comes from comparing the current value with the value at the
                    // previous time.
                    SeriesMark LONG_MARK = GetSeriesMark(LONGValue, _longMa1PackDic[select_before_date].LONGValue);
                    SeriesMark MA1_MARK = GetSeriesMark(MA1Value, _longMa1PackDic[select_before_date].MA1Value);

                    List<summary_value> final_summary = new List<summary_value>();
                    // The header entry is always added; a line's value entry appears only if that
                    // series is shown, and NaN prints as SeriesPackDefaultValue.
                    final_summary.Add(new summary_value("LON长线", BrushKeys.Gray8, SeriesMark.none));
                    if (list_series[0].is_show)
                        final_summary.Add(new summary_value("LON:" + (double.IsNaN(LONGValue) ? SeriesPackDefaultValue : LONGValue.ToString(PriceDecimal)), "kdj.k", LONG_MARK, _longSeries.series_pen.Brush.ToString()));
                    if (list_series[1].is_show)
                        final_summary.Add(new summary_value("MA1:" + (double.IsNaN(MA1Value) ? SeriesPackDefaultValue : MA1Value.ToString(PriceDecimal)), "kdj.d", MA1_MARK, _ma1Series.series_pen.Brush.ToString()));

                    parent_chart_Widget.FillTitleBarContent(final_summary, this.GetType());
                }
            }
        }

        /// <summary>
        /// Same values and marks as the title bar, returned as label/value pairs; an empty list
        /// when either date is not cached.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            if (_longMa1PackDic.ContainsKey(date_time) && _longMa1PackDic.ContainsKey(before_time))
            {
                List<KeyValuePair<string, summary_value>> final_summary = new List<KeyValuePair<string, summary_value>>();
                double LONGValue = _longMa1PackDic[date_time].LONGValue;
                SeriesMark LONG_MARK = GetSeriesMark(LONGValue, _longMa1PackDic[before_time].LONGValue);
                double MA1Value = _longMa1PackDic[date_time].MA1Value;
                SeriesMark MA1_MARK = GetSeriesMark(MA1Value, _longMa1PackDic[before_time].MA1Value);

                final_summary.Add(new KeyValuePair<string, summary_value>("LON长线", new summary_value("", BrushKeys.Gray8, SeriesMark.none)));
                if (list_series[0].is_show)
                    final_summary.Add(new KeyValuePair<string, summary_value>("LON:", new summary_value(double.IsNaN(LONGValue) ? SeriesPackDefaultValue : LONGValue.ToString(PriceDecimal), "kdj.k", LONG_MARK, _longSeries.series_pen.Brush.ToString())));
                if (list_series[1].is_show)
                    final_summary.Add(new KeyValuePair<string, summary_value>("MA1:", new summary_value(double.IsNaN(MA1Value) ? SeriesPackDefaultValue : MA1Value.ToString(PriceDecimal), "kdj.d", MA1_MARK, _ma1Series.series_pen.Brush.ToString())));

                return final_summary;
            }

            return new List<KeyValuePair<string, summary_value>>();
        }

        /// <summary>
        /// The MA1 series is the one passed to the base positioning call.
        /// </summary>
        public override void move_to_first_point(bool is_first)
        {
            move_to_first_point(is_first, _ma1Series);
        }

        /// <summary>
        /// Two entries each for the two lines; the pack has no named parameters, an empty min/max
        /// list, and accepts any parameter list.
        /// </summary>
        public override List<int> get_default_param()
        {
            return new List<int>()
            {
                1, 1
            };
        }
        public override List<int> get_default_show()
        {
            return new List<int>()
            {
                1, 1
            };
        }
        public override List<string> get_default_color()
        {
            return new List<string>()
            {
                "7", "6"
            };
        }
        public override List<string> get_left_param_name()
        {
            return new List<string>()
            {
            };
        }
        readonly List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>();
        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        public override bool is_param_correct(List<int> load_list_param)
        {
            return true;
        }
    }

    /// <summary>
    /// One cached result per date; either value may be NaN, which drawing and summaries handle.
    /// </summary>
    class LongLinePack
    {
        public double LONGValue;
        public double MA1Value;
    }
}
