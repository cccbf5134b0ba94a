/*
 * Draws every bar-type series of the chart data as filled rectangles into one new visual, clipped
 * to the chart area, and adds it to the host. Render picks a category layout when the context has
 * category labels and a time layout otherwise; both place bars around the X pixel of each data
 * point, grow them from the Y pixel of zero, and record each drawn bar's bounds, index and series
 * name in _bars. GetDataPointAt relies on the base class to turn a position into an index and
 * reports the first bar series' value there.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.UI;

namespace Weldalio.Widgets.ChartCore
{
	/// <summary>
	/// Renderer that draws standard bars.
	/// </summary>
	public class BarChartRenderer : ChartRenderer
	{
		/// <inheritdoc />
		public override void Render(ChartData data, ChartOptions options)
		{
			// The bar list is emptied before any early return, so after a render that draws
			// nothing it holds no bars from an earlier render.
			_bars.Clear();

			if (Host == null || Context == null)
				return;

			// A composite renderer turns this off so the visual of a renderer drawn before this
			// one stays on the host.
			if (AutoClearHost)
				Host.Clear();

			var isCategory = Context.CategoryLabels.Length > 0;

			// Filter series by Type == Bar
			var barSeries = data.Series.Where(s => s.Type == SeriesType.Bar).ToList();

			if (barSeries.Count == 0)
				return;

			var visual = new DrawingVisual();

			using (var dc = visual.RenderOpen())
			{
				// Bars near the edges can extend past the chart area; the clip is popped after
				// both layouts so it never leaks into later drawing.
				dc.PushClip(new RectangleGeometry(Context.ChartArea));

				if (isCategory)
				{
					RenderCategoryBars(dc, data, barSeries, options);
				}
				else
				{
					RenderTimeBars(dc, data, barSeries, options);
				}

				dc.Pop();
			}

			Host.AddVisual(visual);
		}

		private void RenderCategoryBars(DrawingContext dc, ChartData data, List<DataSeries> barSeries, ChartOptions options)
		{
			if (Context.CategoryLabels.Length == 0 || Context.XCoordinateSystem == null || Context.YCoordinateSystem == null)
				return;

			var categoryCount = Context.CategoryLabels.Length;

			if (categoryCount == 0)
				return;

			// For example, a 600 px wide area with 3 categories gives 200 px per category; with 2
			// unstacked series each bar is 200 * 0.6 / 2 = 60 px wide, leaving 40% of the category
			// as a gap.
			var categoryWidth = Context.ChartArea.Width / categoryCount;
			// With StackBars on, every series uses the full bar width and a zero offset, so each
			// series' bar is drawn at the same X from the zero baseline and later series paint
			// over earlier ones.
			var seriesCount = options.Visual.StackBars ? 1 : barSeries.Count;
			var barWidth = categoryWidth * 0.6 / seriesCount;

			for (int seriesIdx = 0; seriesIdx < barSeries.Count; seriesIdx++)
			{
				var series = barSeries[seriesIdx];
				var brush = Weldalio.UI.Theme.Brushes[series.Color];

				for (int i = 0; i < System.Math.Min(series.Values.Count, categoryCount); i++)
				{
					// When OriginalIndices has an entry for i, the bar is placed at that index's X
					// pixel, while the recorded Index stays i.
					int originalIndex = (data.OriginalIndices != null && i < data.OriginalIndices.Count) ? data.OriginalIndices[i] : i;
					var x = Context.XCoordinateSystem.GetDataPointX(originalIndex);
					
					var stackOffset = options.Visual.StackBars ? 0 : seriesIdx;
					// The group of bars is centred on x: with two 60 px bars, series 0 starts at x
					// - 60 and series 1 at x.
					var barX = x - (barWidth * seriesCount / 2) + (stackOffset * barWidth);
					var value = series.Values[i];

					if (double.IsNaN(value))
						continue;

					var y = Context.YCoordinateSystem.ValueToPixel(value);
					// The bar spans from the value's pixel to the pixel of zero, so negative
					// values extend from the zero line in the opposite direction; Min picks the
					// top edge and Abs the height.
					var baseY = Context.YCoordinateSystem.ValueToPixel(0);
					var barHeight = System.Math.Abs(y - baseY);

					// X and width are rounded to whole pixels; the time layout below keeps
					// fractional positions.
					var bounds = new Rect(
						System.Math.Round(barX), 
						System.Math.Min(y, baseY), 
						System.Math.Round(barWidth), 
						barHeight);

					_bars.Add(new BarInfo
					{
						Bounds = bounds,
						Index = i,
						SeriesName = series.Name
					});

					ChartRenderPrimitives.DrawRectangle(dc, bounds, brush);
				}
			}
		}

		private void RenderTimeBars(DrawingContext dc, ChartData data, List<DataSeries> barSeries, ChartOptions options)
		{
			if (Context.XRange == null || Context.XCoordinateSystem == null || Context.YCoordinateSystem == null)
				return;

			var dataRangeValue = Context.XRange.Range;
			if (dataRangeValue <= 0)
				return;

			// For example, an 800 px area over an X range of 100 gives 8 px per unit, capped at 50
			// px; with 2 unstacked series each bar is 8 * 0.6 / 2 = 2.4 px, and drawn 2.16 px wide
			// after the 0.9 factor.
			var barWidthTime = Context.ChartArea.Width / dataRangeValue;
			barWidthTime = System.Math.Min(barWidthTime, 50);
			
			var seriesCount = options.Visual.StackBars ? 1 : barSeries.Count;
			var barWidth = barWidthTime * 0.6 / seriesCount;

			for (int seriesIdx = 0; seriesIdx < barSeries.Count; seriesIdx++)
			{
				var series = barSeries[seriesIdx];
				var brush = Weldalio.UI.Theme.Brushes[series.Color];

				for (int i = 0; i < data.XValues.Count && i < series.Values.Count; i++)
				{
					var x = Context.XCoordinateSystem.GetDataPointX(i);
					
					// Points whose X pixel lies more than one unit width outside the chart area
					// are skipped, so neither drawn nor recorded.
					if (x < Context.ChartArea.Left - barWidthTime || x > Context.ChartArea.Right + barWidthTime)
						continue;

					var stackOffset = options.Visual.StackBars ? 0 : seriesIdx;
					var barX = x - (barWidth * seriesCount / 2) + (stackOffset * barWidth);
					var value = series.Values[i];

					if (double.IsNaN(value))
						continue;

					var y = Context.YCoordinateSystem.ValueToPixel(value);
					var baseY = Context.YCoordinateSystem.ValueToPixel(0);
					var barHeight = System.Math.Abs(y - baseY);

					var bounds = new Rect(barX, System.Math.Min(y, baseY), barWidth * 0.9, barHeight);

					_bars.Add(new BarInfo
					{
						Bounds = bounds,
						Index = i,
						SeriesName = series.Name
					});

					ChartRenderPrimitives.DrawRectangle(dc, bounds, brush);
				}
			}
		}

		private readonly List<BarInfo> _bars = new List<BarInfo>();

		private struct BarInfo
		{
			public Rect Bounds { get; set; }
			public int Index { get; set; }
			public string SeriesName { get; set; }
		}

		/// <inheritdoc />
		public override DataPoint GetDataPointAt(Point position, ChartData data)
		{
			var index = FindIndexAtPosition(position, data);
			if (index == null)
				return null;

			var i = index.Value;
			// Only the first bar series supplies the Y value; an index at which it is NaN gives no
			// data point, and no bar series or an index past its values gives a Y of 0.
			var firstSeries = data.Series.FirstOrDefault(s => s.Type == SeriesType.Bar);
			if (firstSeries != null && i < firstSeries.Values.Count && double.IsNaN(firstSeries.Values[i]))
				return null;

			return new DataPoint
			{
				XValue = data.XValues[i],
				Index = i,
				YValue = firstSeries != null && i < firstSeries.Values.Count ? firstSeries.Values[i] : 0
			};
		}
	}
}
