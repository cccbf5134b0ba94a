/*
 * Builds the multi-day intraday trend for the widget's security by keeping a date-ordered map of
 * recent trading days and a combined cache of trend points for the days shown.
 * request_ten_day_date fills the day map once from daily candles and hands off to
 * deal_mulity_trend_by_type, which either fetches one more day (Add) or strips the oldest shown
 * day (Reduce). A fetched day reaches on_mulity_trend_replied, which files it in the per-day
 * cache, sets the base price, and merges its points into group_trend_data_cache_dic through
 * FuturesIndexReCalculate. Both paths then rebuild the x-axis trading sessions from the remaining
 * timestamps and redraw through on_mulity_update_replied.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using ReplyData = Weldalio.Core.ReplyData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.UI;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.ViewModel;
using Weldalio.DataModel.Business;

namespace Weldalio.Widgets
{
	public sealed partial class TrendAndMaPack
		: TrendBasePack
		, IFunctionSettable
	{
        private async Task request_ten_day_date()
        {
            // A null or bad security leaves the day map and axes untouched.
            if (Weldalio.Core.Security.IsNullOrBad(_security))
            {
                return;
            }

            // The day map is filled only while empty; later calls reuse it and go straight to the
            // Add or Reduce handling.
            if (mulity_date_list.Count == 0)
            {
                // Asks for 9 daily candles with only the date and open fields; their prices are
                // not read, only the dates.
                var items = await NewProtocol.DataCenter.RequestCandleV2(_security, Periods.day, 9, "0", new List<QuoteField> { QuoteFields.date_time, QuoteFields.open }, new RightArgs { Status = default });
                var d = new CandleReplyDataV2(items, Periods.day, null);
                for (int i = 0; i < d.data.Count; ++i)
                {
                    var str = d.data[i][QuoteFields.date_time].ValueAsString();

                    // Only the newest candle gets the current pre_close; older days start at 0 and
                    // get their real base value when their trend data arrives.
                    if (i == d.data.Count - 1)
                    {
                        if (!mulity_date_list.ContainsKey(str))
                        {
                            mulity_date_list.Add(str, pre_close);
                        }
                    }
                    else
                    {
                        if (!mulity_date_list.ContainsKey(str))
                        {
                            mulity_date_list.Add(str, 0);
                        }
                    }
                }
                var today_date_str = get_today_date();
                // Example: with candles D1..D9 and today T not among them, the map ends with 10
                // entries, D1..D8 at 0 and D9 and T at pre_close. If T equals D9 nothing is added
                // and no re-sort happens.
                if (!string.IsNullOrEmpty(today_date_str) && !mulity_date_list.ContainsKey(today_date_str))
                {
                    mulity_date_list.Add(today_date_str, pre_close);
                    // Re-sorting by key string keeps yyyyMMdd keys in date order after today is
                    // appended.
                    mulity_date_list = mulity_date_list.OrderBy(x => x.Key).ToDictionary(x => x.Key, y => y.Value);
                }
                // One day or none gives nothing to combine, so the widget falls back to a
                // single-day trend and the map is cleared, which makes the next call request
                // again.
                if (mulity_date_list.Count <= 1)
                {
                    mulity_day_trend_count = 1;
                    parent_canvas.axis_x.is_mulity_trend = false;
                    mulity_date_list.Clear();
                    return;
                }

                is_show_jihe_area();


				if(p_chart_Widget != null)
				{
                    // Keeps the companion chart's x-axis in step with the multi-day state and the
                    // jihe area flag set just above.
                    p_chart_Widget.update_other_chart_axis(parent_canvas.axis_x.is_mulity_trend, mulity_day_trend_count, parent_canvas.has_jihe);
				}

				
                
                deal_mulity_trend_by_type();
            }
            else
            {
                is_show_jihe_area();
                deal_mulity_trend_by_type();
            }
        }

        private string get_today_date()
        {
            // The first x-axis scale is taken as today; with no scales an empty string is returned
            // and today is not added to the day map.
            var l = parent_canvas.axis_x.get_scales();
            if (l.Count > 0)
            {
                return l[0].ToString("yyyyMMdd");
            }
            return string.Empty;
        }

        /// <summary>
        /// As async void, callers cannot await this; any exception is caught and logged below
        /// instead of reaching them.
        /// </summary>
        private async void deal_mulity_trend_by_type()
        {
            try
            {
                if (mulity_type == MulityType.Add)
                {
                    // get_date returns "" when no further day is available for the current count.
                    var str_date = get_date(mulity_day_trend_count);
                    if (str_date == "")
                    {
                        // With no more days, the count is clamped to the number of known days (at
                        // least 1), and multi-day mode stays on only when that clamped count
                        // exceeds 1.
                        mulity_day_trend_count = mulity_date_list.Count == 0 ? 1 : mulity_date_list.Count;
                        parent_canvas.axis_x.is_mulity_trend = false;
                        if (mulity_day_trend_count > 1)
                        {
                            parent_canvas.axis_x.is_mulity_trend = true;
                        }
                        parent_canvas.axis_x.mulity_count = mulity_day_trend_count;

                        update_index_chart_axis(parent_canvas.axis_x.is_mulity_trend);

                        return;
                    }
                    mulity_trend_date = str_date;

                    // mulity_trend_date must be set before this call, since the request reads it.
                    await request_per_day_data_for_mulity_trend();
                    return;
                }

                if (mulity_type == MulityType.Reduce)
                {
                    // The day to drop is the one after the current count; mulity_trend_date is set
                    // even when it is empty.
                    var str_date = get_date(mulity_day_trend_count + 1);
                    mulity_trend_date = str_date;
                    if (str_date == "")
                    {
                        return;
                    }
                    var l = new List<DateTime>();

                    //需要把这个date时间的数据从mulity_trend_data_cache_dic中剔除出去
                    if (mulity_trend_data_cache_dic.ContainsKey(str_date))
                    {
                        // When that day's reply is cached, its own point objects are removed from
                        // the combined list.
                        var d = mulity_trend_data_cache_dic[str_date];
                        foreach (var item in d.data)
                        {
                            group_trend_data_cache_dic.data.Remove(item);
                        }
                    }
                    else
                    {
                        // Without a cached reply, points are removed by matching their yyyyMMdd
                        // date string instead.
                        group_trend_data_cache_dic.data.RemoveAll(q => q.date_time.ToString("yyyyMMdd").Equals(str_date));
                    }
                    foreach (var item in group_trend_data_cache_dic.data)
                    {
                        l.Add(item.date_time);
                    }

                    var session = time_zone_market_info_service.instance.GetSession(Security);
                    if (!string.IsNullOrEmpty(session))
                    {
                        // The x-axis sessions are rebuilt from the timestamps that remain, so the
                        // dropped day's span disappears from the axis.
                        parent_canvas.axis_x.set_trading_session_collection_by_date_list(l);

                        var convertArg = Helpers.GetTimeConvertArg(_security, _showExchangeTime, _security);
                        TradeTimeSpanCollectionHelper.ChangeTradeTime(_security.Market, session, convertArg);

                        parent_canvas.axis_x.set_trading_session_collection_no_clear(_security.Market.Info.TradeTime);
                        // Scales are cached again because the session change alters them.
                        trend_asix_scales = parent_canvas.axis_x.get_scales();
                    }
                    // The base value becomes the stored pre_close of the new oldest day; if that
                    // date is not in the day map, the previous pre_close stays.
                    var pre_close_str = get_date(mulity_day_trend_count);
                    if (mulity_date_list.ContainsKey(pre_close_str))
                    {
                        pre_close = mulity_date_list[pre_close_str];
                        parent_canvas.axis_y.base_value = pre_close;
                    }
                    on_mulity_update_replied(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                Weldalio.Core.Protocols.Logger.Error(ex.ToString(), true);
            }
        }
        private async Task request_per_day_data_for_mulity_trend()
        {
            // The per-day cache is created on first use.
            if (mulity_trend_data_cache_dic == null)
                mulity_trend_data_cache_dic = new Dictionary<string, TrendReplyData>();
            // A day fetched before is replayed from the cache rather than requested again.
            if (mulity_trend_data_cache_dic.Keys.Contains(mulity_trend_date))
            {
                var replied = mulity_trend_data_cache_dic[mulity_trend_date];
                on_mulity_trend_replied(replied);
                return;
            }
            var replied2 = await request();
            on_mulity_trend_replied(replied2);
        }
        private void on_mulity_trend_replied(ReplyData replied)
        {
            try
            {
                // A null or non-trend reply throws on the next line; that exception, like any
                // other here, is swallowed by the empty catch.
                var reply = replied as TrendReplyData;

                if (reply.data.Count == 0)
                {
                    return;
                }

                // Only the main series of a chart group merges days; in every other case the reply
                // is ignored.
                if (m_group_manager_id > 0 && _is_main_serise_in_group)
                {
                    // Before the first merge, the existing combined cache is filed under key "0".
                    if (!mulity_trend_data_cache_dic.Keys.Contains("0"))
                    {
                        mulity_trend_data_cache_dic.Add("0", group_trend_data_cache_dic);
                    }

                    var sDate = reply.data[0].date_time.ToString("yyyyMMdd");

                    // For futures index series the key comes from the trade day of the reply
                    // rather than from its first timestamp.
                    if (ShouldUseFuturesIndex)
                    {
                        //下游连续合约的时候以交易日为键值去重
                        sDate = GetTradeDay(reply.data).ToString("yyyMMdd");
                        var date = GetTradeDay(reply.data);
                        if (!mulity_trend_data_cache_dic.Keys.Contains(sDate))
                        {
                            mulity_trend_data_cache_dic.Add(sDate, reply);
                        }
                    }
                    else
                    {
                        if (!mulity_trend_data_cache_dic.Keys.Contains(sDate))
                        {
                            mulity_trend_data_cache_dic.Add(sDate, reply);
                        }
                    }

                    // The base price comes from prev_close, and for futures, spot and options
                    // pre_settlement replaces it when present; nothing changes when prev_close is
                    // missing.
                    if ( reply.data_ex.TryGetValue(QuoteFields.prev_close, out var fv_pre))
                    {
                        pre_close = fv_pre.ValueAsDouble();
                        if (_security.Market.IsFutureOrSpot()||_security.Market.IsOption())
                        {
                            if (reply.data_ex.TryGetValue(QuoteFields.pre_settlement, out var fv_pre_settlement))
                                pre_close = fv_pre_settlement.ValueAsDouble();

                        }
                        parent_canvas.axis_y.base_value = pre_close;

                        if (reply.data.Count > 0)
                        {
                            // The day map entry for this trade day gets the real base price in
                            // place of its placeholder.
                            var dStr = GetTradeDay(reply.data).ToString("yyyyMMdd");
                            if (mulity_date_list.ContainsKey(dStr))
                            {
                                mulity_date_list[dStr] = pre_close;
                            }
                        }
                    }
                    // This must run before the sort below, because it appends the new day's points
                    // to the combined list.
                    FuturesIndexReCalculate(reply);

                    // The combined points are sorted by time into a new reply that keeps the
                    // existing extra fields, so an earlier day appended last ends up first.
                    var data = new TrendReplyData(group_trend_data_cache_dic.data.OrderBy(u => u.date_time).ToList(), group_trend_data_cache_dic.data_ex);

                    var session = time_zone_market_info_service.instance.GetSession(Security);


                    if (!string.IsNullOrEmpty(session))
                    {
                        var dL = new List<DateTime>();

                        foreach (var item in data.data)
                        {
                            dL.Add(item.date_time);
                        }

                        // The x-axis sessions are rebuilt from every merged timestamp, then the
                        // market trade times are converted for exchange or local display.
                        parent_canvas.axis_x.set_trading_session_collection_by_date_list(dL);

                        var convertArg = Helpers.GetTimeConvertArg(_security, _showExchangeTime, _security);
                        TradeTimeSpanCollectionHelper.ChangeTradeTime(_security.Market, session, convertArg);
                        parent_canvas.axis_x.set_trading_session_collection_no_clear(_security.Market.Info.TradeTime);

                        trend_asix_scales = parent_canvas.axis_x.get_scales();

                    }
                    // The sorted reply replaces the combined cache before the redraw.
                    group_trend_data_cache_dic = data;

                    on_mulity_update_replied(false);
                    return;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 记录下当前所排的数据是那一组数据，供下游连续合约的图查询历史蜡烛使用
        /// </summary>
        private void FuturesIndexReCalculate(TrendReplyData trendReplyData)
        {
            // Maps each day's first timestamp to its trade day in the axis' sorted dictionary,
            // then appends the reply's points to the combined cache.
            var date = GetTradeDay(trendReplyData.data);

            if (this.parent_canvas.axis_x.FutureFirstIndex == null)
            {
                // The dictionary is created lazily on first use.
                parent_canvas.axis_x.FutureFirstIndex = new SortedDictionary<DateTime, DateTime>();
            }

            if (p_chart_Widget != null)
            {
                // The companion chart gets this dictionary before the new entries below are added.
                p_chart_Widget.update_other_chart_axis_mulity_future(parent_canvas.axis_x.FutureFirstIndex);
            }

            // Keys are first timestamps, so a day already recorded is not added twice.
            if (!parent_canvas.axis_x.FutureFirstIndex.ContainsKey(trendReplyData.data[0].date_time))
            {
                parent_canvas.axis_x.FutureFirstIndex.Add(trendReplyData.data[0].date_time, date);
            }

            // The combined cache's current first day is recorded too, so the day shown before any
            // merge also has an entry.
            if (group_trend_data_cache_dic.data.Count > 0)
            {
                if (!parent_canvas.axis_x.FutureFirstIndex.ContainsKey(group_trend_data_cache_dic.data[0].date_time))
                {
                    parent_canvas.axis_x.FutureFirstIndex.Add(group_trend_data_cache_dic.data[0].date_time, GetTradeDay(group_trend_data_cache_dic.data));
                }
            }

            // Points are appended unsorted; the caller sorts them afterwards.
            foreach (var item in trendReplyData.data)
            {
                group_trend_data_cache_dic.data.Add(item);
            }

        }
    }
}
