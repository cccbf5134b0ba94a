/*
 * Draws a horizontal chart line at the Y of its single stored point, spanning the full width of
 * the current main chart's plot area and labelled with the price that Y maps to. Draw, Contains
 * and IntersectsWith each rebuild the segment from plot_area and lineStart.Y, so the stored X only
 * places the handle. Dragging the handle or moving the line updates lineStart and calls
 * RefreshDrawing, and Move also saves the drawn lines to XML for the current security and period.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    public class GraphicsHorizonLine : GraphicsBase
    {
        protected Point lineStart;

        /// <summary>
        /// Does nothing, because the drawn line depends only on lineStart.Y and the current
        /// plot_area.
        /// </summary>
        public override void MoveLineWhenPush(Double offset)
        {
        }

        public GraphicsHorizonLine(Point start, double lineWidth, Color objectColor, int fuquan_state, int version, bool auto_resize = false)
            : base()
        {
            // X goes through make_point_fix_line as in MoveHandleTo; the Start setter assigns
            // without it and without RefreshDrawing.
            start.X = drawline_instance.get_instance().make_point_fix_line(start.X);  //变为直线
            lineStart = start;
            this.graphicsLineWidth = lineWidth;
            this.graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;
            this.Id = 54;
            this.Name = "水平线";
            RefreshDrawing();
        }

        public GraphicsHorizonLine()
            : this(new Point(0.0, 0.0),
                    1.0,
                    Colors.Yellow,
                    0,
                    1,
                    false)
        {
        }

        //系统加载该类通过该函数获取
        public Point Start
        {
            get { return this.lineStart; }
            set { lineStart = value; }
        }

        public override void Draw(DrawingContext drawingContext)
        {
            if (drawingContext == null)
            {
                throw new ArgumentNullException("drawingContext");
            }

            Rect rect = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            Point pt_start = new Point(rect.Left, lineStart.Y);
            Point pt_end = new Point(rect.Right, lineStart.Y);

            // The label is the price for lineStart.Y, placed 2 units right of the plot's left edge
            // and 17 above the line. It is drawn before the line, so the line paints over any
            // overlap.
            string yprice = drawline_instance.get_instance()._Widget.get_y_price_from_point_to_string(lineStart.Y);
            FormattedText FormattedText = Weldalio.UI.Theme.Fonts.MakeFormattedText(yprice, Factory.CreateFrozenSolidColorBrush(this.ObjectColor), Constants.LabelFontSize);
            Point loc = new Point(pt_start.X + 2, lineStart.Y - 17);
            drawingContext.DrawText(FormattedText, loc);

            drawingContext.DrawLine(Factory.CreateFrozenPen(Factory.CreateFrozenSolidColorBrush(this.ObjectColor), this.ActualLineWidth),
                                    pt_start,
                                    pt_end);

            base.Draw(drawingContext);
        }

        public override bool Contains(Point point, bool show_tip = false)
        {
            if (!before_contains(point))
            { return false; }

            // The hit band runs the full plot width at lineStart.Y and is LineHitTestWidth wide,
            // so a click anywhere across the plot at that height hits, whatever lineStart.X is.
            Rect rect = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            Point pt_left = new Point(rect.Left, lineStart.Y);
            Point pt_right = new Point(rect.Right, lineStart.Y);


            Pen pen = Factory.CreateFrozenPen(Brushes.Black, this.LineHitTestWidth);
            LineGeometry lg = new LineGeometry(pt_left, pt_right);
            return lg.StrokeContains(pen, point);
        }

        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            return new PropertiesGraphicsHorizonLine(this);
        }

        public override int HandleCount
        {
            get { return 1; }
        }

        public override Point GetHandle(int handleNumber)
        {
            // There is a single handle at lineStart, and handleNumber is ignored.
            return lineStart;
        }

        /// <summary>
        /// Returns 1 when the line is selected and the handle rectangle contains the point, 0 when
        /// the point is on the line, and -1 otherwise. The handle is tested first.
        /// </summary>
        public override int MakeHitTest(Point point)
        {

            // check for selection
            if (this.IsSelected)
            {
                for (int i = 1; i <= this.HandleCount; i += 1)
                {
                    if (this.GetHandleRectangle(i).Contains(point))
                    { return i; }
                }
            }
            if (this.Contains(point))
            { return 0; }

            return -1;
        }

        public override bool IntersectsWith(Rect rectangle)
        {
            RectangleGeometry rg = new RectangleGeometry(rectangle);
            // Rectangle selection uses the same full-width band that Contains tests.
            Rect rect = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            Point pt_left = new Point(rect.Left, lineStart.Y);
            Point pt_right = new Point(rect.Right, lineStart.Y);
            PathGeometry line = new LineGeometry(pt_left,
                                                     pt_right).GetWidenedPathGeometry(
                Factory.CreateFrozenPen(Brushes.Black, this.LineHitTestWidth));
            return (!Geometry.Combine(
                rg,
                line,
                GeometryCombineMode.Intersect,
                null).IsEmpty());
        }

        public override Cursor GetHandleCursor(int handleNumber)
        {
            switch (handleNumber)
            {
                case 1: return Cursors.SizeNWSE;
                default: return HelperFunctions.DefaultCursor;
            }
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // With _is_ci_xi_state on and the candle canvas visible, the point is snapped by
            // get_cur_mouse_cixi_point. Only handle 1 updates lineStart, but RefreshDrawing runs
            // for any handle number.
            if (DrawingCanvas_instance.get_instance()._is_ci_xi_state
                && drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
            {
                point = drawline_instance.get_instance().get_cur_mouse_cixi_point(point, true);
            }
            point.X = drawline_instance.get_instance().make_point_fix_line(point.X);

            if (handleNumber == 1)
            {
                this.lineStart = point;
            }
            RefreshDrawing();
        }

        public override void Move(Double deltaX, Double deltaY)
        {
            // IsCanMove is given the shifted X even though only Y changes the drawn line. On
            // success the point moves, the lines are saved for the current security and period,
            // and the drawing is refreshed.
            if (IsCanMove(lineStart.X + deltaX))
            {
                lineStart.X += deltaX;
                lineStart.Y += deltaY;
                drawline_instance.get_instance()._is_add_drawline = true;
                drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());
                RefreshDrawing();
            }
        }
    }
}
