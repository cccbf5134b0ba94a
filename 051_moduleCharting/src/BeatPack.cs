/*
 * Draws a column chart of how much the cumulative transaction count rises from one trend point to
 * the next. The data comes from the group's main series, not from this pack's own requests.
 * update_pre_request_reply_from_main_series uses the main series' pre-request cache to set up the
 * axes. update_request_reply_from_main_series turns the main series' trend cache into columns and
 * fills kdj_dic. kdj_dic, keyed by point time, is the shared state that UpdateTitleData and both
 * summary_from_position overloads read to choose the shown value, its brush and its arrow. Canvas
 * visibility and size events redo the y-axis layout and replot every series.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using ICSharpCode.AvalonEdit.Document;

namespace Module.Charting
{
    /// <summary> 跳动量指标（自绘） </summary>
    public class BeatPack : TrendBasePack
    {
        /// <summary>
        /// Running values carried between loop steps in update_request_reply_from_main_series; each
        /// is reset to 0 before the loop that uses it.
        /// </summary>
        double last_volume;
        double last_diff;
        double last_price;

        public override List<Field> get_pre_request_fields()
        {
            return pre_request_fields;
        }
        public override List<Field> get_request_fields()
        {
            return request_fields;
        }

        /// <summary>
        /// Only transaction_count is listed here; the latest price read per point comes from the
        /// main series' trend cache.
        /// </summary>
        readonly List<Field> pre_request_fields = new List<Field>{
            QuoteFields.transaction_count
        };

        readonly List<Field> request_fields = new List<Field>{
            QuoteFields.transaction_count
        };

        readonly List<Field> subscription_fields = new List<Field>{
            QuoteFields.transaction_count
        };

        /// <summary>
        /// The column series is added to the canvas once in the constructor; its data object is
        /// reused, and its points are cleared at the start of every update.
        /// </summary>
        column_series volume_series = new column_series();
        column_series_data volume_series_data = new column_series_data();

        public UInt32 grid_line_y_ratio_count = 3;
        public UInt32 grid_line_x_ratio_count = 8;
        public UInt32 axex_x_ratio_count = 8;

        /// <summary>
        /// One entry per trend time. k_value is the column height (the count change). d_value is 0
        /// when the close price equals the previous point's and 1 otherwise. j_value is 0, 1 or 2
        /// when the change is below, equal to or above the previous change. Being sorted, the last
        /// key is always the latest time.
        /// </summary>
        SortedDictionary<DateTime, kdj_item_data> kdj_dic = new SortedDictionary<DateTime, kdj_item_data>();

        public override string pack_name { get { return "跳动量"; } }
        public override string display_name { get { return "跳动量"; } }

        public BeatPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
            : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            parent_canvas.axis_y.show_unit = true;
            parent_canvas.axis_y.show_base_zero = true;
            parent_canvas.add_series(volume_series, true);
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;

            // Captured by both handlers; it stays false until the canvas has been resized while
            // visible.
            bool is_size_init = false;
            parent_canvas.IsVisibleChanged += delegate(object sender, DependencyPropertyChangedEventArgs e)
            {
                // Once a sized layout exists, showing the canvas again only needs the y divisions
                // recomputed and a replot.
                if (is_size_init && (bool)e.NewValue)
                {
                    cal_y_axis_count();
                    parent_canvas.re_plot_all_serieses();
                }
                else if ((bool)e.NewValue)
                {
                    // Shown before any sized layout: the main series' data feed is stopped and
                    // restarted, so its replies refill this pack, and the x axis is set to skip
                    // empty times.
                    if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out GroupGather group_gather))
                    {
                        if (group_gather.main_serise != null)
                        {
                            (group_gather.main_serise as TrendBasePack).StopDataFeed();
                            (group_gather.main_serise as TrendBasePack).StartDataFeed();
                            parent_canvas.axis_x.AxisType = datetime_axis_type.skip_null_type;
                        }
                    }
                }
            };

            parent_canvas.SizeChanged += delegate
            {
                // Resizes while hidden are ignored; the next visible resize does the layout.
                if (parent_canvas.IsVisible)
                {
                    cal_y_axis_count();
                    parent_canvas.re_plot_all_serieses();

                    is_size_init = true;
                }
            };
        }

        public override List<Int32> get_default_param()
        {
            return new List<Int32>();
        }

        public override List<String> get_default_color()
        {
            return new List<String>();
        }

        public override Boolean is_param_correct(List<Int32> load_list_param)
        {
            // The pack takes no parameters, so any parameter list is reported as incorrect.
            return false;
        }

        /// <summary>
        /// Sets has_jihe from is_need_bid_by_market only when is_need_actuion is set; otherwise
        /// has_jihe is left as it was.
        /// </summary>
        void is_show_jihe_area()
        {
            if (is_need_actuion)
            {
                if (!is_need_bid_by_market(_security))
                {
                    parent_canvas.has_jihe = false;
                }
                else
                {
                    parent_canvas.has_jihe = true;
                }
            }
        }

        public override void update_pre_request_reply_from_main_series()
        {
            // The x axis is cleared first, so an empty or missing cache leaves it blank and skips
            // all the setup below.
            parent_canvas.axis_x.clear();
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out GroupGather group_gather))
            {
                if (group_gather.main_serise != null)
                {
                    Dictionary<Field, FieldValue> cache = (group_gather.main_serise as TrendBasePack).group_trend_pre_request_cache_dic;
                    if (cache != null)
                    {
                        if (cache.Count > 0)
                        {
                            Dictionary<Field, FieldValue> reply_fields = cache;
                            try
                            {
                                // The y range runs from 0 to the cached transaction_count; a main
                                // series without that field throws, and the range is then left
                                // unchanged.
                                parent_canvas.axis_y.set_single_range(0, reply_fields[QuoteFields.transaction_count].ValueAs<double>());
                            }
                            catch (Exception)
                            {
                                //主序列没有此字段
                            }
                            cal_y_axis_count();
                            // Copies has_jihe from the main series so both canvases reserve the
                            // same left area and their x positions line up.
                            parent_canvas.has_jihe = (group_gather.main_serise as TrendAndMaPack).parent_canvas.has_jihe;
                            parent_canvas.axis_y.format_string = "F0";
                            if (!_security.IsBad)
                            {
                                parent_canvas.axis_y.unit_scale = _security.profile.volume_unit;
                            }

                            parent_canvas.axis_x.family = family;
                            parent_canvas.axis_ya = volume_series.parent_canvas.axis_y;
                            parent_canvas.axis_x.show_last = false;
                            // A canvas wider than 400 pixels gets 12 x divisions; a narrower one
                            // gets 6.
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
            }
        }

        public override void update_request_reply_from_main_series()
        {
            try
            {
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out GroupGather group_gather))
                {
                    if (group_gather.main_serise != null)
                    {
                        TrendReplyData reply_data = (group_gather.main_serise as TrendBasePack).group_trend_data_cache_dic;
                        // Cleared before the empty check, so with no data the title and summaries
                        // find nothing to show.
                        kdj_dic.Clear();
                        // No trend data: the columns are emptied, the y range is set to NaN and
                        // the axes are redrawn with nothing on them.
                        if (reply_data == null || reply_data.data == null || reply_data == null || reply_data.data.Count <= 0)
                        {
                            volume_series_data.points.Clear();
                            volume_series.series_data = volume_series_data;
                            parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);
                            parent_canvas.plot_gridlines();
                            parent_canvas.plot_axes();
                            UpdateTitleData();
                            return;
                        }

                        FieldValue mark = new FieldValue(DataType.text, "");
                        if (mark.IsBad)
                        {
                            return;
                        }
                        // Scales and multi-day settings are copied from the main series so this x
                        // axis maps times to the same positions.
                        parent_canvas.axis_x.set_scales((group_gather.main_serise as TrendBasePack).trend_asix_scales);
                        parent_canvas.axis_x.is_mulity_trend = (group_gather.main_serise as TrendAndMaPack).parent_canvas.axis_x.is_mulity_trend;
                        parent_canvas.axis_x.mulity_count = (group_gather.main_serise as TrendAndMaPack).parent_canvas.axis_x.mulity_count;
                        parent_canvas.grid_lines.set_axis_count(parent_canvas.axis_x.get_count());
                        volume_series_data.points.Clear();
                        // Starting from 0 makes the first column equal to the first cumulative
                        // count.
                        last_volume = 0;
                        foreach (TrendReplyDataItem item in reply_data.data)
                        {
                            double volume = item.field_values[QuoteFields.transaction_count].ValueAs<double>();
                            // For example, counts 100, 130, 130, 170 give columns of 100, 30, 0
                            // and 40.
                            double diff = volume - last_volume;
                            last_volume = volume;
                            double price = item.field_values[QuoteFields.latest].ValueAs<double>();
                            // If the previous count was NaN the difference is NaN; last_volume
                            // already holds the current count, so the column shows that count. For
                            // example, NaN then 500 gives a column of 500.
                            if (!double.IsNaN(volume) && double.IsNaN(diff))
                            {
                                diff = last_volume;
                            }
                            // Each column starts at 0 and ends at the change; the latest price is
                            // stored as its close_price, which the next loop reads.
                            volume_series_data.points.Add(new column_point(0, diff, item.date_time, price, ""));
                        }
                        last_diff = 0;
                        last_price = 0;
                        foreach (column_point point in volume_series_data.points)
                        {
                            // last_price starts at 0, so the first point gets d_value 1 unless its
                            // price is 0.
                            kdj_item_data kdj_item = new kdj_item_data() { k_value = point.end_value, d_value = last_price == point.close_price ? 0 : 1 };
                            last_price = point.close_price;
                            // With columns 100, 30, 0, 40 and last_diff starting at 0, the
                            // j_values are 2, 0, 0, 2.
                            if (last_diff > point.end_value)
                            {
                                kdj_item.j_value = 0;
                            }
                            else if (last_diff == point.end_value)
                            {
                                kdj_item.j_value = 1;
                            }
                            else
                            {
                                kdj_item.j_value = 2;
                            }
                            last_diff = point.end_value;
                            // A repeated time makes Add throw; the outer catch then ends the
                            // update before the series data and title are set.
                            kdj_dic.Add(point.date_time, kdj_item);
                        }
                        parent_canvas.axis_y.show_base_zero = false;
                        // The y range runs from 0 to the highest column.
                        parent_canvas.axis_y.set_single_range(0, volume_series_data.get_max());
                        volume_series.series_data = volume_series_data;

                        UpdateTitleData();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public void UpdateTitleData()
        {
            try
            {
                // Writes the hovered or latest value into the nearest enclosing chart group's
                // title bar.
                chart_group_Widget group = Weldalio.Sdk.Helpers.get_nearest_parent_with_type<chart_group_Widget>(parent_chart_navi);
                // Turns the last mouse x from summary_from_position into a plot ratio. With
                // mouse_x 260, a 40-pixel jihe area, a 20-pixel y-axis area and a 400-pixel plot
                // width, the ratio is (260 - 40 - 20) / 400 = 0.5.
                double ratio = (pre_mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;
                List<summary_value> fill_list = new List<summary_value>();
                fill_list.Add(new summary_value("跳动量: ", "Brush.SecurityName", SeriesMark.none));
                DateTime end_dt = parent_canvas.axis_x.ratio_to_value(ratio);
                // A time with no entry falls back to the latest entry. j_value 0 shows a falling
                // arrow and 2 a rising one, 1 shows no arrow, and d_value 0 keeps the number in
                // the highlight brush.
                if (kdj_dic.ContainsKey(end_dt))
                {
                    if (kdj_dic[end_dt].j_value == 0)
                    {
                        fill_list.Add(new summary_value(double.IsNaN(kdj_dic[end_dt].k_value) ? "0" : kdj_dic[end_dt].k_value.ToString(),
                           kdj_dic[end_dt].d_value == 0 ? "Brush.TextHighlight" : "Brush.Fall", SeriesMark.none));
                        fill_list.Add(new summary_value("↓", "Brush.Fall", SeriesMark.none));
                    }
                    else if (kdj_dic[end_dt].j_value == 1)
                    {
                        fill_list.Add(new summary_value(double.IsNaN(kdj_dic[end_dt].k_value) ? "0" : kdj_dic[end_dt].k_value.ToString(),
                          "Brush.TextHighlight", SeriesMark.none));
                        fill_list.Add(new summary_value("", "Brush.Fall", SeriesMark.none));
                    }
                    else
                    {
                        fill_list.Add(new summary_value(double.IsNaN(kdj_dic[end_dt].k_value) ? "0" : kdj_dic[end_dt].k_value.ToString(),
                          kdj_dic[end_dt].d_value == 0 ? "Brush.TextHighlight" : "Brush.Rise", SeriesMark.none));
                        fill_list.Add(new summary_value("↑", "Brush.Rise", SeriesMark.none));
                    }
                    group.FillTitleBarContent(fill_list, this.GetType());
                    return;
                }
                else
                {
                    // With kdj_dic empty, the title bar gets only the label.
                    if (kdj_dic.Any())
                    {
                        List<DateTime> date_list = kdj_dic.Keys.ToList();
                        DateTime last_date = date_list[date_list.Count - 1];

                        if (kdj_dic[last_date].j_value == 0)
                        {
                            fill_list.Add(new summary_value(double.IsNaN(kdj_dic[last_date].k_value) ? "0" : kdj_dic[last_date].k_value.ToString(),
                                kdj_dic[last_date].d_value == 0 ? "Brush.TextHighlight" : "Brush.Fall", SeriesMark.none));
                            fill_list.Add(new summary_value("↓", "Brush.Fall", SeriesMark.none));
                        }
                        else if (kdj_dic[last_date].j_value == 1)
                        {
                            fill_list.Add(new summary_value(double.IsNaN(kdj_dic[last_date].k_value) ? "0" : kdj_dic[last_date].k_value.ToString(),
                                "Brush.TextHighlight", SeriesMark.none));
                            fill_list.Add(new summary_value("", "Brush.Fall", SeriesMark.none));
                        }
                        else
                        {
                            fill_list.Add(new summary_value(double.IsNaN(kdj_dic[last_date].k_value) ? "0" : kdj_dic[last_date].k_value.ToString(),
                                kdj_dic[last_date].d_value == 0 ? "Brush.TextHighlight" : "Brush.Rise", SeriesMark.none));
                            fill_list.Add(new summary_value("↑", "Brush.Rise", SeriesMark.none));
                        }
                    }
                    group.FillTitleBarContent(fill_list, this.GetType());
                }
            }
            catch (Exception)
            {
                // Any failure, such as no enclosing chart group, leaves the title bar as it was.
                return;
            }
        }
        public override Requestor pre_request()
        {
            // No request is sent for a bad security; callers get null.
            if (_security.IsBad)
            {
                return null;
            }
            RealtimeRequestArgs args = new RealtimeRequestArgs(_security, pre_request_fields);
            return DataService.Current.Provider.SendRequest(args);
        }

        void cal_y_axis_count()
        {
            // Aims for about one y division per 30 pixels, always an even count. For example, a
            // height of 200 gives floor(3.33) * 2 = 6, and a height of 50 gives 0, which is raised
            // to 1.
            uint num = (uint)Math.Floor(parent_canvas.plot_area.Height / 2 / 30) * 2;
            if (num < 1)
            {
                num = 1;
            }
            parent_canvas.axes.y_ratios = Misc.average_layout(num);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(num);
        }

        /// <summary>
        /// Builds the date argument for a trend request: "0" for today, otherwise an eight-digit
        /// year, month and day.
        /// </summary>
        string to_datetime_string(DateTime date)
        {
            //如果是今天，则返回0
            if (date == DateTime.Today)
            {
                return "0";
            }
            else
            {
                return date.Year.ToString() + date.Month.ToString("00") + date.Day.ToString("00");
            }

        }

        public override Requestor request()
        {
            // A history trend asks for its chosen date; otherwise "0" requests today's trend.
            if (is_history_trend)
            {
                TrendRequestArgs args = new TrendRequestArgs(_security, to_datetime_string(_history_trend_date), request_fields);
                return DataService.Current.Provider.SendRequest(args);
            }
            else
            {
                TrendRequestArgs args = new TrendRequestArgs(_security, "0", request_fields);
                return DataService.Current.Provider.SendRequest(args);
            }
        }

        public override List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x)
        {
            // Saved so UpdateTitleData can later map the same position.
            pre_mouse_x = mouse_x;
            double ratio = (mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;
            DateTime date_time = parent_canvas.axis_x.ratio_to_value(ratio);
            // A position with no entry, such as past the last point, falls back to the latest
            // time.
            if ((!kdj_dic.ContainsKey(date_time)) && kdj_dic.Count != 0)
            {
                date_time = kdj_dic.Last().Key;
            }
            int index = parent_canvas.axis_x.value_to_index(date_time);
            // The previous index is clamped at 0, so at the first point both times are the same.
            index = index - 1 > 0 ? index - 1 : 0;
            DateTime before_date_time = parent_canvas.axis_x.index_to_value(index);
            return summary_from_position(date_time, before_date_time);
        }

        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_date_time)
        {
            // before_date_time is only checked for presence. If either time has no entry the
            // summary is empty; otherwise the brushes and arrow follow the same rules as the title
            // bar.
            if (kdj_dic.ContainsKey(date_time) && kdj_dic.ContainsKey(before_date_time))
            {
                if (kdj_dic[date_time].j_value == 0)
                {
                    return new List<KeyValuePair<string, summary_value>>()
                    {
                        new KeyValuePair<string, summary_value>("跳动量:",new summary_value("", "Brush.SecurityName", SeriesMark.none)),
                        new KeyValuePair<string, summary_value>(" ",new summary_value(double.IsNaN(kdj_dic[date_time].k_value) ? "0" : kdj_dic[date_time].k_value.ToString(),
                           kdj_dic[date_time].d_value == 0 ? "Brush.TextHighlight" : "Brush.Fall", SeriesMark.none)),
                        new KeyValuePair<string, summary_value>("",new summary_value("↓", "Brush.Fall", SeriesMark.none))
                    };
                }
                else if (kdj_dic[date_time].j_value == 1)
                {
                    return new List<KeyValuePair<string, summary_value>>()
                    {
                        new KeyValuePair<string, summary_value>("跳动量:",new summary_value("", "Brush.SecurityName", SeriesMark.none)),
                        new KeyValuePair<string, summary_value>(" ",new summary_value(double.IsNaN(kdj_dic[date_time].k_value) ? "0" : kdj_dic[date_time].k_value.ToString(),
                           "Brush.TextHighlight", SeriesMark.none)),
                        new KeyValuePair<string, summary_value>("",new summary_value("", "Brush.TextHighlight", SeriesMark.none))
                    };
                }
                else
                {
                    return new List<KeyValuePair<string, summary_value>>()
                    {
                        new KeyValuePair<string, summary_value>("跳动量:",new summary_value("", "Brush.SecurityName", SeriesMark.none)),
                        new KeyValuePair<string, summary_value>(" ",new summary_value(double.IsNaN(kdj_dic[date_time].k_value) ? "0" : kdj_dic[date_time].k_value.ToString(),
                           kdj_dic[date_time].d_value == 0 ? "Brush.TextHighlight" : "Brush.Rise", SeriesMark.none)),
                        new KeyValuePair<string, summary_value>("",new summary_value("↑", "Brush.Rise", SeriesMark.none))
                    };
                }
            }
            else
            {
                return new List<KeyValuePair<string, summary_value>>();
            }
        }
    }
}
