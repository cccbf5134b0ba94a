/*
 * Draws a box over a chosen horizontal range of a price chart and labels it with statistics for
 * that range. Each Draw puts the left and right edges in order and skips the box when it lies
 * wholly outside the plot area. It then builds the label: a bar count on candle charts, a duration
 * on time charts, and on the main chart also high/low, amplitude and average price from the candle
 * or trend cache. When those prices exist, Draw moves the top and bottom edges to their pixel
 * heights, so the box's height follows the data. Handles, dragging and key-point resets all edit
 * the four edge fields, and ReloadKeyPointsList keeps KeyPoints in step with them.
 */
using Weldalio.Core.Extension;
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.DrawLineLib.Interfaces;
using Weldalio.DrawLineLib.Models;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.DrawLineLib.Graphics
{
    /// <summary>
    /// 箱体线
    /// </summary>
    public class GraphicsNewBoxLine : GraphicsBase
    {
        /// <summary>
        /// Edge coordinates in chart pixel space, kept as placed. Left may exceed right and top may
        /// exceed bottom, because each handle moves its own side. TargetRectangle and Draw put them
        /// in order before use.
        /// </summary>
        double _rectangleLeft = 0;
        double _rectangleTop = 0;
        double _rectangleRight = 0;
        double _rectangleBottom = 0;
        /// <summary>
        /// Top-left and bottom-right corners as key points, rebuilt from the edge fields by
        /// ReloadKeyPointsList. Contains treats _lineStart at (0, 0) as a box not yet placed.
        /// </summary>
        Point _lineStart;
        Point _lineEnd;
        #region 属性

        public override int ID => 97;

        public override string Name => "箱体线";
        /// <summary>
        /// Builds the box from the raw edges so width and height are never negative. Example: left
        /// 120, right 80, top 50, bottom 10 gives Rect(80, 10, 40, 40).
        /// </summary>
        public Rect TargetRectangle
        {
            get
            {
                double left;
                double width;
                if (_rectangleLeft <= _rectangleRight)
                {
                    left = _rectangleLeft;
                    width = _rectangleRight - _rectangleLeft;
                }
                else
                {
                    left = _rectangleRight;
                    width = _rectangleLeft - _rectangleRight;
                }

                double top;
                double height;
                if (_rectangleTop <= _rectangleBottom)
                {
                    top = _rectangleTop;
                    height = _rectangleBottom - _rectangleTop;
                }
                else
                {
                    top = _rectangleBottom;
                    height = _rectangleTop - _rectangleBottom;
                }
                return new Rect(left, top, width, height);
            }
        }
        #endregion
        /// <summary>
        /// 创建个默认大小的箱体线
        /// </summary>
        public GraphicsNewBoxLine() : this(0, 0, 0, 0) { }

        /// <summary>
        /// Edges are in chart pixel coordinates. The parameterless overload passes all zeros, which
        /// Contains reports as unplaced. Style defaults are copied from the shared box-line
        /// settings after the key points are built.
        /// </summary>
        public GraphicsNewBoxLine(double left, double top, double right, double bottom)
        {
            _rectangleLeft = left;
            _rectangleTop = top;
            _rectangleRight = right;
            _rectangleBottom = bottom;
            _lineStart = new Point(left, top);
            _lineEnd = new Point(right, bottom);
            ReloadKeyPointsList();

            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.NewBoxLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.NewBoxLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.NewBoxLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.NewBoxLine.DashLineType;

            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.NewBoxLine.BackgroundBrushKey;
            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.NewBoxLine.BackgroundOpacity;
            BackgroundVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.NewBoxLine.BackgroundVisible;
        }
        /// <summary>
        /// 画自己
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {
            var rcPlot = ChartFunction.GetPlotArea();
            var left = _rectangleLeft;
            var right = _rectangleRight;
            // Only the local copies are swapped. The stored edges keep their order, so handle 1
            // stays on the side where it was placed.
            if (_rectangleLeft > _rectangleRight)
            {
                left = _rectangleRight;
                right = _rectangleLeft;
            }

            // Returning here skips everything below, base.Draw included, when the box lies wholly
            // left or right of the plot area. The vertical position is not checked.
            if (left > rcPlot.Right || right < rcPlot.Left)
            {
                return;
            }

            // Set only once the box is past the visibility check. GraphicsOwnerVisual resets the
            // flag to false before calling Draw, so it stays false for boxes skipped above.
            Shareable = true;
            var digit = ChartFunction.GetDigit();
            Brush _notationBrush = GetBrush();
            Pen drawPen = GetPen();

            Brush _fillBrush = null;
            // With no fill brush, DrawRectangle draws only the outline.
            if (BackgroundVisible && !string.IsNullOrEmpty(BackgroundBrushKey))
            {
                _fillBrush = SolidColorBrushes.MakeOpacityBrush(BackgroundBrushKey, BackgroundOpacity);
            }

            var sb = new StringBuilder();

            if (ChartFunction.IsCandle())
            {
                // Bar count across the box is the pixel width over the per-bar step, rounded to
                // nearest, plus one so that both end bars count. Example: width 50, interval 2 and
                // bar width 8 give (int)(5 + 0.5) + 1 = 6. The raw edges serve here because the
                // absolute value makes their order irrelevant.
                var diff = Math.Abs(_rectangleRight - _rectangleLeft);
                var ratio = ChartFunction.GetStickInterval() + ChartFunction.GetStickWidth();
                var num = (int)(diff / ratio + 0.5) + 1;
                sb.Append("K线数：" + num.ToString());
                // Price statistics are computed only on the main chart. A deputy chart shows just
                // the bar count and keeps the top and bottom it already has.
                if (!ChartFunction.IsDeputyChart)
                {
                    var candleData = ChartFunction.GetAllCandleCacheData();

                    //计算 区间股票的统计数据
                    if (candleData != null)
                    {
                        var allDateTimes = candleData.GetTimes();
                        //第一个K线图所在的时间
                        var firstKLineTime = ChartFunction.GetDateTimeByIndex(0);
                        // The first visible bar's time and x position anchor the conversion from
                        // pixel x to a cache index in GetPointIndex.
                        var firstKLineMx = ChartFunction.GetMouseXByIndex(0);
                        var kLineSpace = GetSingleKLineSpace();
                        var _startIndex = GetPointIndex(left, allDateTimes, firstKLineTime, firstKLineMx, kLineSpace);
                        var _endIndex = GetPointIndex(right, allDateTimes, firstKLineTime, firstKLineMx, kLineSpace);
                        // A negative index on either side skips the statistics and leaves the
                        // label with only the bar count.
                        if (_startIndex>-1&&_endIndex>-1)
                        {
                            var data = GetIntervalStatisticData(false, _startIndex, _endIndex);
                            if (data != null)
                            {
                                sb.Append(" 最高价/最低价：");
                                sb.Append(double.IsNaN(data.HighPrice) ? "--" : data.HighPrice.ToString());
                                sb.Append("/");
                                sb.Append(double.IsNaN(data.LowPrice) ? "--" : data.LowPrice.ToString());
                                sb.Append(" 振幅：");
                                sb.Append(double.IsNaN(data.Amplitude) ? "--" : data.Amplitude.ToString("F2"));
                                sb.Append("%");
                                sb.Append(" 均价：");
                                sb.Append(double.IsNaN(data.AveragePrice) ? "--" : data.AveragePrice.ToString(digit));
                                // Moves the stored top edge to the pixel height of the highest
                                // price, so the state changes during Draw. The rectangle drawn
                                // below and later handle positions use the new value. A NaN result
                                // leaves the edge as it was.
                                var _top = ChartFunction.GetMouseYbyYValue(data.HighPrice);
                                if (!double.IsNaN(_top))
                                {
                                    _rectangleTop = _top;
                                }
                                var _bottom = ChartFunction.GetMouseYbyYValue(data.LowPrice);
                                if (!double.IsNaN(_bottom))
                                {
                                    _rectangleBottom = _bottom;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                //获取开始结束时间
                var startDateTime = ChartFunction.GetDatetimeByMouseX(left);
                var endDateTime = ChartFunction.GetDatetimeByMouseX(right);
                var diff = endDateTime - startDateTime;
                var days = diff.Days;
                var hours = diff.Hours;
                var minutes = diff.Minutes;
                var seconds = diff.Seconds;
                // One minute is added before carrying into hours and days, so the end minute
                // counts too. Example: 0 days 23 h 59 min becomes 60 min, which carries to 24 h
                // and then to 1 day 0 h, printed as 1天. Seconds are taken from the span as they
                // are and never carry.
                minutes = minutes + 1;
                hours += minutes / 60;
                minutes %= 60;
                days += hours / 24;
                hours %= 24;

                if (days > 0)
                {
                    sb.Append(days.ToString() + "天");
                }

                if (hours > 0)
                {
                    sb.Append(hours.ToString() + "小时");
                }

                if (minutes > 0)
                {
                    sb.Append(minutes.ToString() + "分");
                }

                if (seconds > 0)
                {
                    sb.Append(seconds.ToString() + "秒");
                }

                if (!ChartFunction.IsDeputyChart)
                {
                    // Indices come from the two edge times. GetStockTrendData clamps a negative
                    // start to 0 and an end past the data to the last point.
                    var beginIndex = ChartFunction.GetIndexByDatetime(startDateTime);
                    var endIndex = ChartFunction.GetIndexByDatetime(endDateTime);

                    var data = GetIntervalStatisticData(true, beginIndex, endIndex);
                    if (data != null)
                    {
                        sb.Append(" 最高价/最低价：");
                        sb.Append(double.IsNaN(data.HighPrice) ? "--" : data.HighPrice.ToString());
                        sb.Append("/");
                        sb.Append(double.IsNaN(data.LowPrice) ? "--" : data.LowPrice.ToString());
                        sb.Append(" 振幅：");
                        sb.Append(double.IsNaN(data.Amplitude) ? "--" : data.Amplitude.ToString("F2"));
                        sb.Append("%");
                        sb.Append(" 均价：");
                        sb.Append(double.IsNaN(data.AveragePrice) ? "--" : data.AveragePrice.ToString(digit));
                        var _top = ChartFunction.GetMouseYbyYValue(data.HighPrice);
                        if (!double.IsNaN(_top))
                        {
                            _rectangleTop = _top;
                        }
                        var _bottom = ChartFunction.GetMouseYbyYValue(data.LowPrice);
                        if (!double.IsNaN(_bottom))
                        {
                            _rectangleBottom = _bottom;
                        }
                    }
                }
            }

            // TargetRectangle is read after the top and bottom edges may have been moved above, so
            // the drawn box matches the printed high and low.
            drawingContext.DrawRectangle(_fillBrush, drawPen, PixelAligned(TargetRectangle));
            var txt = HelperFunctions.GetFormattedText(sb.ToString(), Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.F1], Weldalio.UI.Theme.Fonts[Weldalio.UI.FontKeys.Small]);

            //数量数据显示在箱体下边距8像素处，如果显示范围,则显示在箱体上边距8像素处（=底部剩余空间不足>=其上部剩余空间），如果依然不够就直接显示在箱体下边距内部
            var txtBottom = TargetRectangle.Bottom + 8;
            var plotBottom = rcPlot.Bottom;
            if (txtBottom + txt.Height + 8 > plotBottom)//超出底线后开始向箱体内查找信息显示区域
            {
                //箱体上边距外部显示
                txtBottom = TargetRectangle.Top - txt.Height - 8;
                if (txtBottom < rcPlot.Top)
                {
                    //箱体下边距内部显示
                    txtBottom = TargetRectangle.Bottom - txt.Height - 8;
                }
            }
            // The label starts 3 px right of the ordered left edge. Its backdrop reaches 3 px past
            // the text on the left and right, 1 px above it and 2 px below it.
            var txtPoint = new Point(left + 3, txtBottom);
            var rect = new Rect(
                new Point(txtPoint.X - 3, txtPoint.Y - 1),
                new Point(txtPoint.X + txt.Width + 3, txtPoint.Y + txt.Height + 2));

            // The backdrop is filled with the line's brush and has no outline, and the text is
            // drawn over it.
            drawingContext.DrawRoundedRectangle(_notationBrush, null, rect, 2, 2);
            drawingContext.DrawText(txt, txtPoint);

            if (SettingKeyPoints)
            {
                // Handle numbers sit near the raw corners rather than the ordered box, so when the
                // edges are reversed each label follows its own side.
                DrawKeyPointIndex(drawingContext, 1, new Point(_rectangleLeft - 18, _rectangleTop + 10), _notationBrush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_rectangleRight - 5, _rectangleBottom - 30), _notationBrush);
            }

            base.Draw(drawingContext);
        }

        #region 交互达到动态作图参数设置
        /// <summary>
        /// 关键点数量
        /// </summary>
        public override int HandleCount
        {
            // Only two handles are reported, though MoveHandleTo and GetHandleCursor also accept
            // handle 5.
            get { return 2; }
        }
        /// <summary>
        /// 锚点样式
        /// </summary>
        /// <param name="handleNumber"></param>
        /// <returns></returns>
        public override AnchorPointModel GetHandle(int handleNumber)
        {
            // Both handles sit at the vertical middle of their side, and dragging one moves only
            // that side horizontally.
            double x = _rectangleLeft;
            // Any handle number other than 1 or 2 falls back to the top-left corner.
            double y = _rectangleTop;
            if (handleNumber.Equals(1))
            {
                x = _rectangleLeft;
                y = _rectangleTop + (_rectangleBottom - _rectangleTop) / 2.0;
            }
            else if (handleNumber.Equals(2))
            {
                x = _rectangleRight;
                y = _rectangleTop + (_rectangleBottom - _rectangleTop) / 2.0;
            }

            AnchorPoint.Point = new Point(x, y);

            return AnchorPoint;
        }

        public override Cursor GetHandleCursor(int handleNumber)
        {
            switch (handleNumber)
            {
                case 1:
                case 2:
                // Handle 5 is treated like handle 2 here.
                case 5:
                    return Cursors.SizeWE;
                default:
                    return HelperFunctions.DefaultCursor;
            }
        }

        public override bool Contains(Point point)
        {
            // A box whose top-left corner is still at (0, 0), such as one from the parameterless
            // constructor, never reports a hit.
            if (_lineStart.X == 0 && _lineStart.Y == 0)
            {
                return false;
            }

            // A selected box is hit anywhere inside it, so it can be dragged by its interior. An
            // unselected box is hit only within LineHitTestWidth of its outline.
            if (IsSelected)
            {
                return TargetRectangle.Contains(point);
            }

            var rect = new RectangleGeometry(TargetRectangle);
            return rect.StrokeContains(Weldalio.UI.Theme.Pens.MakePen(Weldalio.UI.BrushKeys.Gray1, LineHitTestWidth, null), point);
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            point = FixMousePoint(point, true);
            // Handles 1 and 2 move only their side horizontally, and on the main chart Draw sets
            // the top and bottom from the data. Handle 5 also sets the bottom edge.
            switch (handleNumber)
            {
                case 1:
                    _rectangleLeft = point.X;
                    break;

                case 2:
                    _rectangleRight = point.X;
                    break;

                case 5:
                    _rectangleRight = point.X;
                    _rectangleBottom = point.Y;
                    break;
            }
            // Keeps KeyPoints in step with the edited edges.
            ReloadKeyPointsList();
        }

        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            // Nothing moves unless the box is selected and CanMove accepts the horizontal shift of
            // both side edges. The vertical shift is not checked.
            if (!CanMove(new List<double>() { _rectangleLeft, _rectangleRight }, deltaX, true) || !IsSelected)
            {
                return;
            }

            // All four edges shift together, so the box keeps its size. On the main chart the next
            // Draw may move the top and bottom back onto the data.
            _rectangleLeft += deltaX;
            _rectangleRight += deltaX;
            _rectangleTop += deltaY;
            _rectangleBottom += deltaY;
            ReloadKeyPointsList();
        }

        public override void ReloadKeyPointsList()
        {
            // KeyPoints[0] holds the raw top-left corner and KeyPoints[1] the raw bottom-right,
            // the order in which ReSetKeyPoints reads them back.
            KeyPoints.Clear();
            _lineStart = new Point(_rectangleLeft, _rectangleTop);
            _lineEnd = new Point(_rectangleRight, _rectangleBottom);
            KeyPoints.Add(_lineStart);
            KeyPoints.Add(_lineEnd);
        }

        public override bool ReSetKeyPoints()
        {
            // With one key point only the start corner is restored and the stored end corner is
            // reused. For cross-period lines that corner first goes through FixMousePoint, unless
            // either of its coordinates is -1. The list is then rebuilt to two points.
            if (KeyPoints.Count == 1)
            {
                _lineStart = KeyPoints[0];
                if (IsCrossPeriodLine)
                {
                    if (_lineEnd.X != -1 && _lineEnd.Y != -1)
                    {
                        _lineEnd = FixMousePoint(_lineEnd, true);
                    }
                }
                _rectangleLeft = _lineStart.X;
                _rectangleTop = _lineStart.Y;

                _rectangleRight = _lineEnd.X;
                _rectangleBottom = _lineEnd.Y;

                ReloadKeyPointsList();
                return true;
            }
            else if (KeyPoints.Count == 2)
            {
                // Both corners come straight from the list, which already matches the new edges,
                // so no reload follows.
                _lineStart = KeyPoints[0];
                _lineEnd = KeyPoints[1];
                _rectangleLeft = _lineStart.X;
                _rectangleTop = _lineStart.Y;

                _rectangleRight = _lineEnd.X;
                _rectangleBottom = _lineEnd.Y;

                return true;
            }

            // Any other count leaves the box unchanged and reports false.
            return false;
        }
        #endregion
        /// <summary>
        /// Converts a pixel x to a cache index by counting bar steps back from the first visible
        /// bar, whose position in allDateTimes BinarySearch finds. The step count is truncated
        /// toward zero. Example: first bar at index 100 and x 500 with step 10: x 470 gives (500 -
        /// 470) / 10 = 3 and index 97, while x 505 gives -0.5, truncated to 0, and index 100.
        /// </summary>
        private int GetPointIndex(double x, List<DateTime> allDateTimes,DateTime firstTime,double firstPtX,double kLineSpace)
        {
            var pointIndex2 = allDateTimes.BinarySearch(firstTime);
            var kLineSpaceCount = (firstPtX - x) / kLineSpace;
            int _endIndex = pointIndex2 - (int)kLineSpaceCount;
            return _endIndex;
        }
        /// <summary>
        /// The trend path returns null when its cache is missing. The candle path passes the cache
        /// on unchecked, since Draw calls it only after finding the candle cache non-null.
        /// </summary>
        private NewBoxLineDataModel GetIntervalStatisticData(bool isTrend, int leftIndex, int rightIndex)
        {
            NewBoxLineDataModel data;

            if (isTrend)
            {
                var trend_data = ChartFunction.GetCachedTrendRepliedData();
                if (trend_data != null)
                {
                    data = GetStockTrendData(trend_data, leftIndex, rightIndex);
                    return data;
                }
            }
            else
            {
                var kline_data = ChartFunction.GetAllCandleCacheData();
                data = GetStockCandleData(kline_data, leftIndex, rightIndex);
                return data;
            }

            return null;
        }

        /// <summary>
        /// Scans the trend cache's latest price from the start index to the end index for high, low
        /// and start price. NaN prices are left out of the high and low.
        /// </summary>
        private NewBoxLineDataModel GetStockTrendData(Weldalio.DrawLineLib.Interfaces.ITrendCacheData cachedData, int startIndex, int endIndex)
        {
            var data = new NewBoxLineDataModel();
            var _highest = double.NaN;
            var _lowest = double.NaN;

            // A negative start becomes 0, an empty cache returns an empty model, and an end past
            // the data becomes the last point. If start then lies after end, the loop does not run
            // and high and low stay NaN.
            if (startIndex < 0)
                startIndex = 0;

            if (cachedData.Totoal <= 0)
                return data;

            if (cachedData.Totoal > 0 && endIndex >= cachedData.Totoal)
                endIndex = cachedData.Totoal - 1;

            for (int seri = startIndex; seri <= endIndex; ++seri)
            {
                if (seri < cachedData.Totoal)
                {
                    var kvs = cachedData.GetCacheValueData(seri);
                    kvs.Item2.TryGetValue(Weldalio.Core.QuoteFields.latest, out var price);
                    var _lastPrice = price.ValueAsDouble();

                    if (!double.IsNaN(_lastPrice))
                    {
                        _highest = double.IsNaN(_highest) ? _lastPrice : Math.Max(_lastPrice, _highest);
                        _lowest = double.IsNaN(_lowest) ? _lastPrice : Math.Min(_lastPrice, _lowest);
                    }

                    // StartPrice is the first point's latest price even when it is NaN, which then
                    // makes the amplitude NaN.
                    if (seri == startIndex)
                        data.StartPrice = _lastPrice;
                }
            }

            // Volume and amount are read from the end index because the cache holds running
            // totals. The interval's figure is the end value minus the value before the start.
            var getkv = cachedData.GetCacheValueData(endIndex);
            getkv.Item2.TryGetValue(Weldalio.Core.QuoteFields.transaction_volume, out var v1);
            var v = v1.ValueAsDouble();
            getkv.Item2.TryGetValue(Weldalio.Core.QuoteFields.transaction_amount, out var v2);
            var a = v2.ValueAsDouble();

            // Average price is computed only for Shanghai and Shenzhen A-share securities. Other
            // markets get NaN, which the label shows as --.
            if (ChartFunction.CurrentSecurity.Market.IsOneOf(new[] { Weldalio.DataModel.Business.Markets.ShanghaiStockA, Weldalio.DataModel.Business.Markets.ShenzhenStockA }))
            {
                // Starting from the first point, the running totals at the end index are already
                // the totals for the interval.
                if (startIndex == 0)
                {
                    data.AveragePrice = v > 0 ? a / v : double.NaN;
                }
                else
                {
                    // Math.Min keeps the lookup within the end index when the start lies past it.
                    // Example: totals at the end of v = 1000, a = 10000 and just before the start
                    // of v = 600, a = 5800 give (10000 - 5800) / (1000 - 600) = 10.5.
                    var prevkv = cachedData.GetCacheValueData(Math.Min(startIndex - 1, endIndex));
                    prevkv.Item2.TryGetValue(Weldalio.Core.QuoteFields.transaction_volume, out var v11);
                    var v1v = v11.ValueAsDouble();
                    prevkv.Item2.TryGetValue(Weldalio.Core.QuoteFields.transaction_amount, out var v21);
                    var a1 = v21.ValueAsDouble();

                    data.AveragePrice = (v - v1v) > 0 ? (a - a1) / (v - v1v) : double.NaN;
                }
            }
            else
            {
                data.AveragePrice = double.NaN;
            }

            data.HighPrice = _highest;
            data.LowPrice = _lowest;
            // Amplitude is the high-low range as a percentage of the start price: high 11, low 9
            // and start 10 give 20. A start price that is zero, negative or NaN gives NaN.
            data.Amplitude = data.StartPrice > 0 ? (data.HighPrice - data.LowPrice) / data.StartPrice * 100 : double.NaN;

            return data;
        }

        /// <summary>
        /// Aggregates candles between the two indices. High and low come from each bar's own high
        /// and low, volume and amount are summed bar by bar, and StartPrice comes from the close
        /// before the range.
        /// </summary>
        private NewBoxLineDataModel GetStockCandleData(ICandleCacheData cachedData, int startIndex, int endIndex)
        {
            var timeList = cachedData.GetTimes();

            var data = new NewBoxLineDataModel();
            var _totalAmount = 0d;
            var _totalVolume = 0d;
            var _highest = double.NaN;
            var _lowest = double.NaN;

            var _upNum = 0d;
            var _downNum = 0d;
            var _normalNum = 0d;

            // Indices are clamped the same way as in GetStockTrendData, and a cache with no times
            // returns an empty model.
            if (startIndex < 0)
                startIndex = 0;

            if (timeList.Count <= 0)
                return data;

            if (timeList.Count > 0 && endIndex >= timeList.Count)
                endIndex = timeList.Count - 1;

            for (int seri = startIndex; seri <= endIndex; ++seri)
            {
                if (seri < timeList.Count)
                {
                    var _time = timeList[seri];
                    // A bar whose price lookup fails adds nothing to any statistic.
                    var b = cachedData.GetKlineData(_time, out var _highPrice, out var _openPrice, out var _lowPrice, out double _endPrice);
                    if (b)
                    {
                        b = cachedData.GetKlineData(_time, Weldalio.Core.QuoteFields.transaction_volume, out double _volume);
                        b = cachedData.GetKlineData(_time, Weldalio.Core.QuoteFields.transaction_amount, out double _amount);

                        if (!double.IsNaN(_highPrice) && !double.IsNaN(_lowPrice))
                        {
                            _highest = double.IsNaN(_highest) ? _highPrice : Math.Max(_highPrice, _highest);
                            _lowest = double.IsNaN(_lowest) ? _lowPrice : Math.Min(_lowPrice, _lowest);
                        }

                        if (_endPrice.Equals(_openPrice))
                            _normalNum++;
                        else if (_endPrice > _openPrice)
                            _upNum++;
                        else
                            _downNum++;

                        // A NaN volume or amount leaves the sums unchanged.
                        if (!double.IsNaN(_volume))
                        {
                            _totalVolume += _volume;
                        }
                        if (!double.IsNaN(_amount))
                        {
                            _totalAmount += _amount;
                        }

                        // The start price is the previous bar's close when one exists, and
                        // otherwise the first bar's prev_close field. If that read fails, the
                        // bar's own close or open is used instead.
                        if (seri == startIndex)
                        {
                            //避开起始点
                            if (startIndex > 0)
                            {
                                var _preTime = timeList[startIndex - 1];

                                if (cachedData.GetKlineData(_preTime, Weldalio.Core.QuoteFields.close, out double _preEndPrice))
                                {
                                    data.StartPrice = _preEndPrice;
                                }
                                else
                                {
                                    data.StartPrice = _endPrice;
                                }
                            }
                            else
                            {
                                if (cachedData.GetKlineData(_time, Weldalio.Core.QuoteFields.prev_close, out double _prevEndPrice))
                                {
                                    data.StartPrice = _prevEndPrice;
                                }
                                else
                                {
                                    data.StartPrice = _openPrice;
                                }
                            }
                        }
                    }
                }
            }

            //数量为数据的总和
            data.AveragePrice = _totalVolume > 0 ? _totalAmount / _totalVolume : double.NaN;
            // The average set above is total amount over total volume. Example: bars with amounts
            // 2000 and 3000 and volumes 100 and 150 give 5000 / 250 = 20.
            data.HighPrice = _highest;
            data.LowPrice = _lowest;
            data.Amplitude = data.StartPrice > 0 ? (data.HighPrice - data.LowPrice) / data.StartPrice * 100 : double.NaN;

            return data;
        }
    }
}
