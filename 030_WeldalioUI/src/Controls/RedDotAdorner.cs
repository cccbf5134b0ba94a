/*
 * An adorner that draws a small red dot near the top-right area of the adorned element.
 */
using System.Windows;
using System.Windows.Media;

namespace Weldalio.UI.Controls
{
    public class RedDotAdorner : WeldalioShapeAdorner
    {
        /// <summary>
        /// 偏移量
        /// </summary>
        public Point Offset { get; set; }

        /// <summary>
        /// 大小 W、H
        /// </summary>
        public Size DotSize { get; set; } = new Size(4, 4);

        public RedDotAdorner(UIElement adornedElement) : base(adornedElement)
        {

        }

        /// <summary>
        /// The dot is drawn only while both CanDraw and IsAdorned are true. DrawEllipse takes
        /// radii, so the default 4x4 DotSize gives a dot 8 across. Example: with width 100, Offset
        /// (10,2) and the default size, the centre is (100-10+4, 2+2) = (94,4).
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            if (CanDraw && IsAdorned)
            {
                var w = AdornedElement.RenderSize.Width;
                drawingContext.DrawEllipse(
                    Theme.Brushes["Brush.Red6"],
                    null, new Point(w - Offset.X + DotSize.Width, Offset.Y + DotSize.Height / 2),
                    DotSize.Width, DotSize.Height);
            }
        }
    }
}
