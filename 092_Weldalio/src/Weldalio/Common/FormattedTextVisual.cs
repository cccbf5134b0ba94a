/*
 * Draws a list of pre-formatted texts at their points into this visual, replacing its earlier
 * content each time DoPlot runs.
 */
using System.Windows.Media;
using Weldalio.Interface;
using GalvoLin.Interface;
using Weldalio.DataVisualization.Interface;

namespace Weldalio.Common
{
    public class FormattedTextVisual : DrawingVisual, IFormattedTextVisual, IPaintDrawingVisual
    {
        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }
        public void DoPlot()
        {
            DrawingContext cxt = RenderOpen();

            // The clip is pushed once before any text, so it applies to every text; closing the
            // context ends it without a Pop.
            if (DataParameter.ClipRectangle != null)
            {
                cxt.PushClip(DataParameter.ClipRectangle);
            }

            foreach (var textPoint in DataParameter.points)
            {
                cxt.DrawText(textPoint.formattedText, textPoint.drawPoint);
            }

            cxt.Close();
        }

        public FormattedTextDataSet DataParameter { get; set; } = new FormattedTextDataSet();
    }
}
