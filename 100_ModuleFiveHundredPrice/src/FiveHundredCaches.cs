/*
 * Keeps the buy and sell sides of an order book as lists of field dictionaries, one dictionary per
 * price level. A reply replaces both lists wholesale. Each push merges changed levels into the
 * lists, drops levels whose volume is under 50, and re-sorts buy from high to low and sell from
 * low to high. Every read, write and merge holds the same lock object. Each path raises its own
 * delegate while still inside that lock. MarketChanged empties both sides without raising either
 * delegate.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Quotes;
using Weldalio.Core;
using ReplyData = Weldalio.Sdk.ReplyData;

namespace Module.FiveHundredPrice
{
    public class FiveHundredCaches
    {
        public delegate void UpdateUI();
        /// <summary>
        /// Raised after OnCacheReply has stored a full reply, while the lock is still held; the
        /// lock is re-entrant, so a handler on the same thread can read SellData or BuyData without
        /// blocking.
        /// </summary>
        public UpdateUI UpdateUIChanged;

        public delegate void pushUpdateUI();
        /// <summary>
        /// Raised after OnCachePush has merged and sorted, also while the lock is held.
        /// </summary>
        public pushUpdateUI UpdateUIPushChanged;

        /// <summary>
        /// The getter returns the live list, not a copy: the lock covers only fetching or swapping
        /// the reference, and the same object is later edited in place by OnCachePush.
        /// </summary>
        public List<Dictionary<Field, FieldValue>> SellData
        {
            get
            {
                lock (_syc)
                {
                    return _SellData;
                }
            }
            set
            {
                lock (_syc)
                {
                    _SellData = value;
                }
            }
        }

        public List<Dictionary<Field, FieldValue>> BuyData
        {
            get 
            { 
                lock (_syc) 
                {
                    return _BuyData; 
                }
            }
            set 
            { 
                lock (_syc)
                {
                    _BuyData = value; 
                }
            }
        }

        private object _syc = new object();

        private List<Dictionary<Field, FieldValue>> _SellData = new List<Dictionary<Field, FieldValue>>();
        private List<Dictionary<Field, FieldValue>> _BuyData = new List<Dictionary<Field, FieldValue>>();
        
        public void OnCacheReply(Requestor requestor, ReplyData data)
        {
            lock (_syc)
            {
                // Empties the previous list objects before the swap, so a list obtained earlier
                // through SellData or BuyData ends up empty instead of keeping old levels.
                ClearData();
                Level2OrderNReplyData sub = data as Level2OrderNReplyData;

                // The reply's lists are stored by reference and become the lists that later pushes
                // edit.
                _SellData = sub.sell_data;
                _BuyData = sub.buy_data;

                // Copying the delegate to a local before the null check means it cannot turn null
                // between the check and the call.
                var changed = UpdateUIChanged;
                if (changed != null)
                {
                    changed();
                }
            }
        }

        public void OnCachePush(Subscriptor requestor, PushData data)
        {
            lock (_syc)
            { 
                Level2OrderNPushData pushData = data as Level2OrderNPushData;
                // A full push clears both sides first, so the items that follow rebuild the book
                // from nothing instead of merging into old levels.
                if ((data as Level2OrderNPushData).is_full)
                {
                    _BuyData.Clear();
                    _SellData.Clear();
                }
                
                foreach (var item in pushData.data)
                {
                    // A volclass of 1 routes the item to the buy side; any other value routes it
                    // to the sell side.
                    int volclass = item[QuoteField.volclass].ValueAs<int>();
                    double latest = item[QuoteField.latest].ValueAs<double>();
                    int transaction_volume = item[QuoteField.transaction_volume].ValueAs<int>();

                    if (volclass == 1)
                    {
                        // Levels are matched by exact double equality of latest. Example: buy
                        // holds 10.00 with volume 300. A push of 10.00 with 20 removes that level,
                        // and a push of 10.00 with 80 overwrites its volume. A new 10.05 with 80
                        // is added only because 80 is at least 50.
                        var temp = _BuyData.Find(sub => { return sub[QuoteField.latest].ValueAs<double>() == latest; });
                        if (temp != null)
                        {
                            if (transaction_volume < 50)
                            {
                                _BuyData.Remove(temp);
                            }
                            else
                            {
                                // Only the volume field is copied, so the other fields of the
                                // stored dictionary keep their first-received values.
                                temp[QuoteField.transaction_volume] = item[QuoteField.transaction_volume];
                            }
                        }
                        else 
                        {
                            if (transaction_volume >= 50)
                            {
                                _BuyData.Add(item);
                            }
                        }
                    }
                    else 
                    {
                        var temp = _SellData.Find(sub => { return sub[QuoteField.latest].ValueAs<double>() == latest; });
                        if (temp != null)
                        {
                            if (transaction_volume < 50)
                            {
                                _SellData.Remove(temp);
                            }
                            else
                            {
                                temp[QuoteField.transaction_volume] = item[QuoteField.transaction_volume];
                            }
                        }
                        else
                        {
                            if (transaction_volume >= 50)
                            {
                                _SellData.Add(item);
                            }
                        }
                    }
                }
                // Buy side is ordered highest price first, so the best bid sits at index 0, e.g.
                // 10.05, 10.00, 9.95.
                _BuyData.Sort((sub1, sub2) => 
                {
                    if (sub1[QuoteField.latest].ValueAs<double>() > sub2[QuoteField.latest].ValueAs<double>())
                    {
                        return -1;
                    }
                    else if (sub1[QuoteField.latest].ValueAs<double>() == sub2[QuoteField.latest].ValueAs<double>())
                    {
                        return 0;
                    }
                    else
                    {
                        return 1;
                    }
                });

                // Sell side is ordered lowest price first, so the best ask sits at index 0, e.g.
                // 10.10, 10.15, 10.20.
                _SellData.Sort((sub1, sub2) =>
                {
                    if (sub1[QuoteField.latest].ValueAs<double>() > sub2[QuoteField.latest].ValueAs<double>())
                    {
                        return 1;
                    }
                    else if (sub1[QuoteField.latest].ValueAs<double>() == sub2[QuoteField.latest].ValueAs<double>())
                    {
                        return 0;
                    }
                    else
                    {
                        return -1;
                    }
                });
                var changed = UpdateUIPushChanged;
                if (changed != null)
                {
                    changed();
                }
            }
        }

        /// <summary>
        /// Clears under the lock but raises neither delegate, so subscribers learn nothing until
        /// the next reply or push.
        /// </summary>
        public void MarketChanged()
        {
            lock (_syc)
            {
                ClearData();
            }
        }

        /// <summary>
        /// Takes no lock itself; callers must already hold _syc.
        /// </summary>
        private void ClearData()
        {
            _SellData.Clear();
            _BuyData.Clear();
        }
    }
}
