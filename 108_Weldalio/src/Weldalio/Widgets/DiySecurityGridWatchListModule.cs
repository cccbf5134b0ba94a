/*
 * Ties the WidgetKeys.DiySecurityGridWatchList key to a module whose two CreateWidget overloads
 * both build a DiyWatchListSecurityGridListWidget.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class DiySecurityGridWatchListModule : ViewableModule
    {
        public override string WidgetKey
        {
            get { return WidgetKeys.DiySecurityGridWatchList; }
        }

        public override Widget CreateWidget()
        {
            // Without an owner, null is passed as the layout window.
            return new DiyWatchListSecurityGridListWidget(null);
        }

        public override Widget CreateWidget(LayoutWindow ownerWindow)
        {
            return new DiyWatchListSecurityGridListWidget(ownerWindow);
        }
    }
}
