/*
 * Draws two horizontal lines across the chart's plot area, one labelled 支撑位 at lineStart.Y and one
 * labelled 压力位 at lineEnd.Y, and supports hover, selection, dragging and handle moves for them.
 * When all four coordinates hold the -1 sentinel, Draw requests both price levels for the widget's
 * current security, converts them to window Y and renders once through RenderOpen; otherwise
 * draw_line paints into the supplied context. Contains, MakeHitTest and IntersectsWith rebuild the
 * same full-width lines from the current plot area. sel_index carries the hover highlight from hit
 * testing to drawing, and the shared first-add flag makes draw_line request a candle zoom instead
 * of drawing lines that fall outside.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Tip;
using Weldalio.UI;
namespace Weldalio.Widgets
{
    public class GraphicsChengYaAnalysis : GraphicsBase
    {
        //两条平行线的起始和结束点
        protected Point lineStart;

        public override void MoveLineWhenPush(double offset)
        { 
        
        }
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
        /// <summary>
        /// Point of the pressure line, paired with lineStart; Draw fills it from the 压力位 price, and
        /// MoveHandleTo and Move edit it.
        /// </summary>
        protected Point lineEnd;
        public double d_start = 0;
        public double d_end = 0;
        /// <summary>
        /// Hover highlight: -1 means none, and Contains or MakeHitTest set it to 1 or 2; draw_line
        /// then paints that line in the object color one unit wider.
        /// </summary>
        public int sel_index = -1;
        // 1代表start， 2代表end
        public GraphicsChengYaAnalysis(Point start, Point end, double lineWidth, Color objectColor, int fuquan_state, int version, bool auto_resize = false, bool is_first_add = false)
        {
            // Both X values pass through make_point_fix_line before they are stored, as
            // MoveHandleTo and Move also do after each edit.
            start.X = drawline_instance.get_instance().make_point_fix_line(start.X);
            end.X = drawline_instance.get_instance().make_point_fix_line(end.X);

            lineStart=start;
            lineEnd=end;
            graphicsLineWidth = lineWidth;
            graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;
            // Raising the shared first-add flag makes the next draw_line check that the lines fit
            // the plot area and request a candle zoom if they do not; draw_line lowers it again
            // once both points are placed inside.
            if (is_first_add == true)
            {//如果不是读xml的话则只请求一次
                drawline_instance.get_instance()._Widget._line_type_to_is_first_add[ToolType.ChengYa_Analysis] = true;
            }
            Id = 98;
            Name = "撑压分析线";
           
            
            RefreshDrawing();
        }

        /// <summary>
        /// Default placement (0,0)-(100,100), width 1, yellow; this constructor does not raise the
        /// first-add flag.
        /// </summary>
        public GraphicsChengYaAnalysis():this(new Point(0,0),new Point(100,100),1,Colors.Yellow,0,1,false,false)
        {
        }

        public async override void Draw(DrawingContext drawingContext)
        {
            if (drawingContext == null)
            {
                throw new ArgumentNullException("drawingContext");
            }
            
            // All four coordinates equal to -1 mark a line whose price levels have not been
            // fetched yet; any other value, including 0, is treated as already placed.
            if (lineStart.X == -1 && lineStart.Y == -1 && lineEnd.X == -1 && lineEnd.Y == -1)
            {//没有储存
                // Both fields are requested in one call for the widget's single current security.
                List<IwencaiField> fields = new List<IwencaiField>();
                fields.Add(IwencaiField.from_ui_text("支撑位"));
                fields.Add(IwencaiField.from_ui_text("压力位"));
                try
                {
                    // A failed request ends in the same "no data" tip from the catch below.
                    var reply = new WencaiRealtimeReplyData(await NewProtocol.DataCenter.RequestWencaiRealtime(new List<Security>() {drawline_instance.get_instance()._Widget.Security},fields));
                    // An empty reply, or a reply lacking either field below, shows the same
                    // no-data tip and leaves the -1 sentinel in place, so a later Draw call enters
                    // this branch again.
                    if (reply.data.Count == 0) {
                        TippBox.Show("Common.TipBox.NoCYFXX", drawline_instance.get_instance().get_cur_main_chart().canvas, PlacementMode.Center, 1);
                        return;
                    }
                    var infos = reply.data[drawline_instance.get_instance()._Widget.Security];

                    double point_start_y = 0; //以下两个是窗口的Y坐标
                    double point_end_y = 0;
                    double start = 0; //以下两个是价格坐标
                    double end = 0;
                    FieldValue f;
                    if (infos.TryGetValue(IwencaiField.from_ui_text("支撑位"), out f))
                    {
                        // ValueAsDouble gives the price, and get_point_y_from_price maps it to a
                        // window Y on the chart's current scale.
                        start = f.ValueAsDouble();
                        point_start_y = drawline_instance.get_instance()._Widget.get_point_y_from_price(start);
                    }
                    else {
                        TippBox.Show("Common.TipBox.NoCYFXX", drawline_instance.get_instance().get_cur_main_chart().canvas, PlacementMode.Center, 1);
                        return;
                    }
                    point_start_y = drawline_instance.get_instance()._Widget.get_point_y_from_price(start);
                    if (infos.TryGetValue(IwencaiField.from_ui_text("压力位"), out f))
                    {
                        end = f.ValueAsDouble();
                        point_end_y = drawline_instance.get_instance()._Widget.get_point_y_from_price(end);
                    }
                    else {
                        TippBox.Show("Common.TipBox.NoCYFXX", drawline_instance.get_instance().get_cur_main_chart().canvas, PlacementMode.Center, 1);
                        return;
                    }
                    point_end_y = drawline_instance.get_instance()._Widget.get_point_y_from_price(end);
                    
                    
                 
                    // Both points sit at the horizontal middle of the plot area, because X only
                    // has to be non-negative for draw_line while Y carries the price; e.g. Left 50
                    // and Right 750 give X 400.
                    Rect bound = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
                    Point start_point = new Point((bound.Left + bound.Right) / 2, point_end_y);
                    Point end_point = new Point((bound.Left + bound.Right) / 2, point_start_y);
                    
                    // The names cross: start_point carries the 压力位 Y and becomes lineEnd, while
                    // end_point carries the 支撑位 Y and becomes lineStart, matching the labels
                    // draw_line gives each line.
                    this.lineEnd = start_point;
                    this.lineStart = end_point;
                    // After the await, the context passed in is not used; the lines go into a new
                    // context from RenderOpen, which is closed right after drawing.
                    var drawingContext_1 = RenderOpen();
                    draw_line(drawingContext_1);
                    drawingContext_1.Close();
                    // Records in the widget's shared list that this tool type has already fetched
                    // its levels.
                    drawline_instance.get_instance()._Widget.list_auto_drawline_has_requested.Add(ToolType.ChengYa_Analysis);
                }
                catch (Exception)
                {
                    TippBox.Show("Common.TipBox.NoCYFXX", drawline_instance.get_instance().get_cur_main_chart().canvas, PlacementMode.Center, 1);

                }

                return;
            }
            // Only placed lines reach this point, so they are drawn into the caller's context.
            draw_line(drawingContext);
            
        }
        public void draw_line(DrawingContext drawingContext) {
            bool is_first_add = false;
            // A missing key leaves is_first_add false, so the plot-area check below is skipped for
            // lines created without the flag.
            drawline_instance.get_instance()._Widget._line_type_to_is_first_add.TryGetValue(ToolType.ChengYa_Analysis, out is_first_add);
            //判断在不在绘图框内
            Rect rect_in_canvas_for_draw_line = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            // While the flag is up, a placed point above Top or below Bottom sets
            // is_need_zoom_kline on the current candle group and nothing is drawn; e.g. with Top
            // 20 and Bottom 400, a support Y of 450 stops drawing. Once both points are
            // non-negative and inside, the flag is cleared and later draws skip this check.
            if (is_first_add == true)
            {//点太上面或下面则不画
                int candle_group_id = drawline_instance.get_instance()._Widget.candle_group_id;
                candle_info candle_info = candle_instance.get_instance().get_candle_info(candle_group_id);
                if ((this.lineStart.X >= 0 && (this.lineStart.Y < rect_in_canvas_for_draw_line.Top || this.lineStart.Y > rect_in_canvas_for_draw_line.Bottom))
                    || (this.lineEnd.X >= 0 && (this.lineEnd.Y < rect_in_canvas_for_draw_line.Top || this.lineEnd.Y > rect_in_canvas_for_draw_line.Bottom)))
                {//缩放k线
                    candle_info.is_need_zoom_kline = true;
                    return;
                }
                else if (lineStart.X >= 0 && lineStart.Y >= 0 && lineEnd.X >= 0 && lineEnd.Y >= 0)
                {
                    drawline_instance.get_instance()._Widget._line_type_to_is_first_add[ToolType.ChengYa_Analysis] = false;
                }
            }

            // A negative coordinate on either axis skips this line, so a point still at -1 draws
            // nothing.
            if (this.lineStart.X >= 0 && this.lineStart.Y >= 0)
            {
                
                // The line spans the full plot-area width at the point's Y, whatever its X.
                Point ll = new Point(rect_in_canvas_for_draw_line.Left, lineStart.Y);
                Point lr = new Point(rect_in_canvas_for_draw_line.Right, lineStart.Y);
                //User draws the line
                // 1代表start， 2代表end
                Pen pen = null;
                Brush brush = null;
                // When hovered (sel_index 1), the line uses the object color and is one unit
                // thicker; otherwise it uses the theme's DataUnchanged brush at normal width.
                if (sel_index == 1)
                {
                    brush = Factory.CreateFrozenSolidColorBrush(graphicsObjectColor);
                    pen = Factory.CreateFrozenPen(brush, ActualLineWidth + 1);
                }
                else {
                    brush = Theme.Brushes[BrushKeys.DataUnchanged];
                    pen = Factory.CreateFrozenPen(brush, ActualLineWidth);
                }
                drawingContext.DrawLine(pen, ll, lr);
                // The label box is 42 wide and 16 tall, starting 4 below the line at the right
                // edge; with Right 800 and Y 300 it spans X 758–800 and Y 304–320, and the text
                // starts at (760, 304).
                Point ptext_up_left = new Point(lr.X - 42, lr.Y + 16 + 4);
                Point ptext_down_right = new Point(lr.X, lr.Y+4);
                Rect transparent_rect = new Rect(ptext_up_left, ptext_down_right);
                // The box has a transparent fill and is outlined with the line's own pen, so it
                // follows the highlight state.
                drawingContext.DrawRectangle(Weldalio.UI.Theme.Brushes[BrushKeys.Transparent], pen, transparent_rect);
                var ft = Theme.Fonts.MakeFormattedText("支撑位",brush, Constants.LabelFontSize);
                var point_for_text = new Point(lr.X - 40, lr.Y + 4);
                drawingContext.DrawText(ft, point_for_text);
                
            }
            // The pressure line uses lineEnd and highlight index 2, and its label box is mirrored
            // above the line, from Y-20 to Y-4.
            if (this.lineEnd.X >= 0 && lineEnd.Y >= 0)
            {
                
                Point ll = new Point(rect_in_canvas_for_draw_line.Left, lineEnd.Y);
                Point lr = new Point(rect_in_canvas_for_draw_line.Right, lineEnd.Y);
                //User draws the line
                // 1代表start， 2代表end
                Pen pen = null;
                Brush brush = null;
                if (sel_index == 2)
                {
                    brush = Factory.CreateFrozenSolidColorBrush(graphicsObjectColor);
                    pen = Factory.CreateFrozenPen(brush, ActualLineWidth + 1);
                }
                else
                {
                    brush = Theme.Brushes[BrushKeys.DataUnchanged];
                    pen = Factory.CreateFrozenPen(brush, ActualLineWidth);
                }
                drawingContext.DrawLine(pen, ll, lr);
                Point ptext_up_left = new Point(lr.X - 42, lr.Y - 16 - 4);
                Point ptext_down_right = new Point(lr.X, lr.Y - 4);
                Rect transparent_rect = new Rect(ptext_up_left, ptext_down_right);
                drawingContext.DrawRectangle(Weldalio.UI.Theme.Brushes[BrushKeys.Transparent], pen, transparent_rect);
                var ft = Theme.Fonts.MakeFormattedText("压力位",brush, Constants.LabelFontSize);
                var point_for_text = new Point(lr.X - 40, lr.Y - 16 - 4);
                drawingContext.DrawText(ft, point_for_text);
            }
            // base.Draw runs after both lines, into the same context.
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point,bool show_tip=false)
        {
            // before_contains can reject the point before any geometry is built.
            if (!before_contains(point))
            {
                return false;
            }
            Rect canvas_plot_area = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            // The two full-width lines are rebuilt from the current plot area on each call, so hit
            // testing uses the same positions as draw_line.
            Point ll = new Point(canvas_plot_area.Left, lineStart.Y);
            Point lr = new Point(canvas_plot_area.Right, lineStart.Y);
            LineGeometry ll_geometry = new LineGeometry(ll, lr);
            Point ll1 = new Point(canvas_plot_area.Left, lineEnd.Y);
            Point lr1 = new Point(canvas_plot_area.Right, lineEnd.Y);
            LineGeometry lr_geometry = new LineGeometry(ll1, lr1);
            // A hit is any point inside the stroke of a pen LineHitTestWidth wide, which gives
            // half that width of tolerance on each side of the line.
            bool is_ll = ll_geometry.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth), point);
            bool is_lr = lr_geometry.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth), point);

            // With show_tip, a hit also shows a price tip over a 10-high band centered on the line
            // and sets sel_index; a miss clears any highlight and returns false at once.
            if (show_tip)
            {
                // The support line is checked first, so when the point is within tolerance of both
                // lines, the tip and highlight go to it.
                if (is_ll)
                {
                    double y_price = drawline_instance.get_instance()._Widget.get_y_price_from_point(lineStart.Y);
                    double[] y_prices = { y_price };
                    Rect select_rect = new Rect(ll.X, ll.Y - 5, canvas_plot_area.Width, 10);
                    drawline_instance.get_instance()._Widget.show_tip_delay("价格", y_prices, select_rect, false, true);
                    sel_index = 1;
                    this.RefreshDrawing();
                }
                else if (is_lr)
                {
                    double y_price = drawline_instance.get_instance()._Widget.get_y_price_from_point(lineEnd.Y);
                    double[] y_prices = { y_price };
                    Rect select_rect = new Rect(ll.X, ll1.Y - 5, canvas_plot_area.Width, 10);
                    drawline_instance.get_instance()._Widget.show_tip_delay("价格", y_prices, select_rect, false, true);
                    sel_index = 2;
                    this.RefreshDrawing();
                }
                else
                {
                    if (sel_index >= 0)
                    {
                        sel_index = -1;
                        this.RefreshDrawing();
                    }
                    return false;
                }
            }
            return (is_ll || is_lr);
        }
        /// <summary>
        /// Shows one tip with both prices, support first, passing an empty rectangle at (-1,-1)
        /// instead of a hover region.
        /// </summary>
        public void show_tip_not_hide(string type) {
            double yv1 = drawline_instance.get_instance()._Widget.get_y_price_from_point(lineStart.Y);
            double yv2 = drawline_instance.get_instance()._Widget.get_y_price_from_point(lineEnd.Y);
            double[] y_prices = { yv1, yv2 };
            drawline_instance.get_instance()._Widget.show_tip_delay(type, y_prices, new Rect(-1,-1,0,0),false,true);
        }
        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            return new PropertiesGraphicsChengYaAnalysis(this);
        }
        /// <summary>
        /// There are two handles: 1 for lineStart and 2 for lineEnd.
        /// </summary>
        public override int HandleCount
        {
            get { return 2; }
        }

        public override Point GetHandle(int handleNumber)
        {
            // Any handle number other than 1 returns lineEnd.
            if (handleNumber == 1)
            {
            return this.lineStart;
            }
            else {
                return this.lineEnd;
            }
        }

        public override int MakeHitTest(Point point)
        {
            // An existing highlight is cleared when the point lies on a line; the checks below can
            // set it again, through the label boxes or through Contains with show_tip.
            if (sel_index >= 0 && Contains(point))//鼠标现在移动到了别的区域需要取消以前的渲染效果
            {
                sel_index = -1;
                this.RefreshDrawing();
            }
            // The result is 3 for the support label area, 4 for the pressure label area, a handle
            // number when selected and over a handle, 0 on either line and -1 otherwise; the order
            // of these checks decides which wins where areas overlap.
            var bound = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            Point value_up_point = new Point(bound.Right, this.lineStart.Y);
            // The support hit area is 48 wide and 16 tall, from the line's Y down to Y+16 at the
            // plot's right edge; with Right 800 and Y 300 it covers X 752–800 and Y 300–316.
            var value_up_point_1 = new Point(value_up_point.X - 48, value_up_point.Y + 16);
            Rect value_up_rect = new Rect(value_up_point_1, value_up_point);
            if (value_up_rect.Contains(point))
            {
                // The tip is requested only when no line tip popup is open and visible, so it is
                // not requested again while it shows; 3 is returned either way.
                if (drawline_instance.get_instance()._Widget.line_tip_popup == null || drawline_instance.get_instance()._Widget.line_tip_popup.IsOpen == false || drawline_instance.get_instance()._Widget.line_tip_popup.IsVisible == false)
                {
                    double yv1 = drawline_instance.get_instance()._Widget.get_y_price_from_point(lineStart.Y);
                    double yv2 = drawline_instance.get_instance()._Widget.get_y_price_from_point(lineEnd.Y);
                    double[] y_prices = { yv1, yv2 };
                    sel_index = 1;
                    this.RefreshDrawing();
                    drawline_instance.get_instance()._Widget.show_tip_delay("撑压分析支撑", y_prices, value_up_rect, is_user_changed_drawline,true);
                    
                }
                return 3;
            }//上
            value_up_point = new Point(bound.Right, this.lineEnd.Y);
            // The pressure hit area is mirrored above its line, from Y-16 to Y, and returns 4.
            value_up_point_1 = new Point(value_up_point.X - 48, value_up_point.Y - 16);
            value_up_rect = new Rect(value_up_point_1, value_up_point);
            if (value_up_rect.Contains(point))
            {
                if (drawline_instance.get_instance()._Widget.line_tip_popup == null || drawline_instance.get_instance()._Widget.line_tip_popup.IsOpen == false || drawline_instance.get_instance()._Widget.line_tip_popup.IsVisible == false)
                {
                    double yv1 = drawline_instance.get_instance()._Widget.get_y_price_from_point(lineStart.Y);
                    double yv2 = drawline_instance.get_instance()._Widget.get_y_price_from_point(lineEnd.Y);
                    double[] y_prices = { yv1, yv2 };
                    sel_index = 2;
                    this.RefreshDrawing();
                    drawline_instance.get_instance()._Widget.show_tip_delay("撑压分析压力", y_prices, value_up_rect, is_user_changed_drawline,true);
                    
                }
                return 4;
            }
            // Handle rectangles are tested only while the drawing is selected.
            if(this.IsSelected)
            {
                for (int i=1;i<=HandleCount;i++)
                {
                    if (GetHandleRectangle(i).Contains(point))
                    {
                        return i;

                    }                
                }
            }
            // show_tip is true here, so hovering over a line also shows its price tip and sets the
            // highlight.
            if (this.Contains(point,true))
            {
                
                return 0;
            }
            return -1;
        }
        /// <summary>
        /// Each line is widened by the hit-test pen and intersected with the rectangle; overlap
        /// with either band is enough.
        /// </summary>
        public override bool IntersectsWith(Rect rectangle)
        {
            RectangleGeometry r = new RectangleGeometry(rectangle);
            
            Rect canvas_plot_area = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            Point ll = new Point(canvas_plot_area.Left, lineStart.Y);
            Point lr = new Point(canvas_plot_area.Right, lineStart.Y);
            LineGeometry ll_geometry = new LineGeometry(ll, lr);
            var pathGeometry = ll_geometry.GetWidenedPathGeometry(Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth));
            PathGeometry pathGeometry1 = Geometry.Combine(r, pathGeometry, GeometryCombineMode.Intersect, null);

            Point ll1 = new Point(canvas_plot_area.Left, lineEnd.Y);
            Point lr1 = new Point(canvas_plot_area.Right, lineEnd.Y);
            LineGeometry lr_geometry = new LineGeometry(ll1, lr1);
            var pathGeometry2 = lr_geometry.GetWidenedPathGeometry(Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth));
            PathGeometry pathGeometry3 = Geometry.Combine(r, pathGeometry2, GeometryCombineMode.Intersect, null);
            return !pathGeometry1.IsEmpty() || !pathGeometry3.IsEmpty();
        
        }
        public override Cursor GetHandleCursor(int handleNumber)
        {
            // Both handles use the diagonal resize cursor, and any other number gets the default
            // cursor.
            switch (handleNumber)
            {
                case 1:
                case 2:
                    return Cursors.SizeNWSE;
                default:
                    return HelperFunctions.DefaultCursor;

            }
        }
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            var bound = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            // The point is clamped to the plot area first; a point left of Left becomes Left+1
            // rather than Left, while the other edges clamp exactly, so Left 50 and X 10 give 51.
            if (point.X < bound.Left)
            {
                point.X = bound.Left+1;
            }
            else if (point.X > bound.Right)
            {
                point.X = bound.Right;
            }
            if (point.Y < bound.Top)
            {
                point.Y = bound.Top;
            }
            else if (point.Y > bound.Bottom)
            {
                point.Y = bound.Bottom;
            }
            // X is snapped after clamping, and only the chosen handle's point changes, so the two
            // lines move independently.
            point.X = drawline_instance.get_instance().make_point_fix_line(point.X);
            if (handleNumber == 1)
            {
                lineStart = point;
            }
            else
            {
                lineEnd = point;
            }
            // Marks the drawing as edited by the user; MakeHitTest passes this flag on to
            // show_tip_delay.
            is_user_changed_drawline = true;
            RefreshDrawing();
        }
        public override void Move(double deltaX, double deltaY)
        {
            var bound = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            // A negative Y, such as the -1 sentinel, means a line is not placed, so the move is
            // ignored until both lines are.
            if (lineStart.Y < 0 || lineEnd.Y < 0)
            {
                return;
            }

            // Horizontal motion is dropped, so the pair only moves vertically and keeps its
            // spacing.
            deltaX = 0;
            // deltaY is shrunk so the upper line stops at Top and the lower one at Bottom; e.g.
            // Top 20, upper Y 30 and deltaY -25 give -10, which lands the line on Top.
            if (deltaY < 0)
            {
                if (Math.Min(lineStart.Y, lineEnd.Y) + deltaY < bound.Top)
                {
                    deltaY = bound.Top - (Math.Min(lineStart.Y, lineEnd.Y));
                }
            }
            else if (deltaY>0)
            {
                if (Math.Max(lineStart.Y, lineEnd.Y) + deltaY >bound.Bottom)
                {
                    deltaY = bound.Bottom - (Math.Max(lineStart.Y, lineEnd.Y));
                }
            }
            // This guard returns without moving if a line would still end up outside the area
            // after the clamp above.
            if (lineStart.Y + deltaY < bound.Top || lineEnd.Y + deltaY < bound.Top)
            {
                return;
            }
            else if (lineStart.Y + deltaY > bound.Bottom || lineEnd.Y + deltaY > bound.Bottom)
            {
                return;
            }
            this.lineStart.X += deltaX;
            this.lineStart.Y += deltaY;

            this.lineEnd.X += deltaX;
            this.lineEnd.Y += deltaY;
            // X is snapped again after the move, as in the constructor and MoveHandleTo.
            lineStart.X = drawline_instance.get_instance().make_point_fix_line(lineStart.X);
            lineEnd.X = drawline_instance.get_instance().make_point_fix_line(lineEnd.X);
            
            is_user_changed_drawline = true;
            // Each move raises the add flag and saves the drawings for the current security and
            // period at once, before redrawing.
            drawline_instance.get_instance()._is_add_drawline = true;
            drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());
            
            this.RefreshDrawing();
            
        }
    }
}
