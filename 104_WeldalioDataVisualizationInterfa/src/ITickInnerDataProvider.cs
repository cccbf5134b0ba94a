namespace Weldalio.DataVisualization.Interface
{
    public interface ITickInnerDataProvider
    {
    }
}
