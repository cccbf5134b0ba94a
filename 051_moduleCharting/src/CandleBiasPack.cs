/*
 * Computes the three-line BIAS indicator from close prices and draws it as three polylines on a
 * chart canvas. ReCalculateDicData reads the close price for each time and passes the resulting
 * arrays to formulas.get_bias_data. It caches one kdj_item_data per time in kdj_dic. GetSeriesData
 * builds the visible polyline points and the y-axis range from that cache. UpdateTitleData and
 * summary_from_position read the same cache to compare a time with the time before it.
 * ClearDataCache empties kdj_dic, so the cache stays empty until ReCalculateDicData runs again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.Core;
namespace Module.Charting
{
    /// <summary>
    /// BIAS indicator pack that needs only the close field and takes three period parameters, each
    /// one driving one of the three lines.
    /// </summary>
    public class CandleBiasPack : CandleBasePack
    {
        //请求数据 tag里不可以含有&
        public override List<Field> get_need_request_data_ids()
        {
            return request_fields;
        }

        public override string pack_name
        {
            get { return "BIAS"; }
        }

        public override string display_name
        {
            get { return "BIAS"; }
        }
        /// <summary>
        /// The only field this pack requests, and the only field ReCalculateDicData reads from each
        /// row.
        /// </summary>
        readonly List<Field> request_fields = new List<Field>()
        {
            (Field) QuoteFields.close
        };

        private polyline_series BIAS1_series = new polyline_series();
        private polyline_series BIAS2_series = new polyline_series();
        private polyline_series BIAS3_series = new polyline_series();
        /// <summary>
        /// Cache of computed values keyed by time; the k, d and j slots hold the first, second and
        /// third BIAS lines. Entries for a repeated time overwrite the earlier entry.
        /// </summary>
        private SortedDictionary<DateTime, kdj_item_data> kdj_dic = new SortedDictionary<DateTime, kdj_item_data>();
        //严格按照 BIAS1 BIAS2  BIAS3对应适用
        private List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>()
        {
            new KeyValuePair<int, int>(1, 300),
            new KeyValuePair<int, int>(1, 300),
            new KeyValuePair<int, int>(1, 300)
        };

        /// <summary>
        /// Registers the three series with the canvas, names them, gives them their pens and chart
        /// family, and stores the group settings used later to look up candle layout.
        /// </summary>
        public CandleBiasPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
            : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            // Only the first series is added with true; the other two are added with false.
            parent_canvas.add_series(BIAS1_series, true);
            parent_canvas.add_series(BIAS2_series, false);
            parent_canvas.add_series(BIAS3_series, false);

            BIAS1_series.name = "BIAS1";
            BIAS2_series.name = "BIAS2";
            BIAS3_series.name = "BIAS3";

            list_series.Add(BIAS1_series);
            list_series.Add(BIAS2_series);
            list_series.Add(BIAS3_series);

            BIAS1_series.series_pen = QuickPens.kdj_k;
            BIAS2_series.series_pen = QuickPens.kdj_d;
            BIAS3_series.series_pen = QuickPens.kdj_j;

            parent_canvas.axis_x.family = chart_family.chart_family_for_frame;
            parent_canvas.grid_lines.family = chart_family.chart_family_for_frame;
            BIAS1_series.family = chart_family.chart_family_for_frame;
            BIAS2_series.family = chart_family.chart_family_for_frame;
            BIAS3_series.family = chart_family.chart_family_for_frame;
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;

            // Redraws from the main series whenever the canvas is resized while visible, so hidden
            // panes skip the work.
            parent_canvas.SizeChanged += (sender, e) =>
            {
                if (parent_canvas.IsVisible)
                {
                    UpdateSeriseFromMainSeries(true, false, false);
                }
            };
        }

        public override void ClearReDraw()
        {
            // Drops the drawn points of all three lines before the base class clears and redraws.
            BIAS1_series.series_data = BIAS2_series.series_data = BIAS3_series.series_data = null;
            base.ClearReDraw();
        }

        public override void ClearDataCache()
        {
            // Only the computed cache is cleared; the series and their current drawn data are left
            // as they are.
            kdj_dic.Clear();
        }

        /// <summary>
        /// 计算数据
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            // Close prices in time order, for every time in sorted_time that has a row in dic;
            // times without a row are skipped.
            var listdata = new List<double>();

            for (int i = 0; i < sorted_time.Count; i++)
            {
                var sort_time_key = sorted_time[i];
                if (dic.ContainsKey(sort_time_key))
                {
                    var _close = dic[sort_time_key][(Field) QuoteFields.close].ValueAs<double>();
                    listdata.Add(_close);
                }
            }
            listdata.ToArray();
            // Output buffers sized to the number of closes, filled by the formula call with one
            // value per input close.
            var k = new double[listdata.Count];
            var d = new double[listdata.Count];
            var j = new double[listdata.Count];
            // Parameters are passed in the order BIAS1, BIAS2, BIAS3, so list_param[0] drives the
            // k slot, [1] the d slot and [2] the j slot.
            formulas.get_bias_data(listdata.ToArray(), k, d, j, (long) list_param[0], (long) list_param[1], (long) list_param[2]); //调用插件的方法计算BIAS

            // Pairs the i-th result with the i-th time, stopping at the shorter list; with 10
            // times and 8 closes only the first 8 times get an entry.
            var zip_count = Math.Min(sorted_time.Count, listdata.Count);
            for (int i = 0; i < zip_count; i++)
            {
                var sort_time_key = sorted_time[i];
                var kdjitem = new kdj_item_data()
                {
                    k_value = k[i],
                    d_value = d[i],
                    j_value = j[i]
                };
                kdj_dic[sort_time_key] = kdjitem;
            }
        }

        public override List<DateTime> GetListDateTime()
        {
            return kdj_dic.Keys.ToList();
        }

        /// <summary>
        /// 计算序列数据
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            DateTime ret = new DateTime(1, 1, 1);
            candle_info candle_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            polyline_series_data BIAS1_data = new polyline_series_data();
            polyline_series_data BIAS2_data = new polyline_series_data();
            polyline_series_data BIAS3_data = new polyline_series_data();
            // Copies the shared candle spacing and width onto the three lines, the x axis and the
            // grid, so the indicator columns line up with the candles of the same group.
            BIAS1_data.stick_interval = BIAS2_data.stick_interval = BIAS3_data.stick_interval = candle_info.interval_width;
            BIAS1_data.stick_width = BIAS2_data.stick_width = BIAS3_data.stick_width = candle_info.point_width;
            parent_canvas.axis_x.stick_interval = candle_info.interval_width;
            parent_canvas.axis_x.stick_width = candle_info.point_width;
            parent_canvas.grid_lines.stick_interval = candle_info.interval_width;
            parent_canvas.grid_lines.stick_width = candle_info.point_width;
            // Starting both limits at 0 keeps 0 inside the y range; values from 2 to 5 give a
            // range of 0 to 5, and values from -3 to 4 give -3 to 4.
            double max = 0;
            double min = 0;
            bool is_any_valid = false;
            var num = visible_count(true);
            // Walks num slots starting at the plot start index and stops early at the end of
            // sorted_time.
            for (int i = candle_info.m_plot_start_index; i < candle_info.m_plot_start_index + num; i++)
            {
                if (i > sorted_time.Count - 1) break;
                var k = sorted_time[i];
                ret = k;
                // At index 0 there is no earlier time, so the first time itself is reported as the
                // previous one.
                last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];
                if (kdj_dic.ContainsKey(k))
                {
                    var kdj = kdj_dic[k];
                    // Points are added even when a value is NaN; only the range calculation below
                    // skips NaN values.
                    BIAS1_data.points.Add(new polyline_point(kdj.k_value, k));
                    BIAS2_data.points.Add(new polyline_point(kdj.d_value, k));
                    BIAS3_data.points.Add(new polyline_point(kdj.j_value, k));

                    if (!double.IsNaN(kdj.k_value))
                    {
                        max = Math.Max(max, kdj.k_value);
                        min = Math.Min(min, kdj.k_value);
                        is_any_valid = true;
                    }

                    if (!double.IsNaN(kdj.d_value))
                    {
                        max = Math.Max(max, kdj.d_value);
                        min = Math.Min(min, kdj.d_value);
                        is_any_valid = true;
                    }

                    if (!double.IsNaN(kdj.j_value))
                    {
                        max = Math.Max(max, kdj.j_value);
                        min = Math.Min(min, kdj.j_value);
                        is_any_valid = true;
                    }

                    // extra_value also widens the range when it is not NaN, even though this pack
                    // never writes it.
                    if (!double.IsNaN(kdj.extra_value))
                    {
                        max = Math.Max(max, kdj.extra_value);
                        min = Math.Min(min, kdj.extra_value);
                        is_any_valid = true;
                    }
                }
            }
            parent_canvas.axis_y.base_value = parent_canvas.axis_ya.base_value = 0;
            // The x axis is split into 8 equal parts, while the number of horizontal grid and
            // y-axis divisions comes from get_y_ratios.
            parent_canvas.axes.x_ratios = Misc.average_layout(8);

            uint y_ratios = get_y_ratios();

            parent_canvas.axes.y_ratios = Misc.average_layout(y_ratios);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_ratios);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);
            // If every visible value was NaN or the window was empty, the y range set earlier is
            // left unchanged.
            if (is_any_valid)
            {
                parent_canvas.axis_y.set_single_range(min, max);
                parent_canvas.axis_ya.set_single_range(min, max);
            }
            BIAS1_series.series_pen = list_series[0].series_pen;
            BIAS2_series.series_pen = list_series[1].series_pen;
            BIAS3_series.series_pen = list_series[2].series_pen;
            // New point data is assigned only after the axes and range are set, so the lines are
            // drawn against the updated scale.
            parent_canvas.axis_x.clear();
            BIAS1_series.series_data = BIAS1_data;
            BIAS2_series.series_data = BIAS2_data;
            BIAS3_series.series_data = BIAS3_data;
            return ret;
        }

        /// <summary>
        /// Fills the title bar with the values at select_time, marking each line up, down or none
        /// against select_before_date. Nothing is sent unless both times are cached.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (kdj_dic.Any())
            {
                var k = select_time;
                kdj_item_data temp = null;
                double new_for_k = 0;
                double new_for_d = 0;
                double new_for_j = 0;
                bool flag = kdj_dic.TryGetValue(k, out temp);
                // This second lookup overwrites temp; only the two flags are used, and the values
                // are read again below by indexer.
                var flag2 = kdj_dic.TryGetValue(select_before_date, out temp);
                if (flag && flag2)
                {
                    new_for_k = kdj_dic[k].k_value;
                    new_for_d = kdj_dic[k].d_value;
                    new_for_j = kdj_dic[k].j_value;

                    var pre_for_k = kdj_dic[select_before_date].k_value;
                    var pre_for_d = kdj_dic[select_before_date].d_value;
                    var pre_for_j = kdj_dic[select_before_date].j_value;

                    var sum_t_MarkFor_k = SeriesMark.SeriesMark_none;
                    // Any comparison with NaN is false, so a NaN on either side leaves the mark as
                    // none.
                    if (new_for_k > pre_for_k)
                    {
                        sum_t_MarkFor_k = SeriesMark.SeriesMark_up;
                    }
                    else if (new_for_k < pre_for_k)
                    {
                        sum_t_MarkFor_k = SeriesMark.SeriesMark_down;
                    }
                    var sum_t_MarkFor_d = SeriesMark.SeriesMark_none;
                    if (new_for_d > pre_for_d)
                    {
                        sum_t_MarkFor_d = SeriesMark.SeriesMark_up;
                    }
                    else if (new_for_d < pre_for_d)
                    {
                        sum_t_MarkFor_d = SeriesMark.SeriesMark_down;
                    }
                    var sum_t_MarkFor_j = SeriesMark.SeriesMark_none;
                    if (new_for_j > pre_for_j)
                    {
                        sum_t_MarkFor_j = SeriesMark.SeriesMark_up;
                    }
                    else if (new_for_j < pre_for_j)
                    {
                        sum_t_MarkFor_j = SeriesMark.SeriesMark_down;
                    }

                    var msg = new List<summary_value>();
                    // The header entry is always sent and shows the three current periods, for
                    // example BIAS(6,12,24).
                    msg.Add(new summary_value("BIAS(" + list_param[0] + "," + list_param[1] + "," + list_param[2] + ")", "Brush.SecurityName", SeriesMark.SeriesMark_none, "", "", false));
                    // Each line is listed only while its series is shown, and its colour text is
                    // taken from that line's pen brush. A NaN value is shown as 0.00.
                    if (list_series[0].is_show)
                    {
                        msg.Add(new summary_value("BIAS" + list_param[0] + ":" + (double.IsNaN(new_for_k) ? "0.00" : new_for_k.ToString("F2")), "kdj.k", sum_t_MarkFor_k, BIAS1_series.series_pen.Brush.ToString(), "", false));
                    }
                    if (list_series[1].is_show)
                    {
                        msg.Add(new summary_value("BIAS" + list_param[1] + ":" + (double.IsNaN(new_for_d) ? "0.00" : new_for_d.ToString("F2")), "kdj.d", sum_t_MarkFor_d, BIAS2_series.series_pen.Brush.ToString(), "", false));
                    }
                    if (list_series[2].is_show)
                    {
                        msg.Add(new summary_value("BIAS" + list_param[2] + ":" + (double.IsNaN(new_for_j) ? "0.00" : new_for_j.ToString("F2")), "kdj.j", sum_t_MarkFor_j, BIAS3_series.series_pen.Brush.ToString(), "", false));
                    }
                    parent_chart_Widget.FillTitleBarContent(msg, this.GetType(), null);
                }
            }
        }

        /// <summary>
        /// Returns the same figures as UpdateTitleData as label/value pairs for the time at a
        /// position, compared with before_time.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            if (kdj_dic.ContainsKey(date_time) && kdj_dic.ContainsKey(before_time))
            {
                KeyValuePair<string, summary_value> one;
                var msg = new List<KeyValuePair<string, summary_value>>();
                var new_for_k = kdj_dic[date_time].k_value;
                var pre_for_k = kdj_dic[before_time].k_value;
                var sum_t_MarkFor_k = SeriesMark.SeriesMark_none;
                if (new_for_k > pre_for_k)
                {
                    sum_t_MarkFor_k = SeriesMark.SeriesMark_up;
                }
                else if (new_for_k < pre_for_k)
                {
                    sum_t_MarkFor_k = SeriesMark.SeriesMark_down;
                }
                var new_for_d = kdj_dic[date_time].d_value;
                var pre_for_d = kdj_dic[before_time].d_value;
                var sum_t_MarkFor_d = SeriesMark.SeriesMark_none;
                if (new_for_d > pre_for_d)
                {
                    sum_t_MarkFor_d = SeriesMark.SeriesMark_up;
                }
                else if (new_for_d < pre_for_d)
                {
                    sum_t_MarkFor_d = SeriesMark.SeriesMark_down;
                }
                var new_for_j = kdj_dic[date_time].j_value;
                var pre_for_j = kdj_dic[before_time].j_value;
                var sum_t_MarkFor_j = SeriesMark.SeriesMark_none;
                if (new_for_j > pre_for_j)
                {
                    sum_t_MarkFor_j = SeriesMark.SeriesMark_up;
                }
                else if (new_for_j < pre_for_j)
                {
                    sum_t_MarkFor_j = SeriesMark.SeriesMark_down;
                }
                one = new KeyValuePair<string, summary_value>("BIAS(" + list_param[0] + "," + list_param[1] + "," + list_param[2] + ")", new summary_value("", "Brush.SecurityName", SeriesMark.SeriesMark_none, "", "", false));
                msg.Add(one);
                if (list_series[0].is_show)
                {
                    one = new KeyValuePair<string, summary_value>("BIAS" + list_param[0] + ":", new summary_value((double.IsNaN(kdj_dic[date_time].k_value) ? "0.00" : kdj_dic[date_time].k_value.ToString("F2")), "kdj.k", sum_t_MarkFor_k, BIAS1_series.series_pen.Brush.ToString(), "", false));
                    msg.Add(one);

                }
                if (list_series[1].is_show)
                {
                    one = new KeyValuePair<string, summary_value>("BIAS" + list_param[1] + ":", new summary_value((double.IsNaN(kdj_dic[date_time].d_value) ? "0.00" : kdj_dic[date_time].d_value.ToString("F2")), "kdj.d", sum_t_MarkFor_d, BIAS2_series.series_pen.Brush.ToString(), "", false));
                    msg.Add(one);

                }
                if (list_series[2].is_show)
                {
                    one = new KeyValuePair<string, summary_value>("BIAS" + list_param[2] + ":", new summary_value((double.IsNaN(kdj_dic[date_time].j_value) ? "0.00" : kdj_dic[date_time].j_value.ToString("F2")), "kdj.j", sum_t_MarkFor_j, BIAS3_series.series_pen.Brush.ToString(), "", false));
                    msg.Add(one);

                }

                return msg;
            }
            else
            {
                // An empty list is returned when either time is missing from the cache.
                return new List<KeyValuePair<string, summary_value>>(); //需要把数据清空
            }
        }


        public override void move_to_first_point(bool is_first)
        {
            // Positioning uses the first line only, since all three lines share the same times.
            move_to_first_point(is_first, BIAS1_series);
        }

        public override List<int> get_default_param()
        {
            // Default periods for BIAS1, BIAS2 and BIAS3, in that order; each lies inside the
            // range of 1 to 300 that is_param_correct allows.
            return new List<int>() { 6, 12, 24 };
        }
        public override List<string> get_default_color()
        {
            return new List<string>() { "7", "6", "0" };
        }
        public override List<int> get_default_show()
        {
            // A 1 for each line, matching the order of the three series.
            return new List<int>() { 1, 1, 1 };
        }

        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        public override List<string> get_left_param_name()
        {
            return new List<string>() { "乖离率", "乖离率", "乖离率" };
        }

        /// <summary>
        /// Accepts only exactly three periods, each compared by position with its own inclusive
        /// bound. For example, {6, 12, 24} passes, while {0, 12, 24} or a list of two values fails.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            //严格按照 BIAS1 BIAS2  BIAS3对应适用
            if (load_list_param.Count == 3)
            {
                if (
                        load_list_param[0] >= list_min_max[0].Key && load_list_param[0] <= list_min_max[0].Value
                     && load_list_param[1] >= list_min_max[1].Key && load_list_param[1] <= list_min_max[1].Value
                     && load_list_param[2] >= list_min_max[2].Key && load_list_param[2] <= list_min_max[2].Value
                    )
                    return true;
            }
            return false;
        }
    }
}
