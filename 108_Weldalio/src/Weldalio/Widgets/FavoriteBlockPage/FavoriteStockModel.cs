/*
 * Module descriptor for the favorite-stock widget: supplies its widget key and title, and creates
 * a FavoriteStockWidget bound to this module.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets.FavoriteBlockPage
{
    public class FavoriteStockModel : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.FavoriteStockWidget;

        public override string WidgetTitle => WidgetTitles.FavoriteStockWidget;

        public override Widget CreateWidget()
        {
            return new FavoriteStockWidget(this);
        }
    }
}
