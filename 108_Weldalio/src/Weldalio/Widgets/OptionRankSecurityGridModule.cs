/*
 * Registers under WidgetKeys.OptionRankSecurityGrid; each CreateWidget call returns a new
 * OptionRankSecurityGridWidget.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class OptionRankSecurityGridModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.OptionRankSecurityGrid;

        public override Sdk.ModuleModel.Widget CreateWidget()
        {
            return new NewSecurityGrid.OptionRankSecurityGridWidget();
        }
    }
}
