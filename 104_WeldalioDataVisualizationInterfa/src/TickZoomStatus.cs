namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// Zoom steps of a tick chart, from the shortest span to the longest; zooming out moves one step up.
    /// </summary>
    public enum TickZoomStatus
    {
        Tick10Min,
        Tick30Min,
        Tick60Min,
        TICK_1DAY,
        Tick1Day,
        Tick3Day,
        TICK_5MIN,
    }
}
