/*
 * Handles trend (time-share) subscriptions and data. CopyFieldValue fills in a missing quote field
 * on every row of received trend data by copying another field. SubscribeTrendsAsync follows the
 * same steps as the tick subscription: it merges the push-job securities, chooses the trade class,
 * requests the difference against the child subscription in one batch, and returns the trend
 * parameters, or null if the slot fails.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Api.Quotes.OrdersLevel;
using App.Parsing;
using App.Text;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Serialization;

#endregion

namespace Snapshots {
    internal static class TrendSubscriptions {
        /// <summary>
        /// This only fills gaps and never overwrites. A row holding fromField=5 and no toField gets
        /// toField=5; a row that already has toField keeps its value; a row without fromField stays
        /// unchanged. Null Data leaves everything as it was.
        /// </summary>
        internal static void CopyFieldValue(this TrendSubScribeData trendData, QuoteField toField, QuoteField fromField) {
            if(trendData.Data is null) {
                return;
            }
            foreach(var data in trendData.Data) {
                data.Value.ForEach(baseQuote => {
                    if(!baseQuote.ContainsKey(toField) && baseQuote.TryGetValue(fromField, out var value)) {
                        baseQuote[toField] = value;
                    }
                            }
                        );
            }
        }

        internal static async Task<DataSubscription> SubscribeTrendsAsync(
            IDataSession dataSession, ISubscribeOperation dataCommand, List<DataPushJob> basePushJobs,
            DataSubscription parentSubscription, DataSubscription? childSubscription) {
            var baseQuoteParams = dataCommand.CreateInstance();
            // CreateInstance must return an ITrendQuotePamameters, since the assignment further
            // down dereferences the result with the null-forgiving operator.
            var trendQuoteParams = baseQuoteParams as ITrendQuotePamameters;
            var securities = new HashSet<Security>();

            foreach(var job in basePushJobs) {
                var currentPushJob = job.Subscription.Subscribe;
                if(currentPushJob is ISecuritiesHolder securitiesHolder) {
                    if(securitiesHolder.Securities is { })
                        securities.UnionWith(securitiesHolder.Securities);
                }
            }

            var tradeClass = TradeClassDefinition.Intraday;

            // injecting Quote TradeClass
            var quoteModel = parentSubscription.Subscribe;
            if(quoteModel is ITradeClassHolder subscribeTradeClassHolder) {
                tradeClass = subscribeTradeClassHolder.TradeClass;
            }


            IEnumerable<Security> needAddSecurities = securities;
            var addSecurities = new List<Security>();

            // The split matches the tick path: securities only in the push jobs go under
            // ExtraKeyOne, securities only in the child go under ExtraKeyTwo, and securities in
            // both are skipped. needAddSecurities is a lazy Except that runs in the loop below.
            if(childSubscription is { }) {
                var addItem = childSubscription.Subscribe;
                if(addItem is ISecuritiesHolder securitiesHolder
                   && securitiesHolder.Securities is { }
                   && securitiesHolder.Securities.Any()) {
                    needAddSecurities = securities.Except(securitiesHolder.Securities);
                    addSecurities = securitiesHolder.Securities.Except(securities).ToList();
                }
            }

            var historyCountAll = new App.Dispatchers.QuoteSubscribeSerializer();
            foreach(var sec in needAddSecurities) {
                historyCountAll.SubSerializers.Add(BuildTrendSubscribeRequest(sec, ExtraLookupKeys.ExtraKeyOne, tradeClass));
            }

            foreach(var sec in addSecurities)
                historyCountAll.SubSerializers.Add(BuildTrendSubscribeRequest(sec, ExtraLookupKeys.ExtraKeyTwo, tradeClass));

            // Only the push-job securities are stored, not the child's additions.
            trendQuoteParams!.Securities = securities;
            // An empty batch skips the network request and still returns the subscription.
            if(historyCountAll.SubSerializers.Any()) {
                var responseSlot = await SubscriptionUtils.RequestSlotAsync(dataSession, historyCountAll,
                    StringTable.Text162(), (ServiceTypeV4)51);
                // A failed slot is logged with its own trend message and the method returns null.
                if(responseSlot is null || responseSlot.IsBad) {
                    PackLogExtensions.LogSlotFailure(responseSlot, StringTable.GetString760(), null);
                    return null;
                }
            }

            return new DataSubscriptionSlot { Subscribe = (Weldalio.Api.Quotes.Protocols.Api.ISubscribe)trendQuoteParams };
        }

        /// <summary>
        /// Unlike the tick request, this one uses the KeySix data class and a trend payload type.
        /// </summary>
        public static GmsSubscribeRequest BuildTrendSubscribeRequest(Security security, string streamingMode, string tradeClass) {
            var mode = new TrendSecurityScribeMode {
                Market = security.Market.OldIdOrNewMarket, Code = security.Code.ToString(), DataClass = ResponseLookupKeys.KeySix,
                TradeClass = tradeClass
            };
            return new GmsSubscribeRequest {
                Group  = security.Market.ParentMarket.OldIdOrNewMarket,
                Method = streamingMode,
                ObjKey = GetTrendSubscribeKey(security, tradeClass),
                Obj    = mode
            };
        }

        /// <summary>
        /// Unlike the tick key, the market part here comes from the parent market's
        /// OldIdOrNewMarket, and the format string is taken from a different table entry.
        /// </summary>
        private static string GetTrendSubscribeKey(Security security, string tradeClass) =>
            string.Format(StringTable.Text166(), security.Market.ParentMarket.OldIdOrNewMarket, security.Code, ResponseLookupKeys.KeySix, tradeClass);
    }
}
