/*
 * Ties the key WidgetKeys.BlockStockAddSecurities to this module, and on each CreateWidget call
 * builds a new BlockStockSetPanelWidget that is given this module.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class BlockStockAddSecutiryPanelModule : ViewableModule
    {
        public override string WidgetKey
        {
            get
            {
                return WidgetKeys.BlockStockAddSecurities;
            }
        }

        public override Widget CreateWidget()
        {
            return new BlockStockSetPanelWidget(this);
        }
    }
}
