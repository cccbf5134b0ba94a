/*
 * Draws daily columns of one signed net-flow value per date for the security of a chart group's
 * main series. The values come from an HTTP reply, not from the quote fields of the main series.
 * UpdateSeriseFromMainSeries is the entry point. On non-daily periods it draws zero-height
 * placeholder columns. On daily periods it calls ZDMR_request while first_data_time is still "0",
 * and otherwise redraws from kdj_dic. handle_iwencai_inquery parses the reply into kdj_dic and
 * then runs GetSeriesData and UpdateTitleData. GetSeriesData and UpdateTitleData share the visible
 * window from candle_info and the group's main-series date cache.
 */
using Weldalio.Core;
using Weldalio.DataVisualization;
using Weldalio.Sdk;
using Weldalio.UI;
using IronPython.Hosting;
using Microsoft.Scripting.Hosting;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Text.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Security.Policy;
using System.Windows.Media.Animation;
using Microsoft.Expression.Drawing;

namespace Weldalio.Widgets
{
    public class CandleLgtMoneyPack : CandleBasePack
    {
        private readonly List<QuoteField> request_fields = new List<QuoteField>();
        /// <summary>
        /// Set only while handle_iwencai_inquery redraws with the mouse over the group and the
        /// cross line shown. It stops GetSeriesData from overwriting the title bar that the cross
        /// line is driving. The finally block there resets it to false.
        /// </summary>
        private bool skip_series_title = false;

        /// <summary>
        /// This pack's values are fetched over HTTP in ZDMR_request, so it names no quote fields
        /// for the shared request.
        /// </summary>
        public override List<QuoteField> get_need_request_data_ids()
        {
            return null;
        }

        public override string pack_name
        {
            get
            {
                return "陆股通资金";
            }
            set
            {

            }
        }
        public override string display_name
        {
            get
            {
                return "陆股通资金";
            }
            set
            {
            }
        }
        /// <summary>
        /// The single column series this pack draws; the constructor adds it to the canvas, and
        /// every redraw replaces its series_data.
        /// </summary>
        column_series candle_volume_series = new column_series();

       Dictionary<DateTime, double> all_ZDMR = new Dictionary<DateTime, double>();
        /// <summary>
        /// "0" means no reply has yet yielded a value; UpdateLgtData then issues a request instead
        /// of redrawing, and ClearDataCache sets it back to "0" to force a fresh fetch.
        /// </summary>
        string first_data_time = "0";
        object lock_obj = new object();
        /// <summary>
        /// The value 60 is passed straight to the base constructor. The axis, the column series and
        /// the grid lines all get the same family, so they are styled together.
        /// </summary>
        public CandleLgtMoneyPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi, 60)  
        {
            parent_chart_navi = chart_navi;
            this.parent_canvas.axis_y.show_unit = true;
            parent_canvas.axis_ya.show_unit = true;
            this.parent_canvas.add_series(candle_volume_series, true);
   
            this.parent_canvas.axis_x.family = Weldalio.Sdk.chart_family.family_system_volume;
            candle_volume_series.family = Weldalio.Sdk.chart_family.family_system_volume;
            this.parent_canvas.grid_lines.family = Weldalio.Sdk.chart_family.family_system_volume;

            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;

            // A resize redraws from the main series only when the pack asks for it and the canvas
            // is visible; passing false as the second argument means the IsPackCanUpdate gate in
            // UpdateSeriseFromMainSeries is not applied.
            parent_canvas.SizeChanged += delegate (System.Object sender, SizeChangedEventArgs e)
            {
                if (IsNeedReSize && parent_canvas.IsVisible)
                {
                    base.UpdateSeriseFromMainSeries(this.Security, false, true);
                }
            };
        }

        public override void DoThemeColorChanged()
        {
            base.DoThemeColorChanged();
            candle_volume_series.DoThemeColorChanged();
        }

        /// <summary>
        /// The count and the time list both reflect only the dates the last parsed reply filled,
        /// not the main series length.
        /// </summary>
        public override int get_cache_count()
        {
            return kdj_dic.Count;
        }

        public override List<DateTime> GetListDateTime() //获取这组数据的所有时间点
        {
            return kdj_dic.Keys.ToList();
        }
        /// <summary>
        /// Date to signed net-flow value, filled only by handle_iwencai_inquery; positive values
        /// render as net buying and negative as net selling.
        /// </summary>
        Dictionary<DateTime, double> kdj_dic = new Dictionary<DateTime, double>();
        /// <summary>
        /// Values come from the HTTP reply, so nothing is derived from the main series cache;
        /// UpdateLgtData still calls this before GetSeriesData.
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            
        }

        /// <summary>
        /// One parameter, allowed from 1 to 100 inclusive, checked by is_param_correct and exposed
        /// by get_list_min_max.
        /// </summary>
        List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>()
        {
            new KeyValuePair<int, int>(1,100),
        };
        double pre_mouse_x;

        /// <summary>
        /// Builds one column per slot of the visible window, starting at the shared
        /// m_plot_start_index and spanning visible_count slots. It stops at the first index past
        /// the end of sorted_time. Dates missing from kdj_dic get NaN points, so the slots stay
        /// aligned with the main chart's x positions. It returns the last visited date, or
        /// DateTime(1,1,1) when none was visited, which UpdateTitleData treats as no selection.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            column_series_data column_data = new column_series_data();

            // Stick width and spacing come from the group's shared candle layout, so these columns
            // line up with the main candles.
            candle_info candle = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            column_data.stick_interval = candle.interval_width;
            column_data.stick_width = candle.point_width;
            this.parent_canvas.axis_x.stick_interval = candle.interval_width;
            this.parent_canvas.axis_x.stick_width = candle.point_width;
            this.parent_canvas.grid_lines.stick_interval = candle.interval_width;
            this.parent_canvas.grid_lines.stick_width = candle.point_width;
            DateTime cur_select_time = new DateTime(1, 1, 1);

            double max_range = 0;
            double min_range = 0;

            var is_have_data = false;

            var pcount = visible_count(true);

            for (int plot_index = candle.m_plot_start_index; plot_index < candle.m_plot_start_index + pcount; ++plot_index)
            {
                if (plot_index > sorted_time.Count - 1 || plot_index < 0)
                    break;
                if (plot_index >= 0)
                {
                    var date_time = sorted_time[plot_index];
                    cur_select_time = date_time;

                    if (kdj_dic.ContainsKey(date_time))
                    {
                        // Set to the date before the current slot, clamped to index 0. After the
                        // loop it holds the predecessor of the last slot that had data.
                        last_time_before = sorted_time[plot_index - 1 >= 0 ? plot_index - 1 : 0];

                        var txt = kdj_dic[date_time];

                        var column_height = txt;

                        column_data.points.Add(new column_point(0, column_height, 0.0, 0.0, date_time));
                        // max_range and min_range both start at 0, so for all-positive data
                        // min_range stays 0, and for all-negative data max_range stays 0.
                        if (column_height > max_range)
                            max_range = column_height;

                        if (column_height < min_range)
                            min_range = column_height;
                        is_have_data = true;
                    }
                    else
                    {
                        column_data.points.Add(new column_point(double.NaN, double.NaN, 0.0, 0.0, date_time));
                    }
                }
            }
            parent_canvas.axis_y.base_value = 0;
            parent_canvas.axis_ya.base_value = 0;
            this.parent_canvas.axis_y.show_type = AxisYType.Axis_Y_Type_Dfcf_Volume;
            this.parent_canvas.axis_ya.show_type = AxisYType.Axis_Y_Type_Dfcf_Volume;
            // The y axis is symmetric around zero with 5% headroom. For example, max 3e8 and min
            // -5e8 give range 5e8 and an axis from -5.25e8 to 5.25e8. With no data the range is 0
            // to 0.
            var range = Math.Max(Math.Abs(max_range),Math.Abs(min_range));
            parent_canvas.axis_y.set_single_range(-range* 1.05f, range * 1.05f);
            parent_canvas.axis_ya.set_single_range(-range * 1.05f, range * 1.05f);
            if (!Security.IsNullOrBad(_security))
            {
                // Values are plotted as given, so no share-per-unit scaling is applied here; the
                // non-daily branch of UpdateLgtData uses ShareCountPerUnit instead.
                this.parent_canvas.axis_y.unit_scale = 1;
                this.parent_canvas.axis_ya.unit_scale = 1;
            }
            uint y_ratios = get_y_ratios();
            parent_canvas.axes.x_ratios = Misc.average_layout(8u);
            parent_canvas.axes.y_ratios = Misc.average_layout(y_ratios);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_ratios);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1u);
            this.parent_canvas.axis_x.clear();
            this.candle_volume_series.series_data = column_data;

            // With no data in the window, the title content is cleared and the top-right-finish
            // notification is sent instead of per-day text.
            if(!is_have_data)
            {
                TitleBarDataNotifyEventArgs notifyArgs = new TitleBarDataNotifyEventArgs { index = (int)TitleBarNotifyID.kNotifyTopRightFinish };
                this.parent_chart_Widget.FillTitleBarContent(null, this.GetType(), notifyArgs);
            }
            else if (!skip_series_title)
                UpdateTitleData(last_time_before, cur_select_time);

            return cur_select_time;
        }

        /// <summary>
        /// Returns early on a live update when the pack may not update, and ignores calls for any
        /// security not equal to this pack's own.
        /// </summary>
        public override void UpdateSeriseFromMainSeries(Security CurPacksSecurity, bool is_lastest_update, bool is_need_re_cal = false)
        {
            if (is_lastest_update && !IsPackCanUpdate())
            {
                return;
            }

            if (CurPacksSecurity != this.Security)
                return;

            var is_lgt = true;


            UpdateLgtData(is_lgt);
        }

        /// <summary>
        /// Needs the group's main series to be registered for m_group_manager_id and to have a
        /// non-empty date cache; otherwise it returns or clears the drawing.
        /// </summary>
        void UpdateLgtData(bool is_lgt)
        {
            GroupGather main_serise_gather = null;

            if (!ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out main_serise_gather))
            {
                return;
            }

            SortedDictionary<DateTime, Dictionary<Field, FieldValue>> main_series_cache_dic = main_serise_gather.main_serise.group_main_series_cache_dic;
            if (main_series_cache_dic == null || main_series_cache_dic.Count == 0)
            {
                ClearReDraw();
                return;
            }

            if (main_series_cache_dic != null && main_series_cache_dic.Count > 0)
            {

                // May be null, in which case the non-daily branch skips its title notifications.
                ChartGroupWidget parent_group = Helpers.get_nearest_parent_with_type<ChartGroupWidget>(parent_chart_navi);

                var sorted_time = main_series_cache_dic.Keys.ToList();


                // Values exist only per day, so any other period draws placeholders. For every
                // slot in the window, a column of height zero is drawn at the main series' date.
                // The x axis still lines up, and the y range is collapsed to 0 to 0.
                if (this.candle_period != Periods.day || is_lgt == false)
                {
                    parent_canvas.grid_lines.y_ratios = Misc.average_layout((uint)get_y_ratios());
                    this.ClearReDraw();
                    if (parent_group != null)
                    {
                        if (is_lgt == false)
                        {
                            // When is_lgt is false, the group is told that the one-minute drawing
                            // has finished.
                            TitleBarDataNotifyEventArgs notifyArgs = new TitleBarDataNotifyEventArgs { index = (int)TitleBarNotifyID.kNotify1MinFinish };
                            parent_group.FillTitleBarContent(null, this.GetType(), notifyArgs);
                        }
                        else
                        {
                            parent_group.FillTitleBarContent(null, this.GetType(), null);
                        }
                    }

                    candle_info candle = candle_instance.get_instance().get_candle_info(m_group_manager_id);

                    this.parent_canvas.axis_x.stick_interval = candle.interval_width;
                    this.parent_canvas.axis_x.stick_width = candle.point_width;
                    this.parent_canvas.grid_lines.stick_interval = candle.interval_width;
                    this.parent_canvas.grid_lines.stick_width = candle.point_width;
                    DateTime plot_select_time = new DateTime(1, 1, 1);

                    var pcount = visible_count(true);

                    var ret_pointlist = new main_column_series_data();
                    for (int plot_index = candle.m_plot_start_index; plot_index < candle.m_plot_start_index + pcount; ++plot_index)
                    {
                        if (plot_index > sorted_time.Count - 1 || plot_index < 0)
                            break;
                        if (plot_index >= 0)
                        {
                            var date_time = sorted_time[plot_index];
                            plot_select_time = date_time;

                            ret_pointlist.points.Add(new main_column_point(0,0,0, 0.0, date_time));
                        }
                    }

                    parent_canvas.axis_y.base_value = 0;
                    parent_canvas.axis_y.set_single_range(0, 0);
                    parent_canvas.axis_ya.base_value = 0;
                    parent_canvas.axis_ya.set_single_range(0, 0);
                    if (!Security.IsNullOrBad(_security))
                    {
                         this.parent_canvas.axis_y.unit_scale = this._security.Market.Info.ShareCountPerUnit;
                        this.parent_canvas.axis_ya.unit_scale = this._security.Market.Info.ShareCountPerUnit;
                    }

                    uint y_ratios = get_y_ratios();
                    parent_canvas.axes.x_ratios = Misc.average_layout(8u);
                    parent_canvas.axes.y_ratios = Misc.average_layout(y_ratios);
                    parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_ratios);
                    parent_canvas.grid_lines.x_ratios = Misc.average_layout(1u);
                    this.parent_canvas.axis_x.clear();
                    this.candle_volume_series.series_data = ret_pointlist;
                    return;
                }
                
                var is_need_request_data = false;
                int last_request_index = -1;
                DateTime cur_select_time = new DateTime(1, 1, 1);
                // Until a reply yields at least one value, every daily update issues a new request
                // rather than drawing.
                if (first_data_time == "0")
                {
                    is_need_request_data = true; 
                }
                DateTime last_time_before = new DateTime(1, 1, 1);
                if (is_need_request_data)
                {
                    
                    ZDMR_request(last_request_index);
                }
                else
                {
                    ReCalculateDicData(sorted_time, main_series_cache_dic);
                    // Redraws from the kdj_dic already held, without a network round trip; the
                    // title is then refreshed from the returned selection.
                    cur_select_time = GetSeriesData(sorted_time, ref last_time_before);
                    UpdateTitleData(last_time_before, cur_select_time);
                }
            }
        }


        /// <summary>
        /// Does nothing while the chart is hidden or the group's main security is missing or bad.
        /// It adopts the main series' security as this pack's own before the request. The query
        /// covers the twelve months before now, with both ends formatted as yyyyMMdd. Since the
        /// method is async void, callers do not wait for the reply, and handle_iwencai_inquery runs
        /// once the string arrives.
        /// </summary>
        public async void ZDMR_request(int index)
        {
            if (!this.parent_chart_navi.IsVisible)
                return;

            GroupGather main_serise_gather = null;

            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out main_serise_gather))
            {
                _security = main_serise_gather.main_serise.Security;
            }

            if (Security.IsNullOrBad(_security))
                return;
            var currentTime = DateTime.Now;
            var yearAgo = currentTime.AddMonths(-12);
            var zdmr_str = await Globals.HttpGetStringAsync($"http://zx.10jqka.com.cn/hsgt/shareinfo/getdata/?stockcode={_security.Code}&id=3&startdate={yearAgo.ToString("yyyyMMdd")}&enddate={currentTime.ToString("yyyyMMdd")}", false);


            handle_iwencai_inquery(zdmr_str);
        }

        /// <summary>
        /// Clears the drawing and kdj_dic before parsing, so a reply that fails to parse leaves an
        /// empty chart. The root must have "errorcode" and "result" properties, or GetProperty
        /// throws. Any exception thrown while parsing or redrawing is caught and ends the method
        /// with no further update.
        /// </summary>
        public void handle_iwencai_inquery(string str_reply)
        {
            ClearReDraw();
            kdj_dic.Clear();
            try
            {
                using (JsonDocument json_search = JsonDocument.Parse(str_reply))
                {
                    JsonElement json_reply = json_search.RootElement;
                    JsonElement jsonErrorCode = json_reply.GetProperty("errorcode");

                    JsonElement jsonChartResult = json_reply.GetProperty("result");

                    // Each property name of "result" is a yyyyMMdd date. Its value is an object
                    // whose property values are numeric strings. Each non-empty, non-NaN inner
                    // value overwrites the last, so the last such value read for a date is the one
                    // kept.
                    foreach (JsonProperty jsonOhcl in jsonChartResult.EnumerateObject())
                    {
                        DateTime date_time = DateTime.ParseExact(jsonOhcl.Name, "yyyyMMdd", CultureInfo.CurrentCulture);// 从Name属性中获取
                        foreach (JsonProperty jsonOhclKeyValue in jsonOhcl.Value.EnumerateObject())
                        {
                            var key = jsonOhclKeyValue.Value.ToString();
                            double flow_value = double.NaN;
                            if (!string.IsNullOrEmpty(key))
                            {
                                // Parsed with the invariant culture so the decimal point is read
                                // the same on any locale; the date above is parsed with the
                                // current culture.
                                flow_value = Convert.ToDouble(key, CultureInfo.InvariantCulture);
                                if (!double.IsNaN(flow_value))
                                    kdj_dic[date_time] = flow_value;

                            }

                        }

                    }
                    // first_data_time is set only when at least one value was stored; an empty
                    // result keeps it at "0", so the next daily update requests again.
                    if (kdj_dic.Count > 0)
                    {
                        var key_copy = kdj_dic.Keys.ToList();
                        first_data_time = key_copy[0].ToString("yyyyMMdd");
                    }

                    {
                        ChartGroupWidget parent_group = Helpers.get_nearest_parent_with_type<ChartGroupWidget>(parent_chart_navi);

                        GroupGather main_serise_gather = null;

                        if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out main_serise_gather))
                        {
                            var sorted_time = new List<DateTime>(main_serise_gather.main_serise.group_main_series_cache_dic.Keys);
                            DateTime last_time_before = new DateTime(1, 1, 1);
                            // While the user is tracking the cross line over the group, the redraw
                            // leaves the title alone, and the title update below is skipped for
                            // the same condition.
                            skip_series_title = parent_group.IsMouseOver && parent_group.menu_is_show_cross_line;
                            DateTime cur_select_time;
                            try
                            {
                                cur_select_time = GetSeriesData(sorted_time, ref last_time_before);
                            }
                            finally
                            {
                                skip_series_title = false;
                            }
                            if (!parent_group.IsMouseOver || parent_group.menu_is_show_cross_line == false)
                                UpdateTitleData(last_time_before, cur_select_time);

                        }
                    }
                }
            }
            catch (Exception e)
            {

            }
        }


        /// <summary>
        /// Copies each reply row's fields into the main series cache entry for the same date,
        /// skipping the date field itself. Rows whose date does not parse as yyyyMMdd, or is not
        /// already in the cache, are dropped. first_data_time is taken from the first row, so a
        /// non-empty reply marks the data as loaded.
        /// </summary>
        public void on_ZDMR_replied(CandleReplyDataV2 reply)
        {
            GroupGather main_serise_gather = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out main_serise_gather))
            {
                if (main_serise_gather.main_serise.group_main_series_cache_dic == null)
                    return;
            }
            else
                return;

            if (reply.data.Count <= 0)
                return;

            first_data_time = reply.data[0][QuoteFields.date_time].ValueAsString();
            foreach (Dictionary<Field, FieldValue> kv in reply.data)
            {
                DateTime date_time;
                if (DateTime.TryParseExact(kv[QuoteFields.date_time].ValueAsString(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date_time))
                {
                    Dictionary<Field, FieldValue> find = null;
                    if (main_serise_gather.main_serise.group_main_series_cache_dic.TryGetValue(date_time, out find))
                    {
                        foreach (KeyValuePair<Field, FieldValue> kv_value in kv)
                        {
                            if (kv_value.Key.FieldID == QuoteFields.date_time.FieldID)
                                continue;

                            main_serise_gather.main_serise.group_main_series_cache_dic[date_time][kv_value.Key] = kv_value.Value;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// DateTime(1,1,1) is the no-selection value from GetSeriesData, and any year before 1500
        /// clears the title. Nothing is written when kdj_dic is empty. A date with a value shows
        /// the label and the net text, coloured rise for zero or more and fall below zero. A date
        /// without a value shows a latest-day notice if it is the main series' last date, and
        /// otherwise a no-data notice.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (select_time.Year < 1500)
            {
                this.parent_chart_Widget.FillTitleBarContent(null, this.GetType(), null);
                return;
            }
            if (kdj_dic.Count() > 0)
            {
                var cur_time = select_time;
                double kdj = 0;
                if (kdj_dic.TryGetValue(cur_time, out kdj))
                {
                    var net_text = "净"+(kdj >= 0 ? "买入" : "卖出") + get_number(kdj);
                    // The title is cleared first and then filled, so text from the previous
                    // selection never lingers.
                    this.parent_chart_Widget.FillTitleBarContent(null, this.GetType(), null);
                    var list_summary = new List<summary_value>();
                    list_summary.Add(new summary_value("陆股通资金  ", BrushKeys.Gray8, SeriesMark.Mark_None, "", "", false));
                    list_summary.Add(new summary_value(net_text, kdj >= 0? BrushKeys.DataRise : BrushKeys.DataFall, SeriesMark.Mark_None, "", "", false));
                    this.parent_chart_Widget.FillTitleBarContent(list_summary, this.GetType(), null);
                }
                else
                {
                    GroupGather main_serise_gather = null;

                    if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out main_serise_gather))
                    {
                        if (main_serise_gather.main_serise.group_main_series_cache_dic.Count > 0)
                        {
                            // The last key of the sorted main series cache is its newest date;
                            // only that date gets the latest-day notice instead of the no-data
                            // notice.
                            var keys = main_serise_gather.main_serise.group_main_series_cache_dic.Last().Key;
                            if (keys.CompareTo(cur_time) == 0)
                            {
                                var latest_note = new List<summary_value>();
                                latest_note.Add(new summary_value("陆股通资金  ", BrushKeys.Gray8, SeriesMark.Mark_None, "", "", false));
                                latest_note.Add(new summary_value("当日最新持仓数据，次日8:00更新", BrushKeys.C1, SeriesMark.Mark_None, "", "", false));
                                this.parent_chart_Widget.FillTitleBarContent(latest_note, this.GetType(), null);
                                return;
                            }
                        }
                    }

                    var curms = new List<summary_value>();
                    curms.Add(new summary_value("陆股通持股  ", BrushKeys.Gray8, SeriesMark.Mark_None, "", "", false));
                    curms.Add(new summary_value("当日无陆股通资金数据", BrushKeys.C1, SeriesMark.Mark_None, "", "", false));
                    this.parent_chart_Widget.FillTitleBarContent(curms, this.GetType(), null);
                }
            }

        }

        /// <summary>
        /// Formats the absolute value: units of hundred million (亿) above 1e8, ten thousand (万)
        /// above 1e4, and otherwise the raw number. For example, 2.5e8 gives "2.50亿", 1.2e13 gives
        /// "120000亿", and 35000 gives "3.5万". The checks are strict, so exactly 1e8 gives "10000万",
        /// and 800 gives "800".
        /// </summary>
        string get_number(double value)
        {
            if (value < 0)
            {
                value = 0 - value;
            }

            double val = value / 100000000;
            string value_str = "0";
            if (val > 1)
            {
                // From 10000 hundred-million units upward, decimals are dropped to keep the text
                // short.
                value_str = (val >= 10000 ? val.ToString("F0") : val.ToString("F2")) + "亿";
            }
            else
            {
                val = value / 10000;
                value_str = val > 1 ? Math.Round(val, 2) + "万" : value.ToString();
            }
            return $"{value_str}";
        }


        /// <summary>
        /// The series data is nulled before the base clear, and the title bar content is emptied
        /// afterward, so no stale columns or text remain.
        /// </summary>
        public override void ClearReDraw()
        {
            this.candle_volume_series.series_data = null;
            base.ClearReDraw();
            this.parent_chart_Widget.FillTitleBarContent(null, this.GetType(), null);
        }

        /// <summary>
        /// Mirrors UpdateTitleData for the mouse position. The text goes in each pair's key, and
        /// the summary_value carries only a blank string and the colour. An empty kdj_dic yields an
        /// empty list, not a no-data message.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime cur_mouse_x_date_time, DateTime before_time)
        {
            if (kdj_dic.Count <= 0)
            {
                return new List<KeyValuePair<string, summary_value>>();
            }

            if (kdj_dic.ContainsKey(cur_mouse_x_date_time))
            {
                
                var net_flow = kdj_dic[cur_mouse_x_date_time];
                var net_text = "净" + (net_flow >= 0 ? "买入" : "卖出") + get_number(net_flow);
                return new List<KeyValuePair<string, summary_value>>
                {
                    new KeyValuePair<string, summary_value>("陆股通资金  ",new summary_value(" ",BrushKeys.Gray8, SeriesMark.Mark_None, "", "",false)),
                    new KeyValuePair<string, summary_value>(net_text,new summary_value(" ",net_flow >= 0? BrushKeys.DataRise : BrushKeys.DataFall, SeriesMark.Mark_None, "", "",false)),
                };
            }
            else
            {
                GroupGather main_serise_gather = null;

                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out main_serise_gather))
                {
                    if (main_serise_gather.main_serise.group_main_series_cache_dic.Count > 0)
                    {
                        var keys = main_serise_gather.main_serise.group_main_series_cache_dic.Last().Key;
                        if (keys.CompareTo(cur_mouse_x_date_time) == 0)
                        {
                            return new List<KeyValuePair<string, summary_value>>
                            {
                                new KeyValuePair<string, summary_value>("陆股通资金  ",new summary_value(" ",BrushKeys.Gray8, SeriesMark.Mark_None, "", "",false)),
                                new KeyValuePair<string, summary_value>("当日最新持仓数据，次日8:00更新",new summary_value(" ",BrushKeys.C1, SeriesMark.Mark_None, "", "",false)),
                            };
                        }
                    }
                }

                return new List<KeyValuePair<string, summary_value>>
                {
                    new KeyValuePair<string, summary_value>("陆股通资金  ",new summary_value(" ",BrushKeys.Gray8, SeriesMark.Mark_None, "", "",false)),
                    new KeyValuePair<string, summary_value>("当日无陆股通资金数据",new summary_value(" ",BrushKeys.C1, SeriesMark.Mark_None, "", "",false)),
                };
            }
        }

        /// <summary>
        /// Resetting first_data_time to "0" makes the next daily update fetch again instead of
        /// redrawing from the emptied dictionary.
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
            return new List<int>() { 1 };
        }

        public override List<int> get_default_show()
        {
            return new List<int>() { 1 };
        }

        public override List<string> get_default_color()
        {
            return new List<string>() { "7"};
        }

        /// <summary>
        /// Accepts exactly one parameter within the range in list_min_max, so with the shown table
        /// only values from 1 to 100 pass.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count == 1)
            {
                if (load_list_param[0] >= list_min_max[0].Key && load_list_param[0] <= list_min_max[0].Value)
                {
                    return true;
                }
            }
            return false;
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
