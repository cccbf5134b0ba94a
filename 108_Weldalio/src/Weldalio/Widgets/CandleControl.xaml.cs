/*
 * Draws one candlestick as a WPF control. A tall, thin core rectangle and a shorter, wider body
 * rectangle are combined into one frozen StreamGeometry. The shape is filled from a theme resource
 * and hosted in a StackPanel.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Weldalio.Widgets
{
    public class Candle : UserControl
    {
        public Candle(double bodyHeight, double coreWidth, double height, double width)
        {
            Path path = new Path();
            path.Stroke = Brushes.Red;
            path.StrokeThickness = 0;
            // A resource reference rather than a fixed brush, so the fill updates if that resource
            // is replaced at run time.
            path.SetResourceReference(Path.FillProperty, "Gradient.wencai.Loading");

            var candle = BuildCandle(bodyHeight, coreWidth, height, width);
            // Both rectangles are traced in the same direction, so Nonzero fills their overlap;
            // EvenOdd would leave it hollow.
            candle.FillRule = FillRule.Nonzero;
            // Freezing makes the geometry read-only, so it can no longer be changed.
            candle.Freeze();

            path.Data = candle;

            StackPanel panel = new StackPanel();
            panel.Children.Add(path);
            this.Content = panel;
        }

        private StreamGeometry BuildCandle(double bodyHeight, double coreWidth, double height, double width)
        {
            // Centres the body vertically and the core horizontally. For example, height 40 and
            // bodyHeight 30 give t 5 and b 35; width 6 and coreWidth 2 give l 2 and r 4.
            double t = (height - bodyHeight) / 2;
            double b = bodyHeight + t;
            double l = (width - coreWidth) / 2;
            double r = l + coreWidth;
            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext ctx = geometry.Open())
            {
                ctx.BeginFigure(new Point(l, 0), true, true);
                ctx.PolyLineTo(new List<Point>() { new Point(r, 0), new Point(r, height), new Point(l, height) }, true, true);
                ctx.BeginFigure(new Point(0, t), true, true);
                ctx.PolyLineTo(new List<Point>() { new Point(width, t), new Point(width, b), new Point(0, b) }, true, false);
                ctx.Close();
            }

            return geometry;
        }
    }
}
