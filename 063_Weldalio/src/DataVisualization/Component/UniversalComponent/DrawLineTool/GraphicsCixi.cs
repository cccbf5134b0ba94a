/*
 * Draws a dotted guide from the mouse to the snap point that chartFunction.GetCixiPoint finds, and
 * returns the point the caller should use. Each call to DrawDashedLine reopens the visual's
 * content, so every return path that draws nothing clears the previous guide.
 */
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using System;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    public class GraphicsCixi : DrawingVisual, IPaintDrawingVisual
    {
        private DrawLineChartFunction chartFunction;
        private string LineBrushKey = Weldalio.Sdk.DrawlineConfigSetting.DefaultLineBrushKey;

        public GraphicsCixi(DrawLineChartFunction drawlieChartFunction)
        {
            this.chartFunction = drawlieChartFunction;
        }

        public System.Windows.Point DrawDashedLine(Point MousePoint, bool isClear)
        {
            // On a deputy chart the visual is left untouched and the mouse point is returned
            // unchanged.
            if (chartFunction.IsDeputyChart)
            {
                return MousePoint;
            }
            DrawingContext drawingContext = RenderOpen();
            Point lineOpen = chartFunction.GetCixiPoint(MousePoint);
            // A negative X from GetCixiPoint means no snap point was found.
            if (lineOpen.X < 0)    //不在一条线上   
            {
                drawingContext.Close();
                return MousePoint;
            }
            // isClear wipes the guide but still reports the snap point.
            if (isClear)
            {
                drawingContext.Close();
                return lineOpen;
            }
            // Within 0.001 on both axes the guide would have no length, so nothing is drawn.
            if (Math.Abs(lineOpen.X- MousePoint.X) < 0.001 && Math.Abs(lineOpen.Y- MousePoint.Y) < 0.001)
            {
                drawingContext.Close();
                return lineOpen;
            }

            Pen linePen = Weldalio.UI.Theme.Pens.MakePen(LineBrushKey, 2, DashStyles.Dot);
            drawingContext.DrawLine(linePen, MousePoint, lineOpen);
            drawingContext.Close();
            return lineOpen;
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
