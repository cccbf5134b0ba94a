namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// Tells whether auction settings apply to a normal chart or to trend playback.
    /// </summary>
    public enum AuctionSetChartType
    {
        Normal,
        TrendPlayBack,
        /// <summary>
        /// The older name of a normal trend chart (063's auction menu always sets the trend chart).
        /// </summary>
        AuctionSetChartTypeTrend = Normal,
    }
}
