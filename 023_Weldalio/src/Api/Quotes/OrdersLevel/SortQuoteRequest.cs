/*
 * Collects the settings of a sorted quote request: securities, sort field and direction, start
 * offset and count, a block, a linked security and serializers to append. TradeClass starts as the
 * intraday class.
 */
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.DataModel.Tick;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Api.Quotes.Protocols.Api.Define;

namespace Api.Quotes.OrdersLevel
{
    internal class SortQuoteRequest : ISortQuoteParmeters
    {
        public string TradeClass { get; set; } = TradeClassDefinition.Intraday;

        public IReadOnlyCollection<Security> Securities { get; set; }

        public QuoteField SortField { get; set; }

        public SortOrder SortDirect { get; set; }

        public int SortBegin { get; set; }

        public int SortCount { get; set; }

        public Block BlockID { get; set; }

        /// <summary>
        /// Readonly and exposed only by a getter, so exclusions go into this one SortRange through
        /// AddInfo and the instance is never swapped.
        /// </summary>
        private readonly ISortRange _exclude = new SortRange();

        public ISortRange Exclude => _exclude;

        public IList<Weldalio.Serialization.ISerializer> Appends { get; set; }

        public Security LinkCode { get; set; }
    }
}
