/*
 * Draws the open-interest line in a sub-chart that follows the main series of its chart group. The
 * main series' caches are read through ChartGroupManager by group id.
 * update_pre_request_reply_from_main_series sets up the y-axis.
 * update_request_reply_from_main_series copies x-axis settings, rebuilds the polyline and refills
 * position_dic, the time-keyed lookup read by UpdateTitleData and both summary_from_position
 * overloads. summary_from_position(double) stores the mouse x in pre_mouse_x, which
 * UpdateTitleData reuses after each data refresh. The title then shows the hovered or latest
 * value, marked by its rise or fall against the previous axis index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Sdk;
using System.Windows.Media;
using Weldalio.Sdk.Quotes;
using System.Windows.Input;
using Weldalio.Core;

namespace Module.Charting
{
    public class PositionPack : TrendBasePack
    {
        public override List<Field> get_pre_request_fields()
        {
            return pre_request_fields;
        }

        public override List<Field> get_request_fields()
        {
            return request_fields;
        }

        public override string pack_name
        {
            get { return "position"; }
        }

        public override string display_name
        {
            get { return "持仓量"; }
        }

        /// <summary>
        /// Pre-request needs only pre_settlement; update_pre_request_reply_from_main_series reads
        /// that key from the main series' cache.
        /// </summary>
        readonly List<Field> pre_request_fields = new List<Field>
        {
            Weldalio.Sdk.QuoteField.pre_settlement
        };

        readonly List<Field> request_fields = new List<Field>
        {
            Weldalio.Sdk.QuoteField.position
        };
        private readonly List<Field> subscription_fields = new List<Field>
        {
            Weldalio.Sdk.QuoteField.position 
        };

        /// <summary>
        /// Sorted by time, so Last() and the final key in Keys give the latest point when the mouse
        /// is outside the data.
        /// </summary>
        SortedDictionary<DateTime, position_item_data> position_dic = new SortedDictionary<DateTime, position_item_data>();

        polyline_series position_series = new polyline_series();

        /// <summary>
        /// The series is registered on the chart canvas before anything else, so both event
        /// handlers below and every update method work on a plotted series.
        /// </summary>
        public PositionPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
            : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            #region 初始化曲线
            parent_chart_navi.core_chart.canvas.add_series(position_series, true);
            #endregion
            m_group_manager_id = group_manager_id;
            //加入是否是主曲线
            _is_main_serise_in_group = is_main_series_in_group;

            // Visibility alone does not trigger a replot until at least one resize has happened
            // while the canvas was visible, so the first recalculation waits for a real plot-area
            // height.
            bool is_size_init = false;
            parent_canvas.IsVisibleChanged += (sender, e) =>
            {
                if (is_size_init && (bool)e.NewValue == true)
                {
                    cal_y_axis_count();
                    parent_canvas.re_plot_all_serieses();
                }
            };
            parent_canvas.SizeChanged += (e, sender) =>
            {
                if (parent_canvas.IsVisible)
                {
                    cal_y_axis_count();
                    parent_canvas.re_plot_all_serieses();
                    is_size_init = true;
                }
            };
        }

        private void cal_y_axis_count()
        {
            // Uses an even tick count of about one per 30 pixels. For example, height 200 gives
            // floor(200/2/30)=3, times 2 = 6; height 50 gives 0, raised to 1 below.
            var y_count = (uint)Math.Floor(parent_canvas.plot_area.Height / 2 / 30) * 2;
            if (y_count < 1) y_count = 1;
            this.parent_canvas.axes.y_ratios = Misc.average_layout(y_count);
            this.parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_count);
        }

        /// <summary>
        /// Does nothing when the group id is unknown, the group has no main series, or its
        /// pre-request cache is empty.
        /// </summary>
        public override void update_pre_request_reply_from_main_series()
        {
            GroupGather gather = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gather))
            {
                if (gather.main_serise == null)
                    return;
                var cache = (gather.main_serise as TrendBasePack).group_trend_pre_request_cache_dic;
                if (cache != null && cache.Count > 0)
                {
                    // A NaN pre-settlement sets the y range to NaN and redraws the axes before the
                    // fixed layout below is applied.
                    if (double.IsNaN(cache[Weldalio.Sdk.QuoteField.pre_settlement].ValueAs<double>()))
                    {
                        parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);
                        parent_canvas.axes.replot();
                    }
                    //双子曲线副图持仓量纵轴设置值
                    position_series.parent_canvas.axis_y.base_value = 0d;
                    position_series.parent_canvas.axes.y_ratios = Misc.average_layout(3);
                    position_series.parent_canvas.axes.x_ratios = Misc.average_layout(4);
                    position_series.parent_canvas.grid_lines.y_ratios = Misc.average_layout(3);

                    position_series.parent_canvas.axis_x.family = family;
                    position_series.parent_canvas.axis_ya = position_series.parent_canvas.axis_y;
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole series from the main series' trend cache on every reply; position_dic
        /// is cleared first so hover lookups never hit points from an older reply.
        /// </summary>
        public override void update_request_reply_from_main_series()
        {
            GroupGather gather = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gather))
            {
                if (gather.main_serise == null)
                    return;
                var cache = (gather.main_serise as TrendBasePack).group_trend_data_cache_dic;

                // The jihe flag and area are copied so the mouse-x to time conversion subtracts
                // the same width as on the main chart.
                parent_canvas.has_jihe = (gather.main_serise as TrendAndMaPack).parent_canvas.has_jihe;
                parent_canvas.jihe_area = (gather.main_serise as TrendAndMaPack).parent_canvas.jihe_area;

                position_dic.Clear();
                // 操作指标数据
                polyline_series_data line_data = new polyline_series_data();

                // With no usable cache data, a single NaN point stamped with the current time
                // replaces the series, and the title is refreshed from the now empty position_dic.
                if (cache == null || cache.data == null || cache.data_ex == null || cache.data.Count <= 0 || cache.data_ex.Count <= 0)
                {
                    line_data.points.Add(new polyline_point(double.NaN, DateTime.Now));
                    position_series.series_data = line_data;
                    UpdateTitleData();
                    return;
                }
                // Axis scales and multi-day settings come from the main series so each timestamp
                // lands at the same x as on the main chart; grid lines then match the axis count.
                parent_canvas.axis_x.set_scales((gather.main_serise as TrendBasePack).trend_asix_scales);
                parent_canvas.axis_x.is_mulity_trend = (gather.main_serise as TrendAndMaPack).parent_canvas.axis_x.is_mulity_trend;
                parent_canvas.axis_x.mulity_count = (gather.main_serise as TrendAndMaPack).parent_canvas.axis_x.mulity_count;
                parent_canvas.grid_lines.set_axis_count(parent_canvas.axis_x.get_count());

                var j = new List<double>();

                // The first pass creates one point per cache item with value 0 and collects the
                // positions; the second pass writes the values and keys position_dic by each
                // point's time.
                foreach (TrendReplyDataItem i in cache.data)
                {
                    double pos = i.field_values[QuoteFields.position].ValueAs<double>();
                    line_data.points.Add(new polyline_point(0, i.date_time));
                    j.Add(pos);
                }

                for (int i = 0; i < j.Count; i++)
                {
                    line_data.points[i].value = j[i];
                    position_item_data idata = new position_item_data();
                    idata.position = j[i];
                    // Add throws if two cache items share a timestamp.
                    position_dic.Add(line_data.points[i].date_time, idata);

                }
                List<double> j1 = new List<double>();

                foreach (var i in j)
                {
                    if (!Double.IsNaN(i))
                    {
                        j1.Add(i);
                    }
                }

                // If every value is NaN, the line is set but the range, pen and title are left as
                // they were.
                if (j1.Count <= 0)
                {
                    position_series.series_data = line_data;
                    return;
                }

                // The range runs from the smallest value to the largest plus 5%; values 1000 to
                // 2000 give a y range of 1000 to 2100.
                var min_value = Math.Abs(j1.Min());
                var max_value = Math.Abs(j1.Max()) * (1 + 0.05);

                position_series.parent_canvas.axis_y.set_single_range(min_value, max_value);

                position_series.series_pen = QuickPens.boll_mid;
                position_series.series_data = line_data;

                UpdateTitleData();
            }
        }

        /// <summary>
        /// Format string for the displayed value: two decimals for index futures or a bad security,
        /// otherwise none, so 12345.6 shows as "12346".
        /// </summary>
        private string price_volume
        {
            get
            {
                if (!security.IsBad)
                {
                    if (security.market.IsIndexFuture)
                        return "F2";
                    else
                        return "F0";
                }
                else
                    return "F2";
            }
        }

        /// <summary>
        /// Called after data refresh with the last stored mouse x, so the title keeps tracking the
        /// hovered time between mouse events.
        /// </summary>
        public void UpdateTitleData()
        {
            try
            {
                chart_group_Widget chart_group_widget = Helpers.get_nearest_parent_with_type<chart_group_Widget>(parent_chart_navi);

                // As in summary_from_position, this ratio subtracts the jihe area width,
                // so the same mouse x maps to the same time here.
                var ratio = (pre_mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;

                List<summary_value> value_list = new List<summary_value>();

                value_list.Add(new summary_value("指标 ", "Brush.SecurityName"));

                // If the hovered time is a data point, it is compared with the point one axis
                // index earlier; otherwise the latest point is shown.
                if (position_dic.ContainsKey(parent_canvas.axis_x.ratio_to_value(ratio)))
                {
                    var x2 = parent_canvas.axis_x.ratio_to_value(ratio);

                    var index = parent_canvas.axis_x.value_to_index(x2);

                    // At the first index the previous index clamps to 0, so x1 equals x2, the
                    // values are equal and the mark stays fake.
                    index = index - 1 >= 0 ? index - 1 : 0;

                    var x1 = parent_canvas.axis_x.index_to_value(index);

                    // If either time is missing from position_dic, the method returns and the
                    // title bar is not filled.
                    if (position_dic.ContainsKey(x2) == false || position_dic.ContainsKey(x1) == false) return;

                    var y2 = position_dic[x2].position;
                    var y1 = position_dic[x1].position;
                    SeriesMark series_mark = SeriesMark.fake;

                    // Rise gives the purple mark, fall gives kdj_d; equal values or any NaN
                    // comparison keep fake.
                    if (y2 > y1)
                    {
                        series_mark = SeriesMark.allot_mark_purple;
                    }
                    else if (y2 < y1)
                    {
                        series_mark = SeriesMark.kdj_d;
                    }



                    value_list.Add(new summary_value("持仓量:" + (Double.IsNaN(this.position_dic[x2].position) ? "0.0" : this.position_dic[x2].position.ToString(price_volume)), "kdj.j", series_mark));

                    chart_group_widget.FillTitleBarContent(value_list, this.GetType());

                    return;
                }
                else if (position_dic.Any())
                {
                    // Keys come out in ascending time, so the last one is the newest point.
                    var keys = position_dic.Keys.ToList();
                    var last_date = keys[keys.Count - 1];
                    var last_index = parent_canvas.axis_x.value_to_index(last_date);
                    last_index = last_index - 1 >= 0 ? last_index - 1 : 0;
                    var before_date = parent_canvas.axis_x.index_to_value(last_index);

                    if (position_dic.ContainsKey(last_date) == false || position_dic.ContainsKey(before_date) == false) return;

                    var y2 = position_dic[last_date].position;
                    var y1 = position_dic[before_date].position;
                    SeriesMark series_mark = SeriesMark.fake;
                    if (y2 > y1)
                    {
                        series_mark = SeriesMark.allot_mark_purple;
                    }
                    else if (y2 < y1)
                    {
                        series_mark = SeriesMark.kdj_d;
                    }

                    value_list.Add(new summary_value("持仓量:" + (Double.IsNaN(this.position_dic[last_date].position) ? "0.0" : this.position_dic[last_date].position.ToString(price_volume)), "kdj.j", series_mark));

                }

                // With an empty position_dic the title gets only the label entry. An exception
                // anywhere above is caught and discarded, leaving the title bar unchanged.
                chart_group_widget.FillTitleBarContent(value_list, this.GetType());
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Records mouse_x first so later UpdateTitleData calls use the same position.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x)
        {
            pre_mouse_x = mouse_x;
            var ratio = (mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;
            var date_time = parent_canvas.axis_x.ratio_to_value(ratio);
            // A time between data points or beyond the data falls back to the latest point; with
            // no data the computed time is kept and the overload below returns an empty list.
            if (position_dic.ContainsKey(date_time) == false && position_dic.Count != 0)
            {
                date_time = position_dic.Last().Key;
            }
            var index = parent_canvas.axis_x.value_to_index(date_time);
            // Index 0 or 1 both give index 0 as the previous point.
            index = index - 1 > 0 ? index - 1 : 0;
            var before_date_time = parent_canvas.axis_x.index_to_value(index);


            return summary_from_position(date_time, before_date_time);
        }

        /// <summary>
        /// Both times must be in position_dic; the value is formatted with price_volume, and NaN
        /// shows as "0.00".
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_date_time)
        {
            if (position_dic.ContainsKey(date_time) && position_dic.ContainsKey(before_date_time))
            {
                var y2 = position_dic[date_time].position;
                var y1 = position_dic[before_date_time].position;
                SeriesMark series_mark = SeriesMark.fake;
                if (y2 > y1)
                {
                    series_mark = SeriesMark.allot_mark_purple;
                }
                else if (y2 < y1)
                {
                    series_mark = SeriesMark.kdj_d;
                }
                return new List<KeyValuePair<string, summary_value>> { 
                    new KeyValuePair<string,summary_value>("指标 ",new summary_value("","Brush.SecurityName")),
                    new KeyValuePair<string, summary_value>("持仓量:", new summary_value(Double.IsNaN(this.position_dic[date_time].position) ? "0.00" : this.position_dic[date_time].position.ToString(price_volume), "kdj.j", series_mark))
                };
            }
            // An empty list is returned when either time has no data point.
            return new List<KeyValuePair<string, summary_value>>();
        }
    }
}
