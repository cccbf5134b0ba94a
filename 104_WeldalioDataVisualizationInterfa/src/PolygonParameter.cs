/*
 * Holds a pen, a start point that defaults to the origin, and the list of further points for a
 * polygon.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Interface
{
    public class PolygonParameter
    {
        public Pen pen;

        public Point StartPoint = new Point(0, 0);
        public List<Point> points = new List<Point>();
    }
}
