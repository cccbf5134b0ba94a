/*
 * Ties a widget key to factory methods that build the security grid list widget, either with an
 * owning layout window or with none.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class DiySecurityGridListModule : ViewableModule
    {
        public override string WidgetKey { get { return WidgetKeys.DiySecurityGridList; } }
        /// <summary>
        /// Without a window, the widget is built with a null owner.
        /// </summary>
        public override Widget CreateWidget() { return new DiySelfBlockSecurityGridListWidget(null); }
        public override Widget CreateWidget(LayoutWindow ownerWindow) { return new DiySelfBlockSecurityGridListWidget(ownerWindow); }
    }
}
