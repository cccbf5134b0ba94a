/*
 * Shows a dotted guide from the mouse position to the point chartFunction.GetCixiPoint snaps it
 * to, and hands the snapped point back to the caller. DrawDashedLine reopens this visual's content
 * on every call. Any exit that closes the context without drawing therefore leaves the visual
 * empty and removes the previous guide.
 */
using Weldalio.Interface;
using GalvoLin.Interface;
using Weldalio.UI;
using System;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    /// <summary>
    /// 磁吸
    /// </summary>
    public class GraphicsCixi : DrawingVisual, IPaintDrawingVisual
    {
        DrawLineChartFunction chartFunction;

        private string LineBrushKey = DrawlineConfigSetting.DefaultLineBrushKey;

        public GraphicsCixi(DrawLineChartFunction drawlieChartFunction)
        {
            this.chartFunction = drawlieChartFunction;
        }

        /// <summary>
        /// 画出两个点的最短连线
        /// </summary>
        public Point DrawDashedLine(Point MousePoint,bool isClear)
        {
            // On a deputy chart the mouse point is returned as it is, and the visual's content is
            // left unchanged because RenderOpen is never reached.
            if (chartFunction.IsDeputyChart)
            {
                return MousePoint;
            }

            var drawingContext = RenderOpen();
            // The mouse point is returned unchanged only in the negative-X case; the clear and the
            // no-move exits both return the snapped point.
            Point cixiPoint = chartFunction.GetCixiPoint(MousePoint);
            //如果点的X为负数，就代表该点找最值的范围出周边，那么就不会被吸附。
            if (cixiPoint.X<0)
            {
                drawingContext.Close();
                return MousePoint;
            }
            //isClear为true,代表需要退出磁吸模式,所以不需要画图并返回。
            if (isClear)
            {

                drawingContext.Close();
                return cixiPoint;
            }
            //如果经过磁吸调整后的点和原本的点一样了，就不画图了
            if (Math.Abs(cixiPoint.X - MousePoint.X) < 0.001 && Math.Abs(cixiPoint.Y - MousePoint.Y) < 0.001)
            {
                drawingContext.Close();
                return cixiPoint;
            }

            //画图
            var brush = Theme.Brushes[LineBrushKey];
            var drawLinePen = Theme.Pens.CreateFrozenPen(brush, 2, DashStyles.Dot);
            drawingContext.DrawLine(drawLinePen,MousePoint,cixiPoint);
            drawingContext.Close();

            return cixiPoint;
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
