/*
 * Draws a cross-shaped figure from two overlapping rectangles and shows it as one Path filled from
 * a theme resource. BuildCandle returns a StreamGeometry with a full-height bar of width coreWidth
 * centred horizontally and a full-width band of height bodyHeight centred vertically. The
 * constructor freezes the geometry before the Path takes it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Product.Voyager.BaseControl
{
    public class Candle : UserControl
    {
        public Candle(double bodyHeight, double coreWidth, double height, double width)
        {
            var path = new Path
            {
                Stroke = Brushes.Red,
                StrokeThickness = 0,
            };

            // A resource reference, so the fill follows later changes to that resource.
            path.SetResourceReference(Path.FillProperty, "Gradient.Loading");

            var reaction = BuildCandle(bodyHeight, coreWidth, height, width);
            // Both figures are traced in the same direction, so under Nonzero the region where
            // they overlap is filled; EvenOdd would leave it as a hole.
            reaction.FillRule = FillRule.Nonzero;
            reaction.Freeze();

            path.Data = reaction;
            var panel = new StackPanel();
            panel.Children.Add(path);
            this.Content = panel;
        }

        private StreamGeometry BuildCandle(double bodyHeight, double coreWidth, double height, double width)
        {
            // With height 20 and bodyHeight 10 the band spans y 5 to 15; with width 10 and
            // coreWidth 2 the bar spans x 4 to 6.
            var bodyEdgePositionY = ((height - bodyHeight) / 2);
            var bodyEndPositionY = bodyHeight + bodyEdgePositionY;
            var coreEdgePositionX = ((width - coreWidth) / 2);
            var coreEndPositionX = coreEdgePositionX + coreWidth;

            StreamGeometry geometry = new StreamGeometry();

            using (StreamGeometryContext ctx = geometry.Open())
            {
                ctx.BeginFigure(new Point(coreEdgePositionX, 0), true, true);
                ctx.PolyLineTo(new List<Point>() {
                    new Point(coreEndPositionX,0),
                    new Point(coreEndPositionX,height),
                    new Point(coreEdgePositionX,height)
                    }, true, true);

                ctx.BeginFigure(new Point(0, bodyEdgePositionY), true, true);
                ctx.PolyLineTo(new List<Point>() {
                    new Point(width,bodyEdgePositionY),
                    new Point(width,bodyEndPositionY),
                    new Point(0,bodyEndPositionY)
                    }, true, false);
                ctx.Close();
            }

            return geometry;
        }
    }
}
