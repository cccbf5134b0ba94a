/*
 * A drawing visual that repaints every graph in the chart function's GraphicsList into one
 * rendering clipped to the plot area.
 */
using Weldalio.DataVisualization.Component.DrawLineTool;
using Weldalio.Interface;
using GalvoLin.Interface;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DrawLineTool.Graphics
{
    public class GraphicsOwnerVisual : DrawingVisual, IPaintDrawingVisual
    {
        public GraphicsOwnerVisual(DrawLineChartFunction drawLineChartFunction)
        {
            CurChartFunction = drawLineChartFunction;
        }

        public DrawLineChartFunction CurChartFunction { get; set; }

        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        public void DoPlot()
        {
        }

        /// <summary>
        /// Each call replaces all content and does nothing while CurChartFunction is null. Every
        /// graph's Shareable flag is cleared first, so afterwards it reflects only what this pass
        /// drew. With changedColor set, brushes and pens are refreshed even for graphs that are
        /// then skipped. Graphs draw in list order, so later ones paint over earlier ones.
        /// </summary>
        public void DrawAllVisual(bool changedColor)
        {
            if (CurChartFunction != null)
            {
                using (DrawingContext drawingContext = this.RenderOpen())
                {
                    drawingContext.PushClip(new RectangleGeometry(CurChartFunction.PlotAreaData().GetPlotArea()));
                    for (int graphCount = 0; graphCount < CurChartFunction.GraphicsList.Count; graphCount++)
                    {
                        GraphicsBase graph = CurChartFunction.GraphicsList[graphCount];
                        graph.Shareable = false;
                        if (changedColor)
                        {
                            graph.UpdateBrushPen();
                        }
                        if (graph.IsVisible && graph.CanDraw && graph.ChartFunction != null)
                        {
                            graph.Draw(drawingContext);
                        }
                    }
                    drawingContext.Pop();
                }
            }
        }
    }
}
