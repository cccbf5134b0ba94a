/*
 * Lays extra securities over the chart's own trend line. Each one is drawn as a line on the shared
 * percentage axis, with its own price measured against its previous close. A per-user ini file
 * stores the overlays for each chart security, and load_all_over_lap rebuilds them from it. For
 * each overlay, a realtime snapshot request fetches high, low and previous close. Its handler
 * sends a trend history request and opens a trend push subscription, and both carry the same Tuple
 * of security, minute list, extremes and point list. The history reply creates the series, picks
 * one of three theme pens, widens the Y axes if needed and fills the title bar. Each push then
 * updates or appends the latest minute point in the same point list. add_mulity_trend changes how
 * many days the chart shows, and update_and_draw_mulity_once rebuilds the multi-day axis.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Weldalio.Sdk;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using System.Windows.Threading;
using System.Windows.Media.Composition;
using Weldalio.Core;
using Quotes = Weldalio.Sdk.Quotes;
namespace Module.Charting
{
    public partial class TrendAndMaPack : TrendBasePack,IFunctionSettable
    {
        /// <summary>
        /// Rebuilds list_over_lap and list_color_index from the ini entry for the current security.
        /// It cancels each overlay's push subscription before clearing the list, so no handler
        /// keeps feeding an overlay that is no longer listed.
        /// </summary>
        private void load_cur_security_over_lap()
        {
            foreach (code_to_name o in list_over_lap)
            {
                if (o.sub != null)
                {
                    o.sub.Cancel();
                }
            }
            list_over_lap.Clear();
            list_color_index.Clear();
            {
                // The return comes after both lists are cleared, so a bad security ends up with no
                // overlays at all.
                if (security.IsBad) return;
            }
            try
            {
                string userName = DataService.Current.auth_info.UserAccount;
                // The file is users\<account>\over_lap.ini under the application base directory.
                // save_cur_security_over_lap writes to the same path, in section "Trend", under
                // the key security.ToString().
                string path = AppDomain.CurrentDomain.BaseDirectory + @"users\" + userName + @"\over_lap.ini";
                StringBuilder sb = new StringBuilder(1024);
                // The buffer holds 1024 characters, so a longer stored value comes back cut short.
                // An absent key yields the empty default and therefore no overlays.
                ini_file.GetPrivateProfileString("Trend", security.ToString(), "", sb, 1024, path);
                // Entries are separated by ';' and their fields by '&'. For example,
                // "XXXXyyyy&Foo&1;" gives market "XXXX", code "yyyy", name "Foo" and color 1. The
                // empty piece after the last ';' splits to a single empty field and is skipped by
                // the check below.
                string[] str_split = sb.ToString().Split(';');
                foreach (string str in str_split)
                {
                    string[] str2 = str.Split('&');
                    if (!string.IsNullOrEmpty(str2[0]) && !string.IsNullOrEmpty(str2[1]))
                    {
                        string _se = str2[0];
                        // The first four characters are taken as the market and the rest as the
                        // code. Saved values come from o._se.ToString(), so a round trip needs
                        // that string to begin with a four-character market part.
                        string _market_str = _se.Substring(0, 4);
                        string _code_str = _se.Substring(4);
                        code_to_name co = new code_to_name(new Security(_market_str, _code_str), str2[1]);
                        // The color field is optional. When it is missing, color_index keeps
                        // whatever code_to_name starts it with. When it fails to parse, it becomes
                        // -1, and handle_one_security_overlap_trend then picks the first free pen.
                        if (str2.Length > 2 && !string.IsNullOrEmpty(str2[2]))
                        {
                            try
                            {
                                co.color_index = Convert.ToInt32(str2[2]);
                                // Only colors that parse are recorded as taken, so automatic
                                // picking later skips them.
                                list_color_index.Add(co.color_index);
                            }
                            catch (Exception)
                            {
                                co.color_index = -1;
                            }
                        }
                        list_over_lap.Add(co);
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Writes the overlay list back to the current security's ini key in the format
        /// load_cur_security_over_lap reads. An empty list writes an empty value, which loads back
        /// as no overlays.
        /// </summary>
        private void save_cur_security_over_lap()
        {
            {
                if (security.IsBad) return;
            }
            try
            {
                string str = "";
                foreach (code_to_name o in list_over_lap)
                {
                    if (o != null)
                    {
                        string _se = o._se.ToString();
                        string _name = o._name;
                        if (o.color_index >= 0)
                        {
                            string c_index = o.color_index.ToString();
                            // For example, security "XXXXyyyy", name "Foo" and color 2 append
                            // "XXXXyyyy&Foo&2;". Negative colors are left out, so an automatic
                            // pick happens again on the next load.
                            str += _se + "&" + _name + "&" + c_index + ";";
                        }
                        else
                        {
                            str += _se + "&" + _name + ";";
                        }
                    }
                }
                string userName = DataService.Current.auth_info.UserAccount;
                string path = AppDomain.CurrentDomain.BaseDirectory + @"users\" + userName + @"\over_lap.ini";
                ini_file.WritePrivateProfileString("Trend", security.ToString(), str, path);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Tears down every overlay before reloading the list from the ini file. It cancels push
        /// subscriptions and pending requests and removes each overlay series still on the canvas.
        /// It then clears the label grid, blanks the title bar and reads the list again.
        /// </summary>
        public void load_all_over_lap_first_step()
        {
            foreach (code_to_name o in list_over_lap)
            {
                if (o.sub != null)
                {
                    o.sub.Cancel();
                }
            }
            foreach (Requestor requestor in list_last_requestor)
            {
                if (requestor != null)
                {
                    requestor.Cancel();
                }
            }
            foreach (linse_series_to_security line_series in list_over_lap_polyline)
            {
                if (parent_canvas.serieses.Contains(line_series.series))
                {
                    parent_canvas.remove_series(line_series.series);
                }
            }
            list_over_lap_polyline.Clear();
            grid_over_lap_label.Children.Clear();
            // Title-bar slots 0 to 2 match the three pen indexes, which OverLapRiseInvoke uses as
            // the slot number.
            OverLapRiseInvoke("", "", "", 0, new Security());
            OverLapRiseInvoke("", "", "", 1, new Security());
            OverLapRiseInvoke("", "", "", 2, new Security());
            load_cur_security_over_lap();
        }
        /// <summary>
        /// Builds the overlay's time axis from its trading session string, which has the form of
        /// comma-separated fields. Each span's stop time goes into time_axis_split_list. Every
        /// whole minute from start to stop, both included, goes into cur_overlap_code_date_list.
        /// For a 09:30–11:30 span that is 121 entries. That list is the same object held in the
        /// shared Tuple, so the push handler later searches these minutes. Returns null when no
        /// session is known.
        /// </summary>
        private date_time_discrete_axis GetTimeAixs(Security se, List<DateTime> time_axis_split_list, ref Quotes.TrendReplyData trend_replied, ref List<DateTime> cur_overlap_code_date_list)
        {
            date_time_discrete_axis tmp_axis = new date_time_discrete_axis();
            string session = time_zone_market_info_service.instance.GetSession(se);
            if (string.IsNullOrEmpty(session)) return null;
            // A trailing comma is removed so the split does not produce an empty final field.
            if (session[session.Length - 1] == ',')
            {
                session = session.Substring(0, session.Length - 1);
            }
            TradeTimeSpanCollection span_collection = TradeTimeSpanCollection.FromFieldStrings(session.Split(','));
            foreach (TradeTimeSpan span in span_collection)
            {
                time_axis_split_list.Add(span.stop);
                double span_min = (span.stop - span.start).TotalMinutes;
                for (int i = 0; i <= span_min; i++)
                {
                    cur_overlap_code_date_list.Add(span.start.AddMinutes(i));
                }
            }
            // A multi-day view reuses trend_asix_scales, which update_and_draw_mulity_once
            // captures from the main axis. A single day uses the overlay's own session spans.
            if (mulity_day_trend_count > 1)
            {
                tmp_axis.set_scales(trend_asix_scales);
            }
            else
            {
                tmp_axis.set_trading_session_collection(span_collection);
            }
            return tmp_axis;
        }
        /// <summary>
        /// Starts the overlay chain for every listed security. With need_reload_all false, it skips
        /// the teardown and reuses the current list and series.
        /// </summary>
        public void load_all_over_lap(bool need_reload_all = true)
        {
            if (need_reload_all)
                load_all_over_lap_first_step();
            foreach (code_to_name o in list_over_lap)
            {
                if (string.IsNullOrEmpty(time_zone_market_info_service.instance.GetSession(o._se)))
                {
                    // The session is needed by GetTimeAixs. Without it, the trend reply would
                    // return early and draw nothing, so market info is requested first.
                    var context = new BlockServerRequestReleatedBlockIdArgs(o._se, BlockServerFuncType.market_info);
                    DataService.Current.Provider.SendRequest(context)
                        .DoneUI((Requestor sender, ReplyData e) =>
                        {
                            var data = e as BlockServerIndustyReplyData;
                            var context1 = sender.request_args as BlockServerRequestReleatedBlockIdArgs;
                            var _security = context1.security;
                            // Stores the market info so that later GetSession calls for this
                            // security find a session.
                            time_zone_market_info_service.instance.SaveData(_security, data._data);
                            load_one_security_overlap(o);
                            // The requestor is cancelled once its single reply has been handled.
                            sender.Cancel();
                        });
                    // A security that lacks a session is skipped here and loaded in its callback.
                    // The loop goes on with the securities after it.
                    continue;
                }
                // The session is already known, so the snapshot request goes out at once.
                load_one_security_overlap(o);
            }
        }
        /// <summary>
        /// Handles the snapshot sent by load_one_security_overlap. It reads the overlay from the
        /// request's user_data, takes high, low and previous close, and then starts both the trend
        /// history request and the push subscription.
        /// </summary>
        private void handle_one_security_overlap_realtime(Requestor pre_req, ReplyData data)
        {

            code_to_name o = (pre_req.request_args as Quotes.RealtimeRequestArgs).user_data as code_to_name;
            (pre_req.request_args as Quotes.RealtimeRequestArgs).user_data = null;
            // The extremes start at the opposite ends of the double range, so any real high, low
            // or trend value replaces them.
            double highu = double.MinValue;
            double lowu = double.MaxValue;

            var reply = data as Quotes.RealtimeReplyData;
            // An empty snapshot stops the chain here. No history request or subscription is made
            // for this overlay.
            if (reply.data.Count <= 0) return;
            var field_values = reply.data[o._se];
            double high = double.NaN;
            double low = double.NaN;
            if (field_values.ContainsKey(QuoteFields.high))
            {
                high = field_values[QuoteFields.high].ValueAs<double>();
                if (!double.IsNaN(high))
                {
                    highu = high;
                }
            }
            if (field_values.ContainsKey(QuoteFields.low))
            {
                low = field_values[QuoteFields.low].ValueAs<double>();
                if (!double.IsNaN(low))
                {
                    lowu = low;
                }
            }
            // A missing previous close leaves the base at 0. The trend handler then skips the axis
            // and title updates, and the push handler drops every push.
            double pre = 0;
            if (field_values.ContainsKey(QuoteFields.prev_close))
            {
                pre = field_values[QuoteFields.prev_close].ValueAs<double>();
            }

            List<DateTime> cur_overlap_code_date_list = new List<DateTime>();
            List<Field> field_list = new List<Field> { 
                                QuoteFields.latest
                              };
            polyline_series_data cur_overlap_series_data = new polyline_series_data();
            var context = new Quotes.TrendRequestArgs(o._se, "0", field_list);
            // lap_max and lap_min seed the extremes that the trend reply widens. high and low stay
            // NaN when the snapshot lacked them, so the trend handler can skip rescaling the axes.
            lap_info tmp_lap_info = new lap_info() { lap_max = highu, lap_min = lowu, pre = pre, high = high, low = low };
            // One Tuple is shared by the history request and the subscription. The point list that
            // the history fills is therefore the same one that pushes later update.
            var tmp_user_data = new Tuple<code_to_name, List<DateTime>, lap_info, polyline_series_data>(o, cur_overlap_code_date_list, tmp_lap_info, cur_overlap_series_data);
            context.user_data = tmp_user_data;
            var requestor = DataService.Current.Provider.SendRequest(context);
            if (requestor != null)
            {
                requestor._is_ui_handled_state = is_ui_handled_state._handled_by_other_thread;
                // Kept in list_last_requestor so load_all_over_lap_first_step can cancel it.
                list_last_requestor.Add(requestor);
                requestor.DoneUI(handle_one_security_overlap_trend);
            }
            //开始订阅分时推送
            var cur_codes_field_list = new List<Field> {
                                QuoteFields.latest,
                                QuoteFields.high,
                                QuoteFields.low
                              };

            var srg = new Quotes.TrendSubscriptionArgs("TrendAndMaPack", o._se, cur_codes_field_list);
            srg.user_data = tmp_user_data;
            var s = DataService.Current.Provider.SendSubscription(srg);
            if (s != null)
            {
                // Stored on the overlay so a later reload or teardown can cancel the push stream.
                o.sub = s;
                s.SetPushHandlerByUiThread(handle_one_security_overlap_trend_push);
            }
        }
        /// <summary>
        /// Applies one trend push to the overlay's point list. It widens the shared axes when the
        /// price moves further from the base than they show, then refreshes the overlay's series
        /// and title slot. Exceptions are swallowed, so a bad push is dropped.
        /// </summary>
        private void handle_one_security_overlap_trend_push(Subscriptor sub, PushData data1)
        {
            try
            {
                var context = sub.subscribe_args as Quotes.TrendSubscriptionArgs;
                var tmp_user_data = context.user_data as Tuple<code_to_name, List<DateTime>, lap_info, polyline_series_data>;
                if (tmp_user_data == null) return;
                code_to_name o = tmp_user_data.Item1;
                List<DateTime> cur_overlap_code_date_list = tmp_user_data.Item2;
                var lap_info = tmp_user_data.Item3;
                polyline_series_data cur_overlap_series_data = tmp_user_data.Item4;
                Quotes.TrendPushData data = data1 as Quotes.TrendPushData;
                if (data.data.Count == 0) return;
                var one_data = data.data[0];
                var field_values = one_data.field_values;
                FieldValue fv = one_data.field_values[QuoteFields.latest];
                double cur_Value = fv.ValueAs<double>();
                //过滤无效数据
                if (double.IsNaN(cur_Value) || cur_Value == 0)
                    return;
                //从set中查找记录基点
                double _pre_close = 0;

                // The base is the previous close kept on the overlay's linse_series_to_security
                // entry. handle_one_security_overlap_trend creates that entry, so pushes that
                // arrive before the history reply return at the zero check below.
                foreach (var od in list_over_lap_polyline)
                {
                    if (od.security == o._se)
                    {
                        _pre_close = od.base_value;
                    }
                }
                if (_pre_close == 0) return;

                //是否需要重置y轴刻度
                double _diff1 = Math.Abs(_pre_close - cur_Value);
                double _diff2 = Math.Abs(_pre_close - cur_Value);
                double _diff3 = Math.Max(_diff1, _diff2);

                if (parent_canvas.axis_ya != null && parent_canvas.axis_ya.ranges.Count > 0)
                {
                    double pre_axisYa_max = parent_canvas.axis_ya.ranges[0].max;
                    // The deviation is a fraction of the base. For example, base 10 and price 10.5
                    // give 0.05.
                    double newAxisYa_max = _diff3 / _pre_close;
                    double max_ay = Math.Max(pre_axisYa_max, newAxisYa_max);

                    // Rescaling happens only when the axis grows. For example, a current range of
                    // 0.03 and a new 0.05 give axis_y from base×0.95 to base×1.05, rounded outward
                    // to 3 decimals, and axis_ya ±0.05, rounded up to 4 decimals.
                    if (max_ay > pre_axisYa_max)
                    {
                        double max_ay_y = parent_canvas.axis_y.base_value * (1 + max_ay);
                        max_ay_y = Math.Ceiling(max_ay_y * 1000) / 1000;
                        double min_ay_y = parent_canvas.axis_y.base_value * (1 - max_ay);
                        min_ay_y = Math.Floor(min_ay_y * 1000) / 1000;

                        parent_canvas.axis_y.set_single_range(min_ay_y, max_ay_y);

                        max_ay = Math.Ceiling(max_ay * 10000) / 10000;
                        parent_canvas.axis_ya.set_single_range(-max_ay, max_ay);

                        parent_canvas.axes.replot();
                        ma_series.series_data = ma_series_data;
                        trend_series.series_data = trend_series_data;
                        bid_series.series_data = bid_series_data;
                        foreach (var od in list_over_lap_polyline)
                        {
                            // Each overlay's limits are scaled from its own base, so the same
                            // percentage lands at the same height for every line, whatever its
                            // price level.
                            od.series.over_lap_y_max = od.base_value * (1 + max_ay);
                            od.series.over_lap_y_min = od.base_value * (1 - max_ay);
                        }
                    }
                }


                DateTime time;
                // Here the push time is moved to the end of its minute: 10:15:42 becomes 10:16:00.
                // If that gives minute 1 of an hour that is not on the x axis, such as 13:01, it
                // steps back to 13:00. Otherwise the seconds are simply dropped, so 10:15:42
                // becomes 10:15:00.
                if (time_zone_market_info_service.instance.IsNewTime(o._se))
                {
                    time = one_data.date_time.AddSeconds(-one_data.date_time.Second).AddMinutes(1);
                    if (time.Minute == 1 && parent_canvas.axis_x.value_to_index(time) < 0)
                        time = time.AddMinutes(-1);
                }
                else
                    time = one_data.date_time.AddSeconds(-one_data.date_time.Second);
                DateTime time2 = DateTime.MinValue;
                foreach (var value in this.float_dic)
                {
                    if (value.Key < time && value.Key > time2)
                    {
                        time2 = value.Key;
                    }
                }
                bool tmp_is_new = true;

                // The search needs cur_overlap_code_date_list in ascending order, which holds when
                // the session spans come in time order.
                if (this.overlap_value_to_ratio(time, cur_overlap_code_date_list) == -1)
                {
                    //不在交易时间段内,更新最后一点的值
                    if ((o.data.series_data as polyline_series_data).points.Count == 0)
                    {
                        return;
                    }
                    // Snapping to the last point's time makes the loop below overwrite that point
                    // instead of appending one outside the session.
                    time = cur_overlap_series_data.points[cur_overlap_series_data.points.Count - 1].date_time;
                }
                // A point already at this minute has its value replaced. Otherwise a new point is
                // appended, so each minute keeps one point holding its latest price.
                foreach (var point in cur_overlap_series_data.points)
                {
                    if (point.date_time == time)
                    {
                        var float_point = point;
                        fv = one_data.field_values[QuoteFields.latest];
                        float_point.value = fv.ValueAs<double>();
                        tmp_is_new = false;
                        break;
                    }
                }
                if (tmp_is_new)
                {
                    fv = one_data.field_values[QuoteFields.latest];
                    cur_overlap_series_data.points.Add(new polyline_point(fv.ValueAs<double>(), time));
                }

                foreach (linse_series_to_security line_series in list_over_lap_polyline)
                {
                    if (line_series.security == o._se)
                    {
                        // Assigning the updated data back to the overlay's series redraws that
                        // line.
                        line_series.series.series_data = cur_overlap_series_data;
                    }
                }


                double rise_value = cur_overlap_series_data.points[cur_overlap_series_data.points.Count - 1].value;
                double rise_percentage = 0;
                if (_pre_close != 0)
                {
                    // For example, base 10 and last value 10.5 give 5, which is shown as "+5.00%"
                    // and padded to seven characters. Negative values keep their own minus sign.
                    rise_percentage = (rise_value - _pre_close) / _pre_close * 100;
                    string _rise_percentage = rise_percentage.ToString("F2") + "%";
                    if (rise_percentage > 0)
                        _rise_percentage = "+" + _rise_percentage;
                    _rise_percentage = _rise_percentage.PadLeft(7);
                    string _title = "【" + o._name + "】" + rise_value.ToString("F2") + " " + _rise_percentage;
                    // The overlay's color index also picks its title-bar slot.
                    OverLapRiseInvoke("【" + o._name + "】", rise_value.ToString("F2"), _rise_percentage, o.color_index, o._se);
                    if (mulity_day_trend_count == 1)
                    {
                        o.base_value = _pre_close;
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Handles the trend history for one overlay. It builds the overlay's points and time axis,
        /// picks a pen, and adds the series to the canvas. It then either passes the data on for
        /// multi-day handling or fits the shared axes for a single day, and finally fills the title
        /// slot.
        /// </summary>
        private void handle_one_security_overlap_trend(Requestor req, ReplyData data1)
        {
            var context = req.request_args as Quotes.TrendRequestArgs;
            var tmp_user_data = context.user_data as Tuple<code_to_name, List<DateTime>, lap_info, polyline_series_data>;
            if (tmp_user_data == null)
                return;
            code_to_name o = tmp_user_data.Item1;
            List<DateTime> cur_overlap_code_date_list = tmp_user_data.Item2;
            lap_info tmp_lap_info = tmp_user_data.Item3;
            polyline_series_data cur_overlap_series_data = tmp_user_data.Item4;

            // Clearing user_data means any later reply for this request returns at the null check
            // above.
            context.user_data = null;
            // This uses the req parameter rather than the requestor field of the class.
            req._is_ui_handled_state = is_ui_handled_state._handled_by_trend_trans;

            var trend_replied = data1 as Quotes.TrendReplyData;

            // Only data_ex is checked for content, but the points below come from data.
            if (trend_replied == null || trend_replied.data_ex == null || trend_replied.data_ex.Count <= 0)
            {
                return;
            }
            List<DateTime> time_axis_split_list = new List<DateTime>();
            // This fills the minute list inside the shared Tuple, which the push handler uses to
            // tell whether a push falls inside the session.
            date_time_discrete_axis tmp_axis = GetTimeAixs(o._se, time_axis_split_list, ref trend_replied, ref cur_overlap_code_date_list);
            if (tmp_axis == null) return;
            foreach (var item in trend_replied.data)
            {
                //取最新价

                var field_value = item.field_values[QuoteFields.latest];
                double value = field_value.ValueAs<double>();
                if (!double.IsNaN(value))
                {
                    // The extremes widen to cover the whole history, starting from the snapshot's
                    // high and low.
                    if (value > tmp_lap_info.lap_max) tmp_lap_info.lap_max = value;
                    if (value < tmp_lap_info.lap_min) tmp_lap_info.lap_min = value;
                    cur_overlap_series_data.points.Add(new polyline_point(value, item.date_time));
                }


            }
            polyline_series cur_overlap_series_base = new polyline_series();
            // The split times and axis are attached only when the session produced at least one
            // span.
            if (time_axis_split_list != null && time_axis_split_list.Count > 0)
            {
                cur_overlap_series_base.over_lap_time_axis = time_axis_split_list;
                cur_overlap_series_base.time_axis = tmp_axis;
            }
            o.data = cur_overlap_series_base;
            int tmp_color_index = -1;
            // A stored color maps 0 to the first pen and 1 to the second. Any other non-negative
            // value, such as 2 or 5, gets the third. With no stored color, the first index from 0
            // to 2 not yet in list_color_index is claimed. If all three are taken, the series
            // keeps its default pen and tmp_color_index stays -1.
            if (o.color_index >= 0)
            {
                if (o.color_index == 0)
                {
                    cur_overlap_series_base.series_pen = new Pen(Theme.ResourceBrush("Brush.OverLap.1"), 1);
                }
                else if (o.color_index == 1)
                {
                    cur_overlap_series_base.series_pen = new Pen(Theme.ResourceBrush("Brush.OverLap.2"), 1);
                }
                else
                {
                    cur_overlap_series_base.series_pen = new Pen(Theme.ResourceBrush("Brush.OverLap.3"), 1);
                }
                tmp_color_index = o.color_index;
            }
            else
            {
                for (int i = 0; i < 3; i++)
                {
                    if (list_color_index.IndexOf(i) < 0)
                    {
                        if (i == 0)
                        {
                            cur_overlap_series_base.series_pen = new Pen(Theme.ResourceBrush("Brush.OverLap.1"), 1);
                        }
                        else if (i == 1)
                        {
                            cur_overlap_series_base.series_pen = new Pen(Theme.ResourceBrush("Brush.OverLap.2"), 1);
                        }
                        else
                        {
                            cur_overlap_series_base.series_pen = new Pen(Theme.ResourceBrush("Brush.OverLap.3"), 1);
                        }
                        list_color_index.Add(i);
                        tmp_color_index = i;
                        break;
                    }
                }

            }
            // The link's base value is the snapshot's previous close, and both pushes and
            // rescaling read it.
            linse_series_to_security tmp_linse_series = new linse_series_to_security(o._se, cur_overlap_series_base, tmp_lap_info.pre, o._name);
            parent_canvas.add_series(cur_overlap_series_base, false);

            double _pre_close = tmp_lap_info.pre;
            if (trend_replied.data.Count > 0)
            {
                // The base is keyed by the first point's date as yyyyMMdd. The first value stored
                // for a date is kept.
                if (!o.over_mulity_date_basevalue.ContainsKey(trend_replied.data[0].date_time.ToString("yyyyMMdd")))
                {
                    o.over_mulity_date_basevalue.Add(trend_replied.data[0].date_time.ToString("yyyyMMdd"), _pre_close);
                }
            }
            bool add_or_update = false;
            // list_over_lap_polyline keeps one link per security. If one already exists, it stays
            // and the new link is not added.
            foreach (linse_series_to_security line_series in list_over_lap_polyline)
            {
                if (line_series.security.Equals(tmp_linse_series.security))
                {
                    add_or_update = true;
                }
            }
            if (!add_or_update)
            {
                list_over_lap_polyline.Add(tmp_linse_series);
            }
            //重新设置y轴坐标

            double _diff1 = Math.Abs(_pre_close - tmp_lap_info.lap_min);
            double _diff2 = Math.Abs(_pre_close - tmp_lap_info.lap_max);
            double _diff3 = Math.Max(_diff1, _diff2);


            if (mulity_day_trend_count > 1)
            {
                // With more than one day shown, the series, points and extremes are handed to
                // request_over_lap_mulity_trend. This branch neither fits the axes nor assigns
                // series_data here.
                request_over_lap_mulity_trend(o, cur_overlap_series_base, cur_overlap_series_data, tmp_lap_info.lap_max, tmp_lap_info.lap_min);
            }
            else
            {
                // Rescaling needs both snapshot high and low, a non-zero base and an existing
                // axis_ya range. For example, base 8, max 8.4 and min 7.9 give diffs 0.1 and 0.4,
                // so the ratio is 0.05. Unlike the push path, it is rounded up to 4 decimals
                // before the comparison.
                if (!double.IsNaN(tmp_lap_info.high) && !double.IsNaN(tmp_lap_info.low) && _pre_close != 0 && parent_canvas.axis_ya != null && parent_canvas.axis_ya.ranges.Count > 0)
                {

                    double pre_axisYa_max = parent_canvas.axis_ya.ranges[0].max;
                    double newAxisYa_max = _diff3 / _pre_close;
                    double max_ay = Math.Max(pre_axisYa_max, newAxisYa_max);
                    max_ay = Math.Ceiling(max_ay * 10000) / 10000;
                    if (max_ay > pre_axisYa_max)
                    {
                        double max_ay_y = parent_canvas.axis_y.base_value * (1 + max_ay);
                        double min_ay_y = parent_canvas.axis_y.base_value * (1 - max_ay);

                        parent_canvas.axis_y.set_single_range(min_ay_y, max_ay_y);
                        parent_canvas.axis_ya.set_single_range(0 - max_ay, max_ay);

                        parent_canvas.axes.replot();
                        hlz_series.series_data = hlz_series_data;
                        ma_series.series_data = ma_series_data;
                        trend_series.series_data = trend_series_data;
                        bid_series.series_data = bid_series_data;
                        info_mine_series.series_data = m_info_mine_series_data;
                        update_9zhuan_data();
                        // Every existing overlay gets limits from its own base at the new ratio
                        // and is replotted, so all lines stay aligned with the widened axis.
                        foreach (var od in list_over_lap_polyline)
                        {
                            od.series.over_lap_y_max = od.base_value * (1 + max_ay);
                            od.series.over_lap_y_min = od.base_value * (1 - max_ay);
                            od.series.replot();
                        }
                    }
                    // The new overlay's limits are set even when the axis did not grow, so it
                    // matches the current percentage range.
                    cur_overlap_series_base.over_lap_y_max = _pre_close * (1 + max_ay);
                    cur_overlap_series_base.over_lap_y_min = _pre_close * (1 - max_ay);
                }
                cur_overlap_series_base.series_data = cur_overlap_series_data;
            }
            var tmp_cur_overlap_series_data = cur_overlap_series_data;
            double rise_value = double.NaN;
            if (tmp_cur_overlap_series_data.points.Count > 0)
            {
                rise_value = tmp_cur_overlap_series_data.points[tmp_cur_overlap_series_data.points.Count - 1].value;
            }

            double rise_percentage = 0;
            // The title shows "--" for price and change when the history produced no valid point.
            if (!double.IsNaN(_pre_close) && _pre_close != 0)
            {
                if (double.IsNaN(rise_value))
                {
                    OverLapRiseInvoke("【" + o._name + "】", "--", "--", tmp_color_index, o._se);
                }
                else
                {
                    rise_percentage = (rise_value - _pre_close) / _pre_close * 100;
                    string _rise_percentage = rise_percentage.ToString("F2") + "%";
                    if (rise_percentage > 0)
                        _rise_percentage = "+" + _rise_percentage;
                    _rise_percentage = _rise_percentage.PadLeft(7);
                    OverLapRiseInvoke("【" + o._name + "】", rise_value.ToString("F2"), _rise_percentage, tmp_color_index, o._se);
                }
                if (tmp_color_index >= 0 && tmp_color_index < 3)
                {
                    // Storing the picked color lets save_cur_security_over_lap write it. An index
                    // of -1 is not stored.
                    o.color_index = tmp_color_index;
                }
                if (mulity_day_trend_count == 1)
                {
                    o.base_value = _pre_close;
                }

            }
            // Cancelled once handled, like the other one-shot requests in this chain.
            req.Cancel();
        }

        /// <summary>
        /// First step for one overlay: the snapshot request. user_data is set before the handler is
        /// registered, because handle_one_security_overlap_realtime reads the overlay from it.
        /// </summary>
        private void load_one_security_overlap(code_to_name o)
        {
            Quotes.RealtimeRequestArgs context = new Quotes.RealtimeRequestArgs(o._se, over_lap_field_list);
            var requestor = DataService.Current.Provider.SendRequest(context);
            if (requestor == null) return;
            list_last_requestor.Add(requestor);
            context.user_data = o;
            requestor.DoneUI(handle_one_security_overlap_realtime);

        }


        #region 叠加

        /// <summary>
        /// Sends one title-bar update for slot index. For slot 0, the keys are "name0", "latest0"
        /// and "rise_percentage0". Nothing is sent when p_chart_Widget is null.
        /// </summary>
        private void OverLapRiseInvoke(string str1, string str2, string str3, int index, Security sec)
        {
            if (p_chart_Widget != null)
            {
                var en = new TitleBarDataNotifyEventArgs();
                en.IndexListDataDic.Add(new KeyValuePair<string, FieldValue>("name" + index.ToString(), new FieldValue(str1)));
                en.IndexListDataDic.Add(new KeyValuePair<string, FieldValue>("latest" + index.ToString(), new FieldValue(str2)));
                en.IndexListDataDic.Add(new KeyValuePair<string, FieldValue>("rise_percentage" + index.ToString(), new FieldValue(str3)));
                p_chart_Widget.FillOverLapTitleBarContent(null, en, index, sec);
            }
        }
        /// <summary>
        /// Returns the fractional position of a time in a sorted list, or -1 when it is absent. For
        /// example, a hit at index 60 of 121 minutes gives about 0.496. An empty list also gives
        /// -1.
        /// </summary>
        public double overlap_value_to_ratio(DateTime value, List<DateTime> scales)
        {
            int i = scales.BinarySearch(value, new date_compare());
            if (i >= 0)
            {
                return (double)i / scales.Count;
            }
            return -1;
        }
        #endregion

        #region 方法
        /// <summary>
        /// Changes the number of days the trend shows. button_type 0 adds a day, 1 removes one and
        /// 2 resets to a single day. Spot markets, and charts whose add button is missing or
        /// hidden, ignore the call.
        /// </summary>
        public void add_mulity_trend(int button_type, object p)
        {
            if (security.market.IsSpot)
            {
                return;
            }
            if (parent_chart_navi.core_chart.add_button == null || parent_chart_navi.core_chart.add_button.IsVisible == false)
            {
                return;
            }
            if (button_type == 0)
            {
                mulity_day_trend_count++;
                // When p is given, an eleventh day is refused: the count goes back to 10 and a tip
                // is shown.
                if (mulity_day_trend_count >= 11 && p != null)
                {
                    mulity_day_trend_count = 10;
                    new TippBox("Common.TipBox.10Trend", p as UIElement).Show();
                    return;
                }
                // A multi-day view outside the quotation page only changes the count. Inside it,
                // the x axis switches to multi-day mode and the day dates are requested.
                if (mulity_day_trend_count > 1 && is_in_quotation_page)
                {
                    is_first_load = true;

                    parent_canvas.axis_x.is_mulity_trend = true;
                    parent_canvas.axis_x.mulity_count = mulity_day_trend_count;
                    mulity_type = Module.Charting.MulityType.Add;
                    update_index_chart_axis(parent_canvas.axis_x.is_mulity_trend);
                    request_ten_day_date();

                    return;
                }
            }
            else if (button_type == 1)
            {
                mulity_day_trend_count--;
                if (mulity_day_trend_count <= 0)
                {
                    // The count never drops below 1. Going below it restores 1 and shows a tip.
                    mulity_day_trend_count = 1;
                    new TippBox("Common.TipBox.NoLess", p as UIElement).Show();
                    return;
                }
                if (mulity_day_trend_count == 1)
                {
                    parent_canvas.axis_x.is_mulity_trend = false;
                    update_index_chart_axis(parent_canvas.axis_x.is_mulity_trend);
                    StartDataFeed();
                    return;
                }
                // The count is at least 2 here, since the cases of 1 and below have already
                // returned.
                if (mulity_day_trend_count >= 1 && is_in_quotation_page)
                {
                    is_first_load = true;

                    mulity_type = Module.Charting.MulityType.Reduce;
                    parent_canvas.axis_x.mulity_count = mulity_day_trend_count;
                    is_show_jihe_area();
                    if (p_chart_Widget != null)
                    {
                        p_chart_Widget.update_other_chart_axis(parent_canvas.axis_x.is_mulity_trend, mulity_day_trend_count, parent_canvas.has_jihe);
                    }
                    deal_mulity_trend_by_type();
                    return;
                }
            }
            else if (button_type == 2)
            {
                // Resetting restarts the feed only when more than one day was shown.
                parent_canvas.axis_x.is_mulity_trend = false;
                parent_canvas.axis_x.mulity_count = mulity_day_trend_count;
                if (mulity_day_trend_count != 1)
                {
                    mulity_day_trend_count = 1;
                    StartDataFeed();
                    return;
                }
            }
        }

        /// <summary>
        /// Rebuilds the multi-day display from the cached trend data. The effective day count is
        /// the smaller of the known dates and the requested days: 5 requested with 3 dates gives 3.
        /// The cache is replaced by a copy sorted by time.
        /// </summary>
        private void update_and_draw_mulity_once()
        {
            is_show_jihe_area();
            if (p_chart_Widget != null)
            {
                p_chart_Widget.update_other_chart_axis(Math.Min(mulity_date_list.Count, mulity_day_trend_count) > 1 ? true : false, Math.Min(mulity_date_list.Count, mulity_day_trend_count), parent_canvas.has_jihe);
            }

            var _tmp_tre = new Quotes.TrendReplyData(group_trend_data_cache_dic.data.OrderBy(u => u.date_time).ToList(), group_trend_data_cache_dic.data_ex);
            group_trend_data_cache_dic = _tmp_tre;
            string session = time_zone_market_info_service.instance.GetSession(security);
            if (!string.IsNullOrEmpty(session))
            {
                List<DateTime> _tmp_l_time_peroid = new List<DateTime>();
                foreach (var _tmp_l in group_trend_data_cache_dic.data)
                {
                    _tmp_l_time_peroid.Add(_tmp_l.date_time);
                }
                // The axis is built from the actual point times and then given the security's
                // sessions without being cleared. The resulting scales are kept in
                // trend_asix_scales, which GetTimeAixs uses for overlays in a multi-day view.
                parent_canvas.axis_x.set_trading_session_collection_by_date_list(_tmp_l_time_peroid);
                _security.profile.change_trading_sessions(session);
                parent_canvas.axis_x.set_trading_session_collection_no_clear(_security.profile.trading_sessions);
                trend_asix_scales = parent_canvas.axis_x.get_scales();
            }
            on_mulity_update_replied(false);
        }
        #endregion
    }

}
