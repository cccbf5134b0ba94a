/*
 * Wraps a single TextBlock in a Border and forwards text, wrapping, padding, alignment and
 * underline settings to it, so callers style the text through the border. Three of these
 * forwarders are write-only.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// 显示取消执行的选项
    /// </summary>
    public class BorderText : Border
    {
        public TextBlock text = new TextBlock();
        public BorderText()
        {
            Child = text;
        }
        public void SetBackgroundKey(string background_key)
        {
            // This is a resource reference rather than a fixed value, so the background is re-read
            // whenever the keyed resource changes.
            SetResourceReference(Border.BackgroundProperty, background_key);
        }
        public string Text
        {
            get { return text.Text; }
            set
            {
                text.Text = value;
            }
        }
        public TextWrapping wrapping
        {
            set { text.TextWrapping = value; }
        }
        public Thickness TextPadding
        {
            get { return text.Padding; }
            set { text.Padding = value; }
        }

        public TextAlignment TextAlignment
        {
            set
            {
                text.TextAlignment = value;
            }
        }
        public bool show_underline
        {
            set
            {
                // Setting false clears all text decorations, not just the underline.
                text.TextDecorations = value ? TextDecorations.Underline : null;
            }
        }
    }
}
