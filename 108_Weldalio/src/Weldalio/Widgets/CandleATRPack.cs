/*
 * Computes true range and average true range from close, high and low quotes and draws them as two
 * polylines in a chart sub-pane. ReCalculateDicData runs the ATR formula over the whole history
 * and caches one ATRPack per bar time in _atrPackDic. GetSeriesData then reads only the visible
 * window of that cache, located through the chart group's shared candle_info, to build the two
 * series and set the y range. UpdateTitleData and summary_from_position look up the same cache at
 * a selected time and at the time before it, to show values with rise or fall marks. The cache
 * must be filled by ReCalculateDicData before drawing or title lookups can find anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;

using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;

namespace Weldalio.Widgets
{
    public class CandleATRPack : CandleBasePack
    {
        /// <summary>
        /// Quote fields this pack asks the base class to load; ReCalculateDicData reads exactly
        /// these three from each time's field dictionary.
        /// </summary>
        private readonly List<QuoteField> request_fields = new()
        {
            QuoteFields.close,
            QuoteFields.high,
            QuoteFields.low,
        };

        /// <summary>
        /// Returns the field list itself rather than a copy, so a caller that changes the list
        /// changes what this pack requests.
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
        /// The setter discards any assignment, so the name always reads "ATR".
        /// </summary>
        public override string pack_name
        {
            get
            {
                return "ATR";
            }

            set
            {
            }
        }

        public override string display_name
        {
            get
            {
                return "ATR";
            }

            set
            {
            }
        }

        private polyline_series _trSeries = new();
        private polyline_series _atrSeries = new();

        /// <summary>
        /// Computed values keyed by bar time; being sorted, GetListDateTime returns the keys in
        /// ascending time order.
        /// </summary>
        private SortedDictionary<DateTime, ATRPack> _atrPackDic = new();

        /// <summary>
        /// Inclusive range for the single period parameter, checked by is_param_correct.
        /// </summary>
        private List<KeyValuePair<int, int>> list_min_max = new() { new KeyValuePair<int, int>(1, 300) };


        /// <summary>
        /// Registers both series on the pane and in list_series, applies stock-chart styling, and
        /// stores the group id that GetSeriesData later uses to fetch the shared candle_info.
        /// </summary>
        public CandleATRPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;

            parent_canvas.add_series(_trSeries, true);
            parent_canvas.add_series(_atrSeries);

            _trSeries.name = "TR";
            _atrSeries.name = "ATR";

            list_series.Add(_trSeries);
            list_series.Add(_atrSeries);

            parent_canvas.axis_x.family = chart_family.stock;
            parent_canvas.grid_lines.family = chart_family.stock;

            _trSeries.family = chart_family.stock;
            _atrSeries.family = chart_family.stock;

            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;

            parent_canvas.axis_y.format_string = PriceDecimal;
            parent_canvas.axis_ya.format_string = PriceDecimal;

            // On a pane resize the series are rebuilt from the main series, but only when resizing
            // is flagged and the pane is visible, so hidden panes skip the work.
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

            _trSeries.DoThemeColorChanged();
            _atrSeries.DoThemeColorChanged();
        }

        /// <summary>
        /// Drops only the computed values; the drawn series keep their points until ClearReDraw or
        /// the next GetSeriesData.
        /// </summary>
        public override void ClearDataCache()
        {
            _atrPackDic.Clear();
        }

        public override void ClearReDraw()
        {
            // Series data is dropped before the base redraw so the two lines are not painted with
            // stale points.
            _trSeries.series_data = null;
            _atrSeries.series_data = null;
            base.ClearReDraw();
        }

        /// <summary>
        /// Builds the three price arrays in sorted_time order, skipping times absent from dic, then
        /// replaces the whole cache with the formula output. A time that is in dic but lacks close,
        /// high or low makes the dictionary indexer throw.
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            var close_list = new List<double>();
            var high_list = new List<double>();
            var low_list = new List<double>();
            for (var i = 0; i < sorted_time.Count; i++)
            {
                var time = sorted_time[i];
                if (dic.ContainsKey(time))
                {
                    close_list.Add(dic[time][QuoteFields.close].ValueAsDouble());
                    high_list.Add(dic[time][QuoteFields.high].ValueAsDouble());
                    low_list.Add(dic[time][QuoteFields.low].ValueAsDouble());
                }
            }

            var output1 = new double[close_list.Count];
            var output2 = new double[close_list.Count];
            // output1 receives the true range and output2 the average over the period in
            // list_param[0]; both have one slot per collected bar, so 100 bars fill 100 slots in
            // each. A slot holding NaN is later shown as the default text and kept out of the y
            // range.
            Weldalio.Sdk.Misc.formulas.ATR(close_list.ToArray(), high_list.ToArray(), low_list.ToArray(), output1, output2, (long)list_param[0]);

            // The cache is rebuilt from scratch, so times that no longer appear in sorted_time
            // drop out.
            _atrPackDic.Clear();
            for (var i = 0; i < close_list.Count; i++)
            {
                // Each result is keyed by the time at the same index of sorted_time.
                var time = sorted_time[i];
                var pack = new ATRPack
                {
                    TRValue = output1[i],
                    ATRValue = output2[i],
                };
                _atrPackDic[time] = pack;
            }
        }

        public override List<DateTime> GetListDateTime()
        {
            return this._atrPackDic.Keys.ToList();
        }


        /// <summary>
        /// Builds the polylines from the visible window only and returns the last time that had
        /// cached data, or DateTime(1,1,1) when none did; last_time_before receives the time one
        /// bar before that one.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            var tr_series_data = new polyline_series_data();
            var atr_series_data = new polyline_series_data();

            var last_sel_time = new DateTime(1, 1, 1);
            // Both bounds start at 0, so the y range always includes zero: values between 1.2 and
            // 3.5 give a range of 0 to 3.5.
            double min = 0;
            double max = 0;
            bool has_lastest_data = false;

            // Shared per-group state giving the plot start index, bar spacing and bar width.
            var candle_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);

            int plot_count = visible_count(true);
            // Walks visible_count(true) bars from the plot start; a negative start skips the
            // leading indices, and the loop stops at the end of sorted_time.
            for (int i = candle_info.m_plot_start_index; i < candle_info.m_plot_start_index + plot_count; ++i)
            {
                if (i > sorted_time.Count - 1)
                {
                    break;
                }
                if (i >= 0)
                {
                    var time = sorted_time[i];
                    if (_atrPackDic.ContainsKey(time))
                    {
                        last_sel_time = time;
                        // At index 0 there is no earlier bar, so the previous time is clamped to
                        // the bar itself and the title marks then compare a value with itself.
                        last_time_before = sorted_time[(i - 1) >= 0 ? (i - 1) : 0];


                        var pack = _atrPackDic[time];
                        // Points are added even for NaN values, so both lines keep one point per
                        // cached bar in the window.
                        tr_series_data.points.Add(new polyline_point(pack.TRValue, time));
                        atr_series_data.points.Add(new polyline_point(pack.ATRValue, time));

                        // NaN values stay out of the range; has_lastest_data records whether any
                        // real value was seen.
                        if (!double.IsNaN(pack.TRValue))
                        {
                            max = Math.Max(max, pack.TRValue);
                            min = Math.Min(min, pack.TRValue);
                            has_lastest_data = true;
                        }

                        if (!double.IsNaN(pack.ATRValue))
                        {
                            max = Math.Max(max, pack.ATRValue);
                            min = Math.Min(min, pack.ATRValue);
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

            // Bar spacing and width come from candle_info so this pane lines up bar for bar with
            // the main candle chart.
            tr_series_data.stick_interval = atr_series_data.stick_interval = candle_info.interval_width;
            tr_series_data.stick_width = atr_series_data.stick_width = candle_info.point_width;
            parent_canvas.axis_x.stick_interval = candle_info.interval_width;
            parent_canvas.axis_x.stick_width = candle_info.point_width;
            parent_canvas.grid_lines.stick_interval = candle_info.interval_width;
            parent_canvas.grid_lines.stick_width = candle_info.point_width;

            // The same y layout is applied to the axes and to the grid lines so ticks and grid
            // rows coincide.
            var base_y_ratio = (uint)get_y_ratios();

            parent_canvas.axis_y.base_value = 0;
            parent_canvas.axis_ya.base_value = 0;

            parent_canvas.axes.x_ratios = Misc.average_layout(8);
            parent_canvas.axes.y_ratios = Misc.average_layout(base_y_ratio);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(base_y_ratio);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);

            // With no real value in the window the previous axis range is left as it was instead
            // of collapsing to 0..0.
            if (has_lastest_data)
            {
                parent_canvas.axis_x.clear();
                parent_canvas.axis_y.set_single_range(min, max);
                parent_canvas.axis_ya.set_single_range(min, max);
            }

            // Pens are taken from list_series on every draw, index 0 for TR and 1 for ATR, the
            // order in which the constructor added them.
            _trSeries.series_pen = list_series[0].series_pen;
            _atrSeries.series_pen = list_series[1].series_pen;

            _trSeries.series_data = tr_series_data;
            _atrSeries.series_data = atr_series_data;

            return last_sel_time;
        }

        /// <summary>
        /// Fills the chart title bar for select_time only when both it and select_before_date are
        /// cached, because each mark compares the two values; otherwise the title bar is left
        /// untouched.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            // 这个值的目的是在邻近的时间序列之间比较大小，那时间必须上下一致的
            if (_atrPackDic.Any())
            {
                var current_display_time = select_time;
                if (_atrPackDic.TryGetValue(current_display_time, out _) && _atrPackDic.TryGetValue(select_before_date, out _))
                {
                    var tr_value = _atrPackDic[current_display_time].TRValue;
                    var atr_value = _atrPackDic[current_display_time].ATRValue;
                    var tr_mark = GetSeriesMark(tr_value, _atrPackDic[select_before_date].TRValue);
                    var atr_mark = GetSeriesMark(atr_value, _atrPackDic[select_before_date].ATRValue);

                    List<summary_value> summary = new();
                    // Header entry shows the period, e.g. "ATR(26)" with the default parameter.
                    summary.Add(new summary_value("ATR(" + this.list_param[0].ToString() + ")", Weldalio.UI.BrushKeys.Gray8, SeriesMark.UP_ARROW_INDICATOR));
                    if (this.list_series[0].is_show)
                    {
                        // A NaN value appears as SeriesPackDefaultValue rather than "NaN", and a
                        // hidden series gets no entry.
                        summary.Add(new summary_value("TR:" + (double.IsNaN(tr_value) ? SeriesPackDefaultValue : tr_value.ToString(PriceDecimal)), "kdj.k", tr_mark, this._trSeries.series_pen.Brush.ToString()));
                    }
                    if (this.list_series[1].is_show)
                    {
                        summary.Add(new summary_value("ATR:" + (double.IsNaN(atr_value) ? SeriesPackDefaultValue : atr_value.ToString(PriceDecimal)), "kdj.d", atr_mark, this._atrSeries.series_pen.Brush.ToString()));
                    }
                    parent_chart_Widget.FillTitleBarContent(summary, GetType());
                }
            }
        }

        /// <summary>
        /// Builds the same content as the title bar as label/value pairs for a given position;
        /// returns an empty list when either time is not cached.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            if (_atrPackDic.ContainsKey(date_time) && _atrPackDic.ContainsKey(before_time))
            {
                var summary = new List<KeyValuePair<string, summary_value>>();
                var tr_value = _atrPackDic[date_time].TRValue;
                var tr_mark = GetSeriesMark(tr_value, _atrPackDic[before_time].TRValue);
                var atr_value = _atrPackDic[date_time].ATRValue;
                var atr_mark = GetSeriesMark(atr_value, _atrPackDic[before_time].ATRValue);

                summary.Add(new KeyValuePair<string, summary_value>("ATR(" + this.list_param[0].ToString() + ")", new summary_value("", Weldalio.UI.BrushKeys.Gray8, SeriesMark.UP_ARROW_INDICATOR)));
                if (this.list_series[0].is_show)
                {
                    summary.Add(new KeyValuePair<string, summary_value>("TR:", new summary_value(double.IsNaN(tr_value) ? SeriesPackDefaultValue : tr_value.ToString(PriceDecimal), "kdj.k", tr_mark, this._trSeries.series_pen.Brush.ToString())));
                }
                if (this.list_series[1].is_show)
                {
                    summary.Add(new KeyValuePair<string, summary_value>("ATR:", new summary_value(double.IsNaN(atr_value) ? SeriesPackDefaultValue : atr_value.ToString(PriceDecimal), "kdj.d", atr_mark, this._atrSeries.series_pen.Brush.ToString())));
                }
                return summary;
            }
            return new List<KeyValuePair<string, summary_value>>();
        }

        public override void move_to_first_point(bool is_first)
        {
            // The TR series serves as the reference line when moving to the first point.
            move_to_first_point(is_first, this._trSeries);
        }

        /// <summary>
        /// One parameter, the period, defaulting to 26; is_param_correct accepts only a list of
        /// exactly one value.
        /// </summary>
        public override List<int> get_default_param()
        {
            return new List<int>() { 26 };
        }

        public override List<int> get_default_show()
        {
            // One visibility flag per series, TR then ATR.
            return new List<int>() { 1, 1 };
        }

        public override List<string> get_default_color()
        {
            return new List<string>() { "7", "6" };
        }

        public override List<string> get_left_param_name()
        {
            return new List<string>() { "周期数" };
        }

        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return this.list_min_max;
        }

        public override bool is_param_correct(List<int> load_list_param)
        {
            // Accepts exactly one parameter within list_min_max[0], inclusive: [26] and [1] pass,
            // while [0], [301] and [26, 5] fail.
            if (load_list_param.Count == 1 && load_list_param[0] >= list_min_max[0].Key && load_list_param[0] <= list_min_max[0].Value)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Values for one bar time; NaN in either field means that value is shown as the default text
    /// and left out of the y range.
    /// </summary>
    internal class ATRPack
    {
        public double TRValue;
        public double ATRValue;
    }
}
