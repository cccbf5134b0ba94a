namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// The family of a chart group; it is the argument to IChartGroupAgent.MakeChartGroup.
    /// </summary>
    public enum ChartFamily
    {
        Trend,
        Candle,
        Tick,//AKA. Trend&Candle
        SuperTrade,
        // 002's ChartGroupAgent makes its chart groups by these: the next free values (README, issue 26 wave 14).
        UNKNOWN,
        MULTIDAYS,
        MULTIPERIOD,
        TICK,
        // 002's mini chart group's names of the two families above (aliases).
        TrendChart = Trend,
        CandleChart = Candle,
        // 063's trade points' names: the multi-day trade points (ManyDaysBTSpoints) draw on the trend chart's window, the
        // history trend's points (HistoryTrendBTSpoints) when they were opened from the K-line (candle) chart.
        Window = Trend,
        k_line = Candle,
    }
}
