/*
 * A radio button that Tab navigation skips, with a 1-unit margin. Its content can come from a
 * resource key.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    public class WeldalioRadioButton : RadioButton
    {
        public string ContentKey
        {
            get => _ContentKey;
            set
            {
                _ContentKey = value;
                // Content follows the resource with this key and updates when that resource
                // changes.
                SetResourceReference(ContentProperty, value);
            }
        }
        string _ContentKey = string.Empty;
        public WeldalioRadioButton()
        {
            IsTabStop = false;
            Margin = new Thickness(1);
        }
    }
}
