/*
 * Builds and draws an open-interest line in a pane under a candle chart. ReCalculateDicData copies
 * the position field of each quote bar into a time-sorted cache. GetSeriesData then walks the
 * visible window of bars given by the group's shared candle_info, turns the cached values into
 * polyline points, and sets the axis range and layout. UpdateTitleData and summary_from_position
 * read the same cache to show a bar's value and whether it rose or fell against the bar before.
 * Drawing and summary calls produce nothing until the cache is filled, and ClearDataCache empties
 * it.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Weldalio.Widgets
{
    public class CandlePositionPack : CandleBasePack
    {
        /// <summary>
        /// The list returned is the field itself and holds only the position field, so no other
        /// quote data is asked for.
        /// </summary>
        public override List<QuoteField> get_need_request_data_ids()
        {
            return request_fields;
        }

        public override string pack_name { get => "持仓量"; set { } }
        public override string display_name { get => "持仓量"; set { } }

        private readonly List<QuoteField> request_fields = new List<QuoteField> { QuoteFields.position };

        private polyline_series position_series = new polyline_series();
        /// <summary>
        /// Keyed by bar time, and only bars that carried a position value get an entry, so a lookup
        /// by time also tests whether that bar has data.
        /// </summary>
        private SortedDictionary<DateTime, position_item_data> position_dic = new SortedDictionary<DateTime, position_item_data>(); //UI显示用

        /// <summary>
        /// The base gets 0 as its second argument. The group id and flag are stored so that later
        /// draws fetch the candle_info shared by that group.
        /// </summary>
        public CandlePositionPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi, 0)
        {
            parent_chart_navi = chart_navi;
            parent_canvas.add_series(position_series, true);
            parent_canvas.axis_x.family = chart_family.other;
            parent_canvas.grid_lines.family = chart_family.other;
            position_series.family = chart_family.other;
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;

            // Redraws from the main series on resize only when a resize is flagged as needed and
            // the pane is shown, so hidden panes do no work.
            this.parent_canvas.SizeChanged += (object sender, SizeChangedEventArgs e) =>
            {
                if (IsNeedReSize && parent_canvas.IsVisible)
                {
                    UpdateSeriseFromMainSeries(Security, false, true);
                }
            };
        }

        public override void ClearDataCache()
        {
            position_dic.Clear();
        }

        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            try
            {
                // The cache is rebuilt from scratch on each call, so bars that are no longer in
                // sorted_time also drop out here.
                position_dic.Clear();

                for (int i = 0; i < sorted_time.Count; i++)
                {
                    DateTime datetime = sorted_time[i];
                    // Times without quote data, or whose bar lacks the position field, are skipped.
                    if (dic.ContainsKey(datetime) && dic[datetime].ContainsKey(QuoteFields.position))
                    {
                        double position = dic[datetime][QuoteFields.position].ValueAsDouble();

                        position_item_data cur_data = new position_item_data { position = position };

                        position_dic[datetime] = cur_data;
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        public override List<DateTime> GetListDateTime()
        {
            return position_dic.Keys.ToList();
        }

        /// <summary>
        /// Plots from m_plot_start_index for visible_count(true) bars. For example, start 3, count
        /// 5 and six sorted times visit indices 3, 4 and 5, then stop at 6. Returns the time of the
        /// last plotted bar, or the DateTime(1,1,1) sentinel when nothing was plotted.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            {
                // max starts at 0 and only rises, so the top of the axis is never below 0. min
                // takes the first plotted value and then only falls. With no points, both stay 0.
                double min = 0;
                double max = 0;
                polyline_series_data series_data = new polyline_series_data();
                DateTime last_time = new DateTime(1, 1, 1);
                bool is_first = true;

                candle_info candle_info_instance = candle_instance.get_instance().get_candle_info(m_group_manager_id);
                int count = visible_count(true);
                for (int i = candle_info_instance.m_plot_start_index; i < (candle_info_instance.m_plot_start_index + count); i++)
                {
                    if (i > sorted_time.Count - 1)
                    {
                        break;
                    }
                    if (i < 0)
                    {
                        continue;   //不加break，有些隔日相当于前面是空数据
                    }

                    DateTime cur_time = sorted_time[i];
                    if (position_dic.ContainsKey(cur_time))
                    {
                        position_item_data cur_item = position_dic[cur_time];

                        series_data.points.Add(new polyline_point(cur_item.position, cur_time));

                        if (cur_item.position > max)
                            max = cur_item.position;

                        if (is_first)
                        {
                            min = cur_item.position;
                            is_first = false;
                        }
                        else if (cur_item.position < min)
                            min = cur_item.position;

                        last_time = cur_time;

                        // Points to the bar before the last plotted one. At index 0 there is no
                        // earlier bar, so index 0 itself is used.
                        last_time_before = sorted_time[(i - 1) >= 0 ? i - 1 : 0];
                    }
                }

                this.parent_canvas.axis_x.stick_interval = candle_info_instance.interval_width;
                this.parent_canvas.axis_x.stick_width = candle_info_instance.point_width;
                series_data.stick_interval = candle_info_instance.interval_width;
                series_data.stick_width = candle_info_instance.point_width;
                this.parent_canvas.grid_lines.stick_interval = candle_info_instance.interval_width;
                this.parent_canvas.grid_lines.stick_width = candle_info_instance.point_width;

                // The y range spans only the plotted window. For example, values 800, 950 and 900
                // give a range from 800 to 950.
                this.parent_canvas.axis_y.base_value = 0;
                this.parent_canvas.axis_y.set_single_range(min, max);

                uint height_ratio = get_y_ratios();
                // The x axis is split into 8 equal parts. The y split comes from get_y_ratios and
                // is used for both the axes and the grid lines.
                this.parent_canvas.axes.x_ratios = Misc.average_layout(8);
                this.parent_canvas.axes.y_ratios = Misc.average_layout(height_ratio); //高度设置
                this.parent_canvas.grid_lines.y_ratios = Misc.average_layout(height_ratio);
                this.parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);

                this.parent_canvas.axis_x.clear();
                position_series.series_data = series_data;

                return last_time;
            }
        }

        /// <summary>
        /// Writes the title bar only when both the selected bar and the one before it are cached;
        /// otherwise the title bar is left as it was. A rise gives a positive mark, a fall a
        /// negative mark, and equal values none. For example, 1200 after 1150 gives a positive mark
        /// and shows 1200.00.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (position_dic.Any())
            {
                double cur_position = 0;

                position_item_data data = null;
                // The second lookup overwrites data. The values are read again by key below, so
                // only the presence of both keys matters here.
                if (position_dic.TryGetValue(select_time, out data) && position_dic.TryGetValue(select_before_date, out data))
                {
                    DateTime date_time = select_time;

                    double dataa_value = 0;

                    dataa_value = position_dic[date_time].position;

                    double dataa_value_before = position_dic[select_before_date].position;

                    SeriesMark serise_mark = SeriesMark.none;
                    if (dataa_value > dataa_value_before) serise_mark = SeriesMark.positive;
                    else if (dataa_value < dataa_value_before) serise_mark = SeriesMark.negative;

                    cur_position = dataa_value;

                    List<summary_value> values = new List<summary_value>();
                    values.Add(new summary_value("指标 ", BrushKeys.Gray8, SeriesMark.none));
                    values.Add(new summary_value("持仓量:" + (double.IsNaN(cur_position) ? "0.00" : cur_position.ToString("F2")), "kdj.j", serise_mark));
                     
                    parent_chart_Widget.FillTitleBarContent(values, GetType());
                }
            }
        }
        /// <summary>
        /// Makes the same comparison as the title bar but returns label and value pairs. An empty
        /// list means one of the two times is not in the cache.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            if (position_dic.ContainsKey(date_time) && position_dic.ContainsKey(before_time))
            {
                double dataa_value = position_dic[date_time].position;

                double dataa_value_before = position_dic[before_time].position;

                SeriesMark serise_mark = SeriesMark.none;
                if (dataa_value > dataa_value_before) serise_mark = SeriesMark.positive;
                else if (dataa_value < dataa_value_before) serise_mark = SeriesMark.negative;

                return new List<KeyValuePair<string, summary_value>>
                {
                    new KeyValuePair<string, summary_value>("指标 ", new summary_value("", BrushKeys.Gray8, SeriesMark.none)),
                    new KeyValuePair<string, summary_value>("持仓量:", new summary_value(double.IsNaN(position_dic[date_time].position) ? "0.00" : position_dic[date_time].position.ToString("F2"), "kdj.j", serise_mark)) 
                };
            }

            return new List<KeyValuePair<string, summary_value>>();
        }

        /// <summary>
        /// Delegates to the base overload, with the position line as the series to move.
        /// </summary>
        public override void move_to_first_point(bool is_first)
        {
            move_to_first_point(is_first, position_series);
        }
    }
}
