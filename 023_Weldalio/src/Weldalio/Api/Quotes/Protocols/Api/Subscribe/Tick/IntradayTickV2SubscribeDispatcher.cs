/*
 * Subscribes to V2 trade-history pushes for one security and re-raises each push on the same job
 * after converting it to tick data. The conversion (ConvertToTickData) comes from
 * TickSubscribeDispatcherV2Base. This class also overrides the volume-class test, which decides
 * which ticks count as intraday.
 */
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Tick
{
    internal class IntradayTickV2SubscribeDispatcher : TickSubscribeDispatcherV2Base
    {
        public IntradayTickV2SubscribeDispatcher()
        {
            OwenerUId = ApiGuids.SubscribeIntradayTick;
            NeedConvertMarket = false;
        }

        protected override DataPushJob SubscribeTickImplement(DataCenter dataCenter, Security security, List<QuoteField> fields)
        {
            // The market code is not normalized here (NeedConvertMarket is false), so the caller's
            // security is subscribed as given.
            var pushJob = dataCenter.SubscribeTradeHistoryV2(security, fields);
            pushJob.Pushed += (job, response) =>
            {
                // A push that is not a DataResponseV2 is dropped silently. Only a non-empty
                // conversion is re-raised, so listeners on this job never get an empty tick batch
                // from this handler.
                if (response is DataResponseV2 responseV2)
                {
                    var newData = ConvertToTickData(responseV2, security);
                    if (newData.Data.Count > 0)
                        pushJob.RaisePushedEvent(newData);
                }
            };

            return pushJob;
        }

        protected override bool IsValidTickByVolumeClass(object volClass)
        {
            // Every volume class except 8 and 9 passes. For example, 0 passes and 9 fails, while
            // the post-market V2 dispatcher keeps only 9.
            var volClassInt = volClass.ValueAsInt32();
            return volClassInt != 8 && volClassInt != 9;
        }
    }
}
