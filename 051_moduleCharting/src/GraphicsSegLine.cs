/*
 * Draws a straight line through two anchor points, extended past them to the edges of the current
 * main chart's plot region. Draw and Contains both pass the stored points through
 * get_segline_start_end_point, so what is painted and what is hit-tested is the same stretched
 * line. IntersectsWith tests only the stored segment between the two points. Handle 1 edits
 * lineStart and handle 2 edits lineEnd. Every mutator ends with RefreshDrawing, and Move also
 * saves the drawings through the drawline_instance singleton.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 直线
    /// </summary>
    public class GraphicsSegLine : GraphicsBase
    {
        /// <summary>线段起始位置</summary>
        protected Point lineStart;
        /// <summary>线段结束位置</summary>
        protected Point lineEnd;

        /// <summary>New candles pushed the chart left: both ends move with them (the 108 generation's GraphicsBase asks it).</summary>
        public override void MoveLineWhenPush(double offset)
        {
            // Only X shifts; Y keeps the line at the same prices.
            lineStart.X -= offset;
            lineEnd.X -= offset;
        }

        /// <summary>基本函数</summary>
        public GraphicsSegLine(Point start, Point end, double lineWidth, Color objectColor,int fuquan_state,int version,bool auto_resize = false)
        {	//If fixed in x axis, modify x to the middle of a K-Bar.
            // Both X values are snapped before being stored, so a new line starts already aligned.
            start.X = drawline_instance.get_instance().make_point_fix_line(start.X);
            end.X = drawline_instance.get_instance().make_point_fix_line(end.X);
            lineStart = start;
            lineEnd = end;   
            graphicsLineWidth = lineWidth;    
            graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;
            Id = 49;
            Name = "直线";
            RefreshDrawing();
        }

        /// <summary>
        /// Default line runs from (0,0) to (100,100), is 1 wide and yellow, with fuquan_state 0 and
        /// version 1.
        /// </summary>
        public GraphicsSegLine()
            :
            this(new Point(0, 0), new Point(100, 100),
             1, Colors.Yellow,0,1)
        {
        }

        /// <summary>线段起始位置</summary>
        public Point Start
        {
            get { return lineStart; }
            set { lineStart = value; }
        }

        /// <summary>线段结束位置</summary>
        public Point End
        {
            get { return lineEnd; }
            set { lineEnd = value; }
        }



        public override void Draw(DrawingContext drawingContext)
        {
            if (drawingContext == null)
                throw new ArgumentNullException("drawingContext");

            Point pt_left = lineStart;
            Point pt_tight = lineEnd;
            Point drawLineStart = lineStart;
            Point drawLineEnd = lineEnd;
            // The ref arguments start as copies of the stored points and come back as the
            // stretched ends; the stored points are not changed.
            get_segline_start_end_point(pt_left, pt_tight, ref drawLineStart, ref drawLineEnd);

            drawingContext.DrawLine(new Pen(new SolidColorBrush(ObjectColor), ActualLineWidth), drawLineStart, drawLineEnd);

            base.Draw(drawingContext);
        }


        /// <summary>
        /// On entry pt_left and pt_right must already hold start and end, because they are only
        /// reassigned when start lies right of end. AA is the absolute slope |dy|/|dx|. The left
        /// plot edge is axis_y_area.Width + jihe_area.Width, and the vertical bounds come from
        /// axis_y_area.Top and Bottom. Y grows downward on screen.
        /// </summary>
        private void get_segline_start_end_point(Point pt_start, Point pt_end, 
            ref Point pt_left, ref Point pt_right)
        {
            if (pt_start.X > pt_end.X)
            {
                pt_left = pt_end;
                pt_right = pt_start;
            }
            double AA = Math.Abs(pt_left.Y - pt_right.Y) / Math.Abs(pt_left.X - pt_right.X);
            ChartCanvas cc = drawline_instance.get_instance().get_cur_main_chart().canvas;
            // A horizontal line spans the whole plot width, from the left edge to the left edge
            // plus plot_area.Width. AA is 0 here and goes unused.
            if (pt_left.Y == pt_right.Y)
            {
                pt_left.X = cc.axis_y_area.Width + cc.jihe_area.Width;
                pt_right.X = pt_left.X + cc.plot_area.Width;
            }
            else if (pt_left.Y < pt_right.Y)
            {
                // The line falls to the right, so the left end is extended up-left. lx is the rise
                // needed to reach the left edge. Example: AA=0.5, left edge 60, pt_left=(160,100),
                // top 20 gives lx=50 ≤ 80, so the end becomes (60,50).
                double lx = AA * (pt_left.X - cc.axis_y_area.Width - cc.jihe_area.Width);
                if (lx <= pt_left.Y - cc.axis_y_area.Top)
                {
                    pt_left.X = cc.axis_y_area.Width + cc.jihe_area.Width;
                    pt_left.Y = pt_left.Y - lx;
                }
                else
                {
                    // The top is reached before the left edge, so the end is moved back along the
                    // slope to where the line crosses the top.
                    pt_left.X = pt_left.X - (pt_left.Y - cc.axis_y_area.Top) / AA;
                    pt_left.Y = cc.axis_y_area.Top;
                }
                if (pt_left.X < cc.axis_y_area.Width + cc.jihe_area.Width)
                {
                    pt_left.X = cc.axis_y_area.Width + cc.jihe_area.Width;
                }
                // rx is the horizontal run needed to drop to the bottom. If that fits before
                // plot_area.Right, the line ends on the bottom; otherwise it ends on the right
                // edge at the matching Y.
                double rx = (cc.axis_y_area.Bottom - pt_right.Y)/AA;
                if (rx <= cc.plot_area.Right - pt_right.X)
                {
                    pt_right.Y = cc.axis_y_area.Bottom;
                    pt_right.X = pt_right.X + rx;
                }
                else
                {
                    pt_right.Y = pt_right.Y + (cc.plot_area.Right - pt_right.X) * AA;
                    pt_right.X = cc.plot_area.Right;
                }
            }
            else
            {
                // This is the mirror case: the line rises to the right, so the left end extends
                // down-left toward the bottom and the right end extends up toward the top.
                double lx = AA * (pt_left.X - cc.axis_y_area.Width - cc.jihe_area.Width);
                if (lx <= cc.axis_y_area.Bottom - pt_left.Y)
                {
                    pt_left.X = cc.axis_y_area.Width + cc.jihe_area.Width;
                    pt_left.Y = pt_left.Y + lx;
                }
                else
                {
                    pt_left.X = pt_left.X - (cc.axis_y_area.Bottom - pt_left.Y) / AA;
                    pt_left.Y = cc.axis_y_area.Bottom;
                }
                if (pt_left.X < cc.axis_y_area.Width + cc.jihe_area.Width)
                {
                    pt_left.X = cc.axis_y_area.Width + cc.jihe_area.Width;
                }
                // Only this branch also keeps the left Y within plot_area.Bottom.
                if (pt_left.Y > cc.plot_area.Bottom)
                {
                    pt_left.Y = cc.plot_area.Bottom;
                }
                double rx = (pt_right.Y - cc.axis_y_area.Top) / AA;
                if (rx <= cc.plot_area.Right - pt_right.X)
                {
                    pt_right.Y = cc.axis_y_area.Top;
                    pt_right.X = pt_right.X + rx;
                }
                else
                {
                    pt_right.Y = pt_right.Y - (cc.plot_area.Right - pt_right.X) * AA;
                    pt_right.X = cc.plot_area.Right;
                }
            }
        }

        public override bool Contains(Point point,bool show_tip=false)
        {
            // before_contains can reject the point early, before any geometry is built.
            if (!before_contains(point))
            {
                return false;
            }
            Point pt_left = lineStart;
            Point pt_tight = lineEnd;
            Point stretchedStart = lineStart;
            Point stretchedEnd = lineEnd;
            get_segline_start_end_point(pt_left, pt_tight, ref stretchedStart, ref stretchedEnd); 
            LineGeometry lg = new LineGeometry(stretchedStart, stretchedEnd);
            // The line is widened by LineHitTestWidth, so a click near the drawn line counts, not
            // only an exact hit.
            return lg.StrokeContains(new Pen(Brushes.Black, LineHitTestWidth), point);
        }



        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            return new PropertiesGraphicsSegLine(this);
        }

        /// <summary>手柄数量</summary>
        public override int HandleCount
        {
            get { return 2; }
        }

        /// <summary>获取手柄位置</summary>
        public override Point GetHandle(int handleNumber)
        {
            // Any number other than 1 returns the end point.
            if(handleNumber == 1)
                return lineStart;
            else
                return lineEnd;
        }

        /// <summary>判断是否位于手柄上</summary>
        public override int MakeHitTest(Point point)
        {
            // Handles are checked before the line body, so a selected line's handle wins over the
            // line itself. The result is the handle number, 0 for the body, or -1 for a miss.
            if (IsSelected)
                for (int i = 1; i <= HandleCount; i++)
                    if (GetHandleRectangle(i).Contains(point))
                        return i;

            if (Contains(point))
                return 0;

            return -1;
        }

        public override bool IntersectsWith(Rect rectangle)
        {
            RectangleGeometry rg = new RectangleGeometry(rectangle);
            LineGeometry lg = new LineGeometry(lineStart, lineEnd);
            PathGeometry hitArea = lg.GetWidenedPathGeometry(new Pen(Brushes.Black, LineHitTestWidth));

            return !Geometry.Combine(rg, hitArea, GeometryCombineMode.Intersect, null).IsEmpty();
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

        /// <summary>拖动手柄到指定位置</summary>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // In _is_ci_xi_state with a visible candle canvas, the point is first replaced by
            // get_cur_mouse_cixi_point. The X snap below is then applied to that result.
            if (DrawingCanvas_instance.get_instance()._is_ci_xi_state && drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
            {
                point = drawline_instance.get_instance().get_cur_mouse_cixi_point(point, true);
            }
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

        public override void Move(double deltaX, double deltaY)
        {
            // Only the new start X is checked. A refused move leaves both points unchanged and
            // saves nothing.
            if (!IsCanMove(lineStart.X + deltaX))
            {
                return;
            }
            lineStart.X += deltaX;
            lineStart.Y += deltaY;
            lineEnd.X += deltaX;
            lineEnd.Y += deltaY;
            // Every accepted move raises _is_add_drawline and writes the drawings for the current
            // security and period.
            drawline_instance.get_instance()._is_add_drawline = true;
            drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());

            RefreshDrawing();
        }
    }
}
