/*
 * A drawing visual that shows a single dotted line from the mouse position to a point supplied by
 * the chart function, and empties itself on request. _isVisible records whether the visual
 * currently holds a line, so a clear request on an already empty visual does nothing.
 */
using Weldalio.DataVisualization.Component.DrawLineTool;
using Weldalio.Interface;
using GalvoLin.Interface;
using Weldalio.UI;
using System;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DrawLineTool.Graphics
{
    public class GraphicsCixi : DrawingVisual, IPaintDrawingVisual
    {
        string LineBrushKey = DrawlineConfigSetting.DefaultLineBrushKey;
        private bool _isVisible;

        DrawLineChartFunction chartFunction;
        public GraphicsCixi(DrawLineChartFunction drawlieChartFunction)
        {
            chartFunction = drawlieChartFunction;
        }

        public void ClearCixiLine()
        {
            if (!this._isVisible)
            {
                return;
            }
            // Opening a render context and closing it at once replaces the visual's content with
            // nothing.
            this.RenderOpen().Close();
            this._isVisible = false;
        }
        public void DrawDashedLine(Point musePoint)
        {
            // On a deputy chart this returns before RenderOpen, so whatever was drawn before is
            // kept.
            if (chartFunction.IsDeputyChart)
            {
                return;
            }
            DrawingContext dc = this.RenderOpen();

            Point cixiPoint = chartFunction.GetCixiPoint(musePoint);

            // A negative X from GetCixiPoint, or a target within 0.001 of the mouse on both axes,
            // closes the context empty, which erases any earlier line.
            if (cixiPoint.X < 0)
            {
                dc.Close();
                _isVisible = false;
                return;
            }

            if (Math.Abs(cixiPoint.X - musePoint.X) < 0.001 && Math.Abs(cixiPoint.Y - musePoint.Y) < 0.001)
            {
                dc.Close();
                _isVisible = false;
                return;
            }

            Brush brush = Theme.Brushes[LineBrushKey];
            Pen pen = Theme.Pens.CreateFrozenPen(brush, 2, DashStyles.Dot);

            dc.DrawLine(pen, musePoint, cixiPoint);
            dc.Close();

            this._isVisible = true;

        }

        public void DoPlot()
        {
            throw new NotSupportedException();
        }
        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }
    }
}
