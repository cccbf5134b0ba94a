/*
 * Declares a viewable module under the express news key that builds its widget on request.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class ExpressNewsModule : ViewableModule
    {
        public ExpressNewsModule()
        {

        }

        public override string WidgetKey { get { return WidgetKeys.ExpressNews; } }

        public override Widget CreateWidget()
        {
            // Each call creates a new widget that is given this module instance.
            return new ExpressNewsWidget(this);
        }
    }
}
