/*
 * Draws a series of candles into this visual as bars made of a vertical high-low shadow with an
 * open tick and a close tick, each coloured by rise or fall. DoPlot clears four shape lists and
 * walks the data points in order, up to as many as fit the plot width. For each point it calls
 * CalculatePointToList, or CalculatePointToListWhenOverTurn when IsOverTurn is set, and these
 * append segments or rectangles to the rise or fall lists. DoPlot then strokes the line lists or
 * fills the rectangle lists, one geometry per colour, inside a clip to the plot area. The lists
 * and StreamGeometry fields persist between calls, so DoPlot must clear them before refilling.
 */
using System.Drawing;
using System.Windows;
using GalvoLin.Interface;
using Weldalio.DataVisualization.Interface;

namespace Weldalio.Common
{
	public class AmericanKLineVisual : CandleVisual
	{
		/// <summary>
		/// The four lists hold the current frame's shapes by colour: the *_line lists hold segments
		/// stroked from Start to End, and the *_rectangle lists hold two opposite corners of an
		/// axis-aligned rectangle to be filled.
		/// </summary>
		private System.Collections.Generic.List<LinePoint> list_rise_line = new System.Collections.Generic.List<LinePoint>();
		private System.Collections.Generic.List<LinePoint> list_rise_rectangle = new System.Collections.Generic.List<LinePoint>();
		private System.Collections.Generic.List<LinePoint> list_fall_line = new System.Collections.Generic.List<LinePoint>();
		private System.Collections.Generic.List<LinePoint> list_fall_rectangle = new System.Collections.Generic.List<LinePoint>();
		/// <summary>
		/// Reused geometries, one per colour and shape kind, refilled through Open() in DoPlot
		/// rather than allocated per frame.
		/// </summary>
		private System.Windows.Media.StreamGeometry streamGeoRedLine = new System.Windows.Media.StreamGeometry();
		private System.Windows.Media.StreamGeometry streamGeoRedRectangle = new System.Windows.Media.StreamGeometry();
		private System.Windows.Media.StreamGeometry streamGeoGreenLine = new System.Windows.Media.StreamGeometry();
		private System.Windows.Media.StreamGeometry streamGeoGreenRectangle = new System.Windows.Media.StreamGeometry();

		/// <summary>
		/// Rebuilds the whole drawing: it opens the visual's drawing context, clips to
		/// CandleParameter.plot_area, fills the lists, then draws them. The context is closed on
		/// every path, including the early return for missing or empty data, which leaves the
		/// visual with nothing drawn.
		/// </summary>
		public override void DoPlot()
		{
			System.Windows.Media.DrawingContext dc = RenderOpen();
			//前面的都可以画出剪切的内容
			dc.PushClip(new System.Windows.Media.RectangleGeometry(CandleParameter.plot_area));

			// The lists still hold the previous frame's entries at this point; without clearing,
			// shapes would pile up across redraws.
			list_rise_line.Clear();
			list_rise_rectangle.Clear();
			list_fall_line.Clear();
			list_fall_rectangle.Clear();

			if (CandleParameter.series_data == null || CandleParameter.series_data.is_empty)
			{
				dc.Close();
				return;
			}

			Weldalio.DataVisualization.Interface.CandleLineDataSet current_series_data = CandleParameter.series_data;
			// For example, plot width 400, stickWidth 7 and stickInterval 2 give 400 / 9 = 44.4,
			// which truncates to 44 candles.
			double single_width = current_series_data.stickInterval + current_series_data.stickWidth; //小区间的长度
			int count = (int)(CandleParameter.plot_area.Width / single_width);//区域宽度内能显示的总蜡烛数
			int i = 0;
			// Points are taken from the front of the series, and i counts every one visited,
			// including points later dropped for a negative slot, so the loop stops after count
			// points.
			foreach (Weldalio.DataVisualization.Interface.CandlePoint point_data in current_series_data.points)
			{
				if (i == count)
				{
					break;
				}

				// IsOverTurn selects the flipped-axis variant, which never passes IsUsePercentage
				// to the y conversion and mirrors the band tests for the rectangle ticks.
				if (IsOverTurn)
				{
					CalculatePointToListWhenOverTurn(i, point_data, current_series_data, CandleParameter.plot_area);
				}
				else
				{
					CalculatePointToList(i, point_data, current_series_data, CandleParameter.plot_area);
				}
				i++;
			}

			// The geometries are emptied before reuse; only the branch chosen below refills and
			// draws some of them.
			streamGeoRedLine.Clear();
			streamGeoRedRectangle.Clear();
			streamGeoRedLine.Clear();
			streamGeoGreenRectangle.Clear();
			// Line mode applies when auto_line_width is set or sticks are under 6 wide, and
			// rectangle mode applies otherwise. This branch draws only the *_line lists and the
			// other branch only the *_rectangle lists; the calculate methods choose rectangles
			// under !auto_line_width && stickWidth > 5.
			if (CandleParameter.auto_line_width || current_series_data.stickWidth < 6.0)
			{
				// red line
				if (IsUseDrawLine)
				{
					foreach (LinePoint v in list_rise_line)
					{
						dc.DrawLine(CandleParameter.rise_pen, v.Start, v.End);
					}

					foreach (LinePoint v in list_fall_line)
					{
						dc.DrawLine(CandleParameter.fall_pen, v.Start, v.End);
					}
				}
				else
				{
					using (var geoCtx = streamGeoRedLine.Open())
					{
						foreach (LinePoint v in list_rise_line)
						{
							// Each segment is its own figure, unfilled and open, so the F1 brush
							// passed to DrawGeometry paints nothing and only the pen is visible.
							geoCtx.BeginFigure(v.Start, false, false);
							geoCtx.LineTo(v.End, true, false);
						}
						geoCtx.Close();
					}

					dc.DrawGeometry(Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.F1], CandleParameter.rise_pen, streamGeoRedLine);

					using (var geoCtx = streamGeoGreenLine.Open())
					{
						foreach (LinePoint v in list_fall_line)
						{
							geoCtx.BeginFigure(v.Start, false, false);
							geoCtx.LineTo(v.End, true, false);
						}
						geoCtx.Close();
					}

					dc.DrawGeometry(Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.F1], CandleParameter.fall_pen, streamGeoGreenLine);
				}

			}
			else
			{
				// Each LinePoint becomes a closed, filled four-sided figure with Start and End as
				// opposite corners, so the order of the two corners does not matter.
				using (var geoCtx = streamGeoRedRectangle.Open())
				{
					foreach (LinePoint v in list_rise_rectangle)
					{
						System.Windows.Point start_point = v.Start;
						System.Windows.Point end_point = v.End;
						geoCtx.BeginFigure(new System.Windows.Point(start_point.X, start_point.Y), true, true);
						geoCtx.LineTo(new System.Windows.Point(end_point.X, start_point.Y), true, false);
						geoCtx.LineTo(new System.Windows.Point(end_point.X, end_point.Y), true, false);
						geoCtx.LineTo(new System.Windows.Point(start_point.X, end_point.Y), true, false);
						geoCtx.LineTo(new System.Windows.Point(start_point.X, start_point.Y), true, false);
					}
					geoCtx.Close();
				}
				// The rectangle is filled with the rise pen's brush and also outlined with that
				// pen, which widens each rectangle by half the pen thickness on every side.
				dc.DrawGeometry(CandleParameter.rise_pen.Brush, CandleParameter.rise_pen, streamGeoRedRectangle);


				using (var geoCtx = streamGeoGreenRectangle.Open())
				{
					foreach (LinePoint v in list_fall_rectangle)
					{
						System.Windows.Point start_point = v.Start;
						System.Windows.Point end_point = v.End;
						geoCtx.BeginFigure(new System.Windows.Point(start_point.X, start_point.Y), true, true);
						geoCtx.LineTo(new System.Windows.Point(end_point.X, start_point.Y), true, false);
						geoCtx.LineTo(new System.Windows.Point(end_point.X, end_point.Y), true, false);
						geoCtx.LineTo(new System.Windows.Point(start_point.X, end_point.Y), true, false);
						geoCtx.LineTo(new System.Windows.Point(start_point.X, start_point.Y), true, false);


					}
					geoCtx.Close();
				}
				dc.DrawGeometry(CandleParameter.fall_pen.Brush, CandleParameter.fall_pen, streamGeoGreenRectangle);
			}
			dc.Close();
		}

		/// <summary>
		/// Returns this instance, since the class is itself the DrawingVisual that DoPlot renders
		/// into.
		/// </summary>
		public override System.Windows.Media.DrawingVisual AsDrawingVisual()
		{
			return this;
		}

		/// <summary>
		/// Maps one data point to screen shapes and appends them to the rise or fall lists; nothing
		/// is added when the x slot is negative. Coordinates are offsets from the plot area's
		/// top-left corner, and y is height * (1 - ratio), so a ratio of 1 sits at the top and 0 at
		/// the bottom. Every price is converted with points[0].open as the base argument.
		/// </summary>
		private void CalculatePointToList(int i, Weldalio.DataVisualization.Interface.CandlePoint point_data, Weldalio.DataVisualization.Interface.CandleLineDataSet current_series_data, System.Windows.Rect plot_area)
		{
			System.Windows.Point topLeft = plot_area.TopLeft;
			double width = plot_area.Width;
			double height = plot_area.Height;
			bool isRise;
			// The colour rule: close above open is a rise. A flat candle is a rise only when it
			// opened above the previous point's close, or, for the first point, when it closed
			// above pre_close. Every other case is a fall. For example, open = close = 10 after a
			// previous close of 9.5 is a rise.
			if (point_data.close > point_data.open)
			{
				isRise = true;
			}
			else if (point_data.close == point_data.open && i > 0)
			{
				isRise = current_series_data.points[i - 1].close < point_data.open;
			}
			else if (point_data.close == point_data.open && i == 0)
			{
				isRise = point_data.close > current_series_data.pre_close;
			}
			else
			{
				isRise = false;
			}
			int slotIndex;
			// In main-candle mode the slot is the loop index. Otherwise the slot comes from
			// looking up the point's date on the x axis, and a negative index drops the point with
			// no shapes added.
			if (CandleParameter.isMainCandle)
			{
				slotIndex = i;
			}
			else
			{
				slotIndex = CandleParameter.axis_x.value_to_index(point_data.date_time);
			}
			if (slotIndex < 0)
			{
				return;
			}
			double stickWidth = current_series_data.stickWidth;
			// Left edge of the slot, and centerX its centre; for example slot 3, width 7, interval 2
			// and margin 4 give 3 * 9 + 4 = 31, and the centre is 31 + 3 = 34.
			double slotLeft = (double)slotIndex * (stickWidth + current_series_data.stickInterval) + current_series_data.leftDefaultMargin;
			double centerX = slotLeft + (stickWidth - 1.0) / 2.0;
			// For example, height 200 and a ratio of 0.75 give highY = 200 * 0.25 = 50, which is
			// 50 px below the top of the plot area.
			double highY = height * (1.0 - CandleParameter.axis_y.ConvertValueToRatio(point_data.high, current_series_data.points[0].open, IsUsePercentage));
			double lowX = centerX;
			double lowY = height * (1.0 - CandleParameter.axis_y.ConvertValueToRatio(point_data.low, current_series_data.points[0].open, IsUsePercentage));
			System.Windows.Point high_point = new System.Windows.Point(centerX + topLeft.X, highY + topLeft.Y);
			System.Windows.Point low_point = new System.Windows.Point(lowX + topLeft.X, lowY + topLeft.Y);
			// The shadow runs from the high (shadow_high) down to the low (shadow_low).
			System.Windows.Point[] array = ChartHelpers.FixStraightLinePoints(high_point, low_point, 1.0);
			System.Windows.Point shadow_high = array[0];
			System.Windows.Point shadow_low = array[1];
			// A stick 1 wide gets only the high-low shadow, with no open or close ticks.
			if (stickWidth == 1.0)
			{
				if (isRise)
				{
					list_rise_line.Add(new LinePoint
					{
						Start = shadow_high,
						End = shadow_low
					});
				}
				else
				{
					list_fall_line.Add(new LinePoint
					{
						Start = shadow_high,
						End = shadow_low
					});
				}
			}
			else
			{
				if (isRise)
				{
					// In rectangle mode the shadow becomes a bar 2 * (stickWidth - 1) / 6 wide,
					// centred on the shadow line; for example, stickWidth 7 gives a half-width of
					// 1, so the bar is 2 wide. Line mode keeps the plain shadow segment.
					if (!CandleParameter.auto_line_width && stickWidth > 5.0)
					{
						list_rise_rectangle.Add(new LinePoint
						{
							Start = new System.Windows.Point(shadow_high.X - (stickWidth - 1.0) / 6.0, shadow_high.Y),
							End = new System.Windows.Point(shadow_low.X + (stickWidth - 1.0) / 6.0, shadow_low.Y)
						});
					}
					else
					{
						list_rise_line.Add(new LinePoint
						{
							Start = shadow_high,
							End = shadow_low
						});
					}
				}
				else if (!CandleParameter.auto_line_width && stickWidth > 5.0)
				{
					list_fall_rectangle.Add(new LinePoint
					{
						Start = new System.Windows.Point(shadow_high.X - (stickWidth - 1.0) / 6.0, shadow_high.Y),
						End = new System.Windows.Point(shadow_low.X + (stickWidth - 1.0) / 6.0, shadow_low.Y)
					});
				}
				else
				{
					list_fall_line.Add(new LinePoint
					{
						Start = shadow_high,
						End = shadow_low
					});
				}
				// bodyTop is the top y of the body and bodyHeight its height; the higher of open and close
				// is on top, so a rising candle starts from close.
				double bodyTop = 0.0;
				double bodyHeight = 0.0;
				if (isRise)
				{
					bodyTop = height * (1.0 - CandleParameter.axis_y.ConvertValueToRatio(point_data.close, current_series_data.points[0].open, IsUsePercentage));
					bodyHeight = height * (1.0 - CandleParameter.axis_y.ConvertValueToRatio(point_data.open, current_series_data.points[0].open, IsUsePercentage)) - bodyTop;
				}
				else
				{
					bodyTop = height * (1.0 - CandleParameter.axis_y.ConvertValueToRatio(point_data.open, current_series_data.points[0].open, IsUsePercentage));
					bodyHeight = height * (1.0 - CandleParameter.axis_y.ConvertValueToRatio(point_data.close, current_series_data.points[0].open, IsUsePercentage)) - bodyTop;
				}
				// body_start is the slot's left edge at the body top, and body_end is the right
				// edge (slotLeft + stickWidth) at the body bottom. The ticks below run from these
				// edges inward to the shadow's centre x.
				System.Windows.Point body_start = new System.Windows.Point(slotLeft + topLeft.X, bodyTop + topLeft.Y);
				System.Windows.Point body_end = new System.Windows.Point(slotLeft + topLeft.X + stickWidth, bodyTop + bodyHeight + topLeft.Y);
				body_start.X = ChartHelpers.fix_delta_value(body_start.X);
				body_start.Y = ChartHelpers.fix_delta_value(body_start.Y);
				body_end.X = ChartHelpers.fix_delta_x_value(body_end.X);
				body_end.Y = ChartHelpers.fix_delta_value(body_end.Y);
				// The body top is the close for a rise and the open for a fall. For a rise, the
				// top tick extends to the right edge and the bottom tick to the left edge, so in
				// both cases open is marked on the left and close on the right.
				if (isRise)
				{
					if (!CandleParameter.auto_line_width && stickWidth > 5.0)
					{
						// The body is drawn as top and bottom edges, each a band (stickWidth - 1)
						// / 6 on either side of body_start.Y or body_end.Y. When the top band reaches past the
						// high end of the shadow, the band is added as two pieces split at
						// shadow_high.Y.
						if (body_start.Y - (stickWidth - 1.0) / 6.0 < shadow_high.Y)
						{
							// The first piece spans from the band's top down to shadow_high.Y and
							// starts left of the shadow bar, so it covers the bar's width above
							// the high. The second piece covers the rest of the band from
							// shadow_high.Y down, starting at the bar's right side.
							list_rise_rectangle.Add(new LinePoint
							{
								Start = new System.Windows.Point(shadow_high.X - (stickWidth - 1.0) / 6.0, body_start.Y - (stickWidth - 1.0) / 6.0),
								End = new System.Windows.Point(body_end.X, shadow_high.Y)
							});
							list_rise_rectangle.Add(new LinePoint
							{
								Start = new System.Windows.Point(shadow_high.X + (stickWidth - 1.0) / 6.0, shadow_high.Y),
								End = new System.Windows.Point(body_end.X, body_start.Y + (stickWidth - 1.0) / 6.0)
							});
						}
						else
						{
							list_rise_rectangle.Add(new LinePoint
							{
								Start = new System.Windows.Point(shadow_high.X + (stickWidth - 1.0) / 6.0, body_start.Y - (stickWidth - 1.0) / 6.0),
								End = new System.Windows.Point(body_end.X, body_start.Y + (stickWidth - 1.0) / 6.0)
							});
						}
						// Same split for the bottom band when it reaches past the low end of the
						// shadow at shadow_low.Y.
						if (body_end.Y + (stickWidth - 1.0) / 6.0 > shadow_low.Y)
						{
							// The first piece spans from shadow_low.Y to the band's bottom and
							// reaches past the bar's right side. The second covers the band above
							// shadow_low.Y, ending at the bar's left side.
							list_rise_rectangle.Add(new LinePoint
							{
								Start = new System.Windows.Point(body_start.X, shadow_low.Y),
								End = new System.Windows.Point(shadow_low.X + (stickWidth - 1.0) / 6.0, body_end.Y + (stickWidth - 1.0) / 6.0)
							});
							list_rise_rectangle.Add(new LinePoint
							{
								Start = new System.Windows.Point(body_start.X, body_end.Y - (stickWidth - 1.0) / 6.0),
								End = new System.Windows.Point(shadow_low.X - (stickWidth - 1.0) / 6.0, shadow_low.Y)
							});
						}
						else
						{
							list_rise_rectangle.Add(new LinePoint
							{
								Start = new System.Windows.Point(body_start.X, body_end.Y - (stickWidth - 1.0) / 6.0),
								End = new System.Windows.Point(shadow_low.X - (stickWidth - 1.0) / 6.0, body_end.Y + (stickWidth - 1.0) / 6.0)
							});
						}
					}
					else
					{
						list_rise_line.Add(new LinePoint
						{
							Start = new System.Windows.Point(body_end.X, body_start.Y),
							End = new System.Windows.Point(shadow_high.X, body_start.Y)
						});
						list_rise_line.Add(new LinePoint
						{
							Start = new System.Windows.Point(body_start.X, body_end.Y),
							End = new System.Windows.Point(shadow_high.X, body_end.Y)
						});
					}
				}
				else if (!CandleParameter.auto_line_width && stickWidth > 5.0)
				{
					// For a falling body in rectangle mode, the top band is the open tick on the
					// left (body_start.X to the bar's left side) and the bottom band is the close
					// tick on the right. The splits at shadow_high.Y and shadow_low.Y mirror the
					// rising case, with the full-width piece on the side beyond the shadow end.
					if (body_start.Y - (stickWidth - 1.0) / 6.0 < shadow_high.Y)
					{
						list_fall_rectangle.Add(new LinePoint
						{
							Start = new System.Windows.Point(body_start.X, body_start.Y - (stickWidth - 1.0) / 6.0),
							End = new System.Windows.Point(shadow_low.X + (stickWidth - 1.0) / 6.0, shadow_high.Y)
						});
						list_fall_rectangle.Add(new LinePoint
						{
							Start = new System.Windows.Point(body_start.X, shadow_high.Y),
							End = new System.Windows.Point(shadow_low.X - (stickWidth - 1.0) / 6.0, body_start.Y + (stickWidth - 1.0) / 6.0)
						});
					}
					else
					{
						list_fall_rectangle.Add(new LinePoint
						{
							Start = new System.Windows.Point(body_start.X, body_start.Y - (stickWidth - 1.0) / 6.0),
							End = new System.Windows.Point(shadow_low.X - (stickWidth - 1.0) / 6.0, body_start.Y + (stickWidth - 1.0) / 6.0)
						});
					}
					if (body_end.Y + (stickWidth - 1.0) / 6.0 > shadow_low.Y)
					{
						list_fall_rectangle.Add(new LinePoint
						{
							Start = new System.Windows.Point(shadow_high.X - (stickWidth - 1.0) / 6.0, shadow_low.Y),
							End = new System.Windows.Point(body_end.X, body_end.Y + (stickWidth - 1.0) / 6.0)
						});
						list_fall_rectangle.Add(new LinePoint
						{
							Start = new System.Windows.Point(shadow_high.X + (stickWidth - 1.0) / 6.0, body_end.Y - (stickWidth - 1.0) / 6.0),
							End = new System.Windows.Point(body_end.X, shadow_low.Y)
						});
					}
					else
					{
						list_fall_rectangle.Add(new LinePoint
						{
							Start = new System.Windows.Point(shadow_high.X + (stickWidth - 1.0) / 6.0, body_end.Y - (stickWidth - 1.0) / 6.0),
							End = new System.Windows.Point(body_end.X, body_end.Y + (stickWidth - 1.0) / 6.0)
						});
					}
				}
				else
				{
					// Line-mode strokes for a falling body start at the body corners body_start and body_end and
					// run to the shadow's x.
					list_fall_line.Add(new LinePoint
					{
						Start = body_start,
						End = new System.Windows.Point(shadow_high.X, body_start.Y)
					});
					list_fall_line.Add(new LinePoint
					{
						Start = body_end,
						End = new System.Windows.Point(shadow_high.X, body_end.Y)
					});
				}
			}
		}

		/// <summary>
		/// Performs the same mapping as CalculatePointToList for a flipped vertical axis. The y
		/// conversion always gets false instead of IsUsePercentage, and the overlap tests of the
		/// rectangle bands swap sign. The colour rule, slot lookup and early return for a negative
		/// slot are unchanged.
		/// </summary>
		private void CalculatePointToListWhenOverTurn(int i, Weldalio.DataVisualization.Interface.CandlePoint point_data, Weldalio.DataVisualization.Interface.CandleLineDataSet current_series_data, Rect plot_area)
		{
			System.Windows.Point topLeft = plot_area.TopLeft;
			double width = plot_area.Width;
			double height = plot_area.Height;
			bool isRise;
			if (point_data.close > point_data.open)
			{
				isRise = true;
			}
			else if (point_data.close == point_data.open && i > 0)
			{
				isRise = current_series_data.points[i - 1].close < point_data.open;
			}
			else if (point_data.close == point_data.open && i == 0)
			{
				isRise = point_data.close > current_series_data.pre_close;
			}
			else
			{
				isRise = false;
			}
			int slotIndex;
			if (CandleParameter.isMainCandle)
			{
				slotIndex = i;
			}
			else
			{
				slotIndex = CandleParameter.axis_x.value_to_index(point_data.date_time);
			}
			if (slotIndex < 0)
			{
				return;
			}
			double stickWidth = current_series_data.stickWidth;
			double slotLeft = (double)slotIndex * (stickWidth + current_series_data.stickInterval) + current_series_data.leftDefaultMargin;
			double centerX = slotLeft + (stickWidth - 1.0) / 2.0;
			// Because percentage mode is forced off here, prices are converted directly, still
			// passing points[0].open as the base argument.
			double highY = height * (1.0 - CandleParameter.axis_y.ConvertValueToRatio(point_data.high, current_series_data.points[0].open, false));
			double lowX = centerX;
			double lowY = height * (1.0 - CandleParameter.axis_y.ConvertValueToRatio(point_data.low, current_series_data.points[0].open, false));
			System.Windows.Point high_point = new System.Windows.Point(centerX + topLeft.X, highY + topLeft.Y);
			System.Windows.Point low_point = new System.Windows.Point(lowX + topLeft.X, lowY + topLeft.Y);
			System.Windows.Point[] array = ChartHelpers.FixStraightLinePoints(high_point, low_point, 1.0);
			System.Windows.Point shadow_high = array[0];
			System.Windows.Point shadow_low = array[1];
			// The shadow, the line-mode ticks and the unsplit rectangle bands are added exactly as
			// in the unflipped method; only the split tests and the split pieces differ.
			if (stickWidth == 1.0)
			{
				if (isRise)
				{
					list_rise_line.Add(new LinePoint
					{
						Start = shadow_high,
						End = shadow_low
					});
				}
				else
				{
					list_fall_line.Add(new LinePoint
					{
						Start = shadow_high,
						End = shadow_low
					});
				}
			}
			else
			{
				if (isRise)
				{
					if (!CandleParameter.auto_line_width && stickWidth > 5.0)
					{
						list_rise_rectangle.Add(new LinePoint
						{
							Start = new System.Windows.Point(shadow_high.X - (stickWidth - 1.0) / 6.0, shadow_high.Y),
							End = new System.Windows.Point(shadow_low.X + (stickWidth - 1.0) / 6.0, shadow_low.Y)
						});
					}
					else
					{
						list_rise_line.Add(new LinePoint
						{
							Start = shadow_high,
							End = shadow_low
						});
					}
				}
				else if (!CandleParameter.auto_line_width && stickWidth > 5.0)
				{
					list_fall_rectangle.Add(new LinePoint
					{
						Start = new System.Windows.Point(shadow_high.X - (stickWidth - 1.0) / 6.0, shadow_high.Y),
						End = new System.Windows.Point(shadow_low.X + (stickWidth - 1.0) / 6.0, shadow_low.Y)
					});
				}
				else
				{
					list_fall_line.Add(new LinePoint
					{
						Start = shadow_high,
						End = shadow_low
					});
				}
				double bodyTop = 0.0;
				double bodyHeight = 0.0;
				if (isRise)
				{
					bodyTop = height * (1.0 - CandleParameter.axis_y.ConvertValueToRatio(point_data.close, current_series_data.points[0].open, false));
					bodyHeight = height * (1.0 - CandleParameter.axis_y.ConvertValueToRatio(point_data.open, current_series_data.points[0].open, false)) - bodyTop;
				}
				else
				{
					bodyTop = height * (1.0 - CandleParameter.axis_y.ConvertValueToRatio(point_data.open, current_series_data.points[0].open, false));
					bodyHeight = height * (1.0 - CandleParameter.axis_y.ConvertValueToRatio(point_data.close, current_series_data.points[0].open, false)) - bodyTop;
				}
				System.Windows.Point body_start = new System.Windows.Point(slotLeft + topLeft.X, bodyTop + topLeft.Y);
				System.Windows.Point body_end = new System.Windows.Point(slotLeft + topLeft.X + stickWidth, bodyTop + bodyHeight + topLeft.Y);
				body_start.X = ChartHelpers.fix_delta_value(body_start.X);
				body_start.Y = ChartHelpers.fix_delta_value(body_start.Y);
				body_end.X = ChartHelpers.fix_delta_x_value(body_end.X);
				body_end.Y = ChartHelpers.fix_delta_value(body_end.Y);
				if (isRise)
				{
					if (!CandleParameter.auto_line_width && stickWidth > 5.0)
					{
						// On a flipped axis the body top lies below the high, so the band is
						// tested with + against shadow_high.Y instead of -.
						if (body_start.Y + (stickWidth - 1.0) / 6.0 > shadow_high.Y)
						{
							// The first piece spans from the band edge at body_start.Y + d to
							// shadow_high.Y and starts left of the shadow bar. The second covers
							// the rest of the band to the right of the bar, with d = (stickWidth -
							// 1) / 6.
							list_rise_rectangle.Add(new LinePoint
							{
								Start = new System.Windows.Point(shadow_high.X - (stickWidth - 1.0) / 6.0, body_start.Y + (stickWidth - 1.0) / 6.0),
								End = new System.Windows.Point(body_end.X, shadow_high.Y)
							});
							list_rise_rectangle.Add(new LinePoint
							{
								Start = new System.Windows.Point(shadow_high.X + (stickWidth - 1.0) / 6.0, shadow_high.Y),
								End = new System.Windows.Point(body_end.X, body_start.Y - (stickWidth - 1.0) / 6.0)
							});
						}
						else
						{
							list_rise_rectangle.Add(new LinePoint
							{
								Start = new System.Windows.Point(shadow_high.X + (stickWidth - 1.0) / 6.0, body_start.Y - (stickWidth - 1.0) / 6.0),
								End = new System.Windows.Point(body_end.X, body_start.Y + (stickWidth - 1.0) / 6.0)
							});
						}
						// The bottom band is likewise tested with - against shadow_low.Y.
						if (body_end.Y - (stickWidth - 1.0) / 6.0 < shadow_low.Y)
						{
							list_rise_rectangle.Add(new LinePoint
							{
								Start = new System.Windows.Point(body_start.X, shadow_low.Y),
								End = new System.Windows.Point(shadow_low.X + (stickWidth - 1.0) / 6.0, body_end.Y - (stickWidth - 1.0) / 6.0)
							});
							list_rise_rectangle.Add(new LinePoint
							{
								Start = new System.Windows.Point(body_start.X, body_end.Y + (stickWidth - 1.0) / 6.0),
								End = new System.Windows.Point(shadow_low.X - (stickWidth - 1.0) / 6.0, shadow_low.Y)
							});
						}
						else
						{
							list_rise_rectangle.Add(new LinePoint
							{
								Start = new System.Windows.Point(body_start.X, body_end.Y - (stickWidth - 1.0) / 6.0),
								End = new System.Windows.Point(shadow_low.X - (stickWidth - 1.0) / 6.0, body_end.Y + (stickWidth - 1.0) / 6.0)
							});
						}
					}
					else
					{
						list_rise_line.Add(new LinePoint
						{
							Start = new System.Windows.Point(body_end.X, body_start.Y),
							End = new System.Windows.Point(shadow_high.X, body_start.Y)
						});
						list_rise_line.Add(new LinePoint
						{
							Start = new System.Windows.Point(body_start.X, body_end.Y),
							End = new System.Windows.Point(shadow_high.X, body_end.Y)
						});
					}
				}
				else if (!CandleParameter.auto_line_width && stickWidth > 5.0)
				{
					// For a falling body, the top band on the flipped axis is tested with +
					// against shadow_high.Y, and the overlapping part is split into a piece across
					// the bar and a piece to its left.
					if (body_start.Y + (stickWidth - 1.0) / 6.0 > shadow_high.Y)
					{
						list_fall_rectangle.Add(new LinePoint
						{
							Start = new System.Windows.Point(body_start.X, body_start.Y + (stickWidth - 1.0) / 6.0),
							End = new System.Windows.Point(shadow_low.X + (stickWidth - 1.0) / 6.0, shadow_high.Y)
						});
						list_fall_rectangle.Add(new LinePoint
						{
							Start = new System.Windows.Point(body_start.X, shadow_high.Y),
							End = new System.Windows.Point(shadow_low.X - (stickWidth - 1.0) / 6.0, body_start.Y - (stickWidth - 1.0) / 6.0)
						});
					}
					else
					{
						list_fall_rectangle.Add(new LinePoint
						{
							Start = new System.Windows.Point(body_start.X, body_start.Y - (stickWidth - 1.0) / 6.0),
							End = new System.Windows.Point(shadow_low.X - (stickWidth - 1.0) / 6.0, body_start.Y + (stickWidth - 1.0) / 6.0)
						});
					}
					// The falling bottom band is tested with - against shadow_low.Y and split into
					// a piece spanning the bar and a piece to its right.
					if (body_end.Y - (stickWidth - 1.0) / 6.0 < shadow_low.Y)
					{
						list_fall_rectangle.Add(new LinePoint
						{
							Start = new System.Windows.Point(shadow_high.X - (stickWidth - 1.0) / 6.0, shadow_low.Y),
							End = new System.Windows.Point(body_end.X, body_end.Y - (stickWidth - 1.0) / 6.0)
						});
						list_fall_rectangle.Add(new LinePoint
						{
							Start = new System.Windows.Point(shadow_high.X + (stickWidth - 1.0) / 6.0, body_end.Y + (stickWidth - 1.0) / 6.0),
							End = new System.Windows.Point(body_end.X, shadow_low.Y)
						});
					}
					else
					{
						list_fall_rectangle.Add(new LinePoint
						{
							Start = new System.Windows.Point(shadow_high.X + (stickWidth - 1.0) / 6.0, body_end.Y - (stickWidth - 1.0) / 6.0),
							End = new System.Windows.Point(body_end.X, body_end.Y + (stickWidth - 1.0) / 6.0)
						});
					}
				}
				else
				{
					// The falling line-mode ticks match the unflipped method: the open tick runs
					// from the left edge and the close tick from the right edge, both to the
					// shadow's x.
					list_fall_line.Add(new LinePoint
					{
						Start = body_start,
						End = new System.Windows.Point(shadow_high.X, body_start.Y)
					});
					list_fall_line.Add(new LinePoint
					{
						Start = body_end,
						End = new System.Windows.Point(shadow_high.X, body_end.Y)
					});
				}
			}
		}
	}

}
