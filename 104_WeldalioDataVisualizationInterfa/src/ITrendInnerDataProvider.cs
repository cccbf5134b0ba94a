namespace Weldalio.DataVisualization.Interface
{
    public interface ITrendInnerDataProvider
    {
    }
}
