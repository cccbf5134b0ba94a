/*
 * Draws a profit/loss tool on the chart. A horizontal base line sits at BasePrice, and two offset
 * lines sit above and below it in price by LineConfigs[0].Scale and LineConfigs[1].Scale price
 * steps. Offsets are stored in price-step units, so each Draw turns them back into prices and
 * screen Y values through ChartFunction. It then rebuilds ProfitLossConfigLines as upper, base and
 * lower entries, which DrawProfitLossLines paints as shaded bands, lines and labels. Handles 1–2
 * move the base line's ends and handles 3–4 move the offset lines. Prices taken from the mouse are
 * snapped to the nearest price step, and most members need LineConfigs to hold exactly two
 * entries.
 */
using Weldalio.DrawLineTool.Model;
using Weldalio.DrawLineTool.Util;
using Weldalio.UI;
using Weldalio.Util;
using Jalsavan.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.DrawLineTool.Graphics
{
    /// <summary>
    /// 损益线类
    /// </summary>
    public abstract class GraphicsProfitLossbase : GraphicsMultiScaleLinesBase
    {
        #region Property
        /// <summary>
        /// Handle 1 is the base line's start, handle 2 its end, and handles 3 and 4 are the upper
        /// and lower offset lines.
        /// </summary>
        public override int HandleCount => 4;

        /// <summary>
        /// Price of the base line. ReSetKeyPoints, MoveHandleTo, DragWholeDrawline and
        /// CorrectMouseY keep it in step with _firstPoint.Y, and both offset scales are measured
        /// from it.
        /// </summary>
        public double BasePrice { get; set; }

        public bool IsPercentageMode { get; set; }

        public double GraphicWidth { get; set; } = 40;

        public double PercentValue { get; set; } = -1;

        /// <summary>
        /// Rebuilt on every Draw in the order upper line, base line, lower line. DrawBackground and
        /// DrawProfitLossLines address the entries by these positions 0, 1 and 2.
        /// </summary>
        protected List<LinePropertyConfig> ProfitLossConfigLines { get; set; } = new List<LinePropertyConfig>();
        /// <summary>
        /// Label prefix for entry 0 (the upper line); SecondContent is the prefix for entry 2. Both
        /// default to empty, so the label then starts with the colon.
        /// </summary>
        protected string FirstContent { get; set; } = string.Empty;

        protected string SecondContent { get; set; } = string.Empty;

        #endregion

        public GraphicsProfitLossbase(Point start, Point end) : base(start, end)
        {

        }

        public override void Draw(DrawingContext drawingContext)
        {
            // With no extension, the base class decides whether the fixed segment is off-screen,
            // and nothing is drawn if it is.
            if (!IsExtendLeftLine && !IsExtendRightLine && FixedGraphicsIsOutArea(_firstPoint, _secondPoint))
            {
                return;
            }
            Rect rect = ChartFunction.PlotAreaData().GetPlotArea();
            // Extending only leftward from two points already left of the plot area can never
            // reach it, so drawing is skipped; the next check mirrors this for the right side.
            if (IsExtendLeftLine && !IsExtendRightLine && _firstPoint.X < rect.Left && _secondPoint.X < rect.Left)
            {
                return;
            }
            if (!IsExtendLeftLine && IsExtendRightLine && _firstPoint.X > rect.Right && _secondPoint.X > rect.Right)
            {
                return;
            }
            // Both the layout and the indexing below need exactly two offset configs, so any other
            // count draws nothing.
            if (LineConfigs.Count != 2)
            {
                return;
            }

            string format = ChartFunction.GetDigit();
            double priceStep = DrawlineManager.GetInstance().GetPriceStep(ChartFunction.CurrentSecurity);
            // leftX and rightX give the horizontal span shared by all three lines, widened to the
            // plot edges when extension is on.
            GetHorizontalExtendPoint(_firstPoint, _secondPoint, rect, out double leftX, out double rightX);
            // Cleared before the rebuild; without this, entries from earlier frames would pile up
            // and positions 0–2 would point at old data.
            ProfitLossConfigLines.Clear();
            UpdateCheckedLineConfigPoint(priceStep);

            // Draw only if the vertical span of the three lines overlaps the plot area. If every
            // line is above the top or below the bottom, nothing is painted and base.Draw is not
            // called either.
            double minY = ProfitLossConfigLines.Min(x => x.FirstPoint.Y);
            double maxY = ProfitLossConfigLines.Max(x => x.FirstPoint.Y);
            if (maxY > rect.Top && minY < rect.Bottom)
            {
                DrawProfitLossLines(drawingContext, leftX, rightX, format, priceStep);

                if (SettingKeyPoints)
                {
                    // The key point marker is placed 15 px left of and 6 px below the base line's
                    // start.
                    DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 15, _firstPoint.Y + 6), _lineBrush);
                }
                Shareable = true;
                base.Draw(drawingContext);
            }
        }

        public override bool Contains(Point point)
        {
            // A first point at (0,0) counts as not yet placed and is never hit.
            if (_firstPoint.X == 0 && _firstPoint.Y == 0)
            {
                return false;
            }

            if (!IsExtendLeftLine && !IsExtendRightLine && FixedGraphicsIsOutArea(_firstPoint, _secondPoint))
            {
                return false;
            }
            Rect rect = ChartFunction.PlotAreaData().GetPlotArea();
            if (IsExtendLeftLine && !IsExtendRightLine && _firstPoint.X < rect.Left && _secondPoint.X < rect.Left)
            {
                return false;
            }
            if (!IsExtendLeftLine && IsExtendRightLine && _firstPoint.X > rect.Right && _secondPoint.X > rect.Right)
            {
                return false;
            }
            if (LineConfigs.Count != 2)
            {
                return false;
            }

            // Hit testing first checks the base line across the same span Draw uses, then the
            // checked offset lines at the Y positions stored by the last Draw or handle move.
            GetHorizontalExtendPoint(_firstPoint, _secondPoint, rect, out double leftX, out double rightX);
            Point firstPoint = new Point(leftX, _firstPoint.Y);
            Point secondPoint = new Point(rightX, _firstPoint.Y);
            if (IsContainsPoint(point, firstPoint, secondPoint))
            {
                return true;
            }
            return IsContainLine(point, leftX, rightX);
        }

        public override AnchorPointModel GetHandle(int handleNumber)
        {
            if (handleNumber == 1)
            {
                AnchorPoint.Point = _firstPoint;
                AnchorPoint.IsKeyPoint = true;
            }
            else if (handleNumber == 2)
            {
                AnchorPoint.Point = _secondPoint;
                AnchorPoint.IsKeyPoint = false;
            }
            else if (handleNumber == 3)
            {
                // An unchecked offset line reports (-1,-1) instead of a position. Any handle
                // number other than 1–3 falls through to the lower line.
                if (LineConfigs[0].IsChecked)
                {
                    AnchorPoint.Point = LineConfigs[0].FirstPoint;
                }
                else
                {
                    AnchorPoint.Point = new Point(-1, -1);
                }
                AnchorPoint.IsKeyPoint = false;
            }
            else
            {
                if (LineConfigs[1].IsChecked)
                {
                    AnchorPoint.Point = LineConfigs[1].FirstPoint;
                }
                else
                {
                    AnchorPoint.Point = new Point(-1, -1);
                }

                AnchorPoint.IsKeyPoint = false;
            }
            return AnchorPoint;
        }

        public override Cursor GetHandleCursor(int handleNumber)
        {
            switch (handleNumber)
            {
                // Handle 1 moves in both X and price, handle 2 only in X because its Y follows the
                // base line, and handles 3 and 4 only in price.
                case 1:
                    return Cursors.SizeNWSE;
                case 2:
                    return Cursors.SizeWE;
                case 3:
                case 4:
                    return Cursors.SizeNS;
                default:
                    return HelperFunctions.DefaultCursor;
            }
        }

        public override void ReloadKeyPointsList()
        {
            // Only the two base-line ends are key points; the offset lines are always rebuilt from
            // BasePrice and their scales.
            KeyPoints.Clear();
            KeyPoints.Add(_firstPoint);
            KeyPoints.Add(_secondPoint);
        }

        public override bool ReSetKeyPoints()
        {
            // With one key point, only the start moves. For cross-period lines the end is re-fixed
            // with FixMousePoint, unless either of its coordinates is -1.
            if (KeyPoints.Count == 1)
            {
                _firstPoint = KeyPoints[0];
                if (IsCrossPeriodLine && _secondPoint.X != -1 && _secondPoint.Y != -1)
                {
                    _secondPoint = FixMousePoint(_secondPoint, out _, true);
                }
                ReloadKeyPointsList();
                return true;
            }
            else if (KeyPoints.Count == 2)
            {
                // With two key points, the end takes the start's Y so the base line stays
                // horizontal. BasePrice is read back from that Y without snapping. Other counts
                // change nothing and return false.
                _firstPoint = KeyPoints[0];
                _secondPoint = new Point(KeyPoints[1].X, _firstPoint.Y);
                BasePrice = ChartFunction.GetYValueByMouseY(_firstPoint.Y);
                return true;
            }
            return false;
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            //点位调整
            point = FixMousePoint(point, out _, adjust: true);
            // Minimum horizontal gap between the two ends: one bar's width.
            double singleKLineSpace = GetSingleKLineSpace();
            double priceStep = DrawlineManager.GetInstance().GetPriceStep(ChartFunction.CurrentSecurity);
            //首点
            if (handleNumber == 1)
            {
                // The screen Y values tested here are the offset positions from the last Draw, so
                // the base line can only be dragged between the two offset lines.
                if (LineConfigs[0].FirstPoint.Y > point.Y || LineConfigs[1].FirstPoint.Y < point.Y)
                {
                    //方案A：移动范围收缩到止盈-止损区间
                    return;
                }
                // Pushes the start one bar away from the end on the side it is already on. For
                // example, with the end at 200 and a spacing of 10, a drag to 195 becomes 190. An
                // exact tie goes left.
                if (Math.Abs(point.X - _secondPoint.X) < singleKLineSpace)
                {
                    if (point.X > _secondPoint.X)
                    {
                        point.X = _secondPoint.X + singleKLineSpace;
                    }
                    else
                    {
                        point.X = _secondPoint.X - singleKLineSpace;
                    }
                }
                _firstPoint.X = point.X;
                double nearestPrice = GetNearestPrice(point.Y, priceStep);
                BasePrice = nearestPrice;

                // The start moves to the screen Y of the snapped price. If that conversion fails,
                // the raw mouse Y is kept.
                if (ChartFunction.GetMouseYbyYValue(nearestPrice, out double mouseY))
                    _firstPoint.Y = mouseY;
                else
                    _firstPoint.Y = point.Y;

                _secondPoint.Y = _firstPoint.Y;

                // Index -1 recomputes both scales from the prices stored by the last Draw, so the
                // offset lines keep their prices while the base line moves.
                UpdateLineConfigValue(-1, point, priceStep);
            }
            else if (handleNumber == 2)
            {
                // Same one-bar gap as for handle 1, except that an exact tie pushes the end to the
                // right here.
                if (Math.Abs(point.X - _firstPoint.X) < singleKLineSpace)
                {
                    if (point.X >= _firstPoint.X)
                    {
                        point.X = _firstPoint.X + singleKLineSpace;
                    }
                    else
                    {
                        point.X = _firstPoint.X - singleKLineSpace;
                    }
                }
                _secondPoint.X = point.X;
            }

            // A separate if chain, so handles 3 and 4 change only their own offset line's scale.
            if (handleNumber == 3)
            {
                UpdateLineConfigValue(0, point, priceStep);
            }
            else if (handleNumber == 4)
            {
                UpdateLineConfigValue(1, point, priceStep);
            }
            ReloadKeyPointsList();
        }

        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            // CanMove checks only the X values; Y moves freely.
            List<double> xValues = new List<double>
            {
                _firstPoint.X,
                _secondPoint.X
            };
            if (!CanMove(xValues, deltaX, true))
            {
                return;
            }
            _firstPoint.X += deltaX;
            _firstPoint.Y += deltaY;
            _secondPoint.X += deltaX;
            // The scales are left unchanged, so the offset lines move with the base line when Draw
            // rebuilds them. BasePrice comes from the new Y and is not snapped to a price step.
            _secondPoint.Y = _firstPoint.Y;
            double yValue = ChartFunction.GetYValueByMouseY(_firstPoint.Y);
            BasePrice = yValue;
            ReloadKeyPointsList();
        }

        /// <summary>
        /// Sets both offsets to the same snapped distance from BasePrice. For example, BasePrice
        /// 10.00, step 0.01 and a point at 10.05 give a difference of 0.05 and a scale of 5.
        /// </summary>
        public void InitProfitLossPoint(Point point)
        {
            double priceStep = DrawlineManager.GetInstance().GetPriceStep(ChartFunction.CurrentSecurity);
            double dif = Math.Abs(GetNearestPrice(point.Y, priceStep) - BasePrice);
            double scale = dif / priceStep;
            LineConfigs[0].Scale = scale;
            LineConfigs[1].Scale = scale;
        }

        /// <summary>
        /// 获取距离最近一档的价格
        /// </summary>
        /// <param name="mouseY"></param>
        /// <param name="priceStep"></param>
        /// <returns></returns>
        private double GetNearestPrice(double mouseY, double priceStep)
        {
            // Rounds to the nearest multiple of priceStep: 10.037 with step 0.01 gives 1003.7,
            // rounded to 1004, which is 10.04. Math.Round's default sends exact midpoints to the
            // even multiple.
            double yValue = ChartFunction.GetYValueByMouseY(mouseY);
            if (yValue % priceStep != 0)
            {
                var mode = (int)Math.Round((yValue / priceStep));
                yValue = priceStep * mode;
            }
            return yValue;
        }

        /// <summary>
        /// Checks only the checked offset lines, each stretched across the given span at its last
        /// computed Y.
        /// </summary>
        public bool IsContainLine(Point point, double leftX, double rightX)
        {
            foreach (LinePropertyConfig item in LineConfigs)
            {
                if (item.IsChecked)
                {
                    if (IsContainsPoint(point, new Point(leftX, item.FirstPoint.Y), new Point(rightX, item.FirstPoint.Y)))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Computes each offset line's price from BasePrice: index 0 adds Scale·priceStep and index
        /// 1 subtracts it. For example, BasePrice 100, step 0.5 and scales 4 and 6 give 102 and 97.
        /// </summary>
        private void UpdateCheckedLineConfigPoint(double priceStep)
        {
            int i = 0;
            foreach (LinePropertyConfig item in LineConfigs)
            {
                double yValue;
                if (i == 0)
                {
                    yValue = BasePrice + (item.Scale * priceStep);
                }
                else
                {
                    yValue = BasePrice - (item.Scale * priceStep);
                }

                // The base entry is inserted just before the second offset line, which yields the
                // order upper, base, lower. Its scale of 0 makes its price gap zero.
                if (i == 1)
                {
                    ProfitLossConfigLines.Add(new LinePropertyConfig()
                    {
                        Index = 0,
                        Brushkey = LineBrushKey,
                        IsChecked = true,
                        Scale = 0,
                        FirstPoint = _firstPoint,
                        Opacity = 0
                    });
                }

                // The result of the conversion is not checked; mouseY is used whatever it returns.
                ChartFunction.GetMouseYbyYValue(yValue, out double mouseY);
                var p = new Point(_firstPoint.X, mouseY);

                // The price and position are written back into LineConfigs, and Contains,
                // GetHandle and MoveHandleTo read them later.
                item.FirstPoint = p;
                item.Price = yValue;

                // Draw-time data is kept in new objects, so the list can be rebuilt each frame
                // without touching LineConfigs.
                ProfitLossConfigLines.Add(new LinePropertyConfig()
                {
                    Index = item.Index,
                    Scale = item.Scale,
                    Brushkey = item.Brushkey,
                    IsChecked = item.IsChecked,
                    FirstPoint = item.FirstPoint,
                    Opacity = item.Opacity,
                    Price = item.Price,
                    Content = item.Content
                });



                i++;
            }
        }

        /// <summary>
        /// Fills the band between entry i and the base entry at index 1, using entry i's brush at
        /// its opacity. Unchecked lines get no band.
        /// </summary>
        private void DrawBackground(DrawingContext drawingContext, int i, double leftX, double rightX)
        {
            if (ProfitLossConfigLines[i].IsChecked)
            {
                var rect = new Rect(new Point(leftX, ProfitLossConfigLines[i].FirstPoint.Y), new Point(rightX, ProfitLossConfigLines[1].FirstPoint.Y));
                Brush brush = Theme.SolidColorBrushes.MakeOpacityBrush(ProfitLossConfigLines[i].Brushkey, ProfitLossConfigLines[i].Opacity);
                drawingContext.DrawRectangle(brush, null, rect);
            }
        }

        private void DrawProfitLossLines(DrawingContext drawingContext, double leftX, double rightX, string format, double priceStep)
        {
            try
            {
                // Bands are painted first, so the lines and labels that follow are drawn over
                // them.
                DrawBackground(drawingContext, 0, leftX, rightX);
                DrawBackground(drawingContext, 2, leftX, rightX);

                int i = 0;
                foreach (LinePropertyConfig item in ProfitLossConfigLines)
                {
                    if (item != null && item.IsChecked)
                    {
                        var start = new Point(leftX, item.FirstPoint.Y);
                        var end = new Point(rightX, item.FirstPoint.Y);
                        drawingContext.DrawLine(_normalPen, start, end);

                        if (IsShowTextMark == true)
                        {
                            //文本标注
                            var brush = Theme.Brushes[item.Brushkey];
                            // Gap and percent are measured from BasePrice. A scale of 4 with step
                            // 0.5 gives a gap of 2, which is "2.00%" of 100. A BasePrice of zero
                            // leaves "--".
                            double priceGap = item.Scale * priceStep;
                            string percent = "--";
                            if (BasePrice != 0)
                            {
                                percent = Math.Abs(priceGap / BasePrice * 100).ToString("F2") + "%";
                            }
                            string label = $"{FirstContent}:{item.Price.ToString(format)}({priceGap.ToString(format)}, {percent})";
                            if (i == 1)
                            {
                                if (ProfitLossConfigLines.Count == 3)
                                {
                                    double profit, loss;
                                    // For ID 107 profit comes from the upper line and loss from
                                    // the lower line; otherwise they are swapped. The base label
                                    // shows loss divided by profit, so profit 2 and loss 3 give
                                    // "1.50".
                                    if (ID == 107)
                                    {
                                        (profit, loss) = (ProfitLossConfigLines[0].Scale * priceStep, ProfitLossConfigLines[2].Scale * priceStep);
                                    }
                                    else
                                    {
                                        (profit, loss) = (ProfitLossConfigLines[2].Scale * priceStep, ProfitLossConfigLines[0].Scale * priceStep);
                                    }
                                    // When both distances are zero the ratio is shown as "1.00".
                                    // When profit alone is zero it is shown as "--".
                                    if (profit == 0 && loss == 0)
                                    { profit = 1; loss = 1; }

                                    if (profit != 0)
                                    {
                                        double r = Math.Abs(loss / profit);
                                        percent = r.ToString("F2");
                                    }
                                    else
                                    {
                                        percent = "--";
                                    }
                                }
                                label = "开仓:" + BasePrice.ToString(format) + ",风险回报比:" + percent;
                            }
                            if (i == 2)
                            {
                                label = $"{SecondContent}:{item.Price.ToString(format)}({priceGap.ToString(format)}, {percent})";
                            }

                            var formattedText = DrawlineUtil.GetFormattedText(label, Theme.Brushes[BrushKeys.F1], Theme.Fonts[FontKeys.Smallest]);

                            // The 4 px shift matches the 4 px padding on each side of the
                            // background rectangle, which keeps the text centred on the line's
                            // span.
                            double x = start.X + (end.X - start.X) / 2 - formattedText.Width / 2 - 4;
                            double y = end.Y - formattedText.Height - 11;

                            var chartShowConfig = AppService.ConfigAccessor.Get<Flight.Base.ChartShowConfig>();
                            // Labels sit above their line by default and below it when the K-line
                            // axis is flipped. The base label is centred on its line, and the
                            // lower line's label takes the side opposite the upper one.
                            if (chartShowConfig.KLineAxisOverTurn == true)
                                y = end.Y + 5;
                            if (i == 1)
                                y = end.Y - formattedText.Height / 2 - 5;
                            if (i == 2)
                            {
                                if (chartShowConfig.KLineAxisOverTurn == true)
                                    y = end.Y - formattedText.Height - 11;
                                else
                                    y = end.Y + 5;

                            }

                            var rect = new Rect(new Point(x, y), new Size(formattedText.Width + 8, formattedText.Height + 6));
                            drawingContext.DrawRoundedRectangle(brush, null, rect, 3, 3);

                            var p = new Point(rect.X + 4, rect.Y + 3);
                            drawingContext.DrawText(formattedText, p);
                        }
                    }

                    i++;
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed. The remaining lines of this frame are skipped,
                // but Draw still goes on to base.Draw.
                APMLogger.AddQuoteExceptionAndLocal(e, "Draw Profit or Loss Line error");
            }
        }

        private void UpdateLineConfigValue(int i, Point point, double priceStep)
        {
            if (ChartFunction == null)
                return;

            if (LineConfigs != null && LineConfigs.Count == 2)
            {
                if (i == -1)
                {
                    // Uses the prices saved by the last Draw. With the upper line at 102, a new
                    // BasePrice of 101 and step 0.5, the upper scale becomes 2.
                    LineConfigs[0].Scale = (LineConfigs[0].Price - BasePrice) / priceStep;
                    LineConfigs[1].Scale = (BasePrice - LineConfigs[1].Price) / priceStep;
                }
                else
                {
                    // The line's position follows the snapped price. Its scale changes only while
                    // the upper line stays strictly above BasePrice and the lower strictly below,
                    // so neither can cross or sit on the base line. If the screen conversion
                    // fails, nothing changes.
                    double nearestPrice = GetNearestPrice(point.Y, priceStep);
                    if (ChartFunction.GetMouseYbyYValue(nearestPrice, out double mouseY))
                    {
                        LineConfigs[i].FirstPoint = new Point(point.X, mouseY);
                        if (i == 0)
                        {
                            if (nearestPrice > BasePrice)
                                LineConfigs[i].Scale = (nearestPrice - BasePrice) / priceStep;
                        }
                        else
                        {
                            if (BasePrice > nearestPrice)
                                LineConfigs[i].Scale = (BasePrice - nearestPrice) / priceStep;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Snaps the base line to the nearest price step. BasePrice is updated even if the screen
        /// conversion fails, but the points and key points change only when it succeeds.
        /// </summary>
        public void CorrectMouseY()
        {
            if (ChartFunction != null)
            {
                double priceStep = DrawlineManager.GetInstance().GetPriceStep(ChartFunction.CurrentSecurity);
                double nearestPrice = GetNearestPrice(_firstPoint.Y, priceStep);
                BasePrice = nearestPrice;
                if (ChartFunction.GetMouseYbyYValue(nearestPrice, out double mouseY))
                {
                    _firstPoint.Y = mouseY;
                    _secondPoint.Y = mouseY;
                    ReloadKeyPointsList();
                }
            }
        }
    }
}
