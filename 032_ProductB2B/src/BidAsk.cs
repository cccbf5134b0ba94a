using System.Text.Json.Serialization;

namespace Product.B2B;

/// <summary>
/// Order entry fields; every value is a string, so callers format prices and quantities before
/// sending.
/// </summary>
public class BidAskRequestExtraData : IntradeExtraData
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
    /// 提交类型(0：先审核后提交交易所 1：审核通过直接提交交易所)
    /// </summary>
    [JsonPropertyName("plwt")]
    public string Plwt { get; set; }

    /// <summary>
    /// 确认标志 1表示二次入单确认
    /// </summary>
    [JsonPropertyName("comfirm")]
    public string Comfirm { get; set; }

    /// <summary>
    /// 委托提示信息
    /// </summary>
    [JsonPropertyName("interact")]
    public string Interact { get; set; }

    /// <summary>
    /// 委托方式 1-卖 2-买 市场关联
    /// </summary>
    [JsonPropertyName("xd_local_type")]
    public string XdLocalType { get; set; }

    /// <summary>
    /// 买入1，卖出2
    /// </summary>
    [JsonPropertyName("xd_local_mmlb")]
    public string Mmlb { get; set; }

    /// <summary>
    /// 互证存券 XBS2020此出为增加
    /// </summary>
    [JsonPropertyName("gzxt")]
    public string Gzxt { get; set; }
}

/// <summary>
/// Local side of an order request, carrying the order direction and the related market.
/// </summary>
public class BidAskRequestLocalData : IntradeLocalData
{
    /// <summary>
    /// 委托方式 1-卖 2-买
    /// </summary>
    [JsonPropertyName("xd_local_type")]
    public string XdLocalType { get; set; }

    /// <summary>
    /// 市场关联
    /// </summary>
    [JsonPropertyName("market")]
    public string Market { get; set; }
}
