/*
 * A viewable module that reports a fixed widget key and creates its news widget on request.
 */
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.ViewModel;

namespace Weldalio.Widgets.FuturePro
{
    public class ExpressNewsModule : ViewableModule
    {
        public ExpressNewsModule() { }
        public override string WidgetKey
        {
            get { return WidgetKeys.ExpressNews; }
        }

        public override Widget CreateWidget()
        {
            // Each call builds a new widget and passes it this module instance.
            return new ExpressNewsWidget(this);
        }
    }
}
