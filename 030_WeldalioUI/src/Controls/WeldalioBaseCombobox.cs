/*
 * A ComboBox base with two write-only setters: StyleKey binds Style to a dynamic resource by key
 * and ignores null or empty keys, and Size stores the widget size in an attached property.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI.Attach;

namespace Weldalio.UI.Controls
{
    public class WeldalioBaseComboBox : ComboBox
    {
        public WeldalioBaseComboBox()
        {
        }

        public string StyleKey
        {
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    this.SetResourceReference(StyleProperty, value);
                }
            }
        }

        public WidgetSize Size
        {
            set => SetValue(WeldalioInfoElement.WidgetSizeProperty, value);
        }
    }
}
