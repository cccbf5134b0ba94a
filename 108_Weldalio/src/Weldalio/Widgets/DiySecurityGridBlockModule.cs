/*
 * Registers the DIY security grid block module, which creates a DiyBlockSecurityGridListWidget
 * with the given owner window, or with null when no window is supplied.
 */
using Weldalio.Interface;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class DiySecurityGridBlockModule : Weldalio.Sdk.ModuleModel.ViewableModule
    {
        public override string WidgetKey => WidgetKeys.DiySecurityGridBlock;
        public override Widget CreateWidget()
        {
            return new DiyBlockSecurityGridListWidget(null);
        }
        public override Widget CreateWidget(Weldalio.Sdk.LayoutWindow ownerWindow)
        {
            return new DiyBlockSecurityGridListWidget(ownerWindow);
        }
    }
}
