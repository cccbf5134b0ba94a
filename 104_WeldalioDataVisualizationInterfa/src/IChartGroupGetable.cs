/*
 * Exposes a read-only current chart group to callers.
 */
namespace Weldalio.DataVisualization.Interface
{
    public interface IChartGroupGetable
    {
        IRefactoryChartGroup CurrentChartGroup { get; }
    }
}
