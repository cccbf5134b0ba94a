/*
 * Registers the futures product chains view under its widget key; CreateWidget builds a
 * FuturesProductChainsWidget bound to this module.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class FuturesProductChainsModule : ViewableModule
    {
        public override Widget CreateWidget()
        {
            return new FuturesProductChainsWidget(this);
        }

        public override string WidgetKey => Sdk.ModuleModel.WidgetKeys.FuturesProductChains;
    }
}
