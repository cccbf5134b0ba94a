/*
 * Represents a ruler between two chart points. Two vertical lines at each point's X span the plot
 * height, a horizontal segment joins them at the end point's Y, and a count label sits above the
 * middle. The count is the horizontal distance over the width of one bar step, rounded and plus
 * one; the step comes from candle_info when the page candle canvas is visible, and from the x-axis
 * area width over its item count otherwise. MoveHandleTo keeps both points on one Y by copying the
 * dragged Y to the other point, while Move shifts both together and saves through the widget.
 * Contains and IntersectsWith test the same three strokes, except that Contains takes the
 * horizontal part as the segment between the stored points.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using System.Windows.Input;
using System.Xml.Serialization;

namespace Module.Charting
{
    public class GraphicsTimeRuler : GraphicsBase
    {
        /// <summary>
        /// The start point's X places the first vertical line, and its Y sets the label height.
        /// </summary>
        protected Point lineStart;
        /// <summary>
        /// The end point's X places the second vertical line, and its Y is where the connecting
        /// segment is drawn.
        /// </summary>
        protected Point lineEnd;

        public GraphicsTimeRuler(Point start,
                             Point end,
                             double lineWidth,
                             Color objectColor, int fuquan_state, int version, bool auto_resize = false)
        {
            // Both X values pass through make_point_fix_line, but the Y values are stored as
            // given, so they may differ until a handle is moved.
            start.X = drawline_instance.get_instance().make_point_fix_line(start.X);
            end.X = drawline_instance.get_instance().make_point_fix_line(end.X);
            lineStart = start;
            lineEnd = end;
            graphicsLineWidth = lineWidth;
            graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;
            Id = 79;               //时间尺id
            Name = "时间尺";
            RefreshDrawing();
        }

        public GraphicsTimeRuler()
            : this(
                new Point(0, 0), new Point(100, 100), 1, Colors.Yellow, 0, 1, false)
        {

        }

        /// <summary>
        /// Gets or sets the Start point of the line.
        /// </summary>
        public Point Start
        {
            get
            {
                return lineStart;
            }
            set
            {
                lineStart = value;
            }
        }

        /// <summary>
        /// Gets or sets the End point of the line.
        /// </summary>
        public Point End
        {
            get
            {
                return lineEnd;
            }
            set
            {
                lineEnd = value;
            }
        }

        /// <summary>
        /// Draws the line.
        /// </summary>
        /// <param name="drawingContext">The drawing context into which the line
        /// is drawn.</param>
        public override void Draw(DrawingContext drawingContext)
        {
            if (drawingContext == null)
            {
                throw new ArgumentNullException("drawingContext");
            }
            Rect rect = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            Point start = new Point(lineStart.X, rect.Top);
            Point end = new Point(lineStart.X, rect.Bottom);
            drawingContext.DrawLine(new Pen(new SolidColorBrush(ObjectColor), ActualLineWidth), start, end);

            start = new Point(lineEnd.X, rect.Top);
            end = new Point(lineEnd.X, rect.Bottom);
            drawingContext.DrawLine(new Pen(new SolidColorBrush(ObjectColor), ActualLineWidth), start, end);


            // The connecting segment uses lineEnd.Y at both ends, so it is drawn level even if the
            // stored Y values differ.
            start = new Point(lineStart.X, lineEnd.Y);
            end = new Point(lineEnd.X, lineEnd.Y);
            drawingContext.DrawLine(new Pen(new SolidColorBrush(ObjectColor), ActualLineWidth), start, end);

            // dis is the signed horizontal span between the two points.
            double dis = lineEnd.X - lineStart.X;
            double stick_width = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.stick_width;
            // stick_width is floored at 1. Spans shorter than that are then raised to one stick
            // width in the same direction; for example, a stick_width of 0.4 becomes 1, and a dis
            // of 0.3 becomes 1. A dis of exactly 0 takes the negative branch and becomes -1.
            if (stick_width < 1.0)
                stick_width = 1;
            if (Math.Abs(dis) < Math.Abs(stick_width))
                dis = dis > 0 ? stick_width : -stick_width;

            bool fenshi_visible = drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible;
            int candle_group_id = drawline_instance.get_instance()._Widget.candle_group_id;
            candle_info info = candle_instance.get_instance().get_candle_info(candle_group_id);
            double delta_index = -1;
            // delta_index is the pixel width of one bar step: point_width plus interval_width from
            // candle_info when the candle canvas is visible, otherwise axis_x_area width divided
            // by axis_x.get_count().
            if (fenshi_visible)
            {
                delta_index = info.point_width + info.interval_width;
            }
            else
            {
                delta_index = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x_area.Width / drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.get_count();
            }
            // |dis|/delta_index is rounded to the nearest integer by adding 0.5 and truncating,
            // then 1 is added. For example, dis 47 with delta_index 10 gives (int)(4.7+0.5)=5,
            // shown as 6.
            FormattedText label = Misc.make_formatted_text(((int)(Math.Abs(dis) / delta_index + .5) + 1).ToString(),
                                            new SolidColorBrush(ObjectColor), Constants.LabelFontSize);


            // The label starts 5 units left of the midpoint X and sits 18 units above lineStart.Y.
            Point point1 = new Point((lineStart.X + lineEnd.X) / 2 - 5, lineStart.Y - 18);

            drawingContext.DrawText(label, point1);

            base.Draw(drawingContext);
        }

        public override bool Contains(Point point, bool show_tip = false)
        {
            if (before_contains(point) == false)
                return false;
            // Get a new line geometry based on the two current endpoints.
            LineGeometry lineGeometry = new LineGeometry(lineStart, lineEnd);
            // The vertical strokes span the full plot height, while the horizontal part is tested
            // on the straight segment between the two stored points.
            Rect rect = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            Point start = new Point(lineStart.X, rect.Top);
            Point end = new Point(lineStart.X, rect.Bottom);
            LineGeometry lineGeometry1 = new LineGeometry(start, end);

            Point start2 = new Point(lineEnd.X, rect.Top);
            Point end2 = new Point(lineEnd.X, rect.Bottom);
            LineGeometry lineGeometry2 = new LineGeometry(start2, end2);

            // Return true if the point is contained along a narrow area.
            return lineGeometry.StrokeContains(
                    new Pen(Brushes.Black, LineHitTestWidth), point) || lineGeometry1.StrokeContains(
                    new Pen(Brushes.Black, LineHitTestWidth), point) || lineGeometry2.StrokeContains(
                    new Pen(Brushes.Black, LineHitTestWidth), point);
        }

        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            return new PropertiesGraphicsTimeRuler(this);
        }

        public override int HandleCount
        {
            get
            {
                return 2;
            }
        }
        /// <summary>
        /// Handle 1 is the start point; every other number, including 0 or out-of-range values,
        /// returns the end point.
        /// </summary>
        public override Point GetHandle(int handleNumber)
        {
            if (handleNumber == 1)
            {
                return lineStart;
            }
            else
            {
                return lineEnd;
            }
        }
        /// <summary>
        /// A selected ruler has handle 1 tested before handle 2, so where their rectangles overlap
        /// the start handle wins. The method returns 0 for a hit on the body and -1 for a miss.
        /// </summary>
        public override int MakeHitTest(Point point)
        {
            if (this.IsSelected)
            {
                for (int i = 1; i <= this.HandleCount; i++)
                {
                    if (GetHandleRectangle(i).Contains(point))
                    {
                        return i;
                    }
                }
            }
            if (Contains(point))
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }
        public override bool IntersectsWith(Rect rectangle)
        {
            // A selection rectangle selects the ruler if it meets the widened area of any of the
            // three strokes. Unlike in Contains, the horizontal stroke here is built at lineEnd.Y,
            // matching Draw.
            RectangleGeometry r = new RectangleGeometry(rectangle);


            Rect rect = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            Point start = new Point(lineStart.X, rect.Top);
            Point end = new Point(lineStart.X, rect.Bottom);
            LineGeometry lineGeometry1 = new LineGeometry(start, end);
            var line_hit_area1 = lineGeometry1.GetWidenedPathGeometry(new Pen(Brushes.Black, LineHitTestWidth));
            PathGeometry p1 = Geometry.Combine(r, line_hit_area1, GeometryCombineMode.Intersect, null);

            Point start2 = new Point(lineEnd.X, rect.Top);
            Point end2 = new Point(lineEnd.X, rect.Bottom);
            LineGeometry lineGeometry2 = new LineGeometry(start2, end2);
            var line_hit_area2 = lineGeometry2.GetWidenedPathGeometry(new Pen(Brushes.Black, LineHitTestWidth));
            PathGeometry p2 = Geometry.Combine(r, line_hit_area2, GeometryCombineMode.Intersect, null);

            Point start3 = new Point(lineStart.X, lineEnd.Y);
            Point end3 = new Point(lineEnd.X, lineEnd.Y);
            LineGeometry lineGeometry3 = new LineGeometry(start3, end3);
            var line_hit_area3 = lineGeometry3.GetWidenedPathGeometry(new Pen(Brushes.Black, LineHitTestWidth));
            PathGeometry p3 = Geometry.Combine(r, line_hit_area3, GeometryCombineMode.Intersect, null);

            return (!p1.IsEmpty() || !p2.IsEmpty() || !p3.IsEmpty());
        }

        /// <summary>
        /// Return the appropriate cursor for the selected handle number.
        /// </summary>
        /// <param name="handleNumber">The handle number to return the cursor for.
        /// </param>
        /// <returns>The appropriate cursor for the selected handle number.</returns>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            switch (handleNumber)
            {
                case 1:
                    return Cursors.SizeNWSE;
                case 2:
                    return Cursors.SizeNWSE;
                default:
                    return HelperFunctions.DefaultCursor;
            }
        }

        /// <summary>
        /// Move the request handle to the point specified.
        /// </summary>
        /// <param name="point">The point to move the handle to.</param>
        /// <param name="handleNumber">The handle number to move.</param>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            if (DrawingCanvas_instance.get_instance()._is_ci_xi_state && drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible == true)
            {
                point = drawline_instance.get_instance().get_cur_mouse_cixi_point(point, true);
            }
            point.X = drawline_instance.get_instance().make_point_fix_line(point.X);
            // Dragging either handle copies its Y onto the other point, so both share one Y
            // afterwards and the connecting segment and label follow the pointer.
            if (handleNumber == 1)
            {
                lineStart = point;
                lineEnd.Y = point.Y;
            }
            else
            {
                lineEnd = point;
                lineStart.Y = point.Y;
            }
            RefreshDrawing();
        }

        /// <summary>
        /// Move the shape.
        /// </summary>
        /// <param name="deltaX">Horizontal amount to move.</param>
        /// <param name="deltaY">Vertical amount to move.</param>
        public override void Move(double deltaX, double deltaY)
        {
            // Only the new start X is checked with IsCanMove; when it is rejected, neither point
            // moves.
            if (!IsCanMove(lineStart.X + deltaX))
                return;
            lineStart.X += deltaX;
            lineStart.Y += deltaY;
            lineEnd.X += deltaX;
            lineEnd.Y += deltaY;
            // Each accepted Move sets _is_add_drawline and saves the drawings for the current
            // security and period before redrawing.
            drawline_instance.get_instance()._is_add_drawline = true;
            drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());
            RefreshDrawing();
        }
    }
}
