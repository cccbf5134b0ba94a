/*
 * Carries the V4 sort request: the codes or block to rank, the field and direction to sort by, a
 * window of SortCount results starting at SortBegin, and extra serializers sent under appends.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Base;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime.Sort;

//V4 排序实时查询
[Protocol("V4")]
[ProtocolJsonGMSReq("sort")]
internal class SortRequestParametersV4 : ISortQuoteParmeters
{
    /// <summary>
    /// Unlike Language, TradeClass has no default and stays null until the caller sets it.
    /// </summary>
    [ProtocolNormalV4("trade_class", "req")]
    public string TradeClass { get; set; }

    /// <summary>
    /// Copied from WeldalioSerialization.Language when the object is created, so later changes
    /// there don't reach existing instances.
    /// </summary>
    [ProtocolNormalV4("lang", "req")]
    public string Language { get; set; } = WeldalioSerialization.Language;

    /// <summary>
    /// 证券代码
    /// </summary>
    [ProtocolCodeListV4("code_list")]
    public IReadOnlyCollection<Security> Securities { get; set; }

    /// <summary>
    /// 排序字段
    /// </summary>
    [ProtocolFieldsV4("sort_field")]
    public QuoteField SortField { get; set; }

    /// <summary>
    /// 排序方向
    /// </summary>
    [ProtocolSortDirect("sort_direct", "req")]
    public SortOrder SortDirect { get; set; }

    /// <summary>
    /// 排序起始位置
    /// </summary>
    [ProtocolNormalNumberV4("sort_begin", "req")]
    public int SortBegin { get; set; }

    /// <summary>
    /// 排序个数
    /// </summary>
    [ProtocolNormalNumberV4("sort_count", "req")]
    public int SortCount { get; set; }

    /// <summary>
    /// 板块
    /// </summary>
    [ProtocolBlockV4("block_id", "req")]
    public Block BlockID { get; set; }

    /// <summary>
    /// 附加序列化器
    /// </summary>
    [ProtocolSubSerilizers("appends", "req")]
    public IList<ISerializer> Appends { get; set; }
    
    /// <summary>
    /// LinkCode has no protocol attribute, unlike the members above it.
    /// </summary>
    public Security LinkCode { get; set; }
}
