namespace Weldalio.DataVisualization.Interface
{
    public interface IRefactoryChartGroup
    {
    }
}
