/*
 * Computes the VR indicator for a candle chart from each bar's close and transaction volume,
 * caches one value per bar time, and draws it as one line with two horizontal reference lines.
 * ReCalculateDicData fills kdj_dic, and GetSeriesData, UpdateTitleData and summary_from_position
 * only read it, so they show nothing until a recalculation has run. The three entries of
 * list_param drive the work: the period passed to formulas.vr, then the lower and upper levels
 * used for the reference lines, the initial Y range and the title text. GetSeriesData takes the
 * visible window from the shared candle_info looked up by m_group_manager_id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    /// <summary>
    /// VR
    /// </summary>
    public class CandleVrPack : CandleBasePack
    {
        public Line dotted_Line = new Line() { Stroke = Brushes.White };
        private readonly List<QuoteField> pre_request_fields = new List<QuoteField>() { QuoteFields.close, QuoteFields.transaction_volume };
        /// <summary>
        /// ReCalculateDicData reads exactly these two fields from each bar, and
        /// get_need_request_data_ids returns this list.
        /// </summary>
        private readonly List<QuoteField> request_fields = new List<QuoteField>() { QuoteFields.close, QuoteFields.transaction_volume };
        private readonly List<QuoteField> subscription_fields = new List<QuoteField>() { QuoteFields.latest };

        private polyline_series vr_series = new polyline_series();

        /// <summary>
        /// Each line's y_value starts at 100 and 200 in the constructor, and
        /// UpdateSeriseFromMainSeriesStep2 then replaces it with list_param[1] and list_param[2].
        /// </summary>
        private dotted_line_series dotline_100 = new dotted_line_series();
        private dotted_line_series dotline_200 = new dotted_line_series();

        /// <summary>
        /// Holds the VR value for each bar time that had both fields. ClearDataCache empties it,
        /// ReCalculateDicData rebuilds it, and every display method reads from it.
        /// </summary>
        private SortedDictionary<DateTime, double> kdj_dic = new SortedDictionary<DateTime, double>();

        /// <summary>
        /// Inclusive bounds for list_param[0..2], checked in order by is_param_correct. The two
        /// level ranges share the value 150.
        /// </summary>
        private List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>()
        {
            new KeyValuePair<int, int>(1, 300), new KeyValuePair<int, int>(1, 150), new KeyValuePair<int, int>(150, 300),
        };

        public override List<QuoteField> get_need_request_data_ids()
        {
            return this.request_fields;
        }

        /// <summary>
        /// The name is fixed, so any value assigned is discarded.
        /// </summary>
        public override string pack_name
        {
            get { return "VR"; }
            set { }
        }

        public override string display_name
        {
            get { return "VR"; }
            set { }
        }
        

        public CandleVrPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;

            // The two reference lines are added before vr_series.
            parent_canvas.add_series(dotline_100, false);
            parent_canvas.add_series(dotline_200, false);

            parent_canvas.add_series(vr_series,true);

            vr_series.name = "VR";

            list_series.Add(vr_series);

            dotline_100.y_value = 100.0;
            dotline_200.y_value = 200.0;

            parent_canvas.axis_x.family = chart_family.tdi;
            vr_series.family = chart_family.tdi;
            parent_canvas.grid_lines.family = chart_family.tdi;

            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;

            // On a resize, the data is pulled again from the main series, but only when a resize
            // is flagged and the canvas is visible.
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
            // The VR line's data is dropped before the base class clears its own state.
            vr_series.series_data = null;

            base.ClearReDraw();
        }

        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            List<double> close = new List<double>();
            List<double> transaction_volume = new List<double>();
            List<DateTime> kept_time = new List<DateTime>();

            // Walks the bars in time order. A bar missing from dic, or one without both close and
            // transaction_volume, is skipped, so the three lists stay the same length and in step.
            for (int i = 0; i < sorted_time.Count; i++)
            {
                DateTime time_stamp = sorted_time[i];
                if (dic.ContainsKey(time_stamp))
                {
                    Dictionary<Field, FieldValue> fieldValue = dic[time_stamp];

                    if (fieldValue.ContainsKey(QuoteFields.close) && fieldValue.ContainsKey(QuoteFields.transaction_volume))
                    {
                        double closeValue = fieldValue[QuoteFields.close].ValueAsDouble();
                        double transaction_volumeValue = fieldValue[QuoteFields.transaction_volume].ValueAsDouble();
                        close.Add(closeValue);
                        transaction_volume.Add(transaction_volumeValue);
                        kept_time.Add(time_stamp);
                    }
                }
            }
            // The output has one slot per kept bar, not per entry of sorted_time.
            var ret_pop = new double[close.Count];

            // formulas.vr fills ret_pop in place, using list_param[0] as the period (26 by
            // default).
            formulas.vr(close.ToArray(), transaction_volume.ToArray(), ret_pop, list_param[0]);
            // The cache is emptied before it is refilled, so times that no longer have data do not
            // keep old values.
            kdj_dic.Clear();

            // Result i is keyed by the time of the i-th collected bar, so skipped bars do not
            // shift later values.
            for (int i = 0; i < close.Count; i++)
            {
                DateTime time_stamp = kept_time[i];

                kdj_dic[time_stamp] = ret_pop[i];
            }
        }

        public override List<DateTime> GetListDateTime()
        {
            return kdj_dic.Keys.ToList();
        }

        static readonly DoubleCollection cross_line_dashes = new DoubleCollection() { 4, 2, };
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            polyline_series_data pop_series_data = new polyline_series_data();
            DateTime lastTimeStamp = new DateTime(1, 1, 1);

            // The Y range starts at the two levels, for example 100..200 by default, and only
            // widens. Visible values from 80 to 250 give 80..250, while values from 120 to 180
            // leave the range at 100..200.
            double minValue = list_param[1];
            double maxValue = list_param[2];

            bool isValidData = false;

            // The plot start index, bar spacing and bar width are shared by every pack in the same
            // group.
            candle_info ci = candle_instance.get_instance().get_candle_info(m_group_manager_id);

            int visible_count = this.visible_count(true);
            // Example: a start of -3, visible_count 10 and 5 times. Indexes -3..-1 are skipped,
            // 0..4 are drawn, and index 5 ends the loop.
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

                        // last_time_before becomes the previous bar of the last drawn point. At
                        // index 0 it is sorted_time[0] itself.
                        last_time_before = sorted_time[index - 1 >= 0 ? index - 1 : 0];

                        double value = kdj_dic[timeStamp];

                        // NaN values are still added as points. They are only left out of the
                        // range calculation below.
                        pop_series_data.points.Add(new polyline_point(value, timeStamp));

                        if (!double.IsNaN(value))
                        {
                            maxValue = Math.Max(maxValue, value);
                            minValue = Math.Min(minValue, value);

                            isValidData = true;
                        }
                    }
                }

            }
            pop_series_data.stick_interval = ci.interval_width;
            pop_series_data.stick_width = ci.point_width;

            parent_canvas.axis_x.stick_interval = ci.interval_width;
            parent_canvas.axis_x.stick_width = ci.point_width;

            parent_canvas.grid_lines.stick_interval = ci.interval_width;
            parent_canvas.grid_lines.stick_width = ci.point_width;
            // The Y axes and the horizontal grid share one even split into row_count rows, and the
            // X axis uses 8 even columns.
            uint row_count = this.get_y_ratios();

            parent_canvas.axis_y.base_value = 0.0;
            parent_canvas.axis_ya.base_value = 0.0;

            parent_canvas.axes.x_ratios = Misc.average_layout(8);
            parent_canvas.axes.y_ratios = Misc.average_layout(row_count);

            parent_canvas.grid_lines.y_ratios = Misc.average_layout(row_count);

            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);

            // If no visible value is a number, set_single_range is not called and the axes keep
            // their previous range.
            if (isValidData)
            {
                parent_canvas.axis_y.set_single_range(minValue, maxValue);
                parent_canvas.axis_ya.set_single_range(minValue, maxValue);
            }

            // The pen is taken from list_series[0], which is vr_series itself, so the title code
            // can read the current brush from it.
            vr_series.series_pen = list_series[0].series_pen;

            parent_canvas.axis_x.clear();
            vr_series.series_data = pop_series_data;
            // The reference lines are given no point data here. They carry only a y_value.
            dotline_100.series_data = dotline_200.series_data = null;

            return lastTimeStamp;
        }

        public override void UpdateSeriseFromMainSeriesStep2(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            // This runs after the main series update, so the reference lines follow the user's
            // current levels.
            dotline_100.y_value = list_param[1];
            dotline_200.y_value = list_param[2];
        }

        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (kdj_dic.Any())
            {
                DateTime beforeTimeTdi = select_time;
                double tdi = 0;
                double kdj = 0;


                // Both times must have cached values, or the title is not rewritten at all.
                if (kdj_dic.TryGetValue(beforeTimeTdi, out tdi) && kdj_dic.TryGetValue(select_before_date, out tdi))
                {
                    kdj = kdj_dic[beforeTimeTdi];

                    double kdj_before = kdj_dic[select_before_date];

                    SeriesMark mark_kdj = SeriesMark.None;

                    // A NaN on either side fails both comparisons, so the mark stays None.
                    if (kdj > kdj_before)
                    {
                        mark_kdj = SeriesMark.Up;
                    }
                    else if (kdj < kdj_before)
                    {
                        mark_kdj = SeriesMark.Down;
                    }

                    List<summary_value> list_values = new List<summary_value>();

                    // The heading shows all three parameters, for example "VR(26,100,200)".
                    list_values.Add(new summary_value("VR(" + list_param[0].ToString() + "," + list_param[1].ToString() + "," + list_param[2].ToString() + ")",
                                                         BrushKeys.Gray8, SeriesMark.None, "", "", false));

                    if (list_series[0].is_show)
                    {
                        // NaN is shown as "0.00", and other values are shown with two decimals.
                        list_values.Add(new summary_value("VR:" + (double.IsNaN(kdj) ? "0.00" : kdj.ToString("F2")), "vr.vr", mark_kdj, this.vr_series.series_pen.Brush.ToString(), "", false));
                    }
                    // The A and B entries always show the lower and upper levels, even when the VR
                    // line is hidden.
                    list_values.Add(new summary_value("A: " + list_param[1].ToString() + " ", BrushKeys.C1, SeriesMark.None, "", "", false));
                    list_values.Add(new summary_value("B: " + list_param[2].ToString() + " ", BrushKeys.C1, SeriesMark.None, "", "", false));

                    parent_chart_Widget.FillTitleBarContent(list_values, this.GetType());
                }
            }
        }

        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            // This builds the same entries as UpdateTitleData but as label/value pairs. If either
            // time has no cached value, the list comes back empty.
            if (kdj_dic.ContainsKey(date_time) && kdj_dic.ContainsKey(before_time))
            {
                List<KeyValuePair<string, summary_value>> ret = new List<KeyValuePair<string, summary_value>>();

                var tdi = kdj_dic[date_time];
                double tdi_before = kdj_dic[before_time];

                SeriesMark mark_tdi = SeriesMark.None;
                if (tdi > tdi_before)
                {
                    mark_tdi = SeriesMark.Up;
                }
                else if (tdi < tdi_before)
                {
                    mark_tdi = SeriesMark.Down;
                }

                ret.Add(new KeyValuePair<string, summary_value>("VR(" + list_param[0].ToString() + "," + list_param[1].ToString() + "," + list_param[2].ToString() + ")",
                                                                 new summary_value("", BrushKeys.Gray8, SeriesMark.None, "", "", false)));
                // The VR entry is included only while the line is shown. The heading and the A and
                // B entries are always included.
                if (list_series[0].is_show)
                {
                    ret.Add(new KeyValuePair<string, summary_value>("VR:", new summary_value(double.IsNaN(kdj_dic[date_time]) ? "0.00" : kdj_dic[date_time].ToString("F2"), "vr.vr", mark_tdi, this.vr_series.series_pen.Brush.ToString(), "", false)));
                }
                ret.Add(new KeyValuePair<string, summary_value>("A:", new summary_value(list_param[1].ToString(), BrushKeys.C1, SeriesMark.None, "", "", false)));
                ret.Add(new KeyValuePair<string, summary_value>("B:", new summary_value(list_param[2].ToString(), BrushKeys.C1, SeriesMark.None, "", "", false)));

                return ret;
            }

            return new List<KeyValuePair<string, summary_value>>();
        }

        public override void move_to_first_point(bool is_first)
        {
            move_to_first_point(is_first, this.vr_series);
        }

        public override List<int> get_default_param()
        {
            // Period 26, lower level 100, upper level 200, in list_param order.
            return new List<int>() { 26, 100, 200 };
        }

        public override List<int> get_default_show()
        {
            // One show flag per parameter entry.
            return new List<int>() { 1, 1, 1 };
        }

        public override List<string> get_default_color()
        {
            return new List<string>() { "10" };
        }

        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        public override List<string> get_left_param_name()
        {
            return new List<string>() { "计算周期", "下限", "上限" };
        }

        /// <summary>
        /// Example: {26,100,200} passes, since 26 is in 1..300, 100 in 1..150 and 200 in 150..300.
        /// {26,160,200} fails on the lower level, and any list without exactly three entries fails.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count == 3)
            {
                if (load_list_param[0] >= list_min_max[0].Key && load_list_param[0] <= list_min_max[0].Value)
                {
                    if (load_list_param[1] >= list_min_max[1].Key && load_list_param[1] <= list_min_max[1].Value)
                    {
                        if (load_list_param[2] >= list_min_max[2].Key && load_list_param[2] <= list_min_max[2].Value)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
