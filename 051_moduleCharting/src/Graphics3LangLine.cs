using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Reflection;

namespace Module.Charting
{
    /// <summary>
    /// 三浪线
    /// </summary>
    public class Graphics3LangLine : GraphicsBase
    {
        // Line end points
        public Point point1;
        /// <summary>
        /// Handles 2 and 3 are the wave's turning points; handle 4 is the projected end.
        /// </summary>
        public Point point2;
        public Point point3;
        public Point point4;

        //
        // Constructors
        //

        /// <summary>
        /// Default (and parameterless) constructor. Creates a line with a default size.
        /// </summary>
        public Graphics3LangLine()
            : this(new Point(0, 0), new Point(100, 100), new Point(100, 100), new Point(100, 100), 1, Colors.Yellow, 0, 1)
        {
        }

        /// <summary>
        /// Constructor for a line object.
        /// </summary>
        /// <param name="pt1">The first point representing the start of the line.</param>
        /// <param name="pt2">The end point defining the size and direction of the line.</param>
        /// <param name="lineWidth">The width of the line stroke.</param>
        /// <param name="objectColor">The color of the line stroke.</param>
        public Graphics3LangLine(Point pt1, Point pt2, double lineWidth, Color objectColor, int fuquan_state, int version, bool auto_resize = false)
        {
            //debug:对齐X轴
            pt1.X = drawline_instance.get_instance().make_point_fix_line(pt1.X);
            // X is snapped by make_point_fix_line before storing, so every point lies on a column
            // the chart accepts.
            this.point1 = pt1;
            pt2.X = drawline_instance.get_instance().make_point_fix_line(pt2.X);
            this.point2 = pt2;

            // Point 3 and point 4 are each placed one more delta_x to the right, so the three legs
            // share the width of the first leg.
            double delta_x = pt2.X - pt1.X;
            double point3_x = drawline_instance.get_instance().make_point_fix_line(pt2.X + delta_x);
            // Point 3 steps back from point 2 by 0.618 of the first leg's height. Example:
            // pt1.Y=100, pt2.Y=200 gives point3_y = 200 - 100*0.618 = 138.2.
            double point3_y = pt2.Y - (pt2.Y - pt1.Y) * 0.618;
            this.point3 = new Point(point3_x, point3_y);

            double point4_x = drawline_instance.get_instance().make_point_fix_line(point3_x + delta_x);
            // Point 4 extends from point 2 by 1.618 of the first leg's height. Example: pt1.Y=100,
            // pt2.Y=200 gives point4_y = 100*1.618 + 200 = 361.8.
            double point4_y = (pt2.Y - pt1.Y) * 1.618 + pt2.Y;
            this.point4 = new Point(point4_x, point4_y);

            graphicsLineWidth = lineWidth;
            graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;
            // Id 58 marks this drawing type; ids are not unique, so they act as a type group.
            Id = 58;
            Name = "三浪线";
            RefreshDrawing();
        }

        /// <summary>
        /// Used when all four points are already known, for example when restoring a saved drawing;
        /// only X is snapped and no ratios are applied.
        /// </summary>
        public Graphics3LangLine(Point pt1, Point pt2, Point pt3, Point pt4, double lineWidth, Color objectColor, int fuquan_state, int version, bool auto_resize = false)
        {
            //debug:对齐X轴
            pt1.X = drawline_instance.get_instance().make_point_fix_line(pt1.X); 
            this.point1 = pt1;
            pt2.X = drawline_instance.get_instance().make_point_fix_line(pt2.X);
            this.point2 = pt2;
            pt3.X = drawline_instance.get_instance().make_point_fix_line(pt3.X);
            this.point3 = pt3;
            pt4.X = drawline_instance.get_instance().make_point_fix_line(pt4.X);
            this.point4 = pt4;

            graphicsLineWidth = lineWidth;
            graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;
            Id = 58;
            Name = "三浪线";
            RefreshDrawing();
        }

        // Draws this line object to the specified drawing context.
        public override void Draw(DrawingContext drawingContext)
        {
            // Attempting to draw using no DrawingContext causes an Exception to be thrown
            if (null == drawingContext) { throw new ArgumentNullException("drawingContext"); }


            // Three separate segments: 1 to 2, 2 to 3, 3 to 4.
            drawingContext.DrawLine(
        new Pen(
          new SolidColorBrush(ObjectColor),
            ActualLineWidth),
            point1, point2);
            drawingContext.DrawLine(
        new Pen(
          new SolidColorBrush(ObjectColor),
            ActualLineWidth),
            point2, point3);
            drawingContext.DrawLine(
        new Pen(
          new SolidColorBrush(ObjectColor),
            ActualLineWidth),
            point3, point4);


            // Called last so the selection handles are drawn over the lines.
            base.Draw(drawingContext);
        }

        // Determines if a given Point falls on this line
        // Used for HitTest calculations since lines do not have an inherent "Fill" area.
        public override bool Contains(Point point, bool show_tip = false)
        {
            // Points outside the main chart's plot area never hit, even if they lie on a segment's
            // extension.
            if (!before_contains(point))
            {
                return false;
            }

            LineGeometry line = new LineGeometry(point1, point2);

            LineGeometry line2 = new LineGeometry(point2, point3);

            LineGeometry line3 = new LineGeometry(point3, point4);

            // Each leg is tested with a widened pen of LineHitTestWidth, so a click near a thin
            // line still counts.
            return line.StrokeContains(new Pen(Brushes.Black, LineHitTestWidth), point) ||
                line2.StrokeContains(new Pen(Brushes.Black, LineHitTestWidth), point) ||
                line3.StrokeContains(new Pen(Brushes.Black, LineHitTestWidth), point);
        }

        // Creates an object used for serializing this line
        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            // Saving goes through this properties object, not through the visual itself.
            return new PropertiesGraphics3LangLine(this);
        }

        //
        // Handles (for customizing) functions
        //

        /// <summary>
        /// Handle count to use when hit-testing and when drawing grab-handles, etc.
        /// </summary>
        public override int HandleCount
        {
            get
            {
                // Must match the handles GetHandle serves; DrawTracker and MakeHitTest loop
                // 1..HandleCount.
                return 4;
            }
        }

        //Returns the point corresponding to the specified handle number (1-based).
        public override Point GetHandle(int handleNumber)
        {
            if (handleNumber == 1)
            {
                return point1;
            }
            else if (handleNumber == 2)
            {
                return point2;
            }
            else if (handleNumber == 3)
            {
                return point3;
            }
            else
            {
                // Any number other than 1 to 3, including 0 or out of range, returns point4.
                return point4;
            }
        }

        // Hit-test to determine if the specified point is over the caller's line
        // or one if its handles. If it is over a handle, the handle number is returned.
        // If it is over the object, 0 is returned. If the object is not under the point,
        // -1 is returned.
        public override int MakeHitTest(Point point)
        {
            // See if over a handle. If so, return the handle number
            if (IsSelected)
            {
                // Handles are checked before the body, so a click on a handle that also lies on a
                // leg returns the handle number.
                for (int i = 1; i <= HandleCount; i++)
                {
                    // Ask a tracker about the state of this handle
                    Rect rect = GetHandleRectangle(i);

                    // Is this point over this grip?
                    if (rect.Contains(point))
                    {
                        return i;
                    }
                }
            }

            // See if over the object itself. If so, return 0. If so, return -1.
            if (Contains(point))
            {
                // 0 means the body was hit; positive values are handle numbers.
                return 0;
            }

            return -1;
        }

        // Does the specified rectangle intersect this line?
        public override bool IntersectsWith(Rect rectangle)
        {
            // Create a line geometry representing this line
            RectangleGeometry rgRect = new RectangleGeometry(rectangle);
            // All three legs are tested against the rectangle.
            GeometryGroup line = new GeometryGroup();
            line.Children.Add(new LineGeometry(point1, point2));
            line.Children.Add(new LineGeometry(point2, point3));
            line.Children.Add(new LineGeometry(point3, point4));
            PathGeometry linePath = line.GetWidenedPathGeometry(new Pen(System.Windows.Media.Brushes.Black, LineHitTestWidth));

            // See if these two geometries intersect.
            PathGeometry pgIntersect = Geometry.Combine(rgRect, linePath, GeometryCombineMode.Intersect, null);
            return !pgIntersect.IsEmpty();
        }

        /// <summary>
        /// Returns whether the specified handle is for resizing horizontally, vertically or diagonally.
        /// </summary>
        /// <param name="handleNumber">The handle id to analyze.</param>
        /// <returns>A cursor corresponding to the resize direction for the handle.</returns>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            // All four handles share the same diagonal cursor.
            switch (handleNumber)
            {
                case 1:
                    return Cursors.SizeNWSE;	// Top left
                case 2:
                    return Cursors.SizeNWSE;	// Bottom right
                case 3:
                    return Cursors.SizeNWSE;
                case 4:
                    return Cursors.SizeNWSE;
                default:
                    return HelperFunctions.DefaultCursor;
            }
        }

        //Moves the specified handle to the specified point. Used for resizing.

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // The dragged X is snapped the same way as in the constructors.
            point.X = drawline_instance.get_instance().make_point_fix_line(point.X);

            if (handleNumber == 1)
            {
                point1 = point;
            }
            else if (handleNumber == 2)
            {
                point2 = point;

            }
            else if (handleNumber == 3)
            {
                point3 = point;
            }
            else
            {
                // Any handle number other than 1 to 3 moves point4.
                point4 = point;
            }

            // Only while the current tool is Lang3Line does dragging handle 2 recompute points 3
            // and 4 from the first leg; once the drawing is finished, handles move on their own.
            if (handleNumber == 2 && drawline_instance.get_instance().get_cur_page_DrawingCanvas().Tool == ToolType.Lang3Line)
            {
                double delta_x = point2.X - point1.X;
                double point3_x = drawline_instance.get_instance().make_point_fix_line(point2.X + delta_x);
                // As in the constructor, this goes back from point2.
                // Example: point1.Y=100, point2.Y=200 gives 200 - 61.8 = 138.2.
                double point3_y = point2.Y - (point2.Y - point1.Y) * 0.618;
                this.point3 = new Point(point3_x, point3_y);

                double point4_x = drawline_instance.get_instance().make_point_fix_line(point3_x + delta_x);
                // Point 4 is based on the new point3.Y. Example: 100*1.618 + 138.2 = 300.
                double point4_y = (point2.Y - point1.Y) * 1.618 + point3.Y;
                this.point4 = new Point(point4_x, point4_y);
            }

            RefreshDrawing();
        }


        //移动
        public override void Move(double deltaX, double deltaY)
        {

            // Only the shifted X of point1 is checked against the plot area; if it would leave it,
            // the whole move is dropped.
            if (!IsCanMove(this.point1.X + deltaX)) 
            {
                return;
            }

            point1.X += deltaX;
            point1.Y += deltaY;
            point2.X += deltaX;
            point2.Y += deltaY;
            point3.X += deltaX;
            point3.Y += deltaY;
            point4.X += deltaX;
            point4.Y += deltaY;

            // Flags that drawings changed, then saves them locally for the current security and
            // period on every Move call.
            drawline_instance.get_instance()._is_add_drawline = true;

            drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period()); //记录到本地

            RefreshDrawing();
        }

    }
}
