/*
 * Drives the bid/ask board's market data for one security and paints per-level volume changes,
 * markers and trade signs from it. StartDataFeed resets everything through StopDataFeed, then
 * calls do_request for a one-off snapshot and do_subscription for pushes; both feed update_data
 * and change_status_self, and both check that the security has not changed. Level volumes are
 * compared against a snapshot from get_last_bid_ask_count: BuySellCount stores the per-level
 * differences and update_bid_ask_diff writes them to labels. Sign panels and drag-to-adjust
 * trading rely on handicap data that TradePointManager holds for the current security and price.
 */
using Weldalio;
using Weldalio.Api.Quotes;
using Weldalio.Api.Quotes.Cache;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets.BidAskBoard;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Weldalio.DataModel.Business;
using Weldalio.Table;
namespace Weldalio.Widgets;

public partial class NewBidAskBoardWidget : Widget, ISecuritySettable, ITradeInterface, IBidAskDateReplyed, ISetFields, IQuickTipInterface, ISetHeaderVisibility, ISetBidAskBoardSpecial, IBidCountShowTypeSettable, IShieldFunctionSettable
{
    #region 请求

    /// <summary>
    /// Fetches one realtime snapshot and, in "500" mode, the full rank depth. `sec` is captured
    /// before the first await, and each result is dropped if `_security` no longer equals it, so a
    /// reply for a security the user has already left never reaches the board. Failures in parsing
    /// or painting go to the APM statistics rather than propagating to the caller.
    /// </summary>
    private async Task do_request()
    {
        // A null or bad security has nothing to request, so the method does nothing.
        if (Security.IsNullOrBad(_security)) return;
        // 如果盘口数据来自缓存，那么不需要再次通知接口，直接更新数据
        if (this.IsDataFromSuperTradeCache)
        {
            // Rebuilds the board from the cached trade data for the current time instead of going
            // to the data center.
            this.UpdateDataBySuperTradeCurTime();
            return;
        }

        var sec = _security;
        // await 之后支援修改
        var data_response = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security> { sec }, list_current_fields);
        if (show_count == "500")
        {
            // The rank reply is parsed on the thread pool so that building BidAsk500RankReplyData
            // does not block the caller's thread.
            var rsp_v2 = await NewProtocol.DataCenter.RequestBidAsk500Rank(sec, "");

            var data = await Task.Run(() =>
            {
                var obj = new BidAsk500RankReplyData(rsp_v2); // 已经是异步处理了
                return obj;
            });
            if (!sec.Equals(_security))
            {
                Core.Protocols.Logger.Debug("全速盘口，发生异步问题");
                return; 
            }

            // The parsed rank data goes to `cache`, which holds the full-depth levels separately
            // from the ten-level fields.
            cache.OnCacheReply(data);
        }

        if (!sec.Equals(_security))
        {
            Core.Protocols.Logger.Debug("买卖10档，发生异步问题");
            return; 
        }
        var response = new RealtimeReplyDataWithCache(data_response, list_current_fields);
        // An empty reply leaves the board as it is.
        if (response.Data.Count == 0) return;
        var first_pair = response.Data.FirstOrDefault();
        try
        {
            if (first_pair.Value.ContainsKey(QuoteFields.prev_close))
            {
                // preClose is shared with GetBrushKey and both full-speed panels, so all of them
                // colour prices against the same previous close.
                first_pair.Value[QuoteFields.prev_close].TryValueAsDouble(out preClose);
                fullSpeedAsk.PreClose = preClose;
                fullSpeedBid.PreClose = preClose;
            }
            if (first_pair.Value.ContainsKey(QuoteFields.stop_brand))
            {
                var value = first_pair.Value[QuoteFields.stop_brand].ValueAsString();
                // Only the first two characters of the stop-brand value are shown. For example, a
                // four-character value keeps its first two, and a one-character value is kept
                // whole.
                if (value.Length >= 2) value = value.Substring(0, 2);
                StopBrandStr = value;
            }
            // The three label updates run under `_syc` so they are not interleaved with another
            // update of the same labels.
            lock (_syc)
            {
                update_data(first_pair.Value); 
                SetJjHelayoiut(first_pair.Value);
                SetJWeiTuoJiHeStr(first_pair.Value);
            }

            await change_status_self(first_pair.Value).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = nameof(NewBidAskBoardWidget), Business = "do_request" }, ex);
        }
    }

    /// <summary>
    /// Stops the rank push and every realtime push and empties `push_jobs`, so a later subscription
    /// does not run alongside the old handlers.
    /// </summary>
    private void PushStop()
    {
        FivePushJob?.Stop();
        push_jobs?.Stop();
        push_jobs.Clear();
    }

    private void do_subscription()
    {
        // Cached data is never subscribed; do_request reads it directly instead.
        if (this.IsDataFromSuperTradeCache) return;
        // Old pushes are stopped first, so calling this twice never leaves two subscriptions
        // delivering into the board.
        PushStop();
        if (show_count == "500")
        {
            var fields = new List<QuoteField>()
            {
                QuoteFields.latest,
                QuoteFields.full_code,
                QuoteFields.volclass,
                QuoteFields.transaction_volume,
                QuoteFields.NOrderHeader_item,
                QuoteFields.index_futures_average,
            };
            // The local variable shadows the field until it is stored in `this.FivePushJob`, after
            // the handler has been attached.
            var FivePushJob = NewProtocol.DataCenter.SubscribeBidAsk500Rank(Security, fields);
            FivePushJob.Pushed += FivePushJob_Pushed;
            this.FivePushJob = FivePushJob;
        }
        // Realtime pushes are only subscribed while the widget is visible; the rank push does not
        // depend on visibility.
        if (IsVisible)
        {
            var push_job = NewProtocol.DataCenter.SubscribeRealtimeV2(_security, list_current_fields.Select(field => field));
            push_job.Pushed += DoSubScribeReply;
            push_jobs.Add(push_job);
        }
    }
    private void FivePushJob_Pushed(DataPushJob push_job, Core.Protocols.DataResponse data_response)
    {
        // Each rank push is wrapped and handed to `cache` together with the current security, and
        // the cache merges it into the full-depth data.
        var data = new BidAsk500RankPushData(data_response as Core.Protocols.DataResponseV2);
        cache.OnCachePush(data, this.Security);
    }

    private void DoSubScribeReply(DataPushJob push_job, Core.Protocols.DataResponse data_response)
    {
        var rsp_v2 = data_response as DataResponseV2;
        // Pushes that changed nothing for the current security are ignored, so other securities in
        // the same push never repaint this board.
        if (!rsp_v2.AsPushChanged().ContainsKey(this.Security)) return;
        var response = new GenericSubscribePushData(data_response as DataResponseV2, list_current_fields);
        var data = response.find_data_by_security(this.Security);
        if (data == null) return;
        // A full repaint needs both first-level counts in the changed data. A push without them
        // can only update the stop-brand text.
        if (data.Any() && data.ContainsKey(QuoteFields.ask_count_1) && data.ContainsKey(QuoteFields.bid_count_1))
        {
            // Labels belong to the UI thread, so the repaint is marshalled through the Dispatcher.
            base.Dispatcher.Invoke(new Action(async delegate
            {
                // outstanding_shares and stop_brand may be missing from the changed fields. They
                // are filled from the full push response so that the update methods always see
                // them.
                if (!data.ContainsKey(QuoteFields.outstanding_shares))
                    data[QuoteFields.outstanding_shares] = response.find_data_by_security_and_field(this.Security, QuoteFields.outstanding_shares);
                if (!data.ContainsKey(QuoteFields.stop_brand))
                    data[QuoteFields.stop_brand] = response.find_data_by_security_and_field(this.Security, QuoteFields.stop_brand);
                update_data(data);
                SetJjHelayoiut(data);
                SetJWeiTuoJiHeStr(data);
                await change_status_self(data);
            }));
        }
        else if (data.ContainsKey(QuoteFields.stop_brand))
        {
            var value = data[QuoteFields.stop_brand].ValueAsString();
            if (value.Length >= 2) value = value.Substring(0, 2);
            base.Dispatcher.Invoke(new Action(() => StopBrandStr = value));
        }
    }

    #endregion

    /// <summary>
    /// Restarts the feed from a clean state. StopDataFeed always runs first, and a hidden widget
    /// stays stopped with its timers off and no subscriptions.
    /// </summary>
    public override void StartDataFeed()
    {
        if (Security.IsNullOrBad(_security)) return;
        try
        {
            StopDataFeed();
            if (!IsVisible) return;
            is_in_trade = true;
            is_in_Result = true;
            _timer.Start();
            _timer_Result.Start();
            // Futures, spot and option markets also need pre_settlement. The Contains check stops
            // repeated restarts from adding the field twice.
            if (Security.Market.IsFutureOrSpot() || Security.Market.IsOption())
            {
                if (!list_current_fields.Contains(QuoteFields.pre_settlement))
                    list_current_fields.Add(QuoteFields.pre_settlement);
            }
            // The request and the subscription are started one after the other without waiting for
            // the snapshot, so pushes may arrive before the snapshot reply.
            do_request();
            do_subscription();
        }
        catch (Exception ex)
        {
            Core.Protocols.Logger.Debug("买卖10档 崩溃，崩溃信息如下：" + ex.Message);
            StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = nameof(NewBidAskBoardWidget), Business = "StartDataFeed", Message = "买卖十档崩溃" }, ex);
        }
    }

    /// <summary>
    /// Stops the timers, every push and the iwencai timer, and blanks the stop brand and every
    /// bid/ask diff label. Stale changes therefore never stay on screen after the security switches
    /// or the feed stops.
    /// </summary>
    public override void StopDataFeed()
    {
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
        StopBrandStr = string.Empty;
        foreach (var filed_id in BidAskConstDefine.bid_diff_filed_id)
        {
            if (map_id_to_label_struct.TryGetValue(filed_id, out var label_option))
            {
                label_option.label.Content = "";
            }
        }
        foreach (var ask_field_id in BidAskConstDefine.ask_diff_filed_id)
        {
            if (map_id_to_label_struct.TryGetValue(ask_field_id, out var ask_label_option))
            {
                ask_label_option.label.Content = "";
            }
        }
    }

    /// <summary>
    /// Creates the four diff maps on first use, then empties them. Both the price-to-volume
    /// snapshot and the index-to-diff results start empty after this call.
    /// </summary>
    private void clear_bid_ask_diff_cache()
    {
        map_buy_price_to_volume ??= new Dictionary<double, double>();

        map_sell_price_to_volume ??= new Dictionary<double, double>();

        map_buy_index_to_diff ??= new Dictionary<int, double>();

        map_sell_index_to_diff ??= new Dictionary<int, double>();

        map_buy_price_to_volume.Clear();
        map_sell_price_to_volume.Clear();
        map_buy_index_to_diff.Clear();
        map_sell_index_to_diff.Clear();
    }

    /// <summary>
    /// Returns the value last stored for a field's label. A missing label and a NaN value both give
    /// -1.0, which the `&gt; 0.0` checks elsewhere treat as having no data.
    /// </summary>
    private double get_field_value(Field id)
    {
        if (map_id_to_label_struct.TryGetValue(id, out var label_option))
        {
            var field_value = label_option.value;
            if (double.IsNaN(field_value))
            {
                return -1.0;
            }
            return field_value;
        }
        return -1.0;
    }

    /// <summary>
    /// Snapshots the prices and volumes the labels currently show into price-to-volume maps, so the
    /// next data can be compared against them. The snapshot only holds the previous values if it is
    /// taken before the labels receive new data.
    /// </summary>
    private void get_last_bid_ask_count()
    {
        clear_bid_ask_diff_cache();
        // The ask list's item count decides how many levels are read, for the bid side as well.
        var itemCount = ask_list_box.Items.Count;
        for (var i = 0u; i < itemCount; i++)
        {
            var bid_count = get_field_value(BidAskConstDefine.bid_count_filed_id[i]);
            var bid_price = get_field_value(BidAskConstDefine.bid_price_filed_id[i]);
            if (bid_count > 0.0 && bid_price > 0.0)
            {
                // Only levels with a positive count and price are kept. If two levels show the
                // same price, the later level's count overwrites the earlier one.
                map_buy_price_to_volume[bid_price] = bid_count;
            }
        }
        for (var j = 0u; j < itemCount; j++)
        {
            var ask_count = get_field_value(BidAskConstDefine.ask_count_filed_id[j]);
            var ask_price = get_field_value(BidAskConstDefine.ask_price_filed_id[j]);
            if (ask_count > 0.0 && ask_price > 0.0)
            {
                map_sell_price_to_volume[ask_price] = ask_count;
            }
        }
    }

    /// <summary>
    /// For each level, sets the marker button's colour and visibility and records the volume change
    /// against the snapshot. The change is matched by price, not by level. For example, if 10.50
    /// had 300 in the snapshot and now sits on level 2 with 500, +200 is stored at index 2.
    /// </summary>
    private void BuySellCount(int bid_ask_board_item_count, Dictionary<Field, object> data, QuoteField[] count_filed_id, QuoteField[] price_filed_id, string color, Dictionary<double, double> map_price_to_volume, Dictionary<int, double> map_index_to_diff, int count_find_failed)
    {
        for (var i = 0; i < bid_ask_board_item_count; i++)
        {
            if (data.TryGetValue(count_filed_id[i], out var count_value) && data.TryGetValue(price_filed_id[i], out var price_value))
            {
                // A level whose count and price are both bad is skipped entirely: no marker change
                // and no diff entry.
                if (count_value.IsBad() && price_value.IsBad())
                {
                    continue;
                }
                var count = count_value.ValueAsDouble();
                var price = price_value.ValueAsDouble();
                if (map_id_to_rectanges.ContainsKey(count_filed_id[i]))
                {
                    bool item_show;

                    // 根据 should_ellipse_show 处理
                    if (is_ellipse_show)
                    {
                        // 大于2万股显示
                        item_show = count > 20000;
                    }
                    else
                    {
                        item_show = true;
                    }

                    // Marker rule: markers off means hidden. Markers on means the side's colour
                    // when count > 20000 and the price is not NaN, and gray otherwise. A level
                    // with a non-positive count or price, or a NaN price, is then hidden. For
                    // example, 25000 at 10.5 shows coloured, and 800 at 10.5 shows gray.
                    var button = map_id_to_rectanges[count_filed_id[i]].Content as WeldalioRoundButton;

                    // 满足显示条件后，需要初始化成可见，组件才能来控制显示和隐藏
                    if (is_ellipse_show && item_show && !double.IsNaN(price))
                    {
                        // 报价有效则显示
                        button.Background = Theme.Brushes[color];
                        button.Visibility = Visibility.Visible;
                    }
                    else if (is_ellipse_show)
                    {
                        // 报价无效则显示 灰
                        button.Background = Theme.Brushes[BrushKeys.Gray4];
                        button.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        // 报价隐藏
                        button.Visibility = Visibility.Hidden;
                    }

                    // 但是Invalid数据置灰的小圆点，挨着
                    if ((count <= 0 || price <= 0) && is_ellipse_show) button.Visibility = Visibility.Hidden;

                    if (!double.IsNaN(price))
                    {
                        // The button keeps its price in Tag, and NaN prices leave Tag null.
                        button.Tag = price;
                    }
                    else
                    {
                        button.Tag = null;
                        // 价格为NaN也要置灰，保证可见的个数和上一档挨着，价格无效的点不占这一挡的位置
                        button.Visibility = Visibility.Hidden;
                        // 需要注意：例如之前挨着四个，现在变成两个，显示的四个点就会变成两个，最初是初始化了四个点，筛选完去除不显示的第三四个点，置灰显示第一二个点
                        // 那么三四挡变动时，由挨着四个变成两个显示，第二三四会由空心圆置灰为不可见，但是增加三四个点时，需要做前置条件，保证整体的显示
                    }
                }
                if (count > 0.0 && price > 0.0)
                {
                    // A price absent from the snapshot, or with no positive volume there, gives no
                    // diff entry, so update_bid_ask_diff later clears that level's label.
                    if (!map_price_to_volume.TryGetValue(price, out var last_day_num) || !(last_day_num > 0))
                    {
                        continue;
                    }

                    var diff_valueeee = 0.0;
                    if (last_day_num > 0)
                    {
                        diff_valueeee = count - last_day_num;
                        // An unchanged volume is not stored either, so its label is cleared rather
                        // than showing +0.
                        if (diff_valueeee != 0.0)
                        {
                            map_index_to_diff[i] = diff_valueeee;
                        }
                        continue;
                    }
                }
                // A non-positive or NaN count or price stores NaN, which update_bid_ask_diff turns
                // into an empty label.
                map_index_to_diff[i] = double.NaN;
            }
            count_find_failed++;
        }
    }

    /// <summary>
    /// Runs BuySellCount once for the bids, coloured with DataRise, and once for the asks, coloured
    /// with DataFall, each against its own snapshot and result map.
    /// </summary>
    private void calc_bid_sak_diff(Dictionary<Field, object> data, int count_find_failed)
    {
        var itemCount = ask_list_box.Items.Count;
        BuySellCount(itemCount, data, BidAskConstDefine.bid_count_filed_id, BidAskConstDefine.bid_price_filed_id, BrushKeys.DataRise, map_buy_price_to_volume, map_buy_index_to_diff, count_find_failed);
        BuySellCount(itemCount, data, BidAskConstDefine.ask_count_filed_id, BidAskConstDefine.ask_price_filed_id, BrushKeys.DataFall, map_sell_price_to_volume, map_sell_index_to_diff, count_find_failed);
    }

    /// <summary>
    /// Writes the stored differences to the diff labels. If neither side has any difference, the
    /// labels are left untouched, but the sign panels are refreshed in every case.
    /// </summary>
    private void update_bid_ask_diff(Dictionary<Field, object> data, int count_find_failed)
    {
        var itemCount = ask_list_box.Items.Count;
        if (map_buy_index_to_diff.Count != 0 || map_sell_index_to_diff.Count != 0)
        {
            for (var i = 0; i < itemCount; i++)
            {
                if (map_id_to_label_struct.TryGetValue(BidAskConstDefine.bid_diff_filed_id[i], out var label_option) && label_option.label is Label item)
                {
                    if (map_buy_index_to_diff.TryGetValue(i, out var diff_value))
                    {
                        var config = label_option.config;
                        if (config == null)
                        {
                            continue;
                        }
                        if (double.IsNaN(diff_value))
                        {
                            item.Content = string.Empty;
                            continue;
                        }
                        var format_text = Weldalio.Sdk.ModuleModel.FieldTextConverter.Convert(Security, BidAskConstDefine.bid_diff_filed_id[i], diff_value.ToString(), config.ValueFormat, data);
                        // In the jine display mode the volume change is shown as money: the change
                        // times that level's price. For example, +200 at 10.5 becomes a money
                        // value of 2100.
                        if (bid_count_show_type == Weldalio.Sdk.bid_count_show_type.jine)
                        {
                            format_text = Weldalio.Sdk.ModuleModel.FieldTextConverter.Convert(FieldDataType.MoneyValue, diff_value * get_field_value(BidAskConstDefine.bid_price_filed_id[i]), null);
                        }
                        // Positive changes get a leading "+" and the rise brush. Negative changes
                        // keep their sign and get the fall brush.
                        if (diff_value > 0)
                        {
                            format_text = $"+{format_text}";
                        }
                        item.Content = format_text;
                        item.SetForegroundKey((diff_value > 0.0) ? BrushKeys.DataRise : BrushKeys.DataFall);
                    }
                    else
                    {
                        // A level with no stored difference is blanked.
                        item.Content = "";
                    }
                }
            }
            // The same procedure for the ask side, using the ask diff labels, ask prices and the
            // sell map.
            for (var j = 0; j < itemCount; j++)
            {
                if (map_id_to_label_struct.TryGetValue(BidAskConstDefine.ask_diff_filed_id[j], out var ask_label_option) && ask_label_option.label is Label ask_label)
                {
                    if (map_sell_index_to_diff.TryGetValue(j, out var ask_diff_value))
                    {
                        var ask_config = ask_label_option.config;
                        if (ask_config == null)
                        {
                            continue;
                        }
                        if (double.IsNaN(ask_diff_value))
                        {
                            ask_label.Content = string.Empty;
                            continue;
                        }
                        var ask_format_text = Weldalio.Sdk.ModuleModel.FieldTextConverter.Convert(Security, BidAskConstDefine.ask_diff_filed_id[j], ask_diff_value.ToString(), ask_config.ValueFormat, data);
                        if (bid_count_show_type == Weldalio.Sdk.bid_count_show_type.jine)
                        {
                            ask_format_text = Weldalio.Sdk.ModuleModel.FieldTextConverter.Convert(FieldDataType.MoneyValue, ask_diff_value * get_field_value(BidAskConstDefine.ask_price_filed_id[j]), null);
                        }
                        if (ask_diff_value > 0)
                        {
                            ask_format_text = $"+{ask_format_text}";
                        }
                        ask_label.Content = ask_format_text;
                        ask_label.SetForegroundKey((ask_diff_value > 0.0) ? BrushKeys.DataRise : BrushKeys.DataFall);
                    }
                    else
                    {
                        ask_label.Content = "";
                    }
                }
            }
        }
        SetBidAskSignPanel(data);
    }

    /// <summary>
    /// Repaints the trade signs from the last cached data without waiting for new quotes.
    /// </summary>
    public void RefreshBidAskSigns()
    {
        SetBidAskSignPanel(lastedCache);
    }

    /// <summary>
    /// Sign panels only appear when TradePointManager has data for this security today. The bids
    /// are matched with direction "B" and the asks with "S". With no data, every panel is collapsed
    /// and its price, tooltip and handicap data are reset.
    /// </summary>
    private void SetBidAskSignPanel(Dictionary<Field, object> data)
    {
        var todayDatas = TradePointManager.instance.GetSecurityTodayDatas(Security);
        if (todayDatas != null && todayDatas.Count > 0)
        {
            SetBidAskDragPanel(data, BidAskConstDefine.bid_price_filed_id, "B");
            SetBidAskDragPanel(data, BidAskConstDefine.ask_price_filed_id, "S");
            return;
        }
        foreach (var sign_panel in map_id_to_sign_panel.Values)
        {
            sign_panel.Visibility = Visibility.Collapsed;
            sign_panel.Price = double.NaN;
            sign_panel.ToolTip = null;
            sign_panel.HandicapData = null;
        }
    }

    /// <summary>
    /// A shielded ShowDealTip leaves the panels exactly as they were. Otherwise each level's panel
    /// is collapsed by default and shown only when the level has a valid price with handicap data
    /// for that direction.
    /// </summary>
    private void SetBidAskDragPanel(Dictionary<Field, object> data, QuoteField[] bid_ask_price_filed, string direct)
    {
        if (this.IsShiledFunction(ShieldFunctionType.ShowDealTip)) return;
        var itemCount = ask_list_box.Items.Count;
        for (var i = 0u; i < itemCount; i++)
        {
            if (map_id_to_sign_panel.TryGetValue(bid_ask_price_filed[i], out var sign_panel) && sign_panel != null)
            {
                var visibility = Visibility.Collapsed;
                var price = double.NaN;
                string tooltip = null;
                TradeHandicapData handicapData = null;
                var wtsl = string.Empty;
                if (data.TryGetValue(bid_ask_price_filed[i], out var price_value) && !price_value.IsBad())
                {
                    price = price_value.ValueAsDouble();
                    var price_handicap = TradePointManager.instance.GetHandicapData(Security, price, direct);
                    if (price_handicap != null && !double.IsNaN(price))
                    {
                        visibility = Visibility.Visible;
                        tooltip = price_handicap.tooltip;
                        handicapData = price_handicap;
                        wtsl = price_handicap.wtsl.ToString();
                    }
                }
                sign_panel.Visibility = visibility;
                sign_panel.Price = price;
                sign_panel.ToolTip = tooltip;
                sign_panel.HandicapData = handicapData;
                var firstVisualChild = Helpers.get_first_visual_child<Label>(sign_panel);
                // The label shows wtsl divided by the market's shares per unit. For example, 500
                // with 100 per unit shows 5. A zero unit size skips the division and leaves the
                // label unchanged.
                if (firstVisualChild != null && Security.Market.Info.ShareCountPerUnit != 0)
                {
                    firstVisualChild.Content = wtsl.ValueAsDouble() / Security.Market.Info.ShareCountPerUnit;
                }
            }
        }
    }

    public override void MarketChanged(string market)
    {
        // Restarts only when `market` has two characters and appears at index 1 of the current
        // market's string form. For example, "AB" matches "XAB" but not "ABX".
        if (market.Length == 2 && !Security.IsNullOrBad(_security) && _security.Market.ToString().IndexOf(market) == 1)
        {
            RestartDataFeed();
        }
    }

    /// <summary>
    /// Hides every marker button and clears its stored price.
    /// </summary>
    private void ClearDetialMark()
    {
        foreach (var mapIdToRectangle in map_id_to_rectanges)
        {
            if (mapIdToRectangle.Value.Content is WeldalioRoundButton weldalioRoundButton)
            {
                weldalioRoundButton.Visibility = Visibility.Hidden;
                weldalioRoundButton.Tag = null;
            }
        }
    }

    /// <summary>
    /// Colours a price against preClose: above is rise, below is fall, and equal is unchanged. For
    /// example, with preClose 10.0, 10.2 is rise and 9.8 is fall. A NaN price or preClose fails
    /// both comparisons and gives unchanged.
    /// </summary>
    internal string GetBrushKey(double price)
    {
        var result = BrushKeys.DataUnchanged;
        if (price > preClose)
        {
            result = BrushKeys.DataRise;
        }
        else if (price < preClose)
        {
            result = BrushKeys.DataFall;
        }
        return result;
    }

    public double GetValue(Field id)
    {
        return get_field_value(id);
    }

    /// <summary>
    /// Counts only the visible levels, not every item in the ask list.
    /// </summary>
    public int GetShowCount => ask_list_box.Items.Cast<ListBoxItem>().Count(item => item.Visibility == Visibility.Visible);

    public string ShowMode => show_count;

    public IEnumerable<ShieldFunctionType> ShieldFunctions { get; set; }

    /// <summary>
    /// Toggles between shou and jine unless FixedShowType pins the mode. The page action is sent
    /// only when switching to jine, and Level2's detail windows are refreshed in every case.
    /// </summary>
    private void SwitchBidCountShowType()
    {
        if (FixedShowType != null) return;
        if (bid_count_show_type == Weldalio.Sdk.bid_count_show_type.shou)
        {
            SetShowType(Weldalio.Sdk.bid_count_show_type.jine);
            WeldalioBratenor.Current.SendActionInPage(24991, BratenorInputDevice.K1, BratenorUserInput.C1, BratenorBurying.CK1, "买卖盘显示金额", "盘口");
        }
        else if (bid_count_show_type == Weldalio.Sdk.bid_count_show_type.jine)
        {
            SetShowType(Weldalio.Sdk.bid_count_show_type.shou);
        }
        Level2Window.RefreshDetailWindows();
    }

    /// <summary>
    /// The commission line depends on the widget's size, so it is redrawn from the last cached
    /// data.
    /// </summary>
    private void NewBidAskBoardWidget_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        update_commission_line(lastedCache);
    }

    /// <summary>
    /// Finishes a drag of a sign panel carrying trade data. Dropping on another level whose panel
    /// has a valid, non-zero price different from the first trade's price sends an adjust command.
    /// Dropping outside any item sends a repeal command. The drag flags on the widget and both
    /// full-speed panels are reset on every path.
    /// </summary>
    private void OnSignPanelDragFinished(IDragMoveAble darg_item, FrameworkElement selected_item)
    {
        var xiaDanTradeDatas = ((darg_item as BidAskSignPanel)?.HandicapData)?.TradeDatas;
        if (xiaDanTradeDatas == null)
        {
            _isDraging = false;
            fullSpeedAsk.IsDraging = false;
            fullSpeedBid.IsDraging = false;
            return;
        }
        if (selected_item != null)
        {
            if (Helpers.get_first_visual_child<BidAskSignPanel>(selected_item) is { } bidAskSignPanel)
            {
                var price = bidAskSignPanel.Price;
                // Dropping back on the same price, or on a level without a price, sends nothing.
                if (!double.IsNaN(price) && xiaDanTradeDatas[0].price != price && price != 0.0)
                {
                    trade_commands.instance.SendTradeAdjustCommand(Security, price, xiaDanTradeDatas);
                }
            }
        }
        else
        {
            trade_commands.instance.SendTradeRepealCommand(Security, xiaDanTradeDatas);
        }
        _isDraging = false;
        fullSpeedAsk.IsDraging = false;
        fullSpeedBid.IsDraging = false;
    }
}
