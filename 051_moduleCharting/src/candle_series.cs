/*
 * Draws a candlestick series into a drawing context. plot fills the x axis from the point dates
 * when it is empty, works out how many bars fit and a merge factor, and optionally marks price
 * gaps through draw_gap. It then walks the points and hands each bar, or a folded run, to
 * draw_point, which also labels the series' highest and lowest prices. Every y position comes from
 * axis_y.value_to_ratio against a start price: open_price, or the first point's open when that
 * field is NaN. The pen and brush fields are reset from the theme on a theme event before
 * replotting. The crosshair helpers rebuild a date-to-close list from the main series' points.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;
using Weldalio.Sdk;

namespace Module.Charting
{
	/// <summary>
	/// K线Y轴值为[最低价,最高价]
	/// </summary>
	public class candle_series : BaseSeries, IWeakEventListener
	{
		/// <summary>
		/// When true, theme changes leave the colour fields as they are, and draw_point fills
		/// rising bodies with the module brush instead of rise_brush.
		/// </summary>
		public bool is_over_lap_series = false;

		/// <summary>
		/// 涨的时候画笔
		/// </summary>
		public Pen rise_pen = QuickPens.DataRise;
		/// <summary>
		/// 主题背景色
		/// </summary>
		public Brush rise_brush = QuickBrushes.ModuleBackground;
		/// <summary>
		/// 跌的时候画笔
		/// </summary>
		public Pen fall_pen = QuickPens.DataFallCandle;
		/// <summary>
		/// 跌的时候画刷
		/// </summary>
		public Brush fall_brush = QuickBrushes.DataCandleFall;
		/// <summary>
		/// 是否展开线(日K或者周K调整)
		/// </summary>
		public bool show_cap = true;

		/// <summary>
		/// 开放价初始值
		/// </summary>
		public double open_price = Double.NaN;

		/// <summary>
		/// Registering with the theme manager for Theme.current routes theme colour changes to
		/// ReceiveWeakEvent.
		/// </summary>
		public candle_series()
		{
			ThemeColorEventMananger.AddListener(Theme.current, this);
		}

		/// <summary>
		/// Reloads the four colour fields from the current theme and replots. True is returned in
		/// both branches, so the event counts as handled even for an overlay series, which keeps
		/// its colours.
		/// </summary>
		bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object source, EventArgs e)
		{
			if (is_over_lap_series)
				return true;
			rise_pen = QuickPens.DataRise;
			rise_brush = QuickBrushes.ModuleBackground;
			fall_pen = QuickPens.DataFallCandle;
			fall_brush = QuickBrushes.DataCandleFall;

			replot();
			return true;
		}

		/// <summary>
		/// Same reset as the weak-event handler: overlay series return early, and the others reload
		/// the theme pens and brushes and replot.
		/// </summary>
		private void MiniHandleColorProfileChanged(object sender, EventArgs e)
		{
			if (is_over_lap_series)
				return;
			rise_pen = QuickPens.DataRise;
			rise_brush = QuickBrushes.ModuleBackground;
			fall_pen = QuickPens.DataFallCandle;
			fall_brush = QuickBrushes.DataCandleFall;

			replot();
		}

		private void HandleColorProfileChanged(object sender, EventArgs e)
		{
			if (is_over_lap_series)
				return;
			rise_pen = QuickPens.DataRise;
			rise_brush = QuickBrushes.ModuleBackground;
			fall_pen = QuickPens.DataFallCandle;
			fall_brush = QuickBrushes.DataCandleFall;

			replot();
		}

		public override void plot(ISeriesData series_data)
		{
			// While the canvas is hidden, no drawing context is opened, so the current drawing is
			// not replaced.
			if (!parent_canvas.IsVisible)
				return;

			// A missing or empty series opens and closes a context with nothing in it, which
			// replaces the previous drawing with an empty one.
			if (series_data == null || series_data.is_empty)
			{
				var dc_empty = RenderOpen();
				dc_empty.Close();
				return;
			}
			var offset_point       = parent_canvas.plot_area.TopLeft;
			var dx                 = parent_canvas.plot_area.Width;
			var dy                 = parent_canvas.plot_area.Height;
			// The data must be a candle_series_data; any other type gives null here.
			var current_series_data = series_data as candle_series_data;
			var merge_count        = 0;

			// Dates are added only to an empty axis, so an axis already filled is reused as it is.
			if (parent_canvas.axis_x.is_empty())
			{
				foreach (var point in current_series_data.points)
				{
					parent_canvas.axis_x.add(point.date_time);
				}
			}
			int count      = parent_canvas.axis_x.get_count();
			// Number of slots that fit the plot width, e.g. width 700 with stick 5 and interval 2
			// gives 700 / 7 = 100 slots; the loop stops at this slot index.
			int drawCount  = (int)(dx / (current_series_data.stick_width + current_series_data.stick_interval));
			if (count > 0)
			{
				// For sub-pixel sticks with far more slots than axis points, the merge factor is 2
				// / slot pitch, e.g. 0.3 + 0.2 gives 4. Otherwise it is 4 / pixels per axis point:
				// 800 px over 401 points gives w = 2 and merge_count 2. Wider spacing gives 0, and
				// a single point gives w = infinity and merge_count 0; both mean no merging.
				if (current_series_data.stick_width < 1 && drawCount > count + 100)
				{
					merge_count = (int)((1 / (current_series_data.stick_width + current_series_data.stick_interval)) * 2);
				}
				else
				{
					double w = (parent_canvas.ActualWidth / (count - 1));
					merge_count = (int)((1 / w) * 4);
				}
			}

			// Extremes over all points; draw_point compares each bar's high and low with them to
			// decide where the labels go.
			var highest        = current_series_data.highest;//最高
			var lowest         = current_series_data.lowest;//最低
			var is_has_draw_highest_price = false;
			var is_has_draw_lowest_price  = false;

			// Gridlines and axes are plotted before this series opens its own context.
			parent_canvas.plot_gridlines();
			parent_canvas.plot_axes();

			var dc                    = RenderOpen();
			int i = 0;
			candle_point merge_high_point = null;
			candle_point merge_low_point  = null;
			int merge_high_i = 0;
			int merge_low_i  = 0;
			// Gaps are drawn before the bars, so bars paint over the gap rectangles.
			if (show_cap && candle_cap.is_show_cap != "false")
			{
				draw_gap(current_series_data, dc, dy, dx, offset_point);
			}
			candle_point mergePoint = null;
			foreach (var point_data in current_series_data.points)
			{

				// A NaN close still takes a slot, keeping later bars aligned with their axis
				// positions.
				if (Double.IsNaN(point_data.close))
				{
					i++;
					continue;
				}
				if (i >= drawCount)
				{
					break;
				}

				// Points whose slot is not a multiple of merge_count are folded into one bar. The
				// folded bar is a copy of the run's first point widened to the run's high and low,
				// so the stored points keep their own prices.
				if (merge_count > 0 && i % merge_count != 0)
				{
					// 碰到非最后一个点，而且是多个点压缩的。
					i++;
					if (mergePoint == null)
					{
						mergePoint = new candle_point(point_data.date_time, point_data.high, point_data.low, point_data.open, point_data.close);
					}
					else
					{
						if (point_data.high > mergePoint.high)
						{
							mergePoint.high = point_data.high;
						}
						if (point_data.low < mergePoint.low)
						{
							mergePoint.low = point_data.low;
						}
					}
					// The point holding the overall high is remembered with its slot (i - 1,
					// because i was already advanced) so it can be redrawn after the loop. Setting
					// the flag stops draw_point from labelling the merged bar, which carries the
					// same high.
					if (merge_high_point == null && highest == point_data.high)
					{
						merge_high_point = point_data;
						merge_high_i = i - 1;
						is_has_draw_highest_price = true;
					}
					if (merge_low_point == null && lowest == point_data.low)
					{
						merge_low_point = point_data;
						merge_low_i = i - 1;
						is_has_draw_lowest_price = true;
					}
				}
				else
				{
					// A pending merged bar is drawn at the same slot as the point that ends its
					// run. With merge_count 4, slot 0 is drawn, slots 1–3 fold into one bar, and
					// slot 4 draws that bar and then point 4.
					if (mergePoint != null)
					{
						// The ref flags are shared across calls, so once an extreme is labelled,
						// later bars with the same price skip the label.
						draw_point(i, mergePoint, current_series_data, dc, offset_point, dx, dy, ref is_has_draw_highest_price, highest, ref is_has_draw_lowest_price, lowest);
						mergePoint = null;
					}
					draw_point(i, point_data, current_series_data, dc, offset_point, dx, dy, ref is_has_draw_highest_price, highest, ref is_has_draw_lowest_price, lowest);
					i++;
				}

			}
			// Extremes hidden inside merged bars are drawn again at their own slots, with the
			// trailing flags forcing the label.
			if (merge_high_point != null)
			{
				draw_point(merge_high_i, merge_high_point, current_series_data, dc, offset_point, dx, dy, ref is_has_draw_highest_price, highest, ref is_has_draw_lowest_price, lowest, true, false);
			}
			if (merge_low_point != null)
			{
				draw_point(merge_low_i, merge_low_point, current_series_data, dc, offset_point, dx, dy, ref is_has_draw_highest_price, highest, ref is_has_draw_lowest_price, lowest, false, true);
			}
			dc.Close();
		}
        
		/// <summary>
		/// 绘制跳空缺口
		/// </summary>
		private void draw_gap(candle_series_data series_data, DrawingContext dc, double dy, double dx, Point offset_point)
		{
			// The is_show_cap setting maps "true" through "five_cap" to the most gaps marked, 1 to
			// 5; any other value draws nothing.
			var width = 0;
			if (candle_cap.is_show_cap == "true")
			{
				width = 1;
			}
			if (candle_cap.is_show_cap == "two_cap")
			{
				width = 2;
			}
			if (candle_cap.is_show_cap == "three_cap")
			{
				width = 3;
			}
			if (candle_cap.is_show_cap == "four_cap")
			{
				width = 4;
			}
			if (candle_cap.is_show_cap == "five_cap")
			{
				width = 5;
			}
			if (width == 0)
			{
				return;
			}
			// Walks from the newest point to the oldest, keeping the max high and min low of the
			// points to the right. A point whose range lies wholly above or below that span marks
			// a gap. For example, if later points span 10–12 and point i has low 13, a 12–13 band
			// is drawn.
			var max_high = Double.MinValue;
			var min_low  = Double.MaxValue;
			double current_high = 0.000;
			double current_low = 0.000;
			var position = new Point();
			var text = Misc.make_formatted_text("", QuickBrushes.DataAxisLabel, Constants.LabelFontSize);
			var stickWidth  = series_data.stick_width;
			var halfStickW = stickWidth / 2;
			int circle = 0;
			// Same start price as draw_point, so gap bands line up with the bars.
			var start_price = double.IsNaN(open_price) ? series_data.points[0].open : open_price;
			for (int i = series_data.points.Count - 1; i >= 0; i--)
			{
				if (i == series_data.points.Count - 1)
				{
					max_high = Math.Max(series_data.points[i].high, max_high);
					min_low  = Math.Min(series_data.points[i].low, min_low);
					continue;
				}
				current_high = series_data.points[i].high;
				current_low = series_data.points[i].low;
				if (current_low > max_high || current_high < min_low)
				{
					// The band starts at the middle of slot i + 1, the newer bar next to the gap,
					// and runs to the right edge of the plot area.
					var x = ((i + 1) * (series_data.stick_width + series_data.stick_interval)) + parent_canvas.default_margin_x + halfStickW;
					double y1 = 0, y2 = 0;
					var end_x = parent_canvas.plot_area.TopRight.X - parent_canvas.plot_margin_x - parent_canvas.default_margin_x;
					if (current_low > max_high)
					{
						// y1 is the gap edge nearer the older point; the label sits above y1 for
						// an upward gap and below it for a downward one.
						y1 = dy * (1 - parent_canvas.axis_y.value_to_ratio(current_low, start_price));
						y2 = dy * (1 - parent_canvas.axis_y.value_to_ratio(max_high, start_price));
						text = Misc.make_formatted_text(max_high.ToString(parent_canvas.axis_y.format_string) + "-" + current_low.ToString(parent_canvas.axis_y.format_string), QuickBrushes.DataAxisLabel, Constants.LabelFontSize);
						position = new Point(Misc.fix_position_value(x) + offset_point.X + 1 + stickWidth / 2, Misc.fix_delta_value(y1) + offset_point.Y - text.Height);
					}
					else if (current_high < min_low)
					{
						y1 = dy * (1 - parent_canvas.axis_y.value_to_ratio(current_high, start_price));
						y2 = dy * (1 - parent_canvas.axis_y.value_to_ratio(min_low, start_price));
						text = Misc.make_formatted_text(current_high.ToString(parent_canvas.axis_y.format_string) + "-" + min_low.ToString(parent_canvas.axis_y.format_string), QuickBrushes.DataAxisLabel, Constants.LabelFontSize);
						position = new Point(Misc.fix_position_value(x) + offset_point.X + 1 + stickWidth / 2, Misc.fix_delta_value(y1) + offset_point.Y);
					}
					var point1 = new Point(Misc.fix_position_value(x) + offset_point.X, Misc.fix_delta_yvalue(y1) + offset_point.Y);
					var point2 = new Point(Misc.fix_position_value(end_x) + offset_point.X, Misc.fix_delta_yvalue(y2) + offset_point.Y);
					var rect = new Rect(point1, point2);
					dc.DrawRectangle(Theme.ResourceBrush("show_cap"), QuickPens.ShowCap, rect);
					// A label that runs past the right edge keeps only the share of characters
					// that fits: 30 px left of a 60 px, 10-character label gives Floor(0.5 × 10) =
					// 5 characters.
					if (position.X + text.Width > Misc.fix_position_value(end_x) + offset_point.X)
					{
						var bet = Math.Floor((Math.Abs(Misc.fix_position_value(end_x) + offset_point.X - position.X) / text.Width) * text.Text.Length);
						text = Misc.make_formatted_text(text.Text.Substring(0, (int)bet > text.Text.Length ? text.Text.Length : (int)bet), QuickBrushes.DataAxisLabel, Constants.LabelFontSize);
						dc.DrawText(text, position);
					}
					else
					{
						dc.DrawText(text, position);
					}
					circle++;
					// Only the crossed bound moves, to the gapped point's far edge, so an older
					// gap on the same side is measured against this point.
					if (current_low > max_high)
					{
						max_high = current_high;
					}
					else if (current_high < min_low)
					{
						min_low = current_low;
					}
					// Stops once the configured number of gaps has been drawn.
					if (circle == width)
					{
						return;
					}
				}
				else
				{
					max_high = Math.Max(series_data.points[i].high, max_high);
					min_low  = Math.Min(series_data.points[i].low, min_low);
				}
			}
		}
		/// <summary>
		/// Draws one bar at slot i: a wick from high to low, then a body between open and close, or
		/// a flat line when the body is under about a pixel tall. It labels the highest or lowest
		/// price when the bar holds it and the shared flag is still clear, or when a trailing flag
		/// forces the label.
		/// </summary>
		public void draw_point(int i, candle_point point_data,
							   candle_series_data current_series_data,
							   DrawingContext dc, Point offset_point, double dx, double dy,
							   ref bool is_has_draw_highest,
							   double highest,
							   ref bool is_has_draw_lowest,
							   double lowest,
							   bool is_need_replot_higest = false,
							   bool is_need_replot_lowest = false)
		{
			var start_price = double.IsNaN(open_price) ? current_series_data.points[0].open : open_price;
			// With no usable start price nothing is drawn, since every y position depends on it.
			if (Double.IsNaN(start_price)) return;
			var drawer_size = current_series_data.stick_width; // 占位宽度
			var yScalar = parent_canvas.axis_y;

			// draw stock
			var value  = i;
			// Slot index times pitch plus margin, e.g. slot 3, stick 5, interval 2, margin 10
			// gives x = 31.
			var x      = value * (current_series_data.stick_width + current_series_data.stick_interval) + parent_canvas.default_margin_x;
			var isWave = point_data.close > point_data.open;
			// A flat bar takes its colour from the previous point's close, or from pre_close at
			// slot 0; it counts as rising when the open is above that close.
			if (point_data.close == point_data.open && i > 0)
			{
				// 平盘，看昨收
				isWave = current_series_data.points[i - 1].close < point_data.open;
			}
			else if (point_data.close == point_data.open && i == 0)
			{
				// 平盘，看前收盘价
				isWave = point_data.close > current_series_data.pre_close;
			}
			var penLine   = isWave ? rise_pen : fall_pen;
			var brushRect = isWave ? rise_brush : fall_brush;

			var top    = double.NaN;
			var bottom = double.NaN;

			// Pixel y grows downward, so top is the y of the higher of open and close, and bottom
			// is the body height in pixels below it.
			if (isWave)
			{
				top       = dy * (1.0 - yScalar.value_to_ratio(point_data.close, start_price));
				bottom    = dy * (1.0 - yScalar.value_to_ratio(point_data.open, start_price)) - top;
			}
			else
			{
				top       = dy * (1.0 - yScalar.value_to_ratio(point_data.open, start_price));
				bottom    = dy * (1.0 - yScalar.value_to_ratio(point_data.close, start_price)) - top;
			}


			// Wick centre, e.g. stick 5 gives x + 2; the wick is drawn half a pixel left of it.
			var middle = x + (drawer_size - 1) / 2;

			var delta_high = dy * (1.0 - yScalar.value_to_ratio(point_data.high, start_price));
			var x2 = middle;
			var delta_low = dy * (1.0 - yScalar.value_to_ratio(point_data.low, start_price));

			if (point_data.high == point_data.low)
			{
				dc.DrawLine(penLine, new Point(middle - 0.5 + offset_point.X, Misc.fix_delta_yvalue(delta_high) + offset_point.Y), new Point(x2 - 0.5 + offset_point.X, Misc.fix_delta_yvalue(delta_low) + offset_point.Y));
			}
			else
			{
				dc.DrawLine(penLine, new Point(middle - 0.5 + offset_point.X, Misc.fix_delta_yvalue(delta_high) + offset_point.Y), new Point(x2 - 0.5 + offset_point.X, Misc.fix_delta_yvalue(delta_low) + offset_point.Y));
			}


			// The body is drawn as a rectangle only when it is taller than about one pixel.
			if (bottom > 1.001)
			{
				if (is_over_lap_series && isWave)
				{
					var overLapBrush = Theme.ResourceBrush("Brush.Module");
					var point1 = new Point(x + offset_point.X - 0.5, Misc.fix_position_value(top) + offset_point.Y);
					var point2 = new Point(x + offset_point.X - 0.5 + Misc.fix_delta_value(drawer_size), Misc.fix_position_value(top + bottom) + offset_point.Y);
					dc.DrawRectangle(overLapBrush, penLine, new Rect(point1, point2));
				}
				else
				{
					var point1 = new Point(x + offset_point.X - 0.5, Misc.fix_position_value(top) + offset_point.Y);
					var point2 = new Point(x + offset_point.X - 0.5 + Misc.fix_delta_value(drawer_size), Misc.fix_position_value(top + bottom) + offset_point.Y);
					dc.DrawRectangle(brushRect, penLine, new Rect(point1, point2));
				}
			}
			else //当开盘价等于收盘价 画线
			{
				var point1 = new Point(Misc.fix_delta_value(x) + offset_point.X, top + offset_point.Y);
				var point2 = new Point(Misc.fix_delta_value(x) + offset_point.X + Misc.fix_position_value(drawer_size), top + offset_point.Y);
				// A guideline set half a pixel either side of the line snaps it to the pixel grid,
				// so the flat line stays one crisp pixel thick.
				var guidelineThicknessOffset = 1.0 / 2;
				dc.PushGuidelineSet(new GuidelineSet(null, new double[] { point2.Y - guidelineThicknessOffset, point2.Y + guidelineThicknessOffset }));
				dc.DrawLine(penLine, point1, point2);
				dc.Pop();
			}

			// draw highest price if necessary
			if ((!is_has_draw_highest || is_need_replot_higest) && highest == point_data.high)
			{
				// if current highest price, draw in right of highest price pos
				if (dx >= Misc.fix_position_value(middle) + 1 + 60)
				{
					var text = Misc.make_formatted_text("←" + highest.ToString(this.parent_canvas.axis_y.format_string), QuickBrushes.DataAxisLabel, Constants.LabelFontSize);
					var position = new Point(Misc.fix_position_value(middle) + offset_point.X + 1, Misc.fix_delta_value(delta_high) + offset_point.Y - 6);
					dc.DrawText(text, position);
				}
				else
				{
					var textBlock = new TextBlock
					{
						TextAlignment = TextAlignment.Left,
						MinWidth = 32,
						Height = 16,
						Text = highest.ToString(this.parent_canvas.axis_y.format_string) + "→"
					};
					// The TextBlock is only measured, so the left-side label can be shifted by its
					// width plus 8 px.
					textBlock.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
					textBlock.MaxWidth = Math.Max(64, textBlock.DesiredSize.Width);
					var text = Misc.make_formatted_text(highest.ToString(this.parent_canvas.axis_y.format_string) + "→", QuickBrushes.DataAxisLabel, Constants.LabelFontSize);
					var position = new Point(Misc.fix_position_value(middle) + offset_point.X + 1 - textBlock.DesiredSize.Width - 8, Misc.fix_delta_value(delta_high) + offset_point.Y - 6);
					dc.DrawText(text, position);
				}

				is_has_draw_highest = true;
			}

			// draw lowest price if necessary
			if ((!is_has_draw_lowest || is_need_replot_lowest) && lowest == point_data.low)
			{
				// if current lowest, then draw in right of pos
				if (dx >= Misc.fix_position_value(x2) + 1 + 60)
				{
					var text = Misc.make_formatted_text("←" + lowest.ToString(this.parent_canvas.axis_y.format_string), QuickBrushes.DataAxisLabel, Constants.LabelFontSize);
					var position = new Point(Misc.fix_position_value(x2) + offset_point.X + 1, Misc.fix_delta_value(delta_low) + offset_point.Y - 6);
					dc.DrawText(text, position);
				}
				else
				{
					var textBlock = new TextBlock
					{
						TextAlignment = TextAlignment.Left,
						MinWidth = 32,
						Height = 16,
						Text = lowest.ToString(this.parent_canvas.axis_y.format_string) + "→"
					};
					textBlock.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
					textBlock.MaxWidth = Math.Max(64, textBlock.DesiredSize.Width);
					var text = Misc.make_formatted_text(lowest.ToString(this.parent_canvas.axis_y.format_string) + "→", QuickBrushes.DataAxisLabel, Constants.LabelFontSize);
					var position = new Point(Misc.fix_position_value(x2) + offset_point.X + 1 - textBlock.DesiredSize.Width - 8, Misc.fix_delta_value(delta_low) + offset_point.Y - 6);
					dc.DrawText(text, position);
				}

				is_has_draw_lowest = true;
			}
		}


		/// <summary>
		/// Crosshair movement always uses the main series' closes and stick layout, not this
		/// series' own data.
		/// </summary>
		public override int move_mouse_offset(int offset, bool is_mouse_over, DateTime date_time)
		{
			var currentSeriesPoints = (parent_canvas.main_series.series_data as candle_series_data).points;
			var date_to_value_points = new System.Collections.Generic.List<date_to_value_point>();
			foreach (var cp in currentSeriesPoints)
			{
				date_to_value_points.Add(new date_to_value_point(cp.date_time, cp.close));
			}
			return move_candle_series_crosee_line_with_offset(offset, date_to_value_points, (parent_canvas.main_series.series_data as candle_series_data).stick_width, (parent_canvas.main_series.series_data as candle_series_data).stick_interval, is_mouse_over, date_time);
		}

		public override Point get_move_next_point(int offest, DateTime date_time, ref double value)
		{
			var currentSeriesPoints  = (parent_canvas.main_series.series_data as candle_series_data).points;
			var date_to_value_points = new System.Collections.Generic.List<date_to_value_point>();
			foreach (var cp in currentSeriesPoints)
			{
				date_to_value_points.Add(new date_to_value_point(cp.date_time, cp.close));
			}
			// Steps of -1 and 1 move one point, while -1000 and 1000 jump to the first and last
			// point. Any other offset leaves index 0, and the result is clamped to the list; value
			// receives that point's close.
			var index = TimeIndexSearch(date_to_value_points, 0, date_to_value_points.Count - 1, date_time);
			var value_index = 0;
			if (offest == -1)
			{
				value_index = index - 1;
			}
			else if (offest == 1)
			{
				value_index = index + 1;
			}
			else if (offest == -1000)
			{
				value_index = 0;
			}
			else if (offest == 1000)
			{
				value_index = date_to_value_points.Count - 1;
			}
			if (value_index < 0)
			{
				value_index = 0;
			}
			if (value_index > date_to_value_points.Count - 1)
			{
				value_index = date_to_value_points.Count - 1;
			}
			var point = point_to_candle_crosee_line_drawing_point(value_index, date_to_value_points[value_index].value, (parent_canvas.main_series.series_data as candle_series_data).stick_width, (parent_canvas.main_series.series_data as candle_series_data).stick_interval);
			value = date_to_value_points[value_index].value;
			return point;
		}
	}


}
