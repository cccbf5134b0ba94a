/*
 * Subclasses MainWidget for GaltaLia, passing the parent module to the base constructor and adding
 * nothing else.
 */
using Newtonsoft.Json;
using Weldalio.Common;
using Weldalio.Widgets;
using System.Windows;


using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Api;

namespace Product.B2B.GaltaLia
{
    class MainWidgetSpecial : MainWidget
    {
        public MainWidgetSpecial(ViewableModule parent_module) : base(parent_module)
        {

        }
    }
}
