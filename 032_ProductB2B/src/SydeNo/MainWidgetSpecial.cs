/*
 * Subclasses MainWidget for SydeNo, passing the parent module to the base constructor and adding
 * nothing else.
 */
using Weldalio.Common;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Windows;
using System.Windows.Controls;

namespace Product.B2B.SydeNo
{
    class MainWidgetSpecial : MainWidget
    {
        public MainWidgetSpecial(ViewableModule parent_module) : base(parent_module)
        {
          
        }

    }
}
