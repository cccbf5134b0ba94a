/*
 * Draws a rectangle over a stretch of the chart and labels it with statistics for the bars or
 * trend points it covers. The box is kept as four raw edges that may be inverted. TargetRectangle
 * puts them in order for drawing and hit testing, and two key points mirror the top-left and
 * bottom-right corners. Each Draw call turns the box's horizontal edges into data indexes and asks
 * GetIntervalStatisticData for high, low, amplitude and average price. It then moves the top and
 * bottom edges to the screen positions of that high and low. Handle moves, whole drags and
 * ReSetKeyPoints all rewrite the edges and keep the key point list in step.
 */
using Flight.Sdk;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.DrawLineTool {
    class GraphicsNewBoxLine : GraphicsBase {
        public override int ID { get; } = 97;
        public override string Name { get; } = "箱体线";
        /// <summary>
        /// Raw edges as last set by the constructor, a handle move, a drag or Draw's snapping. Left
        /// may exceed right and top may exceed bottom, so code that needs an ordered box goes
        /// through TargetRectangle.
        /// </summary>
        private double _rectangleLeft;
        private double _rectangleTop;
        private double _rectangleRight;
        private double _rectangleBottom;
        /// <summary>
        /// Corner copies rebuilt by ReloadKeyPointsList and read by ReSetKeyPoints; Contains treats
        /// a start at (0, 0) as a box that has not been placed.
        /// </summary>
        private Point _lineStart;
        private Point _lineEnd;
        /// <summary>
        /// Orders each pair of edges so width and height are never negative; for example left 200
        /// and right 120 give X 120 and width 80.
        /// </summary>
        public Rect TargetRectangle {
            get {
                double x;
                double w;
                if (_rectangleLeft <= _rectangleRight) {
                    x = _rectangleLeft;
                    w = _rectangleRight - _rectangleLeft;
                }
                else {
                    x = _rectangleRight;
                    w = _rectangleLeft - _rectangleRight;
                }
                double y;
                double h;
                if (_rectangleTop <= _rectangleBottom) {
                    y = _rectangleTop;
                    h = _rectangleBottom - _rectangleTop;
                }
                else {
                    y = _rectangleBottom;
                    h = _rectangleTop - _rectangleBottom;
                }
                return new Rect(x, y, w, h);
            }
        }
        /// <summary>
        /// All edges start at zero, so Contains returns false until the corners are set.
        /// </summary>
        public GraphicsNewBoxLine() : this(0, 0, 0, 0) {
        }

        public GraphicsNewBoxLine(double left, double top, double right, double bottom) {
            _rectangleLeft = left;
            _rectangleTop = top;
            _rectangleRight = right;
            _rectangleBottom = bottom;
            _lineStart = new Point(left, top);
            _lineEnd = new Point(right, bottom);

            // Fills KeyPoints with the two corners before the shared style defaults for this shape
            // are applied.
            ReloadKeyPointsList();

            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.NewBoxLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.NewBoxLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.NewBoxLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.NewBoxLine.DashLineType;

            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.NewBoxLine.BackgroundBrushKey;
            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.NewBoxLine.BackgroundOpacity;
            BackgroundVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.NewBoxLine.BackgroundVisible;
        }
        public override void Draw(DrawingContext drawingContext) {
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            double leftX = _rectangleLeft;
            double rightX = _rectangleRight;
            // Orders the horizontal edges locally, so the visibility test and the index lookups
            // below also work on a box dragged right to left.
            if (_rectangleLeft > _rectangleRight) {
                leftX = _rectangleRight;
                rightX = _rectangleLeft;
            }

            // Skips all drawing, label included, when the box lies wholly left or right of the
            // plot area.
            if (leftX > plotArea.Right || rightX < plotArea.Left)
                return;

            // Format string used only for the average price; the other prices use the default
            // ToString.
            string digit = ChartFunction.GetDigit();

            Brush textBackBrush = GetBrush();
            Pen linePen = GetPen();
            Brush brush = null;
            // The fill is only built when the background is on and a brush key is set; otherwise
            // the rectangle is drawn as an outline.
            if (this.BackgroundVisible && !string.IsNullOrEmpty(this.BackgroundBrushKey)) {
                brush = Theme.SolidColorBrushes.MakeOpacityBrush(this.BackgroundBrushKey, this.BackgroundOpacity);
            }
            StringBuilder sb = new StringBuilder();
            if (ChartFunction.IsCandle()) {
                // Bar count is the width in bar steps, rounded to nearest, plus one so both edge
                // bars count. Width 95 with interval 2 and stick width 8 gives 95 / 10 + 0.5 = 10,
                // so 11 bars.
                double width = Math.Abs(_rectangleRight - _rectangleLeft);
                double unit = ChartFunction.GetStickInterval() + ChartFunction.GetStickWidth();
                int estimateIndex = (int)((width / unit) + 0.5) + 1;
                sb.Append("K线数：" + estimateIndex.ToString());
                // Statistics are only gathered on the main chart; a deputy chart shows just the
                // count.
                if (!ChartFunction.IsDeputyChart) {
                    var candleCache = ChartFunction.DataProvider.candleDataCollection.GetAllCandleCacheData();
                    if (candleCache != null) {
                        var dateTimeCache = candleCache.Keys.ToList();
                        // Index 0's time and X position anchor the pixel-to-index conversion in
                        // GetPointIndex.
                        DateTime firstTime = ChartFunction.GetDateTimeByIndex(0);
                        double pointFirstX = ChartFunction.GetMouseXByIndex(0);
                        double kLineSpace = GetSingleKLineSpace();
                        int leftIndex = GetPointIndex(leftX, dateTimeCache, firstTime, pointFirstX, kLineSpace);
                        int rightIndex = GetPointIndex(rightX, dateTimeCache, firstTime, pointFirstX, kLineSpace);
                        // A negative index from either edge skips the statistics and leaves only
                        // the bar count in the label.
                        if (leftIndex > -1 && rightIndex > -1) {
                            NewBoxLineDataModel newBoxLineDataModel = GetIntervalStatisticData(false, leftIndex, rightIndex);
                            if (newBoxLineDataModel != null) {
                                sb.Append(" 最高价/最低价：");
                                sb.Append(double.IsNaN(newBoxLineDataModel.HighPrice) ? "--" : newBoxLineDataModel.HighPrice.ToString());
                                sb.Append("/");
                                sb.Append(double.IsNaN(newBoxLineDataModel.LowPrice) ? "--" : newBoxLineDataModel.LowPrice.ToString());
                                sb.Append(" 振幅：");
                                sb.Append(double.IsNaN(newBoxLineDataModel.Amplitude) ? "--" : newBoxLineDataModel.Amplitude.ToString("F2"));
                                sb.Append("%");
                                sb.Append(" 均价：");
                                sb.Append(double.IsNaN(newBoxLineDataModel.AveragePrice) ? "--" : newBoxLineDataModel.AveragePrice.ToString(digit));

                                // Snaps the box to the data: the top edge moves to the Y of the
                                // highest price and the bottom to the lowest, each only when the
                                // conversion yields a number. The vertical extent therefore
                                // follows the data on every redraw.
                                double mouseY;
                                ChartFunction.GetMouseYbyYValue(newBoxLineDataModel.HighPrice, out mouseY);
                                if (!double.IsNaN(mouseY)) {
                                    _rectangleTop = mouseY;
                                }
                                ChartFunction.GetMouseYbyYValue(newBoxLineDataModel.LowPrice, out mouseY);
                                if (!double.IsNaN(mouseY)) {
                                    _rectangleBottom = mouseY;
                                }
                            }
                        }
                    }
                }
            }
            else {
                // For trend data the edges become times, and the label shows the span as days,
                // hours, minutes and seconds, leaving out zero parts.
                DateTime start = ChartFunction.DataProvider.CurDataCollection.XAxisDataHandler.GetDatetimeByMouseX(leftX);
                DateTime end = ChartFunction.DataProvider.CurDataCollection.XAxisDataHandler.GetDatetimeByMouseX(rightX);
                TimeSpan timeSpan = end - start;
                int day = timeSpan.Days;
                int hour = timeSpan.Hours;
                int minute = timeSpan.Minutes;
                int second = timeSpan.Seconds;
                // One is added to the minute part before the checks, so a span of 0 minutes and 30
                // seconds is shown as 1 minute and 30 seconds.
                minute = minute + 1;
                if (day > 0) {
                    sb.Append(day.ToString() + "天");
                }
                if (hour > 0) {
                    sb.Append(hour.ToString() + "小时");
                }
                if (minute > 0) {
                    sb.Append(minute.ToString() + "分");
                }
                if (second > 0) {
                    sb.Append(second.ToString() + "秒");
                }
                if (!ChartFunction.IsDeputyChart) {
                    // Trend indexes come from the edge times, not from pixel offsets as in the
                    // candle branch.
                    int start_index = ChartFunction.GetIndexByDatetime(start);
                    int end_index = ChartFunction.GetIndexByDatetime(end);
                    NewBoxLineDataModel newBoxLineDataModel = GetIntervalStatisticData(true, start_index, end_index);
                    if (newBoxLineDataModel != null) {
                        sb.Append(" 最高价/最低价：");
                        sb.Append(double.IsNaN(newBoxLineDataModel.HighPrice) ? "--" : newBoxLineDataModel.HighPrice.ToString());
                        sb.Append("/");
                        sb.Append(double.IsNaN(newBoxLineDataModel.LowPrice) ? "--" : newBoxLineDataModel.LowPrice.ToString());
                        sb.Append(" 振幅：");
                        sb.Append(double.IsNaN(newBoxLineDataModel.Amplitude) ? "--" : newBoxLineDataModel.Amplitude.ToString("F2"));
                        sb.Append("%");
                        sb.Append(" 均价：");
                        sb.Append(double.IsNaN(newBoxLineDataModel.AveragePrice) ? "--" : newBoxLineDataModel.AveragePrice.ToString(digit));

                        double mouseY;
                        ChartFunction.GetMouseYbyYValue(newBoxLineDataModel.HighPrice, out mouseY);
                        if (!double.IsNaN(mouseY)) {
                            _rectangleTop = mouseY;
                        }
                        ChartFunction.GetMouseYbyYValue(newBoxLineDataModel.LowPrice, out mouseY);
                        if (!double.IsNaN(mouseY)) {
                            _rectangleBottom = mouseY;
                        }
                    }
                }
            }
            // TargetRectangle is read after the snapping above, so the outline uses the updated
            // top and bottom.
            drawingContext.DrawRectangle(brush, linePen, TargetRectangle);

            FormattedText formattedText = ChartHelpers.GetFormattedText(sb.ToString(), Theme.Brushes[BrushKeys.F1], Theme.Fonts[FontKeys.Small]);
            double height = formattedText.Height;
            // The label goes 8 pixels below the box. If it would cross the plot's bottom it moves
            // 8 pixels above the top, and if that crosses the plot's top it sits inside the box
            // just above the bottom edge. With bottom 400, text height 14 and plot bottom 410, 408
            // + 14 + 8 = 430 overflows, so the label moves above the top.
            double leftTextPointY = _rectangleBottom + 8;
            double outBottom = plotArea.Bottom;
            if (leftTextPointY + height + 8 > outBottom) {
                leftTextPointY = _rectangleTop - height - 8;
                if (leftTextPointY < plotArea.Top)
                    leftTextPointY = _rectangleBottom - height - 8;
            }
            Point point = new Point(leftX + 3, leftTextPointY);
            // The label background is padded 3 pixels left and right, 1 above and 2 below the
            // text.
            Rect rect = new Rect(new Point(point.X - 3, point.Y - 1), new Point(point.X + formattedText.Width + 3, point.Y + height + 2));
            drawingContext.DrawRoundedRectangle(textBackBrush, null, rect, 2, 2);
            drawingContext.DrawText(formattedText, point);
            // While key points are being set, numbers 1 and 2 are drawn next to the first and
            // second corners.
            if (SettingKeyPoints) {
                DrawKeyPointIndex(drawingContext, 1, new Point(_rectangleLeft - 18, _rectangleTop + 10), textBackBrush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_rectangleRight - 5, _rectangleBottom - 30), textBackBrush);
            }
            base.Draw(drawingContext);
        }

        public override int HandleCount {
            get {
                return 2;
            }
        }
        /// <summary>
        /// Handle 1 sits at the middle of the left edge and handle 2 at the middle of the right
        /// edge; any other number gives the top-left corner. The shared AnchorPoint instance is
        /// updated and returned.
        /// </summary>
        public override AnchorPointModel GetHandle(int handleNumber) {
            double x = _rectangleLeft;
            double y = _rectangleTop;
            if (handleNumber.Equals(1)) {
                x = _rectangleLeft;
                y = _rectangleTop + (_rectangleBottom - _rectangleTop) / 2;
            }
            else if (handleNumber.Equals(2)) {
                x = _rectangleRight;
                y = _rectangleTop + (_rectangleBottom - _rectangleTop) / 2;
            }
            AnchorPoint.Point = new Point(x, y);
            return AnchorPoint;
        }

        /// <summary>
        /// Handle 5 is treated like handle 2, here and in MoveHandleTo.
        /// </summary>
        public override Cursor GetHandleCursor(int handleNumber) {
            switch (handleNumber) {
                case 1:
                case 2:
                case 5:
                    return Cursors.SizeWE;
                default:
                    return HelperFunctions.DefaultCursor;
            }
        }
        public override bool Contains(Point point) {
            // A box still at the origin, as after the parameterless constructor, never hits.
            if (_lineStart.X == 0 && _lineStart.Y == 0) {
                return false;
            }
            // A selected box hits anywhere inside; an unselected one hits only within
            // LineHitTestWidth of its border.
            if (this.IsSelected) {
                return TargetRectangle.Contains(point);
            }
            else {
                RectangleGeometry rg = new RectangleGeometry(this.TargetRectangle);
                return rg.StrokeContains(Theme.Pens.MakePen(BrushKeys.Gray1, LineHitTestWidth), point);
            }
        }

        /// <summary>
        /// Handle 1 moves the top-left corner and handles 2 and 5 move the bottom-right one, both
        /// coordinates at once. Other numbers change no edge but still rebuild the key points.
        /// </summary>
        public override void MoveHandleTo(Point point, int handleNumber) {
            point = FixMousePoint(point, true);
            switch (handleNumber) {
                case 1:
                    _rectangleLeft = point.X;
                    _rectangleTop = point.Y;
                    break;
                case 2:
                case 5:
                    _rectangleRight = point.X;
                    _rectangleBottom = point.Y;
                    break;
            }
            this.ReloadKeyPointsList();
        }

        public override void DragWholeDrawline(double deltaX, double deltaY) {
            // Only horizontal movement is checked with CanMove; vertical moves are not limited
            // here. Unselected boxes ignore drags.
            if (!CanMove(new List<double>() { _rectangleLeft, _rectangleRight }, deltaX, true) || !IsSelected) {
                return;
            }

            _rectangleLeft += deltaX;
            _rectangleRight += deltaX;
            _rectangleTop += deltaY;
            _rectangleBottom += deltaY;

            this.ReloadKeyPointsList();
        }
        public override void ReloadKeyPointsList() {
            // Rebuilds the list as exactly two points, start then end, from the current edges.
            KeyPoints.Clear();
            _lineStart = new Point(_rectangleLeft, _rectangleTop);
            _lineEnd = new Point(_rectangleRight, _rectangleBottom);
            KeyPoints.Add(_lineStart);
            KeyPoints.Add(_lineEnd);
        }
        public override bool ReSetKeyPoints() {
            // With one key point, only the start is taken from the list and the stored end is
            // kept. For a cross-period line, an end with neither coordinate at -1 is passed
            // through FixMousePoint first. ReloadKeyPointsList then restores the list to two
            // points.
            if (KeyPoints.Count == 1) {
                this._lineStart = KeyPoints[0];
                if (IsCrossPeriodLine && _lineEnd.X != -1 && _lineEnd.Y != -1) {
                    _lineEnd = FixMousePoint(_lineEnd, true);
                }
                _rectangleLeft = _lineStart.X;
                _rectangleTop = _lineStart.Y;
                _rectangleRight = _lineEnd.X;
                _rectangleBottom = _lineEnd.Y;
                this.ReloadKeyPointsList();
                return true;
            }
            else if (KeyPoints.Count == 2) {
                this._lineStart = KeyPoints[0];
                this._lineEnd = KeyPoints[1];
                _rectangleLeft = _lineStart.X;
                _rectangleTop = _lineStart.Y;
                _rectangleRight = _lineEnd.X;
                _rectangleBottom = _lineEnd.Y;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Converts an X pixel to a cache index by counting whole bar steps from the anchor at
        /// index 0. With anchor X 500, x 380 and step 10 the offset is 12, so the result is the
        /// anchor's position in the sorted time list minus 12. An x right of the anchor gives a
        /// negative offset and a larger index, and the cast truncates toward zero.
        /// </summary>
        private int GetPointIndex(double x, List<DateTime> allDateTimes, DateTime firstTime, double firstPtX, double kLineSpace) {
            int dateTimeIndex = allDateTimes.BinarySearch(firstTime);

            int index_offset = (int)((firstPtX - x) / kLineSpace);
            return dateTimeIndex - index_offset;
        }
        /// <summary>
        /// isTrend picks the trend reply cache, whose absence yields null, or else the candle
        /// cache.
        /// </summary>
        private NewBoxLineDataModel GetIntervalStatisticData(bool isTrend, int leftIndex, int rightIndex) {
            if (isTrend) {
                TrendReplyData cachedData = ChartFunction.DataProvider.trendDataCollection.GetCachedTrendRepliedData();
                if (cachedData == null) {
                    return null;
                }
                return GetStockTrendData(cachedData, leftIndex, rightIndex);
            }
            else {
                var cachedData = ChartFunction.DataProvider.candleDataCollection.GetAllCandleCacheData();
                return GetStockCandleData(cachedData, leftIndex, rightIndex);
            }
        }

        /// <summary>
        /// Scans trend points from startIndex to endIndex inclusive, after clamping the start to 0
        /// and the end to the last point.
        /// </summary>
        private NewBoxLineDataModel GetStockTrendData(TrendReplyData cachedData, int startIndex, int endIndex) {
            NewBoxLineDataModel data = new NewBoxLineDataModel();
            double mhigh = double.NaN;
            double mlow = double.NaN;
            if (startIndex < 0) {
                startIndex = 0;
            }
            // An empty cache returns a model with none of its values set.
            if (cachedData.data.Count <= 0) {
                return data;
            }
            else {
                if (cachedData.data.Count > 0) {
                    if (endIndex >= cachedData.data.Count) {
                        endIndex = cachedData.data.Count - 1;
                    }
                }

                double sum_vol_s, sum_vol_e;
                FieldValue field_token;

                double sum_amount_s, sum_amount_e;
                FieldValue field_amount;
                for (int i = startIndex; i <= endIndex; i++) {
                    if (i >= cachedData.data.Count) {
                        continue;
                    }

                    FieldValue field_value;
                    // High and low come from each point's latest price, skipping NaN. The value at
                    // startIndex becomes StartPrice even when it is NaN.
                    cachedData.data[i].field_values.TryGetValue(QuoteFields.latest, out field_value);
                    double val = field_value.ValueAsDouble();
                    if (!double.IsNaN(val)) {
                        mhigh = double.IsNaN(mhigh) ? val : Math.Max(val, mhigh);
                        mlow = double.IsNaN(mlow) ? val : Math.Min(val, mlow);
                    }

                    if (i == startIndex) {
                        data.StartPrice = val;
                    }
                }

                // 截止时点的总成交量
                TrendReplyDataItem item_end = cachedData.data[endIndex];
                // Volume and amount are read as running totals at the end point; the average price
                // uses their growth since the start point.
                item_end.field_values.TryGetValue(QuoteFields.transaction_volume, out field_token);
                sum_vol_e = field_token.ValueAsDouble();

                // 截止时点的总成交额
                item_end.field_values.TryGetValue(QuoteFields.transaction_amount, out field_amount);
                sum_amount_e = field_amount.ValueAsDouble();

                // Average price is only computed for home futures and Shanghai or Shenzhen A
                // shares; other markets get NaN.
                if (ChartFunction.CurrentSecurity.Market.IsHomeFutures() || ChartFunction.CurrentSecurity.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA)) {
                    if (startIndex == 0) {
                        data.AveragePrice = sum_vol_e > 0 ? (sum_amount_e / sum_vol_e / GetTradeUnit()) : double.NaN;
                    }
                    else {
                        // 起始时点的总成交量
                        TrendReplyDataItem item_start = cachedData.data[startIndex];
                        // Example: amount totals of 1,000,000 at the end and 400,000 at the start,
                        // volumes of 300 and 100, and trade unit 10 give 600,000 / 200 / 10 = 300.
                        // A volume change of zero or less gives NaN.
                        item_start.field_values.TryGetValue(QuoteFields.transaction_volume, out field_token);
                        sum_vol_s = field_token.ValueAsDouble();

                        // 起始时点的总成交额
                        item_start.field_values.TryGetValue(QuoteFields.transaction_amount, out field_amount);
                        sum_amount_s = field_amount.ValueAsDouble();

                        // Both branches divide by the trade unit; when the range starts at
                        // index 0 the end totals are used with no start totals taken off.
                        data.AveragePrice = (sum_vol_e - sum_vol_s) > 0 ? (sum_amount_e - sum_amount_s) / (sum_vol_e - sum_vol_s) / GetTradeUnit() : double.NaN;
                    }
                }
                else {
                    data.AveragePrice = double.NaN;
                }

                data.HighPrice = mhigh;
                data.LowPrice = mlow;
                // Amplitude is the high-low range as a percentage of the start price: high 12, low
                // 10 and start 10 give 20. A start price that is not positive, or is NaN, gives
                // NaN.
                data.Amplitude = (data.StartPrice > 0) ? (data.HighPrice - data.LowPrice) / data.StartPrice * 100 : double.NaN;

                return data;
            }
        }

        /// <summary>
        /// Same clamping and scan as GetStockTrendData, but over candles, summing each candle's own
        /// volume and amount instead of taking the difference of running totals.
        /// </summary>
        private NewBoxLineDataModel GetStockCandleData(SortedDictionary<DateTime, Dictionary<Field, FieldValue>> cachedData, int startIndex,
            int endIndex) {
            List<DateTime> candleTimes = cachedData.Keys.ToList();
            NewBoxLineDataModel data = new NewBoxLineDataModel();
            double sum_vol = 0;
            double sum_amount = 0;
            double mhigh = double.NaN;
            double mlow = double.NaN;
            double up_num = 0;
            double down_num = 0;
            double flat_num = 0;
            if (startIndex < 0) {
                startIndex = 0;
            }
            if (candleTimes.Count <= 0) {
                return data;
            }
            if (candleTimes.Count > 0) {
                if (endIndex >= candleTimes.Count) {
                    endIndex = candleTimes.Count - 1;
                }
            } 
            for (int i = startIndex; i <= endIndex; i++) {
                if (i >= candleTimes.Count) {
                    continue;
                }
                DateTime cur_time = candleTimes[i];
                // High, low, open and close must be present in every cached candle. Volume and
                // amount are optional and are left out of the sums when absent or NaN.
                if (cachedData.ContainsKey(cur_time)) {
                    Dictionary<Field, FieldValue> curData = cachedData[cur_time];
                    double highPrice = curData[QuoteFields.high].ValueAsDouble();
                    double lowPrice = curData[QuoteFields.low].ValueAsDouble();
                    double openPrice = curData[QuoteFields.open].ValueAsDouble();
                    double closePrice = curData[QuoteFields.close].ValueAsDouble();
                    double vol = double.NaN;
                    if (curData.ContainsKey(QuoteFields.transaction_volume)) {
                        vol = curData[QuoteFields.transaction_volume].ValueAsDouble();
                    }
                    double amount = double.NaN;
                    if (curData.ContainsKey(QuoteFields.transaction_amount)) {
                        amount = curData[QuoteFields.transaction_amount].ValueAsDouble();
                    }

                    // Candles with a NaN high or low are left out of the range.
                    if (!double.IsNaN(highPrice) && !double.IsNaN(lowPrice)) {
                        mhigh = double.IsNaN(mhigh) ? highPrice : Math.Max(highPrice, mhigh);
                        mlow = double.IsNaN(mlow) ? lowPrice : Math.Min(lowPrice, mlow);
                    }

                    if (closePrice.Equals(openPrice)) {
                        flat_num++;
                    }
                    else if (closePrice > openPrice) {
                        up_num++;
                    }
                    else {
                        down_num++;
                    }

                    if (!double.IsNaN(vol)) {
                        sum_vol += vol;
                    }

                    if (!double.IsNaN(amount)) {
                        sum_amount += amount;
                    }

                    // StartPrice is the close of the candle before the range. If that candle's
                    // time is missing from the cache, the current close is used. With no earlier
                    // candle, prev_close is used when present, else the open.
                    if (i == startIndex) {
                        if (i > 0) {
                            DateTime lastTime = candleTimes[i - 1];
                            if (cachedData.ContainsKey(lastTime)) {
                                Dictionary<Field, FieldValue> lastData = cachedData[lastTime];
                                data.StartPrice = lastData[QuoteFields.close].ValueAsDouble();
                            }
                            else {
                                data.StartPrice = closePrice;
                            }
                        }
                        else {
                            // 第一根
                            if (curData.ContainsKey(QuoteFields.prev_close)) {
                                double prev_close = curData[QuoteFields.prev_close].ValueAsDouble();
                                data.StartPrice = prev_close;
                            }
                            else {
                                data.StartPrice = openPrice;
                            }
                        }
                    }
                }
            }

            if (ChartFunction.CurrentSecurity.Market.IsHomeFutures() || ChartFunction.CurrentSecurity.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA)) {
                // Example: summed amount 50,000, summed volume 100 and trade unit 5 give 50,000 /
                // 100 / 5 = 100.
                data.AveragePrice = (sum_vol > 0) ? sum_amount / sum_vol / GetTradeUnit() : double.NaN;  
            }
            else {
                data.AveragePrice = double.NaN;
            }
            data.HighPrice = mhigh;
            data.LowPrice = mlow;
            data.Amplitude = (data.StartPrice > 0) ? (data.HighPrice - data.LowPrice) / data.StartPrice * 100 : double.NaN;

            return data;
        }

        /// <summary>
        /// Looks up the trade unit of the current security's variety in the variety table, falling
        /// back to 1 when the variety is not listed, so prices are then not scaled.
        /// </summary>
        private int GetTradeUnit() {
            Code_F code = new Code_F(ChartFunction.CurrentSecurity.Code.ToString());
            if (QuerySupport.VarietyInfos.TryGetValue(code.GetVarietyCode(), out VarietyInfo item)) {
                return item.TradeUnit;
            }
            return 1;
        }




    }
}
