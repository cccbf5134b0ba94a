/*
 * A RadioButton whose Content and font size follow resource keys, kept out of Tab navigation with
 * side padding.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    public class TradeSellButton : RadioButton
    {
        public string ContentKey
        {
            get => _ContentKey;
            set
            {
                _ContentKey = value;
                // The dynamic reference makes Content follow later changes to that resource; the
                // stored key only serves the getter.
                SetResourceReference(ContentControl.ContentProperty, value);
            }
        }
        
        string _ContentKey = string.Empty;
        
        public TradeSellButton()
        {
            // Font size follows the shared normal-size resource.
            SetResourceReference(Control.FontSizeProperty, FontKeys.Normal);
            IsTabStop = false;
            Padding = new Thickness(7, 0, 7, 0);
        }
    }
}
