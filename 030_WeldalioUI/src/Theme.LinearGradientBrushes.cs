using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.UI
{
    public partial class Theme
    {
        /// <summary>The theme's gradient brushes by key (the quote rows' rise and fall flash).</summary>
        public static SourceLinearGradientBrush LinearGradientBrushes => SourceLinearGradientBrush.Current;
    }

    /// <summary>
    /// A gradient brush of the theme by key. No theme dictionary ships one for the quote rows' flash, so
    /// "AnimationRise" and "AnimationFall" are made from the theme's rise and fall colours: the
    /// colour at a third of its strength on the left, fading out to the right. Any other key the theme
    /// does not hold gives a transparent brush.
    /// </summary>
    public class SourceLinearGradientBrush
    {
        internal static SourceLinearGradientBrush Current { get; } = new SourceLinearGradientBrush();

        static readonly Dictionary<string, string> FlashColorKeys = new Dictionary<string, string>
        {
            { "AnimationRise", BrushKeys.DataRise },
            { "AnimationFall", BrushKeys.DataFall },
        };

        private SourceLinearGradientBrush()
        {
        }

        public Brush this[string key]
        {
            get
            {
                if (string.IsNullOrEmpty(key))
                {
                    return System.Windows.Media.Brushes.Transparent;
                }
                if (Application.Current?.TryFindResource(key) is LinearGradientBrush held)
                {
                    return held;
                }
                if (!FlashColorKeys.TryGetValue(key, out var colorKey))
                {
                    return System.Windows.Media.Brushes.Transparent;
                }
                Color color = Theme.SolidColorBrushes[colorKey].Color;
                var brush = new LinearGradientBrush(Color.FromArgb(0x55, color.R, color.G, color.B), Color.FromArgb(0, color.R, color.G, color.B), 0);
                brush.Freeze();
                return brush;
            }
        }
    }
}
