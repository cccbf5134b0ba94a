/*
 * Draws a crosshair overlay on top of a ChartCanvas and turns mouse positions into line positions,
 * label text and data indexes. The mask is a transparent canvas that does not take hit tests, so
 * mouse input reaches the chart underneath. It holds a horizontal line, a vertical line and three
 * value labels: one for time at the bottom and one for value at each side. The move methods clamp
 * these to the plot area and fill them from report_data objects, which the request methods build
 * from axis conversions. main_grid_plot_canvas must be assigned before any move, hit-test or
 * report method runs, because they read it without a null check. Separate paths shade a selected
 * range (move_cross_y, set up by set_cross_line_style), track markers and a tooltip over polyline
 * series in the strength, money-effect and offshore-funds modes, and snap the cursor to the
 * nearest candle price.
 */
using Weldalio.Core;
using Weldalio.DataModel;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Brushes = System.Windows.Media.Brushes;

namespace Weldalio.Widgets
{
    // 十字线遮罩
    public class chart_grid_mask : Canvas
    {
        private static readonly DoubleCollection cross_line_dashes = new DoubleCollection() { 4, 2 };

        /// <summary>
        /// The labels are sized from the chart's default plot margins, so a value label fills the
        /// axis gutter next to or below the plot. The candle-specific width is used only to centre
        /// the bottom label on the vertical line.
        /// </summary>
        private static readonly double slider_width = ChartCanvas.default_plot_margin_x;
        private static readonly double k_slider_width = ChartCanvas.default_k_plot_margin_x;


        /// <summary>
        /// The label height is also the vertical clamp unit: labels are kept at least this far
        /// above the bottom edge and are centred on the horizontal line by half of it.
        /// </summary>
        private static readonly double slider_height = ChartCanvas.default_plot_margin_y;

        /// <summary>
        /// 在主图鼠标滑动是否显示十字线
        /// </summary>
        public bool is_show_cross_line = false;

        /// <summary>
        /// Builds one value label. Its border, text and background colours come from theme brush
        /// keys instead of fixed brushes. The alignment argument decides which edge the text hugs,
        /// which differs for the left and right labels.
        /// </summary>
        private static TextLabel make_slider(TextAlignment style)
        {
            TextLabel slider = new TextLabel
            {
                FontSize = Constants.LabelFontSize,
                Width = slider_width,
                Height = slider_height,
                TextAlignment = style,
                BorderThickness = new Thickness(1),
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                TextPadding = new Thickness(2, 0, 2, 0)
            };

            slider.SetBorderBrushKey(BrushKeys.L2);
            slider.SetForegroundKey(BrushKeys.C2);
            slider.SetBackgroundKey(BrushKeys.T2);

            return slider;
        }

        /// <summary>
        /// Sets the stroke through SetResourceReference, so the line follows a later change of the
        /// Gray7 resource. A value assigned directly to Stroke afterwards replaces this reference.
        /// </summary>
        private static Line make_cross_line()
        {
            Line cross_line = new Line();
            cross_line.StrokeThickness = 1;
            cross_line.SetResourceReference(Shape.StrokeProperty, BrushKeys.Gray7);
            return cross_line;
        }

        /// <summary>
        /// Stays null until set_cross_line_style creates it. When it exists, move_cross_y draws it
        /// at the start of a selected range and moves the main vertical line up to match it.
        /// </summary>
        public Line cross_line_y1;

        /// <summary>
        /// Label for the start of a selected range. It is created hidden by set_cross_line_style,
        /// and move_cross_y positions it only when it is non-null.
        /// </summary>
        public Label slider_x1;

        /// <summary>
        /// The three marker ellipses are created lazily by move_strength_slider. Their fill colour
        /// depends on the cross-line type at the moment they are created, and it is not changed
        /// afterwards.
        /// </summary>
        private Ellipse m_rise_ellipse;

        private Ellipse m_fall_ellipse;

        private Ellipse m_white_ellipse;

        /// <summary>
        /// Shaded band between the start and end of a range selection. It is created on first use
        /// by move_cross_y or set_cross_line_style and drawn at z-index 6000, above the markers at
        /// 5000.
        /// </summary>
        private Rectangle m_mutil_period_rectangle;

        /// <summary>
        /// cross_line_x is the horizontal line (Y1 equals Y2) and cross_line_y is the vertical line
        /// (X1 equals X2). The names follow the axis the line moves along, not its direction.
        /// </summary>
        private Line cross_line_x = make_cross_line();
        private Line cross_line_y = make_cross_line();

        /// <summary>
        /// slider_x is the bottom time label centred on the vertical line, slider_y sits at the
        /// left edge and slider_ya at the right edge. The side labels share the same text and
        /// vertical position.
        /// </summary>
        public TextLabel slider_x = make_slider(TextAlignment.Center);
        public TextLabel slider_y = make_slider(TextAlignment.Right);
        public TextLabel slider_ya = make_slider(TextAlignment.Left);

        /// <summary>
        /// Space kept clear at the top: the vertical line starts at this y, the top bound in
        /// is_out_of_dy includes it, and the range band is shifted down by it.
        /// </summary>
        public readonly double top_panel_height = 21;

        public chart_func_canvas link_canvas = new chart_func_canvas();      // 联动周期

        private ChartCanvas _main_grid_plot_canvas;
        /// <summary>
        /// The setter reads value.axis_x at once, so assigning null throws. It resizes the
        /// right-hand label to the plot margin plus 2 for both chart families.
        /// </summary>
        public ChartCanvas main_grid_plot_canvas
        {
            get => _main_grid_plot_canvas;
            set
            {
                _main_grid_plot_canvas = value;
                if (_main_grid_plot_canvas.axis_x.family == chart_family.candle)
                {
                    slider_ya.Width = ChartCanvas.default_plot_margin_x + 2;
                }
                else
                {
                    slider_ya.Width = slider_width + 2;
                }
            }
        }

        /// <summary>
        /// Chooses how mouse moves are handled. normal draws the crosshair; invest and hide hide
        /// it; money_effect, strength and offshore_funds use the marker-and-tooltip path and wider
        /// hit bounds.
        /// </summary>
        private cross_line_type _cross_line_type;

        /// <summary>
        /// Position recorded while the mask had zero width or height; -1 means nothing is pending.
        /// The SizeChanged handler replays it once layout gives the mask a size.
        /// </summary>
        private double last_mouse_x = -1;
        private double last_mouse_y = -1;
        public chart_grid_mask()
        {
            // Labels are parked at x = -200, off the visible area, so nothing shows at the origin
            // before the first real move places them.
            Canvas.SetLeft(slider_x, -200);
            Canvas.SetLeft(slider_y, -200);
            Canvas.SetLeft(slider_ya, -200);

            Children.Add(cross_line_x);
            Children.Add(cross_line_y);

            Children.Add(slider_x);
            Children.Add(slider_y);
            Children.Add(slider_ya);

            hide_sliders();

            crossline_type = cross_line_type.normal;

            Background = Brushes.Transparent;

            // With hit testing off, clicks and mouse moves pass through the overlay to the chart
            // canvas underneath.
            IsHitTestVisible = false;

            // The Tag starts as a boxed DateTime so that the unboxing cast in the SizeChanged
            // handler does not fail before any report has set it.
            slider_x.Tag = default(DateTime);
            // Replays a position that arrived before layout. The bounds checks record the
            // coordinates when width or height is 0; once a size exists, the crosshair is moved
            // there with the normal family offset.
            SizeChanged += (sender, e) =>
            {
                if (is_show_cross_line)
                {
                    if (last_mouse_x >= 0 && last_mouse_y >= 0)
                    {

                        move_cross_and_star_location(last_mouse_x, last_mouse_y, chart_family.normal);
                        // The markers are cleared after the replay so that a later resize does not
                        // move the crosshair back to the old position.
                        last_mouse_y = -1;
                        last_mouse_x = -1;
                        // Rebuilds a report from the texts the labels already show and applies it
                        // again. This keeps the labels consistent after the replayed move.
                        DateTime dt = (DateTime)slider_x.Tag;
                        report_data rd = new report_data(slider_x.Text, slider_y.Text, slider_ya.Text, dt);
                        rd.apply(this);
                    }
                }
            };

        }

        public cross_line_type crossline_type
        {
            get => _cross_line_type;
            set
            {
                _cross_line_type = value;
            }
        }

        public void show_all()
        {
            show_sliders();
            show_crosses();
        }

        public void hide_all()
        {
            hide_sliders();
            hide_crosses();
        }

        void show_crosses()
        {
            cross_line_y.Visibility = Visibility.Visible;
            cross_line_x.Visibility = Visibility.Visible;
        }

        public void hide_crosses()
        {

            cross_line_y.Visibility = Visibility.Collapsed;
            cross_line_x.Visibility = Visibility.Collapsed;
        }

        void show_sliders()
        {
            this.slider_x.Visibility = Visibility.Visible;
            this.slider_y.Visibility = Visibility.Visible;
            this.slider_ya.Visibility = Visibility.Visible;
        }

        void hide_sliders()
        {
            this.slider_x.Visibility = Visibility.Collapsed;
            this.slider_y.Visibility = Visibility.Collapsed;
            this.slider_ya.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Adds back the 0.5 that the move methods subtract when placing the horizontal line,
        /// giving the position before that half-pixel shift.
        /// </summary>
        public double mouse_y_value
        {
            get
            {
                return cross_line_x.Y1 + 0.5;
            }
        }

        /// <summary>
        /// For trend charts the vertical line is placed without an offset, so its X1 is returned
        /// unchanged. For other families 0.5 is added, which undoes the -0.5 used for candle
        /// placement.
        /// </summary>
        public double mouse_x_value
        {
            get
            {
                if (_main_grid_plot_canvas.axis_x.family == chart_family.trend)
                {
                    return cross_line_y.X1;
                }
                else
                {
                    return cross_line_y.X1 + 0.5;
                }

            }
        }

        /// <summary>
        /// Moves only the horizontal line and the side labels to a new y. The vertical line keeps
        /// its x, and the bottom label is placed again from that existing line, so a full move must
        /// have placed it first.
        /// </summary>
        public void move_cross_x_by_position(double offset_y)
        {
            double y = Misc.fix_position_value(offset_y) - 0.5;

            // The show then the out-of-range hide run in this order, so an out-of-range y wins
            // even when crosshairs are enabled. Coordinates are still updated while hidden.
            if (is_show_cross_line)
            {
                show_all();
            }

            if (is_out_of_dy(y))
            {
                hide_all();
            }

            if (_cross_line_type == cross_line_type.normal)
            {
                cross_line_x.X1 = 0;
                cross_line_x.Y1 = y;
                cross_line_x.X2 = ActualWidth;
                cross_line_x.Y2 = y;

                // Centres the bottom label on the vertical line. Candle charts use the
                // candle-specific width so the label matches the gutter width used there.
                if (_main_grid_plot_canvas.axis_x.family == chart_family.candle)
                {
                    Canvas.SetLeft(slider_x, cross_line_y.X1 - (k_slider_width / 2));
                }
                else
                {
                    Canvas.SetLeft(slider_x, cross_line_y.X1 - (slider_width / 2));
                }


                // The bottom label's lower edge lines up with the lower end of the vertical line.
                Canvas.SetTop(slider_x, cross_line_y.Y2 - slider_height);


                // Centres the side labels on the horizontal line. The top limit is 10 for the
                // none, candle and tick info-bar layouts and 0 for the others; the bottom limit
                // keeps the label above the plot's bottom margin.
                double fix_y = cross_line_x.Y1 - (slider_height / 2);

                int fix_i = 0;
                double fix_bottom = _main_grid_plot_canvas.plot_margin_y;
                if (_main_grid_plot_canvas.info_mine_bar_layout_type == InfoMineBarLayoutType.none ||
                    _main_grid_plot_canvas.info_mine_bar_layout_type == InfoMineBarLayoutType.candle ||
                    _main_grid_plot_canvas.info_mine_bar_layout_type == InfoMineBarLayoutType.tick)
                {
                    fix_i = 10;
                }

                // Example: slider height 20 and fix_i 10; a line at y=15 gives fix_y=5, which is
                // under the limit and becomes 10.
                if (fix_y < fix_i)
                {
                    fix_y = fix_i;
                }
                else if (fix_y > (this.ActualHeight - slider_height - fix_bottom))
                {
                    // Example: height 400, label height 20 and bottom margin 20 give a limit of
                    // 360. A line at y = 390 gives fix_y = 380, which is lowered to 360.
                    fix_y = (this.ActualHeight - slider_height - fix_bottom);
                }

                Canvas.SetLeft(slider_y, 0);
                Canvas.SetTop(slider_y, fix_y);

                // The right label sits slider_width + 2 in from the line's right end, which is the
                // mask's full width here.
                Canvas.SetLeft(slider_ya, cross_line_x.X2 - slider_width - 2);
                Canvas.SetTop(slider_ya, fix_y);
            }
            else if (_cross_line_type == cross_line_type.invest
                || _cross_line_type == cross_line_type.hide)
            {
                // In the invest and hide modes the lines keep their old coordinates and are only
                // hidden.
                hide_all();
            }


        }

        // 通过鼠标位置，移动鼠标所在点的十字星
        public void move_cross_and_star_location(double mouse_x, double mouse_y, chart_family family, bool is_need_hide_corss = true)
        {
            // Shifts x by half a pixel depending on the family: trend is left as fixed, normal and
            // data get +0.5 and the others get -0.5. y always gets -0.5, which mouse_y_value later
            // reverses.
            if (family == chart_family.trend)
            {
                mouse_x = Misc.fix_position_value(mouse_x);
            }
            else if (family == chart_family.normal || family == chart_family.data)
            {
                mouse_x = Misc.fix_position_value(mouse_x) + 0.5;
            }
            else
            {
                mouse_x = Misc.fix_position_value(mouse_x) - 0.5;
            }

            mouse_y = Misc.fix_position_value(mouse_y) - 0.5;
            double cross_line_width = ActualWidth;
            double cross_line_height = ActualHeight;

            // When hiding is not requested, the lines span the parent's size instead of the
            // mask's. This needs the parent to be a Panel, or the cast returns null and the access
            // throws.
            if (is_need_hide_corss == true)
            {
                cross_line_width = ActualWidth;
                cross_line_height = ActualHeight;
            }
            else
            {
                cross_line_width = ((this.Parent as Panel).ActualWidth);
                cross_line_height = (this.Parent as Panel).ActualHeight;
            }
            if (is_show_cross_line)
            {
                show_all();
            }

            // The non-short-circuit & evaluates the bounds checks even when hiding is off. As a
            // result, a zero-size mask still records the position for the SizeChanged replay.
            if ((is_out_of_dx(mouse_x) || is_out_of_dy(mouse_y)) & is_need_hide_corss)
            {
                hide_all();
            }

            // Only the normal type draws. The horizontal line spans the full width and the
            // vertical line runs from below the top panel to the full height.
            if (_cross_line_type == cross_line_type.normal)
            {
                cross_line_x.X1 = 0;
                cross_line_x.Y1 = mouse_y;
                cross_line_x.X2 = cross_line_width;
                cross_line_x.Y2 = mouse_y;

                cross_line_y.X1 = mouse_x;
                cross_line_y.Y1 = top_panel_height;
                cross_line_y.X2 = mouse_x;
                cross_line_y.Y2 = cross_line_height;

                if (_main_grid_plot_canvas.axis_x.family == chart_family.candle)
                {
                    Canvas.SetLeft(slider_x, cross_line_y.X1 - k_slider_width / 2);
                }
                else
                {
                    Canvas.SetLeft(slider_x, cross_line_y.X1 - (slider_width / 2));
                }
                // The label clamping below matches move_cross_x_by_position, except that the
                // bottom limit uses the chosen line height, which may be the parent's.
                Canvas.SetTop(slider_x, cross_line_y.Y2 - slider_height);


                double fix_y = cross_line_x.Y1 - (slider_height / 2);

                int fix_i = 0;
                double fix_bottom = _main_grid_plot_canvas.plot_margin_y;
                if (_main_grid_plot_canvas.info_mine_bar_layout_type == InfoMineBarLayoutType.none
                    || _main_grid_plot_canvas.info_mine_bar_layout_type == InfoMineBarLayoutType.candle
                    || _main_grid_plot_canvas.info_mine_bar_layout_type == InfoMineBarLayoutType.tick)
                {
                    fix_i = 10;
                }

                if (fix_y < fix_i)
                {
                    fix_y = fix_i;
                }
                else if (fix_y > (cross_line_height - slider_height - fix_bottom))
                {
                    // Example: parent height 500, label height 20 and bottom margin 20 cap the
                    // side labels at y = 460.
                    fix_y = (cross_line_height - slider_height - fix_bottom);
                }

                Canvas.SetLeft(slider_y, 0);
                Canvas.SetTop(slider_y, fix_y);

                Canvas.SetLeft(slider_ya, cross_line_x.X2 - slider_width - 2);
                Canvas.SetTop(slider_ya, fix_y);
            }
            else if (_cross_line_type == cross_line_type.invest
                || _cross_line_type == cross_line_type.hide)
            {
                hide_all();
            }

        }

        /// <summary>
        /// Shows a selected range from mouse_start to mouse_end, with the end marked by the main
        /// vertical line and the bottom label. If both values are at most 0, the range is cleared
        /// instead. When index is not -1, candle charts use it instead of the end position to
        /// choose the reported bar.
        /// </summary>
        public void move_cross_y(double mouse_start, double mouse_end, int index = -1)
        {
            if (mouse_start > 0 || mouse_end > 0)
            {
                // A start left of the plot area is moved to the plot's left edge.
                if (mouse_start < main_grid_plot_canvas.plot_area.Left)
                {
                    mouse_start = main_grid_plot_canvas.plot_area.Left;
                }
                // mouse_end = -1 extends the range to the last bar. It falls back to the plot's
                // right edge when no series has candle spacing.
                if (mouse_end == -1)
                {
                    mouse_end = main_grid_plot_canvas.plot_area.Right;
                    double width = 0;
                    double interval = 0;
                    bool is_k_series = false;
                    // The first series with a positive stick width and a non-negative interval
                    // provides the bar spacing.
                    foreach (BaseSeries series in main_grid_plot_canvas.serieses)
                    {
                        if (series.series_data != null && series.series_data.stick_width > 0
                            && series.series_data.stick_interval >= 0)
                        {
                            width = series.series_data.stick_width;
                            interval = series.series_data.stick_interval;
                            is_k_series = true;
                            break;
                        }
                    }
                    if (is_k_series)
                    {
                        // Centre of the last bar. Example: left 50, margin 3, 10 bars, width 6,
                        // interval 2 gives 50 + 3 + 9 × 8 + 3 = 128.
                        mouse_end = main_grid_plot_canvas.plot_area.Left
                        + main_grid_plot_canvas.default_margin_x
                        + (main_grid_plot_canvas.axis_x.get_count() - 1) * (width + interval) + width / 2;
                    }
                }

                this.Visibility = Visibility.Visible;
                cross_line_y.Visibility = Visibility.Visible;
                cross_line_x.Visibility = Visibility.Visible;

                // The end line is drawn one unit left of mouse_end.
                cross_line_y.X1 = mouse_end - 1;
                cross_line_y.Y1 = top_panel_height;
                cross_line_y.X2 = cross_line_y.X1;
                cross_line_y.Y2 = this.ActualHeight;

                // With a start line present, both lines are moved up by 21 and still keep the
                // mask's height minus 21 as their length.
                if (cross_line_y1 != null)
                {
                    cross_line_y.Y1 = -21;
                    cross_line_y.Y2 = (this.ActualHeight - 21);
                    cross_line_y1.Visibility = Visibility.Visible;
                    cross_line_y1.X1 = mouse_start;
                    cross_line_y1.Y1 = -21;
                    cross_line_y1.X2 = cross_line_y1.X1;
                    cross_line_y1.Y2 = ((this.ActualHeight) - 21);
                }

                report_data report_data1 = null;
                if (main_grid_plot_canvas.axis_x.family == chart_family.candle)
                {
                    //index 需要重新处理 之前是根据鼠标坐标处理出整数下标 现在如果存在下标就用下标
                    int x_index = index == -1 ? get_cur_mouse_x_index(mouse_end) : index;
                    // The end label's text comes from the bar at x_index on candle charts.
                    report_data1 = request_report_data_with_index(x_index, 0d);
                }
                else
                {
                    // Other families pass mouse_y 0. With the plot top at 0 this gives ratio_y 1,
                    // the top of the axis, though the y texts are filled only when the chart has
                    // no main series.
                    report_data1 = request_report_data(get_trend_mouse_x_index(mouse_end), 0);
                }

                if (report_data1 != null)
                {
                    report_data1.apply(this);
                }

                this.slider_x.Visibility = Visibility.Visible;
                this.slider_y.Visibility = Visibility.Visible;
                this.slider_ya.Visibility = Visibility.Visible;
                if (main_grid_plot_canvas.axis_x.family == chart_family.candle)
                {
                    Canvas.SetLeft(slider_x, mouse_end - k_slider_width / 2);
                }
                else
                {
                    Canvas.SetLeft(slider_x, mouse_end - (slider_width / 2));
                }
                Canvas.SetTop(slider_x, cross_line_y.Y2 - slider_height);

                // The start label sits at the plot's bottom edge, centred on mouse_start with the
                // standard label width. It gets its text through apply_slider_x1 instead of apply.
                if (slider_x1 != null)
                {
                    Canvas.SetLeft(slider_x1, mouse_start - (slider_width / 2));
                    Canvas.SetTop(slider_x1, main_grid_plot_canvas.plot_area.Bottom);
                    report_data report_data2 = null;
                    if (main_grid_plot_canvas.axis_x.family == chart_family.candle)
                    {
                        report_data2 = request_report_data_with_index(get_cur_mouse_x_index(mouse_start), 0d);
                    }
                    else
                    {
                        report_data2 = request_report_data(get_trend_mouse_x_index(mouse_start), 0);
                    }

                    if (report_data2 != null)
                    {
                        report_data2.apply_slider_x1(this);
                    }
                }

                // Created here if set_cross_line_style has not already made it. The fill is a
                // semi-transparent trend-line theme brush.
                if (m_mutil_period_rectangle == null)
                {
                    m_mutil_period_rectangle = new Rectangle()
                    {
                        Width = 0,
                    };
                    Canvas.SetTop(m_mutil_period_rectangle, main_grid_plot_canvas.plot_area.Top + top_panel_height);
                    // Height is the mask height minus two top panels and 9, and never negative.
                    // Example: 300 − 42 − 9 = 249.
                    m_mutil_period_rectangle.Height = ((this.ActualHeight - top_panel_height * 2 - 9) > 0) ? (this.ActualHeight - top_panel_height * 2 - 9) : 0;
                    m_mutil_period_rectangle.SetResourceReference(
                        Shape.FillProperty,
                        Weldalio.UI.Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.DataTrendLine, OpacityKeys.Opacity1));
                    this.Children.Add(m_mutil_period_rectangle);
                    Panel.SetZIndex(m_mutil_period_rectangle, 6000);
                }

                m_mutil_period_rectangle.Visibility = Visibility.Visible;
                Canvas.SetLeft(m_mutil_period_rectangle, mouse_start);
                // An end left of the start gives a zero-width band instead of a negative width.
                if (mouse_end - mouse_start >= 0)
                {
                    m_mutil_period_rectangle.Width = mouse_end - mouse_start;
                }
                else
                {
                    m_mutil_period_rectangle.Width = 0;
                }
                m_mutil_period_rectangle.Height = ((this.ActualHeight - top_panel_height * 2 - 9) > 0) ? (this.ActualHeight - top_panel_height * 2 - 9) : 0;
            }
            else
            {
                // When both arguments are -99, the vertical line and bottom label stay as they
                // are; any other non-positive pair hides them. The band is collapsed and set to
                // zero width in both cases.
                if (mouse_start != -99 || mouse_end != -99)
                {
                    cross_line_y.Visibility = Visibility.Collapsed;
                    this.slider_x.Visibility = Visibility.Collapsed;
                }

                if (m_mutil_period_rectangle != null)
                {
                    m_mutil_period_rectangle.Visibility = Visibility.Collapsed;
                    m_mutil_period_rectangle.Width = 0;
                }
            }
        }

        /// <summary>
        /// Moves the crosshair by a bar offset through the main series and returns that series'
        /// result. It returns 0 without moving when the mode is not normal or the main series has
        /// no data, and it hides everything in the first case.
        /// </summary>
        public int move_cross_and_star_with_offset(int offset_x, bool is_mouse_over, DateTime date_time)
        {
            if (_cross_line_type != cross_line_type.normal)
            {
                hide_all();
                return 0;
            }
            if (_main_grid_plot_canvas.main_series == null || _main_grid_plot_canvas.main_series.series_data == null)
            {
                return 0;
            }
            return _main_grid_plot_canvas.main_series.move_mouse_offset(offset_x, is_mouse_over, date_time);
        }



        // 判断指定坐标的点是否超出鼠标滑动区域
        // mouse_x：指定 X 坐标
        public bool is_out_of_dx(double mouse_x)
        {
            // Left bound for the default case: the fixed default plot margin, not the current plot
            // area.
            double plot_x = ChartCanvas.default_plot_margin_x;
            // The marker modes check against the plot area only, before the zero-width check, so
            // they never record a pending position.
            if (_cross_line_type == cross_line_type.money_effect
                || _cross_line_type == cross_line_type.strength
                || _cross_line_type == cross_line_type.offshore_funds)
            {
                return mouse_x < _main_grid_plot_canvas.plot_area.Left || mouse_x > _main_grid_plot_canvas.plot_area.Right;
            }

            // Before layout the width is 0, so the x is stored for replay and reported as inside.
            // This prevents a hide before the mask has a size.
            if (this.ActualWidth <= 0)
            {
                last_mouse_x = mouse_x;
                return false;
            }

            //3在首页可以移动到坐标轴上
            if (_main_grid_plot_canvas.axis_y_area.Width == 0)
            {
                // With no left y-axis the left bound is the plot's left edge. The right bound
                // excludes the right axis area in both branches.
                return mouse_x < _main_grid_plot_canvas.plot_area.Left
                    || mouse_x > (this.ActualWidth - _main_grid_plot_canvas.axis_ya_area.Width);
            }

            // Example: width 800 and right axis width 60 treat x above 740 as outside.
            return mouse_x < plot_x
                || mouse_x > (this.ActualWidth - _main_grid_plot_canvas.axis_ya_area.Width);
        }

        /// <summary>
        /// Reports whether y is above the top bound or below the bottom bound. The top bound is 9 +
        /// 21 − 1 = 29 for the none, candle and tick layouts and 20 for the others; the bottom
        /// bound is the height minus the default plot margin.
        /// </summary>
        bool is_out_of_dy(double mouse_y)
        {
            double plot_y = ChartCanvas.default_plot_margin_y;

            int fix_i = 0;
            if (_main_grid_plot_canvas.info_mine_bar_layout_type == InfoMineBarLayoutType.none
                || _main_grid_plot_canvas.info_mine_bar_layout_type == InfoMineBarLayoutType.candle
                || _main_grid_plot_canvas.info_mine_bar_layout_type == InfoMineBarLayoutType.tick)
            {
                fix_i = 9;
            }
            // A zero height stores y for the SizeChanged replay and reports it as inside, as
            // is_out_of_dx does for x.
            if (this.ActualHeight <= 0)
            {
                last_mouse_y = mouse_y;
                return false;
            }

            return mouse_y < (fix_i + top_panel_height - 1) ||
                mouse_y > (this.ActualHeight - plot_y);
        }


        // 更新主图滑块 sider
        // str_date_time：时间
        public void update_x_date_slider(string str_date_time)
        {
            // The label width grows by 9 per character, so a 10-character string gives 90. An
            // empty string gives width 0, and null throws.
            slider_x.Width = str_date_time.Length * 9;
            slider_x.Text = str_date_time;
        }

        /// <summary>
        /// Both side labels show the same value.
        /// </summary>
        public void update_y_date_slider(string value)
        {
            this.slider_y.Text = value;
            this.slider_ya.Text = value;
        }

        /// <summary>
        /// Used only in the strength, money-effect and offshore-funds modes; other modes ignore the
        /// call. It shows or hides the markers, tooltip and vertical line by position, then moves
        /// them.
        /// </summary>
        public void OnPanMianAnlalysisMouseMove(Point position)
        {
            if (_cross_line_type == cross_line_type.strength || _cross_line_type == cross_line_type.money_effect
                || cross_line_type.offshore_funds == _cross_line_type)
            {
                double mouse_x = position.X;
                double mouse_y = position.Y;

                // Fixed insets of 30 left, 16 right, 6 top and 19 bottom decide the active area.
                // Outside it the markers and tooltip are Hidden, the vertical line is Collapsed,
                // and nothing is moved.
                if (mouse_x < 30 || mouse_x > (this.ActualWidth - 16) ||
                       mouse_y < 6 || mouse_y > (this.ActualHeight - 19))
                {
                    if (m_rise_ellipse != null)
                    {
                        m_rise_ellipse.Visibility = Visibility.Hidden;
                    }
                    if (m_fall_ellipse != null)
                    {
                        m_fall_ellipse.Visibility = Visibility.Hidden;
                    }
                    if (m_white_ellipse != null)
                    {
                        m_white_ellipse.Visibility = Visibility.Hidden;
                    }

                    if (label_tip != null)
                    {
                        label_tip.Visibility = Visibility.Hidden;
                    }
                    cross_line_y.Visibility = Visibility.Collapsed;
                    return;
                }

                if (m_rise_ellipse != null)
                {
                    m_rise_ellipse.Visibility = Visibility.Visible;
                }
                if (m_fall_ellipse != null)
                {
                    m_fall_ellipse.Visibility = Visibility.Visible;
                }
                if (m_white_ellipse != null)
                {
                    m_white_ellipse.Visibility = Visibility.Visible;
                }

                if (label_tip != null)
                {
                    label_tip.Visibility = Visibility.Visible;
                }
                cross_line_y.Visibility = Visibility.Visible;
                // The markers are made visible first; move_strength_slider hides them again if it
                // finds no data point under the cursor.
                move_strength_slider(mouse_x, mouse_y);
            }
        }

        /// <summary>
        /// The text block and its Label are created together, so label_tip is non-null whenever
        /// pop_tip_textblock is.
        /// </summary>
        TextBlock pop_tip_textblock { get; set; }
        Label label_tip { get; set; }
        /// <summary>
        /// Moves the vertical line, the marker ellipses and the tooltip to the polyline points
        /// under mouse_x. It creates them on the first call, picks series by their order among the
        /// qualifying polylines, and fills the tooltip text by mode.
        /// </summary>
        private void move_strength_slider(double mouse_x, double mouse_y)
        {
            mouse_x = Misc.fix_position_value(mouse_x) - 0.5;

            // The rise marker's colour depends on the mode at creation: palette index 0 for money
            // effect, 4 for offshore funds, red otherwise.
            if (m_rise_ellipse == null)
            {
                m_rise_ellipse = new Ellipse()
                {
                    Width = 10,
                    Height = 10,
                    Stroke = Brushes.Black
                };
                if (_cross_line_type == cross_line_type.money_effect)
                {
                    m_rise_ellipse.Fill = Theme.Brushes[IndexedPalette.IndexToBrushKey(0)];
                }
                else if (_cross_line_type == cross_line_type.offshore_funds)
                {
                    m_rise_ellipse.Fill = Theme.Brushes[IndexedPalette.IndexToBrushKey(4)];
                }
                else
                {
                    m_rise_ellipse.Fill = Brushes.Red;
                }
                Children.Add(m_rise_ellipse);
                Panel.SetZIndex(m_rise_ellipse, 5000);
            }
            // The fall marker uses palette index 6 for offshore funds and green otherwise.
            if (m_fall_ellipse == null)
            {
                m_fall_ellipse = new Ellipse()
                {
                    Width = 10,
                    Height = 10,
                    Stroke = Brushes.Black
                };
                if (_cross_line_type == cross_line_type.offshore_funds)
                {
                    m_fall_ellipse.Fill = Theme.Brushes[IndexedPalette.IndexToBrushKey(6)];
                }
                else
                {
                    m_fall_ellipse.Fill = Brushes.Green;
                }
                Children.Add(m_fall_ellipse);
                Panel.SetZIndex(m_fall_ellipse, 5000);
            }
            if (m_white_ellipse == null)
            {
                m_white_ellipse = new Ellipse()
                {
                    Width = 10,
                    Height = 10,
                    Stroke = Brushes.Black
                };
                m_white_ellipse.SetResourceReference(Shape.FillProperty, BrushKeys.DataUnchanged);
                Children.Add(m_white_ellipse);
                Panel.SetZIndex(m_white_ellipse, 5000);
            }
            // The tooltip has a minimum width of 100 and theme-bound border and background. It is
            // added to the canvas once.
            if (pop_tip_textblock == null)
            {
                pop_tip_textblock = new TextBlock();
                pop_tip_textblock.SetFontSizeKey("FontSize.Smaller");
                label_tip = new Label()
                {
                    Padding = new Thickness(4),
                    MinWidth = 100,
                    Content = pop_tip_textblock
                };
                pop_tip_textblock.VerticalAlignment = VerticalAlignment.Center;
                pop_tip_textblock.HorizontalAlignment = HorizontalAlignment.Center;
                label_tip.BorderThickness = new Thickness(1);
                label_tip.SetBorderBrushKey(BrushKeys.L2);
                label_tip.SetBackgroundKey(BrushKeys.F1);
                Children.Add(label_tip);
            }

            double mouse_x_rito = 0;
            int count = 241;
            // Fraction of the plot width under the cursor, scaled by 241 points, or by 261 for
            // offshore funds. Example: left 40, width 480 and x 280 give 0.5, and (int)(0.5 × 241
            // + 0.5) = 121.
            mouse_x_rito = (mouse_x - _main_grid_plot_canvas.plot_area.Left) / _main_grid_plot_canvas.plot_area.Width;

            // Money effect uses only the rise marker; offshore funds uses rise and fall; strength
            // uses all three.
            if (_cross_line_type == cross_line_type.money_effect)
            {
                m_fall_ellipse.Visibility = Visibility.Hidden;
                m_white_ellipse.Visibility = Visibility.Hidden;
            }
            else if (_cross_line_type == cross_line_type.offshore_funds)
            {
                m_white_ellipse.Visibility = Visibility.Hidden;
                count = 261;
            }

            int index = 0;
            bool is_isnot_null = false;
            Point plot_topleft = _main_grid_plot_canvas.plot_area.TopLeft;
            double plot_width = _main_grid_plot_canvas.plot_area.Width;
            double plot_height = _main_grid_plot_canvas.plot_area.Height;
            double rising = double.NaN;
            double falling = double.NaN;
            double tied = double.NaN;
            DateTime time = new DateTime();
            // Only polyline series whose highest value is not at most 0 count toward index. index
            // grows for such a series even when the point is out of range, so the nth qualifying
            // series keeps its role.
            foreach (BaseSeries series in _main_grid_plot_canvas.serieses)
            {
                if (series == null || series.series_data == null)
                {
                    continue;
                }
                if ((series is polyline_series) && !((series.series_data as polyline_series_data).highest <= 0.0))
                {
                    polyline_series polyline_series = series as polyline_series;
                    List<polyline_point> points = (series.series_data as polyline_series_data).points;
                    // Rounds to the nearest point index. time is read before the range check, so
                    // it is set even when no point is used.
                    int show_index = (int)(mouse_x_rito * count + 0.5);
                    time = series.parent_canvas.axis_x.index_to_value(show_index);
                    if (show_index >= 0 && show_index < points.Count)
                    {
                        is_isnot_null = true;
                        double value = points[show_index].value;
                        Point series_point = (series as polyline_series).polyline_point_to_drawing_point(points[show_index], plot_topleft,
                           plot_width, plot_height, _main_grid_plot_canvas.plot_area.Top, _main_grid_plot_canvas.plot_area.Bottom);
                        // The first qualifying series sets the rise value and marker. In
                        // money-effect mode it also writes the tooltip.
                        if (index == 0)
                        {
                            rising = points[show_index].value;
                            Canvas.SetLeft(m_rise_ellipse, mouse_x - 5);
                            Canvas.SetTop(m_rise_ellipse, series_point.Y - 5);
                            if ((cross_line_type.money_effect == _cross_line_type))
                            {
                                double ratio = series.parent_canvas.axis_y.ratio_to_value(0.5);
                                // Change relative to the axis midpoint value. Example: midpoint 10
                                // and point 10.5 give 5.00%.
                                double persent = ((points[show_index].value - ratio) / ratio) * 100;

                                pop_tip_textblock.Text =
                                    time.ToString("HH:mm")
                                    + "\r\n均涨幅: " + persent.ToString("F2") + "%";
                            }
                        }
                        else if (index == 1)
                        {
                            falling = points[show_index].value;
                            // In offshore-funds mode the second series moves the fall marker and
                            // ends the loop. Otherwise it moves the white marker.
                            if ((cross_line_type.offshore_funds == _cross_line_type))
                            {
                                Canvas.SetLeft(m_fall_ellipse, mouse_x - 5);
                                Canvas.SetTop(m_fall_ellipse, series_point.Y - 5);
                                break;
                            }
                            Canvas.SetLeft(m_white_ellipse, mouse_x - 5);
                            Canvas.SetTop(m_white_ellipse, series_point.Y - 5);

                        }
                        else if (index == 2)
                        {
                            // The third series moves the fall marker, which is why strength mode
                            // shows the fall marker for this value.
                            tied = points[show_index].value;
                            Canvas.SetLeft(m_fall_ellipse, mouse_x - 5);
                            Canvas.SetTop(m_fall_ellipse, series_point.Y - 5);
                        }
                    }
                    index++;
                }
            }

            // The tooltip changes only when the needed values exist: rising for offshore funds,
            // all three for strength. Otherwise it keeps its previous text.
            if (cross_line_type.money_effect != _cross_line_type)
            {
                if (cross_line_type.offshore_funds == _cross_line_type && !double.IsNaN(rising))
                {
                    this.pop_tip_textblock.Text = time.ToString("HH:mm")
                        + "\r\n沪股通: " + rising.ToString() + "亿"
                        + "\r\n深股通: " + falling.ToString() + "亿";
                }
                else if (cross_line_type.strength == _cross_line_type && !double.IsNaN(rising) && !double.IsNaN(falling) && !double.IsNaN(tied))
                {
                    this.pop_tip_textblock.Text = time.ToString("HH:mm")
                        + "\r\n非一字涨停: " + falling.ToString()
                        + "\r\n涨停个数: " + rising.ToString()
                        + "\r\n跌停个数: " + tied.ToString();
                }
            }
            // The tooltip goes 5 to the left of the cursor and flips to the right if it would
            // start below 0. Example: x 60 and width 100 give −45, so it is placed at 65. Its size
            // is 0 until the first layout.
            double label_mouse_x = mouse_x - label_tip.ActualWidth - 5;
            if (label_mouse_x < 0)
            {
                label_mouse_x = mouse_x + 5;
            }
            Canvas.SetLeft(label_tip, label_mouse_x);
            // Vertically centred on the cursor, then kept within the chart canvas height.
            double label_mouse_y = mouse_y - label_tip.ActualHeight / 2;
            if (label_mouse_y < 0)
            {
                label_mouse_y = 0;
            }
            else if (label_mouse_y + label_tip.ActualHeight > _main_grid_plot_canvas.ActualHeight)
            {
                label_mouse_y = _main_grid_plot_canvas.ActualHeight - label_tip.ActualHeight;
            }
            Canvas.SetTop(label_tip, label_mouse_y);
            // Here the vertical line spans the plot area instead of starting below the top panel.
            cross_line_y.X1 = mouse_x;
            cross_line_y.Y1 = _main_grid_plot_canvas.plot_area.Top;
            cross_line_y.X2 = mouse_x;
            cross_line_y.Y2 = _main_grid_plot_canvas.plot_area.Bottom;

            // Without a point in range, the markers and tooltip are hidden but the vertical line
            // stays.
            if (!is_isnot_null)
            {
                m_fall_ellipse.Visibility = Visibility.Hidden;
                m_rise_ellipse.Visibility = Visibility.Hidden;
                m_white_ellipse.Visibility = Visibility.Hidden;
                label_tip.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Reports whether mouse_x falls on plotted data. Candle charts test the first series with
        /// bar spacing; normal charts compare the cursor fraction with the share of the axis that
        /// holds points. Other cases return true.
        /// </summary>
        public bool is_in_of_series(double mouse_x)
        {
            double width = 0;
            double interval = 0;
            foreach (BaseSeries series in _main_grid_plot_canvas.serieses)
            {
                if (_main_grid_plot_canvas.axis_x.family == chart_family.candle
                    && series.series_data != null
                    && series.series_data.stick_width > 0
                    && series.series_data.stick_interval >= 0)
                {
                    width = series.series_data.stick_width;
                    interval = series.series_data.stick_interval;
                    // Example: margin 3, axis width 50, width 6, interval 2 and x 77 give ceil(24
                    // / 8) − 1 = 2. A result at or beyond the bar count is outside.
                    int index_x = (int)Math.Ceiling(((mouse_x - _main_grid_plot_canvas.default_margin_x
                        - _main_grid_plot_canvas.axis_y_area.Width) / (width + interval))) - 1;
                    if (index_x < _main_grid_plot_canvas.axis_x.get_count())
                    {
                        break;
                    }
                    return false;
                }
                else if (_main_grid_plot_canvas.axis_x.family == chart_family.normal && series is polyline_series)
                {
                    // Fraction of the plot width after the axis and jihe areas. Example: 120
                    // points on a 240-slot axis give 0.5, so a cursor fraction of 0.6 is outside,
                    // with 0.001 of tolerance.
                    double scale = (mouse_x - _main_grid_plot_canvas.axis_y_area.Width - _main_grid_plot_canvas.jihe_area.Width) / _main_grid_plot_canvas.plot_area.Width;
                    if (series.series_data == null)
                    {
                        return false;
                    }
                    double scales = ((series.series_data as polyline_series_data).points.Count * 1.0 / _main_grid_plot_canvas.axis_x.get_count());

                    if (scale > scales + 0.001)
                    {
                        return false;
                    }
                    return true;
                }
            }

            return true;
        }



        // 根据鼠标对应的 X 坐标获取日期
        public DateTime get_date_by_mouse_x(double mouse_x)
        {
            // Converts x to a plot fraction past the jihe and left-axis widths, asks the axis for
            // that time, and removes the whole seconds. Example: 10:31:45 becomes 10:31:00.
            double value = (mouse_x - _main_grid_plot_canvas.jihe_area.Width - _main_grid_plot_canvas.axis_y_area.Width) / _main_grid_plot_canvas.plot_area.Width;

            var time = _main_grid_plot_canvas.axis_x.ratio_to_value(value);

            return (time.AddSeconds(-_main_grid_plot_canvas.axis_x.ratio_to_value(value).Second));
        }

        // 根据鼠标对应的 X 坐标获取趋势图 Index
        public int get_trend_mouse_x_index(double mouse_x)
        {
            if (_main_grid_plot_canvas == null)
            {
                return 0;
            }

            int index = 0;
            // Plot fraction times the number of axis scales, rounded to 4 decimals and then
            // truncated. Example: 0.5 × 241 = 120.5 gives 120. Negative results become 0; there is
            // no upper clamp, but the request methods clamp it.
            index =
                (int)Math.Round((mouse_x - _main_grid_plot_canvas.jihe_area.Width - _main_grid_plot_canvas.axis_y_area.Width)
                    / _main_grid_plot_canvas.plot_area.Width * _main_grid_plot_canvas.axis_x.get_scales().Count, 4);

            if (index <= 0)
            {
                index = 0;
            }
            return index;
        }


        // 根据鼠标对应的 X 坐标获取当前索引 Index
        public int get_cur_mouse_x_index(double mouse_x)
        {
            int index = 0;
            // Candle charts divide the distance from 2 past the plot's left edge by the bar pitch.
            // Example: left 50, pitch 8 and x 61 give ceil(9 / 8) − 1 = 1. Other families split
            // the width into count + 1 slots and round. Results can be negative or past the end.
            if (_main_grid_plot_canvas.axis_x.family == chart_family.candle)
            {
                double width = _main_grid_plot_canvas.axis_x.stick_width;
                double interval = _main_grid_plot_canvas.axis_x.stick_interval;
                index = (int)Math.Ceiling((mouse_x - _main_grid_plot_canvas.plot_area.Left - 2) / (width + interval)) - 1;
            }
            else
            {
                double scale = _main_grid_plot_canvas.plot_area.Width / (_main_grid_plot_canvas.axis_x.get_count() + 1);
                index = (int)((mouse_x - _main_grid_plot_canvas.plot_area.Left) / scale + 0.5);
            }

            return index;
        }

        // 根据索引获取当前实际位置的 X
        public double get_cur_mouse_x_by_index(int index_x, bool can_move_out_of_kline)
        {
            // Normal charts ask the first series with bar spacing for its crosshair drawing point,
            // and return -1 when none exists.
            if (_main_grid_plot_canvas.axis_x.family == chart_family.normal)
            {
                foreach (BaseSeries s in _main_grid_plot_canvas.serieses)
                {
                    if (s.series_data != null
                        && s.series_data.stick_width > 0
                        && s.series_data.stick_interval >= 0)
                    {
                        DateTime dt = s.parent_canvas.axis_x.index_to_value(index_x);
                        var pt = s.point_to_trend_crosee_line_drawing_point(index_x, 5, dt);
                        return pt.X;
                    }
                }
                return -1;
            }

            double width = 0;
            double interval = 0;
            bool is_k_series_data = false;
            foreach (BaseSeries s in _main_grid_plot_canvas.serieses)
            {
                if (s.series_data != null
                    && s.series_data.stick_width > 0
                    && s.series_data.stick_interval >= 0)
                {
                    width = s.series_data.stick_width;
                    interval = s.series_data.stick_interval;

                    var family = _main_grid_plot_canvas.axis_x.family;
                    var main_type_count = _main_grid_plot_canvas.axis_x.get_count();
                    // Unless moving past the bars is allowed, the index is capped at the last bar
                    // when bars exist.
                    if (!can_move_out_of_kline && main_type_count > 0 && index_x >= main_type_count)
                    {
                        index_x = main_type_count - 1;
                    }

                    is_k_series_data = true;
                    break;
                }
            }
            double index = 0;
            if (is_k_series_data)
            {
                // Example: index 3, width 6, interval 2 and left 50 give (int)(24 + 51) = 75, plus
                // ceil(3) = 3, plus 1, which is 79. The result is 0 when no series has bar
                // spacing.
                index = (int)(index_x * (width + interval) + _main_grid_plot_canvas.plot_area.Left + 1) + Math.Ceiling(width / 2) + 1;
            }

            return index;
        }


        //十字星吸附k线
        public Point get_cur_mouse_cixi_point(Point pt, bool limit_distance)
        {
            // Snaps the cursor to the nearest high, low, open or close among the bars two either
            // side of the one under it. It returns (-1, -1) for non-candle charts or on an
            // exception, and the unchanged point when there is no candle series or the limit is
            // exceeded.
            Point result;
            try
            {
                if (_main_grid_plot_canvas.axis_x.family != chart_family.candle)
                {
                    result = new Point(-1, -1);
                }
                else
                {
                    int index_x = get_cur_mouse_x_index(pt.X);
                    foreach (BaseSeries series in _main_grid_plot_canvas.serieses)
                    {
                        if (series is candle_series)
                        {
                            List<candle_point> points = ((series as candle_series).series_data as candle_series_data).points;
                            // The index is clamped into the point list. An empty list still fails
                            // at points[-1]; the catch turns that into (-1, -1).
                            if (index_x >= points.Count)
                            {
                                index_x = (points.Count - 1);
                            }
                            else if (index_x < 0)
                            {
                                index_x = 0;
                            }

                            // Neighbours past either end are replaced by the edge bar, so near the
                            // ends some candidates repeat.
                            candle_point candle1 = points[index_x];
                            candle_point candle2 = points[(index_x - 1) >= 0 ? (index_x - 1) : 0];
                            candle_point candle3 = points[(index_x - 2) >= 0 ? (index_x - 2) : 0];
                            candle_point candle4 = points[((index_x + 1) < points.Count) ? (index_x + 1) : (points.Count - 1)];
                            candle_point candle5 = points[((index_x + 2) < points.Count) ? (index_x + 2) : (points.Count - 1)];
                            int tmp_index = ((index_x + 1) < points.Count) ? (index_x + 1) : (points.Count - 1);
                            double nearest_price1 = 0;
                            double nearest_price2 = 0;
                            double nearest_price3 = 0;
                            double nearest_price4 = 0;
                            double nearest_price5 = 0;

                            // Centre x of a bar: index times pitch, plus default margin, plot left
                            // and half a bar width.
                            double pt_x = index_x * (series.series_data.stick_width + series.series_data.stick_interval) + _main_grid_plot_canvas.default_margin_x + _main_grid_plot_canvas.plot_area.Left + series.series_data.stick_width / 2;
                            double min_distance1 = get_min_distance(pt, candle1, series.parent_canvas, pt_x, out nearest_price1);

                            double pt_x2 = ((index_x - 1) >= 0 ? (index_x - 1) : 0) * (series.series_data.stick_width + series.series_data.stick_interval) + _main_grid_plot_canvas.default_margin_x + _main_grid_plot_canvas.plot_area.Left + series.series_data.stick_width / 2;
                            double min_distance2 = get_min_distance(pt, candle2, series.parent_canvas, pt_x2, out nearest_price2);

                            double pt_x3 = ((index_x - 2) >= 0 ? (index_x - 2) : 0) * (series.series_data.stick_width + series.series_data.stick_interval) + _main_grid_plot_canvas.default_margin_x + _main_grid_plot_canvas.plot_area.Left + series.series_data.stick_width / 2;
                            double min_distance3 = get_min_distance(pt, candle3, series.parent_canvas, pt_x3, out nearest_price3);

                            double pt_x4 = (index_x + 1 < points.Count ? (index_x + 1) : (points.Count - 1)) * (series.series_data.stick_width + series.series_data.stick_interval) + _main_grid_plot_canvas.default_margin_x + _main_grid_plot_canvas.plot_area.Left + series.series_data.stick_width / 2;
                            double min_distance4 = get_min_distance(pt, candle4, series.parent_canvas, pt_x4, out nearest_price4);

                            double pt_x5 = (index_x + 2 < points.Count ? (index_x + 2) : (points.Count - 1)) * (series.series_data.stick_width + series.series_data.stick_interval) + _main_grid_plot_canvas.default_margin_x + _main_grid_plot_canvas.plot_area.Left + series.series_data.stick_width / 2;
                            double min_distance5 = get_min_distance(pt, candle5, series.parent_canvas, pt_x5, out nearest_price5);

                            Point plot_topleft = _main_grid_plot_canvas.plot_area.TopLeft;

                            if (limit_distance)
                            {
                                // The distances are squared, so 2500 is a radius of 50. The cursor
                                // is kept only when all five candidates are farther than that.
                                if ((min_distance1 > 2500) && (min_distance2 > 2500) && (min_distance4 > 2500)
                                    && (min_distance3 > 2500) && (min_distance5 > 2500))
                                {
                                    result = pt;
                                    return result;
                                }
                            }

                            // Ties go to the earlier test in this order: current bar, one left,
                            // two left, one right, two right.
                            if (min_distance1 <= min_distance2
                                && min_distance1 <= min_distance3
                                && min_distance1 <= min_distance4
                                && min_distance1 <= min_distance5)
                            {
                                index_x = index_x;
                                nearest_price1 = nearest_price1;
                            }
                            else if (min_distance2 <= min_distance1
                                && min_distance2 <= min_distance3
                                && min_distance2 <= min_distance4
                                && min_distance2 <= min_distance5)
                            {
                                index_x = ((index_x - 1) >= 0 ? (index_x - 1) : 0);
                                nearest_price1 = nearest_price2;
                            }
                            else if (min_distance3 <= min_distance1
                                && min_distance3 <= min_distance2
                                && min_distance3 <= min_distance4
                                && min_distance3 <= min_distance5)
                            {
                                index_x = ((index_x - 2) >= 0 ? (index_x - 2) : 0);
                                nearest_price1 = nearest_price3;
                            }
                            else if (min_distance4 <= min_distance1
                                && min_distance4 <= min_distance2
                                && min_distance4 <= min_distance3
                                && min_distance4 <= min_distance5)
                            {
                                index_x = ((index_x + 1) >= 0 ? (index_x + 1) : 0);
                                nearest_price1 = nearest_price4;
                            }
                            else
                            {
                                index_x = ((index_x + 2) >= 0 ? (index_x + 2) : 0);
                                nearest_price1 = nearest_price5;
                            }



                            double ratio_y = series.parent_canvas.axis_y.value_to_ratio(nearest_price1, double.NaN);
                            // Converts the chosen price to y with the axis ratio, measured down
                            // from the plot top.
                            double y = (1 - ratio_y) * _main_grid_plot_canvas.plot_area.Height + plot_topleft.Y;

                            double pt_x1 = index_x * (series.series_data.stick_width + series.series_data.stick_interval) + _main_grid_plot_canvas.default_margin_x + _main_grid_plot_canvas.plot_area.Left + series.series_data.stick_width / 2;
                            Point ret_point = new Point(drawline_instance.get_instance().make_point_fix_line(pt_x1), y);

                            result = ret_point;
                            return result;
                        }
                    }
                    result = pt;
                }
            }
            catch (Exception)
            {

                result = new Point(-1, -1);
            }

            return result;
        }

        /// <summary>
        /// Returns the smallest squared distance from the cursor to the bar's high, low, open and
        /// close at x = pt_x, with that price as the out value. Ties favour high, then low, open
        /// and close.
        /// </summary>
        double get_min_distance(Point cur_pt, candle_point candle_pt, ChartCanvas parent_canvas, double pt_x, out double nearest_price)
        {
            Point origin = parent_canvas.plot_area.TopLeft;
            double width = parent_canvas.plot_area.Width;
            double ratio_value = parent_canvas.axis_y.value_to_ratio(candle_pt.high, double.NaN);

            // Example: ratio 0.25, height 400 and top 20 give y = 0.75 × 400 + 20 = 320.
            double y1 = (1 - ratio_value) * parent_canvas.plot_area.Height + origin.Y;
            double x1 = parent_canvas.axis_x.value_to_ratio(candle_pt.date_time, -1d);
            double distance1 = Math.Pow(cur_pt.X - pt_x, 2) + Math.Pow(cur_pt.Y - y1, 2);


            double ratio_value2 = parent_canvas.axis_y.value_to_ratio(candle_pt.low, double.NaN);

            double y2 = (1 - ratio_value2) * parent_canvas.plot_area.Height + origin.Y;
            double x2 = parent_canvas.axis_x.value_to_ratio(candle_pt.date_time, -1d);
            double distance2 = Math.Pow(cur_pt.X - pt_x, 2) + Math.Pow(cur_pt.Y - y2, 2);

            double ratio_value3 = parent_canvas.axis_y.value_to_ratio(candle_pt.open, double.NaN);

            double y3 = (1 - ratio_value3) * parent_canvas.plot_area.Height + origin.Y;
            double x3 = parent_canvas.axis_x.value_to_ratio(candle_pt.date_time, -1d);
            double distance3 = Math.Pow(cur_pt.X - pt_x, 2) + Math.Pow(cur_pt.Y - y3, 2);

            double ratio_value4 = parent_canvas.axis_y.value_to_ratio(candle_pt.close, double.NaN);

            double y4 = (1 - ratio_value4) * parent_canvas.plot_area.Height + origin.Y;
            double x4 = parent_canvas.axis_x.value_to_ratio(candle_pt.date_time, -1d);
            double distance4 = Math.Pow(cur_pt.X - pt_x, 2) + Math.Pow(cur_pt.Y - y4, 2);

            if (distance1 <= distance2 && distance1 <= distance3 &&
                distance1 <= distance4)
            {
                nearest_price = candle_pt.high;
                return distance1;
            }
            else if (distance2 <= distance1 && distance2 <= distance3 &&
                distance2 <= distance4)
            {
                nearest_price = candle_pt.low;
                return distance2;
            }
            else if (distance3 <= distance1 && distance3 <= distance2 &&
                distance3 <= distance4)
            {
                nearest_price = candle_pt.open;
                return distance3;
            }

            nearest_price = candle_pt.close;
            return distance4;

        }
        // 获取趋势图当前竖线指向数据点的 X 坐标
        // ratio_X：百分比
        // is_draw_line：是否绘图
        public double GetTrendCurMouseX(double mouse_x, bool is_draw_line)
        {
            // Returns the x of the trend data point under mouse_x, or 0 when there is no chart or
            // no usable series. In drawing mode, a cursor past the data returns mouse_x unchanged.
            if (_main_grid_plot_canvas == null)
            {
                return 0;
            }
            double ratio_X = (mouse_x - _main_grid_plot_canvas.plot_area.Left) / _main_grid_plot_canvas.plot_area.Width;
            bool is_line_data_valid = false;
            BaseSeries first_series = null;
            // First throws when the chart has no series, before the null-data checks in the loop.
            BaseSeries first_series1 = _main_grid_plot_canvas.serieses.First<BaseSeries>();
            int max_points_count = 0;
            // The last usable polyline, column or tick series visited supplies the axis and
            // drawing point, unless a main polyline stops the loop. The point count is the largest
            // seen among visited series.
            foreach (BaseSeries series in _main_grid_plot_canvas.serieses)
            {
                if (series.series_data == null)
                    continue;

                if (series is polyline_series)
                {
                    if (series is yestoday_polyline_series) continue;
                    first_series = series;
                    is_line_data_valid = true;
                    max_points_count = Math.Max(max_points_count, (first_series.series_data as polyline_series_data).points.Count);
                    if ((series as polyline_series).is_main_seriese) break;
                }
                else if (series is column_series)
                {
                    first_series = series;
                    is_line_data_valid = true;
                    column_series_data column_series = first_series.series_data as column_series_data;
                    if (column_series != null)
                    {
                        max_points_count = Math.Max(max_points_count, column_series.points.Count);
                    }

                }
                else if (series is tick_series)
                {
                    first_series = series;
                    is_line_data_valid = true;
                    max_points_count = Math.Max(max_points_count, (first_series.series_data as polyline_series_data).points.Count);
                }
            }

            if (is_line_data_valid == true)
            {
                List<double> values = new List<double>();

                int index_x = first_series.parent_canvas.axis_x.GetCurMouseXIndex(ratio_X);
                // Past the data, drawing mode returns the raw x; otherwise the index is pulled
                // back to the last point.
                if (index_x >= max_points_count)
                {
                    if (is_draw_line == true)
                    {
                        return mouse_x;
                    }
                    index_x = max_points_count - 1;
                }

                if (index_x == -1 & is_draw_line)
                {
                    return mouse_x;
                }

                // The index is converted to a time, and the series gives the drawing point for
                // that index and time.
                DateTime datetime = first_series.parent_canvas.axis_x.index_to_value(index_x);
                var pt = first_series.point_to_trend_crosee_line_drawing_point(index_x, 5, datetime);
                return pt.X;
            }

            return 0;
        }

        /// <summary>
        /// Prepares range selection. It creates the band, a 2-wide dashed start line and a hidden
        /// start label if they are missing, then restyles the main vertical line to match.
        /// </summary>
        public void set_cross_line_style()
        {
            if (m_mutil_period_rectangle == null)
            {
                m_mutil_period_rectangle = new Rectangle()
                {
                    Width = 0,
                };
                Canvas.SetTop(m_mutil_period_rectangle, _main_grid_plot_canvas.plot_area.Top + top_panel_height);
                m_mutil_period_rectangle.Height = ((this.ActualHeight - top_panel_height * 2 - 9) > 0) ? (this.ActualHeight - top_panel_height * 2 - 9) : 0;
                this.Children.Add(m_mutil_period_rectangle);
                Panel.SetZIndex(m_mutil_period_rectangle, 6000);
            }

            if (cross_line_y1 == null)
            {
                cross_line_y1 = make_cross_line();
                this.Children.Add(cross_line_y1);
                // Assigning the brush directly replaces the resource reference set by
                // make_cross_line, so this line keeps the brush looked up now.
                cross_line_y1.Stroke = Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.L4];
                cross_line_y1.StrokeThickness = 2;
                cross_line_y1.StrokeDashArray = new DoubleCollection() { 2, 2 };
            }

            if (slider_x1 == null)
            {
                slider_x1 = make_slider(TextAlignment.Center);
                this.Children.Add(slider_x1);
                slider_x1.Visibility = Visibility.Collapsed;
            }
            m_mutil_period_rectangle.SetResourceReference(
                         Shape.FillProperty,
                         Weldalio.UI.Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.DataTrendLine, OpacityKeys.Opacity1));

            // The main vertical line stays theme-bound through the L4 key, unlike the start line.
            cross_line_y.SetResourceReference(Shape.StrokeProperty, BrushKeys.L4);
            cross_line_y.StrokeThickness = 2;
            cross_line_y.StrokeDashArray = new DoubleCollection() { 2, 2 };
        }

        /// <summary>
        /// Builds label texts for date_key and mouse_y on the given chart canvas. It returns null
        /// when this mask has no main chart, and uses "--" values when the plot height gives an
        /// infinite ratio.
        /// </summary>
        public report_data new_request_report_data(ChartCanvas chart_Canvas, DateTime date_key, double mouse_y)
        {
            if (_main_grid_plot_canvas == null)
            {
                return null;
            }
            Point plot_topleft = chart_Canvas.plot_area.TopLeft;
            double plot_height = chart_Canvas.plot_area.Height;
            // Example: top 20, height 400 and y 120 give 1 − 100 / 400 = 0.75.
            double ratio_y = 1.0 - ((mouse_y - plot_topleft.Y) / plot_height);
            BaseSeries first_series = chart_Canvas.serieses.First<BaseSeries>();
            string date_time = "--";
            // Midnight times show the date and the localized weekday name. Data and trend charts
            // show seconds, multi-day trends show month and day, and others show hours and
            // minutes. The escaped slashes print a literal '/' instead of the culture's date
            // separator.
            if (date_key.Hour == 0 && date_key.Minute == 0)
            {
                date_time = date_key.ToString("yyyy\\/MM\\/dd");
                string week = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(date_key.DayOfWeek);
                date_time = date_time + " " + week;
            }
            else if (_main_grid_plot_canvas.axis_x.family == chart_family.data
                || _main_grid_plot_canvas.axis_x.family == chart_family.trend)
            {
                date_time = date_key.ToString("HH:mm:ss");
            }
            else if (_main_grid_plot_canvas.axis_x.is_mulity_trend)
            {
                date_time = date_key.ToString("MM\\/dd HH:mm");
            }
            else
            {
                date_time = date_key.ToString("HH:mm");
            }

            // The default DateTime is also at midnight, so it is formatted first and then replaced
            // with empty text.
            if (date_key == default(DateTime)) { date_time = String.Empty; }

            if (Double.IsInfinity(ratio_y))
            {
                return new report_data(date_time, "--", "--", date_key);
            }

            string y_value = String.Empty;
            string ya_value = String.Empty;
            y_value = first_series.parent_canvas.axis_y.value_to_text(first_series.parent_canvas.axis_y.ratio_to_value(ratio_y));
            ya_value = first_series.parent_canvas.axis_ya.value_to_text(first_series.parent_canvas.axis_ya.ratio_to_value(ratio_y));

            return new report_data(date_time, y_value, ya_value, date_key);
        }

        /// <summary>
        /// Builds the report for an axis index. Indexes past the end use the last one; with an
        /// empty axis that becomes -1. Value texts are filled only when the chart has no main
        /// series.
        /// </summary>
        public report_data request_report_data(int index, double mouse_y)
        {
            Point plot_origin = _main_grid_plot_canvas.plot_area.TopLeft;
            if (index >= _main_grid_plot_canvas.axis_x.get_count())
            {
                index = _main_grid_plot_canvas.axis_x.get_count() - 1;
            }

            double ratio_y = 1.0 - ((mouse_y - plot_origin.Y) / _main_grid_plot_canvas.plot_area.Height);
            BaseSeries first_series = _main_grid_plot_canvas.serieses.First<BaseSeries>();

            string x_value = "--";

            DateTime date_key = first_series.parent_canvas.axis_x.index_to_value(index);

            // Same date formats as new_request_report_data except that trend charts have no
            // seconds case. The unescaped '/' in the multi-day format follows the culture's date
            // separator.
            if (date_key.Hour == 0 && date_key.Minute == 0)
            {
                x_value = date_key.ToString("yyyy\\/MM\\/dd");
                string week = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(date_key.DayOfWeek);
                x_value = x_value + " " + week;
            }
            else if (_main_grid_plot_canvas.axis_x.family == chart_family.data)
            {
                x_value = date_key.ToString("HH:mm:ss");
            }
            else if (_main_grid_plot_canvas.axis_x.is_mulity_trend)
            {
                x_value = date_key.ToString("MM/dd HH:mm");
            }
            else
            {
                x_value = date_key.ToString("HH:mm");
            }

            if (date_key == default(DateTime)) { x_value = String.Empty; }

            string y_value = String.Empty;
            string ya_value = String.Empty;

            if (_main_grid_plot_canvas.main_series == null)
            {
                y_value = first_series.parent_canvas.axis_y.value_to_text(first_series.parent_canvas.axis_y.ratio_to_value(ratio_y));
                ya_value = first_series.parent_canvas.axis_ya.value_to_text(first_series.parent_canvas.axis_ya.ratio_to_value(ratio_y));
            }
            return new report_data(x_value, y_value, ya_value, date_key);
        }
        /// <summary>
        /// Prepares a close price for the axis labels. For stock-type right axes it converts the
        /// value to a ratio and back. For percent-difference axes with a positive base it converts
        /// through the left axis against that base. Other values pass through unchanged.
        /// </summary>
        private double get_convert_axis_y_value(double value)
        {
            if (this._main_grid_plot_canvas.axis_ya.show_type == AxisYType.stock)
            {
                value = _main_grid_plot_canvas.axis_ya.value_to_ratio(value, double.NaN);
                value = _main_grid_plot_canvas.axis_ya.ratio_to_value(value);
                return value;
            }

            if (this._main_grid_plot_canvas.axis_ya.show_type == AxisYType.diff_percent
                && this._main_grid_plot_canvas.axis_y._base_value_for_percent_y > 0)
            {

                double ratio1 = _main_grid_plot_canvas.axis_y.value_to_ratio(value, _main_grid_plot_canvas.axis_y._base_value_for_percent_y);
                value = _main_grid_plot_canvas.axis_y.ratio_to_value(ratio1);
            }

            return value;
        }

        public string request_report_data_with_datetime(ChartCanvas chart_Canvas, int index)
        {
            BaseSeries first_series = chart_Canvas.serieses.First<BaseSeries>();
            if (index >= chart_Canvas.axis_x.get_count())
            {
                index = chart_Canvas.axis_x.get_count() - 1;
            }

            DateTime date_key = chart_Canvas.axis_x.index_to_value(index);

            return string.Empty;
        }

        /// <summary>
        /// Builds a report for an index on any chart canvas. is_period_over_day allows the
        /// date-with-weekday form at midnight, and is_second adds seconds to the month-day-time
        /// form. An infinite ratio gives "--" values.
        /// </summary>
        public report_data new_request_report_data_with_index(ChartCanvas chart_Canvas, int index, double mouse_y, bool is_period_over_day = true, bool is_second = false)
        {
            Point plot_origin = chart_Canvas.plot_area.TopLeft;
            double ratio_y = 1.0 - ((mouse_y - plot_origin.Y) / chart_Canvas.plot_area.Height);
            BaseSeries first_series = chart_Canvas.serieses.First<BaseSeries>();

            string x_value = "--";
            if (index >= chart_Canvas.axis_x.get_count())
            {
                index = chart_Canvas.axis_x.get_count() - 1;
            }

            DateTime date_key = chart_Canvas.axis_x.index_to_value(index);

            if (is_period_over_day && date_key.Hour == 0 && date_key.Minute == 0)
            {
                x_value = date_key.ToString("yyyy\\/MM\\/dd");
                string week = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(date_key.DayOfWeek);
                x_value = x_value + " " + week;
            }
            else
            {
                if (is_second)
                {
                    x_value = date_key.ToString("MM/dd HH:mm:ss");
                }
                else
                {
                    x_value = date_key.ToString("MM/dd HH:mm");
                }
            }

            if (date_key == default(DateTime)) { x_value = String.Empty; }

            string y_value = String.Empty;
            string ya_value = String.Empty;

            if (Double.IsInfinity(ratio_y))
            {
                return new report_data(x_value, "--", "--", date_key);
            }


            // Both side texts come from the mouse y ratio through the left and right axes.
            y_value = chart_Canvas.axis_y.value_to_text(chart_Canvas.axis_y.ratio_to_value(ratio_y));
            ya_value = chart_Canvas.axis_ya.value_to_text(chart_Canvas.axis_ya.ratio_to_value(ratio_y));

            return new report_data(x_value, y_value, ya_value, date_key);
        }


        /// <summary>
        /// Report for the main chart's bar at index. The value texts come from the close of the
        /// main candle series at that time, not from a mouse position, and stay empty if no bar
        /// matches.
        /// </summary>
        public report_data request_report_data_with_index(int index, double mouse_y,
            bool is_period_over_day = true)
        {
            Point plot_origin = _main_grid_plot_canvas.plot_area.TopLeft;
            BaseSeries first_series = _main_grid_plot_canvas.serieses.First<BaseSeries>();

            string x_value = "--";
            if (index >= first_series.parent_canvas.axis_x.get_count())
            {
                index = first_series.parent_canvas.axis_x.get_count() - 1;
            }


            DateTime date_key = first_series.parent_canvas.axis_x.index_to_value(index);

            if (is_period_over_day && date_key.Hour == 0 && date_key.Minute == 0)
            {
                x_value = date_key.ToString("yyyy\\/MM\\/dd");
                string week = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(date_key.DayOfWeek);
                x_value = x_value + " " + week;
            }
            else
            {
                // Uses a literal hyphen here, unlike the slash formats of the other report
                // builders.
                x_value = date_key.ToString("MM-dd HH:mm");
            }

            if (date_key == default(DateTime)) { x_value = String.Empty; }

            string y_value = String.Empty;
            string ya_value = String.Empty;

            if (_main_grid_plot_canvas.main_series is candle_series)
            {
                var my_series = _main_grid_plot_canvas.main_series.series_data as candle_series_data;
                if (my_series != null && !my_series.is_empty)
                {
                    // If several bars share the time, the last match sets the texts.
                    foreach (candle_point p in my_series.points.Where(point => point.date_time == date_key))
                    {
                        y_value = first_series.parent_canvas.axis_y.value_to_text(get_convert_axis_y_value(p.close), false);
                        ya_value = first_series.parent_canvas.axis_ya.value_to_text(get_convert_axis_y_value(p.close), false);
                    }
                }
            }

            return new report_data(x_value, y_value, ya_value, date_key);
        }
    }
}
