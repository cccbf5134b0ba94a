/*
 * Plain holders for intraday quote input with no attributes or logic: one takes many securities
 * through IRealtimeMarketModel, the other one Security with its fields.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Realtime
{
    public class RealtimeIntradayModel : IRealtimeMarketModel
    {
        public IEnumerable<Security> Securities { get; set; }
        public IEnumerable<QuoteField> Fields { get; set; }
    }

    public class RealtimeSingleIntradayModel
    {
        public Security Security { get; set; }
        public IEnumerable<QuoteField> Fields { get; set; }
    }
}
