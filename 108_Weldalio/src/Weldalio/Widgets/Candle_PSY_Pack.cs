/*
 * Computes and draws the PSY indicator and its moving average as two lines in a pane under a
 * candle chart. ReCalculateDicData gathers close prices from the quote bars, passes them with the
 * two adjustable parameters to formulas.PSY, and caches both outputs per bar time. GetSeriesData
 * reads that cache for the visible window of bars and feeds the two polylines and the shared axes.
 * UpdateTitleData and summary_from_position show the selected bar's values, each marked against
 * the previous bar. Parameter defaults, allowed ranges and validation are provided through the
 * get_ methods and is_param_correct.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Weldalio.Widgets
{
    public class CandlePSYPack : CandleBasePack
    {
        public override List<QuoteField> get_need_request_data_ids()
        {
            return request_fields;
        }

        public override string pack_name { get => "PSY"; set { } }
        public override string display_name { get => "PSY"; set { } }

        private readonly List<QuoteField> pre_request_fields = new List<QuoteField> { QuoteFields.close };
        private readonly List<QuoteField> request_fields = new List<QuoteField> { QuoteFields.close };
        private readonly List<QuoteField> subscription_fields = new List<QuoteField> { QuoteFields.latest };

        private polyline_series _psySeries = new polyline_series();
        private polyline_series _psymaSeries = new polyline_series();
        private SortedDictionary<DateTime, PSYPackData> _psyPackDic = new SortedDictionary<DateTime, PSYPackData>();
        /// <summary>
        /// Allowed inclusive ranges for the two parameters, in list_param order, each from 2 to
        /// 100. is_param_correct checks against these.
        /// </summary>
        private List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(2, 100), new KeyValuePair<int, int>(2, 100) };

        /// <summary>
        /// Both lines are registered with the canvas and appended to list_series, PSY first and
        /// then PSYMA. Later code reads list_series[0] and [1] for pens and visibility, so this
        /// order must match.
        /// </summary>
        public CandlePSYPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi, 0)
        {
            parent_chart_navi = chart_navi;
            parent_canvas.add_series(_psySeries, true);
            parent_canvas.add_series(_psymaSeries, false);
            _psySeries.name = "PSY";
            _psymaSeries.name = "PSYMA";
            list_series.Add(_psySeries);
            list_series.Add(_psymaSeries);
            parent_canvas.axis_x.family = chart_family.other;
            parent_canvas.grid_lines.family = chart_family.other;
            _psySeries.family = chart_family.other;
            _psymaSeries.family = chart_family.other;
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;

            // Both y axes use the PriceDecimal format, the same format the title bar text uses.
            parent_canvas.axis_y.format_string = PriceDecimal;
            parent_canvas.axis_ya.format_string = PriceDecimal;

            this.parent_canvas.SizeChanged += (object sender, SizeChangedEventArgs e) =>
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

            _psySeries.DoThemeColorChanged();
            _psymaSeries.DoThemeColorChanged();
        }

        public override void ClearDataCache()
        {
            _psyPackDic.Clear();
        }

        public override void ClearReDraw()
        {
            _psySeries.series_data = null;
            _psymaSeries.series_data = null;
            base.ClearReDraw();
        }

        /// <summary>
        /// Every bar time present in dic must carry a close field, because it is read without a
        /// check. Times absent from dic are skipped, so close_vector can be shorter than
        /// sorted_time.
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            List<double> close_vector = new List<double>();

            for (int i = 0; i < sorted_time.Count; i++)
            {
                DateTime datetime = sorted_time[i];
                if (dic.ContainsKey(datetime))
                {
                    double close = dic[datetime][QuoteFields.close].ValueAsDouble();
                    close_vector.Add(close);
                }
            }


            // The output arrays match the input length one to one. list_param[0] and list_param[1]
            // are the two adjustable periods, 12 and 6 by default.
            double[] psy_vector = new double[close_vector.Count];
            double[] psyma_vector = new double[close_vector.Count];
            Sdk.Misc.formulas.PSY(close_vector.ToArray(), psy_vector, psyma_vector, list_param[0], list_param[1]); //参数可调节


            // The cache is cleared only after the formula has run and is then refilled. The i-th
            // result is keyed by sorted_time[i].
            _psyPackDic.Clear();

            for (int i = 0; i < close_vector.Count; i++)
            {
                DateTime datetime = sorted_time[i];

                PSYPackData cur_data = new PSYPackData
                {
                    PSYValue = psy_vector[i],
                    PSYMAValue = psyma_vector[i],
                };

                _psyPackDic[datetime] = cur_data;
            }

        }

        public override List<DateTime> GetListDateTime()
        {
            return _psyPackDic.Keys.ToList();
        }

        /// <summary>
        /// Walks the visible window from m_plot_start_index for visible_count(true) bars, skipping
        /// negative indices and stopping at the end of sorted_time. NaN values are still added as
        /// points but are left out of the range.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            {
                polyline_series_data series_psy = new polyline_series_data();
                polyline_series_data series_psyma = new polyline_series_data();
                DateTime last_time = new DateTime(1, 1, 1);
                // min and max start at 0 and are widened with Math.Min and Math.Max, so the range
                // always includes 0. For example, PSY from 40 to 75 and PSYMA from 50 to 60 give a
                // range of 0 to 75. Both lines share this one range on both y axes.
                double min = 0;
                double max = 0;

                bool is_found_min_max = false;

                candle_info candle_info_instance = candle_instance.get_instance().get_candle_info(m_group_manager_id);
                int count = visible_count(true);
                for (int i = candle_info_instance.m_plot_start_index; i < candle_info_instance.m_plot_start_index + count; i++)
                {
                    if (i > sorted_time.Count - 1)
                    {
                        break;
                    }
                    if (i < 0)
                    {
                        continue; //不加break，有些隔日相当于前面是空数据
                    }

                    DateTime cur_time = sorted_time[i];
                    if (_psyPackDic.ContainsKey(cur_time))
                    {
                        last_time = cur_time;
                        last_time_before = sorted_time[(i - 1) >= 0 ? i - 1 : 0];

                        PSYPackData cur_item = _psyPackDic[cur_time];

                        series_psy.points.Add(new polyline_point(cur_item.PSYValue, cur_time));
                        series_psyma.points.Add(new polyline_point(cur_item.PSYMAValue, cur_time));

                        if (!double.IsNaN(cur_item.PSYValue))
                        {
                            max = Math.Max(max, cur_item.PSYValue);
                            min = Math.Min(min, cur_item.PSYValue);
                            is_found_min_max = true;
                        }

                        if (!double.IsNaN(cur_item.PSYMAValue))
                        {
                            max = Math.Max(max, cur_item.PSYMAValue);
                            min = Math.Min(min, cur_item.PSYMAValue);
                            is_found_min_max = true;
                        }
                    }
                }

                series_psy.stick_interval = series_psyma.stick_interval = candle_info_instance.interval_width;
                series_psy.stick_width = series_psyma.stick_width = candle_info_instance.point_width;
                this.parent_canvas.axis_x.stick_interval = candle_info_instance.interval_width;
                this.parent_canvas.axis_x.stick_width = candle_info_instance.point_width;
                this.parent_canvas.grid_lines.stick_interval = candle_info_instance.interval_width;
                this.parent_canvas.grid_lines.stick_width = candle_info_instance.point_width;

                uint height_ratio = get_y_ratios();
                this.parent_canvas.axis_y.base_value = 0;
                this.parent_canvas.axis_ya.base_value = 0;
                this.parent_canvas.axes.x_ratios = Misc.average_layout(8);
                this.parent_canvas.axes.y_ratios = Misc.average_layout(height_ratio); //高度设置
                this.parent_canvas.grid_lines.y_ratios = Misc.average_layout(height_ratio);
                this.parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);
                // If no value is a number, the axes keep their previous range and the x axis is
                // not cleared.
                if (is_found_min_max)
                {
                    this.parent_canvas.axis_x.clear();
                    this.parent_canvas.axis_y.set_single_range(min, max);
                    this.parent_canvas.axis_ya.set_single_range(min, max);
                }

                //完全重建可防止重绘第二次重新计算系列颜色混乱
                _psySeries.series_pen = list_series[0].series_pen;
                _psymaSeries.series_pen = list_series[1].series_pen;

                _psySeries.series_data = series_psy;
                _psymaSeries.series_data = series_psyma;

                return last_time;
            }
        }

        /// <summary>
        /// Writes the title bar only when both the selected bar and the one before it are cached.
        /// The header shows the parameters, for example PSY(12,6). Each line is added only if its
        /// series is shown, and NaN is displayed as SeriesPackDefaultValue.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (_psyPackDic.Any())
            {
                DateTime date_time = select_time;

                PSYPackData cur_psy_data;
                // The second lookup overwrites cur_psy_data, which is then not used. The values
                // are read by key below, so this check only tests that both times are cached.
                if (_psyPackDic.TryGetValue(date_time, out cur_psy_data) && _psyPackDic.TryGetValue(select_before_date, out cur_psy_data))
                {
                    double psy = _psyPackDic[date_time].PSYValue;
                    double psyma = _psyPackDic[date_time].PSYMAValue;

                    // Each mark compares the selected value with the previous bar's value of the
                    // same line.
                    SeriesMark psy_mark = GetSeriesMark(psy, _psyPackDic[select_before_date].PSYValue);
                    SeriesMark psyma_mark = GetSeriesMark(psyma, _psyPackDic[select_before_date].PSYMAValue);

                    List<summary_value> values = new List<summary_value>();
                    values.Add(new summary_value($"PSY({list_param[0]},{list_param[1]})", BrushKeys.Gray8, SeriesMark.none));
                    if (list_series[0].is_show)
                    {
                        // The line's pen brush is passed as text along with the label.
                        values.Add(new summary_value($"PSY:{(double.IsNaN(psy) ? SeriesPackDefaultValue : psy.ToString(PriceDecimal))}", "kdj.k", psy_mark, _psySeries.series_pen.Brush.ToString()));
                    }
                    if (list_series[1].is_show)
                    {
                        values.Add(new summary_value($"PSYMA:{(double.IsNaN(psyma) ? SeriesPackDefaultValue : psyma.ToString(PriceDecimal))}", "kdj.d", psyma_mark, _psymaSeries.series_pen.Brush.ToString()));
                    }

                    parent_chart_Widget.FillTitleBarContent(values, GetType());
                }
            }
        }

        /// <summary>
        /// Returns the same content as the title bar as label and value pairs, with the parameter
        /// header first and an empty value for it. An empty list means one of the two times is not
        /// cached.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            if (_psyPackDic.ContainsKey(date_time) && _psyPackDic.ContainsKey(before_time))
            {
                List<KeyValuePair<string, summary_value>> values = new List<KeyValuePair<string, summary_value>>();

                double psy = _psyPackDic[date_time].PSYValue;
                SeriesMark psy_mark = GetSeriesMark(psy, _psyPackDic[before_time].PSYValue);

                double psyma = _psyPackDic[date_time].PSYMAValue;
                SeriesMark psyma_mark = GetSeriesMark(psyma, _psyPackDic[before_time].PSYMAValue);


                values.Add(new KeyValuePair<string, summary_value>($"PSY({list_param[0]},{list_param[1]})", new summary_value("", BrushKeys.Gray8, SeriesMark.none)));
                if (list_series[0].is_show)
                {
                    values.Add(new KeyValuePair<string, summary_value>("PSY:", new summary_value(double.IsNaN(psy) ? SeriesPackDefaultValue : psy.ToString(PriceDecimal), "kdj.k", psy_mark, _psySeries.series_pen.Brush.ToString())));
                }
                if (list_series[1].is_show)
                {
                    values.Add(new KeyValuePair<string, summary_value>("PSYMA:", new summary_value(double.IsNaN(psyma) ? SeriesPackDefaultValue : psyma.ToString(PriceDecimal), "kdj.d", psyma_mark, _psymaSeries.series_pen.Brush.ToString())));
                }

                return values;
            }

            return new List<KeyValuePair<string, summary_value>>();
        }

        /// <summary>
        /// Delegates with the PSY line as the series passed to the base overload.
        /// </summary>
        public override void move_to_first_point(bool is_first)
        {
            move_to_first_point(is_first, _psySeries);
        }

        /// <summary>
        /// Defaults in list_param order: 12 for the day count and 6 for the moving-average period.
        /// Both lie within list_min_max.
        /// </summary>
        public override List<int> get_default_param()
        {
            return new List<int> { 12, 6 };
        }
        /// <summary>
        /// One entry per line, in the PSY then PSYMA order used by list_series.
        /// </summary>
        public override List<int> get_default_show()
        {
            return new List<int> { 1, 1 };
        }

        /// <summary>
        /// One colour entry per line, in the same order.
        /// </summary>
        public override List<string> get_default_color()
        {
            return new List<string> { "7", "6" };
        }

        public override List<string> get_left_param_name()
        {
            return new List<string> { "天数", "移动平均周期" };
        }
        /// <summary>
        /// Returns the field itself rather than a copy, so changes made by a caller also change
        /// what is_param_correct accepts.
        /// </summary>
        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        /// <summary>
        /// Accepts exactly two values, each inside its inclusive range. For example, {12, 6}
        /// passes, while {1, 6} and {12} fail.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count != 2)
            {
                return false;
            }
            if (load_list_param[0] < list_min_max[0].Key || load_list_param[0] > list_min_max[0].Value)
            {
                return false;
            }
            if (load_list_param[1] < list_min_max[1].Key || load_list_param[1] > list_min_max[1].Value)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// PSY当日数据
    /// </summary>
    class PSYPackData
    {
        /// <summary>
        /// Holds both indicator values for one bar; they stay 0 unless set.
        /// </summary>
        public double PSYValue = 0, PSYMAValue = 0;
    }
}
