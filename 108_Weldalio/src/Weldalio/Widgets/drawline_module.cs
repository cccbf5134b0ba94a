/*
 * Plugs the draw-line tools into the module model: WidgetKey returns WidgetKeys.DrawLineTools, and
 * each CreateWidget call builds a new drawline_Widget given this module.
 */
using System.Windows;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class drawline_module : ViewableModule
    {
        public drawline_module()
        {
        }

        public override string WidgetKey
        {
            get { return WidgetKeys.DrawLineTools; }
        }

        public override Widget CreateWidget()
        {
            return new drawline_Widget(this);
        }
    }
}
