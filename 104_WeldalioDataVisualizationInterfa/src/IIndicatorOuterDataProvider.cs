namespace Weldalio.DataVisualization.Interface
{
    public interface IIndicatorOuterDataProvider
    {
    }
}
