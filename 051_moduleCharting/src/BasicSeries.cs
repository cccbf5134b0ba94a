/*
 * Draws financial chart series (candlesticks, bar-style OHLC sticks, polylines, columns, dashed
 * guides, text and price-gap bands) into a drawing context held in the field dc. OpenRender must
 * run before any plot method and CloseRender after, because every drawing call goes through that
 * shared context. All methods place item i at x = i * (stick_width + stick_interval) +
 * default_margin_x, and most map values to y as height * (1 - value_to_ratio). When the plot area
 * holds more slots than the x axis has items, most plot loops thin the data with a modulo step
 * called delta.
 */
using System;
using System.Collections.Generic;
using Weldalio.Sdk;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;


namespace Module.Charting
{
	public class BasicSeries : BaseSeries
	{
		/// <summary>
		/// Freezes the instance pens and brushes, but only when fall_pen is freezable and not yet
		/// frozen. The static rise_pen is never frozen here.
		/// </summary>
		public BasicSeries()
		{
			if (fall_pen.CanFreeze && !fall_pen.IsFrozen)
			{
				fall_pen.Freeze();
				rise_brush.Freeze();
				fall_brush.Freeze();
			}
        }
		public static Pen rise_pen = QuickPens.DataRise;
        /// <summary>
        /// The open drawing context shared by all plot methods; it is null before OpenRender and
        /// after CloseRender.
        /// </summary>
        private DrawingContext dc;
		public bool is_over_lap_series;
		public Brush rise_brush = QuickBrushes.ModuleBackground;
        public Pen fall_pen = QuickPens.DataFallCandle;
		public Brush fall_brush = QuickBrushes.DataCandleFall;
		public bool show_cap = true;

		/// <summary>
		/// Stores the context returned by RenderOpen in dc. If RenderOpen throws, the exception is
		/// dropped and dc keeps its previous value.
		/// </summary>
		public void OpenRender()
		{
			try
			{
				DrawingContext ddd = RenderOpen();
				dc = ddd;
			}
			catch (Exception)
			{
				// Do nothing.
			}
		}

		/// <summary>
		/// Closes dc and nulls it, so a second call does nothing. Exceptions from Close are
		/// dropped.
		/// </summary>
		public void CloseRender()
		{
			try
			{
				if (null != dc)
				{
					dc.Close();
					dc = null;
				}
			}
			catch (Exception)
			{
				// Do nothing.
			}
		}

		/// <summary>
		/// Opens and closes the context with nothing drawn in between, so this pass records no
		/// drawing commands.
		/// </summary>
		public void ClearReDraw()
		{
			OpenRender();
			CloseRender();
		}
        #region "MoveEntry"

        #region "Cursor"

        /// <summary>
        /// Ignores its arguments, returns a zero point and leaves value unchanged.
        /// </summary>
        public override Point get_move_next_point(int offest, DateTime date_time, ref double value)
		{
			return new Point();
		}

        #endregion
        #endregion


        // 开盘价线.
        public double open_price = double.NaN;

		// 值的基础数值.
		public double base_value_for_y_percent = -1;

		/// <summary>
		/// Draws OHLC bars: a vertical high-low line, a tick to the right at the close and a tick
		/// to the left at the open. No filled body is drawn.
		/// </summary>
		public void plot_american_Kline(ISeriesData series_data)
		{
			if (!parent_canvas.IsVisible)
			{
				return;
			}
			if (null == series_data || series_data.is_empty)		// 没有数据、不显示.
			{
				return;
			}

			Point offset_point = parent_canvas.plot_area.TopLeft;
			double dx = parent_canvas.plot_area.Width;
			double dy = parent_canvas.plot_area.Height;

			candle_series_data current_series_data = series_data as candle_series_data;
			// Thinning step; only points whose draw_count is a multiple of delta are drawn.
			// Example: stick_width 0.5 and interval 0 give delta = (int)(2 * 2) = 4. In the other
			// branch, ActualWidth 800 and count 201 give per = 4 and delta = (int)(0.25 * 4) = 1,
			// so nothing is skipped. A count of 1 makes per infinite and delta 0.
			int delta = 0;
			int count = parent_canvas.axis_x.get_count();
			int stick_count = (int)(dx / (stick_width + stick_interval));
			if (count > 0)
			{
				if (stick_width < 1 && stick_count > (count + 100))
				{
					delta = (int)((1 / (stick_width + stick_interval)) * 2);
				}
				else
				{
					var per = parent_canvas.ActualWidth / (count - 1);
					delta = (int)((1 / per) * 4);
				}
			}

			int draw_count = 0;
			double half_stick_width = stick_width / 2;
			foreach (candle_point point_data in current_series_data.points)
			{
				// draw_count 应该小于等于 所需的数量即：stick_count.

				if (draw_count == stick_count)
				{
					return;
				}
				// Skipped points still advance draw_count, so each drawn bar keeps the x slot of
				// its own index.
				if (delta > 0 && draw_count % delta != 0)
				{
					draw_count++;
					continue;
				}

				bool is_rise = point_data.close > point_data.open;
				// For a flat candle, the bar counts as rising when the previous point closed below
				// this open. The first point has no previous point and counts as falling.
				if ((point_data.close == point_data.open) && (draw_count > 0))
				{
					is_rise = current_series_data.points[draw_count - 1].close < point_data.open;
				}

				Pen pen = is_rise ? rise_pen : fall_pen;

				double x = draw_count * (stick_width + stick_interval) + parent_canvas.default_margin_x;

				double top = double.NaN;
				double height = double.NaN;
				if (is_rise)
				{
					top = dy * (1 - parent_canvas.axis_y.value_to_ratio(point_data.close, double.NaN));
					height = Math.Abs(dy * (1 - parent_canvas.axis_y.value_to_ratio(point_data.open, double.NaN)) - top);
				}
				else
				{
					top = dy * (1 - parent_canvas.axis_y.value_to_ratio(point_data.open, double.NaN));
					height = Math.Abs(dy * (1 - parent_canvas.axis_y.value_to_ratio(point_data.close, double.NaN)) - top);
				}

				double x0 = x + half_stick_width;

				double y0 = dy * (1 - parent_canvas.axis_y.value_to_ratio(point_data.high, double.NaN));
				double x1 = x0;
				double y1 = dy * (1 - parent_canvas.axis_y.value_to_ratio(point_data.low, double.NaN));
				dc.DrawLine(pen,
					new Point(Misc.fix_position_value(x0) + offset_point.X, Misc.fix_delta_value(y0) + offset_point.Y),
					new Point(Misc.fix_position_value(x1) + offset_point.X, Misc.fix_delta_value(y1) + offset_point.Y));

				// top and height are reused here as the close and open y values for the two side
				// ticks. Each tick is (stick_width - 1) / 2 long, which is 2 units for the default
				// width of 5.
				top = dy * (1 - parent_canvas.axis_y.value_to_ratio(point_data.close, double.NaN));
				height = dy * (1 - parent_canvas.axis_y.value_to_ratio(point_data.open, double.NaN));
				dc.DrawLine(pen,
					new Point(Misc.fix_position_value(x0 + ((stick_width - 1) / 2)) + offset_point.X, Misc.fix_position_value(top) + offset_point.Y),
					new Point(Misc.fix_position_value(x0) + offset_point.X, Misc.fix_position_value(top) + offset_point.Y));
				dc.DrawLine(pen,
					new Point(Misc.fix_position_value(x0 - ((stick_width - 1) / 2)) + offset_point.X, Misc.fix_position_value(height) + offset_point.Y),
					new Point(Misc.fix_position_value(x0) + offset_point.X, Misc.fix_position_value(height) + offset_point.Y));

				draw_count++;
			}
		}

		/// <summary>
		/// Draws filled candlesticks with high and low labels and optional gap bands. Thinned-out
		/// points are folded into one merged candle, which is drawn at the slot of the next visible
		/// point.
		/// </summary>
		public void plot_Kline(ISeriesData series_data)
		{
			if (!parent_canvas.IsVisible)
			{
				return;
			}
			if (null == series_data || series_data.is_empty)		// 没有数据、不显示.
			{
				return;
			}
			Point offset_point = parent_canvas.plot_area.TopLeft;
			double dx = parent_canvas.plot_area.Width;
			double dy = parent_canvas.plot_area.Height;

			candle_series_data current_series_data = series_data as candle_series_data;
			int delta = 0;
			int count = parent_canvas.axis_x.get_count();
			int stick_count = (int)(dx / (stick_width + stick_interval));
			if (count > 0)
			{
				if (stick_width < 1 && stick_count > (count + 100))
				{
					delta = (int)((1 / (stick_width + stick_interval)) * 2);
				}
				else
				{
					var per = parent_canvas.ActualWidth / (count - 1);
					delta = (int)((1 / per) * 4);
				}
			}

			// The series extremes; a label is drawn at the first candle whose high or low equals
			// these values exactly.
			double highest = current_series_data.highest;
			double lowest = current_series_data.lowest;
			bool is_has_draw_highest = false;
			bool is_has_draw_lowest = false;
			int draw_count = 0;
			candle_point highest_point = null;
			candle_point lowest_point = null;
			int highest_count = 0;
			int lowest_count = 0;

			// Gaps are drawn before the candles so that the candles paint over the gap bands.
			if (show_cap && candle_cap.is_show_cap != "false")
			{
				draw_gap(current_series_data, dc, dy, dx, offset_point);
			}

			candle_point merge_point = null;
			foreach (candle_point point_data in current_series_data.points)
			{
				// 停牌的数据.
				if (double.IsNaN(point_data.close))
				{
					draw_count++;
					continue;
				}
				// 绘制的数量应等于指定数量.

				if (draw_count >= stick_count)
				{
					break;
				}

				// A skipped point goes into merge_point. The first skipped point becomes
				// merge_point itself, so widening its high and low changes that stored point
				// object.
				if (delta > 0 && draw_count % delta != 0)
				{
					draw_count++;
					if (null == merge_point)
					{
						merge_point = point_data;
					}
					else
					{
						if (merge_point.high < point_data.high)
						{
							merge_point.high = point_data.high;
						}
						if (merge_point.low > point_data.low)
						{
							merge_point.low = point_data.low;
						}
					}

					// An extreme hidden inside a skipped run is remembered together with its own
					// index (draw_count was already advanced, hence the - 1). The flag is set so
					// the main pass draws no label for it; its label is drawn after the loop.
					if ((null == highest_point) && (highest == point_data.high))
					{
						highest_point = point_data;
						highest_count = draw_count - 1;
						is_has_draw_highest = true;
					}

					if ((null == lowest_point) && (lowest == point_data.low))
					{
						lowest_point = point_data;
						lowest_count = draw_count - 1;
						is_has_draw_lowest = true;
					}
					continue;
				}
				// The merged candle is drawn in the slot of the current point, and the current
				// point is then drawn over it in the same slot.
				if (null != merge_point)
				{
					draw_point(draw_count, merge_point, current_series_data, dc, offset_point, dx, dy,
						ref is_has_draw_highest, highest, ref is_has_draw_lowest, lowest);
					merge_point = null;
				}
				draw_point(draw_count, point_data, current_series_data, dc, offset_point, dx, dy,
					ref is_has_draw_highest, highest, ref is_has_draw_lowest, lowest);
				draw_count++;
			}
			//如果有合并点项没有绘制出来，则绘制一下子.
			if (null != highest_point)
			{
				draw_point(highest_count, highest_point, current_series_data, dc, offset_point, dx, dy,
					ref is_has_draw_highest, highest, ref is_has_draw_lowest, lowest, true, false);
			}
			if (null != lowest_point)
			{
				draw_point(lowest_count, lowest_point, current_series_data, dc, offset_point, dx, dy,
					ref is_has_draw_highest, highest, ref is_has_draw_lowest, lowest, false, true);
			}
		}

		/// <summary>
		/// Draws one candle at slot i: a wick, then a body rectangle or a flat line, then the high
		/// or low label if this candle holds an extreme. The ref flags are shared with the caller
		/// so that each label is drawn only once per pass.
		/// </summary>
		public void draw_point(int i, candle_point point_data, candle_series_data current_series_data, DrawingContext dc, Point offset_point, double dx, double dy, ref bool is_has_draw_highest, double highest,
			ref bool is_has_draw_lowest, double lowest, bool is_need_replot_higest = false, bool is_need_replot_lowest = false)
		{
			// The base for value_to_ratio. If both open_price and the first candle's open are NaN,
			// nothing is drawn.
			double open_value = double.IsNaN(open_price) ? current_series_data.points[0].open : open_price;
			if (double.IsNaN(open_value)) return;

			bool is_rise = point_data.close > point_data.open;
			// Flat candles compare with the previous close. At index 0 they compare with the
			// series pre_close instead. i is used as a point index, which holds because callers
			// count every point, including skipped ones.
			if (point_data.close == point_data.open && i > 0)
			{
				is_rise = current_series_data.points[i - 1].close < point_data.open;
			}
			else if (point_data.close == point_data.open && i == 0)
			{
				is_rise = point_data.close > current_series_data.pre_close;
			}
			Pen pen = is_rise ? rise_pen : fall_pen;
			Brush brush = is_rise ? rise_brush : fall_brush;

			double x = i * (stick_width + stick_interval) + parent_canvas.default_margin_x;

			double top = double.NaN;
			double width = stick_width;
			double height = double.NaN;
			if (is_rise)
			{
				top = dy * (1 - parent_canvas.axis_y.value_to_ratio(point_data.close, open_value));
				// The height is the difference of the two fixed y values, so the body edges are
				// snapped the same way as the other coordinates.
				height = Misc.fix_delta_yvalue(dy * (1 - parent_canvas.axis_y.value_to_ratio(point_data.open, open_value))) - Misc.fix_delta_yvalue(top);
			}
			else
			{
				top = dy * (1 - parent_canvas.axis_y.value_to_ratio(point_data.open, open_value));
				height = Misc.fix_delta_yvalue(dy * (1 - parent_canvas.axis_y.value_to_ratio(point_data.close, open_value))) - Misc.fix_delta_yvalue(top);
			}

			double x0 = x + (width / 2);
			double y0 = dy * (1 - parent_canvas.axis_y.value_to_ratio(point_data.high, open_value));
			double x1 = x0;
			double y1 = dy * (1 - parent_canvas.axis_y.value_to_ratio(point_data.low, open_value));

			// The wick ends at y1 + 1, one unit below the low.
			dc.DrawLine(pen,
				new Point(Misc.fix_position_value(x0) + offset_point.X, Misc.fix_delta_yvalue(y0) + offset_point.Y),
				new Point(Misc.fix_position_value(x1) + offset_point.X, Misc.fix_delta_yvalue(y1 + 1) + offset_point.Y));

			// A body 1.001 units high or less is drawn as a horizontal line across the stick width
			// at the body's top.
			if (height > 1.001)
			{
				// Rising candles of an overlap series are filled with the theme brush keyed
				// "Brush.Module" instead of rise_brush.
				if (is_over_lap_series && is_rise)
				{
					Brush fill_brush2 = Theme.ResourceBrush("Brush.Module");
					dc.DrawRectangle(fill_brush2, pen, new Rect(Misc.fix_position_value(x) + offset_point.X, Misc.fix_position_value(top) + offset_point.Y, Misc.fix_delta_value(width), height));
				}
				else
				{
					dc.DrawRectangle(brush, pen, new Rect(Misc.fix_position_value(x) + offset_point.X, Misc.fix_position_value(top) + offset_point.Y, Misc.fix_delta_value(width), height));
				}
			}
			else
			{
				dc.DrawLine(pen, new Point(Misc.fix_delta_yvalue(x) + offset_point.X, Misc.fix_position_value(top) + offset_point.Y),
				new Point(Misc.fix_delta_yvalue(x + stick_width) + offset_point.X, Misc.fix_position_value(top) + offset_point.Y));
			}

			if ((!is_has_draw_highest || is_need_replot_higest) && (highest == point_data.high))
			{
				// The label goes to the right with a left arrow when 60 units plus one fit before
				// the plot width; otherwise it goes to the left with a right arrow. The area width
				// is compared with the x inside the area.
				if (dx >= (Misc.fix_position_value(x0) + 1 + 60))
				{
					FormattedText ft = Misc.make_formatted_text("←" + highest.ToString(parent_canvas.axis_y.format_string),
							QuickBrushes.DataAxisLabel, Constants.LabelFontSize);
					Point pt = new Point(Misc.fix_position_value(x0) + offset_point.X + 1, Misc.fix_delta_value(y0) + offset_point.Y - 6);
					dc.DrawText(ft, pt);
				}
				else
				{
					var tb = new TextBlock
					{
						TextAlignment = TextAlignment.Left,
						MinWidth = 32,
						Height = 16,
						Text = highest.ToString(parent_canvas.axis_y.format_string) + "→"
					};
					// The TextBlock is measured only to get the label width. The label is shifted
					// left by that width plus 8 so that it ends near the wick. It is drawn 6 units
					// above the high.
					tb.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
					tb.MaxWidth = Math.Max(32 * 2, tb.DesiredSize.Width);
					FormattedText ft = Misc.make_formatted_text(highest.ToString(parent_canvas.axis_y.format_string) + "→",
						QuickBrushes.DataAxisLabel, Constants.LabelFontSize);

					Point pt = new Point(Misc.fix_position_value(x0) + (offset_point.X + 1) - tb.DesiredSize.Width - 8, Misc.fix_delta_value(y0) + offset_point.Y - 6);
					dc.DrawText(ft, pt);
				}
				is_has_draw_highest = true;
			}

			// Same placement rule as the high label, using the low point x1 and y1. Example: dx
			// 600 and x1 500 give 561 <= 600, so the label goes right with "←"; x1 560 gives 621,
			// so it goes left with "→".
			if ((!is_has_draw_lowest || is_need_replot_lowest) && (lowest == point_data.low))
			{
				if (dx >= (Misc.fix_position_value(x1) + 1 + 60))
				{
					FormattedText ft = Misc.make_formatted_text("←" + lowest.ToString(parent_canvas.axis_y.format_string),
							QuickBrushes.DataAxisLabel, Constants.LabelFontSize);
					Point pt = new Point(Misc.fix_position_value(x1) + offset_point.X + 1, Misc.fix_delta_value(y1) + offset_point.Y - 6);

					dc.DrawText(ft, pt);
				}
				else
				{
					var tb = new TextBlock
					{
						TextAlignment = TextAlignment.Left,
						MinWidth = 32,
						Height = 16,
						Text = lowest.ToString(parent_canvas.axis_y.format_string) + "→"
					};
					tb.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
					tb.MaxWidth = Math.Max(32 * 2, tb.DesiredSize.Width);
					FormattedText ft = Misc.make_formatted_text(lowest.ToString(parent_canvas.axis_y.format_string) + "→",
						QuickBrushes.DataAxisLabel, Constants.LabelFontSize);

					Point pt = new Point(Misc.fix_position_value(x1) + offset_point.X + 1 - tb.DesiredSize.Width - 8, Misc.fix_delta_value(y1) + offset_point.Y - 6);
					dc.DrawText(ft, pt);
				}
				is_has_draw_lowest = true;
			}
		}

		/// <summary>
		/// Marks price gaps that have not been filled, walking back from the newest candle. It
		/// draws at most the number of bands chosen by candle_cap.is_show_cap: "true" means 1 and
		/// "two_cap" through "five_cap" mean 2 to 5. Any other value draws nothing.
		/// </summary>
		private void draw_gap(candle_series_data series_data, DrawingContext dc, double dy, double dx, Point offset_point)
		{
			int count = 0;
			if (candle_cap.is_show_cap == "true")
			{
				count = 1;
			}
			if (candle_cap.is_show_cap == "two_cap")
			{
				count = 2;
			}
			if (candle_cap.is_show_cap == "three_cap")
			{
				count = 3;
			}
			if (candle_cap.is_show_cap == "four_cap")
			{
				count = 4;
			}
			if (candle_cap.is_show_cap == "five_cap")
			{
				count = 5;
			}
			if (count == 0) return;

			// low and high track the top and bottom of the price band covered by the candles
			// walked so far. After the first step, low holds the newest candle's high and high
			// holds its low.
			double low = double.MinValue;
			double high = double.MaxValue;
			double next_low = 0;
			double next_high = 0;
			Point pt;
			pt = new Point();
			FormattedText ft = Misc.make_formatted_text("", QuickBrushes.DataAxisLabel, Constants.LabelFontSize);
			double width = series_data.stick_width;
			double half_width = width / 2;
			int index = 0;
			for (int i = series_data.points.Count - 1; i >= 0; i--)
			{
				if (i == series_data.points.Count - 1)
				{
					low = Math.Max(series_data.points[i].high, low);
					high = Math.Min(series_data.points[i].low, high);
					continue;
				}

				next_high = series_data.points[i].high;
				next_low = series_data.points[i].low;
				// An earlier candle that overlaps the band leaves no gap; the band grows to the
				// union of both ranges.
				if (next_low <= low && next_high >= high)
				{
					low = Math.Max(series_data.points[i].high, low);
					high = Math.Min(series_data.points[i].low, high);
					continue;
				}

				// The band starts at the centre of candle i + 1, using the series' own stick
				// geometry, and runs to the right edge of the plot area.
				double x = (i + 1) * (series_data.stick_width + series_data.stick_interval) + parent_canvas.default_margin_x + half_width;
				double gap_upper = 0;
				double gap_lower = 0;
				double gap_right = parent_canvas.plot_area.TopRight.X - parent_canvas.plot_margin_x - parent_canvas.default_margin_x;
				// The earlier candle lies fully above the band. Example: band 10 to 12 and earlier
				// candle 13 to 14 give a band from 12 to 13, labelled "12-13" and placed above its
				// upper edge.
				if (next_low > low)
				{
					gap_upper = dy * (1 - parent_canvas.axis_y.value_to_ratio(next_low, series_data.points[0].open));
					gap_lower = dy * (1 - parent_canvas.axis_y.value_to_ratio(low, series_data.points[0].open));
					ft = Misc.make_formatted_text(low.ToString(parent_canvas.axis_y.format_string) + "-" + next_low.ToString(parent_canvas.axis_y.format_string),
						QuickBrushes.DataAxisLabel, Constants.LabelFontSize);
					pt = new Point(
					   Misc.fix_position_value(
					   x
					   ) + offset_point.X + 1 + width / 2, Misc.fix_delta_value(gap_upper) + offset_point.Y - ft.Height
					   );
				}
				else if (next_high < high)
				{
					gap_upper = dy * (1 - parent_canvas.axis_y.value_to_ratio(next_high, series_data.points[0].open));
					gap_lower = dy * (1 - parent_canvas.axis_y.value_to_ratio(high, series_data.points[0].open));
					ft = Misc.make_formatted_text(next_high.ToString(parent_canvas.axis_y.format_string) + "-" + high.ToString(parent_canvas.axis_y.format_string),
						QuickBrushes.DataAxisLabel, Constants.LabelFontSize);
					pt = new Point(Misc.fix_position_value(x) + offset_point.X + 1 + width / 2, Misc.fix_delta_value(gap_upper) + offset_point.Y);
				}

				var pt1 = new Point(Misc.fix_position_value(x) + offset_point.X, Misc.fix_delta_yvalue(gap_upper) + offset_point.Y);
				var pt2 = new Point(Misc.fix_position_value(gap_right) + offset_point.X, Misc.fix_delta_yvalue(gap_lower) + offset_point.Y);
				var r = new Rect(pt1, pt2);
				dc.DrawRectangle(Theme.ResourceBrush("show_cap"), QuickPens.ShowCap, r);
				// A label that would cross the right edge keeps a share of its characters equal to
				// the share of its width that fits. Example: 40 of 80 units fit for a 10-character
				// label, so 5 characters are kept.
				if ((pt.X + ft.Width) > (Misc.fix_position_value(gap_right) + offset_point.X))
				{
					int end = Convert.ToInt32(
						Math.Floor(
						Math.Abs((Misc.fix_position_value(gap_right) + offset_point.X - pt.X)) / ft.Width * ft.Text.Length
						)
						);
					ft = Misc.make_formatted_text(ft.Text.Substring(0, end > ft.Text.Length ? ft.Text.Length : end), QuickBrushes.DataAxisLabel,
						Constants.LabelFontSize);
					dc.DrawText(ft, pt);
				}
				else
				{
					dc.DrawText(ft, pt);
				}
				index++;
				// 用于下一个.
				if (next_low > low)
				{
					low = next_high;
				}
				else if (next_high < high)
				{
					high = next_low;
				}
				if (index == count)
				{
					return;
				}
			}
		}

		#region "绘图示例"

		#region "plot"

		/// <summary>
		/// Draws nothing.
		/// </summary>
		public override void plot(ISeriesData series_data)
		{
		}

		#endregion


		#region "polyline"

		/// <summary>
		/// Plots with axis scaling, because NaN high and low select the value_to_ratio path.
		/// </summary>
		public void plot_curve(ISeriesData series_data, Color color, int width)
		{
			plot_curve(series_data, color, width, double.NaN, double.NaN);
		}
		/// <summary>
		/// Draws a polyline series as one open path. Every drawn point is added to one
		/// PolyLineSegment, so NaN or thinned points are bridged by a straight line to the next
		/// drawn point. Exceptions are dropped.
		/// </summary>
		public void plot_curve(ISeriesData series_data, Color color, int width, double high, double low)
		{
			try
			{
				if ((null == parent_canvas) || (!parent_canvas.IsVisible)) return;

				if (!is_show || null == series_data || series_data.is_empty ||
					series_data as polyline_series_data == null)		// 没有数据、不显示.
				{
					return;
				}
				Pen pen = new Pen(new SolidColorBrush(color), width);

				var collection = new PointCollection();
				var poly = new PolyLineSegment();
				var fig = new PathFigure();

				List<int> noNumCount = new List<int>();
				fig.IsClosed = false;
				fig.IsFilled = false;
				Point offset_point = parent_canvas.plot_area.TopLeft;
				double dx = parent_canvas.plot_area.Width;
				double dy = parent_canvas.plot_area.Height;

				polyline_series_data current_series_data = series_data as polyline_series_data;
				int delta = 0;
				int count = parent_canvas.axis_x.get_count();
				int stick_count = (int)(dx / (stick_width + stick_interval));
				if (count > 0)
				{
					if (stick_width < 1 && stick_count > (count + 100))
					{
						// Here the cast truncates before the multiply: per = 4 gives (int)0.25 * 4
						// = 0, and per = 0.3 gives 3 * 4 = 12, where the candle methods give 13.
						delta = (int)((1 / (stick_width + stick_interval))) * 2;
					}
					else
					{
						var per = parent_canvas.ActualWidth / (count - 1);
						delta = (int)((1 / per)) * 4;
					}
				}
				int i = 0;
				//修改柱子太多，先行制造的问题
				double draw_left = parent_canvas.plot_area.TopLeft.X;
				double stick = stick_width;
				double half_width = stick / 2;
				double start_offset = draw_left + half_width;
				polyline_point pre_point = null;
				foreach (polyline_point point_data in current_series_data.points)
				{
					// The first point only seeds pre_point and never adds a vertex itself.
					if (pre_point == null)
					{
						pre_point = point_data;
						i++;
						continue;
					}

					// 显示的数量应当小于.

					if (i == stick_count)
					{
						break;
					}

					// 有空白数据、则连线.
					if (double.IsNaN(point_data.value))
					{
						pre_point = point_data;
						i++;
						continue;
					}
					if (double.IsNaN(pre_point.value))
					{
						pre_point = point_data;
						i++;
						continue;
					}
					// A skipped point does not replace pre_point, so the next segment starts from
					// the last drawn point.
					if ((delta > 0) && (i % delta != 0))
					{
						i++;
						continue;
					}
					// The x from the axis mapping is replaced with the slot position, which is
					// offset by the plot left edge plus half a stick. The start point sits one
					// slot to the left.
					double x = i * (stick_width + stick_interval) + parent_canvas.default_margin_x + start_offset;

					Point a_pt = polyline_point_to_drawing_point(pre_point, offset_point, dx, dy, parent_canvas.plot_area.Top, parent_canvas.plot_area.Bottom, high, low);
					a_pt.X = x - (stick_width + stick_interval);
					Point b_pt = polyline_point_to_drawing_point(point_data, offset_point, dx, dy, parent_canvas.plot_area.Top, parent_canvas.plot_area.Bottom, high, low);
					b_pt.X = x;

					collection.Add(a_pt);
					collection.Add(b_pt);
					poly.Points.Add(b_pt);
					pre_point = point_data;
					noNumCount.Add(i);
					i++;
				}
				// Set the data to the Geometry and return.
				if (collection.Count == 0)
				{
					// Nothing to draw; the shared drawing context stays open for the rest of the pass.
					return;
				}
				// The figure starts at the first segment's start point. The end points of all
				// segments form the polyline.
				fig.StartPoint = collection[0];
				var segments = new PathSegmentCollection();
				segments.Add(poly);
				fig.Segments = segments;
				var figs = new PathFigureCollection();
				figs.Add(fig);
				var g = new PathGeometry() { Figures = figs };
				this.dc.DrawGeometry(pen.Brush, pen, g);
			}
			catch (Exception)
			{
				// Do nothing.
			}
		}

		/// <summary>
		/// Maps a point to absolute coordinates. x is -1 when the date is not on the x axis. y is
		/// clamped to the plot area's Top and Bottom.
		/// </summary>
		public Point polyline_point_to_drawing_point(polyline_point ppt, Point offset_point, double width, double height, double PlotAreaTop, double PlotAreaBottom, double high, double low)
		{
			int index = parent_canvas.axis_x.value_to_index(ppt.date_time);
			double x = index * (stick_width + stick_interval) + parent_canvas.default_margin_x + offset_point.X;
			if (index == -1)
			{
				x = -1;
			}
			double y = height * (1 - parent_canvas.axis_y.value_to_ratio(ppt.value, base_value_for_y_percent)) + offset_point.Y;
			// Explicit high and low replace the axis scaling. If both have the same sign, low
			// becomes 0 so the scale starts at zero. Example: high 50, low 10 and height 200 put
			// value 25 at y = 100 plus the offset. A range that crosses zero, or a zero bound, is
			// kept as given.
			if (!double.IsNaN(high) && !double.IsNaN(low))
			{
				if (high * low > 0)
				{
					low = 0;
				}

				y = (1 - ((ppt.value - low) / (high - low))) * height + offset_point.Y;
			}
			if (y < PlotAreaTop)
			{
				y = PlotAreaTop;
			}
			else if (y > PlotAreaBottom)
			{
				y = PlotAreaBottom;
			}

			return new Point(x, y);
		}

		#endregion


		#region "straight"

		/// <summary>
		/// Draws a dashed horizontal line across the full plot width at value. Explicit high and
		/// low scale y linearly, without the zero adjustment used for polylines.
		/// </summary>
		public void plot_straight_dot_curve(double value, Color color, double high, double low)
		{
			try
			{
				if (!parent_canvas.IsVisible)
				{
					return;
				}

				Point offset_point = parent_canvas.plot_area.TopLeft;
				double width = parent_canvas.plot_area.Width;
				double height = parent_canvas.plot_area.Height;

				// 前3个空白、接下来的5个画笔、如此循环.
				var dash_style = new DoubleCollection { 3, 5 };
				Pen pen = new Pen(new SolidColorBrush(color), 1)
				{
					DashStyle = new DashStyle(dash_style, 0)
				};

				var dy = height * (1 - parent_canvas.axis_y.value_to_ratio(value, double.NaN)) + offset_point.Y;
				if (!double.IsNaN(high) && !double.IsNaN(low))
				{
					dy = (1 - ((value - low) / (high - low))) * height + offset_point.Y;
				}
				// 连线.
				Point point1 = new Point(offset_point.X, dy);
				Point point2 = new Point(offset_point.X + width, dy);

				dc.DrawLine(pen, point1, point2);
			}
			catch (Exception)
			{
				// Do nothing.
			}
		}

		/// <summary>
		/// Draws a one-unit line for each pair of items, from the first item's time and value to
		/// the second's. A trailing unpaired item is ignored. The line colour comes from the first
		/// item's HTML colour string. x is the left edge of the slot, with no half-stick offset.
		/// </summary>
		public void plot_straight_curve(List<SeriesPointItem> list, double high, double low)
		{
			try
			{
				if (!parent_canvas.IsVisible)
				{
					return;
				}
				// 绘图区域左上角绝对坐标.
				Point offset_point = parent_canvas.plot_area.TopLeft;
				double height = parent_canvas.plot_area.Height;

				// 绘制直线、步骤是2步、因此 i + 1 < len.
				for (int i = 0; i + 1 < list.Count; i += 2)
				{
					// 获取当前点的Y坐标.
					var item0 = list[i];
					var item1 = list[i + 1];

					var value = item0.ListData[0];
					// 默认为左竖坐标的值.
					int index = parent_canvas.axis_x.value_to_index(item0.time);
					var x = index * (stick_width + stick_interval) + parent_canvas.default_margin_x + offset_point.X;
					if (index == -1)
					{
						x = -1;
					}
					var y = height * (1 - parent_canvas.axis_y.value_to_ratio(value, double.NaN)) + offset_point.Y;

					// 获取子状态点的Y坐标.
					value = item1.ListData[0];
					// 默认为左竖坐标的值.
					int index1 = parent_canvas.axis_x.value_to_index(item1.time);
					var x1 = index1 * (stick_width + stick_interval) + parent_canvas.default_margin_x + offset_point.X;
					if (index1 == -1)
					{
						x1 = -1;
					}
					var y1 = height * (1 - parent_canvas.axis_y.value_to_ratio(value, double.NaN)) + offset_point.Y;

					var origColor = System.Drawing.ColorTranslator.FromHtml(item0.Color);
					Pen pen = new Pen(new SolidColorBrush(Color.FromArgb(origColor.A, origColor.R, origColor.G, origColor.B)), 1);
					dc.DrawLine(pen, new Point(x, y), new Point(x1, y1));
				}
			}
			catch (Exception)
			{
				// Do nothing.
			}
		}
		/// <summary>
		/// Draws a dashed, unfilled rectangle for each pair of items. The second item supplies only
		/// the second y. The width is always one stick_width from the first item's x.
		/// </summary>
		public void plot_dot_rectangle(List<SeriesPointItem> list, double high, double low)
		{
			try
			{
				if (!parent_canvas.IsVisible)
				{
					return;
				}
				// 绘图区域左上角绝对坐标.
				Point offset_point = parent_canvas.plot_area.TopLeft;
				double height = parent_canvas.plot_area.Height;

				// 绘制直线、步骤是2步、因此 i + 1 < len.
				for (int i = 0; i + 1 < list.Count; i += 2)
				{
					// 获取当前点的Y坐标.
					var item0 = list[i];
					var item1 = list[i + 1];

					var value = item0.ListData[0];
					// 默认为左竖坐标的值.
					int index = parent_canvas.axis_x.value_to_index(item0.time);
					var x = index * (stick_width + stick_interval) + parent_canvas.default_margin_x + offset_point.X;
					if (index == -1)
					{
						x = -1;
					}
					var y = height * (1 - parent_canvas.axis_y.value_to_ratio(value, double.NaN)) + offset_point.Y;

					// 获取子状态点的Y坐标.
					value = item1.ListData[0];
					var x1 = x + stick_width;
					var y1 = height * (1 - parent_canvas.axis_y.value_to_ratio(value, double.NaN)) + offset_point.Y;

					// 前3个空白、接下来的5个画笔、如此循环.
					var dash_style = new DoubleCollection { 3, 5 };
					var origColor = System.Drawing.ColorTranslator.FromHtml(item0.Color);

					Pen pen = new Pen(new SolidColorBrush(Color.FromArgb(origColor.A, origColor.R, origColor.G, origColor.B)), 1)
					{
						DashStyle = new DashStyle(dash_style, 0)
					};
					dc.DrawRectangle(null, pen, new Rect(new Point(x, y), new Point(x1, y1)));
				}
			}
			catch (Exception)
			{
				// Do nothing.
			}
		}
		/// <summary>
		/// Draws each item's text with its top-left corner at the item's value y. x is the slot
		/// centre minus 2.5.
		/// </summary>
		public void plot_text(List<SeriesPointItem> list, double high, double low)
		{
			try
			{
				if (!parent_canvas.IsVisible)
				{
					return;
				}
				// 绘图区域左上角绝对坐标.
				Point offset_point = parent_canvas.plot_area.TopLeft;
				double height = parent_canvas.plot_area.Height;

				for (int i = 0; i < list.Count; ++i)
				{
					var item = list[i];
					var value = item.ListData[0];

					// 默认为左竖坐标的值.
					int index = parent_canvas.axis_x.value_to_index(item.time);
					var x = index * (stick_width + stick_interval) + parent_canvas.default_margin_x + offset_point.X + stick_width / 2 - 2.5;
					if (index == -1)
					{
						x = -1;
					}
					var y = height * (1 - parent_canvas.axis_y.value_to_ratio(value, double.NaN)) + offset_point.Y;
					var origColor = System.Drawing.ColorTranslator.FromHtml(item.Color);
					var ft = Misc.make_formatted_text(item.Text, new SolidColorBrush(Color.FromArgb(origColor.A, origColor.R, origColor.G, origColor.B)), Constants.LabelFontSize);
					dc.DrawText(ft, new Point(x, y));
				}
			}
			catch (Exception)
			{
				// Do nothing.
			}
		}

		#endregion


		#region "column"

		/// <summary>
		/// Returns the absolute baseline point (begin_value) and value point (end_value) at the
		/// same x. x is -1 when the date is not on the axis.
		/// </summary>
		public Tuple<Point, Point> column_point_to_drawing_point(column_point ppt, Point offset_point, double width, double height)
		{
			var index = parent_canvas.axis_x.value_to_index(ppt.date_time);
			var x = index * (stick_width + stick_interval) + parent_canvas.default_margin_x + offset_point.X;
			if (index == -1)
			{
				x = -1;
			}

			// BaseLine 相对绝对坐标.
			var y1 = height * (1 - parent_canvas.axis_y.value_to_ratio(ppt.begin_value, double.NaN)) + offset_point.Y;
			// Value 相对绝对坐标.
			var y2 = height * (1 - parent_canvas.axis_y.value_to_ratio(ppt.end_value, double.NaN)) + offset_point.Y;

			// 绝对->相对坐标.
			Point p1 = new Point(x, y1);
			Point p2 = new Point(x, y2);

			return new Tuple<Point, Point>(p1, p2);
		}

		/// <summary>
		/// Draws columns or thin lines from begin_value to end_value and chooses colours by scheme.
		/// Unlike most other plot methods, it has no visibility check.
		/// </summary>
		public void plot_column(ISeriesData series_data, Color_Schemes schemes, Color color, bool is_little_column)
		{
			if (null == series_data || series_data.is_empty ||
				series_data as column_series_data == null)		// 没有数据、不显示.
			{
				return;
			}
			Point offset_point = parent_canvas.plot_area.TopLeft;
			double dx = parent_canvas.plot_area.Width;
			double dy = parent_canvas.plot_area.Height;

			column_series_data current_series_data = series_data as column_series_data;
			int delta = 0;
			int count = parent_canvas.axis_x.get_count();
			int stick_count = (int)(dx / (stick_width + stick_interval));
			if (count > 0)
			{
				if (stick_width < 1 && stick_count > (count + 100))
				{
					delta = (int)((1 / (stick_width + stick_interval))) * 2;
				}
				else
				{
					var per = parent_canvas.ActualWidth / (count - 1);
					delta = (int)((1 / per)) * 4;
				}
			}
			int draw_count = 0;
			double last_close_price = 0;
			//修改柱子太多，先行制造的问题
			double draw_left = parent_canvas.plot_area.TopLeft.X;
			double highest = current_series_data.highest;
			double half_width = stick_width / 2;
			double start_offset = draw_left + half_width;
			foreach (column_point point_data in current_series_data.points)
			{
				if (draw_count == stick_count)
				{
					return;
				}

				// 停牌的数据.
				if (double.IsNaN(point_data.end_value))
				{
					draw_count++;
					continue;
				}
				// Thinning never drops a column whose end_value equals the series highest, so the
				// tallest column stays visible.
				if ((delta > 0) && (draw_count % delta != 0) && (point_data.end_value != highest))
				{
					draw_count++;
					continue;
				}

				double x = draw_count * (stick_width + stick_interval) + parent_canvas.default_margin_x + start_offset;

				var ret_value = column_point_to_drawing_point(point_data, offset_point, dx, dy);
				Point pt_baseline = ret_value.Item1;
				Point pt_ = ret_value.Item2;
				pt_baseline.X = x;
				pt_.X = x;

				Pen pen = null;
				Brush fill_brush = rise_brush;
				if (schemes == Color_Schemes.pure_value_Discretization)
				{
					pen = rise_pen;
					// The baseline lies above the value point, meaning the column extends
					// downward, and then the fall pen is used.
					if (ret_value.Item1.Y < ret_value.Item2.Y)
					{
						pen = fall_pen;
					}
				}
				else if ((schemes == Color_Schemes.Default) || (schemes == Color_Schemes.pure_value))
				{
					pen = rise_pen;
					if (ret_value.Item1.Y < ret_value.Item2.Y)
					{
						pen = QuickPens.DataFall;
					}
					if (!double.IsNaN(point_data.close_price) && !double.IsNaN(point_data.open_price))
					{
						// Open and close within 0.00001 count as equal. The fill then depends on
						// the previous close, which starts at 0, so a flat first column with a
						// positive close gets rise_brush. last_close_price only updates when both
						// prices are present.
						if (((point_data.close_price - point_data.open_price) < 0.00001) && ((point_data.close_price - point_data.open_price) > -0.00001))
						{
							fill_brush = (point_data.close_price > last_close_price) ? rise_brush : fall_brush;
						}
						else if (point_data.close_price > point_data.open_price)
						{
							fill_brush = rise_brush;
						}
						else
						{
							fill_brush = fall_brush;
						}
						last_close_price = point_data.close_price;
					}
					else
					{
						fill_brush = rise_brush;
					}

					// A falling fill always switches to fall_pen, overriding the direction-based
					// pen chosen above.
					if (fill_brush == fall_brush)
					{
						pen = fall_pen;
					}
				}
				else
				{
					// Other schemes draw with a one-unit pen of the given colour and fill with
					// rise_brush.
					pen = new Pen(new SolidColorBrush(color), 1);
				}
				if (is_little_column)
				{
					pt_baseline.X -= 1;
					pt_.X -= 1;
					dc.DrawLine(pen, Misc.fix_point(pt_baseline), Misc.fix_point(pt_));
					draw_count++;
				}
				else
				{
					// Rect normalises its corners, so the column spans from x - w/2 - 0.5 to x +
					// w/2 - 1.5. For w = 5 that is x - 3 to x + 1, which is 4 units wide.
					pt_.X -= (stick_width / 2) + 0.5;
					pt_baseline.X += (stick_width / 2) - 1.5;
					dc.DrawRectangle(fill_brush, pen, new Rect(pt_, pt_baseline));
					draw_count++;
				}
			}
		}

		#endregion

		#region "macd底部副图专项"
		/// <summary>
		/// Plain axis mapping with no clamping. x is -1 when the date is not on the x axis.
		/// </summary>
		public Point polyline_point_to_drawing_point(macd_ding_beili_point ppt, Point offset_point, double width, double height)
		{
			int index = parent_canvas.axis_x.value_to_index(ppt.date_time);
			double x = index * (stick_width + stick_interval) + parent_canvas.default_margin_x + offset_point.X;
			if (index == -1)
			{
				x = -1;
			}
			double y = height * (1 - parent_canvas.axis_y.value_to_ratio(ppt.value, double.NaN)) + offset_point.Y;
			return new Point(x, y);
		}
		#endregion

		#endregion

		#region "Attribute"
        /// <summary>
        /// The default width of 5 plus the interval of 2 gives a slot pitch of 7 units.
        /// </summary>
        private double m_stick_width = 5;
        public double stick_width
        {
			get => m_stick_width;
			set => m_stick_width = value;
		}

		private double m_stick_interval = 2;
        public double stick_interval
        {
			get => m_stick_interval;
			set => m_stick_interval = value;
		}

        #endregion
    }
}
