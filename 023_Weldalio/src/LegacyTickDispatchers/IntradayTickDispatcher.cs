/*
 * Legacy intraday tick dispatcher on the V2 trade-history subscription. It matches pushed codes
 * against the requested security itself and keeps every row whose volclass is neither 8 nor 9.
 */
using System.Collections.Generic;
using Dispatching;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;

namespace LegacyTickDispatchers
{
    internal class IntradayTickDispatcher : TickDispatcherBase
    {
        public IntradayTickDispatcher()
        {
            OwenerUId = ApiGuids.SubscribeIntradayTick;
            // False means the response code must equal the requested security exactly.
            SetUseActualSecurity(false);
        }

        protected override DataPushJob CreatePushJob(DataCenter dataCenter, Security security, List<QuoteField> fields)
        {
            var dataPushJob = dataCenter.SubscribeTradeHistoryV2(security, fields);

            dataPushJob.Pushed += (job, response) =>
            {
                // Non-V2 responses are skipped, and only non-empty results are re-raised on the
                // job.
                var dataResponse = response as DataResponseV2;
                if (dataResponse != null)
                {
                    var data = BuildSubscribeData(dataResponse, security);
                    if (data.Data.Count > 0) dataPushJob.RaisePushedEvent(data);
                }
            };

            return dataPushJob;
        }

        protected override bool IsValidVolclass(object volclass)
        {
            var vclas = volclass.ValueAsInt32();
            return vclas != 8 && vclas != 9;
        }
    }
}
