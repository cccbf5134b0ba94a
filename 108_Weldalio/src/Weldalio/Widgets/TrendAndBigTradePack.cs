/*
 * Draws a MACD sub-chart under an intraday trend chart. It takes the latest-price sequence that
 * the group's main trend pack has already cached and runs it through the shared DIFF/DEA/MACD
 * formula with three user parameters. The results go to two line series and a zero-based column
 * series. The pre-request handler picks the number format and lays out the axes from the main
 * pack's cached quote fields. The request handler then computes the indicator, sets a Y range that
 * is symmetric around zero, and refreshes the title bar. Each computed point is also kept in a
 * time-keyed dictionary, which the title bar and the mouse summary read so that the text matches
 * the plotted values.
 */
using Weldalio.DataModel.Business;
using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Sdk;
using System.Linq;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    public  class TrendAndBigTradePack : TrendBasePack
    {
        /// <summary>
        /// Quote fields this pack asks for before the main request; the values themselves are read
        /// from the main pack's shared cache, not from a reply to this pack.
        /// </summary>
        private readonly List<QuoteField> pre_request_fields = new List<QuoteField> { QuoteFields.prev_close, QuoteFields.transaction_volume };
        
        public override List<QuoteField> get_pre_request_fields()
        {
            return pre_request_fields;
        }
        /// <summary>
        /// Empty because the price history comes from the group's main pack cache in
        /// update_request_reply_from_main_series.
        /// </summary>
        private readonly List<Field> request_fields = new List<Field> {  };
 
        public override List<Field> get_request_fields()
        {
            return request_fields;
        }

        private readonly List<Field> subscription_fields = new List<Field>() { QuoteFields.latest };

        /// <summary>
        /// Both names are fixed; the setters discard whatever is assigned.
        /// </summary>
        public override string pack_name { get => "MACD"; set { } }
        public override string display_name { get => "MACD"; set { } }

        /// <summary>
        /// Number format for axis labels and title values.
        /// update_pre_request_reply_from_main_series switches it to four decimals for foreign
        /// markets and three otherwise.
        /// </summary>
        string format_string = "F3";

        /// <summary>
        /// Inclusive bounds for each parameter, in the same order as get_default_param. The
        /// defaults 12, 26 and 9 fall inside 5–40, 10–200 and 2–40.
        /// </summary>
        List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>() { new KeyValuePair<int, int>(5, 40), new KeyValuePair<int, int>(10, 200), new KeyValuePair<int, int>(2, 40) };

        polyline_series dea_series = new polyline_series();
        polyline_series diff_series = new polyline_series();
        /// <summary>
        /// Zero mode makes each column rise or fall from the zero line, which suits MACD values of
        /// either sign.
        /// </summary>
        column_series macd_series = new column_series() { is_zero_mode = true };
        /// <summary>
        /// Added to the canvas, but every update assigns it a new, empty data object.
        /// </summary>
        auction_series bid_series = new auction_series();
        /// <summary>
        /// Indicator values per point time, with MACD stored in k_value, DIFF in d_value and DEA in
        /// j_value. The title bar and summary lookups rely on this mapping.
        /// </summary>
        SortedDictionary<DateTime, kdj_item_data> kdj_dic = new SortedDictionary<DateTime, kdj_item_data>();

        public TrendAndBigTradePack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            // Every series must be on the canvas before it can be plotted; the second argument is
            // true only for the DEA series.
            parent_canvas.add_series(dea_series, true);
            parent_canvas.add_series(diff_series, false);
            parent_canvas.add_series(macd_series, false);

            parent_canvas.add_series(bid_series, false);

            diff_series.name = "DIFF";
            dea_series.name = "DEA";
            // The order matters: list_series[0] is read as DIFF and list_series[1] as DEA for pens
            // and visibility in the update, title and summary code.
            list_series.Add(diff_series);
            list_series.Add(dea_series);


            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;

            bid_series.grid_lines_y_ratios = 3;
            bid_series.type = 2;//飘窗模式

            // Resizing changes how many horizontal grid bands fit, so the Y layout is recomputed
            // and everything is replotted. Hidden canvases are skipped.
            parent_canvas.SizeChanged += (sender, e) =>
                                     {
                                         if (parent_canvas.IsVisible)
                                         {
                                             cal_y_axis_count();
                                             parent_canvas.re_plot_all_serieses();
                                         }
                                     };
        }

        /// <summary>
        /// Empties the plotted data and the lookup dictionary together so the title bar cannot show
        /// values for points that are no longer drawn.
        /// </summary>
        public override void ClearPoints()
        {
            dea_series.OnlyClearSeries_data();
            diff_series.OnlyClearSeries_data();
            macd_series.OnlyClearSeries_data();

            bid_series.OnlyClearSeries_data();
            kdj_dic.Clear();
        }





        /// <summary>
        /// Short period, long period and signal period, passed in this order as list_param[0..2] to
        /// the MACD formula.
        /// </summary>
        public override List<int> get_default_param()
        {
           return new List<int> { 12, 26, 9 };
        }

        public override List<int> get_default_show()
        {
            return new List<int> { 1, 1, 1 };
        }
        public override List<string> get_default_color()
        {
            return new List<string> { "15", "7"};
        }
        public override List<string> get_left_param_name()
        {
            return new List<string> { "短周期", "长周期", "移动平均周期" };
        }

        public override  List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }
        /// <summary>
        /// Accepts only exactly three values, each inside its list_min_max range. For example,
        /// {12,26,9} passes, {4,26,9} fails the first lower bound and {12,26} fails the count
        /// check.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if(load_list_param.Count!=3)
                return false;
            if (load_list_param[0] < list_min_max[0].Key)
                return false;
            if (load_list_param[0] > list_min_max[0].Value)
                return false;

            if (load_list_param[1] < list_min_max[1].Key)
                return false;
            if (load_list_param[1] > list_min_max[1].Value)
                return false;

            if (load_list_param[2] < list_min_max[2].Key)
                return false;
            if (load_list_param[2] > list_min_max[2].Value)
                return false;

            return true;
        }

        public override void DoThemeColorChanged()
        {
            bid_series.DoThemeColorChanged();
            macd_series.DoThemeColorChanged();
        }
        /// <summary>
        /// Prepares format and axes only. The indicator itself is computed later in
        /// update_request_reply_from_main_series.
        /// </summary>
        public override void update_pre_request_reply_from_main_series(bool is_lastest_update, bool is_need_re_cal)
        {
            if (_security.Market.IsOneOfForeign())
            {
                format_string = "F4";
            }
            else
            {
                format_string = "F3";
            }

            // The group is found by the id given to the constructor. If it is missing, has no main
            // pack, or that pack has an empty pre-request cache, nothing is changed.
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out GroupGather group_data))
            {
                if (group_data.main_serise == null)
                {
                    return;
                }
                var trend_pre_request_cache_dic = (group_data.main_serise as TrendBasePack).group_trend_pre_request_cache_dic;
                if (trend_pre_request_cache_dic == null || trend_pre_request_cache_dic.Count == 0)
                {
                    return;
                }
                var fd = trend_pre_request_cache_dic;
                double prev_close = fd[QuoteFields.prev_close].ValueAsDouble();
                // A NaN previous close clears the Y range and replots the axes.
                if (double.IsNaN(prev_close))
                {
                    parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);
                    parent_canvas.axes.replot();
                }
                double highest = fd[QuoteFields.high].ValueAsDouble();
                double lowest = fd[QuoteFields.low].ValueAsDouble();

                // The last X label is shown except for foreign markets.
                parent_canvas.axis_x.show_last = true;

                // Splits the X axis into four equal label segments.
                parent_canvas.axes.x_ratios = Misc.average_layout(4);
                if (_security.Market.IsOneOfForeign())
                {
                    parent_canvas.axis_x.show_last = false;

                }
                cal_y_axis_count();

                parent_canvas.axis_x.family = family;
                // Makes the secondary Y axis the same object as the primary one, so later format
                // changes reach both.
                parent_canvas.axis_ya = parent_canvas.axis_y;
            }
        }


        /// <summary>
        /// Rebuilds all indicator data from the main pack's cached trend reply and replaces the
        /// series data in one pass.
        /// </summary>
        public override void update_request_reply_from_main_series(bool is_lastest_update, bool is_need_re_cal)
        {
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out GroupGather group_data))
            {
                if (group_data.main_serise == null)
                {
                    return;
                }
                TrendReplyData trend_data = (group_data.main_serise as TrendBasePack).group_trend_data_cache_dic;

             
                // Copies the main pack's has_jihe flag, and with it the width of jihe_area used in
                // the mouse-ratio arithmetic, so both charts keep matching plot areas.
                if (is_need_actuion)
                {
                    parent_canvas.has_jihe = (group_data.main_serise as TrendAndMaPack).parent_canvas.has_jihe;
                }

                // Cleared before rebuilding, so times from an earlier reply do not linger.
                kdj_dic.Clear();
                var kdj_series_data = new polyline_series_data();
                // Missing or bad data leaves one NaN point, timed now, shared by all three series,
                // and an empty auction series; the title bar is not refreshed on this path.
                if (trend_data == null || trend_data.IsBad())
                {
                    kdj_series_data.points.Clear();
                    kdj_series_data.points.Add(new polyline_point(double.NaN, DateTime.Now));

                    dea_series.series_data = kdj_series_data;
                    diff_series.series_data = kdj_series_data;
                    macd_series.series_data = kdj_series_data;
                    bid_series.series_data = new acuction_series_data();
                    return;
                }
                // X scales, multi-day settings and grid count are taken from the main pack so this
                // chart lines up with it point for point.
                parent_canvas.axis_x.set_scales((group_data.main_serise as TrendBasePack).trend_asix_scales);
                parent_canvas.axis_x.is_mulity_trend = (group_data.main_serise as TrendAndMaPack).parent_canvas.axis_x.is_mulity_trend;
                parent_canvas.axis_x.mulity_count = (group_data.main_serise as TrendAndMaPack).parent_canvas.axis_x.mulity_count;
                parent_canvas.grid_lines.set_axis_count(parent_canvas.axis_x.get_count());
                {
                    // Trading-session boundaries are set only for a single-day view.
                    if (!parent_canvas.axis_x.is_mulity_trend || parent_canvas.axis_x.mulity_count == 1)
                    {
                        parent_canvas.axis_x.set_trading_session_collection(_security.Market.Info.TradeTime);
                    }
                }


                var differ_macd_series_data = new polyline_series_data();
                var dea_macd_series_data = new polyline_series_data();
                var macd_macd_series_data = new column_series_data();

                List<double> close_list = new List<double>();

                foreach (TrendReplyDataItem item in trend_data.data)
                {
                    double latest = item.field_values[QuoteFields.latest].ValueAsDouble();

                    // Points are created with placeholder zeros and their times first; the values
                    // are filled in after the formula has run over the whole sequence.
                    kdj_series_data.points.Add(new polyline_point(0, item.date_time));
                    differ_macd_series_data.points.Add(new polyline_point(0, item.date_time));
                    macd_macd_series_data.points.Add(new column_point(0, 0, item.date_time, ""));
                    close_list.Add(latest);
                }
                double[] data_close_arr = close_list.ToArray();
                double[] data_idf = new double[close_list.Count];
                double[] data_dea = new double[close_list.Count];
                double[] data_macd = new double[close_list.Count];
                // Output arrays are sized to the input count so index i matches across the close
                // list, the three outputs and the three point lists.
                Sdk.Misc.formulas.diff_dea_macd(false, data_close_arr, data_close_arr, list_param[0], list_param[1], list_param[2], data_idf, data_dea, data_macd, null, 3);

                for (int i = 0; i < close_list.Count; i++)
                {
                    kdj_series_data.points[i].value = data_dea[i];
                    differ_macd_series_data.points[i].value = data_idf[i];

                    macd_macd_series_data.points[i].begin_value = 0;
                    // Each column spans from 0 to the MACD value, and close_price carries the same
                    // value.
                    macd_macd_series_data.points[i].close_price = macd_macd_series_data.points[i].end_value = data_macd[i];

                    kdj_item_data kdj = new kdj_item_data() { k_value = data_macd[i], d_value = data_idf[i], j_value = data_dea[i] };
                    // Keyed by point time; a duplicate time keeps the last value written.
                    kdj_dic[kdj_series_data.points[i].date_time] = kdj;
                }

                // The overall extreme across DEA, DIFF and MACD decides the axis span.
                double max = Math.Max(Math.Max(kdj_series_data.highest, differ_macd_series_data.highest), macd_macd_series_data.highest);
                double min = Math.Min(Math.Min(kdj_series_data.lowest, differ_macd_series_data.lowest), macd_macd_series_data.lowest);
                
                // A symmetric span keeps zero centred. Example: max 0.05 and min -0.08 give 0.08,
                // which becomes 0.081 for a domestic market and 0.088 for a foreign one. NaN is
                // treated as 0.
                double pre_close = Math.Max(Math.Abs(max), Math.Abs(min));

                pre_close = double.IsNaN(pre_close) ? 0 : pre_close;

                if (_security.Market.IsOneOfForeign())
                {
                    pre_close = pre_close + pre_close / 10.0;
                }
                else
                {
                    pre_close = pre_close + 0.001;
                }

                parent_canvas.axis_y.base_value = 0;
                parent_canvas.axis_y.set_single_range(-pre_close, pre_close);
                parent_canvas.axis_ya.format_string = format_string;
                parent_canvas.axis_y.format_string = format_string;

                // Pens come from list_series, where index 1 is DEA and index 0 is DIFF, matching
                // the constructor's order.
                dea_series.series_pen = list_series[1].series_pen;
                
                dea_series.series_data = kdj_series_data;
                
                diff_series.series_pen = list_series[0].series_pen;
                diff_series.series_data = differ_macd_series_data;
                
                macd_series.series_data = macd_macd_series_data;

                bid_series.series_data = new acuction_series_data(); ;

                // Runs after the series are replaced so the title shows the new values.
                UpdateTitleData();
            }
        }

        /// <summary>
        /// Fits about one grid band per 30 pixels of height, rounded down to an even count.
        /// Example: a plot height of 200 gives floor(100/30)=3, times 2, so 6 bands. A height of 50
        /// gives 0, which is raised to 1.
        /// </summary>
        private void cal_y_axis_count()
        {
            uint num = (uint)Math.Floor((parent_canvas.plot_area.Height / 2) / 30)*2;
            if (num < 1)
                num = 1;
            parent_canvas.axes.y_ratios = Misc.average_layout(num);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(num);
        }

        /// <summary>
        /// Writes the MACD header and the current values with up/down/flat marks into the group's
        /// title bar. The values come from the point under the last mouse position, or from the
        /// last point when nothing is found there.
        /// </summary>
        public void UpdateTitleData()
        {
            try
            {
                ChartGroupWidget cgw = parent_chart_navi.get_nearest_parent_with_type<ChartGroupWidget>();
                // With the cross line shown and the mouse inside the grid, the title is left as it
                // is.
                if (cgw.menu_is_show_cross_line && !cgw.is_out_chart_grid())
                {
                    return;
                }

                // Converts the mouse X from summary_from_position into a 0..1 fraction of the plot
                // width, after removing the jihe and Y-axis areas to its left.
                double ratio = (double)(pre_mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;
                if (cgw.is_out_chart_grid())
                {
                    // Outside the grid the ratio is pinned to 1, the right edge.
                    ratio = 1;
                }
                if (kdj_dic.ContainsKey(parent_canvas.axis_x.ratio_to_value(ratio)))
                {
                    DateTime time = parent_canvas.axis_x.ratio_to_value(ratio);
                    int index = parent_canvas.axis_x.value_to_index(time);
                    // The previous index is clamped at 0. On the first point, the previous time
                    // equals the current one, so all three marks come out flat.
                    index = index - 1 >= 0 ? index - 1 : 0;
                    DateTime pre_time = parent_canvas.axis_x.index_to_value(index);
                    if (!kdj_dic.ContainsKey(time) || !kdj_dic.ContainsKey(pre_time))
                    {
                        return;
                    }
                    double macd1 = kdj_dic[time].k_value;
                    double diff1 = kdj_dic[time].d_value;
                    double dea1 = kdj_dic[time].j_value;

                    double macd2 = kdj_dic[pre_time].k_value;
                    double diff2 = kdj_dic[pre_time].d_value;
                    double dea2 = kdj_dic[pre_time].j_value;
                    // Each mark compares the current value with the previous point's: higher is
                    // raise, lower is down, equal or NaN is base.
                    SeriesMark macd_trend = SeriesMark.tick_base;
                    if (macd1 > macd2)
                    {
                        macd_trend = SeriesMark.tick_raise;
                    }
                    else if (macd1 < macd2)
                    {
                        macd_trend = SeriesMark.tick_down;
                    }
                    SeriesMark diff_trend = SeriesMark.tick_base;
                    if (diff1 > diff2)
                    {
                        diff_trend = SeriesMark.tick_raise;
                    }
                    else if (diff1 < diff2)
                    {
                        diff_trend = SeriesMark.tick_down;
                    }
                    SeriesMark dea_trend = SeriesMark.tick_base;
                    if (dea1 > dea2)
                    {
                        dea_trend = SeriesMark.tick_raise;
                    }
                    else if (dea1 < dea2)
                    {
                        dea_trend = SeriesMark.tick_down;
                    }

                    List<summary_value> list_kdj = new List<summary_value>();
                    // The header shows the active parameters, for example "MACD(12,26,9)".
                    list_kdj.Add(new summary_value("MACD(" + list_param[0].ToString() + "," + list_param[1].ToString() + "," + list_param[2].ToString() + ")", BrushKeys.Gray8, SeriesMark.tick_base));
                    // NaN is shown as "0.00". A positive MACD gets the rise brush, while zero and
                    // negative values get the fall brush.
                    list_kdj.Add(new summary_value("MACD:" + (double.IsNaN(kdj_dic[time].k_value) ? "0.00" : kdj_dic[time].k_value.ToString(format_string)), kdj_dic[time].k_value > 0 ? BrushKeys.DataRise : BrushKeys.DataFall, macd_trend));
                    // The DIFF and DEA entries appear only while their series is visible.
                    if (list_series[0].is_show)
                    {
                        list_kdj.Add(new summary_value("DIFF:" + (double.IsNaN(kdj_dic[time].d_value) ? "0.00" : kdj_dic[time].d_value.ToString(format_string)), BrushKeys.DataUnchanged, diff_trend, diff_series.series_pen.Brush.ToString()));
                    }
                    if (list_series[1].is_show)
                    {
                        list_kdj.Add(new summary_value("DEA:" + (double.IsNaN(kdj_dic[time].j_value) ? "0.00" : kdj_dic[time].j_value.ToString(format_string)), BrushKeys.DataAveLine, dea_trend, dea_series.series_pen.Brush.ToString()));
                    }

                    cgw.FillTitleBarContent(list_kdj, GetType(),null);
                    
                } 
                else
                {
                    if (kdj_dic.Any())
                    {
                        // SortedDictionary keys come out in time order, so the last two keys are
                        // the newest point and the one before it. With a single entry, both are
                        // the same point.
                        List<DateTime> list_time = kdj_dic.Keys.ToList();
                        DateTime time = list_time[list_time.Count - 1];
                        int index = list_time.Count - 2 >= 0 ? list_time.Count - 2 : 0;
                        DateTime pre_time = list_time[index];
                        if (!kdj_dic.ContainsKey(time) || !kdj_dic.ContainsKey(pre_time))
                        {
                            return;
                        }
                        double macd1 = kdj_dic[time].k_value;
                        double diff1 = kdj_dic[time].d_value;
                        double dea1 = kdj_dic[time].j_value;

                        double macd2 = kdj_dic[pre_time].k_value;
                        double diff2 = kdj_dic[pre_time].d_value;
                        double dea2 = kdj_dic[pre_time].j_value;
                        SeriesMark macd_trend = SeriesMark.tick_base;
                        if (macd1 > macd2)
                        {
                            macd_trend = SeriesMark.tick_raise;
                        }
                        else if (macd1 < macd2)
                        {
                            macd_trend = SeriesMark.tick_down;
                        }
                        SeriesMark diff_trend = SeriesMark.tick_base;
                        if (diff1 > diff2)
                        {
                            diff_trend = SeriesMark.tick_raise;
                        }
                        else if (diff1 < diff2)
                        {
                            diff_trend = SeriesMark.tick_down;
                        }
                        SeriesMark dea_trend = SeriesMark.tick_base;
                        if (dea1 > dea2)
                        {
                            dea_trend = SeriesMark.tick_raise;
                        }
                        else if (dea1 < dea2)
                        {
                            dea_trend = SeriesMark.tick_down;
                        }
                        List<summary_value> list_kdj = new List<summary_value>();
                        list_kdj.Add(new summary_value("MACD(" + list_param[0].ToString() + "," + list_param[1].ToString() + "," + list_param[2].ToString() + ")", BrushKeys.Gray8, SeriesMark.tick_base));
                        list_kdj.Add(new summary_value("MACD:" + (double.IsNaN(kdj_dic[time].k_value) ? "0.00" : kdj_dic[time].k_value.ToString(format_string)), kdj_dic[time].k_value > 0 ? BrushKeys.DataRise : BrushKeys.DataFall,
                            macd_trend));
                        if (list_series[0].is_show)
                        {
                            list_kdj.Add(new summary_value("DIFF:" + (double.IsNaN(kdj_dic[time].d_value) ? "0.00" : kdj_dic[time].d_value.ToString(format_string)), BrushKeys.DataUnchanged, diff_trend, diff_series.series_pen.Brush.ToString()));
                        }
                        if (list_series[1].is_show)
                        {
                            list_kdj.Add(new summary_value("DEA:" + (double.IsNaN(kdj_dic[time].j_value) ? "0.00" : kdj_dic[time].j_value.ToString(format_string)), BrushKeys.DataAveLine, dea_trend, dea_series.series_pen.Brush.ToString()));
                        }
                        // Any exception thrown while building the title is swallowed, leaving the
                        // title bar as it was.
                        cgw.FillTitleBarContent(list_kdj, GetType(),null);

                    }
                }
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// Stores the mouse X for later UpdateTitleData calls. It returns label/value pairs for the
        /// point under the mouse, or for the last point when that time has no entry, with flat
        /// marks only. An empty dictionary gives an empty list.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x)
        {
            pre_mouse_x = mouse_x;
            double ratio = (mouse_x - parent_canvas.jihe_area.Width-parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;
            DateTime date_time = parent_canvas.axis_x.ratio_to_value(ratio);
            if (!kdj_dic.ContainsKey(date_time) && kdj_dic.Count!=0)
            {
                date_time = kdj_dic.Last().Key;
            }
            if (kdj_dic.ContainsKey(date_time))
            {
                List<KeyValuePair<string, summary_value>> list_kdj = new List<KeyValuePair<string, summary_value>>();
                list_kdj.Add(new KeyValuePair<string, summary_value>("MACD(" + list_param[0].ToString() + "," + list_param[1].ToString() + "," + list_param[2].ToString() + ")", new summary_value("", BrushKeys.Gray8, SeriesMark.tick_base)));
                list_kdj.Add(new KeyValuePair<string, summary_value>("MACD:", new summary_value(double.IsNaN(kdj_dic[date_time].k_value) ? "0.00" : kdj_dic[date_time].k_value.ToString(format_string), kdj_dic[date_time].k_value > 0 ? BrushKeys.DataRise : BrushKeys.DataFall)));
                if (list_series[0].is_show)
                {
                    list_kdj.Add(new KeyValuePair<string, summary_value>("DIFF:", new summary_value(double.IsNaN(kdj_dic[date_time].d_value) ? "0.00" : kdj_dic[date_time].d_value.ToString(format_string), BrushKeys.DataUnchanged, SeriesMark.tick_base, diff_series.series_pen.Brush.ToString())));
                }
                if (list_series[1].is_show)
                {
                    list_kdj.Add(new KeyValuePair<string, summary_value>("DEA:", new summary_value(double.IsNaN(kdj_dic[date_time].j_value) ? "0.00" : kdj_dic[date_time].j_value.ToString(format_string), BrushKeys.DataAveLine, SeriesMark.tick_base, dea_series.series_pen.Brush.ToString())));
                }
                return list_kdj;
            }
            return new List<KeyValuePair<string, summary_value>>();
        }
        /// <summary>
        /// This overload returns null rather than a list.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            return null;
        }

    }

}
