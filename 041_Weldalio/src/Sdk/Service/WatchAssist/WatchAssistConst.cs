namespace Weldalio.Sdk.Service.WatchAssist;

/// <summary>
/// WatchAssist常量
/// </summary>
public class WatchAssistConst
{
    /// <summary>
    /// 自选
    /// </summary>
    public static readonly string FavouriteStockOption = "FavourteStock";
    /// <summary>
    /// 全市场
    /// </summary>
    public static readonly string AllMarketOption = "AllMarket";
    /// <summary>
    /// 板块
    /// </summary>
    public static readonly string BlockOption = "Block";
    /// <summary>
    /// 当前股票
    /// </summary>
    public static readonly string CurrentStockOption = "CurrentStcok";
    /// <summary>
    /// 指数
    /// </summary>
    public static readonly string IndexOption = "Index";
}
