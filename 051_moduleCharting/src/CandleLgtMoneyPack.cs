/*
 * Draws a daily column chart of one security's net flow amounts in a slave chart panel that
 * follows a group's main candle series. UpdateSeriseFromMainSeries is the entry point. On
 * non-daily periods it draws zero-height placeholder columns. Otherwise it either sends an HTTP
 * request for the last twelve months of values or, once data is held, redraws from the cached
 * kdj_dic. The reply handler parses the JSON result into kdj_dic keyed by date, then GetSeriesData
 * lines those values up with the main series' dates for the visible window and sets the axis
 * range. UpdateTitleData and summary_from_position turn the value at a chosen date into net buy or
 * net sell text for the title bar and the crosshair summary.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;


using Weldalio.Sdk;
using ReplyData = Weldalio.Sdk.ReplyData;

using System.Globalization;
using System.Linq;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Policy;
using Weldalio.Sdk.Quotes;
using Weldalio.Core;

namespace Module.Charting
{
    public class CandleLgtMoneyPack : CandleBasePack
    {
        /// <summary>
        /// Returns null instead of a field list, so this pack asks for no extra quote fields by id.
        /// </summary>
        public override List<Field> get_need_request_data_ids()
        {
            return null;
        }

        private readonly List<Field> request_fields = new List<Field>() { };

        protected Requestor ZDMR_requestor;
        private double pre_mouse_x = 0;
        private bool skip_series_title = false;

        /// <summary>
        /// The single column series this pack owns; GetSeriesData and the non-daily branch replace
        /// its series_data, and ClearReDraw sets it to null.
        /// </summary>
        column_series candle_volume_series = new column_series();
        Dictionary<DateTime, double> all_ZDMR = new Dictionary<DateTime, double>();
        /// <summary>
        /// Acts as a "nothing loaded yet" flag: while it equals "0", UpdateSeriseFromMainSeries
        /// sends a new request instead of redrawing from kdj_dic. A reply that yields at least one
        /// value moves it off "0", and ClearDataCache puts it back.
        /// </summary>
        string first_data_time = "0";
        object lock_obj = new object();
        /// <summary>
        /// Net amount per trading date, filled only by the HTTP reply handler and read by drawing,
        /// title and crosshair code; dates with no value are absent, not stored as NaN.
        /// </summary>
        Dictionary<DateTime, double> kdj_dic = new Dictionary<DateTime, double>();
        /// <summary>
        /// One inclusive range per parameter; with a single pair, is_param_correct accepts one
        /// value from 1 to 100.
        /// </summary>
        List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>() { new KeyValuePair<int, int>(1, 100) };

        /// <summary>
        /// Adds the column series to the canvas and marks the x axis, series and grid lines as
        /// slave family, so this panel's layout follows the main chart rather than driving it.
        /// </summary>
        public CandleLgtMoneyPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            this.parent_chart_navi = chart_navi;
            this.parent_canvas.axis_y.show_unit = true;
            parent_canvas.axis_ya.show_unit = true;
            this.parent_canvas.add_series(candle_volume_series, true);
            this.parent_canvas.axis_x.family = chart_family.chart_family_slave;
            this.candle_volume_series.family = chart_family.chart_family_slave;
            this.parent_canvas.grid_lines.family = chart_family.chart_family_slave;
            m_group_manager_id = group_manager_id;
            this._is_main_serise_in_group = is_main_series_in_group;
            // On resize, the base redraw runs with is_lastest_update true; the override call right
            // after returns at once for that flag, so a resize never triggers a new request.
            this.parent_canvas.SizeChanged += (sender, e) =>
            {
                if (this.parent_canvas.IsVisible)
                {
                    base.UpdateSeriseFromMainSeries(true);
                    UpdateSeriseFromMainSeries(true);
                }
            };
        }
        /// <summary>
        /// Cache size and date list both come from kdj_dic, so they are zero or empty until a reply
        /// has been parsed.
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
        /// Left empty: values come ready-made from the reply, so nothing is recomputed from the
        /// main series cache.
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
           
        }
        /// <summary>
        /// Walks the visible window of sorted_time, starting at m_plot_start_index, and emits one
        /// column per bar. Bars without a kdj_dic entry get NaN columns, which keeps positions
        /// aligned with the main chart. Returns the last visible bar's time and sets
        /// last_time_before through the ref argument.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time,ref DateTime last_time_before)
        {
            column_series_data series_data = new column_series_data();
            candle_info data = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            series_data.stick_interval = data.interval_width;
            series_data.stick_width = data.point_width;

            this.parent_canvas.axis_x.stick_interval = data.interval_width;
            this.parent_canvas.axis_x.stick_width = data.point_width;

            this.parent_canvas.grid_lines.stick_interval = data.interval_width;
            this.parent_canvas.grid_lines.stick_width = data.point_width;

            DateTime last_data_time = new DateTime(1, 1, 1);

            // Both bounds start at 0, so the y range always includes zero: all-positive values
            // give a range from 0 up to 1.05 times the largest value.
            double max_r = 0;
            double min_r = 0;
            bool has_data = false;

            int count = visible_count(true);
            int i = 0;

            for (i = data.m_plot_start_index; i < data.m_plot_start_index + count; ++i)
            {
                // Stops at the end of the main series dates; a start index past the end yields no
                // points and leaves last_data_time at the year-1 sentinel.
                if (i > sorted_time.Count - 1 || i < 0)
                {
                    break;
                }
                DateTime key_time = sorted_time[i];
                last_data_time = key_time;
                if (kdj_dic.ContainsKey(key_time))
                {
                    // Overwritten on every bar that has data, so it ends as the date just before
                    // the last visible bar with data; the first bar clamps to index 0 instead of
                    // reading index -1.
                    last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];

                    var K_value = kdj_dic[key_time];
                    series_data.points.Add(new column_point(0.0, K_value, 0.0, 0.0, key_time));
                    if (K_value > max_r)
                    {
                        max_r = K_value;
                    }
                    if (K_value < min_r)
                    {
                        min_r = K_value;
                    }
                    has_data = true;
                }
                else
                {
                    series_data.points.Add(new column_point(Double.NaN, Double.NaN, 0.0, 0.0, key_time));
                }
            }
            
            parent_canvas.axis_y.base_value = 0;
            // Pads both ends by about 5%: for example min -2e8 and max 5e8 give a range of roughly
            // -2.1e8 to 5.25e8.
            parent_canvas.axis_y.set_single_range( min_r * 1.05f, max_r * 1.05f);
            this.parent_canvas.axis_ya.base_value = 0;
            this.parent_canvas.axis_ya.set_single_range(min_r * 1.05f, max_r * 1.05f);
            if (!_security.IsBad)
            {
                // Values are drawn unscaled here, unlike the non-daily branch, which applies the
                // profile's volume unit.
                this.parent_canvas.axis_y.unit_scale = 1;
                this.parent_canvas.axis_ya.unit_scale = 1;
            }
            // Calculates number of sticks contains price value and do layout.
            uint y_ratios_count = get_y_ratios();
            this.parent_canvas.axes.x_ratios =  Misc.average_layout(8);
            this.parent_canvas.axes.y_ratios = Misc.average_layout(y_ratios_count);
            this.parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_ratios_count);
            this.parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);

            this.parent_canvas.axis_x.clear();
            candle_volume_series.series_data = series_data;
            // With no data in the window, the title is filled with null content and notify index
            // 1. Otherwise the title is updated unless a crosshair is showing, which the reply
            // handler signals through skip_series_title.
            if (!has_data)
            {
                // 填充解读
                TitleBarDataNotifyEventArgs notify_arg = new TitleBarDataNotifyEventArgs();
                notify_arg.index = 1;
                parent_chart_Widget.FillTitleBarContent(null, GetType(), notify_arg);
            }
            else if (!skip_series_title)
            {
                this.UpdateTitleData(last_time_before, last_data_time);
            }
            return last_data_time;
        }

        /// <summary>
        /// A true is_lastest_update returns at once. Nothing happens when the group id is not
        /// registered, and an empty main cache clears the chart. Non-daily periods get
        /// placeholders; daily periods request data while first_data_time is "0" and otherwise
        /// redraw from kdj_dic.
        /// </summary>
        public override void UpdateSeriseFromMainSeries(bool is_lastest_update, bool is_need_re_cal = false, bool is_test_mode = false)
        {
            if (is_lastest_update)
            {
                return;
            }
            GroupGather gather = null;
            // 当前组合中有，选股结果所有左右数据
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
                    chart_group_Widget group_chart = Helpers.get_nearest_parent_with_type<chart_group_Widget>(parent_chart_navi);

                    List<DateTime> sorted_time = dic.Keys.ToList();
                    // Any period other than day draws a blank panel: one zero-height column per
                    // visible bar with a zero y range and an emptied title, so the x positions
                    // still match the main chart.
                    if (candle_period != Periods.day)
                    {//陆股通 没有分钟
                        this.parent_canvas.grid_lines.y_ratios = Misc.average_layout(get_y_ratios());
                        ClearReDraw();
                        if (group_chart != null)
                        {
                            group_chart.FillTitleBarContent(null, GetType(), null);
                        }
                        candle_info data = candle_instance.get_instance().get_candle_info(m_group_manager_id);
                        this.parent_canvas.axis_x.stick_interval = data.interval_width;
                        this.parent_canvas.axis_x.stick_width = data.point_width;
                        this.parent_canvas.grid_lines.stick_interval = data.interval_width;
                        this.parent_canvas.grid_lines.stick_width = data.point_width;
                        DateTime last_data_time = new DateTime(1, 1, 1);
                        int count = visible_count(true);
                        main_column_series_data series_data = new main_column_series_data();
                        for (int i = data.m_plot_start_index; i < data.m_plot_start_index + count; ++i)
                        {
                            if (i > sorted_time.Count - 1 || i < 0)
                            {
                                break;
                            }
                            DateTime key_time = sorted_time[i];
                            series_data.points.Add(new main_column_point(0.0, 0.0, 0.0, 0.0, key_time));
                        }
                        parent_canvas.axis_y.base_value = 0;
                        parent_canvas.axis_y.set_single_range(0.0, 0.0);
                        this.parent_canvas.axis_ya.base_value = 0;
                        this.parent_canvas.axis_ya.set_single_range(0.0, 0.0);
                        if (!_security.IsBad)
                        {
                            // Uses the security's volume unit on the y axis, unlike the daily
                            // path, which uses a unit scale of 1.
                            this.parent_canvas.axis_y.unit_scale = _security.profile.volume_unit;
                            this.parent_canvas.axis_ya.unit_scale = _security.profile.volume_unit;
                        }
                        uint y_ratios_count = get_y_ratios();
                        this.parent_canvas.axes.x_ratios = Misc.average_layout(8);
                        this.parent_canvas.axes.y_ratios = Misc.average_layout(y_ratios_count);
                        this.parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_ratios_count);
                        this.parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);

                        this.parent_canvas.axis_x.clear();
                        candle_volume_series.series_data = series_data;
                        return;
                    }
                    // request_index stays -1 and select_key is never read; ZDMR_request does not
                    // use its index argument.
                    bool is_need_request = false;
                    int request_index = -1;
                    DateTime select_key = new DateTime(1, 1, 1);
                  
                    if (first_data_time == "0")
                    {
                        is_need_request = true;
                    }
                    //获取数据
                    DateTime last_time_before = new DateTime(1, 1, 1);
                    if (is_need_request)
                    {
                        // Only sends the request; the chart is drawn later by the reply handler,
                        // not here.
                        ZDMR_request(request_index);
                    }
                    else
                    {
                        // ReCalculateDicData does nothing, so this path simply redraws the cached
                        // kdj_dic against the current main series dates and refreshes the title.
                        ReCalculateDicData(sorted_time, dic);
                        DateTime last_data_time = this.GetSeriesData(sorted_time, ref last_time_before);
                        this.UpdateTitleData(last_time_before, last_data_time);
                    }

                }
            }
        }
        /// <summary>
        /// Builds and sends the HTTP request for the group's main security. It takes _security from
        /// the group's main series first, so the request always follows the security currently
        /// shown. Returns early when the chart is hidden or the security is bad; first_data_time
        /// then stays "0", so the next update tries again.
        /// </summary>
        public void ZDMR_request(int index)
        {
            if (!this.parent_chart_navi.IsVisible)
            {
                return;
            }
            GroupGather gather = null;
            // 当前组合中有，选股结果所有左右数据
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gather))
            {
                _security = gather.main_serise.security;
            }

            if (_security.IsBad)
                return;
            DateTime now = DateTime.Now;
            // The window runs from twelve months before now up to today, and both ends are
            // formatted as yyyyMMdd for the query string.
            DateTime before_half_year = now.AddMonths(-12);
            string data_url = string.Format("http://zx.10jqka.com.cn/hsgt/shareinfo/getdata/?stockcode={0}&id=3&startdate={1}&enddate={2}", _security.code, before_half_year.ToString("yyyyMMdd"), now.ToString("yyyyMMdd"));
            Weldalio.Sdk.Quotes.http_RequestArgs input_request = new Weldalio.Sdk.Quotes.http_RequestArgs(data_url);
            Requestor requestor = DataService.Current.Provider.SendRequest(input_request);
            // Success and failure handlers are attached after sending; both clear the chart first,
            // so stale columns never stay on screen once a reply arrives.
            requestor.DoneUI(handle_iwencai_inquery);
            requestor.FailUI(handle_iwencai_inquery_failed);
        }
        /// <summary>
        /// Parses the reply JSON and redraws. Each property under "result" is a yyyyMMdd date whose
        /// nested property values are converted to doubles; when several convert for one date, the
        /// later one overwrites kdj_dic[date]. Any exception, such as a malformed date or a
        /// non-numeric value, ends up in the empty catch, leaving kdj_dic with whatever was parsed
        /// before it and skipping the redraw.
        /// </summary>
        public void handle_iwencai_inquery(Requestor requestor, ReplyData data)
        {
            GC_Timer_Instance.GetInstance().AddNewRequest(requestor);
            ClearReDraw();
            {
                // Cleared before parsing, so a reply fully replaces earlier data rather than
                // merging with it.
                kdj_dic.Clear();
                dynamic obj = data;
                try
                {
                    JObject o = JObject.Parse(obj.data);
                    var error_code = o["errorcode"];
                    foreach (JToken child in o["result"].Children())
                    {
                        if (child is JProperty)
                        {
                            DateTime date = DateTime.ParseExact((child as JProperty).Name, "yyyyMMdd", CultureInfo.CurrentCulture);
                            foreach (var value_ in child.Values())
                            {
                                if (value_ is JProperty)
                                {
                                    string all_value = (value_ as JProperty).Value.ToString();
                                    double value = double.NaN;
                                    if (!string.IsNullOrEmpty(all_value))
                                    {
                                        value = Convert.ToDouble(all_value);
                                        if (!double.IsNaN(value))
                                        {
                                            kdj_dic[date] = value;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Only a non-empty result moves first_data_time off "0"; an empty result
                    // leaves it there, so the next update requests again.
                    if (kdj_dic.Count > 0)
                    {
                        List<DateTime> sorted_time = kdj_dic.Keys.ToList();
                        first_data_time = sorted_time[0].ToString("yyyyMMdd");
                    }
                    chart_group_Widget group_chart = Helpers.get_nearest_parent_with_type<chart_group_Widget>(parent_chart_navi);
                    // 当前组合中有，选股结果所有左右数据
                    GroupGather gather = null;
                    if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gather))
                    {
                        List<DateTime> sorted_time = gather.main_serise.group_main_series_cache_dic.Keys.ToList();
                        DateTime last_time_before = new DateTime(1, 1, 1);
                        // While the mouse is over the group chart with the crosshair on, title
                        // updates inside GetSeriesData are suppressed so the crosshair's own title
                        // is not overwritten; the finally block resets the flag even if drawing
                        // throws.
                        skip_series_title = group_chart.IsMouseOver && group_chart.menu_is_show_cross_line;
                        DateTime last_data_time;
                        try
                        {
                            last_data_time = this.GetSeriesData(sorted_time, ref last_time_before);
                        }
                        finally
                        {
                            skip_series_title = false;
                        }
                        if ((!group_chart.IsMouseOver) || (!group_chart.menu_is_show_cross_line))//鼠标移出界面，或者显示当前价格 
                        {
                            this.UpdateTitleData(last_time_before, last_data_time);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        public void handle_iwencai_inquery_failed(Weldalio.Sdk.Requestor requestor, Weldalio.Sdk.FailData data)
        {
            {
                ClearReDraw();
            }
        }

        /// <summary>
        /// Merges a candle reply into the group's main series cache. For each row whose date parses
        /// as yyyyMMdd and already exists in the cache, every field except date_time is copied onto
        /// that date's entry. Rows with other dates are ignored, and an empty reply changes
        /// nothing, not even first_data_time.
        /// </summary>
        public void on_ZDMR_replied(ReplyData data)
        {
            // 当前组合中有，选股结果所有左右数据
            GroupGather gather = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gather))
            {
                if (gather.main_serise.group_main_series_cache_dic != null)
                {
                    Weldalio.Sdk.Quotes.CandleReplyData candle_data = data as Weldalio.Sdk.Quotes.CandleReplyData;
                    if (candle_data.data.Count <= 0)
                    {
                        return;
                    }
                    // Stores the first row's raw date string, which moves first_data_time off "0"
                    // just as a parsed HTTP reply does.
                    first_data_time = candle_data.data[0][QuoteFields.date_time].ValueAs<string>();
                    foreach (var item in candle_data.data)
                    {
                        DateTime key_time = new DateTime();
                        if (DateTime.TryParseExact(item[QuoteFields.date_time].ValueAs<string>(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out key_time))
                        {
                            Dictionary<Field, FieldValue> value;
                            if (gather.main_serise.group_main_series_cache_dic.TryGetValue(key_time, out value))
                            {

                                foreach (KeyValuePair<Field, FieldValue> pairs in item)
                                {
                                    if (pairs.Key.id != QuoteFields.date_time.id)
                                    {
                                        gather.main_serise.group_main_series_cache_dic[key_time][pairs.Key] = pairs.Value;
                                    }
                                }

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A year below 1500 marks the DateTime(1,1,1) sentinel used for "no bar", and the title is
        /// emptied. When kdj_dic is empty the title is left as it was.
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
                DateTime key_time = select_time;
                double data = 0;
                if (kdj_dic.TryGetValue(key_time, out data))
                {
                    List<string> text_list = new List<string>();
                    // The sign picks the buy or sell wording and the colour, while get_number
                    // formats the magnitude; for example -56789 becomes the sell wording with
                    // "5.68万".
                    string str_L = "净" + (data>=0?"买入":"卖出") + get_number(data);
                    parent_chart_Widget.FillTitleBarContent(null, GetType(), null);

                    List<summary_value> content = new List<summary_value>();
                    content.Add(new summary_value("陆股通资金  ", "Brush.SecurityName", SeriesMark.none, ""));
                    content.Add(new summary_value(str_L, data >= 0 ? "Brush.Rise" : "Brush.Fall", SeriesMark.none, ""));
                    parent_chart_Widget.FillTitleBarContent(content, GetType(), null);
                }
                else
                {
                    // 当前组合中有，选股结果所有左右数据
                    GroupGather gather = null;
                    if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gather))
                    {
                        if (gather.main_serise.group_main_series_cache_dic.Count > 0)
                        {
                            // SortedDictionary orders by date, so Last() is the newest bar; only
                            // that bar gets the "latest holding data, updated next day" note
                            // instead of the no-data note.
                            if (gather.main_serise.group_main_series_cache_dic.Last().Key.CompareTo(key_time) == 0)
                            {
                                List<summary_value> content1 = new List<summary_value>();
                                content1.Add(new summary_value("陆股通资金  ", "Brush.SecurityName", SeriesMark.none, ""));
                                content1.Add(new summary_value("当日最新持仓数据，次日8:00更新", "Brush.TextHighlight", SeriesMark.none, ""));
                                parent_chart_Widget.FillTitleBarContent(content1, GetType(), null);
                                return;
                            }
                        }
                    }
                    List<summary_value> content = new List<summary_value>();
                    content.Add(new summary_value("陆股通持股  ", "Brush.SecurityName", SeriesMark.none, ""));
                    content.Add(new summary_value("当日无陆股通资金数据", "Brush.TextHighlight", SeriesMark.none, ""));
                    parent_chart_Widget.FillTitleBarContent(content, GetType(), null);
                }
            }
        }
        /// <summary>
        /// Formats the magnitude of a value with a Chinese unit suffix. Above 1e8 it divides by 1e8
        /// and appends 亿, with two decimals, or none from 1e12 upward. Above 1e4 it divides by 1e4,
        /// rounds to two places and appends 万; anything smaller is printed plain.
        /// </summary>
        private string get_number(double value)
        {
            bool is_negative = false;
            if (value < 0)
            {
                // The sign is dropped here; the result is always the magnitude, and callers show
                // the direction through the buy or sell wording.
                value = -value;
            }
            double temp = value / 100000000;
            string result = "0";

            // The test is strict: exactly 1e8 gives temp 1, falls through and prints "10000万";
            // 123456789 gives "1.23亿".
            if (temp > 1)
            {
                result = (temp >= 10000 ? temp.ToString("F0") : temp.ToString("F2")) + "亿";
                return result;
            }
            temp = value / 10000;
            result = (temp > 1) ? Math.Round(temp, 2) + "万" : value.ToString();
            if (is_negative)
            {
                result = "-" + result;
            }
            return result;
        }
        /// <summary>
        /// Clears this pack's series and title as well as whatever the base class clears; both
        /// reply handlers call it before redrawing.
        /// </summary>
        public override void ClearReDraw()
        {
            this.candle_volume_series.series_data = null;
            base.ClearReDraw();
            parent_chart_Widget.FillTitleBarContent(null, GetType(), null);
        }
        /// <summary>
        /// Returns the crosshair summary at the hovered date as key/value pairs whose visible text
        /// sits in the key, with " " as the summary text. It returns an empty list when no data is
        /// loaded. Otherwise it returns a net buy or sell line, the latest-day note for the newest
        /// main series bar, or the no-data note.
        /// </summary>
        public override List<KeyValuePair<string, Weldalio.Sdk.summary_value>> summary_from_position(DateTime cur_mouse_x_date_time, DateTime before_time)
        {
            if (kdj_dic.Count <= 0)
            {
                return new List<KeyValuePair<string, Weldalio.Sdk.summary_value>>() { };
            }
            if (kdj_dic.ContainsKey(cur_mouse_x_date_time))
            {
                var data = kdj_dic[cur_mouse_x_date_time];
                string str_L = "";
                str_L = "净"+ (data >= 0 ? "买入" : "卖出")+ get_number(data);
                return new List<KeyValuePair<string, Weldalio.Sdk.summary_value>>() {
                        new KeyValuePair<string, Weldalio.Sdk.summary_value>("陆股通资金  ",new Weldalio.Sdk.summary_value(" ","Brush.SecurityName",SeriesMark.none,"")),
                        new KeyValuePair<string, Weldalio.Sdk.summary_value>(str_L,new Weldalio.Sdk.summary_value(" ",data >= 0 ? "Brush.Rise" : "Brush.Fall",SeriesMark.none,"")),
                    };
            }
            else
            {
                // 当前组合中有，选股结果所有左右数据
                GroupGather gather = null;
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gather))
                {
                    if (gather.main_serise.group_main_series_cache_dic.Count > 0)
                    {
                        if (gather.main_serise.group_main_series_cache_dic.Last().Key.CompareTo(cur_mouse_x_date_time) == 0)
                        {
                            return new List<KeyValuePair<string, Weldalio.Sdk.summary_value>>() {
                                new KeyValuePair<string, Weldalio.Sdk.summary_value>("陆股通资金  ",new Weldalio.Sdk.summary_value(" ","Brush.SecurityName",SeriesMark.none,"")),
                                new KeyValuePair<string, Weldalio.Sdk.summary_value>("当日最新持仓数据，次日8:00更新",new Weldalio.Sdk.summary_value(" ","Brush.TextHighlight",SeriesMark.none,"")),
                            };
                        }
                    }
                }
                return new List<KeyValuePair<string, Weldalio.Sdk.summary_value>>() {
                     new KeyValuePair<string, Weldalio.Sdk.summary_value>("陆股通资金  ",new Weldalio.Sdk.summary_value(" ","Brush.SecurityName",SeriesMark.none,"")),
                        new KeyValuePair<string, Weldalio.Sdk.summary_value>("当日无陆股通资金数据",new Weldalio.Sdk.summary_value(" ","Brush.TextHighlight",SeriesMark.none,"")),
                    };
            }


        }

        /// <summary>
        /// Resetting first_data_time to "0" makes the next daily update send a fresh request
        /// instead of redrawing from the emptied kdj_dic.
        /// </summary>
        public override void ClearDataCache()
        {
            kdj_dic.Clear();
            all_ZDMR.Clear();
            first_data_time = "0";
        }

        public override void move_to_first_point(bool is_first)
        {
            return;
        }

        public override String pack_name
        {
            get { return "陆股通资金"; }
        }

        public override String display_name
        {
            get
            {
                return "陆股通资金";
            }
        }

        public override List<int> get_default_param()
        {
            return new List<int>() { 1};
        }
        public override List<int> get_default_show()
        {
            return new List<int>() { 1};
        }
        public override List<string> get_default_color()
        {
            return new List<string>() {  "7"};
        }
        /// <summary>
        /// Accepts only a single-parameter list inside list_min_max's range: [1] and [100] pass,
        /// while [0], [101] and [1, 2] fail.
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
            return new List<string>() { "主力买卖均值"};
        }
    }
}
