/*
 * Draws a five-line channel on a sub-chart. It fits a least-squares straight line to daily closing
 * prices by bar index, then adds four parallel lines set ±1 and ±1.96 residual standard deviations
 * away. ReCalculateDicData computes the values and stores them by date in kdj_dic. GetSeriesData
 * turns the visible window of dates into point buffers. plot_series_data attaches those buffers
 * and pens to the five series. The title and summary methods read kdj_dic for a selected date.
 * Calculation runs only for the day period; on other periods the title shows a day-only notice
 * instead. The remaining overrides supply defaults and range checks for the parameter panel.
 */
using System.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI;
using System.Windows;

namespace Weldalio.Widgets
{

    public class CandleWuXianPuPack : CandleBasePack
    {

        /// <summary>
        /// Names the five series and adds them to list_series in y1..y5 order. plot_series_data and
        /// the title methods look these series up by index (0 to 4), so they depend on this order.
        /// main_chart_group_manager is kept as m_group_manager_id, which GetSeriesData uses to
        /// fetch the candle layout this indicator shares.
        /// </summary>
        public CandleWuXianPuPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int main_chart_group_manager = (-1)) : base(chart_navi,0)
        {
            this.parent_chart_navi = chart_navi;
            y1.name = "价值线";
            y2.name = "乐观点";
            y3.name = "相对乐观点";
            y4.name = "相对悲观点";
            y5.name = "悲观点";
            list_series.Add(y1);
            list_series.Add(y2);
            list_series.Add(y3);
            list_series.Add(y4);
            list_series.Add(y5);

            // The axis, the grid and all five lines are marked SubChart so the indicator draws in
            // its own sub-chart area.
            this.parent_canvas.axis_x.family = chart_family.SubChart;
            this.parent_canvas.grid_lines.family = chart_family.SubChart;
            y1.family = chart_family.SubChart;
            y2.family = chart_family.SubChart;
            y3.family = chart_family.SubChart;
            y4.family = chart_family.SubChart;
            y5.family = chart_family.SubChart;

            this.m_group_manager_id = main_chart_group_manager;
            this._is_main_serise_in_group = is_main_series_in_group;

            list_check = new List<int>() { 1, 1, 1, 0, 0 };
        }

        /// <summary>
        /// Close is the only field requested, and it is the only field ReCalculateDicData reads
        /// from the quote dictionary.
        /// </summary>
        public override List<QuoteField> get_need_request_data_ids()
        {
            return request_fields;
        }


        public override string pack_name { get { return "神奇五线谱"; } set { } }
        public override string display_name { get { return "神奇五线谱"; } set { } }


        readonly List<QuoteField> request_fields = new List<QuoteField>()
        {
            QuoteFields.close,

        };

        /// <summary>
        /// Holds the computed values for each date. Only ReCalculateDicData fills it; it is emptied
        /// there and in ClearDataCache. Being a SortedDictionary, its keys enumerate in ascending
        /// time order.
        /// </summary>
        SortedDictionary<DateTime, wuxianpu_item_data> kdj_dic = new SortedDictionary<DateTime, wuxianpu_item_data>();

        ploy_wuxianpu_line_series y1 = new ploy_wuxianpu_line_series() { is_wuxianpu = true };
        ploy_wuxianpu_line_series y2 = new ploy_wuxianpu_line_series() { is_wuxianpu = true };
        ploy_wuxianpu_line_series y3 = new ploy_wuxianpu_line_series() { is_wuxianpu = true };
        ploy_wuxianpu_line_series y4 = new ploy_wuxianpu_line_series() { is_wuxianpu = true };
        ploy_wuxianpu_line_series y5 = new ploy_wuxianpu_line_series() { is_wuxianpu = true };

        /// <summary>
        /// These point buffers are reused across redraws. GetSeriesData clears and refills them,
        /// and plot_series_data hands the same objects to the series.
        /// </summary>
        polyline_series_data y1_line_data = new polyline_series_data();
        polyline_series_data y2_line_data = new polyline_series_data();
        polyline_series_data y3_line_data = new polyline_series_data();
        polyline_series_data y4_line_data = new polyline_series_data();
        polyline_series_data y5_line_data = new polyline_series_data();

        //参数类型不同使用不同list范围设置，影响到点击弹窗验证
        List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>() { new KeyValuePair<int, int>(2, 120), new KeyValuePair<int, int>(1, 100), new KeyValuePair<int, int>(1, 999), new KeyValuePair<int, int>(1, 999) };
        /// <summary>
        /// Holds one date's five values: the fitted line, the +1.96σ line, the +1σ line, the −1σ
        /// line and the −1.96σ line, as produced in ReCalculateDicData.
        /// </summary>
        public class wuxianpu_item_data
        {
            public double y1_value;
            public double y2_value;
            public double y3_value;
            public double y4_value;
            public double y5_value;
        }

        /// <summary>
        /// Returns the computed dates in ascending order, as SortedDictionary keys.
        /// </summary>
        public override List<DateTime> GetListDateTime()
        {
            return kdj_dic.Keys.ToList();
        }

        public override void ClearReDraw()
        {
            // Detaches the point buffers before the base redraw; plot_series_data attaches them
            // again on the next plot.
            y1.series_data = y2.series_data = y3.series_data = y4.series_data = y5.series_data = null;

            base.ClearReDraw();
        }

        public override void ClearDataCache()
        {
            kdj_dic.Clear();
        }


        //计算线性回归
        public class LinearRegression
        {

            /// <summary>
            /// Ordinary least-squares fit of the closes against their position, with x = 0, 1, 2, …
            /// rather than calendar dates. The result is returned as (slope, intercept).
            /// </summary>
            public Tuple<double, double> calSlopeAndIntercept(List<double> close_list, List<DateTime> date_list)
            {
                Double sumx = 0.0;
                Double sumy = 0.0;
                Double sumxy = 0.0;
                Double sumxx = 0.0;
                var time_list = Enumerable.Range(0, close_list.Count).ToArray();


                for (var i = 0; i < time_list.Length; i++)
                {
                    sumx = sumx + time_list[i];
                    sumy = sumy + close_list[i];
                    sumxy += time_list[i] * close_list[i];
                    sumxx += time_list[i] * time_list[i];
                }

                // This equals (nΣxy − ΣxΣy) / (nΣxx − (Σx)²). Example: closes [1, 3, 5] give Σx=3,
                // Σy=9, Σxy=13, Σxx=5, so slope = (9−13)/(3−5) = 2 and intercept = (9−2·3)/3 = 1.
                // With fewer than two closes, both parts of the fraction are zero and the slope is
                // NaN.
                Double slope = (sumx * sumy / time_list.Length - sumxy) / (sumx * sumx / time_list.Length - sumxx);
                Double intercept = (sumy - slope * sumx) / time_list.Length;

                return Tuple.Create(slope, intercept);

            }

            public double[] calDiff(List<double> close_list, double k, double b)
            {

                var line_data = new double[close_list.Count];
                var diff_data = new double[close_list.Count];

                for (var i = 0; i < close_list.Count; i++)
                {
                    // The residual is the close minus the fitted value at the same index. With k=2
                    // and b=1, closes [1, 3, 5] give residuals [0, 0, 0].
                    line_data[i] = k * i + b;
                    diff_data[i] = close_list[i] - line_data[i];
                }

                return diff_data;
            }

            public double calStd(double[] diff)
            {
                var diff_mean = diff.Sum() / diff.Length;
                Double sumx = 0.0;
                for (var i = 0; i < diff.Length; i++)
                {
                    sumx += (diff[i] - diff_mean) * (diff[i] - diff_mean);
                }
                // This is the sample standard deviation, dividing by n−1. A single residual gives
                // 0/0, so the result is NaN.
                return Math.Sqrt(sumx / (diff.Length - 1.0));

            }

            public List<double> calLineData(int length, double k, double b, double index, double std)
            {
                var result = new List<double>();
                var x_list = Enumerable.Range(0, length).ToArray();
                foreach (var x in x_list)
                {

                    // Each point is the fitted line shifted by index·std. Example: k=2, b=1,
                    // std=0.5, index=1.96 at x=3 gives 7 + 0.98 = 7.98.
                    result.Add(k * x + b + index * std);

                }
                return result;
            }

        }
       

        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            // On any period other than day, the method returns without touching kdj_dic.
            if (candle_period != Periods.day) { return; }
            // Only the most recent 853 dates are used for the fit and the output.
            if (sorted_time.Count > 853)
            {
                sorted_time = sorted_time.GetRange(sorted_time.Count - 853, 853);
            }

            List<double> close_list = new List<double>();
            kdj_dic.Clear();



            // The loop stops one date short, so the last date's close is left out of the fit. With
            // 853 dates, 852 closes are fitted on x = 0..851.
            for (int i = 0; i < sorted_time.Count - 1; i++)
            {
                DateTime d = sorted_time[i];
                double close = dic[d][QuoteFields.close].ValueAsDouble();

                close_list.Add(close);
            }


            // Every band uses the same slope, intercept and std; only the multiplier differs (0,
            // ±1, ±1.96). Each band is generated with close_list.Count + 1 points so that it has
            // one entry per date in sorted_time.
            LinearRegression linearRegression = new LinearRegression();

            //求一次函数斜率和截距
            Tuple<double, double> tupleResult = linearRegression.calSlopeAndIntercept(close_list, sorted_time);
            //求差分
            double[] diff_data = linearRegression.calDiff(close_list, tupleResult.Item1, tupleResult.Item2);
            //计算标准差
            double std = linearRegression.calStd(diff_data);

            //计算y1数据     价值线
            var y1_data = linearRegression.calLineData(close_list.Count + 1, tupleResult.Item1, tupleResult.Item2, 0.0, std);
            //y2数据          乐观点线  1.96std
            var y2_data = linearRegression.calLineData(close_list.Count + 1, tupleResult.Item1, tupleResult.Item2, 1.96, std);
            //y3数据          相对乐观点线   1std  
            var y3_data = linearRegression.calLineData(close_list.Count + 1, tupleResult.Item1, tupleResult.Item2, 1.0, std);
            //y4数据          相对悲观点   -1std
            var y4_data = linearRegression.calLineData(close_list.Count + 1, tupleResult.Item1, tupleResult.Item2, -1.0, std);
            //y5数据          悲观点线  -1.96std
            var y5_data = linearRegression.calLineData(close_list.Count + 1, tupleResult.Item1, tupleResult.Item2, -1.96, std);
            //创建字典返回数据
            for (int i = 0; i < sorted_time.Count; i++)
            {

                // Index i runs to sorted_time.Count − 1, which is exactly close_list.Count, so it
                // stays within each band's length. The last date therefore gets the line extended
                // one step past the fitted data (x = 852 in the 853-date case).
                DateTime d = sorted_time[i];

                wuxianpu_item_data one = new wuxianpu_item_data();

                one.y1_value = y1_data[i];
                one.y2_value = y2_data[i];
                one.y3_value = y3_data[i];
                one.y4_value = y4_data[i];
                one.y5_value = y5_data[i];

                // Assigning by key overwrites any entry already stored for that date.
                kdj_dic[d] = one;
            }


        }


        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            y1_line_data.points.Clear();
            y2_line_data.points.Clear();
            y3_line_data.points.Clear();
            y4_line_data.points.Clear();
            y5_line_data.points.Clear();
            // The candle info for this group supplies the first plotted index and the bar widths,
            // so the lines line up with the candles in the same group.
            candle_info candle_inf_instance = candle_instance.get_instance().get_candle_info(m_group_manager_id);

            y1_line_data.stick_interval = y2_line_data.stick_interval = y3_line_data.stick_interval = y4_line_data.stick_interval = y5_line_data.stick_interval = candle_inf_instance.interval_width;
            y1_line_data.stick_width = y2_line_data.stick_width = y3_line_data.stick_width = y4_line_data.stick_width = y5_line_data.stick_width = candle_inf_instance.point_width;

            DateTime start_time = new DateTime(1, 1, 1);
            {
                int total_count = visible_count(true);
                // Walks the visible window, starting at the shared plot start index and covering
                // visible_count(true) bars.
                for (int i = candle_inf_instance.m_plot_start_index; i < candle_inf_instance.m_plot_start_index + total_count; ++i)
                {
                    // The window can extend past the last date, where the loop stops, or start
                    // before the first date, where negative indices are skipped.
                    if (i > sorted_time.Count - 1) { break; }

                    if (i >= 0)
                    {
                        DateTime t = sorted_time[i];

                        // A date with no computed value still gets a NaN point in every buffer.
                        // This keeps one point per visible bar, so the lines break there instead
                        // of joining across the gap.
                        if (!kdj_dic.ContainsKey(t))
                        {
                            y2_line_data.points.Add(new polyline_point(double.NaN, t));
                            y3_line_data.points.Add(new polyline_point(double.NaN, t));
                            y1_line_data.points.Add(new polyline_point(double.NaN, t));
                            y4_line_data.points.Add(new polyline_point(double.NaN, t));
                            y5_line_data.points.Add(new polyline_point(double.NaN, t));

                        }
                        else
                        {
                            // start_time is overwritten on every date that has data, so it ends up
                            // as the last such date in the window. If no date matched, it keeps
                            // the default value of 1/1/0001.
                            start_time = t;
                            // last_time_before becomes the bar just before this one, or the first
                            // date when the window starts at index 0.
                            last_time_before = (i - 1) >= 0 ? sorted_time[i - 1] : sorted_time[0];

                            wuxianpu_item_data item_data = kdj_dic[t];

                            y2_line_data.points.Add(new polyline_point(item_data.y2_value, t));
                            y3_line_data.points.Add(new polyline_point(item_data.y3_value, t));
                            y1_line_data.points.Add(new polyline_point(item_data.y1_value, t));
                            y4_line_data.points.Add(new polyline_point(item_data.y4_value, t));
                            y5_line_data.points.Add(new polyline_point(item_data.y5_value, t));
                        }

                    }
                }

            }
            return start_time;
        }


        public override void plot_series_data(Security CurPacksSecurity)
        {

            // Each line's pen is taken from list_series by index, which relies on the
            // constructor's y1..y5 order.
            y1.series_pen = list_series[0].series_pen;
            y1.series_data = y1_line_data;

            y2.series_pen = list_series[1].series_pen;
            y2.series_data = y2_line_data;

            y3.series_pen = list_series[2].series_pen;
            y3.series_data = y3_line_data;

            y4.series_pen = list_series[3].series_pen;
            y4.series_data = y4_line_data;

            y5.series_pen = list_series[4].series_pen;
            y5.series_data = y5_line_data;
        }

        public override void move_to_first_point(bool is_first)
        {
           
        }


        /// <summary>
        /// 更新主窗口标题数据
        /// </summary>
        /// <param name="select_before_date"></param>
        /// <param name="select_time"></param>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {

            // With data present, the title is filled only when both the selected date and the date
            // before it are in kdj_dic. The values come from select_time alone. A previous date
            // that falls outside the 853-date window therefore leaves the title unchanged.
            if (kdj_dic.Any())
            {
                DateTime date_time = select_time;
                wuxianpu_item_data one;
                double value1 = 0 ;
                double value2 = 0 ;
                double value3 = 0 ;
                double value4 = 0 ;
                double value5 = 0 ;

                if (kdj_dic.TryGetValue(date_time, out one) && kdj_dic.TryGetValue(select_before_date, out one))
                {
                    value1 = kdj_dic[date_time].y1_value;
                    value2 = kdj_dic[date_time].y2_value;
                    value3 = kdj_dic[date_time].y3_value;
                    value4 = kdj_dic[date_time].y4_value;
                    value5 = kdj_dic[date_time].y5_value;

                    List<summary_value> list = new List<summary_value>();
                    // A header entry always comes first, ahead of the line values.
                    list.Add(new summary_value("神奇五线谱", BrushKeys.Gray8, 0, "", "", true));
                    

                    // Entries run from the top line down: +1.96σ, +1σ, fitted, −1σ, −1.96σ. Each
                    // is included only if its series is shown. NaN values display as "0.00" and
                    // other values use two decimals.
                    if (list_series[1].is_show)
                    {
                        list.Add(new summary_value("乐观点:" + (double.IsNaN(value2) ? "0.00" : value2.ToString("F2")), "wuxianpu.y2line", 0, y2.series_pen.Brush.ToString(), "", false));
                    }
                    if (list_series[2].is_show)
                    {
                        list.Add(new summary_value("相对乐观点:" + (double.IsNaN(value3) ? "0.00" : value3.ToString("F2")), "wuxianpu.y3line", 0, y3.series_pen.Brush.ToString(), "", false));
                    }
                    if (list_series[0].is_show)
                    {
                        list.Add(new summary_value("价值线:" + (double.IsNaN(value1) ? "0.00" : value1.ToString("F2")), "wuxianpu.y1line", 0, y1.series_pen.Brush.ToString(), "", false));
                    }

                    if (list_series[3].is_show)
                    {
                        list.Add(new summary_value("相对悲观点:" + (double.IsNaN(value4) ? "0.00" : value4.ToString("F2")), "wuxianpu.y4line", 0, y4.series_pen.Brush.ToString(), "", false));
                    }
                    if (list_series[4].is_show)
                    {
                        list.Add(new summary_value("悲观点:" + (double.IsNaN(value5) ? "0.00" : value5.ToString("F2")), "wuxianpu.y5line", 0, y5.series_pen.Brush.ToString(), "", false));
                    }


                    parent_chart_Widget.FillTitleBarContent(list, this.GetType());

                }
            }
            else
            {

                List<summary_value> list = new List<summary_value>();
                // The day-only notice appears only when kdj_dic is empty and the period is not
                // day. An empty kdj_dic on the day period leaves the title as it was.
                if (candle_period != Periods.day)
                {
                    list.Add(new summary_value("神奇五线谱指标：", "wuxianpu.y2line", 0, y2.series_pen.Brush.ToString(), "", false));
                    list.Add(new summary_value(" 该指标只在日线周期下有效。", "wuxianpu.y4line", 0, y4.series_pen.Brush.ToString(), "", false));




                    parent_chart_Widget.FillTitleBarContent(list, this.GetType());


                }
            }
        }

        /// <summary>
        /// 浮动线更新主窗口标题数据 封装方法
        /// </summary>
        /// <param name="date_time"></param>
        /// <param name="before_time"></param>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            // Uses the same rule as UpdateTitleData: both dates must have entries, and the values
            // are read from date_time.
            if (kdj_dic.ContainsKey(date_time) && kdj_dic.ContainsKey(before_time))
            {
                double value1 = kdj_dic[date_time].y1_value;
                double value2 = kdj_dic[date_time].y2_value;
                double value3 = kdj_dic[date_time].y3_value;
                double value4 = kdj_dic[date_time].y4_value;
                double value5 = kdj_dic[date_time].y5_value;


                List<KeyValuePair<string, summary_value>> list = new List<KeyValuePair<string, summary_value>>();
                // In each pair the key carries the label and the summary_value carries the
                // formatted number. The header pair has an empty value.
                list.Add(new KeyValuePair<string, summary_value>("神奇五线谱", new summary_value("", BrushKeys.Gray8, 0, "", "", true)));

                if (list_series[1].is_show)
                {
                    list.Add(new KeyValuePair<string, summary_value>("乐观点:", new summary_value(double.IsNaN(value2) ? "0.00" : value2.ToString("F2"), "wuxianpu.y2line", 0, y2.series_pen.Brush.ToString(), "", true)));
                }
                if (list_series[2].is_show)
                {
                    list.Add(new KeyValuePair<string, summary_value>("相对乐观点:", new summary_value(double.IsNaN(value3) ? "0.00" : value3.ToString("F2"), "wuxianpu.y3line", 0, y3.series_pen.Brush.ToString(), "", true)));
                }
                if (list_series[0].is_show)
                {
                    list.Add(new KeyValuePair<string, summary_value>("价值线:", new summary_value(double.IsNaN(value1) ? "0.00" : value1.ToString("F2"), "wuxianpu.y1line", 0, y1.series_pen.Brush.ToString(), "", true)));
                }

                if (list_series[3].is_show)
                {
                    list.Add(new KeyValuePair<string, summary_value>("相对悲观点:", new summary_value(double.IsNaN(value4) ? "0.00" : value4.ToString("F2"), "wuxianpu.y4line", 0, y4.series_pen.Brush.ToString(), "", true)));
                }
                if (list_series[4].is_show)
                {
                    list.Add(new KeyValuePair<string, summary_value>("悲观点:", new summary_value(double.IsNaN(value5) ? "0.00" : value5.ToString("F2"), "wuxianpu.y5line", 0, y5.series_pen.Brush.ToString(), "", true)));
                }


                return list;
            }
            else
            {
                if (candle_period != Periods.day)
                {
                    return new List<KeyValuePair<string, summary_value>>()
                        {
                            new KeyValuePair<string, summary_value>("神奇五线谱指标：", new summary_value("", "wuxianpu.y2line", 0, y2.series_pen.Brush.ToString(), "", true)),
                            new KeyValuePair<string, summary_value>(" 该指标只在日线周期下有效。", new summary_value(" ", "wuxianpu.y4line", 0, y4.series_pen.Brush.ToString(), "", true)),
                        };


                }
                // On the day period, a missing date yields an empty list.
                return new List<KeyValuePair<string, summary_value>>();
            }
        }

        /// <summary>
        /// 参数设置面板右侧参数取默认值
        /// </summary>
        /// <returns></returns>
        public override List<int> get_default_param()
        {

            // Four defaults, one per parameter name, and each lies inside its range in
            // list_min_max: 5 in [2, 120], 10 in [1, 100], 20 and 30 in [1, 999].
            return new List<int> { 5, 10, 20, 30 };
        }

        /// <summary>
        /// 参数设置面板右侧颜色块显示默认值
        /// </summary>
        /// <returns></returns>
        public override List<int> get_default_show()
        {
            // Five entries, one for each of the five lines.
            return new List<int> { 1, 1, 1, 1, 1 };
        }

        /// <summary>
        /// 参数设置面板右侧颜色块取默认值
        /// </summary>
        /// <returns></returns>
        public override List<string> get_default_color()
        {

            return new List<string> { "10", "0", "18", "4", "6" };
        }

        //参数上下限
        /// <summary>
        /// 参数设置面板列表范围
        /// </summary>
        /// <returns></returns>
        public override List<KeyValuePair<int, int>> get_list_min_max()
        {

            // Each pair gives the inclusive (min, max) for the parameter at the same position.
            // is_param_correct checks against these ranges.
            return list_min_max;
        }

        /// <summary>
        /// 参数设置面板左侧参数描述
        /// </summary>
        /// <returns></returns>
        public override List<string> get_left_param_name()
        {
            // The four names line up with the four positions in get_default_param and
            // list_min_max.
            List<string> param_name = new List<string>() { "计算周期", "股票参数特性", "移动平均周期", "移动平均周期" };

            return param_name;
        }

        public override bool is_param_correct(List<int> load_list_param)
        {
            // Requires exactly four values, each within its inclusive range. Example: {2, 100,
            // 999, 1} passes, while {1, 10, 20, 30} fails because 1 is below the minimum of 2.
            if (load_list_param.Count == 4)
            {
                if (load_list_param[0] >= list_min_max[0].Key && load_list_param[0] <= list_min_max[0].Value)
                {
                    if (load_list_param[1] >= list_min_max[1].Key && load_list_param[1] <= list_min_max[1].Value)
                    {
                        if (load_list_param[2] >= list_min_max[2].Key && load_list_param[2] <= list_min_max[2].Value)
                        {
                            if (load_list_param[3] >= list_min_max[3].Key && load_list_param[3] <= list_min_max[3].Value)
                            {
                                return true;
                            }
                        }
                    }

                }
            }
            return false;
        }

    }
}
