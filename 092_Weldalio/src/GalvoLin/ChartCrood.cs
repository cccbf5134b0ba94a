/*
 * Pairs a category x value and a numeric y value with a screen point; the pair counts as bad when
 * x is null or y is bad.
 */
using System.Windows;

namespace GalvoLin
{
	public struct ChartCrood
	{
		public IVariable X { get; set; }
		public Value<double> Y { get; set; }
		public Point Point { get; set; }

		public bool IsBad => X == null || Y.IsBad;

		public ChartCrood(IVariable x, Value<double> y)
		{
			this.X = x;
			this.Y = y;
			this.Point = new Point();
		}
		public ChartCrood(IVariable x, Value<double> y, Point point)
		{
			this.X = x;
			this.Y = y;
			this.Point = point;
		}
	}
}
