using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// A label that shows its text in an inner TextBlock, so that the text can be aligned,
    /// padded, wrapped and underlined inside the label's own border and padding.
    /// </summary>
    public class TextLabel : Label
    {
        /// <summary>
        /// The inner text block; public so callers can style it or fill its inlines directly.
        /// </summary>
        public TextBlock text = new TextBlock();

        public TextLabel()
        {
            Content = text;
        }

        public string Text
        {
            get { return text.Text; }
            set { text.Text = value; }
        }

        public Thickness TextPadding
        {
            get { return text.Padding; }
            set { text.Padding = value; }
        }

        public TextAlignment TextAlignment
        {
            get { return text.TextAlignment; }
            set { text.TextAlignment = value; }
        }

        public TextWrapping wrapping
        {
            get { return text.TextWrapping; }
            set { text.TextWrapping = value; }
        }

        /// <summary>
        /// Setting false removes every decoration of the text, not only the underline.
        /// </summary>
        public bool show_underline
        {
            set { text.TextDecorations = value ? TextDecorations.Underline : null; }
        }
    }
}
