/*
 * Merges candle replies into one time-sorted cache, group_main_series_cache_dic, that every method
 * here reads, and turns the visible slice of that cache into chart series and axes.
 * CacheCandleSeriesData normalises each row's timestamp by period and market, chains prev_close
 * from row to row and merges fields into the cache. HandleFrontRequestReplied and on_replied then
 * call update_series_data. GetSeriesData walks the sorted times from m_plot_start_index for
 * visible_count candles to build candle points, trade-point icons, the x axis and the price range.
 * request_more_data and request_more_ave_data ask for candles ending at the oldest cached key, and
 * the mouse lookup and jeton setup read the same cache and axes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Sdk;
using ChangeAxisType = Weldalio.Common.ChangeAxisType;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Trade;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.DataModel.Business;

namespace Weldalio.Widgets
{
	public sealed partial class CandlePack : CandleBasePack
	{
		/// <summary>
		/// Gives the jeton control a snapshot of the cache and the current y-axis geometry. It
		/// returns early when there is no control or the y axis has no ranges, and the control then
		/// keeps whatever values it had before.
		/// </summary>
		public void SetJetonData()
		{
			if (_jeton_control == null)
			{
				return;
			}
			if (parent_canvas.axis_y.is_ranges_empty())
			{
				return;
			}
			if (group_main_series_cache_dic == null)
			{
				// An empty cache is created here so the control gets an empty dictionary instead
				// of null, and later callers find a non-null cache.
				group_main_series_cache_dic = new SortedDictionary<DateTime, Dictionary<Field, FieldValue>>();
			}
			// ToDictionary copies the outer time-to-fields map into a new dictionary, but each
			// inner field dictionary is the same instance that the cache holds.
			_jeton_control._data_dictionary = group_main_series_cache_dic.ToDictionary(it=>it.Key,it=>it.Value);
			_jeton_control.dic_time_to_DQLTG = DictionaryTimeToDQLTG;
			_jeton_control.height = parent_canvas.plot_area.Height;
			_jeton_control.max_price = parent_canvas.axis_y.get_max_value();
			_jeton_control.min_price = parent_canvas.axis_y.get_min_value();
			// The percent base comes from the y axis, so the control's percent values match the
			// axis labels.
			_jeton_control.percent_first_open = parent_canvas.axis_y._base_value_for_percent_y;
		}

		/// <summary>
		/// Swallows any exception and returns 0, so callers treat a failed merge as "no new
		/// candles". A -1 for a security mismatch still passes through.
		/// </summary>
		public int CacheCandleSeriesData(CandleReplyDataV2 candle_replied, Security CurPacksSecurity)
		{
			try
			{
				return CacheCandleSeriesData(candle_replied, CurPacksSecurity, false);
			}
			catch (Exception) { return 0; }
		}
        /// <summary>
        /// Returns how many new time keys were added: -1 when the reply belongs to another
        /// security, and 0 when this pack is not the main series of a group. With is_latest set, an
        /// existing key is overwritten only by the reply's last row.
        /// </summary>
        public int CacheCandleSeriesData(CandleReplyDataV2 candle_replied, Security CurPacksSecurity, bool is_latest)
        {
            // The mismatch check runs only when both securities are valid. If either one is null
            // or bad, the reply is merged anyway.
            if (!Security.IsNullOrBad(candle_replied.RequestSecurity)
                && !Security.IsNullOrBad(CurPacksSecurity)
                && candle_replied.RequestSecurity != CurPacksSecurity)
            {
                return -1;
            }

            // Day candles are seeded from the shared local cache for this security, which replaces
            // the cache reference. The merged result is written back after the loop.
            if (candle_period == Periods.day)
            {
                var returnDic = Weldalio.DataVisualization.LocalCadleCache.instance.candleQueue.GetCacheData(CurPacksSecurity);
                if (returnDic != null)
                {
                    group_main_series_cache_dic = returnDic;
                }
            }

            // Only the main series of a real group (id above zero) keeps the cache. Every other
            // pack skips the merge.
            if (m_group_manager_id > 0 && _is_main_serise_in_group)
			{
				if (group_main_series_cache_dic == null)
				{
					group_main_series_cache_dic = new SortedDictionary<DateTime, Dictionary<Field, FieldValue>>();
				}
				// Resetting to NaN means the first row of a reply gets no prev_close. Each later
				// row receives the close of the row read before it.
				pre_close = double.NaN;
				// The count from before the merge is kept to compute the return value as the
				// growth of the cache.
				int old_cache_count = group_main_series_cache_dic.Count;
                // Replies of at most two rows are usually live updates, so every row's time is
                // snapped to its period base instead of only the last row's.
                bool is_less_than_two = candle_replied.data.Count <= 2;
				// t0 holds the previous row's raw time and is used only by the
				// futures/spot/foreign branch.
				var t0 = DateTime.MaxValue;
                for (int i = 0; i < candle_replied.data.Count; ++i)  // data is GMT+0
				{
					var dic = candle_replied.data[i];
                    DateTime new_candle_time;
                    bool is_contain_key;

                    try
					{
                        if (candle_replied.period.IsMinute)
                        {
                            // Minute periods carry a Unix timestamp, which is converted to a
                            // DateTime here.
                            var dataTime = WeldalioHelper.UnixTimeStampToDateTime(dic[QuoteFields.date_time].ValueAsInt64());
                            new_candle_time = dataTime;
                            // For futures, spot and foreign markets, only the last row of a
                            // multi-row reply is adjusted. With a 5-minute period, rows at 10:05
                            // and 10:10 differ by exactly 5 minutes, so 10:10 is kept. A last row
                            // at 10:08 that is not already cached is moved to the time
                            // GetNextRoundMinuteTime gives for 10:05.
                            if (_security.Market.IsFutureOrSpot() || _security.Market.IsOneOfForeign())
                            {
                                if (i == candle_replied.data.Count - 1 && candle_replied.data.Count > 1)
                                {
                                    var tt = dataTime - t0;
                                    if (group_main_series_cache_dic.ContainsKey(dataTime) ||
                                        tt.TotalMinutes == Sdk.Misc.converter.GetMinutes(candle_period))
                                    {
                                        new_candle_time = dataTime;
                                    }
                                    else
                                    {
                                        new_candle_time = Sdk.Misc.converter.GetNextRoundMinuteTime(Security, t0, Sdk.Misc.converter.GetMinutes(candle_period));
                                    }
                                }
                                // t0 advances after every row, so the gap test above always
                                // compares the last row with the row just before it.
                                t0 = dataTime;
                            }
                            else if (Security.Market.IsOneOfHongkong())
                            {
                                new_candle_time = dataTime;
                            }
                            else
                            {
                                // For the remaining markets, each row of a long reply keeps its
                                // raw time. The last row, and every row of a short reply, is
                                // snapped to its period base.
                                new_candle_time = is_less_than_two ? Sdk.Misc.converter.calc_base_time(Security, candle_period, dataTime) : dataTime;
                                if (i == candle_replied.data.Count - 1)
                                {
                                    new_candle_time = Sdk.Misc.converter.calc_base_time(Security, candle_period, dataTime);
                                }
                            }
                        }
                        else
                        {
                            // Non-minute periods carry the date as a string. calc_data_time is
                            // used for short replies and the last row, and get_data_time for the
                            // rest.
                            var dataTime = dic[QuoteFields.date_time].ValueAsString();
                            new_candle_time = is_less_than_two ? calc_data_time(dataTime) : get_data_time(dataTime);
                            if (i == candle_replied.data.Count - 1)
                            {
                                new_candle_time = calc_data_time(dataTime);
                            }
                        }
                        // prev_close is written into the reply row itself, so it is merged into
                        // the cache together with the row's other fields.
                        if (!double.IsNaN(pre_close))
						{
							dic[QuoteFields.prev_close] = new FieldValue(pre_close);
						}
						// If reading the time or the close throws, the row is skipped, and
						// pre_close keeps the last close that was read successfully.
						pre_close = dic[QuoteFields.close].ValueAsDouble();
					}
					catch (Exception)
					{
						continue;
					}
                    
                    is_contain_key = group_main_series_cache_dic.ContainsKey(new_candle_time);
                    // A row is written when this is not a latest update, when its time is new, or
                    // when it is the last row. In latest mode, existing candles are refreshed only
                    // by the final row.
                    if (!is_latest || !is_contain_key || i == candle_replied.data.Count - 1)
                    {
                        if (!is_contain_key)
                        {
                            group_main_series_cache_dic.Add(new_candle_time, new Dictionary<Field, FieldValue>());
                        }

                        // Fields are merged one at a time, so cached fields that are missing from
                        // the reply row are kept.
                        foreach (var kv in dic)
                        {
                            Dictionary<Field, FieldValue> _dic;
                            if (group_main_series_cache_dic.TryGetValue(new_candle_time, out _dic))
                            {
                                group_main_series_cache_dic[new_candle_time][kv.Key] = kv.Value;
                            }
                            else
                            {
                                _dic = new Dictionary<Field, FieldValue>();
                                _dic[kv.Key] = kv.Value;
                                group_main_series_cache_dic[new_candle_time] = _dic;
                            }
                        }
                    }
				}

				// The merged day cache is stored back, so the next day-period request starts from
				// it.
				if (candle_period == Periods.day)
				{
                    Weldalio.DataVisualization.LocalCadleCache.instance.candleQueue.SetCacheData(CurPacksSecurity, group_main_series_cache_dic);
				}

				// The count can shrink when a smaller day cache replaces the old one, so a
				// negative difference is reported as 0.
				if (group_main_series_cache_dic.Count - old_cache_count < 0)
				{
					return 0;
				}
				else
				{
					return group_main_series_cache_dic.Count - old_cache_count;
				}
			}
			return 0;
		}

		/// <summary>
		/// Opens the trade-point popup the first time the mouse enters an icon. The handler removes
		/// itself, so each icon builds its popup only once and keeps it on its tooltip. The icon's
		/// Tag holds the List&lt;TradePoint&gt; attached in GetSeriesData.
		/// </summary>
		private void BTSIConMouseEnter(object sender, MouseEventArgs e)
		{
			var btsi = sender as ChartSeriesIcon;
			btsi.MouseEnter -= BTSIConMouseEnter;
			WeldalioPopUp pop = new WeldalioPopUp() { AllowsTransparency = true, Name = "买卖点", Child = new BTSCandleTip(btsi.Tag as List<TradePoint>), HorizontalOffset = 50 };
			pop.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
            btsi.tooltip = pop;
			pop.IsOpen = true;
		}

		/// <summary>
		/// get datetime with this mouse point
		/// </summary>
		/// <param name="mouse_x"></param>
		/// <returns>the time at the mouse point and whether it is the latest trade date</returns>
		public KeyValuePair<DateTime, bool> HistoryMouseXToDateTime(double mouse_x)
		{
            // The "latest" flag compares the candle's yyyyMMdd text with the market trade date
            // when one is known. Otherwise it checks whether the candle is the last cached key.
            var tradeDate = time_zone_market_info_service.instance.GetTradeDate(_security);
			// With an empty or null cache, the method returns the default time with false.
			if (group_main_series_cache_dic == null || group_main_series_cache_dic.Count == 0)
			{
				return new KeyValuePair<DateTime, bool>(default, false);
            }
            DateTime last = group_main_series_cache_dic.Last().Key;
			var cur_candle_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
			// The slot index is the x offset past the left margin and the y-axis strip, divided by
			// the width of one candle slot, rounded up, minus one. With margin 10, axis width 60,
			// x at 100, interval 2 and point width 8: (100-70)/10 = 3, so the index is 2.
			int index = (int)Math.Ceiling((mouse_x - parent_canvas.default_margin_x - parent_canvas.axis_y_area.Width) / (cur_candle_info.interval_width + cur_candle_info.point_width)) - 1;
			DateTime tarTime = default(DateTime);
			// Indexes at or below zero clamp to the first candle. When the mouse is over the
			// y-axis strip, the last axis item is returned instead.
			if (index <= 0)
			{
				index = 0;
				if (mouse_x < parent_canvas.axis_y_area.Width)
				{
					// mouse in axis area
					tarTime = parent_canvas.axis_x.index_to_value(parent_canvas.axis_x.get_count() - 1);
                    if (!String.IsNullOrEmpty(tradeDate))
                    {
                        return new KeyValuePair<DateTime, bool>(tarTime, tradeDate == tarTime.ToString("yyyyMMdd"));
                    }
                    else if (tarTime == last)
					{
						return new KeyValuePair<DateTime, bool>(tarTime, true);
					}
					else
					{
						return new KeyValuePair<DateTime, bool>(tarTime, false);
					}
				}
			}
			else if (index >= parent_canvas.axis_x.get_count())
			{
				tarTime = parent_canvas.axis_x.index_to_value(parent_canvas.axis_x.get_count() - 1);
                if (!String.IsNullOrEmpty(tradeDate))
                {
                    return new KeyValuePair<DateTime, bool>(tarTime, tradeDate == tarTime.ToString("yyyyMMdd"));
                }
                else if (tarTime == last)
				{
					return new KeyValuePair<DateTime, bool>(tarTime, true);
				}
				else
				{
					return new KeyValuePair<DateTime, bool>(tarTime, false);
				}
			}

			// index_to_value reads the x axis that GetSeriesData fills with the visible candle
			// times, so the index is relative to the first visible candle.
			tarTime = parent_canvas.axis_x.index_to_value(index);
            
                if (!String.IsNullOrEmpty(tradeDate))
                {
                    return new KeyValuePair<DateTime, bool>(tarTime, tradeDate == tarTime.ToString("yyyyMMdd"));
                }
                else if (tarTime == last)
			{
				return new KeyValuePair<DateTime, bool>(tarTime, true);
			}
			else
			{
				return new KeyValuePair<DateTime, bool>(tarTime, false);
			}
		}

		public override int get_cache_count()
		{
			// A cache that has not been created yet counts as empty.
			if (group_main_series_cache_dic == null)
			{
				return 0;
			}
			return group_main_series_cache_dic.Count;
		}

		/// <summary>
		/// Requests up to 9999 candles that end at the period end of the oldest cached time. The
		/// current key list is saved in listDateTime before the request is sent.
		/// </summary>
		public override void request_more_data(int offset)
		{
			if (group_main_series_cache_dic.Any())
			{
				var list = group_main_series_cache_dic.Keys.ToList();
				DateTime ds = list[0];
				listDateTime = list;
				DoCandleRequest(get_end_time_by_period(ds, candle_period), 9999, false, offset, false, true, false);
			}
		}

		/// <summary>
		/// Handles a reply for older candles. Empty replies are ignored.
		/// </summary>
		public void HandleFrontRequestReplied(CandleReplyDataV2 replied, int offset)
		{
			var candle_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
			var candle_replied = replied;
            if (candle_replied.data.Count <= 0)
            {
                return;
            }
			int res = CacheCandleSeriesData(candle_replied, _security);
			// Until the first reply is flagged, the start index shifts by res + offset (res + 1
			// and then offset - 1), so the view stays on the same candles after older ones are put
			// in front. For example, res 100 and offset 3 add 103.
			if (res > 0 && !candle_info.m_is_candle_reply)
			{
				candle_info.m_plot_start_index += res + 1;
				candle_info.m_plot_start_index += offset - 1;
			}
			update_series_data(true, _security);
			// The total count and the reply flag are set only once, on the first reply. Later
			// replies only refresh the series and move to the first point.
			if (!candle_info.m_is_candle_reply)
			{
				candle_info.m_total_count = get_cache_count();
			}
			if (!candle_info.m_is_candle_reply)
			{
				candle_info.m_is_candle_reply = true;
			}
            move_to_first_point(true);
		}
		/// <summary>
		/// Requests about one visible screen of older candles plus additional_request_count. A
		/// count of zero or less sends nothing, and counts of 10000 or more are capped at 9999.
		/// </summary>
		public override void request_more_ave_data()
		{
			if (group_main_series_cache_dic.Any())
			{
                var list = group_main_series_cache_dic.Keys.ToList();
                DateTime ds = list[0];
                listDateTime = list;
                int visbleCount = visible_count(true) + additional_request_count;   // 当前可视区域数量
				if (visbleCount <= 0)
				{
					return;
				}
                if (visbleCount >= 10000)
                {
                    visbleCount = 9999;
                }
                DoCandleRequest(get_end_time_by_period(ds, candle_period), visbleCount, false, 0, true, false, false);
            }
		}

        /// <summary>
        /// Refreshes the series after a reply. Exceptions from update_series_data are swallowed, so
        /// the group's total count is still updated from the cache.
        /// </summary>
        public void on_replied(Security CurPacksSecurity)
        {
            if ((m_group_manager_id > 0) && _is_main_serise_in_group)  // quotation page
            {
                try
                {
                    update_series_data(false, CurPacksSecurity);
                }
                catch (Exception)
                {
                }
                var candle_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
                candle_info.m_total_count = get_cache_count();
            }
        }

		/// <summary>
		/// Builds the series for the visible window and returns the time of its last candle. It
		/// returns a default DateTime when the security differs or reset_start_index asks to stop.
		/// last_time_before receives the time just before that last candle.
		/// </summary>
		public DateTime GetSeriesData(List<DateTime> sorted_time, ref bool need_stop, bool is_lastest_update, ref DateTime last_time_before,Security CurPacksSecurity)
		{
			if(CurPacksSecurity.CompareTo(_security)!=0)
			{
				return new DateTime();
			}
			var candle_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
			// A negative start index is recalculated. When fewer candles remain than fit on
			// screen, show_blank keeps the start index (clamped to the last item) and leaves blank
			// space, and otherwise the index is recalculated.
			if (candle_info.m_plot_start_index < 0)
			{
				need_stop = reset_start_index(sorted_time);
				if (need_stop)
				{
					return new DateTime();
				}
			}
			else if (sorted_time.Count - candle_info.m_plot_start_index < visible_count(true))
			{
				if (candle_instance.get_instance().show_blank)
				{
					if (candle_info.m_plot_start_index >= sorted_time.Count)
					{
						candle_info.m_plot_start_index = sorted_time.Count - 1;
					}
				}
				else
				{
					need_stop = reset_start_index(sorted_time);
					if (need_stop)
					{
						return new DateTime();
					}
				}
			}
            // A locked zoom imposes its shared point and interval widths and config index on this
            // group, unless the lock's key is raised.
            if (IsInQuotationPage && !candle_instance.get_instance().lock_candle_zoom_info.is_key_raised)
            {
                if (candle_instance.get_instance().lock_candle_zoom_info.is_lock())
                {
                    candle_info.point_width = candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_point_width;
                    candle_info.interval_width = candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_internal_width;
                    config_index = candle_instance.get_instance().lock_candle_zoom_info.config_index;
                }
            }

			// A full redraw clears the trade icons. Latest updates keep them, and the ContainsKey
			// check further down stops duplicate icons for the same date.
			if (!is_lastest_update)
			{
				MainCandleSeries.ExtraTips.Clear();
				parent_chart_navi.core_chart.Extra_Canvas.Children.Clear();
			}
			MainCandleSeriesData = new candle_series_data();
			InfoMineSeriesData = new discrete_series_data();

			MainCandleSeriesData.stick_interval = candle_info.interval_width;
			MainCandleSeriesData.stick_width = candle_info.point_width;
			InfoMineSeriesData.stick_interval = candle_info.interval_width;
			InfoMineSeriesData.stick_width = candle_info.point_width;
			InfoMineSeries.is_mouse_left_button_down = false;
			// pre_close comes from the candle just before the first visible one, when that candle
			// is cached.
			if (candle_info.m_plot_start_index > 0)
			{
				int idx = candle_info.m_plot_start_index - 1;
				if (idx < sorted_time.Count - 1)
				{
					var dateTime = sorted_time[idx];
					if (group_main_series_cache_dic.ContainsKey(dateTime))
					{
						var dic = group_main_series_cache_dic[dateTime];
						MainCandleSeriesData.pre_close = get_value(dic, QuoteFields.close);
					}
				}
			}
			// If no candle is visible, the returned time stays at 1/1/1.
			var data_last_time = new DateTime(1, 1, 1);
			{
				var vis_cnt = visible_count(true);
				// With start 50 and 30 visible, indexes 50 to 79 are read, and the loop stops
				// early at the end of the sorted times.
				for (int i = candle_info.m_plot_start_index; i < candle_info.m_plot_start_index + vis_cnt; ++i)
				{
					if (i > sorted_time.Count - 1 || sorted_time.Count == 0)
					{
						break;
					}
					var dateTime = sorted_time[i];
					data_last_time = dateTime;
					// For the first candle (index 0), the "before" time is that same candle.
					last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];

					if (group_main_series_cache_dic.ContainsKey(dateTime))
					{
						var dic = group_main_series_cache_dic[dateTime];
						var h = get_value(dic, QuoteFields.high);
						var l = get_value(dic, QuoteFields.low);
						var o = get_value(dic, QuoteFields.open);
						var c = get_value(dic, QuoteFields.close);
                        // 主序列数据有缺失的话，此处处理一下，3个参数改为close
						h = double.IsNaN(h) ? c : h;
						l = double.IsNaN(l) ? c : l;
						o = double.IsNaN(o) ? c : o;

						// Trade icons are added only while trading is enabled and logged in, with
						// at most one icon per date.
						if (TradePointManager.instance.IsTradeEnable && trader_instance.instance.is_loging && !MainCandleSeries.ExtraTips.ContainsKey(dateTime))
						{
							var acts = TradePointManager.instance.GetHistoryPoints(Security, dateTime);
							if (acts != null)
							{
                                var ti = TradePointManager.instance.GetKLineDrawingInfo(acts, c);
                                ChartSeriesIcon btsi = new ChartSeriesIcon(ti.Drawing_up, ti.Drawing_down) { Tag = acts, IsUp = ti.isShowUp };
								btsi.MouseEnter += BTSIConMouseEnter;

								MainCandleSeries.ExtraTips[dateTime] = btsi;
								parent_chart_navi.core_chart.Extra_Canvas.Children.Add(btsi);
							}
						}

						var ps = new candle_point(dateTime, h, l, o, c);
						MainCandleSeriesData.points.Add(ps);

						// Info-mine text is attached only to visible dates that have cached text.
						if (info_mine_cache_dic.Count > 0)
						{
							string text = string.Empty;
							if (info_mine_cache_dic.TryGetValue(dateTime, out text))
							{
								InfoMineSeriesData.points.Add(new discrete_point(text, dateTime));
							}
						}
					}
				}
			}
			// The latest price always comes from the newest cached candle, even when it is outside
			// the visible window.
			if (Helpers.GetSpecialConfig(Functions.QuoteSymbolLatestPrice) && group_main_series_cache_dic != null)
			{
				KeyValuePair<DateTime, Dictionary<Field, FieldValue>> last_item = group_main_series_cache_dic.Last();
				LatestPriceSeriesData.latest = get_value(last_item.Value, QuoteFields.close);
			}

			// An empty window has NaN extremes, which are treated as 0.
			var minPrice = double.IsNaN(MainCandleSeriesData.lowest) ? 0 : MainCandleSeriesData.lowest;
			var maxPrice = double.IsNaN(MainCandleSeriesData.highest) ? 0 : MainCandleSeriesData.highest;

			parent_canvas.axis_x.clear();
			var topBar = parent_chart_navi.core_chart.find_stack_grid_nogrid() as candle_event;
			// The top-bar ratio lowers the range minimum to leave room for the top bar. With min
			// 10, max 20 and ratio 0.1, the minimum becomes 9.
			var yRatio = topBar != null && parent_canvas.plot_area.Height > 0 ? topBar.canvas_height / parent_canvas.plot_area.Height : 0;
			var preRatio = yRatio;
			var info = new calc_candle_axis_info(minPrice - preRatio*(maxPrice - minPrice),maxPrice);

			GroupGather gg = null;
			// Every main series in the group is given this pack's security.
			ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gg);
			foreach (var i in gg.all_main_serise)
			{
				i.Security = Security;
			}

			foreach (var cp in MainCandleSeriesData.points)
			{
				// The x axis gets the visible candle times in order, and the mouse-to-time lookup
				// reads them back by index.
				parent_canvas.axis_x.add(cp.date_time);
			}
			parent_canvas.axis_x.stick_width = MainCandleSeriesData.stick_width;
			parent_canvas.axis_x.stick_interval = MainCandleSeriesData.stick_interval;


			// The previous combined range is saved so that growth of the range can be detected
			// below.
			var tmp_min = pack_and_cur_pack_min;
			var tmp_max = pack_and_cur_pack_max;

			if (cur_show_pack != null)
			{
				if (!is_lastest_update)  // first time;
				{
					cur_show_pack.Security = Security;
				}
				cur_show_pack.UpdateSeriseFromMainSeries(Security, is_lastest_update, true);
				// A max or min of NaN or -1 from the shown pack counts as absent, and then only
				// this pack's range is used.
				pack_and_cur_pack_max = double.IsNaN(cur_show_pack.max) || cur_show_pack.max == -1 ? info.m_maxprice : Math.Max(info.m_maxprice, cur_show_pack.max);
				pack_and_cur_pack_min = double.IsNaN(cur_show_pack.min) || cur_show_pack.min == -1 ? info.m_minprice : Math.Min(info.m_minprice, cur_show_pack.min);
			}
			else
			{
				pack_and_cur_pack_max = info.m_maxprice;
				pack_and_cur_pack_min = info.m_minprice;
			}
			// For latest updates, the candle series and the shown pack are drawn only when no
			// other main series or overlap in the group needs drawing first.
			if (is_lastest_update)
			{
					if (IsCalculateAllDataAndCanDraw(DrawStep.KLine)){
                        MainCandleSeries.series_data = MainCandleSeriesData;
                    }
					if(cur_show_pack!=null)
					{
						foreach (var series in cur_show_pack.list_series)
						{
							if (MainCandleSeriesData.points.Count != 0)
							{
								if (series is polyline_series)
								{
									(series as polyline_series).base_value_for_y_percent = MainCandleSeriesData.points[0].open;
								}
								else if (series is number_line_series)
								{
									(series as number_line_series).base_value_for_y_percent = MainCandleSeriesData.points[0].open;
								}
							}
						}
                        if (IsCalculateAllDataAndCanDraw(DrawStep.KLine))
                        {
                            cur_show_pack.plot_series_data(CurPacksSecurity);
                        }
					}
					// When the combined range grows, the drawing lines are reloaded with argument
					// -2. On the quotation page, the first drawing-line time is also set to the
					// last visible candle.
					if (pack_and_cur_pack_max > tmp_max || tmp_min > pack_and_cur_pack_min)
					{
						Sdk.ConsoleCommands.app_reload_drawline_command.command.Execute(-2, Application.Current.MainWindow);
						if (IsInQuotationPage)
						{
							SetFirstDrawLineTime(data_last_time);
						}
					}
			}
			else
			{
				// On a full redraw, the axes are reset: no zero base, unit or last label, and the
				// layouts come from the calculated axis info.
				parent_canvas.axis_y.show_base_zero = false;
				parent_canvas.axis_ya.show_base_zero = false;

				parent_canvas.axis_y.show_unit = false;
				parent_canvas.axis_ya.show_unit = false;

				parent_canvas.axis_y.show_last_label = false;
				parent_canvas.axis_ya.show_last_label = false;


				parent_canvas.axes.x_ratios = Misc.average_layout(8);
				parent_canvas.axes.y_ratios = Misc.convert_to_actual_layout_ex(info.user_layout);
				parent_canvas.grid_lines.y_ratios = Misc.convert_to_actual_layout_ex(info.user_layout);
				parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);
				// With 2 decimals for the security, the format string is "F2".
				parent_canvas.axis_y.format_string = "F" + collection_profile.GetCodeDecimal(_security);
				parent_canvas.axis_ya.format_string = "F" + collection_profile.GetCodeDecimal(_security);
				parent_canvas.axis_x.family = family;
			}
			// The y-axis type follows the shared axis-type string. Any value other than Percent or
			// Logarithm falls back to Default.
			if (ChangeAxisType.change_axis_type == AxisYType.Percent.ToString())
			{
				change_axis_y_type(AxisYType.Percent, MainCandleSeriesData, CurPacksSecurity, false);
			}
			else if (ChangeAxisType.change_axis_type == AxisYType.Logarithm.ToString())
			{
				change_axis_y_type(AxisYType.Logarithm, MainCandleSeriesData, CurPacksSecurity, false);
			}
			else
			{
				change_axis_y_type(AxisYType.Default, MainCandleSeriesData, CurPacksSecurity, false);
			}
			
			// On a full redraw, or on any update with no overlaps, all series data is assigned.
			// The candle series itself is assigned only when the group has no other main series.
			if (!is_lastest_update || list_over_lap.Count <= 0)
			{
				if (gg.all_main_serise.Count == 0)
				{
                    MainCandleSeries.series_data = MainCandleSeriesData;
				}
				if(cur_show_pack!=null)
				{
					if (MainCandleSeriesData.points.Count != 0)
					{
						foreach (var series in cur_show_pack.list_series)
						{
							// Percent-based line series take the first visible candle's open as
							// their 0% base.
							if (series is polyline_series)
							{
								(series as polyline_series).base_value_for_y_percent = MainCandleSeriesData.points[0].open;
							}
							else if (series is number_line_series)
							{
								(series as number_line_series).base_value_for_y_percent = MainCandleSeriesData.points[0].open;
							}
						}
					}
					if (gg.all_main_serise.Count == 0)
					{
						cur_show_pack.plot_series_data(CurPacksSecurity);
					}
				}
				InfoMineSeries.series_data = InfoMineSeriesData;
				if (Helpers.GetSpecialConfig(Functions.QuoteSymbolLatestPrice))
				{
					LatestPriceSeries.series_data = LatestPriceSeriesData;
				}
				update_kxyd_series_data();
			}
			// Runs after the series data is assigned, so the main line's percent base uses the new
			// data.
			SetMainLineBasePercent();
			
			return data_last_time;
		}
		/// <summary>
		/// Gates each draw step: KLine needs no other main series in the group and no overlaps,
		/// Index needs no overlaps, OverLap is always allowed, and any other step is refused.
		/// </summary>
		private bool IsCalculateAllDataAndCanDraw(DrawStep step)
		{
			GroupGather gg = null;
			ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gg);
			if (step == DrawStep.KLine)
			{
				if (gg.all_main_serise.Count == 0 && list_over_lap.Count == 0)
				{
					return true;
				}
				return false;
			}
			else if (step == DrawStep.Index)
			{
				if (list_over_lap.Count == 0)
				{
					return true;
				}
				return false;
			}
			else if (step == DrawStep.OverLap)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns NaN for a missing or bad field, which GetSeriesData replaces with the close.
		/// </summary>
		public double get_value(Dictionary<Field, FieldValue> dic, QuoteField field)
		{
			FieldValue val;
			if (dic.TryGetValue(field, out val))
			{
				if (val.IsBad)
				{
					return Double.NaN;
				}
				return val.ValueAsDouble();
			}
			return Double.NaN;
		}

		/// <summary>
		/// Assigns the most recently built data to the candle, info-mine and, when enabled,
		/// latest-price series.
		/// </summary>
		public override void plot_series_data(Security CurPacksSecurity)
		{
			MainCandleSeries.series_data = MainCandleSeriesData;
			InfoMineSeries.series_data = InfoMineSeriesData;

			if (Helpers.GetSpecialConfig(Functions.QuoteSymbolLatestPrice))
			{
				LatestPriceSeries.series_data = LatestPriceSeriesData;
			}
		}

		public override void UpdateTitleData(DateTime select_before_date,DateTime select_time)
		{
			if (parent_chart_Widget == null)
			{
				return;
			}
            // In multi-group charts, the top bar shows the summary for the selected time, which is
            // passed as both arguments.
            if (parent_chart_Widget.chart_style_type == ChartGroupType.MulityGroupType)
            {
                parent_chart_Widget.mulityTopBarUpdate(summary_from_position(select_time,select_time));
                return;
            }
			// Otherwise the title bar is filled only once, while is_init is set, and only when no
			// pack is currently shown.
			if (is_init)
			{
				if (CurrentShowPack == null)
				{
					if (parent_chart_Widget == null)
					{
						return;
					}
					parent_chart_Widget.FillTitleBarContent(null, this.GetType(), null);
					if (parent_chart_navi.core_chart.set_button != null)
					{
						parent_chart_navi.core_chart.set_button.Content = new WeldalioIcon("DrawingGroup.Settings");
					}
				}

				is_init = false;
			}
		}

		/// <summary>
		/// Clearing the cache is done by restarting the data feed.
		/// </summary>
		public void ClearCandleCache()
		{
			RestartDataFeed();
		}

		/// <summary>
		/// The line series is created and added only when it is missing from the canvas, so
		/// repeated calls do not add duplicates.
		/// </summary>
		public void UseMainLineSeries()
		{
			if (MainLineSeries == null || !parent_canvas.serieses.Contains(MainLineSeries))
			{
				MainLineSeries = new polyline_series();
				MainLineSeries.family = chart_family.PHASE;
				parent_canvas.add_series(MainLineSeries, false);
				MainLineSeries.series_pen = Theme.Pens[PenKeys.DataFieldValue];
			}
		}

		/// <summary>
		/// 限制基金只能是分时图
		/// </summary>
		/// <param name="CurPacksSecurity"></param>
		private void SetMainCandleSeriesNeedCandle(Security CurPacksSecurity)
		{
			// An OTC fund on the day period is drawn as a line instead of candles. Every other
			// case re-enables candle painting.
			if (CurPacksSecurity.IsOtcFund() && candle_period == Periods.day)
			{
				UseMainLineSeries();
				MainCandleSeries.NeedCandlePaint = false;
				return;
			}
			MainCandleSeries.NeedCandlePaint = true;
		}
	}
}
