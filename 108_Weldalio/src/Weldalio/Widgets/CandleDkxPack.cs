/*
 * Computes and draws a two-line indicator over candle bars. ReCalculateDicData first reduces each
 * bar to a weighted price: three parts close plus open, high and low, over six. get_dkx_data turns
 * those prices into a weighted sum reaching back twenty bars, plus a moving average of that sum,
 * and the pair is cached per bar time in kdj_dic. GetSeriesData copies the cached values for the
 * visible window into fresh series data and finds their range, and plot_series_data hands that
 * data to the two polyline series. The title bar and hover summaries read the same cache, so
 * ReCalculateDicData must run before any of them can show values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Indicator pack with one parameter, the moving-average period, and two series: DKX at
    /// list_series index 0 and MADKX at index 1.
    /// </summary>
    public class CandleDkxPack : CandleBasePack
    {
        /// <summary>
        /// Returns the shared request_fields list itself, so a caller that changes it changes what
        /// later calls return.
        /// </summary>
        public override List<QuoteField> get_need_request_data_ids()
        {
            return request_fields;
        }

        private readonly List<QuoteField> request_fields = new List<QuoteField>() { QuoteFields.close };

        /// <summary>
        /// Both names are fixed; the setters discard any assigned value.
        /// </summary>
        public override string pack_name { get { return "多空线"; } set { } }
        public override string display_name { get { return "多空线"; } set { } }

        private polyline_series dkx_series = new polyline_series();
        private polyline_series madkx_series = new polyline_series();
        /// <summary>
        /// Per-bar cache filled by ReCalculateDicData, where k_value is DKX and d_value is MADKX.
        /// Because it is a SortedDictionary, its keys come back in ascending time order.
        /// </summary>
        private SortedDictionary<DateTime, boll_item_data> kdj_dic = new SortedDictionary<DateTime, boll_item_data>();
        /// <summary>
        /// Rebuilt on every GetSeriesData call and assigned to the series in plot_series_data.
        /// </summary>
        private polyline_series_data dkx_series_data = new polyline_series_data();
        private polyline_series_data madkx_series_data = new polyline_series_data();

        /// <summary>
        /// One inclusive range per parameter: the moving-average period must be between 2 and 120.
        /// </summary>
        private List<KeyValuePair<int, int>> list_min_max =
    new List<KeyValuePair<int, int>>() { new KeyValuePair<int, int>(2, 120) };


        public CandleDkxPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int main_chart_group_manager = -1)
            : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            dkx_series.name = "DKX";
            madkx_series.name = "MADKX";
            // The order of these two Add calls fixes the indexes that plot_series_data,
            // UpdateTitleData and summary_from_position use: 0 for DKX, 1 for MADKX.
            list_series.Add(dkx_series);
            list_series.Add(madkx_series);
            parent_canvas.grid_lines.family = chart_family.kline;
            parent_canvas.axis_x.family = chart_family.kline;
            dkx_series.family = chart_family.kline;
            madkx_series.family = chart_family.kline;
            m_group_manager_id = main_chart_group_manager;
            _is_main_serise_in_group = is_main_series_in_group;
            // One show flag per series, both on.
            list_check = new List<int>() { 1, 1 };
        }

        public override void ClearReDraw()
        {
            // Drops the series data ahead of the base redraw, so the series hold nothing until
            // plot_series_data assigns new data.
            dkx_series.series_data = madkx_series.series_data = null;
            base.ClearReDraw();
        }

        public override void ClearDataCache()
        {
            // Only the computed cache is cleared; the series data built by GetSeriesData stays
            // until ClearReDraw or the next GetSeriesData call.
            kdj_dic.Clear();
        }

        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            // Despite its name, this list collects the weighted price of each bar, not its close.
            List<double> list_close = new List<double>();
            for (int i = 0; i < sorted_time.Count; i++)
            {
                DateTime item = sorted_time[i];
                // Times missing from dic are skipped, so list_close can be shorter than
                // sorted_time.
                if (dic.ContainsKey(item))
                {
                    double curr_data = dic[item][QuoteFields.close].ValueAsDouble();

                    double low = dic[item][QuoteFields.low].ValueAsDouble();
                    double open = dic[item][QuoteFields.open].ValueAsDouble();
                    double high = dic[item][QuoteFields.high].ValueAsDouble();
                    // A NaN high, low or open falls back to the close, so a bar that has only a
                    // close yields a weighted price equal to that close.
                    high = double.IsNaN(high) ? curr_data : high;
                    low = double.IsNaN(low) ? curr_data : low;
                    open = double.IsNaN(open) ? curr_data : open;
                    // Example: close 10, low 9, open 9.5 and high 11.5 give (30 + 9 + 9.5 + 11.5)
                    // / 6 = 10.
                    double center = (3 * curr_data + low + open + high) / 6;
                    list_close.Add(center);
                }
            }

            double[] list_data = list_close.ToArray();

            double[] result_dkx = new double[list_data.Length];
            double[] result_madkx = new double[list_data.Length];

            // list_param[0] is the moving-average period that is_param_correct checks.
            get_dkx_data(list_close, result_dkx, result_madkx, list_param[0]);

            // Rebuilt from scratch so that times no longer in sorted_time do not linger.
            kdj_dic.Clear();
            for (int i = 0; i < list_close.Count; i++)
            {
                // Result i is stored under sorted_time[i], which matches bar i of list_close only
                // when no earlier time in sorted_time was skipped above.
                DateTime dateTime = sorted_time[i];
                boll_item_data item_data = new boll_item_data()
                {
                    k_value = result_dkx[i],
                    d_value = result_madkx[i]
                };
                kdj_dic[dateTime] = item_data;
            }
        }


        /// <summary>
        /// Fills result_kdx with the weighted DKX for each bar and result_makdx with its
        /// long_N-period moving average from formulas.moving_average; both arrays must be at least
        /// as long as vect_close_price.
        /// </summary>
        public void get_dkx_data(List<double> vect_close_price, double[] result_kdx, double[] result_makdx, int long_N)
        {
            //计算DKX=(20*C+19*C1+18*C2+...+3*C17+2*C18+C20)/210。
            //计算MADKX=MA(DKX，M)。
            //获取数据长度
            int len = vect_close_price.Count;

            for (int i = 0; i < len; i++)
            {
                bool is_exist_data = true;
                // The formula reaches twenty bars back, so the results at indexes 0 to 19 are NaN;
                // the sum below is still computed for them, with indexes clamped at 0.
                if (i - 20 < 0)
                {
                    is_exist_data = false;
                }

                //pdkx  DKX公式里的value和
                double pdkx = 0;
                pdkx += (20 * vect_close_price[i]);
                // Weights 19 down to 2 go to the bars 1 to 18 back (j = 19 reads i - 1, j = 2
                // reads i - 18); any index below 0 is clamped to 0.
                for (int j = 19; j > 1; j--)
                {
                    pdkx += (j * vect_close_price[i - (20 - j) < 0 ? 0 : i - (20 - j)]);
                }

                // Weight 1 goes to the bar twenty back. The weights add up to 20 + (19 + ... + 2)
                // + 1 = 210, hence the divisor; with every input equal to 10, the result is 2100 /
                // 210 = 10.
                pdkx += vect_close_price[i - 20 < 0 ? 0 : i - 20];
                pdkx = pdkx / 210;
                result_kdx[i] = is_exist_data ? pdkx : double.NaN;
            }

            // The average runs over the NaN-padded DKX values, so how formulas.moving_average
            // treats those NaNs decides where MADKX starts.
            List<double> list_ret_kdx = formulas.moving_average(result_kdx.ToList(), long_N);
            for (int j = 0; j < list_ret_kdx.Count; j++)
            {
                result_makdx[j] = list_ret_kdx[j];
            }

            for (int i = 0; i < result_makdx.Length; i++)
            {
                // Any MADKX that is exactly 0 is treated as missing and becomes NaN. GetSeriesData
                // then leaves it out of the range, and the title shows 0.00 for it.
                if (result_makdx[i] == 0)
                {
                    result_makdx[i] = double.NaN;
                }
            }
        }

        /// <summary>
        /// Returns the cache keys in ascending time order, as a new list on each call.
        /// </summary>
        public override List<DateTime> GetListDateTime()
        {
            return kdj_dic.Keys.ToList();
        }

        /// <summary>
        /// Builds the point lists for the visible window, which starts at the group's
        /// m_plot_start_index and spans visible_count(true) bars. It sets max and min from the DKX
        /// and MADKX values in that window and returns the time of the last bar drawn, or
        /// DateTime(1, 1, 1) when no bar was drawn.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            // Starting at the opposite extremes lets the first non-NaN value set both bounds.
            max = double.MinValue;
            min = double.MaxValue;

            bool is_data_exist_in_main = false;

            // The candle info for this pack's group supplies the bar spacing, the bar width and
            // the first visible index, which keeps these lines aligned with the candles.
            candle_info candle = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            dkx_series_data = new polyline_series_data();
            madkx_series_data = new polyline_series_data();
            candle_series_data cs_data = new candle_series_data();

            dkx_series_data.stick_interval = madkx_series_data.stick_interval = cs_data.stick_interval = candle.interval_width;
            dkx_series_data.stick_width = madkx_series_data.stick_width = cs_data.stick_width = candle.point_width;


            DateTime result = new DateTime(1, 1, 1);

            int data_show_count = visible_count(true);
            // Indexes below 0 are skipped and the loop stops at the end of sorted_time, so a
            // window hanging off either end draws only the bars that exist.
            for (int i = candle.m_plot_start_index; i < candle.m_plot_start_index + data_show_count; i++)
            {
                if (i > sorted_time.Count - 1)
                {
                    break;
                }

                if (i >= 0)
                {
                    DateTime time = sorted_time[i];
                    if (kdj_dic.ContainsKey(time))
                    {
                        result = time;
                        // Holds the previous bar's time, or the first bar's own time when i is 0.
                        // After the loop it refers to the bar before the last one drawn.
                        last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];

                        boll_item_data df = kdj_dic[time];

                        dkx_series_data.points.Add(new polyline_point(df.k_value, time));
                        madkx_series_data.points.Add(new polyline_point(df.d_value, time));

                        cs_data.points.Add(df.point);

                        // A NaN value still gets a point but is left out of max and min.
                        if (!double.IsNaN(df.k_value))
                        {
                            max = Math.Max(max, df.k_value);
                            min = Math.Min(min, df.k_value);
                            is_data_exist_in_main = true;
                        }

                        if (!double.IsNaN(df.d_value))
                        {
                            max = Math.Max(max, df.d_value);
                            min = Math.Min(min, df.d_value);
                            is_data_exist_in_main = true;
                        }
                    }
                }
            }

            // If no visible bar has a value, max and min are pinned to -1.
            if (!is_data_exist_in_main)
            {
                max = -1;
                min = -1;
            }

            return result;
        }

        public override void plot_series_data(Security CurPacksSecurity)
        {
            // Pens are read from list_series by index, matching the order set in the constructor.
            dkx_series.series_pen = list_series[0].series_pen;
            dkx_series.series_data = dkx_series_data;

            madkx_series.series_pen = list_series[1].series_pen;
            madkx_series.series_data = madkx_series_data;
        }

        public override void move_to_first_point(bool is_first)
        {
            // DKX is the series used as the positioning reference.
            move_to_first_point(is_first, dkx_series);
        }

        /// <summary>
        /// Fills the title bar with the values at select_time, each marked Up, Down or None against
        /// select_before_date; nothing happens when either time is missing from the cache.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            DateTime kss_time = select_time;
            if (kdj_dic.Any())
            {
                boll_item_data kss_data = null;
                double kss_k = 0;
                double kss_d = 0;
                // Both lookups must succeed. kss_data ends up holding the earlier bar and is not
                // read; the values are read again by key below.
                if (kdj_dic.TryGetValue(kss_time, out kss_data) && kdj_dic.TryGetValue(select_before_date, out kss_data))
                {
                    kss_k = kdj_dic[kss_time].k_value;
                    kss_d = kdj_dic[kss_time].d_value;
                    //计算相对值
                    double kss_before_k = kdj_dic[select_before_date].k_value;
                    double kss_before_d = kdj_dic[select_before_date].d_value;
                    SeriesMark mark = SeriesMark.None;

                    // A NaN on either side makes both comparisons false, so the mark stays None.
                    if (kss_k > kss_before_k)
                    {
                        mark = SeriesMark.Up;
                    }
                    else if (kss_k < kss_before_k)
                    {
                        mark = SeriesMark.Down;
                    }

                    SeriesMark mark_kss_d = SeriesMark.None;

                    if (kss_d > kss_before_d)
                    {
                        mark_kss_d = SeriesMark.Up;
                    }
                    else if (kss_d < kss_before_d)
                    {
                        mark_kss_d = SeriesMark.Down;
                    }

                    List<summary_value> list_summary = new List<summary_value>();
                    list_summary.Add(new summary_value("多空线", BrushKeys.Gray8, SeriesMark.None, "", "", true));
                    if (list_series[0].is_show)
                    {
                        // NaN is shown as 0.00; any other value gets two decimals, so 3.14159
                        // becomes 3.14.
                        list_summary.Add(new summary_value("DKX:" + (double.IsNaN(kss_k) ? "0.00" : kss_k.ToString("F2")), BrushKeys.DataUnchanged, mark, dkx_series.series_pen.Brush.ToString(), ""));
                    }
                    if (list_series[1].is_show)
                    {
                        list_summary.Add(new summary_value("MADKX:" + (double.IsNaN(kss_d) ? "0.00" : kss_d.ToString("F2")), "kdj.k", mark_kss_d, madkx_series.series_pen.Brush.ToString(), ""));
                    }

                    parent_chart_Widget.FillTitleBarContent(list_summary, GetType());
                }
            }
        }

        /// <summary>
        /// Produces the same values and marks as UpdateTitleData, but returns them as label/value
        /// pairs instead of sending them to the title bar; the list is empty when either time is
        /// not cached.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            if (kdj_dic.ContainsKey(date_time) && kdj_dic.ContainsKey(before_time))
            {
                var ret = new List<KeyValuePair<string, summary_value>>();

                //计算相对值
                double kss_k = kdj_dic[date_time].k_value;
                double kss_before_k = kdj_dic[before_time].k_value;
                SeriesMark mark = SeriesMark.None;

                if (kss_k > kss_before_k)
                {
                    mark = SeriesMark.Up;
                }
                else if (kss_k < kss_before_k)
                {
                    mark = SeriesMark.Down;
                }

                double kss_d = kdj_dic[date_time].d_value;
                double kss_before_d = kdj_dic[before_time].d_value;
                SeriesMark mark_kss_d = SeriesMark.None;

                if (kss_d > kss_before_d)
                {
                    mark_kss_d = SeriesMark.Up;
                }
                else if (kss_d < kss_before_d)
                {
                    mark_kss_d = SeriesMark.Down;
                }
                ret.Add(new KeyValuePair<string, summary_value>("多空线", new summary_value("", BrushKeys.Gray8, SeriesMark.None, "", "", true)));
                if (list_series[0].is_show)
                {
                    ret.Add(new KeyValuePair<string, summary_value>("DKX:", new summary_value(double.IsNaN(kdj_dic[date_time].k_value) ? "0.00" : kdj_dic[date_time].k_value.ToString("F2"), BrushKeys.DataUnchanged, mark, dkx_series.series_pen.Brush.ToString(), "", true)));
                }

                if (list_series[1].is_show)
                {
                    ret.Add(new KeyValuePair<string, summary_value>("MADKX:", new summary_value(double.IsNaN(kdj_dic[date_time].d_value) ? "0.00" : kdj_dic[date_time].d_value.ToString("F2"), "kdj.k", mark_kss_d, madkx_series.series_pen.Brush.ToString(), "", true)));
                }

                return ret;
            }

            return new List<KeyValuePair<string, summary_value>>();
        }

        public override List<int> get_default_param()
        {
            // The single default period, 10, lies inside the 2 to 120 range.
            return new List<int>() { 10 };
        }

        public override List<int> get_default_show()
        {
            return new List<int>() { 1, 1 };
        }

        public override List<string> get_default_color()
        {
            // One colour entry per series, in list_series order.
            return new List<string>() { "15", "4" };
        }

        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        public override List<string> get_left_param_name()
        {
            return new List<string>() { "计算周期" };
        }

        /// <summary>
        /// Accepts exactly one parameter within list_min_max[0], bounds inclusive: 2 and 120 pass,
        /// 1 and 121 fail, and so does a list of any other length.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count == 1)
            {
                if (load_list_param[0] >= list_min_max[0].Key)
                {
                    if (load_list_param[0] <= list_min_max[0].Value)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Cached values for one bar, with k_value holding DKX and d_value holding MADKX; j_value
        /// and point are not assigned anywhere in this pack.
        /// </summary>
        public class boll_item_data
        {
            public double k_value;
            public double d_value;
            public double j_value;
            public candle_point point;
        }
    }
}
