/*
 * Draws a transaction-amount sub-chart: one column per bar, plus three moving-average lines of the
 * amount, plus title and data-panel readouts for a selected bar. ReCalculateDicData caches amount,
 * open and close per timestamp in kdj_dic. UpdateSeriseFromMainSeriesStep2 fills the three
 * time-sorted MA lists in dic_mavol_list. GetSeriesData then copies only the visible window of
 * both caches into series data and scales the Y axes to it. UpdateTitleData and
 * summary_from_position read the same caches to format values with 万/亿/万亿 units, a colour and an
 * up/down mark against the previous bar, so both caches must be filled before drawing or reading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    /// <summary>
    /// amount 图表类
    /// </summary>
    public class candle_amount_pack : CandleBasePack
    {
        /// <summary>
        /// 请求
        /// </summary>
        /// <returns></returns>
        public override List<QuoteField> get_need_request_data_ids()
        {
            // The same list instance is returned on every call, so callers share one list of the
            // three requested fields.
            return request_fields;
        }

        public override string pack_name
        {
            // The setter ignores its value, so this name stays fixed.
            get => "成交额";
            set { }
        }

        public override string display_name
        {
            get => "成交额";
            set { }
        }

        /// <summary>
        /// Open and close are requested alongside the amount because the readout colour in
        /// make_volume_unit compares open with close.
        /// </summary>
        private readonly List<QuoteField> request_fields = new List<QuoteField>()
            {QuoteFields.close, QuoteFields.open, QuoteFields.transaction_amount};

        /// <summary>
        /// Single column series holding one point per visible bar. It is added to the canvas before
        /// the MA lines and placed last in list_series.
        /// </summary>
        private column_series candle_amount_series = new column_series();
        /// <summary>
        /// MA line series in the order MA1, MA2, MA3. Position i here matches position i in
        /// mavol_series_data_list, dic_mavol_list and list_series, and the code pairs them only by
        /// that index.
        /// </summary>
        public List<polyline_series> mavol_series_list = new List<polyline_series>();
        private List<polyline_series_data> mavol_series_data_list = new List<polyline_series_data>();

        /// <summary>
        /// One list per MA line of (time, average) entries, appended in the order of the sorted
        /// time list so that BinarySearch with mavol_data_compare can find a timestamp.
        /// </summary>
        private List<List<MaForAmountData>> dic_mavol_list = new List<List<MaForAmountData>>();

        public column_series gets_candle_volume_series
        {
            get { return candle_amount_series; }
        }

        /// <summary>
        /// Per-timestamp cache reusing the KDJ item type: k_value holds the transaction amount,
        /// j_value the open price and d_value the close price.
        /// </summary>
        private SortedDictionary<DateTime, kdj_item_data> kdj_dic = new SortedDictionary<DateTime, kdj_item_data>();

        /// <summary>
        /// Allowed range for each of the three MA periods, the same 0 to 999 bounds that
        /// is_param_correct checks.
        /// </summary>
        private List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>()
        {
            new KeyValuePair<int, int>(0, 999), new KeyValuePair<int, int>(0, 999), new KeyValuePair<int, int>(0, 999)
        };


        /// <summary>
        /// Builds the column series and the three MA series, registers them with the canvas, and
        /// turns on units at scale 1.0 on both Y axes.
        /// </summary>
        public candle_amount_pack(ChartWidget chart_navi, bool is_main_series_in_group = false,
            int group_manager_id = -1) :
            base(chart_navi, 0)
        {
            parent_chart_navi = chart_navi;
            parent_canvas.axis_y.show_unit = true; //设置显示单位
            parent_canvas.axis_ya.show_unit = true;
            parent_canvas.axis_y.unit_scale = 1.0;
            parent_canvas.axis_ya.unit_scale = 1.0;
            parent_canvas.add_series(candle_amount_series);

            //以下就不用放到OnSeriesAdded里，因为初始化依赖于成交量显示
            parent_canvas.axis_x.family = chart_family.vision;
            parent_canvas.grid_lines.family = chart_family.vision;

            candle_amount_series.family = chart_family.vision;
            candle_amount_series.name = "虚拟成交额";

            m_group_manager_id = group_manager_id; //绑定此线程的管理类
            _is_main_serise_in_group = is_main_series_in_group;

            //MA 使用3个batch
            for (var i = 0; i < 3; i++)
            {
                var batch = new polyline_series();
                // Only the third MA line starts hidden; get_default_show likewise lists two
                // entries.
                if (i == 0)
                {
                    batch.series_pen = Theme.Pens.MakePen(BrushKeys.Gray8, batch._line_width);
                    batch.name = "MA1";
                }
                else if (i == 1)
                {
                    batch.series_pen = Theme.Pens.MakePen(BrushKeys.DataUnchanged, batch._line_width);
                    batch.name = "MA2";
                }
                else
                {
                    batch.series_pen = Theme.Pens.MakePen(IndexedPalette.IndexToBrushKey(19), batch._line_width);
                    batch.name = "MA3";
                    batch.is_show = false;
                }

                // list_series receives the MA lines first, so list_series[0..2] are MA1..MA3 and
                // the column series ends at position 3. summary_from_position and
                // make_mavol_volume_unit rely on this order when reading is_show and ColorIndex.
                list_series.Add(batch);
                mavol_series_list.Add(batch);

                var ss = new polyline_series_data();
                mavol_series_data_list.Add(ss);

                // Each MA line also gets its own data holder and cache list in the same iteration,
                // keeping the three parallel lists index-aligned.
                dic_mavol_list.Add(new List<MaForAmountData>());
            }

            list_series.Add(candle_amount_series);

            foreach (var polylineSeries in mavol_series_list)
            {
                parent_canvas.add_series(polylineSeries, false);
                polylineSeries.family = chart_family.vision;
            }

            // On resize the pack recomputes from the main series only when IsNeedReSize is set and
            // the canvas is visible, so hidden charts skip the work.
            parent_canvas.SizeChanged += (sender, e) =>
            {
                if (IsNeedReSize && parent_canvas.IsVisible)
                {
                    UpdateSeriseFromMainSeries(Security, false, true);
                }
            };

            list_check = new List<int> {1, 1, 0, 1}; //默认选中
        }

        public override void DoThemeColorChanged()
        {
            candle_amount_series.DoThemeColorChanged();
        }

        public override int get_cache_count()
        {
            // Counts the timestamps cached by ReCalculateDicData, which can be fewer than the
            // times passed in when entries are skipped.
            return kdj_dic.Count;
        }

        /// <summary>
        /// Rebuilds kdj_dic from scratch for each time in sorted_time that has an entry in dic;
        /// times absent from dic are left out.
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time,
            SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            kdj_dic.Clear();

            var sorted_time_count = sorted_time.Count;
            for (var i = 0; i < sorted_time_count; i++)
            {
                var date_time = sorted_time[i];
                if (dic.ContainsKey(date_time))
                {
                    var quote_order_info = dic[date_time];
                    // If any of the three fields is missing, the dictionary indexer throws; the
                    // same happens if reading a field throws. In either case that timestamp is
                    // skipped and the loop continues, so kdj_dic can hold fewer keys than
                    // sorted_time.
                    try
                    {
                        var amount_value_double = quote_order_info[QuoteFields.transaction_amount].ValueAsDouble();
                        var open_value_double = quote_order_info[QuoteFields.open].ValueAsDouble();
                        var close_value_double = quote_order_info[QuoteFields.close].ValueAsDouble();
                        var item_data = new kdj_item_data()
                        {
                            k_value = amount_value_double,
                            j_value = open_value_double, //代表, 开盘价
                            d_value = close_value_double //代表收盘价
                        };
                        kdj_dic[date_time] = item_data;
                    }
                    catch (Exception e)
                    {
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// 获得所有序列时间点
        /// </summary>
        /// <returns></returns>
        public override List<DateTime> GetListDateTime()
        {
            // Keys come out in ascending time order because kdj_dic is a SortedDictionary.
            return kdj_dic.Keys.ToList();
        }

        /// <summary>
        /// Builds draw data for the visible window only. The window starts at m_plot_start_index
        /// from this group's shared candle info and spans visible_count(true) bars. Returns the
        /// time of the last bar drawn and writes its predecessor into last_time_before. When no bar
        /// is drawn it returns 1-Jan-0001, which UpdateTitleData treats as no time.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time,
            ref DateTime last_time_before)
        {
            var series_data = new column_series_data();
            // Bar width and gap come from the group-wide candle info so these columns line up with
            // the candles. The same values go to the X axis, the grid and every MA data holder.
            var candle_info_value = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            series_data.stick_interval = candle_info_value.interval_width;
            series_data.stick_width = candle_info_value.point_width;
            parent_canvas.axis_x.stick_interval = candle_info_value.interval_width;
            parent_canvas.axis_x.stick_width = candle_info_value.point_width;
            parent_canvas.grid_lines.stick_interval = candle_info_value.interval_width;
            parent_canvas.grid_lines.stick_width = candle_info_value.point_width;

            DateTime select_time;
            select_time = new DateTime(1, 1, 1);

            var points_max = 0.0; //记录最大值
            // The MA data holders are reused between calls, so their old points are cleared before
            // each rebuild.
            foreach (var seriesData in mavol_series_data_list)
            {
                seriesData.points.Clear();
                seriesData.stick_interval = candle_info_value.interval_width;
                seriesData.stick_width = candle_info_value.point_width;
            }

            //要画多少条k线,和index,看位置了
            var visible_count = this.visible_count(true);

            candle_amount_series.is_draw_vr_volume = false;

            //当前屏幕X轴从下标M_PLOT_START_INDEX 开始, 当前屏幕一共显示M_PLOT_COUNT个, 所以范围是M_PLOT_START_INDEX ==>到==> (M_PLOT_START_INDEX +M_PLOT_COUNT)
            for (var i = candle_info_value.m_plot_start_index;
                i < candle_info_value.m_plot_start_index + visible_count;
                i++)
            {
                // Indices past the end or below zero stop the loop. Example: start 100, 50
                // visible, 120 times. Then i runs from 100 to 119, select_time ends as
                // sorted_time[119] and last_time_before as sorted_time[118].
                if (i > sorted_time.Count - 1 || i < 0)
                {
                    break;
                }

                var end_date_time = sorted_time[i];
                select_time = end_date_time;
                // For bar index 0 the previous time is that bar itself, so its up/down comparison
                // later finds equal values and gives no mark.
                last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];

                // A bar missing from kdj_dic gets no column, but MA points are still looked up for
                // its time.
                if (kdj_dic.ContainsKey(end_date_time))
                {
                    var item = kdj_dic[end_date_time];

                    // The column point carries the amount as its height plus the open and close
                    // prices. points_max tracks the tallest value across both columns and MA
                    // points.
                    series_data.points.Add(new column_point(0, item.k_value, end_date_time, item.j_value,
                        item.d_value));
                    if (item.k_value > points_max) //保存变化最大值,用于获取界面高度
                    {
                        points_max = item.k_value;
                    }
                }

                //MA 数据,3条数据
                foreach (var seriesData in mavol_series_data_list)
                {
                    // IndexOf yields this data holder's position, which is the MA line's index
                    // into dic_mavol_list. The search key carries amount 0 because the comparer
                    // reads only Time. A negative result means no average exists at this time, so
                    // no point is added.
                    var dic_volume_order_list = dic_mavol_list[mavol_series_data_list.IndexOf(seriesData)];
                    var volume_order = new MaForAmountData(end_date_time, 0);
                    var index = dic_volume_order_list.BinarySearch(volume_order, new mavol_data_compare());
                    if (index >= 0)
                    {
                        var batch_data = dic_volume_order_list[index];
                        seriesData.points.Add(new polyline_point(batch_data.Amount, batch_data.Time));
                        if (batch_data.Amount > points_max)
                        {
                            points_max = batch_data.Amount;
                        }
                    }
                }
            }

            // Adds 10% headroom. A tallest value of 200,000,000 gives a Y range of 0 to
            // 220,000,000; with no points the range is 0 to 0.
            var points_max1 = points_max * 1.1f; //增大范围,缓存边界

            //设置Y轴
            parent_canvas.axis_y.base_value = 0;
            // Both Y axes get the same range, starting from zero.
            parent_canvas.axis_y.set_single_range(0, points_max1);
            parent_canvas.axis_ya.base_value = 0;
            parent_canvas.axis_ya.set_single_range(0, points_max1);
            //设置Y轴显示像素宽度
            var rect_height_value = get_y_ratios();
            //设置X轴和Y轴对应的像素
            parent_canvas.axes.x_ratios = Misc.average_layout(8);
            // Axis and grid layouts come from Misc.average_layout: the Y axis and Y grid use the
            // band count from get_y_ratios, the X axis uses 8 and the X grid uses 1.
            parent_canvas.axes.y_ratios = Misc.average_layout(rect_height_value);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(rect_height_value);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);

            parent_canvas.axis_x.clear();

            //绑定绘图数据的数据结构
            candle_amount_series.series_data = series_data;
            // Series are bound to the refilled data holders only after all points and ranges are
            // set.
            foreach (var polylineSeries in mavol_series_list)
            {
                polylineSeries.series_data = mavol_series_data_list[mavol_series_list.IndexOf(polylineSeries)];
            }

            return select_time;
        }

        /// <summary>
        /// Recomputes all three MA caches, using list_param entries 0, 1 and 2 as the periods of
        /// MA1, MA2 and MA3; get_default_param supplies 5, 10 and 20.
        /// </summary>
        public override void UpdateSeriseFromMainSeriesStep2(List<DateTime> sorted_time,
            SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {

            //MA第一条线
            var ma33_param = list_param.ElementAt(0);
            calculate_mavol_data(sorted_time, ma33_param, 0, dic);

            var ma55_param = list_param.ElementAt(1);
            calculate_mavol_data(sorted_time, ma55_param, 1, dic);

            var vr10_param = list_param.ElementAt(2);
            calculate_mavol_data(sorted_time, vr10_param, 2, dic);
        }

        //计算成交额MA数据
        public void calculate_mavol_data(List<DateTime> list_time, int count, int index,
            SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            // Replaces the cache of one MA line. Every time in list_time must be a key in dic,
            // because it is read with the indexer.
            dic_mavol_list[index].Clear();
            var list_volumn = new List<double>();


            for (int i = 0; i < list_time.Count; i++)
            {
                var quote_order_info = dic[list_time[i]];
                // A bar without an amount contributes NaN rather than being dropped, keeping
                // list_volumn aligned position by position with list_time.
                if (quote_order_info.ContainsKey(QuoteFields.transaction_amount))
                {
                    var pair_volume = quote_order_info[QuoteFields.transaction_amount].ValueAsDouble();
                    list_volumn.Add(pair_volume);
                }
                else
                {
                    list_volumn.Add(double.NaN);
                }
            }

            // Each result element is paired with the time at the same position. The cache
            // therefore stays in list_time order, which the later BinarySearch lookups need to be
            // ascending.
            var moving_topic_ma555 = formulas.moving_average(list_volumn, count);
            for (int i = 0; i < moving_topic_ma555.Count; i++)
            {
                dic_mavol_list[index].Add(new MaForAmountData(list_time[i], moving_topic_ma555[i]));
            }
        }

        /// <summary>
        /// Refreshes the title readout for the selected bar. Nothing is pushed unless both the
        /// selected time and the previous time are cached in kdj_dic.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date,
            DateTime select_time)
        {
            //年份小于1500表示没有时间
            if (select_time.Year < 1500)
            {
                // A selected year below 1500, such as the 1-Jan-0001 that GetSeriesData returns
                // when nothing is drawn, clears the title bar content instead.
                parent_chart_Widget.FillTitleBarContent(null, typeof(int), null);
                return;
            }

            if (kdj_dic.Any())
            {
                DateTime date_time = select_time;
                kdj_item_data quote_order = null;
                if (kdj_dic.TryGetValue(date_time, out quote_order))
                {
                    // Both lookups must succeed because make_volume_unit indexes kdj_dic directly
                    // with both times.
                    if (kdj_dic.TryGetValue(select_before_date, out quote_order))
                    {
                        //获取量是黑字还是红字
                        var summary_value_value = make_volume_unit(date_time, select_before_date, this.kdj_dic);

                        List<string> str_list = new List<string>();
                        if (summary_value_value != null)
                            str_list.Add(summary_value_value.string_value);

                        // The data panel is pushed only for combined charts, or for quotation
                        // chart groups other than six-grid. It then goes to every child chart in
                        // the grid whose pack is a candle_amount_pack.
                        if ((parent_chart_Widget.chart_style_type == ChartGroupType.combine) || (((IChartGroupConfigurable)parent_chart_Widget).is_quotation_chart_group && parent_chart_Widget.chart_style_type != ChartGroupType.six_grid))
                        {
                            List<KeyValuePair<string, summary_value>> data =
                                summary_from_position(date_time, select_before_date);
                            foreach (ChartWidget child_chart_navi in parent_chart_Widget.chart_grid.Children)
                            {
                                if (child_chart_navi.series_pack is candle_amount_pack)
                                {
                                    parent_chart_Widget.update_chart_Widget_ui(child_chart_navi, data);
                                }
                            }
                        }
                    }
                }
            }
        }

        public override void ClearReDraw()
        {
            // Resets the column data only when it is set.
            if (candle_amount_series.series_data != null) //禁止重复设为空
            {
                candle_amount_series.series_data = null;
            }

            base.ClearReDraw(); //调用基类
            if (dic_mavol_list != null)
            {
                // Empties the MA caches and detaches the MA line data, so nothing stale is drawn
                // until the next recalculation.
                foreach (List<MaForAmountData> volume_order_item in dic_mavol_list)
                {
                    volume_order_item.Clear();
                }
            }

            foreach (polyline_series polylineSeries in mavol_series_list)
            {
                polylineSeries.series_data = null;
            }
        }

        /// <summary>
        /// 根据位置，获得board数据面板
        /// </summary>
        /// <param name="cur_mouse_x_date_time"></param>
        /// <param name="before_time"></param>
        /// <returns></returns>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime cur_mouse_x_date_time,
            DateTime before_time)
        {
            // Builds the data-panel rows: a header, the total amount, then one row per MA line
            // currently shown, labelled with its period, such as "MA5:". Returns an empty list
            // unless both times are cached in kdj_dic.
            if (kdj_dic.ContainsKey(cur_mouse_x_date_time) && kdj_dic.ContainsKey(before_time))
            {
                var list_data = new List<KeyValuePair<string, summary_value>>();
                // The header row has an empty value drawn in Gray8.
                list_data.Add(new KeyValuePair<string, summary_value>("成交额",
                    new summary_value("", BrushKeys.Gray8)));
                list_data.Add(new KeyValuePair<string, summary_value>("总金额:",
                    make_volume_unit(cur_mouse_x_date_time, before_time, this.kdj_dic)));

                //MA第一条线
                if (list_series[0].is_show)
                {
                    list_data.Add(new KeyValuePair<string, summary_value>("MA" + list_param.ElementAt(0) + ":",
                        make_mavol_volume_unit(cur_mouse_x_date_time, before_time, dic_mavol_list, 0)));
                }

                //MA 第二条线
                if (list_series[1].is_show)
                {
                    list_data.Add(new KeyValuePair<string, summary_value>("MA" + list_param.ElementAt(1) + ":",
                        make_mavol_volume_unit(cur_mouse_x_date_time, before_time, dic_mavol_list, 1)));
                }

                if (list_series[2].is_show)
                {
                    list_data.Add(new KeyValuePair<string, summary_value>("MA" + list_param.ElementAt(2) + ":",
                        make_mavol_volume_unit(cur_mouse_x_date_time, before_time, dic_mavol_list, 2)));
                }

                return list_data;
            }
            else
            {
                return new List<KeyValuePair<string, summary_value>>();
            }
        }

        /// <summary>
        /// 根据日期获取成交额显示对象
        /// </summary>
        /// <param name="datetime"></param>
        /// <param name="before_time"></param>
        /// <param name="kdj_dic"></param>
        /// <returns></returns>
        private summary_value make_volume_unit(DateTime datetime,
            DateTime before_time, SortedDictionary<DateTime, kdj_item_data> kdj_dic)
        {
            var kdj_item = kdj_dic[datetime];
            var volume_value = kdj_item.k_value;

            summary_value result_string = new summary_value("", BrushKeys.DataRise);

            if (double.IsNaN(volume_value))
            {
                result_string.string_value = string.Empty;
            }
            else if (volume_value >= 1000000000000) //万亿
            {
                result_string.string_value = (volume_value / 1000000000000).ToString("F2") + "万亿";
            }
            else if (100000000 <= volume_value && volume_value < 1000000000000) //亿
            {
                result_string.string_value = (volume_value / 100000000).ToString("F2") + "亿";
            }
            else if (10000 <= volume_value && volume_value < 100000000) //万
            {
                result_string.string_value = (volume_value / 10000).ToString("F2") + "万";
            }
            else if (volume_value < 10000)
            {
                result_string.string_value = volume_value.ToString("F2");
            }

            var j_value = kdj_item.j_value;
            var d_value = kdj_item.d_value;

            // Colour and mark are set only when open and close are both numbers. Otherwise the
            // value keeps DataRise and no mark is set here.
            if (!double.IsNaN(j_value) && !double.IsNaN(d_value))
            {
                // Open equal to close within 0.00001 gives DataRise, open below close also gives
                // DataRise, and open above close gives DataFall.
                if ((j_value - d_value) < 0.00001 && (j_value - d_value) > -0.00001)
                {
                    result_string.foreground_resource_key = BrushKeys.DataRise;
                }
                else if (j_value > d_value)
                {
                    result_string.foreground_resource_key = BrushKeys.DataFall;
                }
                else
                {
                    result_string.foreground_resource_key = BrushKeys.DataRise;
                }

                // The mark compares amounts, not prices: higher than the previous bar gives Up,
                // lower gives Down, and equal leaves None.
                var volume_order_year = kdj_dic[datetime].k_value;
                var volume_order_before = kdj_dic[before_time].k_value;
                SeriesMark series_mark = SeriesMark.None;
                if (volume_order_year > volume_order_before)
                {
                    series_mark = SeriesMark.Up;
                }
                else if (volume_order_year < volume_order_before)
                {
                    series_mark = SeriesMark.Down;
                }

                result_string.show_mark = series_mark;
            }

            return result_string;
        }


        /// <summary>
        /// 根据日期获取量MA对象
        /// </summary>
        /// <param name="datetime"></param>
        /// <param name="dic_mavol_list"></param>
        /// <returns></returns>
        private summary_value make_mavol_volume_unit(DateTime datetime, DateTime before_time,
            List<List<MaForAmountData>> dic_mavol_list, int index)
        {
            double volume_value2 = 0;

            //不是三根MAVOL线条，直接退出
            if (dic_mavol_list.Count != 3)
            {
                return new summary_value("--", BrushKeys.DataUnchanged);
            }

            if (index >= dic_mavol_list.Count)
            {
                return new summary_value("--", BrushKeys.DataUnchanged);
            }

            var dic_volume_order_list = dic_mavol_list[index];

            //设置量的数据
            var volume_order = new MaForAmountData(datetime, 0);
            if (dic_volume_order_list.Count <= 0)
            {
                return new summary_value("--", BrushKeys.DataUnchanged);
            }


            // The key's amount is ignored by the comparer. BinarySearch returns a negative number
            // when the time has no entry, and that case is treated as missing.
            var index1 = dic_volume_order_list.BinarySearch(volume_order,
                new mavol_data_compare()); //注意，BinarySearch建议先执行一次
            if (index1 >= dic_volume_order_list.Count || index1 < 0)
            {
                return new summary_value("--", BrushKeys.DataUnchanged);
            }

            var batch_data = dic_volume_order_list[index1];
            if (batch_data == null)
            {
                return new summary_value("", BrushKeys.DataUnchanged);
            }

            volume_value2 = batch_data.Amount;
            var volume_value = volume_value2;

            summary_value result_string = new summary_value("", BrushKeys.DataRise);

            if (double.IsNaN(volume_value))
            {
                result_string.string_value = "--";
            }
            else if (volume_value >= 1000000000000) //万亿
            {
                result_string.string_value = (volume_value / 1000000000000).ToString("F2") + "万亿";
            }
            else if (100000000 <= volume_value && volume_value < 1000000000000) //亿
            {
                result_string.string_value = (volume_value / 100000000).ToString("F2") + "亿";
            }
            else if (10000 <= volume_value && volume_value < 100000000) //万
            {
                result_string.string_value = (volume_value / 10000).ToString("F2") + "万";
            }
            else if (volume_value < 10000)
            {
                result_string.string_value = volume_value.ToString("F2");
            }


            // The colour follows the line's ColorIndex in list_series, which holds MA1..MA3 at
            // positions 0..2.
            var res = IndexedPalette.IndexToBrushKey(list_series[index].ColorIndex);
            switch (index)
            {
                case 0:
                    result_string.foreground_resource_key = res;
                    break;
                case 1:
                    result_string.foreground_resource_key = res;
                    break;
                default:
                    result_string.foreground_resource_key = res;
                    break;
            }

            // The resolved brush is also stored as text in diy_color_str.
            result_string.diy_color_str = Theme.Brushes[res] + "";

            SeriesMark series_mark = SeriesMark.None;


            // If the previous time has no average, the formatted value is still returned, only
            // without a mark.
            volume_order = new MaForAmountData(before_time, 0);
            index1 = dic_volume_order_list.BinarySearch(volume_order,
                new mavol_data_compare()); //注意，BinarySearch建议先执行一次
            if (index1 >= dic_volume_order_list.Count || index1 < 0)
            {
                return result_string;
            }

            batch_data = dic_volume_order_list[index1];
            if (batch_data == null)
            {
                return result_string;
            }

            var volume_order_before = batch_data.Amount;


            // Up or Down compares this line's average with its own average at before_time; equal
            // values leave None.
            if (volume_value2 > volume_order_before)
            {
                series_mark = SeriesMark.Up;
            }
            else if (volume_value2 < volume_order_before)
            {
                series_mark = SeriesMark.Down;
            }

            result_string.show_mark = series_mark;
            return result_string;
        }

        /// <summary>
        /// 清除数据缓存
        /// </summary>
        public override void ClearDataCache()
        {
            // Empties the timestamp cache and all three MA caches but leaves the series bindings
            // in place.
            kdj_dic.Clear();
            foreach (var volumeOrders in dic_mavol_list)
            {
                volumeOrders.Clear();
            }
        }

        public override void move_to_first_point(bool is_first)
        {
        }

        /// <summary>
        /// One period per MA line, in line order MA1, MA2, MA3.
        /// </summary>
        public override List<int> get_default_param()
        {
            //三条MA的周期
            return new List<int> {5, 10, 20};
        }

        public override List<int> get_default_show()
        {
            return new List<int> {1, 1};
        }

        public override List<string> get_default_color()
        {
            return new List<string> {"4", "15", "10"};
        }

        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        /// <summary>
        /// Three identical labels, one per MA period.
        /// </summary>
        public override List<string> get_left_param_name()
        {
            var name_list = new List<string>();
            for (var i = 0; i < 3; i++)
            {
                name_list.Add("移动平均周期");
            }

            return name_list;
        }

        /// <summary>
        /// Accepts exactly three periods, each from 0 to 999 inclusive; a null list would throw on
        /// Count.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count == 3)
            {
                foreach (var i in load_list_param)
                {
                    if (i < 0 || i > 999)
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Orders entries by the Ticks of their Time only and ignores Amount. This lets search keys
        /// built with amount 0 match any cached entry with the same time.
        /// </summary>
        public class mavol_data_compare : IComparer<MaForAmountData>
        {
            public virtual int Compare(MaForAmountData x, MaForAmountData y)
            {
                var x1 = x.Time.Ticks;
                var y1 = y.Time.Ticks;
                if (x1 > y1)
                {
                    return 1;
                }
                else if (x1 < y1)
                {
                    return -1;
                }

                return 0;
            }
        }
    }

    /// <summary>
    /// One moving-average value at one bar time. dic_mavol_list keeps these per MA line in
    /// ascending time order.
    /// </summary>
    public class MaForAmountData
    {
        /// <summary>
        /// 时间
        /// </summary>
        private DateTime _time;

        /// <summary>
        /// 成交额
        /// </summary>
        private double amount;

        /// <summary>
        /// 获取或设置时间
        /// </summary>
        public DateTime Time
        {
            get { return _time; }
            set { _time = value; }
        }

        /// <summary>
        /// 获取或设置成交额
        /// </summary>
        public double Amount
        {
            get { return amount; }
            set { amount = value; }
        }

        /// <summary>
        /// 成交额的结构体
        /// </summary>
        /// <param name="_time">时间</param>
        /// <param name="amount">成交额</param>
        public MaForAmountData(DateTime _time, double amount)
        {
            this.Time = _time;
            this.Amount = amount;
        }
    }
}
