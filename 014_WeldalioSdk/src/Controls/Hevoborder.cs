/*
 * A small bordered label. A Border with 2-unit corners wraps one centred TextBlock, and the text
 * font size and foreground come from theme resource keys.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Weldalio.UI.Controls;
using Weldalio.UI;
using System.Windows.Media;

namespace Weldalio.Sdk.Controls
{
    public class Hevoborder:Border
    {
        public TextBlock textBlock;

        private double _height;
        /// <summary>
        /// The setter only stores the number and resets the text font size to the theme's Smaller
        /// size. The Border's layout height is not changed.
        /// </summary>
        public double Height
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
                textBlock.FontSize = Weldalio.UI.Theme.Fonts.Smaller;
            }
        }

        public string Text
        {
            get
            {
                return textBlock.Text;
            }
            set
            {
                textBlock.Text = value;
            }
        }

        /// <summary>
        /// The optional alignment applies to both the border and its text.
        /// </summary>
        public Hevoborder(VerticalAlignment verticalAlignment = VerticalAlignment.Center)
        { 
            //将文字放到border中 
            textBlock = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                TextAlignment = TextAlignment.Center,
            };
            this.CornerRadius = new CornerRadius(2);
            this.BorderThickness = new Thickness(1);
            this.SetBorderBrushKey(BrushKeys.L2);
            this.HorizontalAlignment = HorizontalAlignment.Center;
            this.VerticalAlignment = verticalAlignment;
            textBlock.VerticalAlignment = verticalAlignment;
            textBlock.SetFontSizeKey(FontKeys.Smaller);
            this.Child = textBlock;
        }

        public void SetForegroundKey(string foreground_key)
        {
            // SetResourceReference binds the foreground to the resource key dynamically, so the
            // text updates if that resource is replaced.
            textBlock.SetResourceReference(TextBlock.ForegroundProperty, foreground_key);
        }
    }
}
