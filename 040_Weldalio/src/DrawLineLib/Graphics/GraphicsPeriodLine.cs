/*
 * Draws vertical lines across the full plot height at evenly spaced X positions. The first line
 * sits at the first handle, and further lines follow by repeatedly adding the horizontal distance
 * between the two handles until the far plot edge is passed. With text marks on, each line is
 * labelled with a running bar count: that distance divided by one bar's width in pixels and
 * rounded. Contains repeats the same stepping to hit-test each drawn line with the inherited
 * geometry and hit-test pen.
 */
using Weldalio.UI;
using System;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DrawLineLib.Graphics
{
    /// <summary>
    /// 以k线宽度为周期，依次往后画线。
    /// </summary>
    public class GraphicsPeriodLine : TwoPointGraphicsBase
    {
        public override int ID { get; } = 26;
        public override string Name { get; } = "等周期线";

        public GraphicsPeriodLine() : this(new Point(), new Point())
        {
        }
        /// <summary>
        /// 左、右的手柄位置坐标。左边开始，右边结束。
        /// </summary>
        public GraphicsPeriodLine(Point start, Point end) : base(start, end)
        {
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.PeriodLine.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.PeriodLine.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.PeriodLine.LineThickness;
            this.DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.PeriodLine.DashLineType;
            this.IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.PeriodLine.IsShowTextMark;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            var plotArea = ChartFunction.GetPlotArea();
            //	对象超出范围判断
            if (_lineStart.X < _lineEnd.X && _lineStart.X >= plotArea.Right)
            {
                return;
            }
            if (_lineStart.X >= _lineEnd.X && _lineStart.X <= plotArea.Left)
            {
                return;
            }

            Brush brush = GetBrush();
            Pen pen = GetPen();


            // Period数值
            Point startUp = new Point(_lineStart.X, plotArea.Top);
            Point startDown = new Point(_lineStart.X, plotArea.Bottom);
            DrawTwoPointLine(drawingContext, pen, startUp, startDown);
            // The first line always carries the label 0.
            if (IsShowTextMark != null && (bool)IsShowTextMark)
            {
                var text = HelperFunctions.GetFormattedText("0", brush, Theme.Fonts[FontKeys.Smallest]);
                Point bounds = new Point(startUp.X + 2, plotArea.Top);
                drawingContext.DrawText(text, bounds);
            }

            //计算第二个竖线,length为正数(负数),leftTime|rightTime为正数(负数)

            double length = 0;
            double barWidth = 0;
            double start = 0;
            int distance = 0;

            var stickWidth = ChartFunction.GetStickWidth();
            length = _lineEnd.X - _lineStart.X;
            barWidth = stickWidth;

            // Clamping to at least one pixel means a zero step always trips the break below, so
            // the loop cannot spin in place.
            if (barWidth < 1)
            {
                barWidth = 1;
            }

            // Steps shorter than one bar width become zero, so only the first line is drawn.
            if (Math.Abs(length) < Math.Abs(barWidth))
                length = 0;

            start = _lineStart.X;
            bool isCandleX = ChartFunction.IsCandle();
            double tempStickWidth = -1;
            // Pixels per bar: in candle mode, stick interval plus stick width, otherwise plot
            // width divided by the X axis count. Example: width 6 and interval 2 give 8 px, so
            // handles 40 px apart give distance 5 and labels 5, 10, 15.
            if (isCandleX)
            {
                tempStickWidth = ChartFunction.GetStickInterval() + ChartFunction.GetStickWidth();
            }
            else
            {
                tempStickWidth = ChartFunction.PlotAreaData().PlotAreaWidth / ChartFunction.GetXAxisCount();
            }
            distance = (int)Math.Round(Math.Abs(length) / tempStickWidth);
            if (barWidth == 0)
            {
                startUp = new Point(start, plotArea.Top);
                startDown = new Point(start, plotArea.Bottom);
                DrawTwoPointLine(drawingContext, pen, startUp, startDown);
                if (IsShowTextMark != null && (bool)IsShowTextMark)
                {
                    var text = HelperFunctions.GetFormattedText("0", brush, Theme.Fonts[FontKeys.Smallest]);
                    Point bounds = new Point(start + 2, plotArea.Top);
                    drawingContext.DrawText(text, bounds);
                }
            }
            else
            {
                int i = 0;
                while (true)
                {
                    // The line at the first handle is already drawn, so each pass advances first
                    // and the loop starts at the second line.
                    start += length;
                    i += distance;

                    // Stops once the step is under one bar or the position has passed the far plot
                    // edge in the stepping direction.
                    if (Math.Abs(length) < barWidth || (length > 0 && start > plotArea.Right) || (length < 0 && start < plotArea.Left))
                    {
                        break;
                    }

                    // Positions still before the near edge are skipped without drawing, but i has
                    // already been advanced, so later labels keep their true bar counts.
                    if (length > 0)
                    {
                        if (start < plotArea.Left)
                        {
                            continue;
                        }
                    }
                    else if (length < 0)
                    {
                        if (start > plotArea.Right)
                        {
                            continue;
                        }
                    }
                    startUp = new Point(start, plotArea.Top);
                    startDown = new Point(start, plotArea.Bottom);
                    drawingContext.DrawLine(pen, startUp, startDown);

                    // Shareable is set only when at least one stepped line is actually drawn.
                    Shareable = true;
                    if (IsShowTextMark != null && (bool)IsShowTextMark)
                    {
                        var text = HelperFunctions.GetFormattedText(Math.Abs(i).ToString(), brush, Theme.Fonts[FontKeys.Smallest]);
                        Point bounds = new Point(start + 2, plotArea.Top);
                        drawingContext.DrawText(text, bounds);
                    }
                }
            }

            if (this.SettingKeyPoints)
            {
                // Index labels sit 5 px left of each handle and 6 px below it.
                DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 5, _lineStart.Y + 6), brush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_lineEnd.X - 5, _lineEnd.Y + 6), brush);
            }

            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            var plotArea = ChartFunction.GetPlotArea();
            // A first handle at (0,0) is treated as not yet placed and never reports a hit.
            if (_lineStart.X == 0 && _lineStart.Y == 0)
                return false;

            //	对象超出范围判断
            if (_lineStart.X < _lineEnd.X && _lineStart.X >= plotArea.Right)
            {
                return false;
            }
            if (_lineStart.X >= _lineEnd.X && _lineStart.X <= plotArea.Left)
            {
                return false;
            }

            // The line at the first handle is tested before any stepping.
            Point startUp = new Point(_lineStart.X, plotArea.Top);
            Point startDown = new Point(_lineStart.X, plotArea.Bottom);
            _lineGeometry.StartPoint = startUp;
            _lineGeometry.EndPoint = startDown;
            if (_lineGeometry.StrokeContains(_hitTestPen, point))
            {
                return true;
            }

            //计算第二个竖线,length为正数(负数),leftTime|rightTime为正数(负数)
            double length = 0;
            double barWidth = 0;
            double start = 0;
            // Same stepping as Draw, without the bar count, since no labels are needed here.
            length = _lineEnd.X - _lineStart.X;
            var stickWidth = ChartFunction.GetStickWidth();
            barWidth = stickWidth;

            if (barWidth < 1)
            {
                barWidth = 1;
            }

            if (Math.Abs(length) < Math.Abs(barWidth))
                length = 0;
            start = _lineStart.X;
            if (barWidth == 0)
            {
                startUp = new Point(start, plotArea.Top);
                startDown = new Point(start, plotArea.Bottom);
                _lineGeometry.StartPoint = startUp;
                _lineGeometry.EndPoint = startDown;
                return _lineGeometry.StrokeContains(_hitTestPen, point);
            }
            else
            {
                while (true)
                {
                    // Lines before the near edge are skipped, as in Draw, since they are not drawn.
                    start += length;

                    // Same stop condition as Draw, so no line beyond what Draw shows can be hit.
                    if (Math.Abs(length) < barWidth || (length > 0 && start > plotArea.Right) || (length < 0 && start < plotArea.Left))
                    {
                        break;
                    }
                    if ((length > 0 && start < plotArea.Left) || (length < 0 && start > plotArea.Right))
                    {
                        continue;
                    }
                    startUp = new Point(start, plotArea.Top);
                    startDown = new Point(start, plotArea.Bottom);

                    _lineGeometry.StartPoint = startUp;
                    _lineGeometry.EndPoint = startDown;

                    if (_lineGeometry.StrokeContains(_hitTestPen, point))
                    {
                        return true;
                    }
                }
            }
            // No drawn line lies within the hit-test pen's width of the point.
            return false;
        }
    }
}
