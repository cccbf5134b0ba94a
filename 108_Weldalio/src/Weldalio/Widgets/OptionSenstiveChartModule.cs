/*
 * Maps WidgetKeys.OptionSenstiveChart to an OptionSenstiveChartWidget, building a new instance on
 * every CreateWidget call so no widget is shared between hosts.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    //期权敏感字分析图
    public class OptionSenstiveChartModule : ViewableModule
    {
        public override string WidgetKey
        {
            get { return WidgetKeys.OptionSenstiveChart; }
        }

        public OptionSenstiveChartModule()
            : base()
        { }

        public override Widget CreateWidget()
        {
            return new OptionSenstiveChartWidget();
        }
    }
}
