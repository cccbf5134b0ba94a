/*
 * Draws a candlestick-like shape as one filled path: a narrow vertical strip running the full
 * height, and a full-width horizontal band centered vertically. The constructor builds this
 * geometry from the four sizes, freezes it, and puts the path inside a StackPanel as the control's
 * content. PlungerLoading lines several of these up in a row.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Weldalio.Sdk.Controls
{
    public class Candle : UserControl
    {
        public Candle(double bodyHeight, double coreWidth, double height, double width)
        {
            // 绘制馒头
            Path path = new Path();
            path.Stroke = Brushes.Red;
            path.StrokeThickness = 0;
            // The fill is a resource reference, so it follows later changes to the
            // "Brush.CandleLoading" brush instead of taking its value once.
            path.SetResourceReference(Shape.FillProperty, "Brush.CandleLoading");
            StreamGeometry candleGeometry = BuildCandle(bodyHeight, coreWidth, height, width);
            // Both figures wind the same way, so Nonzero also paints the area where they overlap.
            // The strip and band therefore render as one solid shape. Freezing makes the geometry
            // read-only.
            candleGeometry.FillRule = FillRule.Nonzero;
            candleGeometry.Freeze();
            path.Data = candleGeometry;
            StackPanel sp = new StackPanel();
            sp.Children.Add(path);
            this.Content = sp;
        }
        /// <summary>
        /// 绘制馒头形状
        /// </summary>
        /// <param name="bodyHeight">中间实体的高度</param>
        /// <param name="coreWidth">中间实体的宽度</param>
        /// <param name="height">外框的高度</param>
        /// <param name="width">外框的宽度</param>
        /// <returns></returns>
        private StreamGeometry BuildCandle(double bodyHeight, double coreWidth, double height, double width)
        {
            // core 实体差
            double innerStart = (height - bodyHeight) / 2;
            // With height 40 and bodyHeight 30, innerStart is 5 and innerBottom is 35, so the band
            // runs from y 5 to y 35.
            double innerBottom = bodyHeight + innerStart;

            // 长边的实体差
            double innerCoreStart = (width - coreWidth) / 2;
            // With width 6 and coreWidth 2, the strip runs from x 2 to x 4.
            double innerCoreEnd = innerCoreStart + coreWidth;

            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext ctx = geometry.Open())
            {
                // 长边的实体
                ctx.BeginFigure(new Point(innerCoreStart, 0), true, true);
                ctx.PolyLineTo(new List<Point>{new Point(innerCoreEnd, 0),
                    new Point(innerCoreEnd, height), new Point(innerCoreStart, height)}, true, true);
                // 中间的实体
                ctx.BeginFigure(new Point(0, innerStart), true, true);
                ctx.PolyLineTo(new List<Point>{new Point(width, innerStart),
                    new Point(width, innerBottom), new Point(0, innerBottom)}, true, false);
                ctx.Close();
            }
            return geometry;
        }
    }
}
