/*
 * Ties the add-securities widget key to a new BlockStockSetPanelWidget, which gets this module
 * when created.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class BlockStockAddSecuritiesModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.BlockStockAddSecurities;

        public override Widget CreateWidget() => new BlockStockSetPanelWidget(this);
    }
}
