/*
 * Provides one drawing layer that repaints every graphic of a chart function, clipped to the plot
 * area. DoPlot does nothing; repainting happens only when DrawAllVisual is called.
 */
using System.Windows;
using System.Windows.Media;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    public class GraphicsOwnerVisual : DrawingVisual, IPaintDrawingVisual
    {

        public DrawLineChartFunction CurChartFunction { get; set; }

        public GraphicsOwnerVisual(DrawLineChartFunction drawLineChartFunction)
        {
            this.CurChartFunction = drawLineChartFunction;
        }

        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        public void DoPlot()
        {
        }

        public void DrawAllVisual()
        {
            if (this.CurChartFunction != null)
            {
                // RenderOpen replaces the layer's earlier content. With no chart function the old
                // drawing stays.
                using (DrawingContext dc = this.RenderOpen())
                {
                    // 裁剪画图区
                    dc.PushClip(new RectangleGeometry(CurChartFunction.PlotAreaData().GetPlotArea()));

                    foreach (var item in CurChartFunction.GraphicsList)
                    {
                        // Shareable is reset for every item, drawn or not, so after a pass only
                        // items whose Draw sets it again, such as a box line that overlaps the
                        // plot, stay shareable.
                        item.Shareable = false;
                        if (item.IsVisible && item.CanDraw)
                        {
                            item.Draw(dc);
                        }
                    }

                    dc.Pop();
                }
            }
        }
    }
}
