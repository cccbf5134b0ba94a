/*
 * Two chart drawings derived from GraphicsBase. One takes a reference line through handles 1 and 2
 * and draws a second line with the same slope through handle 3. The other fans three rays out from
 * a start handle toward an end handle. Both turn their handle segments into lines that run to the
 * plot boundaries. They do this with a clipping routine that reads the current main chart's canvas
 * areas through drawline_instance, so drawing and hit-testing depend on that shared chart state at
 * the moment of the call. Draw and Contains compute the same clipped endpoints, so the drawn
 * strokes and the hit area match. Whole-object moves save the drawings to XML for the current
 * security and period before redrawing.
 */
namespace Module.Charting
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    

    /// <summary>
    /// Handles 1 and 2 fix both the reference line and the slope of the parallel line. Handle 3
    /// only fixes where the parallel line passes, so dragging it never changes the angle.
    /// </summary>
    public class GraphicsParallelLine : GraphicsBase
    {
        /// <summary>
        /// Move writes these backing fields directly. Point is a struct, so adding to X through the
        /// property getter would change a copy, and C# rejects that.
        /// </summary>
        private System.Windows.Point _first_point;
        private System.Windows.Point _second_point;
        private System.Windows.Point _third_point;
        
        /// <summary>
        ///   Parallel line constructor.
        /// </summary>
        public GraphicsParallelLine(Point first_point1, Point second_point1, Point third_point, double lineWidth, System.Windows.Media.Color objectColor, int fuquan_state, int version, bool auto_resize = false) : base()
        {
            // Only X is passed through make_point_fix_line; Y is stored as given. MoveHandleTo
            // applies the same adjustment, so handle X values go through it whether they are set
            // here or by dragging.
            first_point1.X = drawline_instance.get_instance().make_point_fix_line(first_point1.X);
            second_point1.X = drawline_instance.get_instance().make_point_fix_line(second_point1.X);
            third_point.X = drawline_instance.get_instance().make_point_fix_line(third_point.X);
            this.first_point = first_point1;
            this.second_point = second_point1;
            this.third_point = third_point;
            this.graphicsLineWidth = lineWidth;
            this.graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;
            Id = 36;
            this.Name = "平行线";
            // Runs only after the handles, width, colour and state fields are all assigned.
            RefreshDrawing();
        }

        /// <summary>
        /// The default third point equals the default second point, so the parallel line starts out
        /// lying on the reference line.
        /// </summary>
        public GraphicsParallelLine()
            : this(new Point(0, 0), new Point(100, 100), new System.Windows.Point(100, 100), 1.0, Colors.Yellow, 0, 1, false)
        {}

        public System.Windows.Point first_point
        {
            get { return _first_point; }
            set { _first_point = value; }
        }

        public System.Windows.Point second_point
        {
            get { return _second_point; }
            set { _second_point = value; }
        }

        public System.Windows.Point third_point
        {
            get { return _third_point; }
            set { _third_point = value; }
        }


        /// <summary>
        ///   Draws the parallel lines.
        /// </summary>
        /// <param name="drawingContext">
        ///   Drawingcontext object.
        /// </param>
        public override void Draw(System.Windows.Media.DrawingContext drawingContext)
        {
            if (drawingContext == null)
            {
                throw new System.ArgumentNullException("drawingContext");
            }

            // Both points are preloaded with the two handles. get_segline_start_end_point
            // reassigns them only when the handles are out of X order; otherwise it extends these
            // preloaded values in place.
            Point pt_left = first_point;
            Point pt_right = second_point;
            get_segline_start_end_point(first_point, second_point, ref pt_left, ref pt_right);
            drawingContext.DrawLine(new System.Windows.Media.Pen(new System.Windows.Media.SolidColorBrush(this.ObjectColor), this.ActualLineWidth), pt_left, pt_right);

            // Reloaded with the raw handles, because the previous call overwrote both with
            // boundary points. The next routine reads this pair as the reference for slope and
            // up/down direction.
            pt_left = first_point;
            pt_right = second_point;
            // Replaces the pair with the ends of a line through third_point that has the reference
            // slope, clipped to the plot the same way as the first line.
            get_second_segline_start_end_point(third_point, ref pt_left, ref pt_right);
            drawingContext.DrawLine(new System.Windows.Media.Pen(new System.Windows.Media.SolidColorBrush(this.ObjectColor), this.ActualLineWidth), pt_left, pt_right);

            base.Draw(drawingContext);
        }

        /// <summary>
        /// 获取直线所在的左右点坐标
        /// </summary>
        private void get_segline_start_end_point(Point pt_start, Point pt_end, ref Point pt_left, ref Point pt_right)
        {
            // Orders the pair by X so that pt_left is the leftmost point. When the points are
            // already ordered, the caller's preloaded values are used, so every caller must pass
            // the same two points in both pairs.
            if (pt_start.X > pt_end.X)
            {
                pt_left = pt_end;
                pt_right = pt_start;
            }

            // Slope magnitude, in Y pixels per X pixel. The sign is handled by the branch below,
            // which compares the two Y values. Example: (150,100) and (250,200) give 100/100 = 1.
            double bbb = Math.Abs(pt_left.Y - pt_right.Y) / Math.Abs(pt_left.X - pt_right.X);
            // Bounds are read from the current main chart at call time. The left edge is
            // axis_y_area.Width plus jihe_area.Width, top and bottom come from axis_y_area, and
            // the right edge is plot_area.Right.
            ChartCanvas chart_canvas = drawline_instance.get_instance().get_cur_main_chart().canvas;

            if (pt_left.Y == pt_right.Y)
            {
                //曲线左起点，直线到头
                pt_left.X = chart_canvas.axis_y_area.Width + chart_canvas.jihe_area.Width;
                // Y is left unchanged, so a horizontal line keeps the handles' height and spans
                // plot_area.Width starting at the left edge.
                pt_right.X = pt_left.X + chart_canvas.plot_area.Width;
                return;
            }

            //1.当左点的Y小于右点的Y时
            if (pt_left.Y < pt_right.Y)
            {
                //如果左侧点的X小于0则设置在X=0的地方；
                double left_y2y = bbb * (pt_left.X - chart_canvas.axis_y_area.Width - chart_canvas.jihe_area.Width);
                // Screen Y grows downward, so in this branch the line descends to the right and
                // its leftward extension climbs. left_y2y is the climb needed to reach the left
                // edge. If it fits between pt_left and the top, the line exits through the left
                // edge; otherwise it exits through the top. With left edge 50, top 0, pt_left
                // (150,100) and slope 1, left_y2y = 100 equals the 100 available, so pt_left
                // becomes (50,0).
                if (left_y2y <= pt_left.Y - chart_canvas.axis_y_area.Top)
                {
                    //顶刚好到0的时候
                    pt_left.X = chart_canvas.axis_y_area.Width + chart_canvas.jihe_area.Width;
                    pt_left.Y -= left_y2y;
                }
                else
                {
                    //顶超过0的时候
                    pt_left.X -= ((pt_left.Y - chart_canvas.axis_y_area.Top) / bbb);
                    // For a top exit, X moves back by the horizontal run needed to climb from
                    // pt_left.Y up to axis_y_area.Top.
                    pt_left.Y = chart_canvas.axis_y_area.Top;
                }

                //左边框不能超越
                if (pt_left.X < chart_canvas.axis_y_area.Width + chart_canvas.jihe_area.Width)
                {
                    pt_left.X = chart_canvas.axis_y_area.Width + chart_canvas.jihe_area.Width;
                }

                //2.21可以设置右侧
                //右侧最下面
                double right_y2y = (chart_canvas.axis_y_area.Bottom - pt_right.Y) / bbb;
                // right_y2y is the horizontal run from pt_right down to axis_y_area.Bottom. If
                // that run ends before plot_area.Right, the line exits through the bottom;
                // otherwise it exits through the right edge. Continuing the example with bottom
                // 400 and right 850: from (250,200) the run is 200, within the 600 available, so
                // pt_right becomes (450,400).
                if (right_y2y <= chart_canvas.plot_area.Right - pt_right.X)
                {
                    //这种设置直线右侧到底面的时候
                    pt_right.Y = chart_canvas.axis_y_area.Bottom;
                    pt_right.X += right_y2y;
                }
                else
                {
                    //这种设置直线右侧到右边框的时候
                    pt_right.Y += (chart_canvas.plot_area.Right - pt_right.X)  * bbb;
                    pt_right.X = chart_canvas.plot_area.Right;
                }
                
            }

            //2.当左点的Y大于右点的Y时
            else
            {
                //如果左侧点的X小于0则设置在X=0的地方；
                double left_y2y = bbb * (pt_left.X - chart_canvas.axis_y_area.Width - chart_canvas.jihe_area.Width);
                // Mirror case: the line rises to the right, so its leftward extension drops toward
                // axis_y_area.Bottom. The same fit test chooses between a left-edge exit and a
                // bottom exit.
                if (left_y2y <= chart_canvas.axis_y_area.Bottom - pt_left.Y)
                {
                    pt_left.X = chart_canvas.axis_y_area.Width + chart_canvas.jihe_area.Width;
                    pt_left.Y += left_y2y;
                }
                else
                {   //超过底部时 
                    // For a bottom exit, X moves back by the run needed to drop from pt_left.Y
                    // down to axis_y_area.Bottom.
                    pt_left.X -= ((chart_canvas.axis_y_area.Bottom - pt_left.Y) / bbb);
                    pt_left.Y = chart_canvas.axis_y_area.Bottom;
                }

                //左边框不能超越
                if (pt_left.X < chart_canvas.axis_y_area.Width + chart_canvas.jihe_area.Width)
                {
                    pt_left.X = chart_canvas.axis_y_area.Width + chart_canvas.jihe_area.Width;
                }

                //21 底不能超越
                if (pt_left.Y > chart_canvas.plot_area.Bottom)
                {
                    pt_left.Y = chart_canvas.plot_area.Bottom;
                }


                //2.右侧最上面
                double right_y2y = (pt_right.Y - chart_canvas.axis_y_area.Top) / bbb;
                // Mirror of the right-side test: the run up to axis_y_area.Top decides between a
                // top exit and a right-edge exit.
                if (right_y2y <= chart_canvas.plot_area.Right - pt_right.X)
                {
                    //这种设置直线右侧到顶面的时候
                    pt_right.Y = chart_canvas.axis_y_area.Top;
                    pt_right.X += right_y2y;
                }
                else
                {
                    //这种设置直线右侧到右边框的时候
                    pt_right.Y -= (chart_canvas.plot_area.Right - pt_right.X) * bbb;
                    pt_right.X = chart_canvas.plot_area.Right;
                }
            
            }
        }

        /// <summary>
        /// Builds the parallel line. Slope and direction come from the reference pair passed in
        /// pt_left and pt_right, the extension is measured from pt, and both ref points are
        /// overwritten with the result. Draw passes reloaded locals and Contains passes value
        /// copies, so the stored handles are never changed by this call.
        /// </summary>
        private void get_second_segline_start_end_point(Point pt,ref Point pt_left, ref Point pt_right)
        {
            var left_pt = pt_left;
            var right_pt = pt_right;
            
            // Swaps both the local copies and the ref values, so the branch test below, which
            // reads pt_left and pt_right, sees the reference in left-to-right order.
            if (pt_left.X > pt_right.X)
            {
                right_pt = pt_left;
                left_pt = pt_right;

                var tmp = pt_left;
                pt_left = pt_right;
                pt_right = tmp;
            }

            // Slope magnitude of the reference line only; pt does not affect it.
            double bbb = Math.Abs(left_pt.Y - right_pt.Y) / Math.Abs(left_pt.X - right_pt.X);
            ChartCanvas chart_canvas = drawline_instance.get_instance().get_cur_main_chart().canvas;
            
            // A horizontal reference gives a horizontal line at pt.Y, spanning the plot from the
            // left edge the way the first line does.
            if (left_pt.Y == right_pt.Y)
            {
                pt_left.X = chart_canvas.axis_y_area.Width + chart_canvas.jihe_area.Width;
                pt_right.X = pt_left.X + chart_canvas.plot_area.Width;
                pt_left.Y = pt.Y;
                pt_right.Y = pt.Y;
                return;
            }


            //1.当左点的Y小于右点的Y时 1，求出都头到到x=0
            if (pt_left.Y < pt_right.Y)
            {
                //如果左侧点的X小于0则设置在X=0的地方；
                double left_y2y = bbb * (pt.X - chart_canvas.axis_y_area.Width - chart_canvas.jihe_area.Width); 
                // Same fit test as the first routine, but measured from pt instead of from a
                // reference point. Example: left edge 50, top 0, a descending reference of slope 1
                // and pt (200,180) give left_y2y = 150, which fits in 180, so the left end becomes
                // (50,30).
                if (left_y2y <= pt.Y - chart_canvas.axis_y_area.Top)
                {
                    //顶刚好到0的时候
                    pt_left.X = chart_canvas.axis_y_area.Width + chart_canvas.jihe_area.Width;
                    pt_left.Y = pt.Y - left_y2y;
                }else{
                    //顶超过0的时候
                    pt_left.X = pt.X - ((pt.Y - chart_canvas.axis_y_area.Top) / bbb);
                    pt_left.Y = chart_canvas.axis_y_area.Top;
                }

                //左边框不能超越
                if (pt_left.X < chart_canvas.axis_y_area.Width + chart_canvas.jihe_area.Width)
                {
                    pt_left.X = chart_canvas.axis_y_area.Width + chart_canvas.jihe_area.Width;
                }

                //2.21可以设置右侧
                //右侧最下面
                double right_y2y = (chart_canvas.axis_y_area.Bottom - pt.Y) / bbb;
                // Continuing the example with bottom 400 and right 850: the run from pt down to
                // the bottom is 220, within the 650 available, so the right end becomes (420,400).
                if (right_y2y <= chart_canvas.plot_area.Right - pt.X)
                {
                    //这种设置直线右侧到底面的时候
                    pt_right.Y = chart_canvas.axis_y_area.Bottom;
                    pt_right.X = pt.X + right_y2y;
                }else
                {
                    //这种设置直线右侧到右边框的时候
                    pt_right.Y = pt.Y + (chart_canvas.plot_area.Right - pt.X) *  bbb;
                    pt_right.X = chart_canvas.plot_area.Right;
                }

            }
                //2.当左点的Y大于右点的Y时
            else
            {
                //如果左侧点的X小于0则设置在X=0的地方；
                double left_y2y = bbb * (pt.X - chart_canvas.axis_y_area.Width - chart_canvas.jihe_area.Width);
                // Ascending reference: the leftward extension from pt descends, so the fit is
                // measured against axis_y_area.Bottom.
                if (left_y2y <= chart_canvas.axis_y_area.Bottom - pt.Y)
                {
                    pt_left.X = chart_canvas.axis_y_area.Width + chart_canvas.jihe_area.Width;
                    pt_left.Y = pt.Y + left_y2y;
                }
                else
                {
                    pt_left.X = pt.X - ((chart_canvas.axis_y_area.Bottom - pt.Y) / bbb);
                    pt_left.Y = chart_canvas.axis_y_area.Bottom;
                }

                //左边框不能超越
                if (pt_left.X < chart_canvas.axis_y_area.Width + chart_canvas.jihe_area.Width)
                {
                    pt_left.X = chart_canvas.axis_y_area.Width + chart_canvas.jihe_area.Width;
                }
                if (pt_left.Y > chart_canvas.plot_area.Bottom)
                {
                    pt_left.Y = chart_canvas.plot_area.Bottom;
                }

                //2.右侧最上面
                double right_y2y = (pt.Y - chart_canvas.axis_y_area.Top) / bbb;
                // The right end exits at the top or at plot_area.Right, whichever the run from pt
                // reaches first.
                if (right_y2y <= chart_canvas.plot_area.Right - pt.X)
                {
                    //这种设置直线右侧到顶面的时候
                    pt_right.Y = chart_canvas.axis_y_area.Top;
                    pt_right.X = pt.X + right_y2y;
                }
                else
                {
                    //这种设置直线右侧到右边框的时候
                    pt_right.Y = pt.Y - (chart_canvas.plot_area.Right - pt.X) * bbb;
                    pt_right.X = chart_canvas.plot_area.Right;
                }

            }
        }

        /// <summary>
        /// Rebuilds the same two clipped lines as Draw. It reports a hit when the point lies inside
        /// a stroke of LineHitTestWidth around either line; the brush colour has no effect on
        /// StrokeContains.
        /// </summary>
        public override bool Contains(System.Windows.Point point, bool show_tip = false)
        {
            if (!before_contains(point))
            {
                return false;
            }

            // Local value copies are needed because a property cannot be passed by ref. The second
            // routine overwrites these locals, not the stored handles.
            var first = first_point;
            var second = second_point;
            Point pt_left = first_point;
            Point pt_right = second_point;
            get_segline_start_end_point(first, second, ref pt_left, ref pt_right);
            // line1 is built before the second call. first and second still hold the raw handles
            // at that point, because the first routine wrote only to pt_left and pt_right, so they
            // serve as the reference input.
            var line1 = new LineGeometry(pt_left, pt_right);
            
            //第二条直线
            get_second_segline_start_end_point(third_point,ref first, ref second);
            var line2 = new LineGeometry(first, second);

            return line1.StrokeContains(new Pen(Brushes.Black, this.LineHitTestWidth), point) || line2.StrokeContains(new Pen(Brushes.Black, this.LineHitTestWidth), point);
        }


        /// <summary>
        ///   Makes an object serializable for this parallel object.
        /// </summary>
        /// <returns>
        ///   PropertiesGraphicsParallelLine object.
        /// </returns>
        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            return new PropertiesGraphicsParallelLine(this);
        }


        /// <summary>
        ///   Gets the number of handles.
        /// </summary>
        /// <value>
        ///   Number of handles (always 3).
        /// </value>
        public override int HandleCount
        {
            get { return 3; }
        }

        /// <summary>
        ///   Returns the position of the specified handle.
        /// </summary>
        /// <param name="handleNumber">
        ///   Handle number (1 to n).
        /// </param>
        /// <returns>
        ///   Position of handle as a point.
        /// </returns>
        public override Point GetHandle(int handleNumber)
        {
            // Any number other than 1 or 2, including 0 and values above HandleCount, returns
            // third_point.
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
                return third_point;
            }
            
        }

        /// <summary>
        ///   Hit test. 
        ///   Return value: -1 - no hit.
        ///                  0 - hit anywhere in the parallel object.
        ///                  1..HandleCount - handle hit.
        /// </summary>
        public override int MakeHitTest(Point point)
        {
            // Handles are tested only while the object is selected, and before the body, so a
            // handle hit outranks a line hit. They are checked in order from 1, so the
            // lowest-numbered overlapping handle wins.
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
        ///   Tests whether specified rectangle intersects with
        ///   a parallel object.
        /// </summary>
        /// <returns>
        ///   true if parallel object intersects with specified rectangle.
        /// </returns>
        public override bool IntersectsWith(Rect rectangle)
        {
            // Rectangle selection uses the unextended segment from first_point to second_point,
            // widened by LineHitTestWidth. The line through third_point is not part of this test.
            RectangleGeometry rg = new RectangleGeometry(rectangle);

            LineGeometry lg = new LineGeometry(first_point, second_point);

            PathGeometry widenedPath =
                lg.GetWidenedPathGeometry(new Pen(Brushes.Black, this.LineHitTestWidth));

            return !Geometry.Combine(
                rg, widenedPath, GeometryCombineMode.Intersect, null).IsEmpty();
        }

        /// <summary>
        ///   Returns the cursor for the specified handle.
        /// </summary>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            // All three handles share the diagonal resize cursor; any other number falls back to
            // HelperFunctions.DefaultCursor.
            switch (handleNumber)
            {
                case 1:
                case 2:
                case 3:
                    return Cursors.SizeNWSE;

                default:
                    return HelperFunctions.DefaultCursor;
            }
        }

        /// <summary>
        ///   Moves the specified handle.
        /// </summary>
        /// <param name="point">
        ///   New position of the handle.
        /// </param>
        /// <param name="handleNumber">
        ///   Handle number.
        /// </param>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // When _is_ci_xi_state is set and the current page's candle canvas is visible, the
            // pointer position is replaced by what get_cur_mouse_cixi_point returns before any
            // further adjustment.
            if (DrawingCanvas_instance.get_instance()._is_ci_xi_state && drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
            {
                point = drawline_instance.get_instance().get_cur_mouse_cixi_point(point, true);
            }

            // Same X adjustment as the constructor. Any handle number other than 1 or 2 moves the
            // third point.
            point.X = drawline_instance.get_instance().make_point_fix_line(point.X);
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
        ///   Moves a line.
        /// </summary>
        /// <param name="deltaX">
        ///   Offset in x axis.
        /// </param>
        /// <param name="deltaY">
        ///   Offset in y axis.
        /// </param>
        public override void Move(double deltaX, double deltaY)
        {
            // IsCanMove is checked only against the first point's new X. If it refuses, nothing
            // moves, nothing is saved and nothing is redrawn.
            if (IsCanMove(_first_point.X + deltaX))
            {
                // All three points shift by the same delta, which keeps the slope and the gap
                // between the two lines. Unlike MoveHandleTo, the shifted X values are not passed
                // through make_point_fix_line.
                _first_point.X += deltaX;
                _first_point.Y += deltaY;
                _second_point.X += deltaX;
                _second_point.Y += deltaY;
                _third_point.X += deltaX;
                _third_point.Y += deltaY;

                //增加画线保存
                drawline_instance.get_instance()._is_add_drawline = true;
                // The add flag is set before the save, which is keyed by the current security and
                // period. Every accepted move is therefore written to XML before the redraw.
                drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());
                RefreshDrawing();
            }
        }

    }

    /// <summary>
    /// Draws three rays from the start handle. One passes through the end handle; the other two
    /// pass through points at the end handle's X, one third and two thirds of the way from the end
    /// height back toward the start height.
    /// </summary>
    public class GraphicsSpeedResistance : GraphicsBase
    {
        /// <summary>
        /// Exposed through Start and End. Move writes these fields directly because Point is a
        /// struct.
        /// </summary>
        protected System.Windows.Point lineStart;
        protected System.Windows.Point lineEnd;

        /// <summary>
        ///   Speed Resistance Line constructor.
        /// </summary>
        public GraphicsSpeedResistance(Point start, System.Windows.Point end, double lineWidth, System.Windows.Media.Color objectColor, int fuquan_state, int version, bool auto_resize = false)
            : base()
        {
            // Only X goes through make_point_fix_line, matching MoveHandleTo; Y is kept as given.
            start.X = drawline_instance.get_instance().make_point_fix_line(start.X);
            end.X = drawline_instance.get_instance().make_point_fix_line(end.X);
            this.lineStart = start;
            this.lineEnd = end;
            this.graphicsLineWidth = lineWidth;
            this.graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;
            Id = 81;
            this.Name = "速阻线";
            RefreshDrawing();
        }

        public GraphicsSpeedResistance()
            : this(new Point(0, 0), new Point(100, 100), 1.0, Colors.Yellow, 0, 1, false)
        { }

        public System.Windows.Point Start
        {
            get { return lineStart; }
            set { lineStart = value; }
        }

        public System.Windows.Point End
        {
            get { return lineEnd; }
            set { lineEnd = value; }
        }


        /// <summary>
        ///   Draws the speed resistance lines.
        /// </summary>
        /// <param name="drawingContext">
        ///   Drawingcontext object.
        /// </param>
        public override void Draw(System.Windows.Media.DrawingContext drawingContext)
        {
            if (drawingContext == null)
            {
                throw new System.ArgumentNullException("drawingContext");
            }


            // aa is one third of the signed vertical distance from start to end, so subtracting it
            // moves toward the start's height. Example: start (100,300) and end (200,0) give aa =
            // -100, so the other two rays aim at (200,100) and (200,200). When both handles share
            // a Y, aa is 0 and all three rays coincide.
            double aa = (lineEnd.Y - lineStart.Y) / 3;
            Point pt_left = lineStart;
            Point pt_right = lineEnd;
            get_segline_start_end_point(lineStart, lineEnd, ref pt_left, ref pt_right);
            // The routine returns both boundary ends of the extended line, but only the end on
            // lineEnd's side is used. Each ray therefore begins at lineStart and runs past the end
            // handle to the plot boundary.
            if (lineEnd.X < lineStart.X)
            {
                drawingContext.DrawLine(new System.Windows.Media.Pen(new System.Windows.Media.SolidColorBrush(this.ObjectColor), this.ActualLineWidth), lineStart, pt_left);
            }
            else
            {
                drawingContext.DrawLine(new System.Windows.Media.Pen(new System.Windows.Media.SolidColorBrush(this.ObjectColor), this.ActualLineWidth), lineStart, pt_right);
            }

            // Reloaded before each call, because the routine reads the preloaded pair whenever the
            // points are already in X order.
            pt_left = lineStart;
            pt_right = new Point(lineEnd.X, lineEnd.Y - aa);
            get_segline_start_end_point(lineStart, new Point(lineEnd.X, lineEnd.Y - aa), ref pt_left, ref pt_right);
            // The two fractional rays use a pen one unit wider than the main ray: dash-dot for the
            // first, then the same pen switched to dots for the second.
            var line22 = new System.Windows.Media.Pen(new System.Windows.Media.SolidColorBrush(this.ObjectColor), this.ActualLineWidth + 1);
            line22.DashStyle = System.Windows.Media.DashStyles.DashDot;
            if (lineEnd.X < lineStart.X)
            {
                drawingContext.DrawLine(line22, lineStart, pt_left);
            }
            else
            {
                drawingContext.DrawLine(line22, lineStart, pt_right);
            }

            pt_left = lineStart;
            pt_right = new Point(lineEnd.X, lineEnd.Y - aa * 2);
            get_segline_start_end_point(lineStart, new Point(lineEnd.X, lineEnd.Y - aa * 2), ref pt_left, ref pt_right);
            line22.DashStyle = System.Windows.Media.DashStyles.Dot;
            if (lineEnd.X < lineStart.X)
            {
                drawingContext.DrawLine(line22, lineStart, pt_left);
            }
            else
            {
                drawingContext.DrawLine(line22, lineStart, pt_right);
            }
                
            base.Draw(drawingContext);
        }

        /// <summary>
        /// 获取直线所在的左右点坐标
        /// </summary>
        private void get_segline_start_end_point(Point pt_start, Point pt_end, ref Point pt_left, ref Point pt_right)
        {
            // Same boundary clipping as GraphicsParallelLine's routine of the same name. Callers
            // must preload pt_left and pt_right with the start and end points.
            if (pt_start.X > pt_end.X)
            {
                pt_left = pt_end;
                pt_right = pt_start;
            }

            // Slope magnitude; the branch below takes the direction from the Y comparison.
            double bbb = Math.Abs(pt_left.Y - pt_right.Y) / Math.Abs(pt_left.X - pt_right.X);
            ChartCanvas chart_canvas = drawline_instance.get_instance().get_cur_main_chart().canvas;

            if (pt_left.Y == pt_right.Y)
            {
                //曲线左起点，直线到头
                pt_left.X = chart_canvas.axis_y_area.Width + chart_canvas.jihe_area.Width;
                pt_right.X = pt_left.X + chart_canvas.plot_area.Width;
                return;
            }

            //1.当左点的Y小于右点的Y时
            if (pt_left.Y < pt_right.Y)
            {
                //如果左侧点的X小于0则设置在X=0的地方；
                double left_y2y = bbb * (pt_left.X - chart_canvas.axis_y_area.Width - chart_canvas.jihe_area.Width);
                // Descending line: the leftward extension climbs, and the line exits through the
                // left edge if the climb fits below the top, otherwise through the top.
                if (left_y2y <= pt_left.Y - chart_canvas.axis_y_area.Top)
                {
                    //顶刚好到0的时候
                    pt_left.X = chart_canvas.axis_y_area.Width + chart_canvas.jihe_area.Width;
                    pt_left.Y -= left_y2y;
                }
                else
                {
                    //顶超过0的时候
                    pt_left.X -= ((pt_left.Y - chart_canvas.axis_y_area.Top) / bbb);
                    pt_left.Y = chart_canvas.axis_y_area.Top;
                }

                //左边框不能超越
                if (pt_left.X < chart_canvas.axis_y_area.Width + chart_canvas.jihe_area.Width)
                {
                    pt_left.X = chart_canvas.axis_y_area.Width + chart_canvas.jihe_area.Width;
                }

                //212可以设置右侧
                //右侧最下面
                double right_y2y = (chart_canvas.axis_y_area.Bottom - pt_right.Y) / bbb;
                // Exits through the bottom if the run down to axis_y_area.Bottom ends before
                // plot_area.Right; otherwise through the right edge.
                if (right_y2y <= chart_canvas.plot_area.Right - pt_right.X)
                {
                    //这种设置直线右侧到底面的时候
                    pt_right.Y = chart_canvas.axis_y_area.Bottom;
                    pt_right.X += right_y2y;
                }
                else
                {
                    //这种设置直线右侧到右边框的时候
                    pt_right.Y += (chart_canvas.plot_area.Right - pt_right.X) * bbb;
                    pt_right.X = chart_canvas.plot_area.Right;
                }

            }

            //2.当左点的Y大于右点的Y时
            else
            {
                //如果左侧点的X小于0则设置在X=0的地方；
                double left_y2y = bbb * (pt_left.X - chart_canvas.axis_y_area.Width - chart_canvas.jihe_area.Width);
                // Ascending line: the leftward extension drops, so the fit is measured against
                // axis_y_area.Bottom.
                if (left_y2y <= chart_canvas.axis_y_area.Bottom - pt_left.Y)
                {
                    pt_left.X = chart_canvas.axis_y_area.Width + chart_canvas.jihe_area.Width;
                    pt_left.Y += left_y2y;
                }
                else
                {   //超过底部时 
                    pt_left.X -= ((chart_canvas.axis_y_area.Bottom - pt_left.Y) / bbb);
                    pt_left.Y = chart_canvas.axis_y_area.Bottom;
                }

                //左边框不能超越
                if (pt_left.X < chart_canvas.axis_y_area.Width + chart_canvas.jihe_area.Width)
                {
                    pt_left.X = chart_canvas.axis_y_area.Width + chart_canvas.jihe_area.Width;
                }

                //222 底不能超越
                if (pt_left.Y > chart_canvas.plot_area.Bottom)
                {
                    pt_left.Y = chart_canvas.plot_area.Bottom;
                }


                //2.右侧最上面
                double right_y2y = (pt_right.Y - chart_canvas.axis_y_area.Top) / bbb;
                // Exits through the top if the run up to axis_y_area.Top ends before
                // plot_area.Right; otherwise through the right edge.
                if (right_y2y <= chart_canvas.plot_area.Right - pt_right.X)
                {
                    //这种设置直线右侧到顶面的时候
                    pt_right.Y = chart_canvas.axis_y_area.Top;
                    pt_right.X += right_y2y;
                }
                else
                {
                    //这种设置直线右侧到右边框的时候
                    pt_right.Y -= (chart_canvas.plot_area.Right - pt_right.X) * bbb;
                    pt_right.X = chart_canvas.plot_area.Right;
                }

            }
        }

        /// <summary>
        /// Repeats Draw's three endpoint computations, including the choice of side, so the hit
        /// area follows the drawn rays. Each ray is then tested with a stroke of LineHitTestWidth.
        /// </summary>
        public override bool Contains(System.Windows.Point point, bool show_tip = false)
        {
            if (!before_contains(point))
            {
                return false;
            }

            var pt_center = new Point();
            var pt_center1 = new Point();
            var pt_center2 = new Point();

            // Same signed one-third step as Draw; it must stay identical to it, or clicks would
            // not line up with the drawn rays.
            double aa = (lineEnd.Y - lineStart.Y) / 3;
            Point pt_left = lineStart;
            Point pt_right = lineEnd;
            get_segline_start_end_point(lineStart, lineEnd, ref pt_left, ref pt_right);
            if (lineEnd.X < lineStart.X)
            {
                pt_center = pt_left;
            }
            else
            {
                pt_center = pt_right;
            }

             pt_left = lineStart;
             pt_right = new Point(lineEnd.X, lineEnd.Y - aa);
            get_segline_start_end_point(lineStart, new Point(lineEnd.X, lineEnd.Y - aa), ref pt_left, ref pt_right);
            if (lineEnd.X < lineStart.X)
            {
                pt_center1 =pt_left;
            }
            else
            {
                pt_center1 =pt_right;
            }

            pt_left = lineStart;
            pt_right = new Point(lineEnd.X, lineEnd.Y - aa * 2);
            get_segline_start_end_point(lineStart, new Point(lineEnd.X, lineEnd.Y - aa * 2), ref pt_left, ref pt_right);
            if (lineEnd.X < lineStart.X)
            {
                pt_center2 = (pt_left);
            }
            else
            {
                pt_center2 = (pt_right);
            }
            

            var line1 = new LineGeometry(lineStart, pt_center);
            var line2 = new LineGeometry(lineStart,pt_center1);
            var line3 = new LineGeometry(lineStart,pt_center2);

            return line1.StrokeContains(new Pen(Brushes.Black, this.LineHitTestWidth), point) ||
                   line2.StrokeContains(new Pen(Brushes.Black, this.LineHitTestWidth), point) ||
                   line3.StrokeContains(new Pen(Brushes.Black, this.LineHitTestWidth), point);
        }


        /// <summary>
        ///   Makes an object serializable for this Speed Resistance Line object.
        /// </summary>
        /// <returns>
        ///   PropertiesGraphicsSpeedResistance object.
        /// </returns>
        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            return new PropertiesGraphicsSpeedResistance(this);
        }


        /// <summary>
        ///   Gets the number of handles.
        /// </summary>
        /// <value>
        ///   Number of handles (always 2).
        /// </value>
        public override int HandleCount
        {
            get { return 2; }
        }

        /// <summary>
        ///   Returns the position of the specified handle.
        /// </summary>
        /// <param name="handleNumber">
        ///   Handle number (1 to n).
        /// </param>
        /// <returns>
        ///   Position of handle as a point.
        /// </returns>
        public override Point GetHandle(int handleNumber)
        {
            // Any number other than 1 returns lineEnd.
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
        ///   Hit test. 
        ///   Return value: -1 - no hit.
        ///                  0 - hit anywhere in the Speed Resistance object.
        ///                  1..HandleCount - handle hit.
        /// </summary>
        public override int MakeHitTest(Point point)
        {
            // Handle rectangles are checked only while selected and before the rays, so a handle
            // hit takes priority.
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
        ///   Tests whether specified rectangle intersects with
        ///   a speed resistance object.
        /// </summary>
        /// <returns>
        ///   true if speed resistance object intersects with specified rectangle.
        /// </returns>
        public override bool IntersectsWith(Rect rectangle)
        {
            // Only the raw start-to-end segment is tested, not the extended rays or the two
            // fractional rays.
            RectangleGeometry rg = new RectangleGeometry(rectangle);

            LineGeometry lg = new LineGeometry(lineStart, lineEnd);

            PathGeometry widenedPath =
                lg.GetWidenedPathGeometry(new Pen(Brushes.Black, this.LineHitTestWidth));

            return !Geometry.Combine(
                rg, widenedPath, GeometryCombineMode.Intersect, null).IsEmpty();
        }

        /// <summary>
        ///   Returns the cursor for the specified handle.
        /// </summary>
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
        ///   Moves the specified handle.
        /// </summary>
        /// <param name="point">
        ///   New position of the handle.
        /// </param>
        /// <param name="handleNumber">
        ///   Handle number.
        /// </param>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // Same adjustment as the parallel line: in that mode, with the candle canvas visible,
            // the pointer is replaced before the X adjustment. Any handle other than 1 moves
            // lineEnd.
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

        /// <summary>
        ///   Moves a line.
        /// </summary>
        /// <param name="deltaX">
        ///   Offset in x axis.
        /// </param>
        /// <param name="deltaY">
        ///   Offset in y axis.
        /// </param>
        public override void Move(double deltaX, double deltaY)
        {
            // Only the start point's new X is checked. When allowed, both handles shift by the
            // same delta, the drawings are saved for the current security and period, and the
            // object is redrawn.
            if (IsCanMove(lineStart.X + deltaX))
            {
                lineStart.X += deltaX;
                lineStart.Y += deltaY;
                lineEnd.X += deltaX;
                lineEnd.Y += deltaY;

                //增加画线保存
                drawline_instance.get_instance()._is_add_drawline = true;
                drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());
                RefreshDrawing();
            }
        }
    }

}
