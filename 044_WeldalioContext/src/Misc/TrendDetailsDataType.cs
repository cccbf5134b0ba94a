/*
 * Selects trend history data: all of it, auction only, or without auction.
 */
namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 分时历史数据类型
    /// </summary>
    public enum TrendDetailsDataType
    {
        All = 0,
        OnlyAuction = 1,
        WithoutAuction = 2,
    }
}
