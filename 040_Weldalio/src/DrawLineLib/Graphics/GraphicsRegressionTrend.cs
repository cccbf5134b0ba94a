/*
 * Draws a linear regression band between two anchor points on a chart. The anchors' x range
 * selects data points: candle closes on candle charts, or the latest value of each trend point
 * otherwise. A least-squares line is fitted in pixel coordinates, the anchors' y values are
 * replaced by points on that line, and the root-mean-square residual becomes the band spacing
 * `_offsetY`. MoveHandleTo, DragWholeDrawline and ReSetKeyPoints all refit through
 * SetRegressionPoint, so Draw only renders the state left by the last fit. Each Draw rebuilds
 * `_regressionLinePoints`, and Contains reads that list for hit testing.
 */
using Weldalio.Core.Extension;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.DrawLineLib.Graphics;
using Weldalio.DrawLineLib.Interfaces;
using static Weldalio.UI.Theme;
using Weldalio.Util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DrawLineLib.Graphics
{
    /// <summary>
    /// On main charts, `_lineStart` and `_lineEnd` are overwritten with points on the fitted line,
    /// so after a refit they no longer hold the raw mouse positions.
    /// </summary>
    class GraphicsRegressionTrend : TwoPointGraphicsBase, GraphicsMultiScaleLinesBase
    {
        public override int ID
        {
            get
            {
                return (int)ConfigModels.ToolType.RegressionTrend;
            }
        }
        public override string Name
        {
            get
            {
                return "线性回归带";
            }
        }
        public GraphicsRegressionTrend(): this(new Point(),new Point())
        {
        }
        /// <summary>
        /// Rebuilt on every banded Draw and sorted by Scale, descending. The entry with Index 0 is
        /// the regression line itself, and every other entry is a parallel band line.
        /// </summary>
        private List<LinePropertyConfig> _regressionLinePoints = new List<LinePropertyConfig>();
        /// <summary>
        /// Root-mean-square residual in pixels from the last fit. A value of NaN or 0 means no band
        /// exists, and the tool then behaves as a plain segment.
        /// </summary>
        private double _offsetY;
        /// <summary>
        /// Last x seen by MoveHandleTo. A move with an unchanged x is ignored, because only x
        /// affects the fit.
        /// </summary>
        private double _lastMouseX;
        private QuoteField _latestField = DataModelConstants.GetQuoteField(QuoteFieldHash.latest, TradeClass.SpotsMarket);

        public GraphicsRegressionTrend(Point start, Point end) : base(start, end)
        {
            _lastMouseX = end.X;
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.LineThickness;
            IsExtendLeftLine = NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.IsExtendLeftLine;
            IsExtendRightLine = NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.IsExtendRightLine;
            // The shared defaults are initialized when empty, so SetDefaultValue always receives
            // the default scale lines.
            if (NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.LinePropertyConfigs.Count == 0)
            {
                NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.InitLinePropertyConfigs();
            }
            SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.LinePropertyConfigs);
        }
        public override void Draw(DrawingContext drawingContext)
        {
            _regressionLinePoints.Clear();
            // With either extension on, a line whose anchors lie outside the area can still cross
            // the visible plot, so culling applies only when both extensions are off.
            if (!IsExtendLeftLine && !IsExtendRightLine && FixedGraphicsIsOutArea(_lineStart, _lineEnd))
            {
                return;
            }
            // The spread is missing before the first successful fit, and is zero when every point
            // lies exactly on the line. In both cases only the raw segment is drawn.
            if (double.IsNaN(_offsetY) || _offsetY == 0)
            {
                DrawLineSegment(drawingContext);
            }
            else
            {
                // UpdateCheckedLineConfigPoint must run first, because DrawBackground and
                // DrawLines both read the list it fills.
                UpdateCheckedLineConfigPoint(_offsetY, _lineStart, _lineEnd);
                DrawBackground(drawingContext);
                DrawLines(drawingContext);
                DrawKeyPointIndexMark(drawingContext, GetBrush());
            }
            base.Draw(drawingContext);
        }
        public override bool Contains(Point point)
        {
            // An anchor at the origin means the tool has not been placed yet.
            if(_lineStart.X ==0 && _lineStart.Y==0)
            {
                return false;
            }
            if (double.IsNaN(_offsetY) || _offsetY == 0)
            {
                return IsLineSegementContain(point);
            }
            // The list is empty until a banded Draw has run, so nothing can be hit before then.
            if (_regressionLinePoints.Count == 0)
                return false;
            foreach (var points in _regressionLinePoints)
            {
                // The shared `_lineGeometry` is moved onto each band line in turn for the stroke
                // test.
                _lineGeometry.StartPoint = points.FirstPoint;
                _lineGeometry.EndPoint = points.SecondPoint;
                if (_lineGeometry.StrokeContains(_hitTestPen, point))
                {
                    return true;
                }
            }
            return false;
        }

        public void ResetDefaultValue()
        {
            RegressionTrend regressionTrend = new RegressionTrend();
            regressionTrend.InitLinePropertyConfigs();
            base.SetDefaultValue(regressionTrend.LinePropertyConfigs);
        }
        public override void MoveHandleTo(System.Windows.Point point, int handleNumber)
        {
            point = FixMousePoint(point, false);
            // The y coordinate is replaced by the fitted line anyway, so a move that keeps the
            // same x has nothing to recompute.
            if (_lastMouseX != point.X)
            {
                _lastMouseX = point.X;
            }
            else
            {
                return;
            }
            var singleKlineSpace = GetSingleKLineSpace();
            // Handle 1 is the start anchor, and any other handle number moves the end anchor.
            if (handleNumber == 1)
            {
                // Keeps the handles at least one bar apart. For example, with a bar spacing of 8
                // and the end at x=100, a mouse at x=96 puts the start at 92, and a mouse at x=104
                // puts it at 108. When the x values are equal, handle 1 goes left and handle 2
                // goes right.
                if (Math.Abs(point.X - _lineEnd.X) < singleKlineSpace)
                {
                    point.X = point.X > _lineEnd.X ? _lineEnd.X + singleKlineSpace : _lineEnd.X - singleKlineSpace;
                }
            }
            else
            {
                if (Math.Abs(point.X - _lineStart.X) < singleKlineSpace)
                {
                    point.X = point.X >= _lineStart.X ? _lineStart.X + singleKlineSpace : _lineStart.X - singleKlineSpace;
                }
            }
            Point lineStart = handleNumber == 1 ? point : _lineStart;
            Point lineEnd = handleNumber == 1 ? _lineEnd : point;
            // Key points are reloaded only when the fit produced a numeric spread.
            if (SetRegressionPoint(lineStart, lineEnd))
            {
                ReloadKeyPointsList();
            }
        }

        public override bool ReSetKeyPoints()
        {
            if (!base.ReSetKeyPoints())
            {
                return false;
            }
            // The base reset runs first, then the tool refits with the current anchors.
            return SetRegressionPoint(_lineStart, _lineEnd);
        }

        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            List<double> list = new List<double>();
            list.Add(_lineStart.X);
            list.Add(_lineEnd.X);
            // Both anchor x values must be allowed to move by deltaX, otherwise the drag is
            // dropped.
            if (!CanMove(list, deltaX,false)) { return; };
            _lineStart.X += deltaX;
            _lineStart.Y += deltaY;
            _lineEnd.X += deltaX;
            _lineEnd.Y += deltaY;
            // On a main chart the refit replaces both y values with fitted ones, so the vertical
            // part of a drag does not persist. The fit result is ignored here, and key points are
            // reloaded anyway.
            SetRegressionPoint(_lineStart, _lineEnd);
            ReloadKeyPointsList();
        }

        /// <summary>
        /// Maps the anchors to a data index range, fits the line, and returns true only when the
        /// spread is a number. Every early false return leaves the anchors unchanged.
        /// </summary>
        private bool SetRegressionPoint(Point start, Point end)
        {
            // On a deputy chart the anchors are stored as given, with no fit.
            if (ChartFunction.IsDeputyChart)
            {
                _lineStart = start;
                _lineEnd = end;
                return true;
            }
            //回归需要点值的大小顺序，但交换大小会影响关键点的算法，头尾保持一致后修复数据
            bool switched = false;
            // The x order is normalized so start is left of end. The switched flag lets
            // CalcParameter restore the original handle order.
            if (start.X > end.X)
            {
                var temPoint = start;
                start = new Point(end.X, end.Y);
                end = new Point(temPoint.X, temPoint.Y);
                switched = true;
            }
            if (ChartFunction.IsCandle())
            {
                // Pixel width of one bar plus its gap, i.e. the horizontal step between
                // consecutive bars.
                double itemWidth = ChartFunction.GetStickInterval() + ChartFunction.GetStickWidth();
                var dataCache = ChartFunction.GetAllCandleCacheData();
                var dateTimes = dataCache.GetTimes();
                DateTime firstTime = ChartFunction.GetDateTimeByIndex(0);
                double firstX = ChartFunction.GetMouseXByIndex(0);
                int firstIndex = dateTimes.FindIndex(x => x == firstTime);
                // Converts an x coordinate to a cache index, relative to the first visible bar.
                // With firstIndex 50, firstX 200, itemWidth 10 and start.X 145, the offset
                // (200-145)/10 = 5.5 truncates to 5, so startP is 45. To the right of firstX the
                // difference is negative, and truncation goes toward zero.
                int startP = firstIndex - (int)((firstX - start.X) / itemWidth);
                // An anchor left of the first cached bar cannot be fitted.
                if (startP < 0)
                {
                    return false;
                }
                if (startP > dateTimes.Count - 1)
                {
                    startP = dateTimes.Count;
                }
                int endP = firstIndex - (int)((firstX - end.X) / itemWidth);
                if (endP < 0)
                {
                    return false;
                }
                if (endP > dateTimes.Count - 1)
                {
                    endP = dateTimes.Count - 1;
                }
                // At least three bars are required, because endP - startP must be 2 or more.
                if (endP - startP < 2)
                {
                    return false;
                }
                CalculatoCandleRegression(switched, startP, endP, dataCache, dateTimes, start, end, itemWidth);
                return !double.IsNaN(_offsetY);
            }
            // Trend-chart path: indices come straight from GetIndexByMouseX and are clamped to the
            // last cached point.
            var trendCachedData = ChartFunction.GetCachedTrendRepliedData();
            if (trendCachedData is null || trendCachedData.Totoal <= 0)
            {
                return false;
            }
            var startIndex = ChartFunction.GetIndexByMouseX(start.X);
            var endIndex = ChartFunction.GetIndexByMouseX(end.X);
            startIndex = Math.Min(startIndex, trendCachedData.Totoal - 1);
            endIndex = Math.Min(endIndex, trendCachedData.Totoal - 1);
            // The same three-point minimum as on the candle path.
            if (startIndex < 0 || endIndex < 0 || (endIndex - startIndex) < 2)
            {
                return false;
            }
            CalculatoTrendRegression(switched, startIndex, endIndex, trendCachedData, start, end);
            return !double.IsNaN(_offsetY);
        }

        /// <summary>
        /// Uses two passes over the same range. The first accumulates the least-squares sums, and
        /// the second sums the squared vertical residuals against the fitted line. A point whose
        /// pixel y is NaN or infinite is skipped in both passes and left out of the point count.
        /// </summary>
        private void CalculatoTrendRegression(bool switched, int startIndex, int endIndex, ITrendCacheData trendCachedData, Point start, Point end)
        {
            double sumX = 0,
                sumY = 0,
                sumXX = 0,
                sumXY = 0;
            int abnormalCount = 0;
            for (int i = startIndex; i <= endIndex; i++)
            {
                var tuple = trendCachedData.GetCacheValueData(i);
                var x = ChartFunction.GetMouseXByIndex(i);
                tuple.Item2.TryGetValue(QuoteFields.latest, out var latf);
                double value = latf.ValueAsDouble();
                var y = ChartFunction.GetMouseYbyYValue(value);
                if (double.IsNaN(y) || double.IsInfinity(y))
                {
                    abnormalCount += 1;
                    continue;
                }
                sumX += x;
                sumY += y;
                sumXY += x * y;
                sumXX += x * x;
            }
            // The point count excludes the skipped points, so the mean and the spread are taken
            // over valid points only.
            var size = endIndex - startIndex + 1 - abnormalCount;
            CalcParameter(switched, sumX, sumY, sumXX, sumXY, size, start, end, out var a, out var b);
            double offectY = 0;
            for (int i = startIndex; i <= endIndex; i++)
            {
                var tuple = trendCachedData.GetCacheValueData(i);
                var x = ChartFunction.GetMouseXByIndex(i);
                tuple.Item2.TryGetValue(QuoteFields.latest, out var latf);
                double value = latf.ValueAsDouble();
                var y = ChartFunction.GetMouseYbyYValue(value);
                if (double.IsNaN(y) || double.IsInfinity(y))
                {
                    continue;
                }
                var newY = a + b * x;
                offectY += (y - newY) * (y - newY);
            }
            // The spread is the root of the mean squared residual over the valid points, in
            // pixels, and is the unit for band spacing.
            _offsetY = Math.Sqrt(offectY / size);
        }

        /// <summary>
        /// Each bar's x is derived as start.X plus whole bar steps, so the first fitted point sits
        /// exactly at the left anchor. A bar whose data lookup fails adds nothing to the sums.
        /// </summary>
        private void CalculatoCandleRegression(bool switched, int startIndex, int endIndex, ICandleCacheData allData, List<DateTime> allDateTimes, Point start, Point end, double ItemWidth)
        {
            double sumX = 0,
                sumY = 0,
                sumXX = 0,
                sumXY = 0;
            int abnormalCount = 0;
            for (int i = startIndex; i <= endIndex; i++)
            {
                var dateTime = allDateTimes[i];
                var x = start.X + ItemWidth * (i - startIndex); ;
                var canSuc = allData.GetKlineData(dateTime, out var open, out var _, out var _, out var close);
                if (canSuc)
                {
                    var y = ChartFunction.GetMouseYbyYValue(close);
                    if (double.IsNaN(y) || double.IsInfinity(y) || double.IsNaN(close))
                    {
                        abnormalCount += 1;
                        continue;
                    }
                    sumX += x;
                    sumY += y;
                    sumXY += x * y;
                    sumXX += x * x;
                }
            }
            // The point count subtracts only points rejected for NaN or infinite values.
            var size = endIndex - startIndex + 1 - abnormalCount;
            CalcParameter(switched, sumX, sumY, sumXX, sumXY, size, start, end, out var a, out var b);
            double offectY = 0;
            for (int i = startIndex; i <= endIndex; i++)
            {
                var dateTime = allDateTimes[i];
                var canSuc = allData.GetKlineData(dateTime, out var open, out var high, out var low, out var close);
                if (canSuc)
                {
                    var y = ChartFunction.GetMouseYbyYValue(close);
                    if (double.IsNaN(y) || double.IsInfinity(y))
                    {
                        continue;
                    }
                    var x = start.X + ItemWidth * (i - startIndex);
                    var newY = a + b * x;
                    offectY += (y - newY) * (y - newY);
                }
            }
            _offsetY = Math.Sqrt(offectY / size);
        }
        /// <summary>
        /// Ordinary least squares on pixel points: b = (Σxy − n·x̄·ȳ)/(Σxx − n·x̄²) and a = ȳ −
        /// b·x̄. For the points (0,0), (10,10) and (20,20): n=3, x̄=ȳ=10, Σxy=Σxx=500, so
        /// b=(500−300)/(500−300)=1 and a=0. Both anchors are then projected onto y = a + b·x at
        /// their own x.
        /// </summary>
        private void CalcParameter(bool switched, double sumX, double sumY, double sumXX, double sumXY, int n, Point start, Point end, out double a, out double b)
        {//计算系数
            // With no valid point the endpoints are kept and the spread becomes NaN.
            if (n <= 0)
            {
                a = double.NaN;
                b = double.NaN;
                return;
            }
            var averageX = sumX / n;
            var averageY = sumY / n;
            b = (sumXY - n * averageX * averageY) / (sumXX - n * averageX * averageX);
            a = averageY - b * averageX;
            var sp = a + b * start.X;
            var ep = a + b * end.X;
            // When the caller swapped the anchors, they are written back in the original order, so
            // each handle keeps its number.
            if (switched)
            {
                _lineStart = new Point(end.X, ep);
                _lineEnd = new Point(start.X, sp);
            }
            else
            {
                _lineStart = new Point(start.X, sp);
                _lineEnd = new Point(end.X, ep);
            }
        }
        /// <summary>
        /// Appends one entry to `_regressionLinePoints`, marked as checked. GetSeglineByTwoPoints
        /// computes the points where the line meets the plot edges, and only the enabled side is
        /// taken from that result. The test on `_lineStart.X &lt;= _lineEnd.X` picks which passed
        /// point stays unextended when the anchors are stored right-to-left.
        /// </summary>
        private void UpdateExtendLines(Rect plotArea, Point left, Point right, int i, double scale, string brushKey, double opacity)
        {
            if (IsExtendLeftLine || IsExtendRightLine)
            {
                Point newL = left;
                Point newR = right;
                DrawlineUtil.GetSeglineByTwoPoints(plotArea, left, right, ref newL, ref newR);
                if (IsExtendLeftLine && IsExtendRightLine)//左右拓展
                {
                    _regressionLinePoints.Add(new LinePropertyConfig() { Index = i, Brushkey = brushKey, Scale = scale, IsChecked = true, FirstPoint = newL, SecondPoint = newR, Opacity = opacity });
                }
                else if (IsExtendLeftLine)//左拓展
                {
                    if (_lineStart.X <= _lineEnd.X)
                    {
                        _regressionLinePoints.Add(new LinePropertyConfig() { Index = i, Brushkey = brushKey, Scale = scale, IsChecked = true, FirstPoint = newL, SecondPoint = right, Opacity = opacity });
                    }
                    else
                    {
                        _regressionLinePoints.Add(new LinePropertyConfig() { Index = i, Brushkey = brushKey, Scale = scale, IsChecked = true, FirstPoint = newL, SecondPoint = left, Opacity = opacity });
                    }
                }
                else if (IsExtendRightLine)//右拓展
                {
                    if (_lineStart.X <= _lineEnd.X)
                    {
                        _regressionLinePoints.Add(new LinePropertyConfig() { Index = i, Brushkey = brushKey, Scale = scale, IsChecked = true, FirstPoint = left, SecondPoint = newR, Opacity = opacity });
                    }
                    else
                    {
                        _regressionLinePoints.Add(new LinePropertyConfig() { Index = i, Brushkey = brushKey, Scale = scale, IsChecked = true, FirstPoint = right, SecondPoint = newR, Opacity = opacity });
                    }
                }
            }
            else
            {
                _regressionLinePoints.Add(new LinePropertyConfig() { Index = i, Brushkey = brushKey, Scale = scale, IsChecked = true, FirstPoint = left, SecondPoint = right, Opacity = opacity });
            }
        }
        private void UpdateCheckedLineConfigPoint(double offset, Point left, Point right)
        {
            // When the K-line axis is flipped, the offset sign is inverted so the band lines are
            // shifted the other way in screen y.
            if (ChartFunction.KLineAxisOverTurn)
            {
                offset = -1 * offset;
            }
            var plotArea = ChartFunction.GetPlotArea();
            // The regression line itself is always added first, with Index 0 and Scale 0, so the
            // list is never empty when DrawBackground reads its last entry.
            UpdateExtendLines(plotArea, _lineStart, _lineEnd, 0, 0, string.Empty, 0);
            foreach (var item in LineConfigs)
            {
                if (item is null || !item.IsChecked)
                {
                    continue;
                }
                // Each band line is the regression line shifted vertically by Scale × spread
                // pixels. For example, a spread of 12 and a Scale of 2 give a shift of 24 px
                // toward smaller screen y, while a negative Scale shifts toward larger y.
                var s = new Point(left.X, left.Y - (offset * item.Scale));
                var e = new Point(right.X, right.Y - (offset * item.Scale));
                UpdateExtendLines(plotArea, s, e, item.Index, item.Scale, item.Brushkey, item.Opacity);
            }
            // Sorting by Scale, descending, puts the band lines in screen order. The Index 0 line
            // falls between the positive and negative scales.
            _regressionLinePoints = _regressionLinePoints.OrderByDescending(x => x.Scale).ToList();
        }
        private void DrawBackground(DrawingContext drawingContext)
        {
            #region 上下部分颜色填充
            // The fill variant depends on whether the entry with the smallest Scale is the
            // regression line itself.
            if (_regressionLinePoints[_regressionLinePoints.Count - 1].Index == 0)
            {
                DrawExtrendBackground(drawingContext, _lineStart, _lineEnd, _regressionLinePoints);
                return;
            }
            //亮度反向颜色
            DrawExtrendBackground(drawingContext, _lineStart, _lineEnd, _regressionLinePoints, true);
            #endregion
        }
        private void DrawLines(DrawingContext drawingContext)
        {
            var pen = GetPen();
            // Band lines share the tool's brush and thickness but use dash style 1. Only the Index
            // 0 line uses the main pen.
            var otherPen = Pens.MakePen(LineBrushKey, LineThickness, ChartFunction.GetDashStyle(1));
            foreach (LinePropertyConfig item in _regressionLinePoints)
            {
                if (item is null || !item.IsChecked)
                {
                    continue;
                }
                if (item.Index == 0)
                {
                    //回归线，用唯一的Pen
                    drawingContext.DrawLine(pen, item.FirstPoint, item.SecondPoint);
                }
                else
                {
                    drawingContext.DrawLine(otherPen, item.FirstPoint, item.SecondPoint);
                }
                // Each drawn segment is passed to VertifyShareable.
                VertifyShareable(item.FirstPoint, item.SecondPoint, false);
            }
        }
    }
}
