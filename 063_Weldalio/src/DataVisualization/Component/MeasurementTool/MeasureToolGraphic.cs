/*
 * Draws a price measurement between two screen points on a chart: a translucent rectangle spanning
 * them, a dashed line with an arrowhead at the second point, and a rounded label with the candle
 * count, price difference and percentage change. The owning MeasurementChartFuntion sets
 * FirstPoint, SecondPoint and Visible, then calls RefreshDrawing. RefreshDrawing rebuilds the
 * visual's content, clips it to the plot area and draws only when the graphic is visible and both
 * points are set. Pixel Y values become prices through ChartFunction, so ChartFunction must be
 * assigned before anything can be drawn.
 */
using Weldalio.DrawLineTool.Model;
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.Interface;
using GalvoLin.Interface;
using Weldalio.UI;
using System;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.MeasurementTool
{
    /// <summary>
    /// Serves as its own IPaintDrawingVisual; DoPlot is not supported, so callers repaint through
    /// RefreshDrawing instead.
    /// </summary>
    public class MeasureToolGraphic : DrawingVisual, IPaintDrawingVisual
    {
        public Point FirstPoint { get; set; }

        public Point SecondPoint { get; set; }
        /// <summary>
        /// Price and time anchors for the two points, filled by the owner on mouse down and mouse
        /// up; ReDraw turns them back into pixels after a reload, so the measurement stays on the
        /// same data.
        /// </summary>
        public KeyPointData FirstKeyPoint { get; set; } = new KeyPointData();
        public KeyPointData SecondKeyPoint { get; set; } = new KeyPointData();

        public MeasurementChartFuntion ChartFunction { get; set; }

        /// <summary>
        /// Visible alone is not enough to draw: RefreshDrawing also needs all four coordinates to
        /// be nonzero.
        /// </summary>
        public bool Visible { get; set; }

        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        public void DoPlot()
        {
            throw new NotSupportedException();
        }
        private void Draw(DrawingContext dc)
        {
            // 根据鼠标Y坐标获取绝对价格
            double firstPrice = ChartFunction.GetYValueByMouseY(FirstPoint.Y);
            double secondPrice = ChartFunction.GetYValueByMouseY(SecondPoint.Y);
            // Example: first price 100, second 105 gives a difference of 5 and a change of 5 / 100
            // * 100 = 5%. Math.Abs keeps the sign of the percentage equal to the sign of the
            // difference when prices are negative: -10 to -5 gives +50%.
            double absolutePriceRange = secondPrice - firstPrice;
            // 价差涨跌幅计算
            double pricePercentageChange = absolutePriceRange / Math.Abs(firstPrice) * 100;

            string colorKey;
            /*涨跌概念为，价差为正是涨、否则为跌，与交易板块张跌一样*/
            if (absolutePriceRange > 0)
            {
                // A zero difference takes the green branch, the same colour as a fall.
                colorKey = BrushKeys.Red5;
            }
            else
            {
                colorKey = BrushKeys.Green5;
            }
            Brush brush = Theme.Brushes[colorKey];
            // The fill uses the same rise/fall colour at 15% opacity, so candles stay visible
            // beneath it; the line pen is 2 px wide and uses DrawlineUtil dash style 1.
            Brush areaBrush = Theme.SolidColorBrushes.MakeOpacityBrush(colorKey, 0.15);
            Pen pen = Theme.Pens.CreateFrozenPen(brush, 2, DrawlineUtil.GetDashStyle(1));

            // Rect built from two points normalises the corners, so dragging in any direction
            // gives the same box with the points at opposite corners.
            dc.DrawRectangle(areaBrush, null, new Rect(FirstPoint, SecondPoint));
            // 画线
            dc.DrawLine(pen, FirstPoint, SecondPoint);
            #region 箭头
            // arrowAngle is the direction from the first point to the second. arrowLength is the
            // segment length less 10 px. arrowAngleDiff is the angle that 7 px subtends at that
            // distance, so each wing starts about 10 px back from SecondPoint and about 7 px to
            // one side of the line.
            double arrowAngle = Math.Atan2(SecondPoint.Y - FirstPoint.Y, SecondPoint.X - FirstPoint.X);
            double arrowLength = Math.Sqrt((SecondPoint.X - FirstPoint.X) * (SecondPoint.X - FirstPoint.X) + (SecondPoint.Y - FirstPoint.Y) * (SecondPoint.Y - FirstPoint.Y)) - 10;
            // Example: a horizontal segment 110 px long gives arrowLength 100 and arrowAngleDiff =
            // atan(0.07), about 0.07 rad. The wing points lie near (99.76, ±6.99) relative to
            // FirstPoint.
            double arrowAngleDiff = Math.Atan2(7, arrowLength);
            /*箭头线段交点坐标*/
            Point lineEnd = new Point(System.Convert.ToSingle((FirstPoint.X + arrowLength * Math.Cos(arrowAngle - arrowAngleDiff))), System.Convert.ToSingle((FirstPoint.Y + arrowLength * Math.Sin(arrowAngle - arrowAngleDiff))));
            Point lineOpposite = new Point(System.Convert.ToSingle((FirstPoint.X + arrowLength * Math.Cos(arrowAngle + arrowAngleDiff))), System.Convert.ToSingle((FirstPoint.Y + arrowLength * Math.Sin(arrowAngle + arrowAngleDiff))));
            Pen arrowPen = Theme.Pens.CreateFrozenPen(brush, 2, null);
            dc.DrawLine(arrowPen, lineEnd, SecondPoint);
            dc.DrawLine(arrowPen, lineOpposite, SecondPoint);
            #endregion
            // 文本信息
            string klineCount = string.Empty;
            // 在K线图中显示两个点之间的K线数量
            if (ChartFunction.DataProvider.CandleDataCollection != null)
            {
                // The candle count appears only when the provider holds candle data; trend and
                // indicator charts show just the difference and the percentage.
                klineCount = "K线数量:" + GetKlineCount().ToString() + " ";
            }
            string digit = ChartFunction.GetDigit();
            // The difference uses the precision format from GetDigit; the percentage always uses
            // two decimals.
            var formattedText = DrawlineUtil.GetFormattedText($"{klineCount}价差:{absolutePriceRange.ToString(digit)} 涨跌幅:{pricePercentageChange.ToString("F2")}%", Theme.Brushes[BrushKeys.C1], Theme.Fonts[FontKeys.Smallest]);
            // The label starts at the first point's Y. When the drag goes downward it is lifted
            // above that point by its height plus 7 px, so it stays clear of the shape.
            double TextPointY = FirstPoint.Y;
            if (FirstPoint.Y < SecondPoint.Y)
            {
                TextPointY -= formattedText.Height + 7;
            }

            double bottom = ChartFunction.GetPlotArea().Bottom;
            double top = ChartFunction.GetPlotArea().Top;
            // Clamps the label inside the plot area. The top check runs last, so if the label is
            // taller than the area it sticks to the top edge.
            if (TextPointY + formattedText.Height + 7 > bottom)
            {
                TextPointY = bottom - formattedText.Height - 10;
            }
            if (TextPointY + 3 < top)
            {
                TextPointY = top + 3;
            }
            // The label goes to the left of the first point when the drag goes left, otherwise to
            // its right, with a 3 px gap; it is then pushed back inside the right or left edge.
            double TextPointX = FirstPoint.X > SecondPoint.X ? FirstPoint.X - formattedText.Width - 3 : FirstPoint.X + 3;
            if (TextPointX + formattedText.Width > ChartFunction.GetPlotArea().Right)
            {
                TextPointX = ChartFunction.GetPlotArea().Right - formattedText.Width - 3;
            }
            else if (TextPointX < ChartFunction.GetPlotArea().Left)
            {
                TextPointX = ChartFunction.GetPlotArea().Left + 3;
            }
            Point TextPoint = new Point(TextPointX, TextPointY + 5);

            // The background pads the text by 3 px on each side, 1 px above and 2 px below. It is
            // filled with the full-opacity rise/fall brush behind text in the C1 brush.
            Rect rect = new Rect(new Point(TextPoint.X - 3, TextPoint.Y - 1), new Point(TextPoint.X + formattedText.Width + 3, TextPoint.Y + formattedText.Height + 2));
            dc.DrawRoundedRectangle(brush, null, rect, 2, 2);
            dc.DrawText(formattedText, TextPoint);
        }
        private int GetKlineCount()
        {
            // Counts candles between the points as the pixel distance divided by one candle step
            // (stick width plus gap), rounded to the nearest step, plus one so both end candles
            // count. Example: an 8 px step and points 40 px apart give (int)(5 + 0.5) + 1 = 6.
            double xInterval = Math.Abs(FirstPoint.X - SecondPoint.X);
            double klineInterval = ChartFunction.DataProvider.CandleDataCollection.GetCandleSeriesData().stickInterval + ChartFunction.DataProvider.CandleDataCollection.GetCandleSeriesData().stickWidth;
            return (int)(xInterval / klineInterval + 0.5) + 1;
        }
        public void RefreshDrawing()
        {
            // Without a chart function there is nothing to convert prices with, so the previous
            // content is left as it is.
            if (ChartFunction == null)
            {
                return;
            }
            // RenderOpen replaces the whole previous drawing, so a hidden or unset graphic is
            // cleared even though nothing new is drawn.
            using (DrawingContext dc = this.RenderOpen())
            {
                // A zero coordinate counts as unset. Mouse down resets SecondPoint to (0,0), so
                // nothing shows until the mouse first moves.
                if (Visible && FirstPoint.X != 0 && FirstPoint.Y != 0 && SecondPoint.X != 0 && SecondPoint.Y != 0)
                {
                    // Clipping keeps the rectangle, arrow and label from painting over the axes;
                    // Pop balances PushClip before the context closes.
                    dc.PushClip(new RectangleGeometry(ChartFunction.GetPlotArea()));
                    Draw(dc);
                    dc.Pop();
                }
            }
        }
    }
}
