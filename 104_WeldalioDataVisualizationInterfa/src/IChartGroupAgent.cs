/*
 * A factory contract that builds a chart group for a given ChartFamily.
 */
namespace Weldalio.DataVisualization.Interface
{
    public interface IChartGroupAgent
    {
        IRefactoryChartGroup MakeChartGroup(ChartFamily chartFamily);
    }
}
