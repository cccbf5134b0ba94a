/*
 * A start and end point, stored as public mutable fields.
 */
using System.Windows;

namespace Weldalio.DataVisualization.Interface
{
    public class PointGroup
    {
        public Point Start;
        public Point End;
    }
}
