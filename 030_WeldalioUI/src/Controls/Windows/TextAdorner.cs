/*
 * Adorner that paints one formatted string near the right edge of the adorned element. Its
 * position comes from an Offset measured inward from that edge and down from the top. SetText
 * rebuilds the text with a shared normal typeface and a brush looked up by key in Theme.Brushes.
 */
using System.Windows;
using System.Windows.Media;

namespace Weldalio.UI.Controls.Windows
{
    public class TextAdorner : WeldalioShapeAdorner
    {
        /// <summary>
        /// 自定义渲染内容
        /// </summary>
        /// <param name="drawingContext"></param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            if (!CanDraw || !IsAdorned) return;

            // Example: a 200-wide element with Offset (40, 4) places the text's top-left corner at
            // (160, 4), 40 left of the right edge.
            var width = AdornedElement.RenderSize.Width;

            drawingContext.DrawText(FormatedText, new Point(width - Offset.X, Offset.Y));
        }

        private static readonly Typeface tf = new(Theme.Fonts.DefaultFontFamily,
                                                  FontStyles.Normal,
                                                  FontWeights.Normal,
                                                  FontStretches.Normal);

        /// <summary>
        /// 文本偏移位置
        /// </summary>
        public Point Offset { get; set; }

        /// <summary>
        /// Replaces FormatedText only. Setting it does not invalidate the adorner, so the new text
        /// shows on the next render pass.
        /// </summary>
        public void SetText(string val, double fontSize = 13, string brushKey = "Brush.Red6")
        {
            FormatedText = new FormattedText(val, System.Globalization.CultureInfo.CurrentCulture,
                                           FlowDirection.LeftToRight, tf, fontSize, Theme.Brushes[brushKey]);

        }
        /// <summary>
        /// 文本内容
        /// </summary>
        public FormattedText FormatedText { get; set; } = new(string.Empty,
                                                          System.Globalization.CultureInfo.CurrentCulture,
                                                          FlowDirection.LeftToRight, tf,
                                                          13,
                                                          Theme.Brushes[BrushKeys.Red6]);

        public TextAdorner(UIElement adornedElement) : base(adornedElement)
        {
        }
    }
}
