/*
 * Registers a module under the WeiTuoDetail widget key that creates a widget bound to itself.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class WeiTuoDetailModule : ViewableModule
    {
        public override string WidgetKey { get { return WidgetKeys.WeiTuoDetail; } }

        public override Widget CreateWidget()
        {
            return new WeiTuoDetailWidget(this);
        }
    }
}
