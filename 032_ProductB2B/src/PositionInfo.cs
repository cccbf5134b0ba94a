/*
 * Request and reply shapes for a position query. Each property carries the same wire name under
 * both System.Text.Json and Newtonsoft.Json attributes, so either serializer maps the same keys;
 * all scalar values, paging bounds included, are strings. The reply's Table holds rows keyed by
 * those wire field ids, which PositionInfoItem reads.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using System.Text.Json.Serialization;

namespace Product.B2B;

public class PositionInfoExtraData : IntradeExtraData
{
    [JsonPropertyName("xd_local_name"), Newtonsoft.Json.JsonProperty("xd_local_name")]
    public string XdLocalName { get; set; }

    [JsonPropertyName("cxtype"), Newtonsoft.Json.JsonProperty("cxtype")]
    public string CxType { get; set; }

    [JsonPropertyName("dataid"), Newtonsoft.Json.JsonProperty("dataid")]
    public string DataId { get; set; }
}

public class PositionInfoLocalData : IntradeLocalData
{
    /// <summary>
    /// Several ids in one string, unlike the single DataId of the extra data.
    /// </summary>
    [JsonPropertyName("dataids"), Newtonsoft.Json.JsonProperty("dataids")]
    public string DataIds { get; set; }

    /// <summary>
    /// 查询类型(查询三个列表-a指的是股东list,b cp签名 c 查询自己的所有明细)
    /// </summary>
    [JsonPropertyName("gettype"), Newtonsoft.Json.JsonProperty("gettype")]
    public string GetTypeData { get; set; }

    /// <summary>
    /// 条目开始数-从0开始
    /// </summary>
    [JsonPropertyName("begin"), Newtonsoft.Json.JsonProperty("begin")]
    public string Begin { get; set; }

    /// <summary>
    /// 条目个数-不小于20
    /// </summary>
    [JsonPropertyName("end"), Newtonsoft.Json.JsonProperty("end")]
    public string End { get; set; }
}

/// <summary>
/// Total and Count are strings; PositionInfoItem parses Total, falling back to Count, into an int.
/// </summary>
public class PositionInfoReplyData : IntradeReplyMsgData
{
    /// <summary>
    /// 总共多少行-total 和count也可以用来做页面切换用
    /// </summary>
    [JsonPropertyName("total"), Newtonsoft.Json.JsonProperty("total")]
    public string Total { get; set; }

    /// <summary>
    /// 当前返回行
    /// </summary>
    [JsonPropertyName("count"), Newtonsoft.Json.JsonProperty("count")]
    public string Count { get; set; }

    /// <summary>
    /// 表格数据
    /// </summary>
    [JsonPropertyName("table"), Newtonsoft.Json.JsonProperty("table")]
    public IntradeReplyTableData Table { get; set; }
}
