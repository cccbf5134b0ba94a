/*
 * Client-side subscribe operation. It supplies a fresh StockWatchSubscribeRequest as the
 * deserialization target and hands subscription changes to MarketSubscriptionHelper. It keeps only
 * push keys with the KeyTwelve prefix and returns pre-parsed data unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.Parsing;
using Weldalio.Core.Protocols;
using Weldalio.Serialization;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Core.Interfaces.Interface.Models;
using RealtimeCalcFields;
using Snapshots;

namespace Dispatching
{
    /// <summary>
    /// 订阅操作(V2版本)
    /// </summary>
    class QuoteSubscribeOperation : ISubscribeOperation
    {
        /// <summary>
        /// 创建可用于实例化的对象.
        /// </summary>
        /// <returns></returns>
        public ISerializer CreateInstance()
        {
            // A new request object is created on every call, so callers never share an instance.
            return new StockWatchSubscribeRequest();
        }

        /// <summary>
        /// 增加或者更新订阅.
        /// </summary>
        /// <param name="dataSession"></param>
        /// <param name="pushJobs"></param>
        /// <param name="changedSubscription"></param>
        /// <param name="serverSubscribe"></param>
        /// <returns></returns>
        public async Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession, List<DataPushJob> pushJobs, DataSubscription changedSubscription,
            DataSubscription serverSubscribe)
        {
            // Passing this makes the helper act on behalf of this operation; the result is
            // whatever subscription the helper returns.
            return await MarketSubscriptionHelper.SubscribeMarketsAsync(dataSession, this, pushJobs, changedSubscription, serverSubscribe); //使用服务端的相同逻辑
        }

        /// <inheritdoc cref="ISubscribeOperation.IsFilter"/>
        public bool IsFilter(ISubscribe subscribe, DataPushKey key)
        {
            // True when at least one share key starts with the KeyTwelve prefix; a key with no
            // share keys gives false.
            return key.ShareKeys.Any(s => s.StartsWith(ResponseLookupKeys.KeyTwelve));
        }

        /// <inheritdoc cref="ISubscribeOperation.ParseData"/>
        public ISubscribeDataBase ParseData(DataPushJob pushJob, ISubscribeDataBase prePaseData, DataResponse sourceData)
        {
            // No further parsing happens: the already parsed data passes through and sourceData is
            // never read.
            return prePaseData;
        }
    }
}
