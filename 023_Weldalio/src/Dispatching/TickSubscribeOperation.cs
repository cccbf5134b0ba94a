/*
 * Builds and sends V1 tick subscriptions for a data session. ChangeSubscribeToServer receives the
 * push jobs still attached to a subscription. When none remain, it unsubscribes and resends the
 * server's subscription, or the changed one if there is none. Otherwise it merges every job's
 * securities into a fresh SubscribeQuoteParameter, wraps that in a DataSubscriptionV1 and sends
 * it. The session must be a DataSessionV1 and the changed subscription a DataSubscriptionV1, since
 * both are reached through as-casts.
 */
using App.Parsing;
using App.Text;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Serialization;
using Subscriptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Dispatching
{
    internal class TickSubscribeOperation : ISubscribeOperation
    {
        public ISerializer CreateInstance()
        {
            return new SubscribeQuoteParameter();
        }

        public async Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession, List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription serverSubscribe)
        {
            // For any other session type this is null, and the calls below then throw
            // NullReferenceException.
            var ds = dataSession as DataSessionV1;

            if (pushJobs == null || pushJobs.Count == 0)
            {
                // Whichever subscription is unsubscribed and sent is also the one returned.
                if (serverSubscribe != null)
                {
                    ds.UnSubscribeV1(serverSubscribe);
                    ds.SendPackAsync(serverSubscribe);
                    return serverSubscribe;
                }
                else
                {
                    ds.UnSubscribeV1(changedSubscription);
                    ds.SendPackAsync(changedSubscription);
                    return changedSubscription;
                }
            }
            else
            {
                var subscribe = CreateInstance();
                var sq = subscribe as ITickQuoteParameter;

                // The set drops securities shared by several jobs. For example, jobs holding {A,B}
                // and {B,C} give {A,B,C}. Jobs whose subscribe is not an ISecuritiesHolder, or
                // whose Securities is null, add nothing.
                var hs = new HashSet<Weldalio.Core.Security>();
                foreach (var item in pushJobs)
                {
                    if (!(item.Subscription.Subscribe is ISecuritiesHolder sh)) continue;
                    if (sh.Securities == null) continue;
                    hs.UnionWith(sh.Securities);
                }
                sq.Securities = hs;

                var subscriptionV1 = new DataSubscriptionV1 { Subscribe = (ISubscribe)sq };
                // The market comes from the changed subscription, so every merged security is sent
                // under that one market.
                String marketId = (changedSubscription as DataSubscriptionV1).SubscribeMarket.OldIdOrNewMarket;
                // With an empty set no parameter entry is written, but the subscription is still
                // sent.
                if (hs.Count > 0)
                {
                    var strPara = marketId + StringTable.GetString463() + string.Join(StringTable.Text345(), hs) + StringTable.GetString464();
                    subscriptionV1.ParameterDictionary[StringTable.GetString589()] = strPara;
                }

                var head = subscriptionV1.DataHead;
                // The group id replaces the whole OperCode only when its low byte is zero and
                // GetSubscribeGroupId finds one. For example, 0x0100 has low byte 0 and is
                // overwritten, while 0x0105 is kept.
                if ((head.OperCode & 0xff) == 0 && subscriptionV1.GetSubscribeGroupId(out var groupId))
                    head.OperCode = groupId;
                subscriptionV1.DataHead = head;

                ds.SendPackAsync(subscriptionV1);
                return subscriptionV1;
            }
        }

        public bool IsFilter(ISubscribe subscribe, DataPushKey key)
        {
            if (key.ShareKeys.Any(l => l.StartsWith(ResponseLookupKeys.KeyThree)))
            {
                return true;
            }
            return false;
        }

        public ISubscribeDataBase ParseData(DataPushJob pushJob, ISubscribeDataBase prePaseData, DataResponse sourceData)
        {
            return prePaseData;
        }
    }
}
