/*
 * Draws open interest (the position quote field) as a line in its own chart pane.
 * ReCalculateDicData copies each bar's position value into position_dic, keyed by time.
 * GetSeriesData turns the visible part of that cache into a polyline and fits the y axis to its
 * minimum and maximum. UpdateTitleData and summary_from_position compare two cached times to mark
 * the value as up, down or flat. ClearDataCache empties the cache, so ReCalculateDicData must run
 * again before drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Sdk;


using System.Windows;
using System.Windows.Media;
using Weldalio.Core;

namespace Module.Charting
{
    public class CandlePositionPack : CandleBasePack
    {
        public override List<Field> get_need_request_data_ids()
        {
            return request_fields;
      }

        public override string pack_name
        {
            get
            {
                return "持仓量";
            }
        }
        public override string display_name
        {
            get
            {
                return "持仓量";
            }
        }


        /// <summary>
        /// Only the position field is read from each bar.
        /// </summary>
        private readonly List<Field> request_fields = new List<Field> { QuoteFields.position };

        polyline_series position_series = new polyline_series();

        /// <summary>
        /// Position cache keyed by bar time, in ascending order.
        /// </summary>
        SortedDictionary<DateTime, position_item_data> position_dic = new SortedDictionary<DateTime, position_item_data>();

        /// <summary>
        /// Adds the series and puts the axis, grid and series in the KLine family; resizing a
        /// visible pane makes it update from the main series.
        /// </summary>
        public CandlePositionPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
        : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            parent_canvas.add_series(position_series);  
            parent_canvas.axis_x.family = chart_family.KLine;
            parent_canvas.grid_lines.family = chart_family.KLine;
            position_series.family = chart_family.KLine;
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;

            parent_canvas.SizeChanged += (sender, e) =>
            {
                if (parent_canvas.IsVisible)
                    UpdateSeriseFromMainSeries(true);
            };
        }

        public override void ClearDataCache()
        {
            position_dic.Clear();
        }

        /// <summary>
        /// Any exception is caught and ignored, so position_dic keeps whatever entries were added
        /// before the failure.
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            try
            {
                {
                    #region 请求数据
                    // The cache is cleared first; times with no quote entry get no point.
                    position_dic.Clear();
                    for (int i = 0; i < sorted_time.Count; i++)
                    {
                        DateTime cur_time = sorted_time[i];
                        if (dic.ContainsKey(cur_time))
                        {
                            double position_data = dic[cur_time][QuoteFields.position].ValueAs<double>();
                            position_item_data item_data = new position_item_data();
                            item_data.position = position_data;
                            position_dic[cur_time] = item_data;
                        }
                    }

                    #endregion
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
        /// Plots the visible window from the shared plot start index; returns the last plotted
        /// time, or 1/1/0001 if none was cached.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            // max_value starts at 0, so the range's upper end is never below 0; min_value is taken
            // from the first point.
            double min_value = 0;
            double max_value = 0;
            polyline_series_data new_data = new polyline_series_data();
            DateTime last_cur_time1 = new DateTime(1, 1, 1);
            // Marks that the next cached point is the first one, so min_value is seeded from it
            // instead of from 0.
            bool b_first_data1 = true;

            var candle_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            int count_comp1 = visible_count(true);
            for (int i = candle_info.m_plot_start_index; i < candle_info.m_plot_start_index + count_comp1; i++)
            {
                if (i > sorted_time.Count - 1)
                    break;
                DateTime cur_time = sorted_time[i];
                if (position_dic.ContainsKey(cur_time))
                {
                    var position_item = position_dic[cur_time];
                    new_data.points.Add(new polyline_point(position_item.position, cur_time));
                    if (position_item.position > max_value)
                        max_value = position_item.position;

                    if (b_first_data1)
                    {
                        min_value = position_item.position;
                        b_first_data1 = false;
                    }
                    else
                    {
                        if (position_item.position < min_value)
                            min_value = position_item.position;
                    }

                    last_cur_time1 = cur_time;
                    // Unlike the OBV pack, last_time_before moves only on bars that have a cached
                    // value.
                    last_time_before = i - 1 >= 0 ? sorted_time[i - 1] : sorted_time[0];
                }
            }

            parent_canvas.axis_x.stick_interval = candle_info.interval_width;
            parent_canvas.axis_x.stick_width = candle_info.point_width;
            new_data.stick_interval = candle_info.interval_width;
            new_data.stick_width = candle_info.point_width;
            parent_canvas.grid_lines.stick_interval = candle_info.interval_width;
            parent_canvas.grid_lines.stick_width = candle_info.point_width;

            parent_canvas.axis_y.base_value = 0;
            // With no visible points the range becomes 0 to 0; for positions 120, 80 and 150 it is
            // 80 to 150.
            parent_canvas.axis_y.set_single_range(min_value, max_value);

            position_series.series_pen = QuickPens.kdj_k;

            // 设置y轴刻度
            uint n = get_y_ratios();
            parent_canvas.axes.x_ratios = Misc.average_layout(8);
            parent_canvas.axes.y_ratios = Misc.average_layout(n);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(n);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);
            parent_canvas.axis_x.clear();
            position_series.series_data = new_data;
            return last_cur_time1;
        }


        /// <summary>
        /// Writes the title only when both times are cached; the mark compares the selected value
        /// with the earlier one, and NaN is printed as 0.00.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (position_dic.Any())
            {
                double position = 0;
                position_item_data item_data = null;
                if (position_dic.TryGetValue(select_time, out item_data)
                    && position_dic.TryGetValue(select_before_date, out item_data))
                {
                    DateTime select_date = select_time;
                    double j_value = 0;

                    j_value = position_dic[select_date].position;
                    var j_before = position_dic[select_before_date].position;

                    SeriesMark mark1 = SeriesMark.none;
                    if (j_value > j_before)
                    {
                        mark1 = SeriesMark.up;
                    }
                    else if (j_value < j_before)
                    {
                        mark1 = SeriesMark.down;
                    }

                    position = j_value;
                    List<summary_value> print_text = new List<summary_value>();
                    print_text.Add(new summary_value("指标 ", "Brush.SecurityName", SeriesMark.none, "", "", false));
                    print_text.Add(new summary_value("持仓量:" + (double.IsNaN(position) ? "0.00" : position.ToString("F2")), "kdj.j", mark1, "", "", false));
                    parent_chart_Widget.FillTitleBarContent(print_text, this.GetType());
                }
            }
        }
        /// <summary>
        /// Returns an empty list unless both times are cached.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            if (position_dic.ContainsKey(date_time) && position_dic.ContainsKey(before_time))
            {
                var position = position_dic[date_time].position;
                var position_before = position_dic[before_time].position;

                SeriesMark mark1 = SeriesMark.none;
                if (position > position_before)
                {
                    mark1 = SeriesMark.up;
                }
                else if (position < position_before)
                {
                    mark1 = SeriesMark.down;
                }

                // Gives two entries, a heading and the selected value with its up, down or flat
                // mark, in two decimals.
                return new List<KeyValuePair<string, summary_value>>
                { 
                  new KeyValuePair<string,summary_value>( "指标 ", new summary_value("", "Brush.SecurityName", SeriesMark.none, "", "", false)),
                 new KeyValuePair<string,summary_value>("持仓量:", new summary_value(double.IsNaN(position_dic[date_time].position) ? "0.00" : position_dic[date_time].position.ToString("F2"), "kdj.j", mark1, "", "", false))
                };
            }
            return new List<KeyValuePair<string, summary_value>>();
        }

        public override void move_to_first_point(bool is_first)
        {
            move_to_first_point(is_first, position_series);
        }
    }
}
