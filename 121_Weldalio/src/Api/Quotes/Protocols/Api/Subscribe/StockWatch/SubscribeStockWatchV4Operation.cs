/*
 * Handles subscriptions to stock watch data. CreateInstance supplies a StockWatchSubscribeModelV4,
 * and subscription changes are delegated to StockWatchParseHelper, with this operation passed in.
 * ParseData returns the pre-parsed data unchanged, so no extra conversion is done here.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe.StockWatch;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Protocols;
using Weldalio.Serialization;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.StockWatch
{
    /// <summary>
    /// 现价迷你图订阅转换器
    /// </summary>
    /// 继承ISubscribeOperation接口
    internal class SubscribeStockWatchV4Operation : ISubscribeOperation
    {
        public ISerializer CreateInstance()
        {
            return new StockWatchSubscribeModelV4();
        }

        public async Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession, List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription serverSubscribe)
        {
            return await StockWatchParseHelper.ChangeSubscribeToServer(dataSession, this, pushJobs, changedSubscription, serverSubscribe);
        }

        /// <summary>
        /// Accepts a push when any of its share keys starts with the DataClassDefinition.StockWatch
        /// prefix; keys of other classes, or an empty key list, give false.
        /// </summary>
        public bool IsFilter(ISubscribe subscribe, DataPushKey key)
        {
            //现价迷你图数据过滤
            return key.ShareKeys.Any(c => c.StartsWith(DataClassDefinition.StockWatch));
        }

        public ISubscribeDataBase ParseData(DataPushJob pushJob, ISubscribeDataBase prePaseData, DataResponse sourceData)
        {
            return prePaseData;
        }
    }
}
