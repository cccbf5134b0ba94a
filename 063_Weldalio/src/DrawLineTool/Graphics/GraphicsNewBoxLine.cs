/*
 * Draws a draggable box on a price chart and labels it with statistics for the span it covers,
 * with separate paths for candlestick and intraday trend data. The box is stored as four raw edge
 * values in any order, and TargetRectangle normalizes them for drawing and hit testing. Two key
 * points at the midpoints of the left and right edges are kept in KeyPoints, so every edit to the
 * edges calls ReloadKeyPointsList. On each Draw the x span is turned into data indices and passed
 * to GetIntervalStatisticData, which picks the trend or candle summarizer. When a summary is
 * found, its high and low prices replace the box's top and bottom, so the box height follows the
 * data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.DrawLineTool.Model;
using Weldalio.DrawLineTool.Util;
using Weldalio.UI;

namespace Weldalio.DrawLineTool.Graphics;

internal class GraphicsNewBoxLine : GraphicsBase
{
    #region Members

    public override int ID { get; } = 97;

    public override string Name { get; } = "箱体线";

    /// <summary>
    /// Normalizes the stored edges, which can be in any order after dragging, into a Rect with
    /// non-negative size. For example, left 50 and right 20 give X 20 and width 30, and the
    /// vertical edges are handled the same way.
    /// </summary>
    public Rect TargetRectangle
    {
        get
        {
            double left, top, width;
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

    /// <summary>
    /// Raw edge coordinates in mouse space. Left may exceed right and top may exceed bottom, so
    /// callers that need an ordered box go through TargetRectangle or swap the values themselves.
    /// </summary>
    private double _rectangleLeft;

    private double _rectangleTop;

    private double _rectangleRight;

    private double _rectangleBottom;

    /// <summary>
    /// Midpoints of the left and right edges. ReloadKeyPointsList rebuilds them and copies them
    /// into KeyPoints, and Contains treats a start at the origin as an unplaced box.
    /// </summary>
    private Point _lineStart;

    private Point _lineEnd;

    #endregion

    /// <summary>
    /// Default constructor
    /// </summary>
    public GraphicsNewBoxLine() : this(0, 0, 0, 0)
    {
    }

    /// <summary>
    /// A single geometry instance that Contains reuses for stroke hit testing, updating its Rect on
    /// each call.
    /// </summary>
    private readonly RectangleGeometry _newBoxGeometry = new();

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="left"></param>
    /// <param name="top"></param>
    /// <param name="right"></param>
    /// <param name="bottom"></param>
    public GraphicsNewBoxLine(double left, double top, double right, double bottom)
    {
        _rectangleLeft = left;
        _rectangleTop = top;
        _rectangleRight = right;
        _rectangleBottom = bottom;
        // Both key points start at the vertical midpoint of the box, the same positions
        // ReloadKeyPointsList computes, so KeyPoints is valid right after construction.
        _lineStart = new Point(left, (top + (bottom - top) / 2));
        _lineEnd = new Point(right, (top + (bottom - top) / 2));
        ReloadKeyPointsList();
        // Style values are copied from the shared defaults for this line type, so later changes to
        // those defaults don't affect boxes that already exist.
        this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.NewBoxLine.LineBrushKey;
        this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.NewBoxLine.LineOpacity;
        this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.NewBoxLine.LineThickness;
        this.DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.NewBoxLine.DashLineType;
        this.BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.NewBoxLine.BackgroundBrushKey;
        this.BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.NewBoxLine.BackgroundOpacity;
        this.BackgroundVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.NewBoxLine.BackgroundVisible;
    }

    /// <summary>
    /// Drawing routine for the box line.
    /// </summary>
    /// <param name="drawingContext"></param>
    public override void Draw(DrawingContext drawingContext)
    {
        Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
        double rectLeft = _rectangleLeft;
        double rectRight = _rectangleRight;
        // Works on an ordered copy of the horizontal edges and leaves the stored fields untouched,
        // so the visibility test and label position behave the same whichever way the box was
        // dragged.
        if (_rectangleLeft > _rectangleRight)
        {
            rectLeft = _rectangleRight;
            rectRight = _rectangleLeft;
        }
        // Skips drawing when the box lies wholly left or right of the plot area. Only horizontal
        // overlap is checked.
        if (rectLeft > plotArea.Right || rectRight < plotArea.Left)
        {
            return;
        }
        Shareable = true;
        string format = ChartFunction.GetDigit();
        Brush backgroundbrush = null;
        // A null brush makes DrawRectangle draw only the outline, so a hidden background leaves
        // the box unfilled.
        if (this.BackgroundVisible)
        {
            backgroundbrush = this._backgroundBrush;
        }
        StringBuilder toLabelStringBuilder = new StringBuilder();
        // Candlestick charts count the bars from the pixel width. Other charts convert the edges
        // to times and label the elapsed duration.
        if (ChartFunction.IsCandle())
        {
            double kLineCount = Math.Abs(_rectangleRight - _rectangleLeft);
            double kLineSpace = ChartFunction.GetStickInterval() + ChartFunction.GetStickWidth();
            // The bar count rounds the width to whole bar spacings and adds one, because both edge
            // bars are counted. For example, a width of 95 with spacing 10 gives 9.5 + 0.5 = 10,
            // truncated to 10, plus 1 = 11.
            int kLineCount1 = (int)(kLineCount / kLineSpace + 0.5) + 1;
            toLabelStringBuilder.Append($"K线数：{kLineCount1.ToString()}");
            // Price statistics are added only on the main chart. A deputy chart shows just the
            // count or duration.
            if (!ChartFunction.IsDeputyChart)
            {
                SortedDictionary<DateTime, Dictionary<Field, FieldValue>> candleData = ChartFunction.DataProvider.CandleDataCollection.GetAllCandleCacheData();
                if (candleData != null)
                {
                    // Indices are measured from the first visible bar: its time is located in the
                    // full cache key list, and the pixel offset from its X is converted into whole
                    // bars.
                    List<DateTime> allDateTimes = candleData.Keys.ToList();
                    DateTime firstTime = ChartFunction.GetDateTimeByIndex(0);
                    double firstPtX = ChartFunction.GetMouseXByIndex(0);
                    double kLineSpace1 = this.GetSingleKLineSpace();
                    int startIndex = this.GetPointIndex(rectLeft, allDateTimes, firstTime, firstPtX, kLineSpace1);
                    int endIndex = this.GetPointIndex(rectRight, allDateTimes, firstTime, firstPtX, kLineSpace1);
                    // Statistics are computed only when both edge indices are non-negative. A
                    // negative index, such as one from a failed BinarySearch, leaves only the bar
                    // count in the label.
                    if (startIndex > -1 && endIndex > -1)
                    {
                        NewBoxLineDataModel stockInterval = this.GetIntervalStatisticData(false, startIndex, endIndex);
                        if (stockInterval != null)
                        {
                            toLabelStringBuilder.Append(" 最高价/最低价：");
                            toLabelStringBuilder.Append(double.IsNaN(stockInterval.HighPrice) ? "--" : stockInterval.HighPrice.ToString());
                            toLabelStringBuilder.Append('/');
                            toLabelStringBuilder.Append(double.IsNaN(stockInterval.LowPrice) ? "--" : stockInterval.LowPrice.ToString());
                            toLabelStringBuilder.Append(" 振幅：");
                            toLabelStringBuilder.Append(double.IsNaN(stockInterval.Amplitude) ? "--" : stockInterval.Amplitude.ToString("F2"));
                            toLabelStringBuilder.Append('%');
                            toLabelStringBuilder.Append(" 均价：");
                            toLabelStringBuilder.Append(double.IsNaN(stockInterval.AveragePrice) ? "--" : stockInterval.AveragePrice.ToString(format));
                            // The high and low prices are converted back to screen Y and written
                            // into the top and bottom edges. A NaN result from the conversion
                            // keeps the previous edge.
                            double highMouseY;
                            ChartFunction.GetMouseYbyYValue(stockInterval.HighPrice, out highMouseY);
                            if (!double.IsNaN(highMouseY))
                            {
                                _rectangleTop = highMouseY;
                            }
                            double lowMouseY;
                            ChartFunction.GetMouseYbyYValue(stockInterval.LowPrice, out lowMouseY);
                            if (!double.IsNaN(lowMouseY))
                            {
                                _rectangleBottom = lowMouseY;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // The trend path maps each edge's X to a time and then to a data index. It does not
            // use the pixel arithmetic of GetPointIndex.
            DateTime startDT = ChartFunction.DataProvider.CurDataCollection.XAxisDataHandler.GetDatetimeByMouseX(rectLeft);
            DateTime endDT = ChartFunction.DataProvider.CurDataCollection.XAxisDataHandler.GetDatetimeByMouseX(rectRight);
            TimeSpan intervalTimeSpan = endDT - startDT;
            int days = intervalTimeSpan.Days;
            int hours = intervalTimeSpan.Hours;
            int minutes = intervalTimeSpan.Minutes;
            int seconds = intervalTimeSpan.Seconds;
            // One minute is added to the minutes part before formatting, so even a span under a
            // minute shows a minute entry. For example, 1h 0m 30s prints the hour, 1 minute and 30
            // seconds.
            minutes = minutes + 1;
            if (days > 0)
            {
                toLabelStringBuilder.Append($"{days.ToString()}天");
            }
            if (hours > 0)
            {
                toLabelStringBuilder.Append($"{hours.ToString()}小时");
            }
            if (minutes > 0)
            {
                toLabelStringBuilder.Append($"{minutes.ToString()}分");
            }
            if (seconds > 0)
            {
                toLabelStringBuilder.Append($"{seconds.ToString()}秒");
            }
            if (!ChartFunction.IsDeputyChart)
            {
                // As on the candle path, statistics come only from the main chart, with the trend
                // flag selecting the intraday summarizer.
                int startIndex = ChartFunction.GetIndexByDatetime(startDT);
                int endIndex = ChartFunction.GetIndexByDatetime(endDT);
                NewBoxLineDataModel stockInterval = this.GetIntervalStatisticData(true, startIndex, endIndex);
                if (stockInterval != null)
                {
                    toLabelStringBuilder.Append(" 最高价/最低价：");
                    toLabelStringBuilder.Append(double.IsNaN(stockInterval.HighPrice) ? "--" : stockInterval.HighPrice.ToString());
                    toLabelStringBuilder.Append('/');
                    toLabelStringBuilder.Append(double.IsNaN(stockInterval.LowPrice) ? "--" : stockInterval.LowPrice.ToString());
                    toLabelStringBuilder.Append(" 振幅：");
                    toLabelStringBuilder.Append(double.IsNaN(stockInterval.Amplitude) ? "--" : stockInterval.Amplitude.ToString("F2"));
                    toLabelStringBuilder.Append('%');
                    toLabelStringBuilder.Append(" 均价：");
                    toLabelStringBuilder.Append(double.IsNaN(stockInterval.AveragePrice) ? "--" : stockInterval.AveragePrice.ToString(format));
                    double highMouseY;
                    ChartFunction.GetMouseYbyYValue(stockInterval.HighPrice, out highMouseY);
                    if (!double.IsNaN(highMouseY))
                    {
                        _rectangleTop = highMouseY;
                    }
                    double lowMouseY;
                    ChartFunction.GetMouseYbyYValue(stockInterval.LowPrice, out lowMouseY);
                    if (!double.IsNaN(lowMouseY))
                    {
                        _rectangleBottom = lowMouseY;
                    }
                }
            }
        }
        // The box is drawn after the edges may have been snapped to the high and low, so the
        // current frame already shows the adjusted height.
        drawingContext.DrawRectangle(backgroundbrush, this._normalPen, TargetRectangle);
        FormattedText toLabelPenFormattedText = DrawlineUtil.GetFormattedText(toLabelStringBuilder.ToString(), Theme.Brushes[BrushKeys.F1], Theme.Fonts[FontKeys.Small]);
        // The label goes 8 px below the bottom edge. If it would pass the plot bottom it moves 8
        // px above the top edge, and if that crosses the plot top it sits just above the bottom
        // edge.
        var toLabelPenY = _rectangleBottom + 8;
        var fromLabelTop = plotArea.Bottom;
        if (toLabelPenY + toLabelPenFormattedText.Height + 8 > fromLabelTop)
        {
            toLabelPenY = _rectangleTop - toLabelPenFormattedText.Height - 8;
            if (toLabelPenY < plotArea.Top)
            {
                toLabelPenY = _rectangleBottom - toLabelPenFormattedText.Height - 8;
            }
        }
        Point toLabelPenPoint = new Point(rectLeft + 3, toLabelPenY);
        // The label background is padded 3 px on each side, 1 px above and 2 px below the text,
        // and is filled with the line brush.
        Rect toLabelPenBigRect = new Rect(new Point(toLabelPenPoint.X - 3, toLabelPenPoint.Y - 1),
            new Point(toLabelPenPoint.X + toLabelPenFormattedText.Width + 3,
                toLabelPenPoint.Y + toLabelPenFormattedText.Height + 2));
        drawingContext.DrawRoundedRectangle(_lineBrush, null, toLabelPenBigRect, 2, 2);
        drawingContext.DrawText(toLabelPenFormattedText, toLabelPenPoint);
        // While key points are being set, index markers 1 and 2 are drawn at fixed offsets from
        // the top-left and bottom-right raw corners.
        if (SettingKeyPoints)
        {
            DrawKeyPointIndex(drawingContext, 1, new Point(_rectangleLeft - 18, _rectangleTop + 10), _lineBrush);
            DrawKeyPointIndex(drawingContext, 2, new Point(_rectangleRight - 5, _rectangleBottom - 30), _lineBrush);
        }
        // The base drawing runs last, so anything it paints appears over the box and label.
        base.Draw(drawingContext);
    }

    ///<summary>
    /// Returns the number of handles
    ///</summary>
    public override int HandleCount
    {
        get
        {
            return 2;
        }
    }

    /// <summary>
    /// Returns the point associated with a Handle
    /// </summary>
    public override AnchorPointModel GetHandle(int handleNumber)
    {
        // Handle 1 is the midpoint of the left edge and handle 2 the midpoint of the right edge.
        // Any other number falls back to the raw top-left corner.
        double x = this._rectangleLeft;
        double y = this._rectangleTop;
        if (handleNumber.Equals(1))
        {
            x = this._rectangleLeft;
            y = this._rectangleTop + (this._rectangleBottom - this._rectangleTop) / 2;
        }
        else if (handleNumber.Equals(2))
        {
            x = this._rectangleRight;
            y = this._rectangleTop + (this._rectangleBottom - this._rectangleTop) / 2;
        }
        // The shared AnchorPoint object is changed and returned, so a caller keeping the result
        // sees it move on the next GetHandle call.
        this.AnchorPoint.Point = new Point(x, y);
        return this.AnchorPoint;
    }

    /// <summary>
    /// Returns the cursor associated with a handle
    /// </summary>
    public override Cursor GetHandleCursor(int handleNumber)
    {
        // Handle numbers 1, 2 and 5 show a horizontal resize cursor, and any other number gets the
        // default cursor.
        switch (handleNumber)
        {
            case 1:
            case 2:
            case 5:
                return Cursors.SizeWE;
            default:
                return HelperFunctions.DefaultCursor;
        }
    }

    /// <summary>
    /// Hit testing
    /// </summary>
    /// <param name="point"></param>
    /// <returns></returns>
    public override bool Contains(Point point)
    {
        // A start point at the origin marks a box that was never placed, as with the default
        // constructor, and such a box never reports a hit.
        if (this._lineStart.X == 0 && this._lineStart.Y == 0)
        {
            return false;
        }

        // When selected, any point inside the box counts as a hit, so the whole area can be
        // grabbed for dragging.
        if (this.IsSelected)
        {
            return TargetRectangle.Contains(point);
        }

        // When not selected, only points near the outline count, using the wider hit-test pen
        // around the normalized rectangle.
        this._newBoxGeometry.Rect = this.TargetRectangle;

        return ((Geometry)this._newBoxGeometry).StrokeContains(this._hitTestPen, point);
    }

    /// <summary>
    /// Reposition the handles.
    /// </summary>
    public override void MoveHandleTo(Point point, int handleNumber)
    {
        // The point is first passed through FixMousePoint, so the edge values come from the
        // adjusted point and not the raw mouse position.
        point = FixMousePoint(point, out bool _, true);

        // Handle 1 sets the left and top edges together, and handles 2 and 5 set the right and
        // bottom edges. Other numbers change nothing but still rebuild the key points.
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
        ReloadKeyPointsList();
    }

    /// <summary>
    /// Drag drawline.
    /// </summary>
    public override void DragWholeDrawline(double deltaX, double deltaY)
    {
        // The box moves only when it is selected and CanMove accepts the horizontal shift of both
        // x edges. The vertical shift is applied without its own check.
        if (CanMove(new List<double> { this._rectangleLeft, this._rectangleRight }, deltaX, true) && IsSelected)
        {
            this._rectangleLeft = this._rectangleLeft + deltaX;
            this._rectangleRight = this._rectangleRight + deltaX;
            this._rectangleTop = this._rectangleTop + deltaY;
            this._rectangleBottom = this._rectangleBottom + deltaY;
            ReloadKeyPointsList();
        }
    }

    /// <summary>
    /// 重置关键点集合
    /// </summary>
    public override void ReloadKeyPointsList()
    {
        // KeyPoints is cleared and refilled with exactly two points, start then end, at the
        // vertical midpoint of the current edges.
        KeyPoints.Clear();
        double leftX = this._rectangleLeft;
        double leftY = this._rectangleTop + (this._rectangleBottom - this._rectangleTop) / 2;
        this._lineStart = new Point(leftX, leftY);
        double rightX = this._rectangleRight;
        double rightY = this._rectangleTop + (this._rectangleBottom - this._rectangleTop) / 2;
        this._lineEnd = new Point(rightX, rightY);
        KeyPoints.Add(this._lineStart);
        KeyPoints.Add(this._lineEnd);
    }

    /// <summary>
    /// 是否成功重置关键点
    /// </summary>
    /// <returns></returns>
    public override bool ReSetKeyPoints()
    {
        // With one key point, only the start comes from KeyPoints, and the existing end is kept.
        // For a cross-period line the end is adjusted through FixMousePoint unless either
        // coordinate is -1.
        if (KeyPoints.Count == 1)
        {
            this._lineStart = KeyPoints[0];
            if (IsCrossPeriodLine && this._lineEnd.X != -1 && this._lineEnd.Y != -1)
            {
                this._lineEnd = FixMousePoint(this._lineEnd, out bool _, true);
            }
            // The key point Y values are used directly as top and bottom. Draw later replaces them
            // with the high and low whenever statistics are found.
            this._rectangleLeft = this._lineStart.X;
            this._rectangleTop = this._lineStart.Y;
            this._rectangleRight = this._lineEnd.X;
            this._rectangleBottom = this._lineEnd.Y;
            ReloadKeyPointsList();
            return true;
        }
        else if (KeyPoints.Count == 2)
        {
            // With two key points both corners come from KeyPoints, and KeyPoints is not rebuilt.
            // Any other count returns false and leaves the box unchanged.
            this._lineStart = KeyPoints[0];
            this._lineEnd = KeyPoints[1];
            this._rectangleLeft = this._lineStart.X;
            this._rectangleTop = this._lineStart.Y;
            this._rectangleRight = this._lineEnd.X;
            this._rectangleBottom = this._lineEnd.Y;
            return true;
        }
        return false;
    }

    /// <summary>
    /// KLine或分时线的最左侧点的鼠标坐标为x, X坐标为x的点对应的数据索引值
    /// </summary>
    /// <param name="x">点的鼠标X坐标</param>
    /// <param name="allDateTimes">数据源点集合的所有时间</param>
    /// <param name="firstTime">起始点的日期</param>
    /// <param name="firstPtX">起始点的时间对应的鼠标X坐标</param>
    /// <param name="kLineSpace">k线间距</param>
    /// <returns>在数据源点集合中的数据索引值</returns>
    private int GetPointIndex(double x, List<DateTime> allDateTimes, DateTime firstTime, double firstPtX, double kLineSpace)
    {
        // BinarySearch finds the first visible bar's time in the sorted key list, which is the
        // index of that bar in the full cache.
        var sourceIndex = allDateTimes.BinarySearch(firstTime);
        // The pixel offset is divided by the bar spacing and truncated toward zero. For example,
        // firstPtX 100, x 40 and spacing 10 give 6 bars to the left, so the result is the source
        // index minus 6, while a point right of firstPtX adds bars.
        var toLeft = (int)((firstPtX - x) / kLineSpace);
        return sourceIndex - toLeft;
    }

    /// <summary>
    /// 指定两个索引值(startIndex,endIndex),分时线or K线
    /// </summary>
    /// <param name="isTrend">分时线or K线</param>
    /// <param name="leftIndex">起始索引</param>
    /// <param name="rightIndex">结束索引</param>
    private NewBoxLineDataModel GetIntervalStatisticData(bool isTrend, int leftIndex, int rightIndex)
    {
        // Trend data is read from the trend cache, and a null cache returns null so Draw adds no
        // statistics. Candle data goes straight to the candle summarizer.
        if (isTrend)
        {
            List<TrendReplyDataItem> cachedData = ChartFunction.DataProvider.TrendDataCollection.GetCachedTrendRepliedData();
            if (cachedData == null)
            {
                return null;
            }
            return GetStockTrendData(cachedData, leftIndex, rightIndex);
        }
        SortedDictionary<DateTime, Dictionary<Field, FieldValue>> cachedData1 = ChartFunction.DataProvider.CandleDataCollection.GetAllCandleCacheData();
        return GetStockCandleData(cachedData1, leftIndex, rightIndex);
    }

    /// <summary>
    /// 分时
    /// 通过指定索引区间 获取区间内的行情统计
    /// </summary>
    private NewBoxLineDataModel GetStockTrendData(List<TrendReplyDataItem> cachedData, int startIndex, int endIndex)
    {
        NewBoxLineDataModel res = new NewBoxLineDataModel();
        double maxPrice = double.NaN;
        double minPrice = double.NaN;
        // A negative start is clamped to 0, an empty cache returns a new model with nothing set,
        // and an end past the data is clamped to the last item.
        if (startIndex < 0)
        {
            startIndex = 0;
        }
        if (cachedData.Count <= 0)
        {
            return res;
        }
        if (cachedData.Count > 0 && endIndex >= cachedData.Count)
        {
            endIndex = cachedData.Count - 1;
        }
        // If the end is below the start after clamping, the loop does not run, and high, low and
        // start price stay NaN or unset.
        for (int index = startIndex; index <= endIndex; index++)
        {
            if (index < cachedData.Count)
            {
                cachedData[index].field_values.TryGetValue(QuoteFields.latest, out FieldValue latestObj);
                double latest = latestObj.ValueAsDouble();
                if (!double.IsNaN(latest))
                {
                    // High and low track the latest price of each item and skip NaN, so they stay
                    // NaN only when no item in range has a price.
                    maxPrice = double.IsNaN(maxPrice) ? latest : Math.Max(latest, maxPrice);
                    minPrice = double.IsNaN(minPrice) ? latest : Math.Min(latest, minPrice);
                }
                // The start price is the latest price of the first item in range, even if that
                // price is NaN, which makes the amplitude NaN.
                if (index == startIndex)
                {
                    res.StartPrice = latest;
                }
            }
        }

        // Volume and amount are read from the end item as running totals for the session. The
        // average price divides amount by volume, and futures also divide by the trade unit.
        TrendReplyDataItem lastTrend = cachedData[endIndex];
        lastTrend.field_values.TryGetValue(QuoteFields.TransactionVolume, out FieldValue sumVolumeObj);
        double sumVolume = sumVolumeObj.ValueAsDouble();
        lastTrend.field_values.TryGetValue(QuoteFields.transaction_amount, out FieldValue sumAmountObj);
        double sumAmount = sumAmountObj.ValueAsDouble();
        if (ChartFunction.CurrentSecurity.Market.IsHomeFutures() || ChartFunction.CurrentSecurity.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiStockB, Markets.ShenzhenStockA, Markets.ShenzhenStockB))
        {
            double unit = DrawlineManager.GetInstance().GetTradeUnit(ChartFunction.CurrentSecurity);
            // When the range starts at the first item or covers one item, the end totals are used
            // as they are. Otherwise the start item's totals are subtracted, for example
            // (5,000,000 - 2,000,000) / (100,000 - 40,000) = 50.
            if (startIndex == 0 || startIndex == endIndex)
            {
                if (ChartFunction.CurrentSecurity.Market.IsHomeFutures())
                {
                    res.AveragePrice = sumVolume > 0 ? (sumAmount / sumVolume / unit) : double.NaN;
                }
                else
                {
                    res.AveragePrice = sumVolume > 0 ? (sumAmount / sumVolume) : double.NaN;
                }
            }
            else
            {
                TrendReplyDataItem curStartReply = cachedData[Math.Min(startIndex, endIndex)];
                curStartReply.field_values.TryGetValue(QuoteFields.TransactionVolume, out FieldValue startSumVolumeObj);
                double startSumVolume = startSumVolumeObj.ValueAsDouble();
                curStartReply.field_values.TryGetValue(QuoteFields.transaction_amount, out FieldValue startSumAmountObj);
                double startSumAmount = startSumAmountObj.ValueAsDouble();
                if (ChartFunction.CurrentSecurity.Market.IsHomeFutures())
                {
                    res.AveragePrice = (sumVolume - startSumVolume) > 0 ? ((sumAmount - startSumAmount) / (sumVolume - startSumVolume) / unit) : double.NaN;
                }
                else
                {
                    res.AveragePrice = (sumVolume - startSumVolume) > 0 ? ((sumAmount - startSumAmount) / (sumVolume - startSumVolume)) : double.NaN;
                }
            }
        }
        else
        {
            // Markets other than home futures and the four listed exchange A and B boards get no
            // average price.
            res.AveragePrice = double.NaN;
        }
        res.HighPrice = maxPrice;
        res.LowPrice = minPrice;
        // Amplitude is the high-low range as a percentage of the start price. For example, high
        // 11, low 9 and start 10 give 20, and it is NaN unless the start price is positive.
        res.Amplitude = res.StartPrice > 0 ? ((res.HighPrice - res.LowPrice) / res.StartPrice) * 100 : double.NaN;
        return res;
    }

    /// <summary>
    /// K线
    /// 通过指定索引区间 获取区间内的行情统计
    /// </summary>
    private NewBoxLineDataModel GetStockCandleData(SortedDictionary<DateTime, Dictionary<Field, FieldValue>> cachedData, int startIndex, int endIndex)
    {
        // The sorted keys are copied to a list so bars can be reached by position, matching the
        // indices from GetPointIndex.
        List<DateTime> allKLineDateTime = cachedData.Keys.ToList();
        NewBoxLineDataModel res = new NewBoxLineDataModel();
        double totalVolume = 0;
        double totalAmount = 0;
        double maxPrice = double.NaN;
        double minPrice = double.NaN;
        double totalUpCandleCount = 0;
        double totalDownCandleCount = 0;
        double totalEqualCandleCount = 0;
        // The same clamping as the trend summarizer applies: negative start to 0, empty data
        // returns a new model, and an end past the last bar is clamped.
        if (startIndex < 0)
        {
            startIndex = 0;
        }
        if (allKLineDateTime.Count <= 0)
        {
            return res;
        }
        if (allKLineDateTime.Count > 0 && endIndex >= allKLineDateTime.Count)
        {
            endIndex = allKLineDateTime.Count - 1;
        }
        for (int index = startIndex; index <= endIndex; index++)
        {
            if (index < allKLineDateTime.Count)
            {
                DateTime key = allKLineDateTime[index];
                // Each bar's high, low, open and close are read with the indexer, so those fields
                // must be present. Volume and amount are optional and stay NaN when missing.
                if (cachedData.ContainsKey(key))
                {
                    Dictionary<Field, FieldValue> candleData = cachedData[key];
                    double curCandleHigh = candleData[QuoteFields.high].ValueAsDouble();
                    double curCandleLow = candleData[QuoteFields.low].ValueAsDouble();
                    double curCandleOpeningPrice = candleData[QuoteFields.open].ValueAsDouble();
                    double curCandleClosedPrice = candleData[QuoteFields.close].ValueAsDouble();
                    double curCandleVolume = double.NaN;
                    double curCandleAmount = double.NaN;
                    if (candleData.ContainsKey(QuoteFields.TransactionVolume))
                    {
                        curCandleVolume = candleData[QuoteFields.TransactionVolume].ValueAsDouble();
                    }
                    if (candleData.ContainsKey(QuoteFields.transaction_amount))
                    {
                        curCandleAmount = candleData[QuoteFields.transaction_amount].ValueAsDouble();
                    }
                    // A bar adds to the high and low only when both of its values are present, so
                    // the range reflects the bars' own highs and lows, not their closes.
                    if (!double.IsNaN(curCandleHigh) && !double.IsNaN(curCandleLow))
                    {
                        maxPrice = double.IsNaN(maxPrice) ? curCandleHigh : Math.Max(curCandleHigh, maxPrice);
                        minPrice = double.IsNaN(minPrice) ? curCandleLow : Math.Min(curCandleLow, minPrice);
                    }
                    if (curCandleClosedPrice.Equals(curCandleOpeningPrice))
                    {
                        totalEqualCandleCount++;
                    }
                    else if (curCandleClosedPrice > curCandleOpeningPrice)
                    {
                        totalUpCandleCount++;
                    }
                    else
                    {
                        totalDownCandleCount++;
                    }

                    if (!double.IsNaN(curCandleVolume))
                    {
                        totalVolume += curCandleVolume;
                    }
                    if (!double.IsNaN(curCandleAmount))
                    {
                        totalAmount += curCandleAmount;
                    }
                    // The start price for the first bar in range is the previous bar's close when
                    // there is one. At index 0 it is the bar's prev_close field if present,
                    // otherwise its open.
                    if (index == startIndex)
                    {
                        if (index > 0)
                        {
                            DateTime preKLineDateTime = allKLineDateTime[index - 1];
                            if (cachedData.ContainsKey(preKLineDateTime))
                            {
                                Dictionary<Field, FieldValue> preStart = cachedData[preKLineDateTime];
                                res.StartPrice = preStart[QuoteFields.close].ValueAsDouble();
                            }
                            else
                            {
                                res.StartPrice = curCandleClosedPrice;
                            }
                        }
                        else if (candleData.ContainsKey(QuoteFields.prev_close))
                        {
                            double preClose = candleData[QuoteFields.prev_close].ValueAsDouble();
                            res.StartPrice = preClose;
                        }
                        else
                        {
                            res.StartPrice = curCandleOpeningPrice;
                        }
                    }
                }
            }
        }

        // The candle average divides the summed amount by the summed volume over the range.
        // Futures also divide by the trade unit, and unlisted markets get NaN.
        if (ChartFunction.CurrentSecurity.Market.IsHomeFutures())
        {
            double tradeUnit = DrawlineManager.GetInstance().GetTradeUnit(ChartFunction.CurrentSecurity);
            res.AveragePrice = totalVolume > 0 ? (totalAmount / totalVolume) / tradeUnit : double.NaN;
        }
        else if (ChartFunction.CurrentSecurity.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiStockB, Markets.ShenzhenStockA, Markets.ShenzhenStockB))
        {
            res.AveragePrice = totalVolume > 0 ? (totalAmount / totalVolume) : double.NaN;
        }
        else
        {
            res.AveragePrice = double.NaN;
        }
        res.HighPrice = maxPrice;
        res.LowPrice = minPrice;
        // Amplitude uses the same formula as the trend path, measured against the start price
        // chosen above.
        res.Amplitude = res.StartPrice > 0 ? ((res.HighPrice - res.LowPrice) / res.StartPrice) * 100 : double.NaN;
        return res;
    }
}
