/*
 * Computes three RSI lines from closing prices and draws them as polylines on a sub-chart, with
 * title-bar readouts. ReCalculateDicData turns each bar's close into three values per time and
 * caches them in rsi_dic, keyed by time. GetSeriesData takes the visible slice of that cache, sets
 * the axes and grid from the group's candle info, and hands the points to the three series.
 * UpdateTitleData and summary_from_position read the same cache to show each line's value and
 * whether it rose, fell or held against an earlier time. The three periods come from list_param,
 * defaulting to 6, 12 and 24, each limited to 2..200.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using System.Windows.Controls;
using Weldalio.DataVisualization.Interface;

namespace Weldalio.Widgets
{
    /// <summary>
    /// rsi
    /// </summary>
    public class CandleRsiPack : CandleBasePack
    {
        /// <summary>
        /// One cached result per bar time. low_value belongs to the first period (list_param[0],
        /// drawn by rsi6_series), mid_value to the second and high_value to the third, whatever
        /// their actual sizes.
        /// </summary>
        public class rsi_item_data
        {
            public double low_value;//低值 
            public double mid_value;//中值
            public double high_value;//高值
        }

        public override List<QuoteField> get_need_request_data_ids()
        {
            // Only the close field is requested, so the dictionary passed to ReCalculateDicData is
            // read for close alone.
            return request_fields;
        }
        public override string pack_name // 包名
        {
            get
            {
                return "RSI";
            }
            // The setter is empty, so assigning a name has no effect and the getter always returns
            // "RSI".
            set
            {
            }
        }

        public override string display_name // 展示名
        {
            get
            {
                return "RSI";
            }
            set
            {
            }
        }

        /// <summary>
        /// Holds close only; get_need_request_data_ids returns this same list instance rather than
        /// a copy.
        /// </summary>
        readonly List<QuoteField> request_fields = new List<QuoteField> { QuoteFields.close };//所请求的字段列表

        polyline_series rsi6_series = new polyline_series();
        polyline_series rsi12_series = new polyline_series();
        polyline_series rsi24_series = new polyline_series();


        /// <summary>
        /// Time-keyed cache filled by ReCalculateDicData and read by drawing and summaries. Being
        /// sorted, its keys come out in ascending time order in GetListDateTime.
        /// </summary>
        SortedDictionary<DateTime, rsi_item_data> rsi_dic = new SortedDictionary<DateTime, rsi_item_data>();

        /// <summary>
        /// 参数的最大值 和最小值
        /// </summary>
        List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>
        {
            new KeyValuePair<int, int>(2, 200),
            new KeyValuePair<int, int>(2, 200),
            new KeyValuePair<int, int>(2, 200),
        };
        /// <summary>
        /// 有参构造
        /// </summary>
        /// <param name="chart_navi"></param>
        public CandleRsiPack(ChartWidget chart_navi, bool is_main_series_in_group = false,
           int group_manager_id = -1)
            : base(chart_navi, 0)
        {
            // The second base-constructor argument is fixed at 0; the is_main_series_in_group and
            // group_manager_id arguments are stored further down instead.
            parent_chart_navi = chart_navi;
            //初始化注册序列
            parent_canvas.add_series(rsi6_series);
            // rsi6_series is registered with the default second argument, while the other two pass
            // false.
            parent_canvas.add_series(rsi12_series, false);
            parent_canvas.add_series(rsi24_series, false);


            rsi6_series.name = "RSI1";
            rsi12_series.name = "RSI2";
            rsi24_series.name = "RSI3";

            // The order here fixes the index mapping used everywhere else: list_series[0] is the
            // first period's line, [1] the second, [2] the third.
            list_series.Add(rsi6_series);
            list_series.Add(rsi12_series);
            list_series.Add(rsi24_series);

            // The x axis, grid and all three series are marked as sub-chart parts.
            parent_canvas.axis_x.family = chart_family.sub;
            parent_canvas.grid_lines.family = chart_family.sub;


            rsi6_series.family = chart_family.sub;
            rsi12_series.family = chart_family.sub;
            rsi24_series.family = chart_family.sub;


            // This id selects which candle_info GetSeriesData reads, so width, spacing and start
            // index follow the group's main candle chart.
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;


            // A resize only triggers a redraw when IsNeedReSize is set and the canvas is visible.
            // This avoids rebuilding points for a hidden panel.
            parent_canvas.SizeChanged += (sender, e) =>
            {
                if (IsNeedReSize)
                {
                    if (parent_canvas.IsVisible)
                    {
                        UpdateSeriseFromMainSeries(Security, false);
                    }
                }
            };
        }

        public override void ClearReDraw()
        {
            // Dropping the series data first means the base redraw finds nothing old to draw until
            // GetSeriesData assigns new points.
            rsi6_series.series_data = null;
            rsi12_series.series_data = null;
            rsi24_series.series_data = null;
            base.ClearReDraw();
        }

        /// <summary>
        /// 清除数据缓存
        /// </summary>
        public override void ClearDataCache()
        {
            // Only the RSI cache is cleared. Series data stays until ClearReDraw or the next
            // GetSeriesData.
            rsi_dic.Clear();
        }
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            // Closes are gathered in sorted_time order, skipping times that are not in dic.
            List<double> list_data = new List<double>();

            //初始化输入的数据
            for (var i = 0; i < sorted_time.Count; i++)
            {
                var time = sorted_time[i];
                if (dic.ContainsKey(time))
                {
                    double price = dic[time][QuoteFields.close].ValueAsDouble();
                    list_data.Add(price);
                }
            }
            // The three output arrays are as long as the close array. Results are later indexed by
            // position in sorted_time, so values line up with their times only when every time in
            // sorted_time is present in dic.
            double[] close = list_data.ToArray();
            double[] sum6 = new double[list_data.Count];
            double[] sum12 = new double[list_data.Count];
            double[] sum24 = new double[list_data.Count];
            // The second array argument becomes low_value, the third mid_value and the fourth
            // high_value. The three periods are passed in list_param order.
            formulas.get_rsi_data(close, sum24, sum6, sum12, list_param[0], list_param[1], list_param[2]);


            // The cache is rebuilt from scratch on each recalculation, so times dropped from
            // sorted_time do not linger.
            rsi_dic.Clear();


            //赋值计算结果
            for (var i = 0; i < sorted_time.Count; i++)
            {
                // Example: with periods 6,12,24, entry i stores sum24[i] as low, sum6[i] as mid
                // and sum12[i] as high, following the array names passed above.
                rsi_item_data tem_item = new rsi_item_data { low_value = sum24[i], mid_value = sum6[i], high_value = sum12[i], };
                rsi_dic[sorted_time[i]] = tem_item;
            }
        }

        public override List<DateTime> GetListDateTime()
        {
            // Returns a new list of the cached times in ascending order, so callers can change it
            // without touching the cache.
            return rsi_dic.Keys.ToList();
        }

        /// <summary>
        /// 获取列表数据
        /// </summary>
        /// <param name="sorted_time"></param>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            //低值
            polyline_series_data low_series = new polyline_series_data();
            //中值
            polyline_series_data mid_series = new polyline_series_data();
            //高值
            polyline_series_data high_series = new polyline_series_data();

            //最大值
            double max = 0;
            //最小值
            double min = 0;
            // Layout comes from the shared candle info for this group. Sticks, the x axis and grid
            // lines all use the same interval and width, so RSI points sit under their candles.
            candle_info info = candle_instance.get_instance().get_candle_info(m_group_manager_id);

            low_series.stick_interval = mid_series.stick_interval = high_series.stick_interval = info.interval_width;
            low_series.stick_width = mid_series.stick_width = high_series.stick_width = info.point_width;
            parent_canvas.axis_x.stick_interval = info.interval_width;
            parent_canvas.axis_x.stick_width = info.point_width;

            parent_canvas.grid_lines.stick_interval = info.interval_width;
            parent_canvas.grid_lines.stick_width = info.point_width;

            // Stays at DateTime(1,1,1) and is returned unchanged if no visible bar has a cached
            // value.
            DateTime current_time = new DateTime(1, 1, 1);

            //待渲染数据处理
            int count = visible_count();
            // Walks the window of visible_count() bars starting at m_plot_start_index. For
            // example, a start of -2 with count 10 skips indexes -2 and -1 and plots 0..7, and it
            // stops early at the end of sorted_time.
            for (int i = info.m_plot_start_index; i < info.m_plot_start_index + count; i++)
            {
                if (i > sorted_time.Count - 1)
                {
                    break;
                }
                if (i < 0)
                {
                    continue;
                }
                var time = sorted_time[i];
                if (rsi_dic.ContainsKey(time))
                {
                    current_time = time;
                    // Reports the bar before the last plotted one. At index 0 there is no earlier
                    // bar, so the first time is used.
                    last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];
                    var model = rsi_dic[time];
                    low_series.points.Add(new polyline_point(model.low_value, time));
                    mid_series.points.Add(new polyline_point(model.mid_value, time));
                    high_series.points.Add(new polyline_point(model.high_value, time));
                }
            }

            // Both bounds start at 0 when nothing is plotted. The three series always get the same
            // number of points, so the checks below only diverge on their values.
            min = max = 0;
            if (mid_series.points.Count > 0)
            {
                max = mid_series.highest;
                min = mid_series.lowest;
                // A lowest of Double.MaxValue is treated as 0 rather than letting it become the
                // axis minimum.
                if (min == Double.MaxValue)
                    min = 0;
            }
            if (low_series.points.Count > 0)
            {
                max = Math.Max(low_series.highest, max);
                var tt = low_series.lowest;
                if (tt == Double.MaxValue)
                    tt = 0;
                // After mid sets a starting range, the low and high series can only widen it. The
                // result is the lowest and highest value across all three lines.
                min = Math.Min(tt, min);
            }
            if (high_series.points.Count > 0)
            {
                max = Math.Max(high_series.highest, max);
                var tt = high_series.lowest;
                if (tt == Double.MaxValue)
                    tt = 0;
                min = Math.Min(tt, min);
            }
            //数值y轴比例设置
            var y_count = get_y_ratios();
            parent_canvas.axis_y.base_value = 0;
            // The range is padded by 10% of each bound. Example: values spanning 20..80 give an
            // axis of 18..88.
            parent_canvas.axis_y.set_single_range(min * 0.9, max * 1.1);
            parent_canvas.axis_ya.base_value = 0;
            parent_canvas.axis_ya.set_single_range(min * 0.9, max * 1.1);

            //平均分割
            parent_canvas.axes.x_ratios = Misc.average_layout(8);
            parent_canvas.axes.y_ratios = Misc.average_layout(y_count);

            //平均分割
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_count);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);

            // Pens are copied from list_series by index. Because the constructor put these same
            // three series into list_series in order, each line keeps its configured pen.
            rsi6_series.series_pen = list_series[0].series_pen;
            rsi12_series.series_pen = list_series[1].series_pen;
            rsi24_series.series_pen = list_series[2].series_pen;

            parent_canvas.axis_x.clear();
            // The three series are drawn with data for the first, second and third periods
            // respectively.
            rsi6_series.series_data = low_series;
            rsi12_series.series_data = mid_series;
            rsi24_series.series_data = high_series;

            return current_time;
        }


        /// <summary>
        /// 更新标题相关数据
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            // Nothing is written to the title bar while the cache is empty or either time is
            // missing.
            if (rsi_dic.Any())
            {
                DateTime time = select_time;
                //获取所在的k线
                rsi_item_data have = null;

                //当前bar的值
                double high_current = 0, mid_current = 0, low_current = 0;
                // Both the selected time and the earlier comparison time must be cached. `have`
                // only serves the lookups and is overwritten by the second one.
                if (rsi_dic.TryGetValue(time, out have) && rsi_dic.TryGetValue(select_before_date, out have))
                {
                    high_current = rsi_dic[time].high_value;
                    mid_current = rsi_dic[time].mid_value;
                    low_current = rsi_dic[time].low_value;

                    double high_before = rsi_dic[select_before_date].high_value;
                    // Each line is marked up if its value at the selected time is higher than at
                    // the earlier time, down if lower, and average if equal (NaN comparisons also
                    // land on average).
                    SeriesMark high_mark = SeriesMark.average;
                    if (high_current > high_before)
                    {
                        high_mark = SeriesMark.up;
                    }
                    else if (high_current < high_before)
                    {
                        high_mark = SeriesMark.down;
                    }

                    double mid_before = rsi_dic[select_before_date].mid_value;
                    SeriesMark mid_mark = SeriesMark.average;
                    if (mid_current > mid_before)
                    {
                        mid_mark = SeriesMark.up;
                    }
                    else if (mid_current < mid_before)
                    {
                        mid_mark = SeriesMark.down;
                    }

                    double low_before = rsi_dic[select_before_date].low_value;
                    SeriesMark low_mark = SeriesMark.average;
                    if (low_current > low_before)
                    {
                        low_mark = SeriesMark.up;
                    }
                    else if (low_current < low_before)
                    {
                        low_mark = SeriesMark.down;
                    }
                    List<summary_value> list_summary = new List<summary_value>();
                    // The header shows all three periods, e.g. "RSI(6,12,24)". Lines are added
                    // only for series set to show, and each uses its own pen's brush text as its
                    // colour.
                    list_summary.Add(new summary_value("RSI(" + list_param[0] + "," + list_param[1] + "," + list_param[2] + ")", BrushKeys.Gray8));
                    if (list_series[0].is_show)
                        list_summary.Add(new summary_value("RSI" + list_param[0] + " " + (double.IsNaN(low_current) ? "0.00" : low_current.ToString("F2")), "boll.lower", low_mark, rsi6_series.series_pen.Brush.ToString()));
                    if (list_series[1].is_show)
                        list_summary.Add(new summary_value("RSI" + list_param[1] + " " + (double.IsNaN(mid_current) ? "0.00" : mid_current.ToString("F2")), "boll.mid", mid_mark, rsi12_series.series_pen.Brush.ToString()));
                    if (list_series[2].is_show)
                        list_summary.Add(new summary_value("RSI" + list_param[2] + " " + (double.IsNaN(high_current) ? "0.00" : high_current.ToString("F2")), "boll.upper", high_mark, rsi24_series.series_pen.Brush.ToString()));

                    // GetType() is passed with the list, so the title content is tied to this
                    // pack's type.
                    parent_chart_Widget.FillTitleBarContent(list_summary, GetType());
                }
            }
        }


        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            // Unlike UpdateTitleData, this returns key/value pairs for a tooltip-style summary. It
            // returns an empty list when either time has no cached value.
            if (rsi_dic.ContainsKey(date_time) && rsi_dic.ContainsKey(before_time))
            {

                List<KeyValuePair<string, summary_value>> result = new List<KeyValuePair<string, summary_value>>();

                double low_current = rsi_dic[date_time].low_value;

                double low_before = rsi_dic[before_time].low_value;
                // Marks follow the same rule as the title bar: up, down, or average when equal.
                SeriesMark low_mark = SeriesMark.average;
                if (low_current > low_before)
                {
                    low_mark = SeriesMark.up;
                }
                else if (low_current < low_before)
                {
                    low_mark = SeriesMark.down;
                }



                double mid_current = rsi_dic[date_time].mid_value;

                double mid_before = rsi_dic[before_time].mid_value;
                SeriesMark mid_mark = SeriesMark.average;
                if (mid_current > mid_before)
                {
                    mid_mark = SeriesMark.up;
                }
                else if (mid_current < mid_before)
                {
                    mid_mark = SeriesMark.down;
                }


                double high_current = rsi_dic[date_time].high_value;

                double high_before = rsi_dic[before_time].high_value;
                SeriesMark high_mark = SeriesMark.average;
                if (high_current > high_before)
                {
                    high_mark = SeriesMark.up;
                }
                else if (high_current < high_before)
                {
                    high_mark = SeriesMark.down;
                }

                // The header pair carries the period list as its key and an empty text value.
                result.Add(new KeyValuePair<string, summary_value>("RSI(" + list_param[0] + "," + list_param[1] + "," + list_param[2] + ")", new summary_value("", BrushKeys.Gray8)));
                if (list_series[0].is_show)
                    result.Add(new KeyValuePair<string, summary_value>("RSI" + list_param[0] + " ", new summary_value(double.IsNaN(rsi_dic[date_time].low_value) ? "0.00" : rsi_dic[date_time].low_value.ToString("F2"), "boll.lower", low_mark, rsi6_series.series_pen.Brush.ToString())));

                if (list_series[1].is_show)
                    result.Add(new KeyValuePair<string, summary_value>("RSI" + list_param[1] + " ", new summary_value(double.IsNaN(rsi_dic[date_time].mid_value) ? "0.00" : rsi_dic[date_time].mid_value.ToString("F2"), "boll.mid", mid_mark, rsi12_series.series_pen.Brush.ToString())));

                if (list_series[2].is_show)
                    result.Add(new KeyValuePair<string, summary_value>("RSI" + list_param[2] + " ", new summary_value(double.IsNaN(rsi_dic[date_time].high_value) ? "0.00" : rsi_dic[date_time].high_value.ToString("F2"), "boll.upper", high_mark, rsi24_series.series_pen.Brush.ToString())));


                return result;
            }
            return new List<KeyValuePair<string, summary_value>>();
        }

        public override void move_to_first_point(bool is_first)
        {
            // rsi6_series serves as the reference series for the base positioning logic.
            move_to_first_point(is_first, rsi6_series);
        }


        /// <summary>
        /// Standard 6/12/24 periods, in the same order as list_param and list_series.
        /// </summary>
        public override List<int> get_default_param()
        {
            return new List<int> {
            6, 12, 24
            };
        }


        /// <summary>
        /// One flag per line; all three lines start visible.
        /// </summary>
        public override List<int> get_default_show()
        {
            return new List<int> {
            1,1,1
            };
        }

        public override List<string> get_default_color()
        {
            return new List<string> {
               "4","6","10"
            };
        }

        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            // Returns the shared list itself, so changes made by a caller also change the limits
            // used by is_param_correct.
            return list_min_max;
        }

        public override List<string> get_left_param_name()
        {
            return new List<string>
            {
                "移动平均周期",
               "移动平均周期",
               "移动平均周期"
            };
        }

        /// <summary>
        /// Accepts exactly three periods, each within its own min/max pair. Example: {6,12,24}
        /// passes, while {1,12,24}, {6,12,201} or a two-item list fail.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count == 3 && (load_list_param[0] >= list_min_max[0].Key && load_list_param[0] <= list_min_max[0].Value
                && load_list_param[1] >= list_min_max[1].Key && load_list_param[1] <= list_min_max[1].Value
                && load_list_param[2] >= list_min_max[2].Key && load_list_param[2] <= list_min_max[2].Value))
            {
                return true;
            }
            return false;
        }
    }
}
