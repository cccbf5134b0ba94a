/*
 * Draws an intraday volume comparison: one polyline for the current day's transaction volume per
 * time, one for another day's volume moved onto the same clock times, and an auction series that
 * is always given empty data. update_pre_request_reply_from_main_series finds the group's main
 * series through the ChartGroupManager singleton. It then sends a daily candle request and passes
 * the first row's date to request_yestoday_data. That reply fills yestoday_result and
 * yestoday_series_data and calls update_request_reply_from_main_series, which reads today's volume
 * from the main series cache and builds kdj_dic (time to today/yesterday pair). UpdateTitleData
 * and both summary_from_position overloads only read kdj_dic, so nothing is shown until that chain
 * has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Quotes;
using Weldalio.Core;

namespace Module.Charting
{
    public class YestodayVolumePack: TrendBasePack
    {
        /// <summary>
        /// Holds only the previous-close field. update_pre_request_reply_from_main_series later
        /// reads this key back from the main series' pre-request cache to decide whether the y axis
        /// range must be reset.
        /// </summary>
        readonly List<Field> pre_request_fields = new List<Field> { QuoteFields.prev_close };//这个数据流用来请求指标数据的时候用
        public override List<Field> get_pre_request_fields() 
        { return pre_request_fields; }
        /// <summary>
        /// is_param_correct accepts any list and get_left_param_name is empty, so these defaults
        /// are never checked or labelled here.
        /// </summary>
        public override List<int> get_default_param()
        { return new List<int> { 9, 3, 3 }; }
        /// <summary>
        /// Two colours and two show flags, one for each series in list_series.
        /// </summary>
        public override List<string> get_default_color()
        { return new List<string> { "15", "7" }; }
        public override List<int> get_default_show()
        { return new List<int> { 1, 1 }; }

        /// <summary>
        /// list_min_max is never filled in this class, so callers always get an empty list.
        /// </summary>
        public override List<KeyValuePair<int, int>> get_list_min_max()
        { return list_min_max; }

        public override List<string> get_left_param_name()
        { return new List<string>(); }

        public override bool is_param_correct(List<int> load_list_param)
        { return true; }

        /// <summary>
        /// request_fields stays empty; today's volume is not requested through this hook but read
        /// from the main series' cached trend data.
        /// </summary>
        public override List<Field> get_request_fields()
        { return request_fields; }

        List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>();//用来设置默认参数


        /// <summary>
        /// pack_name and display_name return the same label.
        /// </summary>
        public override string pack_name
        { get { return "成交对比"; } }
        public override string display_name
        { get { return "成交对比"; } }
        /// <summary>
        /// Only today_series and yestoday_series go into list_series, with today first at index 0
        /// and yesterday at index 1. The title and summary code reads list_series[0] for today and
        /// list_series[1] for yesterday, so reordering these Adds swaps their pens and show flags.
        /// </summary>
        public YestodayVolumePack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            parent_chart_navi.core_chart.canvas.add_series(yestoday_series, true);
            parent_chart_navi.core_chart.canvas.add_series(today_series, false);
            parent_chart_navi.core_chart.canvas.add_series(bid_series, false);
            yestoday_series.name = "昨日";
            today_series.name = "今日";
            list_series.Add(today_series);
            list_series.Add(yestoday_series);
            yestoday_series.series_pen = QuickPens.kdj_k;
            today_series.series_pen = QuickPens.DataWhite;
            // This id is the key for every group lookup below; with the default -1 the lookups
            // succeed only if the manager holds a group under -1.
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
            bid_series.grid_lines_y_ratios = 3;
            bid_series.type = StockSeriesType.Volume;
            // Both y axes show units; axis_ya is later replaced by axis_y itself, so both sides
            // end up sharing one scale.
            parent_canvas.axis_y.show_unit = true;
            parent_canvas.axis_ya.show_unit = true;
            // Shared by both handlers: a visibility change replots only after at least one
            // SizeChanged has run while the canvas was visible, so a canvas that has never been
            // laid out is not recomputed.
            var is_size_init = false;
            parent_canvas.IsVisibleChanged += (sender, e) =>
            {
                if (is_size_init && Convert.ToBoolean(e.NewValue))
                {
                    cal_y_axis_count();
                    parent_canvas.re_plot_all_serieses();
                }
            };
            parent_canvas.SizeChanged += (sender, e) =>
            {
                // Size changes while hidden are ignored; the next visibility change then does the
                // work instead.
                if (parent_canvas.IsVisible)
                {
                    //当修改分时图的大小的时候，
                    cal_y_axis_count();
                    parent_canvas.re_plot_all_serieses();
                    is_size_init = true;
                }
            };
        }
        readonly List<Field> request_fields = new List<Field>();
        readonly List<Field> subscription_fields = new List<Field>
        {
            Field.From(QuoteFields.latest),
        };
        //昨日的volume值是用当前日期去主函数的序列里get，然后拿来又请求了一次数据得到的
        public override void update_pre_request_reply_from_main_series()
        {
            // Does nothing when the group id is unknown or the group has no main series yet.
            GroupGather group_gather = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out group_gather))
            {
                if (group_gather.main_serise == null)
                {
                    return;
                }

                // The main series must be a TrendBasePack; its pre-request cache must already be
                // filled, otherwise no axis setup or request happens.
                var tmp = ((TrendBasePack) group_gather.main_serise).group_trend_pre_request_cache_dic;
                if (tmp != null && tmp.Count > 0)
                {
                    // A NaN previous close clears the y range and replots, but the method still
                    // continues and requests data.
                    if (double.IsNaN(tmp[QuoteFields.prev_close].ValueAs<double>()))
                    {
                        parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);
                        parent_canvas.axes.replot();
                    }
                    // Lays out the axes before any data arrives: baseline 0, four equal x
                    // divisions, y divisions from the current height, the x family, and axis_ya
                    // pointed at the same object as axis_y.
                    yestoday_series.parent_canvas.axis_y.base_value = 0;
                    yestoday_series.parent_canvas.axes.x_ratios = Misc.average_layout(4);
                    cal_y_axis_count();
                    yestoday_series.parent_canvas.axis_x.family = family;
                    yestoday_series.parent_canvas.axis_ya = yestoday_series.parent_canvas.axis_y;
                    // Daily candle request for the main series' security, unadjusted, asking only
                    // for date_time and open; only the date of its first row is used.
                    var x_request_candle = new CandleRequestArgs(group_gather.main_serise.security, Periods.day,
                 "0", 1, new RightArgs { Status = RightStatus.None },
                 new List<Field> { QuoteFields.date_time, QuoteFields.open }, true);
                    var x_candle_requestor = DataService.Current.Provider.SendRequest(x_request_candle);
                    if (x_candle_requestor != null)
                    {
                        // Parse errors are swallowed, and the request is passed to
                        // GC_Timer_Instance whether or not parsing succeeded.
                        x_candle_requestor.DoneUI((pre_req, data) =>
                        {
                            try
                            {
                                var reply_data = data as CandleReplyData;
                                if (reply_data.data.Count > 0)
                                {
                                    // The date arrives as a string and is passed unchanged as the
                                    // trend request's date argument.
                                    var variable_time = reply_data.data[0][QuoteFields.date_time].ValueAs<string>();
                                    request_yestoday_data(variable_time);
                                }
                            }
                            catch (Exception e) { }
                            GC_Timer_Instance.GetInstance().AddNewRequest(pre_req);
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Fetches per-time transaction volume for the given date and stores it as the yesterday
        /// line, then rebuilds the comparison.
        /// </summary>
        private void request_yestoday_data(string data_time)
        {
            GroupGather group_gather = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out group_gather))
            {
                if (group_gather.main_serise == null)
                {
                    return;
                }
                // Only transaction volume is requested, so the reply rows are read for that single
                // field.
                var request_args = new TrendRequestArgs(group_gather.main_serise.security, data_time, new List<Field> { QuoteFields.transaction_volume });//只请求交易量
                var requestor = DataService.Current.Provider.SendRequest(request_args);//发出请求

                if (requestor != null)
                {
                    requestor.DoneUI((pre_req, data) =>
                    {
                        try
                        {
                            // Both collections are cleared together and filled one entry per reply
                            // row, so index i in yestoday_result and yestoday_series_data.points
                            // refers to the same time. The removal loop in
                            // update_request_reply_from_main_series relies on that pairing.
                            yestoday_result.Clear();
                            yestoday_series_data.points.Clear();
                            var real_data = ((TrendReplyData) data).data;
                            foreach (var item in real_data)
                            {
                                var value = item.field_values[QuoteFields.transaction_volume].ValueAs<double>();
                                // Volumes are divided by the security's volume unit. For example,
                                // 250000 with a unit of 100 becomes 2500; a zero unit gives
                                // infinity as a double result.
                                yestoday_result.Add(value /_security.profile.volume_unit);//做除法
                                yestoday_series_data.points.Add(new polyline_point(value /_security.profile.volume_unit, item.date_time));

                            }
                            // Rebuilds the chart now that yesterday's points exist; before this,
                            // the rebuild returns at once.
                            update_request_reply_from_main_series();//如果收到分时图数据之后，更新形态
                        }
                        catch (Exception e) { }
                        GC_Timer_Instance.GetInstance().AddNewRequest(pre_req);
                    });
                }

            }
        }
        public polyline_series today_series = new polyline_series();
        List<double> today_result = new List<double>();
        List<double> yestoday_result = new List<double>();
        polyline_series_data yestoday_series_data = new polyline_series_data();
        /// <summary>
        /// Re-dated in place by update_request_reply_from_main_series, so after each rebuild its
        /// times carry today's date.
        /// </summary>
        yestoday_polyline_series yestoday_series = new yestoday_polyline_series();
        /// <summary>
        /// Starts as DateTime.MinValue and is reset on every rebuild to the first point of today.
        /// </summary>
        DateTime time_bigger_than=new DateTime(1,1,1);
        auction_series bid_series = new auction_series();
        /// <summary>
        /// SortedDictionary keeps times ascending, so Last() in summary_from_position and the last
        /// key in UpdateTitleData give the latest time.
        /// </summary>
        SortedDictionary<DateTime, kdj_item_data> kdj_dic = new SortedDictionary<DateTime, kdj_item_data>();
        public override void update_request_reply_from_main_series()
        {
            try
            {
                // Until request_yestoday_data has stored at least one value, main series updates
                // are ignored.
                if (yestoday_result.Count == 0)
                {
                    return;
                }
                today_result.Clear();
                GroupGather group_gather = null;
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out group_gather))
                {
                    if (group_gather.main_serise == null)
                    {
                        return;
                    }
                    var data = ((TrendBasePack)group_gather.main_serise).group_trend_data_cache_dic;
                    // These casts require the main series to be a TrendAndMaPack; any other type
                    // throws and the outer catch ends the rebuild silently.
                    parent_canvas.has_jihe = ((TrendAndMaPack)group_gather.main_serise).parent_canvas.has_jihe;
                    parent_canvas.jihe_area = ((TrendAndMaPack)group_gather.main_serise).parent_canvas.jihe_area;
                    kdj_dic.Clear();
                    var scales = ((TrendBasePack)group_gather.main_serise).trend_asix_scales;
                    polyline_series_data temp = new polyline_series_data();
                    // With no usable today data, both lines get a single NaN point stamped now.
                    // The title is then refreshed with is_new_data false, so it looks up the time
                    // under the last stored mouse position.
                    if (data == null || data.data == null ||data.data_ex==null|| data.data.Count <= 0 || data.data_ex.Count <= 0)
                    {
                        temp.points.Clear();
                        temp.points.Add(new polyline_point(double.NaN, System.DateTime.Now));
                        today_series.series_data = temp;
                        yestoday_series.series_data = temp;
                        bid_series.series_data = new acuction_series_data();
                        UpdateTitleData(false);
                        //如果没有有效数据，那么直接返回吧
                        return;

                    }
                    // The x scales are copied from the main series; the removal loop below drops
                    // yesterday points whose time is not among these scales.
                    parent_canvas.axis_x.set_scales(scales);
                    parent_canvas.axis_x.is_mulity_trend = ((TrendAndMaPack)group_gather.main_serise).parent_canvas.axis_x.is_mulity_trend;
                    parent_canvas.axis_x.mulity_count = ((TrendAndMaPack)group_gather.main_serise).parent_canvas.axis_x.mulity_count;

                    parent_canvas.grid_lines.set_axis_count(parent_canvas.axis_x.get_count());
                    //以交易量为点坐标
                    DateTime last_time = default(DateTime);

                    // In multi-day mode, only rows on the last row's date contribute real values
                    // and today_result entries. Rows from earlier days are plotted as 0. For
                    // example, with two days of rows, only the second day's volumes reach
                    // today_result and the y range.
                    var time = data.data[data.data.Count - 1].date_time;
                    var target = time.Date;
                    foreach (var item in data.data)
                    {
                        if (parent_canvas.axis_x.is_mulity_trend)
                        {
                            if (target == item.date_time.Date)
                            {
                                var raw_data = item.field_values[Field.From(QuoteFields.transaction_volume)];
                                var value = raw_data.ValueAs<double>();
                                temp.points.Add(new polyline_point(value /_security.profile.volume_unit, item.date_time));
                                today_result.Add(value /_security.profile.volume_unit);
                            }
                            else
                            {
                                temp.points.Add(new polyline_point(0, item.date_time));
                            }
                        }
                        else
                        {
                            var raw_data = item.field_values[Field.From(QuoteFields.transaction_volume)];
                            var value = raw_data.ValueAs<double>();
                            temp.points.Add(new polyline_point(value /_security.profile.volume_unit, item.date_time));
                            today_result.Add(value /_security.profile.volume_unit);
                        }


                    }
                    // last_time is midnight of the last plotted point's date. Yesterday's 09:31
                    // point becomes that date at 09:31, so both lines share keys and x positions.
                    if(temp.points.Count>0)
                    { last_time = temp.points[temp.points.Count - 1].date_time.Date; }
                    for (int i = 0; i < yestoday_result.Count; i++)
                    {
                        if (last_time != default(DateTime))
                        {
                            yestoday_series_data.points[i].date_time = last_time + yestoday_series_data.points[i].date_time.TimeOfDay;
                        }
                       
                    }

                    // Removing an entry shifts the next one into index i, so i-- makes the same
                    // index be checked again. Removals are applied to both lists, which keeps them
                    // paired.
                    int count = yestoday_result.Count;
                    for (int i = 0; i < count; i++)
                    {
                        if (yestoday_series_data.points.Count - 1 > i && yestoday_result.Count - 1 > i && !scales.Contains(yestoday_series_data.points[i].date_time))
                        {
                            yestoday_series_data.points.RemoveAt(i);  //不存在的日期的数据删掉
                            yestoday_result.RemoveAt(i);
                            i--;
                        }
                    }
                    // The re-dating is repeated after the removals. Then kdj_dic is built, keyed
                    // by time, with k_value holding today's amount and d_value holding
                    // yesterday's. Today's values are paired by time, so any time missing from
                    // today's points leaves k_value at its default. A duplicate time makes Add
                    // throw, which the outer catch swallows, leaving the dictionary partly filled.
                    for (int i = 0; i < yestoday_result.Count; i++)
                    {
                        if (last_time != default(DateTime))
                        {
                            yestoday_series_data.points[i].date_time = last_time + yestoday_series_data.points[i].date_time.TimeOfDay;
                        }
                        kdj_item_data item = new kdj_item_data();
                        var today_point = temp.points.FirstOrDefault(p => p.date_time == yestoday_series_data.points[i].date_time);
                        if (today_point != null)
                        {
                            item.k_value = today_point.value;
                        }
                        item.d_value = yestoday_result[i];
                        kdj_dic.Add(yestoday_series_data.points[i].date_time, item);
                    }
                    // temp has at least one point here because every data row adds one, so index 0
                    // is valid.
                    time_bigger_than = temp.points[0].date_time;
                    // For super users, the scan runs through all yesterday points in order and
                    // keeps the last time whose volume is below today's latest value. For example,
                    // today's latest is 5000 and yesterday has 09:31=1000, 10:00=4000, 10:30=6000:
                    // the result is 10:00.
                    if (RuntimeMonitor.Current.IsSuperUsers())
                    {
                        double today_real_volume = temp.points[temp.points.Count - 1].value;
                        for (int i = 0; i < yestoday_result.Count; i++)
                        {
                            if (today_real_volume > yestoday_series_data.points[i].value)
                            {
                                time_bigger_than = yestoday_series_data.points[i].date_time;
                            }
                        }
                        
                    }
                    // NaN values from both days are dropped before taking the maximum used as the
                    // top of the y range.
                    List<double> bids = new List<double>();
                    //数据
                    foreach (var item in yestoday_result)
                    {
                        if (!double.IsNaN(item))
                        { bids.Add(item); }
                    }
                    foreach (var item in today_result)
                    {
                        if (!double.IsNaN(item))
                        { bids.Add(item); }
                    }
                    // If every value was NaN, both lines fall back to a single NaN point so the
                    // canvas draws nothing.
                    if (bids.Count <= 0)
                    {
                        temp.points.Clear();
                        temp.points.Add(new polyline_point(double.NaN, System.DateTime.Now));
                        today_series.series_data = temp;
                        yestoday_series.series_data = temp;
                        bid_series.series_data = new acuction_series_data();
                        return;
                    }
                    // Example: yesterday peaks at 6000 and today at 5000, giving a y range of 0 to
                    // 6000.
                    double range_max = Math.Abs(bids.Max());
                    // Series data and pens are only replaced when yesterday still has points after
                    // filtering, or in multi-day mode.
                    if (yestoday_series_data.points.Count > 0||parent_canvas.axis_x.is_mulity_trend)
                    {   
                        today_series.parent_canvas.axis_y.set_single_range(0, range_max);
                        // list_series[0] is today_series itself and list_series[1] is
                        // yestoday_series, so these lines reapply each series' own pen.
                        today_series.series_pen = list_series[0].series_pen;
                        today_series.series_data = temp;
                        yestoday_series.series_pen = list_series[1].series_pen;
                        yestoday_series.series_data = yestoday_series_data;
                    }
                    bid_series.series_data = new acuction_series_data();

                    //更新logo
                    UpdateTitleData(true);
                }
            }
            catch (Exception e)
            { }
        }
        private void get_yestoday_volume_data(double[] result_rsilow, double[] result_rsimid)
        {
        }
        /// <summary>
        /// Picks an even number of y divisions with about 30 pixels each. For example, a 250 pixel
        /// plot gives floor(250/60)*2 = 8 divisions; below 60 pixels the result is forced to 1.
        /// </summary>
        private void cal_y_axis_count()//为了处理放大缩小的大小显示的过多或者过少的问题
        {
            uint count =(uint)( Math.Floor(parent_canvas.plot_area.Height / (2 * 30d)) * 2u);//根据面板的大小动态调整y坐标的取值数目，假设每30个象素取一个，那么我可以区分的y坐标应该设置为偶数个，
            if(count<1) count = 1;
            parent_canvas.axes.y_ratios = Misc.average_layout(count);//这样可以知道个K线图是有多少个刻度的

            parent_canvas.grid_lines.y_ratios = Misc.average_layout(count);//这样可以知道个K线图是有多少个刻度的
        }
        /// <summary>
        /// Fills the chart group's title bar with today's and yesterday's values and the change
        /// rate for one time. With is_new_data true that time is the latest today point; otherwise
        /// it is the time under the last mouse position.
        /// </summary>
        public void UpdateTitleData(bool is_new_data)
        {
            try
            {
                var chat_group_widget = this.parent_chart_navi.get_nearest_parent_with_type<chart_group_Widget>();

                double mouse_x_in_chart_group = 0;

                DateTime data_time = new DateTime();
                if (!is_new_data)
                {
                    // Same conversion as summary_from_position but without clamping. For example,
                    // mouse x 300 with auction area 50, y axis area 50 and plot width 400 gives
                    // ratio 0.5.
                    mouse_x_in_chart_group=(pre_mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;
                    data_time = parent_canvas.axis_x.ratio_to_value(mouse_x_in_chart_group);
                }
                else if(today_series.series_data is polyline_series_data&&((polyline_series_data)today_series.series_data).points.Count>0)
                {
                    data_time = ((polyline_series_data)today_series.series_data).points.Last().date_time;
                }

                List<summary_value> list_logo_line = new List<summary_value>();
                list_logo_line.Add(new summary_value("成交对比  ", "Brush.SecurityName", SeriesMark.None, "", "", false));
                // An exact key match uses the values stored for that time.
                if (kdj_dic.ContainsKey(data_time))
                {
                    string a = get_kdj_value(kdj_dic[data_time].k_value);
                    string b = get_kdj_value(kdj_dic[data_time].d_value);
                    summary_value c = get_bhl(kdj_dic[data_time].k_value, kdj_dic[data_time].d_value);
                    if (list_series[0].is_show)
                    { list_logo_line.Add(new summary_value("今日总量: " + a, "Brush.TextHighlight", SeriesMark.None, today_series.series_pen.Brush.ToString(), "", false));  }
                    if (list_series[1].is_show)
                    {
                        list_logo_line.Add(new summary_value("昨日总量: " + b, IndexedPalette.IndexToBrushKey(7), SeriesMark.None, yestoday_series.series_pen.Brush.ToString(), "", false));
                    }
                    if (RuntimeMonitor.Current.IsSuperUsers())
                    {
                        list_logo_line.Add(new summary_value("成交量大于昨天的 " + time_bigger_than.ToString("HH:mm"), IndexedPalette.IndexToBrushKey(7), SeriesMark.None, yestoday_series.series_pen.Brush.ToString(), "", false));
                    }
                    list_logo_line.Add(c);
                    chat_group_widget.FillTitleBarContent(list_logo_line, this.GetType());
                    return;
                }
                // Without an exact match, today's value is read at the last today point's time and
                // yesterday's at the latest key. If the last today time is not a key, the indexer
                // throws and the catch leaves the title bar unchanged.
                if (kdj_dic.Any())
                {
                    List<DateTime> list_dt = kdj_dic.Keys.ToList();
                    DateTime data_time_last = list_dt[list_dt.Count - 1];

                    List<polyline_point> list_point = ((polyline_series_data)today_series.series_data).points;
                    DateTime last_key = list_point[list_point.Count - 1].date_time;
                    string a = get_kdj_value(kdj_dic[last_key].k_value);
                    string b = get_kdj_value(kdj_dic[data_time_last].d_value);
                    summary_value c = get_bhl(kdj_dic[last_key].k_value, kdj_dic[data_time_last].d_value);
                    if (list_series[0].is_show)
                    { list_logo_line.Add(new summary_value("今日总量: " + a, "Brush.TextHighlight", SeriesMark.None, today_series.series_pen.Brush.ToString(), "", false)); }
                    if (list_series[1].is_show)
                    {
                        list_logo_line.Add(new summary_value("昨日总量: " + b, IndexedPalette.IndexToBrushKey(7), SeriesMark.None, yestoday_series.series_pen.Brush.ToString(), "", false));
                    }
                    if (RuntimeMonitor.Current.IsSuperUsers())
                    {
                        list_logo_line.Add(new summary_value("成交量大于昨天的 " + time_bigger_than.ToString("HH:mm"), IndexedPalette.IndexToBrushKey(7), SeriesMark.None, yestoday_series.series_pen.Brush.ToString(), "", false));
                    }
                    list_logo_line.Add(c);
                }
                // When kdj_dic is empty, only the header label is sent.
                chat_group_widget.FillTitleBarContent(list_logo_line, this.GetType());
            }
            catch (Exception e)
            { }
        }
        //滚动鼠标的时候显示 ，这个
        public override List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x)
        {
            // Stored so that UpdateTitleData(false) can recompute the same time later.
            pre_mouse_x = mouse_x;
            // Converts mouse x to a 0 to 1 ratio across the plot area. Positions left of the plot
            // return an empty summary, and positions right of it are clamped to 1.
            double mouse_x_in_chart_group = (mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;
            if (mouse_x_in_chart_group < 0)//不得不加这个，不严格但也足够
            {
                return new List<KeyValuePair<string, summary_value>>();
            }
            if (mouse_x_in_chart_group > 1)
            {
                mouse_x_in_chart_group = 1;
            }
            DateTime data_time = parent_canvas.axis_x.ratio_to_value(mouse_x_in_chart_group);
            // Times past today's last point are pulled back to that point.
            if (today_series.series_data is polyline_series_data && ((polyline_series_data)today_series.series_data).points.Count > 0 && data_time > ((polyline_series_data)today_series.series_data).points.Last().date_time)
            {
                data_time = ((polyline_series_data)today_series.series_data).points.Last().date_time;
            }
            // Any time still missing from kdj_dic falls back to its latest key; with an empty
            // dictionary the time stays as is and the overload returns placeholders.
            if (!kdj_dic.ContainsKey(data_time)&&kdj_dic.Count!=0)
            {
                data_time = kdj_dic.Last().Key;

            }
            return summary_from_position(data_time, data_time);
        }

        /// <summary>
        /// before_time is not used. A time found in kdj_dic yields real values, and any other time
        /// yields "--" placeholders and an empty change rate.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            var result = new List<KeyValuePair<string, summary_value>>();
            if (kdj_dic.ContainsKey(date_time))
            {
                string a = get_kdj_value(kdj_dic[date_time].k_value);
                string b = get_kdj_value(kdj_dic[date_time].d_value);
                summary_value c = get_bhl(kdj_dic[date_time].k_value, kdj_dic[date_time].d_value);
                result.Add(new KeyValuePair<string, summary_value>("成交对比  ", new summary_value("", "Brush.SecurityName", SeriesMark.None, "", "", false)));
                // Today's and yesterday's lines are added only when their series is shown; the
                // header and the change rate are always added.
                if (list_series[0].is_show)
                { result.Add(new KeyValuePair<string, summary_value>("今日总量: ", new summary_value(a, "Brush.TextHighlight", SeriesMark.None, "", "", false))); }
                if (list_series[1].is_show)
                {
                    result.Add(new KeyValuePair<string, summary_value>("昨日总量: ", new summary_value(b, IndexedPalette.IndexToBrushKey(7), SeriesMark.None, "", "", false)));
                }
                result.Add(new KeyValuePair<string, summary_value>("", c));
                return result;
            }
            result.Add(new KeyValuePair<string, summary_value>("成交对比  ", new summary_value("", "Brush.SecurityName", SeriesMark.None, "", "", false)));
            result.Add(new KeyValuePair<string, summary_value>("今日总量: ", new summary_value("--", "Brush.TextHighlight", SeriesMark.None, "", "", false)));
            result.Add(new KeyValuePair<string, summary_value>("昨日总量: ", new summary_value("--", IndexedPalette.IndexToBrushKey(7), SeriesMark.None, "", "", false)));
            result.Add(new KeyValuePair<string, summary_value>("", new summary_value("变化率: --", "Brush.TextHighlight", SeriesMark.None, "", "", false))); 
            return result;


        }
        /// <summary>
        /// NaN shows as "0.00". Values above 10000 are divided by 10000, shown with two decimals
        /// and a unit suffix; for example, 123456 shows as "12.35" plus the suffix. Smaller values
        /// are truncated: 9876.7 shows as "9876".
        /// </summary>
        string get_kdj_value(double value)
        {
            if (double.IsNaN(value))
            {
                return "0.00";
            }
            if (value > 10000)
            {
                return (value / 10000).ToString("F2") + "万";
            }
            return ((int)value).ToString("F0");
        }
        /// <summary>
        /// Change rate of k_value against d_value. A zero or NaN on either side shows 0.00% in the
        /// plain brush. Otherwise (k-d)/d*100 is used: k=1200 and d=1000 gives 20.00% in the rise
        /// brush, and zero or below uses the fall brush.
        /// </summary>
        summary_value get_bhl(double k_value, double d_value)
        {
            if(d_value==0||k_value==0||double.IsNaN(k_value)||double.IsNaN(d_value))
            {
                return new summary_value("变化率: 0.00%", "Brush.TextHighlight", SeriesMark.None, "", "", false);
            }
            double a= (k_value - d_value) / d_value*100;
            // Only reachable with infinite inputs, for example d infinite gives infinity divided
            // by infinity, which is NaN.
            if (double.IsNaN(a))
            {
                return new summary_value("变化率: --", "Brush.TextHighlight", SeriesMark.None, "", "", false);
            }
            else if (a > 0)
            {
                return new summary_value("变化率: " + a.ToString("F2") + "%", "Brush.Rise", SeriesMark.None, "", "", false);
            }
            else
            {
                return new summary_value("变化率: " + a.ToString("F2") + "%", "Brush.Fall", SeriesMark.None, "", "", false);
            }
        }



    }
    /// <summary>
    /// Names a quote field either by QuoteField object or by field name string. Each constructor
    /// sets only one of Field and FieldName, leaving the other at its default, along with the
    /// display text, colour key and show flag.
    /// </summary>
    public class FieldConfig {
        public string ColorKey;
        public QuoteField Field;
        public string FieldName;
        public string DisplayName;//显示在logo上的字，display
        /// <summary>
        /// Set only by the constructors and not read anywhere in this class.
        /// </summary>
        bool ShowValue;

        public FieldConfig(QuoteField field, string displayname = "", string color_key = "", bool show_value = true)
        {
            ColorKey = color_key;
            Field = field;
            DisplayName = displayname;
            ShowValue = show_value;
        }
        public FieldConfig(string field_name, string displayname = "", string color_key = "", bool show_value = true)
        {
            ColorKey = color_key;
            FieldName = field_name;
            DisplayName = displayname;
            ShowValue = show_value;
        }
    }

}
