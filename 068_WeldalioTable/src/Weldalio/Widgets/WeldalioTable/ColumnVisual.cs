using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.Table;
using Weldalio.Table.BaseModel;
using RenderEngines = Weldalio.Table.Core.Rendering.Engine.RenderEngines;

namespace Weldalio.Widgets.WeldalioTable
{
    /// <summary>
    /// Draws one column of the quote table: each row's cell through the table's cell render engine,
    /// in the column's place that the view's column strategy computed.
    /// </summary>
    public class ColumnVisual : DrawingVisual
    {
        /// <summary>No pointer over the cells while a column is drawn.</summary>
        private static readonly Point NoMousePoint = new Point(-1, -1);

        public ColumnVisual(int columnIndex)
        {
            ColumnIndex = columnIndex;
        }

        public int ColumnIndex { get; set; }

        /// <summary>
        /// colIndex must be a valid index into the column info's widths; rows beyond listRowInfo are
        /// not drawn. Scrolling columns are clipped at the last frozen column's right edge, so they
        /// never paint over the frozen ones.
        /// </summary>
        public void DoPlot(DisplayColumnData perRowDatas, int colIndex, double actualWidth, double actualHeight, double rowHeaderHeight,
            TableColumnInfo columnInfo, List<RowInfo> listRowInfo, IDDtos iddtos)
        {
            var columnWidthInfos = columnInfo.ListColumnWidthInfo;
            if (colIndex < 0 || colIndex >= columnWidthInfos.Count)
            {
                PlotEmpty();
                return;
            }
            using (var dc = RenderOpen())
            {
                var posX = columnWidthInfos[colIndex].StartX;
                double clipLeft = 0, clipRight = actualWidth;
                int frozenCount = columnInfo.ForzenColumnCount;
                if (frozenCount > 0 && colIndex >= frozenCount && frozenCount - 1 < columnWidthInfos.Count)
                {
                    var lastFrozen = columnWidthInfos[frozenCount - 1];
                    // Left of a scrolling column in the plain layout, right of it in a mirrored one.
                    if (lastFrozen.StartX <= posX)
                        clipLeft = lastFrozen.StartX + lastFrozen.Width;
                    else
                        clipRight = lastFrozen.StartX;
                }
                dc.PushClip(new RectangleGeometry(new Rect(clipLeft, rowHeaderHeight, Math.Max(0, clipRight - clipLeft), Math.Max(0, actualHeight - rowHeaderHeight))));
                var columnWidth = columnWidthInfos[colIndex].Width;
                for (int i = 0; i < perRowDatas.ListCellDataBase.Count && i < listRowInfo.Count; i++)
                {
                    var cell = perRowDatas.ListCellDataBase[i];
                    if (cell == null || string.IsNullOrEmpty(cell.ShowText))
                        continue;
                    // Inside the grid lines, which are drawn on the cells' edges.
                    var bounds = new Rect(posX + 1, listRowInfo[i].RowY + 1, Math.Max(0, columnWidth - 1), Math.Max(0, listRowInfo[i].RowHeight - 1));
                    RenderEngines.Cell.DrawCell(dc, cell.GetCellMetaData(), bounds, NoMousePoint);
                }
                dc.Pop();
            }
        }

        /// <summary>
        /// Opening and closing an empty context clears the previous drawing.
        /// </summary>
        public void PlotEmpty()
        {
            using (RenderOpen())
            {
            }
        }
    }
}
