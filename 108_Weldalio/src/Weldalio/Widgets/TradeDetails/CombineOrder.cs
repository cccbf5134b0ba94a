/*
 * Describes one merged order block in a trade-detail grid whose cells are filled column by column,
 * and turns it into rectangle and text items for drawing. Cell indexes map to a row and column
 * through RowCount, so a block from BeginIndex to EndIndex can span several columns.
 * LEVEL2LargeAlgorithm grades the order by amount, volume, share of outstanding shares and board.
 * GetOrderStyle maps that grade and the buy or sell side to pen and brush keys.
 * GeneralMultiOrderUI uses the style and the adapter's geometry to add one rectangle per spanned
 * column, plus amount or volume labels. Security, Amount, Volume, the indexes and IsBuy must be
 * set before styling or drawing.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using Weldalio.Util;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Widgets.TradeDetails
{
    public class CombineOrder
    {
        /// <summary>
        /// Dashed borders: a neutral pen for small orders, and red or green for larger buy or sell
        /// orders.
        /// </summary>
        public static readonly Pen SmallOrderPen = Pens.MakePen(BrushKeys.L2, 1, DashStyles.Dash);
        public static readonly Pen OrderRisePen = Pens.MakePen(BrushKeys.Red6, 1, DashStyles.Dash);
        public static readonly Pen OrderFallPen = Pens.MakePen(BrushKeys.Green6, 1, DashStyles.Dash);
        private int _rowCount = 1;

        public Security Security { get; set; }
        public double OutstandingShares { get; set; }  //流通股数

        /// <summary>
        /// Counts the cells from BeginIndex to EndIndex inclusive, plus InvisibleCount. Example:
        /// Begin 3, End 7 and InvisibleCount 2 give 7.
        /// </summary>
        public int OrderCount { get => EndIndex - BeginIndex + 1 + InvisibleCount; }
        public int InvisibleCount { get; set; }
        public int BeginIndex { get; set; }
        public int EndIndex { get; set; }
        public int CacheIndex { get; set; }
        /// <summary>
        /// Clamped to at least 1, so the row and column divisions below never divide by zero.
        /// Example: setting 0 or -4 stores 1.
        /// </summary>
        public int RowCount { get => _rowCount; set => _rowCount = System.Math.Max(1, value); }
        public bool IsBoundary { get; set; } = true;
        /// <summary>
        /// Cells fill a column top to bottom, then move to the next column. With RowCount 10, index
        /// 23 is row 3 of column 2.
        /// </summary>
        public int StartRow { get => BeginIndex % RowCount; }
        public int StartCol { get => BeginIndex / RowCount; }
        public int EndRow { get => EndIndex % RowCount; }
        public int EndCol { get => EndIndex / RowCount; }
        public double Volume { get; set; }
        public int OrderNumber { get; set; }
        public double Amount { get; set; }
        public string Color { get; set; }
        public bool IsBuy { get; set; }
        /// <summary>
        /// Sets BeginIndex but not EndIndex; IsBuy, Security and the other fields keep their
        /// previous values.
        /// </summary>
        public void ResetData(int index, double amount, int orderNumber, string color, double volume)
        {
            BeginIndex = index;
            Amount = amount;
            OrderNumber = orderNumber;
            Color = color;
            Volume = volume;
        }

        /// <summary>
        /// Every branch assigns all four outputs. Extra orders get the side's pen, a gold
        /// foreground, a Red4 or Green4 background and OpacityKeys.Opacity6. Big gets a Red2 or
        /// Green2 background. Middle keeps the neutral F1 background. Small also replaces the pen
        /// with SmallOrderPen.
        /// </summary>
        public void GetOrderStyle(out Pen pen, out string background, out string foreground, out double opacity)
        {
            opacity = 1;
            OrderLevel level = this.LEVEL2LargeAlgorithm();
            pen = IsBuy ? OrderRisePen : OrderFallPen;
            if (level == OrderLevel.Extra)
            {
                opacity = OpacityKeys.Opacity6;
                foreground = BrushKeys.Gold8;
                background = IsBuy ? BrushKeys.Red4 : BrushKeys.Green4;
            }
            else if (level == OrderLevel.Big)
            {
                foreground = IsBuy ? BrushKeys.DataRise : BrushKeys.DataFall;
                background = IsBuy ? BrushKeys.Red2 : BrushKeys.Green2;
            }
            else if (level == OrderLevel.Middle)
            {
                foreground = IsBuy ? BrushKeys.DataRise : BrushKeys.DataFall;
                background = BrushKeys.F1;
            }
            else
            {
                pen = SmallOrderPen;
                foreground = IsBuy ? BrushKeys.DataRise : BrushKeys.DataFall;
                background = BrushKeys.F1;
            }
        }

        /// <summary>
        /// Builds an amount grade and a volume grade from fixed cutoffs. Amount: over 1,000,000 is
        /// Extra, over 300,000 Big, over 50,000 Middle, else Small. Volume: over 200,000 is Extra,
        /// over 60,000 Big, over 10,000 Middle. Example: amount 400,000 and volume 70,000 both
        /// grade Big.
        /// </summary>
        public OrderLevel LEVEL2LargeAlgorithm()
        {
            double amount = Amount;
            OrderLevel amountLevel;
            if (amount > 300000)
            {
                amountLevel = amount > 1000000 ? OrderLevel.Extra : OrderLevel.Big;
            }
            else
            {
                amountLevel = amount > 50000 ? OrderLevel.Middle : OrderLevel.Small;
            }

            double volume = Volume;
            OrderLevel volumeLevel;
            if (volume > 60000)
            {
                volumeLevel = volume > 200000 ? OrderLevel.Extra : OrderLevel.Big;
            }
            else
            {
                volumeLevel = volume > 10000 ? OrderLevel.Middle : OrderLevel.Small;
            }

            OrderLevel level = amountLevel;
            // For non-fund securities, an order of at least 0.1% of outstanding shares is set to
            // Big, replacing the amount grade even when that grade was Extra. Example: 50,000 of
            // 20,000,000 shares is 0.25%, so Big. The test is skipped when OutstandingShares is 0,
            // which avoids dividing by it.
            if (!Security.Market.IsOneOfFund() && OutstandingShares > 0 && Volume / OutstandingShares >= 0.001)
            {
                level = OrderLevel.Big;
            }

            // On these three boards the grade is recomputed from amount alone with lower cutoffs:
            // over 500,000 Extra, over 200,000 Big, over 50,000 Middle. This overrides the
            // outstanding-shares rule above.
            if (SecurityToBlock.instance.IsZXBSecurity(Security) || SecurityToBlock.instance.IsKCBSecurity(Security) || SecurityToBlock.instance.IsCYBSecurity(Security))
            {
                amount = Amount;
                level = amount > 200000 ? (amount > 500000 ? OrderLevel.Extra : OrderLevel.Big) :
                      (amount > 50000 ? OrderLevel.Middle : OrderLevel.Small);
            }

            // Non-fund securities take the higher of this grade and the volume grade; funds ignore
            // volume.
            if (!Security.Market.IsOneOfFund())
            {
                return level > volumeLevel ? level : volumeLevel;
            }
            return level;
        }

        /// <summary>
        /// Chooses the column that carries the label. Unless the block spans exactly two columns,
        /// that column is midCol. For two columns, row - StartRow is the height of the start part
        /// and EndRow + 1 the height of the end part, and the taller part wins, with ties going to
        /// the end column. Example: Row 10, StartRow 6, EndRow 5 gives 4 against 6 rows, so the end
        /// column.
        /// </summary>
        public bool ShouldAddText(int col, int row, int midCol)
        {
            return (midCol == col && EndCol != StartCol + 1) || (EndCol == StartCol + 1 && (row - StartRow) > EndRow + 1 && col == StartCol) ||
                (EndCol == StartCol + 1 && (row - StartRow) <= EndRow + 1 && col == EndCol);
        }

        /// <summary>
        /// True when the label area is one row high, so only the amount is shown. This holds when
        /// the grid has one row, the block is a single cell, this is the start column holding only
        /// its last row, or this is the end column holding only row 0.
        /// </summary>
        public bool IsOnlyOneRow(int col, int row)
        {
            return row == 1 || (EndCol == StartCol && EndRow - StartRow == 0) ||
                (StartCol == col && row - StartRow == 1) || (EndCol == col && EndRow == 0);
        }

        /// <summary>
        /// Appends to caller-owned lists. layerItems receives backing rectangles. mergeItems
        /// receives the bordered rectangles with hover and double-click handlers, and the labels.
        /// </summary>
        public void GeneralMultiOrderUI(List<TradeDetailBaseItem> mergeItems, List<TradeDetailBaseItem> layerItems, int doubleClickIndex,
            TradeDetailPluginAdapter tradeDetailPluginAdapter, System.Func<HoverType, object> hoverHandler, System.Action<int> doubleClickHandler)
        {
            GetOrderStyle(out var pen, out var background, out var foreground, out var opacity);

            // Within a column, buy blocks start at AmountOrQuantityRight and sell blocks at
            // BuyRight; each column further right adds RowWidth plus ROW_MARGIN.
            var rectWidth = IsBuy ? tradeDetailPluginAdapter.BuyWidth : tradeDetailPluginAdapter.SellWidth;

            var left = tradeDetailPluginAdapter.AmountOrQuantityRight;
            if (!IsBuy)
                left = tradeDetailPluginAdapter.BuyRight;
            left = (tradeDetailPluginAdapter.RowWidth + tradeDetailPluginAdapter.ROW_MARGIN) * StartCol + left;
            // Rounds the middle up. Example: StartCol 2 and EndCol 5 give (5 + 2 + 1) / 2 = 4.
            var midCol = (EndCol + StartCol + 1) / 2;

            double padding = 0.5;

            for (int c = StartCol; c <= EndCol; c++)
            {
                // Right edge of column c less half a pixel; sell rectangles are widened to reach
                // it.
                double border_right = c * (tradeDetailPluginAdapter.RowWidth + tradeDetailPluginAdapter.ROW_MARGIN) - padding + tradeDetailPluginAdapter.RowWidth;

                // The first column starts at StartRow and later columns start at the header. The
                // last column ends below EndRow, and earlier columns end below all Row rows.
                var top = c == StartCol
                    ? (tradeDetailPluginAdapter.HEADER_HEIGHT + tradeDetailPluginAdapter.RowHeight * StartRow)
                    : tradeDetailPluginAdapter.HEADER_HEIGHT;
                var bottom = c == EndCol
                    ? (tradeDetailPluginAdapter.HEADER_HEIGHT + tradeDetailPluginAdapter.RowHeight * (EndRow + 1))
                    : (tradeDetailPluginAdapter.HEADER_HEIGHT + tradeDetailPluginAdapter.Row * tradeDetailPluginAdapter.RowHeight);

                // Left and top are truncated and then offset by half a pixel so the 1-pixel pen
                // lies on one pixel. The 2-pixel inset separates neighbouring blocks, and Math.Max
                // keeps sizes from going negative.
                var area = new Rect((int)left + 0.5, (int)top + 0.5, System.Math.Max(0, rectWidth - 2), System.Math.Max(0, (int)(bottom - top - 2)));


                if (!IsBuy && (border_right - left - 2) > 0)
                {
                    area.Width = (int)(border_right - left - 2);
                }

                // Only the Extra style takes its opacity from OpacityKeys.Opacity6; when that
                // differs from 1, an F2 rectangle is put under the block.
                if (opacity != 1)
                {
                    layerItems.Add(new TradeDetailRectItemBuilder()
                                     .WithFillColor(BrushKeys.F2)
                                     .WithArea(area)
                                     .Build());
                }

                mergeItems.Add(new TradeDetailRectItemBuilder().WithBorderPen(pen).WithFillColor(background).WithArea(area)
                    .WithHoverDelegate(hoverHandler, HoverType.MergeOrder)
                    .WithDoubleClickDelegate(doubleClickHandler, doubleClickIndex)
                    .WithOpacity(opacity)
                    .Build()
                    );

                if (ShouldAddText(c, tradeDetailPluginAdapter.Row, midCol))
                {
                    if (IsOnlyOneRow(c, tradeDetailPluginAdapter.Row))
                    {
                        // A one-row area shows only the formatted amount.
                        mergeItems.Add(new TradeDetailTextItemBuilder().WithText(TradeDetailHelpers.FormatAmount(Amount))
                            .WithFontKey(FontKeys.Smaller).WithArea(new Rect(left, top, rectWidth - 6, bottom - top)).WithForeground(foreground).Build());
                    }
                    else
                    {
                        // With more height, the volume in lots is moved 10 up and the amount 10
                        // down within the same area.
                        mergeItems.Add(new TradeDetailTextItemBuilder().WithText(TradeDetailHelpers.FormatVolume(Volume, Security))
                            .WithFontKey(FontKeys.Smaller).WithArea(new Rect(left, top - 10, rectWidth - 6, bottom - top)).WithForeground(foreground).Build());
                        mergeItems.Add(new TradeDetailTextItemBuilder().WithText(TradeDetailHelpers.FormatAmount(Amount))
                            .WithFontKey(FontKeys.Smaller).WithArea(new Rect(left, top + 10, rectWidth - 6, bottom - top)).WithForeground(foreground).Build());
                    }
                }

                // Advances to the left edge of the next column.
                left = left + tradeDetailPluginAdapter.RowWidth + tradeDetailPluginAdapter.ROW_MARGIN;
            }
        }
    }
}
