/*
 * Draws a list of rectangles with their brushes and pens and adds a dashed vertical line through
 * the middle of the first rectangle. Each DoPlot call replaces the visual's previous content. A
 * null list returns before RenderOpen, so the earlier drawing stays in place.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;


namespace Weldalio.DataVisualization.Interface
{
    public class RectSplitVisual : DrawingVisual, IRectVisual
    {
        public List<RectParameter> rectParamter { get; set; } = new List<RectParameter>();
        public List<RectParameter> RectParamter => rectParamter;


        public void DoPlot()
        {
            if (rectParamter == null)
            {
                return;
            }

            DrawingContext dc = this.RenderOpen();
            foreach (RectParameter pra in rectParamter)
            {
                dc.DrawGeometry(pra.brush, pra.pen, new RectangleGeometry(pra.rect));
            }

            DrawMidLine(dc);
            dc.Close();
        }

        private void DrawMidLine(DrawingContext dc)
        {
            // Only the first rectangle gets a midline, and an empty list draws none.
            if (rectParamter.Count > 0)
            {
                Pen pen = Weldalio.UI.Theme.Pens.MakePen(Weldalio.UI.BrushKeys.L2, 1, DashStyles.Dash);
                // Midpoint of the bottom edge: a rectangle spanning x 10 to 30 gives x 20. The
                // line runs from the bottom edge up to the top edge at that x.
                Point Point1 = new Point((rectParamter[0].rect.BottomRight.X + rectParamter[0].rect.BottomLeft.X) / 2, rectParamter[0].rect.Bottom);
                Point Point2 = new Point(Point1.X, rectParamter[0].rect.Top);
                Point[] point = ChartHelpers.FixStraightLinePoints(Point1, Point2, pen.Thickness);
                dc.DrawLine(pen, point[0], point[1]);
            }

        }
        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }
    }
}
