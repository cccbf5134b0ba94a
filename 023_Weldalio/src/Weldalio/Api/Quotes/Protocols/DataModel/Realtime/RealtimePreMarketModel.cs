/*
 * Plain holders for pre-market quote input without attributes or logic: one takes many securities
 * through IRealtimeMarketModel, the other a single Security and its fields.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Realtime
{
    public class RealtimePreMarketModel : IRealtimeMarketModel
    {
        public IEnumerable<Security> Securities { get; set; }
        public IEnumerable<QuoteField> Fields { get; set; }
    }

    public class RealtimeSinglePreMarketModel
    {
        public Security Security { get; set; }
        public IEnumerable<QuoteField> Fields { get; set; }
    }
}
