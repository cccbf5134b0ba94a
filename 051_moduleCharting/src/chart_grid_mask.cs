/*
 * Draws a transparent overlay on top of a ChartCanvas, which must be assigned through
 * main_grid_plot_canvas before most methods run because they read its plot area, axes and series.
 * The overlay holds a crosshair of two lines, date and value labels on the bottom, left and right
 * edges, and a shaded range rectangle with a second vertical line for measuring a span of bars.
 * For the strength, money_effect and offshore_funds types it also places coloured dots and a
 * tooltip on the polyline series under the mouse. Callers pass mouse coordinates in. The code
 * converts x into a bar or trend index from stick width and interval geometry, builds report_data
 * label text for that index, and report_data then writes it back into this overlay's labels.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Shapes;

using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using System.Globalization;

namespace Module.Charting
{
    /// <summary>
    /// Implements IWeakEventListener so that ThemeColorEventMananger can notify it of theme colour
    /// changes through the weak event pattern, which does not keep the overlay alive just because
    /// it is subscribed.
    /// </summary>
    public class chart_grid_mask : Canvas, IWeakEventListener
    {
        /// <summary>
        /// cross_line_x is the horizontal line, whose Y follows the mouse, and cross_line_y is the
        /// vertical line, whose X follows the mouse; the name gives the axis the line reports on,
        /// not the direction it runs.
        /// </summary>
        Line cross_line_x = make_cross_line();
        Line cross_line_y = make_cross_line();
        /// <summary>
        /// When true, move_cross_and_star_location makes every line and label visible before the
        /// range check can hide them again, and SizeChanged replays a position that was stored
        /// while the size was zero.
        /// </summary>
        public bool is_show_cross_line = false;
        /// <summary>
        /// Second vertical line marking the start of a measured range; it stays null until
        /// set_cross_line_style creates it, and only while it exists does move_cross_y draw it and
        /// raise both vertical lines.
        /// </summary>
        public Line cross_line_y1 = null;
        static readonly DoubleCollection cross_line_dashes =
            new DoubleCollection(new double[] {4,  2});
        /// <summary>
        /// slider_x shows the date under the vertical line at the bottom edge, slider_y shows the
        /// value at the left edge and slider_ya at the right edge; update_y_date_slider gives the
        /// last two the same text.
        /// </summary>
        public TextLabel slider_x  = make_slider(HorizontalAlignment.Center);
        /// <summary>
        /// Date label for the start of a measured range; set_cross_line_style creates it hidden,
        /// and move_cross_y positions it only when it is not null.
        /// </summary>
        public Label slider_x1;
        public TextLabel slider_y  = make_slider(HorizontalAlignment.Right);
        public TextLabel slider_ya = make_slider(HorizontalAlignment.Left);
       
        /// <summary>
        /// Height of the band at the top that the vertical crosshair starts below; it is also the
        /// base of the top bound in is_out_of_dy and appears twice in the range rectangle's height.
        /// </summary>
        public readonly double top_panel_height = 21;
        
        /// <summary>
        /// The three dots and the range rectangle are created lazily on first use (the dots in
        /// move_strength_slider, the rectangle in move_cross_y or set_cross_line_style), so every
        /// reader checks them for null first.
        /// </summary>
        private Ellipse m_rise_ellipse = null;
        private Ellipse m_fall_ellipse = null;
        private Ellipse m_white_ellipse = null;
        private Rectangle m_mutil_period_rectangle = null;

        private ChartCanvas _main_grid_plot_canvas;

        /// <summary>
        /// A value of -1 means no position is pending. is_out_of_dx and is_out_of_dy store the
        /// mouse position here when the overlay has no size yet, and the SizeChanged handler
        /// replays it once and resets both to -1.
        /// </summary>
        double last_mouse_x = -1;
        double last_mouse_y = -1;

        /// <summary>
        /// These statics are set before any instance field initializer calls make_slider, because
        /// static initialization finishes before the first instance is built.
        /// </summary>
        static readonly double slider_width = ChartCanvas.default_plot_margin_x;
        static readonly double k_slider_width = ChartCanvas.default_k_plot_margin_x;
        static readonly double slider_height = ChartCanvas.default_plot_margin_y;

        /// <summary>
        /// Builds a fixed-size label of slider_width by slider_height. The alignment argument
        /// decides where the text sits inside it, and the border, text and background colours are
        /// set by resource key instead of fixed brushes.
        /// </summary>
        static TextLabel make_slider(HorizontalAlignment style)
        {
            var slider = new TextLabel{FontSize = Constants.LabelFontSize, Width = slider_width, Height = slider_height,
                                       HorizontalContentAlignment = style, BorderThickness = new Thickness(1)};
            slider.SetBorderBrushKey("Brush.Border");
            slider.SetForegroundKey("Brush.Text");
            slider.SetBackgroundKey("Brush.HighLight");
            return slider;
        }
       
        /// <summary>
        /// The stroke is a resource reference, so the lines pick up a new brush when the theme's
        /// resource dictionary changes, with no code needed here.
        /// </summary>
        static Line make_cross_line()
        {
            var l = new Line{StrokeThickness=1};
            l.SetResourceReference(Line.StrokeProperty, "Brush.Cross");
            return l;
        }

        /// <summary>
        /// The tooltip text block is the only element given fixed QuickBrushes values, so it is the
        /// only one restyled here. It returns true for every event, including calls that arrive
        /// before the tooltip exists.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (_pop_tip_textblock != null)
            {
                _pop_tip_textblock.Foreground = QuickBrushes.StaticText;
                _pop_tip_textblock.Background = QuickBrushes.ModuleBackground;
            }
            return true;
        }

        /// <summary>
        /// The value must not be null, because the setter reads its axis_x at once. The right label
        /// is made two pixels wider than the margin of its axis family, so that with the placement
        /// used later its right edge lands on the overlay's right edge.
        /// </summary>
        public ChartCanvas main_grid_plot_canvas
        {
            get { return _main_grid_plot_canvas; }
            set
            {
                _main_grid_plot_canvas = value;
                if (_main_grid_plot_canvas.axis_x.family == chart_family.mine)
                {
                    slider_ya.Width = k_slider_width + 2;
                }
                else
                {
                    slider_ya.Width = slider_width + 2;
                }
            }
        }

        /// <summary>
        /// The three labels start at x = -200, off the left edge, until a first mouse move places
        /// them. Turning off hit testing lets mouse input pass through to the chart underneath.
        /// </summary>
        public chart_grid_mask()
        {
            Canvas.SetLeft(slider_x, -200);
            Canvas.SetLeft(slider_y, -200);
            Canvas.SetLeft(slider_ya, -200);

            Children.Add(cross_line_x);
            Children.Add(cross_line_y);

            Children.Add(slider_x);
            Children.Add(slider_y);
            Children.Add(slider_ya);
            crossline_type = cross_line_type.normal;
            Background = Brushes.Transparent;
            IsHitTestVisible = false;

            // 监听系统的主题颜色变化
            ThemeColorEventMananger.AddListener(Theme.current, this);

            // While the overlay had no size, the range checks stored the mouse position instead of
            // testing it. Once layout gives a size, that position is drawn here one time, and then
            // the stored value is cleared so later resizes do not move the crosshair again.
            SizeChanged += (sender,e)=>
            {
                // 调整chart_canvas的大小，按住鼠标(进行周期测量或者)，移动窗口，可以自动刷新十字光标
                if (is_show_cross_line)
                {
                    if (last_mouse_x >= 0 && last_mouse_y >= 0)
                    {
                        move_cross_and_star_location(last_mouse_x, last_mouse_y, true);
                        last_mouse_y = -1;
                        last_mouse_x = -1;
                    }
                }
            };
        }
        
        private cross_line_type _cross_line_type;
        public cross_line_type crossline_type
        {
            get{ return _cross_line_type;}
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

        /// <summary>
        /// Used when the mouse leaves the data area and for the invest and hide types. Hidden keeps
        /// the elements as children, so showing them again needs no rebuild.
        /// </summary>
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
            cross_line_y.Visibility = Visibility.Hidden;
            cross_line_x.Visibility = Visibility.Hidden;
        }

        void show_sliders()
        {
            slider_x.Visibility = Visibility.Visible;
            slider_y.Visibility = Visibility.Visible;
            slider_ya.Visibility = Visibility.Visible;
        }

        void hide_sliders()
        {
            slider_x.Visibility = Visibility.Hidden;
            slider_y.Visibility = Visibility.Hidden;
            slider_ya.Visibility = Visibility.Hidden;
        }

		/// <summary>
		/// Adds back the half pixel that move_cross_and_star_location subtracted. For example, a
		/// line placed at Y1 = 99.5 reports 100, which is the value before the shift.
		/// </summary>
		public double mouse_y_value {
			get {
				return cross_line_x.Y1 + 0.5;
			}
		}

		public double mouse_x_value {
			get {
				return cross_line_y.X1 + 0.5;
			}
		}

        // 鼠标十字星和光标的移动
        public void move_cross_and_star_location(double mouse_x, double mouse_y, bool is_need_hide_corss = true)
        {
            // Both coordinates are reduced by 0.5 after the Misc helper. mouse_x_value and
            // mouse_y_value rely on this exact offset to recover the position.
            mouse_x = Misc.fix_position_value(mouse_x) - 0.5;
            mouse_y = Misc.fix_position_value(mouse_y) - 0.5;
            
            double actual_width = ActualWidth;
            double actual_height = ActualHeight;

            // Parent must be a Panel on this path, because the cast result is read directly.
            if (is_need_hide_corss == false)
            {
                actual_width = (Parent as Panel).ActualWidth;
                actual_height = (Parent as Panel).ActualHeight;
            }


            // Showing comes first and hiding second, so an out-of-range position wins. When
            // is_show_cross_line is false, this method never turns visibility on, but it can still
            // turn it off.
            if (is_show_cross_line == true)
            {
                show_all();
            }

            if ((is_out_of_dx(mouse_x) || is_out_of_dy(mouse_y)) && is_need_hide_corss)
            {
                hide_all();
            }

            // The horizontal line spans the full width at the mouse y. The vertical line runs from
            // below the top band to the bottom edge.
            if (_cross_line_type == cross_line_type.normal)
            {
                cross_line_x.X1 = 0;
                cross_line_x.Y1 = mouse_y;
                cross_line_x.X2 = actual_width;
                cross_line_x.Y2 = mouse_y;

                cross_line_y.X1 = mouse_x;
                cross_line_y.Y1 = top_panel_height;
                cross_line_y.X2 = mouse_x;
                cross_line_y.Y2 = actual_height;

                // Centres the date label on the vertical line using the label width of the axis
                // family. With a hypothetical width of 60 and the line at 300.5, the label's left
                // edge is 270.5.
                if(_main_grid_plot_canvas.axis_x.family == chart_family.mine)
                    Canvas.SetLeft(slider_x, cross_line_y.X1 - k_slider_width / 2);
                else
                    Canvas.SetLeft(slider_x, cross_line_y.X1 - slider_width / 2);
                Canvas.SetTop(slider_x, cross_line_y.Y2 - slider_height);
                
                // The value labels are centred on the horizontal line and then clamped. For
                // example, with height 400, label height 20 and plot_margin_y 20 the lowest top is
                // 360, so a line at 394.5 gives 384.5, which becomes 360. The top limit is 0, or
                // 10 for the volume and candle layouts.
                var top = cross_line_x.Y1 - slider_height / 2;
                double millLimitTopPoint = 0;
                double millLimitBottomPoint = _main_grid_plot_canvas.plot_margin_y;
				if (_main_grid_plot_canvas.info_mine_bar_layout_type == InfoMineBarLayoutType.volume ||
                    _main_grid_plot_canvas.info_mine_bar_layout_type == InfoMineBarLayoutType.candle)
                {
                    // Ten pixels is the nine-pixel extra top band that is_out_of_dy adds for the
                    // same two layouts, plus one.
                    millLimitTopPoint = 9 + 1;
                }

                if (top < millLimitTopPoint)
                {
                    top = millLimitTopPoint;
                }
                else if (top > actual_height - slider_height - millLimitBottomPoint)
                {
                    top = actual_height - slider_height - millLimitBottomPoint;
                }

                Canvas.SetLeft(slider_y, 0);
                Canvas.SetTop(slider_y, top);

                // The right label's left edge is the line end minus slider_width minus 2. Its
                // width was set to slider_width + 2 for non-mine axes, so its right edge meets X2
                // exactly.
                Canvas.SetLeft(slider_ya, cross_line_x.X2 - slider_width - 2);
                Canvas.SetTop(slider_ya, top);
            }
            else if(_cross_line_type == cross_line_type.invest || _cross_line_type == cross_line_type.hide)
            {
                hide_all();
            }

        }

        /// <summary>
        /// Draws a measured range from mouse_start to mouse_end: the shaded rectangle, the end line
        /// with its date label, and, once set_cross_line_style has run, the start line and label.
        /// mouse_end = -1 snaps the end to the last bar. If neither value is positive, the range is
        /// hidden instead.
        /// </summary>
        public void move_cross_y(double mouse_start, double mouse_end, int index = -1)
        {
            if (mouse_start > 0 || mouse_end > 0)
            {
                // A start left of the plot area is moved onto its left edge, so the rectangle
                // never reaches into the axis area.
                if (mouse_start < main_grid_plot_canvas.plot_area.Left)
                {
                    mouse_start = main_grid_plot_canvas.plot_area.Left;
                }

                // Finds the centre of the last bar from the first series that has a positive stick
                // width. With Left 50, default_margin_x 4, 100 bars, width 6 and interval 2, that
                // is 50 + 4 + 99 × 8 + 3 = 849. If no series has sticks, the end stays at
                // plot_area.Right.
                if (mouse_end == -1)
                {
                    mouse_end = main_grid_plot_canvas.plot_area.Right;

                     double stick_width = 0;
                     double stick_interval = 0;
                     bool needDealStandard = false;
                    foreach (var s in main_grid_plot_canvas.serieses)
                    {
                        if (s.series_data != null && s.series_data.stick_width > 0 && s.series_data.stick_interval >= 0)
                        {
                            stick_width = s.series_data.stick_width;
                            stick_interval = s.series_data.stick_interval;
                            needDealStandard = true;
                            break;
                        }
                    }
                     if (needDealStandard)
                     {
                              mouse_end = main_grid_plot_canvas.plot_area.Left +
                                  main_grid_plot_canvas.default_margin_x +
                                  (main_grid_plot_canvas.axis_x.get_count() - 1) * (stick_width + stick_interval) + stick_width / 2;
                     }
                }

                Visibility = Visibility.Visible;
                cross_line_y.Visibility = Visibility.Visible;

                // The end line sits one pixel left of the computed end x and starts below the top
                // band.
                cross_line_y.X1 = mouse_end - 1;
                cross_line_y.Y1 = top_panel_height;
                cross_line_y.X2 = cross_line_y.X1;
                cross_line_y.Y2 = this.ActualHeight;

                // Once the start line exists, both vertical lines run from -21 to ActualHeight -
                // 21, which moves them 21 pixels up compared with the plain layout.
                if (cross_line_y1!= null)
                {
                    cross_line_y.Y1 = - 21;
                    cross_line_y.Y2 = this.ActualHeight -21 ;
                    cross_line_y1.Visibility = Visibility.Visible;
                    cross_line_y1.X1 = mouse_start ;
                    cross_line_y1.Y1 = - 21;
                    cross_line_y1.X2 = cross_line_y1.X1 ;
                    cross_line_y1.Y2 =  this.ActualHeight - 21;
                }
                // During range measuring only the date label is shown; the two value labels are
                // hidden.
                slider_x.Visibility = Visibility.Visible;
                slider_y.Visibility = Visibility.Hidden;
                slider_ya.Visibility = Visibility.Hidden;

                // 设置x轴slider的值
                report_data mr = null;
                // For mine axes an explicit index wins, and otherwise the bar index comes from the
                // end x; trend and other families use the proportional trend index. The result is
                // passed to report_data with this overlay so that it can fill the labels.
                if (main_grid_plot_canvas.axis_x.family == chart_family.mine)
                {
                    int mouseXIndex = index == -1 ? get_cur_mouse_x_index(mouse_end) : index;
                    mr = request_report_data_with_index(mouseXIndex, 0);
                }
                else
                {
                    mr = request_report_data(get_trend_mouse_x_index(mouse_end), 0);
                }
					
                if (mr != null)
                    mr.apply(this);


                // Centres the end date label on mouse_end and rests it on the bottom of the end
                // line.
                if (main_grid_plot_canvas.axis_x.family == chart_family.mine)
                    Canvas.SetLeft(slider_x, mouse_end - k_slider_width / 2);
                else
                    Canvas.SetLeft(slider_x, mouse_end - slider_width / 2);
                Canvas.SetTop(slider_x, cross_line_y.Y2 - slider_height);

                // The start label sits under the plot area at mouse_start. Its text comes from the
                // same index lookup as the end label, but is written through apply_slider_x1.
                if (slider_x1!=null)
                {
                    Canvas.SetLeft(slider_x1, mouse_start -  slider_width / 2);
                    Canvas.SetTop(slider_x1, main_grid_plot_canvas.plot_area.Bottom);

                    report_data f1 = null;
                    if (main_grid_plot_canvas.axis_x.family == chart_family.mine)
                    {
                        f1 = request_report_data_with_index(get_cur_mouse_x_index(mouse_start), 0);
                    }
                    else
                    {
                        f1 = request_report_data(get_trend_mouse_x_index(mouse_start), 0);
                    }
					
                    if (f1 != null)
                        f1.apply_slider_x1(this);
                }

                // Created once with z-index 6000, which draws it above the strength dots at 5000.
                // Its height is the overlay height minus two top bands and 9, with a floor of 0.
                // For example, a height of 300 gives 300 - 42 - 9 = 249.
                if (m_mutil_period_rectangle == null)
                {
                    m_mutil_period_rectangle = new Rectangle() { Width = 0 };
                    Canvas.SetTop(m_mutil_period_rectangle, main_grid_plot_canvas.plot_area.Top + top_panel_height);
                    m_mutil_period_rectangle.Height = this.ActualHeight - top_panel_height * 2 - 9 > 0 ? this.ActualHeight - top_panel_height * 2 - 9 : 0;
                    m_mutil_period_rectangle.Fill = Theme.ResourceBrush("statistic.Background");
                    this.Children.Add(m_mutil_period_rectangle);
                    Canvas.SetZIndex(m_mutil_period_rectangle, 6000);
                }

                m_mutil_period_rectangle.Visibility = Visibility.Visible;
                Canvas.SetLeft(m_mutil_period_rectangle, mouse_start);
                // A start to the right of the end gives width 0 instead of a negative width, so
                // nothing is shaded.
                m_mutil_period_rectangle.Width = mouse_end - mouse_start >= 0 ? mouse_end - mouse_start : 0;
                m_mutil_period_rectangle.Height = this.ActualHeight - top_panel_height * 2 - 9 > 0 ? this.ActualHeight - top_panel_height * 2 - 9 : 0;
            }
            else
            {
                // Passing -99 for both values keeps the end line and date label as they are and
                // only clears the rectangle; any other non-positive pair hides them too.
                if (mouse_start != -99 || mouse_end != -99)
                {
                    cross_line_y.Visibility = Visibility.Hidden;
                    slider_x.Visibility = Visibility.Hidden;
                }
                if (m_mutil_period_rectangle != null)
                {
                    m_mutil_period_rectangle.Visibility = Visibility.Hidden;
                    m_mutil_period_rectangle.Width = 0;
                }
            }
        }
        
        /// <summary>
        /// Works only for the normal type, which otherwise hides everything and returns 0. It also
        /// returns 0 when there is no main series data. In every other case the move and its return
        /// value come from main_series.move_mouse_offset.
        /// </summary>
        public int move_cross_and_star_with_offset(int offset_x,bool is_mouse_over, DateTime date_time)
        {
            if(_cross_line_type != cross_line_type.normal)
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

        /// <summary>
        /// For the three analysis types the bounds are the plot area. For all other types they are
        /// the default margin plus jihe_area on the left and the width minus the margin on the
        /// right. With no width yet, the x is stored for the SizeChanged replay and counted as
        /// inside.
        /// </summary>
        public bool is_out_of_dx(double mouse_x)
        {
            var plot_margin_x = ChartCanvas.default_plot_margin_x;
            
            if (_cross_line_type == cross_line_type.money_effect 
                || _cross_line_type == cross_line_type.strength 
                || _cross_line_type == cross_line_type.offshore_funds)
            {
                return mouse_x < _main_grid_plot_canvas.plot_area.Left || mouse_x > _main_grid_plot_canvas.plot_area.Right;
            }
            else
            {
                if (ActualWidth <= 0 )
                {
                    last_mouse_x = mouse_x;
                    return false;
                }
                else
                {
                    return mouse_x < plot_margin_x + _main_grid_plot_canvas.jihe_area.Width|| mouse_x > ActualWidth - plot_margin_x;
                }
            }
        }

        /// <summary>
        /// The top bound is the top band minus 1, plus 9 for the volume and candle layouts. The
        /// bottom bound is the height minus the default plot margin. With no height yet, the y is
        /// stored for the SizeChanged replay and counted as inside.
        /// </summary>
        bool is_out_of_dy(double mouse_y)
        {
            var plot_margin_y = ChartCanvas.default_plot_margin_y;
            int millstonePeriodLocationY = 0;
			if (_main_grid_plot_canvas.info_mine_bar_layout_type == InfoMineBarLayoutType.volume ||
                _main_grid_plot_canvas.info_mine_bar_layout_type == InfoMineBarLayoutType.candle)
            {
                millstonePeriodLocationY = 9;
            }
            
            if (ActualHeight <= 0)
            {
                last_mouse_y = mouse_y;
                return false;
            }
            else
            {
				return mouse_y < millstonePeriodLocationY + top_panel_height - 1 || mouse_y > ActualHeight - ChartCanvas.default_plot_margin_y;
            }
        }

        /// <summary>
        /// Sizes the date label at 9 pixels per character, so the five-character HH:mm format gives
        /// 45 and MM/dd HH:mm gives 99.
        /// </summary>
        public void update_x_date_slider(string str_date_time)
        {
            slider_x.Width = str_date_time.Length * 9;
            slider_x.Text = str_date_time;
        }

        public void update_y_date_slider(string value)
        {
            slider_y.Text = value;
            slider_ya.Text = value;
        }

        /// <summary>
        /// Acts only for the three analysis types. The active zone is x from 30 to width - 16 and y
        /// from 6 to height - 19. Outside it the dots, tooltip and vertical line are hidden. Inside
        /// they are shown first, and move_strength_slider may then collapse some of them again.
        /// </summary>
        public void OnPanMianAnlalysisMouseMove(Point position)
        {
            if (_cross_line_type == cross_line_type.strength
                || _cross_line_type == cross_line_type.money_effect 
                || _cross_line_type == cross_line_type.offshore_funds)
            {
                var mouse_x = position.X;
                var mouse_y = position.Y;

                if (mouse_x < 30 || mouse_x > ActualWidth - 16 || mouse_y < 6 || mouse_y > ActualHeight - 19)
                {
                    if (m_rise_ellipse != null)
                    {
                        m_rise_ellipse.Visibility = Visibility.Collapsed;
                    }
                    if (m_fall_ellipse != null)
                    {
                        m_fall_ellipse.Visibility = Visibility.Collapsed;
                    }
                    if (m_white_ellipse != null)
                    {
                        m_white_ellipse.Visibility = Visibility.Collapsed;
                    }
                    
                    if (_label_tip != null)
                    {
                        _label_tip.Visibility = Visibility.Collapsed;
                    }

                    cross_line_y.Visibility = Visibility.Hidden;
                }
                else
                {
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
                    
                    if (_label_tip != null)
                    {
                        _label_tip.Visibility = Visibility.Visible;
                    }

                    cross_line_y.Visibility = Visibility.Visible;

                    move_strength_slider(mouse_x, mouse_y);
                }
            }
        }

        /// <summary>
        /// Created together on the first call to move_strength_slider; until then both are null,
        /// and the theme handler and mouse handler check for that.
        /// </summary>
        TextBlock _pop_tip_textblock;
        Border _label_tip;

        /// <summary>
        /// Places one dot per polyline series at the sampled index under the mouse, fills the
        /// tooltip text, and moves the vertical line. Dot colours are chosen once, when each dot is
        /// created, from the crossline type in force at that moment.
        /// </summary>
        void move_strength_slider(double mouse_x, double mouse_y)
        {
            mouse_x = Misc.fix_position_value(mouse_x) - 0.5;

            if (m_rise_ellipse == null)
            {
                m_rise_ellipse = new Ellipse { Width = 10, Height = 10, Stroke = Brushes.Black };
                if (_cross_line_type == cross_line_type.money_effect)
                {
                    m_rise_ellipse.Fill = Theme.ResourceBrush(IndexedPalette.IndexToBrushKey(0));
                }
                else if (_cross_line_type == cross_line_type.offshore_funds)
                {
                    m_rise_ellipse.Fill = Theme.ResourceBrush(IndexedPalette.IndexToBrushKey(4));
                }
                else
                {
                    m_rise_ellipse.Fill = Brushes.Red;
                }
                Children.Add(m_rise_ellipse);
                Canvas.SetZIndex(m_rise_ellipse, 5000);
            }
            if (m_fall_ellipse == null)
            {
                m_fall_ellipse = new Ellipse { Width = 10, Height = 10, Stroke = Brushes.Black };
                if (_cross_line_type == cross_line_type.offshore_funds)
                {
                    m_fall_ellipse.Fill = Theme.ResourceBrush(IndexedPalette.IndexToBrushKey(6));
                }
                else
                {
                    m_fall_ellipse.Fill = Brushes.Green;
                }
                Children.Add(m_fall_ellipse);
                Canvas.SetZIndex(m_fall_ellipse, 5000);
            }
            if (m_white_ellipse == null)
            {
                m_white_ellipse = new Ellipse { Width = 10, Height = 10, Stroke = Brushes.Black, Fill = QuickBrushes.DataWhite };
                Children.Add(m_white_ellipse);
                Canvas.SetZIndex(m_white_ellipse, 5000);
            }
            
            if(_pop_tip_textblock == null)
            {
                _pop_tip_textblock = new TextBlock() { Margin = new Thickness(5, 2, 5, 2), Foreground=QuickBrushes.StaticText, Background=QuickBrushes.ModuleBackground};
                _pop_tip_textblock.SetFontSizeKey("FontSize.Smallest");

                _label_tip = new Border(){MinWidth = 100, Child = _pop_tip_textblock};
                _pop_tip_textblock.VerticalAlignment = VerticalAlignment.Center;
                _pop_tip_textblock.HorizontalAlignment = HorizontalAlignment.Center;
                _label_tip.SetBackgroundKey("ToolTip.Background");
                _label_tip.BorderThickness = new Thickness(1);
                _label_tip.SetBorderBrushKey("ToolTip.Border");
                Children.Add(_label_tip);
            }

            double proportion_of_mouse_x = 0;
            // The x position is mapped onto a fixed number of slots, 241 by default or 261 for
            // offshore_funds, and rounded to the nearest slot. For example, with Left 50 and Width
            // 482, a mouse at 291 gives proportion 0.5 and index (int)(120.5 + 0.5) = 121.
            int target_num = 241;
            proportion_of_mouse_x = (mouse_x - _main_grid_plot_canvas.plot_area.Left) / _main_grid_plot_canvas.plot_area.Width;
            // money_effect shows only the first dot, and offshore_funds shows the first and the
            // fall dot; these are collapsed on every call because the mouse handler turns them all
            // visible just before.
            if (_cross_line_type == cross_line_type.money_effect)
            {
                m_fall_ellipse.Visibility = Visibility.Collapsed;
                m_white_ellipse.Visibility = Visibility.Collapsed;
            }
            else if (_cross_line_type == cross_line_type.offshore_funds)
            {
                m_white_ellipse.Visibility = Visibility.Collapsed;
                target_num = 261;
            }

            // k counts the polyline series that pass the highest > 0 check, including those where
            // the index is out of range. The first one drives the rise dot, the second the white
            // dot (or, for offshore_funds, the fall dot, after which the loop stops), and the
            // third the fall dot.
            int k = 0;
            bool is_get_pt = false;

            Point plot_topleft = _main_grid_plot_canvas.plot_area.TopLeft;
            double width = _main_grid_plot_canvas.plot_area.Width;
            double height = _main_grid_plot_canvas.plot_area.Height;

            double pt_y1 = double.NaN, pt_y2 = double.NaN, pt_y3 = double.NaN;
            DateTime tip_date_time = default(DateTime);
            
            foreach (var s in _main_grid_plot_canvas.serieses) 
            {
                if (s != null && s.series_data != null && s is polyline_series)
                {
                    // Series whose highest value is not positive are skipped before k is
                    // increased, so they take no dot position.
                    if ((s.series_data as polyline_series_data).highest <= 0)
                    {
                        continue;
                    }
                    var points = (s.series_data as polyline_series_data).points;
                    
                    int index = (int)(proportion_of_mouse_x * target_num + 0.5);
                    {
                        // The tooltip time is taken from the axis at the index even when the index
                        // is outside the points. The last series to reach this point sets the time
                        // shown.
                        var time = s.parent_canvas.axis_x.index_to_value(index);
                        tip_date_time = time;
                    }
                    if (index >= 0 && index < points.Count())
                    {
                        is_get_pt = true;

                        var y = (points[index]).value;
                        var pt = (s as polyline_series).polyline_point_to_drawing_point(points[index], plot_topleft, width,
                                                                                        height, main_grid_plot_canvas.plot_area.Top,
                                                                                        main_grid_plot_canvas.plot_area.Bottom);
                        if (k == 0)
                        {
                            pt_y1 = points[index].value;

                            Canvas.SetLeft(m_rise_ellipse, mouse_x - 5);
                            Canvas.SetTop(m_rise_ellipse, pt.Y - 5);


                            if (_cross_line_type == cross_line_type.money_effect)
                            {
                                // The change is measured against the axis value at the vertical
                                // middle of the scale. For example, a middle value of 10 and a
                                // point of 10.2 give 2.00 percent.
                                var zero = s.parent_canvas.axis_y.ratio_to_value(0.5);
								var change = (points[index].value - zero) / zero * 100;
								_pop_tip_textblock.Text = tip_date_time.ToString("HH:mm") + "\r\n均涨幅: " + change.ToString("F2") + "%";
                            }
                        }
                        else if (k == 1)
                        {
                            pt_y2 = points[index].value;
                            if (_cross_line_type == cross_line_type.offshore_funds)
                            {
                                Canvas.SetLeft(m_fall_ellipse, mouse_x - 5);
                                Canvas.SetTop(m_fall_ellipse, pt.Y - 5);
                                break;
                            }
                            Canvas.SetLeft(m_white_ellipse, mouse_x - 5);
                            Canvas.SetTop(m_white_ellipse, pt.Y - 5);
                        }
                        else if (k == 2)
                        {
                            pt_y3 = points[index].value;

                            Canvas.SetLeft(m_fall_ellipse, mouse_x - 5);
                            Canvas.SetTop(m_fall_ellipse, pt.Y - 5);
                        }
                    }

                    k++;
                }
            }
            // offshore_funds writes its two values once the first is found, and strength needs all
            // three. If these checks fail, the tooltip keeps the text from the previous call.
            if (_cross_line_type != cross_line_type.money_effect)
            {
                if (_cross_line_type == cross_line_type.offshore_funds)
                {
                    if (!double.IsNaN(pt_y1))
                    {
                        _pop_tip_textblock.Text = tip_date_time.ToString("HH:mm") + "\r\n沪股通: " + pt_y1.ToString() + "亿\r\n深股通: " + pt_y2.ToString() + "亿";
                    }
                }else if (_cross_line_type == cross_line_type.strength)
                {
                    if (!double.IsNaN(pt_y1) && !double.IsNaN(pt_y2) && !double.IsNaN(pt_y3))
                    {
                        _pop_tip_textblock.Text = tip_date_time.ToString("HH:mm") + "\r\n非一字涨停: " + pt_y2.ToString() + "\r\n涨停个数: " + pt_y1.ToString() +   "\r\n跌停个数: " + pt_y3.ToString();
                    }
                }
            }

            // The tooltip goes to the left of the cursor with a 5-pixel gap and flips to the right
            // if it would cross x = 0. It is then centred vertically on the cursor and clamped
            // within the chart's height. Its size comes from the last layout pass, so on the first
            // call it counts as 0.
            var canvas_x = mouse_x - _label_tip.ActualWidth  - 5;
            if (canvas_x < 0)
            {
                canvas_x = mouse_x + 5;
            }

            Canvas.SetLeft(_label_tip, canvas_x);

            var canvas_y = mouse_y - _label_tip.ActualHeight / 2;
            if (canvas_y < 0)
            {
                canvas_y = 0;

            } else if (canvas_y + _label_tip.ActualHeight > _main_grid_plot_canvas.ActualHeight)
            {
                canvas_y = _main_grid_plot_canvas.ActualHeight - _label_tip.ActualHeight;
            }
            Canvas.SetTop(_label_tip, canvas_y);

            cross_line_y.X1 = mouse_x;
            cross_line_y.Y1 = _main_grid_plot_canvas.plot_area.Top;
            cross_line_y.X2 = mouse_x ;
            cross_line_y.Y2 = _main_grid_plot_canvas.plot_area.Bottom;

            // If no series had a point at the index, all the markers and the tooltip are
            // collapsed, whatever the mouse handler set.
            if (!is_get_pt)
            {
                m_fall_ellipse.Visibility = Visibility.Collapsed;
                m_rise_ellipse.Visibility = Visibility.Collapsed;
                m_white_ellipse.Visibility = Visibility.Collapsed;
                _label_tip.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Tells whether x lies over existing data. For mine axes the first series with sticks
        /// decides. For example, with margin 4, axis width 50 and step 8, x = 100 gives ceil(46 /
        /// 8) - 1 = 5, which is valid while below the bar count. For trend axes the first polyline
        /// series decides. Otherwise the answer is true.
        /// </summary>
        public bool is_in_of_series(double mouse_x)
        {
            var stick_width = 0.0;
            var stick_interval = 0.0;
            foreach (var s in _main_grid_plot_canvas.serieses)
            {
                if ((_main_grid_plot_canvas.axis_x.family == chart_family.mine) && s.series_data !=null && s.series_data.stick_width > 0 && s.series_data.stick_interval >= 0)
                {
                    stick_width = s.series_data.stick_width;
                    stick_interval = s.series_data.stick_interval;

                    var index = (int)Math.Ceiling((mouse_x - _main_grid_plot_canvas.default_margin_x - _main_grid_plot_canvas.axis_y_area.Width) / (stick_width + stick_interval)) - 1;
                    bool is_valid = index < _main_grid_plot_canvas.axis_x.get_count();
                    if (is_valid)
                    {
                        break;
                    }
                    else
                        return false;
                }
                // 分时移动超过数据的极限
                else if (_main_grid_plot_canvas.axis_x.family == chart_family.trend  && (s is polyline_series))
                {
                    // The mouse fraction is compared with the share of axis slots that have
                    // points; for example, 120 points on a 240-slot axis allow up to 0.5 + 0.001.
                    var proportion_of_mouse_x = ((mouse_x - _main_grid_plot_canvas.axis_y_area.Width - _main_grid_plot_canvas.jihe_area.Width) / _main_grid_plot_canvas.plot_area.Width);
                    
                    if (s.series_data == null)
                    {
                        return false;
                    }
                    var percent = (double)(s.series_data as polyline_series_data).points.Count / _main_grid_plot_canvas.axis_x.get_count();

                    if (   proportion_of_mouse_x  > percent + 0.001)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }

                }
            }

            return true;
        }

        /// <summary>
        /// Maps x to a fraction of the plot width, asks the axis for the time at that fraction, and
        /// removes its seconds so the result is on a whole minute.
        /// </summary>
        public DateTime get_date_by_mouse_x(double mouse_x)
        {
            double proportion_of_mouse_x = 0;
            proportion_of_mouse_x = ((mouse_x - _main_grid_plot_canvas.jihe_area.Width - _main_grid_plot_canvas.axis_y_area.Width) / _main_grid_plot_canvas.plot_area.Width);

            var time1 = _main_grid_plot_canvas.axis_x.ratio_to_value(proportion_of_mouse_x);
            return time1.AddSeconds(-_main_grid_plot_canvas.axis_x.ratio_to_value(proportion_of_mouse_x).Second);//默认0秒
        }

        /// <summary>
        /// The value is rounded to four decimals before the integer cast, so it is effectively
        /// truncated. For example, 120.7 becomes 120, while 120.99996 rounds up to 121. Negative
        /// results are raised to 0. The slot count comes from get_scales().
        /// </summary>
        public int get_trend_mouse_x_index(double mouse_x)
        {
            if (_main_grid_plot_canvas == null)
            {
                return 0;
            }
            int index = 0;
			index = (int)Math.Round((mouse_x - _main_grid_plot_canvas.jihe_area.Width - _main_grid_plot_canvas.axis_y_area.Width) / _main_grid_plot_canvas.plot_area.Width * _main_grid_plot_canvas.axis_x.get_scales().Count, 4);
            if (index <= 0)
            {
                index = 0;
            }

            return index;

        }

        /// <summary>
        /// Mine axes use the stick geometry of the first series with sticks, and return 0 if there
        /// is none. Other axes split the plot into count + 1 equal slots and round. For example,
        /// width 500 with 99 bars gives slots of 5, so an offset of 12 gives (int)(2.4 + 0.5) = 2.
        /// </summary>
        public int get_cur_mouse_x_index(double mouse_x)
        {
            int index = 0;

            if (_main_grid_plot_canvas.axis_x.family == chart_family.mine)
            {
                double stick_width = 0;
                double stick_interval = 0;
                bool needDealStandard = false;
                foreach (var s in _main_grid_plot_canvas.serieses)
                {
                    if (s.series_data != null && s.series_data.stick_width > 0 && s.series_data.stick_interval >= 0)
                    {
                        stick_width = s.series_data.stick_width;
                        stick_interval = s.series_data.stick_interval;
                        needDealStandard = true;
                        break;
                    }
                }

                if (needDealStandard)
                {
                    index = (int)Math.Ceiling((mouse_x - _main_grid_plot_canvas.default_margin_x - _main_grid_plot_canvas.axis_y_area.Width) / (stick_width + stick_interval)) - 1;                    
                }
            }
			else
			{
				double average_width = _main_grid_plot_canvas.plot_area.Width / (_main_grid_plot_canvas.axis_x.get_count() + 1);
				index = (int)((mouse_x - _main_grid_plot_canvas.plot_area.Left) / average_width + 0.5);
			}

            return index;

        }

        /// <summary>
        /// The inverse of the index lookup. Trend axes ask the first series with sticks for its
        /// drawing point, and return -1 if none exists. Other axes compute the bar centre. For
        /// example, index 5, width 6, interval 2, margin 4 and axis 50 give (int)(94) + 3 + 0.5 =
        /// 97.5. Unless can_move_out_of_kline is set, the index is clamped to the last bar, and
        /// without sticks the result is 0.
        /// </summary>
        public double get_cur_mouse_x_by_index(int index_x, bool can_move_out_of_kline)
        {
            if (_main_grid_plot_canvas.axis_x.family == chart_family.trend)
            {
                foreach (BaseSeries s in _main_grid_plot_canvas.serieses)
                {
                    // 如果series_data的值为空或无数据，则不画十字线了
                    if (s.series_data != null && s.series_data.stick_width > 0 && s.series_data.stick_interval >= 0)
                    {
                        DateTime dateTime =  s.parent_canvas.axis_x.index_to_value(index_x);
                        var pt = s.point_to_trend_crosee_line_drawing_point(index_x, 5, dateTime);
                        return pt.X;
                    }
                }

                return -1;
            }
            else
            {
                double stick_width = 0;
                double stick_interval = 0;
                bool needDealStandard = false;
                foreach (var s in _main_grid_plot_canvas.serieses)
                {
                    if (s.series_data != null && s.series_data.stick_width > 0 && s.series_data.stick_interval >= 0)
                    {
                        stick_width = s.series_data.stick_width;
                        stick_interval = s.series_data.stick_interval;

                        var count = _main_grid_plot_canvas.axis_x.get_count();
                        if (!can_move_out_of_kline && count > 0 && index_x >= count)
                        {
                            index_x = count - 1;
                        }
                        needDealStandard = true;
                        break;
                    }
                }

                var locationX = 0.0;
                if (needDealStandard)
                {
                    return (int)((index_x) * (stick_width + stick_interval) + _main_grid_plot_canvas.default_margin_x + _main_grid_plot_canvas.axis_y_area.Width) + Math.Ceiling(stick_width / 2) + 0.5;
                }

                return locationX;
            }
       }

        // 计算光标离各个k线的距离，获取离光标最近的点;同理算分时在走势线上面点
       public Point  get_cur_mouse_cixi_point(Point pt, bool limit_distance)
        {
            Point result;

            try
            {
                if (_main_grid_plot_canvas.axis_x.family == chart_family.trend)
                {
                    result= new Point(-1, -1);
                }else 
                {
                    var index = get_cur_mouse_x_index(pt.X);
                    
                    foreach (var s in _main_grid_plot_canvas.serieses)
                    {
                        if (s is candle_series)
                        {
                            var candle_data_points = ((s as candle_series).series_data as candle_series_data).points;

                            if (index >= candle_data_points.Count)
                            {
                                index = candle_data_points.Count - 1;
                            }
                            else if (index < 0)
                                index = 0;

                            // Neighbour indices are clamped to the ends of the list, so near an
                            // edge the same candle can appear more than once. For example, at
                            // index 0 the two left neighbours are both candle 0.
                            candle_point p = candle_data_points[index];
                            candle_point p1 = candle_data_points[index - 1 >= 0 ? index - 1 : 0];
                            candle_point p2 = candle_data_points[index - 2 >= 0 ? index - 2 : 0];
                            candle_point p3 = candle_data_points[index + 1 < candle_data_points.Count ? index + 1 : (candle_data_points.Count - 1)];
                            candle_point p4 = candle_data_points[index + 2 < candle_data_points.Count ? index + 2 : (candle_data_points.Count - 1)];

                            var cur_kk_nearest_index = index + 1 < candle_data_points.Count ? index+1 : candle_data_points.Count - 1;
                            
                            double kline_mid_price = 0;
                            double kline_mid_price1 = 0;
                            double kline_mid_price2 = 0;
                            double kline_mid_price3 = 0;
                            double kline_mid_price4 = 0;

                            // Each candidate's x is its bar centre: index × (width + interval) +
                            // default margin + plot left + half a stick.
                            var cur_kline_x = index * (s.series_data.stick_width + s.series_data.stick_interval) + _main_grid_plot_canvas.default_margin_x + _main_grid_plot_canvas.plot_area.Left + s.series_data.stick_width / 2;
                            var d1 = get_min_distance(pt, p, s.parent_canvas, cur_kline_x, ref kline_mid_price);

                            var kline_1_x = (index - 1 >= 0 ? index - 1 : 0) * (s.series_data.stick_width + s.series_data.stick_interval) + _main_grid_plot_canvas.default_margin_x + _main_grid_plot_canvas.plot_area.Left + s.series_data.stick_width / 2;
                            var d2 = get_min_distance(pt, p1, s.parent_canvas, kline_1_x, ref kline_mid_price1);

                            var kline_2_x = (index - 2 >= 0 ? index - 2 : 0) * (s.series_data.stick_width + s.series_data.stick_interval) + _main_grid_plot_canvas.default_margin_x + _main_grid_plot_canvas.plot_area.Left + s.series_data.stick_width / 2;
                            var d3 = get_min_distance(pt, p2, s.parent_canvas, kline_2_x, ref kline_mid_price2);

                            var kline_3_x = (index + 1 < candle_data_points.Count ? index + 1 : candle_data_points.Count - 1) * (s.series_data.stick_width + s.series_data.stick_interval) + _main_grid_plot_canvas.default_margin_x + _main_grid_plot_canvas.plot_area.Left + s.series_data.stick_width / 2;
                            var d4 = get_min_distance(pt, p3, s.parent_canvas, kline_3_x, ref kline_mid_price3);

                            var kline_4_x = (index + 2 < candle_data_points.Count ? index + 2 : candle_data_points.Count - 1) * (s.series_data.stick_width + s.series_data.stick_interval) + _main_grid_plot_canvas.default_margin_x + _main_grid_plot_canvas.plot_area.Left + s.series_data.stick_width / 2;
                            var d5 = get_min_distance(pt, p4, s.parent_canvas, kline_4_x, ref kline_mid_price4);

                            Point plot_topleft = _main_grid_plot_canvas.plot_area.TopLeft;

                            // The distances are squared, so 2500 means 50 pixels. When
                            // limit_distance is set and every candidate is farther away than that,
                            // the original point is returned without snapping.
                            if (limit_distance && d1 > 2500 && d2 > 2500 && d3 > 2500 && d4 > 2500 && d5 > 2500)
                            {
                                return pt;
                            }

                            // On equal distances the earlier test wins, in the order cursor bar,
                            // one left, two left, one right, two right.
                            if (d1 <= d2 && d1 <= d3 && d1 <= d4 && d1 <= d5)
                            {
                                cur_kk_nearest_index = index;
                                kline_mid_price = kline_mid_price;
                            }else  if (d2 <= d1 && d2 <= d3 && d2 <= d4 && d2 <= d5)
                            {
                                cur_kk_nearest_index = index - 1 >= 0 ? index-1: 0;
                                kline_mid_price = kline_mid_price1;
                            }else if (d3 <= d1 && d3 <= d2 && d3 <= d4 && d3 <= d5)
                            {
                                cur_kk_nearest_index = index - 2 >= 0 ? index - 2 : 0;
                                kline_mid_price = kline_mid_price2;
                            }else if (d4 <= d1 && d4 <= d2 && d4 <= d3 && d4 <= d5)
                            {
                                cur_kk_nearest_index = index + 1 >= 0 ? index + 1 : 0;
                                kline_mid_price = kline_mid_price3;
                            }
                            else
                            {
                                cur_kk_nearest_index = index + 2 >= 0 ? index + 2 : 0;
                                kline_mid_price = kline_mid_price4;
                            }

                            // Converts the chosen price to y as (1 - ratio) × height + top. For
                            // example, ratio 0.25, height 400 and top 20 give 320.
                            var y = s.parent_canvas.axis_y.value_to_ratio(kline_mid_price);
                            var proportion_of_plot_height = (1 - y) * _main_grid_plot_canvas.plot_area.Height;
                            var locationY = proportion_of_plot_height + plot_topleft.Y;

                            var locationX = cur_kk_nearest_index * (s.series_data.stick_width + s.series_data.stick_interval) + _main_grid_plot_canvas.default_margin_x + _main_grid_plot_canvas.plot_area.Left + s.series_data.stick_width / 2;
                            // The x is the chosen bar's centre, passed through the
                            // drawline_instance helper before the point is built.
                            return new Point(drawline_instance.get_instance().make_point_fix_line(locationX), locationY);
                        }
                    }

                    result = pt;
                }
            }catch (Exception)
            {
                result= new Point(-1, -1);
            }
            
            return result;
        }

        /// <summary>
        /// Returns the smallest squared distance from the cursor to the candle's four prices, all
        /// placed on the vertical line at pt_x, and writes that price into nearest_price. On equal
        /// distances high wins, then low, then open, then close.
        /// </summary>
        double get_min_distance(Point cur_pt, candle_point candle_pt, ChartCanvas parent_canvas, double pt_x, ref double nearest_price)
        {
            var plot_topleft = parent_canvas.plot_area.TopLeft;
            var width = parent_canvas.plot_area.Width;
            var height = parent_canvas.plot_area.Height;

            var y = parent_canvas.axis_y.value_to_ratio(candle_pt.high, double.NaN);
            var proportion_of_plot_height = (1 - y) * parent_canvas.plot_area.Height;
            var locationY = proportion_of_plot_height + plot_topleft.Y;
          
            var x = parent_canvas.axis_x.value_to_ratio(candle_pt.date_time);
            var d2 = Math.Pow(cur_pt.X - pt_x, 2) + Math.Pow(cur_pt.Y - locationY, 2);

            var y1 = parent_canvas.axis_y.value_to_ratio(candle_pt.low, double.NaN);
            var proportion_of_plot_height1 = (1 - y1) * parent_canvas.plot_area.Height;
            var locationY1 = proportion_of_plot_height1 + plot_topleft.Y;
            
            var x1 = parent_canvas.axis_x.value_to_ratio(candle_pt.date_time);
            var d3 = Math.Pow(cur_pt.X - pt_x, 2) + Math.Pow(cur_pt.Y - locationY1, 2);

            var y2 = parent_canvas.axis_y.value_to_ratio(candle_pt.open, double.NaN);
            var proportion_of_plot_height2 = (1 - y2) * parent_canvas.plot_area.Height;
            var locationY2 = proportion_of_plot_height2 + plot_topleft.Y;

            var x2 = parent_canvas.axis_x.value_to_ratio(candle_pt.date_time);
            var d4 = Math.Pow(cur_pt.X - pt_x, 2) + Math.Pow(cur_pt.Y - locationY2, 2);


            var y3 = parent_canvas.axis_y.value_to_ratio(candle_pt.close, double.NaN);
            var proportion_of_plot_height3 = (1 - y3) * parent_canvas.plot_area.Height;
            var locationY3 = proportion_of_plot_height3 + plot_topleft.Y;

            var x3 = parent_canvas.axis_x.value_to_ratio(candle_pt.date_time);
            var d5 = Math.Pow(cur_pt.X - pt_x, 2) + Math.Pow(cur_pt.Y - locationY3, 2);
            
            
            if (d2 <= d3 && d2 <= d4 && d2 <= d5)
            {
                nearest_price = candle_pt.high;
                return d2;
            }else if(d3 <= d2 && d3 <= d4 && d3 <= d5)
            {
                nearest_price = candle_pt.low;
                return d3;
            }else if (d4 <= d3 && d4 <= d2 && d4 <= d5)
            {
                nearest_price = candle_pt.open;
                return d4;
            }
            else
            {
                nearest_price = candle_pt.close;
                return d5;
            }
        }

        /// <summary>
        /// Returns the x of the trend point nearest the mouse. The search stops at the main
        /// polyline and skips yestoday series. Column series are taken as candidates but do not
        /// stop the search. The last series seen is used, and axis_x_count is the largest point
        /// count among those considered. When there is no canvas or no usable series, the result is
        /// 0.
        /// </summary>
        public double GetTrendCurMouseX(double mouse_x, bool is_draw_line)
        {
            if (_main_grid_plot_canvas == null)
            {
                return 0;
            }

            var proportion_of_mouse_x = ((mouse_x - _main_grid_plot_canvas.axis_y_area.Width - _main_grid_plot_canvas.jihe_area.Width) / _main_grid_plot_canvas.plot_area.Width);
            bool is_get_pt = false;
            BaseSeries series = null;

            var first_time = _main_grid_plot_canvas.serieses.First();
            int axis_x_count = 0;
            foreach (var s in _main_grid_plot_canvas.serieses)
            {
                if (s.series_data != null)
                {
                    if (s is polyline_series)
                    {
						if (s is yestoday_polyline_series)
						{
							continue;
						}
                        series = s;
                        is_get_pt = true;
                        axis_x_count = Math.Max(axis_x_count, (series.series_data as polyline_series_data).points.Count);
                        if ((s as polyline_series).is_main_seriese)
                        {
                            break;
                        }
                    }else if(s is column_series)
                    {
                        series = s;
                        is_get_pt = true;
                        column_series_data column_series_data = series.series_data as column_series_data;
                        if(column_series_data != null)
                        {
                            axis_x_count = Math.Max(axis_x_count, column_series_data.points.Count);
                        }
                    }
                }
            }

            if (is_get_pt)
            {
                var cur_point_index = series.parent_canvas.axis_x.GetCurMouseXIndex(proportion_of_mouse_x);
                // Beyond the data, or at index -1, drawing mode returns the raw mouse x so a line
                // can follow the cursor; otherwise the index is clamped to the last point.
                if (cur_point_index >= axis_x_count)
                {
                    if (is_draw_line)
                    {
                        return mouse_x;
                    }
                    cur_point_index = axis_x_count - 1;
                }
                if(cur_point_index == -1 && is_draw_line)
                {
                    return mouse_x;
                }
                var time = series.parent_canvas.axis_x.index_to_value(cur_point_index);
                var pt = series.point_to_trend_crosee_line_drawing_point(cur_point_index, 5, time);
                return pt.X;
            }else{
                return 0;
            }
        }

        /// <summary>
        /// Switches to the range-measuring style. It creates the rectangle, the dashed 2-pixel
        /// start line and the hidden start label if they are missing, then restyles the end line to
        /// match. Repeat calls only reassign brushes, and the fill set here replaces the one given
        /// when move_cross_y created the rectangle.
        /// </summary>
        public void set_cross_line_style()
        {
            if (m_mutil_period_rectangle == null)
            {
                m_mutil_period_rectangle = new Rectangle() { Width = 0 };
                Canvas.SetTop(m_mutil_period_rectangle, _main_grid_plot_canvas.plot_area.Top + top_panel_height);
                m_mutil_period_rectangle.Height = this.ActualHeight - top_panel_height * 2 - 9 > 0 ? this.ActualHeight - top_panel_height * 2 - 9 : 0;
                this.Children.Add(m_mutil_period_rectangle);
                Canvas.SetZIndex(m_mutil_period_rectangle, 6000);
            }

            if (cross_line_y1 == null)
            {
                cross_line_y1 = make_cross_line();
                Children.Add(cross_line_y1);
                cross_line_y1.Stroke = Theme.ResourceBrush("Brush.ImageBlue");
                cross_line_y1.StrokeThickness = 2;
                cross_line_y1.StrokeDashArray = new DoubleCollection(new double[] { 2, 2 });

            }

            if (slider_x1 == null)
            {
                slider_x1 = make_slider(HorizontalAlignment.Center);
                Children.Add(slider_x1);
                slider_x1.Visibility = Visibility.Hidden;
            }

            m_mutil_period_rectangle.Fill = Theme.ResourceBrush("Rectangle.Crossline");

            cross_line_y.Stroke = Theme.ResourceBrush("Brush.ImageBlue");
            cross_line_y.StrokeThickness = 2;
            cross_line_y.StrokeDashArray = new DoubleCollection(new double[] { 2, 2 });
        }

        /// <summary>
        /// Builds label text for a given time and y. Midnight times show the date plus the day name
        /// in the current culture, tick axes show seconds, multi-trend axes show month and day, and
        /// all others show hours and minutes. default(DateTime) is also midnight, so it passes the
        /// first branch and is then emptied. The y is turned into a ratio; for example, top 20,
        /// height 400 and y 120 give 0.75.
        /// </summary>
        public report_data new_request_report_data(ChartCanvas chart_Canvas, DateTime date_key, double mouse_y)
        {
            if (_main_grid_plot_canvas == null)
            {
                return null;
            }

            Point topLeft = chart_Canvas.plot_area.TopLeft;
            var proportion_of_plot_height = 1 - (mouse_y - topLeft.Y) / chart_Canvas.plot_area.Height;

            BaseSeries s = chart_Canvas.serieses.First();
            string str_date_time = "--";
            

            if (date_key.Hour == 0 && date_key.Minute == 0)
            {
                str_date_time = date_key.ToString("yyyyMMdd");
                var day_name = CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(date_key.DayOfWeek);
                str_date_time = str_date_time + " " + day_name;

            }else if (_main_grid_plot_canvas.axis_x.family == chart_family.tick)
            {
                str_date_time = date_key.ToString("HH:mm:ss");
            }
            else if(_main_grid_plot_canvas.axis_x.is_mulity_trend)
            {
                str_date_time = date_key.ToString("MM/dd HH:mm");
            }
            else
            {
                str_date_time = date_key.ToString("HH:mm");
            }
            
            if (date_key == default(DateTime))
            {
                str_date_time = String.Empty;
            }

            string str_value = String.Empty;
            string str_valueya = String.Empty;
            str_value = s.parent_canvas.axis_y.value_to_text(s.parent_canvas.axis_y.ratio_to_value(proportion_of_plot_height));
            str_valueya = s.parent_canvas.axis_ya.value_to_text(s.parent_canvas.axis_ya.ratio_to_value(proportion_of_plot_height));

            return new report_data(str_date_time, str_value, str_valueya);
        }

        /// <summary>
        /// Clamps the index to the last axis entry; an empty axis gives -1. The date is formatted
        /// with the same rules as new_request_report_data. Value strings are filled only when there
        /// is no main series and are empty otherwise.
        /// </summary>
        public report_data request_report_data(int index, double mouse_y)
        {
            Point topLeft = _main_grid_plot_canvas.plot_area.TopLeft;
			if (index >= _main_grid_plot_canvas.axis_x.get_count())
			{
				index = _main_grid_plot_canvas.axis_x.get_count() - 1;
			}

            var proportion_of_plot_height = 1 - (mouse_y - topLeft.Y) / _main_grid_plot_canvas.plot_area.Height;
            
            BaseSeries s = _main_grid_plot_canvas.serieses.First();
            string str_date_time = "--";
            var date_time = s.parent_canvas.axis_x.index_to_value(index);

            if (date_time.Hour == 0 && date_time.Minute == 0)
            {
                str_date_time = date_time.ToString("yyyyMMdd");
                var day_name = CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(date_time.DayOfWeek);
                str_date_time = str_date_time +" "+ day_name;
                
            }
            else if (_main_grid_plot_canvas.axis_x.family == chart_family.tick)
            {
                str_date_time = date_time.ToString("HH:mm:ss");
            }
            else if(_main_grid_plot_canvas.axis_x.is_mulity_trend)
            {
                str_date_time = date_time.ToString("MM/dd HH:mm");
            }
            else
            {
                str_date_time = date_time.ToString("HH:mm");
            }
            
            if (date_time == default(DateTime))
            {
                str_date_time = String.Empty;
            }
            
            string str_value = String.Empty;
            string str_valueya = String.Empty;
            if (_main_grid_plot_canvas.main_series == null)
            {
                str_value = s.parent_canvas.axis_y.value_to_text(s.parent_canvas.axis_y.ratio_to_value(proportion_of_plot_height));
                str_valueya = s.parent_canvas.axis_ya.value_to_text(s.parent_canvas.axis_ya.ratio_to_value(proportion_of_plot_height));
            }

            return new report_data(str_date_time, str_value, str_valueya);
        }

        /// <summary>
        /// For percent_change the value makes a round trip through axis_ya's ratio. For percentage
        /// with a positive base it is converted through axis_y using that base. Any other axis type
        /// returns the value unchanged.
        /// </summary>
        double get_convert_axis_y_value(double value)
        {
            if (_main_grid_plot_canvas.axis_ya.show_type == axis_type.percent_change)
            {
                value = _main_grid_plot_canvas.axis_ya.value_to_ratio(value);
                value = _main_grid_plot_canvas.axis_ya.ratio_to_value(value);
            }else if (_main_grid_plot_canvas.axis_ya.show_type == axis_type.percentage && _main_grid_plot_canvas.axis_y._base_value_for_percent_y > 0)
            {
                var ration_percent = _main_grid_plot_canvas.axis_y.value_to_ratio(value, _main_grid_plot_canvas.axis_y._base_value_for_percent_y);
                value = _main_grid_plot_canvas.axis_y.ratio_to_value(ration_percent);
            }

            return value;
        }

        public string request_report_data_with_datetime(ChartCanvas chart_Canvas, int index)
        {
            BaseSeries s = chart_Canvas.serieses.First();
            
            if (index >= chart_Canvas.axis_x.get_count())
            {
                index = chart_Canvas.axis_x.get_count() - 1;
            }

            var date_time = chart_Canvas.axis_x.index_to_value(index);
            
            return string.Empty;
        }

        /// <summary>
        /// Works on any given canvas. The date plus day name is used only when is_period_over_day
        /// is set and the time is midnight; otherwise the format is MM-dd HH:mm with a dash. Both
        /// values come from the y ratio on that canvas's two axes.
        /// </summary>
        public report_data new_request_report_data_with_index(ChartCanvas chart_Canvas, int index, 
                                                              double mouse_y, bool is_period_over_day = true)
        {
            Point topLeft = chart_Canvas.plot_area.TopLeft;
            
            var proportion_of_plot_height = 1 - (mouse_y - topLeft.Y) / chart_Canvas.plot_area.Height;
            
            BaseSeries s = chart_Canvas.serieses.First();
            string str_date_time = "--";
            if (index >= chart_Canvas.axis_x.get_count())
            {
                index = chart_Canvas.axis_x.get_count() - 1;
            }
            var date_time = chart_Canvas.axis_x.index_to_value(index);

            if (is_period_over_day && date_time.Hour == 0 && date_time.Minute == 0)
            {
                str_date_time = date_time.ToString("yyyyMMdd");
                var day_name = CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(date_time.DayOfWeek);
                str_date_time = str_date_time + " " + day_name;
            }
            else
            {
                str_date_time = date_time.ToString("MM-dd HH:mm");

            }

            if (date_time == default(DateTime))
            {
                str_date_time = String.Empty;
            }

            string str_value = String.Empty;
            string str_valueya = String.Empty;

            str_value = chart_Canvas.axis_y.value_to_text(chart_Canvas.axis_y.ratio_to_value(proportion_of_plot_height));
            str_valueya = chart_Canvas.axis_ya.value_to_text(chart_Canvas.axis_ya.ratio_to_value(proportion_of_plot_height));

            return new report_data(str_date_time, str_value, str_valueya);
        }

        /// <summary>
        /// The date rules match new_request_report_data_with_index. The value strings come from the
        /// close of a main-series candle whose time equals the indexed time, converted for percent
        /// axes; if several match, the last one wins. The mouse y is not used for the values. If
        /// the main series is not a candle series, or no time matches, the values stay empty.
        /// </summary>
        public report_data request_report_data_with_index(int index, double mouse_y, 
                                                          bool is_period_over_day = true)
        {
            Point topLeft = _main_grid_plot_canvas.plot_area.TopLeft;
            var proportion_of_plot_height = 1 - (mouse_y - topLeft.Y) / _main_grid_plot_canvas.plot_area.Height;

            BaseSeries s = _main_grid_plot_canvas.serieses.First();
            string str_date_time = "--";
            if (index >= s.parent_canvas.axis_x.get_count())
            {
                index = s.parent_canvas.axis_x.get_count() - 1;
            }
            var date_time = s.parent_canvas.axis_x.index_to_value(index);

            if (is_period_over_day &&date_time.Hour == 0 && date_time.Minute == 0)
            {
                str_date_time = date_time.ToString("yyyyMMdd");
                var day_name = CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(date_time.DayOfWeek);
                str_date_time = str_date_time + " " + day_name;
            }
            else
            {
                str_date_time = date_time.ToString("MM-dd HH:mm");
            }

            if (date_time == default(DateTime))
            {
                str_date_time = String.Empty;
            }

            string str_value = String.Empty;
            string str_valueya = String.Empty;
            if(_main_grid_plot_canvas.main_series is candle_series)
            {
                var series_candles = (_main_grid_plot_canvas.main_series.series_data as candle_series_data);
                if (series_candles != null && !series_candles.is_empty)
                {
                    foreach (var p in series_candles.points.Where(p => p.date_time == date_time))
                    {
                        str_value = s.parent_canvas.axis_y.value_to_text(get_convert_axis_y_value(p.close));
                        str_valueya = s.parent_canvas.axis_ya.value_to_text(get_convert_axis_y_value(p.close));
                    }
                }
            }

            return new report_data(str_date_time, str_value, str_valueya);
        }
    }
}
