/*
 * Works out which securities a session must snapshot-subscribe on the server, and fills in
 * calculated quote fields on pushed data. ChangeSubscribeToServer collects securities from the
 * push jobs and diffs the supported ones against the current server subscription. It compares the
 * unsupported ones with a per-session record kept in a static dictionary, then sends all resulting
 * sub-serializers in one slot request. That record is written only after a successful request,
 * which links calls made for the same session tag. ParseData later asks CalculatorCenter for any
 * calculator field that is missing from a subscribed security's pushed values.
 */
using Api.Quotes.OrdersLevel;
using App.Dispatchers;
using App.Parsing;
using App.Text;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Realtime;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.DataModel.Business;
using Weldalio.Serialization;
using Snapshots;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RealtimeCalcFields
{
    internal class RealtimeSubscribeOperation : ISubscribeRealtimeV4Operation, ISubscribeOperation
    {
        #region ISubscribeOperation

        public ISerializer CreateInstance()
        {
            return DataCenterService.Current.Resolve<IRealtimeSubscribeParametersV4>();
        }

        /// <summary>
        /// Only the All trade class is rewritten, and only for markets outside the USA group, where
        /// it becomes Intraday; every other value passes through unchanged.
        /// </summary>
        private string GetTradeClass(Security security, string tradeClass)
        {
            if (tradeClass == TradeClassDefinition.All && !MarketTypeExtension.IsOneOfUsa(security.Market))
            {
                tradeClass = TradeClassDefinition.Intraday;
            }
            return tradeClass;
        }

        public async Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession, List<DataPushJob> pushJobs,
            DataSubscription changedSubscription, DataSubscription serverSubscribe)
        {
            IRealtimeQuoteParameters subscribeParameters = CreateInstance() as IRealtimeQuoteParameters;

            #region locals

            var collectedSecurities = SubscriptionUtils.CollectSecurities(pushJobs, true);

            var securitiesInJobs = collectedSecurities.SupportedSecurities;
            var addPrepareSecurities = collectedSecurities.UnsupportedSecurities;

            // PreMarket is the fallback when the changed subscription carries no trade class.
            var tradeClass = TradeClassDefinition.PreMarket;
            if (changedSubscription.Subscribe is ITradeClassHolder tc)
            {
                tradeClass = tc.TradeClass;
            }

            var toChangeSecurities = SubscriptionUtils.DiffSecurities(serverSubscribe, securitiesInJobs);

            var securities = new QuoteSubscribeSerializer();

            var addSecs = new HashSet<Security>(toChangeSecurities.Securities);
            // Example: if the stored set is {A,B}, the unsupported set is now {B,C} and A is still
            // among the supported job securities, then C and A are added and B is not resent.
            if (_concurrentSubSecurities.TryGetValue(dataSession.TagString, out var concurrentSecurities))
            {
                addSecs.UnionWith(addPrepareSecurities.Except(concurrentSecurities));
                addSecs.UnionWith(concurrentSecurities.Except(addPrepareSecurities).Where(s => securitiesInJobs.Contains(s)));
            }
            else
            {
                // With no record for this session yet, every unsupported security is requested.
                addSecs.UnionWith(addPrepareSecurities);
            }


            foreach (var security in addSecs)
            {
                // The flag is true only for securities that are unsupported now, so A from the
                // example above is sent with false and C with true.
                var addSecsEnumerable = addPrepareSecurities.Contains(security);
                securities.SubSerializers.Add(FieldSelector.CreateSnapshotSubscription(security, ExtraLookupKeys.ExtraKeyOne, GetTradeClass(security, tradeClass), addSecsEnumerable));
            }

            // These securities are requested under the second extra key with the flag fixed to
            // false.
            foreach (var security in toChangeSecurities.ExceptSecurities)
            {
                //修改之前添加的品种数据，也只需要传tradeclass即可
                securities.SubSerializers.Add(FieldSelector.CreateSnapshotSubscription(security, ExtraLookupKeys.ExtraKeyTwo, GetTradeClass(security, tradeClass), false));
            }

            #endregion locals

            // The returned subscription lists all supported job securities, whether or not a
            // request is sent.
            subscribeParameters.Securities = securitiesInJobs;

            // No slot is requested when nothing needs to be added or changed.
            if (securities.SubSerializers.Any())
            {
                var serviceType = ServiceTypeV4.SnapshotSubscribe;
                var slot = await SubscriptionUtils.RequestSlotAsync(dataSession, securities, StringTable.Text162(), serviceType);
                // On a missing or bad slot, the old server subscription is returned and the
                // per-session record is left as it was, so the next call computes the same
                // difference again.
                if (slot == null || slot.IsBad)
                {
                    PackLogExtensions.LogSlotFailure(slot, StringTable.Text1347(), null);
                    return serverSubscribe;
                }
                
                _concurrentSubSecurities[dataSession.TagString] = addPrepareSecurities;
            }

            return new DataSubscriptionSlot
            {
                Subscribe = (ISubscribe)subscribeParameters
            };
        }

        #endregion ISubscribeOperation

        #region ISubscribeDataOperator

        /// <summary>
        /// Adds only fields that are absent from the pushed values and that CalculatorCenter
        /// recognises as calculator ids; values already present are never overwritten.
        /// </summary>
        private static void DealGetedDictionary(Security security,
            IDictionary<QuoteField, object> dictionary,
            List<QuoteField> calFields)
        {
            foreach (var qf in calFields)
            {
                if (!dictionary.ContainsKey(qf))
                {
                    if (CalculatorCenter.IsCalclatorId(qf))
                    {
                        object cal = CalculatorCenter.Calc(qf, security);
                        dictionary[qf] = cal;
                    }
                }
            }
        }

        /// <summary>
        /// A push is filtered when any of its share keys starts with the first response lookup key.
        /// </summary>
        public bool IsFilter(ISubscribe subscribe, DataPushKey key)
        {
            if (key.ShareKeys.Any(k => k.StartsWith(ResponseLookupKeys.KeyOne)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Changes the pre-parsed store in place and returns that same instance; data that is not a
        /// QuoteDataStore, or a subscription without securities or fields, is returned untouched.
        /// </summary>
        public ISubscribeDataBase ParseData(DataPushJob pushJob, ISubscribeDataBase prePaseData, DataResponse sourceData)
        {
            if (prePaseData is QuoteDataStore subscribePushData
                && pushJob.Subscription.Subscribe is ISecuritiesHolder securitiesFilter
                && securitiesFilter.Securities != null
                && pushJob.Subscription.Subscribe is IFieldsHolder fieldFilter && fieldFilter.Fields != null)
            {
                // The fields are copied to a list once and reused for every security.
                var fields = fieldFilter.Fields.ToList();

                foreach (var security in securitiesFilter.Securities)
                {
                    if (subscribePushData.Data.TryGetValue(security, out var dictionary))
                    {
                        DealGetedDictionary(security, dictionary, fields);
                    }
                }
            }
            return prePaseData;
        }

        #endregion ISubscribeDataOperator

        /// <summary>
        /// Static, so it is shared by all instances; it maps a session tag to the unsupported
        /// securities from that session's last successful request.
        /// </summary>
        private static ConcurrentDictionary<string, HashSet<Security>> _concurrentSubSecurities = new ConcurrentDictionary<string, HashSet<Security>>();
    }
}
