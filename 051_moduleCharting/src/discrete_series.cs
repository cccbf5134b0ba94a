/*
 * Holds dated markers that carry a url and draws each one as a small filled diamond along the top
 * of the chart. discrete_series_data stores the points, answers exact-time lookups, and offers two
 * ways to attach a url to matching points. discrete_series positions each marker either by time
 * ratio for trend or by axis index and stick size. During plot it copies the stick sizes from the
 * data, so history_trend_date and polyline_point_to_drawing_point use that same geometry.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.UI.Controls;

namespace Module.Charting
{
	public class discrete_point : i_series_point
	{
		public string url = string.Empty;
		public DateTime date_time = DateTime.Now;

		public discrete_point()
		{
			url = string.Empty;
			date_time = DateTime.Now;
		}

		public discrete_point(string url, DateTime date_time)
		{
			this.url = url;
			this.date_time = date_time;
		}

		public object user_data 
		{
			set;
			get;
		}
	}

	public class discrete_series_data : ISeriesData
	{
		public List<discrete_point> points = new List<discrete_point>();
		private double m_stick_width = 5.0;
		private double m_stick_interval = 2.0;

		public discrete_series_data()
		{
		}

		public bool is_empty
		{
			get
			{
				return points.Count == 0;
			}
		}

		public double stick_width
		{
			set
			{
				m_stick_width = value;
			}
			get
			{
				return m_stick_width;
			}
		}

		public double stick_interval
		{
			set
			{
				m_stick_interval = value;
			}
			get
			{
				return m_stick_interval;
			}
		}

		/// <summary>
		/// Linear search for the first point whose time equals t exactly. On a hit, url is set and
		/// true is returned; otherwise url is left as passed in.
		/// </summary>
		public bool to_find_url(DateTime t, ref string url)
		{
			if (!this.is_empty)
			{
				foreach (discrete_point dp in points)
				{
					if (t == dp.date_time)
					{
						url = dp.url;
						return true;
					}
				}

			}
			return false;
		}

		public bool to_find_time(DateTime t)
		{
			if (!this.is_empty)
			{
				foreach (discrete_point dp in points)
				{
					if (t == dp.date_time)
					{
						return true;
					}
				}

			}
			return false;
		}
		/// <summary>
		/// Sets url on every point whose time equals t, so points with duplicate times all receive
		/// it.
		/// </summary>
		public void fill_candle_detaildata(DateTime t, string url)
		{
			if (this.is_empty)
				return;
			foreach (discrete_point dp in points)
			{
				if (t == dp.date_time)
				{
					dp.url = url;
				}
			}
		}
		/// <summary>
		/// Besides exact matches, fixed-time points also take urls for times they cover. A 9:30
		/// point takes earlier times, an 11:30 point takes 11:30 through 12:59, and a 15:00 point
		/// takes later times. Only hour and minute are compared, not the date.
		/// </summary>
		public void fill_trend_detaildata(DateTime t, string url)
		{
			if (this.is_empty)
				return;
			foreach (discrete_point dp in points)
			{
				if (t == dp.date_time)
				{
					dp.url = url;
					continue;
				}
				if (dp.date_time.Hour == 9 && dp.date_time.Minute == 30)
				{

					if (t.Hour < dp.date_time.Hour || (t.Hour == dp.date_time.Hour && t.Minute < dp.date_time.Minute))
					{
						dp.url = url;
					}

					continue;


				}
				else if (dp.date_time.Hour == 11 && dp.date_time.Minute == 30)
				{

					if ((t.Hour == 11 && t.Minute >= 30 && t.Minute <= 59) || (t.Hour == 12 && t.Minute >= 0 && t.Minute <= 59))
					{
						dp.url = url;
					}
					continue;
				}
				else if (dp.date_time.Hour == 15 && dp.date_time.Minute == 0)
				{

					if (t.Hour > dp.date_time.Hour || (t.Hour == dp.date_time.Hour && t.Minute > dp.date_time.Minute))
					{
						dp.url = url;
					}

					continue;
				}
			}
		}
	}

	public class discrete_series : BaseSeries
	{
		private bool _mouse_left_button_down;
		public bool is_mouse_left_button_down
		{
			set
			{
				_mouse_left_button_down = value;
			}
			get
			{
				return _mouse_left_button_down;
			}
		}
		public WeldalioWindow web_window;
		public Brush brush = Theme.ResourceBrush("Brush.Prompt");
		public Pen series_pen1 = new Pen(Brushes.Red, 1);
		/// <summary>
		/// Marker size: each diamond is 10 pixels tall and wide, centred at y = 5.
		/// </summary>
		private readonly double drawingwidth = 10;

		private string current_url = string.Empty;

		private double stick_width = 5.0;
		private double stick_interval = 2.0;

		public discrete_series(chart_family type)
		{
			family = type;
			series_pen = new Pen(new SolidColorBrush(System.Windows.Media.Color.FromRgb(38, 64, 95)), 0);
		}

		/// <summary>
		/// Total width of all axis slots, e.g. 50 points with 5 + 2 sticks gives 350.
		/// </summary>
		public double get_curent_parent_canvas_Width(double stick_width, double stick_interval)
		{
			int total_count = parent_canvas.axis_x.get_count();
			double current_width = ((double)total_count * (stick_width + stick_interval));
			return current_width;
		}
		/// <summary>
		/// Subtracts the y-axis area width from mouse_x and divides by the plot width for trend, or
		/// by the full slot width for column_candle, then maps that ratio back to a time.
		/// </summary>
		public DateTime history_trend_date(double mouse_x)
		{
			double current_width = 0;
			if (family == chart_family.trend)
			{
				current_width = parent_canvas.plot_area.Width;
			}
			else if (family == chart_family.column_candle)
			{
				current_width = get_curent_parent_canvas_Width(stick_width, stick_interval);
			}
			double px = (mouse_x - parent_canvas.axis_y_area.Width) / current_width;
			return parent_canvas.axis_x.ratio_to_value(px);

		}
		/// <summary>
		/// For trend, the dx argument is replaced by the plot width and x comes from the time
		/// ratio. Otherwise x is slot index times stick pitch plus margin, half a stick and plot
		/// left, matching column placement.
		/// </summary>
		public Point polyline_point_to_drawing_point(discrete_point ppt, double dx)
		{
			Point left_top = parent_canvas.plot_area.TopLeft;
			if (family == chart_family.trend)
			{
				dx = parent_canvas.plot_area.Width;
				return new Point(dx * parent_canvas.axis_x.value_to_ratio(ppt.date_time) + left_top.X, drawingwidth / 2);
			}
			return new Point(parent_canvas.axis_x.value_to_index(ppt.date_time) * (stick_width + stick_interval)
				+ parent_canvas.default_margin_x + stick_width / 2 + left_top.X
				, drawingwidth / 2);
		}

		public override int move_mouse_offset(int offset, bool is_mouse_over, DateTime date_time)
		{
			return 0;
		}

		public override void plot(ISeriesData series_data)
		{
			if (!parent_canvas.IsVisible)
				return;
			if (series_data == null || series_data.is_empty || !(series_data is discrete_series_data))
			{
				base.RenderOpen().Close();
				return;
			}
			discrete_series_data ssd = series_data as discrete_series_data;
			double current_width = get_curent_parent_canvas_Width(ssd.stick_width, ssd.stick_interval);
			stick_width = ssd.stick_width;
			stick_interval = ssd.stick_interval;
			DrawingContext drc = base.RenderOpen();
			double drawx = parent_canvas.plot_area.TopLeft.X;
			foreach (discrete_point pp in ssd.points)
			{
				Point p = polyline_point_to_drawing_point(pp, current_width);

				// Markers left of the plot area are skipped. Points exactly on either edge keep
				// their unrounded x, and the rest are snapped with Misc.fix_point.
				if (p.X < drawx) continue;
				Point correctPoint = p;
				if (p.X != drawx)
				{
					if (p.X != drawx + parent_canvas.plot_area.Width)
					{
						correctPoint = Misc.fix_point(p);
					}
				}

				Point p1 = new Point(correctPoint.X, correctPoint.Y - drawingwidth / 2);
				Point p2 = new Point(correctPoint.X, correctPoint.Y + drawingwidth / 2);
				Point p3 = new Point(correctPoint.X - drawingwidth / 2, correctPoint.Y + 0);
				Point p4 = new Point(correctPoint.X + drawingwidth / 2, correctPoint.Y + 0);
				Point p5 = p3;
				// The figure runs left, top, right, bottom and closes, giving a filled diamond.
				// Its four edges are then stroked separately with series_pen.
				LineSegment[] lineSegments ={ 
					new LineSegment(p1, true),
					new LineSegment(p4, true),
					new LineSegment(p2, true),
				};

				PathFigure myPathFigure = new PathFigure(p5, lineSegments, true);
				PathGeometry myPathGeometry = new PathGeometry(new PathFigure[] { myPathFigure });
				drc.DrawGeometry(brush, null, myPathGeometry);
				drc.DrawLine(series_pen, p3, p1);
				drc.DrawLine(series_pen, p1, p4);
				drc.DrawLine(series_pen, p3, p2);
				drc.DrawLine(series_pen, p2, p4);
			}
			drc.Close();
		}
	}
}
