/*
 * Draws a straight segment between two points with a two-stroke arrowhead at the end point, and
 * lets the user select, drag and reshape it on a chart canvas. The X of each endpoint passes
 * through make_point_fix_line when the shape is built and when a handle is dropped, while Y is
 * kept as given. Handle 1 is the start and every other handle number is the end. Moving the whole
 * shape persists the drawn lines through save_draw_line_to_xml for the current security and
 * period, then redraws.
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
    public class GraphicsArrowLine : GraphicsBase
    {
        /// <summary>
        /// Shaft endpoints, edited by handle 1 (start) and handle 2 (end); the arrowhead always
        /// sits at lineEnd.
        /// </summary>
        protected Point lineStart;
        protected Point lineEnd;

        /// <summary>
        /// Only X of each point is replaced by make_point_fix_line before storing. RefreshDrawing
        /// runs last, after every field is set.
        /// </summary>
        public GraphicsArrowLine(Point start, Point end, double lineWidth,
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

            Id = (int)GraphicsType.箭头线段;
            Name = "箭头线段";

            RefreshDrawing();
        }

        /// <summary>
        /// Default shape: (0,0) to (100,100), width 1.0, yellow, fuquan_state 0, version 1.
        /// </summary>
        public GraphicsArrowLine()
            : this(new Point(0, 0), new Point(100, 100), 1.0, Colors.Yellow, 0, 1, false)
        {
           
        }

        /// <summary>
        /// Setters assign directly, without make_point_fix_line or RefreshDrawing, so the caller
        /// must trigger a redraw itself.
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

            // Prepare the pen
            Pen pen = new Pen(new SolidColorBrush(ObjectColor), ActualLineWidth);
            // Draw a line
            drawingContext.DrawLine(pen, lineStart, lineEnd);
                          
            // Direction angle of the shaft from start to end, in radians, as used by Cos/Sin
            // below.
            var v_b = System.Math.Atan2(lineEnd.Y - lineStart.Y, lineEnd.X - lineStart.X);

            // v_sqrt is the shaft length minus 10, so the barbs start 10 units back from the tip.
            // v_b1 is the angle that puts them about 7 units to either side. Example: (0,0) to
            // (110,0) gives v_sqrt = 100 and v_b1 = atan2(7,100) ≈ 0.07 rad.
            var v_sqrt = System.Math.Sqrt((lineEnd.X - lineStart.X) * (lineEnd.X - lineStart.X) + (lineEnd.Y - lineStart.Y) * (lineEnd.Y - lineStart.Y)) - 10;
            var v_b1 = System.Math.Atan2(7, v_sqrt);

            // Barb base points lie at distance v_sqrt from the start, rotated by -v_b1 and +v_b1
            // from the shaft. In the example they come out near (99.76, -6.98) and (99.76, 6.98).
            // Convert.ToSingle reduces the coordinates to float precision.
            Point x1 = new Point(System.Convert.ToSingle(lineStart.X + v_sqrt * System.Math.Cos(v_b - v_b1)),
                            System.Convert.ToSingle(lineStart.Y + v_sqrt * System.Math.Sin(v_b - v_b1)));

            Point x2 = new Point(System.Convert.ToSingle(lineStart.X + v_sqrt * System.Math.Cos(v_b + v_b1)),
                System.Convert.ToSingle(lineStart.Y + v_sqrt * System.Math.Sin(v_b + v_b1)));

            // Each barb is a line from its base point to lineEnd, drawn with the same pen as the
            // shaft.
            drawingContext.DrawLine(pen, x1, lineEnd);
            drawingContext.DrawLine(pen, x2, lineEnd);

            base.Draw(drawingContext);
        }

        /// <summary>
        /// The hit test covers only the shaft, widened to LineHitTestWidth. The arrowhead barbs are
        /// not tested.
        /// </summary>
        public override bool Contains(Point point, bool show_tip = false)
        {
            if (!before_contains(point))
                return false;

            LineGeometry l1 = new LineGeometry(lineStart, lineEnd);
            return l1.StrokeContains(
                new Pen(Brushes.Black, LineHitTestWidth), point);
        }

        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            return new PropertiesGraphicsArrowLine(this);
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
        /// inside a handle rectangle, 0 for a hit on the shaft, and -1 otherwise. Handles are
        /// checked first, so they win over the body.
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
            PathGeometry p1 = new LineGeometry(
                lineStart, lineEnd).GetWidenedPathGeometry(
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
            // first replaced by get_cur_mouse_cixi_point.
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
            // Only the proposed start X is checked. If IsCanMove rejects it, neither endpoint
            // moves and nothing is saved.
            if (!IsCanMove(lineStart.X + deltaX))
                return;

            lineStart.X += deltaX;
            lineStart.Y += deltaY;
            lineEnd.X += deltaX;
            lineEnd.Y += deltaY;

            //保存画线信息
            drawline_instance.get_instance()._is_add_drawline = true;
            // The _is_add_drawline flag is set before the save so the save call sees it.
            drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());

            RefreshDrawing();
        }
        #endregion
    }
}
