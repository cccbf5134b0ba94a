/*
 * Paints the row and column headers of a comparison table through one CellRenderEngine. Each
 * header's metadata is drawn into its matching rectangle, inset 4 units on each side. Column
 * headers first get an F2 background and are moved down by offset, while row headers are not. The
 * corner where the first row header's column meets the first column header's row is filled last,
 * so it covers anything drawn there.
 */
using Weldalio.Table.Core.Rendering.Cell;
using Weldalio.Table.Core.Rendering.Engine.Cell;
using Weldalio.UI;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Table.ComparisonTable
{
    internal class HeaderVisual : DrawingVisual
    {
        readonly CellRenderEngine _cellRenderEngine = new();
        readonly Point _point = new(-1, -1);

        public HeaderVisual() : base()
        {
        }

        public void DoPlot(List<IComparisonTableHeader> rowHeader,
            List<Rect> rowHeaderLocation,
            List<IComparisonTableHeader> colHeader,
            List<Rect> colHeaderLocation,
            double offset)
        {
            // This returns before RenderOpen, so empty headers leave the previous drawing in
            // place.
            if (rowHeader == null
                || !rowHeader.Any()
                || colHeader == null
                || !colHeader.Any())
            {
                return;
            }

            using DrawingContext dc = base.RenderOpen();
            // The loop counts location rects and indexes the header list in step, so each header
            // list needs at least as many entries as its rects. Rects narrower than 8 give a
            // negative inset width, which Rect rejects. Example: X 100 and width 80 give content
            // at X 104, width 72.
            for (int rowHeaderIndex = 0; rowHeaderIndex < rowHeaderLocation.Count; rowHeaderIndex++)
            {
                Rect rowHeaderLoc = rowHeaderLocation[rowHeaderIndex];
                foreach (var rowHeaderUnitCell in rowHeader[rowHeaderIndex].GetMetaData())
                {
                    _cellRenderEngine.DrawCell(dc, rowHeaderUnitCell, new(rowHeaderLoc.X + 4, rowHeaderLoc.Y, rowHeaderLoc.Width - 8, rowHeaderLoc.Height), _point, false);
                }
            }
            for (int colHeaderIndex = 0; colHeaderIndex < colHeaderLocation.Count; colHeaderIndex++)
            {
                foreach (var colUnitCell in colHeader[colHeaderIndex].GetMetaData())
                {
                    var colRect = colHeaderLocation[colHeaderIndex];
                    dc.DrawRectangle(Theme.Brushes[BrushKeys.F2], null, new Rect(colRect.X, colRect.Y + offset, colRect.Width, colRect.Height));
                    _cellRenderEngine.DrawCell(dc, colUnitCell, new(colRect.X + 4, colRect.Y + offset, colRect.Width - 8, colRect.Height), _point, false);
                }
            }
            if (rowHeaderLocation.Count > 0
                && colHeaderLocation.Count > 0)
            {
                dc.DrawRectangle(Theme.Brushes[BrushKeys.F2], null, new Rect(rowHeaderLocation[0].X, colHeaderLocation[0].Y + offset, rowHeaderLocation[0].Width, colHeaderLocation[0].Height));
            }
        }
    }
}
