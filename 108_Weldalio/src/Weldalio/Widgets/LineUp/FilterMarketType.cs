namespace Weldalio.Widgets.LineUp
{
    /// <summary>
    /// The market buckets of the grid header's code filter (the BarChartMarket* counters).
    /// </summary>
    public enum FilterMarketType
    {
        MarketSH = 0,
        MarketSZ = 1,
        MarketCYB = 2,
        MarketKCB = 3,
        MarketBJ = 4,
    }
}
