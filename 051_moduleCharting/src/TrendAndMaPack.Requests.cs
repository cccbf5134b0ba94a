/*
 * Builds and sends the trend, auction and info requests for a chart pack that draws a price trend
 * line with an average line, and turns the replies into Y-axis ranges and title-bar values.
 * StartDataFeed resets the bid state. It then makes sure a trading session is cached for the
 * security, fetching it first if none is cached, and calls do_pre_request, whose reply goes to qm.
 * Outside the history case, the trend request carries this pack's market-dependent fields merged
 * with those of the other trend packs in its chart group, but only when this pack is the group's
 * main series. Otherwise the field set is empty. Auction replies fill bid_series_data and
 * bid_min/bid_max, which reset_axis_y_range then folds into the axis span, and on_update_replied
 * refreshes this pack, forwards the reply to visible group members and updates the float window
 * and title bar.
 */
namespace Module.Charting
{
    using Weldalio.Sdk;
    using Weldalio.Sdk.ModuleModel;
    using Weldalio.Sdk.Quotes;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    public partial class TrendAndMaPack : TrendBasePack, IFunctionSettable
    {
        /// <summary>
        /// Builds a trend request for a caller-supplied date string. It uses the same field rules
        /// and group merge as request(), but has no history branch and no multi-day checks.
        /// </summary>
        public Requestor get_requestor(string mulity_trend_date)
        {
            // transaction_amount is requested for every market. Other fields are appended per
            // market flag, so a market that is both future-or-spot and spot gets position,
            // position_increase, index_futures_average, bid_count and ask_count as well.
            List<Field> field_array = new List<Field> { QuoteFields.transaction_amount };
            if (this._security.market.IsOneOf(new Market[] { Markets.ShanghaiIndex, Markets.ShenzhenIndex }))
            {
                field_array.Add(QuoteFields.lead_index);
            }
            // rise_trend is added only when need_hlz is set and the security is on one of the two
            // index markets.
            if (this.need_hlz)
            {
                if (this._security.market.IsOneOf(new Market[] { Markets.ShanghaiIndex, Markets.ShenzhenIndex }))
                {
                    field_array.Add(QuoteFields.rise_trend);
                }
            }
            if (this._security.market.IsOneofBonds)
            {
                field_array.Add(QuoteFields.index_futures_average);
            }
            if (this._security.market.IsFutureOrSpot)
            {
                field_array.Add(QuoteFields.position);
                field_array.Add(QuoteFields.position_increase);
                field_array.Add(QuoteFields.index_futures_average);
            }
            if (this._security.market.IsSpot)
            {
                field_array.Add(QuoteFields.bid_count);
                field_array.Add(QuoteFields.ask_count);
            }
            // set holds the fields actually sent. On the non-group path below it is sent while
            // still empty.
            HashSet<Field> set = new HashSet<Field>();
            // A group id of zero or less, or a pack that is not the group's main series, sends the
            // request for the given date with no extra fields.
            if (((this.m_group_manager_id <= 0) || !this._is_main_serise_in_group))
            {
                TrendRequestArgs args2 = new TrendRequestArgs(this._security, mulity_trend_date, set);
                return DataService.Current.Provider.SendRequest(args2);
            }
            // Copying into the HashSet collapses duplicates, e.g. index_futures_average when a
            // market is both a bond market and future-or-spot.
            using (List<Field>.Enumerator enumerator = field_array.GetEnumerator())
            {
                Field item;
                while (enumerator.MoveNext())
                {
                    item = enumerator.Current;
                    set.Add(item);
                }
            }
            GroupGather gather = null;
            // If the group id has no entry in the manager, only this pack's own fields are sent.
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(this.m_group_manager_id, out gather))
            {
                foreach (SecuritySeriesPack pack in gather.all_other_serise)
                {
                    if (pack is TrendBasePack)
                    {
                        // BeatPack members of the group add their fields only when this security
                        // is on a foreign market. Otherwise they are skipped.
                        if (pack is BeatPack)
                        {
                            if (!this._security.market.IsOneOfForeign)
                            {
                                continue;
                            }
                        }
                        // A member returning null contributes nothing.
                        List<Field> field_list2 = (pack as TrendBasePack).get_pre_request_fields();
                        if (field_list2 != null)
                        {
                            foreach (Field item in field_list2)
                            {
                                set.Add(item);
                            }
                        }
                    }
                }
            }
            // prev_close and pre_settlement are stripped from the merged set even when a group
            // member asked for them.
            if (set.Contains(QuoteFields.prev_close))
            {
                set.Remove(QuoteFields.prev_close);
            }
            if (set.Contains(QuoteFields.pre_settlement))
            {
                set.Remove(QuoteFields.pre_settlement);
            }
            TrendRequestArgs args1 = new TrendRequestArgs(this._security, mulity_trend_date, set);
            return DataService.Current.Provider.SendRequest(args1);
        }

        public override void StartDataFeed()
        {
            // The parent widget is looked up once through the visual tree and then cached in
            // p_chart_Widget.
            if (this.p_chart_Widget == null)
            {
                this.p_chart_Widget = Helpers.get_nearest_parent_with_type<chart_group_Widget>(this.parent_chart_navi as DependencyObject);
            }
            if (this.p_chart_Widget.family == chart_family.market_quotation)
            {
                // Only quotation-family widgets mark the next load as the first load for the
                // current pack and the unusual-changes data.
                this.is_first_load_cur_pack = true;
                this.is_first_reload_unusual_changes = true;
            }
            // Starting at the opposite extremes lets the first auction price replace both bounds.
            this.bid_min = double.MaxValue;
            this.bid_max = double.MinValue;
            double height = base.parent_canvas.plot_area.Height;
            // row_max is always even. For a plot height of 400 it is floor(400 / 2 / 30) * 2 =
            // floor(6.67) * 2 = 12, and on_bid_replied later passes 12 / 2 = 6 to
            // reset_axis_y_range.
            this.row_max = (uint)Math.Floor(height / 2.0 / 30.0) * 2;
            this.bid_series_data.points.Clear();
            clear_mulity_trend_data();
            is_show_jihe_area();
            if (!this._security.IsBad)
            {
                // With no cached session the block info is requested first, and the pre-request
                // starts only from its reply handler, so it never runs before the session is
                // saved.
                if (string.IsNullOrEmpty(time_zone_market_info_service.instance.GetSession(this._security)))
                {
                    BlockServerRequestReleatedBlockIdArgs request_args = new BlockServerRequestReleatedBlockIdArgs(this._security, BlockServerFuncType.BY_SECURITY_BLOCKID_INFO);
                    // Cancelling the previous session request keeps an older reply from saving
                    // data and starting a second pre-request.
                    this.session_requestor?.Cancel();
                    this.session_requestor = DataService.Current.Provider.SendRequest(request_args);
                    this.session_requestor.DoneUI((sender, e) =>
                    {
                        BlockServerIndustyReplyData replydata = e as BlockServerIndustyReplyData;
                        // The security comes from the reply's own request arguments, so the saved
                        // session belongs to the security that was asked for.
                        Security security = (sender.request_args as BlockServerRequestReleatedBlockIdArgs).security;
                        time_zone_market_info_service.instance.SaveData(security, replydata._data);
                        this.do_pre_request();
                    });
                }
                else
                {
                    this.do_pre_request();
                }
            }
        }

        public void do_pre_request()
        {
            // pre_request may return null, in which case no reply handler is attached and qm is
            // not called.
            this.pre_requestor = this.pre_request();
            this.pre_requestor?.DoneUI(new RequestRepliedEventHandler(this.qm));
        }

        public override void StopDataFeed()
        {
            // Every requestor and subscriptor is cancelled, but only the three subscriptors are
            // set to null. The requestors keep their references after cancelling.
            this.pre_requestor?.Cancel();
            this.session_requestor?.Cancel();
            this.requestor?.Cancel();
            this.subscriptor?.Cancel();
            this.quotation_subscriptor?.Cancel();
            this.bid_requestor?.Cancel();
            this.bid_subscriptor?.Cancel();
            this.info_mine_real_list_requestor?.Cancel();
            this.subscriptor = null;
            this.bid_subscriptor = null;
            this.quotation_subscriptor = null;
            // Entries of the multi-day requestor list may be null and are skipped by the
            // null-conditional call.
            foreach (Requestor requestor in this.list_mulity_requestor)
            {
                requestor?.Cancel();
            }
        }

        public Requestor info_mine_request()
        {
            return DataService.Current.Provider.SendRequest(new InfoMineRealListRequestArgs(this._security));
        }

        public Requestor bid_request()
        {
            // A one-shot auction snapshot with four fields. The live stream from bid_subscribe
            // asks for a wider set that includes volume, high, low and time.
            AuctionRequestArgs request_args = new AuctionRequestArgs(this._security, new Field[] { QuoteFields.latest, QuoteFields.transaction_amount, QuoteFields.bid_count_2, QuoteFields.ask_count_2 });
            return DataService.Current.Provider.SendRequest(request_args);
        }

        public Subscriptor bid_subscribe()
        {
            AuctionSubscriptionArgs subscription_args = new AuctionSubscriptionArgs("TrendAndMaPack.bid", this._security, new Field[] { QuoteFields.latest, QuoteFields.transaction_volume, QuoteFields.transaction_amount, QuoteFields.high, QuoteFields.low, QuoteFields.bid_count_2, QuoteFields.ask_count_2, QuoteFields.lead_index, QuoteFields.date_time, QuoteFields.latest_transaction_volume });
            return DataService.Current.Provider.SendSubscription(subscription_args);
        }

        /// <summary>
        /// Main trend request. History mode sends this pack's own field list for the history date.
        /// Otherwise it follows the same group-main rule as get_requestor, choosing between the
        /// multi-day date and the fixed date argument "0".
        /// </summary>
        public override Requestor request()
        {
            List<Field> requestion_field_list = new List<Field> { QuoteFields.transaction_amount };
            if (this._security.market.IsOneOf(new Market[] { Markets.ShanghaiIndex, Markets.ShenzhenIndex }))
            {
                requestion_field_list.Add(QuoteFields.lead_index);
            }
            if (this.need_hlz)
            {
                if (this._security.market.IsOneOf(new Market[] { Markets.ShanghaiIndex, Markets.ShenzhenIndex }))
                {
                    requestion_field_list.Add(QuoteFields.rise_trend);
                }
            }
            if (this._security.market.IsOneofBonds)
            {
                requestion_field_list.Add(QuoteFields.index_futures_average);
            }
            if (this._security.market.IsFutureOrSpot)
            {
                requestion_field_list.Add(QuoteFields.position);
                requestion_field_list.Add(QuoteFields.position_increase);
                requestion_field_list.Add(QuoteFields.index_futures_average);
            }
            if (_security.market.IsSpot)
            {
                requestion_field_list.Add(QuoteFields.bid_count);
                requestion_field_list.Add(QuoteFields.ask_count);
            }

            // History requests skip the group merge and the removal of prev_close and
            // pre_settlement.
            if (this.is_history_trend)
            {
                TrendRequestArgs request_args = new TrendRequestArgs(this._security, to_datetime_string(this._history_trend_date), requestion_field_list);
                return DataService.Current.Provider.SendRequest(request_args);
            }
            HashSet<Field> set = new HashSet<Field>();
            if (((this.m_group_manager_id <= 0) || !this._is_main_serise_in_group))
            {
                // A multi-day chart on the quotation page needs mulity_trend_date. While that
                // string is empty, null is returned and no request is sent.
                if ((this.mulity_day_trend_count > 1) && this.is_in_quotation_page)
                {
                    if (this.mulity_trend_date == "")
                    {
                        return null;
                    }
                    TrendRequestArgs args2 = new TrendRequestArgs(this._security, this.mulity_trend_date, set);
                    return DataService.Current.Provider.SendRequest(args2);
                }
                TrendRequestArgs args = new TrendRequestArgs(this._security, "0", set);
                return DataService.Current.Provider.SendRequest(args);
            }
            using (List<Field>.Enumerator enumerator = requestion_field_list.GetEnumerator())
            {
                Field item;
                while (enumerator.MoveNext())
                {
                    item = enumerator.Current;
                    set.Add(item);
                }
            }
            GroupGather gather = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(this.m_group_manager_id, out gather))
            {
                foreach (SecuritySeriesPack pack in gather.all_other_serise)
                {
                    if (pack is TrendBasePack)
                    {
                        if (pack is BeatPack)
                        {
                            if (!this._security.market.IsOneOfForeign)
                            {
                                continue;
                            }
                        }
                        List<Field> field_list2 = (pack as TrendBasePack).get_pre_request_fields();
                        if (field_list2 != null)
                        {
                            foreach (Field item in field_list2)
                            {
                                set.Add(item);
                            }
                        }
                    }
                }
            }

            if (set.Contains(QuoteFields.prev_close))
            {
                set.Remove(QuoteFields.prev_close);
            }
            if (set.Contains(QuoteFields.pre_settlement))
            {
                set.Remove(QuoteFields.pre_settlement);
            }
            if ((this.mulity_day_trend_count > 1) && this.is_in_quotation_page)
            {
                if (this.mulity_trend_date == "")
                {
                    return null;
                }
                TrendRequestArgs args4 = new TrendRequestArgs(this._security, this.mulity_trend_date, set);
                return DataService.Current.Provider.SendRequest(args4);
            }
            TrendRequestArgs args3 = new TrendRequestArgs(this._security, "0", set);
            return DataService.Current.Provider.SendRequest(args3);
        }

        /// <summary>
        /// Sets the left axis to a range centred on axis_y.base_value and the right axis to the
        /// matching relative range. max_row is the minimum half-span counted in price steps of
        /// 10^-decimals, and a max_row of 0 or a missing canvas leaves both axes unchanged.
        /// </summary>
        private void reset_axis_y_range(uint max_row)
        {
            if ((max_row != 0) && (this.parent_canvas != null))
            {
                string limit_up = Weldalio.Sdk.ChangeAxisType.limit_up;
                if (this.parent_canvas.axis_y.show_type != axis_type.percent)
                {
                    // The right axis switches between norate and normal from the limit_up setting
                    // only while the left axis is not in percent mode.
                    this.parent_canvas.axis_ya.show_type = (limit_up == "true") ? axis_type.norate : axis_type.normal;
                }
                double single_value = this.parent_canvas.axis_y.base_value;
                double a;
                double b;
                // Bid extremes widen the span only when bids are enabled for this pack and needed
                // for this market.
                if (this.is_need_bid && is_need_bid_by_market(this._security))
                {
                    a = Math.Abs((double)(single_value - Math.Min(Math.Min(this.ma_min, this.trend_min), this.bid_min)));
                    b = Math.Abs((double)(single_value - Math.Max(Math.Max(this.ma_max, this.trend_max), this.bid_max)));
                }
                else
                {

                    a = Math.Abs((double)(single_value - Math.Min(this.ma_min, this.trend_min)));
                    b = Math.Abs((double)(single_value - Math.Max(this.ma_max, this.trend_max)));
                }
                // num2 is the largest distance from the base value to any plotted extreme, e.g.
                // base 10.00 with a low of 9.98 and a high of 10.03 gives 0.03.
                double num2 = Math.Max(a, b);

                double num4 = 0.0;
                uint num5 = this._security.profile.price_decimal;
                if (this.parent_canvas.axis_y.show_type == axis_type.absolute)
                {
                    // On an absolute axis the step becomes 10^0 = 1 instead of one price decimal.
                    num5 = 0;
                }
                // num4 expresses that distance in steps. Continuing the example with two decimals,
                // 0.03 / 0.01 = 3.
                num4 = num2 / (1.0 / Math.Pow(10.0, (double)num5));
                // If the distance or the base value is NaN, neither axis is changed.
                if (!(double.IsNaN(num2) || double.IsNaN(single_value)))
                {
                    // A span smaller than max_row steps is widened to exactly max_row steps. With
                    // max_row 6 the example gives 9.94 to 10.06 on the left axis and -0.6% to
                    // +0.6% on the right.
                    if (num4 < max_row)
                    {
                        double num6 = single_value - (max_row * (1.0 / Math.Pow(10.0, (double)num5)));
                        double num7 = single_value + (max_row * (1.0 / Math.Pow(10.0, (double)num5)));
                        // For stock markets in norate mode, with a stock that is not new and a
                        // single-day chart, the range comes from the limit ratios instead. The
                        // prices are rounded to two decimals, and the right axis is made symmetric
                        // from the upper bound, so if the ratios were 1.1 and 0.9 with base 10 the
                        // result is 9 to 11 and ±10%.
                        if (this.parent_canvas.axis_ya.show_type == axis_type.norate)
                        {
                            Security security = this.security;
                            if (security.market.IsOneOf(new Market[] { Markets.ShanghaiRisk, Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShanghaiStockB, Markets.QuitArrange }) && (!Misc.IsNewStock(this.security_name, this.security) && (this.mulity_day_trend_count == 1)))
                            {
                                double max = Math.Round((double)(single_value * this.GetLimitUpAxisRatio(true)), 2);
                                double min = Math.Round((double)(single_value * this.GetLimitUpAxisRatio(false)), 2);
                                double num11 = (max - single_value) / single_value;
                                this.parent_canvas.axis_y.set_single_range(min, max);
                                this.parent_canvas.axis_ya.set_single_range(-num11, num11);
                                return;
                            }
                        }
                        this.parent_canvas.axis_y.set_single_range(num6, num7);
                        if ((num2 == 0.0) && !double.IsNaN(single_value))
                        {
                            num2 = num7 - single_value;
                        }
                        // The right-axis bounds are the left bounds relative to the base, and a
                        // NaN result leaves the right axis as it was.
                        double num8 = (num6 - single_value) / single_value;
                        double num9 = (num7 - single_value) / single_value;
                        if (!double.IsNaN(num8) && !double.IsNaN(num9))
                        {
                            this.parent_canvas.axis_ya.set_single_range(num8, num9);
                        }
                    }
                    else
                    {
                        // 1A0001 gets a range twice as wide while the unusual changes canvas is shown.
                        Security security = this.security;
                        if (security.CompareTo(new Security((Market)"USHI", (Code)"1A0001")) == 0)
                        {
                            if (this.parent_chart_navi.core_chart.unusual_changes_canvas != null && this.parent_chart_navi.core_chart.unusual_changes_canvas.IsVisible)
                                num2 *= 2;
                        }
                        // When the data already spans at least max_row steps, the left axis is set
                        // to the base value plus or minus the largest distance, so every extreme
                        // stays visible.
                        double d = single_value - num2;
                        double num3 = single_value + num2;
                        if (this.parent_canvas.axis_ya.show_type == axis_type.norate)
                        {
                            if (security.market.IsOneOf(new Market[] { Markets.ShanghaiRisk, Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShanghaiStockB, Markets.QuitArrange }) && (!Misc.IsNewStock(this.security_name, this.security) && (this.mulity_day_trend_count == 1)))
                            {
                                double num12 = Math.Round((double)(single_value * this.GetLimitUpAxisRatio(true)), 2);
                                double num13 = Math.Round((double)(single_value * this.GetLimitUpAxisRatio(false)), 2);
                                double num14 = (num12 - single_value) / single_value;
                                this.parent_canvas.axis_y.set_single_range(num13, num12);
                                this.parent_canvas.axis_ya.set_single_range(-num14, num14);
                                return;
                            }

                        }
                        if (!(double.IsNaN(d) || double.IsNaN(num3)))
                        {
                            this.parent_canvas.axis_y.set_single_range(d, num3);
                        }
                        // The right axis mirrors that span as ±num2 / base value.
                        double num10 = -num2 / single_value;
                        double num11 = num2 / single_value;
                        if (!double.IsNaN(num10) && !double.IsNaN(num11))
                        {
                            this.parent_canvas.axis_ya.set_single_range(num10, num11);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the auction reply. It marks the bid requestor as held, rebuilds the bid line
        /// from scratch and, when there are points, rescales the axes before caching the data.
        /// </summary>
        public void on_bid_replied(ReplyData replied)
        {
            this.bid_requestor._is_ui_handled_state = is_ui_handled_state.hold;
            this.bid_series_data.points.Clear();
            AuctionReplyData data = replied as AuctionReplyData;
            // An empty reply leaves bid_min and bid_max as they were and skips the rescale, but
            // still caches the reply and can trigger a redraw.
            if (data.data.Count <= 0)
            {
                this.cache_realtime_bid_data(data);
                // The shared redraw runs only if the trend requestor is already in the hold state
                // as well.
                if (this.requestor._is_ui_handled_state == is_ui_handled_state.hold)
                {
                    this.on_update_replied(false);
                }
            }
            else
            {
                this.bid_min = double.MaxValue;
                this.bid_max = double.MinValue;
                foreach (AuctionReplyDataItem item in data.data)
                {
                    double d = item.field_values[QuoteFields.latest].ValueAs<double>();
                    if (double.IsNaN(d))
                    {
                        // A NaN auction price is drawn at the axis base value and also counts
                        // toward bid_min and bid_max.
                        d = base.parent_canvas.axis_y.base_value;
                    }
                    if (d > this.bid_max)
                    {
                        this.bid_max = d;
                    }
                    if (d < this.bid_min)
                    {
                        this.bid_min = d;
                    }
                    DateTime date_time = item.date_time;
                    this.bid_series_data.points.Add(new polyline_point(d, date_time));
                }
                // Rescales with half of row_max, e.g. 12 / 2 = 6 steps.
                this.reset_axis_y_range(this.row_max / 2);
                this.cache_realtime_bid_data(data);
                if (this.requestor._is_ui_handled_state == is_ui_handled_state.hold)
                {
                    this.on_update_replied(false);
                }
            }
        }

        /// <summary>
        /// Refreshes this pack from the current reply. When it is the group's main series, it
        /// pushes the reply to every other trend pack in the group whose chart is visible.
        /// </summary>
        public void on_update_replied(bool is_push = false)
        {
            this.update_replied();
            if (((this.m_group_manager_id > 0) && this._is_main_serise_in_group))
            {
                GroupGather gather = null;
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(this.m_group_manager_id, out gather))
                {
                    foreach (SecuritySeriesPack pack in gather.all_other_serise)
                    {
                        if ((pack.parent_chart_navi.IsVisible && (pack is TrendBasePack)))
                        {
                            (pack as TrendBasePack).update_request_reply_from_main_series();
                        }
                    }
                }
            }

            // Non-push updates always refresh the float window and title bar. Pushed updates do so
            // only while the crosshair sits on the last trend minute.
            if (is_push == false || is_push && is_last_minute())
            {
                if (this.p_chart_Widget == null)
                {
                    this.p_chart_Widget = Helpers.get_nearest_parent_with_type<chart_group_Widget>(this.parent_chart_navi as DependencyObject);
                }

                if (this.p_chart_Widget != null)
                {
                    this.p_chart_Widget.to_update_float_window();
                }
                polyline_series_data data = this.trend_series.series_data as polyline_series_data;
                polyline_series_data data2 = this.ma_series.series_data as polyline_series_data;
                this.UpdateTopBarData(data, data2);
            }
        }
        /// <summary>
        /// Returns true only when the crosshair mask is visible and its slider text equals the last
        /// trend point's time as HH:mm. Any exception, such as Last() on an empty series, yields
        /// false.
        /// </summary>
        public bool is_last_minute()
        {
            try
            {
                if (base.parent_canvas.mask.IsVisible == false)
                {
                    return false;
                }
                polyline_series_data series_data = this.trend_series.series_data as polyline_series_data;
                if (base.parent_canvas.mask.slider_x.Text.ToString() == series_data.points.Last().date_time.ToString("HH:mm"))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Fills the title bar from the last trend point and the last average point. It does
        /// nothing when the trend series has no points.
        /// </summary>
        private void UpdateTopBarData(polyline_series_data data, polyline_series_data ma_data)
        {
            if (data.points.Count > 0)
            {
                // A value that is NaN or not above zero stays "--". Others are formatted with the
                // security's price decimals, so 2 decimals gives "F2" and 10.5 shows as "10.50".
                string x = "--";
                string str2 = "--";
                uint priceDecimal = this._security.profile.price_decimal;
                string str3 = priceDecimal.ToString();
                if (!double.IsNaN(data.points[data.points.Count - 1].value) && (data.points[data.points.Count - 1].value > 0.0))
                {
                    x = data.points[data.points.Count - 1].value.ToString("F" + str3);
                }
                if (!double.IsNaN(ma_data.points[ma_data.points.Count - 1].value) && (ma_data.points[ma_data.points.Count - 1].value > 0.0))
                {
                    str2 = ma_data.points[ma_data.points.Count - 1].value.ToString("F" + str3);
                }
                string selfStockBrushColorKey = Helpers.GetSelfStockBrushColorKey(this.security);
                // The five-day style reads the change percent and volume for the last point's time
                // from float_dic. Volume is divided by volume_unit, e.g. 12000 / 100 = 120, and
                // the latest price takes the colour key of the change value.
                if (p_chart_Widget.chart_style_type == ChartGroupType.day5)
                {
                    polyline_point point = data.points[data.points.Count - 1];
                    summary_value p_rise_range_value = this.make_summary_value("rise_precent", float_dic[point.date_time].rise_precent);
                    summary_value p_volume = this.make_summary_value("transaction_volume", float_dic[point.date_time].transaction_volume / this._security.profile.volume_unit);
                    summary_value latest = new summary_value(x, p_rise_range_value.foreground_resource_key, SeriesMark.none, "", "", false);
                    TitleBarDataNotifyEventArgs eventArgs_5rzf = new TitleBarDataNotifyEventArgs();
                    eventArgs_5rzf.FieldDataDic.Add(QuoteFields.zero, new FieldValue("分时"));
                    eventArgs_5rzf.FieldDataDic.Add(QuoteFields.security_name, new FieldValue(new summary_value(null, selfStockBrushColorKey, SeriesMark.none, "", "", false)));
                    eventArgs_5rzf.FieldDataDic.Add(QuoteFields.latest, new FieldValue(latest));
                    eventArgs_5rzf.FieldDataDic.Add(QuoteFields.rise_percentage, new FieldValue(p_rise_range_value));
                    eventArgs_5rzf.FieldDataDic.Add(QuoteFields.transaction_volume, new FieldValue(p_volume));
                    p_chart_Widget.FillTitleBarContent(null, GetType(), eventArgs_5rzf);
                }
                else
                {
                    TitleBarDataNotifyEventArgs eventArgs = new TitleBarDataNotifyEventArgs();
                    eventArgs.FieldDataDic.Add(QuoteFields.full_code, new FieldValue(new summary_value(null, selfStockBrushColorKey, SeriesMark.none, "", "", false)));
                    eventArgs.FieldDataDic.Add(QuoteFields.security_name, new FieldValue(new summary_value(null, selfStockBrushColorKey, SeriesMark.none, "", "", false)));
                    eventArgs.FieldDataDic.Add(QuoteFields.latest, new FieldValue(x));
                    // The average_price slot has three forms: a lead-index label for markets that
                    // support it, a blank value for the listed index and foreign markets, and the
                    // average label for all others.
                    if (this._security.market.CanSupportLeadIndex)
                    {
                        summary_value value3 = new summary_value(str2, "", SeriesMark.none, "", "领先", false);
                        eventArgs.FieldDataDic.Add(QuoteFields.average_price, new FieldValue(value3));
                    }
                    else if (
                        (this._security.market.IsOneOf(new Market[] { Markets.UsaIndex }))
                        || this._security.Equals(releated_securites.hs300_index)
                        || (this._security.market.IsOneOf(new Market[] { Markets.JalsavanIndex }) || this._security.market.IsOneOfForeign))
                    {
                        summary_value value4 = new summary_value("", "", SeriesMark.none, "", "", false);
                        eventArgs.FieldDataDic.Add(QuoteFields.average_price, new FieldValue(value4));
                    }
                    else
                    {
                        summary_value value2 = new summary_value(str2, "", SeriesMark.none, "", "均价", false);
                        eventArgs.FieldDataDic.Add(QuoteFields.average_price, new FieldValue(value2));
                    }
                    p_chart_Widget.FillTitleBarContent(null, GetType(), eventArgs);
                }
            }
        }
    }
}
