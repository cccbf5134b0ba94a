/*
 * Builds the server-side candle subscription for the securities of the given push jobs.
 * ChangeSubscribeToServer collects supported securities and diffs them against the current server
 * subscription. It then sends one slot request with a SubscribeHelpers.BuildRequest entry for each
 * security in the diff's Securities (ExtraKeyOne) and ExceptSecurities (ExtraKeyTwo). It returns a
 * DataSubscriptionSlot holding a fresh CandleSubscription with the full security list and the
 * candle parameters, or default when the request fails.
 */
using App.Dispatchers;
using App.Parsing;
using App.Text;
using RealtimeCalcFields;
using Snapshots;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Serialization;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Dispatching
{
    internal class PrefixFilteredSubscribeOperation : ISubscribeOperation
    {
        public ISerializer CreateInstance() => new CandleSubscription();

        public async Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession, List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription serverSubscribe)
        {
            var candleQuoteDataSubscription = new CandleSubscription();

            // securities is the complete set kept on the new subscription below, while
            // targetSecurities only decides which request items are sent.
            var securities = SubscriptionUtils.CollectSecurities(pushJobs, true).SupportedSecurities;
            var targetSecurities = SubscriptionUtils.DiffSecurities(serverSubscribe, securities);

            // merge subscribeItems

            var subscribeItems = new QuoteSubscribeSerializer();
            // Both loops add to one QuoteSubscribeSerializer, so the two diff lists go out
            // together in a single slot request with different method keys.
            foreach (var targetSecurity in targetSecurities.Securities)
            {
                subscribeItems.SubSerializers.Add(SubscribeHelpers.BuildRequest(targetSecurity, ExtraLookupKeys.ExtraKeyOne, changedSubscription.Subscribe));
            }

            foreach (var targetSecurity in targetSecurities.ExceptSecurities)
            {
                subscribeItems.SubSerializers.Add(SubscribeHelpers.BuildRequest(targetSecurity, ExtraLookupKeys.ExtraKeyTwo, changedSubscription.Subscribe));
            }

            candleQuoteDataSubscription.Securities = securities;
            // Candle parameters are copied only when the changed subscribe implements
            // ICandleQuoteParameters; otherwise the new subscription keeps its own defaults for
            // period, adjust type and fields.
            if (changedSubscription.Subscribe is ICandleQuoteParameters candleQuoteParameters)
            {
                candleQuoteDataSubscription.TimePeriod = candleQuoteParameters.TimePeriod;
                candleQuoteDataSubscription.AdjustTtype = candleQuoteParameters.AdjustTtype;
                candleQuoteDataSubscription.Fields = candleQuoteParameters.Fields;
                candleQuoteDataSubscription.IsExcludeAdjustVolume = candleQuoteParameters.IsExcludeAdjustVolume;
            }

            // An empty diff sends nothing but still returns a new subscription, so an unchanged
            // security set costs no server round trip.
            if (subscribeItems.SubSerializers.Any())
            {
                var subDataResponse = await SubscriptionUtils.RequestSlotAsync(dataSession, subscribeItems, StringTable.Text162(), ServiceTypeV4.Market);

                // A null or bad response is logged, and default (null, since DataSubscription is a
                // class) is returned instead of a subscription.
                if (subDataResponse is null || subDataResponse.IsBad)
                {
                    PackLogExtensions.LogSlotFailure(subDataResponse, StringTable.GetString760(), null);
                    return default;
                }
            }
            // The returned subscription replaces the server's whole state, which is why Securities
            // holds the full list and not just the diff.
            return new DataSubscriptionSlot
            {
                Subscribe = candleQuoteDataSubscription // 覆盖旧值
            };
        }

        /// <summary>
        /// Matches keys prefixed with ResponseLookupKeys.KeySix, the same DataClass value
        /// BuildRequest sets on every candle request.
        /// </summary>
        public bool IsFilter(ISubscribe subscribe, DataPushKey key) => key.ShareKeys.Any(l => l.StartsWith(ResponseLookupKeys.KeySix));

        public ISubscribeDataBase ParseData(DataPushJob pushJob, ISubscribeDataBase prePaseData, DataResponse sourceData) => prePaseData;
    }
}
