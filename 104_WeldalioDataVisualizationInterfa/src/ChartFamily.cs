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
        // 002's ChartGroupAgent makes its chart groups by these.
        UNKNOWN,
        MULTIDAYS,
        MULTIPERIOD,
        TICK,
        // 002's mini chart group's names of the two families above (aliases).
        TrendChart = Trend,
        CandleChart = Candle,
        // 092's ComponentsHelpers and FuncComponentConfigManager name the families so (aliases): the trend chart (its
        // business lines, big trades, danmaku and float window), the candle chart, the super-trade chart.
        FAMILY_BUSSINESS = Trend,
        FAMILY_REALTIME = Trend,
        FAMILY_KXDY = Candle,
        FAMILY_SUPER_TREND = SuperTrade,
        SuperTrend = SuperTrade,
        // 108's super-trade chart module registers its components under this name (an alias: the family it makes).
        Stock = SuperTrade,
        // 063's trade points' names: the multi-day trade points (ManyDaysBTSpoints) draw on the trend chart's window; the
        // history trend's points (HistoryTrendBTSpoints, opened from the K line) on the history trend's chart, a trend chart
        // (092's factory leaves its family at the default, 063's HistoryTrendManagement gives it its trend chart group's).
        Window = Trend,
        k_line = Trend,
        // 016's strategy-run mini trend pop-up asks for the trend chart group so (an alias).
        TrendGroup = Trend,
        // 063's ComponentAgent names the time-sharing (trend) chart so (an alias).
        ChartFamily_ScheduleTrend = Trend,
        // 063's HistoryTrendManagement asks its day's trend chart group so (an alias).
        quote = Trend,
    }
}
