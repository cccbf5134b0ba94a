/*
 * Text layout helpers that share one Typeface built from the theme's default font family at normal
 * style, weight and stretch. The two extension methods set a maximum height or width, skip a null
 * text and write only when the value differs. GetFormattedText builds left-to-right text in the
 * current culture with that typeface, so the result has normal weight.
 */
using Weldalio.UI;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Table.Infrastructure.Utils
{
    internal static class FormattedTextHelper
    {
        public static readonly Typeface tf = new(Theme.Fonts.DefaultFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
        public static void SetMaxTextHeight(this FormattedText formattedText, double maxHeight)
        {
            if(formattedText != null)
            {
                if (formattedText.MaxTextHeight != maxHeight)
                {
                    formattedText.MaxTextHeight = maxHeight;
                }
            }
        }
        public static void SetMaxTextWidth(this FormattedText formattedText, double maxWidth)
        {
            if(formattedText != null)
            {
                if (formattedText.MaxTextWidth != maxWidth)
                {
                    formattedText.MaxTextWidth = maxWidth;
                }
            }
        }
        
        public static FormattedText GetFormattedText(string text, Brush brush, double size)
        {
            return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, tf, size, brush);
        }

    }
}
