using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Reflection;

namespace Module.Charting
{
    /// <summary>
    /// Shows two horizontal levels, a dotted vertical line between their midpoints, the price
    /// difference and the percent change.
    /// </summary>
    public class GraphicsAmplitudeRuler : GraphicsBase
    {
        /// <summary>
        /// start,end都参照主图
        /// </summary>
        // Line end points
        protected Point lineStart;
        protected Point lineEnd;

        /// <summary>
        /// Constructor for a line object.
        /// </summary>
        /// <param name="start">The first point representing the start of the line.</param>
        /// <param name="end">The end point defining the size and direction of the line.</param>
        /// <param name="lineWidth">The width of the line stroke.</param>
        /// <param name="objectColor">The color of the line stroke.</param>
        public GraphicsAmplitudeRuler(Point start, Point end, double lineWidth, Color objectColor, int fuquan_state, int version, bool auto_resize = false)
        {
            // X of both ends is snapped when built; Y stays as given.
            start.X = drawline_instance.get_instance().make_point_fix_line(start.X);
            this.lineStart = start;
            end.X = drawline_instance.get_instance().make_point_fix_line(end.X);
            this.lineEnd = end;

            graphicsLineWidth = lineWidth;
            graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;
            // Id 88 marks this drawing type; ids act as type groups.
            Id = 88;
            Name= "幅度尺";
            RefreshDrawing();
        }

        /// <summary>
        /// Default (and parameterless) constructor. Creates a line with a default size.
        /// </summary>
        public GraphicsAmplitudeRuler()
            : this(new Point(0, 0), 
            new Point(100, 100),
            1, 
            Colors.Yellow, 0, 1, false)
        {
        }

        /// <summary>
        /// 返回测量幅度时起点
        /// </summary>
        public Point Start
        {
            // The setters store the value as given, with no X snap and no redraw; the caller must
            // call RefreshDrawing.
            get { return lineStart; }
            set { lineStart = value; }
        }

        /// <summary>
        /// 返回测量幅度时的终点
        /// </summary>
        public Point End
        {
            get { return lineEnd; }
            set { lineEnd = value; }
        }

        // Draws this line object to the specified drawing context.
        public override void Draw(DrawingContext drawingContext)
        {
            // Attempting to draw using no DrawingContext causes an Exception to be thrown
            if (null == drawingContext) { throw new ArgumentNullException("drawingContext"); }

            // The top and bottom levels span from start X to end X, one at each end's Y.
            Point point_1 = new Point(lineStart.X, lineStart.Y);
            Point point_2 = new Point(lineEnd.X, lineStart.Y);
            drawingContext.DrawLine(
        new Pen(
          new SolidColorBrush(ObjectColor),
            ActualLineWidth),
            point_1, point_2);

            point_1 = new Point(lineStart.X, lineEnd.Y);
            point_2 = new Point(lineEnd.X, lineEnd.Y);
            drawingContext.DrawLine(
    new Pen(
      new SolidColorBrush(ObjectColor),
        ActualLineWidth),
        point_1, point_2);

            // The dotted vertical line sits at the X midpoint and is 1 wider than the level lines.
            point_1 = new Point((lineStart.X + lineEnd.X) / 2.0, lineStart.Y);
            point_2 = new Point((lineStart.X + lineEnd.X) / 2.0, lineEnd.Y);
            Pen dashed_line = new Pen(
                new SolidColorBrush(ObjectColor),
                  ActualLineWidth + 1.0);

            dashed_line.DashStyle = DashStyles.Dot;
            drawingContext.DrawLine(dashed_line,
            point_1, point_2);

            // Prices come from screen Y through the widget, so labels follow the current axis
            // scale.
            double start_price = drawline_instance.get_instance()._Widget.get_y_price_from_point(lineStart.Y);
            double end_price = drawline_instance.get_instance()._Widget.get_y_price_from_point(lineEnd.Y);
            string price_format = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_y.format_string;
            // Smaller screen Y is higher on screen, so this case puts the start level above;
            // labels go below the start line and above the end line so they stay between the two.
            if(lineStart.Y< lineEnd.Y)
            {
                // The difference is start minus end, shown with the Y axis format, so its sign
                // depends on which level is the start.
                FormattedText ft = Misc.make_formatted_text((start_price - end_price).ToString(price_format), 
                    new SolidColorBrush(this.ObjectColor), Constants.LabelFontSize);
                Point tip_point = new Point((lineStart.X + lineEnd.X) / 2.0 + 3.0, lineStart.Y + 8);
                drawingContext.DrawText(ft, tip_point);

                // Percent change from start to end. Example: start 10, end 11 gives (1.1 - 1)*100
                // = "10.00%". A start price of 0 gives a non-finite result.
                ft= Misc.make_formatted_text(((end_price / start_price - 1f) * 100f).ToString("F2") + "%", 
                    new SolidColorBrush(this.ObjectColor), Constants.LabelFontSize);
                tip_point = new Point((lineStart.X + lineEnd.X) / 2.0 + 3.0, lineEnd.Y - 18);
                drawingContext.DrawText(ft, tip_point);
            }
            else
            {
                FormattedText ft = Misc.make_formatted_text((start_price - end_price).ToString(price_format), 
                    new SolidColorBrush(this.ObjectColor), Constants.LabelFontSize);
                // Start level is lower here, so its label goes above it and the end label below
                // the end line.
                Point tip_point = new Point((lineStart.X + lineEnd.X) / 2.0 + 3.0, lineStart.Y -18);
                drawingContext.DrawText(ft, tip_point);

                ft = Misc.make_formatted_text(((end_price / start_price - 1f) * 100.0).ToString("F2") + "%", 
                    new SolidColorBrush(this.ObjectColor), Constants.LabelFontSize);
                tip_point = new Point((lineStart.X + lineEnd.X) / 2.0 + 3.0, lineEnd.Y + 8);
                drawingContext.DrawText(ft, tip_point);
            }

            base.Draw(drawingContext);
        }

        // Determines if a given Point falls on this line
        // Used for HitTest calculations since lines do not have an inherent "Fill" area.
        public override bool Contains(Point point, bool show_tip = false)
        {
            // Points outside the plot area never hit.
            if (!before_contains(point))
            {
                return false;
            }

            Rect plot_area = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;


            Point point_1 = new Point(lineStart.X, lineStart.Y);
            Point point_2 = new Point(lineEnd.X, lineStart.Y);
            LineGeometry line = new LineGeometry(point_1, point_2);

            point_1 = new Point(lineStart.X, lineEnd.Y);
            point_2 = new Point(lineEnd.X, lineEnd.Y);
            LineGeometry line2 = new LineGeometry(point_1, point_2);

            point_1 = new Point((lineStart.X + lineEnd.X) / 2.0, lineStart.Y);
            point_2 = new Point((lineStart.X + lineEnd.X) / 2.0, lineEnd.Y);
            LineGeometry line3 = new LineGeometry(point_1, point_2);

            // The two levels and the dotted middle line all hit with the widened pen.
            return line3.StrokeContains(new Pen(Brushes.Black, LineHitTestWidth), point)
                ||line.StrokeContains(new Pen(Brushes.Black, LineHitTestWidth), point)||
                line2.StrokeContains(new Pen(Brushes.Black, LineHitTestWidth), point)
                ;
        }
        
        // 需要被序列化的属性值来自此方法。序列化时实际使用下面创建的对象
        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            // Saving goes through this properties object.
            return new PropertiesGraphicsAmplitudeRuler(this);
        }
        
        //
        // Overridden virtual function implementations.
        // Returns default behavior for standard HitTesting (no custom handles).
        //

        /// <summary>
        /// Handle count to use when hit-testing and when drawing grab-handles, etc.
        /// </summary>
        public override int HandleCount
        {
            get
            {
                // Handle 1 is Start and handle 2 is End; GetHandle maps any other number to End.
                return 2;
            }
        }

        /// <summary>
        /// Returns the point corresponding to the specified handle number (1-based).
        /// </summary>
        /// <param name="handleNumber">The 1-based handle number.</param>
        /// <returns>The handle that corresponds to the handle number.</returns>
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
        /// Hit-test this object to see if the mouse is over it or a grip-handle.
        /// If it is over a handle, the handle number is returned.
        /// If it is over the object, 0 is returned.
        /// If the object is not under the point, -1 is returned.
        /// </summary>
        /// <param name="point">The point to use when hit-testing this line.</param>
        /// <returns></returns>
        public override int MakeHitTest(Point point)
        {
            // See if over a handle. If so, return the handle number
            if (IsSelected)
            {
                for (int i = 1; i <= HandleCount; i++)
                {
                    // Ask a tracker about the state of this handle
                    Rect rect = GetHandleRectangle(i);

                    // Is this point over this grip?
                    if (rect.Contains(point)) { return i; }
                }
            }

            // See if over the object itself. If so, return 0. If so, return -1.
            if (Contains(point)) { return 0; }

            return -1;
        }

        // Does the specified rectangle intersect this line?
        public override bool IntersectsWith(Rect rectangle)
        {
            // Create a line geometry representing this line
            RectangleGeometry rgRect = new RectangleGeometry(rectangle);
            // Tests the two levels and the middle line that are drawn.
            GeometryGroup line = new GeometryGroup();
            line.Children.Add(new LineGeometry(lineStart, new Point(lineEnd.X, lineStart.Y)));
            line.Children.Add(new LineGeometry(new Point(lineStart.X, lineEnd.Y), lineEnd));
            line.Children.Add(new LineGeometry(new Point((lineStart.X + lineEnd.X) / 2.0, lineStart.Y),
                new Point((lineStart.X + lineEnd.X) / 2.0, lineEnd.Y)));
            PathGeometry linePath = line.GetWidenedPathGeometry(new Pen(Brushes.Black, LineHitTestWidth));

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
            switch (handleNumber)
            {
                case 1:
                    return Cursors.SizeNWSE;	// Top left
                case 2:
                    return Cursors.SizeNWSE;	// Bottom right
                default:
                    return HelperFunctions.DefaultCursor;
            }
        }

        /// <summary>
        /// 自已的顶点调到特定坐标
        /// </summary>
        /// <param name="point"></param>
        /// <param name="handleNumber"></param>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // While cixi snapping is on and the candle canvas is visible, the dragged point first
            // snaps to the mouse's cixi point, then X is snapped to a column.
            if (DrawingCanvas_instance.get_instance()._is_ci_xi_state && drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
            {
                point = drawline_instance.get_instance().get_cur_mouse_cixi_point(point, true);
            }
            point.X = drawline_instance.get_instance().make_point_fix_line(point.X);

            // 1 moves Start; any other number moves End.
            if (handleNumber == 1)
            {
                lineStart = point;
            }
            else
            {
                lineEnd = point;
            }

            RefreshDrawing();
        }

        //移动
        public override void Move(double deltaX, double deltaY)
        {

            // Only the shifted start X is checked against the plot area; if it fails, nothing
            // moves.
            if (!IsCanMove(lineStart.X + deltaX))
            {
                return;
            }

            lineStart.X += deltaX;
            lineStart.Y += deltaY;
            lineEnd.X += deltaX;
            lineEnd.Y += deltaY;

            // Every accepted move sets the flag and saves to local XML for the current security
            // and period.
            drawline_instance.get_instance()._is_add_drawline = true;

            drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period()); //记录到本地

            RefreshDrawing();
        }
    }
}
