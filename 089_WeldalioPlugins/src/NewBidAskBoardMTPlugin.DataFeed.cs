/*
 * Drives a bid/ask depth board from market data by combining a one-off request on start with push
 * subscriptions. StartDataFeed first stops everything, then starts the timers, adds settlement
 * fields for futures, spot and options, fires do_request and calls do_subscription. do_request and
 * the push handlers feed update_data, SetJjHelayoiut and UpdateStatusSelf. In Full mode they also
 * feed the 500-level rank cache. The captured _security, list_current_fields and the price/volume
 * and index/diff maps are shared across these paths. StopDataFeed undoes the start and blanks the
 * volume-change labels.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Api.Quotes;
using Weldalio.Api.Quotes.Cache;
using Weldalio.Common;
using Weldalio.Context;
using Weldalio.Context.Interface;
using Weldalio.Context.Interface.MCP;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets;
using Weldalio.Widgets.BidAskBoard;
using Timer = System.Timers.Timer;

using Weldalio.Plugin.Interface;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using bid_count_show_type = Weldalio.Sdk.bid_count_show_type;
using IQuickTipInterface = Weldalio.Widgets.BidAskBoard.IQuickTipInterface;
using BratenorInputDevice = Weldalio.Sdk.BratenorInputDevice;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;
using BratenorBurying = Weldalio.Sdk.BratenorBurying;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
namespace Weldalio.Plugins
{
    public partial class NewBidAskBoardMTPlugin : MTPluginBase<NewBidAskBoardMTOptions,
        NewBidAskBoardMTGeneralSettings, NewBidAskBoardMTSecureSettings>, ISecuritySettable, ITradeInterface,
        IBidAskDateReplyed, ISetFields, IQuickTipInterface, ISetHeaderVisibility, ISetBidAskBoardSpecial,
        IBidCountShowTypeSettable, IShieldFunctionSettable, Weldalio.LayoutManager.Interface.IFixedWidget,
        IMultiStockController, IDisposable, IMcpComponentInstance, IMcpGetDataInterface, IClawContext,
        IMcpCapabilityProvider
    {
        private async Task do_request()
        {
            // Without a usable security there is nothing to request, so the board keeps whatever
            // it showed before.
            if (Security.IsNullOrBad(_security))
            {
                return;
            }
            // In this mode do_subscription also returns early, so no request and no push job exist
            // while the cache drives the board.
            if (IsDataFromSuperTradeCache)//获取超赢客户端持仓数据使用超赢盘口缓存，并实时更新显示的数据
            {
                UpdateDataBySuperTradeCurTime();
                return;
            }

            // The security is captured before the first await, so that a reply arriving after the
            // user has switched securities can be detected and dropped by the two Equals checks
            // below.
            var sec = _security;
            // list_current_fields may already include pre_settlement, because StartDataFeed adds
            // it before calling this method.
            var data_response = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security> { sec },
            list_current_fields
            );


            // The rank reply is parsed on the thread pool via Task.Run. It is handed to the cache
            // only if the security is still the one requested.
            if (ShowCount == ShowCountMode.Full)
            {
                var rsp_v2 = await NewProtocol.DataCenter.RequestBidAsk500Rank(sec);
                var m = await Task.Run(() => new BidAsk500RankReplyData(rsp_v2));

                if (!sec.Equals(_security))
                {
                    Logger.Debug("全速盘口，发生异步问题", true);
                    return;
                }
                cache.OnCacheReply(m);
            }

            // This repeats the check because the awaited requests above can outlast a security
            // switch. A stale realtime reply would otherwise overwrite the new security's board.
            if (!sec.Equals(_security))
            {
                Logger.Debug("买卖10档，发生异步问题", true);
                return;
            }
            var dr = new RealtimeReplyDataWithCache(data_response, list_current_fields);
            var d = dr.Data.FirstOrDefault();

            // The empty check must stay ahead of any use of d, since d comes from FirstOrDefault.
            if (dr.Data.Count == 0) return;

            try
            {
                // preClose is shared with both full-speed panels and with GetBrushKey, which
                // colours prices by comparing them with it.
                if (d.Value.ContainsKey(QuoteFields.prev_close))
                {
                    d.Value[QuoteFields.prev_close].TryValueAsDouble(out preClose);
                    fullSpeedAsk.PreClose = preClose;
                    fullSpeedBid.PreClose = preClose;
                }

                if (d.Value.ContainsKey(QuoteFields.stop_brand))
                {
                    // Only the first two characters of the stop-brand value are kept (see
                    // StopBrandPrefix).
                    StopBrandStr = StopBrandPrefix(d.Value[QuoteFields.stop_brand]);
                }

                // update_data and SetJjHelayoiut run under _syc, so they do not interleave with
                // other code that takes the same lock. UpdateStatusSelf runs after the lock is
                // released.
                lock (_syc)
                {
                    update_data(d.Value);
                    SetJjHelayoiut(d.Value);
                }

                await UpdateStatusSelf(d.Value);
            }
            catch (Exception ex)
            {
                // Failures while applying the reply are reported to APM rather than rethrown.
                // Failures in the requests above escape to the caller's task, where
                // StartDataFeed's continuation reports them.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = nameof(NewBidAskBoardMTPlugin),
                    Business = nameof(do_request)
                }, ex);
            }
        }

        /// <summary>
        /// Truncates to at most two characters. For example, "XYZ" becomes "XY", while "X" is
        /// returned unchanged.
        /// </summary>
        private static string StopBrandPrefix(object stopBrand)
        {
            var stopBrandNew = stopBrand.ValueAsString();
            if (stopBrandNew.Length >= 2)
            {
                stopBrandNew = stopBrandNew.Substring(0, 2);
            }
            return stopBrandNew;
        }


        /// <summary>
        /// 停止行情推送
        /// </summary>
        private void PushStop()
        {
            // The list is cleared after stopping, so the next do_subscription starts from an empty
            // set of realtime jobs.
            FivePushJob?.Stop();
            Weldalio.Table.PushJobsExtension.Stop(push_jobs);
            push_jobs?.Clear();
        }

        private void do_subscription()
        {
            // Stopping first keeps a restart from leaving a second job, and a second Pushed
            // handler, running alongside the old ones.
            if (IsDataFromSuperTradeCache) return;
            PushStop();

            if (ShowCount == ShowCountMode.Full)
            {
                // The rank job is subscribed whenever the mode is Full, independent of visibility.
                // Its pushes go to the cache through FivePushJob_Pushed.
                var rankFields = new List<QuoteField> { QuoteFields.latest, QuoteFields.full_code, QuoteFields.volclass, QuoteFields.transaction_volume, QuoteFields.NOrderHeader_item, QuoteFields.index_futures_average };
                var pushJob = NewProtocol.DataCenter.SubscribeBidAsk500Rank(Security, rankFields);

                pushJob.Pushed += FivePushJob_Pushed;
                FivePushJob = pushJob;
            }

            // The realtime job is created only while the board is visible, and it is tracked in
            // push_jobs so PushStop can end it.
            if (IsVisible)
            {
                var realtimeJob = NewProtocol.DataCenter.SubscribeRealtimeV2(_security, list_current_fields.Select(field => field));
                realtimeJob.Pushed += DoSubScribeReply;
                this.push_jobs.Add(realtimeJob);
            }
        }

        /// <summary>
        /// Every rank push is tagged with the current Security when it enters the cache.
        /// </summary>
        private void FivePushJob_Pushed(DataPushJob push_job, DataResponse data_response)
        {
            var the_data = new BidAsk500RankPushData(data_response as DataResponseV2);
            cache.OnCachePush(the_data, Security);
        }


        private void DoSubScribeReply(DataPushJob push_job, DataResponse rsp_v2)
        {
            // Pushes whose changed set does not include the current security are ignored. This
            // also filters out pushes still arriving for a security the board has left.
            if (!(rsp_v2 as DataResponseV2).AsPushChanged().ContainsKey(Security))
            {
                return;
            }

            var reply = new GenericSubscribePushData(rsp_v2 as DataResponseV2, list_current_fields);
            var data = reply.find_data_by_security(Security);
            if (data == null) return;

            // A full refresh requires both level-1 counts in the changed data. Outstanding shares
            // and stop brand are then filled from the whole reply when the change set omits them,
            // so update_data receives them.
            if (data.Any() && data.ContainsKey(QuoteFields.ask_count_1) &&
                data.ContainsKey(QuoteFields.bid_count_1))
            {
                // The async lambda is wrapped in an Action, so Dispatcher.Invoke returns once the
                // lambda reaches its first await. UpdateStatusSelf then finishes afterwards.
                Dispatcher.Invoke(new Action(async () =>
                {
                    if (!data.ContainsKey(QuoteFields.outstanding_shares))
                    {
                        data[QuoteFields.outstanding_shares] =
                            reply.find_data_by_security_and_field(Security, QuoteFields.outstanding_shares);
                    }

                    if (!data.ContainsKey(QuoteFields.stop_brand))
                    {
                        data[QuoteFields.stop_brand] =
                            reply.find_data_by_security_and_field(Security, QuoteFields.stop_brand);
                    }

                    update_data(data);
                    SetJjHelayoiut(data);
                    await UpdateStatusSelf(data).ConfigureAwait(false);
                }));
            }
            else
            {
                // A push without level-1 counts can still change the stop brand, so only that text
                // is refreshed, on the UI thread.
                if (data.ContainsKey(QuoteFields.stop_brand))
                {
                    data[QuoteFields.stop_brand] =
                        reply.find_data_by_security_and_field(Security, QuoteFields.stop_brand);
                    var stopBrandNew = StopBrandPrefix(data[QuoteFields.stop_brand]);
                    Dispatcher.Invoke(new Action(() => StopBrandStr = stopBrandNew));
                }
            }
        }

        private void RefreshByMoneyHandle()
        {
            // A fixed show type disables toggling entirely, including the detail-window refresh
            // below.
            if (FixedShowType.HasValue)
                return;
            // The setting toggles only between hand count and amount, and the tracking action is
            // sent only when switching to amount. Any other show type is left as it is, but the
            // detail windows are still refreshed.
            if (bid_count_show_type == Weldalio.Sdk.bid_count_show_type.HandNum)
            {
                SetShowType(Weldalio.Sdk.bid_count_show_type.AmountNum);
                WeldalioBratenor.Current.SendActionInPage(24991, BratenorInputDevice.Unknown, BratenorUserInput.Unknown,
                    BratenorBurying.Unknown,
                    new string[2] { "买卖盘显示金额", "盘口" });
            }
            else if (bid_count_show_type == Weldalio.Sdk.bid_count_show_type.AmountNum)
            {
                SetShowType(Weldalio.Sdk.bid_count_show_type.HandNum);
            }

            Level2Window.RefreshDetailWindows();
        }


        public override void StartDataFeed()
        {
            if (Security.IsNullOrBad(_security)) return;
            try
            {
                // Stopping first makes a restart idempotent. Because of this, a hidden board or a
                // bad Security ends up with the feed stopped rather than left running.
                StopDataFeed();
                if (!IsVisible || Security.IsNullOrBad(Security)) return;

                // Both flags are set and both timers started before the request goes out.
                is_in_trade = true;
                is_in_Result = true;
                _timer.Start();
                _timer_Result.Start();

                // The Contains check keeps repeated starts from adding pre_settlement twice to the
                // shared field list. That list is used by the request, the subscription and reply
                // parsing.
                if (Security.Market.IsFutureOrSpot() || Security.Market.IsOption())
                {
                    if (!list_current_fields.Contains(QuoteFields.pre_settlement))
                    {
                        list_current_fields.Add(QuoteFields.pre_settlement);
                    }
                }

                // do_request is not awaited, so its errors are reported by the continuation rather
                // than by the catch here, and the subscription starts before the first reply arrives.
                do_request().ContinueWith(t => StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = nameof(NewBidAskBoardMTPlugin),
                    Business = nameof(do_request)
                }, t.Exception), TaskContinuationOptions.OnlyOnFaulted);
                // Any exception thrown synchronously here, or in the setup above, is logged and
                // sent to APM by the catch below.
                do_subscription();
            }
            catch (Exception ex)
            {
                Logger.Debug("买卖10档 崩溃，崩溃信息如下：" + ex.Message, true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = nameof(NewBidAskBoardMTPlugin),
                    Business = nameof(StartDataFeed),
                    Message = "买卖十档崩溃"
                }, ex);
            }
        }

        public override void StopDataFeed()
        {
            // The Enabled checks stop only timers that are running. _iwencai_timer is stopped
            // unconditionally.
            if (_timer.Enabled)
            {
                _timer.Stop();
            }

            if (_timer_Result.Enabled)
            {
                _timer_Result.Stop();
            }

            PushStop();

            _iwencai_timer.Stop();

            // The delegate queue, stop-brand text and limit-up value are reset, so the next start
            // does not show the previous security's values.
            ResetDelegateQueue(false);
            StopBrandStr = string.Empty;
            _curLimitUp = double.NaN;

            // Every volume-change label on both sides is blanked, across all defined ids and not
            // only the visible depth. Ids with no label in the map are skipped.
            foreach (var id in BidAskConstDefine.bid_diff_filed_id)
                if (this.map_id_to_label_struct.TryGetValue(id, out var struct_))
                    struct_.label.Content = "";
            foreach (var id in BidAskConstDefine.ask_diff_filed_id)
                if (this.map_id_to_label_struct.TryGetValue(id, out var struct_))
                    struct_.label.Content = "";
        }

        #region IDispose

        /// <summary>
        /// Standard dispose pattern: the work is done once in Dispose(bool), and finalization is
        /// suppressed afterwards.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // _disposed makes repeated Dispose calls harmless. The three timers are released only
            // on the disposing path.
            if (!_disposed)
            {
                if (disposing)
                {
                    _iwencai_timer?.Dispose();
                    _timer?.Dispose();
                    _timer_Result?.Dispose();
                }

                _disposed = true;
            }
        }

        #endregion

        #region 刷新盘口增减手数

        /// <summary>
        /// Creates any missing map before clearing, so callers can use all four maps without null
        /// checks.
        /// </summary>
        private void clear_bid_ask_diff_cache()
        {
            if (map_buy_price_to_volume == null)
                map_buy_price_to_volume = new Dictionary<double, double>();
            if (map_sell_price_to_volume == null)
                map_sell_price_to_volume = new Dictionary<double, double>();
            if (map_buy_index_to_diff == null)
                map_buy_index_to_diff = new Dictionary<int, double>();
            if (map_sell_index_to_diff == null)
                map_sell_index_to_diff = new Dictionary<int, double>();

            map_buy_price_to_volume.Clear();
            map_sell_price_to_volume.Clear();
            map_buy_index_to_diff.Clear();
            map_sell_index_to_diff.Clear();
        }

        /// <summary>
        /// Returns -1 both when the field has no label and when its value is NaN. Callers test for
        /// values above zero, so missing, unparsed and non-positive values are all excluded alike.
        /// </summary>
        private double get_field_value(Field id)
        {
            if (this.map_id_to_label_struct.TryGetValue(id, out var struct_))
            {
                var fieldValue = struct_.value;
                if (!double.IsNaN(fieldValue))
                    return fieldValue;
                else
                    return -1;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Snapshots price-to-count pairs from the labels before new data is applied, up to the
        /// depth currently in ask_list_box. For example, a bid level at price 10.5 with count 200
        /// gives map_buy_price_to_volume[10.5] = 200. If two levels share a price, the later level
        /// overwrites the earlier one.
        /// </summary>
        private void get_last_bid_ask_count()
        {
            // The diff maps are cleared here as well, so diffs from the previous round never
            // survive into the next one.
            clear_bid_ask_diff_cache();

            var depth = ask_list_box.Items.Count;
            for (uint ix = 0; ix < depth; ix++)
            {
                var count = get_field_value(BidAskConstDefine.bid_count_filed_id[ix]);
                var price = get_field_value(BidAskConstDefine.bid_price_filed_id[ix]);
                if (count > 0 && price > 0)
                {
                    map_buy_price_to_volume[price] = count;
                }
            }

            for (uint ix = 0; ix < depth; ix++)
            {
                var count = get_field_value(BidAskConstDefine.ask_count_filed_id[ix]);
                var price = get_field_value(BidAskConstDefine.ask_price_filed_id[ix]);
                if (count > 0 && price > 0)
                {
                    map_sell_price_to_volume[price] = count;
                }
            }
        }

        /// <summary>
        /// Both sides use the same depth and the previous-snapshot maps. Bid results go into
        /// map_buy_index_to_diff with the rise brush, and ask results into map_sell_index_to_diff
        /// with the fall brush.
        /// </summary>
        private void calc_bid_sak_diff(Dictionary<Field, object> data, int count_find_failed)
        {
            var depth = ask_list_box.Items.Count;
            BuySellCount(depth, data, BidAskConstDefine.bid_count_filed_id,
                BidAskConstDefine.bid_price_filed_id, BrushKeys.DataRise, map_buy_price_to_volume,
                map_buy_index_to_diff, count_find_failed);
            BuySellCount(depth, data, BidAskConstDefine.ask_count_filed_id,
                BidAskConstDefine.ask_price_filed_id, BrushKeys.DataFall,
                map_sell_price_to_volume, map_sell_index_to_diff, count_find_failed);
        }

        private void update_bid_ask_diff(Dictionary<Field, object> data)
        {
            var depth = ask_list_box.Items.Count;

            // When neither side produced any diff, the labels keep their current content. The sign
            // panel below is refreshed in every case.
            if (map_buy_index_to_diff.Count != 0 || map_sell_index_to_diff.Count != 0)
            {
                for (var ix = 0; ix < depth; ix++)
                {
                    // Levels without a diff entry are blanked, and a NaN diff also clears the
                    // label. Labels whose config is not a LabelConfig are left untouched.
                    if (this.map_id_to_label_struct.TryGetValue(BidAskConstDefine.bid_diff_filed_id[ix],
                        out var struct_))
                    {
                        var label = struct_.label;

                        if (map_buy_index_to_diff.TryGetValue(ix, out var diff))
                        {
                            if (struct_.config is LabelConfig config)
                            {
                                if (double.IsNaN(diff))
                                {
                                    label.Content = string.Empty;
                                }
                                else
                                {
                                    var text = FieldTextConverter.Convert(Security, BidAskConstDefine.bid_diff_filed_id[ix],
                                        diff.ToString(), config.ValueFormat, data);

                                    //根据股数切换显示金额时 金额取 增量 * 对应位置价格
                                    if (this.bid_count_show_type == Weldalio.Sdk.bid_count_show_type.AmountNum)
                                    {
                                        text = FieldTextConverter.Convert(FieldDataType.Amount,
                                            diff * get_field_value(BidAskConstDefine.bid_price_filed_id[ix]), null);
                                    }

                                    // Only positive diffs get an explicit sign. Negative diffs
                                    // keep the minus sign produced by the formatter and use the
                                    // fall colour.
                                    if (diff > 0)
                                        text = "+" + text;

                                    label.Content = text;
                                    label.SetForegroundKey(diff > 0 ? BrushKeys.DataRise : BrushKeys.DataFall);
                                }
                            }
                        }
                        else
                        {
                            label.Content = "";
                        }
                    }
                }

                // Mirrors the bid loop for the ask side, using the ask diff ids and ask prices.
                for (var ix = 0; ix < depth; ix++)
                {
                    if (this.map_id_to_label_struct.TryGetValue(BidAskConstDefine.ask_diff_filed_id[ix], out var struct_))
                    {
                        var label = struct_.label;
                        if (map_sell_index_to_diff.TryGetValue(ix, out var diff))
                        {
                            if (struct_.config is LabelConfig config)
                            {
                                if (double.IsNaN(diff))
                                {
                                    label.Content = string.Empty;
                                }
                                else
                                {
                                    var text = FieldTextConverter.Convert(Security, BidAskConstDefine.ask_diff_filed_id[ix],
                                        diff.ToString(), config.ValueFormat, data);

                                    //根据股数切换显示金额时 金额取 增量 * 对应位置价格
                                    if (this.bid_count_show_type == Weldalio.Sdk.bid_count_show_type.AmountNum)
                                    {
                                        text = FieldTextConverter.Convert(FieldDataType.Amount,
                                            diff * get_field_value(BidAskConstDefine.ask_price_filed_id[ix]), null);
                                    }

                                    if (diff > 0)
                                        text = "+" + text;

                                    label.Content = text;
                                    label.SetForegroundKey(diff > 0 ? BrushKeys.DataRise : BrushKeys.DataFall);
                                }
                            }
                        }
                        else
                        {
                            label.Content = "";
                        }
                    }
                }
            }

            SetBidAskSignPanel(data);
        }

        #endregion

        /// <summary>
        /// Reapplies the sign panels from the last cached data and then rebuilds the delegate queue
        /// from the cache.
        /// </summary>
        public async void RefreshBidAskSigns()
        {
            SetBidAskSignPanel(lastedCache);
            await RefreshDelegateQueueByCache();
        }

        private void SetBidAskSignPanel(Dictionary<Field, object> data)
        {
            // With no trade data today for this security, every sign panel is hidden and its
            // price, tooltip and handicap data are cleared.
            List<XiaDanTradeData> list = TradePointManager.instance.GetSecurityTodayDatas(Security);
            if (list != null && list.Count > 0)
            {
                SetBidAskDragPanel(data, BidAskConstDefine.bid_price_filed_id, "B");
                SetBidAskDragPanel(data, BidAskConstDefine.ask_price_filed_id, "S");
            }
            else
            {
                foreach (var item in map_id_to_sign_panel.Values)
                {
                    item.Visibility = Visibility.Hidden;
                    item.Price = double.NaN;
                    item.ToolTip = null;
                    item.HandicapData = null;
                }
            }
        }

        private void SetBidAskDragPanel(Dictionary<Field, object> data, QuoteField[] bid_ask_price_filed, string direct)
        {
            // When drag is shielded, the panels keep their current state.
            if (ShieldFunctionClass.IsShiledFunction(this, ShieldFunctionType.Drag)) return;
            var depth = ask_list_box.Items.Count;
            for (uint ix = 0; ix < depth; ix++)
            {
                if (map_id_to_sign_panel.TryGetValue(bid_ask_price_filed[ix], out var resFiveBidAskSignPanel))
                {
                    if (resFiveBidAskSignPanel != null)
                    {
                        // Each panel starts from a hidden, empty state. It becomes visible only
                        // when the level's price is valid and TradePointManager has handicap data
                        // for that price and side ("B" or "S").
                        var visibility = Visibility.Hidden;
                        var priceTemp = double.NaN;
                        string tooltip = null;
                        TradeHandicapData matchedHandicap = null;
                        var tempWTSL = string.Empty;
                        if (data.TryGetValue(bid_ask_price_filed[ix], out var value) && !value.IsBad())
                        {
                            priceTemp = value.ValueAsDouble();
                            TradeHandicapData handicapData = TradePointManager.instance.GetHandicapData(Security, priceTemp, direct);
                            if (handicapData != null && !double.IsNaN(priceTemp))
                            {
                                visibility = Visibility.Visible;
                                tooltip = handicapData.tooltip;
                                matchedHandicap = handicapData;
                                tempWTSL = handicapData.wtsl.ToString();
                            }
                        }
                        resFiveBidAskSignPanel.Visibility = visibility;
                        resFiveBidAskSignPanel.Price = priceTemp;
                        resFiveBidAskSignPanel.ToolTip = tooltip;
                        resFiveBidAskSignPanel.HandicapData = matchedHandicap;
                        var firstVisualChild = resFiveBidAskSignPanel.GetFirstVisualChild<Label>();
                        // The label shows wtsl converted to units. For example, 500 shares with
                        // 100 shares per unit shows 5. A zero unit size skips the update rather
                        // than dividing by zero.
                        if (firstVisualChild != null && Security.Market.Info.ShareCountPerUnit != 0u)
                        {
                            firstVisualChild.Content = tempWTSL.ValueAsDouble() / Security.Market.Info.ShareCountPerUnit;
                        }
                    }
                }
            }
        }

        public override void MarketChanged(string market)
        {
            // A restart happens only for a two-character market code found at index 1 of the
            // security's market text. For example, if that text is "SAB", then "AB" matches and
            // restarts the feed, while "SA" or "ABC" do not.
            if (market.Length != 2 || Security.IsNullOrBad(_security) ||
                 (_security.Market).ToString().IndexOf(market) != 1)
                return;
            RestartDataFeed();
        }


        private void ClearDetialMark()
        {
            // Every round button found in the rectangle map is collapsed and its Tag cleared.
            foreach (var item in map_id_to_rectanges)
            {
                if (item.Value.Content is WeldalioRoundButton button)
                {
                    button.Visibility = Visibility.Collapsed;
                    button.Tag = null;
                }
            }
        }

        internal string GetBrushKey(double price)
        {
            // Prices above preClose rise, prices below fall, and equal prices are unchanged. If
            // preClose is NaN, both comparisons are false, so every price gets the unchanged key.
            var _str = BrushKeys.DataUnchanged;
            if (price > preClose)
                _str = BrushKeys.DataRise;
            else if (price < preClose)
                _str = BrushKeys.DataFall;

            return _str;
        }

        public double GetValue(Field id)
        {
            // Exposes get_field_value's -1 result for missing or NaN fields unchanged.
            return get_field_value(id);
        }

        public int GetShowCount
        {
            get
            {
                // Counts only visible rows. The Cast requires every item to be a ListBoxItem,
                // otherwise it throws.
                return ask_list_box.Items.Cast<ListBoxItem>().Count(item => ((UIElement)item).Visibility == Visibility.Visible);
            }
        }

        public string ShowMode
        {
            get
            {
                // Any mode other than Five, Ten or Full falls back to "5".
                var returnInt = "5";
                switch (this.ShowCount)
                {
                    case ShowCountMode.Five:
                        returnInt = "5";
                        break;
                    case ShowCountMode.Ten:
                        returnInt = "10";
                        break;
                    case ShowCountMode.Full:
                        returnInt = "500";
                        break;
                }

                return returnInt;
            }
        }

        public IEnumerable<Weldalio.Sdk.ModuleModel.ShieldFunctionType> ShieldFunctions { get; set; }

        public override void CastMessage(Weldalio.Plugin.Interface.PluginMessageArgs args)
        {
        }

        public override void ReceviceMessage(Weldalio.Plugin.Interface.PluginMessageArgs args)
        {
            // Only security messages are handled, by assigning the security carried in the
            // message. All other messages are ignored.
            if (args is PluginSecurityArgs plugin)
            {
                this.Security = plugin.CastSecurity;
            }
        }

        public override void InitMTPluginContextMenu(ContextMenu contextMenu)
        {
            // The key "level2" selects the level-2 extended menu, and every other key gets the
            // normal menu. Both are built on MTPluginContextMenu.
            if (_key == "level2")
                this.CreateLevel2ExContextMenu(this.MTPluginContextMenu);
            else
                this.CreateNormalContextMenu(this.MTPluginContextMenu);
        }

        #region 涨跌停价格

        /// <summary>
        /// Evaluates to null when no Weldalio context is available.
        /// </summary>
        private static IDataAccessor DataAccessor => WeldalioContextHelper.WeldalioContext?.DataAccessor;

        #endregion

        public string SecurityCode
        {
            get
            {
                // An unusable security yields an empty string. Otherwise the result is
                // "market:code" built from the market id and the code.
                if (Security.IsNullOrBad(_security))
                    return string.Empty;
                return string.Format("{0}:{1}", Security.Market.OldIdOrNewMarket, Security.Code);
            }
        }

        public override void Closed()
        {
            // This plugin's limit-up queue entry is removed by its PluginGuid before the base
            // class completes the close.
            RemoveLimitupQueue(PluginGuid);

            base.Closed();
        }
    }
}
