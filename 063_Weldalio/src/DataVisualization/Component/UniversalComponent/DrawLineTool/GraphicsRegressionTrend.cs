/*
 * Draws a linear regression channel between two handles on a price chart. SetRegressionPoint maps
 * the handles' X range to data indices and fits a least-squares line in pixel space: bar closes on
 * candle charts, latest prices on trend charts. It then moves both handles' Y onto that line and
 * stores the root-mean-square residual in _offsetY. Draw turns that offset into one centre line
 * plus one parallel line per checked config, optionally extended to the plot edges, and fills and
 * strokes them. Contains hit-tests the list built by the last Draw. MoveHandleTo,
 * DragWholeDrawline and ReSetKeyPoints all pass through SetRegressionPoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// 线性回归带
    /// </summary>
    class GraphicsRegressionTrend : TwoPointGraphicsBase, GraphicsMultiScaleLinesBase
    {
        /// <summary>
        /// Rebuilt on every fitted Draw. It holds one entry for the centre line (Index 0, Scale 0)
        /// and one per checked config, sorted by Scale descending. Contains reads it, so hit
        /// testing reflects the last drawn state.
        /// </summary>
        List<LinePropertyConfig> _regressionLinePoints = new List<LinePropertyConfig>();

        public override int ID => 66;
        public override string Name => "线性回归带";

        public GraphicsRegressionTrend() : this(new Point(), new Point())
        {
        }
        public GraphicsRegressionTrend(Point start, Point end) : base(start, end)
        {
            // Seeded with the end X so that a first MoveHandleTo landing on that same X is ignored
            // by the unchanged-X check.
            _lastMouseX = end.X;
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.LineThickness;
            IsExtendLeftLine = NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.IsExtendLeftLine;
            IsExtendRightLine = NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.IsExtendRightLine;
            // The shared default has no configs until initialised, so it is filled before use and
            // the new drawing starts with its default band lines.
            if (NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.LinePropertyConfigs.Count == 0)
            {
                NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.InitLinePropertyConfigs();
            }
            SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.LinePropertyConfigs, null);
        }

        /// <summary>
        /// Root-mean-square residual of the last successful fit, in pixels. NaN until a fit runs.
        /// NaN or 0 makes Draw and Contains treat the tool as a plain segment.
        /// </summary>
        double _offsetY = double.NaN;
        public override void Draw(DrawingContext drawingContext)
        {
            // Extended lines can cross the plot even when both anchors lie outside it, so the
            // out-of-area skip only applies when neither side is extended.
            if (!IsExtendLeftLine && !IsExtendRightLine && FixedGraphicsIsOutArea(_lineStart, _lineEnd))
            {
                return;
            }
            _regressionLinePoints.Clear();
            // No fitted band yet, or the data lay exactly on the line, so only the raw segment is
            // drawn.
            if (double.IsNaN(_offsetY) || _offsetY == 0)
            {
                DrawLineSegment(drawingContext);
            }
            else
            {
                // The order matters: this call fills _regressionLinePoints with at least the
                // centre line, and DrawBackground reads its last element while DrawLines walks the
                // whole list.
                UpdateCheckedLineConfigPoint(_offsetY, _lineStart, _lineEnd);
                DrawBackground(drawingContext);
                DrawLines(drawingContext);
                DrawKeyPointIndexMark(drawingContext, GetBrush());
            }
            base.Draw(drawingContext);
        }
        public override bool Contains(Point point)
        {
            // A start at the origin is taken as a drawing not yet placed.
            if (_lineStart.X == 0 && _lineStart.Y == 0) { return false; }
            if (double.IsNaN(_offsetY) || _offsetY == 0)
            {
                return IsLineSegementContain(point);
            }
            else
            {
                // The list is filled only by Draw, so nothing is hit before the first fitted draw.
                if (_regressionLinePoints.Count == 0)
                    return false;

                foreach (var item in _regressionLinePoints)
                {
                    // The shared _lineGeometry is repointed at each stored line in turn and
                    // stroke-tested with _hitTestPen.
                    _lineGeometry.StartPoint = item.FirstPoint;
                    _lineGeometry.EndPoint = item.SecondPoint;
                    if (_lineGeometry.StrokeContains(_hitTestPen, point))
                        return true;
                }
            }
            return false;
        }

        #region Style

        public void ResetDefaultValue()
        {
            var obj = new RegressionTrend();
            obj.InitLinePropertyConfigs();
            SetDefaultValue(obj.LinePropertyConfigs, null);
        }

        #endregion
        #region DrawLine

        double _lastMouseX = 0;
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // The fit on the main chart depends only on the X range, so a move that leaves X
            // unchanged is dropped before any recomputation.
            point = FixMousePoint(point);
            if (_lastMouseX != point.X)
                _lastMouseX = point.X;
            else
                return;

            // Keeps the handles at least one bar width apart. For example, with width 8, end at
            // 100 and the start handle dragged to 95, the start is pushed to 92. A tie goes left
            // for handle 1 and right for handle 2.
            var width = GetSingleKLineSpace();
            if (handleNumber == 1)
            {
                if (Math.Abs(point.X - _lineEnd.X) < width)
                {
                    if (point.X > _lineEnd.X)
                        point.X = _lineEnd.X + width;
                    else
                        point.X = _lineEnd.X - width;
                }
            }
            else
            {
                if (Math.Abs(point.X - _lineStart.X) < width)
                {
                    if (point.X >= _lineStart.X)
                        point.X = _lineStart.X + width;
                    else
                        point.X = _lineStart.X - width;
                }
            }

            // On false the range was too short or had no data; _lineStart and _lineEnd keep their
            // previous values and the key points are not reloaded.
            bool isReCalc = false;
            if (handleNumber == 1)
                isReCalc = SetRegressionPoint(point, _lineEnd);
            else
                isReCalc = SetRegressionPoint(_lineStart, point);

            if (isReCalc) ReloadKeyPointsList();
        }
        public override bool ReSetKeyPoints()
        {
            // Short-circuit: the regression is only recomputed when the base reset succeeds.
            return base.ReSetKeyPoints() && SetRegressionPoint(_lineStart, _lineEnd);
        }
        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            // If CanMove rejects the horizontal shift, neither handle moves.
            if (!CanMove(new List<double>() { _lineStart.X, _lineEnd.X }, deltaX))
            {
                return;
            }
            _lineStart.X += deltaX;
            _lineStart.Y += deltaY;
            _lineEnd.X += deltaX;
            _lineEnd.Y += deltaY;
            // On the main chart the refit recomputes both Y values from the data, so a successful
            // refit discards the vertical part of the drag.
            SetRegressionPoint(_lineStart, _lineEnd);
            ReloadKeyPointsList();
        }

        #endregion

        #region Regression Calc
        /// <summary>
        /// Returns false without touching any state when the range cannot be fitted (fewer than
        /// three indices or no trend data). Otherwise it writes _lineStart, _lineEnd and _offsetY
        /// through the calculators.
        /// </summary>
        bool SetRegressionPoint(Point start, Point end)
        {
            // On a deputy chart the points are stored as given with no fit, and _offsetY keeps its
            // previous value.
            if (ChartFunction.IsDeputyChart)
            {
                _lineStart = start;
                _lineEnd = end;
                return true;
            }
            // The fit runs left to right. isSwitched lets CalcParameter write the points back in
            // the user's original handle order.
            bool isSwitched = false;
            if (start.X > end.X)
            {
                var tempPoint = start;
                start = new Point(end.X, end.Y);
                end = new Point(tempPoint.X, tempPoint.Y);
                isSwitched = true;
            }
            if (ChartFunction.IsCandle())//K线离得太近了，修改K线获取方式
            {
                // width is the pixel pitch of one bar (gap plus body), used to convert pixel
                // distances to bar counts.
                var width = ChartFunction.GetStickInterval() + ChartFunction.GetStickWidth();
                var allData = ChartFunction.DataProvider.candleDataCollection.GetAllCandleCacheData();
                var list = allData.Keys.ToList();
                var firstTime = ChartFunction.GetDateTimeByIndex(0);
                var firstTimeX = ChartFunction.GetMouseXByIndex(0);
                var index0 = list.FindIndex(x => x == firstTime);
                // The bar index is counted back from the first visible bar. For example, with
                // index0 500, firstTimeX 300, width 10 and start.X 250: 500 − (int)(50/10) = 495.
                // The int cast truncates toward zero, so start.X 315 gives 500 − (int)(−1.5) =
                // 501.
                var firstIndex = index0 - (int)((firstTimeX - start.X) / width);
                if (firstIndex < 0) return false;
                // A start past the last bar becomes list.Count, which is above the clamped
                // secondIndex, so the span check below returns false.
                if (firstIndex > list.Count - 1) firstIndex = list.Count;
                var secondIndex = index0 - (int)((firstTimeX - end.X) / width);
                if (secondIndex < 0) return false;
                if (secondIndex > list.Count - 1) secondIndex = list.Count - 1;
                // Requires at least three bars, e.g. indices 495..497.
                if (secondIndex - firstIndex < 2) return false;
                CalculatoCandleRegression(isSwitched, firstIndex, secondIndex, allData, list, start, end, width);
            }
            else
            {
                //计算趋势线y的偏移量offsetY
                var trendCachedData = ChartFunction.DataProvider.trendDataCollection.GetCachedTrendRepliedData();
                if (trendCachedData == null) return false;
                // Indices past the cached data are clamped to the last point before the span
                // check.
                int firstIndex = ChartFunction.GetIndexByMouseX(start.X);
                int secondIndex = ChartFunction.GetIndexByMouseX(end.X);
                if (firstIndex >= trendCachedData.data.Count)
                    firstIndex = trendCachedData.data.Count - 1;
                if (secondIndex >= trendCachedData.data.Count)
                    secondIndex = trendCachedData.data.Count - 1;
                if (firstIndex < 0 || secondIndex < 0 || (secondIndex - firstIndex) < 2)//至少保证有两个数据点，否则无法计算(n*sumXX - sumX*sumX)不能为0
                    return false;
                CalculatoTrendRegression(isSwitched, firstIndex, secondIndex, trendCachedData, start, end);
            }
            return true;
        }
        // 计算算分时回归线
        /*
         *  startIndex：趋势线起点在回复数据的data中的下标
         *  endIndex：趋势线终点在回复数据的data中的下标
         *  trendCachedData：回复数据
         *  start:趋势线起点
         *  end:趋势线终点
         */
        void CalculatoTrendRegression(bool switched,int startIndex, int endIndex, TrendReplyData trendCachedData, Point start, Point end)
        {
            double sumX = 0, sumY = 0, sumXY = 0, sumXX = 0;
            int exceptionCount = 0;
            for (int i = startIndex; i <= endIndex; i++)
            {
                var item = trendCachedData.data[i];
                var x = ChartFunction.GetMouseXByIndex(i);
                item.field_values.TryGetValue(QuoteFields.latest, out var value);
                var real_y = value.ValueAsDouble();
                var y = ChartFunction.GetMouseYbyYValue(real_y);
                if (double.IsNaN(y) || double.IsInfinity(y))//异常数据，将分母减少1
                {
                    exceptionCount++;
                    continue;
                }
                sumX += x;
                sumY += y;
                sumXY += x * y;
                sumXX += x * x;
            }

            // n counts only valid points. The same n is used for the averages in CalcParameter and
            // the residual divisor below.
            var arrayCount =endIndex - startIndex +1-exceptionCount;

            CalcParameter(switched, sumX, sumY, sumXX, sumXY, arrayCount, start, end, out double a, out double k);
            double sumdd = 0;
            // Second pass: sum the squared pixel distance of each valid point from the fitted
            // line.
            for (int i = startIndex; i <= endIndex; i++)
            {
                var item = trendCachedData.data[i];
                var index = ChartFunction.GetMouseXByIndex(i);
                item.field_values.TryGetValue(QuoteFields.latest, out var value);
                var real_y = value.ValueAsDouble();
                var y = ChartFunction.GetMouseYbyYValue(real_y);
                if (double.IsNaN(y) || double.IsInfinity(y))//异常数据，将分母减少1
                    continue;
                // index holds the point's X pixel, the same abscissa used in the fit.
                var yy = a + k * index;
                sumdd += (y - yy) * (y - yy);
            }
            // The divisor counts only valid points, the same n as in the fit: 10 valid out of 12
            // with sumdd 400 gives sqrt(40) ≈ 6.32.
            _offsetY = Math.Sqrt(sumdd / arrayCount);
        }
        /// <summary>
        /// Unlike the trend version, X is not taken from the chart mapping: bars are spaced evenly
        /// from start.X in steps of ItemWidth. For example, with start.X 250 and width 10, the bar
        /// three after startIndex sits at 280.
        /// </summary>
        void CalculatoCandleRegression(bool switched, int startIndex, int endIndex, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> allData, List<DateTime> allDateTimes, Point start, Point end, double ItemWidth)
        {
            double sumX = 0, sumY = 0, sumXY = 0, sumXX = 0;
            int exceptionCount = 0;
            for (int i = startIndex; i <= endIndex; i++)
            {
                var time = allDateTimes[i];
                var x = start.X + ItemWidth * (i - startIndex);
                var real_y = allData[time][QuoteFields.close].ValueAsDouble();
                var y = ChartFunction.GetMouseYbyYValue(real_y);
                if (double.IsNaN(y) || double.IsInfinity(y) || double.IsNaN(real_y))//异常数据，将分母减少1
                {
                    exceptionCount++;
                    continue;
                }
                sumX += x;
                sumY += y;
                sumXY += x * y;
                sumXX += x * x;
            }

            var arrayCount = endIndex - startIndex + 1 - exceptionCount;
            CalcParameter(switched, sumX, sumY, sumXX, sumXY, arrayCount, start, end, out double a, out double k);
            double sumdd = 0;
            for (int i = startIndex; i <= endIndex; i++)
            {
                var time = allDateTimes[i];
                var real_y = allData[time][QuoteFields.close].ValueAsDouble();
                var y = ChartFunction.GetMouseYbyYValue(real_y);

                if (double.IsNaN(y) || double.IsInfinity(y))//异常数据，将分母减少1
                    continue;
                var x = start.X + ItemWidth * (i - startIndex);
                var trend_y = a + k * x;
                sumdd += (y - trend_y) * (y - trend_y);
            }
            // As in the trend version, the divisor counts only valid bars.
            _offsetY = Math.Sqrt(sumdd / arrayCount);
        }

        /// <summary>
        /// Ordinary least squares on the sums: k = (Σxy − n·x̄·ȳ) / (Σxx − n·x̄²), a = ȳ − k·x̄.
        /// For example, points (0,0), (1,2), (2,4) give n 3, x̄ 1, ȳ 2, k = (10 − 6)/(5 − 3) = 2
        /// and a = 0. The handles are then placed on y = a + k·x at their own X.
        /// </summary>
        void CalcParameter(bool switched, double sumX, double sumY, double sumXX, double sumXY, int n, Point start, Point end, out double a, out double k)
        {
            double xAvg = sumX / n;
            double yAvg = sumY / n;
            k = (sumXY - n * xAvg * yAvg) / (sumXX - n * xAvg * xAvg);
            a = yAvg - k * xAvg;

            var startY = a + k * start.X;
            var endY = a + k * end.X;
            // Undoes the left-to-right swap so _lineStart stays at the handle the user placed
            // first.
            if (switched)
            {
                _lineStart = new Point(end.X, endY);
                _lineEnd = new Point(start.X, startY);
            }
            else
            {
                _lineStart = new Point(start.X, startY);
                _lineEnd = new Point(end.X, endY);
            }
        }
        #endregion

        /// <summary>
        /// Adds exactly one entry per call. Without extension it keeps the passed segment. With
        /// both sides extended it uses the two points from GetSeglineByTwoPoints for the plot area.
        /// With one side extended, the X order of _lineStart and _lineEnd decides which passed
        /// point stays as the fixed end.
        /// </summary>
        void UpdateExtendLines(Rect plotArea, Point left, Point right, int i, double scale, string brushKey, double opacity)
        {
            if (IsExtendLeftLine || IsExtendRightLine)
            {
                var leftNode = left;
                var rightNode = right;
                DrawlineUtil.GetSeglineByTwoPoints(plotArea, left, right, ref leftNode, ref rightNode);
                if (IsExtendLeftLine && IsExtendRightLine)
                {
                    _regressionLinePoints.Add(new LinePropertyConfig() { Index = i, Brushkey = brushKey, Scale = scale, IsChecked = true, FirstPoint = leftNode, SecondPoint = rightNode, Opacity = opacity });
                }
                else if (IsExtendLeftLine)
                {
                    if (_lineStart.X <= _lineEnd.X)
                    {
                        _regressionLinePoints.Add(new LinePropertyConfig() { Index = i, Brushkey = brushKey, Scale = scale, IsChecked = true, FirstPoint = leftNode, SecondPoint = right, Opacity = opacity });
                    }
                    else
                    {
                        _regressionLinePoints.Add(new LinePropertyConfig() { Index = i, Brushkey = brushKey, Scale = scale, IsChecked = true, FirstPoint = leftNode, SecondPoint = left, Opacity = opacity });
                    }
                }
                else if (IsExtendRightLine)
                {
                    if (_lineStart.X <= _lineEnd.X)
                    {
                        _regressionLinePoints.Add(new LinePropertyConfig() { Index = i, Brushkey = brushKey, Scale = scale, IsChecked = true, FirstPoint = left, SecondPoint = rightNode, Opacity = opacity });
                    }
                    else
                    {
                        _regressionLinePoints.Add(new LinePropertyConfig() { Index = i, Brushkey = brushKey, Scale = scale, IsChecked = true, FirstPoint = right, SecondPoint = rightNode, Opacity = opacity });
                    }
                }
            }
            else
            {
                _regressionLinePoints.Add(new LinePropertyConfig() { Index = i, Brushkey = brushKey, Scale = scale, IsChecked = true, FirstPoint = left, SecondPoint = right, Opacity = opacity });
            }
        }

        void UpdateCheckedLineConfigPoint(double offset, Point left, Point right)
        {
            // With KLineAxisOverTurn set, the offset is negated, reversing the pixel direction in
            // which a positive Scale moves a band line.
            if (ChartConfigManager.ChartShowConfig.KLineAxisOverTurn)
            {
                offset = -1 * offset;
            }
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // The centre line is added first with Index 0, Scale 0 and no brush key. DrawLines
            // recognises it by Index 0.
            UpdateExtendLines(plotArea, _lineStart, _lineEnd, 0, 0, string.Empty, 0);
            foreach (var item in LineConfigs)
            {
                if (item != null && item.IsChecked)
                {
                    // A band line sits Scale × offset pixels above the centre line (smaller Y).
                    // For example, offset 6.32 and Scale 2 give a 12.64 px shift. A negative Scale
                    // moves the line down.
                    var tempLeft = new Point(left.X, left.Y - offset * item.Scale);
                    var tempRight = new Point(right.X, right.Y - offset * item.Scale);
                    UpdateExtendLines(plotArea, tempLeft, tempRight, item.Index, item.Scale, item.Brushkey, item.Opacity);
                }
            }
            // After the sort, positive scales come before the centre line and negative ones after
            // it. The last element is therefore the lowest Scale.
            _regressionLinePoints = _regressionLinePoints.OrderByDescending(x => x.Scale).ToList();
        }
        void DrawBackground(DrawingContext drawingContext)
        {
            // The overload is chosen by whether the lowest-Scale entry is the centre line itself.
            if (_regressionLinePoints[^1].Index == 0)
                DrawExtrendBackground(drawingContext, _lineStart, _lineEnd, _regressionLinePoints);
            else
                DrawExtrendBackground(drawingContext, _lineStart, _lineEnd, _regressionLinePoints, true);
        }
        void DrawLines(DrawingContext drawingContext)
        {
            var pen = GetPen();
            // All band lines share one pen built from LineBrushKey and LineThickness with dash
            // style 1. An entry's own Brushkey is not used for its stroke here.
            var optionalPen = Weldalio.UI.Theme.Pens.MakePen(LineBrushKey, LineThickness, ChartConfigManager.GetDashStyle(1));
            foreach (var item in _regressionLinePoints)
            {
                if (item != null && item.IsChecked)
                {
                    if (item.Index == 0)
                    {
                        drawingContext.DrawLine(pen, item.FirstPoint, item.SecondPoint);
                    }
                    else
                    {
                        drawingContext.DrawLine(optionalPen, item.FirstPoint, item.SecondPoint);
                    }
                    VertifyShareable(item.FirstPoint, item.SecondPoint, false);
                }
            }
        }
    }
}
