/*
 * Draws an equal-period marker: a vertical line at the start point labelled 0, then lines repeated
 * at a fixed pixel step equal to End.X − Start.X until they leave the plot area. Each repeated
 * line carries a running stick count. Draw, Contains and IntersectsWith each build the step the
 * same way, so painting, clicking and rubber-band selection agree. That shared rule raises any
 * step shorter than the stick width, and never less than 1 pixel, to that minimum. MoveHandleTo
 * snaps handle X positions through make_point_fix_line, while Move shifts both handles and saves
 * the drawings. Both end with RefreshDrawing.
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
    /// <summary>
    /// 等周期线
    /// </summary>
    public class GraphicsPeriodLine : GraphicsBase
    { 
        /// <summary>
        /// Only its X shapes the drawn lines, and its Y matters only as the handle position.
        /// </summary>
        protected Point lineStart; // 起始点

        /// <summary>
        /// Its X distance from lineStart sets the step between lines, and the sign of that distance
        /// sets the direction.
        /// </summary>
        protected Point lineEnd; // 结束点

        /// <summary>
        /// Both X values are snapped by make_point_fix_line, and Y is kept. RefreshDrawing is
        /// called only after all fields are set.
        /// </summary>
        public GraphicsPeriodLine(Point start, Point end, double lineWidth , Color objectColor, int fuquan_state, int version , bool auto_resize = false)
        {
            start.X = drawline_instance.get_instance().make_point_fix_line(start.X);
            end.X = drawline_instance.get_instance().make_point_fix_line(end.X);

            lineStart = start;
            lineEnd = end;
            graphicsLineWidth = lineWidth;
            graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;

            Id = 26;
            Name = "等周期线";

            RefreshDrawing();
        }
         

        /// <summary>
        /// Runs from (0,0) to (100,100), giving a rightward step of 100 pixels, with width 1,
        /// yellow, fuquan_state 0 and version 1.
        /// </summary>
        public GraphicsPeriodLine()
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
            // The setters store points as given, without snapping or RefreshDrawing, unlike
            // MoveHandleTo.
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

            Rect rect = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;

            Point top_point = new Point(lineStart.X, rect.Top);
            Point bottom_point = new Point(lineStart.X, rect.Bottom);


            drawingContext.DrawLine(new Pen(new SolidColorBrush(ObjectColor), ActualLineWidth), top_point, bottom_point);

            // The start line is labelled 0 because the labels count sticks from it.
            var left_text = Misc.make_formatted_text("0", new SolidColorBrush(ObjectColor), Constants.LabelFontSize);
            Point left_point = new Point(top_point.X + 2 , 10);
            drawingContext.DrawText(left_text, left_point);

            var stick_width = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.stick_width;

            // The step is raised to at least stick_width2, which is the stick width but never less
            // than 1 pixel, so the loop always moves. For example, a stick width of 0.5 gives a
            // minimum of 1. A diff of 0.3 then becomes 1, and a diff of 0 or −0.3 becomes −1,
            // because only a positive diff keeps the rightward sign.
            var diff = lineEnd.X - lineStart.X;
            var stick_width2 = stick_width;
            if (stick_width2 < 1)
                stick_width2 = 1;
            if(Math.Abs(diff) < Math.Abs(stick_width2) )
            {
                diff = diff > 0 ? stick_width2 : - stick_width2;
            }


            double new_X = lineStart.X;

            // Pixels per stick for the labels. When the candle canvas is visible, it is one candle
            // plus its gap, taken from the candle group's info. Otherwise it is the x-axis area
            // width split evenly into 240 slots.
            bool is_stick = drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible;
            int group_id = drawline_instance.get_instance()._Widget.candle_group_id;
            candle_info info = candle_instance.get_instance().get_candle_info(group_id);
            double stick_point = -1;
            if (is_stick)
            {
                stick_point = info.point_width + info.interval_width; // K线宽度 = K线 + 间隔
            } else
            {
                stick_point = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x_area.Width / 240.0;
            }
            // Sticks per step, rounded up. For example, a 30-pixel step with 8-pixel sticks gives
            // 3.75, rounded up to 4, so the lines read 4, 8, 12. A leftward step gives negative
            // counts, which is why the label uses Math.Abs.
            int forward_index = (int)Math.Ceiling(diff / stick_point);
            int num_text = 0;
            while (true)
            {
                // The step is added before the check, so the start line is not drawn again. The
                // loop ends at the first position outside the plot area, and because each step is
                // at least 1 pixel that position is always reached.
                new_X += diff;
                if (Math.Abs(diff) < stick_width2 || new_X > rect.Right || new_X < rect.Left)
                {
                    break;
                }

                top_point = new Point(new_X, rect.Top);
                bottom_point = new Point(new_X, rect.Bottom);
                drawingContext.DrawLine(new Pen(new SolidColorBrush(ObjectColor), ActualLineWidth), top_point, bottom_point);

                num_text += forward_index;
                var text = Misc.make_formatted_text(Math.Abs(num_text).ToString(), new SolidColorBrush(ObjectColor), Constants.LabelFontSize);
                Point text_point = new Point(new_X + 2, 10);
                drawingContext.DrawText(text, text_point); 
            }
            base.Draw(drawingContext);
        }

        /// <summary>
        /// Checks the start line first, then walks the same steps as Draw. It returns true at the
        /// first line the point falls on, or false once a step leaves the plot area.
        /// </summary>
        public override bool Contains(Point point,bool show_tip = false)
        {
            if (!before_contains(point))
            {
                return false;
            }

            Rect rect = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;

            var stick_width = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.stick_width;

            Point top_point = new Point(lineStart.X, rect.Top);
            Point bottom_point = new Point(lineStart.X, rect.Bottom);

            LineGeometry line_geometry = new LineGeometry(top_point,bottom_point); 

            if (line_geometry.StrokeContains(new Pen(Brushes.Black,
                    LineHitTestWidth), point))
            {
                return true;
            }  

            // Uses the same minimum step as Draw. Without it, a zero step would keep the do-while
            // loop at one X inside the plot area forever.
            var diff = lineEnd.X - lineStart.X;

            var stick_width2 = stick_width;
            if (stick_width2 < 1)
                stick_width2 = 1;
            if (Math.Abs(diff) < Math.Abs(stick_width2))
            {
                diff = diff > 0 ?  stick_width2 : - stick_width2;
            }

            double new_X = lineStart.X;
            do
            {
                new_X += diff ; 

                if (new_X > rect.Right || new_X < rect.Left)
                    return false;

                top_point = new Point(new_X, rect.Top);
                bottom_point = new Point(new_X, rect.Bottom);
                line_geometry = new LineGeometry(top_point, bottom_point);
            }
            while (!line_geometry.StrokeContains(new Pen(Brushes.Black,
                    LineHitTestWidth), point));

            return true;

        }

        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            return new PropertiesGraphicsPeriodLine(this);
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
            // Handles are tested first and only while the object is selected. The result is 1 or 2
            // for a handle, 0 for a line hit and −1 otherwise.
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
        /// The shape tested includes every repeated line. The start line and each stepped line
        /// inside the plot area are collected into one group, widened to LineHitTestWidth and
        /// intersected with the rectangle.
        /// </summary>
        public override bool IntersectsWith(Rect rectangle)
        {
            var rectangleGeometry = new RectangleGeometry(rectangle);
            Rect plot_rect = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            var min_step = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.stick_width;
            if (min_step < 1)
                min_step = 1;
            var step = lineEnd.X - lineStart.X;
            if (Math.Abs(step) < Math.Abs(min_step))
                step = step > 0 ? min_step : -min_step;
            var lineGeometry = new GeometryGroup();
            lineGeometry.Children.Add(new LineGeometry(new Point(lineStart.X, plot_rect.Top), new Point(lineStart.X, plot_rect.Bottom)));
            // Stops at the first step outside the plot area, and the minimum step of 1 pixel
            // guarantees it gets there.
            for (double x = lineStart.X + step; x >= plot_rect.Left && x <= plot_rect.Right; x += step)
                lineGeometry.Children.Add(new LineGeometry(new Point(x, plot_rect.Top), new Point(x, plot_rect.Bottom)));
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
            // X is snapped first, so the start handle is stored already snapped.
            point.X = drawline_instance.get_instance().make_point_fix_line(point.X);

            if (handleNumber == 1)
            {
                lineStart = point;
            }
            else
            {
                // diff is taken from the positions before this drag, so the check below looks at
                // the old step, not the new one. For example, with start and end both at 100 and a
                // stick width of 5, diff 0 becomes −5, so the new end is snapped and then moved 5
                // pixels left.
                var diff = lineEnd.X - lineStart.X;

                var stick_width = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.stick_width;

                var stick_width2 = stick_width;
                if (stick_width2 < 1)
                    stick_width2 = 1;
                lineEnd = point;
                if(Math.Abs(diff) < Math.Abs(stick_width2) )
                {
                    diff = diff > 0 ? stick_width2 : -stick_width2;
                    lineEnd.X = drawline_instance.get_instance().make_point_fix_line(lineEnd.X);
                    lineEnd.X += diff;
                } else
                {
                    lineEnd.X = drawline_instance.get_instance().make_point_fix_line(lineEnd.X);
                }

            }
            {
                bool is_stick = drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible;
                if (is_stick)
                {
                    var stick_width = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.stick_width;
                    var stick_width2 = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.stick_interval;

                } else
                {
                    var canvas = drawline_instance.get_instance().get_cur_main_chart().canvas;

                    double end_ratio = (lineEnd.X - canvas.axis_y_area.Width - canvas.jihe_area.Width) / canvas.plot_area.Width;
                    canvas.axis_x.GetCurMouseXIndex(end_ratio);
                    double start_ratio = (lineStart.X - canvas.axis_y_area.Width - canvas.jihe_area.Width) / canvas.plot_area.Width;
                    canvas.axis_x.GetCurMouseXIndex(start_ratio);

                }
            }


            RefreshDrawing();
        }

        // Moves the object by the specified amount.
        public override void Move(double deltaX, double deltaY)
        {
            // If IsCanMove rejects the new start X, neither handle moves and nothing is saved.
            if (!IsCanMove(lineStart.X + deltaX))
            {
                return;
            }
            lineStart.X += deltaX;
            lineStart.Y += deltaY;

            lineEnd.X += deltaX;
            lineEnd.Y += deltaY;


            // The flag is set first, then the drawings of the current security and period are
            // saved, and the line is redrawn last.
            drawline_instance.get_instance()._is_add_drawline = true;

            drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(),drawline_instance.get_instance().get_cur_period());
            RefreshDrawing();
        }

        #endregion
    }
}
