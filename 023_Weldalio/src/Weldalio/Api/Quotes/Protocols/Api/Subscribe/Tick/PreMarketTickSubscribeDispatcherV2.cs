/*
 * Subscribes to pre-market trade history one security at a time. It uses the converted security
 * for the subscription and keeps only ticks whose volume class is 8.
 */
using System.Collections.Generic;
using Weldalio.Api.Quotes.DataModel;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Tick
{
    class PreMarketTickSubscribeDispatcherV2 : TickSubscribeDispatcherV2Base
    {
        public PreMarketTickSubscribeDispatcherV2()
        {
            OwenerUId = ApiGuids.SubscribePreMarketTick;
            // Makes ConvertToTickData compare a push's full code with the converted security,
            // matching the security that is subscribed below.
            NeedConvertMarket = true;
        }

        protected override DataPushJob SubscribeTickImplement(DataCenter dataCenter, Security security, List<QuoteField> fields)
        {
            var newSecurity = security.GetActualSecurityV2();
            var request = dataCenter.SubscribeTradeHistoryV2(newSecurity, fields);
            request.Pushed += (pushJob, response) =>
            {
                // Converted against the caller's original security so that pushed data is keyed by
                // it; batches with no matching rows are not raised.
                var subscribe = ConvertToTickData(response as DataResponseV2, security);
                if (subscribe.Data.Count > 0)
                {
                    pushJob.RaisePushedEvent(subscribe);
                }
            };
            return request;
        }
        protected override bool IsValidTickByVolumeClass(object volClass)
        {
            return volClass.ValueAsInt32() == 8;
        }
    }
}
