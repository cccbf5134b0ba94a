namespace Weldalio.Widgets.ChartCore
{
    /// <summary>
    /// How the chart data changed: replaced, points added at the end, the last point updated, or
    /// older points added at the start.
    /// </summary>
    public enum DataChangeType
    {
        Reset,
        Append,
        Update,
        Prepend
    }
}
