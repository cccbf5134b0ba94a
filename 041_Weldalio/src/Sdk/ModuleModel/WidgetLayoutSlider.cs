/*
 * A TabControl subtype adding no members; its constructor only calls the base constructor.
 */
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using Weldalio.Sdk.Controls;
using System.Windows.Threading;
using Weldalio.Core;

namespace Weldalio.Sdk.ModuleModel
{
    public class WidgetLayoutSlider : TabControl
    {
        public WidgetLayoutSlider()
            : base()
        {
        }
    }
}
