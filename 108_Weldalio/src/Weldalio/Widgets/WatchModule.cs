/*
 * Ties the Watch widget key to this module and returns a fresh WatchWidget bound to it whenever
 * CreateWidget is called.
 */
using Weldalio.Core;

namespace Weldalio.Widgets
{
    public class WatchModule : Weldalio.Sdk.ModuleModel.ViewableModule
    {
        public override string WidgetKey => Sdk.ModuleModel.WidgetKeys.Watch;

        public override Sdk.ModuleModel.Widget CreateWidget()
        {
            return new WatchWidget(this);
        }
    }
}
