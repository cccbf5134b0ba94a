/*
 * Builds the multi-day intraday trend view and the multi-day overlay of other securities for
 * TrendAndMaPack. A daily candle request supplies the trading dates, which are stored in
 * mulity_date_list as a map from a yyyyMMdd date to a previous close; get_date picks a date by its
 * position counted from the end of that map. Per-day trend replies are cached by date, and by
 * security for overlays. For the grouped main series they are appended into
 * group_trend_data_cache_dic, sorted by time, and used to rebuild the x-axis trading sessions
 * before a redraw. Replies arrive through DoneUI callbacks, so the order in which they complete
 * decides when each redraw happens.
 */
using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.Sdk.Quotes;
using ICSharpCode.AvalonEdit.Utils;
using Module.Charting.Helper;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Core;

namespace Module.Charting
{   
    // 叠加型走势
    public partial class TrendAndMaPack : TrendBasePack
    {
        #region 新版叠加
        /// <summary>
        /// Sends the daily candle request for trading dates. In its callback it fills
        /// mulity_date_list and requests get_requestor("0"). For day indexes 2 to
        /// mulity_day_trend_count it either reuses a reply from seucrity_to_mulity_trend_dic or
        /// sends a per-day request whose reply goes to on_mulity_trend_replied.
        /// </summary>
        private void request_mulity_data_once()
        {
            // Asks for daily candles with only date_time and open, with no rights adjustment; only
            // the dates are read from the reply.
            var candle_request2 = new CandleRequestArgs(_security, Periods.day, "0", 9, new RightArgs() { Status = RightStatus.NONE }, new List<Field> { QuoteFields.date_time, QuoteFields.open }, is_decrease: true);
            pre_requestor = DataService.Current.Provider.SendRequest(candle_request2);
            // When the provider returns no requestor, nothing is requested and mulity_date_list
            // stays as it was.
            if (pre_requestor == null)
                return;
            pre_requestor.DoneUI((pre_req, data) =>
            {
                var reply2 = data as CandleReplyData;
                for (int i = 0; i < reply2.data.Count; i++)
                {
                    string tmp_date = reply2.data[i][QuoteFields.date_time].ValueAs<string>();
                    // Existing keys are left alone, so a repeated call neither duplicates a date
                    // nor overwrites a close already stored for it.
                    if (!mulity_date_list.ContainsKey(tmp_date))
                    {
                        // Earlier dates start with a previous close of 0; a later trend reply for
                        // that date replaces it.
                        mulity_date_list.Add(tmp_date, 0);
                    }
                }

                // get_today_date returns the x-axis's first scale as yyyyMMdd, or an empty string,
                // in which case no date is added.
                var cur_date = get_today_date();
                // Today is stored with the current pre_close, so the latest day has a base value
                // before its own reply arrives.
                if (!string.IsNullOrEmpty(cur_date) && !mulity_date_list.ContainsKey(cur_date)) mulity_date_list.Add(cur_date, pre_close);


                //走势数据请求回包之前收到了走势数据请求回包，则回收走势数据请求
                pre_req.Cancel();

                bool is_today_replied = false;
                int mulity_replied_count = 0;

                requestor = get_requestor("0");
                // The reply for this request is handled by on_mulity_trend_replied on the UI
                // thread, like the earlier-day replies below.
                if (requestor != null) requestor.DoneUI((req_, replied_) => on_mulity_trend_replied(replied_));

                // i starts at 2 because get_date(1) returns "0". With mulity_day_trend_count 3,
                // the loop handles get_date(2) and get_date(3), the second-last and third-last
                // dates in mulity_date_list.
                for (int i = 2; i <= mulity_day_trend_count; i++)
                {
                    // mulity_trend_date is a shared field and holds the date of the last loop pass
                    // once the loop ends.
                    mulity_trend_date = get_date(i);
                    if (seucrity_to_mulity_trend_dic.Keys.Contains(security) &&
                        seucrity_to_mulity_trend_dic[security].Keys.Contains(mulity_trend_date)
                        && mulity_trend_date != "0")
                    {
                        mulity_replied_count++;
                        var replied = seucrity_to_mulity_trend_dic[security][mulity_trend_date];
                        // An empty cached day ends the whole callback, so the later days in the
                        // loop are not requested.
                        if (replied.data.Count == 0) return;

                        // Cached days are only folded into the group data when this pack is in a
                        // group (m_group_manager_id > 0) and is its main series.
                        if (m_group_manager_id > 0 && _is_main_serise_in_group)
                        {
                            //处理分组组合图之后的背景区分
                            FieldValue close = null;
                            //首个股票：用该走势数据的昨收盘价，做背景区分数据
                            if (replied.data_ex.TryGetValue(QuoteFields.prev_close, out close))
                            {
                                // The cached day's prev_close becomes pre_close and the y-axis
                                // base. It is also written against that day's date in
                                // mulity_date_list so a later Reduce can restore it.
                                pre_close = close.ValueAs<double>();
                                parent_canvas.axis_y.base_value = pre_close;
                                if (replied.data.Count > 0)
                                {
                                    string date_str = replied.data[0].date_time.ToString("yyyyMMdd");
                                    if (mulity_date_list.ContainsKey(date_str))
                                    {
                                        mulity_date_list[date_str] = pre_close;
                                    }
                                }
                            }

                            //其他股票：做归总处理
                            if (group_trend_data_cache_dic == null)
                            {
                                // The first day folded in creates the group container with an
                                // empty data_ex; later days are appended to it.
                                group_trend_data_cache_dic = new TrendReplyData(new List<TrendReplyDataItem>(), new Dictionary<Field, FieldValue>());
                                foreach (var temp in replied.data)
                                {
                                    group_trend_data_cache_dic.data.Add(temp);
                                }
                            }
                            else
                            {
                                foreach (var temp in replied.data)
                                {
                                    group_trend_data_cache_dic.data.Add(temp);
                                }
                            }
                        }

                        if (is_today_replied && (mulity_replied_count == mulity_day_trend_count - 1
                            || mulity_replied_count == mulity_date_list.Count - 1))
                        {
                            update_and_draw_mulity_once();
                        }
                    }
                    else
                    {
                        // get_date returns an empty string when the index is larger than the
                        // number of dates, so the loop stops at the first missing date.
                        if (mulity_trend_date == "") return;
                        // Slot i - 2 holds day index i, so slot 0 is day 2; the collection must
                        // already have that slot or the indexer throws.
                        list_mulity_requestor[i - 2] = get_requestor(mulity_trend_date);
                        var r = list_mulity_requestor[i - 2];
                        if (r == null) return;
                        r.DoneUI(
                            ((req_, replied_) => on_mulity_trend_replied(replied_))
                            );
                    }
                }
            });

        }

        /// <summary>
        /// 选择前面几天的数据
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        private List<string> get_list_date_by_count(int count)
        {
            // Collects the dates for indexes 2 to count, newest first. A count of 4 gives
            // get_date(2), get_date(3) and get_date(4), so the last entry is the oldest date. A
            // count of 1 or less gives an empty list.
            List<string> list_date = new List<string>();
            for (int i = 2; i <= count; i++)
            {
                list_date.Add(get_date(i));
            }

            return list_date;
        }

        /// <summary>
        /// Handles one earlier day's overlay reply for se. It caches the reply, adds its
        /// latest-price points to new_trend_series_data and widens the running min and max. It
        /// records the day's prev_close on the matching list_over_lap entry. Once reply_index
        /// reaches Count, it hands over to do_most_front_request for the oldest date in list.
        /// </summary>
        private void deal_one_day_data(ReplyData data1, ref int reply_index, code_to_name se, string date,
                                                    ref double cur_overlap_max, ref double cur_overlap_min,
                                                    polyline_series_data new_trend_series_data, int Count,
                                                    ref List<string> list, polyline_series new_trend_series)
        {
            // Counted before any check, so a reply that is null or has no data_ex still counts
            // toward Count and cannot hold back the final step.
            reply_index++;

            var replied = data1 as TrendReplyData;
            if (replied == null || replied.data_ex == null) return;

            // The cache is keyed by security and then by date; only the first reply stored for a
            // date is kept.
            if (!mulity_trend_over_lap_data_cache_dic.ContainsKey(se._se))
            {
                Dictionary<string, TrendReplyData> tmp = new Dictionary<string, TrendReplyData>();
                tmp.Add(date, replied);
                mulity_trend_over_lap_data_cache_dic.Add(se._se, tmp);
            }
            else if (!mulity_trend_over_lap_data_cache_dic[se._se].ContainsKey(date))
            {
                mulity_trend_over_lap_data_cache_dic[se._se].Add(date, replied);
            }

            foreach (var temp_data in replied.data)
            {
                double val = temp_data.field_values[QuoteFields.latest].ValueAs<double>();
                // NaN prices are dropped and do not affect the min and max.
                if (double.IsNaN(val)) continue;

                if (val > cur_overlap_max) cur_overlap_max = val;
                if (val < cur_overlap_min) cur_overlap_min = val;

                new_trend_series_data.points.Add(new polyline_point(val, temp_data.date_time));
            }

            var _data_ex = replied.data_ex;
            // prev_close stays 0 when the reply has none, and the check below skips both 0 and
            // NaN, so no base value is recorded for that day.
            var prev_close = 0.0;
            if (_data_ex.ContainsKey(QuoteFields.prev_close))
            {
                prev_close = _data_ex[QuoteFields.prev_close].ValueAs<double>();
            }

            double base_value = prev_close;
            var list_temp = replied.data;
            if (list_temp.Count > 0)
            {
                // The key is the date of the day's first point in yyyyMMdd, the same form used for
                // the keys of mulity_date_list.
                string list_date = list_temp[0].date_time.ToString("yyyyMMdd");
                if (!double.IsNaN(base_value) && base_value != 0)
                {
                    foreach (var code in list_over_lap)
                    {
                        if (code._se == se._se)
                        {
                            // Only the first base value recorded for a date is kept for each
                            // overlay security.
                            if (!code.over_mulity_date_basevalue.ContainsKey(list_date))
                            {
                                code.over_mulity_date_basevalue.Add(list_date, base_value);
                            }
                        }
                    }
                }
            }

            // Day replies can arrive in any order, so the series is re-sorted by time after each
            // one to keep the line in time order.
            List<polyline_point> _list = new_trend_series_data.points.OrderBy(a => a.date_time).ToList();
            new_trend_series_data.points.Clear();
            foreach (var temp in _list)
            {
                new_trend_series_data.points.Add(temp);
            }
            // Runs only on the last of the Count replies and only when axis_ya has a range.
            // list[list.Count - 1] is the oldest date from get_list_date_by_count.
            if (parent_canvas.axis_ya != null && parent_canvas.axis_ya.ranges.Count > 0 && reply_index == Count)
            {
                //获取最前面一个末端点的数据
                do_most_front_request(list[list.Count - 1], se, new_trend_series, new_trend_series_data, cur_overlap_max, cur_overlap_min);
            }
        }

        /// <summary>
        /// 请求不同股票的叠加走势图
        /// </summary>
        /// <param name="se"></param>
        /// <param name="new_trend_series"></param>
        /// <param name="new_trend_series_data"></param>
        /// <param name="cur_overlap_max"></param>
        /// <param name="cur_overlap_min"></param>
        private void request_over_lap_mulity_trend(code_to_name se, polyline_series new_trend_series, polyline_series_data new_trend_series_data,
                                                        double cur_overlap_max, double cur_overlap_min)
        {
            // The cache is created lazily here and is shared with deal_one_day_data,
            // most_front_deal_done_ui and do_most_front_request.
            if (mulity_trend_over_lap_data_cache_dic == null) mulity_trend_over_lap_data_cache_dic = new Dictionary<Security, Dictionary<string, TrendReplyData>>();
            // date_list holds mulity_day_trend_count - 1 dates, from newest to oldest.
            var date_list = get_list_date_by_count(mulity_day_trend_count);
            int reply_index = 0;
            var fields = new List<Field> { QuoteFields.latest };
           
            int Count = 0;

            // With a single earlier day, that day is also the oldest, so it goes straight to the
            // request for the oldest date. With mulity_day_trend_count 1 or less, date_list is
            // empty, Count becomes -1 and the loop does nothing.
            if (date_list.Count == 1)
            {
                //获取最前面一个末端点的数据
                do_most_front_request(date_list[0], se, new_trend_series, new_trend_series_data, cur_overlap_max, cur_overlap_min);
                return;
            }
            // The oldest date is left out of the loop because do_most_front_request handles it
            // last. For example, 3 dates give Count 2, and the loop handles the two newer days.
            Count = date_list.Count - 1;
            for (int i = 0; i < Count; i++)
            {
                var date = date_list[i];

                // Cached days are handled at once, so when every day is cached the oldest-date
                // step also runs inside this call.
                if (mulity_trend_over_lap_data_cache_dic.ContainsKey(se._se) && mulity_trend_over_lap_data_cache_dic[se._se].ContainsKey(date))
                {
                    deal_one_day_data(mulity_trend_over_lap_data_cache_dic[se._se][date], ref reply_index, se, date, ref cur_overlap_max,
                                                    ref cur_overlap_min, new_trend_series_data, Count, ref date_list, new_trend_series);
                }
                else
                {
                    var args = new TrendRequestArgs(se._se, date, fields);
                    Weldalio.Sdk.Requestor requestor = DataService.Current.Provider.SendRequest(args);
                    if (requestor != null) requestor.DoneUI(
                        (req, data1) => {

                            // reply_index and the min and max are captured locals, so every
                            // callback updates the same running values and counter.
                            deal_one_day_data(data1, ref reply_index, se, date, ref cur_overlap_max,
                                                    ref cur_overlap_min, new_trend_series_data, Count, ref date_list, new_trend_series);
                            req.Cancel();
                        }
                    );
                }
            }
        }

        /// <summary>
        /// Handles the oldest day's overlay reply. It caches the reply and merges its points as
        /// deal_one_day_data does. It then takes the day's prev_close as the overlay's base value,
        /// widens the shared percentage y-range if needed, assigns all series data and redraws.
        /// </summary>
        private void most_front_deal_done_ui(ReplyData data1, code_to_name se, string date, ref double cur_overlap_max, 
                                                    ref double cur_overlap_min, polyline_series_data new_trend_series_data,
                                                    polyline_series new_trend_series)
        {
            var replied = data1 as TrendReplyData;
            if (replied == null || replied.data_ex == null) return;

            if (!mulity_trend_over_lap_data_cache_dic.ContainsKey(se._se))
            {
                Dictionary<string, TrendReplyData> tmp = new Dictionary<string, TrendReplyData>();
                tmp.Add(date, replied);
                mulity_trend_over_lap_data_cache_dic.Add(se._se, tmp);
            }
            else if (!mulity_trend_over_lap_data_cache_dic[se._se].ContainsKey(date))
            {
                mulity_trend_over_lap_data_cache_dic[se._se].Add(date, replied);
            }

            foreach (var temp_data in replied.data)
            {
                var _fv = temp_data.field_values[QuoteFields.latest];
                double val = _fv.ValueAs<double>();
                if (double.IsNaN(val)) continue;

                if (val > cur_overlap_max) cur_overlap_max = val;
                if (val < cur_overlap_min) cur_overlap_min = val;

                new_trend_series_data.points.Add(new polyline_point(val, temp_data.date_time));
            }

            // Re-sorting keeps the oldest day's points in time order with the days already merged.
            List<polyline_point> _list_ex = new_trend_series_data.points.OrderBy(a => a.date_time).ToList();
            new_trend_series_data.points.Clear();
            foreach (var temp in _list_ex)
            {
                new_trend_series_data.points.Add(temp);
            }

            var _data_ex = replied.data_ex;          
            FieldValue _temp;
            double _prev_close = 0.0;
            // The previous close is needed to scale the overlay.
            if (_data_ex.ContainsKey(QuoteFields.prev_close))
            {
                _temp = _data_ex[QuoteFields.prev_close];
                _prev_close = _temp.ValueAs<double>();
            }
            else
            {
                // Without a prev_close, the main series get their data again and
                // update_9zhuan_data runs, but the axes and overlay bounds are left unchanged.
                hlz_series.series_data = hlz_series_data;
                ma_series.series_data = ma_series_data;
                trend_series.series_data = trend_series_data;
                bid_series.series_data = bid_series_data;
                info_mine_series.series_data = m_info_mine_series_data;
                update_9zhuan_data();
                return;
            }
            double base_value = _prev_close;
            if (!double.IsNaN(base_value) && base_value != 0)
            {
                // The base value is set on the code_to_name entry and on every overlay polyline
                // for the same security; the per-overlay bounds below are computed from it.
                se.base_value = base_value;
                foreach (var newse in list_over_lap_polyline)
                {
                    if (newse.security == se._se) newse.base_value = base_value;
                }
            }

            var list_temp = replied.data;
            if (list_temp.Count > 0)
            {
                string list_date = list_temp[0].date_time.ToString("yyyyMMdd");
                if (!double.IsNaN(base_value) && base_value != 0)
                {
                    foreach (var code in list_over_lap)
                    {
                        if (code._se == se._se)
                        {
                            if (!code.over_mulity_date_basevalue.ContainsKey(list_date))
                            {
                                code.over_mulity_date_basevalue.Add(list_date, base_value);
                            }
                        }
                    }
                }
            }

            if (replied.data_ex.Count <= 0)
            {
                foreach (var code in list_over_lap)
                {
                    if (code._se == se._se)
                    {
                        if (code.over_mulity_date_basevalue.Count > 0)
                        {
                            base_value = code.over_mulity_date_basevalue.Last().Value;
                            se.base_value = base_value;
                            foreach (var newse in list_over_lap_polyline)
                            {
                                if (newse.security == se._se) newse.base_value = base_value;
                            }
                        }
                    }
                }
            }
            // Example: base 10, min 9.5, max 10.8 give deviations 0.5 and 0.8, so yLimit_value is
            // 0.8.
            double min_value = Math.Abs(base_value - cur_overlap_min);
            double max_value = Math.Abs(base_value - cur_overlap_max);
            double yLimit_value = Math.Max(min_value, max_value);

            if (parent_canvas.axis_ya != null && parent_canvas.axis_ya.ranges.Count > 0)
            {
                double yLimit = parent_canvas.axis_ya.ranges[0].max;
                // The deviation becomes a fraction of the base, 0.8 / 10 = 0.08. The range only
                // ever widens: if axis_ya's current max is 0.05, 0.08 is kept; if it is 0.1, 0.1
                // is kept.
                double yynew = yLimit_value / base_value;
                double yLimit_new = Math.Max(yLimit, yynew);
                // Rounds up to four decimals, so 0.08123 becomes 0.0813.
                yLimit_new = Math.Ceiling(yLimit_new * 10000) / 10000;

                {
                    {
                        if (new_trend_series_data.points.Count > 0)
                        {
                            // The main axis keeps its own base. A base of 20 with 0.0813 gives
                            // 18.374 to 21.626, while axis_ya gets -0.0813 to 0.0813, so both axes
                            // show the same percentage.
                            double max_yd = parent_canvas.axis_y.base_value * (1 + yLimit_new);
                            double min_yd = parent_canvas.axis_y.base_value * (1 - yLimit_new);

                            parent_canvas.axis_y.set_single_range(min_yd, max_yd);
                            parent_canvas.axis_ya.set_single_range(-yLimit_new, yLimit_new);
                            parent_canvas.axes.replot();

                            new_trend_series.series_data = new_trend_series_data;
                            foreach (var series_toSec in list_over_lap_polyline)
                            {
                                // Each overlay gets price bounds from its own base with the same
                                // fraction, so lines of different price levels share one
                                // percentage scale.
                                series_toSec.series.over_lap_y_max = series_toSec.base_value * (1 + yLimit_new);
                                series_toSec.series.over_lap_y_min = series_toSec.base_value * (1 - yLimit_new);
                                series_toSec.series.replot();
                            }
                        }

                        // The main series are assigned their data again so they redraw against the
                        // new ranges.
                        hlz_series.series_data = hlz_series_data;
                        parent_canvas.plot_gridlines();
                        ma_series.series_data = ma_series_data;
                        trend_series.series_data = trend_series_data;
                        bid_series.series_data = bid_series_data;
                        info_mine_series.series_data = m_info_mine_series_data;

                        update_9zhuan_data();
                    }
                }
            }
        }

        /// <summary>
        /// 请求最前面一天的数据，为了获取其中的昨收盘价
        /// </summary>
        /// <param name="date"></param>
        /// <param name="se"></param>
        /// <param name="new_trend_series"></param>
        /// <param name="new_trend_series_data"></param>
        /// <param name="cur_overlap_max"></param>
        /// <param name="cur_overlap_min"></param>
        private void do_most_front_request(string date, code_to_name se, polyline_series new_trend_series, polyline_series_data new_trend_series_data,
                                                    double cur_overlap_max, double cur_overlap_min)
        {
            // Uses the cached reply for this security and date if there is one, handling it at
            // once. Otherwise it requests that day's latest prices. The min and max arrive by
            // value, so updates made while handling the reply stay inside this request.
            if (mulity_trend_over_lap_data_cache_dic.ContainsKey(se._se) && mulity_trend_over_lap_data_cache_dic[se._se].ContainsKey(date))
            {
                most_front_deal_done_ui(mulity_trend_over_lap_data_cache_dic[se._se][date], se, date, ref cur_overlap_max,
                                                    ref cur_overlap_min, new_trend_series_data, new_trend_series);
                
            }
            else
            {
                var fields = new List<Field> { QuoteFields.latest };
                var dayRequestArgs = new TrendRequestArgs(se._se, date,  fields);              

                var requestor = DataService.Current.Provider.SendRequest(dayRequestArgs);
                if (requestor != null) requestor.DoneUI((req, data1) => {
                    most_front_deal_done_ui(data1, se, date, ref cur_overlap_max, ref cur_overlap_min,
                                                new_trend_series_data, new_trend_series);
                    // The requestor is cancelled once its reply has been handled.
                    req.Cancel();
                });
                            
            }

        }

        
        /// <summary>
        /// Returns "0" for index 1. Otherwise it returns the key at position Count - index in the
        /// map's enumeration order: with 10 dates, index 2 gives position 8, the second-last key.
        /// An index of 0 or one larger than the date count matches no position, so the result is an
        /// empty string.
        /// </summary>
        private string get_date(int index)
        {
            string ret = "";
            if (index == 1) return "0";

            int pos = mulity_date_list.Count - index;
            int count = 0;
            // The loop does not stop at the match; each position occurs once, so ret ends up as
            // that single key.
            foreach (KeyValuePair<string, double> date in mulity_date_list)
            {                
                if (pos == count)
                {
                    ret = date.Key;
                }

                count++;
            }

            return ret;            
        }

        /// <summary>
        /// 两两图，交换位置的时候，更新对方的axis位置
        /// </summary>
        private void update_index_chart_axis(bool is_mulity)
        {
            // Finds the nearest chart_group_Widget parent once and keeps it in p_chart_Widget;
            // when none is found, no other chart is updated.
            if (p_chart_Widget == null)
            {
                p_chart_Widget = Weldalio.Sdk.Helpers.get_nearest_parent_with_type<chart_group_Widget>(parent_chart_navi);
            }
            if (p_chart_Widget != null)
            {
                // Passes the multi-day flag, the day count and has_jihe so the paired chart can
                // line up its axis.
                p_chart_Widget.update_other_chart_axis(is_mulity, mulity_day_trend_count, parent_canvas.has_jihe);
            }
        }

        /// <summary>
        /// 请求10日走势的交易日数据
        /// </summary>
        private void request_ten_day_date()
        {
            // A security flagged IsBad gets no date request and no multi-day handling.
            if (_security.IsBad) return;
            {
              
                // The date list is fetched only while it is empty; later calls reuse it and go
                // straight to deal_mulity_trend_by_type.
                if (mulity_date_list.Count == 0)
                {
                    var candle_request = new CandleRequestArgs(_security, Periods.day, "0", 9, new RightArgs() { Status = RightStatus.NONE }, new List<Field> { QuoteFields.date_time, QuoteFields.open }, is_decrease: true);
                    Weldalio.Sdk.Requestor pre_requestor = DataService.Current.Provider.SendRequest(candle_request);
                    if (pre_requestor != null) pre_requestor.DoneUI((pre_req, data) =>
                    {
                        var reply = data as CandleReplyData;
                       
                        for (int i = 0; i < reply.data.Count; i++)
                        {
                            string tmp_date = reply.data[i][QuoteFields.date_time].ValueAs<string>();
                            // The last candle in the reply is stored with the current pre_close,
                            // while the other dates get 0 until their trend replies fill them in.
                            if (i == reply.data.Count - 1)
                            {
                                //解决bug253
                                if (!mulity_date_list.ContainsKey(tmp_date))
                                {
                                    mulity_date_list.Add(tmp_date, pre_close);
                                }
                                continue;
                            }
                            if (!mulity_date_list.ContainsKey(tmp_date))
                            {
                                mulity_date_list.Add(tmp_date, 0);
                            }
                        }

                        var cur_date = get_today_date();
                        if (!string.IsNullOrEmpty(cur_date) && !mulity_date_list.ContainsKey(cur_date)) mulity_date_list.Add(cur_date, pre_close);
                        // One date or none means no multi-day view. The count resets to 1, the
                        // x-axis flag is cleared and the list is emptied, so the next call
                        // requests the dates again.
                        if (mulity_date_list.Count <= 1)
                        {
                            mulity_day_trend_count = 1;
                            parent_canvas.axis_x.is_mulity_trend = false;
                            mulity_date_list.Clear();
                            return;
                        }

                        is_show_jihe_area();

                        // The paired chart is only notified when p_chart_Widget has already been
                        // found.
                        if (p_chart_Widget != null)
                        {
                            p_chart_Widget.update_other_chart_axis(parent_canvas.axis_x.is_mulity_trend, mulity_day_trend_count, parent_canvas.has_jihe);
                        }

                        deal_mulity_trend_by_type();
                        pre_req.Cancel();
                    });
                }
                else
                {
                    is_show_jihe_area();

                    deal_mulity_trend_by_type();
                }
            }
        }

        /// <summary>
        /// Returns the date of the x-axis's first scale as yyyyMMdd, or an empty string when there
        /// are no scales; callers skip the empty result.
        /// </summary>
        private string get_today_date()
        {
            var _asix_scales = parent_canvas.axis_x.get_scales();
            if (_asix_scales.Count > 0)
            {
                return _asix_scales[0].ToString("yyyyMMdd");
            }

            return string.Empty;
        }

        /// <summary>
        /// 进入/退出10日的时候，处理逻辑控制
        /// </summary>
        private void deal_mulity_trend_by_type()
        {
            // Any exception is swallowed, which leaves the fields in whatever state they reached
            // before the throw.
            try
            {

                // Add requests the day at index mulity_day_trend_count; a count of 3 asks for the
                // third-last date.
                if (mulity_type == MulityType.Add)
                {
                    string date = get_date(mulity_day_trend_count);
                    // When there is no date for that index, the count is clamped to the number of
                    // dates (1 if none), multi-day mode is turned off and the paired chart is
                    // updated.
                    if (date == "")
                    {
                        //如果没有数据，则固定死当前的修改
                        mulity_day_trend_count = mulity_date_list.Count == 0 ? 1 : mulity_date_list.Count;
                        parent_canvas.axis_x.is_mulity_trend = false;
                        parent_canvas.axis_x.mulity_count = mulity_day_trend_count;
                        update_index_chart_axis(parent_canvas.axis_x.is_mulity_trend);
                        return;
                    }
                    mulity_trend_date = date;
                    request_per_day_data_for_mulity_trend();
                }
                else if (mulity_type == MulityType.Reduce)
                {
                    // Reduce drops the day at index mulity_day_trend_count + 1, which was the
                    // oldest day shown before the count went down.
                    string date = get_date(mulity_day_trend_count + 1);
                    mulity_trend_date = date;
                    if (date == "") return;

                    List<DateTime> date_list = new List<DateTime>();
                    // Points are removed by reference; the group list holds the same item objects
                    // that on_mulity_trend_replied stored in the per-date cache.
                    foreach (var mulity_temp in mulity_trend_data_cache_dic[date].data)
                    {
                        group_trend_data_cache_dic.data.Remove(mulity_temp);
                    }


                    foreach (var data in group_trend_data_cache_dic.data)
                    {
                        date_list.Add(data.date_time);
                    }

                    // Trading sessions are rebuilt from the remaining point times only when the
                    // market returns a non-empty session string.
                    var whole = Weldalio.Sdk.time_zone_market_info_service.instance.GetSession(security);
                    if (!string.IsNullOrEmpty(whole))
                    {
                        parent_canvas.axis_x.set_trading_session_collection_by_date_list(date_list);
                        _security.profile.change_trading_sessions(whole);
                        parent_canvas.axis_x.set_trading_session_collection_no_clear(_security.profile.trading_sessions);
                        trend_asix_scales = parent_canvas.axis_x.get_scales();
                    }

                    // The previous close stored for the day that is now the oldest becomes
                    // pre_close and the y-axis base.
                    var temp_date = get_date(mulity_day_trend_count);
                    if (mulity_date_list.ContainsKey(temp_date))
                    {
                        pre_close = mulity_date_list[temp_date];
                        parent_canvas.axis_y.base_value = pre_close;
                    }

                    on_mulity_update_replied(false);

                }
            }
            catch (Exception)
            {
            }
        }



        /// <summary>
        /// 请求每天走势图数据
        /// </summary>
        private void request_per_day_data_for_mulity_trend()
        {
            // A cached reply for mulity_trend_date is handled at once without a new request.
            if (mulity_trend_data_cache_dic == null) mulity_trend_data_cache_dic = new Dictionary<string, TrendReplyData>();
            if (mulity_trend_data_cache_dic.Keys.Contains(mulity_trend_date))
            {
                on_mulity_trend_replied(mulity_trend_data_cache_dic[mulity_trend_date]);
                return;
            }


            var requestor = request();
            // The reply is handled on the UI thread, after which the local reference is dropped
            // and the requestor is cancelled.
            if (requestor != null) requestor.DoneUI((req, data) => {
                on_mulity_trend_replied(data);
                data = null;
                req.Cancel();
            });
        }

        private void on_mulity_trend_replied(ReplyData replied)
        {
            try
            {
                // A reply that is not TrendReplyData throws into the catch, and an empty reply
                // returns; neither changes any state.
                var reply = replied as TrendReplyData;
                if (reply.data.Count == 0) return;
                // Only the grouped main series merges days here; for any other pack the reply is
                // not used.
                if (m_group_manager_id > 0 && _is_main_serise_in_group)
                {
                    // The "0" key refers to the group container, added once.
                    if (!mulity_trend_data_cache_dic.Keys.Contains("0"))
                    {
                        mulity_trend_data_cache_dic.Add("0", group_trend_data_cache_dic);
                    }

                    var mulity_keys = mulity_trend_data_cache_dic.Keys;
                    // The reply is cached under its first point's date; the first reply cached for
                    // a date is kept.
                    if (!mulity_keys.Contains(reply.data[0].date_time.ToString("yyyyMMdd")))
                    {
                        mulity_trend_data_cache_dic.Add(reply.data[0].date_time.ToString("yyyyMMdd"), reply);
                    }
                    //处理分组组合图之后的背景区分
                    FieldValue close = null;
                    //首个股票：用该走势数据的昨收盘价，做背景区分数据
                    if (reply.data_ex.TryGetValue(QuoteFields.prev_close, out close))
                    {
                        // The day's prev_close becomes pre_close and the y-axis base. It is also
                        // stored in mulity_date_list for that date, where a later Reduce reads it.
                        pre_close = close.ValueAs<double>();
                        parent_canvas.axis_y.base_value = pre_close;
                        if (reply.data.Count > 0)
                        {
                            string date_str = reply.data[0].date_time.ToString("yyyyMMdd");
                            if (mulity_date_list.ContainsKey(date_str))
                            {
                                mulity_date_list[date_str] = pre_close;
                            }
                        }
                    }
                    
                    // The points are appended without a duplicate check, so the same day merged
                    // twice appears twice.
                    foreach (var temp in reply.data)
                    {
                        group_trend_data_cache_dic.data.Add(temp);                        
                    }

         
                    // A new list sorted by time is built; the group container's data_ex is carried
                    // over unchanged.
                    var _temp_list = from n in group_trend_data_cache_dic.data orderby n.date_time select n;
                    var tr_data = new TrendReplyData(_temp_list.ToList(), group_trend_data_cache_dic.data_ex);

                    var whole = Weldalio.Sdk.time_zone_market_info_service.instance.GetSession(security);
                    if (!string.IsNullOrEmpty(whole))
                    {
                        List<DateTime> date_list = new List<DateTime>();
                        foreach (var data in tr_data.data)
                        {
                            date_list.Add(data.date_time);
                        }
                        parent_canvas.axis_x.set_trading_session_collection_by_date_list(date_list);
                        _security.profile.change_trading_sessions(whole);
                        parent_canvas.axis_x.set_trading_session_collection_no_clear(_security.profile.trading_sessions);
                        trend_asix_scales = parent_canvas.axis_x.get_scales();
                    }


                    // The sorted container replaces the group cache, so later appends and Reduce
                    // removals work on the time-ordered list.
                    group_trend_data_cache_dic = tr_data;
                    on_mulity_update_replied(false);
                }
            }
            catch (Exception)
            {
            }

        }
        #endregion
    }
}
