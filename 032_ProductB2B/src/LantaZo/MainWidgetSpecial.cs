/*
 * Derives from MainWidget only to pass the parent module to the base constructor; it adds no
 * behavior of its own.
 */
using Weldalio.Common;
using Weldalio.LayoutManager;
using Weldalio.Sdk.ModuleModel;
using System.Windows;

namespace Product.B2B.LantaZo
{
    class MainWidgetSpecial : MainWidget
    {
        public MainWidgetSpecial(Weldalio.Sdk.ModuleModel.ViewableModule parent_module) : base(parent_module)
        {

        }
        
        
        
    }
}
