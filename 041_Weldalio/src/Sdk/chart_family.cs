namespace Weldalio.Sdk
{
    /// <summary>
    /// The chart families the client can show. Each value is the stable id used to select a chart,
    /// so do not renumber them.
    /// </summary>
    public enum chart_family
    {
        trend = 0,
        candle = 1,
        tick = 2,
        money_effect = 3,
        big_trade = 4,
        strength = 5,
        offshore_funds = 6,
        invest = 7,
        hlz = 8,
        trade = 9,
        zdjs = 10,
        // The old engine's time axis (051) and the watch tools name these three; the next free ids.
        normal_stock = 11,
        hg_nd = 12,
        SH_Index = 13,
    }
}
