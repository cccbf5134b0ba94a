/*
 * Drives a bid/ask order-book widget. It requests and subscribes to realtime level quotes for
 * `_security` and writes each update into the labels held in `map_id_to_label_struct`. For every
 * level it works out how the resting volume changed at the same price since the previous update,
 * and shows that change or a large-order amount in the diff labels. It also runs two side requests
 * (price/volume status and a text tip) whose handles are cancelled together in StopDataFeed. The
 * display-changing paths (update_data, SetShowType, done_realy_data) share the `_syc` lock and the
 * `lastedCache` snapshot of the most recent update.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Reflection;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Threading;

using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using PriceVolumeStatusReplyData = Weldalio.Sdk.Quotes.PriceVolumeStatusReplyData;
using Weldalio.Sdk.Controls;
using Weldalio.Core;
using Weldalio.Core.Extension;

using Theme = Weldalio.UI.Theme;
using Weldalio.Context.Misc;
using Weldalio.DataModel.Business;
using Weldalio.UI.Controls;
using ReplyData = Weldalio.Sdk.ReplyData;
namespace Module.BidAskBoard
{
	public partial class BidAskBoardWidget : Widget ,ITradeInterface,ISecuritySettable,ISetFields,IItemsCountSettable,IResizeWidth,IWeekEventListenerNode
	{
        #region Price_distribution
		public void request_price_distribution_data()
		{
            // Requests time, traded volume, outer volume and trade count per price row for the
            // current security.
            var fs = new List<Field> {
                        QuoteField.date_time,
                        QuoteField.transaction_volume,
                        QuoteField.out_volume,
                        QuoteField.transaction_count
                    };
            var e = new PriceVolumeStatusRequestArgs(_security, fs);

            // No reply handler is attached here; the requestor is kept only so StopDataFeed can
            // cancel it.
            _price_distribution_requestor = DataService.Current.Provider.SendRequest(e);
        }

        #endregion Price_distribution
        #region iWenCai_UpperResult_distribution
        public void request_Iwencai_UpperOrLimitResult_distribution(string text)
        {

            // The UI text is mapped to a quote field and kept in `retry_iwencai_field`, so the
            // same field stays available after this call returns.
            retry_iwencai_field = IwencaiField.from_ui_text(text);

            var fs = new List<Field> {
                        retry_iwencai_field
                    };

            // Realtime request for one security and one field, so a reply carries at most one
            // record.
            var e = new RealtimeRequestArgs(new[] { _security }, fs);

            _UpperResult_distribution_requestor = DataService.Current.Provider.SendRequest(e);
            // The reply callback may run off the UI thread, which is why every label change below
            // is posted through Dispatcher.BeginInvoke.
            _UpperResult_distribution_requestor.RequestReplied((_, data) =>
            {
                var reply = data as RealtimeReplyData;
                // Taken before the count check; on an empty reply FirstOrDefault gives a default
                // pair, and that pair is not used because of the early return.
                var kv = reply.data.FirstOrDefault();
                // With no data the tip shows "--", and the iwencai timer is started with a try
                // count of 1.
                if(reply.data.Count == 0)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                          {
                              lbl_First_Three_Tip.Text = "--";
                          }));
                    time_try_count = 1;
                    _iwencai_timer.Start();
                    return;
                }
                try
                {
                    // If some requested fields were not answered the try count is 1, otherwise 5.
                    // In both cases the timer is restarted.
                    if (reply.notReplyedFields.Count > 0)
                    {
                        time_try_count = 1;
                    }
                    else
                    {
                        time_try_count = 5;
                    }

                    _iwencai_timer.Start();

                    // The caller's text decides which side gets the tip. Text containing 涨停原因
                    // fills the first ask-side tip from the key containing that marker, and any
                    // other text fills the first bid-side tip from the key containing 跌停原因.
                    if (text.Contains("涨停原因"))
                    {
                        var upperResult = kv.Value.FirstOrDefault(q => q.Key.ToString().Contains("涨停原因"));

                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            lbl_First_Three_Tip.Text = upperResult.Value.ToString();
                        }));
                    }
                    else
                    {
                        var upperResult = kv.Value.FirstOrDefault(q => q.Key.ToString().Contains("跌停原因"));
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            Bidlbl_First_Tip.Text = upperResult.Value.ToString();
                        }));
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            } );
            // A failed request is reported to the user in a message box containing the provider's
            // message.
            _UpperResult_distribution_requestor.FailUI((_, data) =>
            {
                MessageBox.Show(data.message);
            });
        }

        #endregion iWenCai_UpperResult_distribution

        #region Calc Data

        public void done_realy_data(PriceVolumeStatusReplyData reply, Field queryField, FieldValue queryValue)
        {
            // Shares `_syc` with SetShowType, so the selected row is not replaced while the board
            // is being redrawn from the cache.
            lock (_syc)
            {
                var data = reply.data;
                // A null field together with a "--" value clears the selection; null reply data
                // also ends with resultDic set to null through the null-conditional.
                if (queryField == null && queryValue.ToString().Equals("--"))
                {
                    resultDic = null;
                }
                else
                {
                    // Compares the string forms, so the first row whose queryField text equals
                    // queryValue's text wins, and later matching rows are ignored.
                    this.resultDic = reply.data?.FirstOrDefault(q => q[queryField].ToString() == queryValue.ToString());
                }
            }
        }

        /// <summary>
        /// Applies one arithmetic operation to two field values and returns "--" whenever the
        /// result cannot be shown. Example: Division with 10 and 4 gives 2.5, while 0 and 0 gives
        /// NaN and returns "--".
        /// </summary>
        public FieldValue CalSpecificValue(FieldValue numerator, FieldValue denominator, operaType operatype)
        {
            if (numerator.ToString().Equals("--") || denominator.ToString().Equals("--") || numerator.ValueAs<double>() == double.NaN || denominator.ValueAs<double>() == double.NaN)
            {
                // Either operand already displayed as "--" short-circuits, so no arithmetic is
                // attempted.
                return new FieldValue("--");
            }
            // Starts as NaN, so an operaType outside the four handled cases falls through to the
            // "--" result.
            double result = double.NaN;
            switch (operatype)
            {
                case operaType.Division:
                    result = numerator.ValueAs<double>() / denominator.ValueAs<double>();
                    break;
                case operaType.Add:
                    result = numerator.ValueAs<double>() + denominator.ValueAs<double>();
                    break;
                case operaType.Minus:
                    result = numerator.ValueAs<double>() - denominator.ValueAs<double>();
                    break;
                // Ride multiplies the two operands.
                case operaType.Ride:
                    result = numerator.ValueAs<double>() * denominator.ValueAs<double>();
                    break;
            }
            if (double.IsNaN(result))
            {
                return new FieldValue("--");
            }
            var tmpResult = new FieldValue(result);
            // A value the FieldValue type itself marks as bad is also turned into "--".
            if (tmpResult.IsBad)
            {
                return new FieldValue("--");
            }
            return tmpResult;
        }
        #endregion Calc Data

        #region Old Calc Data

        // 重置显示内容
        public void ResetItemsShow(int value)
        {
            // Walks the bid list by index and uses the same index on the ask list, so the ask list
            // must have at least as many items. With 10 items and value 5, bid rows 0–4 stay
            // visible, and ask rows with i > 10−5−1 = 4 (rows 5–9) stay visible. Bid shows its
            // first `value` rows and ask its last `value` rows.
            for (int i = 0; i < bid_list_box.Items.Count; i++)
            {
                {
                    (bid_list_box.Items[i] as ListBoxItem).Visibility
                        = i > value - 1 ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;

                    (ask_list_box.Items[i] as ListBoxItem).Visibility
                        = i > bid_list_box.Items.Count - value - 1 ?
                        System.Windows.Visibility.Visible
                        : System.Windows.Visibility.Collapsed;
                }
            }

            // Row height is taken from the first visible bid row that has been laid out. If none
            // has a height yet, both list heights stay unchanged.
            foreach (var em in bid_list_box.Items)
            {
                var lbi = (em as ListBoxItem);

                if (lbi.IsVisible && (lbi.ActualHeight > 0))
                {
                    // Example: rows 20 px high and value 5 give 20·5+2 = 102 px for each list.
                    bid_list_box.Height = (lbi.ActualHeight) * value+2;
                    ask_list_box.Height = (lbi.ActualHeight) * value+2;

                    break;
                }
            }
        }

        private void get_current_fields(ref List<Field> current_fields)
        {
            // Levels 6 to 10 on both sides are requested only when this service permission check
            // passes or the Hong Kong level-2 helper returns true; levels 1 to 5 are always added.
            bool havePermission = DataService.Current.auth_info.IsServicePermission(36, 1) ||
                Helpers.IsHongKongLevel2();
            current_fields.Add(QuoteField.prev_close);
            foreach (var qf in bid_count_filed_id)
            {
                // Relies on levels 6 to 10 having consecutive FieldIDs, so one range test excludes
                // the whole block.
                if (havePermission || qf.FieldID < QuoteField.bid_count_6.FieldID || qf.FieldID > QuoteField.bid_count_10.FieldID)
                {
                    current_fields.Add(qf);
                }
            }
            foreach (var qf in ask_count_filed_id)
            {
                if (havePermission || qf.FieldID < QuoteField.ask_count_6.FieldID || qf.FieldID > QuoteField.ask_count_10.FieldID)
                {
                    current_fields.Add(qf);
                }
            }
            foreach (var qf in bid_price_filed_id)
            {
                if (havePermission || qf.FieldID < QuoteField.bid_price_6.FieldID || qf.FieldID > QuoteField.bid_price_10.FieldID)
                {
                    current_fields.Add(qf);
                }
            }
            foreach (var qf in ask_price_filed_id)
            {
                if (havePermission || qf.FieldID < QuoteField.ask_price_6.FieldID || qf.FieldID > QuoteField.ask_price_10.FieldID)
                {
                    current_fields.Add(qf);
                }
            }
            // Limit-up/limit-down fields are added for every user, whatever the permission result.
            foreach (var qf in LimitUpperAndLowerFiledId)
            {
                current_fields.Add(qf);
            }

        }


        // 数据进来更新
        public void update_data(Dictionary<Field, FieldValue> data)
        {
            // Must run before the loop below. It captures the previous update's price→volume pairs
            // from the stored label values before this update overwrites them, and
            // calc_bid_sak_diff compares against that capture.
            get_last_bid_ask_count();

            Dictionary<Field, FieldValue> kvs = data;
            foreach (var kv in kvs)
            {
                label_with_layout lws;
                // Only fields that have a label are drawn; other keys in the update are still
                // passed on to the diff calculation and the cache.
                if (map_id_to_label_struct.TryGetValue(kv.Key, out lws))
                {
                    Label lb = lws.label;
                    LabelConfig lc = lws.config;
                    lws.value = kv.Value.ValueAs<double>();
                    // Stores the updated entry back into the map so get_field_value sees the new
                    // number on the next update.
                    map_id_to_label_struct[kv.Key] = lws;
                    if (lc != null)
                    {
                        Field fuh;
                        // Count fields are paired with a price field. The shown cash is count ×
                        // price, taken only from this same update; if the price is missing from
                        // the update, the label's content is left as it was.
                        if (dic_count_id_to_price_id.TryGetValue(kv.Key, out fuh))
                        {
                            FieldValue fcs;
                            if (kvs.TryGetValue(fuh, out fcs))
                            {
                                double buy_or_sell_cash = lws.value * fcs.ValueAs<double>();
                                string show_text = FieldTextConverter.Convert(FieldDataType.Floating, new FieldValue(buy_or_sell_cash), null);

                                // Example: count 100000 at price 350 gives 35,000,000, which is at
                                // or above 30,000,000. The label becomes bold (except in Hong Kong
                                // markets) and its tooltip and show_price get the amount followed
                                // by 元.
                                if (buy_or_sell_cash >= 30000000)
                                {
                                    if (!security.Market.IsOneOfHongkong())
                                    {
                                        lb.FontWeight = FontWeights.Bold;
                                    }

                                    lb.ToolTip = show_text + "元";
                                    lws.show_price = show_text + "元";
                                }
                                else
                                {
                                    lb.FontWeight = FontWeights.Normal;
                                    lb.ToolTip = null;
                                    lws.show_price = string.Empty;
                                }

                                // In volume mode the formatted count is shown, keeping any
                                // large-order bold and tooltip. In money mode the cash text is
                                // shown instead and the large-order emphasis is cleared.
                                if (_bid_count_show_type == bid_count_show_type.volume)
                                {
                                    lb.Content = Weldalio.Sdk.ModuleModel.FieldTextConverter.Convert(security, kv.Key, kvs.ConvertToObjectDic(), lc.ValueFormat);
                                    map_id_to_label_struct[kv.Key] = lws;
                                }
                                else if (_bid_count_show_type == bid_count_show_type.money)
                                {
                                    lb.Content = show_text;
                                    lb.FontWeight = FontWeights.Normal;
                                    lb.ToolTip = null;
                                    lws.show_price = string.Empty;
                                }
                            }
                        }
                        else
                        {
                            // Fields without a paired price (prices and other values) are
                            // formatted directly, with the large-order styling removed.
                            lb.FontWeight = FontWeights.Normal;
                            lb.ToolTip = null;
                            lws.show_price = string.Empty;
                            lb.Content = Weldalio.Sdk.ModuleModel.FieldTextConverter.Convert(security, kv.Key, kvs.ConvertToObjectDic(), lc.ValueFormat);
                        }
                    }
                    if (lc != null)
                    {
                        // A fixed colour key is applied as is; otherwise the colour is worked out
                        // from the field and the whole update, for example against the previous
                        // close.
                        if (FieldColorKeyCoverter.is_single_color(lc.ValueColor))
                        {
                            lb.SetForegroundKey(FieldColorKeyCoverter.get_single_brush(lc.ValueColor));
                        }
                        else
                        {
                            lb.SetForegroundKey(FieldColorKeyCoverter.Convert(security, kv.Key, kvs.ConvertToObjectDic(), lc.ValueColor));
                        }
                    }
                }
            }
            
            {
                // Counts levels where no volume change could be found; update_bid_ask_diff uses
                // this to decide between showing changes and showing large-order amounts.
                int count_find_failed = 0;

                // 重新计算大于2w之后的差
                calc_bid_sak_diff(data, ref count_find_failed);

                // 更新视图
                update_bid_ask_diff(data, count_find_failed);
            }

            // Kept so SetShowType can redraw the board in another mode without waiting for new
            // data.
            lastedCache = data;
        }

        private void SetShowType(bid_count_show_type type)
        {
            // Setting the property also switches the money icons on or off before the redraw.
            _bid_count_show_type = type;

            lock (_syc)
            {
                // Redraws from the last update only once the widget is loaded; this runs under
                // `_syc`, like done_realy_data.
                if (IsLoaded)
                {
                    update_data(lastedCache);
                }
            }
        }

        public bid_count_show_type _bid_count_show_type
        {
            get { return __bid_count_show_type; }
            set
            {
                __bid_count_show_type = value;
                // Only the two known modes change the icons; any other value leaves their
                // visibility as it was.
                if (__bid_count_show_type == bid_count_show_type.volume)
                {
                    Money_Image.Visibility
                        = System.Windows.Visibility.Collapsed;
                    Money_Image2.Visibility
                        = System.Windows.Visibility.Collapsed;
                }
                else if (__bid_count_show_type == bid_count_show_type.money)
                {
                    Money_Image.Visibility
                        = System.Windows.Visibility.Visible;
                    Money_Image2.Visibility
                        = System.Windows.Visibility.Visible;
                }
            }
        }

        public void IsResizeWidth(double Width)
        {

        }
        #endregion Old Calc Data

        #region request_data

		
        // 切换证券，即发起请求
        private Requestor do_request()
        {
            // Returns null, and sends nothing, for an invalid security and in super-trade cache
            // mode.
            if (_security.IsBad)
            {
                return null;
            }

            if (_IsDataFromSuperTradeCache)
            {
                // In cache mode every requested field is pushed through update_data as a bad
                // value, which blanks the board instead of fetching quotes.
                Dictionary<Field, FieldValue> data = new Dictionary<Field, FieldValue>();
                foreach (var kv in list_current_fields)
                {
                    data[kv] = FieldValue.bad_value;
                }
                update_data(data);

                return null;
            }

            var e = new RealtimeRequestArgs(new[] { _security }, list_current_fields);
            var requestor = DataService.Current.Provider.SendRequest(e);
            // The first full snapshot arrives through do_done_request and failures through
            // do_fail_request; StartDataFeed keeps the returned requestor for cancellation.
            requestor.RequestReplied(do_done_request);
            requestor.FailUI(do_fail_request);
            return requestor;
        }

        private GenericSubscriptor do_subscription()
        {
            // No live subscription in super-trade cache mode, matching do_request.
            if (_IsDataFromSuperTradeCache)
            {
                return null;
            }

            var e = new GenericSubscriptionArgs("bid_ask_board_module.do_subscription", _security, list_current_fields);
            var s = DataService.Current.Provider.SendSubscription(e) as GenericSubscriptor;
            // Pushes are handled on the UI thread, so labels can be updated directly. Only pushes
            // with exactly one record are applied; others are dropped.
            s.SetPushHandlerByUiThread((_, data) =>
            {
                var push = data as GenericSubscribePushData;
                if (push.data.Count == 1)
                {
                    change_status_self(push.data.First());
                    update_data(push.data.First());
                }
            });
            return s;
        }

        // 当组件加载完后，开始更新。
        public override void StartDataFeed()
        {
            // Does nothing for an invalid security, and in that case leaves any running feed
            // alone.
            if (_security.IsBad)
            {
                return;
            }

            try
            {
                // Cancels any previous timers and handles first, so a restart never runs two
                // feeds. The visibility check comes after this, so a hidden widget ends with
                // nothing running.
                StopDataFeed();
                if (!IsVisible)
                {
                    return;
                }
                // Flags and both timers are set before the request is sent.
                is_in_trade = true;
                is_in_Result = true;

                _timer.Start();
                _timer_Result.Start();
                // The handles are stored so StopDataFeed can cancel them; both may be null in
                // cache mode.
                brief_requestor = do_request();
                brief_subscriptor = do_subscription();
            }
            catch (Exception)
            {
            }
            
        }

        public override void StopDataFeed()
        {
            // Each handle is cancelled and then set to null, so calling this twice is harmless and
            // StartDataFeed can call it before every start.
            if (_timer.Enabled)
            {
                _timer.Stop();
            }
            if (_timer_Result.Enabled)
            {
                _timer_Result.Stop();
            }
            if (brief_subscriptor != null)
            {
                brief_subscriptor.Cancel();
                brief_subscriptor = null;
            }

            if (_price_distribution_requestor != null)
            {
                _price_distribution_requestor.Cancel();
                _price_distribution_requestor = null;
            }

            if (_UpperResult_distribution_requestor != null)
            {
                _UpperResult_distribution_requestor.Cancel();
                _UpperResult_distribution_requestor = null;
            }

            if (brief_requestor != null)
            {
                brief_requestor.Cancel();
                brief_requestor = null;
            }

            if (DoRetry_requestor != null)
            {
                DoRetry_requestor.Cancel();
                DoRetry_requestor = null;
            }
            // The iwencai timer is stopped unconditionally, which also ends retries started from
            // the tip request's reply.
            _iwencai_timer.Stop();
        }
        #endregion request_data

        #region bid_ask_calcs
        public void clear_bid_ask_diff_cache()
        {
            // Creates the four maps on first use and empties them on each later call, so diff
            // results never carry over from an earlier update.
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

        public double get_field_value(Field id)
        {
            label_with_layout lws;
            if (map_id_to_label_struct.TryGetValue(id, out lws))
            {
                // Missing fields and NaN values both return -1, which the callers' "> 0" tests
                // then exclude.
                var value = lws.value;
                if (double.IsNaN(value))
                {
                    return -1;
                }

                return value;
            }

            return -1;
        }

        public void get_last_bid_ask_count()
        {
            clear_bid_ask_diff_cache();

            // The ask list's item count is used as the number of levels for both sides.
            int list_count = ask_list_box.Items.Count;
            for (uint i = 0; i < list_count; i++)
            {
                var bid_count = get_field_value(bid_count_filed_id[(int)i]);
                var bid_price = get_field_value(bid_price_filed_id[(int)i]);
                if (bid_count > 0 && bid_price > 0)
                {
                    // Builds price→volume from the values stored by the previous update. If two
                    // levels share a price, the later level's volume wins.
                    map_buy_price_to_volume[bid_price] = bid_count;
                }
            }

            for (uint i = 0; i < list_count; i++)
            {
                var ask_count = get_field_value(ask_count_filed_id[(int)i]);
                var ask_price = get_field_value(ask_price_filed_id[(int)i]);
                if (ask_count > 0 && ask_price > 0)
                {
                    map_sell_price_to_volume[ask_price] = ask_count;
                }
            }
        }

        public void calc_bid_sak_diff(Dictionary<Field, FieldValue> data, ref int count_find_failed)
        {
            int list_count = ask_list_box.Items.Count;
            for (int i = 0; i < list_count; i++)
            {
                FieldValue val0, val1;
                double last_one = 0;
                // A level is examined only when both its count and price are in this update;
                // otherwise it counts as a failed find.
                if (data.TryGetValue(bid_count_filed_id[i], out val0) && data.TryGetValue(bid_price_filed_id[i], out val1))
                {
                    // A level where both values are bad is skipped without counting as a failure.
                    if (val0.IsBad && val1.IsBad)
                    {
                        continue;
                    }
                    var volume = val0.ValueAs<double>();
                    var price = val1.ValueAs<double>();
                    if (map_id_to_rectanges.ContainsKey(bid_count_filed_id[i]))
                    {
                        // The marker ellipse is shown only for volume above 20000, on the Shenzhen
                        // A market, with the detail menu item checked and a real price. Its Tag
                        // holds the price whenever the volume threshold is met, even if the
                        // ellipse is hidden.
                        bool bigger = volume > 20000;
                        bool mark = security.Market.IsOneOf(Markets.ShenzhenStockA);

                        (map_id_to_rectanges[bid_count_filed_id[i]].Content as Ellipse).Visibility
                                     = bigger
                                     && mark && DetailMenuItem.IsChecked
                                     && !double.IsNaN(price) ?
                                     System.Windows.Visibility.Visible :
                                     System.Windows.Visibility.Hidden;
                        if(bigger && !double.IsNaN(price))
                        {
                            (map_id_to_rectanges[bid_count_filed_id[i]].Content as Ellipse).Tag = price;
                        }
                        else
                        {
                            (map_id_to_rectanges[bid_count_filed_id[i]].Content as Ellipse).Tag = null;
                        }
                    }
                    if (volume > 0 && price > 0)
                    {
                        // Matching is by price, not by level, so a price that moved to another
                        // level still compares with its old volume. Example: 10.50 had 300 and now
                        // has 450, so +150 is stored for this level and it is not counted as
                        // failed.
                        if (map_buy_price_to_volume.TryGetValue(price, out last_one) && last_one > 0)
                        {
                            var diff = volume - last_one;
                            // An unchanged volume, or a price with no earlier entry, falls through
                            // and counts as a failed find.
                            if (diff != 0)
                            {
                                map_buy_index_to_diff[i] = diff;
                                continue;
                            }
                        }
                    }
                    else
                    {
                        // A non-positive volume or price stores NaN, which later blanks the label;
                        // the level still counts as failed.
                        map_buy_index_to_diff[i] = double.NaN;
                    }
                }
                count_find_failed++;
            }

            for (int i = 0; i < list_count; i++)
            {
                FieldValue val0, val1;
                double last_one = 0;
                // Same steps for the ask side, writing to map_sell_index_to_diff.
                if (data.TryGetValue(ask_count_filed_id[i], out val0) && data.TryGetValue(ask_price_filed_id[i], out val1))
                {
                    if (val0.IsBad && val1.IsBad)
                    {
                        continue;
                    }
                    var volume = val0.ValueAs<double>();
                    var price = val1.ValueAs<double>();
                    if (map_id_to_rectanges.ContainsKey(ask_count_filed_id[i]))
                    {
                        Ellipse gg = ((map_id_to_rectanges[ask_count_filed_id[i]].Content as Ellipse));

                        bool bigger = volume > 20000;
                        bool mark = security.Market.IsOneOf(Markets.ShenzhenStockA);

                        gg.Visibility
                             = bigger
                             && mark && DetailMenuItem.IsChecked
                             && !double.IsNaN(price) ?
                             System.Windows.Visibility.Visible :
                             System.Windows.Visibility.Hidden;

                        if (bigger&& !double.IsNaN(price))
                        {
                            gg.Tag = price;
                        }
                        else
                        {
                            gg.Tag = null;
                        }
                    }
                    if (volume > 0 && price > 0)
                    {
                        if (map_sell_price_to_volume.TryGetValue(price, out last_one) && last_one > 0)
                        {
                            var diff = volume - last_one;
                            if (diff != 0)
                            {
                                map_sell_index_to_diff[i] = diff;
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

        public void update_bid_ask_diff(Dictionary<Field, FieldValue> data, int count_find_failed)
        {
            int list_count = ask_list_box.Items.Count;
            // Large-order mode is used after a code change or when every level on both sides
            // failed. Example: 10 levels with 20 failures shows each count label's show_price in
            // the diff column, or blank.
            if (m_is_change_code || (count_find_failed == list_count * 2))
            {
                // The flag is cleared here, so only the first update after a code change is forced
                // into this mode.
                m_is_change_code = false;

                for (uint i = 0; i < list_count; i++)
                {
                    label_with_layout lws;
                    if (map_id_to_label_struct.TryGetValue(bid_diff_filed_id[(int)i], out lws))
                    {
                        Label lb = lws.label;
                        if (lb != null)
                        {
                            label_with_layout lw1;
                            if (map_id_to_label_struct.TryGetValue(bid_count_filed_id[(int)i], out lw1) && !string.IsNullOrEmpty(lw1.show_price))
                            {
                                lb.Content = lw1.show_price;
                            }
                            else
                            {
                                lb.Content = "";
                            }
                        }
                    }
                }

                for (uint i = 0; i < list_count; i++)
                {
                    label_with_layout lws;
                    if (map_id_to_label_struct.TryGetValue(ask_diff_filed_id[(int)i], out lws))
                    {
                        Label lb = lws.label;
                        if (lb != null)
                        {
                            label_with_layout lw1;
                            if (map_id_to_label_struct.TryGetValue(ask_count_filed_id[(int)i], out lw1) && !string.IsNullOrEmpty(lw1.show_price))
                            {
                                lb.Content = lw1.show_price;
                            }
                            else
                            {
                                lb.Content = "";
                            }
                        }
                    }
                }
            }
            else if (map_buy_index_to_diff.Count != 0 || map_sell_index_to_diff.Count != 0)
            {
                for (int i = 0; i < list_count; i++)
                {
                    label_with_layout lws;
                    if (map_id_to_label_struct.TryGetValue(bid_diff_filed_id[i], out lws))
                    {
                        Label lb = lws.label;
                        double lastOne = 0;
                        if (map_buy_index_to_diff.TryGetValue(i, out lastOne))
                        {
                            LabelConfig lc = lws.config;
                            // A diff label without a config is left untouched even when a change
                            // exists.
                            if (lc != null)
                            {
                                // NaN marks a level whose volume or price was not positive; its
                                // diff label is blanked.
                                if (double.IsNaN(lastOne))
                                {
                                    lb.Content = string.Empty;
                                }
                                else
                                {
                                    string text = string.Empty;
                                    text = FieldTextConverter.Convert(security, bid_diff_filed_id[i], lastOne.ToString(), lc.ValueFormat, data.ConvertToObjectDic());
                                    // A positive change gets a "+" prefix and the rise brush; a
                                    // negative one keeps its sign and gets the fall brush.
                                    // Example: +150 is shown in the rise colour.
                                    if (lastOne > 0)
                                    {
                                        text = "+" + text;
                                    }
                                    lb.Content = text;
                                    lb.Foreground = lastOne > 0 ? rise_brush : fall_brush;
                                }
                            }
                        }
                        else
                        {
                            lb.Content = "";
                        }
                    }
                }

                for (int i = 0; i < list_count; i++)
                {
                    label_with_layout lws;
                    if (map_id_to_label_struct.TryGetValue(ask_diff_filed_id[i], out lws))
                    {
                        Label lb = lws.label;
                        double lastOne = 0;
                        if (map_sell_index_to_diff.TryGetValue(i, out lastOne))
                        {
                            LabelConfig lc = lws.config;
                            if (lc != null)
                            {
                                if (double.IsNaN(lastOne))
                                {
                                    lb.Content = string.Empty;
                                }
                                else
                                {
                                    string text = string.Empty;
                                    text = FieldTextConverter.Convert(security, ask_diff_filed_id[i], lastOne.ToString(), lc.ValueFormat, data.ConvertToObjectDic());
                                    if (lastOne > 0)
                                    {
                                        text = "+" + text;
                                    }
                                    lb.Content = text;
                                    lb.Foreground = lastOne > 0 ? rise_brush : fall_brush;
                                }
                            }
                        }
                        else
                        {
                            lb.Content = "";
                        }
                    }
                }
            }
        }

        public override void MarketChanged(string market)
        {
            // Reacts only to two-character market codes, and only when the security is valid.
            if (market.Length == 2 && !_security.IsBad)
            {
                // Restarts only when the code is found starting at index 1 of the security
                // market's string form. Example: market text "XAB" with code "AB" gives index 1
                // and restarts the feed.
                if ((_security.Market.ToString().IndexOf(market) == 1))
                {
                    RestartDataFeed();
                }
            }
        }
        #endregion bi_ask_calcs
    }
}
