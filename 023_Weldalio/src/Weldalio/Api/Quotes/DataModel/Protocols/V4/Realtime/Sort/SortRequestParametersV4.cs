/*
 * Request parameters for the V4 sort request. They carry the trade class, code list, sort field
 * and direction, and a window given by a start position and a count. They also carry a block,
 * appended sub-serializers and the language, each under its own request key.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;
using Weldalio.Api.Quotes.Protocols.DataModel.Sort;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime.Sort;

[Protocol("V4")]
[ProtocolJsonGMSReq("sort")]
internal class SortRequestParametersV4 : ISortQuoteParmeters
{
    [ProtocolNormalV4("trade_class", "req")]
    public string TradeClass { get; set; }

    [ProtocolCodeListV4("code_list")]
    public IReadOnlyCollection<Security> Securities { get; set; }

    [ProtocolFieldsV4("sort_field")]
    public QuoteField SortField { get; set; }

    [ProtocolSortDirectAttribute("sort_direct", "req")]
    public SortOrder SortDirect { get; set; }

    [ProtocolNormalNumberV4("sort_begin", "req")]
    public int SortBegin { get; set; }

    [ProtocolNormalNumberV4("sort_count", "req")]
    public int SortCount { get; set; }

    [ProtocolBlockV4("block_id", "req")]
    public Block BlockID { get; set; }

    [ProtocolSubSerilizers("appends", "req")]
    public IList<ISerializer> Appends { get; set; }

    public Security LinkCode { get; set; }

    /// <summary>
    /// A new range object is created for each instance and cannot be replaced after construction.
    /// </summary>
    public ISortRange Exclude { get; } = new SortRage();

    [ProtocolNormalV4("lang", "req")]
    public string Language { get; set; } = WeldalioSerialization.Language;
}
