using System.Text.Json.Serialization;

namespace Product.B2B;

/// <summary>
/// Request for reference profit on an order; all values are sent as strings.
/// </summary>
public class ReferenceMoneyExtraData : IntradeExtraData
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
    /// 委托方式 1-卖 2-买
    /// </summary>
    [JsonPropertyName("xd_local_mmlb")]
    public string XdLocalType { get; set; }
}

/// <summary>
/// Local options for the reference profit query, including the direction under the same
/// "xd_local_mmlb" key.
/// </summary>
public class ReferenceMoneyLocalData : IntradeLocalData
{
    /// <summary>
    /// 委托方式 1-卖 2-买
    /// </summary>
    [JsonPropertyName("xd_local_mmlb")]
    public string XdLocalType { get; set; }

    /// <summary>
    /// 是否同步功能
    /// </summary>
    [JsonPropertyName("syncmode")]
    public string SyncMode { get; set; }
}

/// <summary>
/// The reference profit figure is passed through unparsed as a string.
/// </summary>
public class ReferenceMoneyReplyData : IntradeReplyMsgData
{
    /// <summary>
    /// 参考盈亏
    /// </summary>
    [JsonPropertyName("countmoney")]
    public string ReferenceMoney { get; set; }
}
