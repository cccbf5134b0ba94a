/*
 * Lets the intraday trend chart show several trading days side by side, and overlay other
 * securities across those days. add_mulity_trend reacts to the add, remove and reset buttons by
 * changing mulity_day_trend_count and the x-axis flags, then either restarts the single-day feed
 * or starts a multi-day load. request_mulity_data_once fills mulity_date_list from a daily-candle
 * request and fetches today's trend under key "0". It then fetches each earlier day found by
 * get_date, caches the replies per security and date, and redraws through
 * update_and_draw_mulity_once once enough days have replied. The overlay path loads each day of an
 * overlaid security through deal_one_day_data and finishes with do_most_front_request and
 * most_front_deal_done_ui, which rescale both y axes to one shared percentage range.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Tip;
using Weldalio.UI;
using Weldalio.DataVisualization;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Concurrent;
using Weldalio.DataModel.Business;

namespace Weldalio.Widgets
{
	public sealed partial class TrendAndMaPack : TrendBasePack, IFunctionSettable
	{
        /// <summary>
        /// Handles the multi-day buttons: button_type 0 adds a day, 1 removes a day and 2 resets to
        /// one day, and p is the element any tip box is anchored to. The count is changed before
        /// the page check, so returning on a non-quotation page leaves the new count in place
        /// without reloading.
        /// </summary>
        public void add_mulity_trend(int button_type, object p)
        {
            // Spot markets never enter multi-day mode, and their count is not touched.
            if (Security.Market.IsSpot() == true)
                return;

            // Nothing happens unless the chart's add button exists and is visible.
            if (parent_chart_navi.core_chart.add_button == null || parent_chart_navi.core_chart.add_button.IsVisible == false)
                return;

            if (button_type == 0)
            {
                mulity_day_trend_count++;
                // Reaching an 11th day with a tip anchor given sets the count back to 10 and shows
                // a tip instead of loading.
                if(mulity_day_trend_count >= 11)
                {
                    if (p != null)
                    {
                        mulity_day_trend_count = 10;
                        TippBox.Show(@"Common.TipBox.10Trend", "", p as System.Windows.UIElement, System.Windows.Controls.Primitives.PlacementMode.Bottom, 1);


                        return;
                    }
                }
                // Two or more days switches multi-day mode on for the x axis, tells the linked
                // index chart, and starts loading through request_ten_day_date with mulity_type
                // Add.
                if (mulity_day_trend_count > 1)
                {
                    if (is_in_quotation_page == false)
                        return;
                    is_first_load = true;
                    parent_canvas.axis_x.is_mulity_trend = true;
                    parent_canvas.axis_x.mulity_count = mulity_day_trend_count;
                    mulity_type = MulityType.Add;
                    update_index_chart_axis(parent_canvas.axis_x.is_mulity_trend);
                    request_ten_day_date();
            }
            }
            else if (button_type == 1)
            {
                // The lower limit is one day: dropping to 0 restores 1 and shows a tip.
                mulity_day_trend_count--;
                if (mulity_day_trend_count <= 0)
                {
                    mulity_day_trend_count = 1;
                    TippBox.Show(@"Common.TipBox.NoLess", "", p as System.Windows.UIElement, System.Windows.Controls.Primitives.PlacementMode.Bottom, 1);
                    return;
                }
				// Back to a single day: multi-day mode is switched off on the axis and the linked
				// chart, and the normal single-day data feed restarts.
				if (mulity_day_trend_count == 1)
				{
					parent_canvas.axis_x.is_mulity_trend = false;
					update_index_chart_axis(parent_canvas.axis_x.is_mulity_trend);
					StartDataFeed();
				}
                else if (mulity_day_trend_count >= 1)
                {
                    if (is_in_quotation_page == false)
                        return;
                    is_first_load = true;
                    mulity_type = MulityType.Reduce;
                    parent_canvas.axis_x.mulity_count = mulity_day_trend_count;
                    is_show_jihe_area();
                    if (p_chart_Widget != null)
                    {
                        p_chart_Widget.update_other_chart_axis(parent_canvas.axis_x.is_mulity_trend, mulity_day_trend_count, parent_canvas.has_jihe);
                    }

                    deal_mulity_trend_by_type();

                }
            }
            else if (button_type == 2)
            {
                // On reset the axis receives the old count in mulity_count before the count
                // becomes 1. The feed restarts only when the count wasn't already 1.
                parent_canvas.axis_x.is_mulity_trend = false;
                parent_canvas.axis_x.mulity_count = mulity_day_trend_count;

                if (mulity_day_trend_count != 1)
                {
                    mulity_day_trend_count = 1;
                    StartDataFeed();
                }
            }
        }
        /// <summary>
        /// Redraws once the multi-day replies are in. The day count sent to the linked chart is
        /// capped by the dates actually known. For example, 8 requested days with 5 entries in
        /// mulity_date_list gives 5, and multi-day mode is reported only when that figure is above
        /// 1.
        /// </summary>
        private void update_and_draw_mulity_once()
        {
            is_show_jihe_area();
            if (p_chart_Widget != null)
            {
                p_chart_Widget.update_other_chart_axis(Math.Min(mulity_date_list.Count, mulity_day_trend_count) > 1 ? true : false, Math.Min(mulity_date_list.Count, mulity_day_trend_count), parent_canvas.has_jihe);
            }

			// The group cache is rebuilt with its items sorted by time, so the date list passed to
			// the x axis below is chronological.
			TrendReplyData group_trend_data_cache = new TrendReplyData(new List<TrendReplyDataItem>(group_trend_data_cache_dic.data.OrderBy(u => u.date_time)), group_trend_data_cache_dic.data_ex);
			group_trend_data_cache_dic = group_trend_data_cache;
			// With no trading-session string, the axis keeps its current sessions and only the
			// redraw below runs.
			var session = Weldalio.Sdk.time_zone_market_info_service.instance.GetSession(Security);
			if (!string.IsNullOrEmpty(session))
			{
				//计算axis_x
				var date_times = new List<DateTime>();
				foreach (var data in group_trend_data_cache_dic.data)
				{
					date_times.Add(data.date_time);
				}									
				// The x axis is built from the timestamps of all cached points. The market's trade
				// time is then recomputed from the session with the time-conversion settings and
				// added without clearing, and the resulting scales are kept in trend_asix_scales.
				parent_canvas.axis_x.set_trading_session_collection_by_date_list(date_times);
				ConvertTimeArg time_args = Helpers.GetTimeConvertArg(_security, _showExchangeTime, _security);
				TradeTimeSpanCollectionHelper.ChangeTradeTime(_security.Market, session, time_args);
				parent_canvas.axis_x.set_trading_session_collection_no_clear(_security.Market.Info.TradeTime);
				trend_asix_scales = parent_canvas.axis_x.get_scales();
			}

			is_first_load = true;
            
            on_mulity_update_replied(false);
        }


        /// <summary>
        /// Loads every day the multi-day view needs, in this order: refresh mulity_date_list, fetch
        /// today under "0" and repair its reference price, then walk days
        /// 2..mulity_day_trend_count, taking each from seucrity_to_mulity_trend_dic when cached and
        /// requesting it otherwise. mulity_replied_count counts earlier days only, which is why the
        /// redraw tests use count−1. An empty reply, or one whose full_code names another security,
        /// ends the load early.
        /// </summary>
        private async Task request_mulity_data_once()
        {
            // 每次请求所有日期的数据
            CandleReplyDataV2 response = new CandleReplyDataV2(await Weldalio.Sdk.NewProtocol.DataCenter.RequestCandleV2(_security, Periods.day, 9, "0", new List<QuoteField>() { QuoteFields.date_time, QuoteFields.open }, new RightArgs() { Status = default(RightStatus) }), Periods.day, null);
            // Each daily-candle date is added once with a value of 0; the value slot later holds
            // that day's previous close.
            for (int i = 0; i < response.data.Count; i++)
            {
                string date = response.data[i][QuoteFields.date_time].ValueAsString();
                if (!mulity_date_list.ContainsKey(date))
                {
                    mulity_date_list.Add(date, 0);
                }

            }

            // Outside futures, spot and options, today's date is added as well, with pre_close as
            // its value.
            if (!Security.Market.IsFutureOrSpot() && !Security.Market.IsOption() == true)
            {
                string today_date = get_today_date();
                if (string.IsNullOrEmpty(today_date) == false)
                {
                    if (!mulity_date_list.ContainsKey(today_date))
                        mulity_date_list.Add(today_date, pre_close);
                }
            }
            int mulity_replied_count = 0;
			// Today's trend is always keyed "0", the key get_date(1) returns.
			TrendReplyData data_0 = await get_requestor("0");
			if(data_0 != null && data_0.data_ex != null && data_0.data_ex.ContainsKey(QuoteFields.full_code))
            {
				// A reply whose full_code differs from the current security ends the load without
				// touching the chart.
				if (data_0.data_ex[QuoteFields.full_code].ValueAsString() != Security.ToString())
				{
					return;
				}
			}

			// With no extended fields for today, every series is emptied and reassigned between
			// BeginEditMode and EndEditMode, and try/finally makes EndEditMode run even if an
			// assignment throws. The caches are then cleared and the overlays reloaded, and no
			// earlier day is requested.
			if (data_0 == null || data_0.data_ex == null || data_0.data_ex.Count == 0)
			{
				//分时未开始
				ma_series_data.points.Clear();
				trend_series_data.points.Clear();
				bid_series_data.points.Clear();
				bid_series_data.pointsLeadPrice.Clear();
				float_dic_auction.Clear();
				bid_kcb_Series_data.points.Clear();
				float_dic_constant.Clear();
				number_data.points.Clear();
				parent_canvas.BeginEditMode();
				try
				{
					ma_series.series_data = ma_series_data;
					trend_series.series_data = trend_series_data;
					bid_series.series_data = bid_series_data;
					bid_kcb_Series.series_data = bid_kcb_Series_data;
					number_series.series_data = number_data;
				}
				finally
				{
					parent_canvas.EndEditMode();
				}
				ClearDataCache();
				on_update_replied(Security, false);
				load_all_over_lap(true);

				return;
			}


            // When today's reply has no reference price but the y axis already has a base value,
            // one is supplied. Futures, spot and options get the axis base as pre_settlement,
            // lead-index markets get cansupportIndex_preclose as prev_close, and all other markets
            // get the axis base as prev_close.
            if (data_0.data_ex.ContainsKey(QuoteFields.prev_close) == false && data_0.data_ex.ContainsKey(QuoteFields.pre_settlement)== false  && double.IsNaN(parent_canvas.axis_y.base_value) == false)
            {
                if (Security.Market.IsFutureOrSpot() || Security.Market.IsOption() == true)
                {
                    data_0.data_ex[QuoteFields.pre_settlement] = new FieldValue(parent_canvas.axis_y.base_value);
                }
                else if(Security.Market.CanSupportLeadIndex())
                {
                    data_0.data_ex[QuoteFields.prev_close] = new FieldValue(cansupportIndex_preclose);
                }
                else
                {
                    // 其他的market
                    data_0.data_ex[QuoteFields.prev_close] = new FieldValue(parent_canvas.axis_y.base_value);
                }
            }

            FieldValue prev_close_0;
            // Today's prev_close is stored in mulity_date_list under its trade day in yyyyMMdd
            // form; a reply carrying only pre_settlement stores nothing here.
            if (data_0.data_ex.TryGetValue(QuoteFields.prev_close, out prev_close_0))
            {
                double prev_close_value = prev_close_0.ValueAsDouble();
                if (data_0.data.Count > 0)
                {
                    string item_date_0 = GetTradeDay(data_0.data).ToString("yyyyMMdd");
					mulity_date_list[item_date_0] = prev_close_value;
				}
            }
            // Only the main series of a group keeps the combined cache. The first reply seeds
            // group_trend_data_cache_dic, later replies go through FuturesIndexReCalculate, and
            // today's data_ex replaces the cached extended fields.
            if (m_group_manager_id > 0 && _is_main_serise_in_group == true)
            {
                if (group_trend_data_cache_dic == null)
                {
                    group_trend_data_cache_dic = data_0;
                }
                else
                {
                    //FuturesIndexReCalculate，指数重算
                    FuturesIndexReCalculate(data_0);
                    group_trend_data_cache_dic.data_ex = data_0.data_ex;
                }
                
            }
            if (mulity_trend_data_cache_dic == null)
                mulity_trend_data_cache_dic = new Dictionary<string, TrendReplyData>();
            // Key "0" is added only once, so a later load keeps the first entry.
            if (!mulity_trend_data_cache_dic.Keys.Contains("0"))
            {
                mulity_trend_data_cache_dic.Add("0", group_trend_data_cache_dic);
            }
            // Draws right away when no earlier day is needed: with mulity_day_trend_count 1, or
            // only one known date, the threshold is 0 and is met before any day is fetched.
            if(mulity_replied_count == mulity_day_trend_count - 1 || mulity_replied_count == mulity_date_list.Count - 1)   //因为这里已经请求了第一天的数据。所以-1。
            {
                update_and_draw_mulity_once();
            }

			// Cached days are checked against the fields currently subscribed. If the last item of
			// a cached earlier day lacks any realtime field, the security's whole cache is
			// dropped, so the loop below requests every day again.
			HashSet<QuoteField> realtime_fields = get_realtime_fields();
			if (realtime_fields.Any() == true)
            {
				for (int i = 2; i <= mulity_day_trend_count; i++)
				{
					mulity_trend_date = get_date(i);
					if (seucrity_to_mulity_trend_dic.Keys.Contains(Security) &&
						seucrity_to_mulity_trend_dic[Security].Keys.Contains(mulity_trend_date)
						&& mulity_trend_date != "0")
					{
						TrendReplyData replyData = seucrity_to_mulity_trend_dic[Security][mulity_trend_date];
						if (replyData.data.Count == 0)
						{
							// An empty cached day ends the whole load here, before any drawing.
							return;
						}
						//fix bug，因为消息会动态变化，1.缓存的消息不能动态变化否则会缓存错误，2.也不能直接remove所有缓存的数据，因为这样每次切换分时消息都会重新请求
						var realy_data_keys = replyData.data.Last().field_values.Keys.ToList();
						if (realtime_fields.Any(f => !realy_data_keys.Contains(f)))
						{
							seucrity_to_mulity_trend_dic.Remove(Security);  //说明订阅的消息和之前缓存的消息不一致，需要remove，不让下方代码运行
							break;
						}
					}
				}
			}
			// Index i goes to get_date, which counts positions back from the end of
			// mulity_date_list.
			for (int i = 2; i <= mulity_day_trend_count; i++)
            {
                mulity_trend_date = get_date(i);
                if (seucrity_to_mulity_trend_dic.Keys.Contains(Security) &&
                    seucrity_to_mulity_trend_dic[Security].Keys.Contains(mulity_trend_date)
                    && mulity_trend_date != "0")
                {
                    // A cache hit counts as replied without any request.
                    mulity_replied_count++;
                    TrendReplyData replyData = seucrity_to_mulity_trend_dic[Security][mulity_trend_date];
                    //合约改变，重新请求mulity
                    if (replyData.data.Count == 0)
                    {
                        return;
                    }

                    // For a cached day, the group's main series takes the reference price as the
                    // y-axis base and as that day's value in mulity_date_list. prev_close also
                    // overwrites the shared pre_close field, and futures, spot and options then
                    // prefer a non-NaN pre_settlement.
                    if (m_group_manager_id > 0 && _is_main_serise_in_group == true)
                    {
                        // Either a previous close or a previous settlement enters this branch.
                        if (replyData.data_ex.ContainsKey(QuoteFields.prev_close) || replyData.data_ex.ContainsKey(QuoteFields.pre_settlement) == true)
                        {
                            FieldValue prev_close_1;
                            double prev_close = 0.0;
                            if (replyData.data_ex.TryGetValue(QuoteFields.prev_close, out prev_close_1))
                            {
                                pre_close = prev_close_1.ValueAsDouble();
                                prev_close = pre_close;
                            }
                            if (Security.Market.IsFutureOrSpot() || Security.Market.IsOption() == true)
                            {
                                FieldValue field_value;
                                if (replyData.data_ex.TryGetValue(QuoteFields.pre_settlement, out field_value) && !double.IsNaN(field_value.ValueAsDouble()))
                                    prev_close = field_value.ValueAsDouble();
                            }

                            parent_canvas.axis_y.base_value = prev_close;
                            if (replyData.data.Count > 0)
                            {
                                string item_date = GetTradeDay(replyData.data).ToString("yyyyMMdd");
                                if (mulity_date_list.ContainsKey(item_date))
                                {
                                    mulity_date_list[item_date] = prev_close;
                                }
                            }
                        }
                        // FuturesIndexReCalculate runs in both branches; the empty group cache is
                        // created first only when none exists.
                        if (group_trend_data_cache_dic == null)
                        {
                            group_trend_data_cache_dic = new TrendReplyData(new List<TrendReplyDataItem>(), new Dictionary<Field, FieldValue>());
                            FuturesIndexReCalculate(replyData);
                        }
                        else
                        {
                            FuturesIndexReCalculate(replyData);
                        }
                    }

                    // Draws when the last needed day has been counted. For example, with 5 days
                    // wanted and 10 known dates, the threshold is min-reached at 4, after the
                    // fourth earlier day; with 10 and 10 it is 9.
                    if (mulity_replied_count == mulity_day_trend_count - 1 || mulity_replied_count == mulity_date_list.Count - 1)   //因为这里已经请求了第一天的数据。所以-1。
                    {
                        update_and_draw_mulity_once();
                    }
                    continue;
                }
                else
                {
                    // get_date returns an empty string for an index beyond the known dates, which
                    // ends the load without drawing.
                    if(mulity_trend_date == "")
                    {
                        return;
                    }
                    // Days are requested one at a time, and each await completes before the next
                    // date is asked for.
                    TrendReplyData data = await get_requestor(mulity_trend_date);
                    if (data != null && data.data_ex != null && data.data_ex.ContainsKey(QuoteFields.full_code))
                    {
                        if (data.data_ex[QuoteFields.full_code].ValueAsString() != Security.ToString())
                        {
                            return;
                        }
                    }
                    mulity_replied_count++;
                    //合约改变，重新请求mulity
                    if (data == null || data.data.Count == 0)
                    {
                        return;
                    }

                    // Cache keys come from the reply's own trade day, not from the requested date
                    // string.
                    string item_date_ = "";
                    item_date_ = GetTradeDay(data.data).ToString("yyyyMMdd");

                    if (m_group_manager_id > 0 && _is_main_serise_in_group == true)
                    {
                        //存储缓存
                        if (!mulity_trend_data_cache_dic.Keys.Contains(item_date_))
                        {
                            mulity_trend_data_cache_dic.Add(item_date_, data);
                        }    
                        //不存储key = QuoteFields.full_code， nqs会覆盖缓存， 这里直接return
                        FieldValue full_code;
                        // This check runs after mulity_trend_data_cache_dic was written, so a
                        // mismatching reply stays there but never reaches the per-security cache.
                        if (data.data_ex.TryGetValue(QuoteFields.full_code, out full_code))
                        {
                            if (full_code.ValueAsString().Contains(Security.Code.ToString()) == false)
                                return;
                        }


                        if (!seucrity_to_mulity_trend_dic.Keys.Contains(Security))
                        {
                            seucrity_to_mulity_trend_dic.Add(Security, new Dictionary<string, TrendReplyData>());
                        }
                        if (!seucrity_to_mulity_trend_dic[Security].Keys.Contains(item_date_))
                        {
                            seucrity_to_mulity_trend_dic[Security].Add(item_date_, data);
                        }
                        // The reference-price rule is the same as for a cached day.
                        if (data.data_ex.ContainsKey(QuoteFields.prev_close) || data.data_ex.ContainsKey(QuoteFields.pre_settlement) == true)
                        {
                            FieldValue prev_close_1;
                            double prev_close = 0.0;
                            if (data.data_ex.TryGetValue(QuoteFields.prev_close, out prev_close_1))
                            {
                                pre_close = prev_close_1.ValueAsDouble();
                                prev_close = pre_close;
                            }
                            if (Security.Market.IsFutureOrSpot() || Security.Market.IsOption() == true)
                            {
                                FieldValue field_value;
                                if (data.data_ex.TryGetValue(QuoteFields.pre_settlement, out field_value) && !double.IsNaN(field_value.ValueAsDouble()))
                                    prev_close = field_value.ValueAsDouble();
                            }
                            parent_canvas.axis_y.base_value = prev_close;
                            if (data.data.Count > 0)
                            {
                                string item_date = GetTradeDay(data.data).ToString("yyyyMMdd");
                                if (mulity_date_list.ContainsKey(item_date))
                                {
                                    mulity_date_list[item_date] = prev_close;
                                }
                            }
                        }
                        if (group_trend_data_cache_dic == null)
                        {
                            group_trend_data_cache_dic = new TrendReplyData(new List<TrendReplyDataItem>(), new Dictionary<Field, FieldValue>());
                            FuturesIndexReCalculate(data);
                        }
                        else
                        {
                            FuturesIndexReCalculate(data);
                        }
                    }

                    // Cache hits and requests share one counter, so a load that mixes both still
                    // reaches this threshold.
                    if (mulity_replied_count == mulity_day_trend_count - 1 || mulity_replied_count == mulity_date_list.Count - 1)   //因为这里已经请求了第一天的数据。所以-1。
                    {
                        update_and_draw_mulity_once();
                    }
                }

            }
        }


        /// <summary>
        /// Returns the dates for indexes 2..count in that order. For example, count 4 gives
        /// get_date(2), get_date(3) and get_date(4), while count 1 or less gives an empty list.
        /// Today's "0" key is never included.
        /// </summary>
        private List<string> get_list_date_by_count(int count)
        {
            List<string> list = new List<string>();
            for (int i = 2; i <= count; i++)
            {
                list.Add(get_date(i));
            }
            return list;
        }

        /// <summary>
        /// Handles one earlier day of an overlaid security. reply_index is incremented first, even
        /// for a null reply, and the running high and low are passed by ref so they grow across
        /// days. When reply_index reaches Count and axis_ya has a range, the last date in list is
        /// loaded through do_most_front_request with the accumulated range.
        /// </summary>
        private void deal_one_day_data(TrendReplyData trend_replied, ref int reply_index, code_to_name se, string date, ref double cur_overlap_max, ref double cur_overlap_min, polyline_series_data new_trend_series_data, int Count, ref List<string> list, polyline_series new_trend_series)
        {
            reply_index++;
            if (trend_replied == null || trend_replied.data_ex == null)
            {
                return;
            }

            // Replies are cached per security and date, and the first reply stored for a date is
            // kept.
            if (!mulity_trend_over_lap_data_cache_dic.ContainsKey(se._se))
            {
                Dictionary<string, TrendReplyData> date_datareplied_dic = new Dictionary<string, TrendReplyData>();
                date_datareplied_dic.Add(date, trend_replied);
                mulity_trend_over_lap_data_cache_dic.Add(se._se, date_datareplied_dic);
            }
            else
            {
                if (!mulity_trend_over_lap_data_cache_dic[se._se].ContainsKey(date))
                {
                    mulity_trend_over_lap_data_cache_dic[se._se].Add(date, trend_replied);
                }
            }

            foreach (TrendReplyDataItem data_item in trend_replied.data)
            {
                // Only non-NaN latest prices become points and widen the range.
                double update_y = data_item.field_values[QuoteFields.latest].ValueAsDouble();
                if (double.IsNaN(update_y) == false)
                {
                    //check new high/low
                    if (update_y > cur_overlap_max)
                        cur_overlap_max = update_y;
                    if (update_y < cur_overlap_min)
                        cur_overlap_min = update_y;

                    new_trend_series_data.points.Add(new polyline_point(update_y, data_item.date_time));
                }
            }

            Dictionary<Field, FieldValue> ex_td = trend_replied.data_ex;
            double update_ex_0 = 0.0;
            // The day's base is its prev_close, or 0 when that is absent. A base of 0 or NaN is
            // not recorded.
            if (ex_td.ContainsKey(QuoteFields.prev_close))
            {
                update_ex_0 = ex_td[QuoteFields.prev_close].ValueAsDouble();
            }
            double update_base_v = update_ex_0;
            List<TrendReplyDataItem> datas = trend_replied.data;
            if (datas.Count > 0)
            {
                // The base is keyed by the date of the reply's first item and stored once per date
                // on each overlay entry for this security.
                string item_date = datas[0].date_time.ToString("yyyyMMdd");
                if (!double.IsNaN(update_base_v) && update_base_v != 0)
                {
                    foreach (code_to_name code in list_over_lap)
                    {
                        if (code._se == se._se && !code.over_mulity_date_basevalue.ContainsKey(item_date))
                        {
                            code.over_mulity_date_basevalue.Add(item_date, update_base_v);
                        }
                    }
                }
            }
            // Points are re-sorted by time after each day is appended, so the series stays
            // chronological whatever order days arrive in.
            List<polyline_point> data_p = new_trend_series_data.points.OrderBy(a => a.date_time).ToList();
            new_trend_series_data.points.Clear();
            foreach (polyline_point p in data_p)
            {
                new_trend_series_data.points.Add(p);
            }
            if (parent_canvas.axis_ya != null && parent_canvas.axis_ya.ranges.Count > 0)
            {
                if (reply_index == Count)   //最后一天的数据就绘图。
                {
                    do_most_front_request(list[list.Count - 1], se, new_trend_series, new_trend_series_data, cur_overlap_max, cur_overlap_min);
                }
            }

        }

        /// <summary>
        /// Builds an overlaid security's multi-day line. Every date from get_list_date_by_count
        /// except the last is loaded one at a time, from the cache or by BatchRequestTrend asking
        /// only for latest. deal_one_day_data then issues the request for the last date, which also
        /// sets the axes. With one date, only that last-date request runs; with none, Count is -1
        /// and nothing is requested.
        /// </summary>
        private async Task request_over_lap_mulity_trend(code_to_name se, polyline_series new_trend_series, polyline_series_data new_trend_series_data, double cur_overlap_max, double cur_overlap_min)
        {
            if (mulity_trend_over_lap_data_cache_dic == null)
            {
                mulity_trend_over_lap_data_cache_dic = new Dictionary<Security, Dictionary<string, TrendReplyData>>();
            }
            List<string> list = get_list_date_by_count(mulity_day_trend_count);
            int reply_index = 0;

            List<QuoteField> fields = new List<QuoteField>() { QuoteFields.latest };

            int Count = 0;
            if (list.Count == 1)   //只有今天的数据
            {
                //auto update
                do_most_front_request(list[0], se, new_trend_series, new_trend_series_data, cur_overlap_max, cur_overlap_min);
            }
            else
            {
                // Count is the number of dates the loop loads; deal_one_day_data compares
                // reply_index with it to know when the loop's last day is done.
                Count = list.Count - 1;
                for (int i = 0; i < Count; i++)
                {
                    string date = list[i];
                    if (mulity_trend_over_lap_data_cache_dic.ContainsKey(se._se) && mulity_trend_over_lap_data_cache_dic[se._se].ContainsKey(date))
                    {
                        deal_one_day_data(mulity_trend_over_lap_data_cache_dic[se._se][date], ref reply_index, se, date, ref cur_overlap_max, ref cur_overlap_min, new_trend_series_data, Count, ref list, new_trend_series);

                    }
                    else
                    {
                        deal_one_day_data(await BatchRequestTrend(se._se, date, fields), ref reply_index, se, date, ref cur_overlap_max, ref cur_overlap_min, new_trend_series_data, Count, ref list, new_trend_series);
                    }
                }
            }

        }

        /// <summary>
        /// Adds the final day of an overlay and rescales the chart. After caching and appending
        /// points as deal_one_day_data does, the day's prev_close becomes the base of se and of its
        /// polylines. A reply without prev_close only reassigns the main series and returns without
        /// rescaling.
        /// </summary>
        private void most_front_deal_done_ui(TrendReplyData trend_replied, code_to_name se, string date, ref double cur_overlap_max, ref double cur_overlap_min, polyline_series_data new_trend_series_data, polyline_series new_trend_series)
        {
            if (trend_replied == null || trend_replied.data_ex == null)
            {
                return;
            }

            if (!mulity_trend_over_lap_data_cache_dic.ContainsKey(se._se))
            {
                Dictionary<string, TrendReplyData> date_datareplied_dic = new Dictionary<string, TrendReplyData>();
                date_datareplied_dic.Add(date, trend_replied);
                mulity_trend_over_lap_data_cache_dic.Add(se._se, date_datareplied_dic);
            }
            else
            {
                if (!mulity_trend_over_lap_data_cache_dic[se._se].ContainsKey(date))
                {
                    mulity_trend_over_lap_data_cache_dic[se._se].Add(date, trend_replied);
                }
            }

            foreach (TrendReplyDataItem data_item in trend_replied.data)
            {
                double update_y = data_item.field_values[QuoteFields.latest].ValueAsDouble();
                if (double.IsNaN(update_y) == false)
                {
                    //check new high/low
                    if (update_y > cur_overlap_max)
                        cur_overlap_max = update_y;
                    if (update_y < cur_overlap_min)
                        cur_overlap_min = update_y;

                    new_trend_series_data.points.Add(new polyline_point(update_y, data_item.date_time));
                }
            }
            List<polyline_point> data_p = new_trend_series_data.points.OrderBy(a => a.date_time).ToList();
            new_trend_series_data.points.Clear();
            foreach (polyline_point p in data_p)
            {
                new_trend_series_data.points.Add(p);
            }
            //calculate rates by new base value
            double update_base_v;
            Dictionary<Field, FieldValue> ex_td = trend_replied.data_ex;
            double update_ex_0 = 0.0;
            FieldValue prev_close_2;
            if (ex_td.ContainsKey(QuoteFields.prev_close))
            {
                prev_close_2 = ex_td[QuoteFields.prev_close];
                update_ex_0 = prev_close_2.ValueAsDouble();
            }
            else
            {
                hlz_series.series_data = hlz_series_data;
                ma_series.series_data = ma_series_data;
                trend_series.series_data = trend_series_data;
                bid_series.series_data = bid_series_data;
                bid_kcb_Series.series_data = bid_kcb_Series_data;
                info_mine_series.series_data = m_info_mine_series_data;
                update_9zhuan_data();
                return;
            }
            update_base_v = update_ex_0;
            if (!double.IsNaN(update_base_v) && update_base_v != 0)
            {
                //新的昨收价
                se.base_value = update_base_v;
                foreach (linse_series_to_security item in list_over_lap_polyline)
                {
                    if (item.security == se._se)
                    {
                        item.base_value = update_base_v;
                    }
                }
            }
            List<TrendReplyDataItem> d_i = trend_replied.data;
            if (d_i.Count > 0)
            {
                string item_date;
                DateTime date_time = d_i[0].date_time;
                item_date = date_time.ToString("yyyyMMdd");
                if (!double.IsNaN(update_base_v) && update_base_v != 0)
                {
                    foreach (code_to_name code in list_over_lap)
                    {
                        if (code._se == se._se && !code.over_mulity_date_basevalue.ContainsKey(item_date))
                        {
                            code.over_mulity_date_basevalue.Add(item_date, update_base_v);
                        }
                    }
                }
            }

            //获取不到昨收
            if (trend_replied.data_ex.Count <= 0)
            {
                foreach (code_to_name code in list_over_lap)
                {
                    if (code._se == se._se && code.over_mulity_date_basevalue.Count > 0)
                    {
                        update_base_v = code.over_mulity_date_basevalue.Last().Value;
                        //新的昨收价
                        se.base_value = update_base_v;
                        foreach (linse_series_to_security item in list_over_lap_polyline)
                        {
                            if (item.security == se._se)
                            {
                                item.base_value = update_base_v;
                            }
                        }
                    }
                }
            }

            // The range comes from the larger distance of the running low or high from the base,
            // as a fraction of the base. The larger of that and the current axis_ya maximum is
            // rounded up. For example, base 10, low 9.5 and high 10.8 give distances 0.5 and 0.8
            // and a rate of 0.08; against a current maximum of 0.05 the result is 0.08, and
            // 0.123456 would become 0.1235.
            double bottom_error = Math.Abs(update_base_v - cur_overlap_min);
            double upper_error = Math.Abs(update_base_v - cur_overlap_max);
            double error = Math.Max(bottom_error, upper_error);
            if (parent_canvas.axis_ya != null && parent_canvas.axis_ya.ranges.Count > 0)
            {
                double cur_max_ud_rate = parent_canvas.axis_ya.ranges[0].max;
                double new_max_ud_rate = error / update_base_v;
                double error_rate = Math.Max(cur_max_ud_rate, new_max_ud_rate);
                error_rate = (Math.Ceiling(error_rate * 10000)) / 10000;    ///使坐标轴取4位
                // Both y axes use the same rate: the price axis spans base_value×(1±rate) and
                // axis_ya spans ±rate, so price and percentage stay aligned. For example, main
                // base 20 and rate 0.08 give 18.4 to 21.6 and -0.08 to 0.08.
                if (new_trend_series_data.points.Count > 0)
                {
                    double y_max = parent_canvas.axis_y.base_value * (1 + error_rate);
                    double y_min = (parent_canvas.axis_y.base_value) * (1 - error_rate);
                    parent_canvas.axis_y.set_single_range(y_min, y_max);
                    parent_canvas.axis_ya.set_single_range(-error_rate, error_rate);
                    parent_canvas.axes.replot();
                    new_trend_series_data.IsMutilSeriesData = true;
                    new_trend_series.series_data = new_trend_series_data;
                    // Every overlaid line is scaled around its own base with the same rate, so all
                    // securities share one percentage scale.
                    foreach (linse_series_to_security item in list_over_lap_polyline)
                    {
                        item.series.over_lap_y_max = item.base_value * (1 + error_rate);
                        item.series.over_lap_y_min = (item.base_value) * (1 - error_rate);
                        item.series.replot();
                    }
                }
                // The main series are reassigned between BeginEditMode and EndEditMode, with the
                // trend and moving-average data marked as multi-series first.
                parent_canvas.BeginEditMode();
                try
                {
                    hlz_series.series_data = hlz_series_data;
                    ma_series_data.IsMutilSeriesData = true;
                    trend_series_data.IsMutilSeriesData = true;
                    ma_series.series_data = ma_series_data;
                    trend_series.series_data = trend_series_data;
                    bid_series.series_data = bid_series_data;
                    bid_kcb_Series.series_data = bid_kcb_Series_data;
                    info_mine_series.series_data = m_info_mine_series_data;
                }
                finally
                {
                    parent_canvas.EndEditMode();
                }
                update_9zhuan_data();
            }
        }

        /// <summary>
        /// Loads the final date for an overlay from the cache when present, or otherwise with
        /// BatchRequestTrend asking only for latest, and hands the reply to
        /// most_front_deal_done_ui. The high and low arrive by value, so the updates made there
        /// stay local to this call.
        /// </summary>
        private async Task do_most_front_request(string date, code_to_name se, polyline_series new_trend_series, polyline_series_data new_trend_series_data, double cur_overlap_max, double cur_overlap_min)
        {
            if (mulity_trend_over_lap_data_cache_dic.ContainsKey(se._se) && mulity_trend_over_lap_data_cache_dic[se._se].ContainsKey(date))
            {
                TrendReplyData new_data = mulity_trend_over_lap_data_cache_dic[se._se][date];
                most_front_deal_done_ui(new_data, se, date, ref cur_overlap_max, ref cur_overlap_min, new_trend_series_data, new_trend_series);
            }
            else
            {
                List<QuoteField> fields = new List<QuoteField>() { QuoteFields.latest };
                TrendReplyData new_dt = await BatchRequestTrend(se._se, date, fields);
                most_front_deal_done_ui(new_dt, se, date, ref cur_overlap_max, ref cur_overlap_min, new_trend_series_data, new_trend_series);
            }

        }

        /// <summary>
        /// Maps a day index to a date key. Index 1 is today and returns "0"; index n returns the
        /// key at position Count−n of mulity_date_list's enumeration, found by walking it. For
        /// example, with 10 dates, index 2 gives position 8 and index 10 gives position 0; an index
        /// above Count, or 0, gives "".
        /// </summary>
        private string get_date(int index)
        {
            string result = "";
            if (index == 1)
            {
                return "0";
            }
            else
            {
                int i = mulity_date_list.Count - index;
                int item_index = 0;
                foreach (KeyValuePair<string, double> kv in mulity_date_list)
                {
                    if (i == item_index)
                    {
                        result = kv.Key;
                    }
                    item_index++;
                }
            }
            return result;
        }


        /// <summary>
        /// Tells the linked index chart, when there is one, whether multi-day mode is on, along
        /// with the current day count and has_jihe.
        /// </summary>
        private void update_index_chart_axis(bool is_mulity)
        {
            if (p_chart_Widget != null)
            {
                p_chart_Widget.update_other_chart_axis(is_mulity, mulity_day_trend_count, parent_canvas.has_jihe);
            }
        }
    }
}
