namespace Weldalio.DataVisualization.Interface
{
    public interface ITrendLimitDataProvider
    {
    }
}
