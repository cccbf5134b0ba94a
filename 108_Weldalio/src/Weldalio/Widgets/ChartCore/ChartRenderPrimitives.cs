using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.UI;

namespace Weldalio.Widgets.ChartCore
{
	/// <summary>
	/// Stateless primitive drawing helper for high-performance chart rendering.
	/// </summary>
	public static class ChartRenderPrimitives
	{
		/// <summary>
		/// Draws a list of points as a continuous line.
		/// </summary>
		/// <param name="dc">Drawing context.</param>
		/// <param name="points">Points to connect.</param>
		/// <param name="brush">Stroke brush.</param>
		/// <param name="thickness">Stroke thickness.</param>
		/// <param name="isDashed">Whether to use a dashed stroke pattern.</param>
		public static void DrawLine(DrawingContext dc, List<Point> points, System.Windows.Media.Brush brush, double thickness, bool isDashed = false)
		{
			if (points == null || points.Count < 1)
				return;

			var pen = isDashed 
				? Theme.Pens.CreateFrozenPen(brush, thickness, DashStyles.Dash) 
				: Theme.Pens.CreateFrozenPen(brush, thickness);

			// A single point has no segment, so it is shown as a dot with a diameter equal to the
			// line thickness.
			if (points.Count == 1)
			{
				double radius = thickness / 2.0;
				dc.DrawEllipse(brush, pen, points[0], radius, radius);
				return;
			}

			// The first point becomes the figure start, so the polyline holds only the remaining
			// points.
			var pointCollection = new PointCollection(points.Count - 1);
			for (int i = 1; i < points.Count; i++)
				pointCollection.Add(points[i]);

			var lineSegment = new PolyLineSegment { Points = pointCollection };
			lineSegment.IsStroked = true;

			var figure = new PathFigure
			{
				StartPoint = points[0],
				IsClosed = false,
				IsFilled = false
			};
			figure.Segments.Add(lineSegment);

			var geometry = new PathGeometry();
			geometry.Figures.Add(figure);
			// Freezing lets WPF render the geometry without tracking changes.
			geometry.Freeze();

			dc.DrawGeometry(null, pen, geometry);
		}

		/// <summary>
		/// Draws an area between a line series and a base Y pixel.
		/// </summary>
		/// <param name="dc">Drawing context.</param>
		/// <param name="points">Points of the top boundary.</param>
		/// <param name="brush">Fill brush.</param>
		/// <param name="opacity">Fill opacity.</param>
		/// <param name="baseY">Y coordinate of the bottom boundary in pixels.</param>
		public static void DrawArea(DrawingContext dc, List<Point> points, System.Windows.Media.Brush brush, double opacity, double baseY)
		{
			// Fewer than two points produce no area.
			if (points == null || points.Count < 2)
				return;

			var geometry = new StreamGeometry();
			using (var ctx = geometry.Open())
			{
				// The figure runs from the base under the first point, along the points, and down
				// to the base under the last point. Closing the figure adds the bottom edge.
				ctx.BeginFigure(new System.Windows.Point(points[0].X, baseY), isFilled: true, isClosed: true);
				ctx.LineTo(points[0], isStroked: true, isSmoothJoin: false);
				ctx.PolyLineTo(new System.Collections.Generic.List<System.Windows.Point>(System.Linq.Enumerable.Skip(points, 1)), isStroked: true, isSmoothJoin: false);
				ctx.LineTo(new System.Windows.Point(System.Linq.Enumerable.Last(points).X, baseY), isStroked: true, isSmoothJoin: false);
			}
			geometry.Freeze();

			// The brush is cloned so that setting opacity does not change the shared theme brush.
			var areaBrush = brush.Clone();
			areaBrush.Opacity = opacity;
			areaBrush.Freeze();

			dc.DrawGeometry(areaBrush, null, geometry);
		}

		/// <summary>
		/// Renders a rectangle representing a histogram bar or candlestick body.
		/// </summary>
		/// <param name="dc">Drawing context.</param>
		/// <param name="bounds">Rectangle bounds in pixels.</param>
		/// <param name="brush">Fill brush.</param>
		public static void DrawRectangle(DrawingContext dc, Rect bounds, System.Windows.Media.Brush brush)
		{
			dc.DrawRectangle(brush, null, bounds);
		}

		/// <summary>
		/// Renders data points as circular markers.
		/// </summary>
		/// <param name="dc">Drawing context.</param>
		/// <param name="points">Points to render.</param>
		/// <param name="brush">Marker brush.</param>
		/// <param name="size">Marker diameter size.</param>
		/// <param name="pointIndices">Optional set of indices to draw markers for. If null, draws all points.</param>
		public static void DrawMarkers(DrawingContext dc, List<Point> points, System.Windows.Media.Brush brush, double size, HashSet<int> pointIndices = null)
		{
			// Indices in pointIndices are positions in points, not data indices. Indices beyond
			// the list are ignored.
			if (points == null) return;

			double radius = size / 2.0;
			for (int i = 0; i < points.Count; i++)
			{
				if (pointIndices == null || pointIndices.Contains(i))
				{
					dc.DrawEllipse(brush, null, points[i], radius, radius);
				}
			}
		}

		/// <summary>
		/// Draws vertical lines from data points to a target base line.
		/// </summary>
		/// <param name="dc">Drawing context.</param>
		/// <param name="points">Points of the pixel locations.</param>
		/// <param name="baseY">Bottom target Y coordinate.</param>
		/// <param name="brush">Stroke brush.</param>
		/// <param name="thickness">Stroke thickness.</param>
		/// <param name="isDashed">Whether the line is dashed.</param>
		/// <param name="pointIndices">Optional set of indices to draw lines for. If null, draws for all points.</param>
		public static void DrawDropLines(DrawingContext dc, List<Point> points, double baseY, System.Windows.Media.Brush brush, double thickness, bool isDashed = true, HashSet<int> pointIndices = null)
		{
			if (points == null) return;

			var pen = isDashed 
				? Theme.Pens.CreateFrozenPen(brush, thickness, DashStyles.Dash) 
				: Theme.Pens.CreateFrozenPen(brush, thickness);

			for (int i = 0; i < points.Count; i++)
			{
				if (pointIndices == null || pointIndices.Contains(i))
				{
					var p = points[i];
					dc.DrawLine(pen, p, new Point(p.X, baseY));
				}
			}
		}
	}
}
