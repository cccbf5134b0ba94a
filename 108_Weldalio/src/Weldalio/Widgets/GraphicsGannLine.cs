/*
 * Draws and hit-tests a fan of nine rays that start at the first handle. One ray passes through
 * the second handle. The other eight pass through points that split the box between the handles at
 * 1/8, 1/4, 1/3 and 1/2 of its width (along the second handle's Y) and of its height (along its
 * X). get_segline_start_end_point extends each ray to the chart boundary, and the extended end
 * that is used depends on whether the second handle is left or right of the first. Draw and
 * Contains build the same rays, so they must change together; Move calls save_draw_line_to_xml for
 * the current security and period.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.UI;
using Weldalio.Core;

namespace Weldalio.Widgets
{
    public class GraphicsGannLine : GraphicsBase
    {
        /// <summary>
        /// Apex of the fan; every ray starts here.
        /// </summary>
        protected Point lineStart;
        /// <summary>
        /// Sets the direction of the main ray and the box that the eight fan points divide.
        /// </summary>
        protected Point lineEnd;

        /// <summary>
        /// Shifts both handles left by offset on X only, with no snapping or redraw.
        /// </summary>
        override public void MoveLineWhenPush(double offset)
        {
            lineStart.X -= offset;
            lineEnd.X -= offset;
        }

        public GraphicsGannLine(Point start, Point end, double lineWidth, Color objectColor, int fuquan_state, int version, bool auto_resize = false)
        {
            // Both X values are snapped before they are stored, as MoveHandleTo does.
            start.X = drawline_instance.get_instance().make_point_fix_line(start.X);
            end.X = drawline_instance.get_instance().make_point_fix_line(end.X);


            lineStart = start;
            lineEnd = end;
            graphicsLineWidth = lineWidth;
            graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;

            Id = 82;
            Name = "江恩角度线";

            RefreshDrawing();
        }

        public GraphicsGannLine()
            : this(new Point(0, 0), new Point(100, 100), 1, Colors.Yellow, 0, 1,false)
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

            Point real_lineStart = lineStart;
            Point real_lineEnd = lineEnd;

            Point left_start = real_lineStart;
            Point right_end = real_lineEnd;
            // left_start and right_end must be seeded with the segment's own ends, because the
            // helper swaps them only when the start lies right of the end and otherwise extends
            // these seeded values.
            get_segline_start_end_point(real_lineStart, real_lineEnd, ref left_start, ref right_end);

            //直线
            if (lineEnd.X < lineStart.X)
            {
                // When the second handle is left of the first, the ray runs from lineStart to the
                // extended left end; otherwise it runs to the extended right end, so equal X
                // values take the right branch.
                drawingContext.DrawLine(Factory.CreateFrozenPen(Factory.CreateFrozenSolidColorBrush(ObjectColor), ActualLineWidth), lineStart, left_start);
            }
            else
            {
                drawingContext.DrawLine(Factory.CreateFrozenPen(Factory.CreateFrozenSolidColorBrush(ObjectColor), ActualLineWidth), lineStart, right_end);
            }

            // Worked example: a start of (100,200) and an end of (180,120) give width 80 and
            // height -80. That makes pt1 to pt4 (110,120), (120,120), (126.7,120), (140,120), and
            // pt5 to pt8 (180,190), (180,180), (180,173.3), (180,160).
            double width = lineEnd.X - lineStart.X;

            Point pt1 = new Point(width / 8 + lineStart.X, lineEnd.Y);
            Point pt2 = new Point(width / 4 + lineStart.X, lineEnd.Y);
            Point pt3 = new Point(width / 3 + lineStart.X, lineEnd.Y);
            Point pt4 = new Point(width / 2 + lineStart.X, lineEnd.Y);

            double height = lineEnd.Y - lineStart.Y;
            Point pt5 = new Point(lineEnd.X, height / 8 + lineStart.Y);
            Point pt6 = new Point(lineEnd.X, height / 4 + lineStart.Y);
            Point pt7 = new Point(lineEnd.X, height / 3 + lineStart.Y);
            Point pt8 = new Point(lineEnd.X, height / 2 + lineStart.Y);

            List<Point> pt_list = new List<Point>();
            pt_list.Add(pt1);
            pt_list.Add(pt2);
            pt_list.Add(pt3);
            pt_list.Add(pt4);
            pt_list.Add(pt5);
            pt_list.Add(pt6);
            pt_list.Add(pt7);
            pt_list.Add(pt8);

            foreach (Point pt in pt_list)
            {
                real_lineStart = lineStart;
                real_lineEnd = pt;

                left_start = real_lineStart;
                right_end = real_lineEnd;
                get_segline_start_end_point(real_lineStart, real_lineEnd, ref left_start, ref right_end);

                //直线
                if (lineEnd.X < lineStart.X)
                {
                    // The side is still chosen from the two handles; each fan point has its X
                    // between the handles or at lineEnd.X, so it lies on the same side as the main
                    // ray.
                    drawingContext.DrawLine(Factory.CreateFrozenPen(Factory.CreateFrozenSolidColorBrush(ObjectColor), ActualLineWidth), lineStart, left_start);
                }
                else
                {
                    drawingContext.DrawLine(Factory.CreateFrozenPen(Factory.CreateFrozenSolidColorBrush(ObjectColor), ActualLineWidth), lineStart, right_end);
                }

            }

            base.Draw(drawingContext);
        }



        /// <summary>
        /// Extends the line through two points to the chart boundary and returns the clipped left
        /// and right ends through pt_left and pt_right. The left boundary is axis_y_area.Width +
        /// jihe_area.Width, the right is plot_area.Right, and the vertical limits are the Top and
        /// Bottom of axis_y_area.
        /// </summary>
        private void get_segline_start_end_point(Point pt_start, Point pt_end, ref Point pt_left, ref Point pt_right)
        {
            // Orders the pair so that pt_left is the leftmost point; otherwise the values the
            // caller seeded are kept.
            if (pt_start.X > pt_end.X)
            {
                pt_left = pt_end;
                pt_right = pt_start;
            }

            // Absolute slope; each branch below applies the sign itself, by whether Y grows or
            // shrinks toward each edge.
            double tan = Math.Abs(pt_left.Y - pt_right.Y) / Math.Abs(pt_left.X - pt_right.X);

            ChartCanvas main_chart = drawline_instance.get_instance().get_cur_main_chart().canvas;

            // A horizontal line simply spans the full plot width at its own Y.
            if (pt_left.Y == pt_right.Y)
            {
                pt_left.X = main_chart.axis_y_area.Width + main_chart.jihe_area.Width;
                pt_right.X = pt_left.X + main_chart.plot_area.Width;
                return;
            }

            // Screen Y grows downward, so in this branch the line falls to the right: the left end
            // is traced up toward the top and the right end down toward the bottom. Example with
            // left edge 50, top 0, bottom 400 and plot right 600, for points (100,100) and
            // (200,150): tan is 0.5 and len 25 fits, so the left end becomes (50,75). Reaching the
            // bottom needs 500 px but only 400 remain, so the right end becomes (600,350).
            if (pt_left.Y < pt_right.Y)
            {
                double len = tan * (pt_left.X - main_chart.axis_y_area.Width - main_chart.jihe_area.Width);
                // If the rise to the left edge fits below the top, the line meets the left edge;
                // otherwise it meets the top at the X found by backing off the room above divided
                // by tan.
                if (len <= pt_left.Y - main_chart.axis_y_area.Top)
                {
                    pt_left.X = main_chart.axis_y_area.Width + main_chart.jihe_area.Width;
                    pt_left.Y = pt_left.Y - len;
                }
                else
                {
                    pt_left.X = pt_left.X - (pt_left.Y - main_chart.axis_y_area.Top) / tan;
                    pt_left.Y = main_chart.axis_y_area.Top;
                }

                // Keeps the left end from passing the left boundary.
                if (pt_left.X < main_chart.axis_y_area.Width + main_chart.jihe_area.Width)
                {
                    pt_left.X = main_chart.axis_y_area.Width + main_chart.jihe_area.Width;
                }

                // Horizontal distance needed to reach the bottom. If it fits before the plot's
                // right side, the end lands on the bottom; otherwise it lands on the right side
                // with Y increased by that run times tan.
                len = (main_chart.axis_y_area.Bottom - pt_right.Y) / tan;
                if (len <= main_chart.plot_area.Right - pt_right.X)
                {
                    pt_right.Y = main_chart.axis_y_area.Bottom;
                    pt_right.X += len;
                }
                else
                {
                    pt_right.Y += (main_chart.plot_area.Right - pt_right.X) * tan;
                    pt_right.X = main_chart.plot_area.Right;
                }
            }
            else
            {
                // Mirror case: the line rises to the right, so the left end is traced down toward
                // the bottom and the right end up toward the top.
                double len = tan * (pt_left.X - main_chart.axis_y_area.Width - main_chart.jihe_area.Width);
                if (len <= main_chart.axis_y_area.Bottom - pt_left.Y)
                {
                    pt_left.X = main_chart.axis_y_area.Width + main_chart.jihe_area.Width;
                    pt_left.Y += len;
                }
                else
                {
                    pt_left.X = pt_left.X - (main_chart.axis_y_area.Bottom - pt_left.Y) / tan;
                    pt_left.Y = main_chart.axis_y_area.Bottom;
                }

                if (pt_left.X < main_chart.axis_y_area.Width + main_chart.jihe_area.Width)
                {
                    pt_left.X = main_chart.axis_y_area.Width + main_chart.jihe_area.Width;
                }

                // Only this branch also caps the left end's Y at the plot area's bottom.
                if (pt_left.Y > main_chart.plot_area.Bottom)
                {
                    pt_left.Y = main_chart.plot_area.Bottom;
                }


                // Horizontal distance from the right point to the top, with the same choice
                // between the top edge and the right side as in the other branch.
                len = (pt_right.Y - main_chart.axis_y_area.Top) / tan;
                if (len <= main_chart.plot_area.Right - pt_right.X)
                {
                    pt_right.Y = main_chart.axis_y_area.Top;
                    pt_right.X += len;
                }
                else
                {
                    pt_right.Y -= (main_chart.plot_area.Right - pt_right.X) * tan;
                    pt_right.X = main_chart.plot_area.Right;
                }
            }
        }

        public override bool Contains(Point point, bool show_tip = false)
        {
            // before_contains can reject the point before any ray is built.
            if (!before_contains(point))
            {
                return false;
            }

            Point real_lineStart = lineStart;
            Point real_lineEnd = lineEnd;

            Point left_start = real_lineStart;
            Point right_end = real_lineEnd;
            get_segline_start_end_point(real_lineStart, real_lineEnd, ref left_start, ref right_end);

            LineGeometry myLineGeometry = null;
            //直线
            if (lineEnd.X < lineStart.X)
            {
                myLineGeometry = new LineGeometry(lineStart, left_start);
            }
            else
            {
                myLineGeometry = new LineGeometry(lineStart, right_end);
            }

            // The main ray is tested first with a LineHitTestWidth pen, and a hit ends the search.
            if (myLineGeometry.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth), point))
            {
                return true;
            }

            // Rebuilds the same eight fan points as Draw.
            double width = lineEnd.X - lineStart.X;

            Point pt1 = new Point(width / 8 + lineStart.X, lineEnd.Y);
            Point pt2 = new Point(width / 4 + lineStart.X, lineEnd.Y);
            Point pt3 = new Point(width / 3 + lineStart.X, lineEnd.Y);
            Point pt4 = new Point(width / 2 + lineStart.X, lineEnd.Y);

            double height = lineEnd.Y - lineStart.Y;
            Point pt5 = new Point(lineEnd.X, height / 8 + lineStart.Y);
            Point pt6 = new Point(lineEnd.X, height / 4 + lineStart.Y);
            Point pt7 = new Point(lineEnd.X, height / 3 + lineStart.Y);
            Point pt8 = new Point(lineEnd.X, height / 2 + lineStart.Y);

            List<Point> pt_list = new List<Point>();
            pt_list.Add(pt1);
            pt_list.Add(pt2);
            pt_list.Add(pt3);
            pt_list.Add(pt4);
            pt_list.Add(pt5);
            pt_list.Add(pt6);
            pt_list.Add(pt7);
            pt_list.Add(pt8);

            foreach (Point pt in pt_list)
            {
                real_lineStart = lineStart;
                real_lineEnd = pt;

                left_start = real_lineStart;
                right_end = real_lineEnd;
                get_segline_start_end_point(real_lineStart, real_lineEnd, ref left_start, ref right_end);

                LineGeometry temp_myLineGeometry = null;
                //直线
                if (lineEnd.X < lineStart.X)
                {
                    temp_myLineGeometry = new LineGeometry(lineStart, left_start);
                }
                else
                {
                    temp_myLineGeometry = new LineGeometry(lineStart, right_end);
                }

                // Returns on the first fan ray that lies within hit width of the point.
                if (temp_myLineGeometry.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth), point))
                {
                    return true;
                }
            }


            return false;
        }

        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            return new PropertiesGraphicsGannLine(this);
        }

        public override int HandleCount
        {
            get
            {
                return 2;
            }
        }

        /// <summary>
        /// Any number other than 1 returns the second handle.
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
        /// that handle's box, 0 for a hit on any ray, and -1 otherwise.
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
        /// Only the segment between the handles, widened by LineHitTestWidth, is tested against the
        /// rectangle; the extended rays and the fan are not.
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
        /// Snaps X before storing; handle 1 moves the apex, and any other number moves the second
        /// handle.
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
            // The whole move is abandoned if IsCanMove refuses the new start X, so both handles
            // shift together or not at all.
            if (!IsCanMove(lineStart.X + deltaX))
            {
                return;
            }

            lineStart.X += deltaX;
            lineStart.Y += deltaY;

            lineEnd.X += deltaX;
            lineEnd.Y += deltaY;

            // Sets the flag and calls save_draw_line_to_xml for the current security and period
            // before redrawing.
            drawline_instance.get_instance()._is_add_drawline = true;
            drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());

            RefreshDrawing();
        }
    }
}
