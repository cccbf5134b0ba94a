/*
 * Renders one table column as a DrawingVisual. DoPlot walks the cells row by row, taking x and
 * width from the column's width info and y and height from the row infos. It passes each cell to
 * DrawText, which paints an optional background from GetBackGroundBrush and then lets the cell
 * draw its vertically centred text. Columns right of the frozen ones are clipped so they cannot
 * paint over them, and PlotEmpty clears the visual.
 */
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
    public class ColumnVisual : DrawingVisual
    {
        public ColumnVisual(int columnIndex)
        {
            ColumnIndex = columnIndex;
        }

        public int ColumnIndex { get; set; }
        /// <summary>
        /// RenderOpen replaces everything drawn in this visual before, so each call redraws the
        /// whole column, and colIndex rather than ColumnIndex selects the width info.
        /// </summary>
        public void DoPlot(DisplayColumnData perRowDatas, int colIndex, double actualWidth, double actualHeight, TableColumnInfo columnInfo, List<RowInfo> listRowInfo, IDDtos iddtos)
        {
            var columnWidthInfos = columnInfo.ListColumnWidthInfo;
            using (var dc = this.RenderOpen())
            {
                bool bHasClip = false;
                // Frozen columns are drawn without a clip, and any later column is clipped from
                // the right edge of the last frozen column. For example, with two frozen columns
                // where column 1 starts at 100 and is 80 wide, the clip begins at x=180, spans the
                // remaining width, and is as tall as the larger of actualHeight and the last row's
                // height, plus 5.
                if (columnInfo.ForzenColumnCount > 0 && colIndex >= columnInfo.ForzenColumnCount)
                {
                    int forzenColumCount = columnInfo.ForzenColumnCount;
                    if (forzenColumCount - 1 < columnWidthInfos.Count && forzenColumCount >= 1 && listRowInfo.Count >= 1)
                    {
                        double maxX = columnWidthInfos[forzenColumCount - 1].StartX + columnWidthInfos[forzenColumCount - 1].Width;
                        dc.PushClip(new RectangleGeometry(new Rect(maxX, 0, Math.Max(0, actualWidth - maxX), Math.Max(actualHeight, listRowInfo[listRowInfo.Count - 1].RowHeight) + 5)));
                        bHasClip = true;
                    }
                }
                var posX = columnWidthInfos[colIndex].StartX;
                var columnWidth = columnWidthInfos[colIndex].Width;
                for (int i = 0; i < perRowDatas.ListCellDataBase.Count; i++)
                {
                    // Cells beyond the available row infos are not drawn, so the shorter of the
                    // two lists bounds the loop.
                    if (i >= listRowInfo.Count) break;
                    DrawText(dc, perRowDatas.ListCellDataBase[i], iddtos, posX, listRowInfo[i].RowY, listRowInfo[i].RowHeight, columnWidth);
                }
                // Pop runs only when a clip was pushed, which keeps pushes and pops balanced.
                if (bHasClip)
                {
                    dc.Pop(); // Close the clip
                }
            }
        }

        public void DrawText(DrawingContext dc, CellDataBase cellData, IDDtos IDDtos, double posX, double posY, double rowHeight, double columnWidth)
        {
            // Cells without formatted text, or with empty text, draw nothing, not even a
            // background.
            if (cellData == null || cellData.FormattedText == null || cellData.ShowText == null || cellData.ShowText.Length == 0)
            {
                return;
            }

            // 有背景颜色才填充背景颜色
            Brush bgBrush = GetBackGroundBrush(cellData);
            if (bgBrush != null)
            {
                dc.DrawRectangle(bgBrush, null, new Rect(posX + 1, posY + 1, columnWidth - 1, rowHeight - 1));
            }

            // A negative cache value marks the size as not yet measured. It is measured once and
            // then reused, and it is taken before MaxTextWidth is applied below.
            if (cellData.TextHeightCache < 0)
            {
                cellData.TextHeightCache = cellData.FormattedText.Height;
            }
            if (cellData.TextWidthCache < 0)
            {
                cellData.TextWidthCache = cellData.FormattedText.Width;
            }

            // Leaves 8 units of horizontal margin, and the clamp keeps a column narrower than 8
            // from setting a negative width.
            cellData.FormattedText.MaxTextWidth = Math.Max(0, columnWidth - 8);
            // Centres the text vertically with the offset truncated to a whole number: a 24-high
            // row and 15-high text give 4, not 4.5.
            posY = posY + (int)((rowHeight - cellData.TextHeightCache) / 2);
            if (cellData is SecurityNameCellData)
            {
                (cellData as SecurityNameCellData).RowHeight = rowHeight;
            }
            cellData.FormattedText.MaxTextHeight = rowHeight;
            cellData.DrawText(dc, IDDtos, cellData.FormattedText, posX + 1, posY + 1, cellData.TextWidthCache);
        }

        public Brush GetBackGroundBrush(CellDataBase cellData)
        {
            Brush bgBrush = null;
            // Extra takes precedence over BackgroundKey. When Extra is present, only a
            // ForegroundKey of "Rise_Brush" or "fall_Brush" picks a brush, and any other value
            // gives no background.
            if (cellData.Extra != null)
            {
                // 这个目前只能用于具体的基本面数据，比如涨跌颜色，在百分比和数字对比颜色对比的时候具有含义
                if (cellData.Extra.ForegroundKey == null)
                {
                    return null;
                }

                if (cellData.Extra.ForegroundKey == "Rise_Brush")
                {
                    bgBrush = background_color_converter.Get_Rise_Brush();
                }
                else if (cellData.Extra.ForegroundKey == "fall_Brush")
                {
                    bgBrush = background_color_converter.Get_fall_Brush();
                }
            }
            else if (cellData.BackgroundKey != null)
            {
                // One key uses the theme brush as it is. With more keys, a horizontal gradient
                // runs from the first key's colour at the left edge to the second key's colour at
                // the right, and any further keys are ignored.
                if (cellData.BackgroundKey.Count == 1)
                {
                    bgBrush = Theme.Brushes[cellData.BackgroundKey[0]];
                }
                else
                {
                    var bgLinearGraientBrush = new LinearGradientBrush
                    {
                        StartPoint = new Point(0, 0),
                        EndPoint = new Point(1, 0),
                    };
                    var gradientStop1 = new GradientStop
                    {
                        Offset = 0,
                        Color = Theme.SolidColorBrushes[cellData.BackgroundKey[0]].Color,
                    };
                    var gradientStop2 = new GradientStop
                    {
                        Offset = 1,
                        Color = Theme.SolidColorBrushes[cellData.BackgroundKey[1]].Color,
                    };
                    bgLinearGraientBrush.GradientStops.Add(gradientStop1);
                    bgLinearGraientBrush.GradientStops.Add(gradientStop2);
                    bgBrush = bgLinearGraientBrush;
                }
            }
            return bgBrush;
        }

        /// <summary>
        /// Opening and closing a render context without drawing anything clears the visual's
        /// content.
        /// </summary>
        public void PlotEmpty()
        {
            using (var dc = this.RenderOpen())
            {
            }
        }
    }
}
