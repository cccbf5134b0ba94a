/*
 * A button that takes its font size and its caller-given content from resource keys and has wide
 * horizontal padding.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI.Controls;

namespace Product.B2B.BaseControl
{
    public class CancelButton : Button
    {
        public CancelButton(string contentKey) : base()
        {
            this.SetFontSizeKey("FontSize.Normal");
            this.SetContentKey(contentKey);
            Padding = new Thickness(30, 4, 30, 4);
        }
    }
}
