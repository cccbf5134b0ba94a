/*
 * Ties the key WidgetKeys.BlockStockManager to this module, and on each CreateWidget call builds a
 * new BlockStockManagerWidget that is given this module.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class BlockStockManagerPanelModule : ViewableModule
    {
        public override string WidgetKey
        {
            get
            {
                return WidgetKeys.BlockStockManager;
            }
        }

        public override Widget CreateWidget()
        {
            return new BlockStockManagerWidget(this);
        }
    }
}
