/*
 * Draws an orange horizontal line at lineStart's Y across the main chart's plot area. While the
 * cursor is on the line, it also draws a label with _price and _ratio. Contains drives the
 * display: a hit sets show_blank and show_left, a miss clears show_blank, and either outcome calls
 * RefreshDrawing. As a result, hit testing on hover decides how the next draw looks. The line has
 * no handles and does nothing in Move or MoveHandleTo; only MoveLineWhenPush shifts its anchor.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.Widgets {
	public class GraphicsPositionLine : GraphicsBase {
		protected Point lineStart;
		/// <summary>New candles pushed the chart left: the anchor moves with them (the line spans the plot area, so only its label's anchor changes).</summary>
		public override void MoveLineWhenPush(double offset) {
			lineStart.X -= offset;
		}
		public double d_start = 0;
		public double _ratio;
		public double _price;
		public int sel_index = -1;
		/// <summary>
		/// Contains sets this while the cursor is on the line. It makes the line solid and thicker
		/// and shows the label.
		/// </summary>
		bool show_blank = false;
		/// <summary>
		/// True when the cursor is in the plot's left half. draw_line then puts the label at the
		/// right edge, away from the cursor.
		/// </summary>
		bool show_left = false;
		/// <summary>
		/// X is passed through make_point_fix_line before storing. When is_first_add is set, the
		/// widget's first-add entry for ToolType.PositionLine is flagged.
		/// </summary>
		public GraphicsPositionLine(Point start, double ratio, double lineWidth, Color objectColor, int fuquan_state, int version, bool auto_resize = false, bool is_first_add = false) {
			start.X = drawline_instance.get_instance().make_point_fix_line(start.X);
			this.lineStart = start;
			this.graphicsLineWidth = 1;
			this.fuquan_state = fuquan_state;
			this.version = version;
			if (is_first_add) {
				drawline_instance.get_instance()._Widget._line_type_to_is_first_add[ToolType.PositionLine] = true;
			}
			this.Id = 0;
			this.Name = "持仓成本线";
			this._ratio = ratio;
			RefreshDrawing();
		}

		public GraphicsPositionLine() : this(new Point(0, 0), 0, 1, Colors.Orange, 0, 1, false, false) { }

		public Point Start {
			get {
				return lineStart;
			}
			set {
				lineStart = value;
			}
		}

		#region Methods
		public override void Draw(DrawingContext drawingContext) {
			if (drawingContext == null) {
				throw new ArgumentNullException("drawingContext");
			}
			this.draw_line(drawingContext);
		}

		public void draw_line(DrawingContext drawingContext) {
			Rect canvas = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
			// A negative anchor coordinate skips only the line; the label below is drawn whenever
			// show_blank is set.
			if (this.lineStart.X >= 0 && this.lineStart.Y >= 0) {
				Point pt_left = new Point(canvas.Left, lineStart.Y);
				Point pt_right = new Point(canvas.Right, lineStart.Y);
				Pen pen = new Pen(new SolidColorBrush(Colors.Orange), 1);
				if (!show_blank) {
					// WPF dash lengths scale with pen thickness, so at width 1 this draws 3 units,
					// skips 6, and starts 2 units into the pattern.
					pen.DashStyle = new DashStyle(new List<double>() { 3, 6 }, 2);
				} else {
					pen.Thickness = 2;
				}
				drawingContext.DrawLine(pen, pt_left, pt_right);
			}
			if (show_blank) {
				// top and bottom clamp the label band to the plot, and the rectangles below use them.
				double top = lineStart.Y - 8;
				double bottom = lineStart.Y + 8;
				// Example: a plot top of 10 and a line at Y 12 give top = 4, so the band is pinned
				// to 10..26.
				if (top < canvas.Top) {
					top = canvas.Top;
					bottom = canvas.Top + 16;
				} else if (bottom > canvas.Bottom) {
					bottom = canvas.Bottom;
					top = canvas.Bottom - 16;
				}
				if (!show_left) {
					Point pt_left = new Point(canvas.Left, top);
					// The label box is 155 wide and 16 tall, centred on the line within the plot.
					Point pt_right = new Point(canvas.Left + 155, bottom);
					var myRect = new Rect(pt_left, pt_right);
					Brush br = new SolidColorBrush(Colors.Orange);
					Pen pen = new Pen(br, 1);
					drawingContext.DrawRectangle(br, pen, myRect);
					FormattedText ft = Weldalio.Sdk.Misc.OS.make_formatted_text("成本:" + _price.ToString("F2") + "  数量: " + _ratio, Brushes.Black, Constants.LabelFontSize);
					Point point = new Point(canvas.Left + 7, top);
					drawingContext.DrawText(ft, point);
				} else {
					Point pt_left = new Point(canvas.Right - 155, top);
					Point pt_right = new Point(canvas.Right, bottom);
					var myRect = new Rect(pt_left, pt_right);
					Brush br = new SolidColorBrush(Colors.Orange);
					Pen pen = new Pen(br, 1);
					drawingContext.DrawRectangle(br, pen, myRect);
					FormattedText ft = Weldalio.Sdk.Misc.OS.make_formatted_text("成本:" + _price.ToString("F2") + "  数量: " + _ratio, Brushes.Black, Constants.LabelFontSize);
					Point point = new Point(canvas.Right - 150, top);
					drawingContext.DrawText(ft, point);
				}
			}
			base.Draw(drawingContext);
		}

		/// <summary>
		/// 是否在持仓线上
		/// </summary>
		/// <param name="point"></param>
		/// <param name="show_tip"></param>
		/// <returns></returns>
		public override bool Contains(Point point, bool show_tip = false) {
			if (!this.before_contains(point)) {
				return false;
			}
			// This tests the same full-width line that draw_line draws, so a hover anywhere across
			// the plot at that height counts.
			Rect canvas = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
			Point pt_left = new Point(canvas.Left, lineStart.Y);
			Point pt_right = new Point(canvas.Right, lineStart.Y);
			LineGeometry mylineGeometry = new LineGeometry(pt_left, pt_right);
			bool result = mylineGeometry.StrokeContains(new Pen(Brushes.Black, LineHitTestWidth), point);
			// Every call redraws, on a hit or a miss, so the label state follows the cursor on
			// each hit test.
			if (result) {
				show_blank = true;
				// This compares the cursor with the plot area's horizontal midpoint.
				if (point.X < canvas.Left + canvas.Width / 2) {
					show_left = true;
				} else {
					show_left = false;
				}
				RefreshDrawing();
			} else {
				show_blank = false;
				RefreshDrawing();
				return false;
			}
			return result;
		}

		public override PropertiesGraphicsBase CreateSerializedObject() {
			return new PropertiesGraphicsPisitionLine(this);
		}

		#endregion
		#region Overridden properties

		/// <summary>
		/// With no handles, MakeHitTest returns only 0 or -1, and GetHandle returns lineStart for
		/// any number.
		/// </summary>
		public override int HandleCount {
			get {
				return 0;
			}
		}

		public override Point GetHandle(int handleNumber) {
			return this.lineStart;
		}

		/// <summary>
		/// 持仓线不是选择模式，只是显示模式
		/// </summary>
		/// <param name="point"></param>
		/// <returns></returns>
		public override int MakeHitTest(Point point) {
			if (Contains(point, true))
				return 0;

			return -1;
		}

		/// <summary>
		/// Rectangle selection uses the same full-width line as Contains, widened by
		/// LineHitTestWidth.
		/// </summary>
		public override bool IntersectsWith(Rect rectangle) {
			RectangleGeometry rec = new RectangleGeometry(rectangle);
			Rect canvas = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
			Point pt_left = new Point(canvas.Left, lineStart.Y);
			Point pt_right = new Point(canvas.Right, lineStart.Y);
			LineGeometry mylineGeometry = new LineGeometry(pt_left, pt_right);
			PathGeometry widenedPathGeometry = mylineGeometry.GetWidenedPathGeometry(new Pen(Brushes.Black, LineHitTestWidth));
			return !Geometry.Combine(rec, widenedPathGeometry, GeometryCombineMode.Intersect, null).IsEmpty();
		}

		public override Cursor GetHandleCursor(int handleNumber) {
			switch (handleNumber) {
				case 1:
					return Cursors.Hand;
				case 2:
					return Cursors.Hand;
				default:
					return HelperFunctions.DefaultCursor;
			}
		}

		public override void MoveHandleTo(Point point, int handleNumber) {
			// 持仓线不是选择模式，只是显示模式，所以移动未处理
		}

		/// <summary>
		/// 持仓线不用移动
		/// </summary>
		/// <param name="deltaX"></param>
		/// <param name="deltaY"></param>
		public override void Move(double deltaX, double deltaY) {

		}

		#endregion
	}
}
