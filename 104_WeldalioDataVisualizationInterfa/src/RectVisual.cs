/*
 * Renders each rectangle parameter as a rectangle geometry with its own corner radii, brush and
 * pen, replacing earlier content on each DoPlot. EdgeMode passes through to the visual's edge
 * mode, so setting Aliased turns off anti-aliasing for this visual's edges.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Interface
{
    public class RectVisual : DrawingVisual, IRectVisual
    {
        public List<RectParameter> rectParamter { get; set; } = new List<RectParameter>();

        // 063's position line reads the list under this name.
        public List<RectParameter> RectParamter => rectParamter;

        public void DoPlot()
        {
            // A null list leaves the previous drawing in place because RenderOpen is never
            // reached.
            if (rectParamter == null)
            {
                return;
            }

            DrawingContext dc = this.RenderOpen();
            foreach (RectParameter pra in rectParamter)
            {
                dc.DrawGeometry(pra.brush, pra.pen, new RectangleGeometry(pra.rect, pra.radiusX, pra.radiusY));
            }

            dc.Close();
        }
        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }
        public EdgeMode EdgeMode
        {
            get { return base.VisualEdgeMode; }
            set { base.VisualEdgeMode = value; }
        }
    }
}
