/*
 * Draws a measuring ruler made of three lines and a label. Two vertical lines run the full height
 * of the plot area at the two handles' X values, and a horizontal line joins them at lineEnd.Y.
 * The label shows a bar count derived from their horizontal distance. After any handle drag both
 * handles share one Y, since MoveHandleTo copies the new Y onto the other handle. Draw, Contains
 * and IntersectsWith each rebuild the same three lines from plot_area on every call, so the
 * verticals follow the chart's current plot area rather than stored points. Move shifts both
 * handles and then calls save_draw_line_to_xml.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.UI;



namespace Weldalio.Widgets
{
    public class GraphicsTimeRuler : GraphicsBase
    {
        #region 成员
        /// <summary>
        /// In Draw, lineStart contributes only its X and lineEnd its X and Y. lineStart.Y still
        /// sets where handle 1 sits.
        /// </summary>
        protected Point lineStart = new Point();
        protected Point lineEnd = new Point();
        #endregion

        #region 常量

        #endregion

        #region 构造函数

        //具参数构造函数
        public GraphicsTimeRuler(Point start, Point end, double lineWidth, Color objectColor, int fuquan_state, int version, bool auto_resize = false)
        {
            start.X = drawline_instance.get_instance().make_point_fix_line(start.X);
            end.X = drawline_instance.get_instance().make_point_fix_line(end.X);
            lineStart = start;
            lineEnd = end;
            graphicsLineWidth = lineWidth;
            graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;

            // Fixed identifier for this kind of drawing; GraphicsSpeedResistance uses 81.
            Id = 79;
            Name = "时间尺";
            this.RefreshDrawing();
        }

        //无参数构造函数
        public GraphicsTimeRuler()
            : this(new Point(0, 0), new Point(100, 100), 1, Colors.Yellow, 0, 1, false)
        {
        }

        #endregion
        /// <summary>
        /// Shifts both handles along X only and does not redraw by itself.
        /// </summary>
        public override void MoveLineWhenPush(double offset)
        {
            lineStart.X -= offset; lineEnd.X -= offset;
        }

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

            ChartCanvas mainCanvas = drawline_instance.get_instance().get_cur_main_chart().canvas;
            Rect rect = mainCanvas.plot_area;

            // The verticals take plot_area's top and bottom at draw time, not the handles' Y
            // values.
            Point PtStart = new Point(lineStart.X, rect.Top);
            Point PtEnd = new Point(lineStart.X, rect.Bottom);
            drawingContext.DrawLine(Factory.CreateFrozenPen(Factory.CreateFrozenSolidColorBrush(this.ObjectColor), this.ActualLineWidth, null), PtStart, PtEnd);

            PtStart = new Point(lineEnd.X, rect.Top);
            PtEnd = new Point(lineEnd.X, rect.Bottom);
            drawingContext.DrawLine(Factory.CreateFrozenPen(Factory.CreateFrozenSolidColorBrush(this.ObjectColor), this.ActualLineWidth, null), PtStart, PtEnd);

            PtStart = new Point(lineStart.X, lineEnd.Y);
            PtEnd = new Point(lineEnd.X, lineEnd.Y);
            drawingContext.DrawLine(Factory.CreateFrozenPen(Factory.CreateFrozenSolidColorBrush(this.ObjectColor), this.ActualLineWidth, null), PtStart, PtEnd);

            // Signed horizontal distance, raised in magnitude to at least one stick width, which
            // is itself at least 1. Example: with stick_width 3, dis 0.4 becomes 3, and dis 0
            // becomes -3, because only a positive value keeps the positive sign.
            double dis = (double)(lineEnd.X - lineStart.X);
            double stick_width = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.stick_width;
            if (stick_width < 1)
            {
                stick_width = 1;
            }
            if (Math.Abs(dis) < Math.Abs(stick_width))
            {
                dis = dis > 0 ? stick_width : -stick_width;
            }


            // The per-bar width is point_width plus interval_width from the candle info of the
            // widget's candle_group_id when the candle canvas is visible. Otherwise it is the
            // x-axis area width divided by axis_x.get_count(); for example, width 800 and count
            // 100 give 8.
            bool isCandle = drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible;
            int candle_group_id = drawline_instance.get_instance()._Widget.candle_group_id;
            candle_info info = candle_instance.get_instance().get_candle_info(candle_group_id);
            double point_width = -1;
            if (isCandle)
            {
                point_width = info.point_width + info.interval_width;
            }
            else
            {
                point_width = drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x_area.Width / drawline_instance.get_instance().get_cur_main_chart().canvas.axis_x.get_count();

            }
            // Rounds by adding 0.5 and then truncating toward zero. Example: dis 95 with
            // point_width 10 gives 10 + 1 = 11. Dis -95 gives the same 11.
            int index_count = (int)(Math.Abs(dis) / point_width + 0.5) + 1;
            // With the clamp above and a positive point_width, the count is at least 1. For
            // example, a 3 pixel distance over 10 pixel bars gives (int)(0.3 + 0.5) + 1 = 1.
            FormattedText _tempText = Weldalio.UI.Theme.Fonts.MakeFormattedText(Math.Abs(index_count).ToString(), Factory.CreateFrozenSolidColorBrush(this.ObjectColor), Constants.LabelFontSize);
            // The label sits 18 above lineEnd.Y near the midpoint. That places it above the
            // horizontal line.
            Point pt_ = new Point((lineStart.X + lineEnd.X) / 2 - 5, lineEnd.Y - 18);

            drawingContext.DrawText(_tempText, pt_);

            base.Draw(drawingContext);
        }

        /// <summary>
        /// Returns true when the point lies within LineHitTestWidth of any of the three drawn
        /// lines, once before_contains has let it through.
        /// </summary>
        public override bool Contains(Point point, bool show_tip = false)
        {
            if (!this.before_contains(point))
            {
                return false;
            }
            // Tests the horizontal at lineEnd.Y as drawn, between the handle X values.
            LineGeometry g1 = new LineGeometry(new Point(lineStart.X, lineEnd.Y), new Point(lineEnd.X, lineEnd.Y));
            ChartCanvas mainCanvas = drawline_instance.get_instance().get_cur_main_chart().canvas;
            Rect rect = mainCanvas.plot_area;
            Point PtStart = new Point(lineStart.X, rect.Top);
            Point PtEnd = new Point(lineStart.X, rect.Bottom);
            LineGeometry g2 = new LineGeometry(PtStart, PtEnd);
            PtStart = new Point(lineEnd.X, rect.Top);
            PtEnd = new Point(lineEnd.X, rect.Bottom);
            LineGeometry g3 = new LineGeometry(PtStart, PtEnd);

            return (g1.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth, null), point)
                  || g2.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth, null), point)
                  || g3.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth, null), point));

        }
        #endregion


        #region Handle方法

        /// <summary>
        /// Builds the property object used to serialize this ruler.
        /// </summary>
        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            return new PropertiesGraphicsTimeRuler(this);
        }
        public override int HandleCount
        {
            get
            {
                return 2;
            }
        }
        /// <summary>
        /// Handle 1 is lineStart; any other number returns lineEnd.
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
            // Handles win over the body, and are only tested while the ruler is selected.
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
        /// Each of the three lines is widened to LineHitTestWidth and intersected with the
        /// rectangle separately. Any non-empty intersection counts as a hit.
        /// </summary>
        public override bool IntersectsWith(Rect rectangle)
        {
            RectangleGeometry rg = new RectangleGeometry(rectangle);

            ChartCanvas mainCanvas = drawline_instance.get_instance().get_cur_main_chart().canvas;
            Rect rect = mainCanvas.plot_area;
            Point PtStart = new Point(lineStart.X, rect.Top);
            Point PtEnd = new Point(lineStart.X, rect.Bottom);
            LineGeometry g2 = new LineGeometry(PtStart, PtEnd);
            PathGeometry widenedPath2 = g2.GetWidenedPathGeometry(Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth, null));

            PathGeometry s2 = Geometry.Combine(rg, widenedPath2, GeometryCombineMode.Intersect, null);
            PtStart = new Point(lineEnd.X, rect.Top);
            PtEnd = new Point(lineEnd.X, rect.Bottom);
            LineGeometry g3 = new LineGeometry(PtStart, PtEnd);
            PathGeometry widenedPath3 = g3.GetWidenedPathGeometry(Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth, null));

            PathGeometry s3 = Geometry.Combine(rg, widenedPath3, GeometryCombineMode.Intersect, null);

            PtStart = new Point(lineStart.X, lineEnd.Y);
            PtEnd = new Point(lineEnd.X, lineEnd.Y);
            LineGeometry g4 = new LineGeometry(PtStart, PtEnd);
            PathGeometry widenedPath4 = g4.GetWidenedPathGeometry(Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth, null));

            PathGeometry s4 = Geometry.Combine(rg, widenedPath4, GeometryCombineMode.Intersect, null);

            return (!s2.IsEmpty() || !s3.IsEmpty() || !s4.IsEmpty());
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
            // the candle canvas is visible. Its X then always passes make_point_fix_line.
            if (DrawingCanvas_instance.get_instance()._is_ci_xi_state && drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
            {

                point = drawline_instance.get_instance().get_cur_mouse_cixi_point(point, true);

            }

            point.X = drawline_instance.get_instance().make_point_fix_line(point.X);

            // Dragging either handle copies its Y onto the other, so the horizontal line drawn at
            // lineEnd.Y stays level with both handles. Handle numbers other than 1 move lineEnd.
            switch (handleNumber)
            {
                case 1:
                    lineStart = point;
                    lineEnd.Y = point.Y;
                    break;
                default:
                    lineEnd = point;
                    lineStart.Y = point.Y;
                    break;
            }
            this.RefreshDrawing();
        }

        public override void Move(double deltaX, double deltaY)
        {

            // Only the new X of lineStart is checked. A refusal leaves the ruler unchanged and
            // unsaved.
            if (!this.IsCanMove(lineStart.X + deltaX))
            {
                return;
            }
            lineStart.X +=deltaX; 
            lineStart.Y += deltaY;
            lineEnd.X += deltaX; lineEnd.Y += deltaY;

            // Flags the change and calls save_draw_line_to_xml for the current security and period
            // before redrawing, as GraphicsSpeedResistance.Move does.
            drawline_instance.get_instance()._is_add_drawline = true;

            drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());

            this.RefreshDrawing();
        }
        #endregion
    }
}
