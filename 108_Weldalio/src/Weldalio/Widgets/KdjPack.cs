/*
 * Builds a KDJ indicator pane for an intraday trend chart that reads its data from the main series
 * of its chart group instead of requesting its own. When the group's main series delivers data,
 * `update_request_reply_from_main_series` collects the non-NaN latest prices and passes them to
 * `formulas.kdj`. It fills the K, D and J polylines and stores every result in `kdj_dic`, keyed by
 * time. `UpdateTitleData` and both `summary_from_position` overloads read `kdj_dic` to show the
 * values at the cursor and Up/Down marks against the previous point.
 * `summary_from_position(double)` stores the cursor x in `pre_mouse_x`, which `UpdateTitleData`
 * later reuses. `cal_y_axis_count` keeps the horizontal grid spacing tied to the plot height
 * whenever the pane is resized or shown again.
 */
using Weldalio.Core;
using Weldalio.DataModel;
using Weldalio.DataVisualization.Component;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using WeldalioS.UI.AppLink;
using WeldalioS.UI.Datafeed;
using WeldalioS.UI.DataModel;
using WeldalioS.UI.DataModel.Historical;
using WeldalioSDK;
using WeldalioSDK.Quotes;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.Widgets
{
    /// <summary>
    /// KDJ pane that draws three computed lines, K, D and J. It shares its x axis,
    /// collective-auction areas and cached quote data with the group's main series, found through
    /// `m_group_manager_id`.
    /// </summary>
    public class KdjPack : TrendBasePack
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
        /// Default parameters in `list_param` order: the calculation period, then two smoothing
        /// periods. `is_param_correct` accepts all three.
        /// </summary>
        public override List<int> get_default_param()
        {
            return new List<int> { 9, 3, 3 };
        }

        public override List<int> get_default_show()
        {
            return new List<int> { 1, 1, 1 };
        }

        public override List<string> get_default_color()
        {
            return new List<string> { "4", "10", "19" };
        }

        /// <summary>
        /// One label per parameter, in the same order as `get_default_param` and `list_min_max`.
        /// </summary>
        public override List<string> get_left_param_name()
        {
            return new List<string> { "计算周期", "移动平均周期", "移动平均周期" };
        }

        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        /// <summary>
        /// A parameter list is valid only if it has exactly three entries and each lies inside the
        /// inclusive range at the same index of `list_min_max`. For example, {9,3,3} passes, while
        /// {0,3,3} fails because the first minimum is 1 and {9,41,3} fails because 41 is above 40.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count == 3 && load_list_param[0] >= list_min_max[0].Key && load_list_param[0] <= list_min_max[0].Value && load_list_param[1] >= list_min_max[1].Key && load_list_param[1] <= list_min_max[1].Value && load_list_param[2] >= list_min_max[2].Key && load_list_param[2] <= list_min_max[2].Value)
            {
                return true;
            }

            return false;
        }

        public override string pack_name
        {
            get { return "KDJ"; }
            // The setter ignores the value, so the name is always "KDJ".
            set { }
        }

        public override string display_name
        {
            get { return "KDJ"; }
            // The setter ignores the value, so the display name stays "KDJ".
            set { }
        }

        polyline_series k_series = new polyline_series();

        polyline_series d_series = new polyline_series();

        polyline_series j_series = new polyline_series();

        /// <summary>
        /// Auction and STAR/ChiNext auction series are added to the canvas but only ever get empty
        /// or shared data objects here.
        /// </summary>
        auction_series bid_series = new auction_series();

        kcb_auction_series kcb_series = new kcb_auction_series();

        kcb_auction_series_data kcb_series_data = new kcb_auction_series_data();

        /// <summary>
        /// Computed K, D and J values per bar time. It is rebuilt on each data reply and read by
        /// the title bar and the cursor summaries. The sorted order lets the fallback path take the
        /// last two keys as the latest and previous points.
        /// </summary>
        SortedDictionary<DateTime, kdj_item_data> kdj_dic = new SortedDictionary<DateTime, kdj_item_data>();

        /// <summary>
        /// The only field requested ahead of the data, `prev_close`.
        /// `update_pre_request_reply_from_main_series` reads it from the main series' cache to
        /// decide whether to clear the y range.
        /// </summary>
        readonly List<QuoteField> pre_request_fields = new List<QuoteField> { QuoteFields.prev_close };

        readonly List<Field> request_fields = new List<Field> { };

        /// <summary>
        /// Inclusive min/max pairs for the three parameters, in the same order as `list_param`,
        /// checked by `is_param_correct`.
        /// </summary>
        private List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>> {
            new KeyValuePair<int, int>(1, 100),
            new KeyValuePair<int, int>(2, 40),
            new KeyValuePair<int, int>(2, 40),
        };

        readonly List<Field> subscription_fields = new List<Field> { (Field)QuoteFields.latest, };

        /// <summary>
        /// Registers the five series on the canvas. Only K, D and J go into `list_series`, so
        /// `list_series[0..2]` later give their pens and visibility flags.
        /// </summary>
        public KdjPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            parent_canvas.add_series(k_series, true);
            parent_canvas.add_series(d_series, false);
            parent_canvas.add_series(j_series, false);
            parent_canvas.add_series(bid_series, false);
            parent_canvas.add_series(kcb_series, false);
            k_series.name = "K";
            d_series.name = "D";
            j_series.name = "J";
            list_series.Add(k_series);
            list_series.Add(d_series);
            list_series.Add(j_series);
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
            bid_series.grid_lines_y_ratios = 3;
            bid_series.type = auction_series_type.set_default;
            // Captured by both handlers below. A re-show only recalculates the grid after a size
            // change has already happened while visible, so the plot area height is known.
            bool is_size_init = false;
            parent_canvas.IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    // Restores this pane's security on the chart navigator each time the pane
                    // becomes visible.
                    if (parent_chart_navi != null)
                        parent_chart_navi.Security = _security;
                    if (is_size_init)
                    {
                        //重新计算比列
                        cal_y_axis_count();
                        parent_canvas.re_plot_all_serieses();
                    }
                }
            };

            //此处计算纵坐标间距
            parent_canvas.SizeChanged += (sender, e) =>
            {
                // Size changes while hidden are skipped, so the layout is recalculated when the
                // pane becomes visible again.
                if (parent_canvas.IsVisible)
                {
                    cal_y_axis_count();
                    parent_canvas.re_plot_all_serieses();
                    is_size_init = true;
                }
            };
        }



        public override void DoThemeColorChanged()
        {
            base.DoThemeColorChanged();
            // The auction series also gets the theme change, in addition to what the base class
            // applies to the other series.
            bid_series.DoThemeColorChanged();
        }

        public override void update_pre_request_reply_from_main_series(bool is_lastest_update, bool is_need_re_cal)
        {
            GroupGather group_gather = null;

            // Does nothing if this pack's group id is not registered or the group has no main
            // series yet.
            if (((ChartGroupManager)ChartGroupManager.get_instance()).m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out group_gather))
            {
                if (group_gather.main_serise == null)
                {
                    return;
                }

                var group_trend_pre_request_cache_dic = (group_gather.main_serise as TrendBasePack).group_trend_pre_request_cache_dic;

                if (group_trend_pre_request_cache_dic != null && group_trend_pre_request_cache_dic.Count > 0)
                {
                    // A NaN previous close means there is no reference price, so the y range is
                    // cleared to NaN and the axes are redrawn.
                    if (Double.IsNaN(group_trend_pre_request_cache_dic[QuoteFields.prev_close].ValueAsDouble()))
                    {
                        parent_canvas.axis_y.set_single_range(Double.NaN, Double.NaN);
                        parent_canvas.axes.replot();
                    }
                    //这个的作用就是确定 0 的基准线
                    parent_canvas.axis_y.base_value = 0;

                    // Splits the x axis into four equal layout parts.
                    parent_canvas.axes.x_ratios = Misc.average_layout(4);

                    cal_y_axis_count();

                    parent_canvas.axis_x.family = family;
                    // The secondary y axis is pointed at the same axis object as the primary one.
                    parent_canvas.axis_ya = parent_canvas.axis_y;


                }
            }

        }

        public override void update_request_reply_from_main_series(bool is_lastest_update, bool is_need_re_cal)
        {
            GroupGather group_gather = null;

            if (((ChartGroupManager)ChartGroupManager.get_instance()).m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out group_gather))
            {
                if (group_gather.main_serise == null)
                {
                    return;
                }
                var group_trend_data_cache_dic = (group_gather.main_serise as TrendBasePack).group_trend_data_cache_dic;

                // The auction-area flags and width are copied from the main series so this pane's
                // plot area lines up horizontally with it. `UpdateTitleData` and
                // `summary_from_position` subtract `jihe_area.Width` from the mouse x.
                parent_canvas.has_jihe = (group_gather.main_serise as TrendAndMaPack).parent_canvas.has_jihe;

                parent_canvas.jihe_area = (group_gather.main_serise as TrendAndMaPack).parent_canvas.jihe_area;

                parent_canvas.has_kcb_jihe = (group_gather.main_serise as TrendAndMaPack).parent_canvas.has_kcb_jihe;

                // The old values are dropped before recomputing, so a reply with no data leaves
                // the cursor lookups empty.
                kdj_dic.Clear();
                polyline_series_data k_series_data = new polyline_series_data();
                if (SecurityToBlock.instance.IsCYB_KCB(_security) && parent_canvas.has_kcb_jihe)
                {
                    // A `DateTime` with Year 1 is the default value, meaning the STAR/ChiNext
                    // auction window has not been set yet. A parse failure below also leaves Year
                    // 1, so the parse is retried on the next reply.
                    if (kcb_series.begin_time.Year == 1 || kcb_series.end_time.Year == 1)
                    {

                        string[] time_strs = time_zone_market_info_service.instance.GetAuctiontimeSession(_security).Split(',');

                        // The session string is split on commas, and entries 4 and 5 are read as
                        // the start and end of the window in yyyyMMddHHmm form.
                        if (time_strs.Length >= 6)
                        {
                            string s1 = time_strs[4];

                            string s2 = time_strs[5];

                            try
                            {
                                DateTime.TryParseExact(s1, "yyyyMMddHHmm", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out DateTime times1);

                                DateTime.TryParseExact(s2, "yyyyMMddHHmm", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out DateTime times2);

                                TimeSpan time_start = new TimeSpan(times1.Ticks);

                                TimeSpan time_end = new TimeSpan(times2.Ticks);

                                // The window length in seconds is the difference of the two tick
                                // counts. For example, 09:15 to 09:25 gives 600.
                                kcb_series.total_seconds = time_end.Subtract(time_start).TotalSeconds;

                                kcb_series.begin_time = times1;

                                kcb_series.end_time = times2;
                            }
                            catch (Exception) { }
                        }
                    }
                }


                // With no cached data, the K, D and J lines all share one point holding NaN at the
                // current time, which draws nothing. The title is still refreshed so it shows only
                // the parameter header.
                if (group_trend_data_cache_dic == null || group_trend_data_cache_dic.data_ex == null || group_trend_data_cache_dic.data_ex.Count <= 0)
                {
                    k_series_data.points.Clear();
                    k_series_data.points.Add(new polyline_point(Double.NaN, DateTime.Now));
                    // Edit mode brackets the series swaps, and the finally block ensures
                    // `EndEditMode` runs even if an assignment throws.
                    parent_canvas.BeginEditMode();
                    try
                    {
                        //K D J 至折线绘制
                        k_series.series_data = k_series_data;
                        d_series.series_data = k_series_data;
                        j_series.series_data = k_series_data;
                        bid_series.series_data = new acuction_series_data();
                        kcb_series.series_data = kcb_series_data;
                        parent_canvas.axis_x.set_scales((group_gather.main_serise as TrendBasePack).trend_asix_scales);
                    }
                    finally
                    {
                        parent_canvas.EndEditMode();
                    }
                    UpdateTitleData();
                    return;
                }

                parent_canvas.axis_x.set_scales((group_gather.main_serise as TrendBasePack).trend_asix_scales);

                parent_canvas.axis_x.is_mulity_trend = (group_gather.main_serise as TrendAndMaPack).parent_canvas.axis_x.is_mulity_trend;

                parent_canvas.axis_x.mulity_count = (group_gather.main_serise as TrendAndMaPack).parent_canvas.axis_x.mulity_count;

                // Trading sessions are set from the security's market only for a single-day trend.
                // In multi-day mode with more than one day, they are not set here.
                if (!parent_canvas.axis_x.is_mulity_trend || parent_canvas.axis_x.mulity_count == 1)
                {
                    parent_canvas.axis_x.set_trading_session_collection(_security.Market.Info.TradeTime);
                }
                parent_canvas.grid_lines.set_axis_count(parent_canvas.axis_x.get_count());
                //KDJ小需要单独计算数据值
                polyline_series_data d_series_data = new polyline_series_data();
                polyline_series_data j_series_data = new polyline_series_data();
                List<double> close_values = new List<double>();
                // Only bars with a non-NaN latest price get a point and a close value. This keeps
                // the point lists and the result arrays index-aligned in the loop below.
                foreach (var rdi in group_trend_data_cache_dic.data)
                {
                    var close = rdi.field_values[QuoteFields.latest].ValueAsDouble();
                    if (!Double.IsNaN(close))
                    {
                        k_series_data.points.Add(new polyline_point(0, rdi.date_time));
                        d_series_data.points.Add(new polyline_point(0, rdi.date_time));
                        j_series_data.points.Add(new polyline_point(0, rdi.date_time));
                        close_values.Add(close);
                    }
                }

                var close_array = close_values.ToArray();

                var k_value = new double[close_values.Count];

                var d_value = new double[close_values.Count];

                var j_value = new double[close_values.Count];

                // The same close array is passed for each of the first three arguments, with the
                // parameters in `list_param` order. The three output arrays are sized to the
                // number of valid closes.
                Weldalio.Sdk.Misc.formulas.kdj(close_array, close_array, close_array, list_param[0], list_param[1], list_param[2], k_value, d_value, j_value);
                for (int i = 0; i < close_values.Count; ++i)
                {
                    k_series_data.points[i].value = k_value[i];
                    d_series_data.points[i].value = d_value[i];
                    j_series_data.points[i].value = j_value[i];
                    kdj_item_data kdj = new kdj_item_data();

                    kdj.k_value = k_value[i];
                    kdj.d_value = d_value[i];
                    kdj.j_value = j_value[i];
                    // Keyed by the bar time. If two bars share a time, the later one overwrites
                    // the earlier.
                    kdj_dic[k_series_data.points[i].date_time] = kdj;
                }

                // The y range is taken from J values only, and an empty result gives a 0..0 range.
                var min = j_value.Length == 0 ? 0 : j_value.Min();

                var max = j_value.Length == 0 ? 0 : j_value.Max();

                // A NaN minimum or maximum is replaced by 0 before the range is set.
                min = Double.IsNaN(min) ? 0 : min;

                max = Double.IsNaN(max) ? 0 : max;

                parent_canvas.axis_y.set_single_range(min, max);


                parent_canvas.BeginEditMode();

                try
                {
                    //K D J 至折线绘制
                    k_series.series_pen = list_series[0].series_pen;
                    k_series.series_data = k_series_data;
                    d_series.series_pen = list_series[1].series_pen;
                    d_series.series_data = d_series_data;
                    j_series.series_pen = list_series[2].series_pen;
                    j_series.series_data = j_series_data;
                    bid_series.series_data = new acuction_series_data();
                    kcb_series.series_data = kcb_series_data;
                }
                finally
                {
                    parent_canvas.EndEditMode();
                }
                UpdateTitleData();
            }

        }

        /// <summary>
        /// Empties the K, D, J and auction series and the lookup table. The STAR/ChiNext auction
        /// series is not touched.
        /// </summary>
        public override void ClearPoints()
        {
            k_series.OnlyClearSeries_data();
            d_series.OnlyClearSeries_data();
            j_series.OnlyClearSeries_data();
            bid_series.OnlyClearSeries_data();
            kdj_dic.Clear();
        }

        /// <summary>
        /// Picks an even number of y grid divisions, about one per 30 pixels of plot height. For
        /// example, a height of 200 gives floor(100/30)=3, times 2 = 6. A height of 50 gives
        /// floor(25/30)=0, which is raised to 1.
        /// </summary>
        private void cal_y_axis_count()
        {
            uint y_axis_count = (uint)Math.Floor((parent_canvas.plot_area.Height / 2) / 30) * 2;
            if (y_axis_count < 1)
            {
                y_axis_count = 1;
            }
            parent_canvas.axes.y_ratios = Misc.average_layout(y_axis_count);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_axis_count);
        }
        /// <summary>
        /// Refreshes the group title bar with the KDJ header and, if possible, the K, D and J
        /// values with Up/Down marks against the previous point. Any exception inside is swallowed,
        /// so a failure leaves the title unchanged.
        /// </summary>
        public void UpdateTitleData()
        {
            try
            {
                ChartGroupWidget cgw = parent_chart_navi.GetNearestParentWithType<ChartGroupWidget>();
                // While the cross line is shown and the pointer is inside the chart grid, the
                // method returns without updating the title.
                if (cgw.menu_is_show_cross_line && !cgw.is_out_chart_grid())
                {
                    return;
                }

                //十字线在plot区里的比例
                var ratio_pos = (pre_mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;

                // With the pointer outside the grid, ratio 1 targets the right edge of the x axis.
                if (cgw.is_out_chart_grid())
                {
                    ratio_pos = 1;
                }

                var summaryValues = new List<summary_value>();

                {
                    summaryValues.Add(new summary_value("KDJFS(" + list_param[0] + ", " + list_param[1] + ", " + list_param[2] + ")", BrushKeys.Gray8, SeriesMark.None, "", "", false));
                }

                if (kdj_dic.ContainsKey(parent_canvas.axis_x.ratio_to_value(ratio_pos)))
                {
                    //是否在区域内
                    var date_time = parent_canvas.axis_x.ratio_to_value(ratio_pos);
                    // The previous point is the x-axis entry one index earlier, clamped to index
                    // 0. At index 0, current and previous are the same time, so every mark stays
                    // None.
                    var index = parent_canvas.axis_x.value_to_index(date_time);
                    index = index - 1 >= 0 ? index - 1 : 0;
                    var close_data_time = parent_canvas.axis_x.index_to_value(index);
                    if (!kdj_dic.ContainsKey(date_time) || !kdj_dic.ContainsKey(close_data_time))
                    {
                        return;
                    }
                    var current_k = kdj_dic[date_time].k_value;
                    var current_d = kdj_dic[date_time].d_value;
                    var current_j = kdj_dic[date_time].j_value;

                    var pre_k = kdj_dic[close_data_time].k_value;
                    var pre_d = kdj_dic[close_data_time].d_value;
                    var pre_j = kdj_dic[close_data_time].j_value;
                    SeriesMark sm = SeriesMark.None;

                    if (current_k > pre_k)
                        sm = SeriesMark.Up;
                    else if (current_k < pre_k)
                        sm = SeriesMark.Down;
                    SeriesMark sm1 = SeriesMark.None;

                    if (current_d > pre_d)
                        sm1 = SeriesMark.Up;
                    else if (current_d < pre_d)
                        sm1 = SeriesMark.Down;
                    SeriesMark sm2 = SeriesMark.None;

                    if (current_j > pre_j)
                        sm2 = SeriesMark.Up;
                    else if (current_j < pre_j)
                        sm2 = SeriesMark.Down;

                    if (list_series[0].is_show)
                    {
                        summaryValues.Add(new summary_value("K:" + (Double.IsNaN(current_k) ? "0.00" : current_k.ToString("F2")), "kdj.k", sm, k_series.series_pen.Brush.ToString(), "", false));
                    }
                    if (list_series[1].is_show)
                    {
                        summaryValues.Add(new summary_value("D:" + (Double.IsNaN(current_d) ? "0.00" : current_d.ToString("F2")), "kdj.d", sm1, d_series.series_pen.Brush.ToString(), "", false));
                    }
                    if (list_series[2].is_show)
                    {
                        summaryValues.Add(new summary_value("J:" + (Double.IsNaN(current_j) ? "0.00" : current_j.ToString("F2")), "kdj.j", sm2, j_series.series_pen.Brush.ToString(), "", false));
                    }
                    // Fills the title and returns here, so the shared fill at the end of the
                    // method is not reached a second time.
                    cgw.FillTitleBarContent(summaryValues, this.GetType());
                    return;
                }
                else if (kdj_dic.Any())
                {
                    //十字线区域内没有值，就显示最近的值
                    List<DateTime> list_int = kdj_dic.Keys.ToList();
                    var current_time = list_int[list_int.Count - 1];
                    var pre_index = list_int.Count - 1 - 1 >= 0 ? list_int.Count - 1 - 1 : 0;
                    var pre_time = list_int[pre_index];
                    if (!kdj_dic.ContainsKey(current_time) || !kdj_dic.ContainsKey(pre_time))
                    {
                        return;
                    }
                    var current_k = kdj_dic[current_time].k_value;
                    var current_d = kdj_dic[current_time].d_value;
                    var current_j = kdj_dic[current_time].j_value;

                    var pre_k = kdj_dic[pre_time].k_value;
                    var pre_d = kdj_dic[pre_time].d_value;
                    var pre_j = kdj_dic[pre_time].j_value;
                    SeriesMark sm = SeriesMark.None;

                    if (current_k > pre_k)
                        sm = SeriesMark.Up;
                    else if (current_k < pre_k)
                        sm = SeriesMark.Down;
                    SeriesMark sm1 = SeriesMark.None;

                    if (current_d > pre_d)
                        sm1 = SeriesMark.Up;
                    else if (current_d < pre_d)
                        sm1 = SeriesMark.Down;
                    SeriesMark sm2 = SeriesMark.None;

                    if (current_j > pre_j)
                        sm2 = SeriesMark.Up;
                    else if (current_j < pre_j)
                        sm2 = SeriesMark.Down;

                    if (list_series[0].is_show)
                    {
                        summaryValues.Add(new summary_value("K:" + (Double.IsNaN(current_k) ? "0.00" : current_k.ToString("F2")), "kdj.k", sm, k_series.series_pen.Brush.ToString(), "", false));
                    }
                    if (list_series[1].is_show)
                    {
                        summaryValues.Add(new summary_value("D:" + (Double.IsNaN(current_d) ? "0.00" : current_d.ToString("F2")), "kdj.d", sm1, d_series.series_pen.Brush.ToString(), "", false));
                    }
                    if (list_series[2].is_show)
                    {
                        summaryValues.Add(new summary_value("J:" + (Double.IsNaN(current_j) ? "0.00" : current_j.ToString("F2")), "kdj.j", sm2, j_series.series_pen.Brush.ToString(), "", false));
                    }
                }
                // Reached from the fallback path or when `kdj_dic` is empty, in which case only
                // the parameter header is shown.
                cgw.FillTitleBarContent(summaryValues, this.GetType());
            }
            catch (Exception) { }
        }

        public override List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x)
        {
            // Saved so that `UpdateTitleData` can later place the title values at the same cursor
            // position.
            pre_mouse_x = mouse_x;
            // Converts the mouse x into a 0..1 fraction of the plot area, after removing the
            // auction area and y-axis widths on the left.
            var ratio_pos = (mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;
            var date_time = parent_canvas.axis_x.ratio_to_value(ratio_pos);
            // A cursor time with no computed value falls back to the latest stored time. If the
            // table is empty, the time is kept and the overload below returns an empty list.
            if (!kdj_dic.ContainsKey(date_time))
            {
                if (kdj_dic.Count != 0)
                    date_time = kdj_dic.Last().Key;
            }

            var index = parent_canvas.axis_x.value_to_index(date_time);
            // Uses the x-axis entry one index before the cursor as the comparison point, never
            // going below 0.
            index = index - 1 > 0 ? index - 1 : 0;
            var close_data_time = parent_canvas.axis_x.index_to_value(index);
            return summary_from_position(date_time, close_data_time);
        }

        /// <summary>
        /// Returns an empty list unless both times have stored values. Otherwise it returns a
        /// parameter header plus one labelled entry for each visible line, with NaN shown as "0.00"
        /// and the mark set by comparing against `before_date_time`.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_date_time)
        {
            if (kdj_dic.ContainsKey(date_time) && kdj_dic.ContainsKey(before_date_time))
            {
                List<KeyValuePair<string, summary_value>> list = new List<KeyValuePair<string, summary_value>>();
                list.Add(new KeyValuePair<string, summary_value>("KDJFS(" + list_param[0] + "," + list_param[1] + "," + list_param[2] + ")", new summary_value("", BrushKeys.Gray8, SeriesMark.None, "", "", false)));
                var current_k = kdj_dic[date_time].k_value;
                var pre_k = kdj_dic[before_date_time].k_value;
                SeriesMark sm = SeriesMark.None;

                if (current_k > pre_k)
                    sm = SeriesMark.Up;
                else if (current_k < pre_k)
                    sm = SeriesMark.Down;
                var current_d = kdj_dic[date_time].d_value;
                var pre_d = kdj_dic[before_date_time].d_value;
                SeriesMark sm1 = SeriesMark.None;

                if (current_d > pre_d)
                    sm1 = SeriesMark.Up;
                else if (current_d < pre_d)
                    sm1 = SeriesMark.Down;
                var current_j = kdj_dic[date_time].j_value;
                var pre_j = kdj_dic[before_date_time].j_value;
                SeriesMark sm2 = SeriesMark.None;

                if (current_j > pre_j)
                    sm2 = SeriesMark.Up;
                else if (current_j < pre_j)
                    sm2 = SeriesMark.Down;
                if (list_series[0].is_show)
                {
                    list.Add(new KeyValuePair<string, summary_value>("K:", new summary_value(Double.IsNaN(kdj_dic[date_time].k_value) ? "0.00" : kdj_dic[date_time].k_value.ToString("F2"), "kdj.k", sm, k_series.series_pen.Brush.ToString(), "", false)));
                }
                if (list_series[1].is_show)
                {
                    list.Add(new KeyValuePair<string, summary_value>("D:", new summary_value(Double.IsNaN(kdj_dic[date_time].d_value) ? "0.00" : kdj_dic[date_time].d_value.ToString("F2"), "kdj.d", sm1, d_series.series_pen.Brush.ToString(), "", false)));
                }
                if (list_series[2].is_show)
                {
                    list.Add(new KeyValuePair<string, summary_value>("J:", new summary_value(Double.IsNaN(kdj_dic[date_time].j_value) ? "0.00" : kdj_dic[date_time].j_value.ToString("F2"), "kdj.j", sm2, j_series.series_pen.Brush.ToString(), "", false)));
                }
                return list;
            }
            return new List<KeyValuePair<string, summary_value>>();
        }
    }

    /// <summary>
    /// Holds the values computed for one bar time. `KdjPack` sets K, D and J and leaves
    /// `extra_value` unset.
    /// </summary>
    public class kdj_item_data
    {
        public double k_value;
        public double d_value;
        public double j_value;
        public double extra_value;
    }

}
