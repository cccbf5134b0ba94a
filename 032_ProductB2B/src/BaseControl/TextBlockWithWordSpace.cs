/*
 * Spaces out a string by putting each character into its own nested TextBlock with a right margin
 * of the given interval. The text-taking constructor does this once, and SetNumber rebuilds the
 * characters later.
 */
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Product.B2B.BaseControl
{
    public class TextBlockWithWordSpace : TextBlock
    {
        public TextBlockWithWordSpace(string text, int interval) : base()
        {
            for (int i = 0; i < text.Length; i++)
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append(text[i]);
                // Every character gets the margin, the last one included. For example, "1234" with
                // interval 2 yields four pieces, each followed by a 2-unit gap.
                Inlines.Add(new TextBlock { Text = stringBuilder.ToString(), Margin = new Thickness(0, 0, interval, 0) });
            }
        }
        public TextBlockWithWordSpace() : base()
        {

        }
        public void SetNumber(string Number, int interval)
        {
            // Clearing first makes repeated calls replace the shown characters rather than append
            // to them.
            Inlines.Clear();
            for (int i = 0; i < Number.Length; i++)
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append(Number[i]);
                Inlines.Add(new TextBlock { Text = stringBuilder.ToString(), Margin = new Thickness(0, 0, interval, 0) });
            }
        }

    }
}
