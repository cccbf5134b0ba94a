/*
 * Draws a daily column chart of one security's holdings and the matching share of its float. The
 * holdings are fetched over HTTP for the past twelve months. UpdateSeriseFromMainSeries decides
 * whether to fetch or redraw. The reply handler parses the JSON into kdj_dic, which maps each date
 * to a (holding, percent) pair. GetSeriesData then lines those pairs up against the group's
 * main-series dates to fill the series and scale the y axes. UpdateTitleData and
 * summary_from_position read the same dictionary to build the title-bar text for a selected or
 * hovered date. first_data_time holds "0" until a reply has stored data, and while it does, the
 * next non-latest update sends a new request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Globalization;
using System.ComponentModel.Composition;
using Weldalio.Sdk;
using ReplyData = Weldalio.Sdk.ReplyData;
using Weldalio.Sdk.Quotes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Weldalio.Core;



namespace Module.Charting
{
    /// <summary>
    /// Chart pack that shows holdings as columns aligned to the x positions of the group's main
    /// series, in the group given by m_group_manager_id.
    /// </summary>
    public class CandleLgtPositionPack : CandleBasePack
    {
        protected Requestor ZDMR_requestor = null;
        private readonly List<Field> request_fields = new List<Field>();

        /// <summary>
        /// The only series this pack adds to its canvas; clearing the pack sets its series_data to
        /// null.
        /// </summary>
        column_series candle_volume_series = new column_series();

		double pre_mouse_x = 0;
        Dictionary<DateTime, double> all_ZDMR = new Dictionary<DateTime, double>();

        /// <summary>
        /// Holds "0" until a reply has filled kdj_dic, and ClearDataCache resets it to "0".
        /// UpdateSeriseFromMainSeries requests data only while it is "0".
        /// </summary>
        string first_data_time = "0";
        object lock_obj = new object();

        /// <summary>
        /// Per-date data parsed from the HTTP reply: Key is the holding amount and Value is the
        /// percentage, which can be NaN when the reply leaves it out. A date is added only when its
        /// amount parsed.
        /// </summary>
        Dictionary<DateTime, KeyValuePair<double, double>> kdj_dic = new Dictionary<DateTime, KeyValuePair<double, double>>();

        /// <summary>
        /// The allowed range of the single parameter, inclusive, read by is_param_correct and
        /// get_list_min_max.
        /// </summary>
        List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>() 
        {
            new KeyValuePair<int, int>(1, 100)
        };

        /// <summary>
        /// Returns null rather than a field list; this pack's data comes from ZDMR_request, not
        /// from main-series fields.
        /// </summary>
        public override List<Field> get_need_request_data_ids()
        {
            return null;
        }

        public override string pack_name
        {
            get { return "陆股通持股"; }
        }

        public override string display_name
        {
            get { return "陆股通持股"; }
        }

        /// <summary>
        /// Registers the column series with the canvas and sets the axis, series and grid to the
        /// daily family before storing the group id. A resize refreshes the chart only while the
        /// canvas is visible.
        /// </summary>
        public CandleLgtPositionPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            //volume
            parent_canvas.axis_y.show_unit = true;
            parent_canvas.axis_ya.show_unit = true;
            parent_canvas.add_series(candle_volume_series, true);
            parent_canvas.axis_x.family = chart_family.daily;
            candle_volume_series.family = chart_family.daily;
            parent_canvas.grid_lines.family = chart_family.daily;
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;

            parent_canvas.SizeChanged += (sender, e) =>
            {
                if (parent_canvas.IsVisible)
                {
                    // A true argument makes this class's override return at once, so the base call
                    // is the one that acts on a resize.
                    base.UpdateSeriseFromMainSeries(true);
                    UpdateSeriseFromMainSeries(true);
                }
            };
        }

        /// <summary>
        /// The number of dates holding parsed data, not the number of main-series dates.
        /// </summary>
        public override int get_cache_count()
        {
            return kdj_dic.Count();
        }

        public override List<DateTime> GetListDateTime()
        {
            return kdj_dic.Keys.ToList();
        }

        /// <summary>
        /// Nothing to recompute, because kdj_dic already holds final values from the reply.
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            //do nothing
        }

        /// <summary>
        /// Builds one point per visible main-series date, starting at the group's plot start index.
        /// Dates with data get their holding and dates without get NaN, so the columns stay aligned
        /// with the main chart's x positions. It returns the last visible date; through the ref
        /// argument it gives the date before the last visible date that had data.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            column_series_data candle_volume_series_data = new column_series_data();
            candle_info info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            candle_volume_series_data.stick_interval = info.interval_width;
            candle_volume_series_data.stick_width = info.point_width;
            parent_canvas.axis_x.stick_interval = info.interval_width;
            parent_canvas.axis_x.stick_width = info.point_width;
            parent_canvas.grid_lines.stick_interval = info.interval_width;
            parent_canvas.grid_lines.stick_width = info.point_width;

            DateTime last_time_now = new DateTime(1, 1, 1);
            double max = 0;
            double min = 0;
            // Example: a start index of 100 with 50 visible gives indices 100 to 149, and the loop
            // stops early once it passes the end of sorted_time.
            int cnt = visible_count(true);
            bool is_has_data = false;

            for (int i = info.m_plot_start_index; i < info.m_plot_start_index + cnt; i++)
            {
                if (i > sorted_time.Count - 1 || i < 0)
                {
                    break;
                }
                DateTime time = sorted_time[i];

                // Updated for every visible date, with or without data, so the return value is the
                // rightmost visible date.
                last_time_now = time;

                if (kdj_dic.ContainsKey(time))
                {
                    // Clamped to index 0 so the first date has no earlier neighbour to read.
                    last_time_before = sorted_time[((i - 1) >= 0) ? i - 1 : 0];

                    KeyValuePair<double, double> s = kdj_dic[time];

                    candle_volume_series_data.points.Add(new column_point(0, s.Key, 0, 0, time));

                    if (s.Key > max)
                    {
                        max = s.Key;
                    }
                    if (s.Key < min)
                    {
                        min = s.Key;
                    }

                    is_has_data = true;
                }
                else
                {
                    // A NaN point keeps the slot on the x axis but draws no column.
                    candle_volume_series_data.points.Add(new column_point(double.NaN, double.NaN, 0, 0, time));
                }
            }

            //volume
            double MaxValue = 0;
            // max and min both start at 0, so the range always includes zero. The larger absolute
            // value sets the top, for example max 2,000,000 and min 0 give 2,100,000 after the 5%
            // headroom below.
            if (Math.Abs(max) > Math.Abs(min))
            {
                MaxValue = Math.Abs(max);
            }
            else
            {
                MaxValue = Math.Abs(min);
            }
            MaxValue = MaxValue * 1.05f;

            parent_canvas.axis_y.base_value = 0;
            // Both y axes share the range from 0 to MaxValue. When no date had data, MaxValue
            // stays 0.
            parent_canvas.axis_y.set_single_range(0, MaxValue);
            parent_canvas.axis_ya.base_value = 0;
            parent_canvas.axis_ya.set_single_range(0, MaxValue);

            if (!_security.IsBad)
            {
                // Holdings are shown unscaled here; the non-daily path in
                // UpdateSeriseFromMainSeries uses the profile's volume unit instead.
                parent_canvas.axis_y.unit_scale = 1;
                parent_canvas.axis_ya.unit_scale = 1;
            }

            uint y_ratios = get_y_ratios();

            parent_canvas.axes.x_ratios = Misc.average_layout(8);
            parent_canvas.axes.y_ratios = Misc.average_layout(y_ratios);

            parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_ratios);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);

            parent_canvas.axis_x.clear();
            candle_volume_series.series_data = candle_volume_series_data;

            // With no data in view, the title bar gets null content with index 1; otherwise it
            // shows the values for the last visible date.
            if (!is_has_data)
            {
                TitleBarDataNotifyEventArgs arg = new TitleBarDataNotifyEventArgs();
                arg.index = 1;
                parent_chart_Widget.FillTitleBarContent(null, GetType(), arg);
            }
            else
            {
                UpdateTitleData(last_time_before, last_time_now);
            }

            return last_time_now;
        }

        /// <summary>
        /// Passing true returns at once. For any other period than daily, it draws an empty
        /// placeholder. For daily, it requests data while first_data_time is still "0" and
        /// otherwise redraws from kdj_dic. An empty or missing main-series cache clears the pane.
        /// </summary>
        public override void UpdateSeriseFromMainSeries(bool is_lastest_update, bool is_need_re_cal = false, bool is_test_mode = false)
        {
            if (is_lastest_update)
            {
                return;
            }
            GroupGather gather = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gather))
            {
                SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic = gather.main_serise.group_main_series_cache_dic;

                if (dic == null || dic.Count <= 0)
                {
                    ClearReDraw();
                    return;
                }

                if (dic != null && dic.Count > 0)
                {
                    chart_group_Widget group_widget = Helpers.get_nearest_parent_with_type<chart_group_Widget>(parent_chart_navi);
                    List<DateTime> sorted_time = dic.Keys.ToList<DateTime>();

                    // Holdings exist only as daily data, so other periods get a row of zero-height
                    // points and a 0-to-0 axis range.
                    if (candle_period != Periods.day)
                    {
                        parent_canvas.grid_lines.y_ratios = Misc.average_layout(get_y_ratios());

                        ClearReDraw();
                        if (group_widget != null)
                        {
                            group_widget.FillTitleBarContent(null, GetType(), null);
                        }
                        candle_info info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
                        parent_canvas.axis_x.stick_interval = info.interval_width;
                        parent_canvas.axis_x.stick_width = info.point_width;
                        parent_canvas.grid_lines.stick_interval = info.interval_width;
                        parent_canvas.grid_lines.stick_width = info.point_width;

                        int cnt = visible_count(true);

                        main_column_series_data candle_volume_series_data = new main_column_series_data();
                        for (int i = info.m_plot_start_index; i < info.m_plot_start_index + cnt; i++)
                        {
                            if (i > sorted_time.Count - 1 || i < 0)
                            {
                                break;
                            }
                            DateTime time = sorted_time[i];
                            // Zero points, one per visible date, keep the x axis in step with the
                            // main series even though nothing is drawn.
                            candle_volume_series_data.points.Add(new main_column_point(0, 0, 0, 0, time));
                        }

                        //volume
                        parent_canvas.axis_y.base_value = 0;
                        parent_canvas.axis_y.set_single_range(0, 0);
                        parent_canvas.axis_ya.base_value = 0;
                        parent_canvas.axis_ya.set_single_range(0, 0);

                        if (!_security.IsBad)
                        {
                            parent_canvas.axis_y.unit_scale = _security.profile.volume_unit;
                            parent_canvas.axis_ya.unit_scale = _security.profile.volume_unit;
                        }

                        uint y_ratios = get_y_ratios();

                        parent_canvas.axes.x_ratios = Misc.average_layout(8);
                        parent_canvas.axes.y_ratios = Misc.average_layout(y_ratios);

                        parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_ratios);
                        parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);

                        parent_canvas.axis_x.clear();
                        candle_volume_series.series_data = candle_volume_series_data;

                        return;
                    }

                    //step 1 request financial
                    bool is_need_re_request = false;
                    int fixed_count = -1;
                    DateTime last_date_time = new DateTime(1, 1, 1);

                    // "0" means no reply has stored data yet, including the case where the last
                    // reply was empty or failed to parse.
                    if (first_data_time == "0")
                    {
                        is_need_re_request = true;
                    }

                    DateTime last_time_now = new DateTime(1, 1, 1);

                    if (is_need_re_request)
                    {
                        // The request finishes later, and its handler calls GetSeriesData itself,
                        // so nothing is drawn on this path now.
                        ZDMR_request(fixed_count);
                    }
                    else
                    {
                        ReCalculateDicData(sorted_time, dic);
                        last_time_now = GetSeriesData(sorted_time, ref last_date_time);
                        // GetSeriesData already updates the title from its own dates; this call
                        // sets it again from the same pair of dates.
                        UpdateTitleData(last_date_time, last_time_now);
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Sends an HTTP request for the past twelve months, ending today, for the group's current
        /// security code. It returns without sending while the chart is hidden or the security is
        /// bad. The reply and failure handlers are registered on the returned requestor.
        /// </summary>
        public void ZDMR_request(int index)
        {
            if (!parent_chart_navi.IsVisible)
            {
                return;
            }

            GroupGather gather = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gather))
            {
                // Takes the security from the group's main series first, so the code in the
                // request matches what that series shows.
                _security = gather.main_serise.security;
            }

            if (_security.IsBad)
            {
                return;
            }
            DateTime now_date = DateTime.Now;
            // Example: a request made on 2024-06-15 asks for 20230615 to 20240615.
            DateTime start_date = now_date.AddMonths(-12);

            http_RequestArgs arg = new http_RequestArgs(String.Format("http://zx.10jqka.com.cn/hsgt/shareinfo/getdata/?stockcode={0}&id=1,2&startdate={1}&enddate={2}", _security.code, start_date.ToString("yyyyMMdd"), now_date.ToString("yyyyMMdd")));

            Requestor requestor = DataService.Current.Provider.SendRequest(arg);
            requestor.DoneUI(handle_iwencai_inquery);
            requestor.FailUI(handle_iwencai_inquery_failed);
        }

        /// <summary>
        /// Clears the drawing and kdj_dic before parsing, so a reply that fails to parse leaves an
        /// empty pane. It reads each yyyyMMdd property under "result": child "1" is the amount and
        /// "2" the percentage, and it then redraws against the main-series dates.
        /// </summary>
        public void handle_iwencai_inquery(Requestor sender, ReplyData data)
        {
            ClearReDraw();
            kdj_dic.Clear();
            dynamic reply = data;
            try
            {
                JObject jsonResult = JObject.Parse(reply.data);

                foreach (JToken jtoken in jsonResult["result"].Children())
                {
                    if (jtoken is JProperty)
                    {
                        // ParseExact throws on a key that is not an eight-digit date, and the
                        // catch below then drops the rest of the reply.
                        DateTime time = DateTime.ParseExact((jtoken as JProperty).Name, "yyyyMMdd", CultureInfo.CurrentCulture);
                        IJEnumerable<JToken> child_data = jtoken.Values();

                        double value = double.NaN;
                        double consumer = double.NaN;
                        foreach (JToken child_jtoken in child_data)
                        {
                            if (child_jtoken is JProperty)
                            {
                                JProperty jp = child_jtoken as JProperty;
                                var name = jp.Name;
                                string str_value = jp.Value.ToString();

                                // An empty value is skipped, so that field keeps NaN.
                                if (!string.IsNullOrEmpty(str_value))
                                {
                                    if (name == "1")//香港交易所统计数据
                                    {
                                        value = Convert.ToDouble(str_value);
                                    }
                                    else if (name == "2")//%
                                    {
                                        consumer = Convert.ToDouble(str_value);
                                    }
                                }
                            }
                        }

                        // Dates without an amount are left out of kdj_dic, so GetSeriesData draws
                        // NaN for them.
                        if (!double.IsNaN(value))
                        {
                            kdj_dic[time] = new KeyValuePair<double, double>(value, consumer);
                        }
                    }
                }

                if (kdj_dic.Count > 0)
                {
					// Any stored date makes first_data_time stop being "0", so later updates
					// redraw from kdj_dic instead of requesting again.
					first_data_time = kdj_dic.Keys.ToList<DateTime>()[0].ToString("yyyyMMdd");
                }

                chart_group_Widget group_widget = Helpers.get_nearest_parent_with_type<chart_group_Widget>(parent_chart_navi);

                GroupGather gather = null;
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gather))
                {
                    List<DateTime> sorted_time = gather.main_serise.group_main_series_cache_dic.Keys.ToList<DateTime>();
                    DateTime last_time_before = new DateTime();

                    GetSeriesData(sorted_time, ref last_time_before);
                }
            }
            catch (Exception )
            {
           
            }
        }

        /// <summary>
        /// Passes the failed requestor to the GC timer instance and clears the pane.
        /// first_data_time keeps its value, so a later update can request again.
        /// </summary>
        public void handle_iwencai_inquery_failed(Requestor sender, FailData data)
        {
            GC_Timer_Instance.GetInstance().AddNewRequest(sender);
            ClearReDraw();
        }

        /// <summary>
        /// Merges quote rows into the group's main-series cache. For each row whose yyyyMMdd date
        /// already exists there, every field except the date is copied in. Rows for dates not in
        /// the cache are skipped, and an empty reply changes nothing.
        /// </summary>
        public void on_ZDMR_replied(ReplyData data)
        {
            GroupGather gather = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gather))
            {
                if (gather.main_serise.group_main_series_cache_dic != null)
                {
                    CandleReplyData reply_data = data as CandleReplyData;
                    if (reply_data.data.Count <= 0)
                    {
                        return;
                    }

                    // Takes the first row's raw date string, so first_data_time is no longer "0".
                    first_data_time = reply_data.data[0][QuoteFields.date_time].ValueAs<string>();

                    foreach (var value in reply_data.data)
                    {
                        DateTime date_time;
                        if (DateTime.TryParseExact(value[QuoteFields.date_time].ValueAs<string>(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date_time))
                        {
                            Dictionary<Field, FieldValue> cache_value = null;
                            if (gather.main_serise.group_main_series_cache_dic.TryGetValue(date_time, out cache_value))
                            {
                                foreach (KeyValuePair<Field, FieldValue> kvalue in value)
                                {
                                    if (kvalue.Key.id != QuoteFields.date_time.id)
                                    {
                                        gather.main_serise.group_main_series_cache_dic[date_time][kvalue.Key] = kvalue.Value;
                                    }
                                }
                            }
                        }  
                    }
                }
            }
        }

        /// <summary>
        /// Fills the title bar for select_time. A year before 1500 marks the default
        /// DateTime(1,1,1) used when nothing is selected, and it clears the bar. If kdj_dic is
        /// empty, the bar is not touched.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (select_time.Year < 1500)
            {
                parent_chart_Widget.FillTitleBarContent(null, GetType(), null);
                return;
            }
            if (kdj_dic.Any())
            {
                DateTime cur_click_date = select_time;
                KeyValuePair<double, double> value;
                if (kdj_dic.TryGetValue(cur_click_date, out value))
                {
                    double consumer = value.Value;
                    
                    // Example: an amount of 250,000,000 with 3.456 gives "2.50" plus the
                    // hundred-million unit, then "3.46" and the percent sign.
                    string strJianQing = get_number(value.Key) + "股，占流通股本" + consumer.ToString("F2") + "%";

                    // Clears the bar before filling it again with the name and value pair.
                    parent_chart_Widget.FillTitleBarContent(null, GetType(), null);
                    List<summary_value> summary_values = new List<summary_value>();
                    summary_values.Add(new summary_value("陆股通持股  ", "Brush.SecurityName"));
                    summary_values.Add(new summary_value(strJianQing, "Brush.TextHighlight"));
                    parent_chart_Widget.FillTitleBarContent(summary_values, GetType(), null);
                }
                else
                {
                    GroupGather gather = null;
                    if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gather))
                    {
                        if (gather.main_serise.group_main_series_cache_dic.Count > 0)
                        {
                            DateTime last_date = gather.main_serise.group_main_series_cache_dic.Last().Key;
                            // The newest main-series date has no holding yet, so it gets a notice
                            // that the data updates the next day instead of a no-data message.
                            if (last_date.CompareTo(cur_click_date) == 0)
                            {
                                List<summary_value> summary_values = new List<summary_value>();
                                summary_values.Add(new summary_value("陆股通持股  ", "Brush.SecurityName"));
                                summary_values.Add(new summary_value("当日最新持仓数据，次日8:00更新", "Brush.TextHighlight"));
                                parent_chart_Widget.FillTitleBarContent(summary_values, GetType(), null);
                                return;
                            }
                        }
                    }

                    List<summary_value> summary_values2 = new List<summary_value>();
                    summary_values2.Add(new summary_value("陆股通持股  ", "Brush.SecurityName"));
                    summary_values2.Add(new summary_value("当日无陆股通持仓数据", "Brush.TextHighlight"));
                    parent_chart_Widget.FillTitleBarContent(summary_values2, GetType(), null);

                }
            }
        }

        /// <summary>
        /// Scales an amount to a short label. Above one hundred million it divides by 1e8, with
        /// whole numbers from 1e4 units up and two decimals below that. Above ten thousand it
        /// divides by 1e4 and rounds to two decimals. Anything else prints the raw value. Examples:
        /// 56,789 becomes "5.68" with the ten-thousand unit, and 5,000 stays "5000".
        /// </summary>
        private string get_number(double value)
        {
            double new_amount = value / 100000000;
            if (new_amount > 1)
            {
                if (new_amount >= 10000)
                {
                    return new_amount.ToString("F0") + "亿";
                }
                else
                {
                    return new_amount.ToString("F2") + "亿";
                }
            }
            else
            {
                new_amount = value / 10000;
                if (new_amount > 1)
                {
                    // Math.Round gives at most two decimals but prints through the current
                    // culture, so 12.5 shows as "12.5" and not "12.50".
                    return Math.Round(new_amount, 2) + "万";
                }
                else
                {
                    return value.ToString();
                }
            }
        }

        /// <summary>
        /// Drops the series data, runs the base clear, and empties this pack's title-bar entry.
        /// kdj_dic is kept; ClearDataCache clears it.
        /// </summary>
        public override void ClearReDraw()
        {
            candle_volume_series.series_data = null;
            base.ClearReDraw();
            //clear title bar
            parent_chart_Widget.FillTitleBarContent(null, GetType(), null);
        }

        /// <summary>
        /// Returns label and text pairs for the hovered date, with placeholder summary values
        /// carrying only the brush. The list is empty when there is no data at all or when the
        /// date's percentage is NaN. The text is the value line when the date has data, an update
        /// notice for the newest main-series date, and a no-data message otherwise.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime cur_mouse_x_date_time, DateTime before_time)
        {
            if (!kdj_dic.Any())
            {
                return new List<KeyValuePair<string, summary_value>>();
            }

            if (kdj_dic.ContainsKey(cur_mouse_x_date_time))
            {
                double consumer = kdj_dic[cur_mouse_x_date_time].Value;
                if (double.IsNaN(consumer))
                {
                    return new List<KeyValuePair<string, summary_value>>();
                }
                return new List<KeyValuePair<string, summary_value>>()
                {
                    new KeyValuePair<string, summary_value>("陆股通持股  ", new summary_value(" ", "Brush.SecurityName")),
                    new KeyValuePair<string, summary_value>(get_number(kdj_dic[cur_mouse_x_date_time].Key) +"股，占流通股本" + consumer.ToString("F2") + "%", new summary_value(" ", "Brush.TextHighlight"))
                };
            }

            GroupGather gather = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gather))
            {
                if (gather.main_serise.group_main_series_cache_dic.Count > 0)
                {
                    DateTime last_date = gather.main_serise.group_main_series_cache_dic.Last().Key;
                    if (last_date.CompareTo(cur_mouse_x_date_time) == 0)
                    {
                        return new List<KeyValuePair<string, summary_value>>()
                        {
                            new KeyValuePair<string, summary_value>("陆股通持股  ", new summary_value(" ", "Brush.SecurityName")),
                            new KeyValuePair<string, summary_value>("当日最新持仓数据，次日8:00更新", new summary_value(" ", "Brush.TextHighlight"))
                        };
                    }
                }
            }

            return new List<KeyValuePair<string, summary_value>>()
            {
                new KeyValuePair<string, summary_value>("陆股通持股  ", new summary_value(" ", "Brush.SecurityName")),
                new KeyValuePair<string, summary_value>("当日无陆股通持仓数据", new summary_value(" ", "Brush.TextHighlight"))
            };
        }

        /// <summary>
        /// Resets first_data_time to "0" along with the caches, so the next daily update sends a
        /// new request.
        /// </summary>
        public override void ClearDataCache()
        {
            kdj_dic.Clear();
            all_ZDMR.Clear();
            first_data_time = "0";
        }

        public override void move_to_first_point(bool is_first)
        {

        }

        public override List<int> get_default_param()
        {
            return new List<int>()
            {
                1
            };
        }

        public override List<int> get_default_show()
        {
            return new List<int>()
                {
                    1
                };
        }

        public override List<string> get_default_color()
        {
            return new List<string>()
            {
                "7"
            };
        }

        /// <summary>
        /// Accepts exactly one parameter, within the inclusive 1 to 100 range in list_min_max.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count != 1) return false;
            if (load_list_param[0] < list_min_max[0].Key) return false;
            if (load_list_param[0] > list_min_max[0].Value) return false;
            return true;
        }

        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        public override List<string> get_left_param_name()
        {
            return new List<string>()
            {
                "主力买卖均值",
            };
        }
    }
}
