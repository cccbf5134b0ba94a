/*
 * Registers a viewable module under the futures main-invest widget key and creates its widget.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class FuturesMainInvestModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.FuturesMainInvest;

        public override Widget CreateWidget()
        {
            return new FuturesMainInvestWidget();
        }
    }
}
