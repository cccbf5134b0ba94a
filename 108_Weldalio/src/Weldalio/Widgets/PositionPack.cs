/*
 * Plots the position quote field as one polyline in a chart group and writes its value into the
 * group's title bar. It makes no requests itself. ChartGroupManager maps m_group_manager_id to a
 * GroupGather, and its main_serise, a TrendBasePack, holds cached pre-request and request replies.
 * The two update_* methods read those caches, copy the main chart's axis and call-auction
 * settings, rebuild the series and position_dic, and set the y range. position_dic, keyed by point
 * time, is what UpdateTitleData and both summary_from_position overloads look up; each compares a
 * value with the one at the previous axis index to choose an up, down or none mark. The mouse-x
 * overload stores pre_mouse_x, which UpdateTitleData later uses to place the title-bar value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI;

using Weldalio.DataModel.Business;

namespace Weldalio.Widgets
{
    /// <summary>
    /// One position value per point time, stored in position_dic.
    /// </summary>
    class position_item_data
    {
        public double position { get; set; }
    }

    public class PositionPack : TrendBasePack
    {
        public override List<QuoteField> get_pre_request_fields()
        {
            return pre_request_fields;
        }
        public override List<Field> get_request_fields()
        {
            return request_fields;
        }

        public override string pack_name { get { return "position"; } set { } }
        public override string display_name { get { return "持仓量"; } set { } }

        /// <summary>
        /// Only pre_settlement is asked for before the main request.
        /// update_pre_request_reply_from_main_series uses it to decide whether to clear the y
        /// range.
        /// </summary>
        readonly List<QuoteField> pre_request_fields = new List<QuoteField>() { QuoteFields.pre_settlement };
        readonly List<Field> request_fields = new List<Field>();
        readonly List<Field> subscription_fields = new List<Field>() { QuoteFields.position };
        /// <summary>
        /// Being sorted by time, Keys and Last() yield the latest point. UpdateTitleData and
        /// summary_from_position use that as their fallback.
        /// </summary>
        SortedDictionary<DateTime, position_item_data> position_dic = new SortedDictionary<DateTime, position_item_data>();
        polyline_series position_series = new polyline_series();
        kcb_auction_series kcb_series = new kcb_auction_series();

        kcb_auction_series_data kcb_series_data = new kcb_auction_series_data();
        /// <summary>
        /// group_manager_id selects the GroupGather that both update methods read. The default of
        /// -1 only matches if the manager has such a key.
        /// </summary>
        public PositionPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            parent_chart_navi.core_chart.canvas.add_series(position_series, true);
            parent_chart_navi.core_chart.canvas.add_series(kcb_series, false);
            this.m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
            // Grid and axis ratios are recomputed only while visible, since they depend on the
            // current plot height.
            parent_canvas.SizeChanged += (object sender, SizeChangedEventArgs e) =>
            {
                if (this.parent_canvas.IsVisible)
                {
                    cal_y_axis_count();
                    this.parent_canvas.re_plot_all_serieses();
                }
            };
        }

        /// <summary>
        /// Same banding as a 30-pixel rule: plot height 200 gives floor(100 / 30) × 2 = 6 even
        /// divisions for both axes and grid lines. Fewer than 60 pixels gives 1.
        /// </summary>
        private void cal_y_axis_count()
        {
            uint ratio = (uint)Math.Floor((parent_canvas.plot_area.Height / 2) / 30) * 2;
            if (ratio < 1)
            {
                ratio = 1;
            }
            parent_canvas.axes.y_ratios = Misc.average_layout(ratio);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(ratio);
        }

        /// <summary>
        /// Leaves everything unchanged when the group is unknown, has no main series, or the main
        /// series' pre-request cache is empty.
        /// </summary>
        public override void update_pre_request_reply_from_main_series(bool is_lastest_update, bool is_need_re_cal)
        {
            GroupGather gather = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gather))
            {
                if (gather.main_serise == null)
                {
                    return;
                }
                var pre = gather.main_serise as TrendBasePack;
                var pre_reply = pre.group_trend_pre_request_cache_dic;
                if (pre_reply != null && pre_reply.Count > 0)
                {
                    var temp = pre_reply;
                    double avg_pre_settle = double.NaN;
                    if (temp.ContainsKey(QuoteFields.pre_settlement))
                    {
                        avg_pre_settle = temp[QuoteFields.pre_settlement].ValueAsDouble();
                    }

                    // Without a pre-settlement value the y range is cleared. The axis settings
                    // below still run either way.
                    if (double.IsNaN(avg_pre_settle))
                    {
                        //当没有昨结算价的时候，置空y轴范围
                        parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);
                        parent_canvas.axes.replot();
                    }
                    position_series.parent_canvas.axis_y.base_value = 0;

                    position_series.parent_canvas.axes.y_ratios = Misc.average_layout(3);
                    position_series.parent_canvas.axes.x_ratios = Misc.average_layout(4);
                    position_series.parent_canvas.grid_lines.y_ratios = Misc.average_layout(3);
                    position_series.parent_canvas.axis_x.family = family;
                    // The alternate y axis is pointed at the same axis object as the main y axis.
                    position_series.parent_canvas.axis_ya = position_series.parent_canvas.axis_y;
                }
            }
        }
        /// <summary>
        /// Rebuilds the series from the main series' request cache. Any exception, including a
        /// failed cast of main_serise to TrendAndMaPack or a reply item missing the position field,
        /// is swallowed, and the series keeps whatever it had.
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
                    var trend = gather.main_serise as TrendBasePack;
                    var reply_data = trend.group_trend_data_cache_dic;
                    this.parent_canvas.has_jihe = ((TrendAndMaPack)gather.main_serise).parent_canvas.has_jihe;
                    this.parent_canvas.jihe_area = ((TrendAndMaPack)gather.main_serise).parent_canvas.jihe_area;
                    this.parent_canvas.has_kcb_jihe = ((TrendAndMaPack)gather.main_serise).parent_canvas.has_kcb_jihe;
                    // Cleared before the reply is checked, so even a bad reply leaves no stale
                    // times for the title bar or summaries.
                    position_dic.Clear();
                    polyline_series_data data = new polyline_series_data();
                    // A missing or bad reply becomes a single NaN point at the current time, so
                    // the series draws nothing.
                    if (reply_data == null || reply_data.IsBad())
                    {
                        data.points.Add(new polyline_point(double.NaN, DateTime.Now));
                        position_series.series_data = data;
                        kcb_series.series_data = kcb_series_data;
                        this.UpdateTitleData();
                        return;
                    }

                    this.parent_canvas.axis_x.set_scales(trend.trend_asix_scales);
                    this.parent_canvas.axis_x.is_mulity_trend = ((TrendAndMaPack)gather.main_serise).parent_canvas.axis_x.is_mulity_trend;
                    this.parent_canvas.axis_x.mulity_count = ((TrendAndMaPack)gather.main_serise).parent_canvas.axis_x.mulity_count;
                    // With a single-day trend the sessions come from the security's market trade
                    // times. Otherwise the scales copied from the main trend define the axis.
                    if (this.parent_canvas.axis_x.mulity_count == 1)
                    {
                        this.parent_canvas.axis_x.set_trading_session_collection(_security.Market.Info.TradeTime);
                    }
                    this.parent_canvas.grid_lines.set_axis_count(this.parent_canvas.axis_x.get_count());

                    List<double> list = new List<double>();
                    // Points and values are appended in the same order, so index i in the loop
                    // below pairs each point with its own position value.
                    foreach (var item in reply_data.data)
                    {

                        //‌position
                        double position = item.field_values[QuoteFields.position].ValueAsDouble();
                        data.points.Add(new polyline_point(0, item.date_time));
                        list.Add(position);
                    }
                    for (int i = 0; i < list.Count; i++)
                    {
                        data.points[i].value = list[i];
                        position_item_data p_item = new position_item_data()
                        {
                            position = list[i],
                        };
                        // Duplicate times overwrite each other, so the last value for a time wins.
                        position_dic[data.points[i].date_time] = p_item;
                    }

                    List<double> pos_list = new List<double>();
                    foreach (var value in list)
                    {
                        if (!double.IsNaN(value))
                        {
                            pos_list.Add(value);
                        }
                    }
                    // If every value is NaN, the series is set but no y range or title update
                    // happens.
                    if (pos_list.Count == 0)
                    {
                        position_series.series_data = data;
                        kcb_series.series_data = kcb_series_data;
                        return;
                    }

                    // The range runs from |min| to 5% above |max|. Values 1000 to 2000 give 1000
                    // to 2100, so the lowest point sits on the bottom edge.
                    var ymin = Math.Abs(pos_list.Min());
                    var ymax = Math.Abs(pos_list.Max()) * 1.05;
                    position_series.parent_canvas.axis_y.set_single_range(ymin, ymax);  
                    position_series.series_pen = Weldalio.UI.Theme.Pens.MakePen(Sdk.Controls.IndexedPalette.IndexToBrushKey(8));
                    position_series.ColorIndex = "8";

                    position_series.series_data = data;
                    kcb_series.series_data = kcb_series_data;
                    this.UpdateTitleData();
                }
            }
            catch (Exception e)
            {

            }


        }

        ///////////////////////////////////////////标题栏的数据//////////////////////////////

        private string price_volume
        {
            // Formats with no decimals, or two decimals for Hong Kong futures or when the security
            // is null or bad. For example, 12345.678 shows as "12346" with F0.
            get
            {
                if (!Security.IsNullOrBad(Security))
                {
                    if (Security.Market.IsHongKongFutures())
                    {
                        return "F2";
                    }
                    else
                    {
                        return "F0";
                    }
                }
                return "F2";
            }
        }

        /// <summary>
        /// Writes the position at the remembered mouse x, or at the last point, into the group
        /// title bar. Errors, including a null group_panel, are swallowed.
        /// </summary>
        public void UpdateTitleData()
        {
            try
            {
                ChartGroupWidget group_panel = Helpers.get_nearest_parent_with_type<ChartGroupWidget>(parent_chart_navi);
                //数据行
                var ratio_x = (pre_mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;
                // While the cross line is shown and the mouse is inside the grid, this method
                // leaves the title bar unchanged.
                if (group_panel.menu_is_show_cross_line && !group_panel.is_out_chart_grid())
                {
                    return;
                }
                // Outside the grid the ratio is forced to 1.0, the right edge of the axis.
                if (group_panel.is_out_chart_grid())
                {
                    ratio_x = 1.0;
                }
                List<summary_value> kdj_summaries = new List<summary_value>();
                kdj_summaries.Add(new summary_value("指标 ", UI.BrushKeys.Gray8, SeriesMark.none, "", "", false));
                // The title uses the hovered point only when the axis value at the ratio is
                // exactly a key of position_dic.
                if (position_dic.ContainsKey(parent_canvas.axis_x.ratio_to_value(ratio_x)))
                {
                    var time = parent_canvas.axis_x.ratio_to_value(ratio_x);

                    int index = parent_canvas.axis_x.value_to_index(time);
                    // The previous index is clamped at 0. At the first point time_before equals
                    // time, so the mark stays none.
                    index = index - 1 >= 0 ? index - 1 : 0;
                    var time_before = parent_canvas.axis_x.index_to_value(index);
                    if (!position_dic.ContainsKey(time) || !position_dic.ContainsKey(time_before))
                    {
                        return;
                    }
                    var value = position_dic[time].position;
                    var value_before = position_dic[time_before].position;

                    var sm = SeriesMark.none;
                    if (value > value_before)
                    {
                        sm = SeriesMark.up;
                    }
                    else if (value < value_before)
                    {
                        sm = SeriesMark.down;
                    }


                    double pos = position_dic[time].position;
                    // A value of double.MinValue leaves the title bar unchanged. A NaN value is
                    // shown as 0.
                    if (pos == double.MinValue)
                    {
                        return;
                    }
                    if (double.IsNaN(pos))
                    {
                        pos = 0;
                    }
                    kdj_summaries.Add(new summary_value(("持仓量:" + pos.ToString(price_volume)), "kdj.j", sm, "", "", false));

                    group_panel.FillTitleBarContent(kdj_summaries, this.GetType(), null);
                }
                else
                {
                    // With no data, only the "指标 " label entry is passed to the title bar.
                    if (position_dic.Any())
                    {
                        //数据不为空 展示最后一个值
                        var keys = position_dic.Keys.ToList();
                        var time = keys[keys.Count - 1];

                        int index = parent_canvas.axis_x.value_to_index(time);
                        index = index - 1 >= 0 ? index - 1 : 0;
                        var time_before = parent_canvas.axis_x.index_to_value(index);
                        if (!position_dic.ContainsKey(time) || !position_dic.ContainsKey(time_before))
                        {
                            return;
                        }
                        var value = position_dic[time].position;
                        var value_before = position_dic[time_before].position;

                        var sm = SeriesMark.none;
                        if (value > value_before)
                        {
                            sm = SeriesMark.up;
                        }
                        else if (value < value_before)
                        {
                            sm = SeriesMark.down;
                        }

                        double pos = position_dic[time].position;
                        if (pos == double.MinValue)
                        {
                            return;
                        }
                        if (double.IsNaN(pos))
                        {
                            pos = 0;
                        }
                        kdj_summaries.Add(new summary_value(("持仓量:" + pos.ToString(price_volume)), "kdj.j", sm, "", "", false));
                    }

                    group_panel.FillTitleBarContent(kdj_summaries, this.GetType(), null);
                }
            }
            catch (Exception e)
            {

            }

        }
        /// <summary>
        /// Stores the mouse x for UpdateTitleData. It then resolves the hovered time, falling back
        /// to the latest stored time when there is no exact match, and delegates to the time-based
        /// overload.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x)
        {
            pre_mouse_x = mouse_x;
            // The x ratio subtracts the call-auction area width, as UpdateTitleData does. A
            // mouse over that area can give a negative ratio.
            var ratio_x = (mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;
            var time = this.parent_canvas.axis_x.ratio_to_value(ratio_x);
            if (!position_dic.ContainsKey(time) && position_dic.Count != 0)
            {
                time = position_dic.Last().Key;
            }
            int index = parent_canvas.axis_x.value_to_index(time);
            // Steps back one axis index for the comparison value, never going below index 0.
            index = index - 1 > 0 ? index - 1 : 0;
            var time_before = parent_canvas.axis_x.index_to_value(index);
            return summary_from_position(time, time_before);
        }
        /// <summary>
        /// Clears the drawn data and the lookup dictionary together, so summaries cannot return
        /// values for points that are no longer drawn.
        /// </summary>
        public override void ClearPoints()
        {
            position_series.OnlyClearSeries_data();
            position_dic.Clear();
        }
        /// <summary>
        /// Both times must be keys of position_dic, otherwise an empty list is returned. When they
        /// are, the list holds the "指标 " label and the formatted position with its up, down or none
        /// mark.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_date_time)
        {
            if (position_dic.ContainsKey(date_time) && position_dic.ContainsKey(before_date_time))
            {
                var value = position_dic[date_time].position;
                var value_before = position_dic[before_date_time].position;

                var sm = SeriesMark.none;
                if (value > value_before)
                {
                    sm = SeriesMark.up;
                }
                else if (value < value_before)
                {
                    sm = SeriesMark.down;
                }
                double pos = position_dic[date_time].position;
                if (pos == double.MinValue)
                {
                    return new List<KeyValuePair<string, Sdk.summary_value>>() { };
                }
                if (double.IsNaN(pos))
                {
                    pos = 0;
                }
                var sum_kdj_j = new KeyValuePair<string, summary_value>("持仓量:", new summary_value(pos.ToString(price_volume), "kdj.j", sm, "", "", false));
                return new List<KeyValuePair<string, Sdk.summary_value>>()
                {
                    new System.Collections.Generic.KeyValuePair<string, Sdk.summary_value>("指标 ",new summary_value("",UI.BrushKeys.Gray8,SeriesMark.none,"","",false)),
                    sum_kdj_j,
                };
            }
            return new List<KeyValuePair<string, Sdk.summary_value>>() { };
        }

    }
}
