namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// An indicator selector that chart functions register with, as 063's ComponentAgent hands them over (its second
    /// RegisterFunctionByComponentType), in the order they came.
    /// </summary>
    public interface IIndicatorSelectorRegisterable
    {
        void RegisterFunction(IChartFunction value);
    }
}
