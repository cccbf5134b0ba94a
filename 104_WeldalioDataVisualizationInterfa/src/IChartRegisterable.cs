using System.Collections.Generic;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// A chart group that chart functions (menus, tools, components) register with, as the chart
    /// group factory, the component agent and the pages hand them over; ListFunc holds them in the
    /// order they came.
    /// </summary>
    public interface IChartRegisterable
    {
        List<IChartFunction> ListFunc { get; }

        void RegisterFunction(IChartFunction value);
    }
}
