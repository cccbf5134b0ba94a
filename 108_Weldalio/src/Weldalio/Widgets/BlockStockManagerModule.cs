/*
 * Ties the block stock manager widget key to a new BlockStockManagerWidget, created without any
 * module reference.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class BlockStockManagerModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.BlockStockManager;

        public override Widget CreateWidget() => new BlockStockManagerWidget();
    }
}
