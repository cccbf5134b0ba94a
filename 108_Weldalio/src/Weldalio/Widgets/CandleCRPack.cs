using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Weldalio.Widgets
{
    /// <summary>
    /// CR panel: the CR energy line and its four moving averages from highs, lows and closes
    /// (formulas.CR); the parameters are the CR period and the four average periods. The chart makes it
    /// by its key (IndicatorKeys.CandleCRPack) and the settings dialog lays out its five parameters.
    /// It is laid out as CandlePSYPack, computes as 002's CandleCRHandler and takes 092's default parameters.
    /// </summary>
    public class CandleCRPack : CandleBasePack
    {
        private static readonly string[] line_names = { "CR", "CRMA1", "CRMA2", "CRMA3", "CRMA4" };

        public override List<QuoteField> get_need_request_data_ids()
        {
            return request_fields;
        }

        public override string pack_name { get => "CR"; set { } }
        public override string display_name { get => "CR"; set { } }

        private readonly List<QuoteField> request_fields = new List<QuoteField> { QuoteFields.close, QuoteFields.high, QuoteFields.low };

        private readonly List<polyline_series> _lines = new List<polyline_series>();
        /// <summary>The five values of each bar, in line_names order.</summary>
        private readonly SortedDictionary<DateTime, double[]> _crPackDic = new SortedDictionary<DateTime, double[]>();
        /// <summary>The CR period 5 to 300, each average period 1 to 100.</summary>
        private readonly List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>
        {
            new KeyValuePair<int, int>(5, 300), new KeyValuePair<int, int>(1, 100), new KeyValuePair<int, int>(1, 100),
            new KeyValuePair<int, int>(1, 100), new KeyValuePair<int, int>(1, 100),
        };

        public CandleCRPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi, 0)
        {
            parent_chart_navi = chart_navi;
            for (int i = 0; i < line_names.Length; i++)
            {
                var line = new polyline_series { name = line_names[i], family = chart_family.other };
                parent_canvas.add_series(line, i == 0);
                _lines.Add(line);
                list_series.Add(line);
            }
            parent_canvas.axis_x.family = chart_family.other;
            parent_canvas.grid_lines.family = chart_family.other;
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;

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
            foreach (var line in _lines)
            {
                line.DoThemeColorChanged();
            }
        }

        public override void ClearDataCache()
        {
            _crPackDic.Clear();
        }

        public override void ClearReDraw()
        {
            foreach (var line in _lines)
            {
                line.series_data = null;
            }
            base.ClearReDraw();
        }

        /// <summary>Only bars holding a close, a high and a low are used, so the three arrays stay aligned with the times.</summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            var times = new List<DateTime>();
            var close = new List<double>();
            var high = new List<double>();
            var low = new List<double>();
            foreach (DateTime datetime in sorted_time)
            {
                if (dic.TryGetValue(datetime, out var fields) && fields.ContainsKey(QuoteFields.close)
                    && fields.ContainsKey(QuoteFields.high) && fields.ContainsKey(QuoteFields.low))
                {
                    times.Add(datetime);
                    close.Add(fields[QuoteFields.close].ValueAsDouble());
                    high.Add(fields[QuoteFields.high].ValueAsDouble());
                    low.Add(fields[QuoteFields.low].ValueAsDouble());
                }
            }
            var results = Enumerable.Range(0, line_names.Length).Select(_ => new double[close.Count]).ToArray();
            _crPackDic.Clear();
            if (!Sdk.Misc.formulas.CR(close.ToArray(), high.ToArray(), low.ToArray(), results[0], results[1], results[2], results[3], results[4],
                list_param[0], list_param[1], list_param[2], list_param[3], list_param[4]))
            {
                return;
            }
            for (int i = 0; i < times.Count; i++)
            {
                _crPackDic[times[i]] = results.Select(r => r[i]).ToArray();
            }
        }

        public override List<DateTime> GetListDateTime()
        {
            return _crPackDic.Keys.ToList();
        }

        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            var series = _lines.Select(_ => new polyline_series_data()).ToList();
            DateTime last_time = new DateTime(1, 1, 1);
            double min = double.MaxValue;
            double max = double.MinValue;

            candle_info candle_info_instance = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            int count = visible_count(true);
            for (int i = Math.Max(candle_info_instance.m_plot_start_index, 0); i < candle_info_instance.m_plot_start_index + count && i < sorted_time.Count; i++)
            {
                DateTime cur_time = sorted_time[i];
                if (!_crPackDic.TryGetValue(cur_time, out double[] values))
                {
                    continue;
                }
                last_time = cur_time;
                last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];
                for (int k = 0; k < values.Length; k++)
                {
                    series[k].points.Add(new polyline_point(values[k], cur_time));
                    if (!double.IsNaN(values[k]))
                    {
                        max = Math.Max(max, values[k]);
                        min = Math.Min(min, values[k]);
                    }
                }
            }

            foreach (var data in series)
            {
                data.stick_interval = candle_info_instance.interval_width;
                data.stick_width = candle_info_instance.point_width;
            }
            this.parent_canvas.axis_x.stick_interval = candle_info_instance.interval_width;
            this.parent_canvas.axis_x.stick_width = candle_info_instance.point_width;
            this.parent_canvas.grid_lines.stick_interval = candle_info_instance.interval_width;
            this.parent_canvas.grid_lines.stick_width = candle_info_instance.point_width;

            uint height_ratio = get_y_ratios();
            this.parent_canvas.axis_y.base_value = 0;
            this.parent_canvas.axis_ya.base_value = 0;
            this.parent_canvas.axes.x_ratios = Misc.average_layout(8);
            this.parent_canvas.axes.y_ratios = Misc.average_layout(height_ratio);
            this.parent_canvas.grid_lines.y_ratios = Misc.average_layout(height_ratio);
            this.parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);
            // with every visible value NaN the previous range is kept
            if (max >= min)
            {
                this.parent_canvas.axis_x.clear();
                this.parent_canvas.axis_y.set_single_range(min, max);
                this.parent_canvas.axis_ya.set_single_range(min, max);
            }

            for (int k = 0; k < _lines.Count; k++)
            {
                _lines[k].series_pen = list_series[k].series_pen;
                _lines[k].series_data = series[k];
            }
            return last_time;
        }

        /// <summary>The title: the parameters, then each shown line's value with its mark against the bar before.</summary>
        private List<KeyValuePair<string, summary_value>> summary(DateTime date_time, DateTime before_time)
        {
            var values = new List<KeyValuePair<string, summary_value>>();
            if (!_crPackDic.TryGetValue(date_time, out double[] cur) || !_crPackDic.TryGetValue(before_time, out double[] before))
            {
                return values;
            }
            values.Add(new KeyValuePair<string, summary_value>($"CR({string.Join(",", list_param.Take(5))})", new summary_value("", BrushKeys.Gray8, SeriesMark.none)));
            for (int k = 0; k < line_names.Length; k++)
            {
                if (list_series[k].is_show)
                {
                    values.Add(new KeyValuePair<string, summary_value>(line_names[k] + ":", new summary_value(
                        double.IsNaN(cur[k]) ? SeriesPackDefaultValue : cur[k].ToString(PriceDecimal), BrushKeys.Gray8,
                        GetSeriesMark(cur[k], before[k]), _lines[k].series_pen.Brush.ToString())));
                }
            }
            return values;
        }

        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            var values = summary(select_time, select_before_date);
            if (values.Count > 0)
            {
                parent_chart_Widget.FillTitleBarContent(values.Select(v => new summary_value(v.Key + v.Value.string_value, v.Value.foreground_resource_key, v.Value.show_mark, v.Value.diy_color_str)).ToList(), GetType());
            }
        }

        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            return summary(date_time, before_time);
        }

        public override void move_to_first_point(bool is_first)
        {
            move_to_first_point(is_first, _lines[0]);
        }

        public override List<int> get_default_param()
        {
            return new List<int> { 26, 5, 10, 20, 40 };
        }

        public override List<int> get_default_show()
        {
            return new List<int> { 1, 1, 1, 1, 1 };
        }

        public override List<string> get_default_color()
        {
            return new List<string> { "4", "10", "6", "5", "15" };
        }

        public override List<string> get_left_param_name()
        {
            return new List<string> { "周期", "M1周期", "M2周期", "M3周期", "M4周期" };
        }

        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        /// <summary>Five values, each within its range: {26, 5, 10, 20, 40} passes, {4, 5, 10, 20, 40} fails.</summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count != list_min_max.Count)
            {
                return false;
            }
            for (int i = 0; i < list_min_max.Count; i++)
            {
                if (load_list_param[i] < list_min_max[i].Key || load_list_param[i] > list_min_max[i].Value)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
