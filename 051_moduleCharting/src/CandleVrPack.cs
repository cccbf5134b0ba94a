/*
 * Computes a VR curve from each candle's close and transaction volume and draws it in a minor
 * chart pane, together with two dotted level lines. ReCalculateDicData collects both series in
 * time order and passes them to formulas.vr with the period list_param[0], caching one value per
 * candle time in kdj_dic. GetSeriesData plots the visible window given by the group's shared
 * candle_info, starting the y range from the two levels list_param[1] and list_param[2].
 * UpdateSeriseFromMainSeriesStep2 moves the dotted lines to those same levels. UpdateTitleData and
 * summary_from_position report the value, its up or down mark, and both levels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Sdk;
using System.Windows.Media;
using Weldalio.Sdk.Misc;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Weldalio.Core;

namespace Module.Charting
{
    public class CandleVrPack : CandleBasePack
    {
        /// <summary>
        /// Gives the base class the fields ReCalculateDicData reads from every candle. The same
        /// list instance is returned on every call.
        /// </summary>
        public override List<Field> get_need_request_data_ids()
        {
            return request_fields;
        }

        #region pack
        override public string pack_name { get { return "VR"; } }
        override public string display_name { get { return "VR"; } }
        readonly List<Field> pre_request_fields = new List<Field>() { QuoteFields.close, QuoteFields.transaction_volume };
        readonly List<Field> request_fields = new List<Field>() { QuoteFields.close, QuoteFields.transaction_volume };
        readonly List<Field> subscription_fields = new List<Field>() { QuoteFields.latest };
        
        #endregion

        public Line dotted_Line = new Line() { Stroke = Brushes.White };

        polyline_series vr_series = new polyline_series();

        dotted_line_series dotline_100 = new dotted_line_series();
        dotted_line_series dotline_200 = new dotted_line_series();
        
        /// <summary>
        /// Maps a candle time to its VR value, which may be NaN. Sorted keys let GetListDateTime
        /// return times in ascending order.
        /// </summary>
        SortedDictionary<DateTime, double> kdj_dic = new SortedDictionary<DateTime, double>();
        /// <summary>
        /// Inclusive ranges for the period (1 to 300), level A (1 to 150) and level B (150 to 300).
        /// Because A can be at most 150 and B at least 150, any parameter set that passes
        /// is_param_correct has A no greater than B.
        /// </summary>
        List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>() { new KeyValuePair<int, int>(1,300), new KeyValuePair<int, int>(1,150), new KeyValuePair<int, int>(150,300) };

        private static readonly DoubleCollection cross_line_dashes = new DoubleCollection() { 4, 2 };

        /// <summary>
        /// Adds both dotted lines and then the VR series to the canvas, with the second argument
        /// true only for VR. It sets up the minor family and keeps the group id that GetSeriesData
        /// uses to look up candle_info.
        /// </summary>
        public CandleVrPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
            : base(chart_navi)
        {
            parent_chart_navi = chart_navi;

            parent_canvas.add_series(dotline_100, false);
            parent_canvas.add_series(dotline_200, false);
            parent_canvas.add_series(vr_series, true);

            vr_series.name = "VR";
            list_series.Add(vr_series);
            vr_series.series_pen = QuickPens.vr;
            dotline_100.y_value = 100;
            // Starting levels only; UpdateSeriseFromMainSeriesStep2 replaces them with
            // list_param[1] and list_param[2].
            dotline_200.y_value = 200;

            parent_canvas.axis_x.family = chart_family.minor;
            vr_series.family = chart_family.minor;
            parent_canvas.grid_lines.family = chart_family.minor;
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
            // Redraws on every resize, but only while the canvas is visible.
            parent_canvas.SizeChanged += delegate(object sender, SizeChangedEventArgs e)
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

        /// <summary>
        /// Clears the drawn points before the base class does its own clearing.
        /// </summary>
        public override void ClearReDraw()
        {
            vr_series.series_data = null;

            base.ClearReDraw();
        }

        /// <summary>
        /// Times missing from dic are skipped, so both lists can be shorter than sorted_time,
        /// though they always stay the same length. A candle that lacks close or transaction_volume
        /// makes the inner indexer throw KeyNotFoundException.
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            List<double> list_close = new List<double>();
            List<double> list_tranv = new List<double>();
            for (int i = 0; i < sorted_time.Count; i++)
            {
                DateTime time_ticks = sorted_time[i];
                if (dic.ContainsKey(time_ticks))
                {
                    double close = dic[time_ticks][QuoteFields.close].ValueAs<double>();
                    double tranv = dic[time_ticks][QuoteFields.transaction_volume].ValueAs<double>();

                    list_close.Add(close);
                    list_tranv.Add(tranv);

                }
                
            }
            var wr = new double[list_close.Count];
            formulas.vr(list_close.ToArray(), list_tranv.ToArray(), wr, list_param[0]);
            // Emptied first so that only this run's times remain. The i-th result is then stored
            // under sorted_time[i].
            kdj_dic.Clear();
            for (int i = 0; i < list_close.Count; i++)
            {
                DateTime ticks = sorted_time[i];
                kdj_dic[ticks] = wr[i];
            }
        }

        public override List<DateTime> GetListDateTime()
        {
            return kdj_dic.Keys.ToList();
        }

        public override DateTime GetSeriesData(List<DateTime> sorted_time,ref DateTime last_time_before)
        {
            polyline_series_data data = new polyline_series_data();
            // Returned unchanged, as DateTime.MinValue, when no visible time has a cached value.
            DateTime last_time = new DateTime(1,1,1);
            // The y range starts at the two levels and only widens. With levels 100 and 200 and
            // visible values from 40 to 260, the range becomes 40 to 260; with values from 120 to
            // 180, it stays 100 to 200.
            double min_wr = list_param[1];
            double max_wr = list_param[2];
            bool get_time = false;
            candle_info info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            int visible_count = this.visible_count();
            for (int i = info.m_plot_start_index; i < info.m_plot_start_index + visible_count; i++)
            {
                if (i > sorted_time.Count - 1)
                {
                    break;
                }
                DateTime ticks = sorted_time[i];

                if (kdj_dic.ContainsKey(ticks))
                {
                    last_time = ticks;
                    // Clamped at 0, so the first candle counts as its own predecessor.
                    last_time_before = sorted_time[i - 1 < 0 ? 0 : i - 1];
                    double wr_value = kdj_dic[ticks];
                    
                    // NaN values are still plotted as points, but they do not move the range.
                    data.points.Add(new polyline_point(wr_value, ticks));
                    if (!double.IsNaN(wr_value))
                    {
                        max_wr = Math.Max(max_wr, wr_value);
                        min_wr = Math.Min(min_wr, wr_value);
                        get_time = true;
                    }
                   
                }
            }

            data.stick_interval = info.interval_width;
            data.stick_width = info.point_width;

            parent_canvas.axis_x.stick_interval = info.interval_width;
            parent_canvas.axis_x.stick_width = info.point_width;

            parent_canvas.grid_lines.stick_interval = info.interval_width;
            parent_canvas.grid_lines.stick_width = info.point_width;

            var ypoint = get_y_ratios();

            parent_canvas.axis_y.base_value = 0;
            parent_canvas.axis_ya.base_value = 0;
            parent_canvas.axes.x_ratios = Misc.average_layout(8);
            parent_canvas.axes.y_ratios = Misc.average_layout(ypoint);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(ypoint);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);
            // Without at least one non-NaN value in the window, set_single_range is not called.
            if (get_time)
            {
                parent_canvas.axis_y.set_single_range(min_wr, max_wr);
                parent_canvas.axis_ya.set_single_range(min_wr, max_wr);
            }
            vr_series.series_pen = list_series[0].series_pen;
            parent_canvas.axis_x.clear();
            vr_series.series_data = data;
            dotline_100.series_data = null;
            dotline_200.series_data = null;
            return last_time;
        }

        /// <summary>
        /// Moves the dotted lines to the current A and B parameters, so they follow parameter
        /// edits.
        /// </summary>
        override public void UpdateSeriseFromMainSeriesStep2(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            dotline_100.y_value = list_param[1];
            dotline_200.y_value = list_param[2];
             
        }
        

        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (kdj_dic.Any())
            {
                List<summary_value> target = new List<summary_value>();
                var time = select_time;
                var kdj_value = 0.0;
                var wr_before = 0.0;
                // Both times must be cached. The value shown comes from select_time, and the mark
                // is up or down depending on whether it is greater or smaller than the value at
                // select_before_date. It is none when they are equal or either is NaN.
                if (kdj_dic.TryGetValue(time, out kdj_value)
                    && kdj_dic.TryGetValue(select_before_date, out kdj_value))
                {

                    
                    
                    wr_before = kdj_dic[time];
                    var current_wr = kdj_dic[select_before_date];
                    SeriesMark mark = SeriesMark.none;
                    if (wr_before > current_wr)
                    {
                        mark = SeriesMark.up;
                    }
                    else if (wr_before < current_wr)
                    {
                        mark = SeriesMark.down;
                    }
                    
                    // The heading lists all three parameters, for example "VR(26,100,200)" with
                    // the defaults.
                    target.Add(new summary_value("VR(" + list_param[0].ToString() + "," + list_param[1].ToString() + "," + list_param[2].ToString() + ")", "Brush.SecurityName", SeriesMark.none, "", ""));
                    if (list_series[0].is_show)
                    {
                        // NaN shows as "0.00"; any other value is shown with two decimals.
                        target.Add(new summary_value("VR:" + (double.IsNaN(wr_before) ? "0.00" : (wr_before.ToString("F2"))), "vr.vr", mark, vr_series.series_pen.Brush.ToString(), ""));
                    }
                    
                    // Levels A and B are always added, even when the VR line itself is hidden.
                    target.Add(new summary_value("A: " + list_param[1].ToString() + " ", "Brush.TextHighlight", SeriesMark.none, "", ""));
                    target.Add(new summary_value("B: " + list_param[2].ToString() + " ", "Brush.TextHighlight", SeriesMark.none, "", ""));
                    parent_chart_Widget.FillTitleBarContent(target, this.GetType());

                }

                

            }
        }
        
        /// <summary>
        /// Same comparison and entries as UpdateTitleData, returned as label/value pairs. It
        /// returns an empty list if either time is missing.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            if (kdj_dic.ContainsKey(date_time) && kdj_dic.ContainsKey(before_time))
            {
                List<KeyValuePair<string, summary_value>> result = new List<KeyValuePair<string, summary_value>>();
                double wr_before = kdj_dic[date_time];
                double current_wr = kdj_dic[before_time];
                SeriesMark mark = SeriesMark.none;
                if (wr_before > current_wr)
                {
                    mark = SeriesMark.up;
                }
                else if (wr_before < current_wr)
                {
                    mark = SeriesMark.down;
                }
                result.Add(new KeyValuePair<string, summary_value>("VR(" + list_param[0].ToString() + "," + list_param[1].ToString() + "," + list_param[2].ToString() + ")", new summary_value("", "Brush.SecurityName", SeriesMark.none, "", "")));
                if (list_series[0].is_show)
                {
                    result.Add(new KeyValuePair<string, summary_value>("VR:", new summary_value(double.IsNaN(kdj_dic[date_time]) ? "0.00" : kdj_dic[date_time].ToString("F2"), "vr.vr", mark, vr_series.series_pen.Brush.ToString(), "")));
                }
                result.Add(new KeyValuePair<string, summary_value>("A:", new summary_value(list_param[1].ToString(), "Brush.TextHighlight", SeriesMark.none, "", "")));
                result.Add(new KeyValuePair<string, summary_value>("B:", new summary_value(list_param[2].ToString(), "Brush.TextHighlight", SeriesMark.none, "", "")));
                return result;
            }
            else
            {
                return new List<KeyValuePair<string, summary_value>>();
            }
        }

        /// <summary>
        /// Hands the VR series to the base overload.
        /// </summary>
        override public void move_to_first_point(bool is_first)
        {
            move_to_first_point(is_first, vr_series);
        }

        override public List<int> get_default_param()
        {
            // Defaults for period, A and B; each lies within its range in list_min_max.
            return new List<int>() { 26, 100, 200 };
        }

        override public List<int> get_default_show()
        {
            return new List<int>() { 1, 1, 1 };
        }
        override public List<string> get_default_color()
        {
            return new List<string>() { "6" };
        }

        override public List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }
        override public List<string> get_left_param_name()
        {
            return new List<string>() { "计算周期", "下限", "上限" };
        }
        /// <summary>
        /// Requires exactly three parameters and checks each one against its inclusive range in
        /// list_min_max. For example, {26,150,150} passes, while {26,151,200} fails on A.
        /// </summary>
        override public bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count != 3)
            {
                return false;
            }

            if (load_list_param[0] < list_min_max[0].Key)
            {
                return false;
            }
            if (load_list_param[0] > list_min_max[0].Value)
            {
                return false;
            }

            if (load_list_param[1] < list_min_max[1].Key)
            {
                return false;
            }
            if (load_list_param[1] > list_min_max[1].Value)
            {
                return false;
            }
            if (load_list_param[2] < list_min_max[2].Key)
            {
                return false;
            }
            if (load_list_param[2] > list_min_max[2].Value)
            {
                return false;
            }

            return true;
        }
    }
}
