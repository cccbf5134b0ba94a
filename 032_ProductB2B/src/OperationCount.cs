using System.Text.Json.Serialization;

namespace Product.B2B;

/// <summary>
/// Request for the buyable quantity; XdLocalType is serialized under "xd_local_mmlb", not
/// "xd_local_type".
/// </summary>
public class OperationCountExtraData : IntradeExtraData
{
    /// <summary>
    /// 委托价格
    /// </summary>
    [JsonPropertyName("wtjg")]
    public string Price { get; set; }

    /// <summary>
    /// 委托数量
    /// </summary>
    [JsonPropertyName("wtsl")]
    public string Amount { get; set; }

    /// <summary>
    /// 证券代码
    /// </summary>
    [JsonPropertyName("zqdm")]
    public string StockCode { get; set; }

    /// <summary>
    /// 操作类型(B买入 S卖出)
    /// </summary>
    [JsonPropertyName("cxtype")]
    public string CxType { get; set; }

    /// <summary>
    /// 委托方式 1-卖 2-买
    /// </summary>
    [JsonPropertyName("xd_local_mmlb")]
    public string XdLocalType { get; set; }

    [JsonPropertyName("xd_local_param")]
    public string XdLocalParam { get; set; }

    /// <summary>
    /// 查询类型
    /// </summary>
    [JsonPropertyName("czlb")]
    public string OperationType { get; set; }
}

public class OperationCountLocalData : IntradeLocalData
{
    /// <summary>
    /// 市场
    /// </summary>
    [JsonPropertyName("market")]
    public string Market { get; set; }
}

/// <summary>
/// Valvol is a string and is parsed into an int by OperationCountInfoItem, which leaves the count
/// null when parsing fails.
/// </summary>
public class OperationCountReplyData : IntradeReplyMsgData
{
    /// <summary>
    /// 得到可买数量
    /// </summary>
    [JsonPropertyName("valvol")]
    public string Valvol { get; set; }
}
