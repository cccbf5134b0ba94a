/*
 * Draws a linear regression channel between two handles. The fitted line runs through the closing
 * prices of candles, or the latest values of a trend series, at the handles' x positions, and the
 * fit works entirely in screen pixel coordinates. Handle moves, whole drags and ReSetKeyPoints all
 * go through SetRegressionPoint. It maps the handle x values to data indices and runs one of the
 * two Calculato methods. Those methods call CalcParameter, which moves _lineStart and _lineEnd
 * onto the fitted line, and then store the RMS residual in _offsetY. Draw rebuilds
 * _regressionLinePoints from _offsetY and the checked configs, and Contains hit-tests against that
 * list, so hit testing reflects the last Draw.
 */
using Weldalio.CompositeControl.Core.Common;
using Weldalio.CompositeControl.Util;
using Weldalio.Core;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    class GraphicsRegressionTrend : TwoPointGraphicsBase,GraphicsMultiScaleLinesBase
    {
        /// <summary>
        /// Root mean square of the vertical pixel residuals from the last fit. The default 0, or
        /// NaN (when no point survives the fit), makes Draw and Contains treat the figure as a
        /// plain segment.
        /// </summary>
        private double _offsetY;
        public override int ID => 66;
        /// <summary>
        /// Rebuilt on every regression Draw. It holds one centre line (Index 0, Scale 0) plus one
        /// offset line per checked config, sorted by descending Scale.
        /// </summary>
        List<LinePropertyConfig> _regressionLinePoints = new List<LinePropertyConfig>();

        public override string Name => "线性回归带";

        /// <summary>
        /// X of the last handle position that was processed; MoveHandleTo ignores moves with the
        /// same x, so purely vertical drags never trigger a refit.
        /// </summary>
        private double _lastMouseX;
        public GraphicsRegressionTrend():this(new System.Windows.Point(0,0), new System.Windows.Point(0,0))
        {
        }
        public GraphicsRegressionTrend(Point start, Point end) : base(start, end)
        {
            this._lastMouseX = end.X;
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.LineThickness;
            this.IsExtendLeftLine = NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.IsExtendLeftLine;
            this.IsExtendRightLine = NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.IsExtendRightLine;
            // The shared default configs are filled once, when empty, before SetDefaultValue
            // copies them into this instance.
            if (NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.LinePropertyConfigs.Count == 0)
            {
                NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.InitLinePropertyConfigs();
            }
            this.SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.RegressionLine.LinePropertyConfigs);
        }
        public override void Draw(DrawingContext drawingContext)
        {
            // Skips drawing only when no extension is enabled; with an extension on, the line can
            // still cross the plot when both endpoints lie outside it.
            if (!this.IsExtendLeftLine && !this.IsExtendRightLine && this.FixedGraphicsIsOutArea(this._lineStart, this._lineEnd))
            {
                return;
            }
            // Cleared first so that lines from the previous frame don't accumulate; the segment
            // branch leaves the list empty.
            this._regressionLinePoints.Clear();
           
            if (double.IsNaN(this._offsetY) || this._offsetY == 0)
            {
                //如果异常点那么绘制线段
                this.DrawLineSegment(drawingContext);
            }
            else
            {
               // Must run before DrawBackground. Every UpdateExtendLines call appends exactly one
               // entry, so the list holds at least the centre line when DrawBackground reads its
               // last element.
               this.UpdateCheckedLineConfigPoint(this._offsetY,this._lineStart,this._lineEnd);
                this.DrawBackground(drawingContext);
                this.DrawLines(drawingContext);
                this.DrawKeyPointIndexMark(drawingContext, this.GetBrush());
            }
            base.Draw(drawingContext);
        }
        

        public override bool Contains(Point point)
        {
            // A start at the origin marks a figure that has not been placed yet.
            if (this._lineStart.X == 0 && this._lineStart.Y == 0)
            {
                return false;
            }
            if (double.IsNaN(this._offsetY) || this._offsetY == 0)
            {
                return this.IsLineSegementContain(point); 
            }
            // The list is empty until Draw has taken the regression branch at least once.
            if (this._regressionLinePoints.Count == 0)
            {
                return false;
            }
            foreach (var item in this._regressionLinePoints)
            {

                // Reuses the base class's _lineGeometry, overwriting its endpoints for each
                // candidate line.
                this._lineGeometry.StartPoint = item.FirstPoint;
                this._lineGeometry.EndPoint = item.SecondPoint;
                if (this._lineGeometry.StrokeContains(this._hitTestPen, point))
                {
                    return true;
                }
            }
             return false;
        }
        public void ResetDefaultValue()
        {
            // Takes defaults from a newly created RegressionTrend, not from the shared
            // NewLinePropertyManger instance that the constructor reads.
            RegressionTrend regressionTrend = new RegressionTrend();
            regressionTrend.InitLinePropertyConfigs();
            this.SetDefaultValue(regressionTrend.LinePropertyConfigs);
        }
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            point = FixMousePoint(point);
            if (this._lastMouseX != point.X)
            {
                this._lastMouseX = point.X;
            }
            else
            {
                return;
            }
            // Keeps the handles at least one candle spacing apart horizontally. Example: end at
            // 200, space 8, handle 1 moved to 197; |197-200| < 8 and 197 < 200, so x becomes 192.
            // At an exact tie, handle 1 goes to end-space, while handle 2 goes to start+space.
            var space = this.GetSingleKLineSpace();
           
            if (handleNumber == 1)
            {
                if (Math.Abs(point.X - this._lineEnd.X) < space)
                {
                    if (point.X > this._lineEnd.X) {
                        point.X = this._lineEnd.X + space;
                    }
                    else
                    {
                        point.X = this._lineEnd.X - space;
                    }
                }
            }
            else
            {
                if (Math.Abs(point.X - this._lineStart.X) < space)
                {
                    if (point.X >= this._lineStart.X)
                    {
                        point.X = this._lineStart.X + space;
                    }
                    else
                    {
                        point.X = this._lineStart.X - space;
                    }
                }
            }
            bool needUpdataPoint;
            if (handleNumber == 1)
            {
                // Returns false when the span is too short or falls outside the data, and then the
                // points keep their previous fitted values.
                needUpdataPoint = SetRegressionPoint(point, this._lineEnd);
            }
            else
            {
                needUpdataPoint = SetRegressionPoint(this._lineStart, point);
            }
            if (needUpdataPoint)
            {
                this.ReloadKeyPointsList();
            }
        }
        public override bool ReSetKeyPoints()
        {
            // Short-circuits, so the refit runs only when the base reset succeeds.
            return base.ReSetKeyPoints() && this.SetRegressionPoint(this._lineStart, this._lineEnd);
        }

        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            // CanMove is given both x values with deltaX; if it refuses, neither point moves.
            if (!this.CanMove(new List<double>() { this._lineStart.X, this._lineEnd.X }, deltaX, false))
            {
                return;
            }
            this._lineStart.X += deltaX;
            this._lineStart.Y += deltaY;

            this._lineEnd.X += deltaX;
            this._lineEnd.Y += deltaY;
            // On a successful fit, CalcParameter recomputes both Y values from prices, so deltaY
            // survives only on the deputy chart or when the fit returns false.
            this.SetRegressionPoint(this._lineStart, this._lineEnd);
            this.ReloadKeyPointsList();
        }
        /// <summary>
        /// Maps two pixel points to data indices and fits the regression. It returns false, leaving
        /// the stored points untouched, when the range is invalid or has fewer than three samples.
        /// </summary>
        private bool SetRegressionPoint(Point start, Point end)
        {
            // On the deputy chart the points are stored exactly as given and no fit runs, so
            // _offsetY keeps its previous value.
            if (ChartFunction.IsDeputyChart)//副图开始点为鼠标拖动点
            {
                this._lineStart = start;
                this._lineEnd = end;
                return true;
            }
            //起始点交换（x比较）
            bool switched = false;
            // Orders the points left to right for the index arithmetic; switched lets
            // CalcParameter return each fitted point to its original handle.
            if (start.X > end.X)
            {
                Point temp = start;
                start = new Point(end.X, end.Y);
                end = new Point(temp.X, temp.Y);
                switched = true;
            }

            //K线图回归线当做单K线的字段
            if (ChartFunction.IsCandle())
            {
                //K线像素间距
                double ItemWidth = ChartFunction.GetStickInterval() + ChartFunction.GetStickWidth();
                //获取所有时间
                var allData = ChartFunction.DataProvider.candleDataCollection.GetAllCandleCacheData();
                // The dictionary keys come out in ascending time order, so a list index is a
                // position in the full candle history.
                var allDateTimes = allData.Keys.ToList();

                //求出所有的时间
                DateTime firstTime = ChartFunction.GetDateTimeByIndex(0);
                double firstMouseX = ChartFunction.GetMouseXByIndex(0);
                // Position of the first visible candle within the full history; this is the anchor
                // that pixel offsets are counted from.
                int firstTimeIndex = allDateTimes.FindIndex((x) => x == firstTime);
                //根据像素差和鼠标位置求出时间的偏移量
                double needIndexOffset = (firstMouseX - start.X) / ItemWidth;
                //映射出鼠标选中的起始点在全部时间列表中的时间位置对应的索引
                int startIndex = firstTimeIndex - (int)needIndexOffset;
                // Example: firstMouseX 100, ItemWidth 10, start.X 60 gives an offset of 4, so
                // startIndex is firstTimeIndex-4. The int cast truncates toward zero, so a
                // fractional offset snaps toward the anchor candle.
                if (startIndex < 0) { return false; } //小于0回归异常
                if (startIndex > allDateTimes.Count - 1)
                {
                    // A start past the last candle becomes Count; because endIndex is capped at
                    // Count-1, the span check below then always fails.
                    startIndex = allDateTimes.Count;
                }
                needIndexOffset = (firstMouseX - end.X) / ItemWidth;
                //映射出鼠标选中的终止点在全部时间列表中的时间位置对应的索引
                int endIndex = firstTimeIndex - (int)needIndexOffset;
                if (endIndex < 0) { return false; } //小于0回归异常
                if (endIndex > allDateTimes.Count - 1) { endIndex = allDateTimes.Count - 1; }
                //开始点时间到终止点的时间必须大于2才能形成有效的回归线
                if (endIndex - startIndex < 2)
                {
                    // Requires endIndex - startIndex of at least 2, which means at least three
                    // candles in the fit.
                    return false;
                }
                //计算回归参数,并设置直线的起始点和终止点。
                this.CalculatoCandleRegression(switched, startIndex, endIndex, allData, allDateTimes, start, end, ItemWidth);
            }
            else
            {
                // Trend charts index the cached trend reply directly by mouse x instead of going
                // through timestamps.
                var trendCachedData = ChartFunction.DataProvider.trendDataCollection.GetCachedTrendRepliedData();
                if (trendCachedData==null)
                {
                    return false;
                }
                // Indices beyond the data are clamped to the last sample; negative indices are
                // rejected by the check below.
                int startIndex = ChartFunction.GetIndexByMouseX(start.X);
                int endIndex = ChartFunction.GetIndexByMouseX(end.X);
                if (startIndex >= trendCachedData.data.Count)
                {
                    startIndex = trendCachedData.data.Count - 1;
                }
                if (endIndex >= trendCachedData.data.Count)
                {
                    endIndex = trendCachedData.data.Count - 1;
                }
                //开始点时间到终止点的时间必须大于2才能形成有效的回归线
                if (endIndex - startIndex < 2||startIndex<0||endIndex<0)
                {
                    return false;
                }
                
                //计算回归参数
                this.CalculatoTrendRegression(switched, startIndex, endIndex, trendCachedData, start, end);
            }
            return true;
        }

        /// <summary>
        /// Least-squares fit where x is the pixel x of each index and y is the pixel y of its
        /// latest value. Samples whose pixel y is NaN or infinite are skipped in both passes. A
        /// second pass sums the squared vertical residuals against the fitted line.
        /// </summary>
        private void CalculatoTrendRegression(bool switched, int startIndex, int endIndex, TrendReplyData trendCachedData, Point start, Point end)
        {

            double sumX = 0;
            double sumY = 0;
            double sumXY = 0;
            double sumXX = 0;
            int exceptionCount = 0;  //异常数据点除外
            for (int i = startIndex; i <= endIndex; i++)
            {
                var trendItemValue = trendCachedData.data[i];
                double mouseX = ChartFunction.GetMouseXByIndex(i);
                trendItemValue.field_values.TryGetValue(QuoteFields.latest, out FieldValue latest);
                double tradedValue = latest.ValueAsDouble();
                ChartFunction.GetMouseYbyYValue(tradedValue, out double y);
                if (double.IsNaN(y) || double.IsInfinity(y))
                {
                    ++exceptionCount;
                    continue;
                }
                sumX += mouseX;
                sumY += y;
                sumXY += mouseX * y;
                sumXX += mouseX * mouseX;
            }
            // n counts only the samples that were actually used; if every sample was skipped, n is
            // 0 and the means and _offsetY all become NaN.
            int n = endIndex - startIndex + 1-exceptionCount;
            this.CalcParameter(switched, sumX, sumY, sumXX, sumXY, n, start, end, out double a, out double b);
            // The residual sum is divided by n, not n-2. Example: residuals 3 and -4 with n = 2
            // give sqrt(25/2) ≈ 3.54 pixels.
            double sumErrorSquare = 0;
            //计算样本均方根
            for (int i = startIndex; i <= endIndex; i++)
            {
                var trendItemValue = trendCachedData.data[i];
                double mouseX = ChartFunction.GetMouseXByIndex(i);
                trendItemValue.field_values.TryGetValue(QuoteFields.latest, out FieldValue latest);
                double tradedValue = latest.ValueAsDouble();
                ChartFunction.GetMouseYbyYValue(tradedValue, out double y);
                if (double.IsNaN(y) || double.IsInfinity(y))
                {
                    continue;
                }
                double regressionY = a + b * mouseX;
                sumErrorSquare += (y - regressionY) * (y - regressionY);
            }
            //赋值样本均方根
            this._offsetY =Math.Sqrt( sumErrorSquare / n);
        }

        /// <summary>
        /// Same two-pass fit as the trend version, but it uses close prices. X positions are
        /// synthesized from start.X in steps of ItemWidth rather than looked up per candle.
        /// </summary>
        private void CalculatoCandleRegression(bool switched, int startIndex, int endIndex, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> allData, List<DateTime> allDateTimes, Point start, Point end,double ItemWidth)
        { 
            double sumX = 0;
            double sumY = 0;
            double sumXY = 0;
            double sumXX = 0;
            int exceptionCount = 0;  //异常数据点除外
            for (int i = startIndex; i <= endIndex; i++)
            {
                var time = allDateTimes[i];
                // Example: start.X 60, ItemWidth 10, i = startIndex+2 gives x = 80.
                var currPointX = start.X + ItemWidth * (i - startIndex);
                var value = allData[time][QuoteFields.close].ValueAsDouble();
                ChartFunction.GetMouseYbyYValue(value, out double yValue);
                // The first pass also skips NaN prices, so n excludes them.
                if (double.IsNaN(yValue) || double.IsInfinity(yValue) || double.IsNaN(value))
                {
                    ++exceptionCount;
                    continue;
                }
                sumX += currPointX;
                sumY += yValue;
                sumXY += currPointX * yValue;
                sumXX += currPointX * currPointX;
            }
            int n = endIndex - startIndex + 1 - exceptionCount;
            this.CalcParameter(switched,sumX, sumY, sumXX, sumXY, n, start, end, out double a, out double b);
            double sumErrorSquare = 0;
            //计算样本均方根
            for (int i = startIndex; i <= endIndex; i++)
            {
                var time = allDateTimes[i];
                var value = allData[time][QuoteFields.close].ValueAsDouble();
                ChartFunction.GetMouseYbyYValue(value, out double yValue);
                if (double.IsNaN(yValue) || double.IsInfinity(yValue) )
                {
                    continue;
                }
                var currPointX = start.X + ItemWidth * (i - startIndex);
                double regressionY = a + b * currPointX;
                sumErrorSquare += (yValue - regressionY) * (yValue - regressionY);
            }

            //赋值样本均方根
            this._offsetY = Math.Sqrt(sumErrorSquare / n);

        }

      

        /// <summary>
        /// 计算回归参数并赋值直线坐标点
        /// </summary>
        /// <param name="switched">起始点交换标识</param>
        private void CalcParameter(bool switched, double sumX, double sumY, double sumXX, double sumXY, int n, Point start, Point end, out double a, out double b)
        {
            // Example: samples (0,0), (10,10), (20,20) give sums 30, 30, 500, 500 with n = 3. The
            // means are 10, so b = (500-300)/(500-300) = 1 and a = 0; each endpoint's y is then a
            // + b*x.
            double averX = sumX / n;
            double averY = sumY / n;
            b = (sumXY - n * averX * averY) / (sumXX - n * averX * averX);
            a = averY - b * averX;

            double startY = a + b * start.X;
            double endY = a + b * end.X;

            // Restores the caller's order, so _lineStart stays the point that handle 1 controls.
            if (switched)
            {
                this._lineStart = new Point(end.X, endY);
                this._lineEnd = new Point(start.X, startY);
            }
            else
            {
                this._lineStart = new Point(start.X, startY);
                this._lineEnd = new Point(end.X, endY);
            }
        }


        /// <summary>
        /// Appends exactly one line entry. With an extension flag set, the extended ends come from
        /// DrawlineUtil.GetSeglineByTwoPoints over the plot area. When only one side is extended,
        /// which original point is kept depends on whether _lineStart lies left of _lineEnd.
        /// </summary>
        private void UpdateExtendLines(Rect plotArea,Point left,Point right,int i,double scale,string brushKey,double opacity)
        {
            if (IsExtendLeftLine || IsExtendRightLine)
            {
                Point extendLeftPoint = left;
                Point extendRightPoint = right;
                DrawlineUtil.GetSeglineByTwoPoints(plotArea, left, right, ref extendLeftPoint, ref extendRightPoint);
                if (IsExtendLeftLine && IsExtendRightLine)
                {
                   this._regressionLinePoints.Add(new LinePropertyConfig() { Index = i, Brushkey = brushKey, Scale = scale, IsChecked = true, FirstPoint = extendLeftPoint, SecondPoint = extendRightPoint, Opacity = opacity });

                }
                else if (IsExtendLeftLine)
                {
                    if (this._lineStart.X <= this._lineEnd.X)
                    {
                        this._regressionLinePoints.Add(new LinePropertyConfig() { Index = i, Brushkey = brushKey, Scale = scale, IsChecked = true, FirstPoint = extendLeftPoint, SecondPoint = right, Opacity = opacity });
                    }
                    else
                    {
                        this._regressionLinePoints.Add(new LinePropertyConfig() { Index = i, Brushkey = brushKey, Scale = scale, IsChecked = true, FirstPoint = extendLeftPoint, SecondPoint = left, Opacity = opacity });
                    }
                }
                else if (IsExtendRightLine)
                {
                    if (this._lineStart.X <= this._lineEnd.X)
                    {
                        this._regressionLinePoints.Add(new LinePropertyConfig() { Index = i, Brushkey = brushKey, Scale = scale, IsChecked = true, FirstPoint = left, SecondPoint = extendRightPoint, Opacity = opacity });
                    }
                    else
                    {

                        this._regressionLinePoints.Add(new LinePropertyConfig() { Index = i, Brushkey = brushKey, Scale = scale, IsChecked = true, FirstPoint = right, SecondPoint = extendRightPoint, Opacity = opacity });
                    }
                }
            }
            else
            {
                this._regressionLinePoints.Add(new LinePropertyConfig() { Index = i, Brushkey = brushKey, Scale = scale, IsChecked = true, FirstPoint = left, SecondPoint = right, Opacity = opacity });
            }
        }
        private void UpdateCheckedLineConfigPoint(double offset,Point left,Point right)
        {
            // Flips the offset when the price axis is inverted, so positive scales stay on the
            // same price side.
            if (ChartConfigManager.ChartShowConfig.KLineAxisOverTurn)
            {
                offset = -1 * offset;
            }
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // Adds the centre line first, with Index 0, Scale 0 and an empty brush key.
            this.UpdateExtendLines(plotArea,this._lineStart, this._lineEnd,0,0,string.Empty,0);
            foreach (LinePropertyConfig item in LineConfigs)
            {
                if (item != null && item.IsChecked)
                {
                    // Shifts the line up by offset*Scale pixels, since y grows downward. Example:
                    // offset 12 and Scale 2 place it 24 pixels above; a negative Scale places it
                    // below.
                    Point left1 = new Point(left.X, left.Y - offset * item.Scale);
                    Point right1 = new Point(right.X, right.Y - offset * item.Scale);
                   
                    this.UpdateExtendLines(plotArea,left1,right1,item.Index,item.Scale,item.Brushkey,item.Opacity);
                }
            }
            // The stable descending sort places the centre line between positive and negative
            // scales, ahead of any other Scale 0 entries.
            this._regressionLinePoints =this._regressionLinePoints.OrderByDescending((x) => x.Scale).ToList();

        }

        /// <summary>
        /// After the sort, the last entry has the smallest Scale; the flag passed is false only
        /// when that entry is the Index 0 centre line.
        /// </summary>
        private void DrawBackground(DrawingContext drawingContext)
        {
            if (this._regressionLinePoints[this._regressionLinePoints.Count-1].Index == 0)
            {
                this.DrawExtrendBackground(drawingContext, this._lineStart, this._lineEnd, this._regressionLinePoints, false);
            }
            else
            {
                this.DrawExtrendBackground(drawingContext, this._lineStart, this._lineEnd, this._regressionLinePoints, true);
            }
        }

        /// <summary>
        /// Draws the centre line (Index 0) with a solid pen and every offset line with a dashed
        /// pen; all of them use the GetBrush() brush and LineThickness.
        /// </summary>
        private void DrawLines(DrawingContext drawingContext)
        {
            Brush brush = this.GetBrush();
            Pen pen = Weldalio.UI.Theme.Pens.CreateFrozenPen(brush, this.LineThickness, null);
            Pen dashPen = Weldalio.UI.Theme.Pens.CreateFrozenPen(brush, this.LineThickness,ChartConfigManager.GetDashStyle(1) );
            foreach (var item in this._regressionLinePoints)
            {
                if (item != null && item.IsChecked)
                {
                    if (item.Index == 0)
                    {
                        drawingContext.DrawLine(pen, item.FirstPoint, item.SecondPoint);
                    }
                    else
                    {
                        drawingContext.DrawLine(dashPen, item.FirstPoint, item.SecondPoint);
                    }
                }
            }
        }
    }
}
