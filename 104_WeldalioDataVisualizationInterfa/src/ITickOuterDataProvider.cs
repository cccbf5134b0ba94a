namespace Weldalio.DataVisualization.Interface
{
    public interface ITickOuterDataProvider : IBaseOuterDataProvider
    {
    }
}
