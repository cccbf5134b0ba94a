/*
 * Registers under WidgetKeys.TurnoverStatistic and returns a new TurnoverStatisticWidget bound to
 * this module on each CreateWidget call.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets.FuturePro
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
