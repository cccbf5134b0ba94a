/*
 * Draws a fixed 16 x 16 rounded badge around a centered TextBlock. UpdateText and UpdateForeground
 * change its label and color, so one instance can be relabeled and recolored when reused.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.DataVisualization.Component
{
    internal class CandleMarkTextControl : Border
    {
        private readonly TextBlock _tbMark;
        public CandleMarkTextControl()
        {
            // Matches BuySellMark.MARKTEXTWIDTH so candle badges fit the placement math.
            Width = 16;
            Height = 16;
            CornerRadius = new CornerRadius(1.5);
            BorderThickness = new Thickness(1);
            _tbMark = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
            };
            _tbMark.SetFontSizeKey(FontKeys.Smaller);
            Child = _tbMark;
        }

        public void UpdateForeground(Brush brush)
        {
            _tbMark.Foreground = brush;
        }

        public void UpdateText(string text)
        {
            _tbMark.Text = text;
        }
    }
}
