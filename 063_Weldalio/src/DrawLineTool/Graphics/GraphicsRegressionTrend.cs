/*
 * Draws a linear regression band by fitting a least-squares line through chart prices between the
 * two handles' X positions, working in pixel coordinates. It moves the handles onto the fitted
 * line and draws that line plus parallel lines offset by the residual standard deviation times
 * each checked config's scale. SetRegressionPoint chooses candle close prices or trend latest
 * prices and calls the matching Calculato method. That method accumulates the sums, calls
 * CalcParameter to reposition the handles, and stores the deviation in _offsetY. Each Draw
 * rebuilds _regressionLinePoints from _offsetY and the handles, and Contains, DrawBackground and
 * DrawLines all read that list. While _offsetY is zero or NaN, Draw and Contains fall back to a
 * plain segment between the handles.
 */
using Weldalio.DrawLineTool.Model;
using Weldalio.DrawLineTool.Util;
using Weldalio.Core;
using Weldalio.UI;
using static Jalsavan.Sdk.AppService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Flight.Base;

namespace Weldalio.DrawLineTool.Graphics
{
    internal class GraphicsRegressionTrend : GraphicsMultiScaleLinesBase
    {
        /// <summary>
        /// The residual standard deviation in pixels from the last fit. It is 0 until a fit runs
        /// and NaN when a fit had no usable points, and it selects band drawing versus
        /// plain-segment drawing.
        /// </summary>
        private double _offsetY;
        /// <summary>
        /// The last handle X seen by MoveHandleTo. A move that keeps the same X returns early, so a
        /// refit happens only when the horizontal position changes.
        /// </summary>
        private double _lastMouseX;
        /// <summary>
        /// Holds the endpoints of each line in the current frame, with entry Index 0 being the
        /// fitted centre line. It is filled by UpdateCheckedLineConfigPoint and sorted by Scale,
        /// highest first.
        /// </summary>
        private List<LinePropertyConfig> _regressionLinePoints = new List<LinePropertyConfig>();

        public override int ID => 66;

        public override string Name => "线性回归带";

        public GraphicsRegressionTrend()
            : this(new Point(), new Point())
        {
        }

        /// <summary>
        /// _lastMouseX starts at the end point's X. The shared default line configs are initialised
        /// on demand when empty, so SetDefaultValue never receives an empty default list.
        /// </summary>
        public GraphicsRegressionTrend(Point start, Point end) : base(start, end)
        {
            _lastMouseX = end.X;
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.LineThickness;
            IsExtendLeftLine = NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.IsExtendLeftLine;
            IsExtendRightLine = NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.IsExtendRightLine;

            if(NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.LinePropertyConfigs.Count == 0)
                NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.InitLinePropertyConfigs();
            this.SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.LinePropertyConfigs);
        }


        /// <summary>
        /// 开始绘制
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {
            // Cleared before the out-of-area return so Contains never tests against lines from an
            // earlier frame.
            _regressionLinePoints.Clear();
            if (!IsExtendLeftLine && !IsExtendRightLine && FixedGraphicsIsOutArea(_firstPoint, _secondPoint))
                return;

            // The band is drawn only after a fit has produced a non-zero, non-NaN deviation.
            // Otherwise the handles are drawn as an ordinary segment.
            if (double.IsNaN(_offsetY) || _offsetY == 0)
            {
                DrawLineSegment(drawingContext);
            }
            else
            {
                // The line list must be built before the background and the lines are drawn from
                // it.
                UpdateCheckedLineConfigPoint(_offsetY, _firstPoint, _secondPoint);
                DrawBackground(drawingContext);
                DrawLines(drawingContext);
                DrawKeyPointIndexMark(drawingContext);
            }
            base.Draw(drawingContext); 
        }

        /// <summary>
        /// 是否包含区域
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public override bool Contains(Point point)
        {
            // A handle at the origin is treated as not yet placed.
            if (_firstPoint.X == 0 && _firstPoint.Y == 0)
                return false;

            if (double.IsNaN(_offsetY) || _offsetY == 0)
                return IsLineSegementContain(point);

            if(_regressionLinePoints.Count == 0)
                return false;

            foreach (LinePropertyConfig item in _regressionLinePoints)
                if (IsContainsPoint(point, item.FirstPoint, item.SecondPoint))
                    return true;

            return false;
        }

        public override void ResetDefaultValue()
        {

            // Configs are restored from a fresh model's initial configs rather than from the
            // shared defaults that the constructor uses.
            var regressionTrend =new Model.RegressionTrend();
            regressionTrend.InitLinePropertyConfigs();
            this.SetDefaultValue(regressionTrend.LinePropertyConfigs);
        }

        /// <summary>
        /// 移动当前一个点
        /// </summary>
        /// <param name="point"></param>
        /// <param name="handleNumber"></param>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            bool needExCorrect;
            point = FixMousePoint(point, out needExCorrect, false);

            if (_lastMouseX != point.X)
                _lastMouseX = point.X;
            else
                return;
            // Handles are kept at least one candle spacing apart horizontally. With a spacing of 8
            // and the second handle at 100, dragging the first to 95 snaps it to 92, and dragging
            // it to 103 snaps it to 108. For the second handle, an equal X goes to the right.
            var singleKLineSpace = GetSingleKLineSpace();

            if (handleNumber == 1)
            {
                if (System.Math.Abs(point.X - _secondPoint.X) < singleKLineSpace)
                {
                    if (point.X > _secondPoint.X)
                        point.X = _secondPoint.X + singleKLineSpace;
                    else
                        point.X = _secondPoint.X - singleKLineSpace;
                }
            }
            else
            {
                if (System.Math.Abs(point.X - _firstPoint.X) < singleKLineSpace)
                {
                    if (point.X >= _firstPoint.X)
                        point.X = _firstPoint.X + singleKLineSpace;
                    else
                        point.X = _firstPoint.X - singleKLineSpace;
                }
            }

            // The moved handle is refitted together with the unmoved one. The key point list is
            // reloaded only when the fit succeeds.
            bool succeed;
            if (handleNumber == 1)
                succeed = SetRegressionPoint(point, _secondPoint);
            else
                succeed = SetRegressionPoint(_firstPoint, point);

            if (succeed)
                ReloadKeyPointsList();
        }

        public override bool ReSetKeyPoints()
        {
            // Short-circuit evaluation means the refit runs only when the base reset succeeds.
            return base.ReSetKeyPoints() && SetRegressionPoint(_firstPoint, _secondPoint);
        }

        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            // After the shift, the refit replaces both Y values with the fitted line's whenever it
            // reaches CalcParameter. The vertical part of a drag therefore survives only when the
            // fit is skipped or fails early, or on a deputy chart.
            if (!CanMove(new List<double>() { _firstPoint.X, _secondPoint.X }, deltaX))
                return;
            _firstPoint.X += deltaX;
            _firstPoint.Y += deltaY;
            _secondPoint.X += deltaX;
            _secondPoint.Y += deltaY;
            SetRegressionPoint(_firstPoint, _secondPoint);
            ReloadKeyPointsList();
        }

        #region 辅助工具

        /// <summary>
        /// 在外部进行更改 keypoint 的点后 需要动态计算
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        private bool SetRegressionPoint(Point start, Point end)
        {
            // On a deputy chart the handles are stored as given, with no fit, and _offsetY keeps
            // its previous value.
            if (ChartFunction.IsDeputyChart)
            {
                _firstPoint = start;
                _secondPoint = end;
                return true;
            }
            var switched = false;
            // The points are ordered by X for the fit. The switched flag lets CalcParameter put
            // the handles back in their original order.
            if (start.X > end.X)
            {
                var temp = start;
                start = new Point(end.X, end.Y);
                end = new Point(temp.X, temp.Y);
                switched = true;
            }

            int startIndex;
            int endIndex;
            if (ChartFunction.IsCandle())
            {
                // 1, 计算出下标
                var ItemWidth = ChartFunction.GetStickInterval() + ChartFunction.GetStickWidth();
                var allData = ChartFunction.DataProvider.CandleDataCollection.GetAllCandleCacheData();
                var allDateTimes = allData.Keys.ToList();

                var firstTime = ChartFunction.GetDateTimeByIndex(0);
                var firstMouseX = ChartFunction.GetMouseXByIndex(0);
                var firstIndex = allDateTimes.FindIndex(x => x == firstTime);

                // A negative index means the handle lies before the cached data, so the fit is
                // abandoned.
                startIndex = firstIndex - (int)((firstMouseX - start.X) / ItemWidth);
                if (startIndex < 0)
                    return false;
                if (startIndex > allDateTimes.Count - 1)
                    startIndex = allDateTimes.Count;

                endIndex = firstIndex - (int)((firstMouseX - end.X) / ItemWidth);
                if (endIndex < 0)
                    return false;
                if (endIndex > allDateTimes.Count - 1)
                    endIndex = allDateTimes.Count - 1;

                // 计算数据量至少为2
                if (endIndex - startIndex < 2)
                    return false;

                // 2, 计算拟合参数
                CalculatoCandleRegression(switched, startIndex, endIndex, allData, allDateTimes, start, end, ItemWidth);
            }
            else
            {
                var allData = ChartFunction.DataProvider.TrendDataCollection.GetCachedTrendRepliedData();
                if (allData is null || allData.Count == 0)
                    return false;

                // In the trend branch, indexes come straight from the chart's X-to-index mapping.
                // An index past the end is clamped to the last item.
                startIndex = ChartFunction.GetIndexByMouseX(start.X);
                endIndex = ChartFunction.GetIndexByMouseX(end.X);

                if (startIndex >= allData.Count)
                    startIndex = allData.Count - 1;
                if (endIndex >= allData.Count)
                    endIndex = allData.Count - 1;
                if (startIndex < 0 || endIndex < 0 || endIndex - startIndex < 2)
                    return false;

                // 2, 计算拟合参数
                CalculatoTrendRegression(switched, startIndex, endIndex, allData, start, end);

            }
            // Success means the fit just run left a non-NaN deviation.
            return !double.IsNaN(_offsetY);
        }

        /// <summary>
        /// 计算参数(走势图使用)
        /// </summary>
        /// <param name="switched"></param>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        /// <param name="trendCachedData"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        private void CalculatoTrendRegression(bool switched,
            int startIndex,
            int endIndex,
            List<TrendReplyDataItem> trendCachedData,
            Point start, Point end)
        {
            // The first pass sums X, Y, XY and XX, with X taken as each index's pixel X and Y as
            // the latest price converted to pixel Y. Points whose Y cannot be mapped to a finite
            // value are skipped and counted.
            double sumX = 0;
            double sumY = 0;
            double sumXY = 0;
            double sumXX = 0;
            var nanCount = 0;
            for (var i = startIndex; i <= endIndex; i++)
            {
                var replyData = trendCachedData[i];
                var mouseX = ChartFunction.GetMouseXByIndex(i);

                replyData.field_values.TryGetValue(QuoteFields.latest, out FieldValue priceLatestField);
                var priceLatest = priceLatestField.ValueAsDouble();
                ChartFunction.GetMouseYbyYValue(priceLatest, out var mouseY);
                if (double.IsNaN(mouseY) || double.IsInfinity(mouseY))
                {
                    nanCount++;
                    continue;
                }

                sumX += mouseX;

                sumY += mouseY;

                sumXY += mouseX * mouseY;

                sumXX += mouseX * mouseX;
            }
            // If every point was skipped this is 0; CalcParameter then keeps the handles and the
            // deviation becomes NaN, which Draw then treats as no fit.
            var validCount = endIndex - startIndex + 1 - nanCount;
            CalcParameter(switched, sumX, sumY, sumXX, sumXY, validCount, start, end, out var a, out var b);

            var sumEi2 = 0d;
            // The second pass sums squared residuals against y = a + b·x over the same valid
            // points. The deviation is sqrt(sum / validCount), e.g. residuals 2, -2 and 0 give
            // sqrt(8/3) ≈ 1.63 px.
            for (var i = startIndex; i <= endIndex; i++)
            {
                var replyData = trendCachedData[i];
                var mouseX = ChartFunction.GetMouseXByIndex(i);
                replyData.field_values.TryGetValue(QuoteFields.latest, out FieldValue priceLatestField);
                var priceLatest = priceLatestField.ValueAsDouble();
                ChartFunction.GetMouseYbyYValue(priceLatest, out var mouseY);
                if (double.IsNaN(mouseY) || double.IsInfinity(mouseY))
                {
                    continue;
                }

                var yTheoryy = a + b * mouseX;

                //计算残差平方和
                sumEi2 += (mouseY - yTheoryy) * (mouseY - yTheoryy);
            }

            //计算标准差
            var offset = Math.Sqrt(sumEi2 / validCount);

            _offsetY = offset;
        }

        /// <summary>
        /// 计算参数(非走势图使用)
        /// </summary>
        /// <param name="switched"></param>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        /// <param name="allData"></param>
        /// <param name="allDateTimes"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="ItemWidth"></param>
        private void CalculatoCandleRegression(bool switched,
            int startIndex,
            int endIndex,
            SortedDictionary<DateTime, Dictionary<Field, FieldValue>> allData,
            List<DateTime> allDateTimes,
            Point start, Point end,
            double ItemWidth)
        {
            // Unlike the trend fit, X positions are spaced evenly from the left handle by
            // ItemWidth rather than looked up per index. The first pass also skips NaN close
            // prices.
            double sumX = 0;
            double sumY = 0;
            double sumXY = 0;
            double sumXX = 0;
            var nanCount = 0;
            for (var i = startIndex; i <= endIndex; i++)
            {
                var time = allDateTimes[i];
                var mouseX = start.X + ItemWidth * (i - startIndex);

                var priceClose = allData[time][QuoteFields.close].ValueAsDouble();
                ChartFunction.GetMouseYbyYValue(priceClose, out var mouseY);
                if (double.IsNaN(mouseY) || double.IsInfinity(mouseY) || double.IsNaN(priceClose))
                {
                    nanCount++;
                    continue;
                }

                sumX += mouseX;

                sumY += mouseY;

                sumXY += mouseX * mouseY;

                sumXX += mouseX * mouseX;
            }
            var validCount = endIndex - startIndex + 1 - nanCount;
            CalcParameter(switched, sumX, sumY, sumXX, sumXY, validCount, start, end, out var a, out var b);

            // The residual pass repeats the first pass's X spacing so each residual is taken at
            // the same X used in the fit.
            var sumEi2 = 0d;
            for (var i = startIndex; i <= endIndex; i++)
            {
                var time = allDateTimes[i];

                var priceClose = allData[time][QuoteFields.close].ValueAsDouble();
                ChartFunction.GetMouseYbyYValue(priceClose, out var mouseY);
                if (double.IsNaN(mouseY) || double.IsInfinity(mouseY))
                {
                    continue;
                }

                var mouseX = start.X + ItemWidth * (i - startIndex);
                var yTheoryy = a + b * mouseX;

                //计算残差平方和
                sumEi2 += (mouseY - yTheoryy) * (mouseY - yTheoryy);
            }

            //计算标准差
            var offset = Math.Sqrt(sumEi2 / validCount);

            _offsetY = offset;
        }

        /// <summary>
        /// 计算常规参数
        /// </summary>
        /// <param name="switched"></param>
        /// <param name="sumX"></param>
        /// <param name="sumY"></param>
        /// <param name="sumXX"></param>
        /// <param name="sumXY"></param>
        /// <param name="n"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private void CalcParameter(bool switched,
            double sumX, double sumY,
            double sumXX, double sumXY,
            int n,
            Point start, Point end,
            out double a, out double b)
        {
            // 下面用到的公式均为线代教材的推导出的结论
            if (n <= 0)
            {
                // With no valid points, a and b become NaN and the handles are left where they
                // were.
                a = double.NaN;
                b = double.NaN;
                return;
            }
            var averageX = sumX / n;
            var averageY = sumY / n;
            // Least-squares slope b = (ΣXY − n·x̄·ȳ)/(ΣXX − n·x̄²) and intercept a = ȳ − b·x̄. For
            // the points (0,0), (1,2), (2,4): n=3, x̄=1, ȳ=2, ΣXY=10, ΣXX=5, so b=(10−6)/(5−3)=2
            // and a=0.
            b = (sumXY - n * averageX * averageY) / (sumXX - n * averageX * averageX);
            a = averageY - b * averageX;

            var leftY = a + b * start.X;
            var rightY = a + b * end.X;

            // Both handles are moved onto the fitted line at their own X. When the input was
            // swapped, the assignment is reversed so handle 1 keeps its original X.
            _firstPoint = new Point(start.X, leftY);
            _secondPoint = new Point(end.X, rightY);
            if (switched)
            {
                _firstPoint = new Point(end.X, rightY);
                _secondPoint = new Point(start.X, leftY);
            }
        }
        #endregion

        #region 特殊方法
        private void UpdateExtendLines(Rect plotArea, Point left, Point right, int index, double scale, string brushKey, double opacity)
        {
            // For one-sided extension the extended end comes from GetSeglineByTwoPoints and the
            // other end keeps an original point: the larger-X point when extending left, the
            // smaller-X point when extending right. Because callers pass the points in handle
            // order, the branch on handle X order picks the right one.
            if (IsExtendLeftLine || IsExtendRightLine)
            {
                Point leftSegPoint = left;
                Point rightSegPoint = right;
                DrawlineUtil.GetSeglineByTwoPoints(plotArea, left, right, ref leftSegPoint, ref rightSegPoint);
                if (IsExtendLeftLine && IsExtendRightLine)
                {
                    _regressionLinePoints.Add(new LinePropertyConfig { Index = index, Brushkey = brushKey, Scale = scale, IsChecked = true, FirstPoint = leftSegPoint, SecondPoint = rightSegPoint, Opacity = opacity });
                }
                else if (IsExtendLeftLine)
                {
                    if (_firstPoint.X <= _secondPoint.X)
                        _regressionLinePoints.Add(new LinePropertyConfig { Index = index, Brushkey = brushKey, Scale = scale, IsChecked = true, FirstPoint = leftSegPoint, SecondPoint = right, Opacity = opacity });
                    else
                        _regressionLinePoints.Add(new LinePropertyConfig { Index = index, Brushkey = brushKey, Scale = scale, IsChecked = true, FirstPoint = leftSegPoint, SecondPoint = left, Opacity = opacity });
                }
                else if (IsExtendRightLine)
                {
                    if (_firstPoint.X <= _secondPoint.X)
                        _regressionLinePoints.Add(new LinePropertyConfig { Index = index, Brushkey = brushKey, Scale = scale, IsChecked = true, FirstPoint = left, SecondPoint = rightSegPoint, Opacity = opacity });
                    else
                        _regressionLinePoints.Add(new LinePropertyConfig { Index = index, Brushkey = brushKey, Scale = scale, IsChecked = true, FirstPoint = right, SecondPoint = rightSegPoint, Opacity = opacity });
                }
            }
            else
            {
                _regressionLinePoints.Add(new LinePropertyConfig { Index = index, Brushkey = brushKey, Scale = scale, IsChecked = true, FirstPoint = left, SecondPoint = right, Opacity = opacity });
            }
        }

        private void UpdateCheckedLineConfigPoint(double offset, Point left, Point right)
        {
            // The offset is negated on a flipped axis, which reverses the direction each scaled
            // line is shifted on screen.
            var KAxisOverTurn = ConfigAccessor.Get<ChartShowConfig>().KLineAxisOverTurn;
            if (KAxisOverTurn)
                offset = (-1) * offset;

            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // The centre line is added first, with Index 0 and Scale 0. Each checked config then
            // adds a copy shifted by offset × Scale pixels, e.g. an offset of 12 and a scale of 2
            // move it 24 px up on a normal axis.
            UpdateExtendLines(plotArea, _firstPoint, _secondPoint, 0, 0, string.Empty, 0);
            foreach (LinePropertyConfig item in LineConfigs)
            {
                if (item == null || !item.IsChecked)
                    continue;
                
                var firstPoint = new Point(left.X, left.Y - offset * item.Scale);
                var secontPoint = new Point(right.X, right.Y - offset * item.Scale);
                UpdateExtendLines(plotArea, firstPoint, secontPoint, item.Index, item.Scale, item.Brushkey, item.Opacity);
            }

            // The stable descending sort puts the centre line after every positive scale and ahead
            // of any config with scale zero or below.
            _regressionLinePoints = _regressionLinePoints.OrderByDescending(x => x.Scale).ToList();
        }

        #endregion

        #region 绘制

        /// <summary>
        /// 绘制背景
        /// </summary>
        /// <param name="drawingContext"></param>
        private void DrawBackground(DrawingContext drawingContext)
        {
            // The list always holds at least the centre line here. If the last entry is the centre
            // line, no checked config has a scale of zero or below, and that case passes false to
            // DrawExtrendBackground.
            if (_regressionLinePoints[_regressionLinePoints.Count - 1].Index == 0)
                DrawExtrendBackground(drawingContext, _firstPoint, _secondPoint, _regressionLinePoints, false);
            else
                DrawExtrendBackground(drawingContext, _firstPoint, _secondPoint, _regressionLinePoints);
        }

        /// <summary>
        /// 绘制线段
        /// </summary>
        /// <param name="drawingContext"></param>
        private void DrawLines(DrawingContext drawingContext)
        {
            foreach (LinePropertyConfig config in _regressionLinePoints)
            {
                if (config == null || !config.IsChecked)
                    continue;

                //绘制每条线段
                if (config.Index == 0)
                    drawingContext.DrawLine(_solidPen, config.FirstPoint, config.SecondPoint);
                else
                    drawingContext.DrawLine(_dotPen, config.FirstPoint, config.SecondPoint);

                //是否可以分享
                var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
                // Shareable turns true when any drawn line crosses the plot area. This loop never
                // sets it back to false.
                if (DrawlineUtil.IsLineCrossPlotArea(plotArea, config.FirstPoint, config.SecondPoint))
                    Shareable = true;
            }
        }

        

        #endregion
    }
}
