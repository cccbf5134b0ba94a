/*
 * Ties this module to the turnover statistic widget key and creates a widget bound to this module.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class TurnoverStatisticModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.TurnoverStatistic;
        public override Widget CreateWidget()
        {
            return new TurnoverStatisticWidget(this);
        }
    }
}
