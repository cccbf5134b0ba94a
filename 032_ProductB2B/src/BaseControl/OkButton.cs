/*
 * Like CancelButton, this button takes its font size and content from resource keys and has wide
 * padding, and it also sets its foreground from a login brush key.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI.Controls;

namespace Product.B2B.BaseControl
{
    public class OkButton : Button
    {
        public OkButton(string contentKey) : base()
        {
            this.SetFontSizeKey("FontSize.Normal");
            this.SetContentKey(contentKey);
            this.SetForegroundKey(LoginBrushKeys.Foreground3);
            Padding = new Thickness(30, 4, 30, 4);
        }
    }
}
