/*
 * Adjusts line and rectangle coordinates before drawing on a DrawingContext so that edges land on
 * whole values, or on values plus 0.5 where a stroke should be centered on a pixel. Snapping uses
 * truncation toward zero.
 */
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Util
{
    public class DrawingCanvasHelper
    {
        /// <summary>
        /// Only vertical or horizontal lines change; any other pair is returned as given. Both
        /// points are truncated, and when width%2 is nonzero the shared coordinate gets 0.5 added.
        /// For example, (10.7,3.2)-(10.7,50.9) becomes (10.5,3)-(10.5,50) at width 1, and
        /// (10,3)-(10,50) at width 2.
        /// </summary>
        public static Point[] FixStraightLinePoints(Point p1, Point p2,double width)
        {
            var x = p1.X == p2.X;
            var y = p1.Y == p2.Y;
            var c = (width%2)!=0;
            if (!x && !y)
            {
                return new Point[] { p1, p2 };
            }

            p1.X = fix_position_value(p1.X);
            p1.Y = fix_position_value(p1.Y);
            p2.X = fix_position_value(p2.X);
            p2.Y = fix_position_value(p2.Y);

            if (x)
            {
                // 垂直线
                if (c)
                {
                    p1.X = fix_delta_value(p1.X);
                    p2.X = fix_delta_value(p2.X);
                }
            }
            else if (y)
            {
                // 水平线
                if (c)
                {
                    p1.Y = fix_delta_value(p1.Y);
                    p2.Y = fix_delta_value(p2.Y);
                }
            }

            return new Point[] { p1, p2 };
        }

        public static double fix_position_value(double native)
        {
            return (int)native;
        }

        public static double fix_delta_value(double native)
        {
            return (int)native + corrector;
        }

        public static readonly double corrector   = 0.5;
        public static readonly double CompareOffset = 0.00001;

        /// <summary>
        /// 画直线，自动调整坐标以匹配不同线宽的要求
        /// </summary>
        public static void DrawLineAndFixPoints(Point pointLeft, Point pointRight, DrawingContext drawingContext, Pen pen, double width = 1.0)
        {
            var points = FixStraightLinePoints(pointLeft, pointRight, width);
            drawingContext.DrawLine(pen, points[0], points[1]);
        }

        /// <summary>
        /// 画矩形，自动调整坐标以匹配不同线宽的要求，矩形的上下左右，都是整点数值+0.5
        /// </summary>
        public static void DrawRectangleAndFixPoints(Rect rect, DrawingContext drawingContext, Brush brush, Pen pen)
        {
            // Every edge is truncated and shifted by 0.5 whatever the pen's thickness, so
            // Rect(1.9,2.2,5,5) is drawn from (1.5,2.5) to (6.5,7.5).
            var pt1 = new Point((int)rect.Left + corrector, (int)rect.Top + corrector);
            var pt2 = new Point((int)rect.Right + corrector, (int)rect.Bottom + corrector);

            drawingContext.DrawRectangle(brush, pen, new Rect(pt1, pt2));
        }
    }
}
