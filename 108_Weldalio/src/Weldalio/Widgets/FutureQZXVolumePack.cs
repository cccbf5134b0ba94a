/*
 * Draws columns of the point-to-point change in the cumulative QuoteFields.QZXCJL value, following
 * the group's main trend series, and feeds the chart's title bar and hover summary with the value
 * under the mouse. ChartGroupManager finds the main series by m_group_manager_id. The pre-request
 * handler sets a provisional y range from the main series' cached total volume. The request
 * handler copies that series' x-axis layout, turns the cumulative values into differences, and
 * stores them both as bars and in position_dic. UpdateTitleData and both summary_from_position
 * overloads read only position_dic, so they reflect the latest request reply;
 * summary_from_position(double) also records pre_mouse_x, which UpdateTitleData reuses.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI;
using System.Windows;

namespace Weldalio.Widgets
{
    public class FutureQZXVolumePack : TrendBasePack
    {
        public bool is_need_bid;
        /// <summary>
        /// Cumulative value of the previous point while the reply loop runs; it is reset to 0
        /// before each pass, so the first bar shows the full cumulative value.
        /// </summary>
        private double last_volume;

        /// <summary>
        /// The setter is empty, so assignments are dropped and the fixed text is always returned;
        /// pack_name below works the same way.
        /// </summary>
        public override string display_name
        {
            get => "期转现";
            set { }
        }

        public override string pack_name
        {
            get => "期转现";
            set { }
        }

        public override List<QuoteField> get_pre_request_fields()
        {
            return pre_request_fields;
        }

        public override List<Field> get_request_fields()
        {
            return request_fields;
        }

        /// <summary>
        /// Both request lists start empty and nothing in this class adds to them, so this pack
        /// requests no fields of its own and reads the main series' caches instead.
        /// </summary>
        readonly List<QuoteField> pre_request_fields = new List<QuoteField>();

        readonly List<Field> request_fields = new List<Field>();

        readonly List<Field> subscription_fields = new List<Field>();

        /// <summary>
        /// Bar value per point time, rebuilt on every request reply. It is sorted by time, so
        /// Last() gives the latest point. Title and hover lookups test membership here before
        /// reading, so a time with no entry shows nothing or falls back to the latest point.
        /// </summary>
        private SortedDictionary<DateTime, qzx_item_data> position_dic = new SortedDictionary<DateTime, qzx_item_data>();
        column_series volume_series = new column_series();
        column_series_data volume_series_data = new column_series_data();
        public uint grid_line_y_ratio_count = 3u;
        public uint grid_line_x_ratio_count = 8u;
        public uint axex_x_ratio_count = 8u;
        List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>();

        /// <summary>
        /// Registers the column series on the canvas before any data arrives; the group id links
        /// this pack to the ChartGroupManager group that later replies are looked up in.
        /// </summary>
        public FutureQZXVolumePack(Weldalio.Widgets.ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            this.parent_chart_navi = chart_navi;

            parent_canvas.axis_y.show_unit = true;
            parent_canvas.axis_y.show_base_zero = true;

            parent_canvas.add_series(volume_series, true);
            m_group_manager_id = group_manager_id;

            this._is_main_serise_in_group = is_main_series_in_group;

            // The y division count depends on plot height, so a resize recomputes it and replots
            // everything; hidden canvases skip the work.
            parent_canvas.SizeChanged += (object sender, SizeChangedEventArgs e) =>
            {
                if (parent_canvas.IsVisible)
                {
                    cal_y_axis_count();
                    parent_canvas.re_plot_all_serieses();
                }
            };
        }
        public override void ClearPoints()
        {
            this.volume_series_data.points.Clear();
        }

        /// <summary>
        /// Sets a provisional y range from 0 to the main series' cached transaction_volume, which
        /// update_request_reply_from_main_series later replaces with the real bar maximum. Nothing
        /// happens when the group id is unknown, the main series is null, or its pre-request cache
        /// is empty.
        /// </summary>
        public override void update_pre_request_reply_from_main_series(bool is_lastest_update, bool is_need_re_cal)
        {
            GroupGather out_value = null;
            bool b1 = ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out out_value);
            if (b1)
            {
                if (out_value.main_serise == null)
                    return;
                var dic = (out_value.main_serise as TrendBasePack).group_trend_pre_request_cache_dic;

                if (dic != null && dic.Count > 0)
                {
                    var pre_request_cache_dic = dic;
                    //计算y轴显示区间
                    parent_canvas.axis_y.set_single_range(0,
                        pre_request_cache_dic[QuoteFields.transaction_volume].ValueAsDouble());

                    //重新设定y轴的格数
                    cal_y_axis_count();

                    parent_canvas.axis_y.format_string = "F0";

                    // Labels are scaled by the market's shares-per-unit only when the security is
                    // usable; otherwise the previous unit_scale stays.
                    if (!Core.Security.IsNullOrBad(this._security))
                    {
                        parent_canvas.axis_y.unit_scale = this._security.Market.Info.ShareCountPerUnit;
                    }

                    parent_canvas.axis_x.family = family;
                    parent_canvas.axis_ya = volume_series.parent_canvas.axis_y;
                    parent_canvas.axis_ya.auction_max = double.NaN;

                    parent_canvas.axis_x.show_last = true;
                }
            }
        }

        /// <summary>
        /// Rebuilds the bars from the main series' data cache. The whole body sits in a catch-all,
        /// so any exception ends the update silently and leaves whatever was built up to that
        /// point.
        /// </summary>
        public override void update_request_reply_from_main_series(bool is_lastest_update, bool is_need_re_cal)
        {
            try
            {
                GroupGather out_value = null;
                bool b1 = ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out out_value);
                if (b1)
                {
                    if (out_value.main_serise == null)
                        return;
                    var dic = (out_value.main_serise as TrendBasePack).group_trend_data_cache_dic;
                    // Cleared before the empty-data check so that, with no data, the title shows
                    // only the label entry and the hover summary returns an empty list.
                    position_dic.Clear();
                    if (dic == null || dic.data == null || dic.data_ex == null || dic.data_ex.Count <= 0)
                    {
                        // Empty-data path: an empty series and a NaN range are applied inside one
                        // edit-mode pair so the canvas redraws once, then the title is refreshed.
                        volume_series_data.points.Clear();
                        parent_canvas.BeginEditMode();
                        try
                        {
                            this.volume_series.series_data = volume_series_data;
                            //计算y轴显示区间
                            parent_canvas.axis_y.set_single_range(
                                double.NaN,
                                double.NaN);
                        }
                        finally
                        {
                            parent_canvas.EndEditMode();
                        }

                        UpdateTitleData();
                        return;
                    }
                    volume_series_data.points.Clear();

                    this.volume_series.series_data = volume_series_data;
                    //计算y轴显示区间
                    parent_canvas.axis_y.set_single_range(
                        double.NaN,
                        double.NaN);

                    //是否需要分割线
                    parent_canvas.has_jihe = (out_value.main_serise as TrendAndMaPack).parent_canvas.has_jihe;
                    // The x axis copies the main series' scales and multi-day settings so the bars
                    // line up with its time slots; these values are read through a TrendAndMaPack
                    // cast.
                    parent_canvas.axis_x.set_scales((out_value.main_serise as TrendBasePack).trend_asix_scales);
                    parent_canvas.axis_x.is_mulity_trend = (out_value.main_serise as TrendAndMaPack).parent_canvas.axis_x.is_mulity_trend;
                    parent_canvas.axis_x.mulity_count = (out_value.main_serise as TrendAndMaPack).parent_canvas.axis_x.mulity_count;

                    // Trading sessions come from the security's market only for a single-day view;
                    // multi-day views with more than one day skip this call.
                    if (!parent_canvas.axis_x.is_mulity_trend || parent_canvas.axis_x.mulity_count == 1)
                    {
                        parent_canvas.axis_x.set_trading_session_collection(this._security.Market.Info.TradeTime);
                    }

                    volume_series_data.points.Clear();
                    // Worked example: cumulative values 100, 150, 150 give bars 100, 50, 0.
                    last_volume = 0;
                    foreach (var i in dic.data)
                    {
                        i.field_values.TryGetValue(QuoteFields.QZXCJL, out FieldValue value_item);
                        double d_qzx_value = value_item.ValueAsDouble();

                        // A NaN in either the current or the previous value makes the difference
                        // NaN.
                        double output = d_qzx_value - last_volume;

                        last_volume = d_qzx_value;

                        var latest_point = i.field_values[QuoteFields.latest].ValueAsDouble();

                        // After a NaN gap the difference is NaN, so the bar takes the full
                        // cumulative value, which last_volume already holds at this point. For
                        // example, 100, NaN, 180 give bars 100, NaN, 180.
                        if (!double.IsNaN(d_qzx_value) && double.IsNaN(output))
                        {
                            output = last_volume;
                        }

                        // Each bar also carries the latest price at its time.
                        volume_series_data.points.Add(new column_point(0, output, i.date_time, latest_point, ""));

                        qzx_item_data qzx_item = new qzx_item_data();
                        qzx_item.position = output;

                        // Times must be unique: Add throws on a repeated time, and the outer catch
                        // stops the rebuild there.
                        this.position_dic.Add(i.date_time, qzx_item);

                    }


                    parent_canvas.axis_y.show_base_zero = false;
                    // The final range runs from 0 to the tallest bar, floored at 0 so that
                    // negative differences cannot pull the top below zero.
                    parent_canvas.axis_y.set_single_range(0, Math.Max(volume_series_data.get_max(), 0));
                    parent_canvas.grid_lines.set_axis_count(parent_canvas.axis_x.get_count());
                    // EndEditMode sits in a finally block, so the canvas leaves edit mode even if
                    // the assignment throws.
                    parent_canvas.BeginEditMode();
                    try
                    {
                        this.volume_series.series_data = volume_series_data;
                    }
                    finally
                    {
                        parent_canvas.EndEditMode();
                    }
                    UpdateTitleData();
                }
            }
            catch 
            {
               
            }
        }

        /// <summary>
        /// Picks an even count of y divisions at about one per 30 pixels. A 400-pixel plot gives
        /// floor(400/60)*2 = 12, and anything under 60 pixels gives 0, which is raised to 1. Labels
        /// and grid lines share the layout so they stay aligned.
        /// </summary>
        private void cal_y_axis_count()
        {
            uint val = (uint)Math.Floor(parent_canvas.plot_area.Height / 2 / 30) * 2;
            if (val < 1) val = 1;
            parent_canvas.axes.y_ratios = Misc.average_layout(val);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(val);
        }
        /// <summary>
        /// Writes the title bar from pre_mouse_x, or from the end of the axis when the mouse is
        /// outside the grid. With the cross line on and the mouse inside the grid, it returns
        /// without writing. Any exception is swallowed.
        /// </summary>
        public void UpdateTitleData()
        {
            try
            {

                ChartGroupWidget chart_group = this.parent_chart_navi.get_nearest_parent_with_type<ChartGroupWidget>();

                // Mouse x is converted to a 0..1 fraction of the plot width after removing the
                // jihe area and the y-axis strip, matching summary_from_position.
                double ratio = (pre_mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;

                if (chart_group.menu_is_show_cross_line && !chart_group.is_out_chart_grid())
                {
                    return;
                }

                if (chart_group.is_out_chart_grid())
                {
                    ratio = 1;
                }

                List<summary_value> summary_value_list = new List<summary_value>();

                //这个于fill_title_bar_content中，显示title
                summary_value_list.Add(new summary_value("指标 ", BrushKeys.Gray8, SeriesMark.NONE, ""));

                if (position_dic.ContainsKey(parent_canvas.axis_x.ratio_to_value(ratio)))
                {
                    DateTime current_date = parent_canvas.axis_x.ratio_to_value(ratio);

                    int item_position_index = parent_canvas.axis_x.value_to_index(current_date);
                    // The comparison point is the previous axis slot; at slot 0 the bar is
                    // compared with itself, which gives NONE.
                    item_position_index = item_position_index - 1 >= 0 ? item_position_index - 1 : 0;
                    DateTime item_position_date = parent_canvas.axis_x.index_to_value(item_position_index);

                    // If the previous slot's time has no bar, the title is left unchanged.
                    if (!position_dic.ContainsKey(current_date) || !position_dic.ContainsKey(item_position_date))
                    {
                        return;
                    }

                    double current_position = position_dic[current_date].position;
                    double item_position = position_dic[item_position_date].position;

                    SeriesMark current_mark = SeriesMark.NONE;

                    // A bar is marked UP or DOWN against the previous bar. Equal values, or a NaN
                    // on either side, leave NONE, because comparisons with NaN are false.
                    if (current_position > item_position)
                    {
                        current_mark = SeriesMark.UP;
                    }
                    else if (current_position < item_position)
                    {
                        current_mark = SeriesMark.DOWN;
                    }

                    double position = position_dic[current_date].position;

                    // double.MinValue leaves the title untouched, and NaN is shown as 0.
                    if (position == double.MinValue)
                    {
                        return;
                    }

                    if (double.IsNaN(position))
                    {
                        position = 0;
                    }

                    // Formatted with plain ToString() here, so fractional values keep their
                    // decimals.
                    summary_value_list.Add(new summary_value("期转现成交量:" + position.ToString(), "kdj.j", current_mark, ""));

                    chart_group.FillTitleBarContent(summary_value_list, GetType());

                    return;

                }

                // Reached when the time under the mouse has no bar: the latest bar is shown
                // instead, and with no bars only the label entry is written.
                if (position_dic.Any())
                {

                    // Keys of the sorted dictionary come in time order, so the last one is the
                    // latest bar.
                    List<DateTime> list_date = position_dic.Keys.ToList();

                    DateTime current_date = list_date[list_date.Count - 1];

                    int item_position_index = parent_canvas.axis_x.value_to_index(current_date);
                    item_position_index = item_position_index - 1 >= 0 ? item_position_index - 1 : 0;
                    DateTime item_position_date = parent_canvas.axis_x.index_to_value(item_position_index);

                    if (!position_dic.ContainsKey(current_date) || !position_dic.ContainsKey(item_position_date))
                    {
                        return;
                    }

                    double current_position = position_dic[current_date].position;
                    double item_position = position_dic[item_position_date].position;

                    SeriesMark current_mark = SeriesMark.NONE;

                    if (current_position > item_position)
                    {
                        current_mark = SeriesMark.UP;
                    }
                    else if (current_position < item_position)
                    {
                        current_mark = SeriesMark.DOWN;
                    }

                    double position = position_dic[current_date].position;

                    if (position == double.MinValue)
                    {
                        return;
                    }

                    if (double.IsNaN(position))
                    {
                        position = 0;
                    }

                    summary_value_list.Add(new summary_value("期转现成交量:" + position.ToString("F0"), "kdj.j", current_mark, ""));

                }

                chart_group.FillTitleBarContent(summary_value_list, GetType());
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Records pre_mouse_x for UpdateTitleData and maps the mouse to an axis time with the same
        /// formula. It falls back to the latest bar when that time has none, and compares with the
        /// previous axis slot; slots 0 and 1 both compare with slot 0.
        /// </summary>
        public override List<KeyValuePair<string, Weldalio.Sdk.summary_value>> summary_from_position(double mouse_x)
        {
            pre_mouse_x = mouse_x;

            double ratio = (mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;
            DateTime current_date = parent_canvas.axis_x.ratio_to_value(ratio);

            if (!position_dic.ContainsKey(current_date) && position_dic.Count != 0)
            {
                current_date = position_dic.Last().Key;
            }

            int item_position_index = parent_canvas.axis_x.value_to_index(current_date);
            item_position_index = item_position_index - 1 > 0 ? item_position_index - 1 : 0;
            DateTime item_position_date = parent_canvas.axis_x.index_to_value(item_position_index);

            return summary_from_position(current_date, item_position_date);

        }

        /// <summary>
        /// Returns the label entry plus the F0-formatted value with its UP, DOWN or NONE mark. The
        /// list is empty when either time has no bar or the value is double.MinValue, and NaN is
        /// shown as 0.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_date_time)
        {
            if (position_dic.ContainsKey(date_time) && position_dic.ContainsKey(before_date_time))
            {
                double current_position = position_dic[date_time].position;
                double item_position = position_dic[before_date_time].position;

                SeriesMark current_mark = SeriesMark.NONE;

                if (current_position > item_position)
                {
                    current_mark = SeriesMark.UP;
                }
                else if (current_position < item_position)
                {
                    current_mark = SeriesMark.DOWN;
                }

                double position = position_dic[date_time].position;

                if (position == double.MinValue)
                {
                    return new List<KeyValuePair<string, summary_value>>();
                }

                if (double.IsNaN(position))
                {
                    position = 0;
                }

                KeyValuePair<string, summary_value> qzx_value = new KeyValuePair<string, summary_value>("期转现成交量:", new summary_value(position.ToString("F0"), "kdj.j", current_mark, ""));

                return new List<KeyValuePair<string, summary_value>>()
                {
                    new KeyValuePair<string, summary_value>("指标 ", new summary_value("", BrushKeys.Gray8, SeriesMark.NONE, "")),
                    qzx_value
                };
            }

            return new List<KeyValuePair<string, summary_value>>();
        }

        /// <summary>
        /// The default parameter, visibility and colour lists each hold one entry.
        /// </summary>
        public override List<int> get_default_param()
        {
            return new List<int>() { 1 };
        }

        public override List<int> get_default_show()
        {
            return new List<int>() { 1 };
        }

        public override List<string> get_default_color()
        {
            return new List<string>() { "15" };
        }

        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }
        public override List<string> get_left_param_name()
        {
            return new List<string>() { "" };
        }
        /// <summary>
        /// Accepts any parameter list, including an empty or null one.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            return true;
        }

        /// <summary>
        /// Holds two parsed times; DateTime.Parse throws FormatException on text it cannot read, so
        /// construction fails on bad input.
        /// </summary>
        private class time_interval
        {
            private DateTime open_time;

            private DateTime close_time;

            public time_interval(string open_time_string, string close_time_string)
            {
                this.open_time = DateTime.Parse(open_time_string);
                this.close_time = DateTime.Parse(close_time_string);
            }
        }
    }
}
