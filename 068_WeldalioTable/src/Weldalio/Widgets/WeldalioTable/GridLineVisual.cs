/*
 * Draws a table's grid as one drawing: an optional background band behind the frozen columns, a
 * line under the header, lines between and below rows, then vertical column borders down to the
 * last row's bottom. Each DoPlot call reopens the content and so replaces the previous grid.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.Table;
using Weldalio.UI;

namespace Weldalio.Widgets.WeldalioTable
{
    public class GridLineVisual : DrawingVisual
    {
        public GridLineVisual() : base()
        {
        }

        /// <summary>
        /// Cached pen; LinePen rebuilds it when null or when its brush no longer matches the
        /// theme's L1 brush by EqualsRGB, so a theme change shows on the next draw.
        /// </summary>
        private Pen _linePen;
        public Pen LinePen
        {
            get {
                if (_linePen == null ||
                   !_linePen.Brush.EqualsRGB(Theme.Brushes[BrushKeys.L1]))
                {
                    _linePen = Theme.Pens.MakePen(BrushKeys.L1, 1, null);
                }
                return _linePen;
            }
        }

        public void DoPlot(double rowHeaderHeight, double ActualWidth, double ActualHeight, TableColumnInfo columnInfo, List<RowInfo> listRowInfo, string frozenColumbBackgroundKey)
        {
            DrawingContext dc = RenderOpen();
            double lastY = 0;
            double bottomY;

            if (!string.IsNullOrEmpty(frozenColumbBackgroundKey) && columnInfo.ForzenColumnCount > 0)
            {
                // The band runs from the first column's left edge to the last frozen column's
                // right edge; columns at 0 (width 50) and 50 (width 80) with two frozen give a
                // rectangle 130 wide.
                var lastItem = columnInfo.ListColumnWidthInfo.ElementAt(columnInfo.ForzenColumnCount - 1);
                dc.DrawRectangle(Theme.Brushes[frozenColumbBackgroundKey], null, new Rect(columnInfo.ListColumnWidthInfo[0].StartX, 0, lastItem.StartX + lastItem.Width - columnInfo.ListColumnWidthInfo[0].StartX, ActualHeight));
            }

            // Truncating and adding 0.5 centers the 1-pixel pen on a pixel, e.g. a header height
            // of 24.7 draws at 24.5.
            dc.DrawLine(LinePen, new Point(0, (int)rowHeaderHeight + 0.5), new Point(ActualWidth, (int)rowHeaderHeight + 0.5));

            bottomY = 0;
            // Starts at 1 because the line above the first row is the header line drawn above;
            // bottomY ends as the bottom of the last row, or 0 when no rows exist.
            for (int j = 1; j < listRowInfo.Count; j++)
            {
                lastY = listRowInfo[j].RowY + 0.5;
                dc.DrawLine(LinePen, new Point(0, lastY), new Point(ActualWidth, lastY));
                bottomY = lastY + listRowInfo[j].RowHeight;
            }

            if (listRowInfo.Count > 0)
            {
                // The closing line sits at the last row's bottom edge, with the same half-pixel
                // offset.
                lastY = listRowInfo[listRowInfo.Count - 1].RowY + listRowInfo[listRowInfo.Count - 1].RowHeight + 0.5;
                dc.DrawLine(LinePen, new Point(0, lastY), new Point(ActualWidth, lastY));
                bottomY = lastY;
            }

            // With a dictionary, each entry's column set gets its own borders.
            if (columnInfo.DictColumnWidthInfo != null)
            {
                foreach (var item in columnInfo.DictColumnWidthInfo)
                {
                    PlotVerticalLine(dc, item.Value, ActualWidth, bottomY);
                }
            }
            else
            {
                PlotVerticalLine(dc, columnInfo, ActualWidth, bottomY);
            }
            dc.Close();
        }

        /// <summary>
        /// Skips columns ending left of 0 or past EndX, and stops at the first ending past width,
        /// so it relies on left-to-right order; only the column at the set's StartX gets a left
        /// border.
        /// </summary>
        private void PlotVerticalLine(DrawingContext dc, TableColumnInfo columnInfo, double width, double lastY)
        {
            foreach (var colInfo in columnInfo.ListColumnWidthInfo)
            {
                if (colInfo.StartX + colInfo.Width < 0)
                {
                    continue;
                }

                if (!double.IsNaN(columnInfo.EndX) && colInfo.StartX + colInfo.Width > columnInfo.EndX)
                {
                    continue;
                }

                if (colInfo.StartX + colInfo.Width > width)
                {
                    break;
                }
                if (colInfo.StartX == columnInfo.StartX)
                {
                    dc.DrawLine(LinePen, new Point(colInfo.StartX + 0.5, 0), new Point(colInfo.StartX + 0.5, lastY));
                }
                dc.DrawLine(LinePen, new Point(colInfo.StartX + colInfo.Width + 0.5, 0), new Point(colInfo.StartX + colInfo.Width + 0.5, lastY));
            }
        }
    }
}
