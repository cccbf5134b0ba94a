/*
 * Holds a candle subscribe request as plain properties: the securities, the quote fields, the
 * candle period and an adjust-type string. The block comment shows a per-security JSON object with
 * the matching keys.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.DataModel;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols.Slot.GMS;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Subscribe
{
    /**
     {
     "market": "SSE",
     "code": "600519",
     "data_class": "candle",
     "trade_class": "intraday",
     "time_period": "1m",
     "push_level": 0
    }
    **/
    public class CandleSubscribeModel : ICandleMarketSubscribeModel
    {
        /// <summary>
        /// Exposed as read-only views, so the setter replaces the whole collection instead of
        /// changing it in place.
        /// </summary>
        public IReadOnlyCollection<Security> Securities { get; set; }

        public IReadOnlyCollection<QuoteField> Fields { get; set; }

        public Period TimePeriod { get; set; }

        public string AdjustTtype { get; set; }
    }
}
