/*
 * Draws a fan of three lines out of lineStart, each extended until it meets the edge of the
 * chart's plot area, and lets the user select, drag and resize it by two handles. The first line
 * aims at lineEnd. The other two aim at points one third and two thirds of the vertical gap back
 * from lineEnd toward lineStart, at lineEnd's X. Draw and Contains both rebuild the same three end
 * points through get_segline_start_end_point, so a change to how the lines are built must be made
 * in both. The handle and move methods edit lineStart and lineEnd and then call RefreshDrawing.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    public class GraphicsSpeedResistance : GraphicsBase
    {

        #region 成员

        /// <summary>
        /// The first handle and the common origin of all three lines, in canvas coordinates. The
        /// constructor, MoveHandleTo and Move write it, and Draw and Contains read it on each call.
        /// </summary>
        protected Point lineStart = new Point();
        protected Point lineEnd = new Point();

        /// <summary>
        /// Shifts both handles left by offset, or right when offset is negative, and leaves Y
        /// alone. It does not call RefreshDrawing itself.
        /// </summary>
        public override void MoveLineWhenPush(double offset)
        {
            lineStart.X -= offset; lineEnd.X -= offset;
        }
        #endregion

        #region 常量

        #endregion

        #region 构造函数

        //具参数构造函数
        public GraphicsSpeedResistance(Point start, Point end, double lineWidth, Color objectColor, int fuquan_state, int version, bool auto_resize = false)
        {
            // Both X values go through make_point_fix_line before they are stored, the same step
            // MoveHandleTo applies when a handle is dragged.
            start.X = drawline_instance.get_instance().make_point_fix_line(start.X);
            end.X = drawline_instance.get_instance().make_point_fix_line(end.X);
            lineStart = start;
            lineEnd = end;
            graphicsLineWidth = lineWidth;

            graphicsObjectColor = objectColor;

            this.fuquan_state = fuquan_state;
            this.version = version;

            // Fixed identifier for this kind of drawing; GraphicsTimeRuler uses 79.
            Id = 81;
            Name = "速阻线";
            this.RefreshDrawing();
        }

        //无参数构造函数
        public GraphicsSpeedResistance()
            : this(new Point(0, 0), new Point(100, 100), 1, Colors.Yellow, 0, 1, false)
        {
        }

        #endregion

        #region 属性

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
        #endregion

        #region 方法

        public override void Draw(DrawingContext drawingContext)
        {
            if (drawingContext == null)
            {
                throw new ArgumentNullException("drawingContext");
            }
            // One third of the signed vertical gap. Example: lineStart.Y 100 and lineEnd.Y 400
            // give 100, so the second line aims at Y 300 and the third at Y 200. With lineStart.Y
            // 400 and lineEnd.Y 100 the interval is -100, and the aims are 200 and 300, again
            // between lineEnd and lineStart.
            double line_interval = (lineEnd.Y - lineStart.Y) / 3;

            // spoint and epoint must be preset to the segment's own ends, because
            // get_segline_start_end_point only assigns them itself when it has to swap their
            // order.
            Point spoint = lineStart;
            Point epoint = lineEnd;
            this.get_segline_start_end_point(lineStart, lineEnd, ref spoint, ref epoint);
            // When lineEnd lies left of lineStart the extended left end is used, otherwise the
            // right end. Each line therefore runs from lineStart past its aim point to the plot
            // edge, never backward. Equal X values take the right end.
            if (lineEnd.X < lineStart.X)
            {
                drawingContext.DrawLine(Factory.CreateFrozenPen(Factory.CreateFrozenSolidColorBrush(this.ObjectColor), this.ActualLineWidth, null), lineStart, spoint);
            }
            else
            {
                drawingContext.DrawLine(Factory.CreateFrozenPen(Factory.CreateFrozenSolidColorBrush(this.ObjectColor), this.ActualLineWidth, null), lineStart, epoint);
            }
            spoint = lineStart;
            epoint = new Point(lineEnd.X, lineEnd.Y - line_interval);
            get_segline_start_end_point(lineStart, new Point(lineEnd.X, lineEnd.Y - line_interval), ref spoint, ref epoint);
            // The two inner lines share one dash-dot pen, one unit wider than the solid first
            // line.
            Pen lastPen = Factory.CreateFrozenPen(Factory.CreateFrozenSolidColorBrush(this.ObjectColor), this.ActualLineWidth + 1, DashStyles.DashDot);

            if (lineEnd.X < lineStart.X)
            {
                drawingContext.DrawLine(lastPen, lineStart, spoint);
            }
            else
            {
                drawingContext.DrawLine(lastPen, lineStart, epoint);
            }

            spoint = lineStart;
            epoint = new Point(lineEnd.X, lineEnd.Y - line_interval * 2);
            get_segline_start_end_point(lineStart, new Point(lineEnd.X, lineEnd.Y - line_interval * 2), ref spoint, ref epoint);
            if (lineEnd.X < lineStart.X)
            {
                drawingContext.DrawLine(lastPen, lineStart, spoint);
            }
            else
            {
                drawingContext.DrawLine(lastPen, lineStart, epoint);
            }
            base.Draw(drawingContext);
        }

        /// <summary>
        /// Extends the line through two points to the edges of the plot area and returns its two
        /// ends through pt_left (smaller X) and pt_right. If pt_start already lies left of pt_end,
        /// the values preset by the caller are the ones extended. k is the slope's magnitude, and
        /// the branch taken supplies the sign, in screen coordinates where Y grows downward. The
        /// left edge used throughout is axis_y_area.Width plus jihe_area.Width.
        /// </summary>
        private void get_segline_start_end_point(Point pt_start, Point pt_end, ref Point pt_left, ref Point pt_right)
        {
            if (pt_start.X > pt_end.X)
            {
                pt_left = pt_end;
                pt_right = pt_start;
            }
            double k = Math.Abs(pt_left.Y - pt_right.Y) / Math.Abs(pt_left.X - pt_right.X);
            ChartCanvas canvas = drawline_instance.get_instance().get_cur_main_chart().canvas;

            // A horizontal line spans from the left edge across the full plot_area width, whatever
            // X values the points had.
            if (pt_left.Y == pt_right.Y)
            {
                pt_left.X = canvas.axis_y_area.Width + canvas.jihe_area.Width;
                pt_right.X = pt_left.X + canvas.plot_area.Width;
                return;
            }
            // Line falls to the right on screen. The left end is pushed back to the left edge or
            // up to axis_y_area.Top, whichever comes first, and the right end forward to
            // axis_y_area.Bottom or plot_area.Right. Example with left edge 50, top 20, bottom
            // 400, right 700, pt_left (150,100), pt_right (250,200): k is 1. temp1 is 100, which
            // exceeds 80, so pt_left becomes (70,20). temp2 is 200, which fits within 450, so
            // pt_right becomes (450,400).
            if (pt_left.Y < pt_right.Y)
            {
                double temp1 = k * (pt_left.X - canvas.axis_y_area.Width - canvas.jihe_area.Width);
                //左侧
                if (temp1 <= pt_left.Y - canvas.axis_y_area.Top)
                {
                    pt_left.X = canvas.axis_y_area.Width + canvas.jihe_area.Width;
                    pt_left.Y = pt_left.Y - temp1;
                }
                else
                {
                    pt_left.X = pt_left.X - (pt_left.Y - canvas.axis_y_area.Top) / k;
                    pt_left.Y = canvas.axis_y_area.Top;
                }
                // Keeps the left end from passing the left edge.
                if (pt_left.X < canvas.axis_y_area.Width + canvas.jihe_area.Width)
                {
                    pt_left.X = canvas.axis_y_area.Width + canvas.jihe_area.Width;
                }
                //右下端结点
                double temp2 = (canvas.axis_y_area.Bottom - pt_right.Y) / k;
                if (temp2 <= canvas.plot_area.Right - pt_right.X)
                {
                    pt_right.Y = canvas.axis_y_area.Bottom;
                    pt_right.X = pt_right.X + temp2;
                }
                else
                {
                    pt_right.Y = pt_right.Y + (canvas.plot_area.Right - pt_right.X) * k;
                    pt_right.X = canvas.plot_area.Right;
                }
                return;
            }

            // Line rises to the right. This mirrors the branch above: the left end is pushed
            // toward axis_y_area.Bottom and the right end toward axis_y_area.Top.
            double temp3 = k * (pt_left.X - canvas.axis_y_area.Width - canvas.jihe_area.Width);

            if (temp3 <= canvas.axis_y_area.Bottom - pt_left.Y)
            {
                pt_left.X = canvas.axis_y_area.Width + canvas.jihe_area.Width;
                pt_left.Y = pt_left.Y + temp3;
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
            // This branch also limits the left end's Y to plot_area.Bottom; the falling branch has
            // no such Y limit.
            if (pt_left.Y > canvas.plot_area.Bottom)
            {
                pt_left.Y = canvas.plot_area.Bottom;
            }
            //右上端结点
            double temp4 = (pt_right.Y - canvas.axis_y_area.Top) / k;
            if (temp4 <= canvas.plot_area.Right - pt_right.X)
            {
                pt_right.Y = canvas.axis_y_area.Top;
                pt_right.X = pt_right.X + temp4;
            }
            else
            {
                pt_right.Y = pt_right.Y - (canvas.plot_area.Right - pt_right.X) * k;
                pt_right.X = canvas.plot_area.Right;
            }

        }

        /// <summary>
        /// Hit-tests the same three lines Draw paints, each widened to LineHitTestWidth, and
        /// returns true if the point falls on any of them. before_contains can reject the point
        /// before any geometry is built.
        /// </summary>
        public override bool Contains(Point point, bool show_tip = false)
        {
            if (!this.before_contains(point))
            {
                return false;
            }
            Point line_end_seg1 = new Point();
            Point line_end_seg2 = new Point();
            Point line_end_seg3 = new Point();


            double line_interval = (lineEnd.Y - lineStart.Y) / 3;

            Point spoint = lineStart;
            Point epoint = lineEnd;
            this.get_segline_start_end_point(lineStart, lineEnd, ref spoint, ref epoint);
            // Picks the extended end on lineEnd's side, exactly as Draw does, so hit areas match
            // what is painted.
            if (lineEnd.X < lineStart.X)
            {
                line_end_seg1 = spoint;
            }
            else
            {
                line_end_seg1 = epoint;
            }

            spoint = lineStart;
            epoint = new Point(lineEnd.X, lineEnd.Y - line_interval);
            get_segline_start_end_point(lineStart, new Point(lineEnd.X, lineEnd.Y - line_interval), ref spoint, ref epoint);
            Pen lastPen = Factory.CreateFrozenPen(Factory.CreateFrozenSolidColorBrush(this.ObjectColor), this.ActualLineWidth + 1, DashStyles.DashDot);

            if (lineEnd.X < lineStart.X)
            {
                line_end_seg2 = spoint;
            }
            else
            {
                line_end_seg2 = epoint;
            }

            spoint = lineStart;
            epoint = new Point(lineEnd.X, lineEnd.Y - line_interval * 2);
            get_segline_start_end_point(lineStart, new Point(lineEnd.X, lineEnd.Y - line_interval * 2), ref spoint, ref epoint);
            if (lineEnd.X < lineStart.X)
            {
                line_end_seg3 = spoint;
            }
            else
            {
                line_end_seg3 = epoint;
            }

            LineGeometry g1 = new LineGeometry(lineStart, line_end_seg1);
            LineGeometry g2 = new LineGeometry(lineStart, line_end_seg2);
            LineGeometry g3 = new LineGeometry(lineStart, line_end_seg3);

            return (g1.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth, null), point)
                  || g2.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth, null), point)
                  || g3.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth, null), point));

        }
        #endregion


        #region Handle方法

        /// <summary>
        /// Builds the property object used to serialize this drawing, handing it this instance.
        /// </summary>
        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            return new PropertiesGraphicsSpeedResistance(this);
        }
        public override int HandleCount
        {
            get
            {
                return 2;
            }
        }
        /// <summary>
        /// Handle 1 is lineStart; any other number, including 2, returns lineEnd.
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

        //检查所有HandleRectangle，只要有一个发生了HitTest，则返回相应的handlenumber，否则返回-1
        public override int MakeHitTest(Point point)
        {
            // Handles are tested before the body, and only while the drawing is selected, so a
            // press on a handle of a selected drawing wins over a hit on its lines.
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
            // 如果HandleRectangle没有发生HitTest，则返回 0
            if (Contains(point))
            {
                return 0;
            }
            return -1;
        }
        /// <summary>
        /// Tests the rectangle against the straight segment between the two handles, widened to
        /// LineHitTestWidth, rather than against the three extended lines.
        /// </summary>
        public override bool IntersectsWith(Rect rectangle)
        {
            RectangleGeometry rg = new RectangleGeometry(rectangle);
            LineGeometry myLineGeometry = new LineGeometry(lineStart, lineEnd);
            PathGeometry widenedPath = myLineGeometry.GetWidenedPathGeometry(Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth, null));

            return !Geometry.Combine(rg, widenedPath, GeometryCombineMode.Intersect, null).IsEmpty();
        }

        //设置HandleCursor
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

        //移动Handle到point处
        public override void MoveHandleTo(Point point, int handleNumber)
        {

            // The point goes through get_cur_mouse_cixi_point only when _is_ci_xi_state is set and
            // the candle drawing canvas is visible. Its X then always passes make_point_fix_line,
            // as in the constructor.
            if (DrawingCanvas_instance.get_instance()._is_ci_xi_state && drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
            {

                point = drawline_instance.get_instance().get_cur_mouse_cixi_point(point, true);

            }

            point.X = drawline_instance.get_instance().make_point_fix_line(point.X);

            // Handle 1 moves lineStart; any other number moves lineEnd. The two ends move
            // independently here, unlike in GraphicsTimeRuler.
            switch (handleNumber)
            {
                case 1:
                    lineStart = point;
                    break;
                default:
                    lineEnd = point;
                    break;
            }
            this.RefreshDrawing();
        }

        public override void Move(double deltaX, double deltaY)
        {

            // Only the new X of lineStart is checked. If IsCanMove refuses, nothing changes and
            // nothing is saved.
            if (!this.IsCanMove(lineStart.X + deltaX))
            {
                return;
            }
            lineStart.X += deltaX;
            lineStart.Y += deltaY;
            lineEnd.X += deltaX;
            lineEnd.Y += deltaY;



            // After a move the drawing is flagged and written out for the current security and
            // period, then redrawn. MoveHandleTo does not save this way.
            drawline_instance.get_instance()._is_add_drawline = true;

            drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());

            this.RefreshDrawing();
        }
        #endregion
    }
}
