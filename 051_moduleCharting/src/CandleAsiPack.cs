/*
 * Computes the ASI line and its ASIT companion from open, high, low and close quotes and draws
 * both as polylines on the pack's own canvas. ReCalculateDicData turns the sorted quote dictionary
 * into price arrays and hands them, with the two user parameters, to formulas.asi. It then caches
 * the results per bar time in kdj_dic. GetSeriesData reads that cache for the visible window, fits
 * the y-axis and assigns the points to both series. UpdateTitleData and summary_from_position read
 * the same cache to compare a bar with the one before it. Until ReCalculateDicData runs, the cache
 * is empty, so drawing yields no points and the title methods add nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition;
using Newtonsoft.Json.Linq;
using System.Windows.Threading;
using Weldalio.Core;


namespace Module.Charting
{
    public class CandleAsiPack : CandleBasePack
    {
        private readonly List<Field> pre_request_fields = new List<Field>() { 
            QuoteFields.close,
			QuoteFields.high,
            QuoteFields.low,
            QuoteFields.open ,
        };

        /// <summary>
        /// Returned by get_need_request_data_ids; ReCalculateDicData reads exactly these four
        /// fields from each quote entry.
        /// </summary>
        private readonly List<Field> request_fields = new List<Field>() { 
            QuoteFields.close,QuoteFields.high,
      QuoteFields.low,QuoteFields.open
        };

        private readonly List<Field> subscription_fields = new List<Field>() {
			QuoteFields.latest
        };

        public override List<Field> get_need_request_data_ids()
        {
            return request_fields;
        }

        public override string pack_name
        {
            get
            {
                return "ASI";
            }
        }

        public override string display_name
        {
            get
            {
                return "ASI";
            }
        }

        /// <summary>
        /// Allowed range for each parameter, in the same order as list_param and get_default_param:
        /// the first must lie in 5..300 and the second in 1..300, as checked by is_param_correct.
        /// </summary>
        List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>> {
			new KeyValuePair<int, int>(5, 300),
            new KeyValuePair<int, int>(1, 300),

		};

        /// <summary>
        /// ASI line, drawn from k_value of each cache entry.
        /// </summary>
        private polyline_series asi_series = new polyline_series();
        /// <summary>
        /// ASIT line, drawn from d_value of each cache entry.
        /// </summary>
        private polyline_series asit_series = new polyline_series();
        /// <summary>
        /// Cache keyed by bar time with ASI in k_value and ASIT in d_value; ReCalculateDicData
        /// rebuilds it whole and ClearDataCache empties it.
        /// </summary>
        private SortedDictionary<DateTime, kdj_item_data> kdj_dic = new SortedDictionary<DateTime, kdj_item_data>();

        /// <summary>
        /// Registers both series on the canvas, names and colours them, and adds them to
        /// list_series as ASI then ASIT. Later methods rely on index 0 being ASI and index 1 being
        /// ASIT for pens and visibility.
        /// </summary>
        public CandleAsiPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
            : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            this.parent_canvas.add_series(asi_series, true);
            this.parent_canvas.add_series(asit_series);
            asi_series.name = "ASI";
            asit_series.name = "ASIT";
            this.list_series.Add(asi_series);
            this.list_series.Add(asit_series);
            asi_series.series_pen = QuickPens.kdj_k;
            asit_series.series_pen = QuickPens.kdj_d;

            this.parent_canvas.grid_lines.family = chart_family.kdj;
            this.parent_canvas.axis_x.family = chart_family.kdj;
            this.asi_series.family = chart_family.kdj;
            this.asit_series.family = chart_family.kdj;
            this.m_group_manager_id = group_manager_id;
            this._is_main_serise_in_group = is_main_series_in_group;

            // Rebuilds the series from the main series after each resize, but a hidden canvas is
            // skipped.
            parent_canvas.SizeChanged += (sender, e) =>
            {
                if (parent_canvas.IsVisible)
                {
                    this.UpdateSeriseFromMainSeries(true);
                }
            };
        }

        public override void ClearDataCache()
        {
            kdj_dic.Clear();
        }

        public override void ClearReDraw()
        {
            // Clearing the data leaves both lines empty until the next GetSeriesData assigns fresh
            // points.
            this.asi_series.series_data = null;
            this.asit_series.series_data = null;
            base.ClearReDraw();
        }

        /// <summary>
        /// Collects the four prices for each time in sorted_time that dic contains, then recomputes
        /// every ASI and ASIT value. The old cache is cleared only after the formula has run.
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            List<double> vect_close_price = new List<double>();
            List<double> vect_high_price = new List<double>();
            List<double> vect_low_price = new List<double>();
            List<double> vect_open_price = new List<double>();

            for (int i = 0; i < sorted_time.Count; i++)
            {
                DateTime key = sorted_time[i];
                if (dic.ContainsKey(key))
                {
                    double close_price = dic[key][QuoteFields.close].ValueAs<double>();
                    double high_price = dic[key][QuoteFields.high].ValueAs<double>();
                    double low_price = dic[key][QuoteFields.low].ValueAs<double>();
                    double open_price = dic[key][QuoteFields.open].ValueAs<double>();

                    // A missing low is replaced by the close so the formula gets a usable value;
                    // low NaN with close 12.5 gives low 12.5. If both are NaN the low stays NaN.
                    if (double.IsNaN(low_price) && !double.IsNaN(close_price))
                    {
                        low_price = close_price;
                    }
                    vect_close_price.Add(close_price);
                    vect_high_price.Add(high_price);
                    vect_low_price.Add(low_price);
                    vect_open_price.Add(open_price);
                }
            }

            // Output buffers sized to the number of collected bars. The first becomes the ASI line
            // and the second the ASIT line, computed with list_param[0] and list_param[1], which
            // default to 26 and 10.
            double[] kdj_k = new double[vect_close_price.Count];
            double[] kdj_d = new double[vect_close_price.Count];

            formulas.asi(vect_close_price.ToArray(), vect_high_price.ToArray(), vect_low_price.ToArray(), vect_open_price.ToArray(), kdj_k, kdj_d, list_param[0], list_param[1]);

            kdj_dic.Clear();
            // Each result is stored under the time at the same position in sorted_time.
            for (int i = 0; i < vect_close_price.Count; i++)
            {
                DateTime time = sorted_time[i];
                kdj_item_data ma_item = new kdj_item_data { k_value = kdj_k[i], d_value = kdj_d[i] };
                kdj_dic[time] = ma_item;
            }
        }

        /// <summary>
        /// Times come back in ascending order because kdj_dic is a SortedDictionary.
        /// </summary>
        public override List<DateTime> GetListDateTime()
        {
            return this.kdj_dic.Keys.ToList();
        }

        /// <summary>
        /// Builds the points for the visible window and sets stick spacing, axis layout and
        /// y-range. It returns the time of the last visible cached bar and writes the time of the
        /// bar before it into last_time_before. If no visible bar is cached, it returns the
        /// placeholder initial time and leaves last_time_before unchanged.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            polyline_series_data cur_k_data = new polyline_series_data();
            polyline_series_data cur_d_data = new polyline_series_data();

            DateTime select_time = new DateTime(1, 1, 1);
            // min and max start at 0, so the fitted y-range always includes zero. Visible values 3
            // to 8 give a range of 0 to 8, while -2 to 5 give -2 to 5.
            double max = 0;
            double min = 0;
            bool have_data = false;

            var candle_instance_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);

            int plot_count = visible_count();
            // Visits at most visible_count() bars from m_plot_start_index. It stops at the end of
            // sorted_time and skips times with no cached value.
            for (int index = candle_instance_info.m_plot_start_index; index < candle_instance_info.m_plot_start_index + plot_count; ++index)
            {
                if (index > sorted_time.Count - 1)
                {
                    break;
                }
                DateTime cur_time = sorted_time[index];
                if (!kdj_dic.ContainsKey(cur_time))
                {
                    continue;
                }

                select_time = cur_time;
                // The time of the previous bar, clamped to the first bar when the window starts at
                // index 0. After the loop it refers to the bar before the last visible one.
                last_time_before = sorted_time[index - 1 >= 0 ? index - 1 : 0];

                kdj_item_data kdj_item = kdj_dic[cur_time];
                cur_k_data.points.Add(new polyline_point(kdj_item.k_value, cur_time));
                cur_d_data.points.Add(new polyline_point(kdj_item.d_value, cur_time));

                // NaN values are still added as points but are left out of the range; have_data
                // records whether any real value was seen.
                if (!Double.IsNaN(kdj_item.k_value))
                {
                    max = Math.Max(max, kdj_item.k_value);
                    min = Math.Min(min, kdj_item.k_value);
                    have_data = true;
                }

                if (!Double.IsNaN(kdj_item.d_value))
                {
                    max = Math.Max(max, kdj_item.d_value);
                    min = Math.Min(min, kdj_item.d_value);
                    have_data = true;
                }
            }

            var widget = drawline_instance.get_instance()._Widget;
            var candle_group_id = widget.candle_group_id;

            // Both lines, the x-axis and the grid take stick spacing and width from the shared
            // candle info for this group.
            cur_k_data.stick_interval = cur_d_data.stick_interval = candle_instance_info.interval_width;
            cur_k_data.stick_width = cur_d_data.stick_width = candle_instance_info.point_width;

            this.parent_canvas.axis_x.stick_interval = candle_instance_info.interval_width;
            this.parent_canvas.axis_x.stick_width = candle_instance_info.point_width;

            this.parent_canvas.grid_lines.stick_interval = candle_instance_info.interval_width;
            this.parent_canvas.grid_lines.stick_width = candle_instance_info.point_width;

            this.parent_canvas.axis_y.base_value = 0;
            this.parent_canvas.axis_ya.base_value = 0;

            //初始化x轴线 均分
            this.parent_canvas.axes.x_ratios = Misc.average_layout(8);

            // The y-axis labels and the horizontal grid lines share the same number of equal
            // divisions, while the grid gets a single x division.
            uint y_ratios_count = get_y_ratios();

            this.parent_canvas.axes.y_ratios = Misc.average_layout(y_ratios_count);
            this.parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_ratios_count);
            this.parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);

            // With no real value in the window, the y-axis range is not reset here.
            if (have_data)
            {
                this.parent_canvas.axis_y.set_single_range(min, max);
                this.parent_canvas.axis_ya.set_single_range(min, max);
            }

            asi_series.series_pen = this.list_series[0].series_pen;
            asit_series.series_pen = this.list_series[1].series_pen;
            asi_series.series_data = cur_k_data;
            asit_series.series_data = cur_d_data;

            return select_time;
        }


        /// <summary>
        /// Writes the header and the values at select_time to the title bar. Each value is marked
        /// Up, Down or Neutral against the value at select_before_date. Nothing is written unless
        /// both times are cached. NaN prints as 0.00 and, because NaN comparisons are false, gets a
        /// Neutral mark.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (this.kdj_dic.Any())
            {
                DateTime cur_date = select_time;
                kdj_item_data cur_item = null;
                double cur_k_val = 0;
                double cur_d_val = 0;

                if (kdj_dic.TryGetValue(cur_date, out cur_item) &&
                    kdj_dic.TryGetValue(select_before_date, out cur_item))
                {
                    cur_k_val = kdj_dic[cur_date].k_value;
                    cur_d_val = kdj_dic[cur_date].d_value;

                    double select_k_val = kdj_dic[select_before_date].k_value;
                    double select_d_val = kdj_dic[select_before_date].d_value;

                    SeriesMark series_mark1 = SeriesMark.Neutral;

                    if (cur_k_val > select_k_val)
                    {
                        series_mark1 = SeriesMark.Up;
                    }
                    else if (cur_k_val < select_k_val)
                    {
                        series_mark1 = SeriesMark.Down;
                    }

                    SeriesMark series_mark2 = SeriesMark.Neutral;

                    if (cur_d_val > select_d_val)
                    {
                        series_mark2 = SeriesMark.Up;
                    }
                    else if (cur_d_val < select_d_val)
                    {
                        series_mark2 = SeriesMark.Down;
                    }

                    List<summary_value> list = new List<summary_value>();

                    // The header carries the current parameters, for example ASI(26,10) with the
                    // defaults.
                    list.Add(new summary_value("ASI(" + list_param[0].ToString() + "," + list_param[1].ToString() + ")", "Brush.SecurityName", default(SeriesMark), "", "", false));

                    // Each value line is added only while its series is shown, using that series'
                    // brush as its colour.
                    if (list_series[0].is_show)
                    {
                        list.Add(new summary_value("ASI:" + (Double.IsNaN(cur_k_val) ? "0.00" : cur_k_val.ToString("F2")),
                                               "kdj.k", series_mark1, asi_series.series_pen.Brush.ToString(), "", false));
                    }


                    if (list_series[1].is_show)
                    {
                        list.Add(new summary_value("ASIT:" + (Double.IsNaN(cur_d_val) ? "0.00" : cur_d_val.ToString("F2")),
                                                "kdj.d", series_mark2, asit_series.series_pen.Brush.ToString(), "", false));
                    }


                    this.parent_chart_Widget.FillTitleBarContent(list, this.GetType());
                }
            }
        }

        /// <summary>
        /// Builds the same comparison as UpdateTitleData for a given position and returns it as
        /// label and value pairs. An empty list comes back when either time is missing from the
        /// cache.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            if (this.kdj_dic.ContainsKey(date_time) && this.kdj_dic.ContainsKey(before_time))
            {
                List<KeyValuePair<string, summary_value>> list = new List<KeyValuePair<string, summary_value>>();

                double cur_k_val = kdj_dic[date_time].k_value;
                double select_k_val = kdj_dic[before_time].k_value;

                SeriesMark series_mark1 = SeriesMark.Neutral;

                if (cur_k_val > select_k_val)
                {
                    series_mark1 = SeriesMark.Up;
                }
                else if (cur_k_val < select_k_val)
                {
                    series_mark1 = SeriesMark.Down;
                }

                double cur_d_val = kdj_dic[date_time].d_value;
                double select_d_val = kdj_dic[before_time].d_value;

                SeriesMark series_mark2 = SeriesMark.Neutral;

                if (cur_d_val > select_d_val)
                {
                    series_mark2 = SeriesMark.Up;
                }
                else if (cur_d_val < select_d_val)
                {
                    series_mark2 = SeriesMark.Down;
                }

                list.Add(new KeyValuePair<string, summary_value>("ASI(" + list_param[0].ToString() + "," + list_param[1].ToString() + ")", new summary_value("",
                                              "Brush.SecurityName", default(SeriesMark), "", "", false)));

                if (this.list_series[0].is_show)
                {
                    list.Add(new KeyValuePair<string, summary_value>("ASI:", new summary_value(Double.IsNaN(cur_k_val) ? "0.00" : cur_k_val.ToString("F2"),
                                               "kdj.k", series_mark1, asi_series.series_pen.Brush.ToString(), "", false)));
                }

                if (this.list_series[1].is_show)
                {
                    list.Add(new KeyValuePair<string, summary_value>("ASIT:", new summary_value(Double.IsNaN(cur_d_val) ? "0.00" : cur_d_val.ToString("F2"),
                                                "kdj.d", series_mark2, asit_series.series_pen.Brush.ToString(), "", false)));
                }

                return list;
            }
            return new List<KeyValuePair<string, summary_value>>();
        }

        public override void move_to_first_point(bool is_first)
        {
            move_to_first_point(is_first, asi_series);
        }

        /// <summary>
        /// Defaults fit list_min_max: 26 lies in 5..300 and 10 lies in 1..300.
        /// </summary>
        public override List<int> get_default_param()
        {
            return new List<int> { 26, 10 };
        }

        public override List<string> get_default_color()
        {
            return new List<string> { "7", "6" };
        }

        public override List<int> get_default_show()
        {
            return new List<int> { 1, 1 };
        }

        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        public override List<string> get_left_param_name()
        {
            return new List<string> { "移动平均周期", "移动平均周期" };
        }

        /// <summary>
        /// Accepts exactly two parameters, each within its range. {26, 10} passes, while {4, 10} or
        /// a three-item list fails.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count == 2)
            {
                if (load_list_param[0] >= list_min_max[0].Key && load_list_param[0] <= list_min_max[0].Value)
                {
                    if (load_list_param[1] >= list_min_max[1].Key && load_list_param[1] <= list_min_max[1].Value)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

    }
}
