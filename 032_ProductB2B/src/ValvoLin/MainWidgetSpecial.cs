/*
 * Main widget for this product; its constructor only passes the parent module to the base
 * constructor.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Product.B2B.ValvoLin
{
  internal class MainWidgetSpecial : MainWidget
  {
    public MainWidgetSpecial(ViewableModule parent_module) :
      base(parent_module)
    {
    }
  }
}
