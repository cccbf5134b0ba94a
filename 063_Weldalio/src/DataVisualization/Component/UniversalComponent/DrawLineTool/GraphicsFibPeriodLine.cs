/*
 * Draws vertical lines across the full height of the plot area: one at the start point's X, then
 * more at start X plus n spacing units, with n running through the Fibonacci numbers 1, 2, 3, 5, 8
 * and so on. IsNewTypeFib sets the spacing. It is either one bar step (stick width plus interval)
 * toward the end point, or the actual horizontal distance between the two points. Draw and
 * Contains walk the same sequence with the same plot-area clipping, so hit-testing matches the
 * lines that were drawn. MoveHandleTo switches to distance-based spacing as soon as a handle is
 * dragged.
 */
using Weldalio.DataVisualization.Interface;
using Weldalio.UI;
using System;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    ///     The class used to represent a Fibonacci period line shape.
    /// </summary>
    public class GraphicsFibPeriodLine : TwoPointGraphicsBase
    {
        /// <summary>
        /// When false, the spacing unit is one bar step, signed toward the end point. When true, it
        /// is end X minus start X, so moving the end point stretches the whole sequence.
        /// </summary>
        public bool IsNewTypeFib { get; set; }
        /// <summary>
        ///     The default constructor for GraphicsFibPeriodLine, starting both points at the origin.
        /// </summary>
        public GraphicsFibPeriodLine()
            : this(new Point(), new Point())
        {

        }

        public override int ID => 27;

        public override string Name => "斐波那契周期线";

        /// <summary>
        /// The constructor for GraphicsFibPeriodLine 
        /// </summary>
        /// <param name="start">The start point of the line</param>
        /// <param name="end">The end point of the line</param>
        public GraphicsFibPeriodLine(Point start, Point end)
            : base(start, end)
        {
            // Each instance starts with the shared default style for Fibonacci period lines.
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.FibPeriodLine.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.FibPeriodLine.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.FibPeriodLine.LineThickness;
            this.DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.FibPeriodLine.DashLineType;
            this.IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.FibPeriodLine.IsShowTextMark;

        }

        /// <summary>
        ///     Override function that is called when the shape should render itself.
        /// </summary>
        /// <param name="drawingContext">The DrawingContext object to use for rendering the shape.</param>
        public override void Draw(DrawingContext drawingContext)
        {
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // Skips drawing when the sequence cannot reach the plot area. That is when lines run
            // rightward from a start at or past the right edge, or run leftward (which also covers
            // points sharing an X) from a start at or left of the left edge.
            if (_lineStart.X < _lineEnd.X)
            {
                if (_lineStart.X >= plotArea.Right)
                {
                    return;
                }
            }
            else
            {
                if (_lineStart.X <= plotArea.Left)
                {
                    return;
                }
            }

            Brush brush = GetBrush();
            Pen pen = GetPen();

            // The base line at the start X spans the plot area from top to bottom and ignores the
            // points' Y values; it is labelled 0.
            Point pStart = new Point(_lineStart.X, plotArea.Top);
            Point pEnd = new Point(_lineStart.X, plotArea.Bottom);
            DrawTwoPointLine(drawingContext, pen, pStart, pEnd);

            if (IsShowTextMark != null && IsShowTextMark == true)
            {
                FormattedText fText = Interface.ChartHelpers.GetFormattedText("0", brush, Theme.Fonts[FontKeys.Smallest]);
                Point fPoint = new Point(pStart.X + 2, plotArea.Top);
                drawingContext.DrawText(fText, fPoint);
            }

            // One bar step on the chart: the width of a stick plus the gap to the next one.
            double waveWidth = ChartFunction.GetStickWidth() + ChartFunction.GetStickInterval();
            double whSpaceWidth = _lineEnd.X - _lineStart.X;
            // Equal X values give no direction, so only the base line and the base decorations are
            // drawn. In distance-based spacing a zero step would never reach an edge, and the loop
            // below would never end.
            if (whSpaceWidth == 0)
            {
                base.Draw(drawingContext);
                return;
            }
            double tempX = _lineStart.X;
            if (!IsNewTypeFib)
            {
                if (whSpaceWidth > 0)
                {
                    whSpaceWidth = waveWidth;
                }
                else
                {
                    whSpaceWidth = -1 * waveWidth;
                }
            }
            // temp holds the previous Fibonacci value, so n takes 1, 2, 3, 5, 8, 13 in turn.
            // Example: start X 100 with spacing 10 gives lines at 110, 120, 130, 150 and 180,
            // labelled 1, 2, 3, 5 and 8, until X passes the far edge.
            int temp = 0;
            int n = 1;
            while (true)
            {
                n += temp;
                temp = n - temp;
                tempX = _lineStart.X + whSpaceWidth * n;
                // Stops once a line falls beyond the edge in the direction of travel; every later
                // position lies even further out.
                if (whSpaceWidth > 0 && tempX > plotArea.Right || whSpaceWidth < 0 && tempX < plotArea.Left)
                {
                    break;
                }
                // Positions still short of the near edge are skipped, but the sequence continues,
                // since a larger n can bring later lines into view.
                if (whSpaceWidth > 0)
                {
                    if (tempX < plotArea.Left)
                    {
                        continue;
                    }
                }
                if (whSpaceWidth < 0)
                {
                    if (tempX > plotArea.Right)
                    {
                        continue;
                    }
                }

                Point start = new Point(tempX, plotArea.Top);
                Point end = new Point(tempX, plotArea.Bottom);
                DrawTwoPointLine(drawingContext, pen, start, end);
                // The shape becomes shareable once at least one Fibonacci line has been drawn.
                Shareable = true;
                if (IsShowTextMark != null && IsShowTextMark == true)
                {
                    // Each line is labelled with its Fibonacci multiple n, drawn just right of the
                    // line at the top of the plot area.
                    FormattedText fText = Interface.ChartHelpers.GetFormattedText(Math.Abs(n).ToString(), brush, Theme.Fonts[FontKeys.Smallest]);
                    Point fPoint = new Point(tempX + 2, plotArea.Top);
                    drawingContext.DrawText(fText, fPoint);
                }

            }
            // 绘制关键点
            if (SettingKeyPoints)
            {
                // Key point indices 1 and 2 are drawn slightly left of and below their points.
                DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 5, _lineStart.Y + 6), brush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_lineEnd.X - 5, _lineEnd.Y + 6), brush);
            }
            base.Draw(drawingContext);
        }

        /// <summary>
        /// Returns true if the point passed in lies (approximately) on the line represented by this
        /// object.
        /// </summary>
        public override bool Contains(Point point)
        {
            // A start at the origin is treated as an unplaced shape, so it never reports a hit.
            if (_lineStart.X == 0 && _lineStart.Y == 0)
            {
                return false;
            }
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // Uses the same clipping as Draw, so a line that is not drawn cannot be hit.
            if (_lineStart.X < _lineEnd.X)
            {
                if (_lineStart.X >= plotArea.Right)
                {
                    return false;
                }
            }
            else
            {
                if (_lineStart.X <= plotArea.Left)
                {
                    return false;
                }
            }
            Point pStart = new Point(_lineStart.X, plotArea.Top);
            Point pEnd = new Point(_lineStart.X, plotArea.Bottom);
            // The shared line geometry is moved onto the base line and tested with a pen of the
            // hit-test width, which gives a tolerance band around the thin drawn line.
            _lineGeometry.StartPoint = pStart;
            _lineGeometry.EndPoint = pEnd;
            if (_lineGeometry.StrokeContains(Theme.Pens.MakePen(BrushKeys.Gray1, LineHitTestWidth), point))
            {
                return true;
            }

            double waveWidth = ChartFunction.GetStickWidth() + ChartFunction.GetStickInterval();
            double whSpaceWidth = _lineEnd.X - _lineStart.X;
            // With equal X values, only the base line can be hit, matching what Draw shows.
            if (whSpaceWidth == 0)
                return false;
            double tempX = _lineStart.X;
            if (!IsNewTypeFib)
            {
                if (whSpaceWidth > 0)
                {
                    whSpaceWidth = waveWidth;
                }
                else
                {
                    whSpaceWidth = -1 * waveWidth;
                }
            }
            // Replays Draw's Fibonacci sequence. Passing the far edge without a hit returns false,
            // and a hit breaks out to return true.
            int temp = 0;
            int n = 1;
            while (true)
            {
                n += temp;
                temp = n - temp;
                tempX = _lineStart.X + whSpaceWidth * n;
                if (whSpaceWidth > 0 && tempX > plotArea.Right || whSpaceWidth < 0 && tempX < plotArea.Left)
                {
                    return false;
                }
                if (whSpaceWidth > 0)
                {
                    if (tempX < plotArea.Left)
                    {
                        continue;
                    }
                }
                if (whSpaceWidth < 0)
                {
                    if (tempX > plotArea.Right)
                    {
                        continue;
                    }
                }

                Point start = new Point(tempX, plotArea.Top);
                Point end = new Point(tempX, plotArea.Bottom);
                LineGeometry line = new LineGeometry(start, end);
                if (line.StrokeContains(Theme.Pens.MakePen(BrushKeys.Gray1, LineHitTestWidth), point))
                {
                    break;
                }
            }
            return true;
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // Any handle drag switches to distance-based spacing, so from then on the end point
            // sets the interval instead of the bar width.
            IsNewTypeFib = true;
            base.MoveHandleTo(point, handleNumber);
        }
    }
}
