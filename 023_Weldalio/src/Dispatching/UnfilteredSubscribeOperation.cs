/*
 * Subscription operation with no key filtering. It creates CodeSubscription serializers, hands
 * server subscription changes to RequestHelpers.SubscribeAsync, and returns pre-parsed data
 * unchanged.
 */
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Protocols;
using Weldalio.Serialization;
using PackLayouts;
using Snapshots;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dispatching
{
    internal class UnfilteredSubscribeOperation : ISubscribeOperation
    {
        public ISerializer CreateInstance() => new CodeSubscription();

        public async Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession, List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription serverSubscribe)
            => await RequestHelpers.SubscribeAsync(dataSession, this, pushJobs, changedSubscription, serverSubscribe);

        /// <summary>
        /// This is false for every subscribe and key regardless of ShareKeys, unlike the
        /// prefix-matching operations.
        /// </summary>
        public bool IsFilter(ISubscribe subscribe, DataPushKey key) => false;

        public ISubscribeDataBase ParseData(DataPushJob pushJob, ISubscribeDataBase prePaseData, DataResponse sourceData) => prePaseData;
    }
}
