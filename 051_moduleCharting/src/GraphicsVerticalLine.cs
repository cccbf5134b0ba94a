/*
 * Represents a vertical chart line kept as one point whose X alone sets where it is drawn. Draw,
 * Contains and IntersectsWith each rebuild a segment from the top to the bottom of the current
 * main chart's plot_area at that X, and no text label is drawn. X passes through
 * make_point_fix_line in the constructor and in MoveHandleTo. Move shifts the point, checks only
 * the new X with IsCanMove, and calls the widget's save_draw_line_to_xml before redrawing.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using System.Windows.Input;
using System.Xml.Serialization;

namespace Module.Charting
{
    public class GraphicsVerticalLine : GraphicsBase
    {
        /// <summary>
        /// Only X affects drawing and hit testing; Y is still stored, moved by Move, and used as
        /// the handle position.
        /// </summary>
        protected Point lineStart;

        public GraphicsVerticalLine(Point start,
                             double lineWidth,
                             Color objectColor, int fuquan_state, int version, bool auto_resize = false)
        {
            // X, which fixes where the line is drawn, passes through make_point_fix_line; Y is
            // stored unchanged.
            start.X = drawline_instance.get_instance().make_point_fix_line(start.X);
            lineStart = start;
            graphicsLineWidth = lineWidth;
            graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;
            Id = 55;               //垂直线
            Name = "垂直线";
            RefreshDrawing();
        }

        /// <summary>
        /// Builds a line at (0,0) with width 1, yellow, fuquan_state 0 and version 1.
        /// </summary>
        public GraphicsVerticalLine()
            : this(
                new Point(0, 0), 1, Colors.Yellow, 0, 1, false)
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
                // Assigns the point directly, bypassing make_point_fix_line and the RefreshDrawing
                // call made by the constructor and MoveHandleTo.
                lineStart = value;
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
            // plot_area is read on each call, so the line always runs the current plot height.
            Rect rect = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            Point start = new Point(lineStart.X, rect.Top);
            Point end = new Point(lineStart.X, rect.Bottom);
            drawingContext.DrawLine(new Pen(new SolidColorBrush(ObjectColor), ActualLineWidth), start, end);
            // Called after the stroke, so anything the base class draws lands on top of it.
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point, bool show_tip = false)
        {
            // When before_contains returns false, the point misses without building any geometry.
            if (before_contains(point) == false)
                return false;
            Rect rect = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            Point start = new Point(lineStart.X, rect.Top);
            Point end = new Point(lineStart.X, rect.Bottom);
            // The hit segment covers the full plot height, so a click anywhere along the drawn
            // line counts, not only one near the stored Y.
            LineGeometry lineGeometry = new LineGeometry(start, end);

            // Return true if the point is contained along a narrow area.
            return lineGeometry.StrokeContains(
                    new Pen(Brushes.Black, LineHitTestWidth), point);
        }

        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            return new PropertiesGraphicsVerticalLine(this);
        }

        public override int HandleCount
        {
            get
            {
                return 1;
            }
        }
        public override Point GetHandle(int handleNumber)
        {
            // handleNumber is ignored because there is a single handle; any number returns the
            // stored point.
            return lineStart;
        }
        /// <summary>
        /// Returns 1 for the handle when selected, 0 for a hit on the line, and -1 otherwise; the
        /// handle is checked first so it takes priority over the body.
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
            RectangleGeometry r = new RectangleGeometry(rectangle);

            Rect rect = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            Point start = new Point(lineStart.X, rect.Top);
            Point end = new Point(lineStart.X, rect.Bottom);
            LineGeometry lineGeometry1 = new LineGeometry(start, end);
            // Widening the segment by LineHitTestWidth turns it into an area, so a rectangle that
            // only nears the line still intersects it.
            var line_hit_area1 = lineGeometry1.GetWidenedPathGeometry(new Pen(Brushes.Black, LineHitTestWidth));
            PathGeometry p1 = Geometry.Combine(r, line_hit_area1, GeometryCombineMode.Intersect, null);

            return (!p1.IsEmpty());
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
            // With _is_ci_xi_state set and the current page's candle canvas visible, the point is
            // first replaced by get_cur_mouse_cixi_point.
            if (DrawingCanvas_instance.get_instance()._is_ci_xi_state && drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible == true)
            {
                point = drawline_instance.get_instance().get_cur_mouse_cixi_point(point, true);
            }
            point.X = drawline_instance.get_instance().make_point_fix_line(point.X);
            // Only handle 1 exists; any other number leaves the point in place but still
            // refreshes.
            if (handleNumber == 1)
            {
                lineStart = point;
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
            // When IsCanMove rejects the new X the whole move is skipped, including the Y shift
            // and the save.
            if (!IsCanMove(lineStart.X + deltaX))
                return;
            lineStart.X += deltaX;
            lineStart.Y += deltaY;
            // Each accepted Move flags _is_add_drawline and saves the drawings for the current
            // security and period.
            drawline_instance.get_instance()._is_add_drawline = true;
            drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());
            RefreshDrawing();
        }
    }
}
