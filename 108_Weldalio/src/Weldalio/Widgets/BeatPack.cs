/*
 * Draws a column chart of how much the cumulative transaction count grows between consecutive
 * points of an intraday trend chart, and shows the latest or hovered value with a direction arrow
 * in the title bar and tooltip. The pack holds no feed of its own. It belongs to a chart group and
 * copies its data and layout from the group's main series.
 * update_pre_request_reply_from_main_series sets the Y range and axis layout.
 * update_request_reply_from_main_series rebuilds the columns and kdj_dic. UpdateTitleData and both
 * summary_from_position overloads only read kdj_dic, so they show nothing useful until a request
 * reply has filled it.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI;
using FontWeight = System.Windows.FontWeight;
using System.Globalization;
namespace Weldalio.Widgets
{
    public class BeatPack : TrendBasePack
    {
        /// <summary>
        /// The pre-request asks only for the transaction count, because its value becomes the upper
        /// bound of the Y axis in update_pre_request_reply_from_main_series.
        /// </summary>
        private readonly List<QuoteField> pre_request_fields = new List<QuoteField>() { QuoteFields.transaction_count};
        private readonly List<Field> request_fields = new List<Field>();
        readonly List<Field> subscription_fields = new List<Field>() { QuoteFields.transaction_count };
        /// <summary>
        /// Running value from the previous node while the columns are built. It is reset to 0
        /// before each rebuild, so the first column equals the first node's full cumulative count.
        /// </summary>
        double last_volume = 0;
        /// <summary>
        /// Previous column height, used to sort each column as fall, equal or rise. It is reset to
        /// 0 before each rebuild.
        /// </summary>
        double last_diff = 0;
        /// <summary>
        /// Previous close price, used to mark whether the price changed. It is reset to 0 before
        /// each rebuild.
        /// </summary>
        double last_price = 0;
        /// <summary>
        /// Series for the auction window. Its begin_time, end_time and total_seconds are filled
        /// once from the market's auction session string, and its data object is only ever
        /// assigned, never filled here.
        /// </summary>
        kcb_auction_series kcb_series = new kcb_auction_series();
        kcb_auction_series_data kcb_series_data = new kcb_auction_series_data();

        public override List<QuoteField> get_pre_request_fields()
        {
            return pre_request_fields;
        }
        public override List<Field> get_request_fields()
        {
            return request_fields;
        }
        public override string pack_name
        {
            get { return "跳动量"; }
            set { }
        }

        public override string display_name
        {
            get { return "跳动量"; }
            set { }
        }

        /// <summary>
        /// The columns drawn on the canvas. volume_series_data is cleared and refilled on every
        /// request reply and then reassigned to the series.
        /// </summary>
        column_series volume_series = new column_series();
        column_series_data volume_series_data = new column_series_data();
        public uint grid_line_y_ratio_count = 3; // grid lines along Y
        public uint grid_line_x_ratio_count = 8;
        public uint axex_x_ratio_count = 8;       // axes tikcs along X 
        /// <summary>
        /// Keyed by each point's timestamp. k_value is the column height, d_value is 0 when the
        /// close price equals the previous point's and 1 otherwise, and j_value is 0, 1 or 2 for a
        /// fall, equal or rise against the previous column. The sorted order lets the last key
        /// stand for the latest point.
        /// </summary>
        SortedDictionary<DateTime, kdj_item_data> kdj_dic = new SortedDictionary<DateTime, kdj_item_data>();
        /// <summary>
        /// Registers both series on the canvas and stores the group id, which is later used to find
        /// the main series in ChartGroupManager. Without a matching group id, neither update method
        /// does anything.
        /// </summary>
        public BeatPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
            : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            parent_canvas.axis_y.show_unit = true;
            parent_canvas.axis_y.show_base_zero = true;

            parent_canvas.add_series(volume_series, true);
            parent_canvas.add_series(kcb_series, false);
            m_group_manager_id = group_manager_id;
            this._is_main_serise_in_group = is_main_series_in_group;
            // On resize, the number of Y ticks depends on the plot height, so it is recalculated
            // before replotting. Hidden canvases are skipped.
            parent_canvas.SizeChanged += (sender, e) =>
            {
                if (!parent_canvas.IsVisible)
                {
                    return;
                }
                cal_y_axis_count();
                parent_canvas.re_plot_all_serieses();
            };
        }

        public override void DoThemeColorChanged()
        {
            volume_series.DoThemeColorChanged();
        }

        public override List<int> get_default_param()
        {
            return new List<int>();
        }

        public override List<string> get_default_color()
        {
            return new List<string>();
        }

        public override bool is_param_correct(List<int> load_list_param)
        {
            return false;
        }
        /// <summary>
        /// Only the column points are cleared. kdj_dic keeps its entries until the next request
        /// reply clears it.
        /// </summary>
        public override void ClearPoints()
        {
            this.volume_series_data.points.Clear();
        }
        /// <summary>
        /// has_jihe is changed only when is_need_actuion is set. Otherwise the canvas keeps
        /// whatever value it already had.
        /// </summary>
        private void is_show_jihe_area()//检测是否显示集合竞价线
        {
            if (this.is_need_actuion)
            {
                if (!is_need_bid_by_market(this._security))
                {
                    parent_canvas.has_jihe = false;
                    return;
                }
                parent_canvas.has_jihe = true;

            }
        }

        /// <summary>
        /// Does nothing unless the group exists, has a main series, and that series has a non-empty
        /// pre-request cache. It then sets the Y range from 0 to the cached transaction count,
        /// along with unit scaling and the X tick layout.
        /// </summary>
        public override void update_pre_request_reply_from_main_series(bool is_lastest_update, bool is_need_re_cal)
        {
            GroupGather group_gather = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out group_gather))
            {
                if (group_gather.main_serise == null)
                {
                    return;
                }
                Dictionary<Field, FieldValue> pre_request_cache_dic = (group_gather.main_serise as TrendBasePack).group_trend_pre_request_cache_dic;
                if (pre_request_cache_dic != null && pre_request_cache_dic.Count > 0)
                {
                    Dictionary<Field, FieldValue> dic = pre_request_cache_dic;
                    if (dic.ContainsKey(QuoteFields.transaction_count))
                    {
                        double i_max = 0;
                        // The range is set only when the value parses and is not NaN. Otherwise
                        // the previous Y range stays in place.
                        if (dic[QuoteFields.transaction_count].TryValueAsDouble(out i_max))
                        {
                            if (!double.IsNaN(i_max))
                            {
                                parent_canvas.axis_y.set_single_range(0, i_max);
                            }
                        }
                    }

                    // Y ticks depend on the current plot height, so they are recalculated whenever
                    // the pre-request reply arrives.
                    cal_y_axis_count();
                    parent_canvas.has_jihe = (group_gather.main_serise as TrendAndMaPack).parent_canvas.has_jihe;//保持一致
                    this.parent_canvas.axis_y.format_string = "F0";
                    if (!Security.IsNullOrBad(this._security))
                    {
                        // Axis labels are scaled by the market's shares-per-unit value. This is
                        // skipped for a null or bad security, which leaves the previous scale.
                        this.parent_canvas.axis_y.unit_scale = this._security.Market.Info.ShareCountPerUnit;
                    }

                    parent_canvas.axis_x.family = family;//虽然axisY也有family,但是每次渲染的时候会重新设置，所以不用管
                    parent_canvas.axis_ya = volume_series.parent_canvas.axis_y;
                    parent_canvas.axis_x.show_last = false;
                    // Wide canvases get 12 equal X divisions and narrow ones get 6. For example, a
                    // 500 px canvas uses 12 and a 300 px canvas uses 6.
                    if (parent_canvas.ActualWidth > 400)
                    {
                        parent_canvas.axes.x_ratios = Misc.average_layout(12);
                        parent_canvas.grid_lines.x_ratios = Misc.average_layout(12);
                    }
                    else
                    {
                        parent_canvas.axes.x_ratios = Misc.average_layout(6);
                        parent_canvas.grid_lines.x_ratios = Misc.average_layout(6);
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds the columns and kdj_dic from the main series' trend cache, copies the auction
        /// area settings and X axis from the main series, and then refreshes the title bar. Any
        /// exception is swallowed, so a failed rebuild leaves the display as it was at the point of
        /// failure.
        /// </summary>
        public override void update_request_reply_from_main_series(bool is_lastest_update, bool is_need_re_cal)
        {
            try
            {
                GroupGather group_gather = null;
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out group_gather))
                {
                    if (group_gather.main_serise == null)
                    {
                        return;
                    }
                    TrendReplyData reply = (group_gather.main_serise as TrendBasePack).group_trend_data_cache_dic;
                    // kdj_dic is cleared before anything else, so on the empty-data path the title
                    // bar shows only the label.
                    kdj_dic.Clear();
                    TrendReplyData dict = reply;
                    parent_canvas.has_jihe = (group_gather.main_serise as TrendAndMaPack).parent_canvas.has_jihe;
                    parent_canvas.jihe_area = (group_gather.main_serise as TrendAndMaPack).parent_canvas.jihe_area;
                    parent_canvas.has_kcb_jihe = (group_gather.main_serise as TrendAndMaPack).parent_canvas.has_kcb_jihe;
                    // The auction window times are loaded only for securities in the block checked
                    // by IsCYB_KCB, and only when the main series shows that auction area.
                    if (Sdk.SecurityToBlock.instance.IsCYB_KCB(_security) && parent_canvas.has_kcb_jihe)
                    {
                        // Year 1 means the time is still the default DateTime. After a failed
                        // parse the time stays at year 1, so loading is retried on the next reply.
                        if (kcb_series.begin_time.Year == 1 || kcb_series.end_time.Year == 1)
                        {
                            var time = time_zone_market_info_service.instance.GetAuctiontimeSession(_security);
                            string[] auctiontimes = time.Split(',');
                            // The session string is split on commas, and its fifth and sixth items
                            // are read as the auction begin and end in yyyyMMddHHmm form. Fewer
                            // than six items means no window is set.
                            if (auctiontimes.Length >= 6)
                            {
                                string begin = auctiontimes[4];
                                string end = auctiontimes[5];
                                try
                                {
                                    DateTime beginDate = new DateTime();
                                    DateTime.TryParseExact(begin, "yyyyMMddHHmm", CultureInfo.CurrentCulture, DateTimeStyles.None, out beginDate);
                                    DateTime endDate = new DateTime();
                                    DateTime.TryParseExact(end, "yyyyMMddHHmm", CultureInfo.CurrentCulture, DateTimeStyles.None, out endDate);
                                    TimeSpan t1 = new TimeSpan(beginDate.Ticks);
                                    TimeSpan t2 = new TimeSpan(endDate.Ticks);
                                    // The window length is stored in seconds. For example, a begin
                                    // of 09:15 and an end of 09:25 on the same day give 600.
                                    kcb_series.total_seconds = t2.Subtract(t1).TotalSeconds;
                                    kcb_series.begin_time = beginDate;
                                    kcb_series.end_time = endDate;
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                    // With no trend data, the columns are emptied and the Y range is set to NaN,
                    // while the X scales still follow the main series so the axis stays aligned
                    // with it.
                    if (dict == null || dict.data == null || dict.data == null || dict.data.Count <= 0)
                    {
                        // The canvas changes are bracketed by BeginEditMode and EndEditMode, and
                        // the finally block ensures EndEditMode still runs if a step throws.
                        parent_canvas.BeginEditMode();
                        try
                        {
                            volume_series_data.points.Clear();
                            volume_series.series_data = volume_series_data;
                            kcb_series.series_data = kcb_series_data;
                            parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);
                            parent_canvas.axis_x.set_scales((group_gather.main_serise as TrendBasePack).trend_asix_scales);
                        }
                        finally
                        {
                            parent_canvas.EndEditMode();
                        }
                        UpdateTitleData();
                        return;
                    }
                    FieldValue open_price = new FieldValue(FieldDataType.STRING_MATCH, "");
                    if (open_price.IsBad)
                    {
                        return;
                    }

                    parent_canvas.axis_x.set_scales((group_gather.main_serise as TrendBasePack).trend_asix_scales);
                    parent_canvas.axis_x.is_mulity_trend = (group_gather.main_serise as TrendAndMaPack).parent_canvas.axis_x.is_mulity_trend;
                    parent_canvas.axis_x.mulity_count = (group_gather.main_serise as TrendAndMaPack).parent_canvas.axis_x.mulity_count;
                    // The trading session is set from the security's own trade time only for a
                    // single-day view, either not multi-day or multi-day with a count of 1.
                    if ((!parent_canvas.axis_x.is_mulity_trend) || (parent_canvas.axis_x.is_mulity_trend && parent_canvas.axis_x.mulity_count == 1))//日线图捡第二天的数据导致的错误
                    {
                        
parent_canvas.axis_x.set_trading_session_collection(_security.Market.Info.TradeTime);//保持时间轴与个股窗口一致
                        
                    }

                    // Grid lines are matched to the number of X axis points already set from the
                    // main series' scales.
                    parent_canvas.grid_lines.set_axis_count(parent_canvas.axis_x.get_count());

                    volume_series_data.points.Clear();

                    // Each column is the cumulative count minus the previous node's count. For
                    // example, cumulative counts 10, 15, 15, 22 give columns 10, 5, 0, 7.
                    last_volume = 0;
                    foreach (var node in dict.data)
                    {
                        double volume_current = node.field_values[QuoteFields.transaction_count].ValueAsDouble();
                        double volume = volume_current - last_volume;
                        last_volume = volume_current;
                        double close_current = node.field_values[QuoteFields.latest].ValueAsDouble();
                        // When the previous count was NaN, the difference is NaN. In that case the
                        // column takes this node's full cumulative count, because last_volume has
                        // just been set to it. For example, counts 5, NaN, 12 give 5, NaN, 12.
                        if (!double.IsNaN(volume_current) && double.IsNaN(volume))
                        {
                            volume = last_volume;
                        }
                        column_point updateData = new column_point(0, volume, node.date_time, close_current, "");
                        volume_series_data.points.Add(updateData);
                    }
                    // This second pass compares each column with the one before it. For columns
                    // 10, 5, 0, 7, j_value comes out as 2, 0, 0, 2, since the first column is
                    // compared with 0.
                    last_diff = 0;
                    last_price = 0;
                    foreach (var item in volume_series_data.points)
                    {
                        kdj_item_data kdjdata = new kdj_item_data();
                        kdjdata.k_value = item.end_value;
                        // The first point is compared with a price of 0, so it is marked as
                        // changed unless its close is exactly 0.
                        kdjdata.d_value = last_price == item.close_price ? 0 : 1;
                        last_price = item.close_price;
                        if (last_diff > item.end_value)
                        {
                            kdjdata.j_value = 0;
                        }else if (last_diff == item.end_value)
                        {
                            kdjdata.j_value = 1;
                        }
                        else
                        {
                            kdjdata.j_value = 2;
                        }
                        last_diff = item.end_value;
                        // Add throws on a repeated timestamp. The outer catch then ends the update
                        // silently before the series data is reassigned.
                        kdj_dic.Add(item.date_time, kdjdata);
                    }
                    parent_canvas.axis_y.show_base_zero = false;
                    // The Y range is reset from 0 to the largest column, replacing the bound set
                    // by the pre-request reply.
                    parent_canvas.axis_y.set_single_range(0, volume_series_data.get_max());
                    volume_series.series_data = volume_series_data;
                    kcb_series.series_data = kcb_series_data;
                    UpdateTitleData();
                }
            }
            catch (Exception)
            {

            }
        }

        

        /// <summary>
        /// Fills the group title bar with the label plus the value and arrow for the point under
        /// the last known mouse X. It falls back to the newest point, and shows only the label when
        /// kdj_dic is empty.
        /// </summary>
        public void UpdateTitleData()
        {
            try
            {
                ChartGroupWidget group_navi = Sdk.Helpers.get_nearest_parent_with_type<ChartGroupWidget>(parent_chart_navi);
                // Converts the stored mouse X into a 0..1 fraction of the plot area by removing
                // the auction area and Y axis widths on the left.
                double x_ratio = (pre_mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;
                // While the cross line is on and the cursor is inside the grid, the title bar is
                // left untouched.
                if (group_navi.menu_is_show_cross_line && !group_navi.is_out_chart_grid())
                {
                    return;
                }
                // With the cursor outside the grid, a ratio of 1 selects the right edge of the X
                // axis.
                if (group_navi.is_out_chart_grid())
                {
                    x_ratio = 1;
                }
                List<Sdk.summary_value> vv = new List<Sdk.summary_value>();

                vv.Add(new Sdk.summary_value("跳动量: ", BrushKeys.Gray8));
                DateTime date = parent_canvas.axis_x.ratio_to_value(x_ratio);
                if (kdj_dic.ContainsKey(date))
                {
                    // A fall is drawn as a down arrow. The number is shown in the unchanged colour
                    // when the close price did not move, and in the fall colour otherwise. A rise
                    // uses the same rule with the rise colour.
                    if (kdj_dic[date].j_value == 0)
                    {
                        // isnotNaN is true for NaN or double.MinValue, and such values are shown
                        // as "0".
                        vv.Add(new Sdk.summary_value(isnotNaN(kdj_dic[date].k_value) ? "0" : kdj_dic[date].k_value.ToString(), kdj_dic[date].d_value == 0 ? BrushKeys.DataUnchanged : BrushKeys.DataFall));
                        vv.Add(new Sdk.summary_value("↓", BrushKeys.DataFall));
                    }
                    else if (kdj_dic[date].j_value == 1)
                    {
                        vv.Add(new Sdk.summary_value(isnotNaN(kdj_dic[date].k_value) ? "0" : kdj_dic[date].k_value.ToString(), BrushKeys.DataUnchanged));
                        vv.Add(new Sdk.summary_value("", BrushKeys.DataFall));
                    }
                    else
                    {
                        vv.Add(new Sdk.summary_value(isnotNaN(kdj_dic[date].k_value) ? "0" : kdj_dic[date].k_value.ToString(), kdj_dic[date].d_value == 0 ? BrushKeys.DataUnchanged : BrushKeys.DataRise));
                        vv.Add(new Sdk.summary_value("↑", BrushKeys.DataRise));
                    }
                    group_navi.FillTitleBarContent(vv, this.GetType(), null);
                    return;
                }
                // When the cursor's time has no entry, the newest point is shown. Since the keys
                // are sorted, it is the last key.
                if (kdj_dic.Any())
                {
                    var keylist = kdj_dic.Keys.ToList();
                    DateTime date1 = keylist[keylist.Count - 1];
                    if (kdj_dic[date1].j_value == 0)
                    {
                        vv.Add(new Sdk.summary_value(isnotNaN(kdj_dic[date1].k_value) ? "0" : kdj_dic[date1].k_value.ToString(), kdj_dic[date1].d_value == 0 ? BrushKeys.DataUnchanged : BrushKeys.DataFall));
                        vv.Add(new Sdk.summary_value("↓", BrushKeys.DataFall));
                    }
                    else if (kdj_dic[date1].j_value == 1)
                    {
                        vv.Add(new Sdk.summary_value(isnotNaN(kdj_dic[date1].k_value) ? "0" : kdj_dic[date1].k_value.ToString(), BrushKeys.DataUnchanged));
                        vv.Add(new Sdk.summary_value("", BrushKeys.DataFall));
                    }
                    else
                    {
                        vv.Add(new Sdk.summary_value(isnotNaN(kdj_dic[date1].k_value) ? "0" : kdj_dic[date1].k_value.ToString(), kdj_dic[date1].d_value == 0 ? BrushKeys.DataUnchanged : BrushKeys.DataRise));
                        vv.Add(new Sdk.summary_value("↑", BrushKeys.DataRise));
                    }
                }
                group_navi.FillTitleBarContent(vv, this.GetType(), null);
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Chooses an even number of Y divisions so each one is at least 30 px. For example, a plot
        /// height of 200 gives floor(200 / 2 / 30) * 2 = 6. A height of 50 gives 0, which is raised
        /// to 1.
        /// </summary>
        private void cal_y_axis_count()
        {
            uint chart_item_min_size = 30;
            uint i_index = (uint)Math.Floor(parent_canvas.plot_area.Height / 2 / chart_item_min_size) * 2;
            if (i_index < 1)
            {
                i_index = 1;
            }
            parent_canvas.axes.y_ratios = Misc.average_layout(i_index);       // equal interval
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(i_index);
        }
        private string to_datetime_string(DateTime date)
        {

            // Today's date maps to "0" instead of a date. Any other date is written as yyyyMMdd,
            // for example 20240305.
            if (date == DateTime.Today)//为了在十字光标横坐标显示的地方显示"最新"
            {
                return "0";
            }
            return date.Year.ToString() + date.Month.ToString("00") + date.Day.ToString("00");
        }

        /// <summary>
        /// Stores mouse_x so UpdateTitleData can reuse it, maps it to a time, and falls back to the
        /// newest point when that time has no entry. It then passes the time and the time one X
        /// index earlier to the overload below.
        /// </summary>
        public override List<KeyValuePair<string, Sdk.summary_value>> summary_from_position(double mouse_x)
        {
            pre_mouse_x = mouse_x;
            double x_ratio = (mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;
            DateTime date = parent_canvas.axis_x.ratio_to_value(x_ratio);
            if (!kdj_dic.ContainsKey(date))
            {
                if (kdj_dic.Count != 0)
                {
                    date = kdj_dic.Last().Key;
                }
            }
            int beforeindex = parent_canvas.axis_x.value_to_index(date);
            // The previous index is clamped at 0, so at the first point both times are the same
            // point.
            beforeindex -= 1;
            beforeindex = beforeindex > 0 ? beforeindex : 0;
            DateTime beforeDate = parent_canvas.axis_x.index_to_value(beforeindex); 
            return summary_from_position(date, beforeDate);
        }
        /// <summary>
        /// Returns true, not false, when the value is NaN or double.MinValue. Callers then print
        /// "0".
        /// </summary>
        public bool isnotNaN(double value)
        {
            if (double.IsNaN(value) || double.MinValue == value)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a three-row tooltip of label, number and arrow for date_time, using the same
        /// colour rules as the title bar. The earlier time is only checked for existence.
        /// </summary>
        public override List<KeyValuePair<string, Sdk.summary_value>> summary_from_position(DateTime date_time, DateTime before_date_time)
        {
            // Both times must be present in kdj_dic. If either is missing, including when kdj_dic
            // is empty, an empty list is returned.
            if (kdj_dic.ContainsKey(date_time) && kdj_dic.ContainsKey(before_date_time))
            {
                if (kdj_dic[date_time].j_value == 0)
                {
                    return new List<KeyValuePair<string, Sdk.summary_value>>
                {
                    new KeyValuePair<string, Sdk.summary_value>("跳动量:", new Sdk.summary_value("")),
                    new KeyValuePair<string, Sdk.summary_value>(" ", new Sdk.summary_value(isnotNaN(kdj_dic[date_time].k_value) ? "0" : kdj_dic[date_time].k_value.ToString(), kdj_dic[date_time].d_value == 0 ? BrushKeys.DataUnchanged : BrushKeys.DataFall)),
                    new KeyValuePair<string, Sdk.summary_value>("", new Sdk.summary_value("↓", BrushKeys.DataFall))
                };
                }
                else if(kdj_dic[date_time].j_value == 1)
                {
                    return new List<KeyValuePair<string, Sdk.summary_value>>
                {
                    new KeyValuePair<string, Sdk.summary_value>("跳动量:", new Sdk.summary_value("")),
                    new KeyValuePair<string, Sdk.summary_value>(" ", new Sdk.summary_value(isnotNaN(kdj_dic[date_time].k_value) ? "0" : kdj_dic[date_time].k_value.ToString(), BrushKeys.DataUnchanged)),
                    new KeyValuePair<string, Sdk.summary_value>("", new Sdk.summary_value("", BrushKeys.DataUnchanged))
                };
                }

                else
                {
                    return new List<KeyValuePair<string, Sdk.summary_value>>
                {
                    new KeyValuePair<string, Sdk.summary_value>("跳动量:", new Sdk.summary_value("")),
                    new KeyValuePair<string, Sdk.summary_value>(" ", new Sdk.summary_value(isnotNaN(kdj_dic[date_time].k_value) ? "0" : kdj_dic[date_time].k_value.ToString(), kdj_dic[date_time].d_value == 0 ? BrushKeys.DataUnchanged : BrushKeys.DataRise)),
                    new KeyValuePair<string, Sdk.summary_value>("", new Sdk.summary_value("↑", BrushKeys.DataRise))
                    };
                }
            }
            return new List<KeyValuePair<string, Sdk.summary_value>>();

        }
    }
}
