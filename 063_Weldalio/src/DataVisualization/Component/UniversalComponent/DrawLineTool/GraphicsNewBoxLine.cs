/*
 * Implements the box-line drawing tool. The box is held as four edge coordinates in chart pixels,
 * and these edges can be in any order. Each Draw measures the span the box covers: candle count or
 * elapsed time, high and low, amplitude and average price. When that data is found, Draw moves the
 * top and bottom edges to the pixel heights of the high and low prices, then draws the box and a
 * label with the statistics. Handles sit at the middle of the left and right edges, but dragging
 * one moves a whole corner. KeyPoints always mirrors two corners, (left, top) then (right,
 * bottom), through ReloadKeyPointsList, and ReSetKeyPoints reads them back into the edges.
 */
namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using Weldalio.Core;
    using Weldalio.DataVisualization.Interface;
    using Weldalio.UI;
    using Markets = Weldalio.Core.Markets;
    using Rect = System.Windows.Rect;

    /// <summary>
    /// 箱体线
    /// </summary>
    internal class GraphicsNewBoxLine : GraphicsBase
    {
        /// <summary>
        /// Gets矩形原点坐标和尺寸.
        /// </summary>
        private double _rectangleLeft;

        /// <summary>
        /// Dragging can put left past right or top past bottom, so the edges are not kept ordered;
        /// anything that needs a proper rectangle goes through TargetRectangle.
        /// </summary>
        private double _rectangleTop;
        private double _rectangleRight;
        private double _rectangleBottom;

        /// <summary>
        /// 线条起点.
        /// </summary>
        private Point _lineStart;

        /// <summary>
        /// 线条终点.
        /// </summary>
        private Point _lineEnd;

        /// <summary>
        /// Gets箱体坐标和尺寸.
        /// </summary>
        public Rect TargetRectangle
        {
            get
            {
                // Orders each pair of edges so width and height are never negative, which the WPF
                // Rect constructor would reject with an exception. Example: left 120, right 80
                // gives x 80 and width 40.
                double x, y, width, height;

                if (this._rectangleLeft <= this._rectangleRight)
                {
                    x = this._rectangleLeft;
                    width = this._rectangleRight - this._rectangleLeft;
                }
                else
                {
                    x = this._rectangleRight;
                    width = this._rectangleLeft - this._rectangleRight;
                }

                if (this._rectangleTop <= this._rectangleBottom)
                {
                    y = this._rectangleTop;
                    height = this._rectangleBottom - this._rectangleTop;
                }
                else
                {
                    y = this._rectangleBottom;
                    height = this._rectangleTop - this._rectangleBottom;
                }

                return new Rect(x, y, width, height);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GraphicsNewBoxLine"/> class.
        /// </summary>
        public GraphicsNewBoxLine()
            : this(0, 0, 0, 0)
        {
        }

        /// <summary>
        /// Gets 画线工具Id.
        /// </summary>
        public override int ID { get; } = 97;

        /// <summary>
        /// Gets 工具名称.
        /// </summary>
        public override string Name { get; } = "箱体线";

        /// <summary>
        /// Initializes a new instance of the <see cref="GraphicsNewBoxLine"/> class.
        /// 画图工具-箱体线.
        /// </summary>
        public GraphicsNewBoxLine(double left, double top, double right, double bottom)
        {
            // The edges come in raw; the two line points mirror the top-left and bottom-right
            // corners as given.
            this._rectangleLeft = left;
            this._rectangleTop = top;
            this._rectangleRight = right;
            this._rectangleBottom = bottom;

            this._lineStart = new Point(left, top);
            this._lineEnd = new Point(right, bottom);

            // Builds the two-corner KeyPoints list before the style defaults are applied; the line
            // and background styles are copied from the NewBoxLine defaults.
            this.ReloadKeyPointsList();
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.NewBoxLine.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.NewBoxLine.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.NewBoxLine.LineThickness;
            this.DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.NewBoxLine.DashLineType;
            this.BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.NewBoxLine.BackgroundBrushKey;
            this.BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.NewBoxLine.BackgroundOpacity;
            this.BackgroundVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.NewBoxLine.BackgroundVisible;
        }

        /// <summary>
        /// 绘制函数.
        /// </summary>
        /// <param name="drawingContext">绘图.</param>
        public override void Draw(DrawingContext drawingContext)
        {
            Rect plotAreaData = ChartFunction.PlotAreaData().GetPlotArea();
            // minX and maxX are the horizontal span in order, and the data lookups and the label
            // position below depend on them.
            double minX = this._rectangleLeft;
            double maxX = this._rectangleRight;
            if (this._rectangleLeft > this._rectangleRight)
            {
                minX = this._rectangleRight;
                maxX = this._rectangleLeft;
            }

            // A box lying wholly left or right of the plot area is not drawn, gets no statistics
            // and leaves Shareable unchanged.
            if(minX > plotAreaData.Right || maxX < plotAreaData.Left)
            {
                return;
            }

            Shareable = true;

            string format = ChartFunction.GetDigit();
            Brush brush = this.GetBrush();
            Pen drawingPen = this.GetPen();

            // A null fill brush makes DrawRectangle draw only the outline, so a hidden background
            // or an empty key gives a hollow box.
            Brush backgroundBrush = null;
            if (this.BackgroundVisible && !string.IsNullOrEmpty(this.BackgroundBrushKey))
            {
                backgroundBrush = Theme.SolidColorBrushes.MakeOpacityBrush(this.BackgroundBrushKey, this.BackgroundOpacity);
            }

            System.Text.StringBuilder brilliantBuilder = new System.Text.StringBuilder(string.Empty);

            if (ChartFunction.IsCandle()) // k线
            {
                // Counts candles by dividing the box width by one candle step (body width plus
                // gap), rounding, and adding one for the candle at the far edge. Example: width 95
                // and step 10 give (int)(9.5 + 0.5) + 1 = 11.
                double rectWidth = Math.Abs(this._rectangleRight - this._rectangleLeft);
                double iStickPlusIntervalPixel = ChartFunction.GetStickInterval() + ChartFunction.GetStickWidth();

                int iCandleNum = (int)((rectWidth / iStickPlusIntervalPixel) + 0.5) + 1;

                brilliantBuilder.Append("K线数：" + iCandleNum);
                // Price statistics are added only on the main chart; on a deputy chart the label
                // shows just the candle count, and the box keeps the height the user drew.
                if (!ChartFunction.IsDeputyChart)
                {
                    var t = ChartFunction.DataProvider.candleDataCollection.GetAllCandleCacheData();
                    if (t != null)
                    {
                        List<DateTime> allDateTimes = t.Keys.ToList();
                        // The first on-screen candle's time and x position anchor the conversion
                        // from the box's pixel edges to positions in the full candle cache.
                        DateTime firstDateTime = ChartFunction.GetDateTimeByIndex(0);
                        double fistPtX = ChartFunction.GetMouseXByIndex(0);
                        double kLineSpace = this.GetSingleKLineSpace();
                        int startIndex = GetPointIndex(minX, allDateTimes, firstDateTime, fistPtX, kLineSpace);
                        int endIndex = GetPointIndex(maxX, allDateTimes, firstDateTime, fistPtX, kLineSpace);
                        // A negative index from GetPointIndex skips the statistics, and the box
                        // keeps its drawn height.
                        if (startIndex > -1 && endIndex > -1)
                        {
                            NewBoxLineDataModel data = GetIntervalStatisticData(false, startIndex, endIndex);
                            if (data != null)
                            {
                                brilliantBuilder.Append(" 最高价/最低价：");
                                // NaN values print as "--". Amplitude gets two decimals, the
                                // average uses the chart's digit format, and high and low use
                                // default formatting.
                                brilliantBuilder.Append(Double.IsNaN(data.HighPrice) ? "--" : data.HighPrice.ToString());
                                brilliantBuilder.Append("/");
                                brilliantBuilder.Append(Double.IsNaN(data.LowPrice) ? "--" : data.LowPrice.ToString());
                                brilliantBuilder.Append(" 振幅：");
                                brilliantBuilder.Append(Double.IsNaN(data.Amplitude) ? "--" : data.Amplitude.ToString("F2"));
                                brilliantBuilder.Append("%");
                                brilliantBuilder.Append(" 均价：");
                                brilliantBuilder.Append(Double.IsNaN(data.AveragePrice) ? "--" : data.AveragePrice.ToString(format));

                                // Moves the box's top and bottom to the pixel heights of the
                                // highest and lowest prices, so the box fits the price range on
                                // every draw and overrides the height the user dragged. KeyPoints
                                // is not rebuilt here, so it keeps the old heights until
                                // ReloadKeyPointsList next runs.
                                double yhigh = ChartFunction.GetMouseYbyYValue(data.HighPrice);
                                if (!Double.IsNaN(yhigh))
                                {
                                    this._rectangleTop = yhigh;
                                }

                                double ylow = ChartFunction.GetMouseYbyYValue(data.LowPrice);
                                if (!Double.IsNaN(ylow))
                                {
                                    this._rectangleBottom = ylow;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // In trend mode the box edges map straight to times, and the label starts with the
                // duration instead of a candle count.
                DateTime startTime = ChartFunction.DataProvider.CurDataCollection.XAxisDataHandler.GetDatetimeByMouseX(minX);
                DateTime endTime = ChartFunction.DataProvider.CurDataCollection.XAxisDataHandler.GetDatetimeByMouseX(maxX);

                var differenceInDatetime = endTime - startTime;

                int days = differenceInDatetime.Days;
                int hours = differenceInDatetime.Hours;
                int minutes = differenceInDatetime.Minutes;
                int seconds = differenceInDatetime.Seconds;

                // Days, hours, minutes and seconds are the separate parts of the TimeSpan, and
                // zero parts are left out. Because minutes is raised by one first, the minutes
                // part shows even for a short span. Example: 1 h 30 min 0 s prints as 1小时31分.
                minutes++; // 让横跨10s的箱体 显示一分钟
                if (days > 0)
                {
                    brilliantBuilder.Append(days + "天");
                }

                if (hours > 0)
                {
                    brilliantBuilder.Append(hours + "小时");
                }

                if (minutes > 0)
                {
                    brilliantBuilder.Append(minutes + "分");
                }

                if (seconds > 0)
                {
                    brilliantBuilder.Append(seconds + "秒");
                }

                if (!ChartFunction.IsDeputyChart)
                {
                    // The indices are passed on unchecked; GetStockTrendData clamps them to the
                    // data it holds.
                    int startIndex = ChartFunction.GetIndexByDatetime(startTime);
                    int endIndex = ChartFunction.GetIndexByDatetime(endTime);
                    NewBoxLineDataModel data = GetIntervalStatisticData(true, startIndex, endIndex);
                    if (data != null)
                    {
                        brilliantBuilder.Append(" 最高价/最低价：");
                        brilliantBuilder.Append(Double.IsNaN(data.HighPrice) ? "--" : data.HighPrice.ToString());
                        brilliantBuilder.Append("/");
                        brilliantBuilder.Append(Double.IsNaN(data.LowPrice) ? "--" : data.LowPrice.ToString());
                        brilliantBuilder.Append(" 振幅：");
                        brilliantBuilder.Append(Double.IsNaN(data.Amplitude) ? "--" : data.Amplitude.ToString("F2"));
                        brilliantBuilder.Append("%");
                        brilliantBuilder.Append(" 均价：");
                        brilliantBuilder.Append(Double.IsNaN(data.AveragePrice) ? "--" : data.AveragePrice.ToString(format));

                        double yhigh = ChartFunction.GetMouseYbyYValue(data.HighPrice);
                        if (!Double.IsNaN(yhigh))
                        {
                            this._rectangleTop = yhigh;
                        }

                        double ylow = ChartFunction.GetMouseYbyYValue(data.LowPrice);
                        if (!Double.IsNaN(ylow))
                        {
                            this._rectangleBottom = ylow;
                        }
                    }
                }
            }

            // Drawn after the statistics step, so the box uses the snapped top and bottom, aligned
            // to whole pixels.
            drawingContext.DrawRectangle(backgroundBrush, drawingPen, PixelAligned(this.TargetRectangle));
            FormattedText formattedTimeText = ChartHelpers.GetFormattedText(brilliantBuilder.ToString(), Theme.Brushes[BrushKeys.F1], Theme.Fonts[FontKeys.Small]);
            double textX, textY;
            // The label goes 8 px below the bottom edge by default.
            textY = (this._rectangleBottom + 8);

            Rect plotArea = plotAreaData;
            // Example: bottom 480, text height 14 and plot bottom 500 give 488 + 14 + 8 = 510,
            // which is past 500, so the label moves above the top edge. If that crosses the plot
            // top as well, the label goes inside the box, just above its bottom edge.
            if (textY + formattedTimeText.Height + 8 > plotArea.Bottom) // 下方文本被遮挡,移动到里面
            {
                textY = this._rectangleTop - formattedTimeText.Height - 8;
                if (textY < plotArea.Top) // 如果箱体过小，则文本移动到箱体内部
                {
                    textY = this._rectangleBottom - formattedTimeText.Height - 8;
                }
            }

            // The text starts 3 px right of the left edge. Its background is padded by 3 px on
            // each side, 1 px above and 2 px below, and filled with the line brush with corners of
            // radius 2.
            Point timeTextPt = new Point(minX + 3, textY);
            Rect timeTextBkRect = new Rect(
                new Point(timeTextPt.X - 3, timeTextPt.Y - 1),
                new Point(timeTextPt.X + formattedTimeText.Width + 3, timeTextPt.Y + formattedTimeText.Height + 2));
            drawingContext.DrawRoundedRectangle(brush, null, timeTextBkRect, 2, 2);
            drawingContext.DrawText(formattedTimeText, timeTextPt);

            if (this.SettingKeyPoints)
            {
                // The index markers are offset from the top-left and bottom-right corners, which
                // match key points 1 and 2.
                DrawKeyPointIndex(drawingContext, 1, new Point(this._rectangleLeft - 18, this._rectangleTop + 10), brush);
                DrawKeyPointIndex(drawingContext, 2, new Point(this._rectangleRight - 5, this._rectangleBottom - 30), brush);
            }

            base.Draw(drawingContext);
        }

        /// <summary>
        /// Gets 句柄数量.
        /// </summary>
        public override int HandleCount => 2;

        /// <summary>
        /// 获取控制点（句柄）.
        /// </summary>
        /// <param name="handleNumber">索引.</param>
        /// <returns>控制点（句柄）.</returns>
        public override AnchorPointModel GetHandle(int handleNumber)
        {
            // A handle number other than 1 or 2 leaves the anchor at the top-left corner.
            double x = this._rectangleLeft;
            double y = this._rectangleTop;

            if (handleNumber.Equals(1))
            {
                x = this._rectangleLeft;
                // Both handles sit halfway between top and bottom, on the left edge for handle 1
                // and the right edge for handle 2. Example: top 100 and bottom 200 put them at y
                // 150.
                y = this._rectangleTop + ((this._rectangleBottom - this._rectangleTop) / 2);
            }
            else if (handleNumber.Equals(2))
            {
                x = this._rectangleRight;
                y = this._rectangleTop + ((this._rectangleBottom - this._rectangleTop) / 2);
            }

            // Returns the shared AnchorPoint object with its Point overwritten, so each call
            // replaces the position set by the previous one.
            this.AnchorPoint.Point = new Point(x, y);
            return this.AnchorPoint;
        }

        /// <summary>
        /// 获取鼠标光标.
        /// </summary>
        /// <param name="handleNumber">句柄数量.</param>
        /// <returns>鼠标光标.</returns>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            switch (handleNumber)
            {
                // Numbers 1, 2 and 5 get a horizontal-resize cursor; MoveHandleTo also treats 5
                // the same as 2.
                case 1:
                case 2:
                case 5:
                    return Cursors.SizeWE;
                default:
                    return HelperFunctions.DefaultCursor;
            }
        }

        /// <summary>
        /// 测试画线点阵是否选中.
        /// </summary>
        /// <param name="point">鼠标点.</param>
        /// <returns>测试画线点阵是否选中.</returns>
        public override bool Contains(Point point)
        {
            // A start at (0, 0) is taken as a box not yet placed, which is what the parameterless
            // constructor produces, so it never counts as hit.
            if (this._lineStart.X == 0 && this._lineStart.Y == 0)
            {
                return false;
            }

            // A selected box is hit anywhere inside it; an unselected box is hit only within
            // LineHitTestWidth of its outline.
            if (this.IsSelected)
            {
                return this.TargetRectangle.Contains(point);
            }

            RectangleGeometry r = new RectangleGeometry(TargetRectangle);
            Pen pen = Theme.Pens.MakePen(BrushKeys.Gray1, this.LineHitTestWidth, null);
            return r.StrokeContains(pen, point);
        }

        /// <summary>
        /// 句柄移动.
        /// </summary>
        /// <param name="point">当前鼠标指针.</param>
        /// <param name="handleNumber">索引.</param>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // Although the handles sit at the middle of each edge, handle 1 moves the whole
            // top-left corner and handles 2 and 5 the bottom-right corner to the adjusted point.
            // The vertical part is replaced again in Draw when price data is found.
            point = this.FixMousePoint(point, true);
            switch (handleNumber)
            {
                case 1:
                    this._rectangleLeft = point.X;
                    this._rectangleTop = point.Y;
                    break;
                case 2:
                case 5:
                    this._rectangleRight = point.X;
                    this._rectangleBottom = point.Y;
                    break;
            }

            this.ReloadKeyPointsList();
        }

        /// <summary>
        /// 移动图形.
        /// </summary>
        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            // CanMove judges only the horizontal edges against deltaX. If it refuses, nothing
            // moves, not even vertically.
            if (!this.CanMove(new List<double> { this._rectangleLeft, this._rectangleRight }, deltaX, true))
            {
                return;
            }

            // Only a selected box moves, and KeyPoints is refreshed only after a move.
            if (this.IsSelected)
            {
                this._rectangleLeft += deltaX;
                this._rectangleRight += deltaX;
                this._rectangleTop += deltaY;
                this._rectangleBottom += deltaY;
            }
            else
            {
                return;
            }

            this.ReloadKeyPointsList();
        }

        /// <summary>
        /// 刷新图形关键点列表.
        /// </summary>
        public override void ReloadKeyPointsList()
        {
            // The order matters: ReSetKeyPoints reads index 0 as left/top and index 1 as
            // right/bottom.
            this.KeyPoints.Clear();
            this._lineStart = new Point(this._rectangleLeft, this._rectangleTop);
            this._lineEnd = new Point(this._rectangleRight, this._rectangleBottom);
            this.KeyPoints.Add(this._lineStart);
            this.KeyPoints.Add(this._lineEnd);
        }

        /// <summary>
        /// 如果图形关键点列表中存在关键点数据,则使用关键点列表中的数据设置图形坐标.
        /// </summary>
        /// <returns>操作是否成功.</returns>
        public override bool ReSetKeyPoints()
        {
            // With one key point only the start is taken from the list, and the end keeps its
            // current value. For a cross-period line whose end is set (not -1, -1), the end is
            // first adjusted by FixMousePoint. The list is then rebuilt to two points.
            if (this.KeyPoints.Count == 1)
            {
                this._lineStart = this.KeyPoints[0];
                if (this.IsCrossPeriodLine && this._lineEnd.X != -1 && this._lineEnd.Y != -1)
                {
                    this._lineEnd = this.FixMousePoint(this._lineEnd, true);
                }

                this._rectangleLeft = this._lineStart.X;
                this._rectangleTop = this._lineStart.Y;
                this._rectangleRight = this._lineEnd.X;
                this._rectangleBottom = this._lineEnd.Y;
                this.ReloadKeyPointsList();
                return true;
            }
            else if (this.KeyPoints.Count == 2)
            {
                // With two key points the edges are copied straight across, and the list already
                // matches, so it is not rebuilt.
                this._lineStart = this.KeyPoints[0];
                this._lineEnd = this.KeyPoints[1];
                this._rectangleLeft = this._lineStart.X;
                this._rectangleTop = this._lineStart.Y;
                this._rectangleRight = this._lineEnd.X;
                this._rectangleBottom = this._lineEnd.Y;
                return true;
            }

            // Any other count changes nothing and reports failure.
            return false;
        }

        private int GetPointIndex(double x, List<DateTime> allDateTimes, DateTime firstTime, double firstPtX, double kLineSpace)
        {
            // BinarySearch gives the first visible candle's position in the full cache, or a
            // negative number when that time is not there.
            int indexByDataCollection = allDateTimes.BinarySearch(firstTime);
            // Counts whole candle steps from x back to the first visible candle, cutting off the
            // fraction toward zero. Example: index 50, firstPtX 300, x 260 and step 10 give 50 - 4
            // = 46.
            int indexByX = (int)((firstPtX - x) / kLineSpace);

            int index = indexByDataCollection - indexByX;
            return index;
        }

        /// <summary>
        /// 计算各种数据.
        /// </summary>
        private NewBoxLineDataModel GetIntervalStatisticData(bool isTrend, int leftIndex, int rightIndex)
        {
            // The trend path returns null when nothing is cached; the candle cache is passed on
            // without that check.
            if (isTrend)
            {
                var cachedData = ChartFunction.DataProvider.trendDataCollection.GetCachedTrendRepliedData();
                if (cachedData == null)
                {
                    return null;
                }

                return this.GetStockTrendData(cachedData, leftIndex, rightIndex);
            }
            else
            {
                var cachedData = ChartFunction.DataProvider.candleDataCollection.GetAllCandleCacheData();
                return this.GetStockCandleData(cachedData, leftIndex, rightIndex);
            }
        }

        private NewBoxLineDataModel GetStockTrendData(TrendReplyData cachedData, int startIndex, int endIndex)
        {
            NewBoxLineDataModel dataModel = new NewBoxLineDataModel();

            double maxPrice = Double.NaN;
            double minPrice = Double.NaN;
            FieldValue valueOfVolume;
            double volumn;
            FieldValue valueOfAmount;
            double amount;
            // Indices are clamped to the cached data: a negative start becomes 0 and an end past
            // the data becomes the last item. An empty cache returns a model with no values set.
            if (startIndex < 0)
            {
                startIndex = 0;
            }

            if (cachedData.data.Count <= 0)
            {
                return dataModel;
            }

            if (cachedData.data.Count > 0 && endIndex >= cachedData.data.Count)
            {
                endIndex = cachedData.data.Count - 1;
            }

            for (int i = startIndex; i <= endIndex; i++)
            {
                if (i < cachedData.data.Count)
                {
                    TrendReplyDataItem realtimeData = cachedData.data[i];
                    realtimeData.field_values.TryGetValue(Core.QuoteFields.latest, out var valueOfPrice);
                    double price = valueOfPrice.ValueAsDouble();
                    // Rows whose latest price is NaN are ignored for high and low. StartPrice
                    // still takes the start row's latest price, even when it is NaN.
                    if (!Double.IsNaN(price))
                    {
                        maxPrice = Double.IsNaN(maxPrice) ? price : Math.Max(price, maxPrice);
                        minPrice = Double.IsNaN(minPrice) ? price : Math.Min(price, minPrice);
                    }

                    if (i == startIndex)
                    {
                        dataModel.StartPrice = price;
                    }
                }
            }

            // Volume and amount are read as running totals, so the interval's figures are the end
            // row minus the start row. Example: end 1,000,000 / 100,000 and start 400,000 / 40,000
            // give an average of 600,000 / 60,000 = 10.
            var rightRealtimeData = cachedData.data[endIndex];

            rightRealtimeData.field_values.TryGetValue(Core.QuoteFields.transaction_volume, out valueOfVolume);
            volumn = valueOfVolume.ValueAsDouble();

            rightRealtimeData.field_values.TryGetValue(Core.QuoteFields.transaction_amount, out valueOfAmount);
            amount = valueOfAmount.ValueAsDouble();

            var markets = new[] { Markets.ShanghaiStockA, Markets.ShenzhenStockA };
            // The average is worked out only for Shanghai and Shenzhen A-share securities; other
            // markets get NaN.
            if (ChartFunction.CurrentSecurity.Market.IsOneOf(markets))
            {
                // From index 0 the end row's totals are used as they are.
                if (startIndex == 0)
                {
                    dataModel.AveragePrice = volumn > 0 ? amount / volumn : Double.NaN;
                }
                else
                {
                    var leftRealtimeData = cachedData.data[startIndex];

                    leftRealtimeData.field_values.TryGetValue(Core.QuoteFields.transaction_volume, out valueOfVolume);
                    double lastVolumn = valueOfVolume.ValueAsDouble();

                    leftRealtimeData.field_values.TryGetValue(Core.QuoteFields.transaction_amount, out valueOfAmount);
                    double lastAmount = valueOfAmount.ValueAsDouble();
                    dataModel.AveragePrice = volumn - lastVolumn > 0 ? (amount - lastAmount) / (volumn - lastVolumn) : Double.NaN;
                }
            }
            else
            {
                dataModel.AveragePrice = Double.NaN;
            }

            dataModel.HighPrice = maxPrice;
            dataModel.LowPrice = minPrice;
            // Amplitude is the range as a percentage of the start price. Example: high 10.5, low
            // 9.5 and start 10 give 10. A start that is not positive, or is NaN, gives NaN.
            dataModel.Amplitude = dataModel.StartPrice > 0 ? ((dataModel.HighPrice - dataModel.LowPrice) / dataModel.StartPrice) * 100 : Double.NaN;

            return dataModel;
        }

        private NewBoxLineDataModel GetStockCandleData(SortedDictionary<DateTime, Dictionary<Field, FieldValue>> cachedData, int startIndex, int endIndex)
        {
            // Candles are addressed by their position in the cache's sorted time keys. Indices are
            // clamped as in the trend case.
            List<DateTime> allDateTimes = cachedData.Keys.ToList();
            NewBoxLineDataModel dataModel = new NewBoxLineDataModel();

            double volumn = 0.0;
            double amount = 0.0;

            double maxPrice = Double.NaN;
            double minPrice = Double.NaN;

            double rising = 0.0;
            double decline = 0.0;
            double flat = 0.0;
            if (startIndex < 0)
            {
                startIndex = 0;
            }

            if (allDateTimes.Count <= 0)
            {
                return dataModel;
            }

            if (allDateTimes.Count > 0 && endIndex >= allDateTimes.Count)
            {
                endIndex = allDateTimes.Count - 1;
            }

            for (int i = startIndex; i <= endIndex; i++)
            {
                if (i < allDateTimes.Count)
                {
                    var dt = allDateTimes[i];
                    if (cachedData.ContainsKey(dt))
                    {
                        var dict = cachedData[dt];

                        // High, low, open and close are read with the indexer, so each candle is
                        // expected to carry them; volume and amount are optional.
                        double high = dict[Core.QuoteFields.high].ValueAsDouble();
                        double low = dict[Core.QuoteFields.low].ValueAsDouble();
                        double open = dict[Core.QuoteFields.open].ValueAsDouble();
                        double close = dict[Core.QuoteFields.close].ValueAsDouble();
                        double vol = Double.NaN;
                        double amt = Double.NaN;
                        if (dict.ContainsKey(Core.QuoteFields.transaction_volume))
                        {
                            vol = dict[Core.QuoteFields.transaction_volume].ValueAsDouble();
                        }

                        if (dict.ContainsKey(Core.QuoteFields.transaction_amount))
                        {
                            amt = dict[Core.QuoteFields.transaction_amount].ValueAsDouble();
                        }

                        // A candle adds to the high and low only when both values are numbers.
                        if (!Double.IsNaN(high) && !Double.IsNaN(low))
                        {
                            maxPrice = Double.IsNaN(maxPrice) ? high : Math.Max(high, maxPrice);
                            minPrice = Double.IsNaN(minPrice) ? low : Math.Min(low, minPrice);
                        }

                        // 若开盘价=收盘价，则当日的状态位平。当日收盘价>开盘价，则当日的状态位涨；当日收盘价<当天开盘价，则当日的状态位跌。涨：个数+1，跌：个数+1，平：个数+1
                        if (close.Equals(open))
                        {
                            flat++;
                        }
                        else if (close > open)
                        {
                            rising++;
                        }
                        else
                        {
                            decline++;
                        }

                        // Unlike trend rows, candle volume and amount are per candle, so they are
                        // summed over the span, skipping missing or NaN values.
                        if (!Double.IsNaN(vol))
                        {
                            volumn += vol;
                        }

                        if (!Double.IsNaN(amt))
                        {
                            amount += amt;
                        }

                        // The start price is the previous candle's close when there is one. For
                        // the first cached candle it is the prev_close field, or the open price if
                        // that field is absent. Example: starting at index 3 uses candle 2's
                        // close.
                        if (i == startIndex)
                        {
                            if (i > 0)
                            {
                                var dt2 = allDateTimes[i - 1];
                                if (cachedData.ContainsKey(dt2))
                                {
                                    var dict2 = cachedData[dt2];
                                    dataModel.StartPrice = dict2[Core.QuoteFields.close].ValueAsDouble();
                                }
                                else
                                {
                                    dataModel.StartPrice = close;
                                }
                            }
                            else
                            {
                                if (dict.ContainsKey(Core.QuoteFields.prev_close))
                                {
                                    double prevClose = dict[Core.QuoteFields.prev_close].ValueAsDouble();
                                    dataModel.StartPrice = prevClose;
                                }
                                else
                                {
                                    dataModel.StartPrice = open;
                                }
                            }
                        }
                    }
                }
            }

            // The average is total amount over total volume, or NaN when no volume was summed.
            dataModel.AveragePrice = volumn > 0 ? amount / volumn : Double.NaN;

            dataModel.HighPrice = maxPrice;
            dataModel.LowPrice = minPrice;
            dataModel.Amplitude = dataModel.StartPrice > 0 ? ((dataModel.HighPrice - dataModel.LowPrice) / dataModel.StartPrice) * 100 : Double.NaN;

            return dataModel;
        }
    }
}
