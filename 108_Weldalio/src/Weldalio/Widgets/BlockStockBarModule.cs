/*
 * Module that exposes the block stock bar under its widget key and, when asked, builds a
 * BlockStockBarWidget bound to this module.
 */
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using Weldalio.UI;
using Weldalio.Sdk;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    public class BlockStockBarModule : ViewableModule
    {
        public override string WidgetKey
        {
            get { return WidgetKeys.BlockStockBar; }
        }
        public override Widget CreateWidget()
        {
            return new BlockStockBarWidget(this);
        }
    }
}
