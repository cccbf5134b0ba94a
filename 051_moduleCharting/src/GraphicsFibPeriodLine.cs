/*
 * Draws a chart marker made of vertical lines that span the main chart's plot area. One line sits
 * at the start point, labelled 1, and the others sit at Fibonacci multiples of the stick spacing
 * to the right or left of it. Only the sign of End.X − Start.X chooses where the lines go, and it
 * sets only their direction. Draw and Contains rebuild the same positions from the current chart
 * state on every call, so a click lands where the lines are drawn. The constructor and
 * MoveHandleTo snap X through make_point_fix_line and then call RefreshDrawing. Move shifts both
 * points and saves the drawings for the current security and period.
 */
using System;
using System.Linq; 
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Sdk; 
using Newtonsoft.Json; 
 
namespace Module.Charting
{
    public class GraphicsFibPeriodLine : GraphicsBase
    { 
        /// <summary>
        /// Draw and Contains read only its X, which anchors the first vertical line.
        /// </summary>
        protected Point lineStart;  
        /// <summary>
        /// Draw and Contains use only the sign of its X distance from lineStart, which picks the
        /// direction the lines spread in.
        /// </summary>
        protected Point lineEnd; 
        /// <summary>
        /// The direction stored by the last Draw that had a real end point, reused while the end
        /// point is still negative. The starting value of 1 makes a new line spread to the right.
        /// </summary>
        private double last_diff = 1;

        /// <summary>
        /// Only the X of each point is snapped with make_point_fix_line, and Y is kept as given.
        /// RefreshDrawing is called only after every field is set.
        /// </summary>
        public GraphicsFibPeriodLine(Point start, Point end, double lineWidth , Color objectColor, int fuquan_state, int version , bool auto_resize = false)
        {
            start.X = drawline_instance.get_instance().make_point_fix_line(start.X);
            end.X = drawline_instance.get_instance().make_point_fix_line(end.X);

            lineStart = start;
            lineEnd = end;
            graphicsLineWidth = lineWidth;
            graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;

            Id = 27;
            Name = "斐波那契周期线";

            RefreshDrawing();
        }
        /// <summary>
        /// Runs from (0,0) to (100,100) with width 1, yellow, fuquan_state 0 and version 1. The
        /// positive X distance makes the lines spread to the right.
        /// </summary>
        public GraphicsFibPeriodLine()
            : this(new Point(0, 0), new Point(100, 100), 1 /* The default value */, Colors.Yellow, 0, 1)
        {
        }

        //属性

        public Point Start
        {
            get
            {
                return lineStart;
            }
            // Stores the point as given. Unlike MoveHandleTo, X is not passed through
            // make_point_fix_line and RefreshDrawing is not called.
            set
            {
                lineStart = value;
            }
        }

        public Point End
        {
            get
            {
                return lineEnd;
            }
            // Like the Start setter, it neither snaps nor redraws.
            set
            {
                lineEnd = value;
            }
        }

        //方法    
        public override void Draw(DrawingContext drawingContext)
        {
            if (drawingContext == null)
            {
                throw new ArgumentNullException("drawingContext");
            }

            // Every line runs the full height of the plot area, so the Y of both handles is
            // ignored here.
            Rect rect = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;

            Point top_point = new Point(lineStart.X, rect.Top);
            Point bottom_point = new Point(lineStart.X, rect.Bottom);

            drawingContext.DrawLine(new Pen(new SolidColorBrush(ObjectColor), ActualLineWidth), top_point, bottom_point);

            var left_text = Misc.make_formatted_text("1", new SolidColorBrush(ObjectColor), Constants.LabelFontSize);
            // Labels sit 2 pixels right of their line at a fixed Y of 10, whatever the plot area's
            // top is.
            Point left_point = new Point(top_point.X + 2, 10);
            drawingContext.DrawText(left_text, left_point);


            // Pixels per stick. In the trend period it is the stick width alone, and in other
            // periods it is the stick width plus the gap between sticks.
            double stick_width = 0;
            if (drawline_instance.get_instance().get_cur_period() == Weldalio.Sdk.Periods.trend)
                stick_width = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.stick_width;
            else
                stick_width = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.stick_width +
                    drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.stick_interval;

            var diff = lineEnd.X - lineStart.X;

            // A negative coordinate marks an end point that is still being placed, and the stored
            // direction is used in that case. Otherwise the real diff is stored for later calls,
            // including Contains.
            if (lineEnd.X < 0 || lineEnd.Y < 0)   // 正在添加
                diff = last_diff;
            else
                last_diff = diff;

            double new_X = lineStart.X;

            // small_num and num walk the Fibonacci sequence. After the update in iteration i, num
            // holds the i-th term, so i = 3..7 gives 2, 3, 5, 8, 13. Stopping at i = 46 leaves num
            // at 1836311903, which stays below int.MaxValue.
            int small_num = 1;
            int num = 1;

            for (int i = 3; i <= 46; i++)
            {
                num = small_num + num;
                small_num = num - small_num;

                // The term 2 is skipped, so the first extra line is labelled 3. Each line sits
                // (num − 1) sticks from the start. With a spacing of 6, the lines labelled 3, 5
                // and 8 fall 12, 24 and 42 pixels away. A diff of zero counts as leftward.
                if (num != 2)
                {
                    if (diff > 0)
                        new_X = lineStart.X + stick_width * (num - 1);
                    else
                        new_X = lineStart.X - stick_width * (num - 1);

                    // Lines outside the plot area are skipped with continue, not break, so all 44
                    // terms are still tried.
                    if (new_X > rect.Right || new_X < rect.Left)
                        continue;

                    top_point = new Point(new_X, rect.Top);
                    bottom_point = new Point(new_X, rect.Bottom);
                    drawingContext.DrawLine(new Pen(new SolidColorBrush(ObjectColor), ActualLineWidth), top_point, bottom_point);

                    var text = Misc.make_formatted_text(Math.Abs(num).ToString(), new SolidColorBrush(ObjectColor), Constants.LabelFontSize);
                    Point text_point = new Point(new_X + 2, 10);
                    drawingContext.DrawText(text, text_point);
                }
            }

            // Called after the lines, so anything the base class draws is layered on top of them.
            base.Draw(drawingContext);
        }

        /// <summary>
        /// Tests the anchor line first, then rebuilds the same Fibonacci positions as Draw and
        /// tests each with a pen LineHitTestWidth wide. This method only reads last_diff, so while
        /// the end point is being placed it relies on the value Draw last stored.
        /// </summary>
        public override bool Contains(Point point,bool show_tip = false)
        {
            if (!before_contains(point))
            {
                return false;
            }

            Rect rect = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;

            Point top_point = new Point(lineStart.X, rect.Top);
            Point bottom_point = new Point(lineStart.X, rect.Bottom);

            LineGeometry line_geometry = new LineGeometry(top_point,bottom_point);

            if (line_geometry.StrokeContains(new Pen(Brushes.Black,
                    LineHitTestWidth), point))
            {
                return true;
            }

            // This must match the stick spacing in Draw, or hits would not line up with the drawn
            // lines.
            double stick_width = 0;
            if (drawline_instance.get_instance().get_cur_period() == Weldalio.Sdk.Periods.trend)
                stick_width = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.stick_width;
            else
                stick_width = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.stick_width +
                    drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.stick_interval;

            var diff = lineEnd.X - lineStart.X;

            if (lineEnd.X < 0 || lineEnd.Y < 0)   // 正在添加
                diff = last_diff; 

            double new_X = lineStart.X;

            int small_num = 1;
            int num = 1;

            for (int i = 3; i <= 46; i++)
            {
                num = small_num + num;
                small_num = num - small_num;

                if (num != 2)
                {
                    if (diff > 0)
                        new_X = lineStart.X + stick_width * (num - 1);
                    else
                        new_X = lineStart.X - stick_width * (num - 1);

                    if (new_X > rect.Right || new_X < rect.Left)
                        continue;

                    top_point = new Point(new_X, rect.Top);
                    bottom_point = new Point(new_X, rect.Bottom);
                    LineGeometry line_geometry2 = new LineGeometry(top_point, bottom_point);

                    if (line_geometry2.StrokeContains(new Pen(Brushes.Black,
                            LineHitTestWidth), point))
                    {
                        return true;
                    }

                }
            }

            return false;

        }

        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            return new PropertiesGraphicsFibPeriodLine(this);
        }

        #region Handles

        public override int HandleCount
        {
            get
            {
                return 2;
            }
        }

        /// <summary>
        /// Any number other than 1 returns the end point.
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

        // makes a hit test and returns the handle ID, if the point in question hits this object
        public override int MakeHitTest(Point point)
        {
            // Handles are tested first and only while the object is selected, so a handle wins
            // over the lines. The result is 1 or 2 for a handle, 0 for a line hit and −1 for a
            // miss.
            if (IsSelected)
            {
                for (int i = 1; i <= HandleCount; i++)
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

            return -1; 
        }

        /// <summary>
        /// The tested shape is the straight segment from lineStart to lineEnd, widened to
        /// LineHitTestWidth. The plot-area lines from Draw are not part of it.
        /// </summary>
        public override bool IntersectsWith(Rect rectangle)
        {
            var rectangleGeometry = new RectangleGeometry(rectangle);
            var lineGeometry = new LineGeometry(lineStart, lineEnd);
            // Create a PathGeometry that contains the widened outline of the GraphicsLine
            var areaGeometry = lineGeometry.GetWidenedPathGeometry(new Pen(Brushes.Black, LineHitTestWidth));
            // Perform a hit test on the rectangle geometry and widened geometry.
            // Get an empty geometry if they doesn't overlap and nonempty geometry if they do overlap.

            var combinedGeometry = Geometry.Combine(rectangleGeometry, areaGeometry, GeometryCombineMode.Intersect, null);
            // Check if any intersection is found    
            return !combinedGeometry.IsEmpty();
        }

        /// <summary>
        /// Both handles share the diagonal resize cursor, and any other number gets the default
        /// cursor.
        /// </summary>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            switch (handleNumber)
            {
                case 1:
                case 2:
                    return Cursors.SizeNWSE;
            }

            return HelperFunctions.DefaultCursor;
        }

        // Moves the specified handle to the specified point
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // Snapping X here keeps a dragged handle on the same positions the constructor
            // produces.
            point.X = drawline_instance.get_instance().make_point_fix_line(point.X);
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

        // Moves the object by the specified amount.
        public override void Move(double deltaX, double deltaY)
        {
            // Only the new start X is checked. If IsCanMove rejects it, neither point moves and
            // nothing is saved.
            if (!IsCanMove(lineStart.X + deltaX))
            {
                return;
            }

            lineStart.X += deltaX;
            lineStart.Y += deltaY;

            lineEnd.X += deltaX;
            lineEnd.Y += deltaY;

            // The flag is set before save_draw_line_to_xml stores the drawings of the current
            // security and period, and the redraw comes last.
            drawline_instance.get_instance()._is_add_drawline = true;

            drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(),drawline_instance.get_instance().get_cur_period());
            RefreshDrawing();
        }

        #endregion
    }
}
