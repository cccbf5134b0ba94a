/*
 * Computes the ARBR indicator from each bar's close, open, high and low values and draws its AR
 * and BR lines as polylines on a sub-chart that follows the candle main chart. ReCalculateDicData
 * reads the quote dictionary and runs formulas.ARBR with the period parameter. It stores the
 * results in a time-keyed cache. GetSeriesData reads the visible window of that cache and takes
 * spacing and width from the group's shared candle info. UpdateTitleData and summary_from_position
 * read the same cache to compare a selected bar with its previous bar, so ReCalculateDicData must
 * fill the cache before any of them has output.
 */
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Weldalio.Widgets
{
    public class CandleARBRPack : CandleBasePack
    {
        /// <summary>
        /// Returns the field list itself rather than a copy, so a change a caller makes to it also
        /// changes later requests.
        /// </summary>
        public override List<QuoteField> get_need_request_data_ids()
        {
            return request_fields;
        }
        /// <summary>
        /// The setters ignore any assigned value, so both names stay fixed at ARBR.
        /// </summary>
        public override string pack_name { get => "ARBR"; set { } }
        public override string display_name { get => "ARBR"; set { } }

        /// <summary>
        /// Fields read for every bar in ReCalculateDicData; each bar's field dictionary must hold
        /// all four, because the dictionary indexer there throws on a missing key.
        /// </summary>
        private readonly List<QuoteField> request_fields = new()
        {
            QuoteFields.close,
            QuoteFields.open,
            QuoteFields.high,
            QuoteFields.low,
        };

        private readonly List<QuoteField> subscription_fields = new()
        {
            QuoteFields.latest,
        };
        polyline_series _arSeries = new();
        polyline_series _brSeries = new();

        /// <summary>
        /// Computed AR and BR values keyed by bar time; being sorted, GetListDateTime returns its
        /// keys in ascending time order.
        /// </summary>
        SortedDictionary<DateTime, ARBRData> _arbrPackDic = new();

        /// <summary>
        /// Inclusive bounds for the single period parameter, 2 to 300, checked by is_param_correct.
        /// </summary>
        List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>()
        {
            {new KeyValuePair<int, int>(2,300)},
        };

        public CandleARBRPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;

            parent_canvas.add_series(_arSeries);
            parent_canvas.add_series(_brSeries, false);

            _arSeries.name = "AR";
            _brSeries.name = "BR";

            list_series.Add(_arSeries);
            list_series.Add(_brSeries);

            parent_canvas.axis_x.family = chart_family.mobile;
            parent_canvas.grid_lines.family = chart_family.mobile;
            _arSeries.family = chart_family.mobile;
            _brSeries.family = chart_family.mobile;

            this.m_group_manager_id = group_manager_id;

            this._is_main_serise_in_group = is_main_series_in_group;
            // Both y axes format their labels with PriceDecimal, the same format the title and
            // summary text use for the values.
            parent_canvas.axis_y.format_string = PriceDecimal;
            parent_canvas.axis_ya.format_string = PriceDecimal;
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
        public override void DoThemeColorChanged()
        {
            base.DoThemeColorChanged();
            _arSeries.DoThemeColorChanged();
            _brSeries.DoThemeColorChanged();
        }
        /// <summary>
        /// Drops only the computed values; the drawn series keep their points until ClearReDraw or
        /// the next GetSeriesData replaces them.
        /// </summary>
        public override void ClearDataCache()
        {
            _arbrPackDic.Clear();
        }
        public override void ClearReDraw()
        {
            // Nulling series data removes the drawn lines but leaves the cache, so a later
            // GetSeriesData can redraw without recomputing.
            _arSeries.series_data = null;
            _brSeries.series_data = null;
            base.ClearReDraw();
        }
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            List<double> close = new List<double>();
            List<double> open = new List<double>();
            List<double> high = new List<double>();
            List<double> low = new List<double>();

            // Times missing from dic are skipped, so the four lists stay equal in length and in
            // time order, with one value per found bar.
            for (int i = 0; i < sorted_time.Count; ++i)
            {
                DateTime time1 = sorted_time[i];
                if (dic.ContainsKey(time1))
                {
                    {
                        close.Add(dic[time1][QuoteFields.close].ValueAsDouble());
                        open.Add(dic[time1][QuoteFields.open].ValueAsDouble());
                        high.Add(dic[time1][QuoteFields.high].ValueAsDouble());
                        low.Add(dic[time1][QuoteFields.low].ValueAsDouble());
                    }
                }
            }

            double[] data = close.ToArray();
            double[] result_ar = new double[data.Length];
            double[] result_br = new double[data.Length];

            // formulas.ARBR writes into result_ar and result_br, both sized to the number of
            // collected bars; list_param[0] is the period, 26 by default.
            formulas.ARBR(
                   close.ToArray(),
                   high.ToArray(),
                   low.ToArray(),
                   open.ToArray(),
                   result_ar,
                   result_br,
                   list_param[0]);

            #region 保存为指标数据包

            //rest for new data
            _arbrPackDic.Clear();

            // The i-th result is stored under sorted_time[i], so results are matched to times by
            // their position in sorted_time.
            for (int i = 0; i < close.Count; ++i)
            {
                DateTime time1 = sorted_time[i];
                ARBRData item_data = new ()
                {
                    ARValue = result_ar[i],
                    BRValue = result_br[i]
                };
                _arbrPackDic[time1] = item_data;
            }

            //no need to sync with chart group since analysis chart group, the whole data is consistent

            #endregion
        }
        public override List<DateTime> GetListDateTime()
        {
            return _arbrPackDic.Keys.ToList();
        }
        /// <summary>
        /// Builds the lines only for the visible window: visible_count bars from the group's
        /// m_plot_start_index. Negative indices are skipped and the loop stops past the end, so a
        /// window of 50 from index -3 over 40 bars draws indices 0 to 39. Each drawn point
        /// overwrites firstTimeInSortedTime and last_time_before, so they end as the last drawn
        /// time and the bar before it (index clamped at 0). With no point drawn, the return is
        /// 1/1/0001 and last_time_before keeps the value passed in.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            polyline_series_data arSeries = new();
            polyline_series_data brSeries = new();
            DateTime firstTimeInSortedTime = new(1, 1, 1);
            //需要适配 作为辅助图表绑定到K线主图
            {
                // Both bounds start at zero, so the range always includes zero: AR from 80 to 150
                // and BR from 60 to 120 give a y range of 0 to 150.
                double min_value = 0.0f, max_value = 0.0f;
                bool have_set_range = false;

                var candle_info = candle_instance.get_instance().get_candle_info(this.m_group_manager_id);
                if (_arbrPackDic.Any())
                {
                    int visible_count = this.visible_count();
                    for (int i = candle_info.m_plot_start_index; i < candle_info.m_plot_start_index + visible_count; i++)
                    {
                        if (i > sorted_time.Count - 1)
                            break;
                        if (i >= 0)
                        {
                            DateTime key = sorted_time[i];
                            if (_arbrPackDic.ContainsKey(key))
                            {
                                firstTimeInSortedTime = key;
                                last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];
                                ARBRData kdj_item_data = _arbrPackDic[key];
                                arSeries.points.Add(new polyline_point(kdj_item_data.ARValue, key));
                                brSeries.points.Add(new polyline_point(kdj_item_data.BRValue, key));

                                //only visible serise part need to compute max and min value
                                if (!double.IsNaN(kdj_item_data.ARValue))
                                {
                                    // A NaN value still gets a point above but never moves the
                                    // range; if every visible value is NaN, have_set_range stays
                                    // false.
                                    max_value = Math.Max(max_value, kdj_item_data.ARValue);
                                    min_value = Math.Min(min_value, kdj_item_data.ARValue);
                                    have_set_range = true;
                                }

                                if (!double.IsNaN(kdj_item_data.BRValue))
                                {
                                    max_value = Math.Max(max_value, kdj_item_data.BRValue);
                                    min_value = Math.Min(min_value, kdj_item_data.BRValue);
                                    have_set_range = true;
                                }
                            }
                        }
                    }
                }
                //跟随主图的间距
                arSeries.stick_interval = candle_info.interval_width;
                // Copying the group's spacing and width keeps each AR and BR point under its
                // candle in the main chart.
                brSeries.stick_interval = candle_info.interval_width;

                //跟随主图的宽度
                arSeries.stick_width = candle_info.point_width;
                brSeries.stick_width = candle_info.point_width;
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
                    // get_y_ratios is used for both the axes and the grid lines, so they line up.
                    parent_canvas.axes.x_ratios = Misc.average_layout(8);
                }
                {
                    uint axes_count = get_y_ratios();
                    parent_canvas.axes.y_ratios = Misc.average_layout(axes_count);
                    parent_canvas.grid_lines.y_ratios = Misc.average_layout(axes_count);
                    parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);
                }

                // When no visible value is usable, the previous axis ranges and the x axis are
                // left as they were.
                if (have_set_range)
                {
                    parent_canvas.axis_x.clear();
                    parent_canvas.axis_y.set_single_range(min_value, max_value);
                    parent_canvas.axis_ya.set_single_range(min_value, max_value);
                }
            }
            {
                this._arSeries.series_pen = this.list_series[0].series_pen;
                this._brSeries.series_pen = this.list_series[1].series_pen;

                this._arSeries.series_data = arSeries;
                this._brSeries.series_data = brSeries;
            }
            return firstTimeInSortedTime;
        }

        /// <summary>
        /// Changes the title bar only when both select_time and select_before_date are in the
        /// cache; otherwise it returns without touching it. Each value's mark comes from
        /// GetSeriesMark, comparing it with the previous bar's value.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (_arbrPackDic.Any())
            {
                var key = select_time;
                ARBRData value = null;
                // Both lookups only test presence; the values are read again by indexer below, so
                // the out variable's final content does not matter.
                if (_arbrPackDic.TryGetValue(key, out value) && _arbrPackDic.TryGetValue(select_before_date, out value))
                {
                    var ar_value = _arbrPackDic[key].ARValue;
                    var br_value = _arbrPackDic[key].BRValue;
                    var ar_seriesmark = GetSeriesMark(ar_value, _arbrPackDic[select_before_date].ARValue);

                    var br_seriesmark = GetSeriesMark(br_value, _arbrPackDic[select_before_date].BRValue);

                    List<summary_value> list = new();
                    // The header shows the period, for example ARBR(26); the AR and BR entries
                    // follow only for series whose is_show is set, and NaN values appear as
                    // SeriesPackDefaultValue.
                    list.Add(new summary_value($"ARBR({list_param[0]})", BrushKeys.Gray8, SeriesMark.InitialMark));

                    if (list_series[0].is_show)
                    {
                        list.Add(new summary_value($"AR:{(double.IsNaN(ar_value) ? SeriesPackDefaultValue : ar_value.ToString(PriceDecimal))}", "kdj.k", ar_seriesmark, _arSeries.series_pen.Brush.ToString()));
                    }

                    if (list_series[1].is_show)
                    {
                        list.Add(new summary_value($"BR:{(double.IsNaN(br_value) ? SeriesPackDefaultValue : br_value.ToString(PriceDecimal))}", "kdj.d", br_seriesmark, _brSeries.series_pen.Brush.ToString()));
                    }
                    parent_chart_Widget.FillTitleBarContent(list, this.GetType());
                }
            }
        }
        /// <summary>
        /// Returns the same header and value entries as the title bar, with labels as keys and text
        /// in the summary values, or an empty list when either time is not cached.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            if (_arbrPackDic.ContainsKey(date_time) && _arbrPackDic.ContainsKey(before_time))
            {
                var vaList = new List<KeyValuePair<string, summary_value>>();

                var ar_value = _arbrPackDic[date_time].ARValue;
                var ar_seriesmark = GetSeriesMark(ar_value, _arbrPackDic[before_time].ARValue);

                var br_value = _arbrPackDic[date_time].BRValue;
                var br_seriesmark = GetSeriesMark(br_value, _arbrPackDic[before_time].BRValue);

                vaList.Add(new KeyValuePair<string, summary_value>($"ARBR({list_param[0]})", new summary_value("", BrushKeys.Gray8, SeriesMark.InitialMark)));
                if (list_series[0].is_show)
                {
                    vaList.Add(new KeyValuePair<string, summary_value>($"AR:", new summary_value(double.IsNaN(ar_value) ? SeriesPackDefaultValue : ar_value.ToString(PriceDecimal), "kdj.k", ar_seriesmark, _arSeries.series_pen.Brush.ToString())));
                }

                if (list_series[1].is_show)
                {
                    vaList.Add(new KeyValuePair<string, summary_value>($"BR:", new summary_value(double.IsNaN(br_value) ? SeriesPackDefaultValue : br_value.ToString(PriceDecimal), "kdj.d", br_seriesmark, _brSeries.series_pen.Brush.ToString())));
                }
                return vaList;
            }

            return new List<KeyValuePair<string, summary_value>>();
        }
        public override void move_to_first_point(bool is_first)
        {
            move_to_first_point(is_first, _arSeries);
        }
        public override List<int> get_default_param()
        {
            // One period parameter, defaulting to 26, which lies inside the 2 to 300 bound in
            // list_min_max.
            return new List<int>() { 26 };
        }
        public override List<int> get_default_show()
        {
            // One show flag per series in list_series order, so both AR and BR are shown by
            // default.
            return new List<int>() { 1, 1 };
        }
        public override List<string> get_default_color()
        {
            return new List<string>() { "8", "5" };
        }
        public override List<string> get_left_param_name()
        {
            return new List<string>() { "周期" };
        }
        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }
        /// <summary>
        /// Accepts exactly one parameter within the list_min_max bounds: {26} passes, while {1},
        /// {301} or a two-item list fail.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count == 1)
            {
                if (load_list_param[0] >= list_min_max[0].Key && load_list_param[0] <= list_min_max[0].Value)
                    return true;
            }

            return false;
        }
    }
    /// <summary>
    /// Holds one bar's AR and BR results; a NaN in either is still drawn as a point but shown as
    /// SeriesPackDefaultValue in text.
    /// </summary>
    class ARBRData
    {//AR BR
        public double ARValue;
        public double BRValue;
    }
}
