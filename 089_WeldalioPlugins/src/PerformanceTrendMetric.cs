namespace Weldalio.Plugins
{
    /// <summary>
    /// The figure a performance-trend pane draws (<see cref="PerformanceTrendData.FieldOf"/> gives its quote field).
    /// Numbered in the order 076's finance layout names them.
    /// </summary>
    public enum PerformanceTrendMetric
    {
        /// <summary>市盈率: the static price-earnings ratio.</summary>
        SYL = 0,
        /// <summary>The net-asset figure: the price-to-book ratio.</summary>
        HBJZ = 1,
        /// <summary>净利润同比: the net profit's growth on the year before.</summary>
        JLRGRTB = 2,
    }
}
