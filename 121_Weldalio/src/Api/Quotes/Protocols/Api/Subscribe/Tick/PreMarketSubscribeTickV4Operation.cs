/*
 * Handles pre-market tick subscriptions. CreateInstance supplies a
 * TickPreMarketSubscribeParametersV4, and subscription changes are delegated to
 * TickParseHelper.ChangeSubscribeToServer, with this operation passed in. ParseData hands the
 * pre-parsed object back untouched.
 */
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Tick;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Core.Data;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Protocols;
using Weldalio.Serialization;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Tick
{
    internal class PreMarketSubscribeTickV4Operation : ISubscribeOperation
    {
        public async Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession, List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription serverSubscribe)
        {
            return await TickParseHelper.ChangeSubscribeToServer(dataSession, this, pushJobs, changedSubscription, serverSubscribe);
        }

        /// <summary>
        /// Returns true when any share key starts with the DataClassDefinition.Tick prefix; an
        /// empty key list, or keys of other classes, give false.
        /// </summary>
        public bool IsFilter(ISubscribe subscribe, DataPushKey key)
        {
            //分笔数据过滤
            if (key.ShareKeys.Any(c => c.StartsWith(DataClassDefinition.Tick)))
            {
                return true;
            }

            return false;
        }

        public ISubscribeDataBase ParseData(DataPushJob pushJob, ISubscribeDataBase prePaseData, DataResponse sourceData)
        {
            // Tick data needs no further step here, so the pre-parsed object is the result.
            return prePaseData;
        }

        public ISerializer CreateInstance()
        {
            return new TickPreMarketSubscribeParametersV4();
        }
    }
}
