using System;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// Outlines of the bubble popups: a rounded box with an arrow on one side.
    /// </summary>
    public static class PopopHelper
    {
        /// <summary>
        /// A width x height box with corners of radius r and an arrow arrowLength long on the side
        /// that direction names, its middle at arrowPlace (0 to 1) along that side. The arrow grows
        /// out of the box, so the outline starts at (0, 0) with the arrow in it.
        /// </summary>
        public static PathGeometry GetPathGeometry(double width, double height, double r, double arrowLength, double arrowPlace, Direction direction)
        {
            double left = direction == Direction.left ? arrowLength : 0;
            double top = direction == Direction.top ? arrowLength : 0;
            double right = left + width;
            double bottom = top + height;
            // The arrow's middle stays clear of the rounded corners.
            double x = Clamp(left + width * arrowPlace, left + r + arrowLength, right - r - arrowLength);
            double y = Clamp(top + height * arrowPlace, top + r + arrowLength, bottom - r - arrowLength);

            var figure = new PathFigure { StartPoint = new Point(left + r, top), IsClosed = true, IsFilled = true };
            if (direction == Direction.top)
            {
                AddLines(figure, new Point(x - arrowLength, top), new Point(x, top - arrowLength), new Point(x + arrowLength, top));
            }
            AddLines(figure, new Point(right - r, top));
            AddCorner(figure, new Point(right, top + r), r);
            if (direction == Direction.right)
            {
                AddLines(figure, new Point(right, y - arrowLength), new Point(right + arrowLength, y), new Point(right, y + arrowLength));
            }
            AddLines(figure, new Point(right, bottom - r));
            AddCorner(figure, new Point(right - r, bottom), r);
            if (direction == Direction.bottom)
            {
                AddLines(figure, new Point(x + arrowLength, bottom), new Point(x, bottom + arrowLength), new Point(x - arrowLength, bottom));
            }
            AddLines(figure, new Point(left + r, bottom));
            AddCorner(figure, new Point(left, bottom - r), r);
            if (direction == Direction.left)
            {
                AddLines(figure, new Point(left, y + arrowLength), new Point(left - arrowLength, y), new Point(left, y - arrowLength));
            }
            AddLines(figure, new Point(left, top + r));
            AddCorner(figure, new Point(left + r, top), r);

            var geometry = new PathGeometry();
            geometry.Figures.Add(figure);
            return geometry;
        }

        private static double Clamp(double value, double min, double max)
        {
            return min > max ? (min + max) / 2 : Math.Min(Math.Max(value, min), max);
        }

        private static void AddLines(PathFigure figure, params Point[] points)
        {
            foreach (var point in points)
            {
                figure.Segments.Add(new LineSegment(point, true));
            }
        }

        private static void AddCorner(PathFigure figure, Point end, double r)
        {
            if (r > 0)
            {
                figure.Segments.Add(new ArcSegment(end, new Size(r, r), 0, false, SweepDirection.Clockwise, true));
            }
        }
    }
}
