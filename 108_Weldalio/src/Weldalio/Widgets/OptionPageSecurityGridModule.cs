/*
 * Registers under WidgetKeys.OptionPageSecurityGrid; each CreateWidget call returns a new
 * OptionPageSecurityGridWidget.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class OptionPageSecurityGridModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.OptionPageSecurityGrid;

        public override Sdk.ModuleModel.Widget CreateWidget()
        {
            return new NewSecurityGrid.OptionPageSecurityGridWidget();
        }
    }
}
