namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// 区间统计数据的类型: an intraday (trend) or candle range, of a stock or of an index. The chart
    /// groups' later names (trend, candle, trend_index, ...) stand for the same four, which the
    /// range statistic widget tells apart.
    /// </summary>
    public enum statistic_type
    {
        stock_trend,
        index_trend,
        stock_candle,
        index_candle,
        trend = stock_trend,
        trend_index = index_trend,
        candle = stock_candle,
        candle_stock = stock_candle,
        candle_index = index_candle,
    }
}
