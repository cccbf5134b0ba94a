using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    /// <summary>Which ends of a connector carry an arrow head.</summary>
    public enum ArrowEnds
    {
        None = 0,
        Start = 1,
        End = 2,
        Both = Start | End,
    }

    /// <summary>The side (or corner) of a box where a connector leaves or enters it.</summary>
    public enum Direction
    {
        Left,
        Top,
        Right,
        Bottom,
        TopLeft,
        BottomLeft,
    }

    /// <summary>
    /// The connectors of the futures industry-chain diagrams: arrows between the boxes that a chain
    /// places on its canvas (Canvas.Left/Top and Width/Height). Straight arrows join two sides;
    /// the poly lines fan one box out to two (or two into one) through a shared bend halfway
    /// between them. The point lists are worked out on the boxes' rectangles, then drawn as paths.
    /// </summary>
    public static partial class DrawLine
    {
        /// <summary>Length of an arrow head along the line, and half its width.</summary>
        public const double ArrowLength = 6, ArrowHalfWidth = 3;

        public static Point SidePoint(Rect box, Direction side)
        {
            switch (side)
            {
                case Direction.Left: return new Point(box.Left, box.Top + box.Height / 2);
                case Direction.Top: return new Point(box.Left + box.Width / 2, box.Top);
                case Direction.Bottom: return new Point(box.Left + box.Width / 2, box.Bottom);
                case Direction.TopLeft: return box.TopLeft;
                case Direction.BottomLeft: return box.BottomLeft;
                default: return new Point(box.Right, box.Top + box.Height / 2);
            }
        }

        /// <summary>
        /// The branches from one box to two others beside it: from the source's side across to the
        /// bend halfway to the targets, along the bend to each target's level, then into the target.
        /// Vertical fans (the targets below or above) run the same way turned a quarter.
        /// </summary>
        public static List<Point[]> FanPoints(Rect one, Rect first, Rect second, Direction fromSide, Direction toSide)
        {
            Point start = SidePoint(one, fromSide);
            var branches = new List<Point[]>();
            bool vertical = fromSide == Direction.Top || fromSide == Direction.Bottom;
            foreach (Rect target in new[] { first, second })
            {
                Point end = SidePoint(target, toSide);
                if (vertical)
                {
                    double bend = (start.Y + end.Y) / 2;
                    branches.Add(new[] { start, new Point(start.X, bend), new Point(end.X, bend), end });
                }
                else
                {
                    double bend = (start.X + end.X) / 2;
                    branches.Add(new[] { start, new Point(bend, start.Y), new Point(bend, end.Y), end });
                }
            }
            return branches;
        }

        /// <summary>The two points of an arrow head whose tip is at <paramref name="tip"/>, coming from <paramref name="from"/>.</summary>
        public static Point[] ArrowHead(Point from, Point tip)
        {
            Vector along = tip - from;
            if (along.Length == 0)
            {
                return new[] { tip, tip };
            }
            along.Normalize();
            Vector across = new Vector(-along.Y, along.X);
            Point back = tip - along * ArrowLength;
            return new[] { back + across * ArrowHalfWidth, back - across * ArrowHalfWidth };
        }

        public static void ConnectTwoElementWithArrowLine(Canvas canvas, FrameworkElement start, FrameworkElement end_element, ArrowEnds end = ArrowEnds.End,
            Direction startDirection = Direction.Right, Direction endDirection = Direction.Left)
        {
            AddLine(canvas, new[] { SidePoint(BoxOf(start), startDirection), SidePoint(BoxOf(end_element), endDirection) }, end);
        }

        /// <summary>One box on the left to two on the right; the second ends default to the first.</summary>
        public static void ConnectOneToTwoWithPolyArrowLine(Canvas canvas, FrameworkElement one, FrameworkElement first, FrameworkElement second,
            ArrowEnds firstEnds = ArrowEnds.End, ArrowEnds? secondEnds = null)
        {
            AddFan(canvas, one, first, second, Direction.Right, Direction.Left, firstEnds, secondEnds ?? firstEnds);
        }

        /// <summary>Two boxes on the left into one on the right.</summary>
        public static void ConnectTwoToOneWithPolyArrowLine(Canvas canvas, FrameworkElement one, FrameworkElement first, FrameworkElement second, ArrowEnds ends = ArrowEnds.End)
        {
            AddFan(canvas, one, first, second, Direction.Left, Direction.Right, Reverse(ends), Reverse(ends));
        }

        /// <summary>Two boxes above into the top of one below.</summary>
        public static void ConnectTopTwoToOneWithPolyArrowLine(Canvas canvas, FrameworkElement one, FrameworkElement first, FrameworkElement second, ArrowEnds ends = ArrowEnds.End)
        {
            AddFan(canvas, one, first, second, Direction.Top, Direction.Bottom, Reverse(ends), Reverse(ends));
        }

        /// <summary>One box above to the tops of two below.</summary>
        public static void ConnectOneToBottomTwoWithPolyArrowLine(Canvas canvas, FrameworkElement one, FrameworkElement first, FrameworkElement second, ArrowEnds ends = ArrowEnds.End)
        {
            AddFan(canvas, one, first, second, Direction.Bottom, Direction.Top, ends, ends);
        }

        /// <summary>From the top of one box up into the bottoms of two above it.</summary>
        public static void ConnectTopTwoWithPolyArrowLine(Canvas canvas, FrameworkElement one, FrameworkElement first, FrameworkElement second, ArrowEnds ends = ArrowEnds.End)
        {
            AddFan(canvas, one, first, second, Direction.Top, Direction.Bottom, ends, ends);
        }

        /// <summary>One line through the same side of three boxes, in the order given, arrowed at its end.</summary>
        public static void ConnectThreePointWithPolyArrowLine(Canvas canvas, FrameworkElement first, FrameworkElement second, FrameworkElement third,
            Direction side = Direction.Left, ArrowEnds ends = ArrowEnds.End)
        {
            AddLine(canvas, new[] { SidePoint(BoxOf(first), side), SidePoint(BoxOf(second), side), SidePoint(BoxOf(third), side) }, ends);
        }

        private static ArrowEnds Reverse(ArrowEnds ends)
        {
            return ends == ArrowEnds.Start ? ArrowEnds.End : ends == ArrowEnds.End ? ArrowEnds.Start : ends;
        }

        private static void AddFan(Canvas canvas, FrameworkElement one, FrameworkElement first, FrameworkElement second,
            Direction fromSide, Direction toSide, ArrowEnds firstEnds, ArrowEnds secondEnds)
        {
            List<Point[]> branches = FanPoints(BoxOf(one), BoxOf(first), BoxOf(second), fromSide, toSide);
            AddLine(canvas, branches[0], firstEnds);
            AddLine(canvas, branches[1], secondEnds);
        }

        private static Rect BoxOf(FrameworkElement element)
        {
            double left = Canvas.GetLeft(element), top = Canvas.GetTop(element);
            double width = double.IsNaN(element.Width) ? element.ActualWidth : element.Width;
            double height = double.IsNaN(element.Height) ? element.ActualHeight : element.Height;
            return new Rect(double.IsNaN(left) ? 0 : left, double.IsNaN(top) ? 0 : top, width, height);
        }

        private static void AddLine(Canvas canvas, IList<Point> points, ArrowEnds ends)
        {
            var figure = new PathFigure { StartPoint = points[0] };
            for (int i = 1; i < points.Count; i++)
            {
                figure.Segments.Add(new LineSegment(points[i], true));
            }
            var geometry = new PathGeometry();
            geometry.Figures.Add(figure);
            if ((ends & ArrowEnds.Start) != 0)
            {
                geometry.Figures.Add(HeadFigure(points[1], points[0]));
            }
            if ((ends & ArrowEnds.End) != 0)
            {
                geometry.Figures.Add(HeadFigure(points[points.Count - 2], points[points.Count - 1]));
            }
            var path = new Path { Data = geometry, StrokeThickness = 1, IsHitTestVisible = false };
            path.SetResourceReference(Shape.StrokeProperty, BrushKeys.L2);
            canvas.Children.Add(path);
        }

        private static PathFigure HeadFigure(Point from, Point tip)
        {
            Point[] head = ArrowHead(from, tip);
            var figure = new PathFigure { StartPoint = head[0] };
            figure.Segments.Add(new LineSegment(tip, true));
            figure.Segments.Add(new LineSegment(head[1], true));
            return figure;
        }
    }
}
