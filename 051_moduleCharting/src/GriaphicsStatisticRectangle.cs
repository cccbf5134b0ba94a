/*
 * Marks a horizontal range on the main chart with two dashed vertical lines at the X of lineStart
 * and lineEnd, spanning the plot area's height, with arrow images at their foot and a close icon
 * at the top. Drawing also creates parent_canvas's statistics window if needed and, while that
 * window is hidden, places it beside the range and shows it. Draw stores the close icon's
 * rectangle, which MakeHitTest reports as handle 3; the lines are handles 1 and 2. Moves are
 * horizontal only and kept inside the plot area, and no serialized object is produced.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.UI.Controls;

namespace Module.Charting
{
    /// <summary>
    /// 统计圈子
    /// </summary>
    public class GriaphicsStatisticRectangle : GraphicsBase
    {
        protected Point lineStart;
        protected Point lineEnd;


        /// <summary>
        /// Owner of the statistics window. draw_line dereferences it whenever the rightmost X is
        /// above 0, so it must be assigned before then.
        /// </summary>
        public DrawingCanvas parent_canvas;

        /// <summary>
        /// The images are static, so they are built once from theme drawings and shared by every
        /// instance.
        /// </summary>
        static DrawingImage gmt_left = Theme.MakeDrawingImageFromDrawing("DrawingGroup.arrow.left");
        static DrawingImage gmt_right = Theme.MakeDrawingImageFromDrawing("DrawingGroup.arrow.right");
        static DrawingImage gmt_closet = Theme.MakeDrawingImageFromDrawing("DrawingGroup.statistic.close");

        /// <summary>
        /// Arrow images are 10 px squares placed 3 px either side of a line, with their top 10 px
        /// above the plot area's bottom so they rest on its lower edge.
        /// </summary>
        const int arrow_length = 10;
        const int arrow_offset = 3;
        const int arrow_y_offset = 10;

        const int close_length = 16;

        double dpi_X = 1;

        /// <summary>
        /// Set on each draw_line and read by MakeHitTest, so the close icon can only be hit after
        /// the shape has been drawn at least once; until then this is a zero-size rectangle.
        /// </summary>
        System.Windows.Rect close_rect = new Rect(0, 0, 0, 0);

        readonly System.Windows.Threading.DispatcherTimer pop_timer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Send);

        public GriaphicsStatisticRectangle(Point start, Point end, double lineWidth, 
                    Color objectColor, double actualScale, int fuquan_state, int version, bool auto_resize = false)
        {
            lineStart = start;
            lineEnd = end;
            graphicsLineWidth = lineWidth;
            graphicsObjectColor = objectColor;

            this.fuquan_state = fuquan_state;
            this.version = version;
            dpi_X = Weldalio.Sdk.Misc.OS.dpi_scale;
            // Once started, the timer stops itself in its Tick handler, so it ticks once, about 30
            // ms later.
            pop_timer.Interval = new TimeSpan(0, 0, 0, 0, 30);
            pop_timer.Tick += (sender, e) =>
            {
                pop_timer.Stop();
            };
        }

        /// <summary>
        /// This constructor is needed for XML deserialization.
        /// </summary>
        public GriaphicsStatisticRectangle()
            : this(new Point(0, 0), new Point(100, 100), 1, Colors.Yellow, 1, 0, 1, false)
        {
        }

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
                throw new System.ArgumentNullException("drawingContext");
            }

            draw_line(drawingContext);
        }

        public void draw_line(DrawingContext drawingContext)
        {
            var plot_area = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            // Dashed 1 px pen in the theme's prompt brush, shared by both lines. A single dash
            // value repeats as dash and gap of equal length.
            DashStyle ds = new DashStyle();
            ds.Dashes.Add(2.5);
            Pen pen = new Pen(Theme.ResourceBrush("Brush.Prompt"), 1);
            pen.DashStyle = ds;

            // A negative X or Y on a point hides its line and arrows. Only X places the line,
            // which runs from plot top to plot bottom.
            if (this.lineStart.X >=0 && this.lineStart.Y >= 0)
            {
                Point start = new Point(this.lineStart.X, plot_area.Top);
                Point end = new Point(this.lineStart.X, plot_area.Bottom);
                drawingContext.DrawLine(pen, start, end);

                // The right arrow goes just right of the line and the left arrow just left of it.
                // With X = 100 they cover 103 to 113 and 87 to 97.
                drawingContext.DrawImage(GriaphicsStatisticRectangle.gmt_right, new Rect(new Point(this.lineStart.X + GriaphicsStatisticRectangle.arrow_offset,
                    plot_area.Bottom - GriaphicsStatisticRectangle.arrow_y_offset), new Size(GriaphicsStatisticRectangle.arrow_length, GriaphicsStatisticRectangle.arrow_length)));
                drawingContext.DrawImage(GriaphicsStatisticRectangle.gmt_left, new Rect(new Point(this.lineStart.X - GriaphicsStatisticRectangle.arrow_offset - GriaphicsStatisticRectangle.arrow_length,
                    plot_area.Bottom - GriaphicsStatisticRectangle.arrow_y_offset), new Size(GriaphicsStatisticRectangle.arrow_length, GriaphicsStatisticRectangle.arrow_length)));
            }

            if (this.lineEnd.X >= 0 && this.lineEnd.Y >= 0)
            {
                var end = new Point(this.lineEnd.X, plot_area.Top);
                var end1 = new Point(this.lineEnd.X, plot_area.Bottom);
                drawingContext.DrawLine(pen, end, end1);

                drawingContext.DrawImage(GriaphicsStatisticRectangle.gmt_right, new Rect(new Point(this.lineEnd.X + GriaphicsStatisticRectangle.arrow_offset,
                    plot_area.Bottom - GriaphicsStatisticRectangle.arrow_y_offset), new Size(GriaphicsStatisticRectangle.arrow_length, GriaphicsStatisticRectangle.arrow_length)));
                drawingContext.DrawImage(GriaphicsStatisticRectangle.gmt_left, new Rect(new Point(this.lineEnd.X - GriaphicsStatisticRectangle.arrow_offset - GriaphicsStatisticRectangle.arrow_length,
                        plot_area.Bottom - GriaphicsStatisticRectangle.arrow_y_offset), new Size(GriaphicsStatisticRectangle.arrow_length, GriaphicsStatisticRectangle.arrow_length)));
            }

            // The close icon sits in the top-right corner inside the rightmost line, from m - 16
            // to m across and from plot top to top + 16 down. It is drawn even when both lines are
            // hidden.
            var m = Math.Max(this.lineStart.X, this.lineEnd.X);
            close_rect = new Rect(new Point(m - GriaphicsStatisticRectangle.close_length, plot_area.Top), new Size(GriaphicsStatisticRectangle.close_length, GriaphicsStatisticRectangle.close_length));
            drawingContext.DrawImage(GriaphicsStatisticRectangle.gmt_closet, close_rect);
            {
                // With m above 0, the statistics window is created on first need and, when hidden,
                // positioned and shown; a window that is already visible is left where it is.
                if(m>0)
                {
                    if (parent_canvas.result_statistic_window == null)
                    { 
                        parent_canvas.create_statistic_window();
                    }
                    if (!parent_canvas.result_statistic_window.IsVisible)
                    {
                        // If no WeldalioWindow parent is found, the window is shown at its current
                        // position.
                        WeldalioWindow window = Helpers.get_nearest_parent_with_type<WeldalioWindow>(parent_canvas);
                        if (window != null)
                        {
                            // Both edges of the range are converted to the window's coordinates so
                            // the room on either side can be measured.
                            var left = Math.Min(lineStart.X, lineEnd.X);
                            var right = Math.Max(lineStart.X, lineEnd.X);
                            Point ps = parent_canvas.TranslatePoint(new Point(right, plot_area.Top), window);  //获取右侧位置
                            Point pl = parent_canvas.TranslatePoint(new Point(left, plot_area.Top), window);  //获取左侧位置

                            // Placement order: if more than 290 px remain right of the range, the
                            // statistics window goes 6 px right of the right line. Else, if more
                            // than 290 px lie left of the left line, it goes 296 px left of that
                            // line. Else it goes 297 px left of the right line. Example: a window
                            // width of 1000 and a right edge at 600 leave 400 px, so Left becomes
                            // the base plus 606.
                            if ((window.ActualWidth - ps.X) > 290)  //右侧位置正好保留
                            {
                                // The base is the main window's screen position, or 0 when that
                                // window is maximized or its Left is negative; Top follows the
                                // same rule.
                                parent_canvas.result_statistic_window.Left = Application.Current.MainWindow.Left < 0 || Application.Current.MainWindow.WindowState == System.Windows.WindowState.Maximized ? 0 : Application.Current.MainWindow.Left;
                                parent_canvas.result_statistic_window.Left += ps.X;
                                parent_canvas.result_statistic_window.Left += 6;
                                parent_canvas.result_statistic_window.Top = Application.Current.MainWindow.Top < 0 || Application.Current.MainWindow.WindowState == System.Windows.WindowState.Maximized ? 0 : Application.Current.MainWindow.Top;
                                parent_canvas.result_statistic_window.Top += ps.Y;
                            }
                            else if (pl.X > 290)
                            {
                                pl.X -= (290 + 6);
                                parent_canvas.result_statistic_window.Left = Application.Current.MainWindow.Left < 0 || Application.Current.MainWindow.WindowState == System.Windows.WindowState.Maximized ? 0 : Application.Current.MainWindow.Left;
                                parent_canvas.result_statistic_window.Left += pl.X;
                                parent_canvas.result_statistic_window.Top = Application.Current.MainWindow.Top < 0 || Application.Current.MainWindow.WindowState == System.Windows.WindowState.Maximized ? 0 : Application.Current.MainWindow.Top;
                                parent_canvas.result_statistic_window.Top += pl.Y;
                            }
                            else
                            {
                                ps.X -= (290 + 7);
                                parent_canvas.result_statistic_window.Left = Application.Current.MainWindow.Left < 0 || Application.Current.MainWindow.WindowState == System.Windows.WindowState.Maximized ? 0 : Application.Current.MainWindow.Left;
                                parent_canvas.result_statistic_window.Left += ps.X;
                                parent_canvas.result_statistic_window.Top = Application.Current.MainWindow.Top < 0 || Application.Current.MainWindow.WindowState == System.Windows.WindowState.Maximized ? 0 : Application.Current.MainWindow.Top;
                                parent_canvas.result_statistic_window.Top += ps.Y;
                            }
                        }
                        parent_canvas.result_statistic_window.Show();

                        // Focus goes back to the chart canvas after Show.
                        parent_canvas.Focus();
                    }
                }
            }
            
            base.Draw(drawingContext);
        }

        /// <summary>
        /// Spans from the smaller to the larger X over the plot area's full height, so either line
        /// may be the left one.
        /// </summary>
        public System.Windows.Rect Ranctange
        {
            get
            {
                var plot_area = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;

                var min = Math.Min(this.lineStart.X, this.lineEnd.X);
                var max = Math.Max(this.lineEnd.X, this.lineStart.X);
                Rect rt = new Rect(new Point(min, plot_area.Top), new Size(max - min, plot_area.Height));
                return rt;
            }
        }

        /// <summary>
        /// A Rect built from two corners orders them itself, so the test works whichever line is on
        /// the left. The stored Y values are ignored, and the full plot height counts.
        /// </summary>
        public override bool Contains(Point point, bool show_tip = false)
        {
            var plot_area = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            Point start = new Point(this.lineStart.X, plot_area.Top);

            Point end1 = new Point(this.lineEnd.X, plot_area.Bottom);

            Rect rc = new Rect(start, end1);

            return rc.Contains(point);
        }

        /// <summary>
        /// A hit is any point within LineHitTestWidth of the start line's full-height stroke; a
        /// hidden line (negative X or Y) never hits.
        /// </summary>
        public bool start_line_contains(Point point)
        {
            if (this.lineStart.X < 0 || this.lineStart.Y < 0)
                return false;
            var plot_area = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            Point start = new Point(this.lineStart.X, plot_area.Top);
            Point end = new Point(this.lineStart.X, plot_area.Bottom);
            LineGeometry l = new LineGeometry(start, end);

            return l.StrokeContains(new Pen(Brushes.Black, LineHitTestWidth), point);
        }

        /// <summary>
        /// Same test as start_line_contains, applied to the end line.
        /// </summary>
        public bool end_line_contains(Point point)
        {
            if (this.lineEnd.X < 0 || this.lineEnd.Y < 0)
                return false;
            var plot_area = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            Point start = new Point(this.lineEnd.X, plot_area.Top);
            Point end = new Point(this.lineEnd.X, plot_area.Bottom);
            LineGeometry l = new LineGeometry(start, end);
            return l.StrokeContains(new Pen(Brushes.Black, LineHitTestWidth), point);
        }

        /// <summary>
        /// No properties object is produced for this shape.
        /// </summary>
        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            return null;
        }
        public override int HandleCount{	get { return 2;}}

        /// <summary>
        /// Handle 1 is the start point; any other number gives the end point.
        /// </summary>
        public override Point GetHandle(int handleNumber)
        {
            if (handleNumber == 1)
                return lineStart;

            return lineEnd;
        }

        /// <summary>
        /// While selected, each pass checks handle rectangle i, then the close icon (3), then the
        /// start line (1), then the end line (2), and returns the first match, so the close icon
        /// wins over both lines. When unselected, only the body test runs, returning 0 inside the
        /// range and -1 outside.
        /// </summary>
        public override int MakeHitTest(Point point)
        {
            if (IsSelected)
            {
                for (int i = 1; i <= HandleCount; i++)
                {
                    if (GetHandleRectangle(i).Contains(point))
                        return i;
                    if (this.close_rect.Contains(point))
                        return 3;
                    if (start_line_contains(point))
                        return 1;
                    if (end_line_contains(point))
                        return 2;
                }
            }

            if (Contains(point))
            {
                return 0;
            }
            return -1;
        }

        /// <summary>
        /// True when the rectangle overlaps either line, each widened to LineHitTestWidth and
        /// spanning the full plot height.
        /// </summary>
        public override bool IntersectsWith(Rect rectangle)
        {
            RectangleGeometry rg = new RectangleGeometry(rectangle);
            var plot_area = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;

            Point start = new Point(this.lineStart.X, plot_area.Top);
            Point end = new Point(this.lineStart.X, plot_area.Bottom);
            LineGeometry lg = new LineGeometry(start, end);
            PathGeometry widen = lg.GetWidenedPathGeometry(new Pen(Brushes.Black, LineHitTestWidth));
            PathGeometry combination = Geometry.Combine(rg, widen, GeometryCombineMode.Intersect, null);

            Point start1 = new Point(this.lineEnd.X, plot_area.Top);
            Point end1 = new Point(this.lineEnd.X, plot_area.Bottom);
            LineGeometry lg1 = new LineGeometry(start1, end1);
            PathGeometry widen1 = lg1.GetWidenedPathGeometry(new Pen(Brushes.Black, LineHitTestWidth));
            PathGeometry combination1 = Geometry.Combine(rg, widen1, GeometryCombineMode.Intersect, null);

            return !(combination.IsEmpty()) || !(combination1.IsEmpty());
        }

        /// <summary>
        /// The lines only move sideways, hence the horizontal resize cursors; the close icon shows
        /// a plain arrow.
        /// </summary>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            switch (handleNumber)
            {
                case 1:
                case 2:
                    return Cursors.SizeWE;
                case 3:
                    return Cursors.Arrow;
                default:
                    return HelperFunctions.DefaultCursor;
            }
        }

        /// <summary>
        /// Clamps the point into the plot area before storing it. An X left of the area becomes
        /// Left + 1, an X past Right becomes Right, and Y is held between Top and Bottom; for
        /// example, Left 50 and X 30 gives 51. Handle 1 moves the start point and any other number
        /// the end point. Nothing is saved here.
        /// </summary>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            var plot_area = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            if (point.X < plot_area.Left)
            {
                point.X = plot_area.Left + 1;
            }
            else if (point.X > plot_area.Right)
            {
                point.X = plot_area.Right;
            }
            if (point.Y < plot_area.Top)
            {
                point.Y = plot_area.Top;
            }
            else if (point.Y > plot_area.Bottom)
            {
                point.Y = plot_area.Bottom;
            }

            if (handleNumber == 1)
                lineStart = point;
            else
                lineEnd = point;
            RefreshDrawing();
        }

        public override void Move(double deltaX, double deltaY)
        {
            var plot_area = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;

            // Vertical drag is dropped by zeroing deltaY. deltaX is then cut so the range's
            // leading edge stops at the plot edge: with Left 50, leftmost X 60 and deltaX -20,
            // deltaX becomes -10 and the range lands on 50.
            deltaY = 0;
            if (deltaX < 0)
            {
                if ((Math.Min(lineStart.X, lineEnd.X) + deltaX) < plot_area.Left)
                {
                    deltaX = plot_area.Left - Math.Min(lineStart.X, lineEnd.X);
                }
            }
            else if (deltaX > 0)
            {
                if ((Math.Max(lineStart.X, lineEnd.X) + deltaX) > plot_area.Right)
                {
                    deltaX = plot_area.Right - Math.Max(lineStart.X, lineEnd.X);
                }
            }

            {
                // If either line would still fall outside the plot area, as when a point already
                // lies outside it, the move is skipped entirely.
                if ((lineStart.X + deltaX) < plot_area.Left || (lineEnd.X + deltaX) < plot_area.Left)
                    return;
                if ((lineStart.X + deltaX) > plot_area.Right || (lineEnd.X + deltaX) > plot_area.Right)
                    return;
            }

            lineStart.X += deltaX;
            lineStart.Y += deltaY;
            lineEnd.X += deltaX;
            lineEnd.Y += deltaY;
            // 要把修改写到内存
            drawline_instance.get_instance()._is_add_drawline = true;
            // Marks the drawing set as changed and saves it to XML for the current security and
            // period before redrawing.
            drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());

            RefreshDrawing();
        }
    }
}
