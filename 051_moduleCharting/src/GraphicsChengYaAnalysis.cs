/*
 * Draws two horizontal lines across the full plot width: a support line at lineStart.Y and a
 * resistance line at lineEnd.Y. Only the Y values decide where they appear. When all four
 * coordinates are -1, Draw requests both levels for the widget's security, turns the returned
 * prices into Y values and re-renders itself. Contains, MakeHitTest and IntersectsWith rebuild the
 * same two lines from the current plot area. sel_index, set during hit testing, tells draw_line
 * which line to highlight. Dragging and moving keep both lines inside the plot area, and Move also
 * saves the drawings to XML.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using Weldalio.Sdk;
using Weldalio.Sdk.Quotes;
using Weldalio.Core;

namespace Module.Charting
{
    public class GraphicsChengYaAnalysis : GraphicsBase
    {
        /// <summary>
        /// lineStart holds the support line and lineEnd the resistance line. Drawing uses only
        /// their Y, but a point's X and Y must both be non-negative for its line to appear.
        /// </summary>
        protected Point lineStart, lineEnd;
        public double d_start, d_end;
        /// <summary>
        /// Selection state: -1 means none, 1 the support line and 2 the resistance line. Contains
        /// and MakeHitTest set it, and draw_line reads it to choose the highlighted pen.
        /// </summary>
        public int sel_index = -1;

        public GraphicsChengYaAnalysis(Point start, Point end, double lineWidth, Color objectColor, int fuquan_state, int version, bool auto_resize = false, bool is_first_add = false)
            : base()
        {
            // X values pass through make_point_fix_line here, as in MoveHandleTo and Move, so
            // every stored point is snapped the same way.
            start.X = drawline_instance.get_instance().make_point_fix_line(start.X);
            end.X = drawline_instance.get_instance().make_point_fix_line(end.X);
            this.lineStart = start;
            this.lineEnd = end;
            this.graphicsLineWidth = lineWidth;
            this.graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;
            // With this flag set, draw_line first checks that both lines lie inside the plot area.
            // If either does not, it asks for a chart zoom instead of drawing.
            if (is_first_add)
            {
                drawline_instance.get_instance()._Widget._line_type_to_is_first_add[ToolType.ChengYa_Analysis] = true;
            }
            Id = (int)ToolType.ChengYa_Analysis;
            Name = "撑压分析线";
            this.RefreshDrawing();
        }

        /// <summary>
        /// Builds a yellow, width-1 tool from (0,0) to (100,100) with the first-add flag off.
        /// </summary>
        public GraphicsChengYaAnalysis()
            : this(new Point(0, 0), new Point(100, 100), 1, Colors.Yellow, 0, 1, false)
        {
        }

        /// <summary>
        /// Plain access to the support point. Unlike MoveHandleTo, setting it neither snaps X nor
        /// refreshes the drawing.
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

        /// <summary>
        /// Plain access to the resistance point, with no snapping or refresh.
        /// </summary>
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

            //自动绘图
            if (lineStart.X == -1 && lineStart.Y == -1 && lineEnd.X == -1 && lineEnd.Y == -1)
            {
                // All four coordinates at -1 mark a tool whose levels still have to be fetched.
                // The support and resistance fields are requested for the widget's security, and
                // the DoneUI callback fills in both points later.
                List<Field> requestFields = new List<Field> { IwencaiField.from_ui_text("支撑位"), IwencaiField.from_ui_text("压力位") };
                var req = new RealtimeRequestArgs(drawline_instance.get_instance()._Widget.security, requestFields);
                DataService.Current.Provider.SendRequest(req).DoneUI((req1, data) =>
                {
                    var reply = data as RealtimeReplyData;

                    // The request is handed to GC_Timer_Instance before the reply is checked, so
                    // this happens even when the reply is empty.
                    GC_Timer_Instance.GetInstance().AddNewRequest(req1);
                    if (reply.data.Count == 0)
                    {
                        drawline_instance.get_instance()._Widget.show_error_tip("当前没有符合条件的撑压分析线");
                        return;
                    }
                    // Any exception while reading the reply ends in the same error tip as an empty
                    // reply or a missing field.
                    try
                    {
                        var values = reply.data[drawline_instance.get_instance()._Widget.security];

                        double y1 = 0.0;
                        double y2 = 0.0;

                        double zhicheng = 0.0;
                        double yali = 0.0;
                        FieldValue field_value;
                        // Both fields must be present. If either is missing, an error tip is shown
                        // and the points stay at -1, so no line is drawn.
                        if (values.TryGetValue(IwencaiField.from_ui_text("支撑位"), out field_value))
                        {
                            zhicheng = field_value.ValueAs<double>();
                            y1 = drawline_instance.get_instance()._Widget.get_point_y_from_price(zhicheng);
                        }
                        else
                        {
                            drawline_instance.get_instance()._Widget.show_error_tip("当前没有符合条件的撑压分析线");
                            return;
                        }
                        y1 = drawline_instance.get_instance()._Widget.get_point_y_from_price(zhicheng);
                        if (values.TryGetValue(IwencaiField.from_ui_text("压力位"), out field_value))
                        {
                            yali = field_value.ValueAs<double>();
                            y2 = drawline_instance.get_instance()._Widget.get_point_y_from_price(yali);
                        }
                        else
                        {
                            drawline_instance.get_instance()._Widget.show_error_tip("当前没有符合条件的撑压分析线");
                            return;
                        }
                        y2 = drawline_instance.get_instance()._Widget.get_point_y_from_price(yali);
                        Rect r = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
                        // Both points sit at the horizontal middle of the plot area, which only
                        // has to be non-negative for draw_line. The resistance Y goes to lineEnd
                        // and the support Y to lineStart.
                        Point t_point1 = new Point((r.Left + r.Right) / 2, y2);
                        Point t_point2 = new Point((r.Left + r.Right) / 2, y1);
                        this.lineEnd = t_point1;
                        this.lineStart = t_point2;
                        // The callback draws through its own RenderOpen context rather than the
                        // context that was passed to Draw.
                        DrawingContext dc = this.RenderOpen();
                        draw_line(dc);
                        dc.Close();
                        var tool_type = ToolType.ChengYa_Analysis;
                        drawline_instance.get_instance()._Widget.list_auto_drawline_has_requested.Add(tool_type);
                    }
                    catch (Exception)
                    {
                        drawline_instance.get_instance()._Widget.show_error_tip("当前没有符合条件的撑压分析线");
                    }
                });
            }

            // This call runs even while the request is pending. With the coordinates still at -1,
            // both line branches in draw_line are skipped and only base.Draw output appears.
            draw_line(drawingContext);
        }

        /// <summary>
        /// Renders both lines and their labels into the given context; Draw and the auto-draw
        /// callback both call it. A line is skipped when its point's X or Y is negative.
        /// </summary>
        public void draw_line(DrawingContext drawingContext)
        {
            bool is_first_add = false;
            drawline_instance.get_instance()._Widget._line_type_to_is_first_add.TryGetValue(ToolType.ChengYa_Analysis, out is_first_add);
            Rect r = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            // While the first-add flag is set, any point with X >= 0 and Y above r.Top or below
            // r.Bottom sets is_need_zoom_kline on the current candle group. It then returns before
            // drawing anything, base.Draw included. The flag is cleared only once both points are
            // non-negative and inside that range.
            if (is_first_add)
            {
                int candle_group_id = drawline_instance.get_instance()._Widget.candle_group_id;
                candle_info cur_candle = candle_instance.get_instance().get_candle_info(candle_group_id);
                if ((this.lineStart.X >= 0 && (lineStart.Y < r.Top || lineStart.Y > r.Bottom)) ||
                        (this.lineEnd.X >= 0 && (lineEnd.Y < r.Top || lineEnd.Y > r.Bottom)))
                {
                    cur_candle.is_need_zoom_kline = true;
                    return;
                }

                if (lineStart.X >= 0 && lineStart.Y >= 0
                        && lineEnd.X >= 0 && lineEnd.Y >= 0)
                {
                    drawline_instance.get_instance()._Widget._line_type_to_is_first_add[ToolType.ChengYa_Analysis] = false;
                }
            }


            //支撑线
            if (this.lineStart.X >= 0 && this.lineStart.Y >= 0)
            {
                Point start = new Point(r.Left, lineStart.Y);
                Point end = new Point(r.Right, lineStart.Y);
                Pen pen = null;
                Brush brush = null;
                // The selected line and its label use the object colour with a pen one unit
                // thicker. Otherwise both use the theme label brush at the normal width.
                if (this.sel_index == 1)
                {
                    brush = new SolidColorBrush(this.graphicsObjectColor);
                    pen = new Pen(brush, ActualLineWidth + 1);
                }
                else
                {
                    brush = Theme.ResourceBrush("Drawline_Tools_Label.Background");
                    pen = new Pen(brush, ActualLineWidth);
                }
                drawingContext.DrawLine(pen, start, end);

                //价格
                Point top_left = new Point(end.X - 42, end.Y + 16 + 4);
                // The support label box hangs below the line's right end. With end at (500,100),
                // the corners (458,120) and (500,104) give a 42 by 16 rect spanning y 104 to 120,
                // and the text starts at (460,104).
                Point bottom_right = new Point(end.X, end.Y + 4);
                Rect price_rect = new Rect(top_left, bottom_right);
                drawingContext.DrawRectangle(QuickBrushes.OpacityControl, pen, price_rect);

                FormattedText price_text = Misc.make_formatted_text("支撑位", brush, Constants.LabelFontSize);
                top_left = new Point(end.X - 40, end.Y + 4);
                drawingContext.DrawText(price_text, top_left);
                
            }

            //压力线
            if (this.lineEnd.X >= 0 && this.lineEnd.Y >= 0)
            {
                Point start = new Point(r.Left, lineEnd.Y);
                Point end = new Point(r.Right, lineEnd.Y);
                Pen pen = null;
                Brush brush = null;
                if (this.sel_index == 2)
                {
                    brush = new SolidColorBrush(this.graphicsObjectColor);
                    pen = new Pen(brush, ActualLineWidth + 1);
                }
                else
                {
                    brush = Theme.ResourceBrush("Drawline_Tools_Label.Background");
                    pen = new Pen(brush, ActualLineWidth);
                }
                drawingContext.DrawLine(pen, start, end);

                //价格
                Point top_left = new Point(end.X - 42, end.Y - 16 - 4);
                // The resistance label mirrors this above the line. With end at (500,100), the box
                // spans y 80 to 96 and the text starts at (460,80).
                Point bottom_right = new Point(end.X, end.Y - 4);
                Rect price_rect = new Rect(top_left, bottom_right);
                drawingContext.DrawRectangle(QuickBrushes.OpacityControl, pen, price_rect);
                FormattedText price_text = Misc.make_formatted_text("压力位", brush, Constants.LabelFontSize);
                top_left = new Point(end.X - 40, end.Y - 16 - 4);
                drawingContext.DrawText(price_text, top_left);
            }

            // base.Draw runs last, so its output is painted over both lines.
            base.Draw(drawingContext);
        }

        /// <summary>
        /// Once before_contains passes, tests both full-width lines widened to LineHitTestWidth.
        /// With show_tip false it only reports a hit. With show_tip true it also updates sel_index
        /// and shows a price tip for the line hit.
        /// </summary>
        public override bool Contains(Point point, bool show_tip = false)
        {
            if (!before_contains(point))
            {
                return false;
            }
            Rect r = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            Point start = new Point(r.Left, lineStart.Y);
            Point end = new Point(r.Right, lineStart.Y);
            LineGeometry lineGeometry_start = new LineGeometry(start, end);

            Point start2 = new Point(r.Left, lineEnd.Y);
            Point end2 = new Point(r.Right, lineEnd.Y);
            LineGeometry lineGeometry_end = new LineGeometry(start2, end2);
            bool s1 = lineGeometry_start.StrokeContains(new Pen(Brushes.Black, LineHitTestWidth), point);
            bool s2 = lineGeometry_end.StrokeContains(new Pen(Brushes.Black, LineHitTestWidth), point);

            
            if (show_tip)
            {
                // The support line wins when a point hits both lines. The tip rect is a band 10
                // units high centred on the hit line and spanning the whole plot width.
                if (s1)
                {
                    double price_start = drawline_instance.get_instance()._Widget.get_y_price_from_point(lineStart.Y);
                    double[] prices = { price_start };
                    Rect rect = new Rect((double)start.X, start.Y - 5, r.Width, 10);
                    drawline_instance.get_instance()._Widget.show_tip_delay("价格", prices, rect, false, true);
                    this.sel_index = 1;
                    this.RefreshDrawing();
                }
                else if (s2)
                {
                    double price_end = drawline_instance.get_instance()._Widget.get_y_price_from_point(lineEnd.Y);
                    double[] prices = { price_end };
                    Rect rect = new Rect((double)start.X, start2.Y - 5, r.Width, 10);
                    drawline_instance.get_instance()._Widget.show_tip_delay("价格", prices, rect, false, true);
                    this.sel_index = 2;
                    this.RefreshDrawing();
                }
                else
                {
                    // A miss clears any selection and refreshes so the highlight disappears, then
                    // returns false, which equals s1 || s2 in this branch.
                    if (this.sel_index >= 0)
                    {
                        this.sel_index = -1;
                        this.RefreshDrawing();
                    }
                    return false;
                }
            }

            return s1 || s2;
        }

        /// <summary>
        /// Shows a tip of the given type with both prices, support first, passing a zero-size rect
        /// at (-1,-1) instead of a line's area.
        /// </summary>
        public void show_tip_not_hide(string type)
        {
            double price_start = drawline_instance.get_instance()._Widget.get_y_price_from_point(lineStart.Y);
            double price_end = drawline_instance.get_instance()._Widget.get_y_price_from_point(lineEnd.Y);
            double[] prices = { price_start, price_end };

            drawline_instance.get_instance()._Widget.show_tip_delay(type, prices, new Rect(-1, -1, 0, 0), false, true);
        }

        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            return new PropertiesGraphicsChengYaAnalysis(this);
        }

        #region ChangeGraphics methods

        public override int HandleCount
        {
            get
            {
                // One handle per line: 1 is the support point and 2 the resistance point.
                return 2;
            }
        }

        /// <summary>
        /// Any number other than 1 returns the resistance point.
        /// </summary>
        public override Point GetHandle(int handleNumber)
        {
            if (handleNumber == 1)
            {
                return this.lineStart;
            }
            else
            {
                return this.lineEnd;
            }
        }

        /// <summary>
        /// Returns 3 for the area at the right end of the support line and 4 for the same area on
        /// the resistance line. It returns a handle number when the tool is selected and the point
        /// is on a handle, 0 on a line and -1 otherwise. The two label areas are checked first, so
        /// they take precedence over handles and lines.
        /// </summary>
        public override int MakeHitTest(Point point)
        {
            // If a line is selected and the point is on either line, the selection is cleared
            // first. The Contains(point, true) call at the end can set it again for the line
            // actually hit.
            if (this.sel_index >= 0 && this.Contains(point))
            {
                this.sel_index = -1;
                this.RefreshDrawing();
            }

            Rect r = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            Point tip_start = new Point(r.Right, lineStart.Y);
            // The support area is 48 wide and 16 high, running from the line's Y down to Y+16 at
            // the plot's right edge. With r.Right 500 and Y 100, it covers x 452 to 500 and y 100
            // to 116.
            Point tip_left = new Point(tip_start.X - 48, tip_start.Y + 16);
            Rect tip_rect = new Rect(tip_left, tip_start);
            if (tip_rect.Contains(point))
            {
                // The tip with both prices opens, and sel_index highlights the support line, only
                // when no line tip popup exists or it is closed or hidden. The area returns 3
                // either way.
                if (drawline_instance.get_instance()._Widget.line_tip_popup == null || !drawline_instance.get_instance()._Widget.line_tip_popup.IsOpen || !drawline_instance.get_instance()._Widget.line_tip_popup.IsVisible)
                {
                    double top_price = drawline_instance.get_instance()._Widget.get_y_price_from_point(lineStart.Y);
                    double bottom_price = drawline_instance.get_instance()._Widget.get_y_price_from_point(lineEnd.Y);
                    double[] prices = { top_price, bottom_price };
                    this.sel_index = 1;
                    this.RefreshDrawing();
                    drawline_instance.get_instance()._Widget.show_tip_delay("撑压分析支撑", prices, tip_rect, is_user_changed_drawline, true);
                }
                return 3;
            }

            tip_start = new Point(r.Right, lineEnd.Y);
            // The resistance area mirrors the support area upward, covering Y-16 to Y.
            tip_left = new Point(tip_start.X - 48, tip_start.Y - 16);
            tip_rect = new Rect(tip_left, tip_start);
            if (tip_rect.Contains(point))
            {
                if (drawline_instance.get_instance()._Widget.line_tip_popup == null || !drawline_instance.get_instance()._Widget.line_tip_popup.IsOpen || !drawline_instance.get_instance()._Widget.line_tip_popup.IsVisible)
                {
                    double top_price = drawline_instance.get_instance()._Widget.get_y_price_from_point(lineStart.Y);
                    double bottom_price = drawline_instance.get_instance()._Widget.get_y_price_from_point(lineEnd.Y);
                    double[] prices = { top_price, bottom_price };
                    this.sel_index = 2;
                    this.RefreshDrawing();
                    drawline_instance.get_instance()._Widget.show_tip_delay("撑压分析压力", prices, tip_rect, is_user_changed_drawline, true);
                }
                return 4;
            }
            // Handles are tested only while the tool is selected.
            if (IsSelected)
            {
                int noOfHandles = this.HandleCount;
                for (int i = 1; i <= noOfHandles; i++)
                {
                    if (this.GetHandleRectangle(i).Contains(point))
                    {
                        return i;
                    }
                }
            }
            // Contains is called with show_tip true, so a line hit also sets sel_index and shows
            // the price tip.
            if (Contains(point, true))
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Each line is widened by LineHitTestWidth and intersected with the rectangle; a non-empty
        /// overlap with either line counts as a hit.
        /// </summary>
        public override bool IntersectsWith(Rect rectangle)
        {
            Geometry rectGeometry = new RectangleGeometry(rectangle);

            Rect r = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            Point start = new Point(r.Left, lineStart.Y);
            Point end = new Point(r.Right, lineStart.Y);
            LineGeometry lineGeometry_start = new LineGeometry(start, end);
            Geometry strokeGeometry_start = lineGeometry_start.GetWidenedPathGeometry(new Pen(Brushes.Black, LineHitTestWidth));
            Geometry areaGeometry_start = Geometry.Combine(rectGeometry, strokeGeometry_start, GeometryCombineMode.Intersect, null);

            Point start2 = new Point(r.Left, lineEnd.Y);
            Point end2 = new Point(r.Right, lineEnd.Y);
            LineGeometry lineGeometry_end = new LineGeometry(start2, end2);
            Geometry strokeGeometry_end = lineGeometry_end.GetWidenedPathGeometry(new Pen(Brushes.Black, LineHitTestWidth));
            Geometry areaGeometry_end = Geometry.Combine(rectGeometry, strokeGeometry_end, GeometryCombineMode.Intersect, null);
            return !areaGeometry_start.IsEmpty() || !areaGeometry_end.IsEmpty();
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
        /// Clamps the dragged point into the plot area, snaps its X, and stores it as the support
        /// point for handle 1 or the resistance point for any other number. A point left of r.Left
        /// becomes r.Left + 1, while one right of r.Right becomes exactly r.Right. Unlike Move, it
        /// does not save to XML.
        /// </summary>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            Rect r = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            if (point.X < r.Left)
            {
                point.X = r.Left + 1;
            }
            else if (point.X > r.Right)
            {
                point.X = r.Right;
            }
            if (point.Y < r.Top)
            {
                point.Y = r.Top;
            }
            else if (point.Y > r.Bottom)
            {
                point.Y = r.Bottom;
            }

            point.X = drawline_instance.get_instance().make_point_fix_line(point.X);
            if (handleNumber == 1)
            {
                this.lineStart = point;
            }
            else
            {
                this.lineEnd = point;
            }
            is_user_changed_drawline = true;
            RefreshDrawing();
        }

        public override void Move(double deltaX, double deltaY)
        {
            Rect r = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            // Tools that still hold a negative Y, such as -1 points waiting for auto-draw, are not
            // moved.
            if (lineStart.Y < 0 || lineEnd.Y < 0)
            {
                return;
            }
            deltaX = 0;//双向绝对价格，不需要处理deltaX
            // deltaY is trimmed so both lines move together and stop at the plot edge. With r.Top
            // 10, lines at 30 and 80 and deltaY -50, deltaY becomes -20 and the lines end at 10
            // and 60.
            if (deltaY < 0)
            {
                if (Math.Min(lineStart.Y, lineEnd.Y) + deltaY < r.Top)
                {
                    deltaY = r.Top - Math.Min(lineStart.Y, lineEnd.Y);
                }
            }
            else if (deltaY > 0)
            {
                if (Math.Max(lineStart.Y, lineEnd.Y) + deltaY > r.Bottom)
                {
                    deltaY = r.Bottom - Math.Max(lineStart.Y, lineEnd.Y);
                }
            }

            // These checks drop any move that, even after trimming, would leave either line
            // outside r.Top to r.Bottom.
            if (lineStart.Y + deltaY < r.Top || lineEnd.Y + deltaY < r.Top)
                return;
            if (lineStart.Y + deltaY > r.Bottom || lineEnd.Y + deltaY > r.Bottom)
                return;

            this.lineStart.X += deltaX;
            this.lineStart.Y += deltaY;
            this.lineEnd.X += deltaX;
            this.lineEnd.Y += deltaY;

            this.lineStart.X = drawline_instance.get_instance().make_point_fix_line(this.lineStart.X);
            this.lineEnd.X = drawline_instance.get_instance().make_point_fix_line(this.lineEnd.X);
            // Move saves the drawings for the current security and period on every call, which
            // MoveHandleTo does not.
            is_user_changed_drawline = true;
            drawline_instance.get_instance()._is_add_drawline = true;
            drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());
            RefreshDrawing();
        }
        #endregion

    }
}
