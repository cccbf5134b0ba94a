/*
 * Legacy V2 tick dispatcher that subscribes trade history for the requested security and keeps
 * only rows whose volclass is 9.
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
    internal class PostMarketTickDispatcher : TickDispatcherBase
    {
        public PostMarketTickDispatcher()
        {
            OwenerUId = ApiGuids.SubscribePostMarketTick;
            // False means the pushed code is compared with the requested security as given.
            SetUseActualSecurity(false);
        }

        protected override DataPushJob CreatePushJob(DataCenter dataCenter, Security security, List<QuoteField> fields)
        {
            var dataPushJob = dataCenter.SubscribeTradeHistoryV2(security, fields);

            dataPushJob.Pushed += (job, response) =>
            {
                // The result is keyed by the captured security and raised through the job argument
                // only when at least one row passed the filter.
                var data = BuildSubscribeData(response as DataResponseV2, security);
                if (data.Data.Count > 0) job.RaisePushedEvent(data);
            };
            return dataPushJob;
        }

        protected override bool IsValidVolclass(object volclass)
        {
            return volclass.ValueAsInt32() == 9;
        }
    }
}
