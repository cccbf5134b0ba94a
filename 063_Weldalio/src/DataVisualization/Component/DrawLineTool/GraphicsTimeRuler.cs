/*
 * Draws a time ruler between two points: a vertical line at each point's X, a dotted middle line
 * between them, an optional shaded band, and a label showing the bar count and/or the elapsed
 * time. The vertical extent runs between the two points' Y values, stretched to the plot top or
 * bottom when IsExtendUpLine or IsExtendDownLine is set. Screen X positions are turned into times
 * through XAxisDataHandler.GetDatetimeByMouseX. Contains repeats Draw's culling and vertical
 * extent and tests the same three segments. It does this with the shared _lineGeometry and
 * _hitTestPen, so what you can click matches what is drawn.
 */
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using System;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    public class GraphicsTimeRuler : TwoPointGraphicsBase
    {
        #region 属性字段

        public override int ID { get; } = 79;
        public override String Name { get; } = "时间尺";

        #endregion

        public GraphicsTimeRuler() : this(new Point(), new Point()) { }

        public GraphicsTimeRuler(Point start, Point end) : base(start, end)
        {
            // Each new ruler starts from the shared time-ruler defaults for line, background and
            // extension.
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

        public override void Draw(DrawingContext drawingContext)
        {
            //这里如果没有延伸的话，直接判断是否在绘图区域，当延伸某个方向后，仅判断当前没有延伸方向了
            //当时间尺两端都没有处在绘图区域内，并且右边没有延伸到绘图区，则需要判断是否与绘图区有交点
            if (!IsExtendUpLine && !IsExtendDownLine
                && FixedGraphicsIsOutArea(_lineStart, _lineEnd))
                return;

            // With only the upward extension on, the ruler is hidden when both points lie above
            // the plot top. With only the downward extension on, it is hidden when both lie below
            // the bottom. With both extensions on, no culling happens.
            var PlotAreaData = ChartFunction.PlotAreaData();
            Rect PlotAreaRect = PlotAreaData.GetPlotArea();
            if (IsExtendUpLine && !IsExtendDownLine && _lineStart.Y < PlotAreaRect.Top && _lineEnd.Y < PlotAreaRect.Top)
                return;
            if (!IsExtendUpLine && IsExtendDownLine && _lineStart.Y > PlotAreaRect.Bottom && _lineEnd.Y > PlotAreaRect.Bottom)
                return;

            Brush LineBrush = GetBrush();
            // The two vertical lines use the configured dash type. The middle line below is always
            // dotted.
            Pen pen = Weldalio.UI.Theme.Pens.CreateFrozenPen(LineBrush, LineThickness, dashStyle: ChartConfigManager.GetDashStyle(DashLineType));

            //确定领先终点纵坐标，以最先开始位置为首位
            double startY = _lineStart.Y;
            double endY = _lineEnd.Y;
            // startY must be the upper (smaller) screen Y. For example, a start Y of 300 and an
            // end Y of 120 give startY 120 and endY 300.
            if (_lineStart.Y > _lineEnd.Y)
            {
                startY = _lineEnd.Y;
                endY = _lineStart.Y;
            }

            //以图表区上下边界高度为参照点延伸
            if (IsExtendUpLine)
            {
                // An extension replaces that end of the span with the plot boundary, not with the
                // point's own Y.
                startY = PlotAreaRect.Top;
            }
            if (IsExtendDownLine)
            {
                endY = PlotAreaRect.Bottom;
            }

            //开始画线
            //画背景
            if (BackgroundVisible && !String.IsNullOrEmpty(BackgroundBrushKey))
            {
                var BackBrush = Weldalio.UI.Theme.SolidColorBrushes.MakeOpacityBrush(BackgroundBrushKey, BackgroundOpacity);
                // The band covers the X range between the two points and the possibly extended
                // vertical span.
                Rect bgRectangle = new Rect(new Point(_lineStart.X, startY), new Point(_lineEnd.X, endY));
                drawingContext.DrawRectangle(BackBrush, null, bgRectangle);
            }

            //画开始列线
            Point firstPoint = new Point(_lineStart.X, startY);
            Point lastPoint = new Point(_lineStart.X, endY);
            DrawTwoPointLine(drawingContext, pen, firstPoint, lastPoint);
            //画中间层
            Point middleLineStart = new Point(_lineStart.X, (_lineStart.Y + _lineEnd.Y) / 2);
            // The middle line sits at the average of the two raw Y values, so it stays between the
            // points even when the vertical lines are extended.
            Point middleLineEnt = new Point(_lineEnd.X, (_lineStart.Y + _lineEnd.Y) / 2);
            var middlePen = Weldalio.UI.Theme.Pens.CreateFrozenPen(brush: LineBrush, thickness: LineThickness, dashStyle: DashStyles.Dot);
            DrawTwoPointLine(drawingContext, middlePen, middleLineStart, middleLineEnt);


            //画结束列线
            firstPoint = new Point(_lineEnd.X, startY);
            lastPoint = new Point(_lineEnd.X, endY);
            DrawTwoPointLine(drawingContext, pen, firstPoint, lastPoint);


            //计算时间长度

            //确定领先终点横坐标，以最先开始位置为首位
            double xStartMouseX = _lineStart.X;
            double xEndMouseX = _lineEnd.X;
            // The X values are ordered so the earlier time comes first and the TimeSpan below is
            // not negative.
            if (_lineEnd.X < _lineStart.X)
            {
                xStartMouseX = _lineEnd.X;
                xEndMouseX = _lineStart.X;
            }
            var xStartDatetime = ChartFunction.DataProvider.CurDataCollection.XAxisDataHandler.GetDatetimeByMouseX(xStartMouseX);
            var xEndDatetime = ChartFunction.DataProvider.CurDataCollection.XAxisDataHandler.GetDatetimeByMouseX(xEndMouseX);

            // Only the days, hours, minutes and seconds of the span are used, so fractions of a
            // second are dropped.
            var diffDateTime = xEndDatetime - xStartDatetime;
            int time_days = diffDateTime.Days;
            int time_hours = diffDateTime.Hours;
            int time_minutes = diffDateTime.Minutes;
            int time_seconds = diffDateTime.Seconds;
            StringBuilder sbDiffTimeText = new StringBuilder();


            // Bar count = round(span / (bar interval + bar width)) + 1, which counts both end
            // bars. For example, a span of 50 px with interval 2 and width 8 gives 50/10 = 5,
            // rounded to 5, plus 1, so 6 bars.
            if (ChartFunction.IsCandle())
            {
                // 只统计数据并且显示根数
                double stickLength = Math.Abs(xEndMouseX - xStartMouseX);
                //柱子间隔 + 柱子宽度
                double oneStickLength = ChartFunction.GetStickInterval() + ChartFunction.GetStickWidth();
                //计算有差异的柱子数量是多少
                int stickCount = (int)(stickLength / oneStickLength + 0.5) + 1;
                sbDiffTimeText.Append($"{stickCount}根K线");
                // A year of 1 means no real time was found at that X (DateTime.MinValue). In that
                // case every duration part is zeroed and only the bar count is shown.
                if (xStartDatetime.Year > 1 && xEndDatetime.Year > 1)
                {
                    Period period = ChartFunction.GetPeriod();
                    //只有月和年周期，并且起中点都有时间的情况下
                    if (period.IsOverDay && period.Key != "DAY")
                    {
                        time_days = 0;
                        time_hours = 0;
                        time_minutes = 0;
                        time_seconds = 0;
                    }
                    else
                    {
                        sbDiffTimeText.Append("，");
                        // The first letter of the period key picks the unit, and the rest is
                        // parsed as a count that is added to the span. With key m5 and a span of 1
                        // h 58 min, the minutes become 63, carried into 2 h 3 min. The hours are
                        // then carried into days. For d, one day is added.
                        char firstChar = period.Key.ToLower()[0];
                        switch (firstChar)
                        {
                            case 's':
                                if (int.TryParse(period.Key.Remove(0, 1), out int second))
                                    time_seconds += second;
                                break;
                            case 'm':
                                if (int.TryParse(period.Key.Remove(0, 1), out int minute))
                                    time_minutes += minute;
                                time_hours += time_minutes / 60;
                                time_minutes %= 60;
                                time_days += time_hours / 24;
                                time_hours %= 24;
                                break;
                            case 'd':
                                time_days++;
                                break;
                            default:
                                break;
                        }
                    }
                }
                else
                {
                    time_days = 0;
                    time_hours = 0;
                    time_minutes = 0;
                    time_seconds = 0;
                }
            }
            else
            {
                // Outside candle mode the span gets one extra minute added, and no bar count is
                // shown.
                time_minutes++;
            }
            //天
            if (time_days > 0)
            {
                // Zero parts are left out, so 0 days, 2 hours and 3 minutes prints as 2小时3分.
                sbDiffTimeText.Append(time_days.ToString() + "天");
            }
            //小时
            if (time_hours > 0)
            {
                sbDiffTimeText.Append(time_hours.ToString() + "小时");
            }
            //分钟
            if (time_minutes > 0)
            {
                sbDiffTimeText.Append(time_minutes.ToString() + "分");
            }
            //秒钟
            if (time_seconds > 0)
            {
                sbDiffTimeText.Append(time_seconds.ToString() + "秒");
            }

            //文字内容
            var formattedText = Weldalio.Interface.ChartHelpers.GetFormattedText(sbDiffTimeText.ToString(), Weldalio.UI.Theme.Brushes[BrushKeys.F1], Weldalio.UI.Theme.Fonts[FontKeys.Smallest]);
            // minY actually holds the lower point on screen (the larger Y), so the label goes just
            // below the ruler.
            double minY = _lineStart.Y < _lineEnd.Y ? _lineEnd.Y : _lineStart.Y;
            double maxY = PlotAreaRect.Bottom;
            double minactY = PlotAreaRect.Top;
            // The label is kept inside the plot. For example, with bottom 500, lower point 490 and
            // text height 12, 509 > 500, so minY becomes 478 and the text starts at 483. It is
            // also kept at least 3 px below the top.
            if (minY + formattedText.Height + 7 > maxY)
            {
                minY = maxY - formattedText.Height - 10;
            }

            if (minY + 3 < minactY)
            {
                minY = minactY + 3;
            }


            //文字坐标
            Point textPoint = new Point((_lineStart.X + _lineEnd.X) / 2 - formattedText.Width / 2, minY + 5);
            //文字背景坐标
            Rect textBg = new Rect(new Point(textPoint.X - 3, textPoint.Y - 1), new Point(textPoint.X + formattedText.Width + 3, textPoint.Y + formattedText.Height + 2));

            // The text is centred between the two X positions on a pill filled with the line
            // brush, padded 3 px on each side.
            drawingContext.DrawRoundedRectangle(LineBrush, null, textBg, 2, 2);
            drawingContext.DrawText(formattedText, textPoint);

            //画关键点
            if (SettingKeyPoints)
            {
                // Each key-point index is drawn 5 px left of its point and 6 px below it.
                DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 5, _lineStart.Y + 6), LineBrush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_lineEnd.X - 5, _lineEnd.Y + 6), LineBrush);
            }

            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            //这里如果没有延伸的话，直接判断是否在绘图区域，当延伸某个方向后，仅判断当前没有延伸方向了
            //当时间尺两端都没有处在绘图区域内，并且右边没有延伸到绘图区，则需要判断是否与绘图区有交点
            if (_lineStart.X == 0 && _lineStart.Y == 0)
                return false;

            // These exits match Draw, so a ruler that is not drawn cannot be hit either.
            if (!IsExtendUpLine && !IsExtendDownLine
                && FixedGraphicsIsOutArea(_lineStart, _lineEnd))
                return false;

            Rect PlotAreaRect = ChartFunction.PlotAreaData().GetPlotArea();
            if (IsExtendUpLine && !IsExtendDownLine && _lineStart.Y < PlotAreaRect.Top && _lineEnd.Y < PlotAreaRect.Top)
                return false;
            if (!IsExtendUpLine && IsExtendDownLine && _lineStart.Y > PlotAreaRect.Bottom && _lineEnd.Y > PlotAreaRect.Bottom)
                return false;

            //确定领先终点纵坐标，以最先开始位置为首位
            double startY = _lineStart.Y;
            double endY = _lineEnd.Y;
            if (_lineStart.Y > _lineEnd.Y)
            {
                startY = _lineEnd.Y;
                endY = _lineStart.Y;
            }

            //以图表区上下边界高度为参照点延伸
            if (IsExtendUpLine)
            {
                startY = PlotAreaRect.Top;
            }
            if (IsExtendDownLine)
            {
                endY = PlotAreaRect.Bottom;
            }


            //开始列线
            Point firstPoint = new Point(_lineStart.X, startY);
            Point lastPoint = new Point(_lineStart.X, endY);

            // The shared geometry is reused for each segment in turn: start line, end line, then
            // middle line. Only these strokes count, so clicks on the band or the label miss.
            _lineGeometry.StartPoint = firstPoint;
            _lineGeometry.EndPoint = lastPoint;

            if (_lineGeometry.StrokeContains(_hitTestPen, point))
            {
                return true;
            }

            //结束列线
            firstPoint = new Point(_lineEnd.X, startY);
            lastPoint = new Point(_lineEnd.X, endY);
            _lineGeometry.StartPoint = firstPoint;
            _lineGeometry.EndPoint = lastPoint;
            if (_lineGeometry.StrokeContains(_hitTestPen, point))
            {
                return true;
            }

            //中间层
            Point middleLineStart = new Point(_lineStart.X, (_lineStart.Y + _lineEnd.Y) / 2);
            Point middleLineEnt = new Point(_lineEnd.X, (_lineStart.Y + _lineEnd.Y) / 2);
            _lineGeometry.StartPoint = middleLineStart;
            _lineGeometry.EndPoint = middleLineEnt;

            return _lineGeometry.StrokeContains(_hitTestPen, point);
        }
    }
}
