/*
 * Maps its widget key to a new USABeforeAndAfterChartGroup. The group is ungrouped, typed as 台基
 * with only the volume-pack indicator, and laid out before it is returned.
 */
using Weldalio.DataVisualization;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Collections.Generic;

namespace Weldalio.Widgets.NewChart
{
    public class USABeforeAndAfterChartGroupModule : ViewableModule
    {
        public override string WidgetKey
        {
            get
            {
                return WidgetKeys.USABeforeAndAfterChartGroup;
            }
        }
        public override Widget CreateWidget()
        {
            var chart = new USABeforeAndAfterChartGroup(this)
            {
                CastGroup = WidgetGroups.NoGroup
            };
            chart.ChartGroupType = ChartGroupBusType.台基;
            chart.AllIndicatorKeys = new HashSet<string>() { indictorskeys.VolumePack};
            // InitializeLayout is the final step, after the group type and indicator assignments,
            // in the same order as the other chart modules.
            chart.InitializeLayout();
            return chart;
        }
    }
}
