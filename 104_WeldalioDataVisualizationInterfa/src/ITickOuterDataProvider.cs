namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// The tick data of a chart group as chart functions read it; it offers what every chart data
    /// provider offers (axes, crosshair values).
    /// </summary>
    public interface ITickOuterDataProvider : IBaseOuterDataProvider
    {
        /// <summary>
        /// The y coordinate of a price on the tick chart's axis (063's previous-close line).
        /// </summary>
        bool GetMouseYbyYValue(double YValue, out double mouseY);
    }
}
