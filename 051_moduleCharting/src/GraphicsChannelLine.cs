/*
 * Draws a channel of three lines: a base line through the first two points, a parallel line
 * through the third point, and a second parallel mirrored to the other side of the base. Each line
 * is extended to the edges of the main chart's plot area, whose bounds come from the
 * drawline_instance singleton. Draw and Contains rebuild the same three lines in the same order,
 * so what is drawn and what is hit-tested match. The constructor and MoveHandleTo adjust X with
 * make_point_fix_line before storing a point. Those two and Move then call RefreshDrawing.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Module.Charting {
	public class GraphicsChannelLine : GraphicsBase {
		private Point _first_point;
		private Point _second_point;
		private Point _third_point;


		/// <summary>
		/// Every X is passed through make_point_fix_line before it is stored, the same step
		/// MoveHandleTo applies. RefreshDrawing runs only after all fields are set.
		/// </summary>
		public GraphicsChannelLine(Point first_point1, Point second_point1, Point third_point, double lineWidth, Color objectColor, int fuquan_state, int version, bool auto_resize = false) {
			first_point1.X = drawline_instance.get_instance().make_point_fix_line(first_point1.X);
			second_point1.X = drawline_instance.get_instance().make_point_fix_line(second_point1.X);
			third_point.X = drawline_instance.get_instance().make_point_fix_line(third_point.X);
			this.first_point = first_point1;
			this.second_point = second_point1;
			this.third_point = third_point;
			this.graphicsLineWidth = lineWidth;
			this.graphicsObjectColor = objectColor;
			this.fuquan_state = fuquan_state;
			this.version = version;
			this.Id = 47;
			this.Name = "通道线";
			RefreshDrawing();
		}

		/// <summary>
		/// The second and third points are equal here, so the parallel and the mirrored line both
		/// coincide with the base line until a handle is moved.
		/// </summary>
		public GraphicsChannelLine() : this(new Point(0, 0), new Point(100, 100), new Point(100, 100), 1.0, Colors.Yellow, 0, 1, false) { }

		public Point first_point {
			get {
				return _first_point;
			}
			set {
				_first_point = value;
			}
		}

		public Point second_point {
			get {
				return _second_point;
			}
			set {
				_second_point = value;
			}
		}

		public Point third_point {
			get {
				return _third_point;
			}
			set {
				_third_point = value;
			}
		}

		#region Methods

		public override void Draw(DrawingContext drawingContext) {
			if (drawingContext == null) {
				throw new ArgumentNullException("drawingContext");
			}
			if (first_point != null && second_point != null) {
				Point pt_left = first_point;
				Point pt_right = second_point;
				// pt_left and pt_right start as the raw points because the helper swaps them only
				// when first_point lies right of second_point. It then moves both out to where the
				// line meets the plot bounds.
				this.get_segline_start_end_point(this.first_point, this.second_point, ref pt_left, ref pt_right);
				drawingContext.DrawLine(new Pen(new SolidColorBrush(this.ObjectColor), ActualLineWidth), pt_left, pt_right);
				Point pt_left_1 = first_point;
				Point pt_right_1 = second_point;
				// This line keeps the base line's slope but passes through third_point, giving the
				// first parallel.
				this.get_second_segline_start_end_point(third_point, ref pt_left_1, ref pt_right_1);
				drawingContext.DrawLine(new Pen(new SolidColorBrush(this.ObjectColor), ActualLineWidth), pt_left_1, pt_right_1);
				// k is the signed slope of the extended base line. x is where the base crosses
				// third_point's height, a is third_point's horizontal distance from that crossing,
				// and x1 puts the same distance on the other side. Example: base along y = x and
				// third_point (60, 20) give x = 20, a = 40, x1 = -20, so the mirrored point is
				// (-20, 20).
				double k = (pt_right.Y - pt_left.Y) / (pt_right.X - pt_left.X);
				double x = (third_point.Y - pt_left.Y) / k + pt_left.X;
				double a = third_point.X - x;
				double x1 = x - a;
				Point pt = new Point(x1, third_point.Y);
				// A horizontal base has k = 0 and no crossing X, so the mirror is taken vertically
				// instead. Example: third_point at Y 120 over a base at Y 100 gives Y 80.
				if (k == 0) {
					pt = new Point(third_point.X, 2 * pt_left.Y - third_point.Y);
				}
				// pt_left_1 and pt_right_1 now hold the first parallel's ends, which share the
				// base line's slope. Reusing them yields the mirrored parallel through pt.
				this.get_second_segline_start_end_point(pt, ref pt_left_1, ref pt_right_1);
				drawingContext.DrawLine(new Pen(new SolidColorBrush(this.ObjectColor), ActualLineWidth), pt_left_1, pt_right_1);
			}
			base.Draw(drawingContext);
		}

		/// <summary>
		/// Moves pt_left and pt_right to where their line meets the plot bounds. The left edge is
		/// the Y-axis width plus jihe_area width, the right edge is plot_area.Right, and top and
		/// bottom come from axis_y_area. k is the unsigned slope. Screen Y grows downward, so which
		/// end is higher decides whether the left end runs toward the top or toward the bottom.
		/// </summary>
		private void get_segline_start_end_point(Point pt_start, Point pt_end, ref Point pt_left, ref Point pt_right) {
			if (pt_start.X > pt_end.X) {
				pt_left = pt_end;
				pt_right = pt_start;
			}
			double k = Math.Abs(pt_left.Y - pt_right.Y) / Math.Abs(pt_left.X - pt_right.X);
			ChartCanvas cc = drawline_instance.get_instance().get_cur_main_chart().canvas;
			if (pt_left.Y == pt_right.Y) {
				pt_left.X = cc.axis_y_area.Width + cc.jihe_area.Width;
				pt_right.X = pt_left.X + cc.plot_area.Width;
				return;
			}
			if (pt_left.Y < pt_right.Y) {
				// The left end rises as it runs left, and temp is the rise needed to reach the
				// left edge. If that rise fits below the top, the end lands on the left edge;
				// otherwise it stops on the top. Example: left edge 50, top 0, pt_left (150, 60)
				// and k = 0.5 give temp = 50 <= 60, so the end becomes (50, 10).
				double temp = k * (pt_left.X - cc.axis_y_area.Width - cc.jihe_area.Width);
				if (temp <= pt_left.Y - cc.axis_y_area.Top) {
					pt_left.X = cc.axis_y_area.Width + cc.jihe_area.Width;
					pt_left.Y = pt_left.Y - temp;
				} else {
					pt_left.X = pt_left.X - ((pt_left.Y - cc.axis_y_area.Top) / k);
					pt_left.Y = cc.axis_y_area.Top;
				}
				if (pt_left.X < (cc.axis_y_area.Width + cc.jihe_area.Width)) {
					pt_left.X = cc.axis_y_area.Width + cc.jihe_area.Width;
				}
				// temp1 is the run needed to drop to the bottom. The right end lands on the bottom
				// if that run fits before plot_area.Right, otherwise on the right edge at the
				// matching Y.
				double temp1 = (cc.axis_y_area.Bottom - pt_right.Y) / k;
				if (temp1 <= cc.plot_area.Right - pt_right.X) {
					pt_right.Y = cc.axis_y_area.Bottom;
					pt_right.X = pt_right.X + temp1;
				} else {
					pt_right.Y = pt_right.Y + (cc.plot_area.Right - pt_right.X) * k;
					pt_right.X = cc.plot_area.Right;
				}
				return;
			}
			// This mirrors the case above for a line that rises toward the right: the left end
			// runs toward the bottom and the right end toward the top.
			double temp3 = k * (pt_left.X - cc.axis_y_area.Width - cc.jihe_area.Width);
			if (temp3 <= cc.axis_y_area.Bottom - pt_left.Y) {
				pt_left.X = cc.axis_y_area.Width + cc.jihe_area.Width;
				pt_left.Y = pt_left.Y + temp3;
			} else {
				pt_left.X = pt_left.X - ((cc.axis_y_area.Bottom - pt_left.Y) / k);
				pt_left.Y = cc.axis_y_area.Bottom;
			}
			if (pt_left.X < (cc.axis_y_area.Width + cc.jihe_area.Width)) {
				pt_left.X = cc.axis_y_area.Width + cc.jihe_area.Width;
			}
			if (pt_left.Y > cc.plot_area.Bottom) {
				pt_left.Y = cc.plot_area.Bottom;
			}
			double temp2 = (pt_right.Y - cc.axis_y_area.Top) / k;
			if (temp2 <= cc.plot_area.Right - pt_right.X) {
				pt_right.Y = cc.axis_y_area.Top;
				pt_right.X = pt_right.X + temp2;
			} else {
				pt_right.Y = pt_right.Y - (cc.plot_area.Right - pt_right.X) * k;
				pt_right.X = cc.plot_area.Right;
			}
		}

		/// <summary>
		/// Orders pt_left and pt_right by X and keeps only their slope. It then overwrites both
		/// with the ends of a line through pt with that slope, clipped to the plot bounds exactly
		/// as get_segline_start_end_point clips the base line. Both parallels are built with it.
		/// </summary>
		private void get_second_segline_start_end_point(Point pt, ref Point pt_left, ref Point pt_right) {
			if (pt_left.X > pt_right.X) {
				Point temp = pt_left;
				pt_left = pt_right;
				pt_right = temp;
			}
			double k = Math.Abs(pt_left.Y - pt_right.Y) / Math.Abs(pt_left.X - pt_right.X);
			var cc = drawline_instance.get_instance().get_cur_main_chart().canvas;
			if (pt_left.Y == pt_right.Y) {
				pt_left.X = cc.axis_y_area.Width + cc.jihe_area.Width;
				pt_right.X = pt_left.X + cc.plot_area.Width;
				pt_left.Y = pt.Y;
				pt_right.Y = pt.Y;
				return;
			}
			if (pt_left.Y < pt_right.Y) {
				double temp = k * (pt.X - cc.axis_y_area.Width - cc.jihe_area.Width);
				if (temp <= pt.Y - cc.axis_y_area.Top) {
					pt_left.X = cc.axis_y_area.Width + cc.jihe_area.Width;
					pt_left.Y = pt.Y - temp;
				} else {
					pt_left.X = pt.X - ((pt.Y - cc.axis_y_area.Top) / k);
					pt_left.Y = cc.axis_y_area.Top;
				}
				if (pt_left.X < (cc.axis_y_area.Width + cc.jihe_area.Width)) {
					pt_left.X = cc.axis_y_area.Width + cc.jihe_area.Width;
				}
				double temp1 = (cc.axis_y_area.Bottom - pt.Y) / k;
				if (temp1 <= cc.plot_area.Right - pt.X) {
					pt_right.Y = cc.axis_y_area.Bottom;
					pt_right.X = pt.X + temp1;
				} else {
					pt_right.Y = pt.Y + (cc.plot_area.Right - pt.X) * k;
					pt_right.X = cc.plot_area.Right;
				}
				return;
			}
			double temp3 = k * (pt.X - cc.axis_y_area.Width - cc.jihe_area.Width);
			if (temp3 <= cc.axis_y_area.Bottom - pt.Y) {
				pt_left.X = cc.axis_y_area.Width + cc.jihe_area.Width;
				pt_left.Y = pt.Y + temp3;
			} else {
				pt_left.X = pt.X - ((cc.axis_y_area.Bottom - pt.Y) / k);
				pt_left.Y = cc.axis_y_area.Bottom;
			}
			if (pt_left.X < (cc.axis_y_area.Width + cc.jihe_area.Width)) {
				pt_left.X = cc.axis_y_area.Width + cc.jihe_area.Width;
			}
			if (pt_left.Y > cc.plot_area.Bottom) {
				pt_left.Y = cc.plot_area.Bottom;
			}
			double temp2 = (pt.Y - cc.axis_y_area.Top) / k;
			if (temp2 <= cc.plot_area.Right - pt.X) {
				pt_right.Y = cc.axis_y_area.Top;
				pt_right.X = pt.X + temp2;
			} else {
				pt_right.Y = pt.Y - (cc.plot_area.Right - pt.X) * k;
				pt_right.X = cc.plot_area.Right;
			}
		}

		/// <summary>
		/// Rebuilds the three lines as Draw does and reports a hit if the point is within
		/// LineHitTestWidth of any of them. When before_contains fails, no geometry is built.
		/// </summary>
		public override bool Contains(Point point, bool show_tip = false) {
			if (!this.before_contains(point)) {
				return false;
			}
			Point pt_left = first_point;
			Point pt_right = second_point;
			Point pt_left_new = pt_left;
			Point pt_right_new = pt_right;
			this.get_segline_start_end_point(pt_left, pt_right, ref pt_left_new, ref pt_right_new);
			LineGeometry mylineGeometry = new LineGeometry(pt_left_new, pt_right_new);
			Point pt_left1 = first_point;
			Point pt_right1 = second_point;
			this.get_second_segline_start_end_point(third_point, ref pt_left1, ref pt_right1);
			LineGeometry mylineGeometry1 = new LineGeometry(pt_left1, pt_right1);
			double k = (pt_right_new.Y - pt_left_new.Y) / (pt_right_new.X - pt_left_new.X);
			double x = (third_point.Y - pt_left_new.Y) / k + pt_left_new.X;
			double a = third_point.X - x;
			double x1 = x - a;
			Point pt = new Point(x1, third_point.Y);
			if (k == 0) {
				pt = new Point(third_point.X, 2 * pt_left_new.Y - third_point.Y);
			}
			this.get_second_segline_start_end_point(pt, ref pt_left1, ref pt_right1);
			LineGeometry mylineGeometry2 = new LineGeometry(pt_left1, pt_right1);
			return mylineGeometry.StrokeContains(new Pen(Brushes.Black, LineHitTestWidth), point)
					|| mylineGeometry1.StrokeContains(new Pen(Brushes.Black, LineHitTestWidth), point)
					|| mylineGeometry2.StrokeContains(new Pen(Brushes.Black, LineHitTestWidth), point);
		}

		public override PropertiesGraphicsBase CreateSerializedObject() {
			return new PropertiesGraphicsChannelLine(this);
		}

		#endregion

		#region Overridden properties

		public override int HandleCount {
			get {
				return 3;
			}
		}

		public override Point GetHandle(int handleNumber) {
			if (handleNumber == 1)
				return first_point;
			else if (handleNumber == 2)
				return second_point;
			else
				return third_point;
		}

		/// <summary>
		/// Handles are tested first, and only while selected, so a press on a handle returns its
		/// number (1 to 3) rather than 0. A miss returns -1.
		/// </summary>
		public override int MakeHitTest(Point point) {
			if (IsSelected)
				for (int i = 1; i <= HandleCount; i++)
					if (GetHandleRectangle(i).Contains(point))
						return i;
			if (Contains(point))
				return 0;

			return -1;
		}

		/// <summary>
		/// Only the raw segment between the first two points, widened by LineHitTestWidth, is
		/// tested, not the extended lines that Draw shows.
		/// </summary>
		public override bool IntersectsWith(Rect rectangle) {
			var rec = new RectangleGeometry(rectangle);
			LineGeometry mylineGeometry = new LineGeometry(first_point, second_point);
			PathGeometry widenedPathGeometry = mylineGeometry.GetWidenedPathGeometry(new Pen(Brushes.Black, LineHitTestWidth));
			return !Geometry.Combine(rec, widenedPathGeometry, GeometryCombineMode.Intersect, null).IsEmpty();
		}

		public override Cursor GetHandleCursor(int handleNumber) {
			switch (handleNumber) {
				case 1:
					return Cursors.SizeNWSE;
				case 2:
					return Cursors.SizeNWSE;
				case 3:
					return Cursors.SizeNWSE;
				default:
					return HelperFunctions.DefaultCursor;
			}
		}

		/// <summary>
		/// While _is_ci_xi_state is on and the candle canvas is visible, the point is first
		/// replaced by get_cur_mouse_cixi_point. Any handleNumber other than 1 or 2 moves the third
		/// point, matching GetHandle.
		/// </summary>
		public override void MoveHandleTo(Point point, int handleNumber) {
			if (DrawingCanvas_instance.get_instance()._is_ci_xi_state && drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible) {
				point = drawline_instance.get_instance().get_cur_mouse_cixi_point(point, true);
			}
			point.X = drawline_instance.get_instance().make_point_fix_line(point.X);
			if (handleNumber == 1)
				this.first_point = point;
			else if (handleNumber == 2)
				this.second_point = point;
			else
				this.third_point = point;
			RefreshDrawing();
		}

		/// <summary>
		/// Shifts all three points by the same delta, so the channel keeps its shape. The drawings
		/// for the current security and period are then saved before redrawing. Nothing changes
		/// when IsCanMove rejects the new first-point X.
		/// </summary>
		public override void Move(double deltaX, double deltaY) {
			// 不让其超出画布左侧范围
			if (IsCanMove(this._first_point.X + deltaX)) {
				this._first_point.X += deltaX;
				this._first_point.Y += deltaY;
				this._second_point.X += deltaX;
				this._second_point.Y += deltaY;
				this._third_point.X += deltaX;
				this._third_point.Y += deltaY;
				// 增加实例是否修改过
				drawline_instance.get_instance()._is_add_drawline = true;
				// 保存修改文件
				drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());
				RefreshDrawing();
			}
		}
		#endregion
	}
}
