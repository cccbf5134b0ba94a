/*
 * Builds a volume sub-chart: a column series of per-bar volume plus three line series of
 * moving-average volume, all drawn on the pack's canvas. ReCalculateDicData copies volume, open
 * and close for each bar into kdj_dic, and UpdateSeriseFromMainSeriesStep2 fills dic_mavol_list
 * with one averaged list per period in list_param. GetSeriesData reads both caches to build points
 * for the visible window only, then scales both y axes to the largest visible value plus headroom.
 * UpdateTitleData and summary_from_position read the same caches to format title-bar text with
 * unit suffixes, colours and up/down marks. ClearReDraw drops drawn data and the average lists,
 * while ClearDataCache empties both caches.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using Weldalio.Sdk;
using System.Windows.Media;
using Module.Charting;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Core;

namespace Module.Charting
{
    public class candle_volume_pack : CandleBasePack
    {
        /// <summary>
        /// Hands back the request_fields list itself rather than a new list, so a caller that edits
        /// it changes what later calls return.
        /// </summary>
        public override List<Field> get_need_request_data_ids()
        {
            return request_fields;
        }

        public override string pack_name
        {
            get
            {
                return "成交量";
            }
        }

        public override string display_name
        {
            get
            {
                return "成交量";
            }
        }

        /// <summary>
        /// The same instance is registered on the canvas and added to list_series in the
        /// constructor, so changes made through this getter show up on the chart.
        /// </summary>
        public column_series gets_candle_volume_series
        {
            get
            {
                return candle_volume_series;
            }
        }

        private readonly List<Field> request_fields = new List<Field>()
        {
            QuoteFields.close,
        };

        /// <summary>
        /// Created once and reused; GetSeriesData replaces its series_data on each call and
        /// ClearReDraw sets it to null.
        /// </summary>
        private column_series candle_volume_series = new column_series();
    
        /// <summary>
        /// Holds exactly three lines, filled by the constructor. Index i here matches index i in
        /// mavol_series_data_list, dic_mavol_list and list_param.
        /// </summary>
        public List<polyline_series> mavol_series_list = new List<polyline_series>();

        /// <summary>
        /// One point buffer per average line. GetSeriesData clears and refills each buffer, then
        /// assigns it to the line at the same index.
        /// </summary>
        private List<polyline_series_data> mavol_series_data_list = new List<polyline_series_data>();

        /// <summary>
        /// One list of (time, average) pairs per period, kept in the order of the time list given
        /// to calculate_mavol_data. Lookups use BinarySearch with mavol_data_compare, so that order
        /// must be ascending by time.
        /// </summary>
        private List<List<MavolData>> dic_mavol_list = new List<List<MavolData>>();

        /// <summary>
        /// Per-bar cache keyed by bar time: k_value holds volume, d_value holds close and j_value
        /// holds open. The SortedDictionary keeps the keys ascending, so GetListDateTime returns
        /// them in time order.
        /// </summary>
        private SortedDictionary<DateTime, kdj_item_data> kdj_dic = new SortedDictionary<DateTime, kdj_item_data>();

        /// <summary>
        /// One (min, max) pair per averaging period, returned by get_list_min_max. It gives the
        /// same 0–999 range that is_param_correct enforces.
        /// </summary>
        private List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>> {
            new KeyValuePair<int, int>(0, 999),
            new KeyValuePair<int, int>(0, 999),
            new KeyValuePair<int, int>(0, 999),
            };

        /// <summary>
        /// Registers the column series and the three average lines on the parent canvas and sets
        /// them to the same chart family. The order in list_series is MA1, MA2, MA3 and then the
        /// column series. summary_from_position depends on this order, because it reads
        /// list_series[0..2] as the three averages.
        /// </summary>
        public candle_volume_pack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
            : base(chart_navi)
        {
            this.parent_chart_navi = chart_navi;
            
            this.parent_canvas.axis_y.show_unit = true;
            this.parent_canvas.axis_ya.show_unit = true;

            this.parent_canvas.add_series(candle_volume_series, true);
            this.parent_canvas.axis_x.family = chart_family.alex;
            candle_volume_series.family = chart_family.alex;
            this.parent_canvas.grid_lines.family = chart_family.alex;
            candle_volume_series.name = "虚拟成交量";
            this.m_group_manager_id = group_manager_id;
            this._is_main_serise_in_group = is_main_series_in_group;

            // Each pass builds one line, an empty point buffer and an empty cache list, so the
            // three parallel lists stay aligned by index. The third line starts hidden.
            for (int i = 0; i < 3; i++)
            {
                polyline_series item = new polyline_series();
                if (i == 0)
                {
                    item.series_pen = new System.Windows.Media.Pen(Weldalio.Sdk.QuickBrushes.DataSecurityName, item._line_width);
                    item.name = ("MA1");
                }
                else if (i == 1)
                {
                    item.series_pen = new System.Windows.Media.Pen(Weldalio.Sdk.QuickBrushes.DataWhite, item._line_width);
                    item.name = ("MA2");
                }
                else
                {
                    item.series_pen = new System.Windows.Media.Pen(QuickPens.kdj_j.Brush, item._line_width);
                    item.name = ("MA3");
                    item.is_show = false;
                }

                this.list_series.Add(item);
                this.mavol_series_list.Add(item);

                var item_data = new polyline_series_data();
                this.mavol_series_data_list.Add(item_data);

                this.dic_mavol_list.Add(new List<MavolData> { });
            }

            // The column series is added after the loop, which leaves list_series positions 0–2
            // for the averages.
            this.list_series.Add(candle_volume_series);

            foreach (var item in mavol_series_list)
            {
                this.parent_canvas.add_series(item, false);
                item.family = chart_family.alex;
            }


            // On resize the pack recomputes from the main series only while the canvas is visible.
            // A hidden canvas is skipped.
            this.parent_canvas.SizeChanged += (sender, e) =>
            {
                if (this.parent_canvas.IsVisible)
                {
                    base.UpdateSeriseFromMainSeries(true);
                }
            };

            this.list_check = new List<int> { 1, 1, 0, 1 };
        }

        /// <summary>
        /// The count is the number of bars stored in kdj_dic by the last ReCalculateDicData.
        /// </summary>
        public override int get_cache_count()
        {
            return this.kdj_dic.Count();
        }

        /// <summary>
        /// Rebuilds kdj_dic from scratch. Each time in sorted_time that has an entry in dic
        /// produces one item, and times with no entry are skipped. Each entry that is present must
        /// contain volume, open and close, or the dictionary indexer throws KeyNotFoundException.
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            kdj_dic.Clear();
            for (int i = 0; i < sorted_time.Count; i++)
            {                
                DateTime dt_select = sorted_time[i];

                if (dic.ContainsKey(dt_select))
                {
                    Dictionary<Field, FieldValue> dic_field = dic[dt_select];

                    double m_data = dic_field[QuoteFields.transaction_volume].ValueAs<double>();
                    double o_data = dic_field[QuoteFields.open].ValueAs<double>();
                    double c_data = dic_field[QuoteFields.close].ValueAs<double>();

                    // Stores volume in k_value, close in d_value and open in j_value.
                    // make_volume_unit later compares j_value with d_value to pick the title
                    // colour.
                    kdj_item_data dt = new kdj_item_data { k_value = m_data, d_value = c_data, j_value = o_data };
                    kdj_dic[dt_select] = dt;                  
                }
            }
        }

        public override List<DateTime> GetListDateTime()
        {
            return this.kdj_dic.Keys.ToList();
        }

        /// <summary>
        /// Builds draw data for the visible window only. The group's candle layout (gap and bar
        /// width) is copied to the column data, the x axis, the grid lines and every average buffer
        /// so that all of them line up. Returns the time of the last bar processed, and sets
        /// last_time_before to the bar just before it.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            //整个数据序列            
            column_series_data dsd = new column_series_data();

            candle_info item = candle_instance.get_instance().get_candle_info(m_group_manager_id);

            dsd.stick_interval = item.interval_width;
            dsd.stick_width = item.point_width;

            parent_canvas.axis_x.stick_interval = item.interval_width;
            parent_canvas.axis_x.stick_width = item.point_width;

            parent_canvas.grid_lines.stick_interval = item.interval_width;
            parent_canvas.grid_lines.stick_width = item.point_width;

            // Year-1 value that is returned unchanged when no index in the window falls inside
            // sorted_time.
            DateTime date_last = new DateTime(1, 1, 1);

            // Running maximum over visible volumes, visible averages and the projected volume. It
            // starts at 0, so an empty window gives a y range of 0 to 0.
            double max = 0;

            int visbile_count = this.visible_count(true);

            foreach (var item_series_data in this.mavol_series_data_list)
            {
                item_series_data.points.Clear();
                item_series_data.stick_interval = item.interval_width;
                item_series_data.stick_width = item.point_width;
            }

            // True only when the newest bar falls on the server's current date. The
            // projected-volume check below depends on this flag.
            DateTime server_date = ServerTimerManager.current.GetServerDateTime().Date;
            bool today_datetime = false;
            if (sorted_time.Count > 0)
            {
                today_datetime = sorted_time[sorted_time.Count - 1].Date == server_date;
            }

            // Projected volume is enabled for Shanghai/Shenzhen A-share markets and for the
            // markets listed here; it stays off for every other market.
            candle_volume_series.is_draw_vr_volume = security.market.IsOneOfShanghaiShenzhenStockA ||
                security.market.IsOneOf(
                 Markets.ShenzhenStockA,
                 Markets.ShenzhenStockB,
                 Markets.ShanghaiIndex,
                 Markets.ShenzhenIndex,
                 Markets.JalsavanIndex);

            // Walks visible_count bars starting at m_plot_start_index and stops at the first index
            // outside sorted_time. Example: start 100, count 50 and 120 times gives indexes 100
            // through 119, then the loop breaks at 120.
            for (int i = item.m_plot_start_index; i < item.m_plot_start_index + visbile_count; i++)
            {
                if (i > sorted_time.Count - 1 || i < 0)
                {
                    break;
                }
                DateTime dt_cur = sorted_time[i];
                date_last = dt_cur;

                // For index 0 the "before" bar is that same bar, so a later comparison between the
                // two finds no change.
                DateTime dt_before = sorted_time[i-1 >= 0 ? i-1 : 0];
                last_time_before = dt_before;

                if (kdj_dic.ContainsKey(dt_cur))
                {
                    kdj_item_data _kdj_item_data = kdj_dic[dt_cur];
                    dsd.points.Add(new column_point(0, _kdj_item_data.k_value, dt_cur, _kdj_item_data.j_value, _kdj_item_data.d_value, ""));
                    if (_kdj_item_data.k_value > max)
                    {
                        max = _kdj_item_data.k_value;
                    }
                }

                // For each average, a time probe is binary-searched in the matching cache list. If
                // the list has no entry at this time, that line gets no point for this bar.
                foreach (var item_series_data in this.mavol_series_data_list)
                {
                    // IndexOf recovers this buffer's position so the matching cache list is used.
                    // This works because each buffer is a distinct instance.
                    var list_volume = this.dic_mavol_list[this.mavol_series_data_list.IndexOf(item_series_data)];
                    var mavol_find = new MavolData(dt_cur, 0);
                    int count_find = list_volume.BinarySearch(mavol_find, new mavol_data_compare());

                    if (count_find >= 0)
                    {
                        var volume = list_volume[count_find];
                        item_series_data.points.Add(new polyline_point(volume.volume, volume.time));
                        if (volume.volume > max)
                        {
                            max = volume.volume;
                        }
                    }
                }

                // The projected-volume check applies only to the newest bar of today, on a
                // day-period column series that is shown and has projection enabled. The scaled
                // value only widens the y range here.
                if (sorted_time.IndexOf(dt_cur) == sorted_time.Count-1 
                    && candle_volume_series.is_show
                    && candle_volume_series.is_draw_vr_volume
                    && candle_volume_series.volume_candle_period == Periods.day
                    && today_datetime)
                {
                    // Volume is multiplied by 241 and divided by OS.minutes. Example: volume 1000
                    // with OS.minutes at 60 gives 241000 / 60, about 4016.67.
                    double vr_volume = kdj_dic[dt_cur].k_value * 241 / Weldalio.Sdk.Misc.OS.minutes;
                    if (vr_volume > max)
                    {
                        max = vr_volume;
                    }
                }
            }
            
            // Adds 10% headroom, so a max of 5000 gives a top of 5500. Both y axes get the same
            // range starting from a base of 0.
            double real_max = max * 1.1f;
            this.parent_canvas.axis_y.base_value = 0;
            this.parent_canvas.axis_y.set_single_range(0, real_max);

            this.parent_canvas.axis_ya.base_value = 0;
            this.parent_canvas.axis_ya.set_single_range(0, real_max);

            //数量单位还是设定了比较好
            if(!_security.IsBad)
            {
                parent_canvas.axis_y.unit_scale = _security.profile.volume_unit;
                parent_canvas.axis_ya.unit_scale = _security.profile.volume_unit;
            }
            // Eight equal x divisions are used for the axes. The grid has a single x division and
            // the y division count returned by get_y_ratios.
            uint lines = get_y_ratios();
            parent_canvas.axes.x_ratios = Misc.average_layout(8);
            parent_canvas.axes.y_ratios = Misc.average_layout(lines);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(lines);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);

            parent_canvas.axis_x.clear();

            // Buffers are assigned only after every point is built. Each line receives the buffer
            // at its own index.
            this.candle_volume_series.series_data = dsd;

            foreach (var item_series in this.mavol_series_list)
            {
                item_series.series_data = this.mavol_series_data_list[this.mavol_series_list.IndexOf(item_series)];
            }

            return date_last;
        }

        /// <summary>
        /// Recomputes the three averages, using period list_param[i] for cache list i. list_param
        /// must therefore hold at least three entries.
        /// </summary>
        public override void UpdateSeriseFromMainSeriesStep2(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            calculate_mavol_data(sorted_time, this.list_param[0], 0, dic);
            calculate_mavol_data(sorted_time, this.list_param[1], 1, dic);
            calculate_mavol_data(sorted_time, this.list_param[2], 2, dic);
        }

        /// <summary>
        /// Collects the volume for each time in list_time, in order, and passes that list to
        /// moving_average with the given period. It then pairs result i with list_time[i], which
        /// relies on the results lining up position by position with the times. Each time must
        /// exist in dic with a volume field, or the indexer throws.
        /// </summary>
        public void calculate_mavol_data(List<DateTime> list_time, int count, int index, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            // The list is cleared first so that repeated calls replace the previous averages
            // instead of adding to them.
            this.dic_mavol_list[index].Clear();
            List<double> list_double = new List<double>();

            for (int i = 0; i < list_time.Count; i++)
            {
                double m_data = dic[list_time[i]][QuoteFields.transaction_volume].ValueAs<double>();
                list_double.Add(m_data);
            }

            List<double> list_result = Weldalio.Sdk.Misc.formulas.moving_average(list_double, count);

            for (int i = 0; i < list_result.Count; i++)
            {
                dic_mavol_list[index].Add(new MavolData(list_time[i], list_result[i]));
            }
        }
      
        /// <summary>
        /// A year below 1500 is treated as no selection, and the title bar is filled with null.
        /// Otherwise work is done only when the selected time is a key in kdj_dic.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (select_time.Year < 1500)
            {
                this.parent_chart_Widget.FillTitleBarContent(null, typeof(int));
                return;
            }

            if (kdj_dic.Any())
            {               
                DateTime result_time = select_time;

                kdj_item_data k1 = null;
                if (kdj_dic.TryGetValue(result_time, out k1))
                {
                    summary_value item_value = make_volume_unit(result_time, select_before_date, this.kdj_dic);
                    List<string> list_formatted_double = new List<string>();

                    if (item_value != null)
                    {
                        list_formatted_double.Add(item_value.string_value);
                    }

                    // For Capital_Flow groups, and for quotation groups other than Fast_Touch, the
                    // summary is pushed to every sibling widget in chart_grid whose pack is a
                    // candle_volume_pack, including this one.
                    if (parent_chart_Widget.chart_style_type == ChartGroupType.Capital_Flow
                        || (parent_chart_Widget.is_quotation_chart_group && parent_chart_Widget.chart_style_type != ChartGroupType.Fast_Touch))
                    {
                        var list_summary = summary_from_position(result_time, select_before_date);
                        // The foreach casts each child to ChartWidget, so any child of another
                        // type throws InvalidCastException.
                        foreach (ChartWidget widget in this.parent_chart_Widget.chart_grid.Children)
                        {
                            if (widget.series_pack is candle_volume_pack)
                            {
                                this.parent_chart_Widget.update_chart_Widget_ui(widget, list_summary);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drops drawn data and the average caches but keeps kdj_dic, which only ClearDataCache
        /// empties.
        /// </summary>
        public override void ClearReDraw()
        {
            if (candle_volume_series.series_data != null)
            {
                candle_volume_series.series_data = null;
            }
            
            base.ClearReDraw();

            if (this.dic_mavol_list != null)
            {
                foreach (var item in this.dic_mavol_list)
                {
                    item.Clear();
                }
            }

            foreach (var item_series in this.mavol_series_list)
            {
                item_series.series_data = null;
            }
        }

        /// <summary>
        /// Returns label/value pairs for the title: a header, the total volume, each shown average
        /// labelled with its period (for example "MA5:"), and an optional adjusted-volume note. If
        /// either time is missing from kdj_dic, the result is an empty list.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime cur_mouse_x_date_time, DateTime before_time)
        {
            if (this.kdj_dic.ContainsKey(cur_mouse_x_date_time) && this.kdj_dic.ContainsKey(before_time))
            {
                List<KeyValuePair<string, summary_value>> list_summary = new List<KeyValuePair<string, summary_value>>();
                list_summary.Add(new KeyValuePair<string, summary_value>("成交量", 
                      new summary_value("", "Brush.SecurityName")));
                list_summary.Add(new KeyValuePair<string, summary_value>("总量:", 
                        make_volume_unit(
                        cur_mouse_x_date_time,
                        before_time,
                        this.kdj_dic)));

                if (list_series[0].is_show)
                {
                    list_summary.Add(new KeyValuePair<string, summary_value>("MA" + list_param[0].ToString() + ":",
                       make_mavol_volume_unit(cur_mouse_x_date_time, before_time, this.dic_mavol_list, 0)));
                }
                if (list_series[1].is_show)
                {
                    list_summary.Add(new KeyValuePair<string, summary_value>("MA" + list_param[1].ToString() + ":",
                       make_mavol_volume_unit(cur_mouse_x_date_time, before_time, this.dic_mavol_list, 1)));
                }
                if (list_series[2].is_show)
                {
                    list_summary.Add(new KeyValuePair<string, summary_value>("MA" + list_param[2].ToString() + ":",
                       make_mavol_volume_unit(cur_mouse_x_date_time, before_time, this.dic_mavol_list, 2)));
                }

                // The note is added only when the rights options exclude volume and the status is
                // anything other than Unadjusting.
                if (right_opt.IsVolumeExclude && right_opt.Status != RightStatus.Unadjusting)
                {
                    list_summary.Add(new KeyValuePair<string, summary_value>("成交量已复权",
                      new summary_value(" ", "Brush.SecurityName")));
                }

                return list_summary;
            }

            return new List<KeyValuePair<string, summary_value>> { };
        }
               
        /// <summary>
        /// Both datetime and before_time must be keys in kdj_dic, or the indexer throws. The volume
        /// is divided by volume_unit and then given a unit suffix.
        /// </summary>
        private summary_value make_volume_unit(DateTime datetime, DateTime before_time, SortedDictionary<DateTime, kdj_item_data> kdj_dic)
        {
            kdj_item_data kdjdata = kdj_dic[datetime];            
            double itemdata = kdjdata.k_value / this._security.profile.volume_unit;
            summary_value result = new summary_value("", "Brush.Rise");

            if (double.IsNaN(itemdata))
            {
                result.string_value = string.Empty;
            }
            else if (itemdata >= 1E12)
            {
                result.string_value = (itemdata / 1E12).ToString("F2") + "万亿";
            }
            else if (itemdata >= 1E8 && itemdata < 1E12)
            {
                     result.string_value = (itemdata / 1E8).ToString("F2") + "亿";
            }
            else if (itemdata >= 1E4 && itemdata < 1E8)
            {
                result.string_value = (itemdata / 1E4).ToString("F2") + "万";
            }
            else
            {
                result.string_value = itemdata.ToString("F2");
            }

            // The colour compares open (j_value) with close (d_value). A difference within
            // ±0.00001 gives Brush.Rise, open above close gives Brush.Fall, and anything else
            // gives Brush.Rise. If either value is NaN, the colour stays at the default
            // Brush.Rise.
            if (!double.IsNaN(kdjdata.j_value) && !double.IsNaN(kdjdata.d_value))
            {
                if (kdjdata.j_value - kdjdata.d_value < 0.00001
                    && kdjdata.j_value - kdjdata.d_value > -0.00001)
                {
                    result.foreground_resource_key = "Brush.Rise";
                }
                else if (kdjdata.j_value > kdjdata.d_value)
                {
                    result.foreground_resource_key = "Brush.Fall";
                }
                else
                {
                    result.foreground_resource_key = "Brush.Rise";
                }
            }

            // The mark compares volume with the before bar: up if it is larger, down if it is
            // smaller, none if equal.
            double kdj_value = kdj_dic[datetime].k_value;
            double before_kdj_value = kdj_dic[before_time].k_value;
            SeriesMark mark = SeriesMark.SeriesMarkNone;
            if (kdj_value > before_kdj_value)
            {
                mark = SeriesMark.SeriesMarkUp;
            }
            else if (kdj_value < before_kdj_value)
            {
                mark = SeriesMark.SeriesMarkDown;
            }
            result.show_mark = mark;

            return result;
        }

        /// <summary>
        /// Formats the average at datetime for list index. It returns "--" when there are not
        /// exactly three lists, the index is out of range, the list is empty, or the time is not
        /// found.
        /// </summary>
        private summary_value make_mavol_volume_unit(DateTime datetime, DateTime before_time, List<List<MavolData>> dic_mavol_list, int index)
        {
            double itemdata = 0;
            double unitValue = 0;

            if (dic_mavol_list.Count != 3 || index >= dic_mavol_list.Count)
            {
                return new summary_value("--", "Brush.TextHighlight");
            }

            List<MavolData> kdj_dic = dic_mavol_list[index];
            var tmp = new MavolData(datetime, 0);
            if (kdj_dic.Count <= 0)
            {
                return new summary_value("--", "Brush.TextHighlight");
            }
            // BinarySearch returns a negative value when no entry has this exact time. The search
            // needs the list sorted ascending by time.
            int findIndex = kdj_dic.BinarySearch(tmp, new mavol_data_compare());
            if (findIndex >= kdj_dic.Count || findIndex < 0)
            {
                return new summary_value("--", "Brush.TextHighlight");
            }

            var mavol_data = kdj_dic[findIndex];
            if (mavol_data == null)
            {
                return new summary_value("", "Brush.TextHighlight");
            }
            itemdata = mavol_data.volume;

            double value = itemdata / this._security.profile.volume_unit;

            summary_value result = new summary_value("", "Brush.Rise");

            // A NaN average shows as "--", whereas make_volume_unit shows NaN as an empty string.
            if (double.IsNaN(value))
            {
                result.string_value = "--";
            }
            else if (value >= 1E12)
            {
                result.string_value = (value / 1E12).ToString("F2") + "万亿";
            }
            else if (value >= 1E8 && value < 1E12)
            {
                result.string_value = (value / 1E8).ToString("F2") + "亿";
            }
            else if (value >= 1E4 && value < 1E8)
            {
                result.string_value = (value / 1E4).ToString("F2") + "万";
            }
            else
            {
                result.string_value = value.ToString("F2");
            }

            // render_color points to the same object as result, so the brush key set here is part
            // of the returned value. Indexes 0, 1 and 2 use palette 7, 15 and 13, the same values
            // as get_default_color.
            summary_value render_color = result;

            if (index == 0)
            {
                render_color.foreground_resource_key = Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(7);
            }
            else if (index == 1)
            {
                render_color.foreground_resource_key = Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(15);
            }
            else
            {
                render_color.foreground_resource_key = Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(13);
            }

            // A second lookup finds the previous bar's average. If it is missing, the result is
            // returned with show_mark left as it was constructed.
            tmp = new MavolData(before_time, 0);

            findIndex = kdj_dic.BinarySearch(tmp, new mavol_data_compare());
            if (findIndex >= kdj_dic.Count || findIndex < 0)
            {
                return result;
            }

            mavol_data = kdj_dic[findIndex];
            if (mavol_data == null)
            {
                return result;
            }
            unitValue = mavol_data.volume;

            SeriesMark mark = SeriesMark.SeriesMarkNone;
            if (itemdata > unitValue)
            {
                mark = SeriesMark.SeriesMarkUp;
            }
            else if (itemdata < unitValue)
            {
                mark = SeriesMark.SeriesMarkDown;
            }
            result.show_mark = mark;
       
            return result;
        }

        /// <summary>
        /// Empties kdj_dic and the three average lists but leaves every series' series_data in
        /// place; ClearReDraw handles those.
        /// </summary>
        public override void ClearDataCache()
        {
            this.kdj_dic.Clear();
            foreach (var item in this.dic_mavol_list)
            {
                item.Clear();
            }
        }

        public override void move_to_first_point(bool is_first)
        {
        }

        /// <summary>
        /// Default periods for MA1, MA2 and MA3, in that order.
        /// </summary>
        public override List<int> get_default_param()
        {
            return new List<int> { 
                5,
                10,
                20
            };
        }
        public override List<int> get_default_show()
        {
            return new List<int> { 
                1,
                1
            };
        }
        /// <summary>
        /// Palette indexes as strings, in the same order and with the same values as the brush keys
        /// in make_mavol_volume_unit.
        /// </summary>
        public override List<string> get_default_color()
        {
            return new List<string> { 
                        "7",
                        "15",
                        "13"
                    };
                }

        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        /// <summary>
        /// Returns three identical labels, one for each averaging period.
        /// </summary>
        public override List<string> get_left_param_name()
        {
            List<string> rlt = new List<string>();
            for (var i = 0; i < 3; i++)
            {
                rlt.Add("移动平均周期");
            }
            return rlt;
        }

        /// <summary>
        /// Accepts only three parameters, each in the range 0 to 999 inclusive. For example, {5,
        /// 10, 1000} is rejected and {0, 0, 0} is accepted.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count == 3)
            {
                foreach (var item in load_list_param)
                {
                    if (item < 0 || item > 999)
                    {
                        return false;
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Orders entries by DateTime ticks only and ignores volume. A probe with volume 0
        /// therefore matches the stored entry at the same time. A null argument throws
        /// NullReferenceException.
        /// </summary>
        public class mavol_data_compare : IComparer<MavolData>
        {
            public int Compare(MavolData x, MavolData y)
            {
                long time_x = x.time.Ticks;
                long time_y = y.time.Ticks;

                if (time_x > time_y)
                {
                    return 1;
                }
                else if (time_x < time_y)
                {
                    return -1;
                }
                return 0;
            }
        }
    }

    

    /// <summary>
    /// One time/average pair stored in dic_mavol_list. Its fields are public and can be changed
    /// after construction.
    /// </summary>
    public class MavolData
    {
        public DateTime time;
        public double volume;

        public MavolData(DateTime time, double volume)
        {
            this.time = time;
            this.volume = volume;
        }
    }
}
