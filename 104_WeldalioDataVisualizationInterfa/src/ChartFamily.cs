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
        SuperTrade
    }
}
