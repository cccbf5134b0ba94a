/*
 * Measures the time between two chart X positions. Draw strokes a vertical line at each point's X
 * over the points' vertical range, stretched to the plot top or bottom when the extension flags
 * are set. It adds an optional filled band between the lines, a dotted horizontal line at the
 * points' mid height and a rounded label with the interval. On candle charts the label gives a bar
 * count and, when the period allows, a duration widened by one period; otherwise it gives days,
 * hours and minutes plus one minute. Contains repeats Draw's visibility checks and vertical range,
 * so the two must change together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using System.Windows;
using Weldalio.Core;
using System.Windows.Media;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using Weldalio.DrawLineTool.Model;
using Weldalio.DrawLineTool.Util;

namespace Weldalio.DrawLineTool.Graphics
{
    /// <summary>
    /// 时间尺
    /// </summary>
    [Serializable]
    public class GraphicsTimeRuler : GraphicsCommon
    {
        /// <summary>
        /// Both points start at (0,0), which Contains treats as an unplaced ruler.
        /// </summary>
        public GraphicsTimeRuler() : this(new Point(), new Point()) { }

        #region override members
        public override int ID { get; } = 79;
        public override string Name { get; } = "时间尺";
        #endregion

        #region public methods
        public GraphicsTimeRuler(Point start, Point end) : base(start, end)
        {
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
        /// The three early returns skip drawing when the ruler cannot reach the plot: no extension
        /// and both points outside, extended up only with both points above the top, or extended
        /// down only with both points below the bottom.
        /// </summary>
        public override void Draw(DrawingContext drawingContext)
        {
            //如果线段没有可以延长，并且线段两个点都不在绘图区域之内，则不绘制。
            if (IsExtendUpLine == false && IsExtendDownLine == false && FixedGraphicsIsOutArea(_firstPoint, _secondPoint))
            {
                return;
            }
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            //如果线段向上延长线段不在上方不显示
            if (IsExtendUpLine && (!IsExtendDownLine) && _firstPoint.Y < plotArea.Top && _secondPoint.Y < plotArea.Top)
            {
                return;
            }

            //如果线段向下延长线段不在下方不显示
            if (IsExtendUpLine == false && IsExtendDownLine && _firstPoint.Y > plotArea.Bottom && _secondPoint.Y > plotArea.Bottom)
            {
                return;
            }
            // Orders the vertical range so startY is the smaller screen Y, then replaces an end
            // with the plot edge when extended; e.g. points at Y 300 and 120 give 120..300, and
            // with IsExtendUpLine the 120 becomes plotArea.Top.
            double startY = _firstPoint.Y;
            double endY = _secondPoint.Y;
            if (_firstPoint.Y > _secondPoint.Y)
            {
                startY = _secondPoint.Y;
                endY = _firstPoint.Y;
            }
            if (IsExtendUpLine)
            {
                startY = plotArea.Top;
            }
            if (IsExtendDownLine)
            {
                endY = plotArea.Bottom;
            }
          

            //设置背影
            if (BackgroundVisible == true && string.IsNullOrEmpty(BackgroundBrushKey) == false)
            {
                // The band spans from the first X to the second X; a Rect built from two points
                // contains both, so either point may be on the left.
                Brush brush = SolidColorBrushes.MakeOpacityBrush(BackgroundBrushKey, BackgroundOpacity);
                drawingContext.DrawRectangle(brush, null, new Rect(new Point(_firstPoint.X, startY), new Point(_secondPoint.X, endY)));
            }
            //绘制起始竖线
            Point point1 = new Point(_firstPoint.X, startY);
            Point point2 = new Point(_firstPoint.X, endY);
            this.DrawTwoPointLine(drawingContext, _normalPen, point1, point2);
            // The dotted line uses the midpoint of the original Y values, not of the extended
            // range.
            Point dashLineFirstPoint = new Point(_firstPoint.X, (_firstPoint.Y + _secondPoint.Y) / 2);
            Point dashLineSecondPoint = new Point(_secondPoint.X, (_firstPoint.Y + _secondPoint.Y) / 2);
            this.DrawTwoPointLine(drawingContext, _dotPen, dashLineFirstPoint, dashLineSecondPoint);
         

            point1 = new Point(_secondPoint.X, startY);
            point2 = new Point(_secondPoint.X, endY);
            this.DrawTwoPointLine(drawingContext, _normalPen, point1, point2);

            //计算时间differ
            double l = _firstPoint.X;
            double r = _secondPoint.X;
            if (_secondPoint.X < _firstPoint.X)
            {
                l = _secondPoint.X;
                r = _firstPoint.X;
            }

            DateTime left = this.ChartFunction.DataProvider.CurDataCollection.XAxisDataHandler.GetDatetimeByMouseX(l);
            DateTime right = this.ChartFunction.DataProvider.CurDataCollection.XAxisDataHandler.GetDatetimeByMouseX(r);
            TimeSpan span = right - left;
            int days = span.Days;
            int hours = span.Hours;
            int minutes = span.Minutes;
            int seconds = span.Seconds;


            // Negative spans clamp to zero ticks, i.e. DateTime.MinValue, which the period check
            // below treats as no duration.
            DateTime dtSpan = new DateTime(Math.Max(0, span.Ticks));
            StringBuilder text = new StringBuilder();
            if (this.ChartFunction.IsCandle())
            {
                double width = Math.Abs(r - l);
                double itemWidth = (ChartFunction.GetStickInterval() + ChartFunction.GetStickWidth());
                // Rounds the pixel width to the nearest whole number of bar slots and adds one to
                // count the bars at both ends; e.g. width 50 with interval 2 and stick width 8
                // gives 50/10 + 0.5 = 5.5, truncated to 5, plus 1 = 6 bars.
                int itemCount = (int)(width / itemWidth + 0.5) + 1;
                text.Append($"{itemCount.ToString()}根K线");
                // A year of 1 on either side, as DateTime.MinValue has, drops the duration and
                // leaves only the bar count.
                if (left.Year > 1 && right.Year > 1)
                {
                    Period period = this.ChartFunction.GetPeriod();
                    // Over-day periods other than the key DAY, and zero spans, show only the bar
                    // count.
                    if ((period.IsOverDay && period.Key != "DAY") || (dtSpan == DateTime.MinValue))
                    {
                        days = 0;
                        hours = 0;
                        minutes = 0;
                        seconds = 0;
                    }
                    else
                    {
                        text.Append('，');
                        // The key's first letter picks one period's length to add. For s and m the
                        // digits after the letter are parsed, so m5 adds five minutes and a 10:00
                        // to 10:25 span becomes 30 minutes; d adds one day. An unparseable suffix
                        // or any other letter adds nothing.
                        switch (period.Key[0].ToString().ToLower())
                        {
                            case "s":
                                int r1;
                                if (!int.TryParse(period.Key.Remove(0, 1), out r1))
                                {
                                    break;
                                }
                                dtSpan = dtSpan.AddSeconds(r1);
                                break;
                            case "m":
                                int r2;
                                if (!int.TryParse(period.Key.Remove(0, 1), out r2))
                                {
                                    break;
                                }
                                dtSpan = dtSpan.AddMinutes(r2);
                                break;
                            case "d":
                                dtSpan = dtSpan.AddDays(1);
                                break;
                        }
                        // Subtracting a default DateTime turns dtSpan's ticks back into a
                        // TimeSpan, so the parts are taken after the added period.
                        span = dtSpan - new DateTime();
                        days = span.Days;
                        hours = span.Hours;
                        minutes = span.Minutes;
                        seconds = span.Seconds;
                    }
                }
                else
                {
                    days = 0;
                    hours = 0;
                    minutes = 0;
                    seconds = 0;
                }
            }
            else
            {
                span = span.Add(TimeSpan.FromMinutes(1));//15:00-9:30的显示固定为360分钟，故加1.避免出现359。
                days = span.Days;
                hours = span.Hours;
                minutes = span.Minutes;
            }

            // Only non-zero parts are appended, so 1 day, 2 hours and 0 minutes renders as 1天2小时.
            if (days > 0)
            {
                text.Append($"{days.ToString()}天");
            }
            if (hours > 0)
            {
                text.Append($"{hours.ToString()}小时");
            }
            if (minutes > 0)
            {
                text.Append($"{minutes.ToString()}分");
            }
            if (seconds > 0)
            {
                text.Append($"{seconds.ToString()}秒");
            }

            //绘制时间差
            var formattedText = DrawlineUtil.GetFormattedText(text.ToString(), Theme.Brushes[BrushKeys.F1],
                Fonts[FontKeys.Smallest]);
            //绘制文字背景
            var mark_posy = (_firstPoint.Y < _secondPoint.Y ? _secondPoint.Y : _firstPoint.Y);
            double bottom = plotArea.Bottom;
            double top = plotArea.Top;
            // E.g. bottom 500, text height 14, mark_posy 485: 485 + 14 + 7 = 506 exceeds 500, so
            // mark_posy becomes 476 and the text spans 481 to 495.
            if (mark_posy + formattedText.Height + 7 > bottom)
            {
                mark_posy = bottom - formattedText.Height - 10;
            }
            if (mark_posy + 3 < top)
            {
                mark_posy = top + 3;
            }

            // Centres the text between the two X values, 5 px below mark_posy, on a rounded
            // background padded 3 px at the sides, 1 px above and 2 px below.
            Point text_location = new Point((_firstPoint.X + _secondPoint.X) / 2 - formattedText.Width / 2, mark_posy + 5);
            Rect rect = new Rect(new Point(text_location.X - 3, text_location.Y - 1),
                new Point(text_location.X + formattedText.Width + 3, text_location.Y + formattedText.Height + 2));
            drawingContext.DrawRoundedRectangle(_lineBrush, null, rect, 2, 2);
            drawingContext.DrawText(formattedText, text_location);

            //是否显示关键点
            if (SettingKeyPoints == true)
            {
                DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 5, _firstPoint.Y + 6), _lineBrush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_secondPoint.X - 5, _secondPoint.Y + 6), _lineBrush);
            }

            // Set unconditionally once Draw gets past the early returns.
            Shareable = true;

            base.Draw(drawingContext);
        }

        /// <summary>
        /// Hit testing covers the two vertical lines over the same extended range Draw uses, plus
        /// the dotted midline; the band and the label are not hit.
        /// </summary>
        public override bool Contains(Point point)
        {
            // A first point at (0,0) is taken as not yet placed.
            if (_firstPoint.X == 0 && _firstPoint.Y == 0)
            {
                return false;
            }
            //如果线段没有可以延长，并且线段两个点都不在绘图区域之内，则不绘制。
            if (IsExtendUpLine == false && IsExtendDownLine == false && FixedGraphicsIsOutArea(_firstPoint, _secondPoint))
            {
                return false;
            }
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            //如果线段向上延长线段不在上方不显示
            if (IsExtendUpLine && (!IsExtendDownLine) && _firstPoint.Y < plotArea.Top && _secondPoint.Y < plotArea.Top)
            {
                return false;
            }

            //如果线段向下延长线段不在下方不显示
            if (IsExtendUpLine == false && IsExtendDownLine && _firstPoint.Y > plotArea.Bottom && _secondPoint.Y > plotArea.Bottom)
            {
                return false;
            }
            double startY = _firstPoint.Y;
            double endY = _secondPoint.Y;
            if (_firstPoint.Y > _secondPoint.Y)
            {
                startY = _secondPoint.Y;
                endY = _firstPoint.Y;
            }
            if (IsExtendUpLine)
            {
                startY = plotArea.Top;
            }
            if (IsExtendDownLine)
            {
                endY = plotArea.Bottom;
            }

            if (this.IsContainsPoint(point, new Point(_firstPoint.X, startY), new Point(_firstPoint.X, endY)))
            {
                return true;
            }
            else if (this.IsContainsPoint(point, new Point(_secondPoint.X, startY), new Point(_secondPoint.X, endY)))
            {
                return true;
            }
            else if (this.IsContainsPoint(point, new Point(_firstPoint.X, (_firstPoint.Y + _secondPoint.Y) / 2),
                new Point(_secondPoint.X, (_firstPoint.Y + _secondPoint.Y) / 2)))
            {
                return true;
            }
            return false;
        }

        #endregion
    }
}
