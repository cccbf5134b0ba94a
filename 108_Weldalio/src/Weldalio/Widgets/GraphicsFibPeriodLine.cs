/*
 * Draws and hit-tests a chart tool made of vertical lines across the plot area. One line sits at
 * the first handle's X and is labelled 1. The others sit at bar offsets of Fibonacci numbers minus
 * one (3, 5, 8, 13, ...) and run right or left depending on where the second handle lies. Draw and
 * Contains repeat the same position loop, so a change to one must be made to the other. When the
 * second handle has a negative coordinate, Contains uses the direction that the last Draw stored
 * in last_diff. Construction and handle moves snap X through make_point_fix_line, and a
 * whole-object Move calls save_draw_line_to_xml for the current security and period.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.UI;
using Weldalio.Core;

namespace Weldalio.Widgets
{
    public class GraphicsFibPeriodLine : GraphicsBase
    {
        /// <summary>
        /// The first handle; its X fixes the base vertical line from which every other line is
        /// offset.
        /// </summary>
        protected Point lineStart;
        /// <summary>
        /// The second handle; Draw uses only the sign of its X relative to lineStart, not the
        /// distance.
        /// </summary>
        protected Point lineEnd;

        /// <summary>
        /// Shifts both handles left by offset on X only, leaving Y alone; nothing is snapped or
        /// redrawn here.
        /// </summary>
        override public void MoveLineWhenPush(double offset)
        {
            lineStart.X -= offset;
            lineEnd.X -= offset;
        }

        /// <summary>
        /// Direction kept from the last Draw whose second handle had non-negative coordinates; it
        /// starts at 1, so the lines go right until a real direction has been seen.
        /// </summary>
        private double last_diff = 1;

        public GraphicsFibPeriodLine(Point start, Point end, double lineWidth, Color objectColor, int fuquan_state, int version, bool auto_resize = false)
        {
            // Both X values are snapped through make_point_fix_line before they are stored, the
            // same as in MoveHandleTo.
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

        public GraphicsFibPeriodLine()
            : this(new Point(0, 0), new Point(100, 100), 1, Colors.Yellow, 0, 1, false)
        {
        }

        /// <summary>
        /// Setting Start or End stores the point as given, with no snapping and no redraw.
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

        public override void Draw(DrawingContext drawingContext)
        {
            if (drawingContext == null)
            {
                throw new ArgumentNullException("drawingContext");
            }
            Rect plot_area = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;

            Point pt_bottom = new Point(lineStart.X, plot_area.Top);
            Point pt_top = new Point(lineStart.X, plot_area.Bottom);

            drawingContext.DrawLine(Factory.CreateFrozenPen(Factory.CreateFrozenSolidColorBrush(ObjectColor), ActualLineWidth), pt_bottom, pt_top);

            FormattedText fText = Theme.Fonts.MakeFormattedText("1", Factory.CreateFrozenSolidColorBrush(ObjectColor), Constants.LabelFontSize);
            Point fText_point = new Point(pt_bottom.X + 2, 10);
            drawingContext.DrawText(fText, fText_point);

            // One bar's spacing in pixels: the trend period uses the stick width alone, and other
            // periods add the gap between sticks.
            double stick_width = 0;
            if (drawline_instance.get_instance().get_cur_period() == Periods.trend)
            {
                stick_width = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.stick_width;
            }
            else
            {
                stick_width = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.stick_width + drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.stick_interval;
            }
            // A negative coordinate on the second handle makes Draw fall back to last_diff instead
            // of the live difference; a difference of zero counts as leftward below.
            double diff = lineEnd.X - lineStart.X;
            if (lineEnd.X < 0 || lineEnd.Y < 0)
            {
                diff = last_diff;
            }
            else
            {
                last_diff = diff;
            }
            double new_x = lineStart.X;
            int pre = 1;
            int cur = 1;
            // Steps i from 3 to 46, so cur runs through Fibonacci numbers from F(3)=2 up to
            // F(46)=1836311903, the last one below int.MaxValue; one more step would overflow.
            // Traced: (pre, cur) goes (1,1) → (1,2) → (2,3) → (3,5), and each step sets pre to the
            // old cur.
            for (int i = 3; i < 47; i++)
            {
                cur = pre + cur;
                pre = cur - pre;

                // Skipping 2 makes the first extra line cur 3, two bars from the base (the offset
                // is cur - 1); cur 5 gives four bars and cur 8 gives seven.
                if(cur==2)
                {
                    continue;
                }    

                if (diff > 0)
                {

                    // Example: stick_width 6 and cur 8 put the line at lineStart.X + 42.
                    new_x = lineStart.X + stick_width * (cur - 1);
                }
                else
                {
                    new_x = lineStart.X - stick_width * (cur - 1);
                }

                // Lines outside the plot area on either side are not drawn, and the loop carries
                // on to its bound.
                if (new_x > plot_area.Right)
                {
                    continue;
                }

                if (new_x < plot_area.Left)
                {
                    continue;
                }

                Point new_pt_bottom = new Point(new_x, plot_area.Top);
                Point new_pt_top = new Point(new_x, plot_area.Bottom);

                drawingContext.DrawLine(Factory.CreateFrozenPen(Factory.CreateFrozenSolidColorBrush(ObjectColor), ActualLineWidth), new_pt_bottom, new_pt_top);

                fText = Theme.Fonts.MakeFormattedText(Math.Abs(cur).ToString(), Factory.CreateFrozenSolidColorBrush(ObjectColor), Constants.LabelFontSize);
                // Each label sits just right of its line at a fixed Y of 10, whatever the plot
                // area's top is.
                fText_point = new Point(new_pt_bottom.X + 2, 10);
                drawingContext.DrawText(fText, fText_point);

            }


            base.Draw(drawingContext);
        }

        public override bool Contains(Point point, bool show_tip = false)
        {
            // before_contains runs first and can reject the point before any geometry is built.
            if (!before_contains(point))
            {
                return false;
            }


            Rect plot_area = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            Point pt_bottom = new Point(lineStart.X, plot_area.Top);
            Point pt_top = new Point(lineStart.X, plot_area.Bottom);

            LineGeometry myLineGeometry = new LineGeometry(pt_bottom, pt_top);
            // A point within LineHitTestWidth of the base vertical line is a hit, and the other
            // lines are not checked.
            if (myLineGeometry.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth), point))
            {
                return true;
            }



            double stick_width = 0;
            if (drawline_instance.get_instance().get_cur_period() == Periods.trend)
            {
                stick_width = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.stick_width;
            }
            else
            {
                stick_width = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.stick_width + drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.stick_interval;
            }

            double diff = lineEnd.X - lineStart.X;
            // Unlike Draw, this does not update last_diff, so with a negative second handle the
            // direction tested is the one the latest Draw used.
            if (lineEnd.X < 0 || lineEnd.Y < 0)
            {
                diff = last_diff;
            }
            double new_x = lineStart.X;
            int pre = 1;
            int cur = 1;
            // Builds the same positions as Draw; the first line that holds the point returns true.
            for (int i = 3; i < 47; i++)
            {
                cur = pre + cur;
                pre = cur - pre;

                if (cur == 2)
                {
                    continue;
                }

                if (diff > 0)
                {

                    new_x = lineStart.X + stick_width * (cur - 1);
                }
                else
                {
                    new_x = lineStart.X - stick_width * (cur - 1);
                }

                if (new_x > plot_area.Right)
                {
                    continue;
                }

                if (new_x < plot_area.Left)
                {
                    continue;
                }

                Point new_pt_bottom = new Point(new_x, plot_area.Top);
                Point new_pt_top = new Point(new_x, plot_area.Bottom);

                LineGeometry new_myLineGeometry = new LineGeometry(new_pt_bottom, new_pt_top);
                if (new_myLineGeometry.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth), point))
                {
                    return true;
                }
            }



            return false;
        }

        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            return new PropertiesGraphicsFibPeriodLine(this);
        }

        public override int HandleCount
        {
            get
            {
                return 2;
            }
        }

        /// <summary>
        /// Any handle number other than 1 returns the second handle.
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
        /// Returns a handle number (1 or 2) only when the object is selected and the point falls in
        /// that handle's box, 0 for a hit on the lines, and -1 otherwise.
        /// </summary>
        public override int MakeHitTest(Point point)
        {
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
            if (Contains(point, false))
                return 0;

            return -1;
        }

        /// <summary>
        /// Tests only the segment between the two handles, widened by LineHitTestWidth, against the
        /// rectangle, not the vertical lines that Draw paints.
        /// </summary>
        public override bool IntersectsWith(Rect rectangle)
        {
            RectangleGeometry myRectangleGeometry = new RectangleGeometry(rectangle);

            LineGeometry myLineGeometry = new LineGeometry(lineStart, lineEnd);

            PathGeometry widenedPathGeometry = myLineGeometry.GetWidenedPathGeometry(Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth));

            PathGeometry combinedGeometry = Geometry.Combine(myRectangleGeometry, widenedPathGeometry, GeometryCombineMode.Intersect, null);

            if (!combinedGeometry.IsEmpty())
                return true;
            else
                return false;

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

        /// <summary>
        /// Snaps X before storing; handle 1 moves the start, and any other number moves the end.
        /// </summary>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            point.X = drawline_instance.get_instance().make_point_fix_line(point.X);
            if (handleNumber == 1)
                lineStart = point;
            else
                lineEnd = point;

            RefreshDrawing();
        }

        override public void Move(double deltaX, double deltaY)
        {
            // The whole move is dropped when IsCanMove rejects the new start X, so both handles
            // shift together or not at all.
            if (!IsCanMove(lineStart.X + deltaX))
            {
                return;
            }

            lineStart.X += deltaX;
            lineStart.Y += deltaY;

            lineEnd.X += deltaX;
            lineEnd.Y += deltaY;
            // After the shift, the flag is set and save_draw_line_to_xml is called for the current
            // security and period, and only then is the drawing refreshed.
            drawline_instance.get_instance()._is_add_drawline = true;
            drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());
            

            RefreshDrawing();
        }
    }
}
