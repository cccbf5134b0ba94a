/*
 * Tick request input: the write-only Security setter swaps Securities for a new one-element list,
 * and the time range and trade date are plain values with no checks.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Tick
{
    public class TickRequestModel : ITickMarketModel
    {
        public Security Security 
        {
            set
            {
                Securities = new List<Security>{value};
            }
        }
        public IEnumerable<Security> Securities { get; set; }
        public IEnumerable<QuoteField> Fields { get; set; }
        public long BeginTime { get; set; }
        public long EndTime { get; set; }
        public int TradeDate { get; set; }
    }
}
