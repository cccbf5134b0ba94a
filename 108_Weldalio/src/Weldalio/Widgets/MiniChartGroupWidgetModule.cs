/*
 * Module that creates MiniChartGroup widgets under the MiniChartGroupWidget key and title.
 * CreateMiniWidgets builds the same widget but first sets its chart bar types through
 * IChangeTrendCanldeSettable.
 */
using Weldalio.DataVisualization;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class MiniChartGroupWidgetModule : ViewableModule
    {
        public MiniChartGroupWidgetModule() { }

        public override string WidgetKey => WidgetKeys.MiniChartGroupWidget;

        public override string WidgetTitle => WidgetTitles.MiniChartGroupWidget;

        public override Widget CreateWidget()
        {
            return new MiniChartGroup(this);
        }


        public override Widget CreateMiniWidgets(ChartGroupBarTypes chartGroupBarTypes)
        {
            MiniChartGroup c = new MiniChartGroup(this);
            (c as IChangeTrendCanldeSettable).CurrentChartTypes = chartGroupBarTypes;
            return c;
        }
    }
}
