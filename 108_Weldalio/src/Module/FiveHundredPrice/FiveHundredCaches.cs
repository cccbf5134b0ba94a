/*
 * Holds the buy and sell order-level rows for one view and keeps them current. OnCacheReply
 * replaces both lists with a snapshot, OnCachePush merges full or incremental pushes and re-sorts,
 * and MarketChanged empties both lists. All three change the lists under the single _syc lock, and
 * the two delegates tell the UI which kind of update just finished. Each row is a field dictionary
 * keyed by QuoteFields, and rows are matched between updates by their exact latest value.
 */
using Weldalio.Core;
using Weldalio.Sdk.Utils;
using System;
using System.Collections.Generic;

namespace Module.FiveHundredPrice
{
    public class FiveHundredCaches
    {
        /// <summary>
        /// Guards both lists and the swapping of them; the property getters hold it only while
        /// handing out the list reference.
        /// </summary>
        private object _syc = new object();

        private List<Dictionary<Field, FieldValue>> _SellData = new List<Dictionary<Field, FieldValue>>();

        

        /// <summary>
        /// Raised at the end of OnCacheReply, after both lists have been replaced by the reply's
        /// lists.
        /// </summary>
        public delegate void UpdateUI();
        public UpdateUI UpdateUIChanged;

        /// <summary>
        /// Raised at the end of OnCachePush, once merging and sorting are done; MarketChanged
        /// raises neither delegate.
        /// </summary>
        public delegate void pushUpdateUI();
        public pushUpdateUI UpdateUIPushChanged;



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

        private List<Dictionary<Field, FieldValue>> _BuyData = new List<Dictionary<Field, FieldValue>>();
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

        public FiveHundredCaches()
        {

        }

        public void OnCacheReply(BidAsk500RankReplyData reply_data)
        {
            lock (_syc)
            {
                // Clearing first empties the old lists in place, so a reference obtained earlier
                // from SellData or BuyData ends up empty. The reply's lists are then used directly
                // as the new lists, not copied.
                ClearData();
                _SellData = reply_data.sell_data;
                _BuyData = reply_data.buy_data;

                // Handlers run on this thread while _syc is still held; the lock is reentrant, so
                // they may read SellData and BuyData.
                if (UpdateUIChanged != null)
                {
                    UpdateUIChanged();
                }
            }
        }

        public void OnCachePush(BidAsk500RankPushData pushData)
        {
            
            lock (_syc)
            {
                // A full push discards every current row, so the loop rebuilds both sides from
                // this push alone.
                if (pushData.is_full)
                {
                    _BuyData.Clear();
                    _SellData.Clear();
                }
                foreach (var temi in pushData.data)
                {
                    Int32 volclass = temi[QuoteFields.volclass].ValueAsInt32();
                    double BuyAdLatest = temi[QuoteFields.latest].ValueAsDouble();
                    Int32 transaction_volume = temi[QuoteFields.transaction_volume].ValueAsInt32();
                    // Bit 1 of volclass selects the buy side and bit 2 the sell side; when both
                    // are set (volclass 3), only the buy branch runs.
                    if ((volclass & 1) != 0)
                    {
                        // A matching row with volume below 50 is removed; otherwise only its
                        // volume is overwritten. An unmatched row is added only at 50 or more. For
                        // example, an existing buy row at 10.50 that receives volume 30 is
                        // dropped, while volume 80 replaces its old volume.
                        Dictionary<Field, FieldValue> tem = _BuyData.Find(sub => sub[QuoteFields.latest].ValueAsDouble() == BuyAdLatest);
                        if (tem != null)
                        {
                            if (transaction_volume < 50)
                            {
                                _BuyData.Remove(tem);
                            }
                            else
                            {
                                tem[QuoteFields.transaction_volume] = temi[QuoteFields.transaction_volume];
                            }
                        }
                        else if (transaction_volume >= 50)
                        {
                            _BuyData.Add(temi);
                        }
                    }
                    else if ((volclass & 2) != 0)
                    {
                        if (_SellData == null)
                        {
                            return;
                        }
                        Dictionary<Field, FieldValue> tem = _SellData.Find(sub => sub[QuoteFields.latest].ValueAsDouble() == BuyAdLatest);
                        if (tem != null)
                        {
                            if (transaction_volume < 50)
                            {
                                _SellData.Remove(tem);
                            }
                            else
                            {
                                tem[QuoteFields.transaction_volume] = temi[QuoteFields.transaction_volume];
                            }
                        }
                        else if (transaction_volume >= 50)
                        {
                            _SellData.Add(temi);
                        }
                    }
                    
                }
                // Buy rows end up highest price first: 10.3, 10.1, 10.2 sort to 10.3, 10.2, 10.1.
                _BuyData.Sort((sub1, sub2) =>
                {
                    if (sub1[QuoteFields.latest].ValueAsDouble() > sub2[QuoteFields.latest].ValueAsDouble())
                    {
                        return -1;
                    }
                    else if (sub1[QuoteFields.latest].ValueAsDouble() == sub2[QuoteFields.latest].ValueAsDouble())
                    {
                        return 0;
                    }
                    return 1;
                });

                // Sell rows end up lowest price first, the reverse of the buy ordering.
                _SellData.Sort((sub1, sub2) =>
                {
                    if (sub1[QuoteFields.latest].ValueAsDouble() > sub2[QuoteFields.latest].ValueAsDouble())
                    {
                        return 1;
                    }
                    else if (sub1[QuoteFields.latest].ValueAsDouble() == sub2[QuoteFields.latest].ValueAsDouble())
                    {
                        return 0;
                    }
                    return -1;
                });

                

                if (UpdateUIPushChanged != null)
                {
                    UpdateUIPushChanged();
                }
            }
        }

        /// <summary>
        /// Empties both sides on a market switch without raising either update delegate.
        /// </summary>
        public void MarketChanged()
        {
            lock (_syc)
            {
                ClearData();
            }
        }

        private void ClearData()
        {
            _SellData.Clear();
            _BuyData.Clear();
        }
    }
}
