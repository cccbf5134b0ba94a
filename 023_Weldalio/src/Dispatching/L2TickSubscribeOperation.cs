/*
 * Supplies the subscribe-operation hooks for L2 tick subscriptions. It creates an
 * IntradaySubscription as the serializer and hands server subscription changes to
 * TickSubscriptions.SubscribeTicksAsync, passing itself along. It treats a push key as matching
 * when any of its share keys starts with ResponseLookupKeys.KeyThree.
 */
using App.Parsing;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Protocols;
using Weldalio.Serialization;
using RealtimeSubscriptions;
using Snapshots;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Dispatching
{
    internal class L2TickSubscribeOperation : ISubscribeOperation
    {
        public ISerializer CreateInstance()
        {
            return new IntradaySubscription();
        }

        public async Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession,
            List<DataPushJob> pushJobs, DataSubscription changedSubscription,
            DataSubscription serverSubscribe)
        {
            // The result of the shared tick routine is returned as is.
            return await TickSubscriptions.SubscribeTicksAsync(dataSession, this, pushJobs, changedSubscription, serverSubscribe);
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
            // No parsing happens here: whatever the earlier stage produced, null included, is
            // returned unchanged.
            return prePaseData;
        }
    }
}
