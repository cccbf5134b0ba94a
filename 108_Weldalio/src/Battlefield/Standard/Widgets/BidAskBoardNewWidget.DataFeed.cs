/*
 * Drives the bid/ask board from quote data and keeps its order-book labels, volume bars and
 * per-level volume changes current. StartDataFeed first calls StopDataFeed, then starts the
 * timers, sends a one-shot realtime request (do_request) and opens a push subscription
 * (do_subscription); both paths end in update_data on the dispatcher thread. update_data writes
 * each field into its label in map_id_to_label_struct, works out count × price amounts and
 * rescales the volume bars against maxVolume. Before it overwrites the labels, it snapshots the
 * previous per-price volumes so that calc_bid_sak_diff and update_bid_ask_diff can show how each
 * level changed. lastedCache keeps the last data so a display-mode switch can redraw, and
 * ImportConfig/ExportConfig round-trip the layout key, security, title and group through XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Nano;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Widgets;
using label_with_layout = Module.BidAskBoard.label_with_layout;
using Battlefield.Engine;
using System.Xml.Linq;
using System.Threading.Tasks;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Quotes;
using System.Timers;
using Weldalio.DataModel.Business;
using RealtimeReplyData = Weldalio.Core.RealtimeReplyData;
using GenericSubscribePushData = Weldalio.Api.Quotes.GenericSubscribePushData;
using static Weldalio.Table.PushJobsExtension;
namespace Battlefield.Standard.Widgets
{
    public partial class BidAskBoardNewWidget : NewWidget, INewSecuritySettable, IResizeWidth, ISetFields, IItemsCountSettable, ITradeInterface, IWeekEventListenerNode, IProductTypeSettable
    {
        /// <summary>
        /// 刷新行情中盘口数值的方法
        /// </summary>
        /// <param name="data">传入的数据</param>
        public void update_data(Dictionary<Field, object> data)
        {
            // Every update starts from the default layout: the auction panels are hidden and taken
            // out of their docks, and the list boxes are shown. The auction panels are added back
            // further down only when that case applies, so the add always starts from a state
            // where they are not children.
            ask_panel_jingjia.Visibility = System.Windows.Visibility.Collapsed;
            bid_panel_jingjia.Visibility = System.Windows.Visibility.Collapsed;
            ask_panel.Children.Remove(ask_panel_jingjia);
            bid_panel.Children.Remove(bid_panel_jingjia);
            ask_list_box.Visibility = System.Windows.Visibility.Visible;
            bid_list_box.Visibility = System.Windows.Visibility.Visible;
            if (ask_title != null)
            {
                ask_title.Visibility = System.Windows.Visibility.Visible;
                bid_title.Visibility = System.Windows.Visibility.Visible;
                // This is evaluated only when ask_title exists; when the market asks for the
                // five-level quotation to be hidden, both list boxes and both titles are
                // collapsed.
                if (_security.Market.ShouldHiddenFiveQuotation())
                {
                    ask_list_box.Visibility = System.Windows.Visibility.Collapsed;
                    bid_list_box.Visibility = System.Windows.Visibility.Collapsed;
                    ask_title.Visibility = System.Windows.Visibility.Collapsed;
                    bid_title.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            // str holds the stop_brand text and key holds its first character. Both stay empty
            // when the field is absent or its text is empty, and every later test on key then
            // fails.
            string str = "";
            string key = "";
            if (data.ContainsKey(QuoteFields.stop_brand))
            {
                str = data[QuoteFields.stop_brand].ValueAsString();
                if (str.Length > 0)
                {
                    key = str.Substring(0, 1);
                }
            }
            // For securities that IsNewThreeJingjiaSecurity accepts and whose stop_brand starts
            // with "C", the data is replaced by UpdateJingJiaZhuanrangData, and the auction panels
            // take the place of the list boxes and titles. The replaced dictionary is what the
            // rest of this method, and lastedCache, see.
            if (Weldalio.Sdk.SecurityToBlock.instance.IsNewThreeJingjiaSecurity(_security))
            {
                if (!string.IsNullOrEmpty(str) && str.Length >= 1 && key == "C")
                {
                    data = UpdateJingJiaZhuanrangData(data);
                    ask_panel.AddChild(ask_panel_jingjia, Dock.Right);
                    bid_panel.AddChild(bid_panel_jingjia, Dock.Right);
                    ask_panel_jingjia.Visibility = System.Windows.Visibility.Visible;
                    bid_panel_jingjia.Visibility = System.Windows.Visibility.Visible;
                    if (ask_title != null)
                    {
                        ask_title.Visibility = System.Windows.Visibility.Collapsed;
                        bid_title.Visibility = System.Windows.Visibility.Collapsed;
                    }

                    ask_list_box.Visibility = System.Windows.Visibility.Collapsed;
                    bid_list_box.Visibility = System.Windows.Visibility.Collapsed;
                }

            }
            // This must run before the loop below. It reads the values the labels still hold from
            // the previous update and turns them into price→volume maps; the loop then overwrites
            // those values with the new ones.
            get_last_bid_ask_count();
            foreach (var item in data)
            {
                label_with_layout label_with_layout;
               
                // Fields that have no entry in map_id_to_label_struct are ignored, so extra fields
                // in a push do no harm.
                if (map_id_to_label_struct.TryGetValue(item.Key, out label_with_layout))
                {
                    var label = label_with_layout.label;
                    LabelConfig config = label_with_layout.config;
                    // The new numeric value is stored back into the map, and get_field_value reads
                    // it on the next update as the "previous" value.
                    label_with_layout.value = item.Value.ValueAsDouble();
                    map_id_to_label_struct[item.Key] = label_with_layout;
                    if (config != null)
                    {
                        Field rel_comission_id = null;
                        // dic_count_id_to_price_id pairs a count field with its price field. If
                        // the count has such a pairing but this update carries no matching price,
                        // the label is left as it was.
                        if (dic_count_id_to_price_id.TryGetValue(item.Key, out rel_comission_id))
                        {
                            object tmp_price_obj;
                            if (data.TryGetValue(rel_comission_id, out tmp_price_obj))
                            {
                                // The amount is count × price; for example, count 500 at price
                                // 12.3 gives 6150.
                                double money = label_with_layout.value * tmp_price_obj.ValueAsDouble();
                                string value_formated = FieldTextConverter.Convert(FieldDataType.Double, money, null);
                                if (!string.IsNullOrEmpty(str))
                                {
                                    // When stop_brand starts with C, U, A or O, the level-2 counts
                                    // are valued at the level-1 price of the same side, if that
                                    // price is positive. For example, ask_count_2 = 1000 with
                                    // ask_price_1 = 10.5 gives 10500, whatever ask_price_2 is.
                                    if (key == "C" || key == "U" || key == "A" || key == "O")
                                    {
                                        if (item.Key.FieldID == QuoteFields.ask_count_2.FieldID)
                                        {
                                            object tmp_price_obj2;
                                            if (data.TryGetValue(QuoteFields.ask_price_1, out tmp_price_obj2))
                                            {
                                                double La = tmp_price_obj2.ValueAsDouble();
                                                if (La > 0)
                                                {
                                                    money = label_with_layout.value * La;
                                                }
                                            }
                                        }
                                        else if (item.Key.FieldID == QuoteFields.bid_count_2.FieldID)
                                        {
                                            object tmp_price_obj2;
                                            if (data.TryGetValue(QuoteFields.bid_price_1, out tmp_price_obj2))
                                            {
                                                double La = tmp_price_obj2.ValueAsDouble();
                                                if (La > 0)
                                                {
                                                    money = label_with_layout.value * La;
                                                }
                                            }
                                        }
                                    }
                                }
                                // The amount is formatted again here, because money may have been
                                // recomputed above.
                                value_formated = FieldTextConverter.Convert(FieldDataType.Double, money, null);
                                // At 30,000,000 or more the label gets a tooltip with the amount
                                // plus "元", and it is bolded outside the Hong Kong markets.
                                // show_price keeps that text, and update_bid_ask_diff shows it in
                                // the diff column when it resets. Below the threshold all three
                                // are cleared; for example, 200000 × 150 = 30,000,000 counts as
                                // large.
                                if (money >= 30000000)
                                {
                                    if (!security.Market.IsOneOfHongkong())
                                    {
                                        label.FontWeight = FontWeights.Bold;
                                    }
                                    label.ToolTip = value_formated + "元";
                                    label_with_layout.show_price = value_formated + "元";
                                }
                                else
                                {
                                    label.FontWeight = FontWeights.Normal;
                                    label.ToolTip = null;
                                    label_with_layout.show_price = string.Empty;
                                }




                                // In count mode the label shows the formatted count, and the
                                // matching bar (if any) is sized from that text.
                                if (_bid_count_show_type == bid_count_show_type.count)
                                {
                                    label.Content = FieldTextConverter.Convert(security, item.Key, data, config.ValueFormat);
                                    {
                                        Rectangle value;
                                        _bidAskProgressBar.TryGetValue(item.Key, out value);
                                        if (value != null)
                                        {
                                            double valuedouble = 0;
                                            // The bar length comes from parsing the label text
                                            // back into a number. If the formatted text does not
                                            // parse, valuedouble stays 0. Tag keeps the integer
                                            // count so other bars can be rescaled later.
                                            double.TryParse(label.Content.ToString(), out valuedouble);
                                            value.Tag = (int)valuedouble;
                                            // A count above maxVolume becomes the new maximum and
                                            // gets the full MaxWidth. Every other bar with a
                                            // non-zero width is rescaled from its Tag. Otherwise
                                            // the width is count / maxVolume × MaxWidth. For
                                            // example, with max 1000 and MaxWidth 80, count 250
                                            // gives width 20; if a count of 2000 arrives next,
                                            // that bar drops to 10.
                                            if (valuedouble > maxVolume)
                                            {
                                                maxVolume = valuedouble;
                                                value.Width = value.MaxWidth;
                                                foreach (KeyValuePair<Field, Rectangle> otherBar in _bidAskProgressBar)
                                                {
                                                    if (otherBar.Value != null && otherBar.Value != value)
                                                    {
                                                        if (otherBar.Value.Width != 0)
                                                        {
                                                            otherBar.Value.Width = (int)otherBar.Value.Tag / maxVolume * otherBar.Value.MaxWidth;
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                value.Width = (int)valuedouble / maxVolume * value.MaxWidth;
                                            }
                                        }
                                        _bidAskProgressBar[item.Key] = value;
                                    }
                                }
                                else if (_bid_count_show_type == bid_count_show_type.money)
                                {
                                    // In money mode the label shows the amount itself, and the
                                    // large-amount bold, tooltip and show_price are all cleared.
                                    // This means the 30,000,000 highlight applies only in count
                                    // mode.
                                    label.Content = value_formated;
                                    label.FontWeight = FontWeights.Normal;
                                    label.ToolTip = null;
                                    label_with_layout.show_price = string.Empty;
                                }
                                // show_price has changed since the write-back above, so the entry
                                // is stored again.
                                map_id_to_label_struct[item.Key] = label_with_layout;
                            }
                        }
                        else
                        {


                            {
                                // Fields without a price pairing (prices, and any other plain
                                // field) show their formatted value with no highlight.
                                label.FontWeight = FontWeights.Normal;
                                label.ToolTip = null;
                                label_with_layout.show_price = string.Empty;
                                label.Content = FieldTextConverter.Convert(security, item.Key, data, config.ValueFormat);
                            }
                        }
                    }

                    if (config != null)
                    {
                        // The colour is either a fixed brush named in the config or a key that the
                        // converter derives from the field and the whole data set.
                        if (FieldColorKeyCoverter.is_single_color(config.ValueColor))
                        {
                            label.SetForegroundKey(FieldColorKeyCoverter.get_single_brush(config.ValueColor));
                        }
                        else
                        {
                            label.SetForegroundKey(FieldColorKeyCoverter.Convert(security, item.Key, data, config.ValueColor));
                        }

                        // For Shanghai futures and five-quotation options, the level-1 bid and ask
                        // prices are bolded. This runs after the weights set above, so it
                        // overrides them for those two labels.
                        if (security.Market.IsShangHaiFutures() || security.Market.IsFiveQuotationOption())
                        {
                            if (item.Key.Equals(QuoteFields.ask_price_1) || item.Key.Equals(QuoteFields.bid_price_1))
                            {
                                label.FontWeight = FontWeights.Bold;
                            }
                        }
                    }
                }
            }
            int count_find_failed = 0;
            // calc_bid_sak_diff counts the levels that found no volume change; update_bid_ask_diff
            // takes that count to tell when all of them failed.
            calc_bid_sak_diff(data, ref count_find_failed);
            update_bid_ask_diff(data, count_find_failed);

            // Kept so that SetShowType can redraw with the last data without waiting for a new
            // quote.
            lastedCache = data;
        }
        /// <summary>
        /// 设置显示类型
        /// </summary>
        /// <param name="type">显示类型枚举值</param>
        void SetShowType(bid_count_show_type type)
        {
            // The property setter switches the money icons; the redraw then happens under _syc,
            // the same lock do_request takes around update_data, and only once the control is
            // loaded.
            _bid_count_show_type = type;
            lock (_syc)
            {
                if (this.IsLoaded)
                {
                    update_data(lastedCache);
                }
            }
        }
        /// <summary>
        /// 盘口数量内部变量
        /// </summary>
        bid_count_show_type __bid_count_show_type;

        /// <summary>
        /// The largest count the bars were drawn against so far (raised as larger counts arrive).
        /// </summary>
        private double maxVolume;

        /// <summary>
        /// 盘口数量外部调用变量
        /// </summary>
        public bid_count_show_type _bid_count_show_type
        {
            get
            {
                return __bid_count_show_type;
            }
            set
            {
                // count hides both money icons and money shows them; any other value leaves the
                // icons as they are.
                __bid_count_show_type = value;
                if (__bid_count_show_type == bid_count_show_type.count)
                {
                    Money_Image.Visibility = System.Windows.Visibility.Collapsed;
                    Money_Image2.Visibility = System.Windows.Visibility.Collapsed;
                }
                else if (__bid_count_show_type == bid_count_show_type.money)
                {
                    Money_Image.Visibility = System.Windows.Visibility.Visible;
                    Money_Image2.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }
        public void IsResizeWidth(double Width)
        {
        }
        /// <summary>
        /// This is the one-shot fetch run by StartDataFeed. It fills in preClose and StopBrandStr,
        /// and then refreshes the board on the UI thread.
        /// </summary>
        async Task do_request()
        {
            if (_security.IsBad)
            {
                return;
            }

            // When the data comes from the trade cache, no request is sent. A dictionary with
            // every current field set to null goes through update_data directly, on the calling
            // thread.
            if (_IsDataFromSuperTradeCache)
            {
                Dictionary<Field, object> td = new Dictionary<Field, object>();
                foreach (QuoteField item in list_current_fields)
                {
                    td[item] = null;
                }
                update_data(td);
                return;
            }

            // This awaits a realtime snapshot of list_current_fields for the security. Only the
            // first security entry of the reply is used, and an empty reply leaves the board
            // untouched.
            RealtimeReplyData reply = new RealtimeReplyData(await NewProtocol.DataCenter.RequestRealtimeV2(_security, list_current_fields), list_current_fields);
            KeyValuePair<Security, Dictionary<Field, object>> dic = reply.data.FirstOrDefault();
            if (reply.data.Count == 0)
            {
                return;
            }
            try
            {
                // preClose is the reference that GetBrushKey compares prices against.
                if (dic.Value.ContainsKey(QuoteFields.prev_close))
                {
                    dic.Value[QuoteFields.prev_close].TryValueAsDouble(out preClose);
                }
                if (dic.Value.ContainsKey(QuoteFields.stop_brand))
                {
                    // StopBrandStr keeps at most the first two characters; for example, "ABC"
                    // becomes "AB" and "A" stays "A".
                    string str = dic.Value[QuoteFields.stop_brand].ValueAsString();
                    if (str.Length >= 2)
                    {
                        str = str.Substring(0, 2);
                    }
                    StopBrandStr = str;
                }
                // change_status_self runs here, before the UI update; the label work is marshalled
                // to the dispatcher and serialized with SetShowType through _syc.
                change_status_self(dic.Value);
                Dispatcher.Invoke((Action)(() =>
                {

                    lock (_syc)
                    {
                        update_data(dic.Value);
                        SetJjHelayoiut(dic.Value);
                        SetJWeiTuoJiHeStr(dic.Value);
                    }
                }
                ));
            }
            catch (Exception ep)
            {
            }
        }

        /// <summary>
        /// Stop is called on the whole push_jobs collection, and the collection is then emptied so
        /// that do_subscription can add a fresh job.
        /// </summary>
        public void PushStop()
        {
            var job = this.push_jobs;
            if (job != null)
            {
                job.Stop();
            }
            this.push_jobs.Clear();
        }
        /// <summary>
        /// This is the handler for subscription pushes. Pushes that do not mention this security
        /// are dropped.
        /// </summary>
        public void DoSubScribeReply(DataPushJob push_job, Weldalio.Core.Protocols.DataResponse rsp_v2)
        {
            var senum = (rsp_v2 as DataResponseV2).AsPushChanged();
            if (!senum.ContainsKey(security))
            {
                return;
            }
            var reply = new GenericSubscribePushData(rsp_v2 as DataResponseV2, list_current_fields);
            var data = reply.find_data_by_security(this.security);
            
            if (data == null)
            {
                return;
            }

            // A full redraw happens only when the push carries both level-1 counts. Any other push
            // just refreshes StopBrandStr, cut to two characters, if stop_brand is present.
            if (data.Any() && data.ContainsKey(QuoteFields.ask_count_1) && data.ContainsKey(QuoteFields.bid_count_1))
            {
                base.Dispatcher.Invoke((Action)(() =>
                {
                   
                    // Fields missing from this push are filled from the reply by security and
                    // field. This way update_data still sees stop_brand for its auction and
                    // level-2 pricing rules.
                    if (!data.ContainsKey(QuoteFields.outstanding_shares))
                    {
                        data[QuoteFields.outstanding_shares] = reply.find_data_by_security_and_field(this.security, QuoteFields.outstanding_shares);
                    }
                    if (!data.ContainsKey(QuoteFields.stop_brand))
                    {
                        data[QuoteFields.stop_brand] = reply.find_data_by_security_and_field(this.security, QuoteFields.stop_brand);
                    }

                    update_data(data);
                    SetJjHelayoiut(data);
                    SetJWeiTuoJiHeStr(data);
                    // Unlike do_request, change_status_self runs here on the UI thread, after the
                    // labels have been updated.
                    change_status_self(data);
                }
                ));
            }
            else
            {
                if (data.ContainsKey(QuoteFields.stop_brand))
                {
                    var value = data[QuoteFields.stop_brand].ValueAsString();
                    if (value.Length >= 2) value = value.Substring(0, 2);
                    base.Dispatcher.Invoke((Action)(() => StopBrandStr = value));
                }
            }
        }
        /// <summary>
        /// This does nothing for trade-cache data. PushStop runs first, so after this call
        /// push_jobs holds at most the one job added here, and only when the control is visible.
        /// </summary>
        async void do_subscription()
        {
            if (this._IsDataFromSuperTradeCache)
            {
                return;
            }
            PushStop();
            if (this.IsVisible)
            {
                // Each pushed reply arrives in DoSubScribeReply.
                var push_job = NewProtocol.DataCenter.SubscribeRealtimeV2(_security, list_current_fields.Select(field => field));
                push_job.Pushed += this.DoSubScribeReply;
                this.push_jobs.Add(push_job);
            }
        }

        /// <summary>
        /// This (re)starts the feed for the current security. StopDataFeed runs first, so a restart
        /// never doubles the timers or subscriptions. An invisible control stays stopped.
        /// </summary>
        public override void StartDataFeed()
        {
            if (this._security.IsBad)
            {
                return;
            }
            try
            {
                StopDataFeed();
                if (!this.IsVisible)
                {
                    return;
                }
                this.is_in_trade = true;
                this.is_in_Result = true;

                this._timer.Start();
                this._timer_Result.Start();
                // pre_settlement is added once for futures and spot markets. The Contains check
                // keeps repeated restarts from adding it again.
                if (security.Market.IsFutureOrSpot() && !list_current_fields.Contains(QuoteFields.pre_settlement))
                {
                    list_current_fields.Add(QuoteFields.pre_settlement);
                }
                // The snapshot request and the subscription are both started; both end in
                // update_data, in whatever order their data arrives.
                requestor_task = do_request();
                do_subscription();
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// This stops the timers, push jobs and _iwencai_timer, clears StopBrandStr, and blanks
        /// every bid and ask diff label.
        /// </summary>
        public override void StopDataFeed()
        {
            if (_timer.Enabled)
            {
                this._timer.Stop();
            }
            if (_timer_Result.Enabled)
            {
                this._timer_Result.Stop();
            }
            PushStop();
            // Clearing requestor_task drops the reference only; this does not cancel the request
            // it tracks.
            if (requestor_task != null)
            {
                this.requestor_task = null;
            }
            _iwencai_timer.Stop();
            StopBrandStr = string.Empty;
            foreach (Field item in bid_diff_filed_id)
            {
                label_with_layout label_with_layout;
                if (map_id_to_label_struct.TryGetValue(item, out label_with_layout))
                {
                    Label label = label_with_layout.label;
                    label.Content = "";
                }
            }
            foreach (Field item in ask_diff_filed_id)
            {
                label_with_layout label_with_layout;
                if (map_id_to_label_struct.TryGetValue(item, out label_with_layout))
                {
                    Label label = label_with_layout.label;
                    label.Content = "";
                }
            }
        }
        /// <summary>
        /// The four maps are created when missing and then emptied. Because get_last_bid_ask_count
        /// calls this on every update, diffs never carry over from more than one update back.
        /// </summary>
        public void clear_bid_ask_diff_cache()
        {
            if (map_buy_price_to_volume == null)
            {
                map_buy_price_to_volume = new Dictionary<double, double>();
            }
            if (map_sell_price_to_volume == null)
            {
                map_sell_price_to_volume = new Dictionary<double, double>();
            }
            if (map_buy_index_to_diff == null)
            {
                map_buy_index_to_diff = new Dictionary<int, double>();
            }
            if (map_sell_index_to_diff == null)
            {
                map_sell_index_to_diff = new Dictionary<int, double>();
            }
            map_buy_price_to_volume.Clear();
            map_sell_price_to_volume.Clear();
            map_buy_index_to_diff.Clear();
            map_sell_index_to_diff.Clear();
        }
        /// <summary>
        /// Returns the numeric value last written for a field, or -1 when the field has no label or
        /// its value is NaN. The -1 lets callers reject both cases with a single "&gt; 0" test.
        /// </summary>
        public double get_field_value(Field id)
        {
            label_with_layout label_with_layout;
            if (map_id_to_label_struct.TryGetValue(id, out label_with_layout))
            {
                double results = label_with_layout.value;
                if (double.IsNaN(results))
                {
                    return -1;
                }
                return results;
            }
            return -1;
        }
        /// <summary>
        /// This builds price→volume maps from the values the labels held before the current update.
        /// Both sides use ask_list_box.Items.Count as the level count, so the four field-id lists
        /// must have at least that many entries. When two levels share a price, the later level
        /// wins; for example, a previous bid of 300 at 10.00 gives map[10.00] = 300.
        /// </summary>
        public void get_last_bid_ask_count()
        {
            clear_bid_ask_diff_cache();

            var cout = ask_list_box.Items.Count;
            for (uint i = 0; i < cout; i++)
            {
                var bid_count = get_field_value(bid_count_filed_id[(int)i]);
                var bid_price = get_field_value(bid_price_filed_id[(int)i]);
                if (bid_count > 0 && bid_price > 0)
                {
                    map_buy_price_to_volume[bid_price] = bid_count;
                }
            }
            for (uint i = 0; i < cout; i++)
            {
                var ask_count = get_field_value(ask_count_filed_id[(int)i]);
                var ask_price = get_field_value(ask_price_filed_id[(int)i]);
                if (ask_count > 0 && ask_price > 0)
                {
                    map_sell_price_to_volume[ask_price] = ask_count;
                }
            }
        }
        /// <summary>
        /// For each level, this compares the new count with the previous volume at the same price,
        /// not at the same level. For example, if 10.00 previously had 300 and the new level 2
        /// shows 500 at 10.00, then diff[1] = 200. count_find_failed counts every level with no
        /// non-zero diff, but levels whose count and price are both bad are skipped and not
        /// counted.
        /// </summary>
        public void calc_bid_sak_diff(Dictionary<Field, object> data, ref int count_find_failed)
        {
            var cout = ask_list_box.Items.Count;
            for (int i = 0; i < cout; i++)
            {
                double buy_index_volume = 0;
                object bid_count_new;
                object bid_price_new;
                if (data.TryGetValue(bid_count_filed_id[i], out bid_count_new)
                    && data.TryGetValue(bid_price_filed_id[i], out bid_price_new))
                {
                    if (bid_count_new.IsBad() && bid_price_new.IsBad())
                    {
                        continue;
                    }
                    var _count = bid_count_new.ValueAsDouble();
                    var _price = bid_price_new.ValueAsDouble();
                    // A level with a mark shows it only when the count exceeds 20000, the market
                    // is Shenzhen A, DetailMenuItem is checked and the price is not NaN. Tag holds
                    // the price whenever the count exceeds 20000 and the price is not NaN, even
                    // while the mark is hidden.
                    if (map_id_to_rectanges.ContainsKey(bid_count_filed_id[i]))
                    {
                        var _v_large = _count > 20000;
                        var _v_market = security.Market.IsOneOf(Markets.ShenzhenStockA);
                        var widget = map_id_to_rectanges[bid_count_filed_id[i]].Content as Ellipse;
                        widget.Visibility = _v_large && _v_market && this.DetailMenuItem.IsChecked && !double.IsNaN(_price) ? Visibility.Visible : Visibility.Hidden;
                        if (_v_large && !double.IsNaN(_price))
                        {
                            widget.Tag = _price;
                        }
                        else
                        {
                            widget.Tag = null;
                        }
                    }

                    // A non-positive count or price stores NaN, which later blanks the diff label;
                    // that level still counts as failed.
                    if (_count > 0 && _price > 0)
                    {
                        if (map_buy_price_to_volume.TryGetValue(_price, out buy_index_volume))
                        {
                            double vdiff = 0;
                            if (buy_index_volume > 0)
                            {
                                vdiff = _count - buy_index_volume;
                                if (vdiff != 0)
                                {
                                    map_buy_index_to_diff[i] = vdiff;
                                    continue;
                                }
                            }
                        }
                    }
                    else
                    {
                        // NaN means "clear this level" to update_bid_ask_diff, as opposed to the
                        // level having no entry at all.
                        map_buy_index_to_diff[i] = double.NaN;
                    }
                }
                count_find_failed++;
            }

            for (int i = 0; i < cout; i++)
            {
                double sell_index_volume = 0;
                object ask_count_new;
                object ask_price_new;
                if (data.TryGetValue(ask_count_filed_id[i], out ask_count_new) && data.TryGetValue(ask_price_filed_id[i], out ask_price_new))
                {
                    if (ask_count_new.IsBad() && ask_price_new.IsBad())
                    {
                        continue;
                    }
                    var _count = ask_count_new.ValueAsDouble();
                    var _price = ask_price_new.ValueAsDouble();
                    if (map_id_to_rectanges.ContainsKey(ask_count_filed_id[i]))
                    {
                        var widget = map_id_to_rectanges[ask_count_filed_id[i]].Content as Ellipse;
                        var _v_large = _count > 20000;
                        var _v_market = security.Market.IsOneOf(Markets.ShenzhenStockA);
                        widget.Visibility = _v_large && _v_market && this.DetailMenuItem.IsChecked && !double.IsNaN(_price) ? Visibility.Visible : Visibility.Hidden;
                        if (_v_large && !double.IsNaN(_price))
                        {
                            widget.Tag = _price;
                        }
                        else
                        {
                            widget.Tag = null;
                        }
                    }

                    // This follows the same rules as the bid loop: a diff is recorded only for a
                    // previously seen price with a positive earlier volume and a non-zero change.
                    if (_count > 0 && _price > 0)
                    {
                        if (map_sell_price_to_volume.TryGetValue(_price, out sell_index_volume))
                        {
                            double vdiff = 0;

                            if (sell_index_volume > 0)
                            {
                                vdiff = _count - sell_index_volume;
                            }

                            if (vdiff != 0)
                            {
                                map_sell_index_to_diff[i] = vdiff;
                                continue;
                            }

                        }
                    }
                    else
                    {
                        map_sell_index_to_diff[i] = double.NaN;
                    }
                }
                count_find_failed++;
            }
        }
        /// <summary>
        /// When the code has changed, or every level on both sides failed (10 failures with 5
        /// levels), the diff labels show the large-amount text that update_data saved in
        /// show_price, or are left empty. Otherwise each side shows its recorded diffs.
        /// </summary>
        public void update_bid_ask_diff(Dictionary<Field, object> data, int count_find_failed)
        {

            var debug_cout = ask_list_box.Items.Count;
            if (m_is_change_code || count_find_failed == (debug_cout * 2))
            {
                // The flag is consumed here, so only the first update after a code change takes
                // the reset branch for that reason.
                m_is_change_code = false;
                for (uint i = 0; i < debug_cout; i++)
                {
                    label_with_layout bid_label_data;
                    if (map_id_to_label_struct.TryGetValue(this.bid_diff_filed_id[(int)i], out bid_label_data))
                    {
                        var bid_label_with_layout = bid_label_data.label;
                        if (bid_label_with_layout != null)
                        {
                            label_with_layout total_label_with_layout;
                            if (map_id_to_label_struct.TryGetValue(this.bid_count_filed_id[(int)i], out total_label_with_layout)
                                && !string.IsNullOrEmpty(total_label_with_layout.show_price))
                            {
                                bid_label_with_layout.Content = total_label_with_layout.show_price;
                            }
                            else
                            {
                                bid_label_with_layout.Content = "";
                            }
                        }
                    }
                }

                for (uint i = 0; i < debug_cout; i++)
                {
                    label_with_layout ask_label_data;
                    if (map_id_to_label_struct.TryGetValue(this.ask_diff_filed_id[(int)i], out ask_label_data))
                    {
                        var ask_label_with_layout = ask_label_data.label;
                        if (ask_label_with_layout != null)
                        {
                            label_with_layout total_label_with_layout;
                            if (map_id_to_label_struct.TryGetValue(this.ask_count_filed_id[(int)i], out total_label_with_layout)
                                && !string.IsNullOrEmpty(total_label_with_layout.show_price))
                            {
                                ask_label_with_layout.Content = total_label_with_layout.show_price;
                            }
                            else
                            {
                                ask_label_with_layout.Content = "";
                            }
                        }
                    }
                }
            }
            else
            {
                // When both maps are empty (for example, when all levels were skipped as bad), the
                // diff labels keep whatever they showed before.
                if (map_buy_index_to_diff.Count != 0 || map_sell_index_to_diff.Count != 0)
                {
                    for (int i = 0; i < debug_cout; i++)
                    {

                        label_with_layout bid_label_with_layout;
                        if (map_id_to_label_struct.TryGetValue(this.bid_diff_filed_id[i], out bid_label_with_layout))
                        {
                            var bid_label = bid_label_with_layout.label;
                            double buy_index_volume_diff = 0;
                            if (this.map_buy_index_to_diff.TryGetValue(i, out buy_index_volume_diff))
                            {
                                var config = bid_label_with_layout.config;
                                if (config != null)
                                {
                                    // NaN blanks the label. A positive diff gets a "+" prefix and
                                    // the rise brush; a negative one keeps the converter's
                                    // formatting and gets the fall brush. For example, 200 is
                                    // shown as "+200". A level with a label but no config keeps
                                    // its old text.
                                    if (double.IsNaN(buy_index_volume_diff))
                                    {
                                        bid_label.Content = string.Empty;
                                    }
                                    else
                                    {
                                        string formated = string.Empty;
                                        formated = FieldTextConverter.Convert(this.security, bid_diff_filed_id[i], buy_index_volume_diff.ToString(), config.ValueFormat, data);

                                        if (buy_index_volume_diff > 0)
                                        {
                                            formated = "+" + formated;
                                        }
                                        bid_label.Content = formated;

                                        bid_label.SetForegroundKey(buy_index_volume_diff > 0 ? BrushKeys.DataRise : BrushKeys.DataFall);
                                    }
                                }
                            }
                            else
                            {
                                // Levels with no recorded diff are cleared, so the text from an
                                // older update does not linger.
                                bid_label.Content = "";
                            }
                        }
                    }

                    for (int i = 0; i < debug_cout; i++)
                    {
                        label_with_layout ask_label_with_layout;
                        if (map_id_to_label_struct.TryGetValue(this.ask_diff_filed_id[i], out ask_label_with_layout))
                        {
                            var ask_label = ask_label_with_layout.label;
                            double saks_index_volume_diff = 0;
                            if (this.map_sell_index_to_diff.TryGetValue(i, out saks_index_volume_diff))
                            {
                                var config = ask_label_with_layout.config;
                                if (config != null)
                                {
                                    if (double.IsNaN(saks_index_volume_diff))
                                    {
                                        ask_label.Content = string.Empty;
                                    }
                                    else
                                    {
                                        string formated = string.Empty;
                                        formated = FieldTextConverter.Convert(this.security, ask_diff_filed_id[i], saks_index_volume_diff.ToString(), config.ValueFormat, data);

                                        if (saks_index_volume_diff > 0)
                                        {
                                            formated = "+" + formated;
                                        }
                                        ask_label.Content = formated;

                                        ask_label.SetForegroundKey(saks_index_volume_diff > 0 ? BrushKeys.DataRise : BrushKeys.DataFall);

                                    }
                                }
                            }
                            else
                            {
                                ask_label.Content = "";
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The feed restarts only when the argument has two characters and first appears at index 1
        /// of the security's market string. For example, "AB" matches "xAB" but not "ABx".
        /// </summary>
        public void MarketChanged(string market)
        {
            if (market.Length == 2 && !_security.IsBad && _security.Market.ToString().IndexOf(market) == 1)
            {
                this.RestartDataFeed();
            }
        }
        /// <summary>
        /// This picks the label layout by key and remembers the key so that ExportConfig can write
        /// it back. "level2" and "HongKongLevel2" use the Level2 commission fields; any
        /// unrecognised key falls through to the default layout with commission_ratio and
        /// commission_difference.
        /// </summary>
        public void SetFields(string Key)
        {
            initLabelFontSize(FontKeys.Smaller);
            _key = Key;
            if (Key == "brief")
            {
                InitBrieftlayout();
                return;
            }
            if (Key == "level2")
            {
                InitLevel2layout(new List<Field>() { QuoteFields.Level2commission_ratio, QuoteFields.Level2commission_difference });
                return;
            }
            if (Key == "smallhepler")
            {
                InitMiniApplayout();
                return;
            }
            if (Key == "HongKongLevel2")
            {
                InitHongKongLevel2Layout(new List<Field>() { QuoteFields.Level2commission_ratio, QuoteFields.Level2commission_difference });
                return;
            }
            InitLDefaultlayout(new List<Field>() { QuoteFields.commission_ratio, QuoteFields.commission_difference });
        }
        /// <summary>
        /// Event handler that places ShowDetial at OffestPoint.
        /// </summary>
        void SetPosition(object sender, RoutedEventArgs e)
        {
            ShowDetial.SetPosition(OffestPoint);
        }
        /// <summary>
        /// Hides every large-volume mark and clears its Tag, undoing what calc_bid_sak_diff set.
        /// </summary>
        void ClearDetialMark()
        {
            foreach (var item in map_id_to_rectanges)
            {
                Ellipse rtg = item.Value.Content as Ellipse;
                if (rtg != null)
                {
                    rtg.Visibility = Visibility.Hidden;
                    rtg.Tag = null;
                }
            }
        }
        /// <summary>
        /// Chooses the brush by comparing the price with preClose: above means rise, below means
        /// fall, and equal means white. A NaN on either side fails both tests and also gives white.
        /// For example, with preClose 10, 10.5 is rise.
        /// </summary>
        string GetBrushKey(double price)
        {
            string key = BrushKeys.DataWhite;
            if (price > preClose)
            {
                key = BrushKeys.DataRise;
            }
            else if (price < preClose)
            {
                key = BrushKeys.DataFall;
            }
            return key;
        }
        /// <summary>
        /// Group is optional, but TitleName, the fields-key attribute and Security are read through
        /// .Value, so each of them must be present.
        /// </summary>
        public override void ImportConfig(XElement element)
        {
            this.TagName = "买卖档";
            var groupattr = element.Attribute("Group");
            if (groupattr != null)
            {
                this.LinkGroup = new NewWidgetGroup(groupattr.Value);
            }
            this.TagName = element.Attribute("TitleName").Value;
            // SetFields runs before _security is assigned below, so the layout is built while the
            // previously held security is still set.
            SetFields(element.Attribute(FieldsKeyString).Value);
            _security = Security.FromString(element.Attribute("Security").Value);
        }
        /// <summary>
        /// Writes the attributes that ImportConfig reads. _key comes from the last SetFields, so
        /// reimporting the output selects the same layout.
        /// </summary>
        public override XElement ExportConfig()
        {
            return new XElement("BidAskBoardNewWidget",
                new XAttribute(FieldsKeyString, _key),
                new XAttribute("Security", _security),
                new XAttribute("TitleName", TagName),
                new XAttribute("Group", this.LinkGroup)
                );
        }
    }

}
