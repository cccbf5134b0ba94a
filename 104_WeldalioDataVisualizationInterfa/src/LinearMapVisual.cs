/*
 * Plots one price per candle as a line, in one of three styles chosen by
 * CandleParameter.linear_type. DoPlot walks the visible candles and has CalculatePointToList
 * append each mapped point to two shared buffers. list_point serves the plain and marked lines,
 * and list_trapezoid_point holds two points per candle for a stepped line. Both buffers are
 * cleared before and after each pass, and the pen comes from a theme colour rather than from
 * CandleParameter.
 */
using Weldalio.DrawLineLib;
using Weldalio.UI;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Interface
{
	public class LinearMapVisual : CandleVisual
	{
		private List<Point> list_point = new List<Point>();
		private List<Point> list_trapezoid_point = new List<Point>();
		private StreamGeometry streamGeoLine = new StreamGeometry();
		/// <summary>
		/// Dot radius for the Marked style; it is set from the stick width on each Marked pass and
		/// stays in the field afterwards.
		/// </summary>
		private int radius = 2;
		private Pen linePen;
		private Color fillBrush;

		public override DrawingVisual AsDrawingVisual()
		{
			return this;
		}

		/// <summary>
		/// current design: combine line and spot
		/// </summary>
		public override void DoPlot()
		{
			linePen = Theme.Pens.MakePen(BrushKeys.Cyan6);
			fillBrush = Theme.SolidColorBrushes[BrushKeys.Cyan6].Color;

			// Opening the context drops the previous drawing, so returning after Close leaves the
			// visual empty.
			DrawingContext dc = RenderOpen();
			list_point.Clear();
			list_trapezoid_point.Clear();
			if (CandleParameter.series_data == null || CandleParameter.series_data.is_empty)
			{
				dc.Close();
				return;
			}

			var series_data = CandleParameter.series_data;
			// Slots that fit the plot width; candles past this count are not drawn, while NaN
			// closes use up a slot without producing a point.
			var stick_count = (int)(CandleParameter.plot_area.Width / (series_data.stickInterval + series_data.stickWidth));
			var highest = series_data.highest;
			var lowest = series_data.lowest;

			var index = 0;
			foreach (var pointData in series_data.points)
			{
				if (double.IsNaN(pointData.close))
				{
					index++;
					continue;
				}

				if (index >= stick_count)
				{
					break;
				}
				CalculatePointToList(dc, index, pointData, series_data, CandleParameter.plot_area, highest, lowest);
				index++;
			}

			streamGeoLine.Clear();
			switch (CandleParameter.linear_type)
			{
				case LinearType.Normal:
					using (var sgc = streamGeoLine.Open())
					{
						for (var i = 0; i < list_point.Count; i++)
						{
							if (i == 0)
							{
								sgc.BeginFigure(list_point[0], false, false);
							}
							else
							{
								// Every point after the first extends one open, unfilled figure,
								// so only the pen is visible.
								sgc.LineTo(list_point[i], true, false);
							}
						}
						sgc.Close();
					}
					dc.DrawGeometry(Theme.Brushes[BrushKeys.DataRise], linePen, streamGeoLine);
					break;

				case LinearType.Marked:
					// Wider sticks get larger dots: above 5 gives radius 3, below 3 gives 1, and 3
					// to 5 inclusive gives 2.
					if (series_data.stickWidth > 5)
					{
						radius = 3;
					}
					else if (series_data.stickWidth < 3)
					{
						radius = 1;
					}
					else
					{
						radius = 2;
					}
					using (var sgc = streamGeoLine.Open())
					{
						for (var i = 0; i < list_point.Count; i++)
						{
							if (i == 0)
							{
								sgc.BeginFigure(list_point[0], false, false);
							}
							else
							{
								sgc.LineTo(list_point[i], true, false);
							}
							
							// Dots are drawn while the path is built, so the line drawn afterwards
							// lies over them.
							dc.DrawEllipse(linePen.Brush, linePen, list_point[i], radius, radius);
						}
						sgc.Close();
					}
					dc.DrawGeometry(Theme.Brushes[BrushKeys.F2], linePen, streamGeoLine);
					break;

				case LinearType.Trapezoid:
					using (var sgc = streamGeoLine.Open())
					{
						// Skipped on an empty list, which happens when no point was drawable.
						if (list_trapezoid_point.Count > 0)
						{
							sgc.BeginFigure(list_trapezoid_point[0], false, false);
						}
						// Each pair of points at one height forms a flat step per candle, and
						// consecutive pairs are joined by vertical segments where the price
						// changes.
						for (var i = 1; i < list_trapezoid_point.Count; i++)
						{
							sgc.LineTo(list_trapezoid_point[i], true, false);
						}
						sgc.Close();
					}

					dc.DrawGeometry(Theme.Brushes[BrushKeys.F2], linePen, streamGeoLine);
					break;

				default:
					break;
			}

			list_point.Clear();
			list_trapezoid_point.Clear();
			dc.Close();
		}

		private void CalculatePointToList(DrawingContext dc, int i, CandlePoint point_data, CandleLineDataSet current_series_data, Rect plot_area, double highest, double lowest)
		{
			var plot_topLeft = plot_area.TopLeft;
			var plot_width = plot_area.Width;
			var plot_height = plot_area.Height;

			// For the main candle the loop counter is the slot; otherwise the x axis maps the time
			// to a slot, and a negative slot drops the candle.
			var index = CandleParameter.isMainCandle ? i : CandleParameter.axis_x.value_to_index(point_data.date_time, false);
			if (index < 0)
			{
				return;
			}
			var stickWidth = current_series_data.stickWidth;
			// Stick centre: for example, index 2, stick width 5, interval 3 and margin 2 give 16 +
			// 2 + 2 = 20.
			var left = index * (stickWidth + current_series_data.stickInterval) + current_series_data.leftDefaultMargin + (stickWidth - 1) / 2;
			var x = ChartHelpers.fix_delta_value((int)(left + plot_topLeft.X));

			var trapezoidX = ChartHelpers.fix_delta_x_value((int)(left + plot_topLeft.X));
			// The step's right end is one slot further on, so each step spans from this candle's
			// centre to the next one's.
			var trapezoidNextX = ChartHelpers.fix_delta_x_value((int)(left + plot_topLeft.X + stickWidth + current_series_data.stickInterval));
			double y;
			switch (SourcePrice)
			{
				case KLineSourcePrice.HighestPrice:
					y = ChartHelpers.fix_delta_value(
						(int)(plot_height * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.high, current_series_data.points[0].open)) + plot_topLeft.Y));
					break;
				case KLineSourcePrice.LowestPrice:
					y = ChartHelpers.fix_delta_value(
						(int)(plot_height * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.low, current_series_data.points[0].open)) + plot_topLeft.Y));
					break;
				case KLineSourcePrice.OpenPrice:
					y = ChartHelpers.fix_delta_value(
						(int)(plot_height * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.open, current_series_data.points[0].open)) + plot_topLeft.Y));
					break;
				case KLineSourcePrice.HeghestLowsetBy2:
					y = ChartHelpers.fix_delta_value(
						(int)(plot_height * (1 - CandleParameter.axis_y.ConvertValueToRatio((point_data.high + point_data.low) / 2, current_series_data.points[0].open)) + plot_topLeft.Y));
					break;
				case KLineSourcePrice.HeghestLowsetCloseBy3:
					y = ChartHelpers.fix_delta_value(
						(int)(plot_height * (1 - CandleParameter.axis_y.ConvertValueToRatio((point_data.high + point_data.low + point_data.close) / 3, current_series_data.points[0].open)) + plot_topLeft.Y));
					break;
				// AverageClosePrice and HeghestLowsetCloseOpenBy4 share the four-price mean;
				// unlisted sources use the close.
				case KLineSourcePrice.AverageClosePrice:
				case KLineSourcePrice.HeghestLowsetCloseOpenBy4:
					y = ChartHelpers.fix_delta_value(
						(int)(plot_height * (1 - CandleParameter.axis_y.ConvertValueToRatio((point_data.high + point_data.low + point_data.open + point_data.close) / 4, current_series_data.points[0].open)) + plot_topLeft.Y));
					break;
				case KLineSourcePrice.ClosePrice:
					y = ChartHelpers.fix_delta_value(
						(int)(plot_height * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.close, current_series_data.points[0].open)) + plot_topLeft.Y));
					break;
				default:
					y = ChartHelpers.fix_delta_value(
						(int)(plot_height * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.close, current_series_data.points[0].open)) + plot_topLeft.Y));
					break;
			}

			list_point.Add(new Point(x, y));
			list_trapezoid_point.Add(new Point(trapezoidX, y));
			list_trapezoid_point.Add(new Point(trapezoidNextX, y));
		}
	}
}
