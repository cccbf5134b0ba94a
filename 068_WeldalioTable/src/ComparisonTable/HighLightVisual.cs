/*
 * Fills highlight rectangles with theme brushes looked up by each cell's BackgroundKey. Every call
 * reopens the drawing and so replaces the last one. Clear reopens and draws nothing, and a null or
 * empty list has the same effect because the check comes after RenderOpen.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Weldalio.Table.ComparisonTable
{
    internal class HighLightVisual : DrawingVisual
    {
        public void DoPlot(IEnumerable<HighLightCell> highLightCells)
        {
            using DrawingContext dc = base.RenderOpen();

            if (highLightCells == null || !highLightCells.Any())
            {
                return;
            }
            foreach (var item in highLightCells)
            {
                dc.DrawRectangle(Weldalio.UI.Theme.Brushes[item.BackgroundKey], null, item.Rect);
            }
        }

        public void DoPlot(HighLightCell highLightCell)
        {
            using DrawingContext dc = base.RenderOpen();
            dc.DrawRectangle(Weldalio.UI.Theme.Brushes[highLightCell.BackgroundKey], null, highLightCell.Rect);
        }

        public void Clear()
        {
            using DrawingContext dc = base.RenderOpen();
        }
    }
}
