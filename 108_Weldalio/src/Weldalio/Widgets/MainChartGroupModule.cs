/*
 * Registers the main chart group widget: the module reports its widget key and creates a
 * MainChartGroup bound to itself.
 */
using Weldalio.DataVisualization;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Widgets;

namespace Weldalio.Widgets
{
    public class MainChartGroupModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.MainChartGroup;

        public override Widget CreateWidget()
        {
            return new MainChartGroup(this);
        }
    }
}
