/*
 * Draws a chart ray that starts at lineStart, passes through lineEnd and runs on to the edge of
 * the current main chart's plot area. get_segline_start_end_point extends the segment both ways to
 * the plot borders, using the shared chart canvas geometry. Draw, Contains and IntersectsWith then
 * keep only the end on lineEnd's side, so what is hit-tested matches what is drawn. Handle drags
 * and whole-line moves update the two stored points and call RefreshDrawing, and Move also saves
 * the drawn lines to XML for the current security and period.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    public class GraphicsHalfLine : GraphicsBase
    {
        /// <summary>
        /// Both points are canvas coordinates. The constructor and MoveHandleTo pass X through
        /// make_point_fix_line, while the Start/End setters, Move and MoveLineWhenPush assign
        /// directly.
        /// </summary>
        protected Point lineStart;
        protected Point lineEnd;

        /// <summary>
        /// Shifts both points left by offset and leaves Y alone; it does not call RefreshDrawing
        /// itself.
        /// </summary>
        public override void MoveLineWhenPush(Double offset)
        {
            lineStart.X -= offset;
            lineEnd.X -= offset;
        }

        public GraphicsHalfLine(Point start, Point end, double lineWidth, Color objectColor, int fuquan_state, int version, bool auto_resize = false)
            : base()
        {
            start.X = drawline_instance.get_instance().make_point_fix_line(start.X);  //变为直线
            end.X = drawline_instance.get_instance().make_point_fix_line(end.X);

            lineStart = start;
            lineEnd = end;
            this.graphicsLineWidth = lineWidth;
            this.graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;
            this.Id = 48;
            this.Name = "射线";
            RefreshDrawing();
        }

        public GraphicsHalfLine()
            : this(new Point(0.0, 0.0),
                    new Point(100.0, 100.0),
                    1.0,
                    Colors.Yellow,
                    0,
                    1,
                    false)
        {
        }

        //系统加载该类通过该函数获取
        public Point Start
        {
            get { return this.lineStart; }
            set { lineStart = value; }
        }

        //系统加载该类通过该函数获取
        public Point End
        {
            get { return this.lineEnd; }
            set { lineEnd = value; }
        }

        public override void Draw(DrawingContext drawingContext)
        {
            if (drawingContext == null)
            {
                throw new ArgumentNullException("drawingContext");
            }

            Point pt_start = this.lineStart;
            Point pt_end = this.lineEnd;

            Point pt_left = pt_start;
            Point pt_right = pt_end;

            // Callers seed pt_left and pt_right with start and end; the helper returns both ends
            // extended to the plot borders.
            get_segline_start_end_point(pt_start, pt_end, ref pt_left, ref pt_right);

            // The ray runs toward lineEnd: to pt_left when lineEnd lies left of lineStart,
            // otherwise (equal X included) to pt_right. Example with left border 50, top 0, bottom
            // 400 and right edge 800: start (100,100) and end (200,200) give pt_right (400,400),
            // so the ray is drawn from (100,100) to (400,400).
            if (this.lineEnd.X < this.lineStart.X)
            {
                drawingContext.DrawLine(Factory.CreateFrozenPen(Factory.CreateFrozenSolidColorBrush(this.ObjectColor), this.ActualLineWidth),
                                         this.lineStart,
                                         pt_left);
            }
            else
            {
                drawingContext.DrawLine(Factory.CreateFrozenPen(Factory.CreateFrozenSolidColorBrush(this.ObjectColor), this.ActualLineWidth),
                                         this.lineStart,
                                         pt_right);
            }

            
            base.Draw(drawingContext);
        }

        /// <summary>
        /// Extends the line through both points until it meets the plot borders, returning the
        /// lower-X end in pt_left and the higher-X end in pt_right. The left border is
        /// axis_y_area.Width + jihe_area.Width, the top and bottom come from axis_y_area, and the
        /// right is plot_area.Right. Callers must pass pt_left = pt_start and pt_right = pt_end,
        /// because the swap only happens when the start lies to the right.
        /// </summary>
        private void get_segline_start_end_point(Point pt_start, Point pt_end, ref Point pt_left, ref Point pt_right)
        {
            if (pt_start.X > pt_end.X)
            {
                pt_left = pt_end;
                pt_right = pt_start;
            }

            // The slope is an absolute value; the branches below pick the direction by comparing
            // Y, which grows downward on screen.
            double slope = (Math.Abs(pt_left.Y - pt_right.Y)) / (Math.Abs(pt_left.X - pt_right.X));
            ChartCanvas canvas = drawline_instance.get_instance().get_cur_main_chart().canvas;
            // Horizontal line: span the full plot width and keep Y.
            if (pt_left.Y == pt_right.Y)
            {
                pt_left.X = canvas.axis_y_area.Width + canvas.jihe_area.Width;
                pt_right.X = pt_left.X + canvas.plot_area.Width;
                return;
            }


            double delta_x;
            // Left end above the right end: the left end climbs toward the top border and the
            // right end drops toward the bottom.
            if (pt_left.Y < pt_right.Y)
            {
                // height is the rise gained by walking back to the left border; if it fits below
                // the top, stop at the left border, otherwise stop where the line meets the top.
                // Example: slope 1, left point (100,100), left border 50, top 0 gives height 50 ≤
                // 100, so pt_left becomes (50,50).
                double height = slope * (pt_left.X - canvas.axis_y_area.Width - canvas.jihe_area.Width);
                if (height <= pt_left.Y - canvas.axis_y_area.Top)
                {
                    pt_left.X = canvas.axis_y_area.Width + canvas.jihe_area.Width;
                    pt_left.Y = pt_left.Y - height;
                }
                else
                {
                    pt_left.X = pt_left.X - (pt_left.Y - canvas.axis_y_area.Top) / slope;
                    pt_left.Y = canvas.axis_y_area.Top;
                }
                // Keeps the top-border intersection from lying left of the plot.
                if (pt_left.X < canvas.axis_y_area.Width + canvas.jihe_area.Width)
                {
                    pt_left.X = canvas.axis_y_area.Width + canvas.jihe_area.Width;
                }

                // delta_x is the run needed to reach the bottom border. If it fits before
                // plot_area.Right, the end lands on the bottom; otherwise it lands on the right
                // edge at the matching Y. Example: slope 1, right point (200,200) gives delta_x
                // 200 ≤ 600, so pt_right is (400,400).
                delta_x = (canvas.axis_y_area.Bottom - pt_right.Y) / slope;
                if (delta_x <= canvas.plot_area.Right - pt_right.X)
                {
                    pt_right.Y = canvas.axis_y_area.Bottom;
                    pt_right.X = pt_right.X + delta_x;
                }
                else
                {
                    pt_right.Y = pt_right.Y + (canvas.plot_area.Right - pt_right.X) * slope;
                    pt_right.X = canvas.plot_area.Right;
                }
            }
            else
            {
                // Mirror case for a line rising to the right: the left end drops toward the bottom
                // and the right end climbs toward the top.
                double height = slope * (pt_left.X - canvas.axis_y_area.Width - canvas.jihe_area.Width);
                if (height <= canvas.axis_y_area.Bottom - pt_left.Y)
                {
                    pt_left.X = canvas.axis_y_area.Width + canvas.jihe_area.Width;
                    pt_left.Y = pt_left.Y + height;
                }
                else
                {
                    pt_left.X = pt_left.X - (canvas.axis_y_area.Bottom - pt_left.Y) / slope;
                    pt_left.Y = canvas.axis_y_area.Bottom;
                }
                if (pt_left.X < canvas.axis_y_area.Width + canvas.jihe_area.Width)
                {
                    pt_left.X = canvas.axis_y_area.Width + canvas.jihe_area.Width;
                }
                // Only this branch also clamps Y to the plot bottom.
                if (pt_left.Y > canvas.plot_area.Bottom)
                {
                    pt_left.Y = canvas.plot_area.Bottom;
                }

                delta_x = (pt_right.Y - canvas.axis_y_area.Top) / slope;
                if (delta_x <= canvas.plot_area.Right - pt_right.X)
                {
                    pt_right.Y = canvas.axis_y_area.Top;
                    pt_right.X = pt_right.X + delta_x;
                }
                else
                {
                    pt_right.Y = pt_right.Y - (canvas.plot_area.Right - pt_right.X) * slope;
                    pt_right.X = canvas.plot_area.Right;
                }
            }
        }

        /// <summary>
        /// Tests the drawn ray, from lineStart to the clipped end on the side of lineEnd,
        /// widened to LineHitTestWidth.
        /// </summary>
        public override bool Contains(Point point, bool show_tip = false)
        {
            if (!before_contains(point))
            { return false; }
            // The pen uses LineHitTestWidth rather than the drawn width, so the clickable band can
            // be wider than the visible line.
            Pen pen = Factory.CreateFrozenPen(Brushes.Black, this.LineHitTestWidth);

            Point pt_start = this.lineStart;
            Point pt_end = this.lineEnd;

            Point pt_left = pt_start;
            Point pt_right = pt_end;

            get_segline_start_end_point(pt_start, pt_end, ref pt_left, ref pt_right);

            LineGeometry lg = (this.lineEnd.X < this.lineStart.X)
                ? new LineGeometry(this.lineStart, pt_left)
                : new LineGeometry(this.lineStart, pt_right);

            return lg.StrokeContains(pen, point);
        }

        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            return new PropertiesGraphicsHalfLine(this);
        }

        public override int HandleCount
        {
            // Handle 1 is lineStart and handle 2 is lineEnd; GetHandle and MoveHandleTo treat any
            // number other than 1 as lineEnd.
            get { return 2; }
        }

        public override Point GetHandle(int handleNumber)
        {
            if (handleNumber == 1)
            {
                return this.lineStart;
            }
            else
            {
                return this.lineEnd;
            }
        }

        /// <summary>
        /// Returns a 1-based handle number when the line is selected and the point is inside that
        /// handle's rectangle. It returns 0 when the point is on the ray and -1 otherwise. Handles
        /// are tested first, so they win where they overlap the ray.
        /// </summary>
        public override int MakeHitTest(Point point)
        {

            // check for selection
            if (this.IsSelected)
            {
                for (int i = 1; i <= this.HandleCount; i += 1)
                {
                    if (this.GetHandleRectangle(i).Contains(point))
                    { return i; }
                }
            }
            if (this.Contains(point))
            { return 0; }

            return -1;
        }

        /// <summary>
        /// Rectangle selection tests the ray from the start point to the plot edge, as Contains
        /// does.
        /// </summary>
        public override bool IntersectsWith(Rect rectangle)
        {
            RectangleGeometry rg = new RectangleGeometry(rectangle);
            Point pt_left = this.lineStart;
            Point pt_right = this.lineEnd;
            get_segline_start_end_point(this.lineStart, this.lineEnd, ref pt_left, ref pt_right);
            // The ray is widened by LineHitTestWidth so that a rectangle touching the band still
            // selects it.
            PathGeometry line = new LineGeometry(this.lineStart,
                                                     this.lineEnd.X < this.lineStart.X ? pt_left : pt_right).GetWidenedPathGeometry(
                Factory.CreateFrozenPen(Brushes.Black, this.LineHitTestWidth));
            return (!Geometry.Combine(
                rg,
                line,
                GeometryCombineMode.Intersect,
                null).IsEmpty());
        }

        public override Cursor GetHandleCursor(int handleNumber)
        {
            switch (handleNumber)
            {
                case 1: return Cursors.SizeNWSE;
                case 2: return Cursors.SizeNWSE;
                default: return HelperFunctions.DefaultCursor;
            }
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // With _is_ci_xi_state on and the candle canvas visible, the point is first replaced
            // by get_cur_mouse_cixi_point; X is then fixed as in the constructor.
            if (DrawingCanvas_instance.get_instance()._is_ci_xi_state
                && drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
            {
                point = drawline_instance.get_instance().get_cur_mouse_cixi_point(point, true);
            }
            point.X = drawline_instance.get_instance().make_point_fix_line(point.X);

            if (handleNumber == 1)
            {
                this.lineStart = point;
            }
            else
            {
                this.lineEnd = point;
            }
            RefreshDrawing();
        }

        public override void Move(Double deltaX, Double deltaY)
        {

            // IsCanMove checks only the shifted start X; if it refuses, neither point moves and
            // nothing is saved.
            if (IsCanMove(lineStart.X + deltaX))
            {
                lineStart.X += deltaX;
                lineStart.Y += deltaY;

                lineEnd.X += deltaX;
                lineEnd.Y += deltaY;

                // After a successful move, the flag is set and the lines are saved for the current
                // security and period before redrawing.
                drawline_instance.get_instance()._is_add_drawline = true;
                drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());
                RefreshDrawing();
            }
        }
    }
}
