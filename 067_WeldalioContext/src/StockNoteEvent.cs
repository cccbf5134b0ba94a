/*
 * Carries the object that changed stock notes and the market codes affected.
 */
using System.Collections.Generic;

namespace Weldalio.Context
{
    public class StockNoteEvent
    {
        public object Sender { get; set; }

        public IReadOnlyList<string> MarketCodes { get; set; }
    }
}
