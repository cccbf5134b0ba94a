/*
 * Redraws the table's fixed header strip into this visual on each DoPlot call, so the sort mark
 * can change without rebuilding the header. DoPlot does one render pass in two stages. First it
 * draws the scrollable columns behind a clip that starts just past the last frozen column. Then it
 * draws the frozen columns without that clip, so they sit on top. DrawText handles one header
 * cell: it translates the field name, appends the sort symbol to the sorted column, and places the
 * trimmed text by the column's alignment. Header items and column positions are paired by index.
 */
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Table.BaseModel;
using Weldalio.Table;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Widgets.WeldalioTable
{
    /// <summary>
    /// 固定表头的只绘制部分，方便随时更换排序图标
    /// </summary>
    public class HeaderVisual:DrawingVisual
    {
        /// <summary>
        /// Horizontal inset applied to left- and right-aligned header text; centered text ignores
        /// both paddings.
        /// </summary>
        public static readonly double LeftPadding = 10;
        public static readonly double RightPadding = 8;
        public HeaderVisual() { }

        /// <summary>
        /// 绘制单元格头
        /// </summary>
        /// <returns>序号列的宽度</returns>
        public double DoPlot(double actualWidth, TableColumnInfo columnInfo, double rowHeaderHeight, Core.Field sortField, string symbol, string frozenBackgroundKey = null)
        {
            //一级一级getter很费点时间，先着拉出来用
            double loginTextActualWidth = 0;
            // RenderOpen replaces everything this visual drew before, and the finally block closes
            // the context so the new drawing is committed even if a step throws.
            DrawingContext dc = RenderOpen();
            try
            {
                // Top offset of the header text in the first pass; the frozen pass passes the same
                // literal 3.
                double lastY = 3;
                int columnIndex = 0;
                var totalListColumns = columnInfo.ListColumnWidthInfo.ToList();
                // Index of the last frozen column; with ForzenColumnCount 0 it is -1, the range
                // check fails and no clip is pushed.
                int fromCloumnIndex = columnInfo.ForzenColumnCount - 1;

                //1，保存持久列
                bool frozZoneClipApplied = false;
                if (fromCloumnIndex < totalListColumns.Count && fromCloumnIndex >= 0)
                {
                    // Example: last frozen column at StartX 0 with Width 60 gives fromX 61, so
                    // scrollable headers can only paint at x ≥ 61. The clip width is clamped to 0
                    // when actualWidth is smaller than fromX.
                    double fromX = totalListColumns[fromCloumnIndex].StartX + totalListColumns[fromCloumnIndex].Width + 1;
                    dc.PushClip(new RectangleGeometry(new Rect(fromX, 0, Math.Max(0, actualWidth - fromX), rowHeaderHeight)));
                    frozZoneClipApplied = true;
                }

                // Item i is drawn at totalListColumns[i].StartX in both passes, so the two lists
                // must be in the same column order.
                List<IDDtos> listCurrentDisplayHeaderItems = columnInfo.ListCurrentDisplayHeaderItems.ToList();
                foreach (var type in listCurrentDisplayHeaderItems)
                {
                    // Frozen items are skipped here but still counted, which keeps columnIndex
                    // aligned with totalListColumns.
                    if (columnIndex < columnInfo.ForzenColumnCount)
                    {
                        columnIndex++;
                        continue;
                    }
                    // More header items than laid-out columns: the rest have no position and are
                    // not drawn.
                    if (columnIndex >= totalListColumns.Count)
                    {
                        break;
                    }

                    // The background starts 1 unit right of the column edge and is 1 unit
                    // narrower, leaving a one-unit gap between cells; the height is rounded to the
                    // nearest whole unit by adding 0.5 before the int cast.
                    dc.DrawRectangle(Theme.Brushes[BrushKeys.F2], null, new Rect(totalListColumns[columnIndex].StartX + 1, 0, type.WeldalioWidth - 1, (int)(rowHeaderHeight + 0.5)));
                    DrawText(dc, type, totalListColumns[columnIndex].StartX, lastY, sortField, symbol);
                    columnIndex++;
                }
                // Pops only when a clip was pushed, keeping PushClip and Pop balanced.
                if (frozZoneClipApplied)
                {
                    dc.Pop();
                }

                // The second pass restarts at the first item, and because it draws after the
                // scrollable pass, frozen headers cover anything scrolled beneath them.
                columnIndex = 0;
                double allWidth = 0;

                //2，保存固定列
                foreach (var type in listCurrentDisplayHeaderItems)
                {
                    //保存固定列的不会出移动的和列数越界的
                    if (columnIndex >= (columnInfo.ForzenColumnCount) || columnIndex >= totalListColumns.Count)
                    {
                        // Stops after the frozen items, or earlier if the layout has fewer
                        // columns.
                        break;
                    }
                    // Frozen headers take the frozen columns' background where the table sets one.
                    dc.DrawRectangle(Theme.Brushes[string.IsNullOrEmpty(frozenBackgroundKey) ? BrushKeys.F2 : frozenBackgroundKey], null, new Rect(totalListColumns[columnIndex].StartX + 1, 0, type.WeldalioWidth - 1, (int)(rowHeaderHeight + 0.5)));
                    // The item with ID 0 is the serial-number column. It gets a background but no
                    // text, and its width becomes the return value. If no frozen item has ID 0,
                    // DoPlot returns 0.
                    if (type.ID == 0)//序号类型故意这么写的
                    {
                        loginTextActualWidth = type.WeldalioWidth;
                    }
                    else
                    {
                        DrawText(dc, type, totalListColumns[columnIndex].StartX, 3, sortField, symbol);
                    }
                    columnIndex++;
                    // This check comes before the width is added, so the last laid-out frozen
                    // column is drawn but its width is never counted.
                    if (columnIndex >= totalListColumns.Count) { break; }
                    allWidth += type.WeldalioWidth;
                    // Example: actualWidth 100 with frozen widths 60 and 50 makes allWidth 110
                    // after the second column, so no further frozen headers are drawn.
                    if (allWidth > actualWidth) { break; }
                }
            }
            finally
            {
                dc.Close();
            }

            return loginTextActualWidth;
        }
        /// <summary>
        /// Draws one header label at startX within the column's WeldalioWidth, at height lastY.
        /// </summary>
        private void DrawText(DrawingContext dc, IDDtos header, double startX, double lastY, Core.Field sortField, string symbol)
        {
            string valueForDisplay = header.FieldName;
            if (string.IsNullOrEmpty(valueForDisplay))
            {
                // Columns without a field name keep only their background rectangle.
                return;
            }

            var field = TableFieldHelper.GetFieldFromIDDtos(header);
            // The field name goes through the language lookup before the sort mark is appended.
            valueForDisplay = Theme.Languages.GetCurrentLanguageText(valueForDisplay);
            if (field.Equals(sortField))
            {
                // Only the column whose field equals sortField carries the symbol; every other
                // label is drawn plain.
                valueForDisplay += symbol;
            }

            var formattedText = ChartHelpers.GetFormattedText(valueForDisplay, Theme.Brushes[BrushKeys.C2], Theme.Fonts.Smaller);
            formattedText.Trimming = TextTrimming.CharacterEllipsis;
            // Capping the height at one line's height keeps the label to a single line, cut with a
            // character ellipsis when too wide.
            formattedText.MaxTextHeight = formattedText.Height;
            var alignment = TableHelper.GetAlignment(field, header.Alignment);
            if (alignment == ColumnAlignment.CENTER)
            {
                // Centered text uses the full column width with no padding. Example: width 100 and
                // text width 40 put the text at startX + 30.
                formattedText.MaxTextWidth = Math.Max(0, header.WeldalioWidth);
                dc.DrawText(formattedText, new Point(startX + (formattedText.MaxTextWidth - formattedText.Width) / 2, lastY));
                return;
            }
            // Left and right alignment lose 18 units to padding. Example: width 100 leaves 82;
            // right-aligned text of width 30 starts at startX + 10 + 52 and ends 8 units before
            // the column edge.
            formattedText.MaxTextWidth = Math.Max(0, header.WeldalioWidth - LeftPadding - RightPadding);
            if (alignment == ColumnAlignment.RIGHT)
            {
                dc.DrawText(formattedText, new Point(startX + LeftPadding + (formattedText.MaxTextWidth - formattedText.Width), lastY));
                return;
            }
            // Any alignment other than CENTER or RIGHT falls through to left alignment at startX +
            // LeftPadding.
            dc.DrawText(formattedText, new Point(startX + LeftPadding, lastY));
        }
    }
}
