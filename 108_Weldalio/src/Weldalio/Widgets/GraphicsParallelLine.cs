/*
 * Draws one chart line through the first two points, stretched across the plot until it meets an
 * edge, and a second line with the same slope through the third point. Draw and Contains rebuild
 * both clipped segments the same way, each time reading the current main chart's canvas areas. Hit
 * testing, handle drags and whole-figure moves all work on the three stored points. Points coming
 * in through the constructor or a handle drag have their X passed through make_point_fix_line
 * first. A move also flags the drawing as added and saves the lines to XML for the current
 * security and period.
 */
using System;
using Weldalio;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Shapes;
using Path = System.Windows.Shapes.Path;
using System.IO;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    public class GraphicsParallelLine : GraphicsBase
    {
        /// <summary>
        /// Move and MoveLineWhenPush write these fields directly, because the Point properties
        /// return a struct copy whose X cannot be assigned through the property.
        /// </summary>
        private Point _first_point;
        private Point _second_point;
        private Point _third_point;

        /// <summary>
        /// Snaps each X through make_point_fix_line before storing it, then sets width, colour,
        /// fuquan_state, version, Id 36 and Name, and redraws.
        /// </summary>
        public GraphicsParallelLine(Point first_point1, Point second_point1,Point third_point,double lineWidth,Color objectColor,int fuquan_state,int version, bool auto_resize = false)
        {
            first_point1.X = drawline_instance.get_instance().make_point_fix_line(first_point1.X);
            second_point1.X = drawline_instance.get_instance().make_point_fix_line(second_point1.X);
            third_point.X = drawline_instance.get_instance().make_point_fix_line(third_point.X);

            first_point = first_point1;
            second_point = second_point1;
            this.third_point = third_point;
            graphicsLineWidth = lineWidth;
            graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;
            this.Id = 36;
            this.Name = "平行线";
            RefreshDrawing();
        }
        /// <summary>
        /// The third point equals the second, so the parallel through (100,100) lies on the line
        /// through (0,0) and (100,100), and the two lines coincide.
        /// </summary>
        public GraphicsParallelLine() : this(new Point(0.0, 0.0), new Point(100.0, 100.0), new Point(100, 100), 1.0, Colors.Yellow,0,1,false) { }
        /// <summary>
        /// Shifts all three points left by offset; no redraw happens here.
        /// </summary>
        public override void MoveLineWhenPush(double offset)
        {
            _first_point.X -= offset;
            _second_point.X -= offset;
            _third_point.X -= offset;
        }
        public Point first_point
        {
            get { return _first_point; }
            set { _first_point = value; }
        }
        public Point second_point
        {
            get { return _second_point; }
            set { _second_point = value; }
        }
        public Point third_point
        {
            get { return _third_point; }
            set { _third_point = value; }
        }
        public override void Draw(DrawingContext drawingContext)
        {
            if (drawingContext == null)
            {
                throw new ArgumentNullException("drawingContext");
            }

            // left and right must start as the first and second points, because the helper only
            // reorders them when the first lies right of the second.
            Point first_point = this.first_point;
            Point second_point = this.second_point;

            Point left = first_point;
            Point right = second_point;
            get_segline_start_end_point(first_point, second_point, ref left, ref right);
            drawingContext.DrawLine(Weldalio.UI.Factory.CreateFrozenPen(Weldalio.UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), ActualLineWidth), left, right);

            // Reset is needed because the first call overwrote left and right with clipped ends,
            // and the second helper takes its slope from these two values.
            left = first_point;
            right = second_point;
            get_second_segline_start_end_point(third_point, ref left, ref right);
            drawingContext.DrawLine(Weldalio.UI.Factory.CreateFrozenPen(Weldalio.UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), ActualLineWidth), left, right);

            // Whatever the base class draws lands on top of the two lines.
            base.Draw(drawingContext);
        }
        /// <summary>
        /// Extends the line through pt_start and pt_end to the plot box. The left end runs back to
        /// the plot's left edge (axis_y_area.Width + jihe_area.Width) or to the top or bottom of
        /// axis_y_area, whichever it meets first. The right end runs on to the bottom or top, or to
        /// plot_area.Right. The caller must seed pt_left and pt_right with pt_start and pt_end.
        /// </summary>
        private void get_segline_start_end_point(Point pt_start, Point pt_end,ref Point pt_left, ref Point pt_right)
        {
            if (pt_start.X > pt_end.X)
            {
                pt_left = pt_end;
                pt_right = pt_start;
            }
            // k is the absolute slope; each branch below supplies the sign. With equal Y values k
            // is zero, or NaN for identical points, and the horizontal branch returns before k is
            // ever used as a divisor.
            double k = System.Math.Abs(pt_left.Y - pt_right.Y) / System.Math.Abs(pt_left.X - pt_right.X);
            ChartCanvas canvas = drawline_instance.get_instance().get_cur_main_chart().canvas;
            // Horizontal line: it keeps its Y and spans the full plot width.
            if(pt_left.Y== pt_right.Y)
            {
                pt_left.X = canvas.axis_y_area.Width + canvas.jihe_area.Width;
                pt_right.X = pt_left.X + canvas.plot_area.Width;
                return;
            }
            // Falling to the right, since screen Y grows downward. Example: plot left 50, top 0,
            // bottom 400, plot right 650, points (100,100) and (200,200): k=1, d=50 ≤ 100 so left
            // becomes (50,50); d_x=200 ≤ 450 so right becomes (400,400).
            if (pt_left.Y<pt_right.Y)
            {
                // d is the vertical rise from the left point back to the plot's left edge; if that
                // stays below the top, the line exits through the left edge, otherwise through the
                // top.
                double d = k * ((pt_left.X - canvas.axis_y_area.Width) - canvas.jihe_area.Width);
                if (d <= pt_left.Y - canvas.axis_y_area.Top)
                {
                    pt_left.X = canvas.axis_y_area.Width + canvas.jihe_area.Width;
                    pt_left.Y = pt_left.Y - d;
                }
                else
                {
                    pt_left.X = pt_left.X -(pt_left.Y - canvas.axis_y_area.Top) / k;
                    pt_left.Y = canvas.axis_y_area.Top;
                }
                // Keeps the left end from starting left of the plot area.
                if(pt_left.X< canvas.axis_y_area.Width + canvas.jihe_area.Width)
                {
                    pt_left.X = canvas.axis_y_area.Width + canvas.jihe_area.Width;               
                }
                // d_x is the horizontal run needed to reach the bottom. If it fits before
                // plot_area.Right, the line exits through the bottom; otherwise it exits through
                // the right edge at the matching Y.
                double d_x = (canvas.axis_y_area.Bottom - pt_right.Y)/k;
                if (d_x <= (canvas.plot_area.Right - pt_right.X))
                {
                    pt_right.Y = canvas.axis_y_area.Bottom;
                    pt_right.X = pt_right.X + d_x;
                }
                else
                {
                    pt_right.Y = pt_right.Y + (canvas.plot_area.Right - pt_right.X) * k;
                    pt_right.X = canvas.plot_area.Right;
                }
            }
            else 
            {
                // Rising to the right is the mirror case: going left heads down toward the bottom,
                // and going right heads up toward the top.
                double d = k * ((pt_left.X - canvas.axis_y_area.Width) - canvas.jihe_area.Width);
                if (d <= (canvas.axis_y_area.Bottom - pt_left.Y))
                {
                    pt_left.X = canvas.axis_y_area.Width + canvas.jihe_area.Width;
                    pt_left.Y = pt_left.Y + d;
                }
                else
                {
                    pt_left.X = pt_left.X - (canvas.axis_y_area.Bottom - pt_left.Y) / k;
                    pt_left.Y = canvas.axis_y_area.Bottom;
                }
                if (pt_left.X < canvas.axis_y_area.Width + canvas.jihe_area.Width)
                {
                    pt_left.X = canvas.axis_y_area.Width + canvas.jihe_area.Width;
                }
                // Caps the left end's Y at plot_area.Bottom.
                if(pt_left.Y>canvas.plot_area.Bottom)
                {
                    pt_left.Y = canvas.plot_area.Bottom;
                }
                double d_x = (pt_right.Y-canvas.axis_y_area.Top) / k;
                if (d_x <= (canvas.plot_area.Right - pt_right.X))
                {
                    pt_right.Y = canvas.axis_y_area.Top;
                    pt_right.X = pt_right.X + d_x;
                }
                else
                {
                    pt_right.Y = pt_right.Y - (canvas.plot_area.Right - pt_right.X) * k;
                    pt_right.X = canvas.plot_area.Right;
                }
            }
        }
        /// <summary>
        /// Applies the same clipping as get_segline_start_end_point, but takes the slope from
        /// pt_left and pt_right (seeded with the first two points) and projects both ends from pt,
        /// which yields the parallel through the third point. This helper swaps the two seed points
        /// itself.
        /// </summary>
        private void get_second_segline_start_end_point(Point pt, ref Point pt_left, ref Point pt_right)
        {
            if (pt_left.X > pt_right.X)
            {
                Point pt_temp = pt_left;
                pt_left = pt_right;
                pt_right = pt_temp;
            }
            double k = System.Math.Abs(pt_left.Y - pt_right.Y) / System.Math.Abs(pt_left.X - pt_right.X);
            ChartCanvas canvas = drawline_instance.get_instance().get_cur_main_chart().canvas;
            // Horizontal reference line: the parallel spans the full plot width at pt's height.
            if (pt_left.Y == pt_right.Y)
            {
                pt_left.X = canvas.axis_y_area.Width + canvas.jihe_area.Width;
                pt_right.X = pt_left.X + canvas.plot_area.Width;
                pt_left.Y = pt.Y;
                pt_right.Y = pt.Y;
                return;
            }
            if (pt_left.Y < pt_right.Y)
            {
                // d is measured from pt. Example: k=1, plot left 50, top 0, pt (150,300): d=100 ≤
                // 300, so the left end becomes (50,200).
                double d = k * ((pt.X - canvas.axis_y_area.Width) - canvas.jihe_area.Width);
                if (d <= (pt.Y - canvas.axis_y_area.Top))
                {
                    pt_left.X = canvas.axis_y_area.Width + canvas.jihe_area.Width;
                    pt_left.Y = pt.Y - d;
                }
                else
                {
                    pt_left.X = pt.X - (pt.Y - canvas.axis_y_area.Top) / k;
                    pt_left.Y = canvas.axis_y_area.Top;
                }
                if (pt_left.X < canvas.axis_y_area.Width + canvas.jihe_area.Width)
                {
                    pt_left.X = canvas.axis_y_area.Width + canvas.jihe_area.Width;
                }
                // The right end also starts from pt: the run to the bottom, or else the rise or
                // fall to plot_area.Right.
                double d_x = (canvas.axis_y_area.Bottom - pt.Y) / k;
                if (d_x <= (canvas.plot_area.Right - pt.X))
                {
                    pt_right.Y = canvas.axis_y_area.Bottom;
                    pt_right.X = pt.X + d_x;
                }
                else
                {
                    pt_right.Y = pt.Y + (canvas.plot_area.Right - pt.X) * k;
                    pt_right.X = canvas.plot_area.Right;
                }
            }
            else
            {
                // Mirror of the falling case, still measured from pt.
                double d = k * ((pt.X - canvas.axis_y_area.Width) - canvas.jihe_area.Width);
                if (d <= (canvas.axis_y_area.Bottom - pt.Y))
                {
                    pt_left.X = canvas.axis_y_area.Width + canvas.jihe_area.Width;
                    pt_left.Y = pt.Y + d;
                }
                else
                {
                    pt_left.X = pt.X - (canvas.axis_y_area.Bottom - pt.Y) / k;
                    pt_left.Y = canvas.axis_y_area.Bottom;
                }
                if (pt_left.X < canvas.axis_y_area.Width + canvas.jihe_area.Width)
                {
                    pt_left.X = canvas.axis_y_area.Width + canvas.jihe_area.Width;
                }
                if (pt_left.Y > canvas.plot_area.Bottom)
                {
                    pt_left.Y = canvas.plot_area.Bottom;
                }
                double d_x = (pt.Y - canvas.axis_y_area.Top) / k;
                if (d_x <= (canvas.plot_area.Right - pt.X))
                {
                    pt_right.Y = canvas.axis_y_area.Top;
                    pt_right.X = pt.X + d_x;
                }
                else
                {
                    pt_right.Y = pt.Y - (canvas.plot_area.Right - pt.X) * k;
                    pt_right.X = canvas.plot_area.Right;
                }
            }
        }
        /// <summary>
        /// After before_contains passes, rebuilds both clipped segments exactly as Draw does and
        /// reports a hit within LineHitTestWidth of either one; Draw and this method must change
        /// together.
        /// </summary>
        public override bool Contains(Point point, bool show_tip = false)
        {
            if (!before_contains(point))
            {
                return false;
            }
            Point first_point = this.first_point;
            Point second_point = this.second_point;
            Point left = first_point;
            Point right = second_point;
            get_segline_start_end_point(first_point, second_point, ref left, ref right);
            LineGeometry lg = new LineGeometry(left, right);
            left = first_point;
            right = second_point;
            get_second_segline_start_end_point(third_point, ref left, ref right);
            LineGeometry lg2 = new LineGeometry(left, right);
            return lg.StrokeContains(Weldalio.UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth), point) || lg2.StrokeContains(Weldalio.UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth), point);
        }

        /// <summary>
        /// Serialization goes through a PropertiesGraphicsParallelLine built from this figure.
        /// </summary>
        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            return new PropertiesGraphicsParallelLine(this);
        }
        #region proper

        /// <summary>
        /// Gets the number of handles used to move and resize the object.
        /// </summary>
        public override int HandleCount
        {
            get
            {
                // One handle per point; MakeHitTest loops over 1 to 3 and GetHandleCursor switches
                // on them.
                return 3;
            }
        }

        /// <summary>
        /// Get the specified handle point.
        /// </summary>
        /// <param name="handleNumber">Number of the handle whose position to return.</param>
        /// <returns>A Point structure representing the location of the handle.</returns>
        public override Point GetHandle(int handleNumber)
        {
            if (handleNumber == 1)
            {
                return first_point;
            }
            else if (handleNumber == 2)
            {
                return second_point;
            }
            else
            {
                // Any number other than 1 or 2, including 0 or out-of-range values, returns the
                // third point.
                return third_point;
            }
        }
        /// <summary>
        /// Finds which part of the figure lies under the specified point.
        /// </summary>
        /// <param name="point">A Point structure to test for intersection.</param>
        /// <returns>The number of the handle hit, 0 if the figure itself is hit; otherwise, -1.</returns>
        public override int MakeHitTest(Point point)
        {
            // Handles count only while selected. A handle hit returns its number before the line
            // body is tested, so a handle lying on the line yields the handle, not 0.
            if (IsSelected)
            {
                for (int i = 1; i <= HandleCount; ++i)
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
        /// Determines whether the interior of the figure intersects the interior of the specified rectangle.
        /// </summary>
        /// <param name="rectangle">A structure to test for intersection.</param>
        /// <returns>true if the interior of the figure intersects the interior of the specified rectangle; otherwise, false.</returns>
        public override bool IntersectsWith(Rect rectangle)
        {
            // Tests only the segment between the stored first and second points, widened by
            // LineHitTestWidth; the extended lines and the parallel through the third point are
            // not included.
            RectangleGeometry rg = new RectangleGeometry(rectangle);
            PathGeometry pg = new LineGeometry(first_point, second_point).GetWidenedPathGeometry(Weldalio.UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth));
            CombinedGeometry a = new CombinedGeometry(GeometryCombineMode.Intersect, rg, pg);

            return !a.IsEmpty(); // if it is not Empty() they must overlap
        }
        /// <summary>
        /// Gets the cursor for the specified handle.
        /// </summary>
        /// <param name="handleNumber">A value that represents the handle.</param>
        /// <returns>The cursor to show over the handle.</returns>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            switch (handleNumber)
            {
                case 1:
                case 2:
                case 3:
                    // All three handles share one cursor.
                    return Cursors.SizeNWSE;

                default:
                    return HelperFunctions.DefaultCursor;
            }
        }
        /// <summary>
        /// Move the specified handle point.
        /// </summary>
        /// <param name="point">A Point structure specifying the new location of the handle position.</param>
        /// <param name="handleNumber">Number of the handle to move.</param>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // When _is_ci_xi_state is set and the candle drawing canvas is visible,
            // get_cur_mouse_cixi_point replaces the point first. Its X then goes through
            // make_point_fix_line, as in the constructor.
            if (DrawingCanvas_instance.get_instance()._is_ci_xi_state && drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
            {
                point = drawline_instance.get_instance().get_cur_mouse_cixi_point(point, true);
            }
            point.X = drawline_instance.get_instance().make_point_fix_line(point.X);
            // Handles 1 and 2 change the reference line and so the parallel's slope; any other
            // number moves only the third point, shifting just the parallel.
            if (handleNumber == 1)
            {
                first_point = point;
            }
            else if (handleNumber == 2)
            {
                second_point = point;
            }
            else
            {
                third_point = point;
            }
            RefreshDrawing();
        }
        /// <summary>
        /// Move this figure.
        /// </summary>
        /// <param name="deltaX">Amount of horizontal movement.</param>
        /// <param name="deltaY">Amount of vertical movement.</param>
        public override void Move(double deltaX, double deltaY)
        {
            // Only the first point's new X is checked. If IsCanMove refuses it, no point moves and
            // nothing is saved.
            if (!IsCanMove(_first_point.X+deltaX))
            {
                return;
            }
            _first_point.X += deltaX;
            _first_point.Y += deltaY;
            _second_point.X += deltaX;
            _second_point.Y += deltaY;
            _third_point.X += deltaX;
            _third_point.Y += deltaY;
            // Each accepted call flags the drawing as added and writes the lines to XML for the
            // current security and period before redrawing.
            drawline_instance.get_instance()._is_add_drawline = true;
            drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());
            RefreshDrawing();
        }

        #endregion

    }
}
