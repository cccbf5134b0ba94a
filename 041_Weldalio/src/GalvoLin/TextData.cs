/*
 * Pairs a WPF FormattedText with a position and a window size, and draws the text at that
 * position.
 */
using System.Windows;
using System.Windows.Media;

namespace GalvoLin
{
    public class TextData
    {
        public FormattedText Text { get; set; }
        public Point TextPoint { get; set; }
        public Point WindowSize { get; set; }
        public TextData(FormattedText text, Point windowSize)
        {
            Text = text;
            WindowSize = windowSize;
        }
        public void Draw(DrawingContext dc)
        {
            // Draws at (0,0) unless a caller has assigned TextPoint, which the constructor never
            // sets.
            dc.DrawText(Text, TextPoint);
        }
    }
}
