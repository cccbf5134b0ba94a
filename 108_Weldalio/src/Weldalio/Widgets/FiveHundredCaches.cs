/*
 * Holds the buy and sell price levels of one security's order book and signals the UI when they
 * change. OnCacheReply swaps in a full snapshot and raises UpdateUIChanged. OnCachePush applies
 * deltas by price, drops levels under 50 in volume, re-sorts both lists and raises
 * UpdateUIPushChanged at most about every half second. The getters hand out filtered copies, and
 * all list work runs under one lock that is released before either event fires.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Widgets
{
    public class FiveHundredCaches
    {
        /// <summary>
        /// Single lock for both lists, taken by every public member that reads, replaces or edits
        /// them, so a push cannot interleave with a reply or a getter copy.
        /// </summary>
        private object _syc = new object();

        private List<Dictionary<Field, FieldValue>> _SellData = new List<Dictionary<Field, FieldValue>>();
        private List<Dictionary<Field, FieldValue>> _BuyData = new List<Dictionary<Field, FieldValue>>();

        public event UpdateUI UpdateUIChanged;

        public event pushUpdateUI UpdateUIPushChanged;

        public List<Dictionary<Field,FieldValue>> SellData
        {
            set
            {
                lock (_syc)
                    _SellData = value;
            }
            get
            {
                // Returns a new list holding only levels with positive volume; the dictionaries in
                // it are still the cached objects, so edits to them reach the cache.
                lock (_syc)
                    return _SellData.Where(it=>it[QuoteFields.transaction_volume].ValueAsInt32() > 0).ToList();
            }
        }

        public List<Dictionary<Field, FieldValue>> BuyData
        {
            set
            {
                lock (_syc)
                    _BuyData = value;

            }
            get
            {
                lock (_syc)
                    return _BuyData.Where(it => it[QuoteFields.transaction_volume].ValueAsInt32() > 0).ToList();
            }
        }

        /// <summary>
        /// Time of the last push notification, starting at construction; OnCachePush compares
        /// against it to throttle UpdateUIPushChanged.
        /// </summary>
        DateTime current = System.DateTime.Now;
        /// <summary>
        /// 请求回包
        /// </summary>
        /// <param name="reply_data"></param>
        public void OnCacheReply(BidAsk500RankReplyData reply_data)
        {
            lock (_syc)
            {
                ClearData();

                _SellData = reply_data.sell_data;
                // A sell level with a non-positive price becomes double.MaxValue and moves to the
                // end, where the ascending sort in OnCachePush would also put it; Find catches
                // only the first such level.
                var side_sell = this._SellData.Find(sub => sub[QuoteFields.latest].ValueAsDouble() <= 0);
                if (side_sell != null)
                {
                    side_sell[QuoteFields.latest] = new FieldValue(double.MaxValue);
                    this._SellData.Remove(side_sell);
                    this._SellData.Add(side_sell);
                }

                _BuyData = reply_data.buy_data;
                var side_buy = this._BuyData.Find(sub => sub[QuoteFields.latest].ValueAsDouble() <= 0);
                if (side_buy != null)
                {
                    // A buy level with a non-positive price becomes double.MinValue, so the
                    // descending sort in OnCachePush puts it last.
                    side_buy[QuoteFields.latest] = new FieldValue(double.MinValue);
                }
            }
            if (UpdateUIChanged != null)
                UpdateUIChanged();
        }

        /// <summary>
        /// 推送回包
        /// </summary>
        /// <param name="pushData"></param>
        /// <param name="code"></param>
        public void OnCachePush(BidAsk500RankPushData pushData, Security code)
        {
            lock (_syc)
            {
                // A push for any security other than the given one is logged and dropped without
                // touching the lists or raising an event.
                if (pushData.code != code)
                {
                    Logger.Debug("全速盘口 推送异步",true);
                    return;
                }
                // A full push rebuilds from empty lists; otherwise each entry is a delta applied
                // to the current lists.
                if (pushData.is_full)
                {
                    this._BuyData.Clear();
                    this._SellData.Clear();
                }
                foreach (var sub_data in pushData.data)
                {
                    int volclass = sub_data[QuoteFields.volclass].ValueAsInt32();
                    double arg_price = sub_data[QuoteFields.latest].ValueAsDouble();
                    int arg_volume = sub_data[QuoteFields.transaction_volume].ValueAsInt32();
                    // Bit 1 of volclass marks a buy level and bit 2 a sell level; bit 1 is tested
                    // first, so a value with both bits set, such as 3, is treated as buy.
                    if ((volclass & 1) != 0)
                    {
                        if (this._BuyData == null)
                        {
                            return;
                        }
                        // Non-positive buy prices are stored as double.MinValue in both the entry
                        // and the lookup key, so later pushes for that level match the same entry
                        // and it sorts last.
                        if (arg_price <= 0)
                        {
                            arg_price = double.MinValue;
                            sub_data[QuoteFields.latest] = new FieldValue(double.MinValue);
                        }
                        // Levels are matched by exact double equality of price.
                        var price_tag = this._BuyData.Find(sub => sub[QuoteFields.latest].ValueAsDouble() == arg_price);
                        if (price_tag != null)
                        {
                            // Volume under 50 removes the level. For example, an existing buy at
                            // 10.5 pushed with volume 30 is deleted, while volume 200 just
                            // replaces its transaction_volume.
                            if (arg_volume < 50)
                            {
                                this._BuyData.Remove(price_tag);
                            }
                            else
                            {
                                price_tag[QuoteFields.transaction_volume] = sub_data[QuoteFields.transaction_volume];
                            }
                        }
                        else
                        {
                            // A level that is not yet cached and has volume under 50 is not added
                            // at all.
                            if (arg_volume < 50)
                                continue;
                            this._BuyData.Add(sub_data);
                        }
                    }
                    else if ((volclass & 2) != 0)
                    {
                        if (this._SellData == null)
                        {
                            return;
                        }

                        // Same handling as the buy side, but non-positive prices become
                        // double.MaxValue so they end up last in the ascending sell list.
                        if (arg_price <= 0)
                        {
                            arg_price = double.MaxValue;
                            sub_data[QuoteFields.latest] = new FieldValue(double.MaxValue);
                        }
                        var price_tag = this._SellData.Find(sub => sub[QuoteFields.latest].ValueAsDouble() == arg_price);
                        if (price_tag != null)
                        {
                            if (arg_volume < 50)
                            {
                                this._SellData.Remove(price_tag);
                            }
                            else
                            {
                                price_tag[QuoteFields.transaction_volume] = sub_data[QuoteFields.transaction_volume];
                            }
                        }
                        else
                        {
                            if (arg_volume < 50)
                                continue;
                            this._SellData.Add(sub_data);
                        }
                    }
                }


                // Buy levels sort from highest price down, for example 10.6, 10.5, 10.4.
                this._BuyData.Sort((sub1, sub2) =>
                {
                    if (sub1[QuoteFields.latest].ValueAsDouble() > sub2[QuoteFields.latest].ValueAsDouble())
                        return -1;
                    else if (sub1[QuoteFields.latest].ValueAsDouble() == sub2[QuoteFields.latest].ValueAsDouble())
                        return 0;
                    else
                        return 1;
                });

                // Sell levels sort from lowest price up, the mirror of the buy order.
                this._SellData.Sort((sub1, sub2) =>
                {
                    if (sub1[QuoteFields.latest].ValueAsDouble() > sub2[QuoteFields.latest].ValueAsDouble())
                        return 1;
                    else if (sub1[QuoteFields.latest].ValueAsDouble() == sub2[QuoteFields.latest].ValueAsDouble())
                        return 0;
                    else
                        return -1;
                });

            }
            // The push event fires only when more than 0.5 s have passed since it last fired.
            // Pushes at 0.3 s and 0.6 s after it raise only the second, and a change skipped this
            // way is reported only with a later push.
            if ((System.DateTime.Now - current).TotalSeconds > 0.5)
            {
                current = System.DateTime.Now;
                if (UpdateUIPushChanged != null)
                {
                    UpdateUIPushChanged();
                }
            }

        }


        /// <summary>
        /// Empties both lists under the lock without raising either event.
        /// </summary>
        public void MarketChanged()
        {
            lock (_syc)
            {
                ClearData();
            }
        }

        /// <summary>
        /// Takes no lock itself; both callers already hold _syc.
        /// </summary>
        private void ClearData()
        {
            this._SellData.Clear();
            this._BuyData.Clear();
        }

        /// <summary>
        /// 更新主界面
        /// </summary>
        public delegate void UpdateUI();

        public delegate void pushUpdateUI();

    }
}
