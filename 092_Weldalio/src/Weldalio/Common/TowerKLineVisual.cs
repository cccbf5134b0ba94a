/*
 * Draws a tower-line price chart into this DrawingVisual. Each visible candle point becomes one or
 * two vertical bars, or one-pixel vertical lines when the stick width is 1, in rise or fall
 * colours. DoPlot first seeds two running prices, a start close and an end close, either from five
 * extra leading cache entries or from the series' previous close. It then feeds the points in
 * order to CalculatePointToList, which classifies each close against those prices, queues geometry
 * in four lists and moves the prices on. Finally DoPlot strokes the queued lines and draws the
 * queued rectangles. Each point's colour depends on the prices left by earlier points, so both the
 * point order and the reseeding before the loop matter.
 */
using GalvoLin.Interface;
using Weldalio.DataVisualization.Interface;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Common
{
    /// <summary>
    /// Keeps the plot area, series data, pens and brushes of CandleParameter and changes only how
    /// each point is turned into geometry.
    /// </summary>
    public class TowerKLineVisual : CandleVisual
    {
        /// <summary>
        ///  当前宝塔线柱子的起始收盘价
        /// </summary>
        private double _towerStartClose;
        /// <summary>
        /// 当前宝塔线柱子的终止收盘价
        /// </summary>
        private double _towerEndClose;

        /// <summary>
        /// 上涨柱线集合
        /// </summary>
        private readonly List<LinePoint> list_rise_line = new List<LinePoint>();
        /// <summary>
        /// 上涨柱线集合
        /// </summary>
        private readonly List<LinePoint> list_rise_rectangle = new List<LinePoint>();
        /// <summary>
        /// 下跌柱线集合
        /// </summary>
        private readonly List<LinePoint> list_fall_line = new List<LinePoint>();
        /// <summary>
        /// 下跌柱线集合
        /// </summary>
        private readonly List<LinePoint> list_fall_rectangle = new List<LinePoint>();
        /// <summary>
        /// Reused between plots. When IsUseDrawLine is false, it is cleared and refilled with every
        /// rise segment, then stroked with the rise pen.
        /// </summary>
        private readonly StreamGeometry streamGeoRedLine = new StreamGeometry();
        /// <summary>
        /// The fall-colour counterpart of streamGeoRedLine, stroked with the fall pen.
        /// </summary>
        private readonly StreamGeometry streamGeoGreenLine = new StreamGeometry();

        #region method from IPaintVisual

        public override DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        /// <summary>
        /// Rebuilds the whole drawing on every call. RenderOpen discards the previous content, so
        /// each exit path must Close the context for the new drawing, which may be empty, to take
        /// effect. Everything drawn is clipped to plot_area.
        /// </summary>
        public override void DoPlot()
        {
            var draw_context = this.RenderOpen();
            draw_context.PushClip(new RectangleGeometry(CandleParameter.plot_area));

            this.list_rise_line.Clear();
            this.list_rise_rectangle.Clear();
            this.list_fall_line.Clear();
            this.list_fall_rectangle.Clear();

            // With no data the context is closed right away, which leaves the visual blank.
            if (CandleParameter.series_data == null
                || CandleParameter.series_data.is_empty)
            {
                draw_context.Close();
                return;
            }

            var current_series_data = CandleParameter.series_data ;
            // Counts how many stick slots fit across the plot area, truncated. For example, a
            // width of 600 with stickInterval 2 and stickWidth 8 gives 600 / 10 = 60, so only the
            // first 60 points are processed.
            int visibleCount = (int) (CandleParameter.plot_area.Width / (current_series_data.stickInterval + current_series_data.stickWidth));
            
            #region 优化绘制，从缓存PaintMessage中拿已计算好的指标数据（参考分时图）
            // A list snapshot of the cache, so that FindIndex and positional access work on one
            // ordered copy. Each point is matched against this full copy, including any five
            // leading entries.
            List<KeyValuePair<DateTime, Dictionary<Field, FieldValue>>> copyFieldValueCache = CandleParameter.FieldValueCacheDic.ToList();

            List<KeyValuePair<DateTime, Dictionary<Field, FieldValue>>> currentCache = new List<KeyValuePair<DateTime, Dictionary<Field, FieldValue>>>(copyFieldValueCache);

            //pannel显示第6个（index=5）画线条(绘制前5个数据等数量的无线条)，依次向右画线条。
            if (CandleParameter.FieldValueCacheDic.Count - 5 == CandleParameter.series_data.points.Count)
            {
                // Taken when the cache holds exactly five more entries than the series, for
                // example 65 entries against 60 points (64 or 66 would not qualify). Those five
                // leading entries are replayed so that the running prices have a history before
                // the first drawn point.
                CalculateStartAndCloseByMoreFive(currentCache);
                //绘制前五个数据等数量的无线条。
                currentCache.RemoveRange(0, 5);
            }
            else
            {
                // Otherwise both running prices start at the series' previous close, so the first
                // point is compared against a zero-height tower.
                _towerStartClose = current_series_data.pre_close;
                _towerEndClose = current_series_data.pre_close;
            }

            int count = 0;
            // Points are consumed in series order, and each call changes the running prices.
            // Reordering or skipping calls would change the colours of every later point.
            foreach (CandlePoint fickData in current_series_data.points)
            {
                // Points beyond the visible slot count are not processed at all, so they neither
                // draw anything nor move the running prices.
                if (count == visibleCount)
                {
                    break;
                }

                // count also serves as the slot index when this is the main candle chart.
                this.CalculatePointToList(count, fickData, current_series_data, CandleParameter.plot_area, copyFieldValueCache);
                ++count;
            }

            #endregion

            //清空
            this.streamGeoRedLine.Clear();
            // Both reused geometries are emptied, so only this plot's segments end up in them.
            this.streamGeoGreenLine.Clear();

            /* logical draw for rise/fall line points. */
            if (IsUseDrawLine)
            {
                // Per-line path: one DrawLine call for each queued segment, with the colour coming
                // from the border pens.
                foreach (var linePoint in this.list_rise_line)
                {
                    draw_context.DrawLine(CandleParameter.border_rise_pen, linePoint.Start, linePoint.End);
                }


                foreach (var linePoint in this.list_fall_line)
                {
                    draw_context.DrawLine(CandleParameter.border_fall_pen, linePoint.Start, linePoint.End);
                }
            }
            else
            {
                // Batched path: all rise segments go into one StreamGeometry. Each segment is its
                // own open, unfilled figure with a stroked line, so the pen draws it and the brush
                // has nothing to fill.
                using (StreamGeometryContext sgc = streamGeoRedLine.Open())
                {

                    foreach (var linePoint in this.list_rise_line)
                    {
                        sgc.BeginFigure(linePoint.Start, false,
                                        false);
                        sgc.LineTo(linePoint.End, true, false);

                    }
                    sgc.Close();
                }
                draw_context.DrawGeometry(Weldalio.UI.Theme.Brushes[UI.BrushKeys.F1], CandleParameter.border_rise_pen, streamGeoRedLine);


                // The same batching for the fall segments, using the fall pen and brush.
                using (StreamGeometryContext sgc = streamGeoGreenLine.Open())
                {

                    foreach (var linePoint in this.list_fall_line)
                    {
                        sgc.BeginFigure(linePoint.Start, false,
                                        false);
                        sgc.LineTo(linePoint.End, true, false);

                    }
                    sgc.Close();
                }
                draw_context.DrawGeometry(CandleParameter.body_fall_brush, CandleParameter.border_fall_pen, streamGeoGreenLine);
            }


            // Below a stick width of just over 1, no rectangles are drawn. A width of exactly 1
            // never queues rectangles, but a width below 1 does, and those rectangles are dropped
            // here.
            if (current_series_data.stickWidth <= 1)
            {
                draw_context.Close();
                return;
            }
                

            /* logical draw for rise/fall rectangle's points. */
            foreach (var rect in this.list_rise_rectangle)
            {
                var leftTopPoint = rect.Start;
                /*　柱子左边缘紧贴上一根柱子导致 看起来很挤 要移一下位置 */
                leftTopPoint.X += 0.3;
                var rightBtmPoint = rect.End;
                // Rect(Point, Point) takes the bounding box of both corners, so a negative height
                // computed upstream still gives a valid rectangle.
                draw_context.DrawRectangle(Weldalio.UI.Theme.Brushes[UI.BrushKeys.F1], CandleParameter.border_rise_pen, new Rect(leftTopPoint, rightBtmPoint));
            }

            foreach (var rect in this.list_fall_rectangle)
            {
                // Only the rise rectangles get the 0.3 offset; the fall rectangles keep their
                // computed left edge.
                var leftTopPoint = rect.Start;
                var rightBtmPoint = rect.End;
                draw_context.DrawRectangle(CandleParameter.body_fall_brush, CandleParameter.border_fall_pen, new Rect(leftTopPoint, rightBtmPoint));
            }

            draw_context.Close();
        }

        /// <summary>
        /// Replays the first five cache entries through the same classification rules as
        /// CalculatePointToList, without producing geometry, to set the running prices. Entry 0
        /// sets start to its close and end to its prev_close, and each later entry then moves one
        /// or both prices. For example, entry 0 with close 10 and prev_close 9 gives start 10 and
        /// end 9. Entry 1 with close 12 is then not the standard case, since 9 is not between 10
        /// and 12. It is rising and above end, so start becomes 12 and end takes the old start, 10.
        /// </summary>
        private void CalculateStartAndCloseByMoreFive(List<KeyValuePair<DateTime, Dictionary<Field, FieldValue>>> list)
        {
            // The caller invokes this only when the cache has five more entries than a non-empty
            // series, so all five entries exist.
            var firstFiveList = list.Take(5).ToList();

            for (int i = 0; i < firstFiveList.Count; i++)
            {
                FieldValue v;
                // If a field is missing, TryGetValue leaves the out value at its default.
                firstFiveList[i].Value.TryGetValue(QuoteFields.close, out v);
                FieldValue v1;
                firstFiveList[i].Value.TryGetValue(QuoteFields.prev_close, out v1);

                double currentClose = v.ValueAsDouble();
                double preclose = v1.ValueAsDouble();

                if(i == 0)
                {
                    _towerStartClose = currentClose;
                    _towerEndClose = preclose;

                    continue;
                }

                // isRise means the close is strictly above the current start price.
                bool isRise = currentClose > _towerStartClose;
                //当前周期是买涨
                if ((_towerEndClose > _towerStartClose && _towerEndClose < currentClose)
                    || (_towerEndClose > currentClose && _towerEndClose < _towerStartClose)) // 标准的买涨周期
                {
                    // Reached when end lies strictly between start and the close, that is start <
                    // end < close or close < end < start. The direction comes from prev_close
                    // against start, or from end against start when those two are equal. Rising: a
                    // close above end becomes the new start, otherwise it becomes the new end.
                    // Falling mirrors this, with a close below end becoming the new start.
                    if (preclose - _towerStartClose == 0 ? _towerEndClose > _towerStartClose : preclose > _towerStartClose)
                    {
                        if (currentClose > _towerEndClose)
                        {
                            _towerStartClose = currentClose;
                        }
                        else
                        {
                            _towerEndClose = currentClose;
                        }
                    }
                    else
                    {
                        if (currentClose < _towerEndClose)
                        {
                            _towerStartClose = currentClose;
                        }
                        else
                        {
                            _towerEndClose = currentClose;
                        }
                    }
                }
                else if (isRise)
                {
                    //买涨
                    if (currentClose <= _towerEndClose)
                    {

                        // Rising but not above end: only end follows the close.
                        _towerEndClose = currentClose;
                    }
                    else
                    {
                        // Rising above end: the close becomes the new start and the old start
                        // becomes the new end. For example, start 10, end 9 and close 12 give
                        // start 12 and end 10.
                        double tempVal = _towerStartClose;
                        if (currentClose > _towerEndClose)
                        {
                            _towerStartClose = currentClose;
                        }
                        _towerEndClose = tempVal;
                    }
                }
                else
                {
                    //买跌
                    if (currentClose >= _towerEndClose)
                    {
                        // Falling, meaning the close is not above start: a close at or above end
                        // moves only end.
                        _towerEndClose = currentClose;
                    }
                    else
                    {
                        // Falling below end: the close becomes start and the old start becomes
                        // end. For example, start 12, end 10 and close 8 give start 8 and end 12.
                        double tempVal = _towerStartClose;
                        if (currentClose < _towerEndClose)
                        {
                            _towerStartClose = currentClose;
                        }
                        _towerEndClose = tempVal;
                    }
                }

            }
        }

        /// <summary>
        /// 计算point和宝塔线，并添加到绘制集合
        /// </summary>
        /// <param name="i"></param>
        /// <param name="point_data"></param>
        /// <param name="current_series_data"></param>
        /// <param name="plot_area"></param>
        /// <param name="fieldValueCacheList"></param>
        private void CalculatePointToList(int i, CandlePoint point_data, CandleLineDataSet current_series_data, Rect plot_area, List<KeyValuePair<DateTime, Dictionary<Field, FieldValue>>> fieldValueCacheList)
        {
            // The whole body is guarded. In every branch the running prices are updated only after
            // the geometry is queued, so an exception thrown earlier in the body leaves them
            // unchanged for the next point.
            try
            {
                double candleWidth = current_series_data.stickWidth;
                var point_of_top_left = plot_area.TopLeft; //绘图部分的左上角坐标 相对于visual
                double height = plot_area.Height;
                double preclose = double.NaN;
                double curClose = double.NaN;
                // A snapshot of start taken before this point's update; it decides isRiseCurrent.
                double pricenPrice = _towerStartClose;

                //找到匹配的数据
                var index = fieldValueCacheList.FindIndex(a => a.Key == point_data.date_time);
                // The point is matched by time in the full cache copy. At index 0 there is no
                // earlier entry, so the series' previous close is used as the prior close. If the
                // time is not in the cache, FindIndex gives -1, and reading entry -2 throws into
                // the catch, so that point draws nothing.
                if (index == 0)
                {
                    preclose = current_series_data.pre_close;
                    curClose = current_series_data.pre_close;//无法获取的情况下 假设上一周期收盘价就是当前周期期初价
                }
                else
                {
                    // Otherwise the prior cache entry supplies curClose. In the standard case it
                    // sets the direction whenever it differs from start.
                    FieldValue v;
                    fieldValueCacheList[index - 1].Value.TryGetValue(QuoteFields.close, out v);
                    FieldValue v1;
                    fieldValueCacheList[index - 1].Value.TryGetValue(QuoteFields.prev_close, out v1);
                    preclose = v1.ValueAsDouble();
                    curClose = v.ValueAsDouble();
                }
                // On the main candle chart the loop counter is the slot. Otherwise the x axis maps
                // the time to a slot, and a negative result skips the point without touching the
                // running prices.
                var point_index = CandleParameter.isMainCandle ? i : CandleParameter.axis_x.value_to_index(point_data.date_time); //获取index

                if (point_index < 0)
                {
                    return;
                }

                double startXRect = double.NaN; // 上一个柱子起点X
                double lastHeightRect = double.NaN;   //上一个柱子起点高度
                // Left edge of the slot. For example, slot 3 with stickWidth 8, stickInterval 2
                // and leftDefaultMargin 4 gives 3 * 10 + 4 = 34, and point_x2 = 34 + (8 - 1) / 2 =
                // 37.5. With stickWidth 1, point_x2 equals point_x1, and that x is where the
                // one-pixel lines go.
                double point_x1 = point_index*(candleWidth + current_series_data.stickInterval) + current_series_data.leftDefaultMargin; // 本柱子的起点x
                double point_x2 = point_x1 + (candleWidth - 1)/2; // 本柱子终点点x
                double point_y1 = double.NaN;  // 起点高度
                double endXLine = point_x2; // 上一条线终点X
                double lastHeightLine = double.NaN; // 上一个线终点Y
                // Used only in the non-standard case: true when the close is strictly above the
                // start price.
                bool isRiseCurrent = point_data.close > pricenPrice;

                //当前周期是买涨周期
                if ((_towerEndClose > _towerStartClose && _towerEndClose < point_data.close)
                    || (_towerEndClose > point_data.close && _towerEndClose < _towerStartClose))
                {
                    // Standard case, where end lies strictly between start and this close. Two
                    // stacked pieces are queued in opposite colours: an outer one from the close
                    // to end and an inner one from end to start. isRiseFlag picks the colours,
                    // from the previous cache close against start, or from end against start when
                    // those two are equal.
                    bool isRiseFlag = curClose - _towerStartClose == 0 ? _towerEndClose > _towerStartClose : curClose > _towerStartClose; // 标准的买涨周期
                    if (candleWidth == 1)
                    {
                        if (isRiseFlag)
                        {

                            // A price becomes a y value as height * (1 - ratio), with the first
                            // point's open passed as the reference. For example, height 200 and
                            // ratio 0.25 give y 150, measured from the plot area's top, and the
                            // plot area's top-left is then added.
                            point_y1 = height * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.close, current_series_data.points[0].open, this.IsUsePercentage));
                            var _point_y2 = height * (1 - CandleParameter.axis_y.ConvertValueToRatio(_towerEndClose, current_series_data.points[0].open, this.IsUsePercentage));

                            //外部红色的线
                            endXLine = point_x2;
                            var _pointTopLeft = new Point(point_x2 + point_of_top_left.X, point_y1 + point_of_top_left.Y);
                            var _pointBottomRight = new Point(endXLine + point_of_top_left.X, _point_y2 + point_of_top_left.Y);

                            // Both end points share the same x, making a vertical segment.
                            // FixStraightLinePoints adjusts the pair before it is queued.
                            Point[] _points = ChartHelpers.FixStraightLinePoints(_pointTopLeft, _pointBottomRight, 1.0);
                            Point _pointTopLeftXline = _points[0];
                            Point _pointBootmRightXline = _points[1];
                            list_rise_line.Add(new LinePoint
                            {
                                Start = _pointTopLeftXline,
                                End = _pointBootmRightXline,
                            });

                            //内部绿色的线
                            _point_y2 = height * (1 - CandleParameter.axis_y.ConvertValueToRatio(_towerEndClose, current_series_data.points[0].open, this.IsUsePercentage));
                            var _point_y3 = height * (1 - CandleParameter.axis_y.ConvertValueToRatio(_towerStartClose, current_series_data.points[0].open, this.IsUsePercentage));

                            //内部绿色的线
                            endXLine = point_x2;
                            _pointTopLeft = new Point(point_x2 + point_of_top_left.X, _point_y2 + point_of_top_left.Y);
                            _pointBottomRight = new Point(endXLine + point_of_top_left.X, _point_y3 + point_of_top_left.Y);

                            _points = ChartHelpers.FixStraightLinePoints(_pointTopLeft, _pointBottomRight, 1.0);
                            _pointTopLeftXline = _points[0];
                            _pointBootmRightXline = _points[1];
                            list_fall_line.Add(new LinePoint
                            {
                                Start = _pointTopLeftXline,
                                End = _pointBootmRightXline,
                            });


                            lastHeightRect = point_y1;
                            lastHeightLine = _point_y3;

                            // The prices then move as in the seed pass: a close above end becomes
                            // start, otherwise it becomes end.
                            if (point_data.close > _towerEndClose)
                            {
                                _towerStartClose = point_data.close;
                            }
                            else
                            {
                                _towerEndClose = point_data.close;
                            }
                        }
                        else
                        {
                            // Falling flag: an outer fall-coloured segment from end to the close
                            // and an inner rise-coloured segment from start to end.
                            var _point_y1 = height * (1 - CandleParameter.axis_y.ConvertValueToRatio(_towerEndClose, current_series_data.points[0].open, this.IsUsePercentage));
                            var _point_y2 = height * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.close, current_series_data.points[0].open, this.IsUsePercentage));
                            //外部绿色的线
                            endXLine = point_x2;
                            var _pointTopLeft = new Point(point_x2 + point_of_top_left.X, _point_y1 + point_of_top_left.Y);
                            var _pointBottomRight = new Point(endXLine + point_of_top_left.X, _point_y2 + point_of_top_left.Y);

                            Point[] _points = ChartHelpers.FixStraightLinePoints(_pointTopLeft, _pointBottomRight, 1.0);
                            Point _pointTopLeftXline = _points[0];
                            Point _pointBootmRightXline = _points[1];
                            list_fall_line.Add(new LinePoint
                            {
                                Start = _pointTopLeftXline,
                                End = _pointBootmRightXline,
                            });

                            //内部红色的线
                            _point_y1 = height * (1 - CandleParameter.axis_y.ConvertValueToRatio(_towerStartClose, current_series_data.points[0].open, this.IsUsePercentage));
                            _point_y2 = height * (1 - CandleParameter.axis_y.ConvertValueToRatio(_towerEndClose, current_series_data.points[0].open, this.IsUsePercentage));

                            //内部红线的线
                            endXLine = point_x2;
                            _pointTopLeft = new Point(point_x2 + point_of_top_left.X,_point_y1 + point_of_top_left.Y);
                            _pointBottomRight = new Point(endXLine + point_of_top_left.X,
                                _point_y2 + point_of_top_left.Y);

                            _points = ChartHelpers.FixStraightLinePoints(_pointTopLeft, _pointBottomRight, 1.0);
                            _pointTopLeftXline = _points[0];
                            _pointBootmRightXline = _points[1];
                            list_rise_line.Add(new LinePoint
                            {
                                Start = _pointTopLeftXline,
                                End = _pointBootmRightXline,
                            });


                            lastHeightRect = _point_y1;
                            lastHeightLine = _point_y2;

                            // A close below end becomes start; otherwise it becomes end.
                            if (point_data.close < _towerEndClose)
                            {
                                _towerStartClose = point_data.close;
                            }
                            else
                            {
                                _towerEndClose = point_data.close;
                            }
                        }
                    }
                    else
                    {
                        //外部
                        if (isRiseFlag)
                        {
                            double lastRecHeight = double.NaN;
                            // Rectangle form of the same pair. Each piece spans the slot's full
                            // stickWidth from point_x1, and its height is the y difference between
                            // its two prices, which is negative when the second price maps above
                            // the first.
                            var _point_y1 = height * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.close, current_series_data.points[0].open, this.IsUsePercentage));
                            var _point_y2 = height * (1 - CandleParameter.axis_y.ConvertValueToRatio(_towerEndClose, current_series_data.points[0].open, this.IsUsePercentage));
                            lastRecHeight = _point_y2 - _point_y1;
                    
                            var _pointTopLeft = new Point(point_x1 + point_of_top_left.X,_point_y1 + point_of_top_left.Y);
                            var _pointBottomRight = new Point(point_x1 + point_of_top_left.X + candleWidth,_point_y1 + lastRecHeight + point_of_top_left.Y);
                            _pointTopLeft.X = ChartHelpers.fix_delta_value(_pointTopLeft.X);
                            _pointTopLeft.Y = ChartHelpers.fix_delta_value(_pointTopLeft.Y);
                            _pointBottomRight.X = ChartHelpers.fix_delta_x_value(_pointBottomRight.X);
                            _pointBottomRight.Y = ChartHelpers.fix_delta_value(_pointBottomRight.Y);
                            list_rise_rectangle.Add(new LinePoint
                            {
                                Start = _pointTopLeft,
                                End = _pointBottomRight,
                            });

                            //绘制内部绿色的柱子
                            lastRecHeight = 0;
                             // With a rising flag, the inner piece goes into the fall list and
                             // spans end to start.
                             _point_y1 = height * (1 - CandleParameter.axis_y.ConvertValueToRatio(_towerEndClose, current_series_data.points[0].open, this.IsUsePercentage));
                             _point_y2 = height * (1 - CandleParameter.axis_y.ConvertValueToRatio(_towerStartClose, current_series_data.points[0].open, this.IsUsePercentage));
                            lastRecHeight = _point_y2 - _point_y1;
                            _pointTopLeft = new Point(point_x1 + point_of_top_left.X,_point_y1 + point_of_top_left.Y);
                              _pointBottomRight = new Point(point_x1 + point_of_top_left.X + candleWidth,
                                _point_y1 + lastRecHeight + point_of_top_left.Y);
                            _pointTopLeft.X = ChartHelpers.fix_delta_value(_pointTopLeft.X);
                            _pointTopLeft.Y = ChartHelpers.fix_delta_value(_pointTopLeft.Y);
                            _pointBottomRight.X = ChartHelpers.fix_delta_x_value(_pointBottomRight.X);
                            _pointBottomRight.Y = ChartHelpers.fix_delta_value(_pointBottomRight.Y);
                            list_fall_rectangle.Add(new LinePoint
                                {
                                    Start = _pointTopLeft,
                                    End = _pointBottomRight,
                                });

                            lastHeightRect = _point_y1;

                            // The state update matches the one-pixel rising branch.
                            if (point_data.close > _towerEndClose)
                            {
                                _towerStartClose = point_data.close;
                            }
                            else
                            {
                                _towerEndClose = point_data.close;
                            }
                        }
                        else
                        {
                            double lastRecHeight = double.NaN;

                            //外部绿色的柱子
                            var _point_y1 = height * (1 - CandleParameter.axis_y.ConvertValueToRatio(_towerEndClose, current_series_data.points[0].open, this.IsUsePercentage));
                            var _point_y2 = height * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.close, current_series_data.points[0].open, this.IsUsePercentage));
                            lastRecHeight = _point_y2 - _point_y1;
                    
                            var _pointTopLeft = new Point(point_x1 + point_of_top_left.X,
                                _point_y1 + point_of_top_left.Y);
                            var _pointBottomRight = new Point(point_x1 + point_of_top_left.X + candleWidth,
                                _point_y1 + lastRecHeight + point_of_top_left.Y);
                            _pointTopLeft.X = ChartHelpers.fix_delta_value(_pointTopLeft.X);
                            _pointTopLeft.Y = ChartHelpers.fix_delta_value(_pointTopLeft.Y);
                            _pointBottomRight.X = ChartHelpers.fix_delta_x_value(_pointBottomRight.X);
                            _pointBottomRight.Y = ChartHelpers.fix_delta_value(_pointBottomRight.Y);
                            list_fall_rectangle.Add(new LinePoint
                            {
                                Start = _pointTopLeft,
                                End = _pointBottomRight,
                            });

                            //绘制内部红色的柱子
                            lastRecHeight = 0;
                            _point_y1 = height * (1 - CandleParameter.axis_y.ConvertValueToRatio(_towerStartClose, current_series_data.points[0].open, this.IsUsePercentage));
                             _point_y2 = height * (1 - CandleParameter.axis_y.ConvertValueToRatio(_towerEndClose, current_series_data.points[0].open, this.IsUsePercentage));
                            lastRecHeight = _point_y2 - _point_y1;
                             _pointTopLeft = new Point(point_x1 + point_of_top_left.X,
                                _point_y1 + point_of_top_left.Y);
                             _pointBottomRight = new Point(point_x1 + point_of_top_left.X + candleWidth,
                                _point_y1 + lastRecHeight + point_of_top_left.Y);
                            _pointTopLeft.X = ChartHelpers.fix_delta_value(_pointTopLeft.X);
                            _pointTopLeft.Y = ChartHelpers.fix_delta_value(_pointTopLeft.Y);
                            _pointBottomRight.X = ChartHelpers.fix_delta_x_value(_pointBottomRight.X);
                            _pointBottomRight.Y = ChartHelpers.fix_delta_value(_pointBottomRight.Y);
                            list_rise_rectangle.Add(new LinePoint
                                {
                                    Start = _pointTopLeft,
                                    End = _pointBottomRight,
                                });

                            lastHeightRect = _point_y1;

                            if (point_data.close < _towerEndClose)
                            {
                                _towerStartClose = point_data.close;
                            }
                            else
                            {
                                _towerEndClose = point_data.close;
                            }
                        }
                    }

                }
                else //不是标准的宝塔线用线绘制
                {
                    // Non-standard case: a single piece between start and this close. Its colour
                    // depends on where the close lands relative to end, not on direction alone.
                    if (candleWidth == 1)
                    {
                        if (isRiseCurrent)
                        {
                            // The price on the close's side of start sets point_y1 when rising,
                            // and start sets it when falling. Either way the segment spans start
                            // and the close.
                            point_y1 = height*(1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.close, current_series_data.points[0].open, this.IsUsePercentage));
                            lastHeightLine = height*(1 - CandleParameter.axis_y.ConvertValueToRatio(_towerStartClose, current_series_data.points[0].open, this.IsUsePercentage));
                        }
                        else
                        {
                              point_y1 = height * (1 - CandleParameter.axis_y.ConvertValueToRatio(_towerStartClose, current_series_data.points[0].open, this.IsUsePercentage));
                              lastHeightLine = height * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.close, current_series_data.points[0].open, this.IsUsePercentage));
                        }

                        endXLine = point_x2;
                        Point _pointTopLeft = new Point(point_x2 + point_of_top_left.X, point_y1 + point_of_top_left.Y);
                        Point _pointBottomRight = new Point(endXLine + point_of_top_left.X, lastHeightLine + point_of_top_left.Y);

                        Point[] _points = ChartHelpers.FixStraightLinePoints(_pointTopLeft, _pointBottomRight, 1.0);
                        Point _pointTopLeftXline = _points[0];
                        Point _pointBootmRightXline = _points[1];

                        if (isRiseCurrent)
                        {
                            // A rising close that is not above the end close is still drawn
                            // in the fall colour, and in that case the start close is left
                            // unchanged.
                            if (point_data.close <= _towerEndClose)
                            {
                                list_fall_line.Add(new LinePoint
                                    {
                                        Start = _pointTopLeftXline,
                                        End = _pointBootmRightXline,
                                    });
                                _towerEndClose = point_data.close;
                            }
                            else
                            {
                                // Rising above end: rise colour, the close becomes start and the
                                // old start becomes end. For example, start 10, end 9 and close 12
                                // leave start 12 and end 10.
                                list_rise_line.Add(new LinePoint
                                {
                                    Start = _pointTopLeftXline,
                                    End = _pointBootmRightXline,
                                });
                                double tempVal = _towerStartClose;
                                _towerStartClose = point_data.close;
                                _towerEndClose = tempVal;
                            }
                           
                        }
                        else
                        {
                            // Falling with the close at or above end: rise colour, and only end
                            // moves. For example, start 12, end 10 and close 11 leave start 12 and
                            // end 11.
                            if (point_data.close >= _towerEndClose)
                            {
                                list_rise_line.Add(new LinePoint
                                {
                                    Start = _pointTopLeftXline,
                                    End = _pointBootmRightXline,
                                });
                                _towerEndClose = point_data.close;
                            }
                            else
                            {
                                // Falling below end: fall colour, the close becomes start and the
                                // old start becomes end.
                                list_fall_line.Add(new LinePoint
                                {
                                    Start = _pointTopLeftXline,
                                    End = _pointBootmRightXline,
                                });
                                double tempVal = _towerStartClose;
                                _towerStartClose = point_data.close;
                                _towerEndClose = tempVal;
                            }
                        }

                    }
                    else
                    {
                        // Rectangle form: point_y1 comes from the close when rising and from start
                        // otherwise, and rec_height is the y difference to the other price.
                        double rec_height = double.NaN;

                        if (isRiseCurrent)
                        {
                            point_y1 = height*(1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.close, current_series_data.points[0].open, this.IsUsePercentage));
                            rec_height =height * (1 - CandleParameter.axis_y.ConvertValueToRatio(_towerStartClose, current_series_data.points[0].open, this.IsUsePercentage)) - point_y1;
                        }
                        else
                        {
                            point_y1 = height * (1 - CandleParameter.axis_y.ConvertValueToRatio(_towerStartClose, current_series_data.points[0].open, this.IsUsePercentage));
                            rec_height = height * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.close, current_series_data.points[0].open, this.IsUsePercentage)) - point_y1;
                        }

                        Point _pointTopLeft = new Point(point_x1 + point_of_top_left.X,point_y1 + point_of_top_left.Y);
                        Point _pointBottomRight = new Point(point_x1 + point_of_top_left.X + candleWidth,point_y1 + rec_height + point_of_top_left.Y);
                        _pointTopLeft.X = ChartHelpers.fix_delta_value(_pointTopLeft.X);
                        _pointTopLeft.Y = ChartHelpers.fix_delta_value(_pointTopLeft.Y);
                        _pointBottomRight.X = ChartHelpers.fix_delta_x_value(_pointBottomRight.X);
                        _pointBottomRight.Y = ChartHelpers.fix_delta_value(_pointBottomRight.Y);
                        
                        // The colour and state rules are the same as in the one-pixel branch
                        // above.
                        if (isRiseCurrent)
                        {
                            if (point_data.close <= _towerEndClose)
                            {
                                list_fall_rectangle.Add(new LinePoint
                                    {
                                        Start = _pointTopLeft,
                                        End = _pointBottomRight,
                                    });

                                _towerEndClose = point_data.close;
                            }
                            else
                            {
                                list_rise_rectangle.Add(new LinePoint
                                {
                                    Start = _pointTopLeft,
                                    End = _pointBottomRight,
                                });

                                double tempVal = _towerStartClose;
                                if (point_data.close > _towerEndClose)
                                {
                                    _towerStartClose = point_data.close;
                                }
                                _towerEndClose = tempVal;
                            }
                           
                        }
                        else
                        {
                            if (point_data.close >= _towerEndClose)
                            {
                                list_rise_rectangle.Add(new LinePoint
                                {
                                    Start = _pointTopLeft,
                                    End = _pointBottomRight,
                                });
                                _towerEndClose = point_data.close;
                            }
                            else
                            {
                                list_fall_rectangle.Add(new LinePoint
                                    {
                                        Start = _pointTopLeft,
                                        End = _pointBottomRight,
                                    });

                                double tempVal = _towerStartClose;
                                if (point_data.close < _towerEndClose)
                                {
                                    _towerStartClose = point_data.close;
                                }
                                _towerEndClose = tempVal;
                            }
                        }

                        lastHeightRect = point_y1;
                    }
                }
            }
            catch (Exception ex)
            {
                // The message and the full exception text go to the quote log. Nothing is
                // rethrown, so one bad point does not stop the rest of the plot.
                LogHelper.Quote.LogError("绘制宝塔线出错！" + ex.ToString());
            }

        }


        #endregion
    }
}
