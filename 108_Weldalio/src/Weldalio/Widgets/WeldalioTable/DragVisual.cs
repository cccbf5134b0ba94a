using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.DataVisualization.Interface;
using Weldalio.Table;
using Weldalio.Table.BaseModel;
using Weldalio.UI;

using WeldalioWindows = Weldalio.UI;
using System.Windows.Media;
using Weldalio.Sdk;

namespace Weldalio.Widgets.WeldalioTable
{
    public class DragVisual : DrawingVisual
    {
        private Pen ColumnPen;
        private Pen RowPen;
        private Brush ColumnBrush;
        private Brush RowBrush;

        public DragVisual()
        {
            InitPen();
        }

        /// <summary>
        /// The brushes are cloned before the opacity change so the shared theme brushes are not
        /// altered, then frozen.
        /// </summary>
        public void InitPen()
        {
            ColumnPen = Theme.Pens.MakePen(BrushKeys.C1);
            ColumnBrush = Theme.Brushes[BrushKeys.F1].Clone();
            ColumnBrush.Opacity = 0.5;
            ColumnBrush.Freeze();

            RowPen = Theme.Pens.MakePen(BrushKeys.T4);
            RowBrush = Theme.Brushes[BrushKeys.T3].Clone();
            RowBrush.Opacity = 0.5;
            RowBrush.Freeze();
        }

        /// <summary>
        /// Draws a column outline centred on the mouse with a translucent header, and marks the
        /// first column edge right of the dragged column's left edge as the drop position.
        /// </summary>
        public void PlotDragColumnRectangle(double mouseX, TableColumnInfo curScreenColumnInfo, double columnWidth, String fieldName, double actualHeight, double rowHeaderHeight)
        {
            var dc = this.RenderOpen();
            dc.DrawRectangle(null, ColumnPen, new Rect(mouseX - columnWidth / 2, 0, columnWidth, actualHeight));

            var ft = ChartHelpers.GetFormattedText(Theme.Languages.GetCurrentLanguageText(fieldName), Theme.Brushes[BrushKeys.DataUnchanged], Theme.Fonts.Smaller);
            dc.DrawText(ft, new Point(mouseX + columnWidth / 2 - ft.Width, 2));
            dc.DrawRectangle(ColumnBrush, null, new Rect(mouseX - columnWidth / 2, 0, columnWidth, rowHeaderHeight));

            foreach (var columnInfo in curScreenColumnInfo.ListColumnWidthInfo)
            {
                if (columnInfo.StartX > mouseX - columnWidth / 2)
                {
                    dc.DrawRectangle(null, ColumnPen, new Rect(columnInfo.StartX, 0, 1, rowHeaderHeight));
                    break;
                }
            }
            dc.Close();
        }

        public void Clear()
        {
            using (var dc = this.RenderOpen())
            {
            }
        }

        /// <summary>
        /// listRowY must be non-empty; the first row's height is used as the dragged row's height.
        /// </summary>
        public void PlotDragRowRectangle(double mouseY, String showText, double actualWidth, List<RowInfo> listRowY)
        {
            var dc = this.RenderOpen();
            dc.DrawRectangle(RowBrush, null,
                             new Rect(0, mouseY - listRowY[0].RowHeight / 2,
                                      actualWidth, listRowY[0].RowHeight));

            var ft = ChartHelpers.GetFormattedText(Theme.Languages.GetCurrentLanguageText(showText), Theme.Brushes[BrushKeys.SecurityName], Theme.Fonts.Normal);
            dc.DrawText(ft, new Point(0, mouseY - listRowY[0].RowHeight / 2 + 3));
            var showLine = false;
            var index = 0;
            foreach (var row in listRowY)
            {
                // The drop line goes at the top of the row under the mouse; if the mouse is over
                // no row no line is drawn.
                if (mouseY >= row.RowY && mouseY <= row.RowY + row.RowHeight)
                {
                    showLine = true;
                    break;
                }
                ++index;
            }

            if (showLine)
            {
                dc.DrawLine(RowPen, new Point(0, listRowY[index].RowY), new Point(actualWidth, listRowY[index].RowY));
            }

            dc.Close();
        }
    }
}
