/*
 * Draws equally spaced vertical lines across the full height of the plot area. The first sits at
 * the start point's X, and copies repeat every (end X - start X) pixels toward the end point until
 * they leave the plot. With the text mark on, each line is labelled with its cumulative bar count,
 * 0 for the first. Contains walks the same positions to hit-test each line, so the spacing rules
 * in Draw and Contains must change together.
 */
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using System;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    public class GraphicsPeriodLine : TwoPointGraphicsBase
    {
        public override int ID { get; } = 26;
        public override string Name { get; } = "等周期线";

        public GraphicsPeriodLine()
            : this(new Point(), new Point())
        {

        }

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
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // Copies only run toward the end point, so nothing is drawn when the start line is
            // already at or past the plot edge on that side. An end point with the same X as the
            // start counts as leftward.
            if (_lineStart.X < _lineEnd.X)
            {
                if (_lineStart.X >= plotArea.Right)
                    return;
            }
            else
            {
                if (_lineStart.X <= plotArea.Left)
                    return;
            }
            Brush bgBrush = GetBrush();
            Pen pen = Pens.CreateFrozenPen(bgBrush, LineThickness, ChartConfigManager.GetDashStyle(DashLineType));

            Point basePoint = new Point(_lineStart.X, plotArea.Top);
            Point secondPoint = new Point(_lineStart.X, plotArea.Bottom);

            // The start line is drawn and labelled "0" before any copies.
            DrawTwoPointLine(drawingContext, pen, basePoint, secondPoint);


            if (IsShowTextMark == true)
            {
                FormattedText ft = ChartHelpers.GetFormattedText("0", bgBrush, Theme.Fonts[FontKeys.Smallest]);
                Point ftp = new Point(basePoint.X + 2, plotArea.Top);
                drawingContext.DrawText(ft, ftp);
            }

            // The period in pixels. A gap narrower than one bar width (at least 1 pixel) becomes
            // 0, which leaves only the start line.
            double diff = _lineEnd.X - _lineStart.X;
            double StickWidth = ChartFunction.GetStickWidth();
            if (StickWidth < 1)
                StickWidth = 1;
            if (Math.Abs(diff) < Math.Abs(StickWidth))
                diff = 0;

            double x = _lineStart.X;
            bool isCandle = ChartFunction.IsCandle();

            // Pixel width of one bar: the gap plus the body for candles, otherwise the plot width
            // divided by the X-axis count.
            double interval = -1;
            if (isCandle)
                interval = ChartFunction.GetStickInterval() + ChartFunction.GetStickWidth();
            else
                interval = ChartFunction.PlotAreaData().PlotAreaWidth / ChartFunction.GetXAxisCount();
            // Bars per period, rounded up. E.g. diff 52 with an interval of 10 gives step 6, so
            // the successive lines are labelled 6, 12, 18.
            int step = (int)Math.Ceiling(Math.Abs(diff) / interval);
            if (StickWidth == 0)
            {
                Point basePoint1 = new Point(x, plotArea.Top);
                Point secondPoint1 = new Point(x, plotArea.Bottom);
                DrawTwoPointLine(drawingContext, pen, basePoint1, secondPoint1);

                if (IsShowTextMark == true)
                {
                    FormattedText ft1 = ChartHelpers.GetFormattedText("0", bgBrush, Theme.Fonts[FontKeys.Smallest]);
                    Point ftp1 = new Point(x + 2, plotArea.Top);
                    drawingContext.DrawText(ft1, ftp1);
                }
            }
            else
            {
                int s = 0;
                // Each pass advances one period. A zeroed diff breaks at once, so the loop never
                // spins without moving. Passing the far edge ends the loop. Positions still short
                // of the near edge are skipped but still counted in s, so the labels keep true bar
                // counts.
                while (true)
                {
                    x += diff;
                    s += step;

                    if (Math.Abs(diff) < StickWidth)
                        break;
                    if (diff > 0 && x > plotArea.Right)
                        break;
                    if (diff < 0 && x < plotArea.Left)
                        break;

                    if (diff > 0)
                        if (x < plotArea.Left)
                            continue;
                    if (diff < 0)
                        if (x > plotArea.Right)
                            continue;

                    Point basePoint1 = new Point(x, plotArea.Top);
                    Point secondPoint1 = new Point(x, plotArea.Bottom);
                    drawingContext.DrawLine(pen, basePoint1, secondPoint1);

                    if (IsShowTextMark == true)
                    {
                        FormattedText ft1 = ChartHelpers.GetFormattedText(Math.Abs(s).ToString(), bgBrush, Theme.Fonts[FontKeys.Smallest]);
                        Point ftp1 = new Point(x + 2, plotArea.Top);
                        drawingContext.DrawText(ft1, ftp1);
                    }

                }
            }

            // In key-point editing, the two handles are numbered 1 and 2 beside their points.
            if (SettingKeyPoints)
            {
                DrawKeyPointIndex(drawingContext, 1, new Point { X = _lineStart.X - 5, Y = _lineStart.Y + 6 }, bgBrush);
                DrawKeyPointIndex(drawingContext, 2, new Point { X = _lineEnd.X - 5, Y = _lineEnd.Y + 6 }, bgBrush);
            }
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            // A line whose start is still at the origin is never hit.
            if (_lineStart.X == 0 && _lineStart.Y == 0)
            {
                return false;
            }
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            if (_lineStart.X < _lineEnd.X)
            {
                if (_lineStart.X >= plotArea.Right)
                    return false;
            }
            else
            {
                if (_lineStart.X <= plotArea.Left)
                    return false;
            }

            Point basePoint = new Point(_lineStart.X, plotArea.Top);
            Point secondPoint = new Point(_lineStart.X, plotArea.Bottom);
            _lineGeometry.StartPoint = basePoint;
            _lineGeometry.EndPoint = secondPoint;

            if (_lineGeometry.StrokeContains(_hitTestPen, point))
                return true;
            // Hit testing repeats the spacing of Draw, skipping copies on the near side of the
            // plot as Draw does.
            double diff = _lineEnd.X - _lineStart.X;
            double StickWidth = ChartFunction.GetStickWidth();
            if (StickWidth < 1)
                StickWidth = 1;
            if (Math.Abs(diff) < Math.Abs(StickWidth))
                diff = 0;

            double x = _lineStart.X;

            if (StickWidth == 0)
            {
                Point basePoint2 = new Point(x, plotArea.Top);
                Point secondPoint2 = new Point(x, plotArea.Bottom);
                _lineGeometry.StartPoint = basePoint2;
                _lineGeometry.EndPoint = secondPoint2;

                return _lineGeometry.StrokeContains(_hitTestPen, point);
            }
            else
            {
                // Returns true at the first copy whose stroke, widened by the hit-test pen,
                // contains the point. A zero period breaks immediately, so only the start line
                // tested above can match.
                while (true)
                {
                    x += diff;

                    if (Math.Abs(diff) < StickWidth)
                        break;

                    if (diff > 0 && x > plotArea.Right)
                        break;

                    if (diff < 0 && x < plotArea.Left)
                        break;

                    if (diff > 0 && x < plotArea.Left)
                        continue;
                    if (diff < 0 && x > plotArea.Right)
                        continue;

                    Point basePoint1 = new Point(x, plotArea.Top);
                    Point secondPoint1 = new Point(x, plotArea.Bottom);

                    _lineGeometry.StartPoint = basePoint1;
                    _lineGeometry.EndPoint = secondPoint1;

                    if (_lineGeometry.StrokeContains(_hitTestPen, point))
                        return true;
                }
            }
            return false;
        }

    }
}
