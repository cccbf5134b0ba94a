/*
 * Draws a MACD indicator pane for a candle chart. ReCalculateDicData passes the close and open
 * prices to a library formula, which fills DIFF, DEA and MACD arrays and a divergence map. The
 * results are cached per time in kdj_dic. GetSeriesData then turns the visible window of that
 * cache into line, column and divergence series, and fits a y range that is symmetric around zero.
 * UpdateTitleData and summary_from_position read the same cache to build the title bar and
 * cross-hair text, so ReCalculateDicData must run before any of them. Each reader resets
 * price_demical to F5 for foreign markets and F3 otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using System.Windows;
using Weldalio.Core;

namespace Module.Charting
{
    public class CandleMacdPack : CandleBasePack
    {
        public override string pack_name
        {
            get
            {
                return "MACD";
            }
        }

        public override string display_name
        {
            get
            {
                return "MACD";
            }
        }

        /// <summary>
        /// get_need_request_data_ids returns this same list instance to callers, not a copy.
        /// </summary>
        readonly List<Field> request_fields = new List<Field> { Weldalio.Sdk.QuoteField.close };

        // 固定价格小数位数
        public string price_demical = "F3";

        /// <summary>
        /// The constructor passes true when adding this series to the canvas, and
        /// move_to_first_point uses it as the reference series.
        /// </summary>
        polyline_series dea_series = new polyline_series(); // 表示DEA
        polyline_series diff_series = new polyline_series();// 表示DIFF
        column_series macd_series = new column_series();    // 表示MACD
        macd_ding_beili_series macd_dingbeili_series = new macd_ding_beili_series();// 表示顶背离
        /// <summary>
        /// Despite the field names inherited from KDJ, each entry holds DEA in k_value, DIFF in
        /// d_value and MACD in j_value. Because the dictionary is sorted, its keys come back in
        /// ascending time order.
        /// </summary>
        SortedDictionary<DateTime, macd_item_data> kdj_dic = new SortedDictionary<DateTime, macd_item_data>();

        // 每个点的下标 对应 另外一个点的下标  和两个的 macd顶或底
        Dictionary<int, KeyValuePair<int, bool>> dic_di_bl_index_to_a1 = new Dictionary<int, KeyValuePair<int, bool>>();

        public List<KeyValuePair<DateTime, DateTime>> list_di_bl = new List<KeyValuePair<DateTime, DateTime>>();

        /// <summary>
        /// These are inclusive bounds for the three parameters, in order: short period 5–40, long
        /// period 10–200 and signal period 2–40. is_param_correct checks against them, and
        /// get_list_min_max exposes them.
        /// </summary>
        List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(5, 40),
            new KeyValuePair<int, int>(10, 200),new KeyValuePair<int, int>(2, 40) };

        /// <summary>
        /// The series are registered on the shared canvas, and the pen, family and column style of
        /// each is set up front. A SizeChanged handler is also attached, so the visible window is
        /// redrawn whenever the pane is resized.
        /// </summary>
        public CandleMacdPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
            : base(chart_navi)
        {
            parent_chart_navi = chart_navi;

            parent_canvas.add_series(dea_series, true); // 主
            parent_canvas.add_series(diff_series,false);
            parent_canvas.add_series(macd_series, false);
            parent_canvas.add_series(macd_dingbeili_series, false);

            diff_series.name = "DIFF";
            dea_series.name = "DEA";
            macd_dingbeili_series.name = "解读";

            // This order is relied on elsewhere: list_series[0] is DIFF, [1] is DEA and [2] is the
            // divergence series. The MACD columns are not in list_series, so the user cannot hide
            // or recolour them through it.
            list_series.Add(diff_series);
            list_series.Add(dea_series);
            list_series.Add(macd_dingbeili_series);

            dea_series.series_pen = QuickPens.DataAveLine;
            diff_series.series_pen = QuickPens.DataRealLine;
            macd_dingbeili_series.series_pen = QuickPens.DataRise;

            parent_canvas.axis_x.family = Weldalio.Sdk.chart_family.mini;
            parent_canvas.grid_lines.family = Weldalio.Sdk.chart_family.mini;
            dea_series.family = Weldalio.Sdk.chart_family.mini;
            diff_series.family = Weldalio.Sdk.chart_family.mini;
            macd_series.family = Weldalio.Sdk.chart_family.mini;
            macd_dingbeili_series.family = Weldalio.Sdk.chart_family.mini;

            // macd_series 柱状线
            macd_series.is_little_column = true;
            m_group_manager_id = group_manager_id;

            this._is_main_serise_in_group = is_main_series_in_group;

            // The pane is redrawn only while it is visible, so a hidden pane does no work on
            // resize.
            parent_canvas.SizeChanged +=  (sender, e) =>
            {
                if (parent_canvas.IsVisible)
                    UpdateSeriseFromMainSeries(true, false, false);
            };
        }

        public override void ClearDataCache()
        {
            // Only the value cache is emptied here. dic_di_bl_index_to_a1 is cleared at the start
            // of ReCalculateDicData instead.
            kdj_dic.Clear();
        }

        public override List<Field> get_need_request_data_ids()
        {
            return request_fields;
        }

        // 清理并且重绘数据
        public override void ClearReDraw()
        {
            // 清理数据
            diff_series.series_data = dea_series.series_data = macd_series.series_data = macd_dingbeili_series.series_data = null;

            // 计算表格数据
            if (security.market.IsOneOfForeign)
            {
                // Foreign-market values use five decimal places on the axes and in the summaries;
                // all other markets use three.
                price_demical = "F5";
            }
            else
            {
                price_demical = "F3";
            }
            parent_canvas.axis_ya.format_string = price_demical;
            parent_canvas.axis_y.format_string = price_demical;
            // All four series have their data nulled before the base redraw, so nothing stale is
            // drawn until GetSeriesData assigns new data.
            base.ClearReDraw();
        }

        // 计算并缓存所有时间点的macd值
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            // 清理辅助数据
            dic_di_bl_index_to_a1.Clear();

            // 收盘价
            List<double> close_list = new List<double>();
            // 开盘价
            List<double> open_list = new List<double>();

            // Times that have no entry in dic are skipped, so close_list and open_list can be
            // shorter than sorted_time.
            for (int i = 0; i < sorted_time.Count; i++)
            {
                var date_time = sorted_time[i];
                if (dic.ContainsKey(date_time))
                {
                    // The Dictionary indexer throws if a bar lacks the close or open field; it is
                    // not a silent skip.
                    var close = dic[date_time][Weldalio.Sdk.QuoteField.close].ValueAs<double>();
                    close_list.Add(close);
                    var open = dic[date_time][Weldalio.Sdk.QuoteField.open].ValueAs<double>();
                    open_list.Add(open);
                }
            }

            var arr_close = close_list.ToArray();

            // These arrays are sized to the number of bars collected and are filled by
            // diff_dea_macd.
            double[] diff_arr = new double[close_list.Count]; // 用于承接结果数组
            double[] dea_arr = new double[close_list.Count]; // 用于承接结果数组
            double[] macd_arr = new double[close_list.Count]; // 用于承接结果数组

            // 是外汇
            if (security.market.IsOneOfForeign)
                Weldalio.Sdk.Misc.formulas.diff_dea_macd(true, arr_close, open_list.ToArray(), list_param[0], list_param[1], list_param[2],
                diff_arr, dea_arr, macd_arr, dic_di_bl_index_to_a1, 5
                );
            else
                Weldalio.Sdk.Misc.formulas.diff_dea_macd(true, arr_close, open_list.ToArray(), list_param[0], list_param[1], list_param[2],
                diff_arr, dea_arr, macd_arr, dic_di_bl_index_to_a1, 3
                );


            // The cache is rebuilt from scratch, so entries for times that have dropped out of
            // sorted_time do not survive.
            kdj_dic.Clear();

            // 保存全部数据
            for (int i = 0; i < close_list.Count; i++)
            {
                var key = sorted_time[i];
                macd_item_data data = new macd_item_data
                {
                    // data.k_value 存储 dea 的 y值
                    k_value = dea_arr[i],
                    d_value = diff_arr[i],
                    j_value = macd_arr[i],
                };
                // Entries are keyed by the time at the same index as the result arrays.
                kdj_dic[key] = data;
            }
        }

        // 获取交易日列表
        public override List<DateTime> GetListDateTime()
        {
            return kdj_dic.Keys.ToList();
        }

        // 从数据缓存获取数据并显示
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {

            // 计算表格数据
            if (security.market.IsOneOfForeign)
            {
                price_demical = "F5";
            }
            else
            {
                price_demical = "F3";
            }
            // Fresh data objects are built on every call. Their stick interval and width, and
            // those of the x axis and grid, come from the candle info of this pack's group, so the
            // columns line up with the main candle pane.
            polyline_series_data dea_data = new polyline_series_data();
            polyline_series_data diff_data = new polyline_series_data();
            column_series_data macd_data = new column_series_data();
            macd_ding_beili_series_data macd_di_bl_data = new macd_ding_beili_series_data();

            var info=candle_instance.get_instance().get_candle_info(m_group_manager_id);

            dea_data.stick_interval = info.interval_width;
            dea_data.stick_width = info.point_width;

            macd_di_bl_data.stick_interval = info.interval_width;
            macd_di_bl_data.stick_width = info.point_width;

            diff_data.stick_interval = info.interval_width;
            diff_data.stick_width = info.point_width;

            macd_data.stick_interval = info.interval_width;
            macd_data.stick_width = info.point_width;

            parent_canvas.axis_x.stick_interval = info.interval_width;
            parent_canvas.axis_x.stick_width = info.point_width;
            parent_canvas.grid_lines.stick_interval = info.interval_width;
            parent_canvas.grid_lines.stick_width = info.point_width;

            // If no visible time is found in the cache, the method returns this year-1 value.
            var last_time = new DateTime(1, 1, 1);

            double max = 0;
            double min = 0;
            int points_index = 0;
            // The window starts at info.m_plot_start_index and spans visible_count(true) indices.
            // The loop breaks early at the end of sorted_time.
            int points_count = visible_count(true);

            for (int i = info.m_plot_start_index; i < info.m_plot_start_index + points_count; ++i)
            {
                if (i > sorted_time.Count - 1)
                    break;
                var time = sorted_time[i];

                if (kdj_dic.ContainsKey(time))
                {
                    last_time = time;
                    // This is the previous time, clamped to index 0 for the first bar, so at i = 0
                    // the "previous" time is the bar itself.
                    last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];
                    var data = kdj_dic[time];

                    // 生成点
                    dea_data.points.Add(new polyline_point(data.k_value, time));
                    diff_data.points.Add(new polyline_point(data.d_value, time));
                    macd_data.points.Add(new column_point(0, data.j_value, time, ""));

                    // 是否需要设置顶背离点
                    var data_di_bl = new KeyValuePair<int, bool>(-1, false);
                    // The divergence map is keyed by the absolute index into sorted_time. Its Key
                    // is a backward offset to the paired point, and its bool is passed to the
                    // point unchanged. For example, with i = 120 and Key = 15, the pair is
                    // sorted_time[105]. If the window starts at 110 (points_index 10), the paired
                    // window position is 10 − 15 = −5, which lies before the visible window.
                    if (dic_di_bl_index_to_a1.TryGetValue(i, out data_di_bl))
                    {
                        int now_to_b1_index = data_di_bl.Key;
                        var b1_date = sorted_time[i - now_to_b1_index];
                        // kdj_dic[b1_date] throws if the paired time has no cached value.
                        macd_di_bl_data.points.Add(new macd_ding_beili_point(data.k_value, time, points_index, kdj_dic[b1_date].k_value, b1_date, points_index - now_to_b1_index, data_di_bl.Value));
                    }

                    if (data.k_value > max)
                        max = data.k_value;

                    if (data.d_value > max)
                        max = data.d_value;

                    if (data.j_value > max)
                        max = data.j_value;

                    if (data.k_value < min)
                        min = data.k_value;

                    if (data.d_value < min)
                        min = data.d_value;

                    if (data.j_value < min)
                        min = data.j_value;
                }
                // The index advances even for times missing from the cache, so points_index is a
                // position within the window rather than a count of points added.
                ++points_index;
            }

            var y_count = get_y_ratios();

            parent_canvas.axis_y.base_value = 0; // 显示基准   
            // max and min start at 0, so the range always includes zero. For example, with max 0.8
            // and min −1.2, abs_num is 1.2. A foreign market then gets 1.2 + 0.12 = 1.32, and any
            // other market gets 1.201, giving a y range of −1.201 to 1.201.
            var abs_num = Math.Max(Math.Abs(max), Math.Abs(min));

            abs_num = double.IsNaN(abs_num) ? 0 : abs_num;//处理data数据为空的情况


            if (_security.market.IsOneOfForeign)
                abs_num += abs_num / 10; // 再加十分之一
            else
                abs_num += 0.001;

            // Both y axes get the same symmetric range around base value 0, so the MACD columns
            // grow up or down from the middle.
            parent_canvas.axis_y.set_single_range(-abs_num, abs_num);  // 设置坐标方位
            parent_canvas.axis_ya.base_value = 0; // 显示基准  
            parent_canvas.axis_ya.set_single_range(-abs_num, abs_num);  // 设置坐标方位
            parent_canvas.axes.x_ratios = Misc.average_layout(8); // 平均格式  
            parent_canvas.axes.y_ratios = Misc.average_layout(y_count); // 平均格式
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_count);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);


            parent_canvas.axis_ya.format_string = price_demical;
            parent_canvas.axis_y.format_string = price_demical;
            // Pens are copied back from list_series by index (1 is DEA, 0 is DIFF), so colour
            // changes made through list_series take effect on the next draw.
            dea_series.series_pen = list_series[1].series_pen;
            diff_series.series_pen = list_series[0].series_pen;

            parent_canvas.axis_x.clear();

            dea_series.series_data = dea_data;
            diff_series.series_data = diff_data;
            macd_series.series_data = macd_data;
            macd_dingbeili_series.series_data = macd_di_bl_data;
            return last_time;
        }


        // 显示出框选的价格表格信息
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            // 计算表格数据
            if (security.market.IsOneOfForeign)
            {
                price_demical = "F5";
            }
            else
            {
                price_demical = "F3";
            }

            // Nothing is written unless both the selected time and the earlier time are cached.
            // Each mark compares the selected value with the earlier one: higher is rise, lower is
            // fall, equal is none.
            if (kdj_dic.Any())
            {
                var last_time = select_time;
                macd_item_data data = null;

                double k = 0;
                double d = 0;
                double j = 0;

                // Both lookups write to the same out variable; it only serves as a presence check.
                // The values are read again below through the indexer.
                if (kdj_dic.TryGetValue(last_time, out data)
                    &&
                    kdj_dic.TryGetValue(select_before_date, out data))
                {
                    k = kdj_dic[last_time].k_value;
                    d = kdj_dic[last_time].d_value;
                    j = kdj_dic[last_time].j_value;

                    var top_k = kdj_dic[select_before_date].k_value;
                    var top_d = kdj_dic[select_before_date].d_value;
                    var top_j = kdj_dic[select_before_date].j_value;

                    SeriesMark k_mark = SeriesMark.none;
                    if (k > top_k)
                        k_mark = SeriesMark.rise;
                    else if (k < top_k)
                        k_mark = SeriesMark.fall;

                    SeriesMark d_mark = SeriesMark.none;
                    if (d > top_d)
                        d_mark = SeriesMark.rise;
                    else if (d < top_d)
                        d_mark = SeriesMark.fall;

                    SeriesMark j_mark = SeriesMark.none;
                    if (j > top_j)
                        j_mark = SeriesMark.rise;
                    else if (j < top_j)
                        j_mark = SeriesMark.fall;


                    List<summary_value> list = new List<summary_value>();
                    list.Add(new summary_value("MACD(" + list_param[0] + "," + list_param[1] + "," + list_param[2] + ")",
                        "Brush.SecurityName", 0));

                    // NaN is shown as "0.00". A MACD of exactly 0 is coloured with Brush.Fall,
                    // because only strictly positive values get Brush.Rise.
                    list.Add(new summary_value("MACD:" + (double.IsNaN(j) ? "0.00" : j.ToString(price_demical)),
                          j > 0 ? "Brush.Rise" : "Brush.Fall", j_mark));

                    // Lines the user has hidden are left out of the title bar. The MACD value is
                    // always shown.
                    if (list_series[0].is_show)
                        list.Add(new summary_value("DIFF:" + (double.IsNaN(d) ? "0.00" : d.ToString(price_demical)),
                          "Brush.TrendLine", d_mark, diff_series.series_pen.Brush.ToString()));

                    if (list_series[1].is_show)
                        list.Add(new summary_value("DEA:" + (double.IsNaN(k) ? "0.00" : k.ToString(price_demical)),
                          "Data.ave_line", k_mark, dea_series.series_pen.Brush.ToString()));


                    parent_chart_Widget.FillTitleBarContent(list, GetType());
                }
            }
        }

        // 根据位置摘要数据显示
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            // 计算表格数据
            if (security.market.IsOneOfForeign)
            {
                price_demical = "F5";
            }
            else
            {
                price_demical = "F3";
            }

            // An empty list is returned unless both times are cached. The rise/fall marks follow
            // the same comparison as in UpdateTitleData.
            if (kdj_dic.ContainsKey(date_time) && kdj_dic.ContainsKey(before_time))
            {
                List<KeyValuePair<string, summary_value>> cross_hair_list = new List<KeyValuePair<string, summary_value>>();

                // 计算当天的 k d j 三根线的涨跌标志
                var k = kdj_dic[date_time].k_value;
                var top_k = kdj_dic[before_time].k_value;

                SeriesMark k_mark = SeriesMark.none;
                if (k > top_k)
                    k_mark = SeriesMark.rise;
                else if (k < top_k)
                    k_mark = SeriesMark.fall;

                var d = kdj_dic[date_time].d_value;
                var top_d = kdj_dic[before_time].d_value;

                SeriesMark d_mark = SeriesMark.none;
                if (d > top_d)
                    d_mark = SeriesMark.rise;
                else if (d < top_d)
                    d_mark = SeriesMark.fall;

                var j = kdj_dic[date_time].j_value;
                var top_j = kdj_dic[before_time].j_value;

                SeriesMark j_mark = SeriesMark.none;
                if (j > top_j)
                    j_mark = SeriesMark.rise;
                else if (j < top_j)
                    j_mark = SeriesMark.fall;


                cross_hair_list.Add(new KeyValuePair<string, summary_value>("MACD(" + list_param[0] + "," + list_param[1] + "," + list_param[2] + ")",
          new summary_value("", "Brush.SecurityName", 0)));

                cross_hair_list.Add(new KeyValuePair<string, summary_value>("MACD:",
                new summary_value(double.IsNaN(kdj_dic[date_time].j_value) ? "0.00" : kdj_dic[date_time].j_value.ToString(price_demical),
                     kdj_dic[date_time].j_value > 0 ? "Brush.Rise" : "Brush.Fall", j_mark)));

                if (list_series[0].is_show)
                {
                    // Unlike the title bar, which uses the series pen brush, the cross-hair colour
                    // is taken from the palette index stored on the list_series entry.
                    var series_color = IndexedPalette.IndexToBrushKey(list_series[0].ColorIndex);
                    cross_hair_list.Add(new KeyValuePair<string, summary_value>("DIFF:",
                   new summary_value(double.IsNaN(kdj_dic[date_time].d_value) ? "0.00" : kdj_dic[date_time].d_value.ToString(price_demical),
                     series_color, d_mark)));
                }

                if (list_series[1].is_show)
                {
                    var series_color = IndexedPalette.IndexToBrushKey(list_series[1].ColorIndex);
                    cross_hair_list.Add(new KeyValuePair<string, summary_value>("DEA:",
                    new summary_value(double.IsNaN(kdj_dic[date_time].k_value) ? "0.00" : kdj_dic[date_time].k_value.ToString(price_demical),
                    series_color, k_mark)));
                }

                return cross_hair_list;
            }
            else
            {
                return new List<KeyValuePair<string, summary_value>>();
            }
        }

        // 缓存数据结构
        public class macd_item_data
        {
            /// <summary>
            /// k_value holds DEA, d_value holds DIFF and j_value holds the MACD column value.
            /// extra_value is never set in this class.
            /// </summary>
            public double k_value;

            public double d_value;

            public double j_value;

            public double extra_value;
        }

        public override void move_to_first_point(bool is_first)
        {
            // The DEA series serves as the reference series for moving to the first point.
            move_to_first_point(is_first, dea_series);

        }

        /// <summary>
        /// 8.获取默认参数
        /// </summary>
        /// <returns> </returns>
        public override List<int> get_default_param()
        {
            // These are the defaults for short, long and signal periods. Each lies within the
            // matching list_min_max range, so is_param_correct accepts them.
            return new List<int> { 12, 26, 9 };
        }
        public override List<int> get_default_show()
        {
            // One entry per list_series line, in the same order as list_series.
            return new List<int> { 1, 1, 1 };
            
        }
        public override List<string> get_default_color()
        {
            return new List<string> { "15", "7", "0" };
            
        }

        public override List<string> get_left_param_name()
        {
            // The labels follow the order of list_param and of list_min_max.
            return new List<string> { "短周期", "长周期", "移动平均周期" };
        }

        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        /// <summary>
        /// 10.判断是否是正确的参数
        /// </summary>
        /// <param name="load_list_param"> 参数的值</param>
        /// <returns> </returns>
        public override bool is_param_correct(List<int> load_list_param)
        {
            // Only a list of exactly three values can pass. Each value is checked against its own
            // inclusive range; for example, {12, 26, 9} passes and {4, 26, 9} fails because 4 < 5.
            // The relative order of the short and long periods is not checked.
            if (load_list_param.Count == 3)
            {
                if (load_list_param[0] >= list_min_max[0].Key && load_list_param[0] <= list_min_max[0].Value
                  && load_list_param[1] >= list_min_max[1].Key && load_list_param[1] <= list_min_max[1].Value
                   && load_list_param[2] >= list_min_max[2].Key && load_list_param[2] <= list_min_max[2].Value)
                {
                    return true;
                }
            }
            return false;
        }

    }
}
