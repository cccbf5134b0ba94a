/*
 * Draws a ray that begins at the start point, runs through the end point, and continues to the
 * edge of the main chart's plot region. It also supports selection and editing for the ray. Draw,
 * Contains and IntersectsWith all compute the far end with get_segline_start_end_point. They pick
 * its left or right result from whether lineEnd lies left of lineStart, so drawing, clicking and
 * box selection cover the same shape. The X of stored points passes through make_point_fix_line on
 * creation and on handle drops. A whole-shape move saves the drawn lines for the current security
 * and period.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;

namespace Module.Charting
{
    /// <summary>
    /// Represent line shaped graphics object
    /// </summary>
    public class GraphicsHalfLine : GraphicsBase
    {
        /// <summary>
        /// Ray origin (handle 1) and the point that sets its direction (handle 2).
        /// </summary>
        protected Point lineStart;
        protected Point lineEnd;

        /// <summary>
        /// Only X of each point is replaced by make_point_fix_line before storing. RefreshDrawing
        /// runs after all fields are set.
        /// </summary>
        public GraphicsHalfLine(Point start, Point end, double lineWidth,
            Color objectColor, int fuquan_state, int version, Boolean auto_resize = false)
        {

            var v_start = drawline_instance.get_instance().make_point_fix_line(start.X);
            start.X = v_start;
            var v_end = drawline_instance.get_instance().make_point_fix_line(end.X);
            end.X = v_end;

            lineStart = start;
            lineEnd = end;
            graphicsLineWidth = lineWidth;
            graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;

            Id = (int)GraphicsType.射线;
            Name = "射线";

            RefreshDrawing();
        }

        /// <summary>
        /// Default ray: (0,0) through (100,100), width 1.0, yellow, fuquan_state 0, version 1.
        /// </summary>
        public GraphicsHalfLine()
            : this(new Point(0, 0), new Point(100, 100), 1.0, Colors.Yellow, 0, 1, false)
        {
           
        }

        /// <summary>
        /// Setters assign directly, without make_point_fix_line or RefreshDrawing.
        /// </summary>
        public Point Start
        {
            get { return lineStart; }
            set { lineStart = value; }
        }

        public Point End
        {
            get { return lineEnd; }
            set { lineEnd = value; }
        }

        public override void Draw(DrawingContext drawingContext)
        {
            if (drawingContext == null)
                throw new ArgumentNullException("drawingContext");

            var v_A = lineStart;
            var v_b = lineEnd;

            // These must start as start and end. get_segline_start_end_point only swaps them when
            // start.X > end.X.
            Point v_left = v_A;
            Point v_right = v_b;

            //获取线段起始位置, 延长先到边界.
            get_segline_start_end_point(v_A, v_b, ref v_left, ref v_right);

            // Only the half beyond lineStart is drawn: toward the extended left point when the end
            // is left of the start, otherwise toward the extended right point.
            if (lineEnd.X < lineStart.X)
            {
                drawingContext.DrawLine(new Pen(new SolidColorBrush(ObjectColor), ActualLineWidth), lineStart, v_left);
            }
            else
            {
                drawingContext.DrawLine(new Pen(new SolidColorBrush(ObjectColor), ActualLineWidth), lineStart, v_right);
            }
            base.Draw(drawingContext);
        }

        //得到线段起始点, 以延长横坐标到坐标轴边界为准.
        private void get_segline_start_end_point(Point pt_start, Point pt_end, ref Point pt_left, ref Point pt_right)
        {
            if (pt_start.X > pt_end.X)
            {
                pt_left = pt_end;
                pt_right = pt_start;
            }

            // Absolute slope. The branches below choose whether Y grows or shrinks.
            var v_k = System.Math.Abs(pt_left.Y - pt_right.Y) / (System.Math.Abs(pt_left.X - pt_right.X));

            var v_main = drawline_instance.get_instance().get_cur_main_chart();

            // Horizontal: keep Y and span L to L + plot_area.Width.
            if (pt_left.Y == pt_right.Y)
            {
                pt_left.X = v_main.canvas.axis_y_area.Width + v_main.canvas.jihe_area.Width;
                pt_right.X = pt_left.X +  v_main.canvas.plot_area.Width;
            }
            else
            {
                // The line falls to the right in screen coordinates, so the left end climbs toward
                // Top and the right end drops toward Bottom.
                if (pt_left.Y < pt_right.Y)
                {
                    var v_left_add_y = v_k * (pt_left.X - v_main.canvas.axis_y_area.Width - v_main.canvas.jihe_area.Width);
                    // Stop at X = L if the rise needed stays below Top; otherwise stop on Top and
                    // solve for X.
                    if (v_left_add_y <= (pt_left.Y - v_main.canvas.axis_y_area.Top))
                    {
                        pt_left.X = v_main.canvas.axis_y_area.Width + v_main.canvas.jihe_area.Width;
                        pt_left.Y = pt_left.Y - v_left_add_y;
                    }
                    else
                    {
                        pt_left.X = pt_left.X - (pt_left.Y - v_main.canvas.axis_y_area.Top) / v_k;
                        pt_left.Y = v_main.canvas.axis_y_area.Top;
                    }

                    if (pt_left.X < v_main.canvas.axis_y_area.Width + v_main.canvas.jihe_area.Width)
                    {
                        pt_left.X = v_main.canvas.axis_y_area.Width + v_main.canvas.jihe_area.Width;
                    }

                    var v_right_add_y = (v_main.canvas.axis_y_area.Bottom - pt_right.Y) / v_k;
                    // End on Bottom if it is reached before plot_area.Right; otherwise end on
                    // plot_area.Right.
                    if (v_right_add_y  <= (v_main.canvas.plot_area.Right - pt_right.X))
                    {
                        pt_right.Y = v_main.canvas.axis_y_area.Bottom;
                        pt_right.X = pt_right.X + v_right_add_y;
                    }
                    else
                    {
                        pt_right.Y = pt_right.Y + ((v_main.canvas.plot_area.Right - pt_right.X) * v_k);
                        pt_right.X = v_main.canvas.plot_area.Right;
                    }
                }
                else
                {
                    // The line rises to the right, so the left end drops toward Bottom and the
                    // right end climbs toward Top.
                    var v_left_add_y = v_k * (pt_left.X - v_main.canvas.axis_y_area.Width - v_main.canvas.jihe_area.Width);
                    if (v_left_add_y <= (v_main.canvas.axis_y_area.Bottom - pt_left.Y))
                    {
                        pt_left.X = v_main.canvas.axis_y_area.Width + v_main.canvas.jihe_area.Width;
                        pt_left.Y = pt_left.Y + v_left_add_y;
                    }
                    else
                    {
                        pt_left.X = pt_left.X - (v_main.canvas.axis_y_area.Bottom - pt_left.Y) / v_k;
                        pt_left.Y = v_main.canvas.axis_y_area.Bottom;
                    }

                    if (pt_left.X < v_main.canvas.axis_y_area.Width + v_main.canvas.jihe_area.Width)
                    {
                        pt_left.X = v_main.canvas.axis_y_area.Width + v_main.canvas.jihe_area.Width;
                    }

                    // The left Y is additionally capped at plot_area.Bottom.
                    if (pt_left.Y > v_main.canvas.plot_area.Bottom)
                    {
                        pt_left.Y = v_main.canvas.plot_area.Bottom;
                    }

                    var v_right_add_y = (pt_right.Y - v_main.canvas.axis_y_area.Top) / v_k;
                    // End on Top if it is reached before plot_area.Right; otherwise end on Right,
                    // raising Y by slope times the remaining width.
                    if (v_right_add_y <= (v_main.canvas.plot_area.Right - pt_right.X))
                    {
                        pt_right.Y = v_main.canvas.axis_y_area.Top;
                        pt_right.X =  pt_right.X + v_right_add_y;
                    }
                    else
                    {
                        pt_right.Y = pt_right.Y - ((v_main.canvas.plot_area.Right - pt_right.X) * v_k);
                        pt_right.X = v_main.canvas.plot_area.Right;
                    }

                }
            }
        }

        public override bool Contains(Point point, bool show_tip = false)
        {
            if (!before_contains(point))
                return false;
            
            var v_A = lineStart;
            var v_B = lineEnd;

            Point v_left = v_A;
            Point v_right = v_B;

            //获取线段起始位置, 延长先到边界.
            get_segline_start_end_point(v_A, v_B, ref v_left, ref v_right);

            // Same direction rule as Draw, so the clickable area is the drawn ray widened to
            // LineHitTestWidth.
            LineGeometry l1 = (lineEnd.X < lineStart.X) ? new LineGeometry(lineStart, v_left) : new LineGeometry(lineStart, v_right);
            return l1.StrokeContains(
                new Pen(Brushes.Black, LineHitTestWidth), point);
        }

        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            return new PropertiesGraphicsHalfLine(this);
        }

        #region Handles Code

        public override int HandleCount
        {
            get { return 2; }
        }

        public override Point GetHandle(int handleNumber)
        {
            return (handleNumber == 1 ? lineStart : lineEnd);
        }

        /// <summary>
        /// Returns the handle number (1..HandleCount) when the shape is selected and the point is
        /// inside a handle rectangle, 0 for a hit on the ray, and -1 otherwise.
        /// </summary>
        public override int MakeHitTest(Point point)
        {
            if (IsSelected)
                for (int i = 1; i <= HandleCount; i++)
                    if (GetHandleRectangle(i).Contains(point))
                        return i;
            if (Contains(point))
                return 0;
            return -1;
        }

        public override bool IntersectsWith(Rect rectangle)
        {
            RectangleGeometry r1 = new RectangleGeometry(rectangle);
            // Box selection uses the extended ray, not just the start-to-end segment. The shape is
            // selected if the widened ray overlaps the rectangle at all.
            Point v_left = lineStart;
            Point v_right = lineEnd;
            get_segline_start_end_point(lineStart, lineEnd, ref v_left, ref v_right);
            PathGeometry p1 = new LineGeometry(
                lineStart, lineEnd.X < lineStart.X ? v_left : v_right).GetWidenedPathGeometry(
                new Pen(Brushes.Black, LineHitTestWidth));
            return !Geometry.Combine(r1, p1,
                GeometryCombineMode.Intersect, null).IsEmpty();
        }

        public override Cursor GetHandleCursor(int handleNumber)
        {
            switch (handleNumber)
            {
                case 1:
                case 2:
                    return Cursors.SizeNWSE;
                default:
                    return HelperFunctions.DefaultCursor;
            }
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // When the ci_xi state is on and the candle canvas is visible, the dropped point is
            // first replaced by get_cur_mouse_cixi_point. Then its X goes through
            // make_point_fix_line.
            if ((DrawingCanvas_instance.get_instance()._is_ci_xi_state && (drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)))
            {
                point = drawline_instance.get_instance().get_cur_mouse_cixi_point(point, true);
            }

            var v_x = drawline_instance.get_instance().make_point_fix_line(point.X);
            point.X = v_x;
            switch (handleNumber)
            {
                case 1:
                    lineStart = point;
                    break;
                default:
                    lineEnd = point;
                    break;
            }
            RefreshDrawing();
        }

        public override void Move(Double deltaX, Double deltaY)
        {
            // Only the proposed start X is checked. If IsCanMove rejects it, neither point moves
            // and nothing is saved.
            if (!IsCanMove(lineStart.X + deltaX))
                return;

            lineStart.X += deltaX;
            lineStart.Y += deltaY;
            lineEnd.X += deltaX;
            lineEnd.Y += deltaY;
            
            //保存画线信息
            drawline_instance.get_instance()._is_add_drawline = true;
            // The _is_add_drawline flag is set before the save. RefreshDrawing follows, so the ray
            // is re-extended from its new points on the next draw.
            drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());

            RefreshDrawing();
        }
        #endregion
    }
}
