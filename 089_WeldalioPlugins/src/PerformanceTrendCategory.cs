namespace Weldalio.Plugins
{
    /// <summary>
    /// The set of securities a performance-trend pane stands for (076's finance layout lays one pane out for each).
    /// The pane names its set in its header; its figure is its security's.
    /// Numbered in the order the layout names them.
    /// </summary>
    public enum PerformanceTrendCategory
    {
        ALLA = 0,
        SSE = 1,
        TWELVEMETAL = 2,
    }
}
