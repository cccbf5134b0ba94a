/*
 * Ties the FiveHundredPrice widget key to this module and creates a new FiveHundredPriceWidget
 * bound to it on each CreateWidget call.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class FiveHundredPriceModule : ViewableModule
    {
        public override string WidgetKey
        {
            get
            {
                return WidgetKeys.FiveHundredPrice;
            }
        }
        public override Widget CreateWidget()
        {
            return new FiveHundredPriceWidget(this);
        }
    }
}
