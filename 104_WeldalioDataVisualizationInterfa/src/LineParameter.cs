/*
 * Describes straight lines for drawing: a pen, a dash flag and a list of start and end pairs.
 * Point1 and Point2 are shortcuts to the first pair, so the two-point constructor produces one
 * line; callers may add further pairs to Lines directly.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Interface
{
    public class LineParameter
    {
        public Pen LinePen;
        public bool IsDash;

        public List<LinePoint> Lines = new List<LinePoint>();

        public LineParameter()
        {

        }
        public LineParameter(Pen linePen, Point linePoint1, Point linePoint2, bool isDash = false)
        {
            LinePen = linePen;
            Point1 = linePoint1;
            Point2 = linePoint2;
            IsDash = isDash;
        }
        /// <summary>
        /// Reading from an empty list returns (0,0). Setting on an empty list adds a zero-length
        /// line at the value, which the Point2 setter then stretches; the constructor follows this
        /// order, Point1 first and then Point2.
        /// </summary>
        public Point Point1
        {
            get
            {
                if (Lines.Count > 0)
                {
                    return Lines[0].Start;
                }
                else
                {
                    return default(Point);
                }
            }
            set
            {
                if (Lines.Count > 0)
                {
                    Lines[0].Start = value;
                }
                else
                {
                    Lines.Add(new LinePoint(value, value));
                }
            }
        }
        public Point Point2
        {
            get
            {
                if (Lines.Count > 0)
                {
                    return Lines[0].End;
                }
                else
                {
                    return default(Point);
                }
            }
            set
            {
                if (Lines.Count > 0)
                {
                    Lines[0].End = value;
                }
                else
                {
                    Lines.Add(new LinePoint(value, value));
                }
            }
        }
    }

    /// <summary>
    /// Because this is a class, its fields can be assigned through the list indexer, as the Point1
    /// and Point2 setters do.
    /// </summary>
    public class LinePoint
    {
        public Point Start;
        public Point End;

        public LinePoint()
        {

        }
        public LinePoint(Point start, Point end)
        {
            Start = start;
            End = end;
        }
    }
}
