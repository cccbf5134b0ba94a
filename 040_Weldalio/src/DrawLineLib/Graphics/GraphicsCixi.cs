/*
 * A DrawingVisual that draws a dotted line from the mouse position to the point GetCixiPoint
 * returns for it, and hands that point back to the caller. Each call reopens the visual, so its
 * previous drawing is replaced, and an early Close leaves it empty.
 */
using GalvoLin.Interface;
using Weldalio.DrawLineLib.Interfaces;
using Weldalio.UI;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DrawLineLib.Graphics
{
    public class GraphicsCixi : DrawingVisual, IPaintDrawingVisual
    {
        private IDrawLineChartFunction chartFunction;

        private string LineBrushKey = DrawlineConfigSetting.DefaultLineBrushKey;

        public GraphicsCixi(IDrawLineChartFunction drawlieChartFunction)
        {
            this.chartFunction = drawlieChartFunction;
        }

        public Point DrawDashedLine(Point MousePoint, bool isClear)
        {
            if (chartFunction.IsDeputyChart)
            {
                // On a deputy chart nothing is rendered and the mouse point comes back unchanged,
                // leaving the previous drawing in place.
                return MousePoint;
            }
            DrawingContext drawingContext = RenderOpen();
            Point point = chartFunction.GetCixiPoint(MousePoint);
            // A negative X means no point was found: the visual is emptied and the mouse point is
            // returned.
            if (point.X < 0)
            {
                drawingContext.Close();
                return MousePoint;
            }
            if (isClear)
            {
                // isClear empties the visual but still returns the found point.
                drawingContext.Close();
                return point;
            }

            // No line is drawn when the two points coincide within 0.001.
            if (System.Math.Abs(point.X - MousePoint.X) < 0.001 &&
                System.Math.Abs(point.Y - MousePoint.Y) < 0.001)
            {
                drawingContext.Close();
                return point;
            }

            Pen pen = Theme.Pens.MakePen(LineBrushKey, 2.0, DashStyles.Dot);
            drawingContext.DrawLine(pen, MousePoint, point);
            drawingContext.Close();

            return point;
        }

        public void DoPlot()
        {
        }

        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }
    }
}
