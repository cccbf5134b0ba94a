/*
 * Subscription operation for stock-watch pushes. It supplies StockWatchSubscribeModelV4 as the
 * request serializer and hands subscription changes to StockWatchParseHelper, passing itself as
 * the operation. A push key is accepted when one of its shared keys starts with the StockWatch
 * class prefix, and pre-parsed data is returned without further processing.
 */
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe.StockWatch;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Weldalio.Api.Quotes.Protocols.Api.Define.DataClassDefinition;
namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.StockWatch
{
    class SubscribeStockWatchV4Operation : ISubscribeOperation
    {
        /// <summary>
        /// Each call builds a new model, so callers never share one serializer instance.
        /// </summary>
        public ISerializer CreateInstance() => new StockWatchSubscribeModelV4();

        public async Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession, List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription serverSubscribe)
        {
            return await StockWatchParseHelper.ChangeSubscribeToServer(dataSession, this, pushJobs, changedSubscription, serverSubscribe);
        }
        public bool IsFilter(ISubscribe subscribe, DataPushKey key)
        {
            // The subscribe argument is ignored, and a key with no shared keys matches nothing.
            return key.ShareKeys.Any(a => a.StartsWith(Define.DataClassDefinition.StockWatch));
        }

        public Core.Interfaces.Interface.Models.ISubscribeDataBase ParseData(DataPushJob pushJob, Core.Interfaces.Interface.Models.ISubscribeDataBase prePaseData, DataResponse sourceData)
        {
            return prePaseData;
        }
    }
}
