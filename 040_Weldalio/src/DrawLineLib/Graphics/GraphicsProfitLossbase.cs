/*
 * Draws a horizontal three-level price band from two anchor points. The start point's Y sets
 * BasePrice, and the two LineConfigs entries give an upper level at BasePrice*(1+Scale) and a
 * lower level at BasePrice*(1-Scale). Each Draw rebuilds ProfitLossConfigLines in the order upper,
 * entry, lower, and writes each computed price and position back into LineConfigs. It then paints
 * the shaded bands, lines and labels from that list. Dragging a handle changes only the horizontal
 * extent or a level's Scale, so the level moves on screen at the next Draw.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Generic;

using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;

using Weldalio.DrawLineLib.Models;

using Weldalio.UI;
using Weldalio.Util;

namespace Weldalio.DrawLineLib.Graphics
{
    /// <summary>
    /// Derived classes supply ID and the FirstContent/SecondContent prefixes used to label the
    /// upper and lower levels.
    /// </summary>
    public abstract class GraphicsProfitLossbase : TwoPointGraphicsBase
    {
        /// <summary>
        /// Handles 1–2 are the anchors, 3–4 the left ends of the upper and lower levels, and 5–6
        /// their right ends at the end anchor's X.
        /// </summary>
        public override int HandleCount => 6;
        /// <summary>
        /// Recomputed from the start anchor's Y on every Draw, so UpdateLineConfigValue divides by
        /// whatever the last Draw produced.
        /// </summary>
        public double BasePrice { get; set; }
        protected string FirstContent { get; set; }
        protected string SecondContent { get; set; }

        /// <summary>
        /// After UpdateCheckedLineConfigPoint runs it holds exactly three entries: index 0 upper
        /// level, 1 entry line, 2 lower level. DrawBackground and the label code rely on those
        /// positions.
        /// </summary>
        protected List<LinePropertyConfig> ProfitLossConfigLines { get; set; } = new List<LinePropertyConfig>();

        public GraphicsProfitLossbase(Point start, Point end) : base(start, end)
        {

        }

        public override void Draw(DrawingContext drawingContext)
        {
            Rect plotArea = ChartFunction.GetPlotArea();
            if (!IsExtendLeftLine && !IsExtendRightLine)
            {
                // With no extension, nothing is drawn when both anchors lie beyond the same side
                // of the plot area.
                if ((_lineStart.X < plotArea.Left && _lineEnd.X < plotArea.Left) || (_lineStart.X > plotArea.Right && _lineEnd.X > plotArea.Right))
                {
                    return;
                }
            }

            // Extending only leftward cannot bring a segment that lies wholly left of the plot
            // back into view.
            if (IsExtendLeftLine && !IsExtendRightLine && _lineStart.X < plotArea.Left && _lineEnd.X < plotArea.Left)
            {
                return;
            }

            // Likewise, extending only rightward cannot recover a segment that lies wholly right
            // of the plot.
            if (!IsExtendLeftLine && IsExtendRightLine && _lineStart.X > plotArea.Right && _lineEnd.X > plotArea.Right)
            {
                return;
            }

            // The three-entry layout needs exactly two configs; with any other count nothing is
            // drawn, not even the base handles.
            if (LineConfigs.Count != 2)
            {
                return;
            }
            BasePrice = ChartFunction.GetYValueByMouseY(_lineStart.Y);

            // Cleared first because UpdateCheckedLineConfigPoint only appends.
            ProfitLossConfigLines.Clear();
            UpdateCheckedLineConfigPoint();

            // All three levels share the same leftX and rightX, so the lines and bands line up
            // horizontally.
            GetHorizontalExtendPoint(_lineStart, _lineEnd, plotArea, out double leftX, out double rightX);
            DrawProfitLossLines(drawingContext, leftX, rightX);

            if (SettingKeyPoints)
            {
                Brush brush = GetBrush();
                DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 15, _lineStart.Y + 6), brush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_lineEnd.X + 5, _lineEnd.Y + 6), brush);
            }

            VertifyShareable(_lineStart, _lineEnd, true);

            base.Draw(drawingContext);
        }

        /// <summary>
        /// For each config, computes a price, rounds it to the chart's price step and stores the
        /// price and its Y back into the config. It then appends a copy whose Scale is the signed
        /// offset from BasePrice. Example: base 100 with upper Scale 0.05 gives 105 (copy Scale
        /// 0.05); lower Scale 0.03 gives 97 (copy Scale -0.03), assuming both already sit on the
        /// step.
        /// </summary>
        private void UpdateCheckedLineConfigPoint()
        {
            int i = 0;
            foreach (var item in LineConfigs)
            {
                double newPrice = BasePrice * (1 + item.Scale);
                double step = ChartFunction.GetPriceStep();
                #region 对指定配置的Price做取整处理
                // The upper level rounds with flag true and the lower with false; the value
                // computed here for the lower level is replaced below.
                if (i == 0) newPrice = (double)DrawlineUtil.GetNearestPrice(newPrice, step, true); else newPrice = (double)DrawlineUtil.GetNearestPrice(newPrice, step, false);
                #endregion
                #region 多空方块
                // For the second config, the entry line is inserted first so the list ends up as
                // profit, entry, loss. The loss price is then recomputed downward from BasePrice;
                // e.g. base 100 and Scale 0.03 give 97. This replaces the value computed above and
                // is rounded to the price step with the flag false.
                if (i == 1)
                {
                    // The entry line sits at the start anchor and is always checked. Opacity 0
                    // means it paints no band of its own, and it has no Price because its label
                    // reads BasePrice.
                    LinePropertyConfig lineConfig = new LinePropertyConfig
                    {
                        Index = 0,
                        Brushkey = this.LineBrushKey,
                        IsChecked = true,
                        Scale = 0,
                        FirstPoint = _lineStart,
                        Opacity = 0,
                    };
                    ProfitLossConfigLines.Add(lineConfig);
                    newPrice = (double)DrawlineUtil.GetNearestPrice(BasePrice * (1 - item.Scale), step, false);
                }
                #endregion

                double newY = ChartFunction.GetMouseYbyYValue(newPrice);
                Point currentPoint = new Point(_lineStart.X, newY);
                // GetHandle reads these written-back points for handles 3–6, and
                // UpdateLineConfigValue overwrites them during a drag.
                item.FirstPoint = currentPoint;
                item.Price = newPrice;
                var lineProperty = new LinePropertyConfig
                {
                    Index = item.Index,
                    Scale = (newPrice - BasePrice) / BasePrice,
                    Brushkey = item.Brushkey,
                    IsChecked = item.IsChecked,
                    FirstPoint = item.FirstPoint,
                    Opacity = item.Opacity,
                    Price = item.Price,
                    Content = item.Content
                };
                ProfitLossConfigLines.Add(lineProperty);
                i++;
            }
        }

        /// <summary>
        /// Fills from level i's Y to the entry line's Y (list index 1), using the level's own brush
        /// and opacity; an unchecked level gets no band. Rect accepts the two corners in either
        /// vertical order, so index 0 shades above the entry and index 2 below it.
        /// </summary>
        private void DrawBackground(DrawingContext drawingContext, int i, double leftX, double rightX)
        {
            if (ProfitLossConfigLines[i].IsChecked)
            {
                var rectArea = new Rect(new Point(leftX, ProfitLossConfigLines[i].FirstPoint.Y), new Point(rightX, ProfitLossConfigLines[1].FirstPoint.Y));
                var backgroundBrush = Theme.SolidColorBrushes.MakeOpacityBrush(ProfitLossConfigLines[i].Brushkey, ProfitLossConfigLines[i].Opacity);
                drawingContext.DrawRectangle(backgroundBrush, null, rectArea);
            }
        }

        private void DrawProfitLossLines(DrawingContext drawingContext, double leftX, double rightX)
        {
            var pen = GetPen();
            string digit = ChartFunction.GetDigit();

            // Bands are painted before any line so that lines and labels stay on top.
            DrawBackground(drawingContext, 0, leftX, rightX);
            DrawBackground(drawingContext, 2, leftX, rightX);

            int i = 0;
            foreach (var item in ProfitLossConfigLines)
            {
                // i is still advanced so it keeps matching the list position that picks the label
                // form.
                if (item == null || !item.IsChecked)
                {
                    i++;
                    continue;
                }
                var startPoint = new Point(leftX, item.FirstPoint.Y);
                var endPoint = new Point(rightX, item.FirstPoint.Y);
                drawingContext.DrawLine(pen, startPoint, endPoint);

                if (this.IsShowTextMark != null && this.IsShowTextMark.Value)
                {
                    var changeBrushColor = Theme.Brushes[item.Brushkey];
                    // Example: price 105 against base 100 gives 5.
                    var profitLossValue = item.Price - this.BasePrice;
                    // For ID 107 the sign is reversed, so a level above the entry shows a negative
                    // value.
                    if (ID == 107)
                    {
                        profitLossValue *= -1;
                    }
                    // With prefix "A", price 105, base 100 and digit "F2", this yields
                    // "A:105.00(5.00, 5.00%)".
                    string labelContent = this.FirstContent + ":" + item.Price.ToString(digit) + "(" + profitLossValue.ToString(digit) + ", " + (profitLossValue / this.BasePrice * 100).ToString("F2") + "%)";
                    // The entry label shows the risk-reward ratio instead. Upper 110, base 100 and
                    // lower 95 give distances 10 and 5, so the ratio is 2.00, or 0.50 for ID 107.
                    // The upper and lower prices are read even when those levels are unchecked.
                    if (i == 1)
                    {
                        double upperDistance = ProfitLossConfigLines[0].Price - this.BasePrice;
                        double lowerDistance = this.BasePrice - ProfitLossConfigLines[2].Price;
                        double ratio = ID == 107 ? lowerDistance / upperDistance : upperDistance / lowerDistance;
                        labelContent = "开仓:" + this.BasePrice.ToString(digit) + ",风险回报比:" + ratio.ToString("F2");
                    }
                    if (i == 2)
                    {
                        labelContent = this.SecondContent + ":" + item.Price.ToString(digit) + "(" + profitLossValue.ToString(digit) + ", " + (profitLossValue / this.BasePrice * 100).ToString("F2") + "%)";
                    }
                    var formattedText = HelperFunctions.GetFormattedText(labelContent, Theme.Brushes[BrushKeys.F1], Theme.Fonts[FontKeys.Smallest]);
                    // Centres the box between leftX and rightX; the -4 balances the 8 pixels of
                    // padding added to the box width.
                    double horizontalLocation = startPoint.X + (endPoint.X - startPoint.X) / 2 - (formattedText.Width / 2) - 4;
                    // The upper label sits above its line, the entry label is centred on it and
                    // the lower label hangs 5 pixels below.
                    double verticalLocation = endPoint.Y - formattedText.Height - 11;
                    if (i == 1) verticalLocation = endPoint.Y - formattedText.Height / 2 - 5;
                    if (i == 2) verticalLocation = endPoint.Y + 5;

                    Rect area = new Rect(new Point(horizontalLocation, verticalLocation), new Size(formattedText.Width + 8, formattedText.Height + 6));
                    drawingContext.DrawRoundedRectangle(changeBrushColor, null, area, 3, 3);
                    Point location = new Point(area.X + 4, area.Y + 3);
                    drawingContext.DrawText(formattedText, location);
                }
                i++;
            }
        }
        #region IEditableGraphics
        /// <summary>
        /// Mutates and returns AnchorPoint. Handles 3–6 use the FirstPoint values written during
        /// the last Draw, and an unchecked level yields (-1, -1). Any number outside 1–5 falls into
        /// the last branch and is treated as handle 6.
        /// </summary>
        public override AnchorPointModel GetHandle(int handleNumber)
        {
            if (handleNumber == 1)
            {
                AnchorPoint.Point = _lineStart;
                AnchorPoint.IsKeyPoint = true;
            }
            else if (handleNumber == 2)
            {
                AnchorPoint.Point = _lineEnd;
                AnchorPoint.IsKeyPoint = true;
            }
            else if (handleNumber == 3)
            {
                AnchorPoint.Point = LineConfigs[0].IsChecked ? LineConfigs[0].FirstPoint : new Point(-1, -1);
                AnchorPoint.IsKeyPoint = false;
            }
            else if (handleNumber == 4)
            {
                AnchorPoint.Point = LineConfigs[1].IsChecked ? LineConfigs[1].FirstPoint : new Point(-1, -1);
                AnchorPoint.IsKeyPoint = false;
            }
            else if (handleNumber == 5)
            {
                AnchorPoint.Point = LineConfigs[0].IsChecked ? new Point(_lineEnd.X, LineConfigs[0].FirstPoint.Y) : new Point(-1, -1);
                AnchorPoint.IsKeyPoint = false;
            }
            else
            {
                AnchorPoint.Point = LineConfigs[1].IsChecked ? new Point(_lineEnd.X, LineConfigs[1].FirstPoint.Y) : new Point(-1, -1);
                AnchorPoint.IsKeyPoint = false;
            }

            return AnchorPoint;
        }

        // Hit test.
        // Any derived class should override this if the shape isn't solid.
        public override bool Contains(Point point)
        {
            return IsMultiHorizonLineContains(point, false);
        }

        // Return the cursor that should appear when the mouse is over
        // a particular handle.
        public override Cursor GetHandleCursor(int handleNumber)
        {
            // All six handles use the same diagonal resize cursor.
            switch (handleNumber)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                    return Cursors.SizeNWSE;
                default:
                    return HelperFunctions.DefaultCursor;
            }
        }

        /// <summary>
        /// With one key point only the start moves; for cross-period lines the end is re-snapped
        /// unless it is still (-1, -1). With two, the end takes the second point's X but the first
        /// point's Y, so the entry line stays horizontal. Any other count returns false.
        /// </summary>
        public override bool ReSetKeyPoints()
        {
            if (KeyPoints.Count == 1)
            {
                _lineStart = KeyPoints[0];
                if (IsCrossPeriodLine && _lineEnd.X != -1 && _lineEnd.Y != -1)
                {
                    _lineEnd = FixMousePoint(_lineEnd, true);
                }
                ReloadKeyPointsList();
                return true;
            }
            else if (KeyPoints.Count == 2)
            {
                _lineStart = KeyPoints[0];
                _lineEnd = new Point(KeyPoints[1].X, KeyPoints[0].Y);
                return true;
            }
            return false;
        }

        // Move the handle to the indicated point.
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // Enforces at least one bar width between start and end. With end X 200 and stepX 10,
            // a start dragged to 195 becomes 190 and one dragged to 205 becomes 210. Only X
            // changes here, so dragging an anchor never changes BasePrice.
            point = FixMousePoint(point, true);
            double stepX = GetSingleKLineSpace();
            switch (handleNumber)
            {
                case 1:
                case 3:
                case 4:
                    if (Math.Abs(point.X - _lineEnd.X) < stepX)
                    {
                        point.X = point.X > _lineEnd.X ? _lineEnd.X + stepX : _lineEnd.X - stepX;
                    }
                    _lineStart.X = point.X;
                    break;
                case 2:
                case 5:
                case 6:
                    if (Math.Abs(point.X - _lineStart.X) < stepX)
                    {
                        // On an exact tie the end is pushed to the right of the start, whereas the
                        // start side above is pushed to the left of the end.
                        point.X = point.X >= _lineStart.X ? _lineStart.X + stepX : _lineStart.X - stepX;
                    }
                    _lineEnd.X = point.X;
                    break;
            }

            // Level handles also set that level's Scale from the drag's Y; the level's drawn
            // position is recomputed from that Scale on the next Draw.
            switch (handleNumber)
            {
                case 3:
                    UpdateLineConfigValue(0, point);
                    break;
                case 4:
                    UpdateLineConfigValue(1, point);
                    break;
                case 5:
                    UpdateLineConfigValue(0, point);
                    break;
                case 6:
                    UpdateLineConfigValue(1, point);
                    break;
            }

            ReloadKeyPointsList();
        }
        #endregion

        /// <summary>
        /// Converts the Y to a price and stores the level's distance from BasePrice as a
        /// non-negative fraction. With base 100, dragging the upper level to 104 gives 0.04, while
        /// dragging it to 98 clamps to 0; the lower level mirrors this. Nothing happens unless
        /// exactly two configs exist.
        /// </summary>
        private void UpdateLineConfigValue(int i, Point point)
        {
            if (LineConfigs != null && LineConfigs.Count == 2)
            {
                LineConfigs[i].FirstPoint = point;
                double yValue = ChartFunction.GetYValueByMouseY(point.Y);
                if (i == 0)
                {
                    LineConfigs[i].Scale = yValue - BasePrice < 0 ? 0 : (yValue - BasePrice) / BasePrice;
                }
                else
                {
                    LineConfigs[i].Scale = BasePrice - yValue < 0 ? 0 : (BasePrice - yValue) / BasePrice;
                }
            }
        }
    }
}
