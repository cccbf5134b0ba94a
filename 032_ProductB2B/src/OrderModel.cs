/*
 * Keeps the state behind a buy/sell order form: prices, quantities, the broker's buyable or
 * sellable count and the estimated order amount for one security and account. Setting a property
 * starts the next request without awaiting it, so changes run along chains: Security fetches
 * prices, a price fetches the count the broker allows, that count and BidPercent give the order
 * quantity, and price with quantity gives the amount. Each async request records the values it was
 * sent with and drops its reply if any of them changed while it was in flight. Live quote pushes
 * keep the chosen price field current, and trade pushes clear the form and reload it.
 */
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Weldalio.Core.QuoteFields;
using static Weldalio.Sdk.NewProtocol;

namespace Product.B2B
{
    /// <summary>
    /// Derives from SubscribableTradeModel, which supplies Account, Trade, DataCenter and the trade
    /// push subscription this class overrides at the end.
    /// </summary>
    public class OrderModel : SubscribableTradeModel
    {
        /// <summary>
        /// Null means no percent is chosen and counts are entered by hand; NaN is the full-count
        /// value, the same as One_Hundred_Percent.
        /// </summary>
        private double? bidPercent;
        private TradeDirection tradeDirection = TradeDirection.Buy;

        /// <summary>
        /// NaN is the marker UpdateBidCountByPercent reads as "use the whole maximum count" instead
        /// of multiplying by a fraction.
        /// </summary>
        public readonly double One_Hundred_Percent = double.NaN;
        /// <summary>
        /// These three limits are the order quantity caps applied by GetMaxTradeCount, picked by
        /// which board the security belongs to.
        /// </summary>
        private int Max_Bid_SHSZ_Count = 1000000;
        private int Max_Bid_Cyb_Count = 300000; //创业板最大委托数量
        private int Max_Bid_Kcb_Count = 100000;

        /// <summary>
        /// BuyPrice and SalePrice are still null here, so both calls take their else branch and set
        /// the two amounts to null.
        /// </summary>
        public OrderModel()
        {
            UpdateBuyMoneyAsync();
            UpdateSaleMoneyAsync();
        }

        /// <summary>
        /// Only the side in use has its maximum count fetched, so changing direction must trigger
        /// the fetch for the new side.
        /// </summary>
        public TradeDirection TradeDirection
        {
            get
            {
                return tradeDirection;
            }
            set
            {
                if (tradeDirection == value)
                {
                    return;
                }
                tradeDirection = value;

                if (tradeDirection == TradeDirection.Buy)
                {
                    UpdateMaxBuyCountAsync();
                }
                else if(tradeDirection == TradeDirection.Sale)
                {
                    UpdateMaxSaleCountAsync();
                }

                NotifyPropertyChanged(nameof(TradeDirection));
            }
        }

        /// <summary>
        /// A new percent recomputes the quantity at once from whatever maximum count is already
        /// known.
        /// </summary>
        public double? BidPercent
        {
            get => bidPercent;
            set
            {
                if (bidPercent != value)
                {
                    bidPercent = value;
                    NotifyPropertyChanged(nameof(BidPercent));
                    UpdateBidCountByPercent();
                }
            }
        }

        /// <summary>
        /// Called when the percent or either maximum count changes; it does nothing until both the
        /// percent and the maximum for the current side are known, and it leaves the count
        /// unchanged in that case.
        /// </summary>
        public void UpdateBidCountByPercent()
        {
            if (TradeDirection == TradeDirection.Buy)
            {
                if (!MaxBuyCount.HasValue) return;
                if (!BidPercent.HasValue) return;

                // Example: MaxBuyCount 1234 with BidPercent 0.5 gives 617, rounded down to 600;
                // with BidPercent NaN the full 1234 is taken without rounding.
                var percentOfCount = double.IsNaN(BidPercent.Value) ? MaxBuyCount.Value : GetPercentOfMaxBid(MaxBuyCount.Value, BidPercent.Value);

                //买入数量小于100时， 不消除数量时的情况
                if (percentOfCount < 100)
                {
                    BuyCount = null;
                    return;
                }

                // The cap is applied after rounding, so a full NaN percent of 1,500,000 on an
                // ordinary security becomes 1,000,000.
                percentOfCount = GetMaxTradeCount(percentOfCount);

                BuyCount = percentOfCount;
            }
            else if (TradeDirection == TradeDirection.Sale)
            {
                if (!MaxSaleCount.HasValue) return;
                if (!BidPercent.HasValue) return;

                // Example: MaxSaleCount 150 with BidPercent 0.5 gives 75, which rounds down to 0,
                // so the branch below sets SaleCount to min(150, 100) = 100; with MaxSaleCount 60
                // it sets 60.
                var percentOfCount = double.IsNaN(BidPercent.Value) ? MaxSaleCount.Value : GetPercentOfMaxBid(MaxSaleCount.Value, BidPercent.Value);

                // Buying below 100 clears the count, but selling below 100 keeps a small count so
                // an odd lot still left in the holding can be sold.
                if (percentOfCount < 100)
                {
                    //如果小于 100 股， 按照 100 股来计算
                    SaleCount = Math.Min(MaxSaleCount.Value, 100);
                    return;
                }

                percentOfCount = GetMaxTradeCount(percentOfCount);

                SaleCount = percentOfCount;
            }
        }

        /// <summary>
        /// The checks run in order and stop at the first match: a count of 500,000 becomes 100,000
        /// for a security IsKCBSecurity reports, 300,000 for one IsCYBSecurity reports, and 500,000
        /// otherwise; counts at or under the matching cap pass unchanged.
        /// </summary>
        private int GetMaxTradeCount(int newCount)
        {
            if (newCount > Max_Bid_Kcb_Count && SecurityToBlock.instance.IsKCBSecurity(this.Security))
            {
                newCount = Max_Bid_Kcb_Count;
            }
            else if (newCount > Max_Bid_Cyb_Count && SecurityToBlock.instance.IsCYBSecurity(this.Security))
            {
                newCount = Max_Bid_Cyb_Count;
            }
            else if (newCount > Max_Bid_SHSZ_Count)
            {
                newCount = Max_Bid_SHSZ_Count;
            }

            return newCount;
        }

        /// <summary>
        /// Scales the count and truncates to a multiple of 100: 0.25 × 1999 = 499.75, cast to 499,
        /// then 499 / 100 * 100 = 400 by integer division.
        /// </summary>
        private int GetPercentOfMaxBid(int originalCount, double doubleValue)
        {
            return (int)(doubleValue * originalCount) / 100 * 100;
        }

        #region Builder TradeInfo Property

        private double? buyPrice;
        /// <summary>
        /// A buy price change refetches both the buyable count and the buy amount, since both
        /// depend on the price.
        /// </summary>
        public double? BuyPrice
        {
            get => buyPrice;
            set
            {
                if (buyPrice != value)
                {
                    buyPrice = value;
                    NotifyPropertyChanged(nameof(BuyPrice));
                    UpdateMaxBuyCountAsync();
                    UpdateBuyMoneyAsync();
                }
            }
        }

        private int? buyCount;
        /// <summary>
        /// Setting the count recomputes the amount; it is set by hand or by
        /// UpdateBidCountByPercent.
        /// </summary>
        public int? BuyCount
        {
            get => buyCount;
            set
            {
                if (buyCount != value)
                {
                    buyCount = value;
                    NotifyPropertyChanged(nameof(BuyCount));
                    UpdateBuyMoneyAsync();
                }
            }
        }

        /// <summary>
        /// Asks the broker for the reference amount of buying BuyCount at BuyPrice; without a
        /// usable security and both values the amount is cleared instead.
        /// </summary>
        private async Task UpdateBuyMoneyAsync()
        {
            if (Security.IsNullOrBad(this.Security) == false && BuyPrice.HasValue && BuyCount.HasValue)
            {
                var requestSecurity = Security;
                int? requestBuyCount = BuyCount;
                double? requestBuyPrice = BuyPrice;
                var response = await Trade.RequestBuyReferenceMoneyAsync(Account,
                                                        Security,
                                                        BuyCount.ToString(),
                                                        BuyPrice.ToString());
                
                // Without this check a slow reply for an older price or count could overwrite the
                // amount shown for the current one.
                if (requestSecurity != this.Security || requestBuyCount != BuyCount || requestBuyPrice != BuyPrice)
                {
                    //Security与BuyCount与BuyPrice 已经发生了变化
                    return;
                }

                ReferenceMoneyItem referenceMoney = new ReferenceMoneyItem(response);
                // A bad reply or a NaN amount keeps the previous BuyAmountMoney rather than
                // clearing it.
                if (referenceMoney.IsBad)
                {
                    return;
                }
                var buyMoney = referenceMoney.ReferenceMoney.ValueAsDouble();
                if (double.IsNaN(buyMoney) == false)
                {
                    BuyAmountMoney = buyMoney;
                }
            }
            else
            {
                BuyAmountMoney = null;
            }
        }

        private double? buyAmountMoney;
        public double? BuyAmountMoney
        {
            get => buyAmountMoney;
            set
            {
                if (buyAmountMoney != value)
                {
                    buyAmountMoney = value;
                    NotifyPropertyChanged(nameof(BuyAmountMoney));
                }
            }
        }

        /// <summary>
        /// The quote field that drives SalePrice; null means the price comes from
        /// RequestSecurityFields' ask or latest fallback and is not subscribed.
        /// </summary>
        private QuoteField salePriceField;
        public QuoteField SalePriceField
        {
            get => salePriceField;
            set
            {
                if (value != salePriceField)
                {
                    salePriceField = value;
                    NotifyPropertyChanged(nameof(SalePriceField));
                    SalePriceRequestAndSubscribeRealtimeField();
                }
            }
        }

        /// <summary>
        /// The live push job for the sell price field; it is replaced on each successful request
        /// and stopped when the field or security becomes unusable.
        /// </summary>
        private Weldalio.Core.Protocols.DataPushJob _SaleFieldSubscribe;

        /// <summary>
        /// Fetches the current value of the chosen field once, then subscribes to pushes for it, so
        /// the price is filled at once and kept live afterwards.
        /// </summary>
        private async Task SalePriceRequestAndSubscribeRealtimeField()
        {
            if (SalePriceField is null || Security.IsNullOrBad(this.Security))
            {
                //stop subscription
                _SaleFieldSubscribe?.Stop();
                // Writes the backing field directly, so no change notification or sell count and
                // amount refresh follows this clear.
                salePrice = null;
                return;
            }

            Weldalio.Core.Security requestSecurity = this.Security;
            QuoteField requestSalePriceField = SalePriceField;
            var dataResponse = await DataCenter.RequestRealtimeV2(new List<Security> { requestSecurity }, new List<QuoteField> { SalePriceField });
            // The security and field are checked right after the await. Any reply that arrives after
            // the user picked another security or field is ignored.
            if (requestSecurity != this.Security || requestSalePriceField != this.SalePriceField)
            {
                return;
            }
            var dict = new RealtimeReplyData(dataResponse);
            dataResponse.Reset();
            // An empty reply or one without this security clears the price and returns before
            // subscribing, so no new push job is made.
            if (dict.data.Count <= 0 || dict.data.ContainsKey(this.Security) == false)
            {
                SalePrice = null;
                return;
            }
            if (dict.data[this.Security].TryGetValue(SalePriceField, out object tradePrice) && double.IsNaN(tradePrice.ValueAsDouble()) == false)
            {
                SalePrice = tradePrice.ValueAsDouble();
            }
            else
            {
                SalePrice = null;
            }

            // Stopping the old job before making the new one keeps only one sell price
            // subscription alive.
            _SaleFieldSubscribe?.Stop();
            _SaleFieldSubscribe = DataCenter.SubscribeRealtimeV2(this.Security, new List<QuoteField> { SalePriceField });
            // Removing before adding keeps the handler attached exactly once, even if the same job
            // object is returned again.
            _SaleFieldSubscribe.Pushed -= SaleFieldSubscribe_Pushed;
            _SaleFieldSubscribe.Pushed += SaleFieldSubscribe_Pushed;
        }

        /// <summary>
        /// Starts at DateTime.MinValue, so the first push sees a very large elapsed time and is
        /// applied at once.
        /// </summary>
        private DateTime lastSalePriceUpdateTime;
        private double pendingSalePrice;
        private Weldalio.Core.Security pendingSalePriceSecurity;
        private QuoteField pendingSalePriceField;
        /// <summary>
        /// True while one deferred apply is waiting; later pushes in that window only overwrite
        /// pendingSalePrice, so the last value wins.
        /// </summary>
        private bool salePricePushPending;

        /// <summary>
        /// Runs after the delay and applies the held price only if the security and field are still
        /// the ones it was captured for; the pending flag is cleared either way so the next push
        /// can schedule again.
        /// </summary>
        private async Task ApplyPendingSalePriceAsync(int delayMs)
        {
            await Task.Delay(delayMs);
            salePricePushPending = false;
            if (pendingSalePriceSecurity == this.Security && pendingSalePriceField == SalePriceField)
            {
                SalePrice = pendingSalePrice;
                lastSalePriceUpdateTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Looks up this security's entry in the push and reads the chosen field; pushes without it
        /// are ignored.
        /// </summary>
        private void SaleFieldSubscribe_Pushed(DataPushJob pushJob, DataResponse data_response)
        {
            if (Security.IsNullOrBad(this.Security))
            {
                return;
            }
            // Pushes that arrive within 500 ms of the last applied sell price are held back, and the
            // latest one is applied once the 500 ms have passed. This throttles the broker recounts
            // that each SalePrice change triggers.
            var elapsed = (DateTime.Now - lastSalePriceUpdateTime).TotalMilliseconds;
            var subData = new GenericSubscribePushData(data_response as DataResponseV2).find_data_by_security(Security);
            if (subData != null && subData.TryGetValue(SalePriceField, out object value))
            {
                // A push also waits when one is already pending, even if 500 ms have passed, so a
                // newer value cannot be applied before the held one.
                if (elapsed < 500 || salePricePushPending)
                {
                    pendingSalePrice = value.ToString().ValueAsDouble();
                    pendingSalePriceSecurity = Security;
                    pendingSalePriceField = SalePriceField;
                    if (!salePricePushPending)
                    {
                        salePricePushPending = true;
                        // Example: 120 ms after the last update the delay is (int)(500 − 120) + 1
                        // = 381 ms. The task is not awaited, so this handler returns at once.
                        ApplyPendingSalePriceAsync((int)(500 - elapsed) + 1);
                    }
                    return;
                }
                SalePrice = value.ToString().ValueAsDouble();
                lastSalePriceUpdateTime = DateTime.Now;
            }
        }

        /// <summary>
        /// The quote field that drives BuyPrice; null means the bid or latest fallback in
        /// RequestSecurityFields sets it instead.
        /// </summary>
        private QuoteField _buyPriceField;
        public QuoteField BuyPriceField
        {
            get => _buyPriceField;
            set
            {
                if (value != _buyPriceField)
                {
                    _buyPriceField = value;
                    NotifyPropertyChanged(nameof(BuyPriceField));
                    BuyPriceRequestAndSubscribeRealtimeField();
                }
            }
        }

        private Weldalio.Core.Protocols.DataPushJob _BuyFieldSubscribe;
        /// <summary>
        /// Same pattern as the sell side: fetch the chosen field once, check the reply is still
        /// wanted, set BuyPrice, then replace the push subscription.
        /// </summary>
        private async Task BuyPriceRequestAndSubscribeRealtimeField()
        {
            if (BuyPriceField is null || Security.IsNullOrBad(this.Security))
            {
                //stop subscription
                _BuyFieldSubscribe?.Stop();
                buyPrice = null;
                return;
            }

            Weldalio.Core.Security requestSecurity = this.Security;
            QuoteField requestBuyPriceField = BuyPriceField;
            var dataResponse = await DataCenter.RequestRealtimeV2(new List<Security> { requestSecurity }, new List<QuoteField> { BuyPriceField });
            // Here the reply is read and reset before the staleness check, so a dropped reply has
            // still been consumed.
            RealtimeReplyData dict = new RealtimeReplyData(dataResponse);
            dataResponse.Reset();

            if (requestSecurity != this.Security || requestBuyPriceField != this.BuyPriceField)
            {
                return;
            }

            if (dict.data.Count <= 0 || dict.data.ContainsKey(this.Security) == false)
            {
                BuyPrice = null;
                return;
            }
            if (dict.data[this.Security].TryGetValue(BuyPriceField, out object tradePrice) && double.IsNaN(tradePrice.ValueAsDouble()) == false)
            {
                BuyPrice = tradePrice.ValueAsDouble();
            }
            else
            {
                BuyPrice = null;
            }

            _BuyFieldSubscribe?.Stop();
            _BuyFieldSubscribe = DataCenter.SubscribeRealtimeV2(this.Security, new List<QuoteField> { BuyPriceField });
            _BuyFieldSubscribe.Pushed -= BuyFieldSubscribe_Pushed;
            _BuyFieldSubscribe.Pushed += BuyFieldSubscribe_Pushed;
        }

        /// <summary>
        /// Fetches only the display name; a reply for a security that is no longer current is
        /// dropped.
        /// </summary>
        private async Task UpdateSecurityName()
        {
            if (Security.IsNullOrBad(this.Security))
            {
                return;
            }
            Weldalio.Core.Security requestSecurity = this.Security;
            var dataResponse = await DataCenter.RequestRealtimeV2(new List<Security> { requestSecurity }, new List<QuoteField> { security_name });

            if (requestSecurity != this.Security)
            {
                return;
            }

            var data = new RealtimeReplyData(dataResponse);
            dataResponse.Reset();
            if (data.data.Count <= 0 || data.data.ContainsKey(this.Security) == false)
            {
                return;
            }

            var dict = data.data[this.Security];
            SecurityName = dict[security_name].ValueAsString();
        }

        /// <summary>
        /// Buy pushes are throttled by this time alone: one arriving within 500 ms of the last
        /// applied buy price is dropped, with no deferred apply as on the sell side.
        /// </summary>
        System.DateTime lastBuyPriceUpdateTime;
        private void BuyFieldSubscribe_Pushed(DataPushJob pushJob, DataResponse data_response)
        {
            if (Security.IsNullOrBad(this.Security))
            {
                return;
            }
            if ((DateTime.Now - lastBuyPriceUpdateTime).TotalMilliseconds < 500)
            {
                return;
            }
            var subData = new GenericSubscribePushData(data_response as DataResponseV2).find_data_by_security(Security);
            if (subData != null && subData.TryGetValue(BuyPriceField, out object value))
            {
                BuyPrice = value.ToString().ValueAsDouble();
                lastBuyPriceUpdateTime = DateTime.Now;
            }
        }
        #endregion

        #region Sale TradeInfo Property

        private double? salePrice;
        /// <summary>
        /// A sell price change refreshes both the sell amount and, on the sell side, the sellable
        /// count.
        /// </summary>
        public double? SalePrice
        {
            get => salePrice;
            set
            {
                if (salePrice != value)
                {
                    salePrice = value;
                    NotifyPropertyChanged(nameof(SalePrice));
                    UpdateSaleMoneyAsync();
                    UpdateMaxSaleCountAsync();
                }
            }
        }

        private int? saleCount;
        public int? SaleCount
        {
            get => saleCount;
            set
            {
                if (saleCount != value)
                {
                    saleCount = value;
                    NotifyPropertyChanged(nameof(SaleCount));
                    UpdateSaleMoneyAsync();
                }
            }
        }

        /// <summary>
        /// Sell counterpart of UpdateBuyMoneyAsync, with the same staleness check and the same rule
        /// of keeping the old amount on a bad or NaN reply.
        /// </summary>
        private async Task UpdateSaleMoneyAsync()
        {
            if (Security.IsNullOrBad(this.Security) == false && SalePrice.HasValue && SaleCount.HasValue)
            {
                var requestSecurity = Security;
                int? requestSaleCount = SaleCount;
                double? requestSalePrice = SalePrice;
                var response = await Trade.RequestSellReferenceMoneyAsync(Account,
                                                         Security,
                                                         SaleCount.ToString(),
                                                         SalePrice.ToString());

                if (requestSecurity != this.Security || requestSaleCount != SaleCount || requestSalePrice != SalePrice)
                {
                    //Security与SaleCount与SalePrice 已经发生了变化
                    return;
                }

                ReferenceMoneyItem referenceMoney = new ReferenceMoneyItem(response);
                if (referenceMoney.IsBad)
                {
                    return;
                }
                var saleMoney = referenceMoney.ReferenceMoney.ValueAsDouble();
                if (double.IsNaN(saleMoney) == false)
                {
                    SaleAmountMoney = saleMoney;
                }
            }
            else
            {
                SaleAmountMoney = null;
            }
        }

        private double? saleAmountMoney;
        public double? SaleAmountMoney
        {
            get => saleAmountMoney;
            set
            {
                if (saleAmountMoney != value)
                {
                    saleAmountMoney = value;
                    NotifyPropertyChanged(nameof(SaleAmountMoney));
                }
            }
        }
        #endregion

        #region View Property
        /// <summary>
        /// Upper price limit from the upperlim quote, for display only; nothing in this class reads
        /// it.
        /// </summary>
        private double? raiseLimit;
        public double? RaiseLimit
        {
            get => raiseLimit;
            set
            {
                if (raiseLimit != value)
                {
                    raiseLimit = value;
                    NotifyPropertyChanged(nameof(RaiseLimit));
                }
            }
        }

        private double? fallLimit;
        public double? FallLimit
        {
            get => fallLimit;
            set
            {
                if (fallLimit != value)
                {
                    fallLimit = value;
                    NotifyPropertyChanged(nameof(FallLimit));
                }
            }
        }
       
        /// <summary>
        /// Asks the broker how many shares the account can buy at BuyPrice; a missing account,
        /// unusable security or null price leaves MaxBuyCount unchanged.
        /// </summary>
        private async Task UpdateMaxBuyCountAsync()
        {
            if (SecurityIsBadOrNoAccount())
            {
                return;
            }

            if (BuyPrice == null)
            {
                return;
            }

            // Skipped only on the sell side, so both Buy and None still fetch the buyable count.
            if (TradeDirection == TradeDirection.Sale)
            {
                return;
            }

            var requestSecurity = Security;
            double? requestBuyPrice = BuyPrice;
            var response = await Trade.RequestCouldBuyCountAsync(Account, Security, BuyPrice.ToString());
            
            if (requestSecurity != this.Security || requestBuyPrice != BuyPrice)
            {
                //Security与BuyPrice 已经发生了变化
                return;
            }

            // A reply with no count sets MaxBuyCount to null, after which UpdateBidCountByPercent
            // returns early and BuyCount keeps its last value.
            var maxCount = new OperationCountInfoItem(response).CanBidCount;
            if (maxCount.HasValue)
            {
                MaxBuyCount = maxCount.Value;
            }
            else
            {
                MaxBuyCount = null;
            }
        }

        /// <summary>
        /// Mirror of UpdateMaxBuyCountAsync for the sellable count; it skips only when the
        /// direction is Buy.
        /// </summary>
        private async Task UpdateMaxSaleCountAsync()
        {
            if (SecurityIsBadOrNoAccount())
            {
                return;
            }

            if (SalePrice == null)
            {
                return;
            }

            if (TradeDirection == TradeDirection.Buy)
            {
                return;
            }

            var requestSecurity = Security;
            double? requestSalePrice = SalePrice;
            var response = await Trade.RequestCouldSellCountAsync(Account, Security, SalePrice.ToString());

            if (requestSecurity != this.Security || requestSalePrice != SalePrice)
            {
                //Security与SalePrice 已经发生了变化
                return;
            }

            var maxCount = new OperationCountInfoItem(response).CanBidCount;
            if (maxCount.HasValue)
            {
                MaxSaleCount = maxCount.Value;
            }
            else
            {
                MaxSaleCount = null;
            }
        }

        /// <summary>
        /// Both broker count requests need an account, while quote requests only need a security.
        /// </summary>
        private bool SecurityIsBadOrNoAccount()
        {
            return Security.IsNullOrBad(this.Security) ||
                    string.IsNullOrWhiteSpace(Account);
        }

        private int? maxBuyCount;
        /// <summary>
        /// A new maximum recomputes the quantity when a percent is chosen, which continues to the
        /// buy amount.
        /// </summary>
        public int? MaxBuyCount
        {
            get => maxBuyCount;
            set
            {
                if (maxBuyCount != value)
                {
                    maxBuyCount = value;
                    NotifyPropertyChanged(nameof(MaxBuyCount));
                    UpdateBidCountByPercent();
                }
            }
        }

        private int? maxSaleCount;
        public int? MaxSaleCount
        {
            get => maxSaleCount;
            set
            {
                if (maxSaleCount != value)
                {
                    maxSaleCount = value;
                    NotifyPropertyChanged(nameof(MaxSaleCount));
                    UpdateBidCountByPercent();
                }
            }
        }
        #endregion

        #region Stocks Other Field

        private string securityName;

        public string SecurityName
        {
            get => securityName;
            set
            {
                if (securityName != value)
                {
                    securityName = value;
                    NotifyPropertyChanged(nameof(SecurityName));
                }
            }
        }

        private Security security = Security.BadSecurity;
        /// <summary>
        /// Changing the security starts every dependent request at once: limits and default prices,
        /// the two subscribed price fields and the name. None is awaited, so replies can arrive in
        /// any order.
        /// </summary>
        public Weldalio.Core.Security Security
        {
            get => security;
            set
            {
                //process null
                if (this.security == null || security != value)
                {
                    security = value;
                    NotifyPropertyChanged(nameof(Security));

                    // This request only fills prices whose field is null, so it does not race the
                    // two field requests that follow for the same price.
                    RequestSecurityFields();
                    SalePriceRequestAndSubscribeRealtimeField();
                    BuyPriceRequestAndSubscribeRealtimeField();
                    UpdateSecurityName();
                    // Hand-entered counts belong to the old security and are cleared; with a
                    // percent chosen they are left to be recomputed when the new maximum counts
                    // arrive.
                    ClearCountIfNotPercentSelected();
                }
            }
        }

        /// <summary>
        /// Quotes fetched for each security: price limits, latest price, and best bid and ask used
        /// as default buy and sell prices.
        /// </summary>
        private readonly Weldalio.Core.QuoteField[] stocksFields = new QuoteField[] { upperlim, lowerlim, latest, bid_price_1, ask_price_1 };

        private void ClearCountIfNotPercentSelected()
        {
            if (BidPercent is null)
            {
                BuyCount = null;
                SaleCount = null;
            }
        }

        /// <summary>
        /// Clearing the prices through their setters also clears both amounts; the names and price
        /// fields are kept so the reload can use them.
        /// </summary>
        private void ViewDataClear()
        {
            BuyPrice = null;
            SalePrice = null;
            MaxSaleCount = null;
            MaxBuyCount = null;
            SaleAmountMoney = null;
            BuyAmountMoney = null;
        }

        /// <summary>
        /// Routes a picked quote field to the side now shown; None ignores it and any other
        /// direction value throws.
        /// </summary>
        public void SetRequestField(QuoteField field)
        {
            switch (this.TradeDirection)
            {
                case TradeDirection.Sale:
                    SalePriceField = field;
                    break;
                case TradeDirection.Buy:
                    BuyPriceField = field;
                    break;
                case TradeDirection.None:
                    break;
                default:
                    throw new Exception("Buy sale price type error");
            }
        }

        /// <summary>
        /// Sets the limit fields and, for each side with no chosen price field, a default price:
        /// best bid then latest for buying, best ask then latest for selling, skipping NaN values.
        /// </summary>
        public async Task RequestSecurityFields()
        {
            if (Security.IsNullOrBad(Security))
            {
                return;
            }

            var requestSecurity = Security;

            var response = await DataCenter.RequestRealtimeV2(requestSecurity, stocksFields);
            var data = new RealtimeReplyData(response, new[] { total_stock_count_in_current_kind });
            if (data.data.TryGetValue(Security, out var dict))
            {
                if (dict.TryGetValue(upperlim, out var value))
                {
                    RaiseLimit = (double)value;
                }
                if (dict.TryGetValue(lowerlim, out value))
                {
                    FallLimit = (double)value;
                }

                if (BuyPriceField == null)
                {
                    if (dict.TryGetValue(bid_price_1, out value) && double.IsNaN((double)value) == false)
                    {
                        BuyPrice = (double)value;
                    }
                    else if (dict.TryGetValue(latest, out value) && double.IsNaN((double)value) == false)
                    {
                        BuyPrice = (double)value;
                    }
                }

                if (SalePriceField == null)
                {
                    if (dict.TryGetValue(ask_price_1, out value) && double.IsNaN((double)value) == false)
                    {
                        SalePrice = (double)value;
                    }
                    else if (dict.TryGetValue(latest, out value) && double.IsNaN((double)value) == false)
                    {
                        SalePrice = (double)value;
                    }
                }
            }
        }

        #endregion


        /// <summary>
        /// Trade push keys this model subscribes to; any push on them reloads the form through
        /// SubscribeReplyHandler.
        /// </summary>
        protected override string[] SubscribeShareKeys => new string[] { "dxcl", "cjts", "wtsuccess" ,"zjupdate" };

        /// <summary>
        /// The reload is started without awaiting, so the handler returns before the new data
        /// arrives.
        /// </summary>
        protected override void SubscribeReplyHandler(IntradeDataPushJob pushJob, IntradeResponse data_response)
        {
            ClearAndRequestNewDataAsync();
        }

        /// <summary>
        /// Order matters: the clear comes first so stale values are not shown, the default prices
        /// come next, and the subscribed fields are re-requested last so they override those
        /// defaults.
        /// </summary>
        public async Task ClearAndRequestNewDataAsync()
        {
            ViewDataClear();
            await RequestSecurityFields();
            if (SalePriceField != null) await SalePriceRequestAndSubscribeRealtimeField();
            if (BuyPriceField != null) await BuyPriceRequestAndSubscribeRealtimeField();
        }
    }
}
