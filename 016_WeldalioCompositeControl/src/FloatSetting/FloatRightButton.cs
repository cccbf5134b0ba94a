/*
 * Implicit styles match only the exact type, so this reference gives the subclass the style keyed
 * by Button.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.CompositeControl.FloatSetting
{
    public class FloatRightButton : Button
    {
        public FloatRightButton()
        {
            this.SetResourceReference(FrameworkElement.StyleProperty, typeof(Button));
        }
    }
}
