/*
 * Binds the finance page to WidgetKeys.FinancePage and creates a FinancePageWidget for this module
 * whenever a widget is requested.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class FinancePageModule : ViewableModule
    {
        public FinancePageModule()
        {

        }

        public override string WidgetKey => WidgetKeys.FinancePage;

        public override Widget CreateWidget()
        {
            return new FinancePageWidget(this);
        }
    }
}
