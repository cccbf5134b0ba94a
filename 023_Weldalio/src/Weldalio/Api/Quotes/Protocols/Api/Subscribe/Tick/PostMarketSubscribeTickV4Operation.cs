/*
 * Post-market tick subscription operation. It creates TickPostMarketSubscribeParametersV4 as its
 * request serializer and routes subscription changes through TickParseHelper with itself as the
 * operation. It matches pushes by the Tick prefix and returns parsed data as given.
 */
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Protocols;
using Weldalio.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Weldalio.Api.Quotes.Protocols.Api.Define.DataClassDefinition;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Tick
{
    class PostMarketSubscribeTickV4Operation : ISubscribeOperation
    {
        /// <summary>
        /// A new parameters object is built on each call.
        /// </summary>
        public ISerializer CreateInstance() => new Weldalio.Api.Quotes.DataModel.Protocols.V4.Tick.TickPostMarketSubscribeParametersV4();

        public async Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession, List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription serverSubscribe)
        {
            return await TickParseHelper.ChangeSubscribeToServer(dataSession, this, pushJobs, changedSubscription, serverSubscribe);
        }

        public bool IsFilter(ISubscribe subscribe, DataPushKey key)
        {
            // Matches when any shared key starts with the Tick prefix; an empty ShareKeys
            // collection yields false, and the subscribe argument is not read.
            if (key.ShareKeys.Any(a => a.StartsWith(Define.DataClassDefinition.Tick)))
            {
                return true;
            }

            return false;
        }

        public ISubscribeDataBase ParseData(DataPushJob pushJob, ISubscribeDataBase prePaseData, DataResponse sourceData)
        {
            // No post-market-specific post-processing.
            return prePaseData;
        }
    }
}
