/*
 * Legacy V2 tick dispatcher that subscribes trade history for the requested security's actual
 * security and keeps only rows whose volclass is 8.
 */
using System.Collections.Generic;
using Dispatching;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;

namespace LegacyTickDispatchers
{
    internal class PreMarketTickDispatcher : TickDispatcherBase
    {
        public PreMarketTickDispatcher()
        {
            OwenerUId = ApiGuids.SubscribePreMarketTick;
            // True makes BuildSubscribeData compare the pushed code with the actual security, the
            // same security CreatePushJob opens the job on.
            SetUseActualSecurity(true);
        }

        protected override DataPushJob CreatePushJob(DataCenter dataCenter, Security security, List<QuoteField> fields)
        {
            var actualSecurity = security.GetActualSecurityV2();
            var dataPushJob = dataCenter.SubscribeTradeHistoryV2(actualSecurity, fields);
            dataPushJob.Pushed += (job, response) =>
            {
                // The original security, not the actual one, keys the result that listeners
                // receive.
                var data = BuildSubscribeData(response as DataResponseV2, security);
                if (data.Data.Count > 0) job.RaisePushedEvent(data);
            };
            return dataPushJob;
        }

        protected override bool IsValidVolclass(object volclass)
        {
            return volclass.ValueAsInt32() == 8;
        }
    }
}
