/*
 * Draws each parameter's image scaled into its rectangle, in list order so later images cover
 * earlier ones, and replaces the visual's previous content on each DoPlot.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Interface
{
    public class SvgVisual : DrawingVisual, ISvgVisual
    {
        public List<SvgParameter> svgParameters { get; set; } = new List<SvgParameter>();
        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        public void DoPlot()
        {
            DrawingContext dc = this.RenderOpen();

            foreach (SvgParameter pra in svgParameters)
            {
                dc.DrawImage(pra.imageSource, pra.rect);
            }

            dc.Close();
        }
    }
}
