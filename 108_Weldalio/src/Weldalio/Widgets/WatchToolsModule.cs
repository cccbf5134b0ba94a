/*
 * Ties the WatchTools widget key to this module and returns a fresh WatchToolsWidget bound to it
 * each time CreateWidget is called.
 */
using Weldalio.Core;

namespace Weldalio.Widgets
{
    public class WatchToolsModule : Weldalio.Sdk.ModuleModel.ViewableModule
    {
        public override string WidgetKey => Sdk.ModuleModel.WidgetKeys.WatchTools;

        public override Sdk.ModuleModel.Widget CreateWidget()
        {
            return new WatchToolsWidget(this);
        }
    }
}
