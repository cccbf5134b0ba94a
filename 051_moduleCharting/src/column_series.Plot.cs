/*
 * Renders a column-style chart series into its drawing context, turning each column_point's begin
 * and end values into vertical lines or rectangles placed on the parent canvas's axes. plot is the
 * entry point. It clears the output for null or empty data and draws only gridlines and axes for
 * non-column data. Otherwise it hands off by family to candle_plot, invest_plot or hlz_plot, or
 * draws thin lines itself. Pens and brushes are reloaded from the theme when a weak theme event
 * arrives, then replot redraws. get_move_next_point and move_mouse_offset read the main series'
 * points to move the crosshair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.Sdk;

namespace Module.Charting
{
	public class column_series : BaseSeries, System.Windows.IWeakEventListener
	{
		/// <summary>
		/// These pens are static, so a theme refresh in any instance changes the colours every
		/// column_series draws with.
		/// </summary>
		static Pen rise_pen = QuickPens.DataRise;
		static Pen fall_pen = QuickPens.DataFallCandle;
		public static Pen high_pen = QuickPens.DataRise;
		public static Pen low_pen = QuickPens.DataFall;
		public static Pen plain_pen = QuickPens.DataWhite;
		/// <summary>
		/// When true, plot colours a changed line by the sign of close_price instead of by
		/// comparing it with the previous drawn close.
		/// </summary>
		public bool is_zero_mode = false;
		/// <summary>
		/// In column_candle mode each bar becomes a line shifted one pixel left, and the rectangle
		/// and dashed-overlay steps are skipped.
		/// </summary>
		public bool is_little_column = false;

		private bool isDrawCapitalWareHouseColumn= false;//是否画资金净流入流出柱状图

		public bool IsDrawCapitalWareHouseColumn
		{
			get { return isDrawCapitalWareHouseColumn; }
			set { isDrawCapitalWareHouseColumn = value; }
		}

		bool _is_draw_vr_volume = true;
		public bool is_draw_vr_volume
		{
			set
			{
				_is_draw_vr_volume = value;
			}
			get
			{
				return _is_draw_vr_volume;
			}
		}

		public DateTime volume_last_time;

		Period _candle_period = Periods.day;
		public Period volume_candle_period
		{
			get
			{
				return _candle_period;
			}
			set
			{
				_candle_period = value;
			}
		}

		/// <summary>
		/// Rising candle columns are filled with QuickBrushes.ModuleBackground rather than with a
		/// rise colour.
		/// </summary>
		private Brush rise_brush = QuickBrushes.ModuleBackground;
		private Brush fall_brush = QuickBrushes.DataCandleFall;
		private Brush datasecurityname_brush = QuickBrushes.DataSecurityName;

		public column_series()
		{
			// Registers as a weak-event listener for the current theme, so theme changes arrive
			// through ReceiveWeakEvent.
			ThemeColorEventMananger.AddListener(Theme.current, this);
		}

		void HandleColorProfileChanged(object sender, EventArgs e)
		{
			rise_pen = QuickPens.DataRise;
			rise_brush = QuickBrushes.ModuleBackground;
			fall_pen = QuickPens.DataFallCandle;
			fall_brush = QuickBrushes.DataCandleFall;
			high_pen = QuickPens.DataRise;
			low_pen = QuickPens.DataFall;
			plain_pen = QuickPens.DataWhite;
			datasecurityname_brush = QuickBrushes.DataSecurityName;
			replot();
		}

		/// <summary>
		/// Reloads every pen and brush from the theme, then redraws. Returning true reports the
		/// event as handled to the weak event manager.
		/// </summary>
		bool System.Windows.IWeakEventListener.ReceiveWeakEvent(Type managerType, object source, EventArgs e)
		{
			rise_pen = QuickPens.DataRise;
			rise_brush = QuickBrushes.ModuleBackground;
			fall_pen = QuickPens.DataFallCandle;
			fall_brush = QuickBrushes.DataCandleFall;
			high_pen = QuickPens.DataRise;
			low_pen = QuickPens.DataFall;
			plain_pen = QuickPens.DataWhite;
			datasecurityname_brush = QuickBrushes.DataSecurityName;
			replot();
			return true;
		}
		
		/// <summary>
		/// Item1 is at begin_value and Item2 at end_value, both sharing one x. The y ratio is
		/// inverted because screen y grows downward, e.g. a ratio of 0.25 with height 200 and
		/// offset 10 gives y = 200 * 0.75 + 10 = 160.
		/// </summary>
		public Tuple<Point, Point> column_point_to_drawing_point(column_point ppt, Point offset_point, double width, double height)
		{
			double dx = width * parent_canvas.axis_x.value_to_ratio(ppt.date_time) + offset_point.X;
			double dy2 = height * (1.0 - parent_canvas.axis_y.value_to_ratio(ppt.begin_value, double.NaN)) + offset_point.Y;
			double dy = height * (1.0 - parent_canvas.axis_y.value_to_ratio(ppt.end_value, double.NaN)) + offset_point.Y;

			Point p1 = new Point(dx, dy2);
			Point p2 = new Point(dx, dy);

			return new Tuple<Point, Point>(p1, p2);
		}

		/// <summary>
		/// Locates date_time's index with TimeIndexSearch, then moves from it. offest -1 or 1 steps
		/// one point, -1000 and 1000 jump to the first and last point, and any other value goes to
		/// index 0. The result is clamped, so index 0 with offest -1 stays at 0. value receives the
		/// chosen point's end_value.
		/// </summary>
		public override Point get_move_next_point(int offest, DateTime date_time, ref double value)
		{
			List<column_point> points = (parent_canvas.main_series.series_data as column_series_data).points;

			List<date_to_value_point> new_points = new List<date_to_value_point>();
			foreach (column_point pt in points)
				new_points.Add(new date_to_value_point(pt.date_time, pt.end_value));

			int index = TimeIndexSearch(new_points, 0, new_points.Count - 1, date_time);

			int move_index = 0;

			if (offest == -1)
			{
				move_index = index - 1;
			}
			else if (offest == 1)
			{
				move_index = index + 1;
			}
			else if (offest == -1000)
			{
				move_index = 0;
			}
			else if (offest == 1000)
			{
				move_index = new_points.Count - 1;
			}

			if (move_index < 0)
				move_index = 0;
			if (move_index > new_points.Count - 1)
				move_index = new_points.Count - 1;

			Point rp = new Point(0.0, 0.0);

			// With no points, the origin is returned and value is left unchanged; by this point
			// the clamp would have set move_index to -1.
			if (new_points.Count == 0)
			{
				return rp;
			}

			// Trend families place the crosshair by time against the full point count. Other
			// families place it by column index using stick width and interval.
			if (parent_canvas.main_series.family == chart_family.trend || parent_canvas.main_series.family == chart_family.bettor_trend)
			{
				rp = point_to_trend_crosee_line_drawing_point(new_points.Count - 1, new_points[move_index].value, new_points[move_index].date);
				value = new_points[move_index].value;
			}
			else
			{
				rp = point_to_candle_crosee_line_drawing_point(move_index, points[move_index].end_value, (parent_canvas.main_series.series_data as column_series_data).stick_width, (parent_canvas.main_series.series_data as column_series_data).stick_interval);
				value = points[move_index].end_value;
			}

			return rp;
		}

		/// <summary>
		/// Rebuilds date/value pairs from the main series and passes them to the crosshair mover
		/// for its family. bettor_trend gets zero stick sizes.
		/// </summary>
		public override int move_mouse_offset(int offset, bool is_mouse_over, DateTime date_time)
		{
			List<column_point> points = (parent_canvas.main_series.series_data as column_series_data).points;

			List<date_to_value_point> new_points = new List<date_to_value_point>();
			foreach (column_point pt in points)
				new_points.Add(new date_to_value_point(pt.date_time, pt.end_value));

			if (parent_canvas.main_series.family == chart_family.trend)
			{
				return move_trend_series_crosee_line_with_offset(offset, new_points, (parent_canvas.main_series.series_data as column_series_data).stick_width, (parent_canvas.main_series.series_data as column_series_data).stick_interval, is_mouse_over, date_time);
			}
			else if (parent_canvas.main_series.family == chart_family.bettor_trend)
			{
				return move_trade_series_crosee_line_with_offset(offset, new_points, 0.0, 0.0, is_mouse_over, date_time);
			}

			return move_candle_series_crosee_line_with_offset(offset, new_points,
				(parent_canvas.main_series.series_data as column_series_data).stick_width,
				(parent_canvas.main_series.series_data as column_series_data).stick_interval, is_mouse_over, date_time);
		}

		/// <summary>
		/// Draws column_candle columns. user_gap thins dense data: when sticks are under one pixel
		/// and there are many spare slots, user_gap is (int)(1 / (width + interval)) * 2. For
		/// example, width 0.3 and interval 0.2 give 4, so only every fourth slot, or the point
		/// equal to highest, is drawn.
		/// </summary>
		private void candle_plot(ISeriesData series_data)
		{
			if (series_data == null || series_data.is_empty || !(series_data is column_series_data))
			{
				base.RenderOpen().Close();
				return;
			}

			Rect plotarea = parent_canvas.plot_area;
			Point left_top = plotarea.TopLeft;
			double width = plotarea.Width;
			double height = plotarea.Height;
			column_series_data ssd = series_data as column_series_data;

			int user_gap = 0;

			int total_count = parent_canvas.axis_x.get_count();
			// Caps the number of slots drawn, e.g. width 700 with 5 + 2 sticks allows 100.
			int actual_visible_count = (int)(width / (ssd.stick_width + ssd.stick_interval));

			if (total_count > 0)
			{
				if (ssd.stick_width < 1.0 && actual_visible_count > total_count + 100)
				{
					user_gap = (int)(((double)1 / (ssd.stick_width + ssd.stick_interval))) * 2;

				}
				else
				{
					// This user_gap is nonzero only when each point gets less than one pixel. For
					// example, 400 pixels for 1001 points gives p = 0.4 and a gap of 2 * 4 = 8.
					double p = parent_canvas.ActualWidth / (total_count - 1);
					user_gap = (int)(((double)1 / p)) * 4;
				}
			}

			DrawingContext drc = base.RenderOpen();

			// The x axis is filled from the points only when it is empty, so an existing axis is
			// kept.
			if (parent_canvas.axis_x.is_empty())
			{
				foreach (column_point pt in ssd.points)
				{
					parent_canvas.axis_x.add(pt.date_time);
				}
			}

			parent_canvas.plot_gridlines();
			parent_canvas.plot_axes();
			int draw_count = 0;
			double last_close_price = 0.0;

			left_top = parent_canvas.plot_area.TopLeft;
			double drawx = left_top.X;
			double highest = ssd.highest;
			double p1 = ((double)(ssd.stick_width));
			double m = drawx + p1 / 2.0;

			// NaN and thinned points still advance draw_count, so each point keeps its own
			// horizontal slot.
			foreach (column_point pt in ssd.points)
			{
				if (draw_count == actual_visible_count)
					break;

				if (double.IsNaN(pt.end_value))
				{
					draw_count++;
					continue;
				}
				if (user_gap > 0)
				{
					if (draw_count % user_gap == 0 || pt.end_value == highest)
					{
					}
					else
					{
						draw_count++;
						continue;
					}
				}

				// Slot 3 with 5 + 2 sticks, margin 0 and plot left 40 gives x = 3 * 7 + 0 + 40 +
				// 2.5 = 63.5.
				double x = draw_count * (ssd.stick_width + ssd.stick_interval) + parent_canvas.default_margin_x + m;

				Tuple<Point, Point> go = column_point_to_drawing_point(pt, left_top, width, height);
				Point p2 = go.Item1;
				Point point_to_display_value = go.Item2;

				p2.X = x;
				point_to_display_value.X = x;

				Pen p = high_pen;

				// high_pen is the default; low_pen is used when the begin point lies above the end
				// point on screen.
				if (go.Item1.Y < go.Item2.Y)
				{
					p = low_pen;
				}

				if (family == chart_family.column_candle)
				{
					Brush brush = rise_brush;
					// Colour comes from close versus open. When they differ by under 0.00001, the
					// close is compared with the last close seen instead. That starts at 0, so a
					// flat first bar with a positive close counts as rising.
					if (!double.IsNaN(pt.close_price) && !double.IsNaN(pt.open_price))
					{
						if ((pt.close_price - pt.open_price) < 0.00001 && (pt.close_price - pt.open_price) > -0.00001)
						{
							brush = (pt.close_price > last_close_price) ? rise_brush : fall_brush;
						}
						else
						{
							brush = (pt.close_price > pt.open_price) ? rise_brush : fall_brush;
						}

						last_close_price = pt.close_price;
					}

					if (brush == fall_brush)
						p = fall_pen;

					// Little columns are drawn as a single line and skip the rest of the candle
					// handling.
					if (is_little_column)
					{
						p2.X -= 1.0;
						point_to_display_value.X -= 1.0;
						drc.DrawLine(p, Misc.fix_point(p2), Misc.fix_point(point_to_display_value));
						draw_count++;
						continue;
					}

					// Widens the pair into a rectangle stick_width - 1 wide, e.g. stick width 5
					// spans from x - 3 to x + 1.
					point_to_display_value.X -= ssd.stick_width / 2.0 + 0.5;
					p2.X += ssd.stick_width / 2.0 - 1.5;

					// Only the last point gets the dashed outline. It also needs the day period,
					// is_show and _is_draw_vr_volume on, capital mode off, and a date equal to
					// today at midnight.
					if (ssd.points.IndexOf(pt) == ssd.points.Count - 1 && is_show && _is_draw_vr_volume && (volume_candle_period ==  Periods.day && !IsDrawCapitalWareHouseColumn))
					{
						DateTime time = DateTime.Now;
						DateTime month = new DateTime(time.Year, time.Month, time.Day);
						if (pt.date_time == month)
						{
							// The outline height scales end_value by 241 / Misc.OS.minutes, e.g.
							// end 100 with minutes 120 gives about 200.8. It is drawn only when
							// this differs from end_value by more than 0.00001.
							double value = pt.end_value * 241.0 / Misc.OS.minutes;

							Tuple<Point, Point> dfp = column_point_to_drawing_point(new column_point(pt.begin_value, value, pt.date_time, pt.open_price, pt.close_price), left_top, width, height);
							Point p3 = dfp.Item1;
							Point point_to_display_value_draw = dfp.Item2;

							p3.X = x;
							point_to_display_value_draw.X = x;

							point_to_display_value_draw.X -= ssd.stick_width / 2.0 + 0.5;
							p3.X += ssd.stick_width / 2.0 - 1.5;

							Pen p2_pen = new Pen(datasecurityname_brush, _line_width);
							DoubleCollection dashArray = new DoubleCollection();
							dashArray.Add(4);
							dashArray.Add(2);
							p2_pen.DashStyle = new DashStyle(dashArray, 0);
							if (Math.Abs(value - pt.end_value) > 0.00001)
							{
								drc.DrawRectangle(null, p2_pen, new Rect(point_to_display_value_draw, p3));
							}

						}
					}
					// Capital mode overrides colours with a fixed threshold: end_value below 50
					// uses the fall colours, otherwise rise. A value of exactly 100 moves the top
					// edge down one pixel, and a value of 0 draws nothing.
					if (IsDrawCapitalWareHouseColumn)
					{
						if (pt.end_value < 50)
						{
							brush = QuickBrushes.DataFall;
							p = QuickPens.DataFall;
						}
						else
						{
							brush = QuickBrushes.DataRise;
							p = QuickPens.DataRise;
						}
						if (pt.end_value.Equals(100))
						{
							point_to_display_value.Y = point_to_display_value.Y + 1;
						}
						if (!pt.end_value.Equals(0))
						{
							drc.DrawRectangle(brush, p, new Rect(point_to_display_value, p2));
						}
					}
					else
					{
						drc.DrawRectangle(brush, p, new Rect(point_to_display_value, p2));
					}

				}
				else
				{
					// Non-candle families draw one line from begin to end at the slot x.
					drc.DrawLine(p, Misc.fix_point(p2), Misc.fix_point(point_to_display_value));
				}

				draw_count++;
			}

			drc.Close();
		}

		/// <summary>
		/// Returns default(DateTime) when the main data is not column data, has no points, or
		/// reading it throws.
		/// </summary>
		public override DateTime GetLastTime()
		{
			try
			{
				if (parent_canvas.main_series.series_data is column_series_data)
				{
					List<column_point> temp = (parent_canvas.main_series.series_data as column_series_data).points;
					if (temp.Count > 0)
					{
						return temp.Last().date_time;
					}
				}
			}
			catch (Exception)
			{
				DateTime dt = default(DateTime);
				return dt;
			}
			DateTime d = default(DateTime);
			return d;
		}
		/// <summary>
		/// Sets stick width and interval each to (width - 10) / 18, so a stick plus its gap takes
		/// about a ninth of the plot width.
		/// </summary>
		private void invest_plot(ISeriesData series_data)
		{
			if (series_data == null || series_data.is_empty || !(series_data is column_series_data))
			{
				base.RenderOpen().Close();
				return;
			}
			Point left_top = parent_canvas.plot_area.TopLeft;
			double width = parent_canvas.plot_area.Width;
			double height = parent_canvas.plot_area.Height;
			column_series_data ssd = series_data as column_series_data;

			ssd.stick_width = (width - 10) / 18;
			ssd.stick_interval = (width - 10) / 18;

			DrawingContext drc = base.RenderOpen();

			// An empty x axis gets nine placeholder ticks, DateTime(0) to DateTime(8), and
			// whole-number labels.
			if (parent_canvas.axis_x.is_empty())
			{
				for (int i = 0; i < 9; i++)
				{
					DateTime dt = new DateTime(i);
					parent_canvas.axis_x.add(dt);
				}

				parent_canvas.axis_y.format_string = "F0";
			}
		   
			// Without y ranges, plotting stops before gridlines, axes or bars.
			if (parent_canvas.axis_y.ranges.Count == 0)
				return;

			parent_canvas.plot_gridlines();
			parent_canvas.plot_axes();
			int draw_count = 0;
			int actual_visible_count = (int)(width / (ssd.stick_width + ssd.stick_interval));

			double drawx = parent_canvas.plot_area.TopLeft.X;
			double p1 = ((double)ssd.stick_width);
			double m = drawx + p1 / 2.0;

			foreach (column_point pt in ssd.points)
			{
				if (draw_count == actual_visible_count)
					break;
				if (double.IsNaN(pt.end_value))
				{
					draw_count++;
					continue;
				}
				// Points whose begin and end are both zero are skipped but keep their slot.
				if (pt.begin_value == 0 && pt.end_value == 0)
				{
					draw_count++;
					continue;
				}

				double x = draw_count * (ssd.stick_width + ssd.stick_interval) + parent_canvas.default_margin_x + m;

				Tuple<Point, Point> go = column_point_to_drawing_point(pt, left_top, width, height);

				Point p2 = go.Item1;
				Point point_to_display_value = go.Item2;

				p2.X = x;
				// The rectangle runs one stick_width to the right of x, rather than being centred
				// as in candle_plot.
				point_to_display_value.X = x + ssd.stick_width;

				Rect rr = new Rect(Misc.fix_point(p2), Misc.fix_point(point_to_display_value));
				// Colour depends only on slot position: slots 0 to 3 use the fall colour, slot 4
				// orange, and later slots the rise colour.
				if (draw_count < 4)
				{
					drc.DrawRectangle(QuickBrushes.DataFall, low_pen, rr);
				}
				else if (draw_count == 4)
				{
					drc.DrawRectangle(Brushes.Orange, new Pen(Brushes.Orange, 1), rr);
				}
				else
				{
					drc.DrawRectangle(QuickBrushes.DataRise, high_pen, rr);
				}

				FormattedText ft_text = Misc.make_formatted_text(pt.end_value.ToString(), QuickBrushes.DataAxisLabel, Constants.LabelFontSize);
				// Centres the label using 7 pixels per digit, with digits = (int)log10 + 1. For
				// example, 1234 gives 4 digits and a 14-pixel left shift. The label sits 15 pixels
				// above the bar top.
				int txt_width = (int)Math.Log10(pt.end_value);
				int xx = (txt_width + 1) * 7;

				Point loca = new Point(rr.Left + rr.Width / 2 - xx / 2, rr.Top - 15);

				drc.DrawText(ft_text, loca);

				draw_count++;
			}
			drc.Close();
		}

		/// <summary>
		/// Does nothing while the canvas is hidden. For non-column data it only fills an empty axis
		/// from main_column_series_data points, then draws gridlines and axes.
		/// </summary>
		public override void plot(ISeriesData series_data)
		{
			if (!parent_canvas.IsVisible)
				return;

			if (series_data == null || series_data.is_empty)
			{
				base.RenderOpen().Close();
				return;
			}
			if (!(series_data is column_series_data))
			{
				if (parent_canvas.axis_x.is_empty())
				{
					if (series_data is main_column_series_data)
					{
						foreach (main_column_point pt in ((main_column_series_data)series_data).points)
						{
							parent_canvas.axis_x.add(pt.date_time);
						}
					}
				}
				DrawingContext drc_test = base.RenderOpen();
				parent_canvas.plot_gridlines();
				parent_canvas.plot_axes();
				drc_test.Close();
				return;
			}

			Point left_top1 = parent_canvas.plot_area.TopLeft;
			double width1 = parent_canvas.plot_area.Width;
			double height1 = parent_canvas.plot_area.Height;

			// Three families have their own renderers; all others fall through to the thin-line
			// drawing below.
			if (family == chart_family.column_candle)
			{
				candle_plot(series_data);
				return;
			}
			else if (family == chart_family.invest)
			{
				invest_plot(series_data);
				return;
			}
			else if (family == chart_family.volume_cur)
			{
				hlz_plot(series_data);
				return;
			}
			column_series_data ssd = series_data as column_series_data;

			int user_gap = 0;

			// Here user_gap is (int)(1 / pixels per point) with no multiplier, e.g. 0.25 pixels
			// per point keeps every fourth point.
			if (parent_canvas.axis_x.get_count() > 0)
			{
				double p = parent_canvas.ActualWidth / (parent_canvas.axis_x.get_count() - 1);
				user_gap = (int)(((double)1 / p));
			}

			if (family == chart_family.bettor_trend)
				user_gap = 0;

			int draw_count = 0;

			DrawingContext drc = base.RenderOpen();
			parent_canvas.plot_gridlines();
			parent_canvas.plot_axes();

			column_point last = null;

			// These lines are placed by each point's own time ratio, not by slot, and only points
			// with a close_price are drawn.
			foreach (column_point pt in ssd.points)
			{
				if (user_gap > 0)
				{
					if ((draw_count % user_gap) != 0)
					{
						draw_count++;
						continue;
					}
				}

				draw_count++;

				Tuple<Point, Point> go = column_point_to_drawing_point(pt, left_top1, width1, height1);

				Pen p = high_pen;

				if (go.Item1.Y < go.Item2.Y)
				{
					p = low_pen;
				}

				// The line is plain for the first drawn point or when the close equals the
				// previous drawn close. Otherwise it is rise or fall against that close, or, in
				// zero mode, rise_pen for a positive close and low_pen for the rest.
				if (!double.IsNaN(pt.close_price))
				{
					p = plain_pen;
					if (!(last == null))
					{
						if ((last.close_price - pt.close_price > 0.00001) || (last.close_price - pt.close_price < -0.00001))
						{
							if (is_zero_mode)
							{
								if (pt.close_price > 0)
								{
									p = rise_pen;
								}
								else
								{
									p = low_pen;
								}
							}
							else if (pt.close_price > last.close_price)
							{
								p = rise_pen;
							}
							else
							{
								p = fall_pen;
							}
						}
					}
					last = pt;
					drc.DrawLine(p, Misc.fix_point(go.Item1), Misc.fix_point(go.Item2));
				}
			}

			drc.Close();
		}

		/// <summary>
		/// Draws volume_cur data as lines at each point's time position, using rise_pen for a
		/// positive close_price and low_pen otherwise, including NaN.
		/// </summary>
		public void hlz_plot(ISeriesData series_data)
		{
			if (!parent_canvas.IsVisible)
				return;

			if (series_data == null || series_data.is_empty || !(series_data is column_series_data))
			{
				base.RenderOpen().Close();
				return;
			}
			Point left_top = parent_canvas.plot_area.TopLeft;
			double width = parent_canvas.plot_area.Width;
			double height = parent_canvas.plot_area.Height;
			column_series_data ssd = series_data as column_series_data;
			DrawingContext drc = base.RenderOpen();
			foreach (column_point pt in ssd.points)
			{
				Tuple<Point, Point> go = column_point_to_drawing_point(pt, left_top, width, height);


				Pen p = high_pen;

				if (go.Item1.Y < go.Item2.Y)
				{
					p = low_pen;
				}
				p = plain_pen;

				if (pt.close_price > 0)
				{
					p = rise_pen;
				}
				else
				{
					p = low_pen;
				}
				drc.DrawLine(p, Misc.fix_point(go.Item1), Misc.fix_point(go.Item2));
			}
			drc.Close();
		}
	}
}
