/*
 * Computes the grid layout for trade-detail rows from an available width and height. It finds how
 * many rows and columns fit, then each column's width and right edge within a row. The derived
 * adapter adds a direction column and needs a wider minimum row. Reset must run before the
 * properties are read.
 */
using System;
using System.Linq;

namespace Weldalio.Widgets.TradeDetails
{
    /// <summary>
    /// 一般设计模式使用Model做为一个参数传入Item,使其自动计算坐标和尺寸
    /// 在有诸多不确定因素下,使用中间匹配器来实现简化调用端的实现
    /// </summary>
    public class TradeDetailPluginAdapter
    {
        public double RowHeight { get; set; }
        public double RowWidth { get; set; }
        public int Row { get; set; }
        public int Col { get; set; }
        public int Count { get; set; }

        public double PriceWidth { get; set; }
        public double PriceRight { get; set; }

        public double AmountOrQuantityWidth { get; set; }
        public double AmountOrQuantityRight { get; set; }

        public double BuyWidth { get; set; }
        public double BuyRight { get; set; }

        public double SellWidth { get; set; }
        public double SellRight { get; set; }

        public readonly double HEADER_HEIGHT = 23;
        protected readonly double ROW_MIN_HEIGHT = 21;
        protected double _rowMinWidth;
        public readonly double ROW_MARGIN = 10;
        public double TimeWidth { get; set; } = 56;
        public double TimeRight { get; set; } = 56;

        public TradeDetailPluginAdapter()
        {
            _rowMinWidth = 260;
        }

        public void Reset(double width, double height)
        {
            // At least one row is kept; e.g. height 100 gives 100/21 = 4 rows, so RowHeight is 25.
            Row = Math.Max(1, (int)(height / ROW_MIN_HEIGHT));
            RowHeight = height / Row;
            // Columns are counted with one margin per gap. E.g. width 800 gives 810/270 = 3
            // columns, RowWidth (800 − 20)/3 = 260 and Count 12.
            Col = Math.Max(1, (int)((width + ROW_MARGIN) / (_rowMinWidth + ROW_MARGIN)));
            RowWidth = (width - ((Col - 1) * ROW_MARGIN)) / Col;
            Count = Col * Row;

            // The space right of the time column is split 59:43:46:46 out of 194, each part
            // floored at its minimum. E.g. RowWidth 260 leaves 204, giving Price 62, Amount 45 and
            // Buy/Sell 48.
            double availableWidth = RowWidth - TimeRight;
            PriceWidth = Math.Max(59, Math.Round(availableWidth * 59d / (194d)));
            AmountOrQuantityWidth = Math.Max(43, Math.Round(availableWidth * 43d / (194d)));
            BuyWidth = SellWidth = Math.Max(46, Math.Round(availableWidth * 46d / (194d)));

            // Right edges accumulate from TimeRight, e.g. 118, 163, 211 and 259 for the widths
            // above.
            PriceRight = TimeRight + PriceWidth;
            AmountOrQuantityRight = PriceRight + AmountOrQuantityWidth;
            BuyRight = AmountOrQuantityRight + BuyWidth;
            SellRight = BuyRight + SellWidth;
        }
    }
    /// <summary>
    /// 成交明细组件
    /// 增加"方向"
    /// </summary>
    public class TradeDetailWidgetAdapter : TradeDetailPluginAdapter
    {
        public double DirWidth { get; set; }
        public double DirRight { get; set; }

        public TradeDetailWidgetAdapter():base()
        {
            _rowMinWidth = 318;
        }

        /// <summary>
        /// Reset hides the base method rather than overriding it, so a call through a
        /// TradeDetailPluginAdapter reference skips the direction column.
        /// </summary>
        public new void Reset(double width, double height)
        {
            base.Reset(width, height);

            double availableWidth = RowWidth - TimeRight;
            // The weights 59, 43, 43, 46 and 46 sum to 237, overwriting the base split computed
            // just above.
            PriceWidth = Math.Max(59, Math.Round(availableWidth * 59d / (237d)));
            DirWidth = Math.Max(43, Math.Round(availableWidth * 43d / (237d)));
            AmountOrQuantityWidth = Math.Max(43, Math.Round(availableWidth * 43d / (237d)));
            BuyWidth = SellWidth = Math.Max(46, Math.Round(availableWidth * 46d / (237d)));

            PriceRight = TimeRight + PriceWidth;
            DirRight = PriceRight + DirWidth;
            AmountOrQuantityRight = DirRight + AmountOrQuantityWidth;
            BuyRight = AmountOrQuantityRight + BuyWidth;
            SellRight = BuyRight + SellWidth;
        }
    }
}
