/*
 * Module descriptor for the recent-stock widget: supplies its widget key and title, and creates a
 * RecentStockWidget bound to this module.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets.FavoriteBlockPage
{
    public class RecentStockModel : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.RecentStockWidget;

        public override string WidgetTitle => WidgetTitles.RecentStockWidget;

        public override Widget CreateWidget()
        {
            return new RecentStockWidget(this);
        }
    }
}
