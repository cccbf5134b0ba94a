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
    /// <summary>
    /// A vertical line at Start, repeated every (End.X - Start.X) pixels until it leaves the plot.
    /// Each copy is labelled with its bar count from Start. End only carries the spacing; its Y is
    /// never drawn.
    /// </summary>
    public class GraphicsPeriodLine : GraphicsBase
    {
        protected Point lineStart;
        protected Point lineEnd;
        /// <summary>
        /// Chart push shifts both X values by the same offset, so the spacing is unchanged.
        /// </summary>
        public override void MoveLineWhenPush(double offset)
        {
            lineStart.X -= offset;
            lineEnd.X -= offset;
        }

        /// <summary>
        /// Both X values are snapped through make_point_fix_line, the same as in handle moves.
        /// </summary>
        public GraphicsPeriodLine(Point start, Point end, double lineWidth,Color objectColor,int fuquan_state,int version, bool auto_resize = false)
        {
            start.X = drawline_instance.get_instance().make_point_fix_line(start.X);
            end.X = drawline_instance.get_instance().make_point_fix_line(end.X);

            lineStart = start;
            lineEnd = end;
            graphicsLineWidth = lineWidth; graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;
            this.Id = 26;
            this.Name = "等周期线";


            RefreshDrawing();
        }
        /// <summary>
        /// The parameterless constructor starts with a spacing of 100 pixels, yellow, width 1.
        /// </summary>
        public GraphicsPeriodLine() : this(new Point(0.0, 0.0), new Point(100.0, 100.0), 1.0, Colors.Yellow,0,1, false) { }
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
        #region overrided functions
        public override void Draw(DrawingContext drawingContext)
        {
            if (drawingContext == null)
            {
                throw new ArgumentNullException("drawingContext");
            }
            //画垂直线
            Rect plot_Rect = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            // The base line spans the full plot height at lineStart.X and is labelled "0". Labels
            // are drawn 2 px right of the line at a fixed Y of 10.
            Point VerticalLineStart = new Point(lineStart.X, plot_Rect.Top);
            Point VerticalLineEnd = new Point(lineStart.X, plot_Rect.Bottom);
            drawingContext.DrawLine(Weldalio.UI.Factory.CreateFrozenPen(Weldalio.UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), ActualLineWidth), VerticalLineStart, VerticalLineEnd);
            //画索引
            FormattedText ft = Weldalio.UI.Theme.Fonts.MakeFormattedText("0", Weldalio.UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), Widgets.Constants.LabelFontSize);
            Point ft_pt = new Point(VerticalLineStart.X + 2, 10);
            drawingContext.DrawText(ft, ft_pt);

            double w = RepeatSpacing();
            double x = lineStart.X;
            //判断是否在分时图
            bool Ispage_fenshiGraph_visible = drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible;
            int candle_group_id = drawline_instance.get_instance()._Widget.candle_group_id;
            candle_info candle = candle_instance.get_instance().get_candle_info(candle_group_id);
            double idx_w = -1;
            // Bar width in pixels. When the candle page canvas is visible it is point_width +
            // interval_width. Otherwise it is axis_x_area.Width / 240.
            if (Ispage_fenshiGraph_visible)
            {
                idx_w = candle.point_width + candle.interval_width;
            }
            else
            {
                //求出k线之间的距离
                idx_w = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x_area.Width / 240;
            }
            // Bars per step are rounded up toward positive infinity. Example: w 30, idx_w 12 gives
            // ceil(2.5) = 3, so the labels read 3, 6, 9. For w -30 it gives ceil(-2.5) = -2, so
            // the labels read 2, 4 after Abs.
            int start_pt_idx = (int)System.Math.Ceiling(w / idx_w);
            int idx = 0;
            while (true)
            {
                // Steps first, then tests, so the base line at lineStart.X is never redrawn here.
                // The loop ends at the first X outside plot_Rect.
                x = x + w;

                if (x > plot_Rect.Right || x < plot_Rect.Left)
                {
                    break;
                }


                VerticalLineStart = new Point(x, plot_Rect.Top);
                VerticalLineEnd = new Point(x, plot_Rect.Bottom);
                drawingContext.DrawLine(Weldalio.UI.Factory.CreateFrozenPen(Weldalio.UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), ActualLineWidth), VerticalLineStart, VerticalLineEnd);

                // Labels accumulate by the same per-step count, so step n reads n *
                // |start_pt_idx|.
                idx = idx + start_pt_idx;
                ft = Weldalio.UI.Theme.Fonts.MakeFormattedText(System.Math.Abs(idx).ToString(), Weldalio.UI.Factory.CreateFrozenSolidColorBrush(ObjectColor), Widgets.Constants.LabelFontSize);
                ft_pt = new Point(x + 2, 10);
                drawingContext.DrawText(ft, ft_pt);
            }
            base.Draw(drawingContext);
        }

        /// <summary>
        /// Hit-tests the base line and then every repeat, using the same clamped spacing and plot
        /// bounds as Draw. Both methods must change together.
        /// </summary>
        public override bool Contains(Point point, bool show_tip = false)
        {
            if (!before_contains(point)) { return false; };
            Rect plot_Rect = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            Point VerticalLineStart = new Point(lineStart.X, plot_Rect.Top);
            Point VerticalLineEnd = new Point(lineStart.X, plot_Rect.Bottom);
            LineGeometry LG = new LineGeometry(VerticalLineStart, VerticalLineEnd);
            if (LG.StrokeContains(Weldalio.UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth), point))
            {
                return true;
            }
            double w = RepeatSpacing();
            double x = lineStart.X;
            while (true)
            {
                x = x + w;

                if (x > plot_Rect.Right || x < plot_Rect.Left)
                {
                    break;
                }
                VerticalLineStart = new Point(x, plot_Rect.Top);
                VerticalLineEnd = new Point(x, plot_Rect.Bottom);
                LineGeometry LG_ = new LineGeometry(VerticalLineStart, VerticalLineEnd);
                if (LG_.StrokeContains(Weldalio.UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth), point))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The spacing between repeats. It must be at least one stick width, and never less than
        /// 1 px. A narrower |w| is raised to that minimum with its sign kept. When w is zero it
        /// becomes negative, so repeats go left. Without the clamp, a zero spacing would never
        /// leave the plot and the loops over repeats would not end.
        /// </summary>
        private double RepeatSpacing()
        {
            double w = lineEnd.X - lineStart.X;
            double abs_min_width = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.stick_width;
            if (abs_min_width < 1)
            {
                abs_min_width = 1;
            }
            if (System.Math.Abs(w) < System.Math.Abs(abs_min_width))
            {
                w = w > 0 ? abs_min_width : -abs_min_width;
            }
            return w;
        }

        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            return new PropertiesGraphicsPeriodLine(this);
        }
        #endregion
        #region proper

        /// <summary>
        /// Gets the number of handles used to move and resize the object.
        /// </summary>
        public override int HandleCount
        {
            get
            {
                // Handle 1 is the base line position, and handle 2 is the point setting the
                // spacing.
                return 2;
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
                return lineStart;
            }
            else
            {
                // Any handle number other than 1 returns lineEnd.
                return lineEnd;
            }
        }
        /// <summary>
        /// Finds which part of the figure lies under the specified point.
        /// </summary>
        /// <param name="point">A Point structure to test for intersection.</param>
        /// <returns>The number of the handle hit, 0 if the figure itself is hit; otherwise, -1.</returns>
        public override int MakeHitTest(Point point)
        {
            // Handles are only tested while selected, and they win over the body.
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
            // Tests the full-height base line and every repeat, using the same clamped spacing
            // and plot bounds as Draw.
            RectangleGeometry rg = new RectangleGeometry(rectangle);
            Rect plot_Rect = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            GeometryGroup gg = new GeometryGroup();
            gg.Children.Add(new LineGeometry(new Point(lineStart.X, plot_Rect.Top), new Point(lineStart.X, plot_Rect.Bottom)));
            double w = RepeatSpacing();
            for (double x = lineStart.X + w; x <= plot_Rect.Right && x >= plot_Rect.Left; x += w)
            {
                gg.Children.Add(new LineGeometry(new Point(x, plot_Rect.Top), new Point(x, plot_Rect.Bottom)));
            }
            PathGeometry pg = gg.GetWidenedPathGeometry(Weldalio.UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth));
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
            // Handle 1 sets the base line X only; the spacing endpoint stays where it is.
            point.X = drawline_instance.get_instance().make_point_fix_line(point.X);
            if (handleNumber == 1)
            {
                lineStart = point;
            }
            else
            {

                // w is measured from the positions before this move, because lineEnd is reassigned
                // below. If the old spacing was under the minimum, the new end is placed one
                // minimum width beyond the snapped point in the old direction.
                double w = lineEnd.X - lineStart.X;
                double candle_stick_width = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.stick_width;
                double abs_min_width = candle_stick_width;
                if (abs_min_width < 1)
                {
                    abs_min_width = 1;
                }
                lineEnd = point;
                if (System.Math.Abs(w) < System.Math.Abs(abs_min_width))
                {
                    w = w > 0 ? abs_min_width : -abs_min_width;
                    lineEnd.X = drawline_instance.get_instance().make_point_fix_line(lineEnd.X);
                    lineEnd.X = lineEnd.X + w;
                }
                else
                {
                    lineEnd.X = drawline_instance.get_instance().make_point_fix_line(lineEnd.X);
                }
 

            }
            // Only runs when the candle page canvas is not visible. Both ends are converted to a
            // fraction of plot width from the left border and mapped to x-axis indexes.
            bool Ispage_fenshiGraph_visible = drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible;
            if (!Ispage_fenshiGraph_visible)
            {
                ChartCanvas chart_canvas_ = drawline_instance.get_instance().get_cur_main_chart().canvas;
                double percentX = (lineEnd.X - chart_canvas_.axis_y_area.Width - chart_canvas_.jihe_area.Width) / chart_canvas_.plot_area.Width;
                int curposXIndex = chart_canvas_.axis_x.GetCurMouseXIndex(percentX);
                double percentL = (lineStart.X - chart_canvas_.axis_y_area.Width - chart_canvas_.jihe_area.Width) / chart_canvas_.plot_area.Width;
                int curposXIndex_L = chart_canvas_.axis_x.GetCurMouseXIndex(percentL);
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
            // Only the new lineStart X is checked. If it is refused, nothing moves and nothing is
            // saved.
            if (!IsCanMove(lineStart.X+deltaX))
            {
                return;
            }
            // Both points move together, so the spacing and therefore every label stay the same.
            lineStart.X += deltaX;
            lineStart.Y += deltaY;
            lineEnd.X += deltaX;
            lineEnd.Y += deltaY;
            // Each accepted move marks drawings as changed and saves them to XML for the current
            // security and period.
            drawline_instance.get_instance()._is_add_drawline = true;
            drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());
            RefreshDrawing();
        }

        #endregion
    }
}
