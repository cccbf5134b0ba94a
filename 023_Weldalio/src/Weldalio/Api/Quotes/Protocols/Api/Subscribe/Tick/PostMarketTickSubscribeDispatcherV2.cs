/*
 * Subscribes to post-market trades over the same V2 trade-history channel the intraday V2 tick
 * dispatcher uses. Each push is re-raised on the job after conversion to tick data. The two
 * dispatchers differ only in their volume-class test.
 */
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Tick
{
    internal class PostMarketTickSubscribeDispatcherV2 : TickSubscribeDispatcherV2Base
    {
        public PostMarketTickSubscribeDispatcherV2()
        {
            OwenerUId = ApiGuids.SubscribePostMarketTick;
            NeedConvertMarket = false;
        }

        protected override DataPushJob SubscribeTickImplement(DataCenter dataCenter, Security security, List<QuoteField> fields)
        {
            var pushJob = dataCenter.SubscribeTradeHistoryV2(security, fields);
            pushJob.Pushed += (job, response) =>
            {
                var newData = ConvertToTickData(response as DataResponseV2, security);
                // Only a non-empty conversion is re-raised, on the job that fired the event.
                if (newData.Data.Count > 0)
                    job.RaisePushedEvent(newData);
            };

            return pushJob;
        }

        protected override bool IsValidTickByVolumeClass(object volClass)
        {
            // Only volume class 9 is kept. Class 8 passes neither this test nor the intraday one,
            // so it reaches neither tick stream.
            return volClass.ValueAsInt32() == 9;
        }
    }
}
