namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// The tick data of a chart group as chart functions read it; it offers what every chart data
    /// provider offers (axes, crosshair values).
    /// </summary>
    public interface ITickOuterDataProvider : IBaseOuterDataProvider
    {
    }
}
