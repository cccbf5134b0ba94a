using Weldalio.Core.Common;
using Weldalio.Common;
using Weldalio.DataVisualization.Interface;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Data;
using Weldalio.Core.Protocols;

namespace Weldalio.Widgets.TradeHistory
{
    class TradeSeries : DrawingVisual
    {
        /// <summary>
        /// Draws rows from the last table row upward, filling from the last whole row of rect. The
        /// newest row sits at the bottom, and older rows are dropped once the height runs out. Each row's
        /// ItemArray is matched to columns by position, so a row with more items than columns
        /// throws.
        /// </summary>
        public void Plot(DataTable sourceTable, List<TradeColumn> columns, double RowHeight, Rect rect)
        {
            var dc = RenderOpen();
            if (rect.Height < RowHeight)
            {
                dc.Close();
                return;
            }
            var tmpheight = Math.Floor(rect.Height / RowHeight + 1e-6) * RowHeight;
            // tmpheight is the bottom edge of the current row. Rows start at whole multiples of
            // RowHeight from the top, where the selection and hover bands are drawn.
            for (var i = sourceTable.Rows.Count - 1; i >= 0 && tmpheight > 0; tmpheight -= RowHeight, i--)
            {
                // This is an int, and width is truncated to whole pixels when added, so columns
                // start on pixel boundaries.
                var tmpwidth = 0;

                var fitDataRow = sourceTable.Rows[i];

                var index = 0;
                foreach (var item in fitDataRow.ItemArray)
                {
                    var column = columns[index];

                    if (column.Visibility == Visibility.Collapsed)
                    {
                        // A collapsed column still uses up its item but adds no width.
                        index++;
                    }
                    else
                    {
                        if (item is TradeHistoryItemDataValue itemValue)
                        {
                            var text = Theme.Fonts.MakeFormattedText(itemValue.m_value, Theme.Brushes[itemValue.foreground_key], Theme.Fonts[column.fontSize]);
                            var textoffsetY = (tmpheight - RowHeight + (RowHeight - text.Height) / 2).fix_delta_value();
                            // Right-aligned text gets a 4 px inset. For example, Width 80 and text
                            // width 30 at tmpwidth 0 place it at X=46.
                            var offsetX = column.isRight ? tmpwidth + column.Width - text.Width - 4 : tmpwidth + 4;
                            dc.DrawText(text, new Point(offsetX, textoffsetY));
                        }
                        else if (item is TradeHistoryRowValue rowValue)
                        {
                            var leftoffset = 0.0;
                            if (!string.IsNullOrEmpty(rowValue.ArrowResourceKey))
                            {
                                // 16 px is kept for a 12 px arrow plus a gap, right-aligned inside
                                // the column.
                                leftoffset = 16;
                                var imageSource = Theme.Drawings[rowValue.ArrowResourceKey];

                                var imoffsetY = (tmpheight - RowHeight + (RowHeight - 12) / 2).fix_delta_value();

                                dc.DrawImage(imageSource, new Rect(tmpwidth + column.Width - leftoffset, imoffsetY, 12, 12));
                            }

                            var text = Theme.Fonts.MakeFormattedText(rowValue.m_value, Theme.Brushes[rowValue.ArrowBrushKey], Theme.Fonts[column.fontSize]);
                            var textoffsetY = (tmpheight - RowHeight + (RowHeight - text.Height) / 2).fix_delta_value();
                            // Text with an arrow is right-aligned to the left of the arrow.
                            // Left-aligned text here gets no 4 px inset.
                            var offsetX = column.isRight ? tmpwidth + column.Width - text.Width - leftoffset : tmpwidth;
                            dc.DrawText(text, new Point(offsetX, textoffsetY));
                        }
                        else
                        {
                            // An unknown cell type is logged, and its column width is still added
                            // so later columns stay aligned.
                            Logger.Error("TradeSeries Wrong Type", true);
                        }
                        index++;

                        tmpwidth += (int)column.Width;
                    }
                }
                

            }
            dc.Close();
        }
    }
}
