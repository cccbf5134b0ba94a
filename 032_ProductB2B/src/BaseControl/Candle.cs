/*
 * Draws a candlestick shape as a WPF control. The constructor wraps a filled Path in a StackPanel,
 * and BuildCandle supplies its geometry as two rectangles centred in a width-by-height box: a thin
 * wick spanning the full height and a full-width body centred vertically.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Product.B2B.BaseControl
{
    public class Candle : UserControl
    {
        public Candle(double bodyHeight, double coreWidth, double height, double width)
        {
            Path path = new Path();
            path.Stroke = Brushes.Red;
            path.StrokeThickness = 0;
            // The fill comes from a resource reference, so the candle repaints when that brush
            // resource is replaced; with zero thickness the red stroke draws no outline.
            path.SetResourceReference(Path.FillProperty, LoginBrushKeys.DefaultKey);

            StreamGeometry streamGeometry = BuildCandle(bodyHeight, coreWidth, height, width);
            // Both rectangles wind the same way, so Nonzero fills their overlap, where EvenOdd
            // would leave a hole where wick and body cross.
            streamGeometry.FillRule = FillRule.Nonzero;
            streamGeometry.Freeze();
            path.Data = streamGeometry;

            StackPanel stackPanel = new StackPanel();
            stackPanel.Children.Add(path);

            this.Content = stackPanel;
        }

        private StreamGeometry BuildCandle(double bodyHeight, double coreWidth, double height, double width)
        {
            // Example: height 20, bodyHeight 10, width 8 and coreWidth 2 give body rows 5 to 15
            // and wick columns 3 to 5.
            double bodyTop = (height - bodyHeight) / 2;
            double bodyBottom = bodyHeight + bodyTop;
            double wickLeft = (width - coreWidth) / 2;
            double wickRight = wickLeft + coreWidth;

            StreamGeometry result = new StreamGeometry();
            using (StreamGeometryContext streamGeometryContext = result.Open())
            {
                streamGeometryContext.BeginFigure(new Point(wickLeft, 0), isFilled: true, isClosed: true);
                streamGeometryContext.PolyLineTo(new List<Point>
                {
                    new Point(wickRight, 0),
                    new Point(wickRight, height),
                    new Point(wickLeft, height)
                }, isStroked: true, isSmoothJoin: true);
                streamGeometryContext.BeginFigure(new Point(0, bodyTop), isFilled: true, isClosed: true);
                streamGeometryContext.PolyLineTo(new List<Point>
                {
                    new Point(width, bodyTop),
                    new Point(width, bodyBottom),
                    new Point(0, bodyBottom)
                }, isStroked: true, isSmoothJoin: false);
                streamGeometryContext.Close();
            }
            return result;
        }
    }
}
