/*
 * Draws vertical lines across the full plot height at Fibonacci multiples of the horizontal
 * distance between its two points, on top of what PeriodLineBase draws. Draw and Contains walk the
 * same multiples 1, 2, 3, 5, 8 and onward. Both skip lines that fall before the near edge of the
 * plot area and stop at the far edge, so the two loops must stay in step for hit testing to match
 * the picture.
 */
using Weldalio.UI;
using System;
using System.Windows;
using System.Windows.Media;

using Weldalio.DrawLineTool.Util;
using Weldalio.MixedBusiness.Util;


namespace Weldalio.DrawLineTool.Graphics
{
    /// <summary>
    ///  斐波纳切周期线
    /// </summary>
    public class GraphicsFibPeriodLine : PeriodLineBase
    {
        public GraphicsFibPeriodLine()
            : this(new Point(), new Point())
        { }

        public override int ID { get; } = 27;
        public override string Name { get; } = "斐波那契周期线";

        /// <summary>
        /// Style comes from the shared FibPeriodLine defaults; no extend flags are set for this
        /// tool.
        /// </summary>
        public GraphicsFibPeriodLine(Point start, Point end)
            : base(start, end)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.FibPeriodLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.FibPeriodLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.FibPeriodLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.FibPeriodLine.DashLineType;
            IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.FibPeriodLine.IsShowTextMark;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            // Nothing is drawn, not even the base shape, when PrepareDrawSuccessed reports
            // failure.
            if (!this.PrepareDrawSuccessed(drawingContext))
            {
                return;
            }
            // deltaX is the period width in pixels and may be negative, in which case the lines
            // run leftward; zero leaves only what the base draws.
            double deltaX = _secondPoint.X - _firstPoint.X;
            if (deltaX == 0)
            {
                base.Draw(drawingContext);
                return;
            }
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            double newX = _firstPoint.X;
            // The pair walks the Fibonacci numbers: from 0 and 1 the loop yields index 1, 2, 3, 5,
            // 8. With _firstPoint.X = 100 and deltaX = 10, lines fall at 110, 120, 130, 150, 180,
            // continuing until one passes the far edge.
            int beforeIndex = 0, index = 1;
            while (true)
            {
                index = beforeIndex + index;
                beforeIndex = index - beforeIndex;
                newX = _firstPoint.X + deltaX * index;
                // Stops at the first line beyond the edge that deltaX points toward; since index
                // only grows, every later line would lie further out.
                if (deltaX > 0 && newX > plotArea.Right || deltaX < 0 && newX < plotArea.Left)
                {
                    break;
                }
                // Lines still short of the near edge are skipped without ending the walk, so a
                // first point outside the plot area can still put later lines inside it.
                if (deltaX > 0 && newX < plotArea.Left)
                {
                    continue;
                }
                else if (deltaX < 0 && newX > plotArea.Right)
                {
                    continue;
                }
                var topPoint = new Point(newX, plotArea.Top);
                var bottomPoint = new Point(newX, plotArea.Bottom);
                DrawTwoPointLine(drawingContext, _normalPen, topPoint, bottomPoint);
                // Shareable is set only once at least one Fibonacci line has actually been drawn.
                Shareable = true;
                if (IsShowTextMark != null)
                {
                    if (IsShowTextMark.Value)
                    {
                        // Each line is labelled with its multiple, e.g. 5 for the line five
                        // periods from the first point.
                        var text = DrawlineUtil.GetFormattedText(Math.Abs(index).ToString(), _lineBrush, Theme.Fonts[FontKeys.Smallest]);
                        var textPoint = new Point(newX + 2, plotArea.Top);
                        drawingContext.DrawText(text, textPoint);
                    }
                }
            }

            if (SettingKeyPoints)
            {
                this.DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 5, _firstPoint.Y + 6), _lineBrush);
                this.DrawKeyPointIndex(drawingContext, 2, new Point(_secondPoint.X - 5, _secondPoint.Y + 6), _lineBrush);
            }
            base.Draw(drawingContext);
        }

        /// <summary>
        /// First tries the base period-line shape, then replays Draw's Fibonacci walk and tests
        /// each vertical line Draw would paint.
        /// </summary>
        public override bool Contains(Point point)
        {
            if (this.IsPeriodLineContainsPoint(point))
            {
                return true;
            }
            double deltaX = _secondPoint.X - _firstPoint.X;
            // With both points at the same X there are no Fibonacci lines to hit.
            if (deltaX == 0)
            {
                return false;
            }
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            double newX = _firstPoint.X;
            int beforeIndex = 0, index = 1;
            while (true)
            {
                index = beforeIndex + index;
                beforeIndex = index - beforeIndex;
                newX = _firstPoint.X + deltaX * index;
                if (deltaX > 0 && newX > plotArea.Right || deltaX < 0 && newX < plotArea.Left)
                {
                    break;
                }
                if (deltaX > 0 && newX < plotArea.Left)
                {
                    continue;
                }
                else if (deltaX < 0 && newX > plotArea.Right)
                {
                    continue;
                }
                var topPoint = new Point(newX, plotArea.Top);
                var bottomPoint = new Point(newX, plotArea.Bottom);
                if (IsContainsPoint(point, topPoint, bottomPoint))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
