/*
 * Turns the markets wanted by a batch of push jobs into one subscribe request that sends only the
 * changes since the previous subscription. The markets of every job whose subscription holds
 * markets are unioned. When the previous subscription had markets, newly wanted markets are sent
 * with ExtraKeyOne and markets no longer wanted with ExtraKeyTwo; otherwise every market is sent
 * with ExtraKeyOne. A new subscription slot carrying the full market set is returned, or null if
 * the server request fails.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using App.Parsing;
using App.Text;
using Api.Quotes.OrdersLevel;


namespace Snapshots
{
    static class MarketSubscriptionHelper
    {
        internal static async Task<DataSubscription> SubscribeMarketsAsync(IDataSession ctx, ISubscribeOperation subscribeOperation, List<DataPushJob> list, DataSubscription subscription, DataSubscription previousSubscription)
        {
            // CreateInstance must return an IStockWatchMarketSubscribeModel; otherwise as yields
            // null and setting Markets below throws.
            var querySubscribe = subscribeOperation.CreateInstance() as IStockWatchMarketSubscribeModel;
            var allMarkets = new HashSet<Market>();



            foreach (var job in list)
            {
                switch (job.Subscription.Subscribe)
                {
                    case IMarketsHolder holder:
                        {
                            if (holder.Markets is not null)
                            {
                                allMarkets.UnionWith(holder.Markets);
                            }
                        }
                        break;
                }
            }


            IEnumerable<Market> differentMarkets = null;
            IEnumerable<Market> additionalMarkets = new List<Market>();

            if (previousSubscription is not null)
            {
                switch (previousSubscription.Subscribe)
                {
                    case IMarketsHolder holder:
                        {
                            if (holder.Markets is not null && holder.Markets.Any())
                            {
                                // Example: previous {A, B} and now {B, C} give differentMarkets
                                // {C} and additionalMarkets {A}. Both Except results are lazy and
                                // read the finished allMarkets set.
                                differentMarkets = allMarkets.Except(holder.Markets);
                                additionalMarkets = holder.Markets.Except(allMarkets);
                            }
                        }
                        break;
                }
            }
            // Without a usable previous market list, every wanted market is treated as new and
            // nothing is sent for removal.
            if (differentMarkets == null)
            {
                differentMarkets = allMarkets;
            }
            var dataStructure = new ExtHqSubscribeRequest();

            foreach (var item in differentMarkets)
            {
                dataStructure.Subscriptions.Add(CreateParentMarketSubscription(item, ExtraLookupKeys.ExtraKeyOne));
            }

            foreach (var item in additionalMarkets)
            {
                dataStructure.Subscriptions.Add(CreateParentMarketSubscription(item, ExtraLookupKeys.ExtraKeyTwo));
            }

            // The returned model holds every wanted market, not only the changed ones.
            querySubscribe.Markets = allMarkets;

            // When nothing changed, no request is sent and a new slot is still returned.
            if (dataStructure.Subscriptions.Any())
            {
                var result = await SubscriptionUtils.RequestSlotAsync(ctx, dataStructure, StringTable.GetString757(), ServiceTypeV4.HqQuotes);
                if (result == null || result.IsBad)
                {
                    PackLogExtensions.LogSlotFailure(result, StringTable.GetString758(), null);
                    // Returning null signals the failure to the caller after logging it.
                    return null;
                }

            }
            return new DataSubscriptionSlot() { Subscribe = (Weldalio.Api.Quotes.Protocols.Api.ISubscribe)querySubscribe };
        }

        public static GmsSubscribeRequest CreateParentMarketSubscription(Market market, string method)
        {
            // The request names the parent market's old id; Group is empty and the method key
            // decides whether it subscribes or the opposite, as chosen by the caller.
            var request = new SubscribeSecurityRequest() { Market = market.ParentOldId.ToString() };
            return new GmsSubscribeRequest() { Group = string.Empty, Method = method, ObjKey = CombineString(market, request.SubType), Obj = request };
        }

        static string CombineString(Market market, string subType)
        {
            return string.Format(StringTable.Text165(), market.ParentOldId, subType);
        }
    }
}
