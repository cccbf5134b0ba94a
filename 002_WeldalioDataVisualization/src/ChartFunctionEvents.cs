using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.DataVisualization.Interface;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// A chart group's event that has no entry of its own in the group's event table
    /// (BaseChartGroup.InitializeEventDic) is raised on the group's NotifyCostomizedEvent; from there it
    /// reaches each registered function that asked for it in its NeededEvents.
    /// </summary>
    public static class ChartFunctionEvents
    {
        public static void HandOnToListeners(IEnumerable<IChartFunction> functions, EventType type, EventArgs e)
        {
            foreach (IChartFunction function in functions.ToArray())
            {
                if (function.NeededEvents != null && function.NeededEvents.Contains(type))
                    function.OnNotifyCustomizedEvent(type, e);
            }
        }
    }
}
