/*
 * Draws a Fibonacci time-period study. It places a vertical line through the start point, then
 * vertical lines at the start X plus a step times each Fibonacci number, until they pass the plot
 * area's far edge. The step is the start-to-end horizontal distance, or one bar slot (stick width
 * plus interval) when IsNewTypeFib is false. Draw and Contains compute the same line positions
 * separately, so any change to the spacing must be made in both. Moving a handle switches the
 * study to the distance-based step.
 */
using System.Windows;
using System.Windows.Media;
using Weldalio.UI;

namespace Weldalio.DrawLineLib.Graphics
{
    public class GraphicsFibPeriodLine : TwoPointGraphicsBase
    {
        public GraphicsFibPeriodLine()
            : this(new Point(), new Point())
        {
        }

        public override int ID
        {
            get { return 27; }
        }

        public override string Name => "斐波那契周期线";


        /// <summary>
        /// Style fields come from the shared FibPeriodLine defaults. The parameterless constructor
        /// passes (0,0) for both points, which Contains treats as not yet placed.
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

        /// <summary>
        /// When false, lines are spaced by whole bar slots toward the end point, not by the
        /// start-to-end distance.
        /// </summary>
        public bool IsNewTypeFib { get; set; } = true;

        public override void Draw(DrawingContext drawingContext)
        {
            var tmp = ChartFunction.GetPlotArea();
            // Nothing is drawn when the start lies at or beyond the plot edge the lines grow
            // toward. With equal X the else branch applies and tests the left edge.
            if (_lineStart.X < _lineEnd.X)
            {
                if (_lineStart.X >= tmp.Right)
                {
                    return;
                }
            }
            else
            {
                if (_lineStart.X <= tmp.Left)
                {
                    return;
                }
            }

            Brush brush = GetBrush();
            Pen pen = GetPen();
            // The first line, labelled 0, passes through the start X and spans the full plot
            // height whatever the points' Y values.
            Point p1 = new Point(_lineStart.X, tmp.Top);
            Point p2 = new Point(_lineStart.X, tmp.Bottom);
            DrawTwoPointLine(drawingContext, pen, p1, p2);

            if (IsShowTextMark.HasValue)
            {
                if (IsShowTextMark.Value)
                {
                    FormattedText text;
                    text = HelperFunctions.GetFormattedText("0", brush, Theme.Fonts[FontKeys.Smallest]);
                    Point tmp1 = new Point(p1.X + 2, tmp.Top);
                    drawingContext.DrawText(text, tmp1);
                }
            }

            double delx = ChartFunction.GetStickWidth() + ChartFunction.GetStickInterval();

            double xDis = _lineEnd.X - _lineStart.X;
            // With both points on one vertical the step would be zero and the loop below could
            // never pass an edge. So only the start line is drawn, without key point indices.
            if (xDis == 0)
            {
                base.Draw(drawingContext);
                return;
            }

            double posx = _lineStart.X;
            if (!IsNewTypeFib)
            {
                if (xDis > 0)
                {
                    xDis = delx;
                }
                else
                {
                    xDis = -1 * delx;
                }
            }
            // Walks the Fibonacci numbers in j. The update sets j to i+j and i to the old j, so
            // (i,j) goes (1,1), (1,2), (2,3), (3,5), (5,8). With start X 100 and end X 110, lines
            // fall at 110, 120, 130, 150, 180 and so on.
            for (int i = 1, j = 1; ; j = i + j, i = j - i)
            {
                posx = _lineStart.X + xDis * j;
                // The loop ends only here, once a line passes the far edge in the step's
                // direction.
                if ((xDis > 0 && posx > tmp.Right) || (xDis < 0 && posx < tmp.Left))
                {
                    break;
                }

                // Lines still before the near edge, as when the start is scrolled off-screen, are
                // skipped, but the walk continues.
                if (xDis > 0)
                {
                    if (posx < tmp.Left)
                    {
                        continue;
                    }
                }

                if (xDis < 0)
                {
                    if (posx > tmp.Right)
                    {
                        continue;
                    }
                }

                Point pt1 = new Point(posx, tmp.Top);
                Point pt2 = new Point(posx, tmp.Bottom);

                DrawTwoPointLine(drawingContext, pen, pt1, pt2);
                // Marked shareable only once at least one Fibonacci line has been drawn inside the
                // plot area.
                this.Shareable = true;

                if (IsShowTextMark.HasValue)
                {
                    if (IsShowTextMark.Value)
                    {
                        FormattedText text;
                        // Each label is the Fibonacci multiple j, placed 2 pixels right of its
                        // line at the plot top.
                        text = HelperFunctions.GetFormattedText(System.Math.Abs(j).ToString(), brush, Theme.Fonts[FontKeys.Smallest]);
                        Point tmp2 = new Point(pt1.X + 2, tmp.Top);
                        drawingContext.DrawText(text, tmp2);
                    }
                }
            }

            if (SettingKeyPoints)
            {
                GraphicsBase.DrawKeyPointIndex(drawingContext, 1,
                    new Point(_lineStart.X - 5, _lineStart.Y + 6), brush);
                GraphicsBase.DrawKeyPointIndex(drawingContext, 2,
                    new Point(_lineEnd.X - 5, _lineEnd.Y + 6), brush);
            }

            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            // (0,0) is the state left by the parameterless constructor, so an unplaced study is
            // never hit.
            if (_lineStart.X == 0 && _lineStart.Y == 0)
            {
                return false;
            }

            var tmp = ChartFunction.GetPlotArea();
            if (_lineStart.X < _lineEnd.X)
            {
                if (_lineStart.X >= tmp.Right)
                {
                    return false;
                }
            }
            else
            {
                if (_lineStart.X <= tmp.Left)
                {
                    return false;
                }
            }

            Point p1 = new Point(_lineStart.X, tmp.Top);
            Point p2 = new Point(_lineStart.X, tmp.Bottom);

            _lineGeometry.StartPoint = p1;
            _lineGeometry.EndPoint = p2;

            // The start line is hit-tested first with a gray pen of LineHitTestWidth, reusing the
            // base class geometry.
            if (_lineGeometry.StrokeContains(Theme.Pens.MakePen(BrushKeys.Gray1, LineHitTestWidth), point))
                return true;

            double xDis = _lineEnd.X - _lineStart.X;
            if (xDis == 0)
            {
                return false;
            }

            double delx = ChartFunction.GetStickWidth() + ChartFunction.GetStickInterval();

            if (!IsNewTypeFib)
            {
                if (xDis > 0)
                {
                    xDis = delx;
                }
                else
                {
                    xDis = -1 * delx;
                }
            }

            double posx = _lineStart.X;
            // Repeats Draw's walk over the same positions and skip rules. It returns true at the
            // first line whose stroke holds the point and false once past the far edge.
            for (int i = 1, j = 1; ; j = i + j, i = j - i)
            {
                posx = _lineStart.X + xDis * j;
                if ((xDis > 0 && posx > tmp.Right) || (xDis < 0 && posx < tmp.Left))
                {
                    return false;
                }

                if (xDis > 0)
                {
                    if (posx < tmp.Left)
                    {
                        continue;
                    }
                }

                if (xDis < 0)
                {
                    if (posx > tmp.Right)
                    {
                        continue;
                    }
                }

                Point pt1 = new Point(posx, tmp.Top);
                Point pt2 = new Point(posx, tmp.Bottom);

                if (new LineGeometry(pt1, pt2).StrokeContains(
                    Theme.Pens.MakePen(BrushKeys.Gray1, LineHitTestWidth), point))
                    return true;
            }
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // Editing a handle always switches to distance-based spacing, so the end point then
            // defines the first Fibonacci line.
            IsNewTypeFib = true;
            base.MoveHandleTo(point, handleNumber);
        }
    }
}
