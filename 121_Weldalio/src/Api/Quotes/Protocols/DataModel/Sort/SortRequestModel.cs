/*
 * Holds a sort quote query: securities, sort field and order, start and count, block, link code
 * and optional append serializers.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Sort;

internal class SortRequestModel : ISortQuoteParmeters
{
    public IReadOnlyCollection<Security> Securities { get; set; }
    public QuoteField SortField { get; set; }
    public SortOrder SortDirect { get; set; }
    public int SortBegin { get; set; }
    public int SortCount { get; set; }
    public Block BlockID { get; set; }
    /// <summary>
    /// The trade class defaults to the intraday definition unless the caller sets another.
    /// </summary>
    public string TradeClass { get; set; } = TradeClassDefinition.Intraday;
    public IList<Serialization.ISerializer> Appends { get; set; }
    public Security LinkCode { get; set; }
}
