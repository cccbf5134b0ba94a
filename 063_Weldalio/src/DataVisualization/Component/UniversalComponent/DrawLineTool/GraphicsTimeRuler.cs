/*
 * Draws a two-point time ruler: a vertical line at each point's X, a dotted horizontal line
 * between them at their mid height, an optional shaded band, and a label with the time span
 * between the two X positions. Draw and Contains repeat the same culling checks and the same
 * topY/bottomY computation, so the lines that can be clicked match the lines that are drawn, and a
 * change to one method must be copied to the other. The label converts both X positions to times
 * through the chart's X-axis handler. On candle charts it also counts candles from the pixel
 * spacing. Style values are copied once in the constructor from the time ruler entry of the shared
 * default properties.
 */
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using IntPoint = System.Windows.Point;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// 时间尺
    /// </summary>
    public class GraphicsTimeRuler:TwoPointGraphicsBase
    {
        /// <summary>
        /// Both points start at the origin, and Contains treats a start point at (0,0) as a ruler
        /// that has not been placed yet.
        /// </summary>
        public GraphicsTimeRuler():this(new IntPoint(),new IntPoint())
        {

        }
        /// <summary>
        /// Fixed style ID 79 and a display name identify this kind of drawing tool.
        /// </summary>
        public override int ID
        {
            get;
        } = 79;

        public override string Name
        {
            get;
        } = "时间尺";

        public GraphicsTimeRuler(IntPoint start, IntPoint end)
            : base(start, end)
        {
            // Each style value is read once here from the time ruler defaults, including whether
            // the lines extend to the plot top and bottom.
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.TimeRuler.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.TimeRuler.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.TimeRuler.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.TimeRuler.DashLineType;
            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.TimeRuler.BackgroundBrushKey;
            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.TimeRuler.BackgroundOpacity;
            BackgroundVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.TimeRuler.BackgroundVisible;
            IsExtendUpLine = NewLinePropertyManger.NewDrawlineDefaultProperty.TimeRuler.IsExtendUpLine;
            IsExtendDownLine = NewLinePropertyManger.NewDrawlineDefaultProperty.TimeRuler.IsExtendDownLine;

        }

        /// <summary>
        /// 重绘
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {
            // With neither extension on, the ruler is skipped when FixedGraphicsIsOutArea judges
            // its two points to be outside the drawing area. An extended ruler is not culled here
            // because its lines reach the plot edges even when its points lie outside.
            if ((!IsExtendUpLine && !IsExtendDownLine) && FixedGraphicsIsOutArea(_lineStart, _lineEnd))// 图形不在画图区域内并且不是延长线则不重绘
            {
                return;
            }
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // With only the upward extension, two points above the plot top mean every line runs
            // from the plot top further upward, so nothing is drawn. The next check is the same
            // case mirrored below the plot bottom.
            if (IsExtendUpLine && !IsExtendDownLine && _lineStart.Y < plotArea.Top && _lineEnd.Y < plotArea.Top)
            {
                return;
            }
            if (!IsExtendUpLine && IsExtendDownLine && _lineStart.Y > plotArea.Bottom && _lineEnd.Y > plotArea.Bottom)
            {
                return;
            }
            Brush brush = GetBrush();
            Pen pen = GetPen();

            // topY and bottomY are the two point Y values in ascending order, where a smaller Y is
            // higher on screen. Each extension then replaces its end with the plot edge. For
            // example, points at Y 120 and 80 with the upward extension give topY = plot top and
            // bottomY = 120.
            double topY = _lineStart.Y;
            double bottomY = _lineEnd.Y;
            if (_lineStart.Y > _lineEnd.Y)
            {
                topY = _lineEnd.Y;
                bottomY = _lineStart.Y;
            }
            if (IsExtendUpLine)
            {
                topY = plotArea.Top;
            }
            if (IsExtendDownLine)
            {
                bottomY = plotArea.Bottom;
            }

            #region 绘制背景
            // The band fills the rectangle between the two X positions from topY to bottomY. It is
            // drawn before the lines so they paint over it, and it is skipped when it is hidden or
            // has no brush key.
            if (BackgroundVisible && (!String.IsNullOrEmpty(BackgroundBrushKey)))
            {
                Brush backgroundBrush = Weldalio.UI.Theme.SolidColorBrushes.MakeOpacityBrush(BackgroundBrushKey, BackgroundOpacity);
                drawingContext.DrawRectangle(backgroundBrush, null, new Rect(new IntPoint(_lineStart.X, topY), new IntPoint(_lineEnd.X, bottomY)));
            }
            #endregion

            #region 开始垂直线
            IntPoint from = new IntPoint(_lineStart.X, topY);
            IntPoint to = new IntPoint(_lineStart.X, bottomY);
            DrawTwoPointLine(drawingContext, pen, from, to);
            #endregion 开始垂直线

            #region 水平线
            // The horizontal line sits at the average of the two raw point Y values, not of topY
            // and bottomY, so an extension lengthens the vertical lines but does not move this
            // line.
            var left_center_pt = new IntPoint(_lineStart.X, (_lineStart.Y + _lineEnd.Y) / 2);// 水平线左端
            var right_center_pt = new IntPoint(_lineEnd.X, (_lineStart.Y + _lineEnd.Y) / 2);// 水平线右端
            // The dotted pen replaces pen at this point, which is why the end line calls GetPen
            // again below.
            pen = Weldalio.UI.Theme.Pens.MakePen(LineBrushKey, LineThickness, DashStyles.Dot);
            DrawTwoPointLine(drawingContext,pen, left_center_pt, right_center_pt);
            #endregion 水平线

            #region 结束垂直线
            from = new IntPoint(_lineEnd.X, topY);
            to = new IntPoint(_lineEnd.X, bottomY);
            pen = GetPen();
            DrawTwoPointLine(drawingContext, pen, from, to);
            #endregion 结束垂直线

            #region 文字区域
            // left and right are the two X positions in ascending order, so the span is measured
            // from the smaller X to the larger X before it is split into its days, hours, minutes
            // and seconds parts.
            double left = _lineStart.X;
            double right = _lineEnd.X;

            if (_lineEnd.X < _lineStart.X)
            {
                left = _lineEnd.X;
                right = _lineStart.X;
            }

            // Both X positions are turned into times by the X-axis handler of the current data
            // collection.
            DateTime leftTime = ChartFunction.DataProvider.CurDataCollection.XAxisDataHandler.GetDatetimeByMouseX(left);
            DateTime rightTime = ChartFunction.DataProvider.CurDataCollection.XAxisDataHandler.GetDatetimeByMouseX(right);

            var dateDiff = rightTime - leftTime;
            int dateDiffDay = dateDiff.Days;//得到天数差
            int dateDiffHour = dateDiff.Hours;//得到小时数差
            int dateDiffMinute = dateDiff.Minutes;//得到分钟数差
            int dateDiffSecond = dateDiff.Seconds;//得到秒数差

            StringBuilder dataDes = new StringBuilder();

            if (ChartFunction.IsCandle())// k線
            {
                // The candle count is the pixel gap divided by one candle step (interval plus
                // width), rounded to the nearest whole number, plus one so that both end candles
                // are counted. For example, a 100 px gap with interval 2 and width 8 gives 100/10
                // = 10, then 10.5 truncates to 10, then +1 gives 11, shown as "11根K线".
                double pixceDif = Math.Abs(right - left);//间距像素差
                double dataWidthAndMargin = ChartFunction.GetStickInterval() + ChartFunction.GetStickWidth();//像素总长度
                int candleCount = (int)(pixceDif / dataWidthAndMargin + 0.5) + 1;//根数
                dataDes.Append(candleCount.ToString() + "根K线");
                // If either time has year 1, as a default DateTime does, all duration parts are
                // cleared and only the candle count is shown.
                if (leftTime.Year > 1 && rightTime.Year > 1)
                {
                    var currCycle = ChartFunction.GetPeriod();
                    // Periods flagged IsOverDay, except the one keyed "DAY", also clear the
                    // duration parts, leaving only the count.
                    if (currCycle.IsOverDay && currCycle.Key != "DAY")
                    {
                        dateDiffDay = 0;
                        dateDiffHour = 0;
                        dateDiffMinute = 0;
                        dateDiffSecond = 0;
                    }
                    else
                    {
                        // Otherwise one period is added to the span, in line with the +1 on the
                        // count. The first letter of the key picks the unit and the rest of the
                        // key is parsed as the length. For example, key "m5" with a 10 minute gap
                        // gives 15 minutes. If the rest does not parse, nothing is added. A "d"
                        // key adds one day, and other letters such as "h" add nothing.
                        dataDes.Append("，");
                        switch (currCycle.Key[0].ToString().ToLower())// s>秒 m>分 h>时 d>日
                        {
                            case "s":
                                int seconds;
                                if (!int.TryParse(currCycle.Key.Remove(0,1),out seconds))
                                {
                                    break;
                                }
                                dateDiffSecond += seconds;
                                break;

                            case "m":
                                int min;
                                if (!int.TryParse(currCycle.Key.Remove(0, 1), out min))
                                {
                                    break;
                                }
                                dateDiffMinute += min;
                                break;

                            case "d":
                                dateDiffDay++;
                                break;
                        }
                    }
                }
                else
                {
                    dateDiffDay = 0;
                    dateDiffHour = 0;
                    dateDiffMinute = 0;
                    dateDiffSecond = 0;
                }
            }
            else// 分時
            {
                // On non-candle (time-sharing) charts one minute is added to the span.
                dateDiffMinute += 1;
            }

            // Only parts greater than zero are appended, in the order days, hours, minutes,
            // seconds. For example, 1 day, 0 hours, 5 minutes and 30 seconds gives "1天5分30秒".
            if (dateDiffDay > 0)
            {
                dataDes.Append(dateDiffDay.ToString() + "天");
            }
            if (dateDiffHour > 0)
            {
                dataDes.Append(dateDiffHour.ToString() + "小时");
            }
            if (dateDiffMinute > 0)
            {
                dataDes.Append(dateDiffMinute.ToString() + "分");
            }
            if (dateDiffSecond > 0)
            {
                dataDes.Append(dateDiffSecond.ToString() + "秒");
            }

            FormattedText formText = ChartHelpers.GetFormattedText(dataDes.ToString(), Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.F1], Weldalio.UI.Theme.Fonts[Weldalio.UI.FontKeys.Smallest]);
            // height holds the plot bottom and bottom holds the plot top. y starts at the lower of
            // the two points (the larger Y). If the text plus 7 px would pass the plot bottom, y
            // moves up to bottom edge − text height − 10. If y + 3 is above the plot top, y moves
            // down to top + 3.
            double height = ChartFunction.PlotAreaData().GetPlotArea().Bottom;
            double bottom = ChartFunction.PlotAreaData().GetPlotArea().Top;
            double y = _lineStart.Y < _lineEnd.Y ? _lineEnd.Y : _lineStart.Y;
            if (y + formText.Height + 7 > height)
            {
                y = height - formText.Height - 10;
            }
            if (y + 3 < bottom)
            {
                y = bottom + 3;
            }
            // The text is centred between the two X positions and drawn 5 px below y.
            IntPoint textPoint = new IntPoint((_lineStart.X + _lineEnd.X) / 2 - formText.Width / 2, y + 5);
            IntPoint p1 = new IntPoint(textPoint.X - 3, textPoint.Y - 1);
            IntPoint p2 = new IntPoint(textPoint.X + formText.Width + 3, textPoint.Y + formText.Height + 2);
            // The rounded background adds 3 px of padding on the left and right, 1 px above and 2
            // px below the text, and is filled with the GetBrush brush.
            drawingContext.DrawRoundedRectangle(brush, null, new Rect(p1, p2), 2, 2);
            drawingContext.DrawText(formText, textPoint);
            #endregion

            #region 绘制关键点
            if (SettingKeyPoints)
            {
                // Key point indices 1 and 2 are drawn slightly left of and below each point.
                DrawKeyPointIndex(drawingContext, 1, new IntPoint(_lineStart.X - 5, _lineStart.Y + 6), brush);
                DrawKeyPointIndex(drawingContext, 2, new IntPoint(_lineEnd.X - 5, _lineEnd.Y + 6), brush);
            }
            #endregion 绘制关键点

            // VertifyShareable receives the two raw points, then the base class draws.
            VertifyShareable(_lineStart, _lineEnd, false);
            base.Draw(drawingContext);
        }

        /// <summary>
        /// 图形是否含有一个点
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public override bool Contains(Point point)
        {
            // A start point at the origin is treated as an unplaced ruler and is never hit.
            if (_lineStart.X == 0 && _lineStart.Y == 0)
            {
                return false;
            }
            // 图形不在画图区域内并且不是延长线则不重绘
            if ((!IsExtendUpLine && !IsExtendDownLine) && this.FixedGraphicsIsOutArea(_lineStart, _lineEnd))
            {
                return false;
            }

            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // 自定义的以上区域内，但在图形上面不重绘
            if (IsExtendUpLine && !IsExtendDownLine && _lineStart.Y < plotArea.Top && _lineEnd.Y < plotArea.Top)
            {
                return false;
            }
            // 自定义的在图形的下面不重绘
            if (!IsExtendUpLine && IsExtendDownLine && _lineStart.Y > plotArea.Bottom && _lineEnd.Y > plotArea.Bottom)
            {
                return false;
            }

            // This is the same topY and bottomY computation as in Draw, so the hit-test segments
            // match the drawn ones.
            double topY = _lineStart.Y;
            double bottomY = _lineEnd.Y;
            if (_lineStart.Y > _lineEnd.Y)
            {
                topY = _lineEnd.Y;
                bottomY = _lineStart.Y;
            }
            if (IsExtendUpLine)
            {
                topY = plotArea.Top;
            }
            if (IsExtendDownLine)
            {
                bottomY = plotArea.Bottom;
            }

            #region 开始垂直线
            // The shared _lineGeometry is reused for each segment in turn: the start vertical
            // line, then the end vertical line, then the mid horizontal line, each tested with
            // _hitTestPen. The band and the label are not tested, so a click in the shaded area
            // between the lines returns false.
            Point startPoint = new IntPoint(_lineStart.X, topY);
            Point endPoint = new IntPoint(_lineStart.X, bottomY);
            _lineGeometry.StartPoint = startPoint;
            _lineGeometry.EndPoint = endPoint;
            if (_lineGeometry.StrokeContains(_hitTestPen, point))
            {
                return true;
            }
            #endregion 开始垂直线

            #region 结束垂直线
            startPoint = new IntPoint(_lineEnd.X, topY);
            endPoint = new IntPoint(_lineEnd.X, bottomY);
            _lineGeometry.StartPoint = startPoint;
            _lineGeometry.EndPoint = endPoint;
            if (_lineGeometry.StrokeContains(_hitTestPen, point))
            {
                return true;
            }
            #endregion 结束垂直线

            #region 水平线
            var left_center_pt = new IntPoint(_lineStart.X, (_lineStart.Y + _lineEnd.Y) / 2);// 水平线左端
            var right_center_pt = new IntPoint(_lineEnd.X, (_lineStart.Y + _lineEnd.Y) / 2);// 水平线右端
            _lineGeometry.StartPoint = left_center_pt;
            _lineGeometry.EndPoint = right_center_pt;
            return _lineGeometry.StrokeContains(_hitTestPen, point);
            #endregion 水平线
        }
    }
}
