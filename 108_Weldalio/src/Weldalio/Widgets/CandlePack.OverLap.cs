/*
 * Formats summary values, handles clicks on date markers above the candles, reloads candle data,
 * and manages overlaid securities drawn as extra candle series over the main chart. Overlay
 * choices are stored per account and per main security in an INI file by
 * save_cur_security_over_lap and read back by load_current_security_over_lap. Each overlay takes
 * one of three colour slots, 0 to 2, tracked in list_color_index. handle_request_over_lap_candle
 * turns a candle reply into a series aligned to the main chart's timestamps, recomputes the Y
 * range for the current axis mode, draws it and then calls AddTitlePanel, whose delete button
 * releases the slot, the series and the saved entry. The axis mode lives in the shared
 * ChangeAxisType.change_axis_type string and is mirrored into personal_center settings, while
 * zoom-lock state sits on the candle_instance singleton and is read back by the click handler.
 */
using static Weldalio.Table.PushJobsExtension;

namespace Weldalio.Widgets
{
    using Weldalio.Core;
    using Weldalio.Core.Common;
    using Weldalio.Core.DataModel;
    using Weldalio.Core.Protocols;
    using Weldalio.Sdk;
    using ChangeAxisType = Weldalio.Common.ChangeAxisType;
    using Weldalio.Sdk.Controls;
    using Weldalio.UI;
    using Weldalio.UI.Controls;
    using Weldalio.UI.Theming;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    public sealed partial class CandlePack : CandleBasePack
    {
        /// <summary>
        /// Builds the display text and brush key for one summary field. A NaN value short-circuits
        /// to "--" for every field id, and an unknown id yields an empty text with no brush key
        /// passed.
        /// </summary>
        public Weldalio.Sdk.summary_value make_summary_value(string summary_id, double value, double pre_close)
        {
            if (double.IsNaN(value))
                return new summary_value("--", BrushKeys.DataUnchanged);
            switch (summary_id)
            {
                case "price":
                    {
                        // Plain price uses the Y axis format string, so it shows the same decimals
                        // as the axis labels.
                        return new summary_value(value.ToString(parent_canvas.axis_y.format_string));
                    }
                case "open":
                case "settlement":
                    {
                        // Coloured against pre_close; if pre_close is NaN every comparison is
                        // false and the value falls to the unchanged brush.
                        if (value > pre_close)
                            return new summary_value(value.ToString(parent_canvas.axis_y.format_string), BrushKeys.DataRise);
                        else if (value < pre_close)
                            return new summary_value(value.ToString(parent_canvas.axis_y.format_string), BrushKeys.DataFall);
                        else
                            return new summary_value(value.ToString(parent_canvas.axis_y.format_string), BrushKeys.DataUnchanged);
                    }
                case "rise_precent":
                    {
                        // The value is a fraction, so 0.0123 becomes "+1.23%" in the rise colour
                        // and -0.005 becomes "-0.50%" in the fall colour; only positive values get
                        // an explicit plus sign because negatives already carry their own.
                        if (value > 0)
                            return new summary_value("+" + (value * 100).ToString("F2") + "%", BrushKeys.DataRise);
                        else if(value <0)
                            return new summary_value((value * 100).ToString("F2") + "%", BrushKeys.DataFall);
                        else if (value == 0)
                            return new summary_value((value * 100).ToString("F2") + "%", BrushKeys.DataUnchanged);
                        else
                            return new summary_value("--", BrushKeys.DataUnchanged);
                    }
                case "turnover_rate":
                    {
                        // Unlike the other percentage fields this one is not multiplied by 100, so
                        // 3.456 is shown as "3.46%".
                        return new summary_value(value.ToString("F2") + "%", BrushKeys.DataFieldValue);
                    }
                case "amplitude":
                    {
                        // Always prefixed with "+", and scaled like rise_precent: 0.042 becomes
                        // "+4.20%".
                        return new summary_value("+" + (value * 100).ToString("F2") + "%", BrushKeys.DataFieldValue);
                    }
                case "transaction_amount":
                    {
                       // Large amounts are scaled to units of ten thousand (万) or one hundred
                       // million (亿). For example, 52000 gives "5.20万" and 123456789 gives
                       // "1.23亿". Anything up to and including 10000 is truncated to an int and
                       // then printed with two decimals, so 9876.5 gives "9876.00".
                       if (value>10000 && value < 100000000)
                            return new summary_value((value / 10000).ToString("F2") + "万", BrushKeys.DataFieldValue);
                        else if (value >= 100000000)
                            return new summary_value((value / 100000000).ToString("F2") + "亿", BrushKeys.DataFieldValue);
                        else
                            return new summary_value(((int)(value)).ToString("F2"), BrushKeys.DataFieldValue);
                    }
                case "position":
                case "position_increase_daily":
                case "transaction_volume":
                    {
                        // These counts are shown rounded to whole numbers with no colouring.
                        return new summary_value(value.ToString("F0"), BrushKeys.DataFieldValue);
                    }
                case "no_value":
                    {
                        return new summary_value("--", BrushKeys.DataUnchanged);
                    }
                default:
                    {
                        return new summary_value("");
                    }
            }
        }
        /// <summary>
        /// Click handler for the chart. It maps the click's X position to a date and, when the
        /// click lands between Y 22 and 36 on a date that has a marker, opens that date's linked
        /// page in a 900 by 620 window. It is async void, so the detail request runs after the
        /// handler has returned to the input system.
        /// </summary>
        private async void OnLeftButtonDown(ChartWidget cn, MouseButtonEventArgs e)
        {
            // Only discrete marker data is handled; any other series data type ends the handler.
            var inforMine = InfoMineSeries.series_data as discrete_series_data;

            if (inforMine == null)
                return;
            if (cn.series_pack.GetType() == typeof(CandlePack) && !inforMine.is_empty && InfoMineSeries.parent_canvas != null)
            {
                candle_info ci = candle_instance.get_instance().get_candle_info(m_group_manager_id);
                // When a zoom lock is active and not flagged by is_key_raised, the locked widths
                // are applied first. The X-to-date mapping below then uses the same spacing as the
                // locked layout.
                if (IsInQuotationPage &&
                    !candle_instance.get_instance().lock_candle_zoom_info.is_key_raised &&
                    candle_instance.get_instance().lock_candle_zoom_info.is_lock())
                {
                    ci.point_width = candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_point_width;
                    ci.interval_width = candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_internal_width;
                    config_index = candle_instance.get_instance().lock_candle_zoom_info.config_index;
                }
                var pt = e.GetPosition(cn);
                double x = pt.X;
                double y = pt.Y;
                // Half a point width is subtracted so that a click anywhere on a bar resolves to
                // that bar's date rather than the next one.
                DateTime dt = InfoMineSeries.history_trend_date(x - ci.point_width / 2);
                string url = string.Empty;
                if (y >= 22 && y <= 36 && inforMine.to_find_time(dt))
                {
                    // Marked handled before any await, so the click does not bubble further while
                    // the request is outstanding.
                    e.Handled = true;

                    // The first qualifying click fetches marker details for the whole visible
                    // range. The flag set afterwards makes later clicks reuse the filled data
                    // instead of requesting again.
                    if (!InfoMineSeries.is_mouse_left_button_down)
                    {
                        candle_series_data data = this.MainCandleSeries.series_data as candle_series_data;
                        // The range comes from the first and last main candle, so this relies on
                        // the main series having at least one point.
                        var start = data.points[0].date_time;
                        var end = data.points[data.points.Count - 1].date_time;
                        var res = await Weldalio.Core.DataCenterExtension.RequestInfoMinesHistoryDetailV2(NewProtocol.DataCenter, _security, start, end);
                        // A null reply returns before the flag is set, so the next click tries the
                        // request again.
                        if (res == null)
                        {
                            return;
                        }
                        var info = new InfoMineReplyData(res);
                        foreach (var item in info.data)
                        {
                            // Detail times are cut down to the calendar day so they match the
                            // date-only keys used for lookups and in info_mine_cache_dic.
                            var date = new DateTime(item.time.Year, item.time.Month, item.time.Day);
                            inforMine.fill_candle_detaildata(date, item.url);
                            info_mine_cache_dic[date] = item.url;
                        }
                        if (inforMine.to_find_url(dt, ref url))
                        {
                            Weldalio.Common.web_windows_show.trend_informine_instance.show_window(cn, url, 900, 620);
                        }
                        InfoMineSeries.is_mouse_left_button_down = true;
                    }
                    // The url is still empty only if the request branch was skipped or found
                    // nothing, so at most one window is opened per click.
                    if (url.Length == 0 && InfoMineSeries.is_mouse_left_button_down)
                    {
                        if (inforMine.to_find_url(dt, ref url))
                        {
                            Weldalio.Common.web_windows_show.trend_informine_instance.show_window(cn, url, 900, 620);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Overridden with an empty body, so this call does nothing for this pack.
        /// </summary>
        public override void move_to_first_point(bool is_first)
        {

        }

        /// <summary>
        /// Reloads all candle data from scratch. It clears every cache and the X axis, stops
        /// pushing, awaits a fresh request, and only then restarts pushing so pushed bars land on
        /// the new data set.
        /// </summary>
        public async Task request_fuquan_data()
        {
            // Skipped while hidden or before the plot area has a width.
            if (!parent_canvas.IsVisible)
                return;
            if (parent_canvas.plot_area.Width <= 0)
                return;
            if (group_main_series_cache_dic != null)
            {
                group_main_series_cache_dic.Clear();
                // The close-price map is only cleared when the group cache exists, since it sits
                // inside that null check.
                dic_time_to_close_price?.Clear();
            }
            if (cur_show_pack != null)
                cur_show_pack.ClearDataCache();

            if (DictionaryTimeToDQLTG != null)
                DictionaryTimeToDQLTG.Clear();

            kxyd_cache.Clear();
            kxyd_color_cache.Clear();
            info_mine_cache_dic.Clear();
            parent_canvas.axis_x.clear();
            // When this pack is the group's main series, the other candle packs in the same group
            // drop their caches too so they reload consistently.
            if (_is_main_serise_in_group)
            {
                GroupGather gather = null;
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gather))
                {
                    foreach (var pack in gather.all_other_serise)
                    {
                        if (pack is CandleBasePack)
                        {
                            (pack as CandleBasePack).ClearDataCache();
                        }
                    }
                }
            }
            //清空CandleQueue缓存
            Weldalio.DataVisualization.LocalCadleCache.instance.candleQueue.ClearCacheData();
            // Stopped before the new request so no job keeps writing into the data that is being
            // rebuilt.
            var push_job = push_jobs;
            push_job?.Stop(); 
            push_jobs.Clear();
            await DoCandleRequest();
            DoCandlePush();
        }

        /// <summary>
        /// Adds an overlay in the lowest free colour slot among 0, 1 and 2, saves it, and triggers
        /// a reload of all overlays. If all three slots are taken, nothing is added.
        /// </summary>
        public void add_over_lap(Weldalio.Core.Security security, string name)
        {
            code_to_name code = new code_to_name(security, name);
            for (int i = 0; i < 3; i++)
            {
                if (list_color_index.IndexOf(i) < 0)
                {
                    code.color_index = i;
                    list_over_lap.Add(code);
                    save_cur_security_over_lap();
                    load_all_over_lap(false, false, true);
                    break;
                }
            }
            // Runs even when no slot was free, so any existing overlay forces the shared axis mode
            // to Same and stores that choice in the user settings.
            if (list_over_lap.Count >= 1)
            {
                ChangeAxisType.change_axis_type = AxisYType.Same.ToString();
                personal_center.instance.SetValue(@"function_set/axis_type/change_axis_type", AxisYType.Same.ToString());
            }
        }


        /// <summary>
        /// Writes all overlays for the current security as one INI value under section "Candle",
        /// keyed by the security's text. Each entry is "security&amp;name&amp;slot;", or
        /// "security&amp;name;" when the slot is negative. Two overlays give, for example,
        /// "A&amp;X&amp;0;B&amp;Y&amp;1;". Any exception is swallowed, so a failed write leaves the
        /// previous file content.
        /// </summary>
        public void save_cur_security_over_lap()
        {
            if (Security == null || Security.IsNullOrBad(Security))
                return;
            try
            {
                string lay = "";
                foreach (var code in list_over_lap)
                {
                    if (code != null)
                    {
                        string se = code._se.ToString();
                        string na = code._name;
                        if (code.color_index >= 0)
                        {
                            string ci = code.color_index.ToString();
                            lay += se + "&" + na + "&" + ci + ";";
                        }
                        else
                        {
                            lay += se + "&" + na + ";";
                        }
                    }
                }
                var account = NewProtocol.CurrentToken.Info.Account;
                // The file lives in a per-account folder under the application directory, so each
                // logged-in account keeps its own overlays.
                string path = AppDomain.CurrentDomain.BaseDirectory + "users\\" + account + "\\over_lap.ini";
                WinApi.WritePrivateProfileString("Candle", Security.ToString(), lay, path);
            }
            catch (Exception )
            {
               
            }
            
        }

        /// <summary>
        /// Reads back the value written by save_cur_security_over_lap and rebuilds list_over_lap
        /// and list_color_index. Both lists are cleared first, so an invalid security or a read
        /// error leaves no overlays.
        /// </summary>
        private void load_current_security_over_lap()
        {
            list_over_lap.Clear();
            list_color_index.Clear();
            if (Security == null || Security.IsNullOrBad(Security))
                return;
            try
            {
                var account = NewProtocol.CurrentToken.Info.Account;
                string path = AppDomain.CurrentDomain.BaseDirectory + "users\\" + account + "\\over_lap.ini";
                string str = ini_file.GetPrivateProfileString("Candle", Security.ToString(), "", path);
                // The trailing ";" yields an empty last item. Its only field is empty, so the
                // IsNullOrEmpty check on fileds[0] stops before fileds[1] is read.
                var tmp = str.Split(';');
                foreach (var item in tmp)
                {
                    var fileds = item.Split('&');
                    if (!string.IsNullOrEmpty(fileds[0]) && !string.IsNullOrEmpty(fileds[1]))
                    {
                        var shcode = fileds[0];
                        // The stored security text is split as a four-character market id followed
                        // by the code, which assumes the same layout that Security.ToString
                        // produced when saving.
                        var mkID = shcode.Substring(0, 4);
                        var code = shcode.Substring(4);
                        code_to_name code_name = new code_to_name(new Security(mkID, code), fileds[1]);
                        // Only entries that carry a parsable slot register it in list_color_index.
                        // An unparsable slot becomes -1 and claims no colour.
                        if (fileds.Length >= 3 && !string.IsNullOrEmpty(fileds[2]))
                        {
                            try
                            {
                                code_name.color_index = Convert.ToInt32(fileds[2]);
                                list_color_index.Add(code_name.color_index);
                            }
                            catch (Exception )
                            {
                                code_name.color_index = -1;
                            }
                           
                        }
                        list_over_lap.Add(code_name);
                    }
                }
            }
            catch (Exception )
            {
                
            }
           
        }

        //画主图
        private void DrawMainSeries()
        {
            // Redraws the main chart and everything tied to its first open price. Indicator lines
            // get it as their base for percent display, and every main formula pack gets it
            // together with the current Y range. This needs MainCandleSeriesData to contain at
            // least one point.
            parent_canvas.axes.replot();
            MainCandleSeries.series_data = MainCandleSeriesData;
            if (cur_show_pack != null)
            {
                foreach (var item in cur_show_pack.list_series)
                {
                    if (item is polyline_series)
                    {
                        (item as polyline_series).base_value_for_y_percent = MainCandleSeriesData.points[0].open;
                    }
                    else if (item is number_line_series)
                    {
                        (item as number_line_series).base_value_for_y_percent = MainCandleSeriesData.points[0].open;
                    }
                }
                cur_show_pack.plot_series_data(Security);
            }
            GroupGather gather = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gather))
            {
                foreach (var item in gather.all_main_serise)
                {
                    (item as CandleMainFormulaPack).SetOpenPrice(MainCandleSeriesData.points[0].open);
                    (item as CandleMainFormulaPack).DrawMainPack(parent_canvas.axis_y.ranges[0].max, parent_canvas.axis_y.ranges[0].min);
                }
            }
        }

        /// <summary>
        /// 对叠加行情数据进行处理,画叠加烛台
        /// </summary>
        private void handle_request_over_lap_candle(CandleReplyDataV2 data, code_to_name se, bool is_Add, bool is_push, List<DateTime> list_time, bool is_overtime)
        {
            // Converts one overlay reply into a candle series aligned to list_time, the main
            // chart's timestamps. It widens or merges the Y axis according to the axis mode, draws
            // the result, and adds or updates the title label. When is_push is set, the existing
            // series for the same security is refreshed instead of a new one being added.
            CandleReplyDataV2 cdata = data;
            if (cdata.data.Count <= 0)
            {
                // An empty reply still redraws the main chart and adds a title label in slot 0,
                // coloured Purple6.
                DrawMainSeries();
                AddTitlePanel(0, is_push, se, BrushKeys.Purple6);
                return;
            }
            Dictionary<DateTime, Dictionary<Field, FieldValue>> list_time_1 = new Dictionary<DateTime, Dictionary<Field, FieldValue>>();

            // With two or fewer bars every time goes through calc_data_time. Otherwise only the
            // last bar does, as the existing note explains.
            bool is_requst_2_k = cdata.data.Count <= 2;
            // Overwrites the pack's pre_close field. Each bar is given the previous bar's close as
            // prev_close, and after the loop the field holds the last close.
            pre_close = double.NaN;
            for (int i = 0; i < cdata.data.Count; i++)
            {
                var cd = cdata.data[i];
                string valTime = cd[QuoteFields.date_time].ValueAsString();
                DateTime time = is_requst_2_k ? calc_data_time(valTime) : get_data_time(valTime);
                if (i == cdata.data.Count - 1)
                {
                    time = calc_data_time(valTime);//最新时间后面加个0  解决不进最后一个点OHLC 字段为空
                }
                if (pre_close > 0)
                {
                    cd[QuoteFields.prev_close] = new FieldValue(pre_close);
                }
                if (cd.ContainsKey(QuoteFields.close))
                {
                    pre_close = cd[QuoteFields.close].ValueAsDouble();
                }
                // For duplicate timestamps the first bar is kept, except that the last bar always
                // replaces whatever shares its time.
                if (!list_time_1.ContainsKey(time) || i == cdata.data.Count-1)
                {
                    list_time_1[time] = cd;
                }
            }
            // When is_overtime is set, the bars are parsed but nothing is drawn.
            if (is_overtime)
                return;
            candle_series_data cs_data = new candle_series_data();
            candle_info ci = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            cs_data.stick_interval = ci.interval_width;
            cs_data.stick_width = ci.point_width;            
            bool overlaptest = false;
            // Walks the main chart's timestamps so the overlay has exactly one point per main bar.
            // Main times without an overlay bar get an all-NaN point, which leaves a gap.
            foreach (DateTime key in list_time)
            {
                Dictionary<Field, FieldValue> bar;

                if (list_time_1.TryGetValue(key, out bar))
                {
                    double highPrice = double.NaN;
                    double lowPrice = double.NaN;
                    double openPrice = double.NaN;
                    double closePrice = double.NaN;
                    if (bar.ContainsKey(QuoteFields.high))
                    {
                        highPrice = bar[QuoteFields.high].ValueAsDouble();
                    }
                    if (bar.ContainsKey(QuoteFields.low))
                    {
                        lowPrice = bar[QuoteFields.low].ValueAsDouble();
                    }
                    if (bar.ContainsKey(QuoteFields.open))
                    {
                        openPrice = bar[QuoteFields.open].ValueAsDouble();
                    }
                    if (bar.ContainsKey(QuoteFields.close))
                    {
                        closePrice = bar[QuoteFields.close].ValueAsDouble();
                    }
                    // Missing high, low or open fall back to close. A bar that carries only a
                    // close of 5 becomes a flat 5/5/5/5 candle.
                    highPrice = double.IsNaN(highPrice) ? closePrice : highPrice;
                    lowPrice = double.IsNaN(lowPrice) ? closePrice : lowPrice;
                    openPrice = double.IsNaN(openPrice) ? closePrice : openPrice;
                    candle_point point = new candle_point(key, highPrice, lowPrice, openPrice, closePrice);
                    cs_data.points.Add(point);
                    overlaptest = true;
                }
                else
                {
                    candle_point point = new candle_point(key, double.NaN, double.NaN, double.NaN, double.NaN);
                    cs_data.points.Add(point);
                }
            }
            // Despite the names, high takes the overlay's lowest price and low its highest price,
            // each 0 when NaN. The code below keeps using them in that order.
            double high = double.IsNaN(cs_data.lowest) ? 0d : cs_data.lowest;
            double low = double.IsNaN(cs_data.highest) ? 0d : cs_data.highest;
            // Nothing is drawn if no overlay bar matched a main timestamp or if both extremes are
            // zero or below.
            if (high <= 0d && low <= 0d || (!overlaptest))
            {
                return;
            }
            candle_event cur_stack_grid = parent_chart_navi.core_chart.find_stack_grid_nogrid() as candle_event;
            // per is the stacked grid's height as a share of the plot height. It extends the lower
            // bound downward by per times the price span: lowest 10, highest 20 and per 0.25 give
            // a lower bound of 7.5.
            double per = cur_stack_grid == null ? 0 : cur_stack_grid.canvas_height / parent_canvas.plot_area.Height;
            calc_candle_axis_info canvasinfo = new calc_candle_axis_info(high - per * (low - high), low);
            // All axis work and drawing happen only when the second Y axis has a range and the
            // main series has points. Otherwise only the percent base below is set.
            if (parent_canvas.axis_ya != null && this.MainCandleSeriesData!=null
                && parent_canvas.axis_ya.ranges.Count > 0 && this.MainCandleSeriesData.points.Count > 0)
            {
                double ymaxpercent_high = 0;
                double yminpercent_low = 0;
                double base_value = this.MainCandleSeriesData.points[0].open;
                double lowest = high;
                double highest = low;
                // From here low and high start as the main pack's stored price range, and lowest
                // and highest keep the overlay's own extremes.
                low = this.pack_and_cur_pack_min;
                high = this.pack_and_cur_pack_max;
                if (ChangeAxisType.change_axis_type == AxisYType.Same.ToString())
                {
                    canvasinfo = new calc_candle_axis_info(low - per * (high - low), high);
                    // In Same mode the main range is turned into fractions of the main first open.
                    // With a base of 10, a max of 12 and a min of 9, this gives +0.2 and -0.1.
                    ymaxpercent_high = (this.pack_and_cur_pack_max - base_value) / base_value;
                    yminpercent_low = (pack_and_cur_pack_min - base_value) / base_value;
                }
                else if (ChangeAxisType.change_axis_type == AxisYType.Ratio.ToString())
                {
                    low = Math.Min(canvasinfo.m_minprice, low);
                    high = Math.Max(canvasinfo.m_maxprice, high);
                }
                else if (ChangeAxisType.change_axis_type == AxisYType.Default.ToString() || (ChangeAxisType.change_axis_type == "default_type"))
                {
                    low = Math.Min(canvasinfo.m_minprice, low);
                    high = Math.Max(canvasinfo.m_maxprice, high);
                    // Only the default mode stores the merged range back, so the next overlay
                    // merges against it.
                    pack_and_cur_pack_min = low;
                    pack_and_cur_pack_max = high;
                }

                double ma_min = 0;
                double open_price = 0;
                bool is_without_zero = true;
                bool has_positive_open = false;
                // ma_min is the overlay's first positive open. If there is none, it is the first
                // non-NaN open, and it stays 0 if every open is NaN. Opens NaN, -2, 5 give 5, and
                // NaN, -2 alone give -2.
                foreach (var item in cs_data.points)
                {
                    if (double.IsNaN(item.open))
                        continue;
                    if (is_without_zero)
                    {
                        open_price = item.open;
                        is_without_zero = false;
                    }
                    if (item.open > 0)
                    {
                        ma_min = item.open;
                        has_positive_open = true;
                        break;
                    }

                }
                if (!has_positive_open)
                {
                    ma_min = open_price;
                }
                // The overlay's range as fractions of its own first open. For example, ma_min 50
                // with highest 60 and lowest 45 gives +0.2 and -0.1.
                double ymaxpercent_high_1 = (highest - ma_min) / ma_min;
                double yminpercent_low_1 = (lowest - ma_min) / ma_min;
                // A negative lowest price is measured by absolute distance, so the lower fraction
                // stays negative.
                if (lowest < 0)//负数的时候特殊处理
                {
                    yminpercent_low_1 = -Math.Abs(lowest - ma_min) / ma_min;
                }

                cal_max_min_y_range(ref high, ref low, ref ymaxpercent_high_1, ref yminpercent_low_1);
                // Same mode shows one percentage scale covering both the main and overlay ranges,
                // applied to both Y axes.
                if (ChangeAxisType.change_axis_type == AxisYType.Same.ToString())
                {
                    double ymaxpercent_high_final = Math.Max(ymaxpercent_high, ymaxpercent_high_1);
                    double yminpercent_low_final = Math.Min(yminpercent_low, yminpercent_low_1);
                    parent_canvas.axis_y.show_type = AxisYType.Same;
                    parent_canvas.axis_ya.show_type = AxisYType.Same;
                    parent_canvas.axis_y.set_single_range(yminpercent_low_final, ymaxpercent_high_final);
                    parent_canvas.axis_ya.set_single_range(yminpercent_low_final, ymaxpercent_high_final);
                }
                else if (ChangeAxisType.change_axis_type == AxisYType.Ratio.ToString())
                {
                    // Ratio mode sets both axes to the base-10 logarithms of the merged price
                    // range.
                    double log_max = Math.Log10(high);
                    double log_min = Math.Log10(low);
                    parent_canvas.axis_y.set_single_range(log_min, log_max);
                    parent_canvas.axis_ya.set_single_range(log_min, log_max);
                }
                else if (ChangeAxisType.change_axis_type == AxisYType.Default.ToString() || (ChangeAxisType.change_axis_type == "default_type"))
                {
        
                        // Default mode returns both axes to the market's default type, spanning
                        // the merged price range.
                        parent_canvas.axis_y.show_type = _security.Market.Info.DefaultAxisYType;
                        parent_canvas.axis_ya.show_type = _security.Market.Info.DefaultAxisYType;
                        parent_canvas.axis_y.set_single_range(low, high);
                        parent_canvas.axis_ya.set_single_range(low, high);
                    
                }
                DrawMainSeries();
                // Runs the drawline reload command once, when an overlay is newly added and
                // drawlines are not already marked as added.
                if (is_Add && !drawline_instance.get_instance()._is_add_drawline)
                {
                    Sdk.ConsoleCommands.app_reload_drawline_command.command.Execute(-2, Application.Current.MainWindow);
                    is_Add = false;
                }
                candle_series series = new candle_series();
                series.show_cap = false;
                series.is_over_lap_series = true;
                int show_index = -1;
                // Colours are only set for new series. Pushed updates reuse the colours of the
                // series already on the canvas, and show_index stays -1 so no new title label is
                // made.
                if (!is_push)
                {
                    if (se.color_index >= 0)
                    {
                        // A saved slot picks a fixed colour: 0 purple, 1 orange, anything else
                        // pink. The slot is not added to list_color_index here.
                        if (se.color_index == 0)
                        {
                            series.RiseBrushkey = BrushKeys.Purple6;
                            series.FallBrushkey = BrushKeys.Purple6;
                            series.RisePen.Brushkey = BrushKeys.Purple6;
                            series.FallPen.Brushkey = BrushKeys.Purple6;
                        }
                        else if (se.color_index == 1)
                        {
                            series.RiseBrushkey = BrushKeys.Orange6;
                            series.FallBrushkey = BrushKeys.Orange6;
                            series.RisePen.Brushkey = BrushKeys.Orange6;
                            series.FallPen.Brushkey = BrushKeys.Orange6;
                        }
                        else
                        {
                            series.RiseBrushkey = BrushKeys.Pink6;
                            series.FallBrushkey = BrushKeys.Pink6;
                            series.RisePen.Brushkey = BrushKeys.Pink6;
                            series.FallPen.Brushkey = BrushKeys.Pink6;
                        }
                        show_index = se.color_index;
                    }
                    else
                    {
                        // Without a saved slot, the first free slot is taken and recorded in
                        // list_color_index. It is coloured from palette indices 0, 3 or 16. If all
                        // three slots are in use, the series keeps its default brushes and
                        // show_index stays -1.
                        for (int i = 0; i < 3; i++)
                        {
                            if (list_color_index.IndexOf(i) < 0)
                            {
                                if (i == 0)
                                {
                                    series.RiseBrushkey = IndexedPalette.IndexToBrushKey(0);
                                    series.FallBrushkey = IndexedPalette.IndexToBrushKey(0);
                                    series.RisePen.Brushkey = IndexedPalette.IndexToBrushKey(0);
                                    series.FallPen.Brushkey = IndexedPalette.IndexToBrushKey(0);
                                }
                                else if (i == 1)
                                {
                                    series.RiseBrushkey = IndexedPalette.IndexToBrushKey(3);
                                    series.FallBrushkey = IndexedPalette.IndexToBrushKey(3);
                                    series.RisePen.Brushkey = IndexedPalette.IndexToBrushKey(3);
                                    series.FallPen.Brushkey = IndexedPalette.IndexToBrushKey(3);
                                }
                                else
                                {
                                    series.RiseBrushkey = IndexedPalette.IndexToBrushKey(16);
                                    series.FallBrushkey = IndexedPalette.IndexToBrushKey(16);
                                    series.RisePen.Brushkey = IndexedPalette.IndexToBrushKey(16);
                                    series.FallPen.Brushkey = IndexedPalette.IndexToBrushKey(16);
                                }
                                list_color_index.Add(i);
                                show_index = i;
                                break;
                            }
                        }
                    }
                }

                // The overlay's first positive open becomes its base value for percent display.
                series.open_price = ma_min;
                series.series_data = cs_data;
                series._Security = se._se;
                if (is_push)
                {
                    // On push, every listed series of the same security gets the new data and is
                    // redrawn. The series built above is not added.
                    foreach (var series_push in list_over_lap_candle)
                    {
                        if (series_push._Security == se._se)
                        {
                            series_push.series_data = cs_data;
                            series_push.replot();
                        }
                    }
                }
                else
                {
                    parent_canvas.add_series(series, false);
                    list_over_lap_candle.Add(series);
                    // Every overlay is redrawn after an add, because the Y range may have changed
                    // for all of them.
                    foreach (candle_series item in list_over_lap_candle)
                    {
                        item.replot();
                    }
                }
                AddTitlePanel(show_index, is_push, se, series.RiseBrushkey);
            }
            // Set even when the drawing block was skipped, so percent labels keep using the main
            // chart's first open.
            this.parent_canvas.axis_y._base_value_for_percent_y = MainCandleSeriesData.points[0].open;
            data = null;
        }

        /// <summary>
        /// Adds the "【name】" label for a newly drawn overlay to the widget's overlay title row.
        /// Pushed updates, or a missing widget, add nothing.
        /// </summary>
        private void AddTitlePanel(int show_index, bool is_push, code_to_name se, string brushkey)
        {
            if (!is_push && this.parent_chart_Widget != null)
            {
                string code_str = " 【" + se._name + "】";
                Label new_label = new Label()
                {
                    Content = code_str,
                    Padding = new Thickness(0),
                    VerticalAlignment = VerticalAlignment.Center,
                };
                new_label.SetForegroundKey(brushkey);
                new_label.SetFontSizeKey(FontKeys.Smaller);
                // Only slots 0 to 2 get a panel. It is placed in the grid column equal to the
                // slot, and the slot is written back to se.color_index.
                if (show_index >= 0 && show_index < 3)
                {
                    DockPanel new_dock = new DockPanel()
                    {
                        VerticalAlignment = VerticalAlignment.Center,
                        Margin = new Thickness(0, 0, 5, 0)
                    };
                    new_dock.SetBackgroundKey(BrushKeys.F3);
                    new_dock.Children.Add(new_label);

                    TransparentButton new_delete = new TransparentButton()
                    {
                        Padding = new Thickness(4, 0, 4, 0),
                        Margin = ThickNessHelper.zero,
                        Content = "x",
                        Background = Brushes.Transparent,
                        Focusable = false,
                        FontSize = Theme.Fonts.Smallest,
                        BorderThickness = ThickNessHelper.zero,
                        VerticalAlignment = VerticalAlignment.Center,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        HorizontalContentAlignment = HorizontalAlignment.Center
                    };
                    // The delete button removes one overlay. The slot's series is taken off the
                    // canvas and its list entry set to null, then the overlay is dropped from
                    // list_over_lap. After that the remaining setup is saved, the main chart is
                    // redrawn and the other overlays are replotted.
                    new_delete.Click += (sender, e) =>
                    {
                        CandlePack candle_pack = this;
                        // Delete releases the colour slot and removes the series of the same
                        // security.
                        if (candle_pack.list_over_lap.IndexOf(se) >= 0)
                        {
                            if (se.color_index >= 0 && se.color_index < 3)
                            {
                                // The series is found by security, not by position. The list entry
                                // is nulled rather than removed, so later code must skip nulls, as
                                // the loop at the end does.
                                int index = list_over_lap_candle.FindIndex(c => c != null && c._Security == se._se);
                                list_color_index.Remove(se.color_index);
                                if (index >= 0)
                                {
                                    if (parent_canvas != null)
                                    {
                                        parent_canvas.remove_series(list_over_lap_candle[index]);
                                    }
                                    list_over_lap_candle[index] = null;

                                }
                            }
                            // Set to -1 so the overlay no longer claims a slot anywhere it is
                            // still referenced.
                            se.color_index = -1;
                            e.Handled = true;
                        }
                        candle_pack.list_over_lap.Remove(se);
                        // Checked after the removal, so it reverts to Normal once the last
                        // overlay is gone.
                        if (candle_pack.list_over_lap.Count == 0)
                        {
                            candle_pack.ToDefaultAxis();
                        }
                        // Saving after the removal drops this overlay from the INI entry of the
                        // current security.
                        candle_pack.save_cur_security_over_lap();
                        parent_chart_Widget.add_remove_over_lab_old();
                        candle_pack.DrawMainSeries();
                        foreach (var item in candle_pack.list_over_lap_candle)
                        {
                            if (item != null)
                                item?.replot();
                        }
                    };
                    new_dock.Children.Add(new_delete);
                    parent_chart_Widget.title_dock_over_lap.Children.Add(new_dock);
                    se.color_index = show_index;
                    Grid.SetColumn(new_dock, show_index);
                }
            }
           
           
        }

        /// <summary>
        /// Switches the shared axis mode to Default and stores that choice in the user settings.
        /// The next overlay draw then uses the market's default axis type.
        /// </summary>
        public void ToDefaultAxis()
        {
            ChangeAxisType.change_axis_type = AxisYType.Default.ToString();
            personal_center.instance.SetValue(@"function_set/axis_type/change_axis_type", AxisYType.Default.ToString());
        }

        /// <summary>
        /// Toggles the zoom lock on the shared candle_instance, and only on the quotation page. If
        /// no lock is active, it stores point and interval widths, limiting config_index to 0
        /// through 8 by using the Misc tables at that bound. It also sets is_key_raised.
        /// </summary>
        public void lock_candle_zoom()
        {
            if (!IsInQuotationPage)
                return;
            if (!candle_instance.get_instance().lock_candle_zoom_info.is_lock())
            {
                // Out-of-range indexes take the widths of the nearest bound. The pack's own
                // config_index is left unchanged in these two branches.
                if (config_index > 8)
                {
                    candle_instance.get_instance().lock_candle_zoom_info.config_index = 8;
                    candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_point_width = Misc.point_widths[8];
                    candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_internal_width = Misc.point_intervals[8];
                }
                else if (config_index < 0)
                {
                    candle_instance.get_instance().lock_candle_zoom_info.config_index = 0;
                    candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_point_width = Misc.point_widths[0];
                    candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_internal_width = Misc.point_intervals[0];
                }
                else
                {
                    // For an in-range index, the current group's live widths are stored rather
                    // than the table entries.
                    var config = candle_instance.get_instance().get_candle_info(m_group_manager_id);
                    candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_point_width = config.point_width;
                    candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_internal_width = config.interval_width;
                    candle_instance.get_instance().lock_candle_zoom_info.config_index = config_index;
                }

                // OnLeftButtonDown applies the locked widths only while this flag is false.
                candle_instance.get_instance().lock_candle_zoom_info.is_key_raised = true;
            }
            else
            {
                // With a lock already active, both widths are set to -1, the same values
                // unlock_Candle_zoom writes.
                candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_internal_width = -1;
                candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_point_width = -1;
            }
        }

        /// <summary>
        /// Sets both locked widths to -1 without checking the page. config_index and is_key_raised
        /// are left as they are.
        /// </summary>
        public void unlock_Candle_zoom()
        {
            candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_internal_width = -1;
            candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_point_width = -1;
        }
    }
}
