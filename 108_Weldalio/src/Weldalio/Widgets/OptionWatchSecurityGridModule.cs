/*
 * Registers under WidgetKeys.OptionWatchSecurityGrid; each CreateWidget call returns a new
 * OptionWatchSecurityGridWidget.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class OptionWatchSecurityGridModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.OptionWatchSecurityGrid;

        public override Sdk.ModuleModel.Widget CreateWidget()
        {
            return new NewSecurityGrid.OptionWatchSecurityGridWidget();
        }
    }
}
