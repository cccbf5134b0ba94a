namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// Tells whether auction settings apply to a normal chart or to trend playback.
    /// </summary>
    public enum AuctionSetChartType
    {
        Normal,
        TrendPlayBack
    }
}
