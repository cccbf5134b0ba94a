/*
 * Draws equal-period vertical lines: a reference line at the start point's X, and copies repeated
 * every (end X - start X) pixels in that direction until the plot area edge, each labelled with a
 * period count. The spacing is the screen distance between the two points. The label count comes
 * from dividing that distance by the width of one bar slot. Contains repeats the same stepping to
 * hit-test the reference line and each copy, so Draw and Contains have to stay in step.
 */
namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    using Weldalio.DataVisualization.Interface;
    using Weldalio.UI;
    using System;
    using System.Windows;
    using System.Windows.Media;


    public class GraphicsPeriodLine : TwoPointGraphicsBase
    {
        public override int ID => 26;

        public override string Name { get; } = "等周期线";

        public GraphicsPeriodLine()
           : this(default, default)
        {
        }

        /// <summary>
        /// 等周期线用来定位
        /// </summary>
        public GraphicsPeriodLine(Point start, Point end)
            : base(start, end)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.PeriodLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.PeriodLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.PeriodLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.PeriodLine.DashLineType;
            IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.PeriodLine.IsShowTextMark;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();

            // When the lines step right, a start at or past the right edge means no line can be
            // visible; when they step left, the same holds for a start at or past the left edge.
            if (_lineStart.X < _lineEnd.X)
            {
                if (_lineStart.X >= plotArea.Right)//图形除起点外,整个已经出了右边界，不会动画出来
                {
                    return;
                }
            }
            else//终点X小于起始点X
            {
                if (_lineStart.X <= plotArea.Left)//图形除起点外,整个已经出了左边界，不会动画出来
                {
                    return;
                }
            }

            Brush brush = GetBrush();
            Pen lineColor = GetPen();

            // The reference line spans the full plot height at the start X and is labelled 0.
            Point newStart = new Point(_lineStart.X, plotArea.Top);
            Point newEnd = new Point(_lineStart.X, plotArea.Bottom);
            DrawTwoPointLine(drawingContext, lineColor, newStart , newEnd);//画定位线


            if (IsShowTextMark.HasValue)
            {
                if (IsShowTextMark.Value)
                {
                    var fornmattedText = ChartHelpers.GetFormattedText("0", brush, Theme.Fonts[FontKeys.Smallest]);
                    Point newPoint = new Point(newStart.X + 2, plotArea.Top);
                    drawingContext.DrawText(fornmattedText, newPoint);
                }
            }

            double diff = _lineEnd.X - _lineStart.X;
            // Stick width, raised to at least 1 px, is the minimum spacing. A gap narrower than
            // that sets diff to 0, which ends the loop on its first pass, so only the reference
            // line is drawn.
            double interval = ChartFunction.GetStickWidth();

            if (interval < 1)
            {
                interval = 1;
            }
            if (Math.Abs(diff) < Math.Abs(interval))
            {
                diff = 0;
            }
            double sum = _lineStart.X;
            int perid = 0;

            /// 真实日期周期数
            double stickInterval = -1; //日期线左右两边的overlap
            bool isCandle = ChartFunction.IsCandle();
            // One bar slot is the stick interval plus the stick width for candles; otherwise it is
            // the plot width divided by the X axis count.
            if (isCandle)
            {
                stickInterval = ChartFunction.GetStickInterval() + ChartFunction.GetStickWidth();
            }
            else
            {
                stickInterval = ChartFunction.PlotAreaData().PlotAreaWidth / ChartFunction.GetXAxisCount();
            }
            // Bars per step, rounded up. A diff of 60 px with a 12 px slot gives 5, so with start
            // X 100 the lines land at 160, 220, 280 and so on, labelled 5, 10, 15.
            int realPeroid = (int)Math.Ceiling(Math.Abs(diff) / stickInterval);
            if (interval == 0)
            {
                //周期为0
                Point sumStart = new Point(sum, plotArea.Top);
                Point sumEnd = new Point(sum, plotArea.Bottom);
                DrawTwoPointLine(drawingContext, lineColor, sumStart, sumEnd);

                if (IsShowTextMark.HasValue)
                {
                    if (IsShowTextMark.Value)
                    {
                        var fornmattedText = ChartHelpers.GetFormattedText("0", brush, Theme.Fonts[FontKeys.Smallest]);
                        Point newPoint = new Point(sum + 2, plotArea.Top);
                        drawingContext.DrawText(fornmattedText, newPoint);
                    }
                }
            }
            else
            {
                while (true)
                {
                    sum += diff;
                    perid = perid + realPeroid;//按每天一根K的宽度得到真实日期间隔
                    // The loop stops when the spacing is below the minimum or the next line passes
                    // the edge in the stepping direction.
                    if (Math.Abs(diff) < interval || (diff > 0 && sum > plotArea.Right) || (diff < 0 && sum < plotArea.Left))
                    {
                        break;
                    }

                    // Lines still on the far side of the plot area are skipped, but the period
                    // count keeps growing, so labels stay correct once lines come into view.
                    if (diff > 0)  //只画出边框上剩的线
                    {
                        if (sum < plotArea.Left)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (sum > plotArea.Right)
                        {
                            continue;
                        }
                    }

                    Point start = new Point(sum, plotArea.Top);
                    Point end = new Point(sum, plotArea.Bottom);
                    drawingContext.DrawLine(lineColor, start, end);
                    // Shareable is only set once a repeated line has been drawn.
                    Shareable = true;
                    if (IsShowTextMark.HasValue)
                    {
                        if (IsShowTextMark.Value)
                        {
                            var fornmattedText2 = ChartHelpers.GetFormattedText(Math.Abs(perid).ToString(), brush, Theme.Fonts[FontKeys.Smallest]);
                            Point newPoint2 = new Point(sum + 2, plotArea.Top);
                            drawingContext.DrawText(fornmattedText2, newPoint2);
                        }
                    }
                }
            }

            if (SettingKeyPoints)
            {
                // Index labels sit 5 px left of each point and 6 px below it.
                DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 5, _lineStart.Y + 6), brush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_lineEnd.X - 5, _lineEnd.Y + 6), brush);
            }
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            // A start point at the origin, as left by the parameterless constructor, is never hit.
            if (_lineStart.X == 0 && _lineStart.Y == 0)
            {
                return false;
            }
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();

            // Same visibility checks as Draw, so a hidden tool cannot be hit.
            if (_lineStart.X < _lineEnd.X)
            {
                if (_lineStart.X >= plotArea.Right)//图形除起点外,整个已经出了右边界，不会动画出来
                {
                    return false;
                }
            }
            else//终点X小于起始点X
            {
                if (_lineStart.X <= plotArea.Left)//图形除起点外,整个已经出了左边界，不会动画出来
                {
                    return false;
                }
            }

            Point newStart = new Point(_lineStart.X, plotArea.Top);
            Point newEnd = new Point(_lineStart.X, plotArea.Bottom);
            this._lineGeometry.StartPoint = newStart;
            this._lineGeometry.EndPoint = newEnd;
            // The reference line is tested first.
            if (this._lineGeometry.StrokeContains(_hitTestPen, point))
            {
                return true;
            }

            double diff = _lineEnd.X - _lineStart.X;
            double interval = ChartFunction.GetStickWidth();
            if (interval < 1)
            {
                interval = 1;
            }
            if (Math.Abs(diff) < Math.Abs(interval))
            {
                diff = 0;
            }
            double sum = _lineStart.X;
            if (interval == 0)
            {
                //周期为0
                Point sumStart = new Point(sum, plotArea.Top);
                Point sumEnd = new Point(sum, plotArea.Bottom);
                this._lineGeometry.StartPoint = sumStart;
                this._lineGeometry.EndPoint = sumEnd;

                return this._lineGeometry.StrokeContains(_hitTestPen, point);
            }
            else
            {
                // Steps exactly as Draw does, testing each line in turn. It returns true on the
                // first hit, and false once the spacing is below the minimum or a line passes the
                // edge. Unlike Draw, lines on the far side are tested rather than skipped.
                do
                {
                    sum += diff;
                    if (Math.Abs(diff) < interval || (diff > 0 && sum > plotArea.Right) || (diff < 0 && sum < plotArea.Left))
                    {
                        return false;
                    }

                    Point sumStart = new Point(sum, plotArea.Top);
                    Point sumEnd = new Point(sum, plotArea.Bottom);
                    this._lineGeometry.StartPoint = sumStart;
                    this._lineGeometry.EndPoint = sumEnd;
                } while (!this._lineGeometry.StrokeContains(_hitTestPen, point));
                return true;
            }
        }
    }
}
