/*
 * Same operation as the post-market variant except that CreateInstance builds a
 * PreMarketSubscription. Server changes still go through TickSubscriptions.SubscribeTicksAsync,
 * and ParseData passes pre-parsed data through. IsFilter uses the same share-key prefix test.
 */
using App.Parsing;
using RealtimeSubscriptions;
using Snapshots;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Protocols;
using Weldalio.Serialization;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Dispatching
{
    internal class FilteredSubscribeOperationAlt : ISubscribeOperation
    {
        public async Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession, List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription serverSubscribe)
            => await TickSubscriptions.SubscribeTicksAsync(dataSession, this, pushJobs, changedSubscription, serverSubscribe);

        public bool IsFilter(ISubscribe subscribe, DataPushKey key)
        {
            // Any share key starting with ResponseLookupKeys.KeyThree makes this true. No keys, or
            // none with that prefix, give false, whatever subscribe holds.
            if (key.ShareKeys.Any(l => l.StartsWith(ResponseLookupKeys.KeyThree)))
            {
                return true;
            }

            return false;
        }

        public ISubscribeDataBase ParseData(DataPushJob pushJob, ISubscribeDataBase prePaseData, DataResponse sourceData) => prePaseData;

        public ISerializer CreateInstance() => new PreMarketSubscription();
    }
}
