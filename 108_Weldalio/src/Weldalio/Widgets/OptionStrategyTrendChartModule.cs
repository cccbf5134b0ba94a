/*
 * Registers the option-strategy trend chart under its widget key, returning a new
 * OptionStrategyTrendChartWidget each time CreateWidget is called.
 */
using Weldalio.CompositeControl.OptionControl;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    public class OptionStrategyTrendChartModule : ViewableModule
    {
        public OptionStrategyTrendChartModule()
        { }

        public override string WidgetKey => WidgetKeys.OptionStrategyTrend;

        public override Widget CreateWidget()
        {
            return new OptionStrategyTrendChartWidget();
        }
    }
}
