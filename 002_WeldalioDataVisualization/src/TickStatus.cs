namespace Weldalio.DataVisualization
{
    /// <summary>
    /// The tick chart's zoom steps, from the fewest ticks shown to the most; the tick data handlers
    /// step through them with ++/-- (ZoomIn/ZoomOut) and map each to its visible count
    /// (GetVisibleCount: 30, 60, 120, 240, 480, 960, 1800). Tick20Day is the starting step.
    /// </summary>
    public enum TickStatus
    {
        TickDayCache,
        Tick1Day,
        Tick5Day,
        Tick20Day,
        Tick30Day,
        Tick40Day,
        Tick60Day,
    }
}
