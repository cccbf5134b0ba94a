/*
 * Marks a horizontal span on the main chart's plot area with two dashed vertical lines, one at the
 * start X and one at the end X. Arrow images sit at the bottom of each line and a close image at
 * the top of the rightmost line. While the span's right edge is past zero, drawing also makes sure
 * the statistic window exists on parent_canvas; if it is hidden, the window is placed beside the
 * span in screen coordinates and shown. Hit tests return 3 for the close image, 1 or 2 for the
 * lines and 0 for the area between them. Moving is horizontal only and clamped to the plot area,
 * and each accepted Move calls save_draw_line_to_xml.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    public class GriaphicsStatisticRectangle : GraphicsBase
    {		
		/// <summary>
		/// Lines always span the plot area's full height, so Y matters only through the negative
		/// checks: a negative X or Y stops that line from being drawn or hit by the line tests.
		/// </summary>
		protected Point lineStart;
        protected Point lineEnd;
		
		/// <summary>
		/// This must be set before the first draw with a right edge above zero, since draw_line
		/// then dereferences it to create and place the statistic window.
		/// </summary>
		public DrawingCanvas parent_canvas;
        /// <summary>
        /// These are pixel sizes. Arrow images are 10 px square, sit 3 px off their line and have
        /// their top 10 px above the plot bottom. The close image is 16 px square.
        /// </summary>
        const int arrow_length = 10;
        const int arrow_offset = 3;
        const int arrow_y_offset = 10;
        const int close_length = 16;
        /// <summary>
        /// Only X moves; Y and the negative checks are not touched.
        /// </summary>
        public override void MoveLineWhenPush(double offset)
        {
            lineStart.X -= offset;
            lineEnd.X -= offset;
        }
        double dpi_X = 1.0;
        /// <summary>
        /// The Tick handler stops the timer, so each Start gives at most one tick, 30 ms later.
        /// </summary>
        readonly System.Windows.Threading.DispatcherTimer pop_timer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Send);
        /// <summary>
        /// close_rect is rebuilt on every draw_line and stays a zero-sized rectangle at the origin
        /// until the first draw.
        /// </summary>
        Rect close_rect = new Rect(0, 0, 0, 0);
        /// <summary>
        /// Unlike the wave ruler, this constructor does not call RefreshDrawing.
        /// </summary>
        public GriaphicsStatisticRectangle (Point start, Point end, Double lineWidth, Color objectColor, Double actualScale, int fuquan_state, int version, bool auto_resize = false)
            : base()
        {
			lineStart = start;
            lineEnd = end;
			graphicsLineWidth = lineWidth;
			graphicsObjectColor = objectColor;
			this.fuquan_state = fuquan_state;			
            this.version = version;
            dpi_X = Weldalio.Sdk.Misc.OS.dpi_scale;
            pop_timer.Interval = new TimeSpan(0, 0, 0, 0, 30);
            pop_timer.Tick += (sender, e) =>
            {
                pop_timer.Stop();
            };
        }
        public GriaphicsStatisticRectangle()
            :
            this(new Point(0, 0), new Point(100, 100),  1, Colors.Yellow, 1.0, 0, 1)
        {
            
        }

        public Point Start
        {
            get { return this.lineStart; }
            set { this.lineStart = value; }
        }

        public Point End
        {
            get { return this.lineEnd; }
            set { this.lineEnd = value; }
        }
     
        public override void Draw (DrawingContext drawingContext)
		{
			if (drawingContext == null)
			    throw new ArgumentNullException ("drawingContext");
            draw_line(drawingContext);
        }
        public void draw_line (DrawingContext drawingContext)
        {
            // plot_area is read again on every call, so lines and icons follow the chart's current
            // layout rather than stored Y values.
            var ranc = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            
            // A 2.5 dash array gives equal dashes and gaps, drawn with the theme's DataFieldValue
            // pen at width 1.
            DashStyle dashStyle = new DashStyle();
            dashStyle.Dashes.Add(2.5);
            var dashedPen = Weldalio.UI.Theme.Pens.MakePen(BrushKeys.DataFieldValue, 1, dashStyle);
            if (lineStart.X >= 0 && lineStart.Y >= 0)
            {
                Point p1 = new Point(lineStart.X, ranc.Top);
                Point p2 = new Point(lineStart.X, ranc.Bottom);
                drawingContext.DrawLine(dashedPen, p1, p2);
                // The right arrow starts 3 px right of the line and the left arrow ends 3 px left
                // of it; both bottoms sit on the plot bottom.
                drawingContext.DrawImage(UI.Theme.Drawings[gmt_rightImagekey],
                     new Rect(new Point(lineStart.X + arrow_offset, ranc.Bottom - arrow_y_offset), new Size(arrow_length, arrow_length)));
                drawingContext.DrawImage(UI.Theme.Drawings[gmt_leftImagekey],
                    new Rect(new Point(lineStart.X - arrow_offset - arrow_length, ranc.Bottom - arrow_y_offset), new Size(arrow_length, arrow_length)));
             
             }
            if (lineEnd.X >= 0 && lineEnd.Y >= 0)
            {
                Point p1 = new Point(lineEnd.X, ranc.Top);
                Point p2 = new Point(lineEnd.X, ranc.Bottom);
                drawingContext.DrawLine(dashedPen, p1, p2);
                drawingContext.DrawImage(UI.Theme.Drawings[gmt_rightImagekey],
                     new Rect(new Point(lineEnd.X + arrow_offset, ranc.Bottom - arrow_y_offset), new Size(arrow_length, arrow_length)));
                drawingContext.DrawImage(UI.Theme.Drawings[gmt_leftImagekey],
                    new Rect(new Point(lineEnd.X - arrow_offset - arrow_length, ranc.Bottom - arrow_y_offset), new Size(arrow_length, arrow_length)));
            }
            
            // The close image is drawn even when both lines are skipped. Its right edge aligns
            // with the larger X and its top with the plot top.
            var plot_right_x = System.Math.Max(lineStart.X, lineEnd.X);
            close_rect = new Rect(new Point(plot_right_x - close_length, ranc.Top), new Size(close_length, close_length));
            drawingContext.DrawImage(UI.Theme.Drawings[gmt_closetImagekey], close_rect);


            // The statistic window is created only once, when missing; repositioning happens only
            // while it is hidden, so redraws do not move a visible window.
            if (plot_right_x > 0)
            {
                if (parent_canvas.result_statistic_window == null)
                {
                    parent_canvas.create_statistic_window();
                }
                if (!parent_canvas.result_statistic_window.IsVisible)
                {
                    var main_win = UI.Controls.WeldalioWindow.GetParentWindow(parent_canvas);
                    if (main_win != null)
                    {
                        var min_x = System.Math.Min(lineStart.X, lineEnd.X);
                        var max_x = System.Math.Max(lineStart.X, lineEnd.X);
                        // TranslatePoint maps the top of the right line (point1) and the left line
                        // (point2) into window coordinates.
                        var point1 = parent_canvas.TranslatePoint(new Point(max_x, ranc.Top), main_win);
                        var point2 = parent_canvas.TranslatePoint(new Point(min_x, ranc.Top), main_win);
                        // When maximized, the screen's working-area origin is used instead of the
                        // window's Left and Top, and 8 px is added to both coordinates.
                        int state_delta = main_win.WindowState == System.Windows.WindowState.Maximized ? 8 : 0;
                        double win_left = main_win.Left;
                        double win_top = main_win.Top;
                        if (main_win.WindowState == System.Windows.WindowState.Maximized)
                        {
                            var screen = System.Windows.Forms.Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(main_win).Handle);
                            win_left = screen.WorkingArea.Left;
                            win_top = screen.WorkingArea.Top;
                        }
                        // The window goes 6 px right of the right line if more than 290 px remain
                        // there; otherwise 296 px left of the left line if that line is over 290
                        // px in; otherwise 303 px left of the right line. With a 1200 px window, a
                        // right line at 1000 and a left line at 400, the second case places it at
                        // 104 plus the origin.
                        if (main_win.ActualWidth - point1.X > 290)
                        {
                            parent_canvas.result_statistic_window.Left = win_left + state_delta;
                            // Each coordinate is set in two steps: the origin, then the translated
                            // offset.
                            parent_canvas.result_statistic_window.Left = parent_canvas.result_statistic_window.Left + point1.X + 6;
                            parent_canvas.result_statistic_window.Top = win_top + state_delta;
                            parent_canvas.result_statistic_window.Top = parent_canvas.result_statistic_window.Top + point1.Y;
                        }
                        else if(point2.X > 290)
                        {
                            point2.X -= 296;
                            parent_canvas.result_statistic_window.Left = win_left + state_delta;
                            parent_canvas.result_statistic_window.Left = parent_canvas.result_statistic_window.Left + point2.X;
                            parent_canvas.result_statistic_window.Top = win_top + state_delta;
                            parent_canvas.result_statistic_window.Top = parent_canvas.result_statistic_window.Top + point2.Y;
                        }
                        else
                        {
                            point1.X -= 303;
                            parent_canvas.result_statistic_window.Left = win_left + state_delta;
                            parent_canvas.result_statistic_window.Left = parent_canvas.result_statistic_window.Left + point1.X;
                            parent_canvas.result_statistic_window.Top = win_top + state_delta;
                            parent_canvas.result_statistic_window.Top = parent_canvas.result_statistic_window.Top + point1.Y;
                        }                        
                    }
                    // After Show, focus goes back to parent_canvas.
                    parent_canvas.result_statistic_window.Show();
                    parent_canvas.Focus();
                }
            }
            base.Draw(drawingContext);
        }
        /// <summary>
        /// Ranctange spans from the smaller to the larger X at full plot height, so its width is 0
        /// when the lines coincide.
        /// </summary>
        public Rect Ranctange
        {
            get 
            {
                var ranc = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
                var left = System.Math.Min(lineStart.X, lineEnd.X);
                var right = System.Math.Max(lineEnd.X, lineStart.X);
                var topLeft = new Point(left, ranc.Top);
                var areaSize = new Size(right - left, ranc.Height);
                return new Rect(topLeft, areaSize);
            }
        }
        public override bool Contains(Point point, bool show_tip = false)
        {
            var ranc = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            Point startTop = new Point(lineStart.X, ranc.Top);
            Point endBottom = new Point(lineEnd.X, ranc.Bottom);
            
            // Rect orders its two corners itself, so the test works whichever line is on the left;
            // the negative checks are not applied here.
            var spanRect = new Rect(startTop, endBottom);
            return spanRect.Contains(point);
        }
        /// <summary>
        /// Returns false when the start line is not drawn; otherwise the point must fall within the
        /// LineHitTestWidth stroke of the full-height line.
        /// </summary>
        public bool start_line_contains(Point point)
        {
            if (lineStart.X < 0 || lineStart.Y < 0)
            {
                return false;
            }
            var ranc = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            Point p1 = new Point(lineStart.X, ranc.Top);
            Point p2 = new Point(lineStart.X, ranc.Bottom);
            var startLine = new LineGeometry(p1, p2);
            return startLine.StrokeContains(UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth), point);
        }
        public bool end_line_contains(Point point)
        {
            if (lineEnd.X < 0 || lineEnd.Y < 0)
            {
                return false;
            }
            var ranc = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            Point p3 = new Point(lineEnd.X, ranc.Top);
            Point p4 = new Point(lineEnd.X, ranc.Bottom);
            var pathGeometry = new LineGeometry(p3, p4);
            return pathGeometry.StrokeContains(UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth), point);
        }
        //可能不用
        public override PropertiesGraphicsBase CreateSerializedObject ()
		{
			// Returning null means no properties object exists to serialize this shape.
			return null;
		}
		//选中与未选中的控制点数目
		public override int HandleCount {
			get {
				return 2;
			}            
        }
		//返回控制点的x,y
		public override Point GetHandle (int handleNumber)
		{
			
            //按钮从1开始            
			switch (handleNumber) {
			case 1:
				return this.lineStart;
			case 2:
				return this.lineEnd;
			// Any handle other than 1 reports the end point.
			default :
				return this.lineEnd;
			}
		}
		//点击选中图形对象
		public override int MakeHitTest (Point point)
		{
            var ranc = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
			if (this.IsSelected) {
				// All checks run inside the loop. For i = 1, handle 1's rectangle, the close
				// image, the start line and the end line are all tried before handle 2's
				// rectangle. The close image returns 3 although HandleCount is 2.
				for (int i = 1; i <= this.HandleCount; i++) {
					if (GetHandleRectangle (i).Contains (point))
						return i;
                    if (close_rect.Contains(point))
                        return 3;
                    if (start_line_contains(point))
                        return 1;
                    if (end_line_contains(point))
                        return 2;
				}
			}
			if (this.Contains (point , false))
				return 0;
			else
				return -1;
        }
		//判断图形在矩形范围中
		public override bool IntersectsWith(Rect rectangle )
		{
            // Each line is widened by the hit-test pen and intersected with the rectangle
            // separately; touching either line counts.
            RectangleGeometry rg = new RectangleGeometry(rectangle);

            var ranc = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            Point p1 = new Point(lineStart.X, ranc.Top);
            Point p2 = new Point(lineStart.X, ranc.Bottom);  
            var startLine = new LineGeometry(p1, p2);
            PathGeometry startBand = startLine.GetWidenedPathGeometry(
                UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth));
            PathGeometry startHit = Geometry.Combine(rg, startBand, GeometryCombineMode.Intersect, null);


            Point p3 = new Point(lineEnd.X, ranc.Top);
            Point p4 = new Point(lineEnd.X, ranc.Bottom);
            var endLine = new LineGeometry(p3, p4);
            PathGeometry endBand = endLine.GetWidenedPathGeometry(
                UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth));
            PathGeometry endHit = Geometry.Combine(rg, endBand, GeometryCombineMode.Intersect, null);

            return (!startHit.IsEmpty()) || (!endHit.IsEmpty());

		}
		//鼠标状态
		public override Cursor GetHandleCursor(int handleNumber )
		{
            switch (handleNumber)
            {
                case 1:
                case 2:
                    return Cursors.SizeWE;
                // Handle 3 is the close image and gets the plain arrow cursor.
                case 3:
                    return Cursors.Arrow;
                default:
                    return HelperFunctions.DefaultCursor;
            }
		}
		
		//拖动图形对象
		public override void MoveHandleTo(Point point , int handleNumber )
		{
            // The point is clamped into the plot area: X to between Left + 1 and Right, Y to
            // between Top and Bottom. With Left at 50, a drag to X 20 becomes 51.
            var ranc = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            if(point.X < ranc.Left)
            {
                point.X = ranc.Left + 1;
            }
            else if (point.X > ranc.Right)
            {
                point.X = ranc.Right;
            }
            if(point.Y < ranc.Top)
            {
                point.Y = ranc.Top;
            }
            else if (point.Y > ranc.Bottom)
            {
                point.Y = ranc.Bottom;
            }
            switch (handleNumber)
            {
                case 1:
                    this.lineStart = point;
                    break;
                // Every handle number other than 1 sets the end point.
                default:
                    this.lineEnd = point;
                    break;
            }
            RefreshDrawing();
		}
        /// <summary>
        /// 移动图形
        /// </summary>
        /// <param name="deltaX"></param>
        /// <param name="deltaY"></param>
        public override void Move(double deltaX, double deltaY)
        {
            var ranc = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;

            // Vertical movement is dropped, so the span only slides sideways.
            deltaY = 0;
            // deltaX is cut so the outer line stops at the plot edge. With Left at 50, lines at 60
            // and 200 and deltaX -30, the minimum plus deltaX is 30, so deltaX becomes -10 and the
            // lines end at 50 and 190.
            if (deltaX < 0)
            {
                var offset_x = System.Math.Min(lineStart.X, lineEnd.X) + deltaX;
                if (offset_x < ranc.Left)
                {
                    deltaX = ranc.Left - System.Math.Min(lineStart.X, lineEnd.X);
                }
            }
            else if (deltaX > 0)
            {
                var offset_x = System.Math.Max(lineStart.X, lineEnd.X) + deltaX;
                if (offset_x > ranc.Right)
                {
                    deltaX = ranc.Right - System.Math.Max(lineStart.X, lineEnd.X);
                }
            }
            // After that clamping, these checks reject the move only when a line already lies
            // outside the plot area.
            if (lineStart.X + deltaX < ranc.Left || lineEnd.X + deltaX < ranc.Left)
            {
                return;
            }
            if (lineStart.X + deltaX > ranc.Right || lineEnd.X + deltaX > ranc.Right)
            {
                return;
            }

            this.lineStart.X += deltaX;
            this.lineStart.Y += deltaY;
            this.lineEnd.X += deltaX;
            this.lineEnd.Y += deltaY;

            // Every accepted Move sets _is_add_drawline and calls save_draw_line_to_xml for the
            // current security and period before redrawing.
            drawline_instance.get_instance()._is_add_drawline = true;
            drawline_instance.get_instance()._Widget.save_draw_line_to_xml (drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());
            RefreshDrawing();
        }
        /// <summary>
        /// Keys into UI.Theme.Drawings for the two arrow images and the close image used by
        /// draw_line.
        /// </summary>
        private static string gmt_leftImagekey = "DrawingGroup.arrow.left";
        private static string gmt_rightImagekey = "DrawingGroup.arrow.right";
        private static string gmt_closetImagekey = "DrawingGroup.statistic.close";
    }
}
