using System;
using System.Collections.Generic;
using System.Windows;
using Weldalio.DataVisualization.Interface;

namespace Weldalio.DataVisualization
{
    public class CoordinatesHelper
    {
		/// <summary>
		/// 求两条线段是否焦点
		/// 线段0，由起点(x0,y0)与终点(x1,y1)构成
		/// 线段1，由起点(x2,y2)与终点(x3,y3)构成
		/// 如果交点在线段0和线段1上，返回交点坐标interaction.x/y，否则返回false
		/// </summary>
		public static bool TryGetTwoSegmentInteractionPoint(Point point0, Point point1, Point point2, Point point3, out Point interaction)
        {
			interaction = new Point();

			double k1 = point1.X - point0.X;
			double k2 = point1.Y - point0.Y;
			double k3 = point3.X - point2.X;
			double k4 = point3.Y - point2.Y;

			// t0 and t1 share the denominator -k3*k2 + k1*k4, the cross product of the two
			// direction vectors; it is zero for parallel segments, giving infinity or NaN, and NaN
			// fails the range check so the method returns false.
			double t0 = (-k2 * (point0.X - point2.X) + k1 * (point0.Y - point2.Y)) / (-k3 * k2 + k1 * k4);
			double t1 = (k3 * (point0.Y - point2.Y) - k4 * (point0.X - point2.X)) / (-k3 * k2 + k1 * k4);

			// Both parameters must lie in [0,1], so the hit has to fall on both segments,
			// endpoints included.
			if (0 <= t0 && t0 <= 1 && 0 <= t1 && t1 <= 1)
            {
				// The point is rebuilt along segment 0 from point0 with t1, so t1 is the parameter
				// on segment 0 despite its name.
				interaction.X = point0.X + t1 * k1;
				interaction.Y = point0.Y + t1 * k2;
				return true;
			}

			return false;
		}

		/// <summary>
		/// 求两条直线的交点
		/// 直线0，由起点line1Start和终点line1End构成
		/// 直线1，由起点line2Start和终点line2End构成
		/// 如果两条直线不平行，返回交点interaction，否则返回false
		/// </summary>
		public static bool TryGetTwoLineInteractionPoint(Point line1Start, Point line1End, Point line2Start, Point line2End, out Point interaction)
		{
			interaction = new Point();

			// Each line is written as a*x + b*y = c; for (0,0)-(2,2) this gives a=2, b=-2, c=0.
			double a1 = line1End.Y - line1Start.Y;
			double b1 = line1Start.X - line1End.X;
			double c1 = a1 * line1Start.X + b1 * line1Start.Y;
			double a2 = line2End.Y - line2Start.Y;
			double b2 = line2Start.X - line2End.X;
			double c2 = a2 * line2Start.X + b2 * line2Start.Y;
			// The determinant of the two line equations is zero only when the lines are
			// parallel or a point pair is identical, so the exact comparison guards the divisions
			// below.
			double determinant = a1 * b2 - a2 * b1;
			if (determinant == 0)
			{
				return false;
			}
			else
			{
				// Cramer's rule: with lines through (0,0)-(2,2) and (0,2)-(2,0), determinant is 8 and the
				// intersection is (1,1).
				interaction.X = (b2 * c1 - b1 * c2) / determinant;
				interaction.Y = (a1 * c2 - a2 * c1) / determinant;
				return true;
			}
		}
	}

	/// <summary>
	/// Orders candle points by date_time only, so two points with the same time compare equal.
	/// </summary>
	internal class CandlePointComparer : IComparer<CandlePoint>
	{
		public int Compare(CandlePoint x, CandlePoint y)
		{
			return x.date_time.CompareTo(y.date_time);
		}
	}
}
