/*
 * Draws a golden-ratio retracement tool on the main chart as seven horizontal lines spanning the
 * plot area: a base line, a 1.000 line and the 0.809, 0.618, 0.500, 0.382 and 0.191 levels between
 * them, each labelled with its price. Pixel positions live in the point_ fields and prices in the
 * d_ fields, and the code keeps the two in step by converting through the widget's price/pixel
 * helpers. When the base and 1.000 points are both (-1, -1), Draw fetches the two base prices from
 * the data service and computes every level itself. Hover handling sets sel_index so draw_line
 * highlights one line, and Move shifts all seven points together, rereads their prices and saves
 * the drawing.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using Weldalio.Sdk;
using System.Collections.Generic;
using Weldalio.Sdk.Quotes;
using Weldalio.Core;

namespace Module.Charting {
    // Golden line (fibonacci) line object
    public class GraphicsGoldenAnalysis : GraphicsBase {

        #region Fields

        /// <summary>
        /// Pixel position of the base (0 level) line; only its Y is used to place the line, while X
        /// takes part in the visibility and drag-range checks.
        /// </summary>
        protected Point point_base;

        /// <summary>
        /// Pixel position of the 1.000 line; together with point_base it forms the two drag handles
        /// and carries the tool's caption label.
        /// </summary>
        protected Point point_1;

        // 0.809
        protected Point point_0809;

        // 0.618
        protected Point point_0618;

        // 0.5
        protected Point point_0500;

        // 0.382
        protected Point point_0382;

        // 0.191
        protected Point point_0191;

        /// <summary>
        /// Price shown on the 1.000 line; set from the upper base price on auto-fetch and reread
        /// from point_1.Y after every Move.
        /// </summary>
        public double d_1;

        /// <summary>
        /// Price shown on the base line; the ratio prices below are offsets above this value when
        /// auto-fetched.
        /// </summary>
        public double d_base;

        /// <summary>
        /// Price of the 0.809 level, e.g. with base 10 and top 20 it is 10 * 0.809 + 10 = 18.09.
        /// </summary>
        public double d_0809;

        public double d_618;

        public double d_500;

        public double d_382;

        public double d_191;

        /// <summary>
        /// Maps to the highlighted line: 0 is the 1.000 line, 1 to 5 are 0.809, 0.618, 0.500, 0.382
        /// and 0.191, and 6 is the base line; draw_line draws the matching line thicker in the
        /// object color.
        /// </summary>
        public int sel_index = -1;              // 鼠标悬浮哪一处 -1：没有悬浮


        #endregion //Fields

        #region Constructors
        /// <summary>
        /// Only the X of each point goes through make_point_fix_line; Y values are stored exactly
        /// as passed, and the points are structs, so the adjustment touches only the local copies
        /// before they are stored.
        /// </summary>
        public GraphicsGoldenAnalysis(Point point_base, Point point_1, Point point_0809, Point point_0618, Point point_0500, Point point_0382, Point point_0191, double lineWidth, Color objectColor, int fuquan_state, int version, bool auto_resize = false, bool is_first_add = false) {
            point_base.X = drawline_instance.get_instance().make_point_fix_line(point_base.X);
            point_1.X = drawline_instance.get_instance().make_point_fix_line(point_1.X);
            point_0809.X = drawline_instance.get_instance().make_point_fix_line(point_0809.X);
            point_0618.X = drawline_instance.get_instance().make_point_fix_line(point_0618.X);
            point_0500.X = drawline_instance.get_instance().make_point_fix_line(point_0500.X);
            point_0382.X = drawline_instance.get_instance().make_point_fix_line(point_0382.X);
            point_0191.X = drawline_instance.get_instance().make_point_fix_line(point_0191.X);
            this.point_base = point_base;
            this.point_1 = point_1;
            this.point_0809 = point_0809;
            this.point_0618 = point_0618;
            this.point_0500 = point_0500;
            this.point_0382 = point_0382;
            this.point_0191 = point_0191;
            this.graphicsLineWidth = lineWidth;
            this.graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;

            // Marks the tool type as freshly added in the widget-wide dictionary, which makes
            // draw_line check that both end points are inside the visible plot area before
            // drawing.
            if (is_first_add)
                drawline_instance.get_instance()._Widget._line_type_to_is_first_add[ToolType.GoldenLine_Analysis] = true;

            // 99是 用来 特殊处理golden line的
            Id = 99;
            // RefreshDrawing runs last so the first render sees every field, Id and Name already
            // set.
            Name = "黄金分割线";
            RefreshDrawing();
        }

        /// <summary>
        /// Defaults are six points at (0, 0) and the 0.191 point at (100, 100), a line width of 1,
        /// yellow, fuquan_state 0 and version 1.
        /// </summary>
        public GraphicsGoldenAnalysis()
          : this(new Point(0, 0),
                 new Point(0, 0),
                 new Point(0, 0),
                 new Point(0, 0),
                 new Point(0, 0),
                 new Point(0, 0),
                 new Point(100, 100),
                 1, Colors.Yellow, 0, 1) {

        }

        #endregion //Constructors
        #region Properties

        /// <summary>
        /// Alias for point_base; setting it leaves the other six points and the prices unchanged
        /// and does not redraw.
        /// </summary>
        public Point Start {
            get { return point_base; }
            set { point_base = value; }
        }

        /// <summary>
        /// Alias for point_1 with the same behaviour as Start: no other point, price or drawing is
        /// updated.
        /// </summary>
        public Point End {
            get { return point_1; }
            set { point_1 = value; }
        }

        #endregion //Properties

        #region Base Class Overrides

        /// <summary>
        /// Renders the tool, and when both base points carry the (-1, -1) marker it also starts an
        /// asynchronous lookup of the base prices whose reply repaints the visual on its own.
        /// </summary>
        public override void Draw(DrawingContext drawingContext) {

            if (drawingContext == null) {
                throw new ArgumentNullException("drawingContext");
            }

            // Only the exact -1 marker on all four coordinates triggers the lookup; any other
            // negative value is simply not drawn by draw_line.
            if (point_base.X == -1 && point_base.Y == -1 && point_1.X == -1 && point_1.Y == -1) {
                // 如果传进来的都是 默认的点 -1 ， 自动 获取 那些点
                List<Field> fields = new List<Field>();
                fields.Add(IwencaiField.from_ui_text("黄金分割线上基点"));
                fields.Add(IwencaiField.from_ui_text("黄金分割线下基点"));

                // Requests the two base-point fields for the widget's current security; the reply
                // is handled in the callback below, not before Draw returns.
                RealtimeRequestArgs args = new RealtimeRequestArgs(drawline_instance.get_instance()._Widget.security, fields);
                DataService.Current.Provider.SendRequest(args).DoneUI((req1, data2) => {
                    var reply2 = data2 as RealtimeReplyData;

                    GC_Timer_Instance.GetInstance().AddNewRequest(req1);

                    // An empty reply shows the same error tip used for every failure path here and
                    // leaves the points untouched.
                    if (reply2.data.Count == 0) {
                        drawline_instance.get_instance()._Widget.show_error_tip("当前没有符合条件的黄金分割线");
                        return;
                    }

                    try {

                        // Indexing by the current security throws when that key is absent; the
                        // catch below turns that into the standard error tip.
                        Dictionary<Field, FieldValue> dic = reply2.data[drawline_instance.get_instance()._Widget.security];

                        double top_point_y = 0;
                        double low_point_y = 0;
                        double low_price = 0;
                        double top_price = 0;

                        FieldValue v;
                        // Both base prices must be present; a missing one shows the tip and
                        // returns before any field is changed, so no half-updated state is left.
                        if (dic.TryGetValue(IwencaiField.from_ui_text("黄金分割线上基点"), out v)) {
                            top_price = v.ValueAs<double>();
                            top_point_y = drawline_instance.get_instance()._Widget.get_point_y_from_price(top_price);
                        }
                        else {
                            drawline_instance.get_instance()._Widget.show_error_tip("当前没有符合条件的黄金分割线");
                            return;
                        }

                        if (dic.TryGetValue(IwencaiField.from_ui_text("黄金分割线下基点"), out v)) {
                            low_price = v.ValueAs<double>();
                            low_point_y = drawline_instance.get_instance()._Widget.get_point_y_from_price(low_price);
                        }
                        else {
                            drawline_instance.get_instance()._Widget.show_error_tip("当前没有符合条件的黄金分割线");
                            return;
                        }

                        // 拿到上下基点后开始开线
                        Rect plot_area = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;

                        // 计算 0.809 0.618 0.500 0.382 0.191 对用的值
                        double top_bottom_length = Math.Abs(top_price - low_price);
                        d_1 = top_price;
                        d_base = low_price;
                        d_0809 = top_bottom_length * 0.809 + low_price;
                        d_618 = top_bottom_length * 0.618 + low_price;
                        d_500 = top_bottom_length * 0.5 + low_price;
                        d_382 = top_bottom_length * 0.382 + low_price;
                        d_191 = top_bottom_length * 0.191 + low_price;

                        // All seven points share the horizontal centre of the plot area, so they
                        // pass the X >= 0 test in draw_line; their Y comes from converting each
                        // price to a pixel row.
                        point_base = new Point((plot_area.Left + plot_area.Right) / 2, low_point_y);
                        point_1 = new Point((plot_area.Left + plot_area.Right) / 2, top_point_y);
                        point_0809 = new Point((plot_area.Left + plot_area.Right) / 2, drawline_instance.get_instance()._Widget.get_point_y_from_price(d_0809));
                        point_0618 = new Point((plot_area.Left + plot_area.Right) / 2, drawline_instance.get_instance()._Widget.get_point_y_from_price(d_618));
                        point_0500 = new Point((plot_area.Left + plot_area.Right) / 2, drawline_instance.get_instance()._Widget.get_point_y_from_price(d_500));
                        point_0382 = new Point((plot_area.Left + plot_area.Right) / 2, drawline_instance.get_instance()._Widget.get_point_y_from_price(d_382));
                        point_0191 = new Point((plot_area.Left + plot_area.Right) / 2, drawline_instance.get_instance()._Widget.get_point_y_from_price(d_191));

                        // Redraws the whole visual with the fetched levels, since the context
                        // passed to Draw has already been used by the time the reply arrives.
                        DrawingContext context = RenderOpen();

                        draw_line(context);

                        context.Close();

                        // Records that the auto golden line for this tool type has been fetched,
                        // only after a successful draw.
                        drawline_instance.get_instance()._Widget.list_auto_drawline_has_requested.Add(ToolType.GoldenLine_Analysis);

                    }
                    catch (Exception) {
                        drawline_instance.get_instance()._Widget.show_error_tip("当前没有符合条件的黄金分割线");
                    }

                });
            }

            // Runs on every call; with the -1 marker still in place the base and 1.000 lines are
            // skipped because their coordinates are negative.
            draw_line(drawingContext);
        }



        /// <summary>
        /// Paints all lines and labels into the given context, reading sel_index to pick the
        /// highlighted line and ending with base.Draw.
        /// </summary>
        public void draw_line(DrawingContext drawingContext) {

            bool isFirstAdd = false;
            // TryGetValue leaves isFirstAdd false when the tool type has no entry, so the
            // visibility check is skipped.
            drawline_instance.get_instance()._Widget._line_type_to_is_first_add.TryGetValue(ToolType.GoldenLine_Analysis, out isFirstAdd);

            Rect plotArea = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;

            //判断两个端点是否在k线图可视区域内，不在拖过去
            if (isFirstAdd) {
                // Either end point with a non-negative X but a Y above or below the plot area
                // counts as off-screen: the candle group is flagged to zoom and nothing is drawn,
                // not even base.Draw.
                if ((point_base.X >= 0 && (point_base.Y < plotArea.Top || point_base.Y > plotArea.Bottom))
                || (point_1.X >= 0 && (point_1.Y < plotArea.Top || point_1.Y > plotArea.Bottom))) {

                    int k = drawline_instance.get_instance()._Widget.candle_group_id;
                    candle_instance.get_instance().get_candle_info(k).is_need_zoom_kline = true;

                    return;
                }
                else {
                    // The first-add flag is cleared only once both end points have non-negative
                    // coordinates, so a marker point keeps the check active for later draws.
                    if (point_base.X >= 0 && point_base.Y >= 0 && point_1.X >= 0 && point_1.Y >= 0)
                        drawline_instance.get_instance()._Widget._line_type_to_is_first_add[ToolType.GoldenLine_Analysis] = false;
                }
            }

            // Unselected lines and labels use the theme's label background brush; the object color
            // is used only for the highlighted line.
            Brush labelBackgourndBrush = Theme.ResourceBrush("Drawline_Tools_Label.Background");

            SolidColorBrush color_brush = new SolidColorBrush(graphicsObjectColor);

            // Ratio lines that are not highlighted are dotted and one unit wider than the line
            // width; the base and 1.000 lines use a solid pen instead.
            Pen dottedPen = new Pen(labelBackgourndBrush, ActualLineWidth + 1.0) { DashStyle = DashStyles.Dot };

            // base 基线
            if (point_base.X >= 0 && point_base.Y >= 0) {
                // Every level line runs from the plot area's left edge to its right edge at the
                // point's Y, and its text is drawn 2 pixels right of the left edge.
                Point top_left = new Point(plotArea.Left, point_base.Y);
                Point bottom_left = new Point(plotArea.Right, point_base.Y);


                // sel_index 6 highlights the base line with a solid, thicker pen in the object
                // color.
                if (sel_index == 6) {
                    drawingContext.DrawLine(new Pen(color_brush, ActualLineWidth + 1.0), top_left, bottom_left);
                    FormattedText base_text = Misc.make_formatted_text("base(" + d_base.ToString("F2") + ")", color_brush, Constants.LabelFontSize);
                    Point text_origin = new Point(top_left.X + 2, bottom_left.Y);
                    drawingContext.DrawText(base_text, text_origin);
                }
                else {
                    drawingContext.DrawLine(new Pen(labelBackgourndBrush, ActualLineWidth), top_left, bottom_left);
                    FormattedText text = Misc.make_formatted_text("base(" + d_base.ToString("F2") + ")", labelBackgourndBrush, Constants.LabelFontSize);

                    Point text_origin = new Point(top_left.X + 2, bottom_left.Y);
                    drawingContext.DrawText(text, text_origin);
                }

            }

            if (point_1.X >= 0 && point_1.Y >= 0) {
                Point top_left = new Point(plotArea.Left, point_1.Y);
                Point bottom_left = new Point(plotArea.Right, point_1.Y);
                // The caption box is 70 wide and 16 high at the right edge, ending 4 pixels above
                // the line, e.g. Right 800 and Y 100 give (730, 80) to (800, 96).
                Point label_top_left = new Point(bottom_left.X - 70, bottom_left.Y - 16 - 4);
                Point label_bottom_left = new Point(bottom_left.X, bottom_left.Y - 4);
                Rect label_rect = new Rect(label_top_left, label_bottom_left);

                // When fewer than 16 pixels remain above the line, the box moves below it, e.g.
                // Top 100 and Y 110 give (730, 110) to (800, 126).
                if (bottom_left.Y - 16 < plotArea.Top) {    // 越界处理
                    Point new_label_top_left = new Point(bottom_left.X - 70, bottom_left.Y);
                    Point new_label_bottom_left = new Point(bottom_left.X, bottom_left.Y + 16);
                    label_rect = new Rect(new_label_top_left, new_label_bottom_left);
                }

                FormattedText text = null;
                // sel_index 0 highlights the 1.000 line; the line, its box outline, its price text
                // and the caption all switch to the object color.
                if (sel_index == 0) {
                    Pen color_pen = new Pen(color_brush, ActualLineWidth);
                    drawingContext.DrawLine(new Pen(color_brush, ActualLineWidth + 1.0), top_left, bottom_left);
                    drawingContext.DrawRectangle(QuickBrushes.OpacityControl, color_pen, label_rect);
                    FormattedText _1_text = Misc.make_formatted_text("1.000(" + d_1.ToString("F2") + ")", color_brush, Constants.LabelFontSize);
                    label_top_left = new Point(top_left.X + 2, bottom_left.Y);
                    drawingContext.DrawText(_1_text, label_top_left);
                    text = Misc.make_formatted_text("黄金分割线", color_brush, Constants.LabelFontSize);
                } else {
                    Pen white_pen = new Pen(labelBackgourndBrush, ActualLineWidth);
                    drawingContext.DrawLine(new Pen(labelBackgourndBrush, ActualLineWidth), top_left, bottom_left);
                    drawingContext.DrawRectangle(QuickBrushes.OpacityControl, white_pen, label_rect);
                    FormattedText _1_text = Misc.make_formatted_text("1.000(" + d_1.ToString("F2") + ")", labelBackgourndBrush, Constants.LabelFontSize);
                    label_top_left = new Point(top_left.X + 2, bottom_left.Y);
                    drawingContext.DrawText(_1_text, label_top_left);
                    text = Misc.make_formatted_text("黄金分割线", labelBackgourndBrush, Constants.LabelFontSize);
                }
                // The caption text starts 65 pixels left of the right edge, 5 pixels inside the
                // 70-pixel box, and follows the same flip below the line when near the top.
                label_top_left = new Point(bottom_left.X - 65, bottom_left.Y - 16 - 4);
                if (bottom_left.Y - 16 < plotArea.Top) {    // 越界处理
                    label_top_left = new Point(bottom_left.X - 65, bottom_left.Y);
                }
                drawingContext.DrawText(text, label_top_left);
            }

            // 0.809
            if (point_0809.X >= 0 && point_0809.Y >= 0) {
                Point top_left = new Point(plotArea.Left, point_0809.Y);
                Point bottom_left = new Point(plotArea.Right, point_0809.Y);
                Point label_origin = new Point(top_left.X + 2, bottom_left.Y);
                // Each ratio level follows the same pattern: its own sel_index value selects a
                // solid, thicker line and colored text, otherwise the dotted pen and label brush.
                if (sel_index == 1) {
                    drawingContext.DrawLine(new Pen(color_brush, ActualLineWidth + 1.0), top_left, bottom_left);
                    FormattedText text = Misc.make_formatted_text("0.809(" + d_0809.ToString("F2") + ")", color_brush, Constants.LabelFontSize);
                    drawingContext.DrawText(text, label_origin);
                }
                else {
                    drawingContext.DrawLine(dottedPen, top_left, bottom_left);
                    FormattedText text = Misc.make_formatted_text("0.809(" + d_0809.ToString("F2") + ")", labelBackgourndBrush, Constants.LabelFontSize);
                    drawingContext.DrawText(text, label_origin);
                }
            }

            // 0.618
            if (point_0618.X >= 0 && point_0618.Y >= 0) {
                Point top_left = new Point(plotArea.Left, point_0618.Y);
                Point bottom_left = new Point(plotArea.Right, point_0618.Y);
                Point label_origin = new Point(top_left.X + 2, bottom_left.Y);
                if (sel_index == 2) {
                    drawingContext.DrawLine(new Pen(color_brush, ActualLineWidth + 1.0), top_left, bottom_left);
                    FormattedText text = Misc.make_formatted_text("0.618(" + d_618.ToString("F2") + ")", color_brush, Constants.LabelFontSize);
                    drawingContext.DrawText(text, label_origin);
                }
                else {
                    drawingContext.DrawLine(dottedPen, top_left, bottom_left);
                    FormattedText text = Misc.make_formatted_text("0.618(" + d_618.ToString("F2") + ")", labelBackgourndBrush, Constants.LabelFontSize);
                    drawingContext.DrawText(text, label_origin);
                }
            }

            //0.500
            if (point_0500.X >= 0 && point_0500.Y >= 0) {
                Point top_left = new Point(plotArea.Left, point_0500.Y);
                Point bottom_left = new Point(plotArea.Right, point_0500.Y);
                Point label_origin = new Point(top_left.X + 2, bottom_left.Y);
                if (sel_index == 3) {
                    drawingContext.DrawLine(new Pen(color_brush, ActualLineWidth + 1.0), top_left, bottom_left);
                    FormattedText text = Misc.make_formatted_text("0.500(" + d_500.ToString("F2") + ")", color_brush, Constants.LabelFontSize);
                    drawingContext.DrawText(text, label_origin);
                }
                else {
                    drawingContext.DrawLine(dottedPen, top_left, bottom_left);
                    FormattedText text = Misc.make_formatted_text("0.500(" + d_500.ToString("F2") + ")", labelBackgourndBrush, Constants.LabelFontSize);
                    drawingContext.DrawText(text, label_origin);
                }
            }

            //0.382
            if (point_0382.X >= 0 && point_0382.Y >= 0) {
                Point top_left = new Point(plotArea.Left, point_0382.Y);
                Point bottom_left = new Point(plotArea.Right, point_0382.Y);
                Point label_origin = new Point(top_left.X + 2, bottom_left.Y);
                if (sel_index == 4) {
                    drawingContext.DrawLine(new Pen(color_brush, ActualLineWidth + 1.0), top_left, bottom_left);
                    FormattedText text = Misc.make_formatted_text("0.382(" + d_382.ToString("F2") + ")", color_brush, Constants.LabelFontSize);
                    drawingContext.DrawText(text, label_origin);
                }
                else {
                    drawingContext.DrawLine(dottedPen, top_left, bottom_left);
                    FormattedText text = Misc.make_formatted_text("0.382(" + d_382.ToString("F2") + ")", labelBackgourndBrush, Constants.LabelFontSize);
                    drawingContext.DrawText(text, label_origin);
                }
            }

            // 0.191
            if (point_0191.X >= 0 && point_0191.Y >= 0) {
                Point top_left = new Point(plotArea.Left, point_0191.Y);
                Point bottom_left = new Point(plotArea.Right, point_0191.Y);
                Point label_origin = new Point(top_left.X + 2, bottom_left.Y);
                if (sel_index == 5) {
                    drawingContext.DrawLine(new Pen(color_brush, ActualLineWidth + 1.0), top_left, bottom_left);
                    FormattedText text = Misc.make_formatted_text("0.191(" + d_191.ToString("F2") + ")", color_brush, Constants.LabelFontSize);
                    drawingContext.DrawText(text, label_origin);
                }
                else {
                    drawingContext.DrawLine(dottedPen, top_left, bottom_left);
                    FormattedText text = Misc.make_formatted_text("0.191(" + d_191.ToString("F2") + ")", labelBackgourndBrush, Constants.LabelFontSize);
                    drawingContext.DrawText(text, label_origin);
                }
            }

            // Called after all lines so anything the base class draws sits on top of them.
            base.Draw(drawingContext);
        }


        // 是否被鼠标选中
        public override bool Contains(Point point, bool show_tip = false) {

            // The base class precheck can reject the point before any line geometry is built.
            if (before_contains(point) == false) {
                return false;
            }

            Rect plotArea = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;

            Point base_begin = new Point(plotArea.Left, point_base.Y);
            Point base_end = new Point(plotArea.Right, point_base.Y);

            Point top_start = new Point(plotArea.Left, point_1.Y);
            Point top_end = new Point(plotArea.Right, point_1.Y);

            Point _0809_begin = new Point(plotArea.Left, point_0809.Y);
            Point _0809_end = new Point(plotArea.Right, point_0809.Y);

            Point _0618_begin = new Point(plotArea.Left, point_0618.Y);
            Point _0618_end = new Point(plotArea.Right, point_0618.Y);

            Point _0500_begin = new Point(plotArea.Left, point_0500.Y);
            Point _0500_end = new Point(plotArea.Right, point_0500.Y);

            Point _0382_begin = new Point(plotArea.Left, point_0382.Y);
            Point _0382_end = new Point(plotArea.Right, point_0382.Y);

            Point _0191_begin = new Point(plotArea.Left, point_0191.Y);
            Point _0191_end = new Point(plotArea.Right, point_0191.Y);

            // Each line spans the whole plot width at its point's Y, so the hit zone is a
            // horizontal band whose thickness is LineHitTestWidth.
            LineGeometry base_lineGeometry = new LineGeometry(base_begin, base_end);
            LineGeometry top_lineGeometry = new LineGeometry(top_start, top_end);
            LineGeometry _0809_lineGeometry = new LineGeometry(_0809_begin, _0809_end);
            LineGeometry _0618_lineGeometry = new LineGeometry(_0618_begin, _0618_end);
            LineGeometry _0500_lineGeometry = new LineGeometry(_0500_begin, _0500_end);
            LineGeometry _0382_lineGeometry = new LineGeometry(_0382_begin, _0382_end);
            LineGeometry _0191_lineGeometry = new LineGeometry(_0191_begin, _0191_end);

            bool base_hittest = base_lineGeometry.StrokeContains(new Pen(Brushes.Black, LineHitTestWidth), point);
            bool top_hittest = top_lineGeometry.StrokeContains(new Pen(Brushes.Black, LineHitTestWidth), point);
            bool _0809_hittest = _0809_lineGeometry.StrokeContains(new Pen(Brushes.Black, LineHitTestWidth), point);
            bool _0618_hittest = _0618_lineGeometry.StrokeContains(new Pen(Brushes.Black, LineHitTestWidth), point);
            bool _0500_hittest = _0500_lineGeometry.StrokeContains(new Pen(Brushes.Black, LineHitTestWidth), point);
            bool _0382_hittest = _0382_lineGeometry.StrokeContains(new Pen(Brushes.Black, LineHitTestWidth), point);
            bool _0191_hittest = _0191_lineGeometry.StrokeContains(new Pen(Brushes.Black, LineHitTestWidth), point);

            // Without show_tip the method has no side effects and just reports whether any line
            // was hit.
            if (show_tip) {

                double y_price = 0;
                Rect text_rect;

                // Lines are checked in a fixed order, base, 1.000, then 0.809 down to 0.191, so
                // when bands overlap the earlier line wins the highlight and tip.
                if (base_hittest) {
                    // The tip price is read back from the line's pixel row rather than from the
                    // stored d_ value.
                    y_price = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_base.Y);
                    // The tip area is a 10-pixel band centred on the line and as wide as the plot
                    // area, starting at its left edge.
                    text_rect = new Rect(base_begin.X, point_base.Y - 5, plotArea.Width, 10);
                    sel_index = 6;
                    RefreshDrawing();
                } else if (top_hittest) {
                    y_price = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_1.Y);
                    text_rect = new Rect(base_begin.X, point_1.Y - 5, plotArea.Width, 10);
                    sel_index = 0;
                    RefreshDrawing();
                } else if (_0809_hittest) {
                    y_price = drawline_instance.get_instance()._Widget.get_y_price_from_point(_0809_end.Y);
                    text_rect = new Rect(base_begin.X, _0809_end.Y - 5, plotArea.Width, 10);
                    sel_index = 1;
                    RefreshDrawing();
                } else if (_0618_hittest) {
                    y_price = drawline_instance.get_instance()._Widget.get_y_price_from_point(_0618_end.Y);
                    text_rect = new Rect(base_begin.X, _0618_end.Y - 5, plotArea.Width, 10);
                    sel_index = 2;
                    RefreshDrawing();
                } else if (_0500_hittest) {
                    y_price = drawline_instance.get_instance()._Widget.get_y_price_from_point(_0500_end.Y);
                    text_rect = new Rect(base_begin.X, _0500_end.Y - 5, plotArea.Width, 10);
                    sel_index = 3;
                    RefreshDrawing();
                } else if (_0382_hittest) {
                    y_price = drawline_instance.get_instance()._Widget.get_y_price_from_point(_0382_end.Y);
                    text_rect = new Rect(base_begin.X, _0382_end.Y - 5, plotArea.Width, 10);
                    sel_index = 4;
                    RefreshDrawing();
                } else if (_0191_hittest) {
                    y_price = drawline_instance.get_instance()._Widget.get_y_price_from_point(_0191_end.Y);
                    text_rect = new Rect(base_begin.X, _0191_end.Y - 5, plotArea.Width, 10);
                    sel_index = 5;
                    RefreshDrawing();
                } else {
                    // Leaving all lines clears a highlight and redraws only if one was set,
                    // avoiding a redraw on every mouse move over empty space.
                    if (sel_index >= 0) {
                        sel_index = -1;
                        RefreshDrawing();
                    }

                    return false;
                }

                double[] value_arr = new double[1] { y_price };
                // Only the single hovered price is passed to the tip, unlike the seven values sent
                // when the caption box is hovered.
                drawline_instance.get_instance()._Widget.show_tip_delay("价格", value_arr, text_rect, false, true);
            }

            // True when any of the seven bands contains the point.
            return base_hittest || top_hittest || _0809_hittest || _0618_hittest || _0500_hittest || _0382_hittest || _0191_hittest;
        }

        //返回当前对象绑定的序列化对象，用于永久保存
        public override PropertiesGraphicsBase CreateSerializedObject() {
            // Wraps this object in its properties class for saving.
            return new PropertiesGraphicsGoldenAnalysis(this);
        }

        #endregion //Base Class Overrides

        #region Base Member Overrides

        /// <summary>
        /// Only the base point and the 1.000 point are draggable handles; the ratio points follow
        /// them.
        /// </summary>
        public override int HandleCount {
            get { return 2; }
        }

        /// <summary>
        /// Handle 1 is the base point and any other number returns point_1.
        /// </summary>
        public override Point GetHandle(int handleNumber) {
            if (1 == handleNumber)
                return this.point_base;
            else
                return this.point_1;
        }

        /// <summary>
        /// Shows a tip with all seven prices ordered from the 1.000 line down to the base line,
        /// with a rect of (-1, -1, 0, 0) and no hover area.
        /// </summary>
        public void show_tip_not_hide(string type) {

            double[] value_arr = new double[7] { d_1, d_0809, d_618, d_500, d_382, d_191, d_base };
            drawline_instance.get_instance()._Widget.show_tip_delay(type, value_arr, new Rect(-1, -1, 0, 0), false, true);
        }

        /// <summary>
        /// Returns 3 for the caption box, 1 or 2 for a handle when selected, 0 for any line and -1
        /// for nothing.
        /// </summary>
        public override int MakeHitTest(Point point) {

            // An existing highlight is cleared first when the point is on a line; the final
            // Contains call with show_tip can set it again.
            if (sel_index >= 0 && Contains(point)) {
                sel_index = -1;
                RefreshDrawing();
            }

            // 测试就是看 是不是 划线工具点上了 悬浮框
            Rect plotArea = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;

            Point top_right = new Point(plotArea.Right, point_1.Y);
            // This box is 70 wide and reaches 16 pixels above the line's right end, or 16 below it
            // near the top; Rect normalises either corner order.
            Point point_label_top_left = new Point(top_right.X - 70, top_right.Y - 16);
            if (point_label_top_left.Y < plotArea.Top) {
                point_label_top_left = new Point(top_right.X - 70, top_right.Y + 16);
            }
            Rect label_rect = new Rect(point_label_top_left, top_right);

            // Boxes with any negative edge are ignored, which keeps an unplaced 1.000 line from
            // being hit.
            if (label_rect.Top >= 0 && label_rect.Bottom >= 0 && label_rect.Contains(point)) {
                // 鼠标按住按钮拖动的时候

                if (drawline_instance.get_instance()._Widget.line_tip_popup == null
                    || drawline_instance.get_instance()._Widget.line_tip_popup.IsOpen == false
                    || drawline_instance.get_instance()._Widget.line_tip_popup.IsVisible == false) {
                    // The caption tip is shown only when no popup is open and visible, so holding
                    // the mouse over the box does not reopen it repeatedly.
                    sel_index = 0;
                    RefreshDrawing();
                    double[] value_arr = new double[7] { d_1, d_0809, d_618, d_500, d_382, d_191, d_base };
                    drawline_instance.get_instance()._Widget.show_tip_delay("黄金分割线", value_arr, label_rect, is_user_changed_drawline, true);
                }

                return 3;
            }

            #region HandlePoint 跳过定位

            // Handle rectangles take part only while the object is selected, and handle 1 is
            // checked before handle 2.
            if (IsSelected) {
                for (int i = 1; i <= HandleCount; i++) {
                    if (GetHandleRectangle(i).Contains(point)) {
                        return i;
                    }
                }
            }

            #endregion // HandlePoint

            // 否则就是正常的划线工具里面 的定位
            if (Contains(point, true))
                return 0;

            return -1;
        }

        /// <summary>
        /// Only the base and 1.000 lines are tested against the selection rectangle; each is
        /// widened by the hit-test pen and intersected with it.
        /// </summary>
        public override bool IntersectsWith(Rect rectangle) {
            RectangleGeometry rect = new RectangleGeometry(rectangle);
            Rect plotArea = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;

            Point top_left = new Point(plotArea.Left, point_base.Y);
            Point bottom_right = new Point(plotArea.Right, point_base.Y);
            LineGeometry base_geometry = new LineGeometry(top_left, bottom_right);
            PathGeometry widened_base_geometry = base_geometry.GetWidenedPathGeometry(new Pen(Brushes.Black, LineHitTestWidth));
            PathGeometry combined_geometry_base = Geometry.Combine(rect, widened_base_geometry, GeometryCombineMode.Intersect, null);


            Point top_start = new Point(plotArea.Left, point_1.Y);
            Point top_end = new Point(plotArea.Right, point_1.Y);

            LineGeometry top_geometry = new LineGeometry(top_start, top_end);
            PathGeometry widened_top_geometry = top_geometry.GetWidenedPathGeometry(new Pen(Brushes.Black, LineHitTestWidth));
            PathGeometry combined_geometry_top = Geometry.Combine(rect, widened_top_geometry, GeometryCombineMode.Intersect, null);

            // An intersection with any area on either line counts as overlapping.
            return ! combined_geometry_base.IsEmpty() || ! combined_geometry_top.IsEmpty();
        }

        /// <summary>
        /// Both handles use the same diagonal resize cursor; any other number gets the default
        /// cursor.
        /// </summary>
        public override Cursor GetHandleCursor(int handleNumber) {
            switch (handleNumber) {
                case 1:
                case 2:
                    return Cursors.SizeNWSE;
                default:
                    return HelperFunctions.DefaultCursor;
            }
        }

        /// <summary>
        /// Dragging a handle translates the whole tool so that handle lands under the cursor, e.g.
        /// base at (100, 200) and cursor at (110, 190) call Move(10, -10).
        /// </summary>
        public override void MoveHandleTo(Point point, int handleNumber) {
            if (1 == handleNumber) {
                // 基线
                double deltaX = point.X - this.point_base.X;
                double deltaY = point.Y - this.point_base.Y;
                Move(deltaX, deltaY);
            } else {
                // 主拖动点
                double deltaX = point.X - this.point_1.X;
                double deltaY = point.Y - this.point_1.Y;
                Move(deltaX, deltaY);
            }
        }

        /// <summary>
        /// Shifts all seven points by the same delta when the result stays in range, then rereads
        /// their prices, redraws and saves.
        /// </summary>
        public override void Move(double deltaX, double deltaY) {

            //判断点1是否被拖动到可视区域之外
            Rect plotArea = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;

            //加这个判断，才能拖尾部

            if (point_1.Y < 0 || point_base.Y < 0)
                return;

            // The move is refused as a whole if either end point would leave the range between the
            // first and last X, so the tool never moves partly.
            double first_x = drawline_instance.get_instance().get_first_x();
            if (point_1.X + deltaX < first_x || point_base.X + deltaX < first_x) {
                return;
            }
            double last_x = drawline_instance.get_instance().get_last_x();
            if (point_1.X + deltaX > last_x || point_base.X + deltaX > last_x) {
                return;
            }

            // Both end points must also stay between the plot area's top and bottom; a refused
            // move changes nothing and does not redraw or save.
            if ((point_1.Y + deltaY) < plotArea.Top || point_base.Y + deltaY < plotArea.Top) {
                return;
            }
            if ((point_1.Y + deltaY) > plotArea.Bottom || point_base.Y + deltaY > plotArea.Bottom) {
                return;
            }

            //拖动1主点，其它点跟随移动
            point_1.X += deltaX;
            point_1.Y += deltaY;

            point_0809.X += deltaX;
            point_0809.Y += deltaY;

            point_0618.X += deltaX;
            point_0618.Y += deltaY;

            point_0500.X += deltaX;
            point_0500.Y += deltaY;

            point_0382.X += deltaX;
            point_0382.Y += deltaY;

            point_0191.X += deltaX;
            point_0191.Y += deltaY;

            point_base.X += deltaX;
            point_base.Y += deltaY;

            // Prices are reread from the new pixel rows, so after a drag the labels show prices at
            // the lines' new positions rather than the fetched values.
            d_1 = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_1.Y);
            d_0809 = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_0809.Y);
            d_618 = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_0618.Y);
            d_500 = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_0500.Y);
            d_382 = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_0382.Y);
            d_191 = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_0191.Y);
            d_base = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_base.Y);

            // Marks the drawing as changed by the user; MakeHitTest passes this flag to the
            // caption tip.
            is_user_changed_drawline = true;

            RefreshDrawing();

            
            // The flag is set before saving, and the save is keyed by the current security and
            // period so the moved tool is stored with that chart.
            drawline_instance.get_instance()._is_add_drawline = true;
            drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());
        }

        #endregion //Base Member Overrides
    }
}
