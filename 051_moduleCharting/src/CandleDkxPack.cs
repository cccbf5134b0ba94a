/*
 * Computes DKX as a weighted average of a per-bar mid price over earlier bars, and MADKX as its
 * moving average, and caches both per bar time. ReCalculateDicData reduces each bar to one price.
 * get_dkx_data turns the price list into the two result arrays, and kdj_dic maps each time to its
 * pair. GetSeriesData builds point sets for the visible window into fields and tracks their min
 * and max. plot_series_data then hands those sets to the two series, so it shows whatever the
 * latest GetSeriesData call produced.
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
using System.Drawing;
using Weldalio.Core;

namespace Module.Charting
{
    public class CandleDkxPack : CandleBasePack
    {
        private readonly List<Field> request_fields = new List<Field>() { 
            QuoteFields.close
        };

        public override List<Field> get_need_request_data_ids()
        {
            return request_fields;
        }

        /// <summary>
        /// DKX line, drawn from k_value of each cache entry.
        /// </summary>
        private polyline_series dkx_series = new polyline_series();
        /// <summary>
        /// MADKX line, drawn from d_value of each cache entry.
        /// </summary>
        private polyline_series madkx_series = new polyline_series();
        /// <summary>
        /// Cache keyed by bar time with DKX in k_value and MADKX in d_value; ReCalculateDicData
        /// rebuilds it whole and ClearDataCache empties it.
        /// </summary>
        private SortedDictionary<DateTime, boll_item_data> kdj_dic = new SortedDictionary<DateTime, boll_item_data>();

        /// <summary>
        /// Point sets filled by GetSeriesData and assigned to the series in plot_series_data. They
        /// start empty, so plotting before the first GetSeriesData draws nothing.
        /// </summary>
        private polyline_series_data dkx_series_data = new polyline_series_data();
        private polyline_series_data madkx_series_data = new polyline_series_data();

        /// <summary>
        /// Names and colours the two series and adds them to list_series as DKX then MADKX. Index 0
        /// and 1 are relied on for pens and visibility elsewhere, and list_check gets one entry per
        /// line.
        /// </summary>
        public CandleDkxPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
            : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            dkx_series.name = "DKX";
            madkx_series.name = "MADKX";


            this.list_series.Add(dkx_series);
            this.list_series.Add(madkx_series);
            dkx_series.series_pen = QuickPens.DataWhite;
            madkx_series.series_pen = QuickPens.kdj_k;

            this.parent_canvas.grid_lines.family = chart_family.kdj;
            this.parent_canvas.axis_x.family = chart_family.kdj;
            this.dkx_series.family = chart_family.kdj;
            this.madkx_series.family = chart_family.kdj;
            this.m_group_manager_id = group_manager_id;
            this._is_main_serise_in_group = is_main_series_in_group;

            list_check = new List<int> { 1, 1 };
        }

        public override string pack_name
        {
            get
            {
                return "多空线";
            }
        }

        public override string display_name
        {
            get
            {
                return "多空线";
            }
        }

        public override void ClearReDraw()
        {
            this.dkx_series.series_data = null;
            this.madkx_series.series_data = null;
            base.ClearReDraw();
        }

        /// <summary>
        /// A single allowed range, 2..120, for the MADKX averaging period that is_param_correct
        /// checks.
        /// </summary>
        List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>> {
			new KeyValuePair<int, int>(2, 120),
		};

        public override void ClearDataCache()
        {
            kdj_dic.Clear();
        }

        /// <summary>
        /// Reduces each bar present in dic to one weighted price and runs get_dkx_data with
        /// list_param[0] as the MADKX period. The results then replace the cache.
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            List<double> vect_close_price = new List<double>();
            for (int i = 0; i < sorted_time.Count; i++)
            {
                DateTime key = sorted_time[i];
                if (dic.ContainsKey(key))
                {
                    double cur_close_price = dic[key][QuoteFields.close].ValueAs<double>();
                    double low_price = dic[key][QuoteFields.low].ValueAs<double>();
                    double open_price = dic[key][QuoteFields.open].ValueAs<double>();
                    double high_price = dic[key][QuoteFields.high].ValueAs<double>();

                    // A missing high, low or open falls back to the close, so every bar with a
                    // close still yields a price.
                    high_price = double.IsNaN(high_price) ? cur_close_price : high_price;
                    low_price = double.IsNaN(low_price) ? cur_close_price : low_price;
                    open_price = double.IsNaN(open_price) ? cur_close_price : open_price;

                    // The close counts three times out of six. For close 10, low 9, open 9.5 and
                    // high 11 this gives (30 + 9 + 9.5 + 11) / 6 = 59.5 / 6 ≈ 9.92.
                    double select_price = (3 * cur_close_price + low_price + open_price + high_price) / 6;

                    vect_close_price.Add(select_price);
                }
            }

            int len = vect_close_price.Count;
            double[] kdj_k = new double[len];
            double[] kdj_d = new double[len];
            get_dkx_data(vect_close_price, kdj_k, kdj_d, list_param[0]);

            kdj_dic.Clear();
            // Each result is stored under the time at the same position in sorted_time.
            for (int i = 0; i < vect_close_price.Count; i++)
            {
                DateTime time = sorted_time[i];
                boll_item_data ma_item = new boll_item_data { k_value = kdj_k[i], d_value = kdj_d[i] };
                kdj_dic[time] = ma_item;
            }
        }
        /// <summary>
        /// Fills result_kdx with a weighted sum of the current and earlier prices and result_makdx
        /// with a long_N-period moving average of it. result_kdx must hold at least as many items
        /// as the price list.
        /// </summary>
        public void get_dkx_data(List<double> vect_close_price, double[] result_kdx, double[] result_makdx, int long_N)
        {
            int len = vect_close_price.Count;

            for (int i = 0; i < len; i++)
            {
                // The first 20 positions lack enough earlier prices, so they get NaN instead of a
                // value.
                bool bret = true;
                if ((i - 20) < 0)
                {
                    bret = false;
                }
                double num = 0;
                // Weights are 20 on the current price, 19 down to 2 on the prices 1 to 18 bars
                // back, and 1 on the price 20 bars back. They total 210, which the division below
                // uses. Negative indexes are clamped to 0, which only happens for positions that
                // end up NaN.
                num = 20 * vect_close_price[i];
                for (int j = 19; j > 1; j--)
                {
                    num += j * (vect_close_price[(i - (20 - j)) < 0 ? 0 : (i - (20 - j))]);
                }
                num += vect_close_price[(i - 20) < 0 ? 0 : (i - 20)];
                num /= 210;
                result_kdx[i] = bret ? num : Double.NaN;
            }
            // The average is taken over the whole DKX array, leading NaN entries included, and
            // copied into result_makdx item by item.
            List<double> temp_madkx = formulas.moving_average(result_kdx.ToList<double>(), long_N);
            for (int i = 0; i < temp_madkx.Count; i++)
            {
                result_makdx[i] = temp_madkx[i];
            }
            // Exact zeros in the average become NaN, so GetSeriesData leaves them out of min and
            // max and the titles print them as 0.00.
            for (int i = 0; i < result_makdx.Length; i++)
            {
                if (result_makdx[i] == 0)
                {
                    result_makdx[i] = double.NaN;
                }
            }
        }
        public override List<DateTime> GetListDateTime()
        {
            return this.kdj_dic.Keys.ToList();
        }

        /// <summary>
        /// Collects the visible DKX and MADKX points into the field sets and tracks min and max
        /// across their real values. It leaves the axes untouched, and plot_series_data must run
        /// afterwards for the series to show the new points.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            // min and max start at the extremes so the first real value sets both. Each iteration
            // that still has no real value sets them to -1, and if none appears they stay -1.
            max = double.MinValue;
            min = double.MaxValue;
            bool have_data = false;
            var candle_instance_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            dkx_series_data = new polyline_series_data();
            madkx_series_data = new polyline_series_data();
            candle_series_data item_series = new candle_series_data();
            madkx_series_data.stick_interval = item_series.stick_interval = dkx_series_data.stick_interval = candle_instance_info.interval_width;
            madkx_series_data.stick_width = item_series.stick_width = dkx_series_data.stick_width = candle_instance_info.point_width;

            DateTime select_time = new DateTime(1, 1, 1);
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
                // index 0.
                last_time_before = sorted_time[index - 1 >= 0 ? index - 1 : 0];
                boll_item_data kdj_item = kdj_dic[cur_time];
                dkx_series_data.points.Add(new polyline_point(kdj_item.k_value, cur_time));
                madkx_series_data.points.Add(new polyline_point(kdj_item.d_value, cur_time));
                item_series.points.Add(kdj_item.point);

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

                if (have_data == false)
                {
                    max = -1;
                    min = -1;
                }


            }

            return select_time;
        }

        /// <summary>
        /// Gives both lines their pens from list_series and the point sets built by the last
        /// GetSeriesData.
        /// </summary>
        public override void plot_series_data()
        {
            {
                dkx_series.series_pen = this.list_series[0].series_pen;
                dkx_series.series_data = dkx_series_data;
            }
            {
                madkx_series.series_pen = this.list_series[1].series_pen;
                madkx_series.series_data = madkx_series_data;
            }
        }

        public override void move_to_first_point(bool is_first)
        {
            move_to_first_point(is_first, dkx_series);
        }

        /// <summary>
        /// Writes DKX and MADKX at select_time to the title bar, each marked Up, Down or Neutral
        /// against select_before_date. Nothing is written unless both times are cached. NaN prints
        /// as 0.00 with a Neutral mark.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (this.kdj_dic.Any())
            {
                DateTime cur_date = select_time;
                boll_item_data cur_item = null;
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
                    if (list_series[0].is_show)
                    {
                        list.Add(new summary_value("DKX:" + (Double.IsNaN(cur_k_val) ? "0.00" : cur_k_val.ToString("F2")),
                                           "Brush.TextHighlight", series_mark1, dkx_series.series_pen.Brush.ToString(), "", false));
                    }

                    if (list_series[1].is_show)
                    {
                        list.Add(new summary_value("MADKX:" + (Double.IsNaN(cur_d_val) ? "0.00" : cur_d_val.ToString("F2")),
                                            "kdj.k", series_mark2, madkx_series.series_pen.Brush.ToString(), "", false));
                    }

                    this.parent_chart_Widget.FillTitleBarContent(list, this.GetType());
                }
            }
        }

        /// <summary>
        /// Returns the same values and marks as label and value pairs for a given position, or an
        /// empty list when either time is not cached.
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

                if (this.list_series[0].is_show)
                {
                    list.Add(new KeyValuePair<string, summary_value>("DKX:",
                        new summary_value(Double.IsNaN(kdj_dic[date_time].k_value) ? "0.00" : kdj_dic[date_time].k_value.ToString("F2"),
                                           "Brush.TextHighlight", series_mark1, dkx_series.series_pen.Brush.ToString(), "", true)));
                }

                if (this.list_series[1].is_show)
                {
                    list.Add(new KeyValuePair<string, summary_value>("MADKX:",
                        new summary_value(Double.IsNaN(kdj_dic[date_time].d_value) ? "0.00" : kdj_dic[date_time].d_value.ToString("F2"),
                                            "kdj.k", series_mark2, madkx_series.series_pen.Brush.ToString(), "", true)));
                }

                return list;
            }
            return new List<KeyValuePair<string, summary_value>>();
        }

        /// <summary>
        /// A default MADKX period of 10, inside the 2..120 range.
        /// </summary>
        public override List<int> get_default_param()
        {
            return new List<int> { 10 };
        }

        public override List<int> get_default_show()
        {
            return new List<int> { 1, 1 };
        }

        public override List<string> get_default_color()
        {
            return new List<string> { "15", "7" };
        }

        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        public override List<string> get_left_param_name()
        {
            return new List<string> { "计算周期" };
        }

        /// <summary>
        /// Accepts a single parameter within 2..120. {10} passes, while {1} and {10, 5} fail.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count == 1)
            {
                if (load_list_param[0] >= list_min_max[0].Key && load_list_param[0] <= list_min_max[0].Value)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Cache entry per bar time: k_value holds DKX and d_value holds MADKX.
        /// </summary>
        public class boll_item_data
        {
            public double k_value;  //统一用K值来标记用于绘画的值，不管kdj，plug，还是自己写的指标
            public double d_value;
            public double j_value;
            public candle_point point;
        }

    }
}
