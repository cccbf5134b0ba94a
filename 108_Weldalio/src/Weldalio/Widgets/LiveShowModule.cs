/*
 * Registers the LiveShow widget key and builds a LiveShowWidget bound to this module on request.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class LiveShowModule : ViewableModule
    {
        public LiveShowModule()
            : base()
        {
        }

        public override string WidgetKey { get { return WidgetKeys.LiveShow; } }

        public override Widget CreateWidget()
        {
            return new LiveShowWidget(this);
        }
    }
}
