namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// The price of a candle that line-style K-lines plot.
    /// </summary>
    public enum KLineSourcePrice
    {
        ClosePrice,
        HighestPrice,
        LowestPrice,
        OpenPrice,
        HeghestLowsetBy2,
        HeghestLowsetCloseBy3,
        AverageClosePrice,
        HeghestLowsetCloseOpenBy4,
    }
}
