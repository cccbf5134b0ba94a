/*
 * Carries a sort quote request: the sort field and direction, the result window given by SortBegin
 * and SortCount, a block or securities, appended serializers and a linked code.
 */
using Weldalio.Core;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;
using System.Collections;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Sort
{
    class SortRequestModel : ISortQuoteParmeters
    {
        public IReadOnlyCollection<Security> Securities { get; set; }
        public QuoteField SortField { get; set; }
        public SortOrder SortDirect { get; set; }
        public int SortBegin { get; set; }
        public int SortCount { get; set; }
        public Block BlockID { get; set; }
        public IList<ISerializer> Appends { get; set; }
        /// <summary>
        /// Defaults to the intraday trade class unless set.
        /// </summary>
        public string TradeClass { get; set; } = TradeClassDefinition.Intraday;
        public Security LinkCode { get; set; }
        /// <summary>
        /// Created once per model with no setter, so exclusions are added through AddInfo on this
        /// object.
        /// </summary>
        public ISortRange Exclude { get; } = new SortRage();
    }
}
