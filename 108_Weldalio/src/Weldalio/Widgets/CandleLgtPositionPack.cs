/*
 * Draws a column sub-chart of daily holding figures for the chart group's main security. The
 * figures are fetched over HTTP as JSON and kept in kdj_dic, keyed by date. Updates enter through
 * UpdateSeriseFromMainSeries and go on to UpdateLgtData. On non-daily periods that draws empty
 * placeholder columns; on the daily period it either starts ZDMR_request, while first_data_time
 * still holds the sentinel "0", or rebuilds the columns from cached data through GetSeriesData.
 * handle_iwencai_inquery parses the reply, fills kdj_dic, records first_data_time and redraws,
 * while UpdateTitleData and summary_from_position turn the entry at a hovered date into title-bar
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.Core;
using Weldalio.Api.Quotes;
using Newtonsoft.Json;
using System.Globalization;
using System.Text.Json;
namespace Weldalio.Widgets
{
    public class CandleLgtPositionPack : CandleBasePack
    {
        private double pre_mouse_x;

        readonly List<QuoteField> request_fields = new List<QuoteField>();

        /// <summary>
        /// The only series this pack draws; its data is replaced on every redraw and set to null by
        /// ClearReDraw.
        /// </summary>
        column_series candle_volume_series = new column_series();

        /// <summary>
        /// Never filled in this class; only emptied by ClearDataCache.
        /// </summary>
        Dictionary<DateTime, double> all_ZDMR = new Dictionary<DateTime, double>();

        /// <summary>
        /// Sentinel "0" means no fetched data yet. UpdateLgtData starts a new HTTP fetch while it
        /// holds "0". It is reset by ClearDataCache and overwritten once a reply yields at least
        /// one entry.
        /// </summary>
        string first_data_time = "0";

        object lock_obj = new object();

        /// <summary>
        /// Date to (held shares, second reply value shown as a percentage). Entries are only added
        /// when the first value parsed; the second may be NaN.
        /// </summary>
        Dictionary<DateTime, KeyValuePair<double, double>> kdj_dic = new Dictionary<DateTime, KeyValuePair<double, double>>();

        /// <summary>
        /// Single allowed parameter range, 1 to 100 inclusive, shared by is_param_correct and
        /// get_list_min_max.
        /// </summary>
        List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>() { new KeyValuePair<int, int>(1, 100) };

        /// <summary>
        /// No quote fields are requested; this pack's data comes from ZDMR_request instead.
        /// </summary>
        public override List<QuoteField> get_need_request_data_ids()
        {
            return null;
        }

        /// <summary>
        /// Fixed name; the setter discards any assigned value.
        /// </summary>
        public override string pack_name
        {
            get
            {
                return "陆股通持股";
            }
            set
            {

            }
        }

        public override string display_name
        {
            get
            {
                return "陆股通持股";
            }
            set
            {

            }
        }

        /// <summary>
        /// Registers the column series on the parent canvas and puts the x axis, series and grid
        /// lines in the canvas family.
        /// </summary>
        public CandleLgtPositionPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi, 60)
        {
            parent_chart_navi = chart_navi;
            parent_canvas.axis_y.show_unit = true;
            parent_canvas.axis_ya.show_unit = true;

            parent_canvas.add_series(candle_volume_series, true);

            parent_canvas.axis_x.family = chart_family.canvas;
            candle_volume_series.family = chart_family.canvas;
            parent_canvas.grid_lines.family = chart_family.canvas;
            
            m_group_manager_id = group_manager_id;
            this._is_main_serise_in_group = is_main_series_in_group;

            // Redraws on resize only when flagged and visible. Passing is_lastest_update as false
            // skips the IsPackCanUpdate gate in UpdateSeriseFromMainSeries.
            this.parent_canvas.SizeChanged += (sender, e) =>
            {
                if (this.IsNeedReSize && this.parent_canvas.IsVisible)
                    base.UpdateSeriseFromMainSeries(this.Security, false, true);
            };
        }

        public override void DoThemeColorChanged()
        {
            base.DoThemeColorChanged();
            this.candle_volume_series.DoThemeColorChanged();
        }

        /// <summary>
        /// Counts fetched dates rather than main-series candles, so it is 0 until a reply has been
        /// parsed.
        /// </summary>
        public override int get_cache_count()
        {
            return kdj_dic.Count;
        }

        public override List<DateTime> GetListDateTime()
        {
            return kdj_dic.Keys.ToList();
        }

        /// <summary>
        /// No recalculation is done here; the values in kdj_dic are used exactly as fetched.
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {

        }
        
        /// <summary>
        /// Builds one column per visible candle, starting at the group's m_plot_start_index. A
        /// column gets its height from the held-shares value when kdj_dic has that date and is NaN
        /// otherwise. It returns the last visible time and sets last_time_before to the candle
        /// before the last one that had data.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            column_series_data data1 = new column_series_data();
            candle_info info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            data1.stick_interval = info.interval_width;
            data1.stick_width = info.point_width;

            parent_canvas.axis_x.stick_interval = info.interval_width;
            parent_canvas.axis_x.stick_width = info.point_width;

            parent_canvas.grid_lines.stick_interval = info.interval_width;
            parent_canvas.grid_lines.stick_width = info.point_width;

            // Year 1 acts as a "nothing selected" sentinel; UpdateTitleData treats any year below
            // 1500 as empty.
            var selected_price = new DateTime(1, 1, 1);
            // Both extremes start at 0, so the y range always includes zero even when every value
            // is positive.
            double max1 = 0.0;
            double min1 = 0.0;
            int count = visible_count(true);
            bool had_data = false;
            for (int m_id = info.m_plot_start_index; m_id < info.m_plot_start_index + count; m_id++)
            {
                // Stops at the end of the main series; a window that runs past the data simply
                // yields fewer columns.
                if (m_id > sorted_time.Count - 1 || m_id < 0)
                    break;

                if (m_id >= 0)
                {
                    var time = sorted_time[m_id];
                    selected_price = time;

                    if (kdj_dic.ContainsKey(time))
                    {
                        // Clamped at index 0 so the first candle uses itself as its predecessor.
                        last_time_before = sorted_time[m_id - 1 >= 0 ? m_id - 1 : 0];
                        var temp_kvp = kdj_dic[time];
                        data1.points.Add(new column_point(0, temp_kvp.Key, 0, 0, time));

                        if (temp_kvp.Key > max1)
                            max1 = temp_kvp.Key;
                        if (temp_kvp.Key < min1)
                            min1 = temp_kvp.Key;

                        had_data = true;
                    }
                    else
                    {
                        data1.points.Add(new column_point(double.NaN, double.NaN, 0, 0, time));
                    }
                }
            }

            // Scales the axis from the larger magnitude plus 5% headroom. Example: values 2e8 and
            // 3e8 give max1 3e8 and min1 0, so the range is 0 to 3.15e8.
            double max = 0;
            if (Math.Abs(max1) > Math.Abs(min1))
                max = Math.Abs(max1);
            else
                max = Math.Abs(min1);
            max *= 1.05f;
            parent_canvas.axis_y.base_value = 0;
            parent_canvas.axis_y.set_single_range(0, max);
            parent_canvas.axis_ya.base_value = 0;
            parent_canvas.axis_ya.set_single_range(0, max);

            // Unit scale 1 here, because the plotted values are share counts already, unlike the
            // placeholder path in UpdateLgtData.
            if (!Security.IsNullOrBad(this._security))
            {
                parent_canvas.axis_y.unit_scale = 1;
                parent_canvas.axis_ya.unit_scale = 1;
            }

            uint ratios = get_y_ratios();
            parent_canvas.axes.x_ratios = Misc.average_layout(8);
            parent_canvas.axes.y_ratios = Misc.average_layout(ratios);

            parent_canvas.grid_lines.y_ratios = Misc.average_layout(ratios);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);

            parent_canvas.axis_x.clear();
            this.candle_volume_series.series_data = data1;

            // Without any matching date the title bar gets a notify argument with index 1 instead
            // of values, and UpdateTitleData is skipped.
            if (!had_data)
            {
                var temp_arg = new TitleBarDataNotifyEventArgs();
                temp_arg.index = 1;
                parent_chart_Widget.FillTitleBarContent(null, GetType(), temp_arg);
                return selected_price;
            }
            UpdateTitleData(last_time_before, selected_price);
            return selected_price;
        }

        /// <summary>
        /// Checks IsPackCanUpdate only for latest-tick updates. It ignores calls for any security
        /// other than this pack's own, and is_need_re_cal is not used.
        /// </summary>
        public override void UpdateSeriseFromMainSeries(Security CurPacksSecurity, bool is_lastest_update, bool is_need_re_cal = false)
        {
            if (is_lastest_update)
            {
                if (IsPackCanUpdate() == false)
                {
                    return;
                }
            }

            if (CurPacksSecurity != this.Security)
            {
                return;
            }

            bool is_lgt = true;
            UpdateLgtData(is_lgt);
        }

        /// <summary>
        /// Reads the main series cache of this pack's group; with no group it does nothing, and
        /// with an empty cache it clears the drawing.
        /// </summary>
        private void UpdateLgtData(bool is_lgt)
        {
            GroupGather group = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out group) == false)
                return;
            var temp_cache_dic = group.main_serise.group_main_series_cache_dic;
            if (temp_cache_dic == null || temp_cache_dic.Count <= 0)
            {
                ClearReDraw();
                return;
            }

            if (temp_cache_dic != null && temp_cache_dic.Count > 0)
            {
                var parent_chart = Helpers.get_nearest_parent_with_type<ChartGroupWidget>(parent_chart_navi);
                var sorted_time = temp_cache_dic.Keys.ToList();

                // Holding data is only drawn on the daily period. Otherwise the pack shows
                // zero-height placeholder columns, one per visible candle, so the x axis still
                // lines up with the main chart.
                if (candle_period != Periods.day || is_lgt == false)
                {
                    parent_canvas.grid_lines.y_ratios = Misc.average_layout(get_y_ratios());

                    ClearReDraw();
                    if (is_lgt == false)
                    {
                        var temp_arg = new TitleBarDataNotifyEventArgs();
                        temp_arg.index = 1;
                        parent_chart.FillTitleBarContent(null, GetType(), temp_arg);
                    }
                    else
                        parent_chart.FillTitleBarContent(null, GetType(), null);

                    var info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
                    parent_canvas.axis_x.stick_interval = info.interval_width;
                    parent_canvas.axis_x.stick_width = info.point_width;

                    parent_canvas.grid_lines.stick_interval = info.interval_width;
                    parent_canvas.grid_lines.stick_width = info.point_width;

                    var selected_price = new DateTime(1, 1, 1);
                    int count = visible_count(true);
                    var data1 = new main_column_series_data();
                    for (int m_id = info.m_plot_start_index; m_id < info.m_plot_start_index + count; m_id++)
                    {
                        if (m_id > sorted_time.Count - 1 || m_id < 0)
                            break;
                        var time = sorted_time[m_id];

                        data1.points.Add(new main_column_point(0, 0, 0, 0, time));
                    }

                    parent_canvas.axis_y.base_value = 0;
                    // Zero-width y range, since the placeholder columns carry no values.
                    parent_canvas.axis_y.set_single_range(0, 0);
                    parent_canvas.axis_ya.base_value = 0;
                    parent_canvas.axis_ya.set_single_range(0, 0);

                    if (!Security.IsNullOrBad(this._security))
                    {
                        // Placeholder path scales the axis units by the market's shares per unit.
                        parent_canvas.axis_y.unit_scale = this._security.Market.Info.ShareCountPerUnit;
                        parent_canvas.axis_ya.unit_scale = this._security.Market.Info.ShareCountPerUnit;
                    }

                    uint ratios = get_y_ratios();
                    parent_canvas.axes.x_ratios = Misc.average_layout(8);
                    parent_canvas.axes.y_ratios = Misc.average_layout(ratios);

                    parent_canvas.grid_lines.y_ratios = Misc.average_layout(ratios);
                    parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);

                    parent_canvas.axis_x.clear();
                    this.candle_volume_series.series_data = data1;

                    return;
                }

                bool all_data_is_nan = false;
                int index = -1;
                var selected_price_day = new DateTime(1, 1, 1);
                // Fetches when nothing has been fetched yet. The fetch redraws on its own when it
                // completes, so this path returns without drawing.
                if (this.first_data_time == "0")
                {
                    all_data_is_nan = true;
                }
                var last_time_before = new DateTime(1, 1, 1);
                if (all_data_is_nan)
                {
                    this.ZDMR_request(index);
                    return;
                }

                this.ReCalculateDicData(sorted_time, temp_cache_dic);
                // GetSeriesData already refreshes the title when it finds data; this call updates
                // it again for the returned selection.
                var selected_point_time = GetSeriesData(sorted_time, ref last_time_before);
                UpdateTitleData(last_time_before, selected_point_time);
            }

        }

        /// <summary>
        /// Async fire-and-forget fetch: exceptions after the await are not observed by any caller.
        /// The index argument is not used. It does nothing while the chart is hidden.
        /// </summary>
        public async void ZDMR_request(int index)
        {
            if (!this.parent_chart_navi.IsVisible)
                return;

            GroupGather group = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(this.m_group_manager_id, out group))
            {
                // Refreshes this pack's security from the group's main series before building the
                // request.
                this._security = group.main_serise.Security;
            }

            if (Security.IsNullOrBad(this._security))
                return;

            DateTime now = DateTime.Now;

            // Despite the variable name, the window spans twelve months back from now through
            // today, both dates formatted as yyyyMMdd.
            DateTime half_month_before = now.AddMonths(-12);
            var reply_http = await Globals.HttpGetStringAsync(string.Format(@"http://zx.10jqka.com.cn/hsgt/shareinfo/getdata/?stockcode={0}&id=1,2&startdate={1}&enddate={2}",
                _security.Code, half_month_before.ToString("yyyyMMdd"), now.ToString("yyyyMMdd")), false);

            handle_iwencai_inquery(reply_http);
        }

        /// <summary>
        /// Clears the drawing and kdj_dic before parsing, so a malformed reply leaves the pack
        /// empty. The exception handler swallows every failure, including missing "errorcode" or
        /// "result" properties and a date key that is not yyyyMMdd. In that case entries parsed
        /// before the failure stay in kdj_dic but no redraw happens.
        /// </summary>
        public void handle_iwencai_inquery(string str_reply)
        {
            this.ClearReDraw();
            kdj_dic.Clear();
            try
            {
                using var tempJDoc = JsonDocument.Parse(str_reply);
                var root = tempJDoc.RootElement;
                var error = root.GetProperty("errorcode");
                var dataArray = root.GetProperty("result");
                // "result" is read as an object whose property names are dates; each value is an
                // object keyed "1" and "2".
                var data_object = dataArray.EnumerateObject();
                foreach (var data_el in data_object)
                {
                    DateTime temp_time = DateTime.ParseExact(data_el.Name, "yyyyMMdd", CultureInfo.CurrentCulture);
                    double hold_shares = Double.NaN, hold_shares_in_marketvalue = Double.NaN;
                    var single_share_object = data_el.Value;
                    foreach (var single_share_el in single_share_object.EnumerateObject())
                    {
                        string single_share_name = single_share_el.Name;
                        string single_share_value = single_share_el.Value.ToString();
                        // Empty strings are skipped, leaving that value NaN.
                        if (!string.IsNullOrEmpty(single_share_value))
                        {
                            if (single_share_name == "1")
                            {
                                hold_shares = Convert.ToDouble(single_share_value, CultureInfo.InvariantCulture);
                            }
                            else if (single_share_name == "2")
                            {
                                hold_shares_in_marketvalue = Convert.ToDouble(single_share_value, CultureInfo.InvariantCulture);
                            }
                        }
                    }
                    // Dates without a held-shares value are dropped; a missing second value is
                    // kept as NaN and later hides the title text.
                    if (!double.IsNaN(hold_shares))
                        kdj_dic[temp_time] = new KeyValuePair<double, double>(hold_shares, hold_shares_in_marketvalue);
                }

                // first_data_time is taken from the first key in the dictionary's enumeration; if
                // the reply held no usable entries it stays "0" and the next daily update fetches
                // again.
                if (kdj_dic.Count > 0)
                {
                    var key_list = kdj_dic.Keys.ToList();
                    first_data_time = key_list[0].ToString("yyyyMMdd");
                }

                var parent_chart = Helpers.get_nearest_parent_with_type<ChartGroupWidget>(parent_chart_navi);
                GroupGather group = null;
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out group))
                {
                    // Redraws against the main series' candle times so columns align with the
                    // candles; without a group nothing is drawn.
                    var sorted_time = group.main_serise.group_main_series_cache_dic.Keys.ToList();
                    DateTime last_time = new DateTime();
                    GetSeriesData(sorted_time, ref last_time);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Merges reply fields into the group's main series cache, only for dates the cache already
        /// holds. The date field itself is never copied, and rows whose date does not parse as
        /// yyyyMMdd are skipped.
        /// </summary>
        public void on_ZDMR_replied(CandleReplyDataV2 reply)
        {
            GroupGather group = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out group) && group.main_serise.group_main_series_cache_dic != null)
            {
                if (reply.data.Count <= 0)
                    return;
                // Taken from the first row as a raw string, not reformatted.
                first_data_time = reply.data[0][QuoteFields.date_time].ValueAsString();
                foreach (var data in reply.data)
                {
                    if (DateTime.TryParseExact(data[QuoteFields.date_time].ValueAsString(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var time))
                    {
                        Dictionary<Field, FieldValue> find_value = null;
                        if (group.main_serise.group_main_series_cache_dic.TryGetValue(time, out find_value))
                        {
                            foreach (var itemi in data)
                            {
                                if (itemi.Key.FieldID != QuoteFields.date_time.FieldID)
                                {
                                    group.main_serise.group_main_series_cache_dic[time][itemi.Key] = itemi.Value;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes title text for the selected date. When kdj_dic is empty nothing is written at
        /// all. Cases checked in order: a sentinel date clears the title; a date with an entry
        /// shows the shares text unless its percentage is NaN; the latest main-series date with no
        /// entry shows the next-day update notice; any other date shows the no-data notice.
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
                var cur_mouse_x_data_time = select_time;

                KeyValuePair<double, double> obj;
                if (kdj_dic.TryGetValue(cur_mouse_x_data_time, out obj))
                {
                    List<string> za_list = new List<string>();
                    var temp_area = obj.Value;
                    if (double.IsNaN(temp_area))
                    {
                        parent_chart_Widget.FillTitleBarContent(null, GetType(), null);
                        return;
                    }

                    // Example: 2.5e9 shares and 1.234 gives get_number's "25.00" with the
                    // hundred-million suffix, then the fixed text, "1.23" and a percent sign.
                    string value_str = get_number(obj.Key) + "股，占流通股本" + temp_area.ToString("F2") + "%";

                    // Clears first so the title bar is reset before the new values are filled.
                    parent_chart_Widget.FillTitleBarContent(null, GetType(), null);

                    List<Weldalio.Sdk.summary_value> values = new List<Weldalio.Sdk.summary_value>();
                    values.Add(new Weldalio.Sdk.summary_value("陆股通持股  ", BrushKeys.Gray8, default(SeriesMark), "", "", false));

                    values.Add(new Weldalio.Sdk.summary_value(value_str, BrushKeys.C1, default(SeriesMark), "", "", false));
                    parent_chart_Widget.FillTitleBarContent(values, GetType(), null);
                    return;
                }
                GroupGather group = null;
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out group)
                    && group.main_serise.group_main_series_cache_dic.Count > 0)
                {
                    // Only the very last main-series candle counts as "latest"; an earlier date
                    // without data falls through to the no-data notice.
                    var after_latest = group.main_serise.group_main_series_cache_dic.Last().Key;
                    if (after_latest.CompareTo(cur_mouse_x_data_time) == 0)
                    {
                        List<Weldalio.Sdk.summary_value> values_2 = new List<Weldalio.Sdk.summary_value>();
                        values_2.Add(new Weldalio.Sdk.summary_value("陆股通持股  ", BrushKeys.Gray8, default(SeriesMark), "", "", false));

                        values_2.Add(new Weldalio.Sdk.summary_value("当日最新持仓数据，次日8:00更新", BrushKeys.C1, default(SeriesMark), "", "", false));
                        parent_chart_Widget.FillTitleBarContent(values_2, GetType(), null);
                        return;
                    }
                }

                List<Weldalio.Sdk.summary_value> nan_values = new List<Weldalio.Sdk.summary_value>();
                nan_values.Add(new Weldalio.Sdk.summary_value("陆股通持股  ", BrushKeys.Gray8, default(SeriesMark), "", "", false));

                nan_values.Add(new Weldalio.Sdk.summary_value("当日无陆股通持仓数据", BrushKeys.C1, default(SeriesMark), "", "", false));
                parent_chart_Widget.FillTitleBarContent(nan_values, GetType(), null);
            }
        }

        /// <summary>
        /// Formats a share count with a Chinese magnitude suffix. Above 1e8 it divides by 1e8:
        /// 2.5e9 gives "25.00", and 1.5e12 gives "15000" because results of at least 10000 drop
        /// decimals. Otherwise, above 1e4 it divides by 1e4: 123456 gives "12.35". Anything else
        /// prints unscaled. The bounds are strict, so exactly 1e8 becomes 10000 in the second unit.
        /// </summary>
        private string get_number(double value)
        {
            var after_cal_in_yi = value / (1e+8);
            if (after_cal_in_yi > 1)
                return (after_cal_in_yi >= 10000 ? after_cal_in_yi.ToString("F0") : after_cal_in_yi.ToString("F2")) + "亿";
            var after_cal_in_wan = value / 10000;
            if (after_cal_in_wan > 1)
                return Math.Round(after_cal_in_wan, 2).ToString() + "万";
            return value.ToString();
        }

        /// <summary>
        /// Drops the series data before the base clear and then empties this pack's title bar;
        /// kdj_dic is left intact.
        /// </summary>
        public override void ClearReDraw()
        {
            this.candle_volume_series.series_data = null;
            base.ClearReDraw();
            parent_chart_Widget.FillTitleBarContent(null, GetType(), null);
        }

        /// <summary>
        /// Same case order as UpdateTitleData, but returned as pairs whose key holds the text, with
        /// a space in each summary_value. When there is no data or the percentage is NaN, it
        /// returns an empty list.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime cur_mouse_x_date_time, DateTime before_time)
        {
            if (kdj_dic.Count <= 0)
                return new List<KeyValuePair<string, summary_value>>()
                { };

            if (kdj_dic.ContainsKey(cur_mouse_x_date_time))
            {
                double zdmr = kdj_dic[cur_mouse_x_date_time].Value;
                if(double.IsNaN(zdmr))
                {
                    return new List<KeyValuePair<string, summary_value>>()
                    { };
                }

                return new List<KeyValuePair<string, summary_value>>()
                {
                    new KeyValuePair<string, summary_value>("陆股通持股  ", new summary_value(" ", BrushKeys.Gray8, default(SeriesMark), "", "", false)),
                    new KeyValuePair<string, summary_value>(get_number(kdj_dic[cur_mouse_x_date_time].Key) + "股，占流通股本" + zdmr.ToString("F2") + "%", new summary_value(" ", BrushKeys.C1, default(SeriesMark), "", "", false)),
                };
            }
            GroupGather group = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out group)
                && group.main_serise.group_main_series_cache_dic.Count > 0)
            {
                var after_latest = group.main_serise.group_main_series_cache_dic.Last().Key;
                if (after_latest.CompareTo(cur_mouse_x_date_time) == 0)
                {
                    return new List<KeyValuePair<string, summary_value>>()
                    {
                        new KeyValuePair<string, summary_value>("陆股通持股  ", new summary_value(" ", BrushKeys.Gray8, default(SeriesMark), "", "", false)),
                        new KeyValuePair<string, summary_value>("当日最新持仓数据，次日8:00更新", new summary_value(" ", BrushKeys.C1, default(SeriesMark), "", "", false)),
                    };
                }
            }
            return new List<KeyValuePair<string, summary_value>>()
            {
                new KeyValuePair<string, summary_value>("陆股通持股  ", new summary_value(" ", BrushKeys.Gray8, default(SeriesMark), "", "", false)),
                new KeyValuePair<string, summary_value>("当日无陆股通持仓数据", new summary_value(" ", BrushKeys.C1, default(SeriesMark), "", "", false)),
            };
        }

        /// <summary>
        /// Resetting first_data_time to "0" makes the next daily UpdateLgtData issue a fresh HTTP
        /// fetch.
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
            return new List<int>() { 1};
        }

        public override List<int> get_default_show()
        {
            return new List<int>() { 1 };
        }

        public override List<string> get_default_color()
        {
            return new List<string>() {"0" };
        }

        /// <summary>
        /// Valid only for exactly one parameter within list_min_max's single range, 1 to 100
        /// inclusive.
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
            return new List<string>() { "主力买卖均值" };
        }
    }
}
