/*
 * Registers under WidgetKeys.FutureSecurityList, and on each CreateWidget call returns a new
 * FutureSecurityListWidget bound to this module.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;


namespace Weldalio.Widgets.FuturePro
{
    public class FutureSecurityListModule : ViewableModule
    {
        public FutureSecurityListModule()
        {
        }
        
        public override string WidgetKey
        {
            get
            {
                return WidgetKeys.FutureSecurityList;
            }
        }
        public override Widget CreateWidget()
        {
            return new FutureSecurityListWidget(this);
        }

    }
}
