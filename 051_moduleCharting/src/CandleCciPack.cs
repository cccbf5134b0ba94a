/*
 * Computes a CCI curve from each candle's close, high and low and draws it as a polyline in a
 * minor chart pane. ReCalculateDicData collects the three price series in time order and passes
 * them to formulas.get_cci_data with the period list_param[0]. It stores one result per candle
 * time in kdj_dic. GetSeriesData reads from that cache only the window of candles given by the
 * group's shared candle_info (start index plus visible_count), then sets axis ranges and tick
 * spacing. UpdateTitleData and summary_from_position compare two cached points to build title-bar
 * text with an up or down mark, so all of them find data only after ReCalculateDicData has filled
 * the cache.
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
    public class CandleCciPack : CandleBasePack
    {
        /// <summary>
        /// Gives the base class the fields ReCalculateDicData reads from every candle. The list
        /// instance itself is returned, so a caller that changes it changes this pack's list.
        /// </summary>
        public override List<Field> get_need_request_data_ids()
        {
            return request_fields;
        }

        #region pack
        override public string pack_name { get { return "CCI"; } }
        override public string display_name { get { return "CCI"; } }
        readonly List<Field> pre_request_fields = new List<Field>() { QuoteFields.close, QuoteFields.high, QuoteFields.low };
        readonly List<Field> request_fields = new List<Field>() { QuoteFields.close, QuoteFields.high, QuoteFields.low };
        readonly List<Field> subscription_fields = new List<Field>() { QuoteFields.latest };
        
        #endregion

        public Line dotted_Line = new Line(){Stroke=QuickBrushes.DataWhite};

        polyline_series cci_series = new polyline_series();

        dotted_line_series dotline_100 = new dotted_line_series();
        dotted_line_series dotline_200 = new dotted_line_series();
        
        /// <summary>
        /// Maps a candle time to its CCI value, which may be NaN. Being sorted, its Keys come out
        /// in ascending time order for GetListDateTime.
        /// </summary>
        SortedDictionary<DateTime, double> kdj_dic = new SortedDictionary<DateTime, double>();
        /// <summary>
        /// The one allowed range for the period, 1 to 100 inclusive, read by is_param_correct and
        /// handed out by get_list_min_max.
        /// </summary>
        List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>() { new KeyValuePair<int, int>(1,100)};

        private static readonly DoubleCollection cross_line_dashes = new DoubleCollection() { 4, 2 };

        /// <summary>
        /// Adds the two dotted level lines and then the CCI series to the canvas, with the second
        /// argument true only for the CCI series. It places the levels at +100 and -100, puts the x
        /// axis, grid and series in the minor family, and keeps the group id that GetSeriesData
        /// uses to look up candle_info.
        /// </summary>
        public CandleCciPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
            : base(chart_navi)
        {
            parent_chart_navi = chart_navi;

            parent_canvas.add_series(dotline_100, false);
            parent_canvas.add_series(dotline_200, false);
            parent_canvas.add_series(cci_series, true);

            cci_series.series_pen = QuickPens.vr;
            cci_series.name = "CCI";
            list_series.Add(cci_series);
            dotline_100.y_value = 100;
            dotline_200.y_value = -100;

            parent_canvas.axis_x.family = chart_family.minor;
            parent_canvas.grid_lines.family = chart_family.minor;
            cci_series.family = chart_family.minor;
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;

            // Redraws from the main series on every resize, but only while the canvas is visible,
            // so hidden panes skip the work.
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
        /// Drops the drawn points before the base class clears the rest, so the next draw starts
        /// from an empty series.
        /// </summary>
        public override void ClearReDraw()
        {
            cci_series.series_data = null;
            base.ClearReDraw();
        }

        /// <summary>
        /// Only times that have an entry in dic add a value, so the three lists can be shorter than
        /// sorted_time. All three lists always stay the same length.
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            List<double> list_close = new List<double>();
            List<double> list_high = new List<double>();
            List<double> list_low= new List<double>();
            for (int i = 0; i < sorted_time.Count; i++)
            {
                DateTime time_ticks = sorted_time[i];
                if (dic.ContainsKey(time_ticks))
                {
                    // The indexer on the inner dictionary throws KeyNotFoundException if a candle
                    // lacks close, high or low.
                    double close = dic[time_ticks][QuoteFields.close].ValueAs<double>();
                    double high = dic[time_ticks][QuoteFields.high].ValueAs<double>();
                    double low = dic[time_ticks][QuoteFields.low].ValueAs<double>();
                    list_close.Add(close);
                    list_high.Add(high);
                    list_low.Add(low);

                }
               
            }
            var wr = new double[list_close.Count];
            formulas.get_cci_data(list_close.ToArray(), list_high.ToArray(), list_low.ToArray(), wr, list_param[0]);
            // Emptied before the refill, so times that were cached earlier but are absent from
            // this run drop out.
            kdj_dic.Clear();
            // Results are stored by position: the i-th computed value goes to sorted_time[i].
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
            // Stays as DateTime.MinValue and is returned as is when no time in the visible window
            // has a cached value.
            DateTime last_time = new DateTime(1,1,1);
            // The y range starts as 100 to 200 and only ever widens. For example, visible values
            // from -50 to 80 give min(100,-50) = -50 and max(200,80) = 200, so the axis becomes
            // -50 to 200.
            double min_wr = 100.0f;
            double max_wr = 200.0f;
            bool get_time = false;
            candle_info info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            int visible_count = this.visible_count();
            // Walks the visible window. The break stops the loop when the window runs past the
            // last known time.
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
                    // The index is clamped to 0, so for the first candle the "before" time is that
                    // candle's own time.
                    last_time_before = sorted_time[i - 1 < 0 ? 0 : i - 1];
                    double wr_value = kdj_dic[ticks];
                    
                    // NaN values are still added as points, but the check below keeps them out of
                    // the axis range.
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
            // Splits the x axis into 8 equal parts and the y axis and grid into get_y_ratios()
            // parts, and gives the grid one x division.
            parent_canvas.axes.x_ratios = Misc.average_layout(8);
            parent_canvas.axes.y_ratios = Misc.average_layout(ypoint);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(ypoint);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);
            // The axis range is set only when at least one visible value is not NaN. Otherwise
            // set_single_range is not called.
            if (get_time)
            {
                parent_canvas.axis_y.set_single_range(min_wr, max_wr);
                parent_canvas.axis_ya.set_single_range(min_wr, max_wr);
            }
            cci_series.series_pen = list_series[0].series_pen;
            parent_canvas.axis_x.clear();
            cci_series.series_data = data;
            // Both level lines are given null data on every draw.
            dotline_100.series_data = null;
            dotline_200.series_data = null;
            return last_time;
        }

        /// <summary>
        /// Acts only when both times are cached; kdj_value serves only as the lookup target. The
        /// shown value comes from select_time. The mark is up when that value is greater than the
        /// value at select_before_date and down when it is smaller. It is none when they are equal
        /// or either is NaN, because comparisons with NaN are false.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (kdj_dic.Any())
            {
                var time = select_time;
                var kdj_value = 0.0;
                var wr_before = 0.0;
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
                    List<summary_value> target = new List<summary_value>();
                    // The heading shows the period, for example "CCI(14)" with the default
                    // parameter.
                    target.Add(new summary_value("CCI(" + list_param[0].ToString() + ")", "Brush.SecurityName", SeriesMark.none, "", ""));
                    if (list_series[0].is_show)
                    {
                        // NaN shows as "0.00"; any other value is shown with two decimals, so
                        // 123.456 becomes "123.46".
                        target.Add(new summary_value("CCI:" + (double.IsNaN(wr_before) ? "0.00" : (wr_before.ToString("F2"))), "vr.vr", mark, cci_series.series_pen.Brush.ToString(), ""));
                    }
                    parent_chart_Widget.FillTitleBarContent(target, this.GetType());
                }
            }
        }
        
        /// <summary>
        /// Uses the same comparison as UpdateTitleData but returns label/value pairs. It returns an
        /// empty list when either time is missing from the cache.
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
                result.Add(new KeyValuePair<string, summary_value>("CCI(" + list_param[0].ToString() + ")", new summary_value("", "Brush.SecurityName", SeriesMark.none, "", "")));
                if (list_series[0].is_show)
                {
                    result.Add(new KeyValuePair<string, summary_value>("CCI:", new summary_value(double.IsNaN(kdj_dic[date_time]) ? "0.00" : kdj_dic[date_time].ToString("F2"), "vr.vr", mark, cci_series.series_pen.Brush.ToString(), "")));
                }

                return result;
            }
            else
            {
                return new List<KeyValuePair<string, summary_value>>();
            }
        }


        /// <summary>
        /// Hands the CCI series to the base overload.
        /// </summary>
        override public void move_to_first_point(bool is_first)
        {
            move_to_first_point(is_first, cci_series);   
        }

        /// <summary>
        /// The default period of 14 lies within the allowed range of 1 to 100.
        /// </summary>
        override public List<int> get_default_param()
        {
            return new List<int>() { 14 };
        }
        override public List<int> get_default_show()
        {
            return new List<int>() { 1 };
        }
        override public List<string> get_default_color()
        {
            return new List<string>() { "9" };
        }

        override public List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }
        override public List<string> get_left_param_name()
        {
            // The label shown for the single parameter.
            return new List<string>() { "计算周期" };
        }

        /// <summary>
        /// Checks only the first element, with inclusive bounds: 1 and 100 pass, while 0 and 101
        /// fail. An empty list makes the indexer throw ArgumentOutOfRangeException.
        /// </summary>
        override public bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param[0] < list_min_max[0].Key)
            {
                return false;
            }
            if (load_list_param[0] > list_min_max[0].Value)
            {
                return false;
            }
            return true;
        }
    }
}
