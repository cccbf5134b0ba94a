/*
 * A WPF drawing visual that repaints the shapes of one chart into a single drawing, clipped to
 * that chart's plot area. DrawAllVisual opens the visual for rendering and draws each visible,
 * drawable shape in GraphicsList order. With no chart function set it draws nothing, and DoPlot
 * does nothing.
 */
using Weldalio.DrawLineLib.Interfaces;
using GalvoLin.Interface;
using System.Windows.Media;

namespace Weldalio.DrawLineLib.Graphics
{
    public class GraphicsOwnerVisual : DrawingVisual, IPaintDrawingVisual
    {
        public GraphicsOwnerVisual(IDrawLineChartFunction drawLineChartFunction)
        {
            CurChartFunction = drawLineChartFunction;
        }

        public IDrawLineChartFunction CurChartFunction { get; set; }

        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        public void DoPlot()
        {
        }

        public void DrawAllVisual()
        {
            if (CurChartFunction != null)
            {
                using (DrawingContext dc = RenderOpen())
                {
                    dc.PushClip(new RectangleGeometry(CurChartFunction.GetPlotArea()));
                    foreach (GraphicsBase g in CurChartFunction.GraphicsList)
                    {
                        // The flag is cleared before each shape is drawn, so after a pass only
                        // shapes whose Draw sets it again hold true.
                        g.Shareable = false;
                        if (g.IsVisible && g.CanDraw)
                        {
                            g.Draw(dc);
                        }
                    }
                    dc.Pop();
                }
            }
        }
    }
}
