namespace Weldalio.Table;

/// <summary>
/// Flags describing what a table reload must fetch and whether cached data is discarded.
/// </summary>
public class TableRequestInfos
{
    /// <summary>
    ///  是否需要重新获取股票券
    /// </summary>
    public bool RequestSecurities { get; set; } = false;

    /// <summary>
    ///  是否需要重新获取数据
    /// </summary>
    public bool RequestData { get; set; } = false;

    /// <summary>
    ///  请求信息触发的类型
    /// </summary>
    public RequestTrigger RequestTrigger { get; set; }

    /// <summary>
    /// 是否清空数据池
    /// </summary>
    public bool ClearDataPool { get; set; } = true;
}
