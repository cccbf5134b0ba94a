/*
 * Maps its widget key to an after-trading chart group, built ungrouped with the 台基 group type and
 * a single indicator key, then laid out before being returned.
 */
using Weldalio.DataVisualization;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

using System.Collections.Generic;

namespace Weldalio.Widgets.NewChart
{
    public class AfterTradingChartGroupModule : ViewableModule
    {
        public override string WidgetKey
        {
            get
            {
                return WidgetKeys.AfterTradingWidget;
            }
        }
        public override Widget CreateWidget()
        {
            var chart = new AfterChartGroup(this)
            {
                CastGroup = WidgetGroups.NoGroup
            };
            chart.ChartGroupType = ChartGroupBusType.台基;
            // The indicator set holds only the volume pack key; InitializeLayout runs after this
            // assignment.
            chart.AllIndicatorKeys = new HashSet<string>() { indictorskeys.VolumePack };
            chart.InitializeLayout();
            return chart;
        }
    }
}
