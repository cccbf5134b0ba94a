namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// The tick data handler as the tick indicators read it: its x axis.
    /// </summary>
    public interface ITickInnerDataProvider
    {
        DateTimeDiscreteAxis GetXAxis();
    }
}
