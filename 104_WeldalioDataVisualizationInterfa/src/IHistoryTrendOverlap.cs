namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// A chart group that can lay a past day's intraday trend over its own: the callers (089's
    /// limit-up gene pop-up, 108's ChangeGridWidget) hand it the day through HistoryTrendEventArgs
    /// and then restart its data feed.
    /// </summary>
    public interface IHistoryTrendOverlap
    {
        void OnHistoryStatusChanged(HistoryTrendEventArgs args);

        /// <summary>
        /// 063's HistoryTrendManagement hands the chart group an overlap event (the securities laid over the
        /// day, or their removal) for the chart's functions.
        /// </summary>
        void RaiseOverlapEvent(EventType type, System.EventArgs e);
    }
}
