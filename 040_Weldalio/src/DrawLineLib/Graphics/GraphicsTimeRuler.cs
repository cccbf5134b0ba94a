/*
 * Draws a time ruler between two points: a vertical bound at each point's X, a dotted horizontal
 * midline, an optional filled background, and a label giving the candle count and the elapsed time
 * between the two X positions. The vertical extent runs from the smaller to the larger Y of the
 * two points. IsExtendUpLine or IsExtendDownLine replaces that end with the plot area's top or
 * bottom. Draw and Contains use the same early-exit checks and compute top and bottom the same
 * way, so hit testing follows the drawn verticals and midline. Times come from ChartFunction
 * mapping screen X to dates, and the candle count comes from pixel width divided by the stick
 * step.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Text;
using Weldalio.UI;

namespace Weldalio.DrawLineLib.Graphics
{
    /// <summary>
    /// 时间尺（计算k线根数、时间跨度）
    /// </summary>
    public class GraphicsTimeRuler : TwoPointGraphicsBase
    {
        /// <summary>
        /// The parameterless constructor places both points at (0,0); Contains treats a start at
        /// the origin as not yet placed.
        /// </summary>
        public GraphicsTimeRuler()
            : this(new Point(), new Point())
        {
        }

        public override int ID { get; } = (int)ConfigModels.ToolType.TimeRuler;

        public override string Name { get; } = "时间尺";

        /// <summary>
        /// Copies the TimeRuler style defaults, including both extension flags, from the shared
        /// default-property store at construction time.
        /// </summary>
        public GraphicsTimeRuler(Point start, Point end)
            : base(start, end)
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
 
        public override void Draw(System.Windows.Media.DrawingContext drawingContext)
        {
            // With neither extension set, drawing is skipped whenever FixedGraphicsIsOutArea
            // returns true for the two points.
            if (!IsExtendUpLine && !IsExtendDownLine && FixedGraphicsIsOutArea(_lineStart, _lineEnd))
            {
                return;
            }

            var plotArea = ChartFunction.GetPlotArea();
            // Extended only upward, the ruler is skipped when both points lie above the plot top,
            // since the stretched span would then run from plotArea.Top to a point above it.
            if (IsExtendUpLine && !IsExtendDownLine && _lineStart.Y < plotArea.Top && _lineEnd.Y < plotArea.Top)
            {
                return;
            }

            // Mirror of the upward case: extended only downward, both points below the plot bottom
            // means nothing is drawn.
            if (!IsExtendUpLine && IsExtendDownLine && _lineStart.Y > plotArea.Bottom && _lineEnd.Y > plotArea.Bottom)
            {
                return;
            }

            var brush = GetBrush();
            var pen = this.GetPen();
            // Orders the Y values so top is the smaller screen Y, e.g. start.Y=300 and end.Y=120
            // give top=120 and bottom=300.
            var top = _lineStart.Y;
            var bottom = _lineEnd.Y;
            if (_lineStart.Y > _lineEnd.Y)
            {
                top = _lineEnd.Y;
                bottom = _lineStart.Y;
            }

            // An extension replaces the computed end outright rather than widening it, so the
            // anchor Y on that side no longer limits the line.
            if (IsExtendUpLine)
            {
                top = plotArea.Top;
            }

            if (IsExtendDownLine)
            {
                bottom = plotArea.Bottom;
            }

            #region 画线
            // WPF's Rect(Point, Point) encloses both points, so the fill is correct whichever X is
            // larger.
            if (BackgroundVisible && !string.IsNullOrEmpty(BackgroundBrushKey))
            {
                Brush backgroundBrush = Weldalio.UI.Theme.SolidColorBrushes.MakeOpacityBrush(BackgroundBrushKey, BackgroundOpacity);
                drawingContext.DrawRectangle(backgroundBrush, null, new Rect(new Point(_lineStart.X, top), new Point(_lineEnd.X, bottom)));
            }

            var pointF1 = new Point(_lineStart.X, top);
            var pointF2 = new Point(_lineStart.X, bottom);
            DrawTwoPointLine(drawingContext, pen, pointF1, pointF2);

            // The midline sits at the mean of the raw anchor Ys, not of top and bottom, so it
            // stays between the anchors when extended; Y 100 and 200 give 150.
            var third = new Point(_lineStart.X, (_lineStart.Y + _lineEnd.Y) / 2);
            var forth = new Point(_lineEnd.X, (_lineStart.Y + _lineEnd.Y) / 2);
            // This pen is built separately from GetPen, so the midline is dotted whatever
            // DashLineType is set.
            Pen dashpen = Weldalio.UI.Theme.Pens.MakePen(LineBrushKey, LineThickness, DashStyles.Dot);
            DrawTwoPointLine(drawingContext, dashpen, third, forth);

            pointF1 = new Point(_lineEnd.X, top);
            pointF2 = new Point(_lineEnd.X, bottom);
            DrawTwoPointLine(drawingContext, pen, pointF1, pointF2);
            #endregion

            #region 计算k线数和时间跨度
            // Orders X so the time span and pixel width are measured left to right and are never
            // negative.
            var left = _lineStart.X;
            var right = _lineEnd.X;
            if (_lineEnd.X < _lineStart.X)
            {
                left = _lineEnd.X;
                right = _lineStart.X;
            }

            // Both edges are converted to chart times; the span's Days, Hours, Minutes and Seconds
            // parts are carried separately and then adjusted below.
            var leftTime = ChartFunction.GetDatetimeByMouseX(left);
            var rightTime = ChartFunction.GetDatetimeByMouseX(right);
            var span = rightTime - leftTime;
            var span_day = span.Days;
            var span_hour = span.Hours;
            var span_minute = span.Minutes;
            var span_second = span.Seconds;
            var strs = new StringBuilder();
            // In candle mode the count is round(width / step) + 1, counting the bars at both ends;
            // width 94 with step 10 gives (int)9.9 = 9, plus one, so 10 candles.
            if (ChartFunction.IsCandle())
            {
                double width = Math.Abs(right - left);
                double stickstep = ChartFunction.GetStickInterval() + ChartFunction.GetStickWidth();
                var candlecount = ((int)(width / stickstep + 0.5)) + 1;
                strs.Append(candlecount + "根K线");
                // A DateTime whose Year is 1, as default(DateTime) has, on either side zeroes
                // every duration field, so only the count is shown.
                if (leftTime.Year > 1 && rightTime.Year > 1)
                {
                    var period = ChartFunction.GetPeriod();
                    // For periods flagged IsOverDay other than the "DAY" key, the duration is
                    // zeroed and no separator is appended, leaving just the candle count.
                    if (period.IsOverDay && period.Key != "DAY")
                    {
                        span_day = 0;
                        span_hour = 0;
                        span_minute = 0;
                        span_second = 0;
                    }
                    else
                    {
                        strs.Append("，");
                        // The key's first letter chooses the unit of one bar added to the span:
                        // "s" adds the numeric suffix in seconds, "m" in minutes, and "d" adds one
                        // day. For example, "m5" adds 5 minutes. A suffix that does not parse adds
                        // nothing, and other letters add nothing.
                        switch (period.Key[0].ToString().ToLower())
                        {
                            case "s":
                                int second;
                                if (int.TryParse(period.Key.Remove(0, 1), out second))
                                {
                                    span_second += second;
                                }

                                break;
                            case "m":
                                int minute;
                                if (int.TryParse(period.Key.Remove(0, 1), out minute))
                                {
                                    span_minute += minute;
                                }

                                break;
                            case "d":
                                span_day++;
                                break;
                        }
                    }
                }
                else
                {
                    span_day = 0;
                    span_hour = 0;
                    span_minute = 0;
                    span_second = 0;
                }
            }
            else
            {
                // Outside candle mode no count is written and one minute is added to the span.
                span_minute++;
            }

            // Carries overflow upward unit by unit; 23h 63m 30s becomes 1 day, 0h 3m 30s, because
            // 63 minutes carries 1 hour and 24 hours carries 1 day.
            span_minute += span_second / 60;
            span_second %= 60;
            span_hour += span_minute / 60;
            span_minute %= 60;
            span_day += span_hour / 24;
            span_hour %= 24;

            // Only non-zero units are appended, so a zero span adds no duration text.
            if (span_day > 0)
            {
                strs.Append(span_day.ToString() + "天");
            }

            if (span_hour > 0)
            {
                strs.Append(span_hour.ToString() + "小时");
            }

            if (span_minute > 0)
            {
                strs.Append(span_minute.ToString() + "分");
            }

            if (span_second > 0)
            {
                strs.Append(span_second.ToString() + "秒");
            }

            // The label uses the theme's F1 brush and smallest font, and its measured Width and
            // Height drive the placement below.
            var text = HelperFunctions.GetFormattedText(strs.ToString(), Weldalio.UI.Theme.Brushes[BrushKeys.F1], Weldalio.UI.Theme.Fonts[FontKeys.Smallest]);
            // The label starts below the lower anchor (larger Y). If it would come within 7 px of
            // the plot bottom it moves to 10 px above the bottom, and if it would rise above the
            // top it moves to 3 px below the top.
            var y = _lineStart.Y < _lineEnd.Y ? _lineEnd.Y : _lineStart.Y;
            var maxbottom = plotArea.Bottom;
            var mintop = plotArea.Top;
            if (y + text.Height + 7 > maxbottom)
            {
                y = maxbottom - text.Height - 10;
            }

            if (y + 3 < mintop)
            {
                y = mintop + 3;
            }

            // The label is centred on the midpoint of the two X values, 5 px below y. Its rounded
            // backing rectangle is padded 3 px at the sides, 1 above and 2 below, and is drawn
            // first so the text sits on top.
            var p = new Point((_lineStart.X + _lineEnd.X) / 2 - text.Width / 2, y + 5);
            Rect rect = new Rect(new Point(p.X - 3, p.Y - 1), new Point(p.X + text.Width + 3, p.Y + text.Height + 2));
            drawingContext.DrawRoundedRectangle(brush, null, rect, 2, 2);
            drawingContext.DrawText(text, p);
            #endregion

            #region KeyPoint
            // Key point indices 1 and 2 are drawn just below and left of their anchors.
            if (SettingKeyPoints)
            {
                DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 5, _lineStart.Y + 6), brush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_lineEnd.X - 5, _lineEnd.Y + 6), brush);
            }
            #endregion

            // These two calls run only when every early return above was passed.
            VertifyShareable(_lineStart, _lineEnd, false);
            base.Draw(drawingContext);
        }

        /// <summary>
        /// Only the two verticals and the midline are hit-tested; the background fill and the label
        /// never count as a hit.
        /// </summary>
        public override bool Contains(Point point)
        {
            // A start at (0,0), as set by the parameterless constructor, never hits.
            if (_lineStart.X == 0 && _lineStart.Y == 0)
            {
                return false;
            }

            if (!IsExtendUpLine && !IsExtendDownLine && FixedGraphicsIsOutArea(_lineStart, _lineEnd))
            {
                return false;
            }

            var plotArea = ChartFunction.GetPlotArea();
            if (IsExtendUpLine && !IsExtendDownLine && _lineStart.Y < plotArea.Top && _lineEnd.Y < plotArea.Top)
            {
                return false;
            }

            if (!IsExtendUpLine && IsExtendDownLine && _lineStart.Y > plotArea.Bottom && _lineEnd.Y > plotArea.Bottom)
            {
                return false;
            }

            var top = _lineStart.Y;
            var bottom = _lineEnd.Y;
            if (_lineStart.Y > _lineEnd.Y)
            {
                top = _lineEnd.Y;
                bottom = _lineStart.Y;
            }

            if (IsExtendUpLine)
            {
                top = plotArea.Top;
            }

            if (IsExtendDownLine)
            {
                bottom = plotArea.Bottom;
            }

            var segmentStart = new Point(_lineStart.X, top);
            var segmentEnd = new Point(_lineStart.X, bottom);
            // _lineGeometry is shared and reused for each segment, so both of its points are set
            // before every StrokeContains test with _hitTestPen.
            _lineGeometry.StartPoint = segmentStart;
            _lineGeometry.EndPoint = segmentEnd;
            if (_lineGeometry.StrokeContains(_hitTestPen, point))
            {
                return true;
            }

            segmentStart = new Point(_lineEnd.X, top);
            segmentEnd = new Point(_lineEnd.X, bottom);
            _lineGeometry.StartPoint = segmentStart;
            _lineGeometry.EndPoint = segmentEnd;
            if (_lineGeometry.StrokeContains(_hitTestPen, point))
            {
                return true;
            }

            // The midline uses the same raw-anchor mean Y as Draw, so it can be hit where it is
            // drawn.
            var third = new Point(_lineStart.X, (_lineStart.Y + _lineEnd.Y) / 2);
            var forth = new Point(_lineEnd.X, (_lineStart.Y + _lineEnd.Y) / 2);
            _lineGeometry.StartPoint = third;
            _lineGeometry.EndPoint = forth;
            return _lineGeometry.StrokeContains(_hitTestPen, point);
        }
    }
}
