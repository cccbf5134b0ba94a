/*
 * Builds a volume sub-chart that draws one column per bar and up to three moving-average lines of
 * volume, and supplies the title-bar and summary text for the bar under the cursor.
 * ReCalculateDicData first caches each bar's volume, open and close in kdj_dic.
 * UpdateSeriseFromMainSeriesStep2 then rebuilds one time-sorted average list per configured
 * period, and GetSeriesData copies the visible window of both caches into the drawn series with a
 * zero-based y range. The MA lines, their point buffers and their cached averages sit in parallel
 * lists, so one index links all three. list_series holds MA1–MA3 at indexes 0–2 and the volume
 * columns last.
 */
using System.Collections.Generic;
using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using Weldalio.Core;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 成交量
    /// </summary>
    public class candle_volume_pack : CandleBasePack
    {
        /// <summary>
        /// 返回需要请求的列头
        /// </summary>
        /// <returns></returns>
        public override List<QuoteField> get_need_request_data_ids()
        {
            // The list holds only the close field, even though ReCalculateDicData reads volume,
            // open and close from the rows it is given.
            return request_fields;
        }

        /// <summary>
        /// 用于记录该类指标名字
        /// </summary>
        public override string pack_name { get => "成交量"; set { } }

        /// <summary>
        /// Both name properties have empty setters, so assignments are ignored and the label stays
        /// fixed.
        /// </summary>
        public override string display_name { get => "成交量"; set { } }


        /// <summary>
        /// 列柱状指标 现手
        /// </summary>
        public column_series gets_candle_volume_series => candle_volume_series;

        public override void DoThemeColorChanged()
        {
            base.DoThemeColorChanged();
            // The column series gets the theme change directly after the base handler runs.
            candle_volume_series.DoThemeColorChanged();
        }

        /// <summary>
        /// 请求的字段
        /// </summary>
        readonly List<QuoteField> request_fields = new List<QuoteField> { QuoteFields.close };

        /// <summary>
        /// This series draws one volume column per visible bar, and GetSeriesData replaces its data
        /// object on every call.
        /// </summary>
        column_series candle_volume_series = new column_series();

        /// <summary>
        /// Public list of the three MA lines, in MA1, MA2, MA3 order. The same position is used in
        /// mavol_series_data_list and dic_mavol_list.
        /// </summary>
        public List<polyline_series> mavol_series_list = new List<polyline_series>();

        /// <summary>
        /// Point buffers that GetSeriesData clears and refills for the visible window, one per MA
        /// line.
        /// </summary>
        private List<polyline_series_data> mavol_series_data_list = new List<polyline_series_data>();

        /// <summary>
        /// 记录对建mavol 那个数据格式的一个记录
        /// </summary>
        private List<List<MavolData>> dic_mavol_list = new List<List<MavolData>>();
        /// <summary>
        /// Per-bar cache keyed by time that reuses kdj_item_data: k_value holds volume, d_value
        /// holds close and j_value holds open. Bars whose fields could not be read are absent, so
        /// every lookup checks the key first.
        /// </summary>
        SortedDictionary<DateTime, kdj_item_data> kdj_dic = new SortedDictionary<DateTime, kdj_item_data>();

        /// <summary>
        /// Three allowed ranges, one per MA period, each 0 to 999. is_param_correct checks the same
        /// bounds.
        /// </summary>
        List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>() { new KeyValuePair<int, int>(0, 999), new KeyValuePair<int, int>(0, 999), new KeyValuePair<int, int>(0, 999) };

        /// <summary>
        /// 初始化函数，用于构建出三根曲线
        /// </summary>
        /// <param name="chart_navi"></param>
        /// <param name="is_main_series_in_group"></param>
        /// <param name="group_manager_id"></param>
        public candle_volume_pack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi, 0)
        {
            // The constructor wires the column series and the three MA lines into the canvas, in
            // that order. It also registers a resize hook that redoes a pending update once the
            // canvas is visible.
            parent_chart_navi = chart_navi;
            parent_canvas.axis_y.show_unit = true;
            parent_canvas.axis_ya.show_unit = true;
            parent_canvas.add_series(candle_volume_series, true);
            parent_canvas.axis_x.family = chart_family.系列;
            candle_volume_series.family = chart_family.系列;
            parent_canvas.grid_lines.family = chart_family.系列;
            candle_volume_series.name = "虚拟成交量";
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;

            for (int i = 0; i < 3; i++)
            {
                polyline_series item = new polyline_series();

                // MA1 and MA2 start visible and MA3 starts hidden, which matches get_default_show
                // returning only two flags.
                if (i == 0)
                {
                    item.name = "MA1";
                }
                else if (i == 1)
                {
                    item.name = "MA2";
                }
                else
                {
                    item.name = "MA3";
                    item.is_show = false;
                }
                // Adding the MA lines before the volume column keeps list_series[0..2] aligned
                // with list_param[0..2]. summary_from_position depends on that alignment.
                list_series.Add(item);
                mavol_series_list.Add(item);
                mavol_series_data_list.Add(new polyline_series_data());
                dic_mavol_list.Add(new List<MavolData>());
            }
            // The volume column is fourth in list_series, after the three MA lines.
            list_series.Add(candle_volume_series);

            foreach (var item in mavol_series_list)
            {
                parent_canvas.add_series(item, false);
                item.family = chart_family.系列;
            }
            // A resize only triggers a redraw when IsNeedReSize was set elsewhere and the canvas
            // is showing. The flag is cleared afterwards, so each pending request runs once.
            parent_canvas.SizeChanged += (sender, e) =>
            {
                if (IsNeedReSize && parent_canvas.IsVisible)
                {
                    UpdateSeriseFromMainSeries(Security, false, true);
                    IsNeedReSize = false;
                }
            };
            list_check = new List<int>() { 1, 1, 0, 1 };
        }

        /// <summary>
        /// 获取该数据源每次被引用的时候，所缓存数据的数量
        /// </summary>
        /// <returns></returns>
        public override int get_cache_count()
        {
            // The count covers only bars that parsed successfully, not every time the caller
            // passed in.
            return kdj_dic.Count;
        }

        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            // The cache is rebuilt from scratch, so bars missing from dic or from sorted_time drop
            // out.
            kdj_dic.Clear();

            for (int i = 0; i < sorted_time.Count; i++)
            {
                var item = sorted_time[i];
                if (dic.ContainsKey(item))
                {
                    var open_field = dic[item];
                    // A bar with any of its three fields missing or unreadable is skipped through
                    // the catch and gets no entry, while the other bars still load.
                    try
                    {
                        var volume_api = open_field[QuoteFields.transaction_volume].ValueAsDouble();
                        var open = open_field[QuoteFields.open].ValueAsDouble();
                        var close = open_field[QuoteFields.close].ValueAsDouble();

                        kdj_item_data value = new kdj_item_data();
                        value.k_value = volume_api;
                        value.d_value = close;
                        value.j_value = open;		// 储存新的开盘价
                        kdj_dic[item] = (value);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
            }
        }

        public override List<DateTime> GetListDateTime()
        {
            // Keys come back in ascending time order because kdj_dic is a SortedDictionary.
            return kdj_dic.Keys.ToList();
        }

        /// <summary>
        /// 交易量的数据源，目前3根曲线的源数据全部用该字典获取
        /// </summary>
        /// <param name="sorted_time"></param>
        /// <param name="last_time_before"></param>
        /// <returns></returns>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            // This method fills both series with the window that starts at m_plot_start_index and
            // is visible_count(true) bars wide. It returns the time of the last bar drawn and
            // writes the bar before it into last_time_before.
            column_series_data column_series_data = new column_series_data();

            candle_info candle_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            column_series_data.stick_interval = candle_info.interval_width;
            column_series_data.stick_width = candle_info.point_width;
            parent_canvas.axis_x.stick_interval = candle_info.interval_width;
            parent_canvas.axis_x.stick_width = candle_info.point_width;
            parent_canvas.grid_lines.stick_interval = candle_info.interval_width;
            parent_canvas.grid_lines.stick_width = candle_info.point_width;

            // Year 1 is the value returned when the window is empty. UpdateTitleData treats any
            // year below 1500 as no selection.
            DateTime last_time = new DateTime(1, 1, 1);
            double max_value_volume = 0;
            // The MA buffers are emptied first, so points from the previous window never stay on
            // screen.
            foreach (var series in mavol_series_data_list)
            {
                series.points.Clear();
                series.stick_interval = candle_info.interval_width;
                series.stick_width = candle_info.point_width;
            }
            int visible_point_count = visible_count(true);

            candle_volume_series.is_draw_vr_volume = false;
            for (int i = candle_info.m_plot_start_index; i < candle_info.m_plot_start_index + visible_point_count; i++)
            {
                // The loop stops at the first index outside sorted_time. A window that runs past
                // the data simply draws fewer bars.
                if (i > sorted_time.Count - 1 || i < 0)
                {
                    break;
                }
                DateTime time = sorted_time[i];
                last_time = time;
                // For the first bar (i = 0) there is no earlier bar, so the previous time falls
                // back to sorted_time[0] itself.
                last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];

                if (kdj_dic.ContainsKey(time))
                {
                    var value = kdj_dic[time];
                    // Open and close are passed with the volume. The same pair decides the rise or
                    // fall colour in make_volume_unit.
                    column_series_data.points.Add(new column_point(0, value.k_value, time, value.j_value, value.d_value, ""));
                    if (value.k_value > max_value_volume)
                    {
                        max_value_volume = value.k_value;
                    }
                }
                foreach (var series in mavol_series_data_list)
                {
                    // The buffer's position in mavol_series_data_list picks the matching average
                    // list. Both lists were filled in the same constructor loop.
                    var dic_mavol = dic_mavol_list[mavol_series_data_list.IndexOf(series)];
                    MavolData key = new MavolData(time, 0);
                    // The binary search needs each average list in ascending time order.
                    // calculate_mavol_data builds them in sorted_time order, and
                    // mavol_data_compare compares only time, so a key with volume 0 finds the bar.
                    int index = dic_mavol.BinarySearch(key, new mavol_data_compare());
                    if (index >= 0)
                    {
                        var value = dic_mavol[index];
                        series.points.Add(new polyline_point(value.volume, value.time));
                        if (value.volume > max_value_volume)
                        {
                            max_value_volume = value.volume;
                        }
                    }
                }
            }
            // The y range runs from 0 to the largest visible volume or average plus about 10%. For
            // example, a peak of 2000 gives an axis of roughly 0 to 2200, and an empty window
            // gives 0 to 0.
            double max = max_value_volume * 1.1f;

            parent_canvas.axis_y.base_value = 0;
            parent_canvas.axis_y.set_single_range(0, max);
            parent_canvas.axis_ya.base_value = 0;
            parent_canvas.axis_ya.set_single_range(0, max);
            // Axis values are divided by the market's shares per unit only for a valid security.
            // Otherwise the previous scale is kept.
            if (!Security.IsNullOrBad(_security))
            {
                parent_canvas.axis_y.unit_scale = _security.Market.Info.ShareCountPerUnit;
                parent_canvas.axis_ya.unit_scale = _security.Market.Info.ShareCountPerUnit;
            }
            var y_ratios = get_y_ratios();
            parent_canvas.axes.x_ratios = Misc.average_layout(8);
            parent_canvas.axes.y_ratios = Misc.average_layout(y_ratios);

			parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_ratios);
			parent_canvas.grid_lines.x_ratios = Misc.average_layout(1u);
            // The x axis is cleared and each series gets its freshly built data object. Assigning
            // the data last means nothing is drawn from a half-built buffer.
            parent_canvas.axis_x.clear();
            //设置最新的轴数据
            candle_volume_series.series_data = column_series_data;
            foreach (var item in mavol_series_list)
            {
                // The series' own index picks the buffer, using the same parallel-list alignment
                // as above.
                item.series_data = mavol_series_data_list[mavol_series_list.IndexOf(item)];
            }
            //返回最近时间点
            return last_time;
        }

        public override void UpdateSeriseFromMainSeriesStep2(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            // Averages are computed only for periods that exist, up to three. If a period is
            // missing, the list at that index keeps its old contents.
            if (list_param.Count > 0)
            {
                calculate_mavol_data(sorted_time, list_param[0], 0, dic);
            }
            if (list_param.Count > 1)
            {
                calculate_mavol_data(sorted_time, list_param[1], 1, dic);
            }
            if(list_param.Count > 2)
            {
                calculate_mavol_data(sorted_time, list_param[2], 2, dic);
            }
        }

        /// <summary>
        /// 计算相关的均线参数
        /// </summary>
        /// <param name="list_time"></param>
        /// <param name="count"></param>
        /// <param name="index"></param>
        /// <param name="dic"></param>
        public void calculate_mavol_data(List<DateTime> list_time, int count, int index, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            // The method rebuilds one average list: it reads every bar's volume in list_time
            // order, runs a moving average of `count` bars, and pairs result i with list_time[i].
            // Example: with count 5, volumes 10, 20, 30, 40, 50 average to 30 at the fifth time.
            try
            {
                // The list is cleared before reading any bar. If a time is missing from dic or
                // lacks a volume field, the catch leaves this line empty, or partly filled if the
                // failure happens while adding.
                dic_mavol_list[index].Clear();
                List<double> list_close = new List<double>();
                for (int i = 0; i < list_time.Count; i++)
                {
                    var volume_api = dic[list_time[i]][QuoteFields.transaction_volume].ValueAsDouble();
                    list_close.Add(volume_api);
                }
                List<double> ma_close = Sdk.Misc.formulas.moving_average(list_close, count);
                for (int i = 0; i < ma_close.Count; i++)
                {
                    dic_mavol_list[index].Add(new MavolData(list_time[i], ma_close[i]));
                }
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// 更新相关的数据
        /// </summary>
        /// <param name="select_before_date"></param>
        /// <param name="select_time"></param>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            // A year below 1500 marks the default or empty time that GetSeriesData returns with no
            // bars, and the title bar is then cleared.
            if (select_time.Year < 1500)
            {
                parent_chart_Widget.FillTitleBarContent(null, typeof(int));
            }
            else if (kdj_dic.Any())
            {

                DateTime key = select_time;
                kdj_item_data value = null;
                // Nothing updates unless the selected bar is in the cache. The previous bar is
                // optional here, and without it volume stays null.
                if (kdj_dic.TryGetValue(key, out value))
                {
                    var volume = kdj_dic.ContainsKey(select_before_date) ? make_volume_unit(key, select_before_date, kdj_dic) : null;
                    List<string> RightContinueString = new List<string>();
                    if (volume != null)
                    {
                        RightContinueString.Add(volume.string_value);
                    }
                    // Execution continues only for an index chart or a quotation chart group, and
                    // never for a cover chart.
                    if (parent_chart_Widget.chart_style_type != ChartGroupType.index_chart && !parent_chart_Widget.is_quotation_chart_group || parent_chart_Widget.chart_style_type == ChartGroupType.cover_chart)
                    {
                        return;
                    }
                    var list_summary = summary_from_position(key, select_before_date);
                    // The same summary is pushed to every child chart in the grid that shows a
                    // volume pack, not just this one.
                    foreach (ChartWidget item in parent_chart_Widget.chart_grid.Children)
                    {
                        if (item.series_pack is candle_volume_pack)
                        {
                            parent_chart_Widget.update_chart_Widget_ui(item, list_summary);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 清除三根曲线的绘制数据并重绘
        /// </summary>
        public override void ClearReDraw()
        {
            // This clears the drawn data for the columns and the MA lines and empties the cached
            // averages. kdj_dic is kept, so a later GetSeriesData can redraw the columns from it.
            if (candle_volume_series.series_data != null)
            {
                candle_volume_series.series_data = null;
            }
            base.ClearReDraw();
            if (dic_mavol_list != null)
            {
                foreach (var item in dic_mavol_list)
                {
                    item.Clear();
                }
            }
            foreach (var item in mavol_series_list)
            {
                item.series_data = null;
            }
        }

        /// <summary>
        /// 返回指定时间点的成交量摘要信息
        /// </summary>
        /// <param name="cur_mouse_x_date_time"></param>
        /// <param name="before_time"></param>
        /// <returns></returns>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime cur_mouse_x_date_time, DateTime before_time)
        {
            // Both the hovered bar and the previous bar must be cached, because make_volume_unit
            // reads both without checking. Otherwise an empty list is returned.
            if (kdj_dic.ContainsKey(cur_mouse_x_date_time) && kdj_dic.ContainsKey(before_time))
            {
                List<KeyValuePair<string, summary_value>> results = new List<KeyValuePair<string, summary_value>>();
                results.Add(new KeyValuePair<string, summary_value>("成交量", new summary_value("", BrushKeys.Gray8, SeriesMark.None)));
                results.Add(new KeyValuePair<string, summary_value>("总量:", make_volume_unit(cur_mouse_x_date_time, before_time, kdj_dic)));

                // An MA entry appears only for a visible line. It is labelled with that line's
                // period, for example "MA5:" when list_param[0] is 5.
                if (list_series[0].is_show)
                {
                    results.Add(new KeyValuePair<string, summary_value>("MA" + list_param[0].ToString() + ":", make_mavol_volume_unit(cur_mouse_x_date_time, before_time, dic_mavol_list, 0)));
                }
                if (list_series[1].is_show)
                {
                    results.Add(new KeyValuePair<string, summary_value>("MA" + list_param[1].ToString() + ":", make_mavol_volume_unit(cur_mouse_x_date_time, before_time, dic_mavol_list, 1)));
                }
                if (list_series[2].is_show)
                {
                    results.Add(new KeyValuePair<string, summary_value>("MA" + list_param[2].ToString() + ":", make_mavol_volume_unit(cur_mouse_x_date_time, before_time, dic_mavol_list, 2)));
                }
				// The note is added only when right_opt has IsVolumeExclude set and its status is
				// not RightStatus.No.
				if (right_opt.IsVolumeExclude && right_opt.Status != RightStatus.No)
				{
					results.Add(new KeyValuePair<string, summary_value>("成交量已复权", new summary_value(" ", BrushKeys.Gray8, SeriesMark.None)));
				}
				return results;
            }
            return new List<KeyValuePair<string, summary_value>>();
        }

        /// <summary>
        /// 将获取到的交易量按单位输出
        /// </summary>
        /// <param name="datetime"></param>
        /// <param name="before_time"></param>
        /// <param name="kdj_dic"></param>
        /// <returns></returns>
        private summary_value make_volume_unit(DateTime datetime, DateTime before_time, SortedDictionary<DateTime, kdj_item_data> kdj_dic)
        {
            // The method formats a bar's volume in trading units. It divides by ShareCountPerUnit,
            // or by 100 when the market info is null, then scales: at least 1e12 gives 万亿, at
            // least 1e8 gives 亿, at least 1e4 gives 万, and anything smaller is shown as is, all to
            // two decimals. Example: 2,500,000 shares at 100 per unit is 25,000 units, shown as
            // "2.50万".
            var v = kdj_dic[datetime];
            uint share = 100;
            if (_security.Market.Info != null)
            {
                share = _security.Market.Info.ShareCountPerUnit;
            }
            var value = v.k_value / share;
            summary_value volume_string = new summary_value("", BrushKeys.DataRise, SeriesMark.None);
            if (v == null)
            {
                return volume_string;
            }
            if (double.IsNaN(value))
            {
                volume_string.string_value = string.Empty;
            }
            else if (value >= 1000000000000)
            {
                volume_string.string_value = (value / (1000000000000)).ToString("F2") + "万亿";
            }
            else if (value >= 100000000 && value < 1000000000000)
            {
                volume_string.string_value = (value / (100000000)).ToString("F2") + "亿";
            }
            else if (value >= 10000 && value < 100000000)
            {
                volume_string.string_value = (value / (10000)).ToString("F2") + "万";
            }
            else
            {
                volume_string.string_value = value.ToString("F2");
            }

            // The colour compares open with close. When they are within 0.00001 of each other, or
            // open is below close, the colour is DataRise. When open is above close, it is
            // DataFall.
            if (!double.IsNaN(v.j_value) && !double.IsNaN(v.d_value))
            {
                if (v.j_value - v.d_value < 0.00001 && v.j_value - v.d_value > -0.00001)
                {
                    volume_string.foreground_resource_key = BrushKeys.DataRise;
                }
                else if (v.j_value > v.d_value)
                {
                    volume_string.foreground_resource_key = BrushKeys.DataFall;
                }
                else
                {
                    volume_string.foreground_resource_key = BrushKeys.DataRise;
                }
            }

            // The up or down mark compares raw volume with the previous bar's volume. Equal
            // volumes leave the mark at None.
            var data_k_value = kdj_dic[datetime].k_value;
            var data_before_k_value = kdj_dic[before_time].k_value;
            SeriesMark mark = SeriesMark.None;
            if (data_k_value > data_before_k_value)
            {
                mark = SeriesMark.Increase;
            }
            else if (data_k_value < data_before_k_value)
            {
                mark = SeriesMark.Decrease;
            }
            volume_string.show_mark = mark;
            return volume_string;
        }

        /// <summary>
        /// 返回三根均线的交易量信息
        /// </summary>
        /// <param name="datetime"></param>
        /// <param name="before_time"></param>
        /// <param name="dic_mavol_list"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private summary_value make_mavol_volume_unit(DateTime datetime, DateTime before_time, List<List<MavolData>> dic_mavol_list, int index)
        {
            // The method formats one cached average the same way as make_volume_unit. It returns
            // "--" when there are not exactly three average lists, the index is out of range, the
            // list is empty, or the bar has no average, for example inside the first count-1 bars.
            double volume = 0;
            if (dic_mavol_list.Count != 3 || index >= dic_mavol_list.Count)
            {
                return new summary_value("--", BrushKeys.DataUnchanged, SeriesMark.None);
            }
            var ma_volume_list = dic_mavol_list[index];
            MavolData key = new MavolData(datetime, 0);
            int key_idx = ma_volume_list.BinarySearch(key, new mavol_data_compare());
            if (ma_volume_list.Count <= 0)
            {
                return new summary_value("--", BrushKeys.DataUnchanged, SeriesMark.None);
            }
            if (key_idx >= ma_volume_list.Count || key_idx < 0)
            {
                return new summary_value("--", BrushKeys.DataUnchanged, SeriesMark.None);

            }
            MavolData value = ma_volume_list[key_idx];
            if (value == null)
            {
                return new summary_value("", BrushKeys.DataUnchanged, SeriesMark.None);
            }
            volume = value.volume;
            // share_temp stays 0 when the security is invalid or has no market info, so the text
            // becomes "0.00" rather than "--".
            double share_temp = 0;
            if (!Security.IsNullOrBad(_security) && _security.Market.Info != null)
            {
                share_temp = volume / _security.Market.Info.ShareCountPerUnit;
            }
            summary_value volume_string = new summary_value("", BrushKeys.DataRise, SeriesMark.None);
            if (double.IsNaN(share_temp))
            {
                volume_string.string_value = "--";
            }
            else if (share_temp >= 1000000000000)
            {
                volume_string.string_value = (share_temp / (1000000000000)).ToString("F2") + "万亿";
            }
            else if (share_temp >= 100000000 && share_temp < 1000000000000)
            {
                volume_string.string_value = (share_temp / (100000000)).ToString("F2") + "亿";
            }
            else if (share_temp >= 10000 && share_temp < 100000000)
            {
                volume_string.string_value = (share_temp / (10000)).ToString("F2") + "万";
            }
            else
            {
                volume_string.string_value = share_temp.ToString("F2");
            }
            // The text colour is the line's own palette colour. diy_color_str also carries the
            // resolved brush as a string.
            string color_key = IndexedPalette.IndexToBrushKey(list_series[index].ColorIndex);
            if (index == 0)
            {
                volume_string.foreground_resource_key = color_key;
            }
            else if (index == 1)
            {
                volume_string.foreground_resource_key = color_key;
            }
            else
            {
                volume_string.foreground_resource_key = color_key;
            }

            volume_string.diy_color_str = Theme.Brushes[color_key].ToString();

            // The mark compares this average with the one at before_time. If the earlier bar has
            // no average, the text is returned without a mark.
            key = new MavolData(before_time, 0);
            key_idx = ma_volume_list.BinarySearch(key, new mavol_data_compare());
            if (key_idx >= ma_volume_list.Count || key_idx < 0)
            {
                return volume_string;

            }
            value = ma_volume_list[key_idx];
            if (value == null)
            {
                return volume_string;
            }
            double last_volume = value.volume;
            SeriesMark mark = SeriesMark.None;
            if (volume > last_volume)
            {
                mark = SeriesMark.Increase;
            }
            else if (volume < last_volume)
            {
                mark = SeriesMark.Decrease;
            }
            volume_string.show_mark = mark;
            return volume_string;
        }

        /// <summary>
        /// 清空相关缓存
        /// </summary>
        public override void ClearDataCache()
        {
            // Both caches are emptied, but the series keep their current data objects until the
            // next GetSeriesData or ClearReDraw.
            kdj_dic.Clear();
            foreach (var item in dic_mavol_list)
            {
                item.Clear();
            }
        }

        #region 页面是否交互功能的函数们
        public override void move_to_first_point(bool is_first)
        {
            //do nothing
        }

        /// <summary>
        /// 返回本指标默认的参数
        /// </summary>
        /// <returns></returns>
        public override List<int> get_default_param()
        {
            // These are the default periods for MA1, MA2 and MA3, in that order.
            return new List<int> { 5, 10, 20 };
        }

        /// <summary>
        /// 返回本指标默认的曲线是否展示
        /// </summary>
        /// <returns></returns>
        public override List<int> get_default_show()
        {
            // Only two show flags are returned, for MA1 and MA2.
            return new List<int> { 1, 1 };
        }

        /// <summary>
        /// 返回本指标默认的颜色
        /// </summary>
        /// <returns></returns>
        public override List<string> get_default_color()
        {
            return new List<String>() { "4", "15", "10" };
        }

        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        public override List<string> get_left_param_name()
        {
            // All three periods get the same label.
            var result = new List<string>();
            for (int i = 0; i < 3; i++)
            {
                result.Add("移动平均周期");
            }
            return result;
        }

        public override bool is_param_correct(List<int> load_list_param)
        {
            // A parameter set is valid only with exactly three periods, each from 0 to 999,
            // matching list_min_max.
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
        #endregion
        /// <summary>
        /// This comparer orders entries by time ticks alone and ignores volume, so two entries with
        /// the same time compare equal. The lists it searches must be sorted by ascending time for
        /// BinarySearch to return correct indexes.
        /// </summary>
        public class mavol_data_compare : IComparer<MavolData>
        {
            public int Compare(MavolData x, MavolData y)
            {
                var time_x = x.time.Ticks;
                var time_y = y.time.Ticks;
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
    /// 相关的数据
    /// </summary>
    public class MavolData
    {
        /// <summary>
        /// The bar time that the lists are sorted and searched by.
        /// </summary>
        public DateTime time;
        /// <summary>
        /// The moving-average value in raw volume, before division by shares per unit.
        /// </summary>
        public double volume;

        public MavolData(DateTime time, double volume)
        {
            this.time = time;
            this.volume = volume;
        }
    }
}
