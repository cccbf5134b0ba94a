/*
 * Draws a baseline chart. One price per candle is plotted as a line, and the line is split where
 * it crosses a horizontal baseline set at a fraction between the series low and high. DoPlot
 * clears the buffers and maps each visible candle to a point through CalculatePointToList, which
 * sorts the points into runs above and below the baseline and inserts crossing points. DoPlot then
 * strokes the runs, fills the area between the line and the baseline with a two-colour gradient,
 * and draws the baseline. The point lists are instance buffers shared by both methods, so
 * CalculatePointToList only makes sense inside a DoPlot pass; the buffers are emptied at the start
 * and end of each pass.
 */
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;


namespace Weldalio.DataVisualization.Interface
{
	public class BaseLineKLineVisual : CandleVisual
	{
		/// <summary>
		/// Finished runs of consecutive points at or above the baseline, where screen y is smaller;
		/// each inner list becomes one open figure of the top line.
		/// </summary>
		private List<List<Point>> list_top_point_list = new List<List<Point>>();
		private List<List<Point>> list_bottom_point_list = new List<List<Point>>();

		/// <summary>
		/// The run still being built; it is replaced by a new list each time the line crosses the
		/// baseline.
		/// </summary>
		private List<Point> list_top_point = new List<Point>();
		private List<Point> list_bottom_point = new List<Point>();

		/// <summary>
		/// Gets the baseline's left end from the first point and its right end after the loop, so
		/// it holds two points only when something was drawn.
		/// </summary>
		private List<Point> baseline_point = new List<Point>();
		/// <summary>
		/// Outline of the filled area: the baseline start, then every point, then back along the
		/// baseline, closed as one polygon.
		/// </summary>
		private List<Point> list_background_point = new List<Point>();

		/// <summary>
		/// Every plotted point in order; the previous entry decides whether a crossing happened.
		/// </summary>
		private List<Point> list_all_point = new List<Point>();

		private StreamGeometry streamGeoTopLine = new StreamGeometry();
		private StreamGeometry streamGeoBottomLine = new StreamGeometry();
		private StreamGeometry streamGeoBackground = new StreamGeometry();
		private Pen line_top_pen;
		private Pen line_bottom_pen;
		private Pen baseline_pen;
		/// <summary>
		/// Color is a struct, so these copies can have their alpha changed for the gradient without
		/// touching the values in CandleParameter.
		/// </summary>
		private Color top_fill_color;
		private Color bottom_fill_color;



		public override void DoPlot()
		{
			line_top_pen = CandleParameter.baseline_topline_pen;
			line_bottom_pen = CandleParameter.baseline_bottomline_pen;
			baseline_pen = CandleParameter.baseline_pen;
			top_fill_color = CandleParameter.baseline_topfill_color;
			bottom_fill_color = CandleParameter.baseline_bottomfill_color;

			// Opening the render context discards the previous drawing, so returning with only
			// Close leaves the visual empty.
			DrawingContext dc = RenderOpen();
			list_top_point_list.Clear();
			list_bottom_point_list.Clear();
			list_top_point.Clear();
			list_bottom_point.Clear();
			baseline_point.Clear();
			list_background_point.Clear();
			list_all_point.Clear();
			if (CandleParameter.series_data == null || CandleParameter.series_data.is_empty)
			{
				dc.Close();
				return;
			}

			var series_data = CandleParameter.series_data;
			// Number of candle slots that fit the plot width; for example, width 800 with interval
			// 3 and stick width 5 gives 100.
			int stick_count = (int)(CandleParameter.plot_area.Width / (series_data.stickInterval + series_data.stickWidth));
			Double highest = series_data.highest;
			Double lowest = series_data.lowest;
			// For example, lowest 10, highest 20 and baseline_postion 0.3 give a baseline value of
			// 13.
			Double baseline_value = lowest + (highest - lowest) * CandleParameter.baseline_postion;

			int index = 0;
			// Screen y grows downwards, hence 1 minus the ratio; the result is shifted into the
			// plot area, truncated to int and passed through fix_delta_value.
			Double baseline_y = CandleParameter.plot_area.Height * (1 - CandleParameter.axis_y.ConvertValueToRatio(baseline_value, series_data.points[0].open));
			baseline_y = ChartHelpers.fix_delta_value((Int32)(baseline_y + CandleParameter.plot_area.TopLeft.Y));
			foreach (CandlePoint point_data in series_data.points)
			{
				// A NaN close leaves a gap: the slot is skipped but still counted, so later
				// candles keep their x positions.
				if (Double.IsNaN(point_data.close))
				{
					index++;
					continue;
				}

				if (index >= stick_count)
				{
					break;
				}

				CalculatePointToList(dc, index, point_data, series_data, CandleParameter.plot_area, baseline_y);
				index++;
			}
			if (list_all_point.Count == 0)
			{
				dc.Close();
				return;
			}
			// The open runs are closed here; CalculatePointToList only pushes a run at a crossing.
			list_top_point_list.Add(list_top_point);
			list_bottom_point_list.Add(list_bottom_point);
			// At least one point was added by here.
			baseline_point.Add(new Point(list_all_point[list_all_point.Count - 1].X, baseline_y));
			list_background_point.Add(new Point(list_all_point[list_all_point.Count - 1].X, baseline_y));
			list_background_point.Add(new Point(list_all_point[0].X, baseline_y));
			streamGeoTopLine.Clear();
			streamGeoBottomLine.Clear();
			streamGeoBackground.Clear();
			using (StreamGeometryContext iSGC = streamGeoTopLine.Open())
			{
				foreach (var point_group in list_top_point_list)
				{
					for (int i = 0; i < point_group.Count; i++)
					{
						if (i == 0)
						{
							iSGC.BeginFigure(point_group[0], false, false);
						}
						else
						{
							iSGC.LineTo(point_group[i], true, false);
						}
					}
				}
				iSGC.Close();
			}
			// The figures are begun unfilled, so the brush paints nothing and only the pen shows.
			dc.DrawGeometry(Theme.Brushes[BrushKeys.F2], line_top_pen, streamGeoTopLine);

			using (StreamGeometryContext iSGC = streamGeoBottomLine.Open())
			{
				foreach (var point_group in list_bottom_point_list)
				{
					for (int i = 0; i < point_group.Count; i++)
					{
						if (i == 0)
						{
							iSGC.BeginFigure(point_group[0], false, false);
						}
						else
						{
							iSGC.LineTo(point_group[i], true, false);
						}
					}
				}
				iSGC.Close();
			}
			dc.DrawGeometry(Theme.Brushes[BrushKeys.F2], line_bottom_pen, streamGeoBottomLine);

			using (StreamGeometryContext iSGC = streamGeoBackground.Open())
			{
				for (int i = 0; i < list_background_point.Count; i++)
				{
					if (i == 0)
					{
						// Only this figure is filled and closed, which joins the last point (first
						// x on the baseline) back to the start.
						iSGC.BeginFigure(list_background_point[0], true, true);
					}
					else
					{
						iSGC.LineTo(list_background_point[i], true, false);
					}
				}
				iSGC.Close();
			}
			var lgb = new LinearGradientBrush
			{
				StartPoint = new Point(0.5, 0),
				EndPoint = new Point(0.5, 1)
			};
			// Alpha 70 at the top edge fades to 0 just above 1 - baseline_postion, then rises from
			// 0 just below it to 70 at the bottom. With baseline_postion 0.3 the two middle stops
			// sit at 0.699 and 0.701, so the top fade ends and the bottom fade begins there.
			top_fill_color.A = (byte)70;
			var stop = new GradientStop { Offset = 0, Color = top_fill_color };
			lgb.GradientStops.Add(stop);
			top_fill_color.A = (byte)0;
			var stop1 = new GradientStop { Offset = 1 - CandleParameter.baseline_postion - 0.001, Color = top_fill_color };
			lgb.GradientStops.Add(stop1);
			bottom_fill_color.A = (byte)0;
			var stop2 = new GradientStop { Offset = 1 - CandleParameter.baseline_postion + 0.001, Color = bottom_fill_color };
			lgb.GradientStops.Add(stop2);
			bottom_fill_color.A = (byte)70;
			var stop3 = new GradientStop { Offset = 1, Color = bottom_fill_color };
			lgb.GradientStops.Add(stop3);
			dc.DrawGeometry(lgb, null, streamGeoBackground);

			if (baseline_point.Count == 2)
			{
				dc.DrawLine(baseline_pen, baseline_point[0], baseline_point[1]);
			}
			// Emptied again after drawing so the buffers hold no points between passes.
			list_top_point_list.Clear();
			list_bottom_point_list.Clear();
			list_top_point.Clear();
			list_bottom_point.Clear();
			baseline_point.Clear();
			list_background_point.Clear();
			list_all_point.Clear();
			dc.Close();
		}

		/// <summary>
		/// Maps one candle to a screen point and files it into the top or bottom run and the
		/// background outline; the first point also sets the baseline start.
		/// </summary>
		private void CalculatePointToList(DrawingContext dc, int i, CandlePoint point_data, CandleLineDataSet current_series_data, Rect plot_area, Double baseline_y)
		{
			var plot_topLeft = plot_area.TopLeft;
			var plot_width = plot_area.Width;
			var plot_height = plot_area.Height;

			// For the main candle the loop counter is the slot; otherwise the slot comes from the
			// candle's time on the x axis, and a negative result drops the candle.
			int index = CandleParameter.isMainCandle ? i : CandleParameter.axis_x.value_to_index(point_data.date_time, false);
			if (index < 0)
			{
				return;
			}
			Double stickWidth = current_series_data.stickWidth;
			// Centre of the stick: for example, index 4, stick width 5, interval 3 and left margin
			// 2 give 4*8 + 2 + 2 = 36.
			Double left = index * (stickWidth + current_series_data.stickInterval) + current_series_data.leftDefaultMargin + (stickWidth - 1) / 2;
			Double x = ChartHelpers.fix_delta_value((Int32)(left + plot_topLeft.X));
			Double y = 0;

			// AverageClosePrice uses the same four-price mean as HeghestLowsetCloseOpenBy4; any
			// unlisted source falls back to the close.
			switch (SourcePrice)
			{
				case KLineSourcePrice.HighestPrice:
					y = ChartHelpers.fix_delta_value(
						(Int32)(plot_height * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.high, current_series_data.points[0].open)) + plot_topLeft.Y));
					break;
				case KLineSourcePrice.LowestPrice:
					y = ChartHelpers.fix_delta_value(
						(Int32)(plot_height * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.low, current_series_data.points[0].open)) + plot_topLeft.Y));
					break;
				case KLineSourcePrice.OpenPrice:
					y = ChartHelpers.fix_delta_value(
						(Int32)(plot_height * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.open, current_series_data.points[0].open)) + plot_topLeft.Y));
					break;
				case KLineSourcePrice.HeghestLowsetBy2:
					y = ChartHelpers.fix_delta_value(
						(Int32)(plot_height * (1 - CandleParameter.axis_y.ConvertValueToRatio((point_data.high + point_data.low) / 2, current_series_data.points[0].open)) + plot_topLeft.Y));
					break;
				case KLineSourcePrice.HeghestLowsetCloseBy3:
					y = ChartHelpers.fix_delta_value(
						(Int32)(plot_height * (1 - CandleParameter.axis_y.ConvertValueToRatio((point_data.high + point_data.low + point_data.close) / 3, current_series_data.points[0].open)) + plot_topLeft.Y));
					break;
				case KLineSourcePrice.HeghestLowsetCloseOpenBy4:
					y = ChartHelpers.fix_delta_value((Int32)(plot_height * (1 - CandleParameter.axis_y.ConvertValueToRatio((point_data.high + point_data.low + point_data.open + point_data.close) / 4, current_series_data.points[0].open)) + plot_topLeft.Y));
					break;
				case KLineSourcePrice.AverageClosePrice:
					y = ChartHelpers.fix_delta_value((Int32)(plot_height * (1 - CandleParameter.axis_y.ConvertValueToRatio((point_data.high + point_data.low + point_data.open + point_data.close) / 4, current_series_data.points[0].open)) + plot_topLeft.Y));
					break;
				case KLineSourcePrice.ClosePrice:
				default:
					y = ChartHelpers.fix_delta_value((Int32)(plot_height * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.close, current_series_data.points[0].open)) + plot_topLeft.Y));
					break;
			}

			list_all_point.Add(new Point(x, y));
			// The first point opens the baseline and the background polygon and starts whichever
			// run matches its side; a point exactly on the baseline counts as top.
			if (list_all_point.Count == 1)
			{
				baseline_point.Add(new Point(x, baseline_y));
				if (y <= baseline_y)
				{
					list_top_point.Add(new Point(x, y));
				}
				else
				{
					list_bottom_point.Add(new Point(x, y));
				}
				list_background_point.Add(new Point(x, baseline_y));
				// Avoids a repeated vertex when the first point already lies on the baseline.
				if (baseline_y != y)
				{
					list_background_point.Add(new Point(x, y));
				}
			}
			else
			{
				// Uses the entry before the current one, which is the previous drawn point.
				Point prev = list_all_point[list_all_point.Count - 2];
				// Points on or above the baseline continue the top run. When the previous point
				// was below, the bottom run is ended at the crossing and fresh runs begin there,
				// so both line colours meet exactly on the baseline.
				if (y <= baseline_y)
				{
					if (prev.Y <= baseline_y)
					{
						list_top_point.Add(new Point(x, y));
					}
					else
					{
						double crossX = GetCorssPointX(prev.X, prev.Y, x, y, baseline_y);
						list_bottom_point.Add(new Point(crossX, baseline_y));
						list_bottom_point_list.Add(list_bottom_point);
						list_bottom_point = new List<Point>();
						list_top_point = new List<Point>();

						list_top_point.Add(new Point(crossX, baseline_y));
						if (baseline_y != y)
						{
							list_top_point.Add(new Point(x, y));
						}
					}
				}
				else
				{
					// A previous point strictly above means a real crossing. A previous point
					// exactly on the baseline needs no crossing, so the top run is ended and the
					// bottom run picks up that point.
					if (prev.Y < baseline_y)
					{
						double crossX = GetCorssPointX(prev.X, prev.Y, x, y, baseline_y);
						list_top_point.Add(new Point(crossX, baseline_y));
						list_top_point_list.Add(list_top_point);
						list_top_point = new List<Point>();
						list_bottom_point = new List<Point>();

						list_bottom_point.Add(new Point(crossX, baseline_y));
						if (baseline_y != y)
						{
							list_bottom_point.Add(new Point(x, y));
						}
					}
					else if (prev.Y == baseline_y)
					{
						list_top_point_list.Add(list_top_point);
						list_top_point = new List<Point>();
						list_bottom_point.Add(prev);
						list_bottom_point.Add(new Point(x, y));
					}
					else
					{
						list_bottom_point.Add(new Point(x, y));
					}
				}

				// Every later point extends the background outline, including points on the
				// baseline.
				list_background_point.Add(new Point(x, y));
			}

		}

		/// <summary>
		/// Linear interpolation of the x where the segment meets baseline_y. Callers only use it
		/// when the two y values lie on different sides, so y1 never equals y2. For example,
		/// (10,40) to (20,60) with baseline 50 gives 20 - 10*(-10)/(-20) = 15.
		/// </summary>
		private double GetCorssPointX(double x1, double y1, double x2, double y2, double baseline_y)
		{
			return x2 - (x2 - x1) * (baseline_y - y2) / (y1 - y2);
		}

		/// <summary>
		/// The visual draws into itself, so it is its own DrawingVisual.
		/// </summary>
		public override DrawingVisual AsDrawingVisual()
		{
			return this;
		}
	}
}
