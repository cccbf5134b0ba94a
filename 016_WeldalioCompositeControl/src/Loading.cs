/*
 * Draws a loading indicator made of five candle shapes in a centered horizontal row. The candles
 * at even positions are shorter than the others. Each Candle is a single filled path: a thin
 * full-height wick crossed by a wider body centered on it vertically. The fill comes from the
 * "Gradient.Loading" resource.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.CompositeControl
{
    public class Loading:UserControl
    {
        public Loading(int width=6,int longLength=40,int corewidth=2,int interval=5)
        {
            // With the defaults (longLength 40), bodyHeightA = round(25) = 25, gap = round(4) = 4
            // and bodyHeightB = round(30) = 30.
            int bodyHeightA = (int)System.Math.Round(longLength * 5.0 / 8);
            int gap = (int)System.Math.Round(longLength * 0.1);
            int bodyHeightB = (int)System.Math.Round(longLength*0.75);

            for (int i = 0; i < 5; i++)
            {
                var bodyHeight = bodyHeightB;
                ScaleTransform x = new ScaleTransform();
                var height = longLength;
                // Positions 0, 2 and 4 get total height bodyHeightA and body bodyHeightA - 2*gap
                // (25 and 17 by default). Positions 1 and 3 get 40 and 30.
                if (i % 2 == 0)
                {
                    height = bodyHeightA;
                    bodyHeight = bodyHeightA - gap * 2;
                }
                Candle ct = new Candle(bodyHeight, corewidth, height, width);
                ct.HorizontalAlignment = HorizontalAlignment.Center;
                ct.HorizontalContentAlignment = HorizontalAlignment.Center;
                ct.VerticalAlignment = VerticalAlignment.Center;
                ct.VerticalContentAlignment = VerticalAlignment.Center;
                // The ScaleTransform starts as identity, with its origin at the left edge,
                // half-way down; nothing here changes it.
                ct.RenderTransform = x;
                ct.RenderTransformOrigin = new Point(0, .5);
                // The left margin spaces the candles apart, so the first candle is also offset by
                // interval.
                ct.Margin=new Thickness(interval,0,0,0);

                stack.Children.Add(ct);
            }

            this.Content = stack;
        }
        /// <summary>
        /// Field initializers run before the constructor body, so stack already exists when the
        /// loop adds candles.
        /// </summary>
        private StackPanel stack = new StackPanel() { Orientation = Orientation.Horizontal,HorizontalAlignment=HorizontalAlignment.Center };

    }
    public class Candle : UserControl
    {
        public Candle(double bodyHeight,double coreWidth,double height,double width)
        {
            Path ux = new Path();
            ux.Stroke = Brushes.Red;
            // A thickness of 0 means the red stroke is never drawn; only the dynamic resource fill
            // shows.
            ux.StrokeThickness = 0;
            ux.SetResourceReference(Path.FillProperty,"Gradient.Loading");
            StreamGeometry sg = BuildCandle(bodyHeight,coreWidth,height,width);
            // Nonzero fills the area where the wick and body overlap, so the two rectangles read
            // as one shape.
            sg.FillRule = FillRule.Nonzero;
            sg.Freeze();
            ux.Data = sg;
            StackPanel sp = new StackPanel();
            sp.Children.Add(ux);
            this.Content = sp;
        }
        StreamGeometry BuildCandle(double bodyHeight, double coreWidth, double height, double width)
        {
         

            // Example with height 40, bodyHeight 30, width 6 and coreWidth 2: startY = 5, endY =
            // 35, startX = 2, endX = 4.
            var startY=(height -  bodyHeight)/2;
            var endY=bodyHeight+startY;
          
            var startX = (width - coreWidth) / 2;
            var endX = startX + coreWidth;
            StreamGeometry streamGeometry = new StreamGeometry();

            using (StreamGeometryContext context = streamGeometry.Open())
            {
                // The wick is coreWidth wide, centered horizontally, and runs the full height.
                context.BeginFigure(new Point(startX, 0), true /* is filled */, true /* is closed */);
                context.PolyLineTo(new List<Point>
                {
                    new Point(endX, 0),
                    new Point(endX, height),
                    new Point(startX, height)
                }, true, true);

                // The body is the full width and bodyHeight tall, centered vertically.
                context.BeginFigure(new Point(0, startY), true /* is filled */, true /* is closed */);
                context.PolyLineTo(new List<Point>
                {
                    new Point(width, startY),
                    new Point(width, endY),
                    new Point(0, endY)
                }, true, false);
                context.Close();
            }
            return streamGeometry;
        }
    }
}
