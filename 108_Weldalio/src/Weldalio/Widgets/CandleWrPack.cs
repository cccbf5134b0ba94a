/*
 * Computes two Williams %R lines from each bar's close, high and low, using the periods
 * list_param[0] and list_param[1]. It caches both values per bar time in kdj_dic as the k_value
 * and d_value of a kdj_item_data. ReCalculateDicData must run before GetSeriesData,
 * UpdateTitleData or summary_from_position, because those only read that cache. GetSeriesData
 * plots the visible window given by the group's shared candle_info and widens the Y axis to fit
 * both lines. The title and summary code compare each line's value at the selected time with its
 * value at the previous time and mark the change as Up, Down or None.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Williams
    /// </summary>
    public class CandleWrPack : CandleBasePack
    {
        /// <summary>
        /// ReCalculateDicData reads these three fields from every bar found in dic.
        /// </summary>
        private readonly List<QuoteField> pre_request_fields = new List<QuoteField>() { QuoteFields.close, QuoteFields.high, QuoteFields.low };
        private readonly List<QuoteField> request_fields = new List<QuoteField>() { QuoteFields.close, QuoteFields.high, QuoteFields.low }; 
        private readonly List<QuoteField> subscription_fields = new List<QuoteField>() { QuoteFields.latest };
        
        /// <summary>
        /// wr1_series draws the first period's line, from k_value, and wr2_series draws the second
        /// period's line, from d_value.
        /// </summary>
        private polyline_series wr1_series = new polyline_series();
        private polyline_series wr2_series = new polyline_series();

        /// <summary>
        /// Maps each bar time to both WR values. ClearDataCache empties it, and ReCalculateDicData
        /// rebuilds it.
        /// </summary>
        private SortedDictionary<DateTime, kdj_item_data> kdj_dic = new SortedDictionary<DateTime, kdj_item_data>();

        /// <summary>
        /// Both periods must be in 2..100 inclusive, as checked by is_param_correct.
        /// </summary>
        private List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>()
        {
            new KeyValuePair<int, int>(2, 100), new KeyValuePair<int, int>(2, 100),
        };

        public override List<QuoteField> get_need_request_data_ids()
        {
            return this.request_fields;
        }

        public override string pack_name
        {
            get { return "WR"; }
            set { }
        }

        public override string display_name
        {
            // The display name differs from pack_name. Both setters discard any value assigned.
            get { return "W&R"; }
            set { }
        }

        public CandleWrPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;

            // Both lines are added to this pack's canvas and listed in list_series, so
            // list_series[0] is WR1 and list_series[1] is WR2.
            parent_canvas.add_series(wr1_series, true);
            parent_canvas.add_series(wr2_series, false);

            wr1_series.name = "WR1";
            wr2_series.name = "WR2";
            list_series.Add(wr1_series);
            list_series.Add(wr2_series);

            parent_canvas.axis_x.family = chart_family.tdi;
            parent_canvas.grid_lines.family = chart_family.tdi;

            wr1_series.family = chart_family.tdi;
            wr2_series.family = chart_family.tdi;


            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;

            // A resize pulls the data again only while a resize is flagged and the canvas is
            // visible.
            parent_canvas.SizeChanged += (object sender, SizeChangedEventArgs e) =>
            {
                if (IsNeedReSize && parent_canvas.IsVisible) this.UpdateSeriseFromMainSeries(this.Security, false, true);
            };
        }


        public override void ClearDataCache()
        {
            kdj_dic.Clear();
        }

        public override void ClearReDraw()
        {
            // Both lines lose their data before the base class clears its state.
            wr1_series.series_data = wr2_series.series_data = null;

            base.ClearReDraw();
        }

        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            List<double> close = new List<double>(), high = new List<double>(), low = new List<double>();

            for (int i = 0; i < sorted_time.Count; i++)
            {
                // Every bar found in dic must carry close, high and low. Indexing a missing field
                // throws KeyNotFoundException.
                DateTime time_stamp = sorted_time[i];
                if (dic.ContainsKey(time_stamp))
                {
                    double m = dic[time_stamp][QuoteFields.close].ValueAsDouble();
                    double h = dic[time_stamp][QuoteFields.high].ValueAsDouble();
                    double l = dic[time_stamp][QuoteFields.low].ValueAsDouble();
                    close.Add(m);
                    high.Add(h);
                    low.Add(l);
                }
            }
            var closeArray = close.ToArray();

            var ret_k = new double[close.Count];
            var ret_d = new double[close.Count];

            // formulas.wr fills ret_k and ret_d in place, one slot per collected bar, using the
            // two periods (6 and 10 by default).
            formulas.wr(close.ToArray(), high.ToArray(), low.ToArray(), ret_k, ret_d, list_param[0], list_param[1]);

            // The cache is emptied first, so times with no data now do not keep old values.
            kdj_dic.Clear();

            for (int i = 0; i < close.Count; i++)
            {
                // Value i is stored under sorted_time[i], the i-th time of the input list.
                DateTime time_stamp = sorted_time[i];

                var item_data = new kdj_item_data() { k_value = ret_k[i], d_value = ret_d[i], };
                kdj_dic[time_stamp] = item_data;
            }
        }

        public override List<DateTime> GetListDateTime()
        {
            return kdj_dic.Keys.ToList();
        }

        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            polyline_series_data k_series_data = new polyline_series_data(),
                                 d_series_data = new polyline_series_data();

            DateTime lastTimeStamp = new DateTime(1, 1, 1);

            // The Y range starts at 0..80 and only widens. Visible values from -5 to 95 across
            // both lines give -5..95, while values inside 0..80 leave it unchanged.
            double minValue = 0;
            double maxValue = 80;

            bool isValidData = false;

            candle_info ci = candle_instance.get_instance().get_candle_info(m_group_manager_id);

            int visible_count = this.visible_count(true);
            // Indexes before 0 are skipped and indexes past the last time end the loop, so a start
            // of -2 with 10 visible bars and 4 times draws indexes 0..3.
            for (int index = ci.m_plot_start_index; index < ci.m_plot_start_index + visible_count; index++)
            {
                if (index > sorted_time.Count - 1)
                    break;

                if (index >= 0)
                {
                    DateTime timeStamp = sorted_time[index];

                    if (kdj_dic.ContainsKey(timeStamp))
                    {
                        lastTimeStamp = timeStamp;

                        // last_time_before becomes the bar before the last drawn point, or
                        // sorted_time[0] when that point is at index 0.
                        last_time_before = sorted_time[index - 1 >= 0 ? index - 1 : 0];

                        kdj_item_data value = kdj_dic[timeStamp];

                        // Both lines get a point at every cached time, NaN included, so their
                        // point counts always match.
                        k_series_data.points.Add(new polyline_point(value.k_value, timeStamp));
                        d_series_data.points.Add(new polyline_point(value.d_value, timeStamp));

                        // Each line's non-NaN values widen the range on their own, so one valid
                        // line is enough to set isValidData.
                        if (!double.IsNaN(value.k_value))
                        {
                            maxValue = Math.Max(maxValue, value.k_value);
                            minValue = Math.Min(minValue, value.k_value);

                            isValidData = true;
                        }

                        if (!double.IsNaN(value.d_value))
                        {
                            maxValue = Math.Max(maxValue, value.d_value);
                            minValue = Math.Min(minValue, value.d_value);

                            isValidData = true;
                        }

                    }
                }

            }

            // 给出去一个蜡烛间隔和每个蜡烛宽度，是系列线知道怎么去画每一个蜡烛.
            k_series_data.stick_interval = d_series_data.stick_interval = ci.interval_width;
            k_series_data.stick_width = d_series_data.stick_width = ci.point_width;

            parent_canvas.axis_x.stick_interval = ci.interval_width;
            parent_canvas.axis_x.stick_width = ci.point_width;

            parent_canvas.grid_lines.stick_interval = ci.interval_width;
            parent_canvas.grid_lines.stick_width = ci.point_width;
            uint row_count = this.get_y_ratios();

            parent_canvas.axis_y.base_value = 0.0;
            parent_canvas.axis_ya.base_value = 0.0;
            // The X axis uses 8 even columns. The Y axes and the horizontal grid share row_count
            // even rows.
            parent_canvas.axes.x_ratios = Misc.average_layout(8);
            parent_canvas.axes.y_ratios = Misc.average_layout(row_count);

            parent_canvas.grid_lines.y_ratios = Misc.average_layout(row_count);

            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);

            // 计算上下边界
            if (isValidData)
            {
                parent_canvas.axis_y.set_single_range(minValue, maxValue);
                parent_canvas.axis_ya.set_single_range(minValue, maxValue);
            }

            // Pens come from list_series, which holds these same two series, so the title brushes
            // match the drawn colours.
            wr1_series.series_pen = list_series[0].series_pen;
            wr2_series.series_pen = list_series[1].series_pen;

            parent_canvas.axis_x.clear();
            wr1_series.series_data = k_series_data;
            wr2_series.series_data = d_series_data;

            return lastTimeStamp;
        }

        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (kdj_dic.Any())
            {
                DateTime beforeTimeTdi = select_time;
                kdj_item_data tdi = null;

                // The title is rewritten only if both the selected time and the previous time are
                // cached.
                if (kdj_dic.TryGetValue(beforeTimeTdi, out tdi) && kdj_dic.TryGetValue(select_before_date, out tdi))
                {
                    double a = kdj_dic[beforeTimeTdi].k_value;
                    double d = kdj_dic[beforeTimeTdi].d_value;
                    double a_before = kdj_dic[select_before_date].k_value;
                    double d_before = kdj_dic[select_before_date].d_value;

                    SeriesMark mark_kdj_k = SeriesMark.None;
                    SeriesMark mark_kdj_d = SeriesMark.None;

                    // Each line gets its own mark, and a NaN on either side leaves that mark None.
                    if (a > a_before)
                    {
                        mark_kdj_k = SeriesMark.Up;
                    }
                    else if (a < a_before)
                    {
                        mark_kdj_k = SeriesMark.Down;
                    }

                    if (d > d_before)
                    {
                        mark_kdj_d = SeriesMark.Up;
                    }
                    else if (d < d_before)
                    {
                        mark_kdj_d = SeriesMark.Down;
                    }


                    List<summary_value> list_values = new List<summary_value>();

                    // The heading shows both periods, for example "W&R(6,10)".
                    list_values.Add(new summary_value("W&R(" + list_param[0].ToString() + "," + list_param[1].ToString() + ")", BrushKeys.Gray8, SeriesMark.None, "", "", false));

                    if (list_series[0].is_show)
                    {
                        // Each shown line is labelled with its own period, for example
                        // "WR6:12.34", and NaN is shown as "0.00".
                        list_values.Add(new summary_value("WR" + list_param[0].ToString() + ":" + (double.IsNaN(a) ? "0.00" : a.ToString("F2")),
                                                      "vr.a", mark_kdj_k, this.wr1_series.series_pen.Brush.ToString(), "", false));
                    }
                    if (list_series[1].is_show)
                    {
                        list_values.Add(new summary_value("WR" + list_param[1].ToString() + ":" + (double.IsNaN(d) ? "0.00" : d.ToString("F2")),
                                                      "kdj.k", mark_kdj_d, this.wr2_series.series_pen.Brush.ToString(), "", false));
                    }
                    
                    parent_chart_Widget.FillTitleBarContent(list_values, this.GetType());

                }
            }
        }

        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            // This returns the same content as the title as label/value pairs, or an empty list
            // when either time has no cached value.
            if (kdj_dic.ContainsKey(date_time) && kdj_dic.ContainsKey(before_time))
            {
                List<KeyValuePair<string, summary_value>> ret = new List<KeyValuePair<string, summary_value>>();

                var k = kdj_dic[date_time].k_value;
                double k_before = kdj_dic[before_time].k_value;

                SeriesMark mark_k = SeriesMark.None;
                if (k > k_before)
                {
                    mark_k = SeriesMark.Up;
                }
                else if (k < k_before)
                {
                    mark_k = SeriesMark.Down;
                }

                var d = kdj_dic[date_time].d_value;
                double d_before = kdj_dic[before_time].d_value;

                SeriesMark mark_d = SeriesMark.None;
                if (d > d_before)
                {
                    mark_d = SeriesMark.Up;
                }
                else if (d < d_before)
                {
                    mark_d = SeriesMark.Down;
                }

                ret.Add(new KeyValuePair<string, summary_value>("W&R(" + list_param[0].ToString() + "," + list_param[1].ToString() + ")",
                                                                 new summary_value("", BrushKeys.Gray8, SeriesMark.None, "", "", false)));
                // A line's entry is included only while that line is shown. The heading entry is
                // always added.
                if (list_series[0].is_show)
                {
                    ret.Add(new KeyValuePair<string, summary_value>("WR" + list_param[0].ToString() + ":", new summary_value(
                        double.IsNaN(kdj_dic[date_time].k_value) ? "0.00" : kdj_dic[date_time].k_value.ToString("F2"),
                        "vr.a", mark_k, this.wr1_series.series_pen.Brush.ToString(), "", false)));
                }
                if (list_series[1].is_show)
                {
                    ret.Add(new KeyValuePair<string, summary_value>("WR" + list_param[1].ToString() + ":", new summary_value(
                        double.IsNaN(kdj_dic[date_time].d_value) ? "0.00" : kdj_dic[date_time].d_value.ToString("F2"),
                        "kdj.k", mark_d, this.wr2_series.series_pen.Brush.ToString(), "", false)));
                }

                return ret;
            }

            return new List<KeyValuePair<string, summary_value>>();
        }

        public override void move_to_first_point(bool is_first)
        {
            move_to_first_point(is_first, this.wr1_series);
        }

        public override List<int> get_default_param()
        {
            // The periods for WR1 and WR2, in list_param order.
            return new List<int>() { 6, 10 };
        }

        public override List<int> get_default_show()
        {
            return new List<int>() { 1, 1 };
        }

        public override List<string> get_default_color()
        {
            // One colour entry per line, in list_series order.
            return new List<string>() { "15", "4" };
        }

        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        public override List<string> get_left_param_name()
        {
            return new List<string>() { "威廉指标1", "威廉指标2" };
        }

        /// <summary>
        /// Example: {6,10} passes. {1,10} fails because 1 is below 2, and any list without exactly
        /// two entries fails.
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
