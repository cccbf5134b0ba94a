/*
 * Models a Telsatix data request built from data ids, an include range, an exclude range, a sort
 * id and sort type, and paging. Include and Exclude take any ITelsatixRequestRangeInfo, such as
 * the codes, markets, blocks or exclude range types. PageBegin and PageSize start at -1, the same
 * value their tags give as the default.
 */
using Weldalio.Core.Interfaces.Model;
using System.Collections.Generic;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Telsatix;

/// <summary>
/// 富耀请求请求模型
/// </summary>
[Weldalio.Serialization.ProtocolAttribute("Telsatix")]
[ProtocolJsonTelsatixReqAttribute]
public class TelsatixRequestModel : ITelsatixRequestModel
{
    /// <summary>
    /// DataIds has no initializer and stays null until assigned.
    /// </summary>
    [Weldalio.Serialization.Property.ProtocolStringArrayAttribute("data_ids")]
    public IEnumerable<string> DataIds { get; set; }

    /// <summary>
    /// 指定代码范围
    /// </summary>
    [Weldalio.Serialization.Property.NormalSubscribeSubModelItemAttribute("include")]
    public ITelsatixRequestRangeInfo Include { get; set; }

    /// <summary>
    /// 指定排除的代码范围
    /// </summary>
    [Weldalio.Serialization.Property.NormalSubscribeSubModelItemAttribute("exclude")]
    public ITelsatixRequestRangeInfo Exclude { get; set; }
    
    /// <summary>
    /// 具体的数据字段
    /// </summary>
    [Weldalio.Serialization.Property.ProtocolNormalV4Attribute("sort_id")]
    public string SortId { get; set; }

    /// <summary>
    /// 排序类型，涨幅，涨速，涨幅5日
    /// </summary>
    [Weldalio.Serialization.Property.ProtocolNormalV4Attribute("sort_type")]
    public string SortType { get; set; }

    /// <summary>
    /// 默认-1
    /// </summary>
    [Weldalio.Serialization.Property.ProtocolNormalNumberV4Attribute("page_begin", -1)]
    public int PageBegin { get; set; } = -1;

    /// <summary>
    /// 默认-1
    /// </summary>
    [Weldalio.Serialization.Property.ProtocolNormalNumberV4Attribute("page_size", -1)]
    public int PageSize { get; set; } = -1;

    /// <summary>
    /// ExtraHeaders has no protocol attribute, unlike the other members, and it starts null.
    /// </summary>
    public Dictionary<string, string> ExtraHeaders { get; set; }

}
