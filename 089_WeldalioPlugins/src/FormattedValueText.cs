using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Plugins
{
    /// <summary>
    /// A tile's value text, laid out to fit its tile: the largest font from the map's sizes that
    /// fits the width and height, none when even the smallest does not.
    /// </summary>
    public class FormattedValueText
    {
        private static readonly double[] FontSizes = { 16, 14, 12, 10 };

        public double MaxTextWidth { get; private set; }

        public double MaxTextHeight { get; private set; }

        public string Text { get; private set; }

        public FormattedText Formatted { get; private set; }

        /// <summary>
        /// Lays out <paramref name="text"/> in the given box; the same text and box keep the earlier
        /// layout unless <paramref name="refresh"/> is set.
        /// </summary>
        public FormattedText GetFormattedText(string text, double maxWidth, double maxHeight, bool refresh)
        {
            if (!refresh && Formatted != null && text == Text && maxWidth == MaxTextWidth && maxHeight == MaxTextHeight)
            {
                return Formatted;
            }

            Text = text;
            MaxTextWidth = maxWidth;
            MaxTextHeight = maxHeight;
            Formatted = null;
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            var typeface = new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
            foreach (var size in FontSizes)
            {
                var formatted = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, size, Brushes.White, 1.0);
                if (formatted.Width <= maxWidth && formatted.Height <= maxHeight)
                {
                    Formatted = formatted;
                    break;
                }
            }
            return Formatted;
        }
    }
}
