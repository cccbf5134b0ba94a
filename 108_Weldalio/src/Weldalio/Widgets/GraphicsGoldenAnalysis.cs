/*
 * Draws a golden-section study on the main chart: seven horizontal lines spanning the full plot
 * width, from the upper point (ratio 1.000) through 0.809, 0.618, 0.500, 0.382 and 0.191 down to
 * the base, each labeled with its ratio and price. When both endpoints hold the (-1,-1) marker,
 * Draw asks the data center for the two base prices of the current security, converts them and the
 * derived ratio prices to Y coordinates, and renders through its own RenderOpen context; otherwise
 * draw_line paints the stored points. Contains and MakeHitTest find the line under the mouse,
 * store it in sel_index so draw_line highlights it, and open price tips. Move shifts all seven
 * points together, re-reads their prices from the new Y values and saves the chart's lines to XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Weldalio.Sdk.Tip;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.Core.DataModel;
using Weldalio.Core;
using System.Windows.Media.Animation;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Chart drawing object holding one screen point per golden-section level plus the price shown
    /// for each level; only the X of a point gates visibility and movement, since every line is
    /// drawn across the whole plot width.
    /// </summary>
    public class GraphicsGoldenAnalysis : GraphicsBase
    {
        /// <summary>
        /// Screen points for the lowest level (base) and the highest level (1.000); these two are
        /// the only draggable handles and the only lines tested by IntersectsWith.
        /// </summary>
        protected Point point_base;
        protected Point point_1;
        /// <summary>
        /// Intermediate level points; draw_line, Contains and Move use only their Y, which is kept
        /// consistent with the endpoints by shifting every point by the same delta.
        /// </summary>
        protected Point point_0809;
        protected Point point_0618;
        protected Point point_0500;
        protected Point point_0382;
        protected Point point_0191;
        /// <summary>
        /// Prices printed in the line labels and passed to the tips; assigned from the data-center
        /// reply in Draw and re-read from the Y coordinates in Move.
        /// </summary>
        public double d_1;
        public double d_base;
        public double d_0809;
        public double d_618;
        public double d_500;
        public double d_382;
        public double d_191;
        /// <summary>
        /// Index of the highlighted line: 0 is the 1.000 line, 1 to 5 are 0.809 down to 0.191, 6 is
        /// the base line, and -1 means none; draw_line draws the matching line with the object
        /// color and a thicker solid pen.
        /// </summary>
        public int sel_index = -1;
        /// <summary>
        /// Snaps each X through make_point_fix_line before storing the points, so stored X values
        /// may differ from the arguments passed in.
        /// </summary>
        public GraphicsGoldenAnalysis(Point point_base, Point point_1, Point point_0809, Point point_0618, Point point_0500, Point point_0382, Point point_0191, double lineWidth, Color objectColor, int fuquan_state, int version, bool auto_resize = false, bool is_first_add = false)
        {
            //fix y axis line is not visible issue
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
            graphicsLineWidth = lineWidth;
            graphicsObjectColor = objectColor;
            this.fuquan_state = fuquan_state;
            this.version = version;
            // Raising this flag makes draw_line check whether the endpoints fit vertically inside
            // the plot and request a candle zoom when they do not; draw_line lowers it once both
            // endpoints are on screen.
            if (is_first_add)
            {
                drawline_instance.get_instance()._Widget._line_type_to_is_first_add[ToolType.GoldenLine_Analysis] = true;
            }
            Id = 99;
            Name = "黄金分割线";


            // Renders immediately so the object shows up with the values just assigned.
            RefreshDrawing();
        }

        /// <summary>
        /// Default object: every point at the origin except the 0.191 point at (100,100), width 1,
        /// yellow, fuquan_state 0, version 1; because no endpoint is (-1,-1), Draw takes the plain
        /// drawing path.
        /// </summary>
        public GraphicsGoldenAnalysis() : this(new Point(0, 0), new Point(0, 0), new Point(0, 0), new Point(0, 0), new Point(0, 0), new Point(0, 0), new Point(100, 100), 1, Colors.Yellow, 0, 1)
        {
        }

        /// <summary>
        /// Reads and writes only point_base; setting it does not move the intermediate levels.
        /// </summary>
        public Point Start
        {
            get
            {
                return point_base;
            }
            set
            {
                point_base = value;
            }
        }

        /// <summary>
        /// Reads and writes only point_1; setting it does not move the intermediate levels.
        /// </summary>
        public Point End
        {
            get
            {
                return point_1;
            }
            set
            {
                point_1 = value;
            }
        }

        //推送数据，更新数据
        public override void MoveLineWhenPush(double offset)
        {
        }
        /// <summary>
        /// Declared async void, so the data request below is not awaited by the caller and any
        /// drawing after the await happens later through RenderOpen, not through the context passed
        /// in.
        /// </summary>
        public override async void Draw(DrawingContext drawingContext)
        {
            if (drawingContext == null)
            {
                throw new ArgumentNullException("drawingContext");
            }
            // Both endpoints at (-1,-1) mark an object whose levels must come from the data
            // center; after this branch succeeds the points hold real coordinates, so later calls
            // go straight to draw_line.
            if (point_base.X == -1 && point_base.Y == -1 && point_1.X == -1 && point_1.Y == -1)
            {
                // Requests the upper and lower base fields for the widget's current security only.
                var fields = new List<IwencaiField> { IwencaiField.from_ui_text("黄金分割线上基点"), IwencaiField.from_ui_text("黄金分割线下基点") };
                try
                {
                    // A failed request ends in the same tip from the catch below.
                    var wencai_results = new WencaiRealtimeReplyData(await Weldalio.Sdk.NewProtocol.DataCenter.RequestWencaiRealtime(new List<Security> { drawline_instance.get_instance()._Widget.Security }, fields), null);
                    // No reply rows means no levels to draw, so the user gets the tip and the
                    // points stay at (-1,-1).
                    if (wencai_results.data.Count == 0)
                    {
                        TippBox.Show("Common.TipBox.NoHJFGX", drawline_instance.get_instance().get_cur_main_chart().canvas, PlacementMode.Center);
                        return;
                    }
                    var wencai_result = wencai_results.data[drawline_instance.get_instance()._Widget.Security];
                    var d_head = 0.0;
                    var d_last = 0.0;
                    var d_base_ = 0.0;
                    var d_1_ = 0.0;

                    // Each of the two fields must be present; a missing one shows the same tip and
                    // leaves the object undrawn.
                    if (wencai_result.TryGetValue(IwencaiField.from_ui_text("黄金分割线上基点"), out var val_0))
                    {
                        d_1_ = val_0.ValueAsDouble();
                        // Converts the upper price to a Y coordinate on the current chart scale.
                        d_head = drawline_instance.get_instance()._Widget.get_point_y_from_price(d_1_);
                    }
                    else
                    {
                        TippBox.Show("Common.TipBox.NoHJFGX", drawline_instance.get_instance().get_cur_main_chart().canvas, PlacementMode.Center);
                        return;
                    }
                    if (wencai_result.TryGetValue(IwencaiField.from_ui_text("黄金分割线下基点"), out var val_1))
                    {
                        d_base_ = val_1.ValueAsDouble();
                        d_last = drawline_instance.get_instance()._Widget.get_point_y_from_price(d_base_);
                    }
                    else
                    {
                        TippBox.Show("Common.TipBox.NoHJFGX", drawline_instance.get_instance().get_cur_main_chart().canvas, PlacementMode.Center);
                        return;
                    }
                    Rect plot_area = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;

                    //d_0809 = 0.809 * (max-min) + min
                    var cha = Math.Abs(d_1_ - d_base_);
                    d_1 = d_1_;
                    d_base = d_base_;
                    d_0809 = cha * 0.809 + d_base_;
                    d_618 = cha * 0.618 + d_base_;
                    d_500 = cha * 0.5 + d_base_;
                    d_382 = cha * 0.382 + d_base_;
                    d_191 = cha * 0.191 + d_base_;

                    // All points sit at the horizontal center of the plot; X only needs to be
                    // non-negative to show the line and to stay within the range Move checks,
                    // since the lines span the full width.
                    point_base = new Point((plot_area.Left + plot_area.Right) / 2, d_last);
                    point_1 = new Point((plot_area.Left + plot_area.Right) / 2, d_head);
                    point_0809 = new Point((plot_area.Left + plot_area.Right) / 2, drawline_instance.get_instance()._Widget.get_point_y_from_price(d_0809));
                    point_0618 = new Point((plot_area.Left + plot_area.Right) / 2, drawline_instance.get_instance()._Widget.get_point_y_from_price(d_618));
                    point_0500 = new Point((plot_area.Left + plot_area.Right) / 2, drawline_instance.get_instance()._Widget.get_point_y_from_price(d_500));
                    point_0382 = new Point((plot_area.Left + plot_area.Right) / 2, drawline_instance.get_instance()._Widget.get_point_y_from_price(d_382));
                    point_0191 = new Point((plot_area.Left + plot_area.Right) / 2, drawline_instance.get_instance()._Widget.get_point_y_from_price(d_191));

                    // Paints into this object's own content through RenderOpen, and Close commits
                    // that content.
                    DrawingContext drawingContext_ = RenderOpen();
                    draw_line(drawingContext_);
                    drawingContext_.Close();
                    // Records that the automatic golden-section request has been made for this
                    // widget.
                    drawline_instance.get_instance()._Widget.list_auto_drawline_has_requested.Add(ToolType.GoldenLine_Analysis);
                }
                catch (Exception)
                {
                    TippBox.Show("Common.TipBox.NoHJFGX", drawline_instance.get_instance().get_cur_main_chart().canvas, PlacementMode.Center);
                }
                // In this branch the passed context is never drawn on; only the RenderOpen content
                // above is used.
                return;
            }
            draw_line(drawingContext);
        }
        /// <summary>
        /// Paints all seven levels plus the title box on the 1.000 line; a line is skipped when its
        /// point has a negative X or Y, so off-screen levels are not drawn.
        /// </summary>
        public void draw_line(DrawingContext drawingContext)
        {
            bool b = false;
            // Reads the first-add flag; a missing key leaves b false and skips the fit check.
            drawline_instance.get_instance()._Widget._line_type_to_is_first_add.TryGetValue(ToolType.GoldenLine_Analysis, out b);
            Rect plot_area = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            if (b)
            {

                // While the flag is up, an endpoint that is shown (X >= 0) but lies above or below
                // the plot area marks the candle group as needing a zoom and draws nothing this
                // pass, so the levels appear only after the chart rescales.
                if ((point_base.X >= 0 && (point_base.Y < plot_area.Top || point_base.Y > plot_area.Bottom)) ||
                    (point_1.X >= 0 && (point_1.Y < plot_area.Top || point_1.Y > plot_area.Bottom)))
                {
                    var gid = drawline_instance.get_instance()._Widget.candle_group_id;

                    candle_instance.get_instance().get_candle_info(gid).is_need_zoom_kline = true;
                    return;
                }
                else if (point_base.X >= 0 && point_base.Y >= 0 && point_1.X >= 0 && point_1.Y >= 0)
                {
                    drawline_instance.get_instance()._Widget._line_type_to_is_first_add[ToolType.GoldenLine_Analysis] = false;
                }
            }

            // line_color is the theme color for unselected lines and labels, brush is the object
            // color used for the highlighted line, and linethick is the dotted pen shared by the
            // four unselected intermediate levels.
            System.Windows.Media.Brush line_color = Theme.Brushes[Weldalio.UI.BrushKeys.DataUnchanged];
            System.Windows.Media.SolidColorBrush brush = Weldalio.UI.Factory.CreateFrozenSolidColorBrush(graphicsObjectColor);
            System.Windows.Media.Pen linethick = Weldalio.UI.Factory.CreateFrozenPen(line_color, ActualLineWidth + 1, System.Windows.Media.DashStyles.Dot);

            //1 0.809 0.618 0.5 0.382 0.191 0
            if (point_base.X >= 0 && point_base.Y >= 0)
            {
                // Base line and its label; the label is drawn 2 pixels right of the plot's left
                // edge with its top on the line.
                Point point_start = new Point(plot_area.Left, point_base.Y);
                Point point_end_ = new Point(plot_area.Right, point_base.Y);
                if (sel_index == 6)
                {
                    drawingContext.DrawLine(Factory.CreateFrozenPen(brush, ActualLineWidth + 1), point_start, point_end_);
                    System.Windows.Media.FormattedText txt_base = Theme.Fonts.MakeFormattedText("base(" + d_base.ToString("F2") + ")", brush, Constants.LabelFontSize);
                    Point p_base = new Point(point_start.X + 2, point_end_.Y);
                    drawingContext.DrawText(txt_base, p_base);
                }
                else
                {
                    drawingContext.DrawLine(Factory.CreateFrozenPen(line_color, ActualLineWidth), point_start, point_end_);
                    System.Windows.Media.FormattedText txt_base = Theme.Fonts.MakeFormattedText("base(" + d_base.ToString("F2") + ")", line_color, Constants.LabelFontSize);
                    Point p_base = new Point(point_start.X + 2, point_end_.Y);
                    drawingContext.DrawText(txt_base, p_base);
                }

            }

            // Top line: besides its label it carries a 70 by 16 title box at the right end, placed
            // 4 pixels above the line.
            if (point_1.X >= 0 && point_1.Y >= 0)
            {
                Point point_start = new Point(plot_area.Left, point_1.Y);
                Point point_end_ = new Point(plot_area.Right, point_1.Y);
                Point ps = new Point(point_end_.X - 70, point_end_.Y - 16 - 4), pe = new Point(point_end_.X, point_end_.Y - 4);
                Rect rect = new Rect(ps, pe);
                // When the box would rise past the plot top it is flipped below the line. Example:
                // plot top 0 and line Y 10 give 10 - 16 = -6, so the box spans Y 10 to 26 instead.
                if(point_end_.Y - 16 < plot_area.Top)
                {
                    Point ps1 = new Point(point_end_.X - 70, point_end_.Y), pe1 = new Point(point_end_.X, point_end_.Y + 16);
                    rect = new Rect(ps1, pe1);
                }
                // Assigned in both branches below and drawn after them, so the title always shares
                // the line's color.
                System.Windows.Media.FormattedText txt_1 = null;
                if (sel_index == 0)
                {
                    System.Windows.Media.Pen linethick_ = Factory.CreateFrozenPen(brush, ActualLineWidth);
                    drawingContext.DrawLine(Factory.CreateFrozenPen(brush, ActualLineWidth + 1), point_start, point_end_);
                    drawingContext.DrawRectangle(Theme.Brushes[Weldalio.UI.BrushKeys.Transparent], linethick_, rect);

                    System.Windows.Media.FormattedText txt_base = Theme.Fonts.MakeFormattedText("1.000(" + d_1.ToString("F2") + ")", brush, Constants.LabelFontSize);
                    ps = new Point(point_start.X + 2, point_end_.Y);
                    drawingContext.DrawText(txt_base, ps);
                    txt_1 = Theme.Fonts.MakeFormattedText("黄金分割线", brush, Constants.LabelFontSize);
                }
                else
                {
                    System.Windows.Media.Pen linethick_ = Factory.CreateFrozenPen(line_color, ActualLineWidth);
                    drawingContext.DrawLine(Factory.CreateFrozenPen(line_color, ActualLineWidth), point_start, point_end_);
                    drawingContext.DrawRectangle(Theme.Brushes[Weldalio.UI.BrushKeys.Transparent], linethick_, rect);

                    System.Windows.Media.FormattedText txt_base = Theme.Fonts.MakeFormattedText("1.000(" + d_1.ToString("F2") + ")", line_color, Constants.LabelFontSize);
                    ps = new Point(point_start.X + 2, point_end_.Y);
                    drawingContext.DrawText(txt_base, ps);
                    txt_1 = Theme.Fonts.MakeFormattedText("黄金分割线", line_color, Constants.LabelFontSize);
                }
                // The title text starts 65 pixels left of the right edge, inside the 70-pixel box,
                // and follows the same flip rule as the box.
                ps = new Point(point_end_.X - 65, point_end_.Y - 16 - 4);
                if (point_end_.Y - 16 < plot_area.Top)
                {
                    ps = new Point(point_end_.X - 65, point_end_.Y);
                }
                drawingContext.DrawText(txt_1, ps);
            }

            // The four intermediate levels share one pattern: highlighted, they use the object
            // color and a solid pen one pixel wider; otherwise they use the dotted theme pen.
            if (point_0809.X >= 0 && point_0809.Y >= 0)
            {
                Point point_start = new Point(plot_area.Left, point_0809.Y);
                Point point_end_ = new Point(plot_area.Right, point_0809.Y);
                Point ps = new Point(point_start.X + 2, point_end_.Y);

                if (sel_index == 1)
                {
                    drawingContext.DrawLine(Factory.CreateFrozenPen(brush, ActualLineWidth + 1), point_start, point_end_);
                    System.Windows.Media.FormattedText txt_base = Theme.Fonts.MakeFormattedText("0.809(" + d_0809.ToString("F2") + ")", brush, Constants.LabelFontSize);
                    drawingContext.DrawText(txt_base, ps);
                }
                else
                {
                    drawingContext.DrawLine(linethick, point_start, point_end_);
                    System.Windows.Media.FormattedText txt_base = Theme.Fonts.MakeFormattedText("0.809(" + d_0809.ToString("F2") + ")", line_color, Constants.LabelFontSize);
                    drawingContext.DrawText(txt_base, ps);
                }

            }

            if (point_0618.X >= 0 && point_0618.Y >= 0)
            {
                Point point_start = new Point(plot_area.Left, point_0618.Y);
                Point point_end_ = new Point(plot_area.Right, point_0618.Y);
                Point ps = new Point(point_start.X + 2, point_end_.Y);
                if (sel_index == 2)
                {
                    drawingContext.DrawLine(Factory.CreateFrozenPen(brush, ActualLineWidth + 1), point_start, point_end_);
                    System.Windows.Media.FormattedText txt_base = Theme.Fonts.MakeFormattedText("0.618(" + d_618.ToString("F2") + ")", brush, Constants.LabelFontSize);
                    drawingContext.DrawText(txt_base, ps);
                }
                else
                {
                    drawingContext.DrawLine(linethick, point_start, point_end_);
                    System.Windows.Media.FormattedText txt_base = Theme.Fonts.MakeFormattedText("0.618(" + d_618.ToString("F2") + ")", line_color, Constants.LabelFontSize);
                    drawingContext.DrawText(txt_base, ps);
                }
            }

            if (point_0500.X >= 0 && point_0500.Y >= 0)
            {
                Point point_start = new Point(plot_area.Left, point_0500.Y);
                Point point_end_ = new Point(plot_area.Right, point_0500.Y);
                Point ps = new Point(point_start.X + 2, point_end_.Y);
                if (sel_index == 3)
                {
                    drawingContext.DrawLine(Factory.CreateFrozenPen(brush, ActualLineWidth + 1), point_start, point_end_);
                    System.Windows.Media.FormattedText txt_base = Theme.Fonts.MakeFormattedText("0.500(" + d_500.ToString("F2") + ")", brush, Constants.LabelFontSize);
                    drawingContext.DrawText(txt_base, ps);
                }
                else
                {
                    drawingContext.DrawLine(linethick, point_start, point_end_);
                    System.Windows.Media.FormattedText txt_base = Theme.Fonts.MakeFormattedText("0.500(" + d_500.ToString("F2") + ")", line_color, Constants.LabelFontSize);
                    drawingContext.DrawText(txt_base, ps);
                }
            }

            if (point_0382.X >= 0 && point_0382.Y >= 0)
            {
                Point point_start = new Point(plot_area.Left, point_0382.Y);
                Point point_end_ = new Point(plot_area.Right, point_0382.Y);
                Point ps = new Point(point_start.X + 2, point_end_.Y);

                if (sel_index == 4)
                {
                    drawingContext.DrawLine(Factory.CreateFrozenPen(brush, ActualLineWidth + 1), point_start, point_end_);
                    System.Windows.Media.FormattedText txt_base = Theme.Fonts.MakeFormattedText("0.382(" + d_382.ToString("F2") + ")", brush, Constants.LabelFontSize);
                    drawingContext.DrawText(txt_base, ps);
                }
                else
                {
                    drawingContext.DrawLine(linethick, point_start, point_end_);
                    System.Windows.Media.FormattedText txt_base = Theme.Fonts.MakeFormattedText("0.382(" + d_382.ToString("F2") + ")", line_color, Constants.LabelFontSize);
                    drawingContext.DrawText(txt_base, ps);
                }

            }

            if (point_0191.X >= 0 && point_0191.Y >= 0)
            {
                Point point_start = new Point(plot_area.Left, point_0191.Y);
                Point point_end_ = new Point(plot_area.Right, point_0191.Y);
                Point ps = new Point(point_start.X + 2, point_end_.Y);
                if (sel_index == 5)
                {
                    drawingContext.DrawLine(Factory.CreateFrozenPen(brush, ActualLineWidth + 1), point_start, point_end_);
                    System.Windows.Media.FormattedText txt_base = Theme.Fonts.MakeFormattedText("0.191(" + d_191.ToString("F2") + ")", brush, Constants.LabelFontSize);
                    drawingContext.DrawText(txt_base, ps);
                }
                else
                {
                    drawingContext.DrawLine(linethick, point_start, point_end_);
                    System.Windows.Media.FormattedText txt_base = Theme.Fonts.MakeFormattedText("0.191(" + d_191.ToString("F2") + ")", line_color, Constants.LabelFontSize);
                    drawingContext.DrawText(txt_base, ps);
                }
            }
            // Runs the base drawing after the levels, so whatever it paints goes on top of them.
            base.Draw(drawingContext);
        }

        /// <summary>
        /// 鼠标判断此线段和底层的交叉情况  
        /// </summary>
        public override bool Contains(System.Windows.Point point, bool show_tip = false)
        {
            // before_contains can reject the point before any line geometry is built.
            if (!before_contains(point))
                return false;
            // Hit lines are rebuilt on every call from the current plot edges and stored Y values,
            // so they follow chart resizes without extra state.
            Rect rect = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            Point point_start = new Point(rect.Left, point_base.Y);
            Point point_end_ = new Point(rect.Right, point_base.Y);

            Point point_start_1 = new Point(rect.Left, point_1.Y);
            Point point_end_1 = new Point(rect.Right, point_1.Y);

            Point point_start_2 = new Point(rect.Left, point_0809.Y);
            Point point_end_2 = new Point(rect.Right, point_0809.Y);

            Point point_start_3 = new Point(rect.Left, point_0618.Y);
            Point point_end_3 = new Point(rect.Right, point_0618.Y);

            Point point_start_4 = new Point(rect.Left, point_0500.Y);
            Point point_end_4 = new Point(rect.Right, point_0500.Y);

            Point point_start_5 = new Point(rect.Left, point_0382.Y);
            Point point_end_5 = new Point(rect.Right, point_0382.Y);

            Point point_start_6 = new Point(rect.Left, point_0191.Y);
            Point point_end_6 = new Point(rect.Right, point_0191.Y);

            LineGeometry lineGeometry = new LineGeometry(point_start, point_end_);
            LineGeometry lineGeometry1 = new LineGeometry(point_start_1, point_end_1);
            LineGeometry lineGeometry2 = new LineGeometry(point_start_2, point_end_2);
            LineGeometry lineGeometry3 = new LineGeometry(point_start_3, point_end_3);
            LineGeometry lineGeometry4 = new LineGeometry(point_start_4, point_end_4);
            LineGeometry lineGeometry5 = new LineGeometry(point_start_5, point_end_5);
            LineGeometry lineGeometry6 = new LineGeometry(point_start_6, point_end_6);

            // Each line counts as hit when the point lies within a stroke of LineHitTestWidth
            // around it; the Y of a hidden level is still tested.
            var hit_0 = lineGeometry.StrokeContains(Weldalio.UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth), point);
            var hit_1 = lineGeometry1.StrokeContains(Weldalio.UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth), point);
            var hit_2 = lineGeometry2.StrokeContains(Weldalio.UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth), point);
            var hit_3 = lineGeometry3.StrokeContains(Weldalio.UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth), point);
            var hit_4 = lineGeometry4.StrokeContains(Weldalio.UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth), point);
            var hit_5 = lineGeometry5.StrokeContains(Weldalio.UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth), point);
            var hit_6 = lineGeometry6.StrokeContains(Weldalio.UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth), point);

            // With show_tip, the first hit in order base, 1.000, 0.809, 0.618, 0.500, 0.382, 0.191
            // wins, becomes the highlighted line, and gets a price tip.
            if (show_tip)
            {
                //显示提示信息
                var cur_line_tip_info = 0.0;
                Rect rect_position;
                if (hit_0)
                {
                    // The tip shows the price under the line's Y on the current scale, not the
                    // stored d_ value; its anchor rectangle is the full plot width and 10 pixels
                    // tall, centered on the line.
                    cur_line_tip_info = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_base.Y);
                    rect_position = new Rect(point_start.X, point_base.Y - 5 , rect.Width , 10);
                    sel_index = 6;
                    RefreshDrawing();
                }
                else if (hit_1)
                {
                    cur_line_tip_info = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_1.Y);
                    rect_position = new Rect(point_start.X, point_1.Y - 5, rect.Width, 10);
                    sel_index = 0;
                    RefreshDrawing();
                }
                else if (hit_2)
                {
                    cur_line_tip_info = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_0809.Y);
                    rect_position = new Rect(point_start_2.X, point_0809.Y - 5, rect.Width, 10);
                    sel_index = 1;
                    RefreshDrawing();
                }
                else if (hit_3)
                {
                    cur_line_tip_info = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_0618.Y);
                    rect_position = new Rect(point_start.X, point_0618.Y - 5, rect.Width, 10);
                    sel_index = 2;
                    RefreshDrawing();
                }
                else if (hit_4)
                {
                    cur_line_tip_info = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_0500.Y);
                    rect_position = new Rect(point_start.X, point_0500.Y - 5, rect.Width, 10);
                    sel_index = 3;
                    RefreshDrawing();
                }
                else if (hit_5)
                {
                    cur_line_tip_info = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_0382.Y);
                    rect_position = new Rect(point_start.X, point_0382.Y - 5, rect.Width, 10);
                    sel_index = 4;
                    RefreshDrawing();
                }
                else if (hit_6)
                {
                    cur_line_tip_info = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_0191.Y);
                    rect_position = new Rect(point_start.X, point_0191.Y - 5, rect.Width, 10);
                    sel_index = 5;
                    RefreshDrawing();
                }
                else
                {
                    // On a miss an existing highlight is cleared and redrawn once; the early
                    // return skips the tip.
                    if (sel_index >= 0) {
                        sel_index = -1;
                        RefreshDrawing();
                    }
                    return false;
                }
                drawline_instance.get_instance()._Widget.show_tip_delay("价格", new double[] { cur_line_tip_info }, rect_position, false, true);
            }
            // Without show_tip this only reports whether any of the seven lines was hit, leaving
            // sel_index unchanged.
            return hit_0 | hit_1 | hit_2 | hit_3 | hit_4 | hit_5 | hit_6;
        }


        public override PropertiesGraphicsBase CreateSerializedObject()
        {
            // Serialization is delegated to the matching properties type built from this object.
            return new PropertiesGraphicsGoldenAnalysis(this);
        }

        /// <summary>
        /// Only the base and 1.000 points act as handles; the five intermediate levels cannot be
        /// grabbed on their own.
        /// </summary>
        public override int HandleCount
        {
            get
            {
                return 2;
            }
        }

        /// <summary>
        /// Handle 1 is the base point; any other number, including 2, returns the 1.000 point.
        /// </summary>
        public override Point GetHandle(int handleNumber)
        {
            if (handleNumber == 1)
            {
                return point_base;
            }
            else
            {
                return point_1;
            }
        }

        /// <summary>
        /// Opens a tip with all seven prices ordered from 1.000 down to base, using the type given
        /// by the caller.
        /// </summary>
        public void show_tip_not_hide(string type)
        {
            double[] price_and_y_value_1 = new double[] { d_1, d_0809, d_618, d_500, d_382, d_191, d_base };
            drawline_instance.get_instance()._Widget.show_tip_delay(type, price_and_y_value_1, new Rect(-1, -1, 0, 0), false, true);
        }
        // 判断返回值用来判定 底层如何做鼠标按钮按下的反应
        public override int MakeHitTest(Point point)
        {
            // Clears the highlight first when the point is on a line; the Contains(point, true)
            // call at the end sets it again for the line actually under the mouse.
            if (sel_index >= 0 && Contains(point))
            {
                sel_index = -1;
                RefreshDrawing();
            }
            // Rebuilds the title hit box on the 1.000 line: 70 pixels wide and 16 tall,
            // right-aligned to the plot edge, above the line unless that would cross the plot top.
            Rect rect = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            Point p_1 = new Point(rect.Right, point_1.Y);

            Point text_pos = new Point(p_1.X - 70, p_1.Y - 16);
            if (text_pos.Y < rect.Top) {
                text_pos = new Point(p_1.X - 70, p_1.Y + 16);
            }
               
            // Rect built from two points normalizes the corners, so the flipped case still gives a
            // 70 by 16 box below the line.
            Rect rect_1 = new Rect(text_pos, p_1);
            if (rect_1.Top >= 0 && rect_1.Bottom >= 0 && rect_1.Contains(point))//判断鼠标是否在[黄金分割线（1.000(x.xx)]H文字上
            {
                // The title tip opens only when no tip popup exists or the current one is closed
                // or hidden, so hovering does not reopen a tip already showing.
                if ((drawline_instance.get_instance()._Widget.line_tip_popup == null || !drawline_instance.get_instance()._Widget.line_tip_popup.IsOpen || !drawline_instance.get_instance()._Widget.line_tip_popup.IsVisible))
                {
                    sel_index = 0;
                    RefreshDrawing();
                    double[] price_and_y_value_1 = new double[] { d_1, d_0809, d_618, d_500, d_382, d_191, d_base };
                    drawline_instance.get_instance()._Widget.show_tip_delay("黄金分割线", price_and_y_value_1, rect_1, is_user_changed_drawline, true);
                }

                // Returns 3 for the title box, a value set apart from the handle numbers 1 and 2,
                // from 0 for a line hit and from -1 for a miss.
                return 3;
            }
            else if (IsSelected)
            {
                // Handles are checked only while the object is selected; the first handle
                // rectangle holding the point gives its number.
                for (int i = 1; i <= HandleCount; i++)
                {
                    if (this.GetHandleRectangle(i).Contains(point))
                    {
                        return i;
                    }
                }
            }
            // Falls back to a line hit, with a tip, as 0; -1 means nothing was hit.
            return Contains(point, true) ? 0 : -1;
        }

        /// <summary>
        /// Only the base and 1.000 lines are tested, each widened by the hit-test pen; the
        /// rectangle intersects when either widened line overlaps it.
        /// </summary>
        public override bool IntersectsWith(Rect rectangle)
        {
            RectangleGeometry rectangleGeometry = new RectangleGeometry(rectangle);
            Rect rect = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            Point point_begin = new Point(rect.Left, point_base.Y);
            Point point_end = new Point(rect.Right, point_base.Y);
            LineGeometry lineGeometry = new LineGeometry(point_begin, point_end);
            PathGeometry pathGeometry = lineGeometry.GetWidenedPathGeometry(Weldalio.UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth));
            PathGeometry pathGeometry2 = Geometry.Combine(rectangleGeometry, pathGeometry, GeometryCombineMode.Intersect, null);

            Point point_begin_1 = new Point(rect.Left, point_1.Y);
            Point point_end_1 = new Point(rect.Right, point_1.Y);
            LineGeometry lineGeometry1 = new LineGeometry(point_begin_1, point_end_1);
            PathGeometry pathGeometry1 = lineGeometry1.GetWidenedPathGeometry(Weldalio.UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth));
            PathGeometry pathGeometry3 = Geometry.Combine(rectangleGeometry, pathGeometry1, GeometryCombineMode.Intersect, null);
            return !pathGeometry2.IsEmpty() || !pathGeometry3.IsEmpty();
        }

        /// <summary>
        /// Both handles show the same diagonal cursor; any other number gets the default cursor.
        /// </summary>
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

        /// <summary>
        /// Dragging a handle translates the whole study rather than reshaping it: the delta that
        /// brings the grabbed point to the mouse is applied to every point through Move.
        /// </summary>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            if (handleNumber == 1)
            {

                double deltaX = point.X - this.point_base.X;
                double deltaY = point.Y - this.point_base.Y;
                this.Move(deltaX, deltaY);
            }
            else
            {
                double deltaX = point.X - this.point_1.X;
                double deltaY = point.Y - this.point_1.Y;
                this.Move(deltaX, deltaY);
            }
        }
        /// <summary>
        /// Moves all seven points by one delta, or none at all when any guard fails, so the level
        /// spacing in pixels never changes.
        /// </summary>
        public override void Move(double deltaX, double deltaY)
        {
            Rect rect = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            // A negative endpoint Y marks an undrawn object, which cannot be moved.
            if (point_1.Y < 0 || point_base.Y < 0)
            {
                return;
            }

            // Both endpoints must stay between the chart's first and last X positions after the
            // move.
            var doubleleft = drawline_instance.get_instance().get_first_x();
            if (point_1.X + deltaX < doubleleft || point_base.X + deltaX < doubleleft)
            {
                return;
            }
            var doubleright = drawline_instance.get_instance().get_last_x();
            if (point_1.X + deltaX > doubleright || point_base.X + deltaX > doubleright)
            {
                return;
            }

            // Both endpoints must stay vertically inside the plot. Example: plot 0 to 400,
            // point_1.Y 50 and deltaY -60 give -10, above the top, so the move is dropped.
            if (point_1.Y + deltaY < rect.Top || point_base.Y + deltaY < rect.Top)
            {
                return;
            }
            else if (point_1.Y + deltaY > rect.Bottom || point_base.Y + deltaY > rect.Bottom)
            {
                return;
            }

            this.point_1.X += deltaX;
            this.point_1.Y += deltaY;

            this.point_0809.X += deltaX;
            this.point_0809.Y += deltaY;

            this.point_0618.X += deltaX;
            this.point_0618.Y += deltaY;

            this.point_0500.X += deltaX;
            this.point_0500.Y += deltaY;

            this.point_0382.X += deltaX;
            this.point_0382.Y += deltaY;

            this.point_0191.X += deltaX;
            this.point_0191.Y += deltaY;

            this.point_base.X += deltaX;
            this.point_base.Y += deltaY;

            // Prices are re-read from the new Y values, so the labels show the prices at the moved
            // position rather than the ratios of the old gap.
            d_1 = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_1.Y);
            d_0809 = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_0809.Y);
            d_618 = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_0618.Y);
            d_500 = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_0500.Y);
            d_382 = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_0382.Y);
            d_191 = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_0191.Y);
            d_base = drawline_instance.get_instance()._Widget.get_y_price_from_point(point_base.Y);

            // Marks the lines as user-edited, redraws, flags the line set as changed and saves all
            // lines for the current security and period to XML on every accepted move.
            this.is_user_changed_drawline = true;
            this.RefreshDrawing();
            drawline_instance.get_instance()._is_add_drawline = true;
            drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());
        }
    }
}
