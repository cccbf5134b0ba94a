namespace Weldalio.DataVisualization.Interface
{
    public interface ITrendOuterDataProvider : IBaseOuterDataProvider
    {
    }
}
