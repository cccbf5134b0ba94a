namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// A chart group that shows a past day's intraday trend: the limit-up widgets (108 ChangeGridWidget, 089
    /// LimitupGeneMTPlugin) hand it the day they switch to before they restart its data feed.
    /// </summary>
    public interface IHistoryTrendOverlap
    {
        void OnHistoryStatusChanged(HistoryTrendEventArgs args);
    }
}
