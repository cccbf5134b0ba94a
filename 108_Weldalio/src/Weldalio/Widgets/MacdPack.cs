/*
 * Draws the MACD sub-chart of an intraday trend group. It places DIFF and DEA lines, MACD columns
 * and two auction series on its canvas, and fills them from data cached on the group's main series
 * instead of making requests of its own. The group is found through ChartGroupManager by
 * m_group_manager_id. update_pre_request_reply_from_main_series sets the number format and axis
 * layout. update_request_reply_from_main_series runs the formula over each item's latest price,
 * binds the results and stores every bar in kdj_dic. UpdateTitleData and both
 * summary_from_position overloads read kdj_dic to build title-bar and crosshair text, comparing
 * each bar with the one before it to choose an up, down or flat mark.
 */
using Weldalio.DataModel.Business;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI;
using System.Collections.Generic;
using System;
using System.Windows;
using Weldalio.Sdk.Controls;
using System.Linq;
using Weldalio.Sdk.Misc;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The three periods are ordered short, long, moving-average everywhere: in list_param,
    /// get_default_param, get_left_param_name and list_min_max, so the index used for one must
    /// match the others.
    /// </summary>
    public class MacdPack : TrendBasePack
    {
        public override List<QuoteField> get_pre_request_fields()
        {
            return pre_request_fields;
        }

        public override List<Field> get_request_fields()
        {
            return request_fields;
        }

        /// <summary>
        /// The setter is empty, so assigning pack_name has no effect and it always reads "MACD";
        /// display_name below behaves the same way.
        /// </summary>
        public override string pack_name
        {
            get
            {
                return "MACD";
            }
            set
            {
            }
        }

        public override string display_name
        {
            get
            {
                return "MACD";
            }
            set
            {
            }
        }

        /// <summary>
        /// request_fields is empty, so this pack asks for no trend data itself; its values come
        /// from the main series through the two update_*_from_main_series methods.
        /// </summary>
        private readonly List<QuoteField> pre_request_fields = new List<QuoteField>() { QuoteFields.prev_close, QuoteFields.transaction_volume };
        private readonly List<Field> request_fields = new List<Field>() { };
        private readonly List<Field> subscription_fields = new List<Field>() { QuoteFields.latest };

        /// <summary>
        /// Starts as F3 and becomes F4 for foreign markets in
        /// update_pre_request_reply_from_main_series. Both y axes, ConvertText and the title bar
        /// use it.
        /// </summary>
        string format_string = "F3";
        /// <summary>
        /// Inclusive bounds checked by is_param_correct, in parameter order: short period 5–40,
        /// long period 10–200, moving-average period 2–40.
        /// </summary>
        private List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>()
        {
            new KeyValuePair<int,int>(5,40),
            new KeyValuePair<int,int>(10,200),
            new KeyValuePair<int,int>(2,40)
        };

        // 定义线条
        private polyline_series dea_series = new polyline_series();
        private polyline_series diff_series = new polyline_series();
        private column_series macd_series = new column_series() { is_zero_mode = true };
        private auction_series bid_series = new auction_series();

        // 科创板
        private kcb_auction_series kcb_series = new kcb_auction_series();
        /// <summary>
        /// One instance is reused as the kcb_series data on every bind; its contents are not
        /// rebuilt here.
        /// </summary>
        private kcb_auction_series_data kcb_series_data = new kcb_auction_series_data();

        /// <summary>
        /// Keyed by bar time and kept sorted, so Last() and the key list give the newest bar.
        /// Despite the type name, k_value holds MACD, d_value holds DIFF and j_value holds DEA, as
        /// written in update_request_reply_from_main_series.
        /// </summary>
        SortedDictionary<DateTime, kdj_item_data> kdj_dic = new SortedDictionary<DateTime, kdj_item_data>();

        public MacdPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
            : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            
            parent_canvas.add_series(dea_series, true);
            parent_canvas.add_series(diff_series, false);
            parent_canvas.add_series(macd_series, false);
            parent_canvas.add_series(bid_series, false);
            parent_canvas.add_series(kcb_series, false);

			diff_series.name = "DIFF";
			dea_series.name = "DEA";

            // Order matters: index 0 is DIFF and index 1 is DEA, and later code uses these indexes
            // for pens, is_show flags and color indexes.
            list_series.Add((BaseSeries)diff_series);
            list_series.Add((BaseSeries)dea_series);

            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;

            bid_series.grid_lines_y_ratios = 3;
            bid_series.type = 2;

            // Captured by both handlers below. It becomes true only after a size change while
            // visible, so the visibility handler skips re-layout until the canvas has had a real
            // size.
            bool is_size_init = false;

            // On becoming visible, pushes this pack's security back to the chart widget, then
            // recomputes y-axis ratios and redraws if the size is already known.
            parent_canvas.IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    if (parent_chart_navi != null)
                    {
                        parent_chart_navi.Security = _security;
                    }

                    if (is_size_init)
                    {
                        cal_y_axis_count();
                        
                        parent_canvas.re_plot_all_serieses();
                    }
                };
            };
            
            // Size changes while hidden are ignored; the layout is then redone by the visibility
            // handler after a later visible resize has set is_size_init.
            parent_canvas.SizeChanged += (sender, e) =>
            {
                if (parent_canvas.IsVisible)
                {
                    cal_y_axis_count();

                    parent_canvas.re_plot_all_serieses();

                    is_size_init = true;
                }
            };
        }

        /// <summary>
        /// These defaults pass is_param_correct: 12 is in 5–40, 26 is in 10–200 and 9 is in 2–40.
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
            return new List<string> { "15", "4" };
        }

        public override List<string> get_left_param_name()
        {
            return new List<string> { "短周期", "长周期", "移动平均周期" };
        }

        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        /// <summary>
        /// Needs exactly three values, each inside its list_min_max pair. For example, {12, 26, 9}
        /// returns true, {4, 26, 9} returns false, and a two-item list returns false. A null list
        /// throws when Count is read.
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

        public override void DoThemeColorChanged()
        {
            bid_series.DoThemeColorChanged();
            macd_series.DoThemeColorChanged();
            base.DoThemeColorChanged();
        }

        /// <summary>
        /// Empties the data of four series and kdj_dic. With kdj_dic empty, UpdateTitleData takes
        /// its fallback branch and shows only the "MACD(a,b,c)" label.
        /// </summary>
        public override void ClearPoints()
        {
            dea_series.OnlyClearSeries_data();
            diff_series.OnlyClearSeries_data();
            macd_series.OnlyClearSeries_data();
            bid_series.OnlyClearSeries_data();
            kdj_dic.Clear();
        }

        public override void update_pre_request_reply_from_main_series(bool is_lastest_update, bool is_need_re_cal)
        {
            // The format is chosen here, before the group lookup, so it changes even when the
            // method returns early.
            if (_security.Market.IsOneOfForeign())
                format_string = "F4";
            else
                format_string = "F3";

            GroupGather gather = null;
            // Does nothing if the group id is not registered or the group has no main series yet.
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gather))
            {
                if (gather.main_serise == null)
                {
                    return;
                }
                

                // The main series must be a TrendBasePack. If the cache is non-empty it must
                // contain prev_close, high and low, because the dictionary indexer throws on a
                // missing key and nothing here catches it.
                Dictionary<Field, FieldValue> group_trend_pre_request_cache_dic = (gather.main_serise as TrendBasePack).group_trend_pre_request_cache_dic;
                if (group_trend_pre_request_cache_dic != null && group_trend_pre_request_cache_dic.Count > 0)//不为空则应用该字段
                {
                    Dictionary<Field, FieldValue> dic_request_fields_value = group_trend_pre_request_cache_dic;

                    double double_value = dic_request_fields_value[QuoteFields.prev_close].ValueAsDouble();
                    // A NaN previous close clears the y range and replots the axes. The layout
                    // steps below still run.
                    if (double.IsNaN(double_value))
                    {
                        parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);
                        parent_canvas.axes.replot();
                    }

                    double double_high = dic_request_fields_value[QuoteFields.high].ValueAsDouble();
                    double double_low = dic_request_fields_value[QuoteFields.low].ValueAsDouble();

                    parent_canvas.axis_x.show_last = true;

                    // Splits the x axis into four equal parts; foreign markets then hide the last
                    // x label.
                    parent_canvas.axes.x_ratios = Misc.average_layout(4);

                    if (_security.Market.IsOneOfForeign())
                    {
                        parent_canvas.axis_x.show_last = false;
                    }

                    cal_y_axis_count();

                    parent_canvas.axis_x.family = family;

                    parent_canvas.axis_ya = parent_canvas.axis_y;//[F3->F6] 要不然在次计时周期的话双击十字线, 的y轴左侧刻度是F3
                }
            }
        }

        /// <summary>
        /// Rebuilds every series from the main series' cached trend data. The outer catch swallows
        /// any exception, including a failed cast of the main series, a missing latest field or a
        /// bad parameter index, and leaves the series as they were.
        /// </summary>
        public override void update_request_reply_from_main_series(bool is_lastest_update, bool is_need_re_cal)
        {
            try
            {
                GroupGather gather = null;
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gather))
                {
                    if (gather.main_serise == null)
                    {
                        return;
                    }
                    
                    TrendReplyData group_trend_data_cache_dic = (gather.main_serise as TrendBasePack).group_trend_data_cache_dic;

                    // The auction-area flags and width are copied from the main chart so that both
                    // charts reserve the same left area; UpdateTitleData and summary_from_position
                    // subtract jihe_area.Width when mapping a mouse x.
                    parent_canvas.has_jihe = (gather.main_serise as TrendAndMaPack).parent_canvas.has_jihe;
                    parent_canvas.has_kcb_jihe = (gather.main_serise as TrendAndMaPack).parent_canvas.has_kcb_jihe;
                    parent_canvas.jihe_area = (gather.main_serise as TrendAndMaPack).parent_canvas.jihe_area;

                    // Cleared before the bad-data check, so an empty or bad reply also leaves the
                    // title bar with no values.
                    kdj_dic.Clear();
                    polyline_series_data s_data = new polyline_series_data();
                    polyline_series_data dif_data = new polyline_series_data();
                    column_series_data macd = new column_series_data();

                    // 处理科创板集合竞价
                    if (SecurityToBlock.instance.IsCYB_KCB(_security) && parent_canvas.has_kcb_jihe)//9：30 ~ 9：32 （ A 段）协商期间，无连续竞价接入，全天 15 秒进行集合竞价撮合一次
                    {
                        // Year 1 is the value of a default DateTime, so the auction window is
                        // parsed only while one of its ends is still unset. A failed parse leaves
                        // the default in place and the parse is tried again on the next reply.
                        if (kcb_series.begin_time.Year == 1 || kcb_series.end_time.Year == 1)
                        {
                            string ntptime_sesson = Weldalio.Sdk.time_zone_market_info_service.instance.GetAuctiontimeSession(_security);
                            string[] tmpstring = ntptime_sesson.Split(',');
                            // The comma-separated session string needs at least six fields; the
                            // fifth and sixth are read as the window's start and end in
                            // yyyyMMddHHmm form.
                            if (tmpstring.Length >= 6)
                            {
                                string begintimestr = tmpstring[4];
                                string endtimestr = tmpstring[5];
                                try
                                {
                                    DateTime dt_begin;
                                    DateTime.TryParseExact(begintimestr, "yyyyMMddHHmm", CultureInfo.CurrentCulture, DateTimeStyles.None, out dt_begin);
                                    DateTime dt_end;
                                    DateTime.TryParseExact(endtimestr, "yyyyMMddHHmm", CultureInfo.CurrentCulture, DateTimeStyles.None, out dt_end);

                                    // total_seconds is the window length. For example, a start at
                                    // 09:30 and an end at 09:32 on the same day give 120 seconds.
                                    TimeSpan begin = new TimeSpan(dt_begin.Ticks);
                                    TimeSpan end = new TimeSpan(dt_end.Ticks);
                                    kcb_series.total_seconds = end.Subtract(begin).TotalSeconds;
                                    kcb_series.begin_time = dt_begin;
                                    kcb_series.end_time = dt_end;
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }

                    // For a missing or bad reply, one NaN point stamped with the current time is
                    // shared by the DEA, DIFF and MACD series, which clears the plotted values.
                    // The x scales are still copied from the main series.
                    if (group_trend_data_cache_dic == null || group_trend_data_cache_dic.IsBad())
                    {
                        s_data.points.Clear();
                        s_data.points.Add(new polyline_point(double.NaN, DateTime.Now));
                        // Edits between BeginEditMode and EndEditMode are grouped; the finally
                        // block makes sure EndEditMode runs even if a bind throws.
                        parent_canvas.BeginEditMode();
                        try
                        {
                            dea_series.series_data = s_data;
                            diff_series.series_data = s_data;
                            macd_series.series_data = s_data;
                            bid_series.series_data = new acuction_series_data();
                            kcb_series.series_data = kcb_series_data;

                            // For day charts the latest time stamp is 15:00:00, so the trend axis scales are set here to let the line reach 15:00:00.
                            parent_canvas.axis_x.set_scales((gather.main_serise as TrendBasePack).trend_asix_scales);
                        }
                        finally
                        {
                            parent_canvas.EndEditMode();
                        }
                        UpdateTitleData();

                        return;
                    }

                    // Copies the main chart's x scales and multi-day settings so both charts line
                    // up bar for bar; the grid then uses the same number of x divisions.
                    parent_canvas.axis_x.set_scales((gather.main_serise as TrendBasePack).trend_asix_scales);
                    parent_canvas.axis_x.is_mulity_trend = (gather.main_serise as TrendAndMaPack).parent_canvas.axis_x.is_mulity_trend;
                    parent_canvas.axis_x.mulity_count = (gather.main_serise as TrendAndMaPack).parent_canvas.axis_x.mulity_count;
                    parent_canvas.grid_lines.set_axis_count(parent_canvas.axis_x.get_count());

                    // The trading-session layout from the market is applied only for a single-day
                    // view, meaning multi-day mode is off or shows one day.
                    if (!parent_canvas.axis_x.is_mulity_trend || parent_canvas.axis_x.mulity_count == 1)
                    {
                        parent_canvas.axis_x.set_trading_session_collection(_security.Market.Info.TradeTime);
                    }

                    polyline_series_data t_data = new polyline_series_data();
                    column_series_data t_macd = new column_series_data();
                    List<double> latest_value_list = new List<double>();
                    //1，预处理请求回包的数据，需要获取什么数据就初始化什么数据
                    foreach (var item in group_trend_data_cache_dic.data)
                    {
                        Dictionary<QuoteField, FieldValue> dic_quote_field_value = item.field_values;

                        double double_latest = dic_quote_field_value[QuoteFields.latest].ValueAsDouble();

                        s_data.points.Add(new polyline_point(0, item.date_time));
                        t_data.points.Add(new polyline_point(0, item.date_time));
                        t_macd.points.Add(new column_point(0, 0, item.date_time, ""));
                        latest_value_list.Add(double_latest);
                    }

                    //2，为序列赋值
                    double[] x = latest_value_list.ToArray();
                    double[] y2 = new double[latest_value_list.Count];
                    double[] y3 = new double[latest_value_list.Count];
                    double[] y4 = new double[latest_value_list.Count];
                    // The latest prices are passed as both inputs, with the three user periods.
                    // The outputs are bound as follows: y2 as DIFF, y3 as DEA and y4 as the MACD
                    // column height.
                    formulas.diff_dea_macd(false, x, x, list_param[0], list_param[1], list_param[2], y2, y3, y4, null, 3);
                    for (int i = 0; i < latest_value_list.Count; i++)
                    {
                        s_data.points[i].value = y3[i];
                        t_data.points[i].value = y2[i];
                        // Each MACD column runs from 0 to its value, so positive values draw above
                        // the zero line and negative values below it.
                        t_macd.points[i].begin_value = 0;
                        t_macd.points[i].close_price = t_macd.points[i].end_value = y4[i];

                        kdj_item_data temp_kdj_item_data = new kdj_item_data
                        {
                            k_value = y4[i],
                            d_value = y2[i],
                            j_value = y3[i],
                        };

                        // Indexing by time means a repeated timestamp keeps the values of the
                        // later item.
                        kdj_dic[s_data.points[i].date_time] = temp_kdj_item_data;
                    }
                    // The highest and lowest are taken over all three series, so the symmetric
                    // range computed next fits every line and column.
                    double double_all_highest = Math.Max(Math.Max(s_data.highest, t_data.highest), t_macd.highest);
                    double double_all_lowest = Math.Min(Math.Min(s_data.lowest, t_data.lowest), t_macd.lowest);


                    // The axis is made symmetric about zero using the largest magnitude. Example:
                    // highest 0.05 and lowest -0.08 give 0.08. For a domestic market the range
                    // becomes ±0.081; for a foreign market it becomes ±0.088. If every value is
                    // NaN or 0, the range is ±0.001.
                    double double_notation_value = Math.Max(Math.Abs(double_all_highest), Math.Abs(double_all_lowest));
                    double_notation_value = double.IsNaN(double_notation_value) ? 0 : double_notation_value;

                    if (_security.Market.IsOneOfForeign())
                        double_notation_value = double_notation_value > 0 ? double_notation_value + double_notation_value / 10 : 0.001;
                    else
                        double_notation_value = double_notation_value + 0.001;


                    // A base value of 0 together with the symmetric range below keeps zero on the
                    // vertical centre line.
                    parent_canvas.axis_y.base_value = 0;
                    //----------------------------y轴刻度---------------------------------------
                    parent_canvas.axis_y.set_single_range(-double_notation_value, double_notation_value);

                    parent_canvas.axis_ya.format_string = format_string;
                    parent_canvas.axis_y.format_string = format_string;

                    // Pens come from list_series (index 1 for DEA and index 0 for DIFF), so user
                    // color settings carry over to the drawn lines.
                    dea_series.series_pen = list_series[1].series_pen;
                    parent_canvas.BeginEditMode();

                    //2，绑定数据序列
                    try
                    {
                        dea_series.series_data = s_data;
                        diff_series.series_pen = list_series[0].series_pen;//控制两线模式颜色
                        diff_series.series_data = t_data;
                        macd_series.series_data = t_macd;
                        // The bid series always gets a new empty data set, so it draws nothing
                        // from this pack's own data.
                        bid_series.series_data = new acuction_series_data();
                        kcb_series.series_data = kcb_series_data;
                    }
                    finally
                    {
                        parent_canvas.EndEditMode();
                    }

                    // Refreshes the title bar from the new kdj_dic using the last stored mouse
                    // position.
                    UpdateTitleData();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Chooses an even number of horizontal grid divisions, about one per 30 pixels on each
        /// side of zero, with at least one division.
        /// </summary>
        private void cal_y_axis_count()
        {
            // For a 250-pixel plot: 250/2 = 125, 125/30 = 4.17, floored to 4, times 2 gives 8. For
            // a 50-pixel plot the result is 0 and is raised to 1 below.
            uint ratio_count = (uint)Math.Floor((parent_canvas.plot_area.Height / 2) / 30) * 2;
            if (ratio_count < 1)
            {
                ratio_count = 1;
            }
            parent_canvas.axes.y_ratios = Misc.average_layout(ratio_count);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(ratio_count);
        }

        /// <summary>
        /// Fills the group's title bar with MACD, DIFF and DEA for the bar under the last mouse
        /// position, or for the newest bar when there is no match. Any exception is swallowed,
        /// leaving the title bar unchanged.
        /// </summary>
        public void UpdateTitleData()
        {
            try
            {
                ChartGroupWidget chart_group = parent_chart_navi.get_nearest_parent_with_type<ChartGroupWidget>();
                // While the crosshair menu is on and the mouse is inside the chart grid, the title
                // bar is left to the crosshair path.
                if (chart_group.menu_is_show_cross_line && !chart_group.is_out_chart_grid())
                {
                    return;
                }

                // Turns the stored mouse x into a 0–1 position across the plot by first
                // subtracting the auction area and the y-axis area. Outside the grid, the position
                // is forced to 1, the right edge.
                double x_ratio = (pre_mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;
                if (chart_group.is_out_chart_grid())
                {
                    x_ratio = 1;
                }

                List<summary_value> my_values = new List<summary_value>();
                my_values.Add(new summary_value("MACD(" + list_param[0].ToString() + "," + list_param[1].ToString() + "," + list_param[2].ToString() + ")", BrushKeys.Gray8, SeriesMark.None));
                // The axis time found for the mouse must be a stored bar. Otherwise the else
                // branch shows the newest bar instead.
                if (kdj_dic.ContainsKey(parent_canvas.axis_x.ratio_to_value(x_ratio)))
                {
                    DateTime date_time = parent_canvas.axis_x.ratio_to_value(x_ratio);
                    int index = parent_canvas.axis_x.value_to_index(date_time);
                    // The previous bar is the axis index one step back, clamped at 0; on the first
                    // bar it compares with itself, so every mark is None.
                    index = index - 1 >= 0 ? index - 1 : 0;
                    DateTime before_date_time = parent_canvas.axis_x.index_to_value(index);

                    if (!kdj_dic.ContainsKey(date_time) || !kdj_dic.ContainsKey(before_date_time))
                    {
                        return;
                    }

                    double cur_k = kdj_dic[date_time].k_value;
                    double cur_d = kdj_dic[date_time].d_value;
                    double cur_j = kdj_dic[date_time].j_value;

                    double before_k = kdj_dic[before_date_time].k_value;
                    double before_d = kdj_dic[before_date_time].d_value;
                    double before_j = kdj_dic[before_date_time].j_value;

                    // Each mark is avg_up if the value rose since the previous bar, avg_down if it
                    // fell, and None if it is equal. A comparison with NaN is false both ways, so
                    // NaN also gives None.
                    SeriesMark k_mark = SeriesMark.None;
                    if (cur_k > before_k)
                    {
                        k_mark = SeriesMark.avg_up;
                    }
                    else if (cur_k < before_k)
                    {
                        k_mark = SeriesMark.avg_down;
                    }

                    SeriesMark d_mark = SeriesMark.None;
                    if (cur_d > before_d)
                    {
                        d_mark = SeriesMark.avg_up;
                    }
                    else if (cur_d < before_d)
                    {
                        d_mark = SeriesMark.avg_down;
                    }

                    SeriesMark j_mark = SeriesMark.None;
                    if (cur_j > before_j)
                    {
                        j_mark = SeriesMark.avg_up;
                    }
                    else if (cur_j < before_j)
                    {
                        j_mark = SeriesMark.avg_down;
                    }
                    // The MACD text uses the rise brush above zero and the fall brush at or below
                    // zero; NaN is shown as "0.00".
                    my_values.Add(new summary_value("MACD:" + ((double.IsNaN(kdj_dic[date_time].k_value)) ? "0.00" : kdj_dic[date_time].k_value.ToString(format_string)),
                                kdj_dic[date_time].k_value > 0 ? BrushKeys.DataRise : BrushKeys.DataFall, k_mark));
                    // DIFF and DEA are added only when their series in list_series is set to show.
                    if (list_series[0].is_show)
                    {
                        my_values.Add(new summary_value("DIFF:" + ((double.IsNaN(kdj_dic[date_time].d_value)) ? "0.00" : kdj_dic[date_time].d_value.ToString(format_string)), BrushKeys.DataUnchanged, d_mark, diff_series.series_pen.Brush.ToString()));
                    }

                    if (list_series[1].is_show)
                    {
                        my_values.Add(new summary_value("DEA:" + ((double.IsNaN(kdj_dic[date_time].j_value)) ? "0.00" : kdj_dic[date_time].j_value.ToString(format_string)), BrushKeys.DataAveLine, j_mark, dea_series.series_pen.Brush.ToString()));
                    }
                    chart_group.FillTitleBarContent(my_values, GetType());
                }
                else
                {
                    //鼠标移出绘图区后显示最后一个tick的值
                    if (kdj_dic.Any())
                    {
                        // With one stored bar, index becomes 0, so the bar compares with itself
                        // and all marks are None.
                        List<DateTime> ls_dt = kdj_dic.Keys.ToList();
                        DateTime date_time = ls_dt[ls_dt.Count - 1];
                        int index = ls_dt.Count - 2 >= 0 ? ls_dt.Count - 2 : 0;
                        DateTime before_date_time = ls_dt[index];

                        if (!kdj_dic.ContainsKey(date_time) || !kdj_dic.ContainsKey(before_date_time))
                        {
                            return;
                        }

                        double cur_k = kdj_dic[date_time].k_value;
                        double cur_d = kdj_dic[date_time].d_value;
                        double cur_j = kdj_dic[date_time].j_value;

                        double before_k = kdj_dic[before_date_time].k_value;
                        double before_d = kdj_dic[before_date_time].d_value;
                        double before_j = kdj_dic[before_date_time].j_value;

                        SeriesMark k_mark = SeriesMark.None;
                        if (cur_k > before_k)
                        {
                            k_mark = SeriesMark.avg_up;
                        }
                        else if (cur_k < before_k)
                        {
                            k_mark = SeriesMark.avg_down;
                        }

                        SeriesMark d_mark = SeriesMark.None;
                        if (cur_d > before_d)
                        {
                            d_mark = SeriesMark.avg_up;
                        }
                        else if (cur_d < before_d)
                        {
                            d_mark = SeriesMark.avg_down;
                        }

                        SeriesMark j_mark = SeriesMark.None;
                        if (cur_j > before_j)
                        {
                            j_mark = SeriesMark.avg_up;
                        }
                        else if (cur_j < before_j)
                        {
                            j_mark = SeriesMark.avg_down;
                        }
                        my_values.Add(new summary_value("MACD:" + ConvertText(kdj_dic[date_time].k_value),
                        kdj_dic[date_time].k_value > 0 ? BrushKeys.DataRise : BrushKeys.DataFall, k_mark));
                        if (list_series[0].is_show)
                        {
                            my_values.Add(new summary_value("DIFF:" + ConvertText(kdj_dic[date_time].d_value), BrushKeys.Blue6, d_mark, diff_series.series_pen.Brush.ToString()));
                        }

                        if (list_series[1].is_show)
                        {
                            my_values.Add(new summary_value("DEA:" + ConvertText(kdj_dic[date_time].j_value), BrushKeys.DataAveLine, j_mark, dea_series.series_pen.Brush.ToString()));
                        }
                    }
                    // Runs even when kdj_dic is empty, so the title bar then shows just the
                    // "MACD(a,b,c)" label.
                    chart_group.FillTitleBarContent(my_values, GetType());
                }
            }
            catch (Exception)
            {

            }
        }//更新数据

        /// <summary>
        /// Maps a mouse x to a bar time and its predecessor, then builds the crosshair values. The
        /// x is stored in pre_mouse_x so that UpdateTitleData reuses it.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x)
        {
            pre_mouse_x = mouse_x;
            double x_ratio = (mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;
            DateTime date_time = parent_canvas.axis_x.ratio_to_value(x_ratio);

            // If the mapped time is not a stored bar and kdj_dic has entries, the newest bar is
            // used instead; with an empty kdj_dic the mapped time is kept and the overload returns
            // an empty list.
            if (!kdj_dic.ContainsKey(date_time) && kdj_dic.Count != 0)   //can happen in multi trend mode
            {
                var last_item = kdj_dic.Last();
                date_time = last_item.Key;
            }

            int index = parent_canvas.axis_x.value_to_index(date_time);
            // The predecessor is the axis index one step back, never below 0. Indexes 0 and 1 both
            // give index 0.
            index = index - 1 > 0 ? index - 1 : 0;
            DateTime before_date_time = parent_canvas.axis_x.index_to_value(index);

            return summary_from_position(date_time, before_date_time);
        }
        /// <summary>
        /// Returns the header entry plus MACD, DIFF and DEA for date_time, each marked up, down or
        /// flat against before_date_time. If either time is not in kdj_dic, the result is an empty
        /// list.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_date_time)
        {
            if (kdj_dic.ContainsKey(date_time) && kdj_dic.ContainsKey(before_date_time))
            {
                List<KeyValuePair<string, summary_value>> ls_ret = new List<KeyValuePair<string, summary_value>>();
                ls_ret.Add(new KeyValuePair<string, Weldalio.Sdk.summary_value>("MACD(" + list_param[0].ToString() + "," + list_param[1].ToString()
                + "," + list_param[2].ToString() + ")", new summary_value("", BrushKeys.Gray8, SeriesMark.None)));

                double cur_k = kdj_dic[date_time].k_value;
                double before_k = kdj_dic[before_date_time].k_value;
                SeriesMark k_mark = SeriesMark.None;
                if (cur_k > before_k)
                {
                    k_mark = SeriesMark.avg_up;
                }
                else if (cur_k < before_k)
                {
                    k_mark = SeriesMark.avg_down;
                }

                double cur_d = kdj_dic[date_time].d_value;
                double before_d = kdj_dic[before_date_time].d_value;
                SeriesMark d_mark = SeriesMark.None;
                if (cur_d > before_d)
                {
                    d_mark = SeriesMark.avg_up;
                }
                else if (cur_d < before_d)
                {
                    d_mark = SeriesMark.avg_down;
                }

                double cur_j = kdj_dic[date_time].j_value;
                double before_j = kdj_dic[before_date_time].j_value;
                SeriesMark j_mark = SeriesMark.None;
                if (cur_j > before_j)
                {
                    j_mark = SeriesMark.avg_up;
                }
                else if (cur_j < before_j)
                {
                    j_mark = SeriesMark.avg_down;
                }
                ls_ret.Add(new KeyValuePair<string, summary_value>("MACD:",
                new summary_value(ConvertText(kdj_dic[date_time].k_value), kdj_dic[date_time].k_value > 0 ? BrushKeys.DataRise : BrushKeys.DataFall, k_mark)));
                if (list_series[0].is_show)
                {
                    // Label colors come from each line's palette color index, so they match the
                    // colors the user chose for DIFF and DEA.
                    string tmp = IndexedPalette.IndexToBrushKey(list_series[0].ColorIndex);
                    ls_ret.Add(new KeyValuePair<string, summary_value>("DIFF:", new summary_value(ConvertText(kdj_dic[date_time].d_value), tmp, d_mark)));
                }

                if (list_series[1].is_show)
                {
                    string tmp = IndexedPalette.IndexToBrushKey(list_series[1].ColorIndex);
                    ls_ret.Add(new KeyValuePair<string, summary_value>("DEA:", new summary_value(ConvertText(kdj_dic[date_time].j_value), tmp, j_mark)));
                }


                return ls_ret;
            }
            return new List<KeyValuePair<string, summary_value>>();
        }

        /// <summary>
        /// NaN and the two double extremes are shown as "0.00"; any other value uses format_string,
        /// for example 0.01234 gives "0.012" with F3 and "0.0123" with F4.
        /// </summary>
        private string ConvertText(double value)
        {
            if (double.IsNaN(value) || double.MaxValue == value || double.MinValue == value)
            {
                return "0.00";
            }
            return value.ToString(format_string);
        }
    }
}
