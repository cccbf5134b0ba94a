/*
 * Implicit styles match only the exact type, so this subclass is pointed at the style keyed by
 * ItemButton.
 */
using Weldalio.Interface;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.CompositeControl.FloatSetting
{
    public class FloatLeftButton : ItemButton
    {
        public FloatLeftButton()
        {
            this.SetResourceReference(FrameworkElement.StyleProperty, typeof(ItemButton));
        }
    }
}
