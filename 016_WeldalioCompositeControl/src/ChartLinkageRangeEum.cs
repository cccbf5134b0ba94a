namespace Weldalio.CompositeControl
{
    /// <summary>
    /// How far the chart linkage reaches on the quotation page, as ChartLinkageManager reads the stored
    /// range: the charts of the same window (1) or of every window (2).
    /// </summary>
    public enum ChartLinkageRangeEum
    {
        CurrentWnd = 1,
        Whole = 2,
    }
}
