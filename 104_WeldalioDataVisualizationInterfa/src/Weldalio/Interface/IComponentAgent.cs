using System.Collections.Generic;
using Weldalio.DataVisualization.Interface;

namespace Weldalio.Interface
{
    /// <summary>
    /// Builds a chart group's functions from component kinds (registered under WidgetKeys.RefactoryComponent;
    /// 063's ComponentAgent): the functions of the chosen kinds for a chart family, and their registration on a
    /// chart group in that order.
    /// </summary>
    public interface IComponentAgent
    {
        void InitFunctionByComponentType(ChartFamily family, List<ComponentType> listType, ref List<IChartFunction> fuctionList, bool isAllowDragFloat = true, bool isDeputyChart = false);

        void RegisterFunctionByComponentType(IChartRegisterable chartGroup, List<IChartFunction> functionList);
    }
}
