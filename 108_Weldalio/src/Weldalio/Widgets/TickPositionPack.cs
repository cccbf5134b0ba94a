/*
 * Builds and shows a line of the position field for one chart group's tick chart, drawn on this
 * pack's own canvas. GetSeriesData reads the tick cache of the group's main series and takes the
 * slice set by the group's shared start index and the visible count. It plots each tick's position
 * and fills positionDic. UpdateTitleData and both summary_from_position overloads read positionDic
 * to show the value at the mouse, marked up or down against the previous axis point. GetSeriesData
 * must therefore run before either reader can find a value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Widgets;
using Weldalio.Sdk.Controls;
using System.Windows;

namespace Weldalio.Widgets
{
    // 持仓量
    public class TickPositionPack : TickBasePack
    {
        public override string pack_name
        {
            get { return "持仓量"; }
            set { }
        }

        public override string display_name
        {
            get
            {
                return "持仓量";
            }
            set { }
        }

        public override List<Core.QuoteField> get_need_request_data_ids()
        {
            return new List<QuoteField>() { QuoteFields.position };
        }

        /// <summary>
        /// Number format for the shown value: "F2" (two decimals) when Security is missing or bad
        /// or its market is an index future, otherwise "F0"; e.g. 12345.678 shows as 12345.68 or as
        /// 12346.
        /// </summary>
        private string price_volume
        {
            get
            {
                if (!Security.IsNullOrBad(Security))
                {
                    if (Security.Market.IsIndexFuture())
                        return "F2";
                    else
                        return "F0";
                }
                return "F2";
            }
        }

        /// <summary>
        /// The line series is added to the canvas once here, and later rebuilds only swap its
        /// series_data. The SizeChanged handler skips the y-axis recount and replot while the
        /// canvas is hidden.
        /// </summary>
        public TickPositionPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
            : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;

            parent_canvas.add_series(position_series);
            
            parent_canvas.grid_lines.family = chart_family.finance;
            parent_canvas.axis_x.family = chart_family.finance;
            this.parent_canvas.SizeChanged += new System.Windows.SizeChangedEventHandler(delegate(object sender, System.Windows.SizeChangedEventArgs e)
            {
                if (this.parent_canvas.IsVisible)
                {
                    cal_y_axis_count();
                    this.parent_canvas.re_plot_all_serieses();
                }
            });
        }

        polyline_series_data position_series_data = new polyline_series_data();
        tick_series position_series = new tick_series();

        /// <summary>
        /// Position by tick time for the slice last built; any time outside that slice finds
        /// nothing here.
        /// </summary>
        Dictionary<DateTime, double> positionDic = new Dictionary<DateTime, double>();
		
		/// <summary>
		/// Empties the x axis and the points, but positionDic keeps the values of the last build.
		/// </summary>
		public override void ClearDataCache()
        {
            parent_canvas.axis_x.clear();
            position_series_data.points.Clear();
            position_series.series_data = position_series_data;
        }
        public override void GetSeriesData()
        {
            GroupGather group_gather;

            // Without a registered group or a main series, nothing changes, not even the title.
            if (!ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out group_gather)) return;
            if (group_gather.main_serise == null) return;
            // The ticks come only from the main series' cache; this pack keeps no tick store of
            // its own.
            Dictionary<DateTime, Dictionary<Field, FieldValue>> data= (group_gather.main_serise as TickBasePack).tick_series_cache_dic;
            if (data == null || data.Count == 0)
            {
                position_series_data.points.Clear();
                position_series.series_data = position_series_data;
                parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);
                UpdateTitleData();
                return;
            }

            parent_canvas.axis_x.clear();
            double last_position = 0;
            double min = double.MaxValue;
            double max = double.MinValue;
            List<DateTime> series = new List<DateTime>();
            List<DateTime> dates = data.Keys.ToList();
            int VisibleCount = GetVisibleCount();
            TickInfo tickInfo = tick_instance.get_instance().get_tick_info(m_group_manager_id);

            // Both ends are clamped to the last index. With 100 ticks, StartIndex 95 and 20
            // visible, the slice is 95..99. With StartIndex 120, both ends become 99, so one tick
            // is drawn. Unclamped, the slice holds VisibleCount + 1 ticks because EndIndex is
            // inclusive.
            int StartIndex = tickInfo.StartIndex > data.Count - 1 ? data.Count - 1 : tickInfo.StartIndex;
            int EndIndex = tickInfo.StartIndex + VisibleCount > data.Count - 1 ? data.Count - 1 : tickInfo.StartIndex + VisibleCount;

            positionDic.Clear();
            position_series_data.points.Clear();
            int count = 0;
            // count ends as the number of minute changes in the slice. The seed "0" never equals a
            // date string, so the first tick always counts. Ticks at 09:30:01, 09:30:40 and
            // 09:31:05 give 2. SetTickmins receives it.
            string ticmin = "0";
            for (int index = StartIndex; index <= EndIndex; index++)
            {
                DateTime date = dates[index];
                if (data.ContainsKey(date))
                {
                    string date_str = date.ToString("yyyyMMdd HH:mm");
                    if(!date_str.Equals(ticmin))
                    {
                        count++;
                        ticmin = date_str;
                    }
                    series.Add(date);
                    Dictionary<Field, FieldValue> fields = data[date];
                    if (fields.ContainsKey(QuoteFields.position))
                    {
                        double position = fields[QuoteFields.position].ValueAsDouble();

                        // A NaN or MinValue position repeats the previous tick's value, or 0
                        // before the first good one, so the line has no gaps.
                        if (Double.IsNaN(position) || position == double.MinValue) position = last_position;

                        position_series_data.points.Add(new polyline_point(position, date));
                        positionDic[date] = position;
                        last_position = position;
                        if (position > max) max = position;
                        if (position < min) min = position;
                    }
                }
            }
            // If no tick in the slice had a position field, min and max keep their seeds and the
            // range falls back to 0..0.
            if (max == double.MinValue) max = 0;
            if (min == double.MaxValue) min = 0;
            parent_canvas.axis_y.set_single_range(min, max);
            parent_canvas.axis_ya.set_single_range(min, max);
            parent_canvas.axis_x.set_scales(series);
            parent_canvas.axis_x.SetTickmins(count);
            parent_canvas.grid_lines.set_axis_count(series.Count);

            position_series.series_pen = Weldalio.UI.Theme.Pens.MakePen(IndexedPalette.IndexToBrushKey(8));
            position_series.ColorIndex = "8";
            cal_y_axis_count();

            position_series.series_data = position_series_data;
            UpdateTitleData();
        }
        /// <summary>
        /// Puts the position at pre_mouse_x, the x last stored by summary_from_position, into the
        /// group window's title bar. It adds an up or down mark against the previous axis point.
        /// Any exception inside is caught and dropped.
        /// </summary>
        public  void UpdateTitleData()
        {
            try
            {
                ChartGroupWidget wnd = Helpers.get_nearest_parent_with_type<ChartGroupWidget>(this.parent_chart_navi);

                // Maps pixel x to a 0..1 share of the plot area: with a 60 px y-axis area and a
                // 600 px plot, x = 360 gives 0.5.
                double mouse_x_ratio = (pre_mouse_x - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;
                // While the cross line is shown inside the grid, the title is left unchanged.
                // Outside the grid, the right edge (ratio 1) is used.
                if (wnd.menu_is_show_cross_line && !wnd.is_out_chart_grid())  // 选了十字线和显示指标值的时候不更新
                {
                    return;
                }
                else if (wnd.is_out_chart_grid())
                {
                    mouse_x_ratio = 1;
                }                
                List<summary_value> svs = new List<summary_value>();
                svs.Add(new summary_value("指标 ", BrushKeys.Gray8, SeriesMark.none));
                DateTime date = this.parent_canvas.axis_x.ratio_to_value(mouse_x_ratio);
                // A time with no entry falls back to positionDic's last key. An empty positionDic
                // leaves the title as it is.
                if(!positionDic.ContainsKey(date))
                {
                    if(positionDic.Any())
                    {
                        var key = positionDic.Keys.ToList();
                        date = key[key.Count - 1];
                    }
                    else
                    {
                        return;
                    }

                }
                int index = parent_canvas.axis_x.value_to_index(date);
                // The comparison point is the axis entry one place earlier. At index 0 it is the
                // same point, so the mark stays none.
                index = index - 1 >= 0 ? index - 1 : 0;
                DateTime before_date = parent_canvas.axis_x.index_to_value(index);
                if (!positionDic.ContainsKey(date) || !positionDic.ContainsKey(before_date))
                {
                    return;
                }
                double so_money_in = positionDic[date];
                double before_so_money_in = positionDic[before_date];
                SeriesMark big_than_before = SeriesMark.none;
                if (so_money_in > before_so_money_in) big_than_before = SeriesMark.up;
                else if (so_money_in < before_so_money_in) big_than_before = SeriesMark.down;

                double value = positionDic[date];
                // A MinValue entry leaves the title unchanged instead of showing that number.
                if (value == Double.MinValue)
                {
                    return;
                }
                if (double.IsNaN(value))
                    value = 0;
                // The row shows the label text, the value formatted by price_volume, and the up,
                // down or none mark.
                svs.Add(new summary_value("持仓量:" + value.ToString(price_volume), "kdj.j", big_than_before));
                wnd.FillTitleBarContent(svs, GetType());

            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Stores mouse_x so later UpdateTitleData calls use the same spot. It maps that x to a
        /// time as UpdateTitleData does, falling back to the last key, then calls the time
        /// overload.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x)
        {
            pre_mouse_x = mouse_x;

            // 屏幕鼠标坐标点转换为0到1的比例 
            double mouse_x_ratio = (mouse_x - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;
            DateTime date = this.parent_canvas.axis_x.ratio_to_value(mouse_x_ratio);
            if (!positionDic.ContainsKey(date) && positionDic.Count != 0)
            {
                date = positionDic.Last().Key;
            }
            int index = parent_canvas.axis_x.value_to_index(date);
            index = index - 1 > 0 ? index - 1 : 0;
            DateTime before_date = parent_canvas.axis_x.index_to_value(index);
            return summary_from_position(date, before_date);
        }

        /// <summary>
        /// Returns a label row and a position row only when both times are in positionDic,
        /// otherwise an empty list. The mark compares the two values as UpdateTitleData does.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_date_time)
        {
            if (positionDic.ContainsKey(date_time) && positionDic.ContainsKey(before_date_time))
            {
                double so_money_in = positionDic[date_time];
                double before_so_money_in = positionDic[before_date_time];
                SeriesMark big_than_before = SeriesMark.none;
                if (so_money_in > before_so_money_in) big_than_before = SeriesMark.up;
                else if (so_money_in < before_so_money_in) big_than_before = SeriesMark.down;

                double value = positionDic[date_time];
                if (value == Double.MinValue)
                {
                    return new List<KeyValuePair<string, summary_value>>();
                }
                if (double.IsNaN(value))
                    value = 0;
                var m_net_choice_first = new KeyValuePair<string, summary_value>("持仓量:", new summary_value(value.ToString(price_volume), "kdj.j", big_than_before));

                return new List<KeyValuePair<string, summary_value>>() { new KeyValuePair<string, summary_value>("指标 ", new summary_value("", BrushKeys.Gray8, SeriesMark.none)), m_net_choice_first };
            }
            return new List<KeyValuePair<string, summary_value>>();
        }

    }
}
