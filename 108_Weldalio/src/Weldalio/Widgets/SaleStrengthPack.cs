/*
 * Draws a subchart with a bid-count line, an ask-count line and a difference column series. Its
 * data comes from the trend data cached on the group's main series, not from its own requests. The
 * group manager maps m_group_manager_id to a GroupGather, whose main series supplies pre-request
 * values, axis scales, call-auction areas and per-time rows. update_request_reply_from_main_series
 * passes those rows through formulas.get_sale_strength_data, binds the resulting arrays to the
 * series and stores them per timestamp in sale_dic. UpdateTitleData and both summary_from_position
 * overloads read sale_dic to build title-bar and hover text, marking each value as Rise or Fall
 * against the previous timestamp. ClearPoints empties sale_dic together with every series.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Globalization;
using static Weldalio.UI.Theme;
using static Weldalio.Core.QuoteFields;
using Weldalio.Core.Protocols;
using Misc = Weldalio.Sdk.Misc;
using Weldalio.Sdk.Misc;
using System.Linq;
namespace Weldalio.Widgets
{
    /// <summary>
    /// Pack shown inside a chart group. Its data methods return early unless the group under
    /// m_group_manager_id has a main series, which they cast to TrendBasePack and TrendAndMaPack.
    /// </summary>
    public class SaleStrengthPack : TrendBasePack
    {
        /// <summary>
        /// Only the latest-price field is requested ahead of the main request. The pre-request
        /// reply itself is read from the main series' cache in
        /// update_pre_request_reply_from_main_series.
        /// </summary>
        private readonly List<QuoteField> pre_request_fields = new List<QuoteField>() { latest };
        /// <summary>
        /// A trend row yields a point only if both fields are present and each converts to double;
        /// rows lacking either are skipped entirely.
        /// </summary>
        private readonly List<Field> request_fields = new List<Field>() { bid_count, ask_count } ;

        /// <summary>
        /// Both name properties return the same fixed label, and both setters discard any assigned
        /// value.
        /// </summary>
        public override string pack_name
        {
            get { return "买卖力道"; }
            set { }
        }
        public override string display_name
        {
            get { return "买卖力道"; }
            set { }
        }
        public override List<QuoteField> get_pre_request_fields()
        {
            return pre_request_fields;
        }
        public override List<int> get_default_param()
        {
            return new List<int> { 9,3,3};
        }
        public override List<int> get_default_show()
        {
            return new List<int> { 1,1 };
        }
        public override List<string> get_default_color()
        {
            return new List<string> { "1", "7" };
        }
        /// <summary>
        /// Nothing in this class adds to this list, so callers always receive an empty list of
        /// ranges.
        /// </summary>
        List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>();
        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }
        public override List<string> get_left_param_name()
        {
            return new List<string> { };
        }
        /// <summary>
        /// Returns false for any list, including null.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            return false;
        }
        public override List<Field> get_request_fields()
        {
            return request_fields;
        }
        /// <summary>
        /// Both line series are also placed in list_series, and their pens are read back from it
        /// when the data is rebound. dif_count_series draws the difference as columns from zero.
        /// </summary>
        polyline_series bid_count_series = new polyline_series();
        polyline_series ask_count_series = new polyline_series();
        column_series dif_count_series = new column_series { is_zero_mode = true };
        auction_series bid_series = new auction_series();
        kcb_auction_series kcb_series = new kcb_auction_series();
        /// <summary>
        /// The same data object is assigned to kcb_series on every rebind. This class sets only
        /// kcb_series' begin time, end time and total seconds.
        /// </summary>
        kcb_auction_series_data kcb_series_data = new kcb_auction_series_data();

        /// <summary>
        /// Holds the bid, ask, dif and dea values per timestamp from the latest rebuild.
        /// SortedDictionary keeps keys in time order, so Last() and Keys yield the most recent
        /// entries, and a repeated timestamp overwrites the earlier item.
        /// </summary>
        SortedDictionary<DateTime, SaleStrengthDataItem> sale_dic = new SortedDictionary<DateTime, SaleStrengthDataItem>();
        public SaleStrengthPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            parent_canvas.axis_y.show_unit = true;
            parent_canvas.axis_ya.show_unit = true;
            parent_canvas.axis_y.format_string = "F0";

            parent_chart_navi.core_chart.canvas.add_series(bid_count_series, true);
            parent_chart_navi.core_chart.canvas.add_series(ask_count_series, false);
            parent_chart_navi.core_chart.canvas.add_series(dif_count_series, false);
            parent_chart_navi.core_chart.canvas.add_series(bid_series, false);
            parent_chart_navi.core_chart.canvas.add_series(kcb_series, false);

            bid_count_series.name = "委买";
            ask_count_series.name = "委卖";

            // list_series holds only these two line series, so list_series[0] and [1] in the
            // rebind refer to bid_count_series and ask_count_series.
            list_series.Add(bid_count_series);
            list_series.Add(ask_count_series);
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;

            bid_series.grid_lines_y_ratios = 3;
            bid_series.type = 2;
            // This flag is captured by both handlers below. It becomes true only after a size
            // change arrives while the canvas is visible, so becoming visible replots only once
            // the plot area has been measured.
            bool is_size_init = false;
            // On becoming visible, pushes _security back into the chart widget. If a size was
            // already seen, it also recomputes the y divisions and replots.
            parent_canvas.IsVisibleChanged += (sender, e) => { if ((bool)e.NewValue)
                                                               {
                                                                   if (parent_chart_navi != null)
                                                                   {
                                                                       parent_chart_navi.Security = _security;
                                                                   }
                                                                   if (is_size_init) {
                                                                       cal_y_axis_count();
                                                                       parent_canvas.re_plot_all_serieses();
                                                                   }
                                                               }
                                                             };
            // Size changes while the canvas is hidden are ignored. A later visibility change also
            // skips the replot unless an earlier visible resize set is_size_init.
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
        /// Empties sale_dic along with all five series, so the title bar and hover summaries find
        /// no stale timestamps.
        /// </summary>
        public override void ClearPoints()
        {
            sale_dic.Clear();
            bid_count_series.OnlyClearSeries_data();
            ask_count_series.OnlyClearSeries_data();
            dif_count_series.OnlyClearSeries_data();
            bid_series.OnlyClearSeries_data();
            kcb_series.OnlyClearSeries_data();
        }
        /// <summary>
        /// Reads the main series' pre-request cache. Nothing changes when the group is not
        /// registered, has no main series, or its cache is null or empty.
        /// </summary>
        public override void update_pre_request_reply_from_main_series(bool is_lastest_update, bool is_need_re_cal)
        {
            GroupGather temp;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out temp))
            {
                if (temp.main_serise == null)
                {
                    return;
                }
                var pre_request_cache = (temp.main_serise as TrendBasePack).group_trend_pre_request_cache_dic;
                if (pre_request_cache != null && pre_request_cache.Count > 0)
                {
                    // prev_close is read directly by indexer once the cache is non-empty. A NaN
                    // previous close clears the y range before the layout below is applied.
                    if (double.IsNaN(pre_request_cache[prev_close].ValueAsDouble()))
                    {
                        parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);
                        parent_canvas.axes.replot();
                    }
                    bid_count_series.parent_canvas.axis_y.base_value = 0;
                    // Splits the x axis into four equal parts, recomputes y divisions for the
                    // current plot height, and then assigns axis_y to axis_ya.
                    bid_count_series.parent_canvas.axes.x_ratios = Misc.average_layout(4);
                    cal_y_axis_count();
                    bid_count_series.parent_canvas.axis_x.family = family;
                    bid_count_series.parent_canvas.axis_ya = bid_count_series.parent_canvas.axis_y;
                }
            }
        }
        /// <summary>
        /// Forwards the theme change to the column and auction series before the base pack's own
        /// handling.
        /// </summary>
        public override void DoThemeColorChanged()
        {
            dif_count_series.DoThemeColorChanged();
            bid_series.DoThemeColorChanged();
            base.DoThemeColorChanged();
        }
        /// <summary>
        /// Rebuilds every series from the main series' cached trend reply. sale_dic is cleared
        /// first, so after any return below it holds only this reply's timestamps, or none at all.
        /// </summary>
        public override void update_request_reply_from_main_series(bool is_lastest_update, bool is_need_re_cal)
        {
            GroupGather temp;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out temp))
            {
                if (temp.main_serise == null) {
                    return;
                }
                TrendReplyData trend_reply_data = (temp.main_serise as TrendBasePack).group_trend_data_cache_dic;
                // Copies the call-auction flags and area from the main series' canvas.
                // summary_from_position and UpdateTitleData subtract jihe_area.Width when turning
                // a mouse x into an axis ratio.
                parent_canvas.has_jihe = (temp.main_serise as TrendAndMaPack).parent_canvas.has_jihe;
                parent_canvas.jihe_area = (temp.main_serise as TrendAndMaPack).parent_canvas.jihe_area;
                parent_canvas.has_kcb_jihe = (temp.main_serise as TrendAndMaPack).parent_canvas.has_kcb_jihe;
                sale_dic.Clear();
                #region[key:trend reply data to this series data]
                polyline_series_data ask_series_data = new polyline_series_data();
                polyline_series_data bid_series_data;
                column_series_data column_series_data_;
                List<double> vol_list;
                List<double> position_list;
                // The auction time range for kcb_series is computed only once. A begin or end
                // still at year 1, the default DateTime, means the range has not been set yet.
                if (Weldalio.Sdk.SecurityToBlock.instance.IsCYB_KCB(_security))
                {
                    if (parent_canvas.has_kcb_jihe == true)
                    {
                        if (kcb_series.begin_time.Year == 1 || kcb_series.end_time.Year == 1)
                        {
                            // The session string is split on commas and needs at least six
                            // entries. Entries 4 and 5 hold the begin and end times in
                            // yyyyMMddHHmm form.
                            var array = Weldalio.Sdk.time_zone_market_info_service.instance.GetAuctiontimeSession(_security).Split(',');
                            if (array.Length >= 6)
                            {
                                var begin_str = array[4];
                                var end_str = array[5];
                                try
                                {
                                    DateTime begin_time, end_time;
                                    // TryParseExact leaves the default DateTime when parsing
                                    // fails, so a bad string stores year 1 and the block runs
                                    // again on the next update. Example: begin 09:15 and end 09:25
                                    // on the same day give total_seconds 600.
                                    DateTime.TryParseExact(begin_str, "yyyyMMddHHmm",
                                       CultureInfo.CurrentCulture, DateTimeStyles.None, out begin_time);
                                    DateTime.TryParseExact(end_str, "yyyyMMddHHmm",
                                    CultureInfo.CurrentCulture, DateTimeStyles.None, out end_time);
                                    TimeSpan temp_begin_time = new TimeSpan(begin_time.Ticks);
                                    TimeSpan temp_end_time = new TimeSpan(end_time.Ticks);
                                    TimeSpan TimesSpaned = temp_end_time.Subtract(temp_begin_time);
                                    kcb_series.total_seconds = TimesSpaned.TotalSeconds;
                                    kcb_series.begin_time = begin_time;
                                    kcb_series.end_time = end_time;
                                }
                                catch (Exception e)
                                {

                                }
                            }
                        }
                    }
                }

                // With no usable reply, the three visible series show a single NaN point at the
                // current time. sale_dic stays empty, so the title bar shows only its header.
                if (trend_reply_data == null || trend_reply_data.IsBad())
                {
                    ask_series_data.points.Clear();
                    ask_series_data.points.Add(new polyline_point(double.NaN, DateTime.Now));
                    // BeginEditMode and EndEditMode bracket the assignments, and the finally block
                    // ends edit mode even if an assignment throws.
                    parent_canvas.BeginEditMode();
                    try
                    {
                        bid_count_series.series_data = ask_series_data;
                        ask_count_series.series_data = ask_series_data;
                        dif_count_series.series_data = ask_series_data;
                        bid_series.series_data = new acuction_series_data();
                        kcb_series.series_data = kcb_series_data;
                    }
                    finally
                    {
                        parent_canvas.EndEditMode();
                    }
                    UpdateTitleData();
                    return;
                }
                // The x-axis scales come from the main series. The market's trading sessions are
                // applied only when is_mulity_trend is false or mulity_count is 1.
                parent_canvas.axis_x.set_scales((temp.main_serise as TrendBasePack).trend_asix_scales);
                parent_canvas.axis_x.is_mulity_trend = (temp.main_serise as TrendAndMaPack).parent_canvas.axis_x.is_mulity_trend;
                parent_canvas.axis_x.mulity_count = (temp.main_serise as TrendAndMaPack).parent_canvas.axis_x.mulity_count;
                if (!parent_canvas.axis_x.is_mulity_trend || parent_canvas.axis_x.mulity_count == 1)
                {

                    parent_canvas.axis_x.set_trading_session_collection(_security.Market.Info.TradeTime);
                }
                parent_canvas.grid_lines.set_axis_count(parent_canvas.axis_x.get_count());
                bid_series_data = new polyline_series_data();
                column_series_data_ = new column_series_data();
                vol_list = new List<double>();
                position_list = new List<double>();
                // Seed values for pushed rows that carry no update. Such a value is replaced by
                // the previous accepted row's value, or by 0 before the first accepted row.
                double prev_vol = 0;
                double prev_position = 0;
                // Each accepted row adds one zero-valued point to each of the three data lists and
                // one entry each to vol_list and position_list. Index i therefore lines up across
                // all five, and the point values are filled in after the formula runs.
                foreach (TrendReplyDataItem item in trend_reply_data.data)
                {
                    if (item.field_values.ContainsKey(bid_count) && item.field_values.ContainsKey(ask_count))
                    {
                        if (item.field_values[bid_count].TryValueAsDouble(out double vol))
                        {
                            if (item.field_values[ask_count].TryValueAsDouble(out double position))
                            {
                                if (vol.IsPushNoUpdate()) {
                                    vol = prev_vol;
                                }
                                if (position.IsPushNoUpdate())
                                {
                                    position = prev_position;
                                }
                                // ask_series_data later receives array_bid and is bound to
                                // bid_count_series. bid_series_data receives array_ask and goes to
                                // ask_count_series.
                                ask_series_data.points.Add(new polyline_point(0, item.date_time));
                                bid_series_data.points.Add(new polyline_point(0, item.date_time));
                                column_series_data_.points.Add(new column_point(0, 0, item.date_time, ""));
                                vol_list.Add(vol);
                                position_list.Add(position);
                                prev_vol = vol;
                                prev_position = position;
                            }
                        }
                    }
                }
                // When every bid and ask value is 0 or NaN, all lists are emptied so nothing is
                // plotted, and the zero-length arrays reach the empty-range branch below. All
                // returns true on an empty list, so lists that are already empty are simply
                // cleared again.
                if (vol_list.All(c => c == 0 || double.IsNaN(c))) {
                    if (position_list.All(c => c == 0 || double.IsNaN(c)))
                    {
                        vol_list.Clear();
                        position_list.Clear();
                        ask_series_data.points.Clear();
                        bid_series_data.points.Clear();
                        column_series_data_.points.Clear();
                    }
                }
                double[] array_vol = vol_list.ToArray();
                double[] array_position = position_list.ToArray();
                // These output arrays are sized to the accepted row count for
                // formulas.get_sale_strength_data to fill.
                double[] array_bid = new double[vol_list.Count];
                double[] array_ask = new double[vol_list.Count];
                double[] array_dif = new double[vol_list.Count];
                double[] array_dea = new double[vol_list.Count];
                formulas.get_sale_strength_data(array_vol, array_position, array_bid, array_ask, array_dif, array_dea);
                // Copies the formula's outputs into the points by index and records each
                // timestamp's four values in sale_dic. Each column runs from 0 to dif.
                for (int i = 0; i < vol_list.Count; i++)
                {
                    ask_series_data.points[i].value = array_bid[i];
                    bid_series_data.points[i].value = array_ask[i];
                    column_series_data_.points[i].begin_value = 0;
                    column_series_data_.points[i].end_value = array_dif[i];
                    column_series_data_.points[i].close_price = array_dif[i];
                    var item = new SaleStrengthDataItem() { bid = array_bid[i], ask = array_ask[i], dif = array_dif[i], dea = array_dea[i] };
                    sale_dic[ask_series_data.points[i].date_time] = item;
                }
                // Collects the non-NaN dif values. If none remain (no rows, or every dif is NaN),
                // the y range becomes 0..0 and the series are rebound without taking Min or Max,
                // which would throw on an empty sequence.
                List<double> array_dif_count_list = new List<double>();
                foreach (var item in array_dif)
                {
                    if (!double.IsNaN(item))
                    {
                        array_dif_count_list.Add(item);
                    }                    
                }
                if (array_dif_count_list.Count <= 0)
                {
                    parent_canvas.axis_y.set_single_range(0, 0);
                    parent_canvas.BeginEditMode();
                    try
                    {
                        bid_count_series.series_data = ask_series_data;
                        ask_count_series.series_data = ask_series_data;
                        dif_count_series.series_data = ask_series_data;
                        bid_series.series_data = new acuction_series_data();
                        kcb_series.series_data = kcb_series_data;
                    }
                    finally
                    {
                        parent_canvas.EndEditMode();
                    }
                    UpdateTitleData();
                    return;
                }
                // The lower bound is the smallest dif if that is 0 or below, otherwise 0. The
                // upper bound is the largest bid or ask. Example: difs 5 and -3 with bid max 800
                // and ask max 600 give a range of -3..800; difs 2 and 4 give 0..800.
                double dif_min = array_dif_count_list.Min() > 0 ? 0 : array_dif_count_list.Min();
                double dif_max = Math.Max(array_bid.Max(), array_ask.Max());
                parent_canvas.axis_y.base_value = dif_min;
                bid_count_series.parent_canvas.axis_y.set_single_range(dif_min, dif_max);

                parent_canvas.BeginEditMode();
                try
                {
                    // The lines take the pens of their list_series entries and their new data
                    // lists. The auction series receives a fresh empty data object on every
                    // rebuild.
                    bid_count_series.series_pen = list_series[0].series_pen;
                    bid_count_series.series_data = ask_series_data;
                    ask_count_series.series_pen = list_series[1].series_pen;
                    ask_count_series.series_data = bid_series_data;
                    dif_count_series.series_data = column_series_data_;
                    bid_series.series_data = new acuction_series_data();
                    kcb_series.series_data = kcb_series_data;
                }
                finally
                {
                    parent_canvas.EndEditMode();
                }
                // Refreshes the title bar only after sale_dic has been fully rebuilt.
                UpdateTitleData();
                #endregion

            }
        }
        /// <summary>
        /// Picks an even number of horizontal divisions, one pair per 60 pixels of plot height,
        /// with a minimum of 1. Example: a height of 200 gives floor(200/2/30)=3, times 2 = 6; a
        /// height of 50 gives 0, which is raised to 1.
        /// </summary>
        void cal_y_axis_count()
        {
            uint divide_count = (uint)Math.Floor(parent_canvas.plot_area.Height / 2 / 30) * 2;
            if (divide_count < 1) {
                divide_count = 1;
            }
            parent_canvas.axes.y_ratios = Misc.average_layout(divide_count);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(divide_count);
        }
        /// <summary>
        /// Builds the title bar from sale_dic. It uses the timestamp under the last mouse x if that
        /// is a key, otherwise the last two keys. Any exception is caught, so a missing group
        /// widget just leaves the title bar unfilled.
        /// </summary>
        public void UpdateTitleData()
        {
            try
            {
                ChartGroupWidget group_Widget = Helpers.get_nearest_parent_with_type<ChartGroupWidget>(parent_chart_navi);
                // pre_mouse_x is stored by summary_from_position. The conversion subtracts the
                // auction-area and y-axis widths, then divides by the plot width.
                double mouse_ratio = (pre_mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;
                // With the cross line on and the mouse inside the grid, this returns without
                // filling the title bar.
                if (group_Widget.menu_is_show_cross_line)
                {
                    if (!group_Widget.is_out_chart_grid())
                    {
                        return;
                    }
                }
                // Outside the grid, the ratio is pinned to 1, the right end of the axis.
                if (group_Widget.is_out_chart_grid())
                {
                    mouse_ratio = 1;
                }
                List<summary_value> p_summary_values_list = new List<summary_value>();
                p_summary_values_list.Add(new summary_value("买卖力道", BrushKeys.Gray8, SeriesMark.None, "", "", false));
                if (sale_dic.ContainsKey(parent_canvas.axis_x.ratio_to_value(mouse_ratio)))
                {
                    DateTime temp_time = parent_canvas.axis_x.ratio_to_value(mouse_ratio);
                    int index = parent_canvas.axis_x.value_to_index(temp_time);
                    // The previous point is the axis index one before, clamped to 0. If that
                    // timestamp is missing from sale_dic, the method returns without filling the
                    // title bar.
                    index = index - 1 >= 0 ? index - 1 : 0;
                    DateTime temp_time_1 = parent_canvas.axis_x.index_to_value(index);
                    if (!sale_dic.ContainsKey(temp_time) || !sale_dic.ContainsKey(temp_time_1))
                    {
                        return;
                    }
                    double bid = sale_dic[temp_time].bid;
                    double ask = sale_dic[temp_time].ask;
                    double dif = sale_dic[temp_time].dif;
                    double dea = sale_dic[temp_time].dea;
                    double bef_bid = sale_dic[temp_time_1].bid;
                    double bef_ask = sale_dic[temp_time_1].ask;
                    double bef_dif = sale_dic[temp_time_1].dif;
                    double bef_dea = sale_dic[temp_time_1].dea;
                    SeriesMark mark = SeriesMark.None;
                    if (bid > bef_bid)
                    {
                        mark = SeriesMark.Rise;
                    }
                    else if (bid < bef_bid)
                    {
                        mark = SeriesMark.Fall;
                    }
                    SeriesMark ask_mark = SeriesMark.None;
                    if (ask > bef_ask)
                    {
                        ask_mark = SeriesMark.Rise;
                    }
                    else if (ask < bef_ask)
                    {
                        ask_mark = SeriesMark.Fall;
                    }                         
                    SeriesMark dif_mark = SeriesMark.None;
                    if (dif > bef_dif)
                    {
                        dif_mark = SeriesMark.Rise;
                    }
                    else if (dif < bef_dif)
                    {
                        dif_mark = SeriesMark.Fall;
                    }
                    SeriesMark dea_mark = SeriesMark.None;
                    if (dea > bef_dea)
                    {
                        dea_mark = SeriesMark.Rise;
                    }
                    else if (dea < bef_dea)
                    {
                        dea_mark = SeriesMark.Fall;
                    }
                    // The difference and ratio texts both use the colour for the sign of dif.
                    string dif_color_str = ConvertWhenByZero(dif);
                    p_summary_values_list.Add(
                        new summary_value("委买:" + get_vol_value(sale_dic[temp_time].bid) , Theme.BrushUnThemeKeys.boll.mid
                            , mark, bid_count_series.series_pen.Brush.ToString(), "", false));
                    p_summary_values_list.Add(
                        new summary_value("委卖:" + get_vol_value(sale_dic[temp_time].ask), Theme.BrushUnThemeKeys.boll.upper
                            , ask_mark
                            , ask_count_series.series_pen.Brush.ToString(), "", false));
                    p_summary_values_list.Add(
                        new summary_value("委差:" + get_vol_value(sale_dic[temp_time].dif) , string.Empty
                            , dif_mark
                            , dif_color_str, "", false));
                    // The ratio entry is left out when dea is NaN.
                    if (!double.IsNaN(sale_dic[temp_time].dea)) {
                        p_summary_values_list.Add(
                            new summary_value("多空比:" + get_dea_value(sale_dic[temp_time].dea), string.Empty
                                , dea_mark
                                , dif_color_str, "", false));
                    }              
                    group_Widget.FillTitleBarContent(p_summary_values_list, GetType());
                }
                else 
                {   
                    // The fallback uses the last key and the one before it. With a single key both
                    // are the same, so every mark is None. With sale_dic empty, only the header
                    // entry is sent.
                    if (sale_dic.Any())
                    {
                        List<DateTime> first_key_list = sale_dic.Keys.ToList();
                        DateTime temp_time = first_key_list[first_key_list.Count - 1];
                        int index = first_key_list.Count - 2 >= 0 ? first_key_list.Count - 2 : 0;
                        DateTime temp_time_1 = first_key_list[index];
                        if (!sale_dic.ContainsKey(temp_time) || !sale_dic.ContainsKey(temp_time_1))
                        {
                            return;
                        }
                        double bid = sale_dic[temp_time].bid;
                        double ask = sale_dic[temp_time].ask;
                        double dif = sale_dic[temp_time].dif;
                        double dea = sale_dic[temp_time].dea;
                        double bef_bid = sale_dic[temp_time_1].bid;
                        double bef_ask = sale_dic[temp_time_1].ask;
                        double bef_dif = sale_dic[temp_time_1].dif;
                        double bef_dea = sale_dic[temp_time_1].dea;
                        SeriesMark mark = SeriesMark.None;
                        if (bid > bef_bid)
                        {
                            mark = SeriesMark.Rise;
                        }
                        else if (bid < bef_bid)
                        {
                            mark = SeriesMark.Fall;
                        }
                        SeriesMark ask_mark = SeriesMark.None;
                        if (ask > bef_ask)
                        {
                            ask_mark = SeriesMark.Rise;
                        }
                        else if (ask < bef_ask)
                        {
                            ask_mark = SeriesMark.Fall;
                        }
                        SeriesMark dif_mark = SeriesMark.None;
                        if (dif > bef_dif)
                        {
                            dif_mark = SeriesMark.Rise;
                        }
                        else if (dif < bef_dif)
                        {
                            dif_mark = SeriesMark.Fall;
                        }
                        SeriesMark dea_mark = SeriesMark.None;
                        if (dea > bef_dea)
                        {
                            dea_mark = SeriesMark.Rise;
                        }
                        else if (dea < bef_dea)
                        {
                            dea_mark = SeriesMark.Fall;
                        }
                        string dif_color_str = ConvertWhenByZero(dif);
                        p_summary_values_list.Add(
                            new summary_value("委买:" + get_vol_value(sale_dic[temp_time].bid) , Theme.BrushUnThemeKeys.boll.mid
                                , mark, bid_count_series.series_pen.Brush.ToString(), "", false));
                        p_summary_values_list.Add(
                            new summary_value("委卖:" + get_vol_value(sale_dic[temp_time].ask), Theme.BrushUnThemeKeys.boll.upper
                                , ask_mark
                                , ask_count_series.series_pen.Brush.ToString(), "", false));
                        p_summary_values_list.Add(
                            new summary_value("委差:" + get_vol_value(sale_dic[temp_time].dif) , string.Empty
                                , dif_mark
                                , dif_color_str, "", false));
                        if (!double.IsNaN(sale_dic[temp_time].dea)) {
                            p_summary_values_list.Add(
                            new summary_value("多空比:" + get_dea_value(sale_dic[temp_time].dea), string.Empty
                                , dea_mark
                                , dif_color_str, "", false));
                        }                        
                    }
                    group_Widget.FillTitleBarContent(p_summary_values_list, GetType());
                }
            }
            catch(Exception e)
            {

            }
        }

        /// <summary>
        /// Stores mouse_x for UpdateTitleData, converts it to an axis time, and falls back to the
        /// latest key when that time has no entry. If sale_dic is empty, the unmatched time is kept
        /// and the overload below returns an empty list.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x)
        {
            pre_mouse_x = mouse_x;
            double ratio_x = (mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;
            DateTime cur_time = parent_canvas.axis_x.ratio_to_value(ratio_x);
            if (!sale_dic.ContainsKey(cur_time))
            {
                if (sale_dic.Count != 0)
                {
                    cur_time = sale_dic.Last().Key;
                }
            }
            int i = parent_canvas.axis_x.value_to_index(cur_time);
            // The previous index is clamped at 0. At index 0 both times coincide, so every mark
            // comes out None.
            i = i - 1 > 0 ? i - 1 : 0;
            DateTime temp_time = parent_canvas.axis_x.index_to_value(i);
            return summary_from_position(cur_time, temp_time);
        }
        /// <summary>
        /// Returns a header entry plus labelled bid, ask, difference and (when dea is not NaN)
        /// ratio values. It returns an empty list when either timestamp is missing from sale_dic.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_date_time)
        {
            if (sale_dic.ContainsKey(date_time) && sale_dic.ContainsKey(before_date_time))
            {
                List<KeyValuePair<string, summary_value>> data = new List<KeyValuePair<string, summary_value>>();
                data.Add(new KeyValuePair<string, summary_value>("买卖力道", new summary_value("", BrushKeys.Gray8, SeriesMark.None, "", "", false)));
                double bid = sale_dic[date_time].bid;
                double ask = sale_dic[date_time].ask;
                double dif = sale_dic[date_time].dif;
                double dea = sale_dic[date_time].dea;
                double bef_bid = sale_dic[before_date_time].bid;
                double bef_ask = sale_dic[before_date_time].ask;
                double bef_dif = sale_dic[before_date_time].dif;
                double bef_dea = sale_dic[before_date_time].dea;
                SeriesMark mark = SeriesMark.None;
                if (bid > bef_bid)
                {
                    mark = SeriesMark.Rise;
                }
                else if (bid < bef_bid)
                {
                    mark = SeriesMark.Fall;
                }
                SeriesMark ask_mark = SeriesMark.None;
                if (ask > bef_ask)
                {
                    ask_mark = SeriesMark.Rise;
                }
                else if (ask < bef_ask)
                {
                    ask_mark = SeriesMark.Fall;
                }
                SeriesMark dif_mark = SeriesMark.None;
                if (dif > bef_dif)
                {
                    dif_mark = SeriesMark.Rise;
                }
                else if (dif < bef_dif)
                {
                    dif_mark = SeriesMark.Fall;
                }
                SeriesMark dea_mark = SeriesMark.None;
                if (dea > bef_dea)
                {
                    dea_mark = SeriesMark.Rise;
                }
                else if (dea < bef_dea)
                {
                    dea_mark = SeriesMark.Fall;
                }
                string dif_color_str = ConvertWhenByZero(dif);
                data.Add(new KeyValuePair<string, summary_value>("委买:", 
                    new summary_value(get_vol_value(sale_dic[date_time].bid), Theme.BrushUnThemeKeys.boll.mid
                    , mark, bid_count_series.series_pen.Brush.ToString(), "", false)));
                data.Add(new KeyValuePair<string, summary_value>("委卖:",
                    new summary_value(get_vol_value(sale_dic[date_time].ask), Theme.BrushUnThemeKeys.boll.upper
                    , ask_mark, ask_count_series.series_pen.Brush.ToString(), "", false)));
                data.Add(new KeyValuePair<string, summary_value>("委差:", 
                        new summary_value(get_vol_value(sale_dic[date_time].dif), string.Empty
                    , dif_mark, dif_color_str, "", false)));
                if (!double.IsNaN(sale_dic[date_time].dea)) {
                    data.Add(new KeyValuePair<string, summary_value>("多空比:",
                            new summary_value(get_dea_value(sale_dic[date_time].dea), string.Empty
                        , dea_mark, dif_color_str, "", false)));
                }

                return data;
            }
            return new List<KeyValuePair<string, summary_value>>();

        }
        /// <summary>
        /// Maps the sign of a value to a theme brush: 0 gives the unchanged colour, positive the
        /// rise colour, and negative the fall colour. NaN passes the != 0 test but fails &gt; 0, so
        /// it gets the fall colour.
        /// </summary>
        private string ConvertWhenByZero(double data)
        {
            string brushKey = BrushKeys.DataUnchanged;
            if (data != 0)
            {
                brushKey = data > 0 ? BrushKeys.DataRise : BrushKeys.DataFall;
            }
            return Brushes[brushKey].ToString();
        }
        /// <summary>
        /// Formats counts as absolute values. NaN or double.MinValue gives 0 in the given format, a
        /// negative is flipped, and anything above 10000 is divided by 10000 and shown with two
        /// decimals plus a unit suffix. Example: -123456 gives 12.35 with the suffix, while exactly
        /// 10000 stays 10000.
        /// </summary>
        private string get_vol_value(double value, string format = "F0")
        {
            if (double.IsNaN(value) || value == double.MinValue)
            {
                return 0.ToString(format);
            }
            if (value < 0)
            {
                value = -1 * value;
            }
            if (value > 10000)
            {
                return (value / 10000 * 1).ToString("F2") + "万";
            }
            return value.ToString(format);
        }

        /// <summary>
        /// Two-decimal text for dea, with NaN or double.MinValue shown as 0.00.
        /// </summary>
        private string get_dea_value(double value)
        {
            if (double.IsNaN(value) || value == double.MinValue)
            {
                return "0.00";
            }

            return value.ToString("F2");

        }
    }
    /// <summary>
    /// One timestamp's outputs from formulas.get_sale_strength_data, as stored in sale_dic and read
    /// by the title and hover summaries.
    /// </summary>
    class SaleStrengthDataItem
    {
        public double bid;
        public double ask;
        public double dif;
        public double dea;
    }
}
