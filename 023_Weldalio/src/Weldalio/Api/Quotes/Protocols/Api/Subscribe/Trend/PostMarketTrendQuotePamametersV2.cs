/*
 * Parameters for post-market trend subscriptions on the V2 path. SubscribeOperation resolves
 * IPostMarketTrendSubscribeV2Operation from DataCenterService on every access, and the default
 * values set the main quote server tag, service type 0 and the shared key PostMarketTrend.
 */
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Trend
{
    class PostMarketTrendQuotePamametersV2 : ITrendQuotePamameters, ISubscribeV2
    {
        public ISubscribeOperation SubscribeOperation => DataCenterService.Current.Resolve<IPostMarketTrendSubscribeV2Operation>();
        public string ServerTag { get; set; } = ProtocolV2TagsDefines.MainHq;
        public int ServiceType { get; set; } = 0;
        public string SharedKey { get; set; } = "PostMarketTrend";
        public IReadOnlyCollection<Security> Securities { get; set; }
        public IReadOnlyCollection<QuoteField> Fields { get; set; }
        public IBaseTimeRange TimeRange { get; set; }
    }
}
